// Stands in for the Unity engine: AnimationCurve, keys joined by Hermite segments.
using System;

namespace UnityEngine
{
	public class AnimationCurve
	{
		/// <summary>
		/// The getter hands out the curve's own array, so writing into an element changes the curve
		/// here; Unity's getter returns a copy, which affects the curve only once it is assigned
		/// back.
		/// </summary>
		public Keyframe[] keys { get; set; }
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (Keyframe[])keys.Clone();
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		public int length => keys.Length;
		public Keyframe this[int index] => keys[index];

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			Keyframe first = keys[0], last = keys[keys.Length - 1];
			float span = last.time - first.time;
			// Loop repeats the curve before or after its keys; any other mode holds the end value.
			if (span > 0f && ((time < first.time && preWrapMode == WrapMode.Loop) || (time > last.time && postWrapMode == WrapMode.Loop)))
			{
				time = (time - first.time) % span;
				time += time < 0f ? last.time : first.time;
			}
			if (time <= first.time) return first.value;
			if (time >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (3f * s2 - 2f * s3) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
