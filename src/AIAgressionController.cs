/*
 * Keeps a mob's aggression as two parts: the sounds remembered by the list that Init builds, and
 * an own level that the other methods raise or lower. Each stimulus also records where it came
 * from, for GetTargetPosition. Init must run first: until it does, HearSound does nothing and
 * Agression counts only the own level.
 */
using System;
using UnityEngine;

/**
 * Aggression of a BetterAI mob: what it hears (remembered for a while), grows while it sees its target and when hit,
 * shared with the mobs around, and lost with time. Also chooses a building to attack while calm enough.
 */
[Serializable]
public class AIAgressionController
{
	public float WhileSeenAgression = 5f;
	public float AgressionLoss = 1f;
	public float MemoryMod = 1f;
	public float AgressionSplitDistance = 15f;
	public float AgressionSplitMod = 0.4f;
	public float SplittedAgressionReceiveMod = 1f;

	// Set from the monster's description
	[NonSerialized] public float HearingRange = 50f;
	[NonSerialized] public float SoundHearingMod = 1f;
	[NonSerialized] public float OnHitAgression = 10f;
	[NonSerialized] public float BuildingsAgression;
	[NonSerialized] public float BuildingsSqrRange;

	[NonSerialized] public FarmingController currentBuildingTarget;

	private BetterAI ai;
	private AgressionLevelSList heard;
	private float ownAgression;
	private float lastVisionTime;
	private Vector3? targetPosition;

	public float Agression
	{
		get { return (heard != null ? heard.agressionLevel : 0f) + ownAgression; }
	}

	public void Init(BetterAI ai)
	{
		this.ai = ai;
		heard = new AgressionLevelSList(ai.CachedTransform, HearingRange, MemoryMod);
		// Starting the clock here makes the first ProcessVision measure its time from Init.
		lastVisionTime = Time.time;
	}

	public void HearSound(HeardSoundData data)
	{
		if (heard == null)
			return;
		// Re-applied on each sound, so a HearingRange changed after Init still takes effect.
		heard.maxMagnitude = HearingRange;
		if (heard.HearSound(data, SoundHearingMod, false) > 0f)
			targetPosition = heard.LastHeardPosition;
	}

	public void ProcessVision(bool bSeen, Vector3 lastSeenPosition)
	{
		// Gain and loss scale with the time since the previous call: with WhileSeenAgression 5 and
		// calls 0.2 s apart, each seen call adds 1.
		float delta = Time.time - lastVisionTime;
		lastVisionTime = Time.time;
		if (bSeen)
		{
			ownAgression += WhileSeenAgression * delta;
			targetPosition = lastSeenPosition;
		}
		else
		{
			// With AgressionLoss 1, three unseen seconds take 2 down to 0, never below.
			ownAgression = Mathf.Max(ownAgression - AgressionLoss * delta, 0f);
		}
	}

	public void WasHit(bool bAttackedByPlayer)
	{
		if (!bAttackedByPlayer)
			return;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		// The hit is added before the split, so with the defaults and no earlier aggression the
		// mob reaches 10 and passes 10 × 0.4 = 4 on to SplitAgression.
		ownAgression += OnHitAgression;
		targetPosition = playerPosition;
		BetterAI.SplitAgression(ownAgression * AgressionSplitMod, AgressionSplitDistance, ai.CachedTransform.position, playerPosition);
	}

	public void GetSplittedAgression(float amount, Vector3 position)
	{
		ownAgression += amount * SplittedAgressionReceiveMod;
		targetPosition = position;
	}

	public void JustAddAgression(float amount, Vector3 position)
	{
		ownAgression += amount;
		targetPosition = position;
	}

	/** Where the aggression leads the mob (nothing once it got there). */
	public Vector3? GetTargetPosition()
	{
		return targetPosition;
	}

	public void DestReached()
	{
		targetPosition = null;
		if (heard != null)
			heard.ForgetAllSounds();
	}

	public void ProcessBuildings()
	{
		if (BuildingsAgression <= 0f)
		{
			currentBuildingTarget = null;
		}
		else if (currentBuildingTarget == null || currentBuildingTarget.IsVanishing())
		{
			currentBuildingTarget = FarmingController.GetNearestForMonsters(ai.CachedTransform.position, BuildingsSqrRange);
		}
	}
}
