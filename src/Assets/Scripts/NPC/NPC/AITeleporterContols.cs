/*
 * On each hit, with a TeleportProbability percent chance, moves the mob to a navmesh point
 * MinDistance to MaxDistance meters from the player in a random horizontal direction. If no
 * walkable point lies within MaxDistance of that spot, the mob stays where it is.
 */
using System;
using UnityEngine;

/** A teleporter mob, hit by the player, may jump to a point near him. */
[Serializable]
public class AITeleporterContols
{
	public bool IsTeleporter;
	public float TeleportProbability = 50f;
	public float MinDistance = 3f;
	public float MaxDistance = 8f;

	public void OnHit(AI ai, FPSPlayer player, int walkableMask)
	{
		if (UnityEngine.Random.Range(0f, 100f) >= TeleportProbability)
			return;
		Vector3 direction = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
		Vector3 point = player.CachedTransform.position + direction * UnityEngine.Random.Range(MinDistance, MaxDistance);
		NavMeshHit hit;
		if (NavMesh.SamplePosition(point, out hit, MaxDistance, walkableMask))
			ai.CachedTransform.position = hit.position;
	}
}
