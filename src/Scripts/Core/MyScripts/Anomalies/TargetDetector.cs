/*
 * Keeps the colliders that entered the trigger and count as targets, and each frame picks the
 * nearest live one as CurrentTarget. TargetIsNew is raised only when the target changes to a
 * non-null one, and nothing here clears it.
 */
using System.Collections.Generic;
using UnityEngine;

/** Trigger around an aggressive anomaly: follows the nearest player or monster inside it. */
public class TargetDetector : CachedMonoBehaviour
{
	[System.NonSerialized]
	public List<int> NotAffectedMobs;
	[System.NonSerialized]
	public Transform CurrentTarget;
	[System.NonSerialized]
	public bool TargetIsNew;

	private List<Transform> candidates = new List<Transform>();

	public void MonsterKilled(Transform mob)
	{
		candidates.Remove(mob);
	}

	private void OnTriggerEnter(Collider col)
	{
		GameObject go = col.gameObject;
		// Layer 11 or the Player tag is enough. Otherwise the object needs a CharacterDamage whose
		// ID is not in NotAffectedMobs, and a null list excludes no mob.
		bool bTarget = go.layer == 11 || go.tag == "Player";
		if (!bTarget)
		{
			CharacterDamage mob = go.GetComponent<CharacterDamage>();
			bTarget = mob != null && (NotAffectedMobs == null || !NotAffectedMobs.Contains(mob.ID));
		}
		if (bTarget && !candidates.Contains(col.transform))
			candidates.Add(col.transform);
	}

	private void OnTriggerExit(Collider col)
	{
		candidates.Remove(col.transform);
	}

	private void Update()
	{
		Transform nearest = null;
		float nearestDistance = float.MaxValue;
		// Runs backwards so that RemoveAt on a destroyed or inactive entry leaves the indices
		// still to visit unchanged.
		for (int i = candidates.Count - 1; i >= 0; i--)
		{
			Transform candidate = candidates[i];
			if (candidate == null || !candidate.gameObject.activeInHierarchy)
			{
				candidates.RemoveAt(i);
				continue;
			}
			float distance = (candidate.position - CachedTransform.position).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = candidate;
			}
		}
		if (nearest != CurrentTarget)
		{
			CurrentTarget = nearest;
			TargetIsNew = nearest != null;
		}
	}
}
