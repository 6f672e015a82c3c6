// Stands in for the Unity engine: Random, the one shared random number generator.
using System;

namespace UnityEngine
{
	public static class Random
	{
		// The whole generator state is this number (xorshift), so reading seed and setting it back
		// later resumes the same sequence, as the callers that save and restore it expect.
		static uint state = (uint)Environment.TickCount | 1u;

		public static int seed
		{
			get => (int)state;
			set => state = value == 0 ? 0x9E3779B9u : (uint)value;
		}

		static uint Next()
		{
			state ^= state << 13;
			state ^= state >> 17;
			state ^= state << 5;
			return state * 0x2545F491u;
		}

		// From 0 to 1, both included.
		public static float value => (Next() >> 8) / 16777215f;

		public static float Range(float min, float max) => min + (max - min) * value;

		// min included, max excluded; min when the range is empty.
		public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}
	}
}
