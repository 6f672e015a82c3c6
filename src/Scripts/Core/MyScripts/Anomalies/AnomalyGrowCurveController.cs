/*
 * Scales the anomaly every frame from its growth value. Update calls Grow, which feeds
 * myAnomaly.GrowCurveValue through ScaleModCurve to get a scale factor and through DamageModCurve
 * to get DamageGrowCoeff. ApplyGrowth then multiplies the original scale and size by that factor.
 */
using UnityEngine;

namespace Anomalies
{
	//Использовать только для постоянных размеров!
	public class AnomalyGrowCurveController : CachedMonoBehaviour
	{
		public RandomAnomaly myAnomaly;
		public float DamageGrowCoeff;
		protected float CooldownStep;
		protected float CurrentCooldown;
		public float mySize;

		public AnimationCurve GrowCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
		public WrapMode GrowPostWrapMode = WrapMode.Loop;
		public float TimeMod = 10f * 60f;
		public AnimationCurve ScaleModCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		public AnimationCurve DamageModCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		public Vector3 MyScale = Vector3.one;

		public float GrowCurveValue
		{
			get
			{
				// Time since the last cooldown as a fraction of TimeMod, clamped to 0..1. For
				// example, 300 s after a cooldown with TimeMod 600 gives 0.5, and the default
				// EaseInOut curve returns 0.5.
				return Mathf.Clamp01(GrowCurve.Evaluate(realTime / TimeMod));
			}
		}

		protected float LastCooldownTime
		{
			get
			{
				return myAnomaly.LastCooldownTime;
			}
		}

		protected float realTime
		{
			get
			{
				return Time.time - LastCooldownTime;
			}
		}

		protected float OrigSize
		{
			get
			{
				return myAnomaly.OrigSize;
			}
		}
		
		protected Vector3 OrigScale
		{
			get
			{
				return myAnomaly.OrigScale;
			}
		}
		
		protected bool OnCooldown
		{
			get
			{
				return myAnomaly.OnCooldown;
			}
		}
		
		protected float CooldownTime
		{
			get
			{
				return myAnomaly.CooldownTime;
			}
		}
		
		/// <summary>
		/// For example, growth 1.5 with OrigScale (2,2,2) and OrigSize 4 gives a local scale of
		/// (3,3,3) and mySize 6.
		/// </summary>
		protected void ApplyGrowth(float growth)
		{
			MyScale = new Vector3(OrigScale.x * growth, OrigScale.y * growth, OrigScale.z * growth);
			CachedTransform.localScale = MyScale;
			mySize = OrigSize * growth;
		}

		protected void Grow(float? _realTime = null)
		{
			float interpolation = ScaleModCurve.Evaluate(myAnomaly.GrowCurveValue);
			DamageGrowCoeff = DamageModCurve.Evaluate(myAnomaly.GrowCurveValue);
			ApplyGrowth(interpolation);
		}
		
		public void Update()
		{
			Grow();
		}
	}
}
