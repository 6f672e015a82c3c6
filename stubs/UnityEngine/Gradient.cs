// Stands in for the Unity engine: Gradient, colour and alpha keys blended along 0..1.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
	}

	public class Gradient
	{
		// A new gradient is opaque white, as in the editor.
		public GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white, time = 0f }, new GradientColorKey { color = Color.white, time = 1f } };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1f, time = 0f }, new GradientAlphaKey { alpha = 1f, time = 1f } };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (Find(colorKeys.Length, i => colorKeys[i].time, time, out int k, out float f))
				c = Color.Lerp(colorKeys[k].color, colorKeys[k + 1].color, f);
			else if (colorKeys.Length > 0)
				c = colorKeys[k].color;
			if (Find(alphaKeys.Length, i => alphaKeys[i].time, time, out k, out f))
				c.a = Mathf.Lerp(alphaKeys[k].alpha, alphaKeys[k + 1].alpha, f);
			else if (alphaKeys.Length > 0)
				c.a = alphaKeys[k].alpha;
			return c;
		}

		// True with the key k that starts the segment holding time and the fraction f along it;
		// false with k the end key that time lies past.
		static bool Find(int n, System.Func<int, float> timeOf, float time, out int k, out float f)
		{
			f = 0f;
			k = 0;
			while (k < n && timeOf(k) < time) k++;
			if (k == 0 || k == n)
			{
				k = k == 0 ? 0 : n - 1;
				return false;
			}
			k--;
			f = (time - timeOf(k)) / (timeOf(k + 1) - timeOf(k));
			return true;
		}
	}
}
