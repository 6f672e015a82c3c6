using System;
using UnityEngine;

/** Some attacks of the mob grab the player, who has KickTime seconds to push it off (the HUD's kick button calls KickMe). */
[Serializable]
public class AISpecialKickControls
{
	public bool UseSpecialKick;
	/** Chance of an attack to grab, in percent. */
	public float KickProbability = 30f;
	public float KickTime = 3f;

	private BetterAI ai;
	private bool bActive;
	private float endTime;

	public void Init(BetterAI ai)
	{
		this.ai = ai;
	}

	public void ProcessAttack()
	{
		// Only one grab runs at a time. Range(0, 100) is compared with the percent, so 30 grabs
		// about 30% of attacks and 0 never grabs.
		if (!UseSpecialKick || bActive || UnityEngine.Random.Range(0f, 100f) >= KickProbability)
			return;
		bActive = true;
		endTime = Time.time + KickTime;
		ai.SpecialKickActive(true, KickMe);
	}

	public void Update()
	{
		// When time runs out, the grab ends without the special hit.
		if (bActive && Time.time >= endTime)
		{
			bActive = false;
			ai.SpecialKickActive(false, KickMe);
		}
	}

	public void KickMe()
	{
		// Ignores a late or repeated press.
		if (!bActive)
			return;
		bActive = false;
		ai.SpecialKickActive(false, KickMe);
		ai.ProcessSpecialHit(true);
	}
}
