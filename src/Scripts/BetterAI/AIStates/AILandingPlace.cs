using System.Collections.Generic;
using UnityEngine;

/** Marks a place where flying mobs land. */
public class AILandingPlace : MonoBehaviour
{
	private static List<AILandingPlace> places = new List<AILandingPlace>();

	/** The landing place nearest to position within maxDistance; without one, the ground under position. */
	public static bool GetBestLanding(out Vector3 landing, Vector3 position, float maxDistance)
	{
		landing = position;
		float nearestDistance = maxDistance * maxDistance;
		bool bFound = false;
		for (int i = 0; i < places.Count; i++)
		{
			Vector3 placePosition = places[i].transform.position;
			float distance = (placePosition - position).sqrMagnitude;
			if (distance <= nearestDistance)
			{
				landing = placePosition;
				nearestDistance = distance;
				bFound = true;
			}
		}
		RaycastHit hit;
		if (!bFound && Physics.Raycast(position, Vector3.down, out hit, float.PositiveInfinity, 1 << 10))
			landing = hit.point;
		return bFound;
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
