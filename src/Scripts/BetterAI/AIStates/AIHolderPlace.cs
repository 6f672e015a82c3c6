using System.Collections.Generic;
using UnityEngine;

/** Marks a place where a holder mob settles (its position and rotation); a place holds one mob at a time. */
public class AIHolderPlace : MonoBehaviour
{
	private static List<AIHolderPlace> places = new List<AIHolderPlace>();

	private bool bTaken;

	/** Takes the free place nearest to position (null if none is free). */
	public static Transform GetHoldPlace(Vector3 position)
	{
		AIHolderPlace nearest = null;
		float nearestDistance = float.MaxValue;
		for (int i = 0; i < places.Count; i++)
		{
			AIHolderPlace place = places[i];
			float distance = (place.transform.position - position).sqrMagnitude;
			if (!place.bTaken && distance < nearestDistance)
			{
				nearest = place;
				nearestDistance = distance;
			}
		}
		if (nearest == null)
			return null;
		nearest.bTaken = true;
		return nearest.transform;
	}

	public static void ReturnHoldPlace(Transform place)
	{
		for (int i = 0; i < places.Count; i++)
		{
			if (places[i].transform == place)
				places[i].bTaken = false;
		}
	}

	private void Awake()
	{
		places.Add(this);
	}

	private void OnDestroy()
	{
		places.Remove(this);
	}
}
