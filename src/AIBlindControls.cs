using System;
using UnityEngine;

/** A blind mob finds its target by ear only: it searches at random points around what it heard, and gives up after some tries. */
[Serializable]
public class AIBlindControls
{
	public bool IsBlind;
	public float SearchRadius = 5f;
	public int SearchAttempts = 3;

	[NonSerialized]
	public bool SearchingFailed;

	private int attemptsLeft;
	private Vector3 searchPoint;
	private bool bHasSearchPoint;

	public void Init(BetterAI ai)
	{
		Start();
	}

	/** A new search begins. */
	public void Start()
	{
		attemptsLeft = SearchAttempts;
		bHasSearchPoint = false;
		SearchingFailed = false;
	}

	/** The target was found: the search starts over from it. */
	public void OnSeenTarget(Vector3 position, Vector3 targetPosition)
	{
		Start();
	}

	public Vector3 GetTargetPosition(Vector3 position, Vector3 heardPosition)
	{
		Vector3 flatOffset = searchPoint - position;
		flatOffset.y = 0f;
		// A new point is picked when there is none yet or the mob is within 1 unit of it on the
		// ground plane.
		if (!bHasSearchPoint || flatOffset.sqrMagnitude < 1f)
		{
			// The first point costs no attempt. With 3 attempts the third arrival sets
			// SearchingFailed, and new points are still given after that.
			if (bHasSearchPoint && --attemptsLeft <= 0)
				SearchingFailed = true;
			Vector2 offset = UnityEngine.Random.insideUnitCircle * SearchRadius;
			searchPoint = heardPosition + new Vector3(offset.x, 0f, offset.y);
			bHasSearchPoint = true;
		}
		return searchPoint;
	}
}
