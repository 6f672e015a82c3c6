/*
 * Workbenches join AllWorkbenches in Start and leave it in OnDestroy. Trigger contacts with layer
 * 11 colliders set bHasPlayerInside, and checkState, run on those contacts and on every OnUpdate,
 * combines that flag with IsVisibleByPlayer and writes PlayerData.IsNearWorkbench only when the
 * combined result changes. Save writes the prefab, item ID and manual flag that Load reads back
 * into a new instance.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/** Workbench construction: the player near it may craft its recipes. */
public class Workbench : Construction
{
	public static HashSet<Workbench> AllWorkbenches = new HashSet<Workbench>();
	private static byte version = 0;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	public static Workbench GetNearest(Vector3 position, out float nearestWorkbenchSqrDistance)
	{
		Workbench nearestWorkbench = null;
		nearestWorkbenchSqrDistance = float.MaxValue;
		foreach (Workbench workbench in AllWorkbenches)
		{
			if (!workbench.IsVisibleByPlayer)
			{
				continue;
			}
			position.y = workbench.CachedTransform.position.y;
			float distance = (workbench.CachedTransform.position - position).sqrMagnitude;
			// With <=, the last workbench met at an equal distance wins, and HashSet order is
			// unspecified; with no visible workbench the result is null and the distance
			// float.MaxValue.
			if (distance <= nearestWorkbenchSqrDistance)
			{
				nearestWorkbench = workbench;
				nearestWorkbenchSqrDistance = distance;
			}
		}
		return nearestWorkbench;
	}

	public static void GetWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		foreach (Workbench workbench in AllWorkbenches)
		{
			// The height is levelled to the workbench's, so the inclusive range tests horizontal
			// distance only.
			position.y = workbench.CachedTransform.position.y;
			float distance = (position - workbench.CachedTransform.position).sqrMagnitude;
			if (distance >= minSquareDistance && distance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(workbench.CachedTransform, distance, ConstructionData.ConstructionTypes.WORKBENCH, true));
		}
	}

	public static int GetWorkbenchesCount(int itemID)
	{
		int count = 0;
		foreach (Workbench workbench in AllWorkbenches)
		{
			if (workbench.ItemID == itemID)
			{
				++count;
			}
		}
		return count;
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.WORKBENCH;
	}

	void checkState()
	{
		bool canBeInteractedWith = bHasPlayerInside && IsVisibleByPlayer;
		// Writing only on change avoids setting the player's flag every frame.
		if (bCanBeInteractedWith != canBeInteractedWith)
		{
			bCanBeInteractedWith = canBeInteractedWith;
			GameClient.player.PlayerData.IsNearWorkbench = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Workbench);
			bLoaded = true;
		}
		// Added only in Start, so a workbench is not found by GetNearest before its first Start.
		AllWorkbenches.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = false;
			checkState();
		}
	}

	public void OnDestroy()
	{
		// A workbench destroyed with the player inside clears the flag it set, when a player still
		// exists.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}
		AllWorkbenches.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		Workbench workbench = go.GetComponent<Workbench>();
		writer.Write(workbench.PrefabName);
		writer.Write(workbench.ItemID);
		writer.Write(workbench.IsPlacedManually);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte v = reader.ReadByte();
		string prefabName = reader.ReadString();
		GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(prefabName));
		Workbench workbench = go.GetComponent<Workbench>();
		workbench.PrefabName = prefabName;
		workbench.ItemID = reader.ReadInt32();
		workbench.IsPlacedManually = reader.ReadBoolean();
		workbench.ManualConstructionItemID = -1;
		// bLoaded keeps Start from registering the loaded workbench for saving again.
		workbench.bLoaded = true;
		return workbench.CachedGameObject;
	}
}
