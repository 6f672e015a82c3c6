/*
 * Metal workbench constructions. A static set supports nearest and distance-range queries on the
 * horizontal plane. Layer-11 trigger entry and exit track whether the player is inside. checkState
 * combines that with visibility and writes PlayerData.IsNearMetalWorkbench only when the result
 * changes. Save and Load store a version byte, the prefab name, the item ID and the
 * placed-manually flag. Load sets bLoaded so Start skips registering the special object.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MetalWorkbench : Construction
{
	public static HashSet<MetalWorkbench> AllMetalWorkbenches = new HashSet<MetalWorkbench>();
	private static byte version = 1;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	/// <summary>
	/// Skips benches the player cannot see and measures only horizontal distance. It returns null
	/// and float.MaxValue when no visible bench exists. Because the comparison is &lt;=, a tie goes
	/// to the bench visited later.
	/// </summary>
	public static MetalWorkbench GetNearest(Vector3 position, out float nearestMetalWorkbenchSqrDistance)
	{
		MetalWorkbench nearestMetalbench = null;
		nearestMetalWorkbenchSqrDistance = float.MaxValue;
		foreach (MetalWorkbench metalWorkbench in AllMetalWorkbenches)
		{
			if (!metalWorkbench.IsVisibleByPlayer)
			{
				continue;
			}
			// Position is a struct parameter, so copying each bench's height into it changes only
			// the local copy. The vertical offset then drops out of the distance.
			position.y = metalWorkbench.CachedTransform.position.y;
			float distance = (metalWorkbench.CachedTransform.position - position).sqrMagnitude;
			if (distance <= nearestMetalWorkbenchSqrDistance)
			{
				nearestMetalbench = metalWorkbench;
				nearestMetalWorkbenchSqrDistance = distance;
			}
		}
		return nearestMetalbench;
	}

	/// <summary>
	/// Unlike GetNearest, this includes benches that are not visible. Both range bounds are
	/// inclusive squared distances. Results are appended to the caller's list without clearing it.
	/// </summary>
	public static void GetMetalWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		foreach (MetalWorkbench metalWorkbench in AllMetalWorkbenches)
		{
			position.y = metalWorkbench.CachedTransform.position.y;
			float distance = (position - metalWorkbench.CachedTransform.position).sqrMagnitude;
			if (distance >= minSquareDistance && distance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(metalWorkbench.CachedTransform, distance, ConstructionData.ConstructionTypes.METAL_WORKBENCH, true));
		}
	}

	public static int GetMetalWorkbenchesCount(int itemID)
	{
		int count = 0;
		foreach (MetalWorkbench metalWorkbench in AllMetalWorkbenches)
		{
			if (metalWorkbench.ItemID == itemID)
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
		return RecipeData.Types.METAL_WORKBENCH;
	}

	void checkState()
	{
		bool canBeInteractedWith = bHasPlayerInside && IsVisibleByPlayer;
		// The shared player flag is written only when this bench's own state flips.
		if (bCanBeInteractedWith != canBeInteractedWith)
		{
			bCanBeInteractedWith = canBeInteractedWith;
			GameClient.player.PlayerData.IsNearMetalWorkbench = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		// A bench loaded from a save already has bLoaded set, so it skips RegisterSpecialObject.
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.MetalWorkbench);
			bLoaded = true;
		}
		AllMetalWorkbenches.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// Runs every update because visibility can change while the player stays inside the
		// trigger.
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
		// If the player was inside, the player flag is cleared here. GameClient.HasPlayer guards
		// that write.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}
		AllMetalWorkbenches.Remove(this);
	}

	/// <summary>
	/// Writes the version byte, prefab name, item ID and placed-manually flag, in the order Load
	/// reads them.
	/// </summary>
	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		MetalWorkbench metalWorkbench = go.GetComponent<MetalWorkbench>();
		writer.Write(metalWorkbench.PrefabName);
		writer.Write(metalWorkbench.ItemID);
		writer.Write(metalWorkbench.IsPlacedManually);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte v = reader.ReadByte();
		var prefabName = reader.ReadString();
		// The prefab is found in Resources by the saved name and instantiated.
		GameObject hqPrefab = Resources.Load<GameObject>(prefabName);
		var go = (GameObject)Instantiate(hqPrefab);
		MetalWorkbench metalWorkbench = go.GetComponent<MetalWorkbench>();
		metalWorkbench.PrefabName = prefabName;
		metalWorkbench.ItemID = reader.ReadInt32();
		// Version 0 data has no placed-manually flag.
		if (v >= 1)
		{
			metalWorkbench.IsPlacedManually = reader.ReadBoolean();
		}
		// Loaded benches always get a ManualConstructionItemID of -1.
		metalWorkbench.ManualConstructionItemID = -1;
		metalWorkbench.bLoaded = true;
		return metalWorkbench.CachedGameObject;
	}
}
