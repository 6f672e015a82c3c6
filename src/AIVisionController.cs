using System;
using UnityEngine;

/** What a BetterAI mob sees: its target within its vision range and cone (both widen with its aggression), in its line of sight. */
[Serializable]
public class AIVisionController
{
	public float eyeHeight = 0.4f;
	public LayerMask VisionMask = (1 << 0) | (1 << 10) | (1 << 11) | (1 << 12);

	// Set from the monster's description
	[NonSerialized] public float visionRange = 30f;
	[NonSerialized] public float MinVisionCone = 20f;
	[NonSerialized] public float MaxVisionCone = 180f;
	[NonSerialized] public float MinNoConeRadius;
	[NonSerialized] public float MaxNoConeRadius;
	/** Range multiplier while the mob is shot from afar and hasn't reached its attacker yet. */
	[NonSerialized] public float AntiSnipingVisionMod = 1f;

	[NonSerialized] public bool haveJustSeenHim;
	[NonSerialized] public Vector3 LastSeenPosition;
	[NonSerialized] public float lastSeenSqrDist = float.MaxValue;

	private BetterAI ai;

	public void Init(BetterAI ai)
	{
		this.ai = ai;
	}

	public void OnAttackingState()
	{
		AntiSnipingVisionMod = 1f;
	}

	public bool CanSeePlayerTarget()
	{
		// Cleared on every check, so it holds only this check's result.
		haveJustSeenHim = false;
		Transform target = ai.CurrentTarget;
		if (BetterAI.QTEMob != null || FPSPlayer.IsObserverMode || target == null)
			return false;

		Transform me = ai.CachedTransform;
		Vector3 ray = target.position - me.position;
		// Range and cone use the ground plane only; height difference is ignored.
		ray.y = 0f;
		float sqrDistance = ray.sqrMagnitude;
		float range = visionRange * AntiSnipingVisionMod;
		if (sqrDistance > range * range)
			return false;

		// Aggression is scaled to 0..1 against SearchingProperties.MinAgression. At MinAgression
		// 10 and aggression 5 it is 0.5, and the cone is 20 + 160 × 0.5 = 100 degrees.
		float agression = Mathf.Clamp01(ai.Agression / ai.SearchingProperties.MinAgression);
		float noConeRadius = MinNoConeRadius + (MaxNoConeRadius - MinNoConeRadius) * agression;
		if (sqrDistance > noConeRadius * noConeRadius)
		{
			// The cone angle is measured from forward to either side. At 180 the cosine is -1, so
			// any direction passes.
			float cos = Mathf.Cos((MinVisionCone + (MaxVisionCone - MinVisionCone) * agression) * Mathf.Deg2Rad);
			if (Vector3.Dot(me.forward, ray.normalized) < cos)
				return false;
		}

		RaycastHit hit;
		// The ray starts 1 + eyeHeight above the mob. It counts only if the first collider hit
		// belongs to the target's own transform.
		if (Physics.Linecast(me.position + me.up * (1f + eyeHeight), target.position, out hit, VisionMask.value) && hit.transform == target)
		{
			haveJustSeenHim = true;
			LastSeenPosition = target.position;
			// Kept as the ground-plane squared distance.
			lastSeenSqrDist = sqrDistance;
		}
		return haveJustSeenHim;
	}
}
