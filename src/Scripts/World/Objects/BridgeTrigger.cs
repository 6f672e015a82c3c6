/*
 * Keeps a static count of trigger volumes that a layer-11 collider is inside, with a per-instance
 * flag so each trigger adds at most one, and takes its share back on exit or destruction.
 */
using UnityEngine;

/// <summary>
/// Counts bridge triggers the player is currently inside
/// </summary>
public class BridgeTrigger : CachedMonoBehaviour
{
	static int enteredTriggersCount = 0;
	public static bool IsAnyBridgeEntered()
	{
		return enteredTriggersCount > 0;
	}

	bool bEntered = false;

	public void OnDestroy()
	{
		if (bEntered)
		{
			bEntered = false;
			--enteredTriggersCount;
		}
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!bEntered && col.gameObject.layer == 11)
		{
			bEntered = true;
			++enteredTriggersCount;
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bEntered && col.gameObject.layer == 11)
		{
			bEntered = false;
			--enteredTriggersCount;
		}
	}
}
