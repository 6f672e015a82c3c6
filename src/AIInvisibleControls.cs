using System;
using UnityEngine;

/** An invisible mob shows itself only while it attacks. */
[Serializable]
public class AIInvisibleControls
{
	public bool IsInvisible;

	private bool bShown;

	/** Whether the mob can be seen now (its health bar, the radar). */
	public bool ShowStuff
	{
		get { return !IsInvisible || bShown; }
	}

	public void StateChange(Transform mob, MobState state, bool isAttacking)
	{
		if (!IsInvisible)
			return;
		// Renderers are fetched on every change, so children added later are hidden or shown too.
		bShown = isAttacking || state == MobState.Attacking;
		Renderer[] renderers = mob.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].enabled = bShown;
	}
}
