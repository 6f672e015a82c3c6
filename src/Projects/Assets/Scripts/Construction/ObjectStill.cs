/*
 * Runs pot stills, placed objects that keep finished crafted items until the player comes close
 * enough to collect them. A static set tracks every live still and serves nearest-still,
 * distance-range and count-by-item queries. Trigger enter and exit events track whether the player
 * is inside, and that feeds the shared IsNearPotStill flag. While items are waiting, a HUD label
 * shows how many there are. Save and Load keep the prefab, item ID, manual-placement flag and
 * pending crafted items as versioned binary.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public partial class PotStill : Construction
{
	/// <summary>
	/// Filled in Start and emptied in OnDestroy, so it holds only stills that have started and are
	/// not yet destroyed.
	/// </summary>
	public static HashSet<PotStill> AllPotStills = new HashSet<PotStill>();

	/// <summary>
	/// Compares distances in the horizontal plane only; with no match it returns null and leaves
	/// the out distance at float.MaxValue, and because the test is &lt;= a tie goes to the still
	/// found later in the set.
	/// </summary>
	public static PotStill GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestPotStillSqrDistance)
	{
		PotStill nearestPotStill = null;
		nearestPotStillSqrDistance = float.MaxValue;
		foreach (PotStill potStill in AllPotStills)
		{
			if (bCheckPlayerVisibility && !potStill.IsVisibleByPlayer)
			{
				continue;
			}

			position.y = potStill.CachedTransform.position.y;   //ignore height
			float sqrDistance = (potStill.CachedTransform.position - position).sqrMagnitude;
			if (sqrDistance <= nearestPotStillSqrDistance)
			{
				nearestPotStill = potStill;
				nearestPotStillSqrDistance = sqrDistance;
			}
		}

		return nearestPotStill;
	}

	/// <summary>
	/// Skips manually placed stills and adds the others whose squared horizontal distance to the
	/// player lies within the inclusive range [minSquareDistance, maxSquareDistance].
	/// </summary>
	public static void GetPotStills(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		//get player position
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;

		foreach (PotStill potStill in AllPotStills)
		{
			if (potStill.IsPlacedManually)
			{
				continue;
			}

			playerPosition.y = potStill.CachedTransform.position.y;   //ignore height
			float sqrDistance = (playerPosition - potStill.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
			{
				//add potStill to objectsList
				objectsList.Add(new ConstructionData(potStill.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.POT_STILL, true));
			}
		}
	}

	/// <summary>
	/// Counts every registered still whose ItemID matches, placed manually or not.
	/// </summary>
	public static int GetPotStillsCount(int itemID)
	{
		int count = 0;
		//count pot stills with specific ID and return the sum value
		foreach (PotStill potStill in AllPotStills)
		{
			if (potStill.ItemID == itemID)
			{
				count++;
			}
		}
		return count;
	}
}

public partial class PotStill : Construction
{
	private ThreeDimensionalLabel lootLabel;

	public float VisibilityDistance = 10;
	private float sqrVisibilityDistance;

	public float LootLabelHeightOffset = 1f;

	private bool bLoaded = false;
	private bool bHasPlayerInside = false;
	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	/// <summary>
	/// Last value written to IsNearPotStill, so the shared flag is only written when the state
	/// actually changes.
	/// </summary>
	private bool bCanBeInteractedWith = false;

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.POT_STILL;
	}

	private void checkState()
	{
		// The player counts as near only while inside the trigger and while the still is visible
		// to the player.
		bool newState = bHasPlayerInside && IsVisibleByPlayer;

		if (bCanBeInteractedWith != newState)
		{
			bCanBeInteractedWith = newState;
			GameClient.player.PlayerData.IsNearPotStill = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		// Only a still that was not loaded from save data is registered as a special object here;
		// Load sets bLoaded so restored stills skip this step.
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.PotStill);
			bLoaded = true;
		}

		AllPotStills.Add(this);
	}

	public void OnTriggerEnter(Collider col)
	{
		// Only colliders on layer 11 change the inside state, and the flag guard skips repeated
		// enters.
		if (bHasPlayerInside == false && col.gameObject.layer == 11)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside == true && col.gameObject.layer == 11)
		{
			bHasPlayerInside = false;
			checkState();
		}
	}

	void OnTriggerStay(Collider col)
	{
		// Pending items are handed over each physics step that a layer-11 collider is still
		// inside, which covers items added while the player stands there.
		if (col.gameObject.layer == 11 && CraftedItemsList.size > 0)
		{
			giveLootToPlayer();
		}
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		bool bVisible = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;

		// The label is created only when the still is visible and items are waiting; after the
		// items are collected it stays, showing empty text.
		if (bVisible && lootLabel == null && CraftedItemsList.size > 0)
		{
			lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false);
		}
		else if (!bVisible && lootLabel != null)
		{
			freeLootLabel();
		}

		if (bVisible && lootLabel != null)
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
		// Clears the player-near state on destruction so IsNearPotStill is not left set; this is
		// skipped when no player exists.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}

		AllPotStills.Remove(this);
	}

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
			// Each pending entry goes through CompleteItemCraft, and the list is cleared
			// afterwards so nothing is handed over twice.
			for (int i = 0; i < CraftedItemsList.size; i++)
			{
				var craftData = CraftedItemsList.buffer[i];

				//add
				GameClient.player.CompleteItemCraft(craftData, null);
			}

			CraftedItemsList.Clear();
		}
	}

	private void updateLootLabelText()
	{
		string lootText = string.Empty;

		if (CraftedItemsList.size > 0)
		{
			int count = 0;
			for (int i = 0; i < CraftedItemsList.size; i++)
			{
				// Adds up the quantities of all entries, so entries of 2 and 3 show a count of 5;
				// a total of zero leaves the text empty.
				count += CraftedItemsList.buffer[i].Quantity;
			}

			if (count > 0)
			{
				lootText = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), count.ToString());
			}
		}

		lootLabel.Label.text = lootText;
	}

	private void freeLootLabel()
	{
		if (lootLabel != null)
		{
			HUD.Instance.FreeStatic3DLabel(lootLabel);
			lootLabel = null;
		}
	}

	private static byte version = 1;
	public static void Save(BinaryWriter writer, GameObject go)
	{
		// Field order here must match Load: version, prefab name, item ID, manual flag, then a
		// count followed by each crafted entry.
		writer.Write(version);

		PotStill potStill = go.GetComponent<PotStill>();

		writer.Write(potStill.PrefabName);
		writer.Write(potStill.ItemID);
		writer.Write(potStill.IsPlacedManually);

		//save crafted items
		writer.Write(potStill.CraftedItemsList.size);
		for (int i = 0; i < potStill.CraftedItemsList.size; i++)
		{
			var craftData = potStill.CraftedItemsList.buffer[i];
			craftData.Save(writer);
		}
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		string name = reader.ReadString();
		// The saved prefab name is used as a Resources path to create the still again.
		GameObject go = Resources.Load<GameObject>(name);
		GameObject newGO = (GameObject)Instantiate(go);
		PotStill potStill = newGO.GetComponent<PotStill>();
		potStill.PrefabName = name;
		potStill.ItemID = reader.ReadInt32();

		// Data from version 0 has no manual-placement flag, so the prefab's own value is kept.
		if (loadedVersion >= 1)
		{
			potStill.IsPlacedManually = reader.ReadBoolean();
		}

		//crafted items, will be immediately given when player appear near pot still
		potStill.CraftedItemsList.Clear();
		for (int i = 0, count = reader.ReadInt32(); i < count; i++)
		{
			var craftData = new CraftedItemData();
			craftData.Load(reader);
			potStill.CraftedItemsList.Add(craftData);
		}

		// Restored stills get ManualConstructionItemID set to -1 and bLoaded set to true, which
		// stops Start from registering them again.
		potStill.ManualConstructionItemID = -1;
		potStill.bLoaded = true;

		return potStill.CachedGameObject;
	}
}
