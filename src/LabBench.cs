/*
 * Models a placed lab bench that holds crafted items until the player picks them up. Each started
 * bench joins a static set, which is used to find the nearest bench, list benches by distance and
 * count benches by item ID; a bench leaves the set when destroyed. Trigger events from layer 11
 * track whether the player is inside. checkState combines that with visibility and updates the
 * player's IsNearLabBench flag. Queued items are handed over on arrival or while the player stays
 * in the trigger, and OnUpdate shows their total on a 3D label. Save and Load share one field
 * order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LabBench : Construction
{
	public float VisibilityDistance = 10.0f;
	public float LootLabelHeightOffset = 1.0f;
	
	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	private ThreeDimensionalLabel lootLabel;
	private float sqrVisibilityDistance;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bCanBeInteractedWith;

	public static HashSet<LabBench> AllLabBenches = new HashSet<LabBench>();
	private static byte version = 0;

	/// <summary>
	/// Each bench is measured on its own height, so only horizontal distance counts. Because the
	/// test uses &lt;=, a tie goes to the later bench. With no eligible bench the result is null
	/// and the out distance stays float.MaxValue.
	/// </summary>
	public static LabBench GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestLabBenchSqrDistance)
	{
		LabBench nearest = null;
		nearestLabBenchSqrDistance = float.MaxValue;

		foreach (LabBench labBench in AllLabBenches)
		{
			if (bCheckPlayerVisibility && !labBench.IsVisibleByPlayer) continue;

			position.y = labBench.CachedTransform.position.y;
			float sqrDist = (labBench.CachedTransform.position - position).sqrMagnitude;
			if (sqrDist <= nearestLabBenchSqrDistance)
			{
				nearest = labBench;
				nearestLabBenchSqrDistance = sqrDist;
			}
		}

		return nearest;
	}

	/// <summary>
	/// Manually placed benches are skipped. Both bounds are inclusive and squared: min 4 and max
	/// 100 keep benches between 2 and 10 units away on the flat plane.
	/// </summary>
	public static void GetLabBenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;

		foreach (LabBench labBench in AllLabBenches)
		{
			if (labBench.IsPlacedManually) continue;
			
			playerPos.y = labBench.CachedTransform.position.y;
			float sqrDist = (playerPos - labBench.CachedTransform.position).sqrMagnitude;
			if (sqrDist >= minSquareDistance && sqrDist <= maxSquareDistance)
			{
				objectsList.Add(new ConstructionData(labBench.CachedTransform, sqrDist, ConstructionData.ConstructionTypes.LAB_BENCH, true));
			}
		}
	}

	public static int GetLabBenchesCount(int itemID)
	{
		int count = 0;
		foreach (LabBench labBench in AllLabBenches)
		{
			if (labBench.ItemID == itemID)
				count++;
		}
		return count;
	}
	
	#region CONSTRUCTION

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}
	
	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.LAB_BENCH;
	}

	#endregion

	private void checkState()
	{
		// Player data is written only when the combined state flips, so the per-frame call from
		// OnUpdate does not rewrite it each frame.
		bool newState = bHasPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != newState)
		{
			bCanBeInteractedWith = newState;
			GameClient.player.PlayerData.IsNearLabBench = bCanBeInteractedWith;
		}
	}

	#region MONOBEHAVIOUR

	protected override void Start()
	{
		base.Start();

		// Squared once so OnUpdate can compare against squared distances, e.g. 10 becomes 100.
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;

		// Benches built by Load already have bLoaded set, so they skip this registration.
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.LabBench);
			bLoaded = true;
		}

		AllLabBenches.Add(this);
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

	void OnTriggerStay(Collider col)
	{
		if (col.gameObject.layer == 11 && CraftedItemsList.size > 0)
		{
			giveLootToPlayer();
		}
	}
	
	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// The label is created only when the bench is in range and has items. It is freed when the
		// bench goes out of range, and otherwise is repositioned and its text refreshed every
		// frame.
		bool bCanPlaceLabel = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
			
		if (bCanPlaceLabel && lootLabel == null && CraftedItemsList.size > 0)
		{
			lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor);
		}
		else if (!bCanPlaceLabel && lootLabel != null)
		{
			freeLootLabel();
		}
			
		if (bCanPlaceLabel && lootLabel != null)
		{
			lootLabel.Initialize(CachedTransform.position, LootLabelHeightOffset);
		}

		if (lootLabel != null)
		{
			updateLootLabelText();
		}

		checkState();
	}

	public void OnDestroy()
	{
		// HasPlayer is checked first because checkState writes to GameClient.player.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}
		
		AllLabBenches.Remove(this);
	}
	#endregion
	
	public void AddCraftData(CraftedItemData craftData)
	{
		CraftedItemsList.Add(craftData);
		if (bHasPlayerInside)
		{
			giveLootToPlayer();
		}
	}
	
	private void giveLootToPlayer()
	{
		if (CraftedItemsList.size > 0)
		{
			for (int i = 0; i < CraftedItemsList.size; ++i)
			{
				CraftedItemData craftedItemData = CraftedItemsList.buffer[i];
				GameClient.player.CompleteItemCraft(craftedItemData, null);
			}
			// The list is cleared only after the loop, so every queued item is completed exactly
			// once per call.
			CraftedItemsList.Clear();
		}
	}

	private void updateLootLabelText()
	{
		string lootLabelText = string.Empty;

		if (CraftedItemsList.size > 0)
		{
			// Quantities are summed across entries, e.g. 2 and 3 give 5. If the total is zero, the
			// label text is left empty.
			int totalQuantity = 0;
			for (int i = 0; i < CraftedItemsList.size; ++i)
			{
				totalQuantity += CraftedItemsList.buffer[i].Quantity;
			}

			if (totalQuantity > 0)
			{
				lootLabelText = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), totalQuantity.ToString());
			}
		}
			
		lootLabel.Label.text = lootLabelText;
	}

	private void freeLootLabel()
	{
		if (lootLabel != null)
		{
			HUD.Instance.FreeStatic3DLabel(lootLabel);
			lootLabel = null;
		}
	}
	
	public static void Save(BinaryWriter writer, GameObject go)
	{
		// The version byte comes first, and every later field must keep the order that Load reads
		// it in.
		writer.Write(version);
		
		LabBench lab = go.GetComponent<LabBench>();
		writer.Write(lab.PrefabName);
		writer.Write(lab.ItemID);
		writer.Write(lab.IsPlacedManually);
		writer.Write(lab.CraftedItemsList.size);
		for (int i = 0; i < lab.CraftedItemsList.size; ++i)
		{
			CraftedItemData craftItemData = lab.CraftedItemsList.buffer[i];
			craftItemData.Save(writer);
		}
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();
		string prefabName = reader.ReadString();

		// The saved prefab name is used as a Resources path, so the prefab must still exist under
		// that name.
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject go = (GameObject)Instantiate(prefab);
		LabBench pot = go.GetComponent<LabBench>();
		pot.PrefabName = prefabName;
		
		pot.ItemID = reader.ReadInt32();
		pot.IsPlacedManually = reader.ReadBoolean();
		// The list is cleared so that only the saved items are kept, whatever the instantiated
		// prefab held.
		pot.CraftedItemsList.Clear();

		int count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			CraftedItemData craftItemData = new CraftedItemData();
			craftItemData.Load(reader);
			pot.CraftedItemsList.Add(craftItemData);
		}

		pot.ManualConstructionItemID = -1;
		pot.bLoaded = true;
		return pot.CachedGameObject;
	}
}
