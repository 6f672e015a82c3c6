using System;
using System.Collections;
using UnityEngine;

/** A clicker mob clicks all the time, faster when it is not idle; the HUD tells the player when he can hear it. */
[Serializable]
public class AIClickerControls
{
	public bool IsClicker;
	public AudioClip ClickSound;
	public AudioClip AgressiveClickSound;
	public float ClickPeriod = 2f;
	public float AgressiveClickPeriod = 0.1f;

	private BetterAI ai;
	private bool bIdle = true;
	private float lastClickTime;

	public void Init(BetterAI ai)
	{
		this.ai = ai;
		if (IsClicker)
			startClicking();
	}

	public void StateChange(MobState oldState, MobState newState)
	{
		bIdle = newState == MobState.Idle;
		// Clicking stops while the mob is switched off; it resumes on its next change
		if (IsClicker && ai.CachedGameObject.activeInHierarchy && Time.time - lastClickTime > ClickPeriod + 1f)
			startClicking();
	}

	private void startClicking()
	{
		lastClickTime = Time.time;
		ai.StartCoroutine(click());
	}

	private IEnumerator click()
	{
		while (ai != null)
		{
			// Period and sound are read on each click, so a state change shows only after the
			// current wait.
			float period = bIdle ? ClickPeriod : AgressiveClickPeriod;
			AudioClip clip = bIdle || AgressiveClickSound == null ? ClickSound : AgressiveClickSound;
			AudioSource source = ai.audioSource;
			if (source != null && clip != null)
			{
				source.PlayOneShot(clip);
				// The HUD is told only when the player is within the source's maxDistance; both
				// sides are compared squared.
				if (HUD.Instance != null && (FPSPlayer.Instance.CachedTransform.position - ai.CachedTransform.position).sqrMagnitude <= source.maxDistance * source.maxDistance)
					HUD.Instance.OnClickerSound(ai.CachedTransform, period);
			}
			lastClickTime = Time.time;
			yield return new WaitForSeconds(period);
		}
	}
}
