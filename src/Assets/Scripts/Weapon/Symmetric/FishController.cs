using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fish in the water. It swims about where it was put until it bites the lure of a FishingRod (the rod picks the
/// nearest one and its FishType); caught, it gives the player the catch of its type and is gone; slipped off the hook,
/// it swims off.
/// </summary>
public class FishController : CachedMonoBehaviour
{
	// The drop lists of the catch, by FishTypes (SMALL, POISONOUS, WEED, LARGE); -1 for none.
	public int[] CatchDropListIDs = new int[0];
	public float SwimRadius = 5.0f;
	public float SwimSpeed = 1.0f;

	[HideInInspector] public FishTypes FishType;
	[HideInInspector] public bool HasBitten;

	private static readonly List<FishController> allFish = new List<FishController>();

	private Vector3 home;
	private Vector3 swimTarget;

	/// <param name="sqrDistance">The square of the nearest fish's distance.</param>
	public static FishController GetNearest(Vector3 position, out float sqrDistance)
	{
		FishController nearest = null;
		sqrDistance = float.MaxValue;
		for (int i = 0; i < allFish.Count; ++i)
		{
			float d = (allFish[i].CachedTransform.position - position).sqrMagnitude;
			if (d < sqrDistance)
			{
				nearest = allFish[i];
				sqrDistance = d;
			}
		}
		return nearest;
	}

	private void Awake()
	{
		home = CachedTransform.position;
		swimTarget = home;
	}

	private void OnEnable()
	{
		allFish.Add(this);
	}

	private void OnDisable()
	{
		allFish.Remove(this);
	}

	private void Update()
	{
		if (HasBitten) { return; }

		Vector3 way = swimTarget - CachedTransform.position;
		float step = SwimSpeed * Time.deltaTime;
		if (way.magnitude > step)
		{
			CachedTransform.position += way.normalized * step;
		}
		else
		{
			CachedTransform.position = swimTarget;
			Vector2 offset = Random.insideUnitCircle * SwimRadius;
			swimTarget = home + new Vector3(offset.x, 0.0f, offset.y);
		}
	}

	public void OnCaught()
	{
		int type = (int)FishType;
		if (type < CatchDropListIDs.Length && CatchDropListIDs[type] >= 0)
		{
			GameClient.player.GiveItemsFromChest(CatchDropListIDs[type]);
		}
		GameClient.player.PlayerStatistics.TotalCaughtFishCount++;
		Destroy(CachedGameObject);
	}

	public void OnSlipped()
	{
		float angle = Random.Range(0.0f, 2.0f * Mathf.PI);
		swimTarget = home + new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * SwimRadius;
	}
}
