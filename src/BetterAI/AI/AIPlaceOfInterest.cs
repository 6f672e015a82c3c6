using System.Collections.Generic;
using UnityEngine;

/** Places that wandering mobs go to for their stuff. */
public static class AIPlaceOfInterest
{
	private static List<Transform> candidates = new List<Transform>();

	/** A random place of the type whose squared distance from position is at most maxSqrDistance, and at least minDistance away. */
	public static Transform GetSomePOI(POIType type, Vector3 position, float maxSqrDistance, float minDistance)
	{
		HashSet<EntityController> trees;
		if (type != POIType.TheTree || !EntityController.ActiveEntitiesMap.TryGetValue(EntityController.EntityTypes.TREE, out trees))
			return null;
		candidates.Clear();
		foreach (EntityController tree in trees)
		{
			float distance = (tree.CachedTransform.position - position).sqrMagnitude;
			if (distance <= maxSqrDistance && distance >= minDistance * minDistance)
				candidates.Add(tree.CachedTransform);
		}
		return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
	}
}
