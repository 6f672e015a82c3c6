/*
 * Tracks which Item occupies each equipment slot, keeps reference counts and a bitmask of the
 * properties granted by equipped items, and drives weapon selection. InsertItem and RemoveItem
 * update the slot map, the equipped-ID set, the property counts and the Weapons array together,
 * then raise onSlotChanged. The selected weapon is an index into WeaponSlots stored in
 * GameClient.player.PlayerData; the private WeaponIndex setter changes it, has FPSPlayer switch
 * weapons when one exists, and raises onWeaponIndexChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Centralizes the various backpack/inventory slots and makes the management more centralized.
/// </summary>
public class InventorySlots
{
	#region Constants

	public const int ArtifactSlotsLimit = 7;
	public const int DefaultUnlockedArtifactSlots = 1;
	public const int BeltSlotsCount = 7;
	public const int BodyArmorSlotID = 1;
	public const int AnomaliesDetectorSlotID = 2;
	public const int HeavyWeaponSlotID = 3;
	public const int HelmetSlotID = 4;
	public const int KnifeSlotID = 5;
	public const int LightWeaponSlotID = 6;
	public const int FlashlightSlotID = 7;
	public const int UnarmedSlotID = 8;
	public const int PlasmaCollectorSlotID = 9;
	public const int BootsSlotID = 10;
	public const int FarmingToolsSlotID = 11;
	public const int BackpackSlotID = 12;
	public const int FirstArtifactSlotID = 40;

	/// <summary>
	/// Belt slots use IDs 20 to 26 (FirstBeltItemSlotID up to FirstBeltItemSlotID + BeltSlotsCount
	/// - 1), which IsItemEquipped searches.
	/// </summary>
	public const int FirstBeltItemSlotID = 20;

	#endregion

	#region Events and Action Handlers

	public Action<int, Item, Item> onSlotChanged;
	public Action onWeaponIndexChanged;

	#endregion

	#region Members

	public long PropertiesMask = 0L;

	/// <summary>
	/// Keyed by slot ID; a slot holds at most one item, and a missing key means the slot is empty.
	/// </summary>
	private Dictionary<int, Item> slotsMap = new Dictionary<int, Item>();
	private HashSet<int> equippedItemsIDsSet = new HashSet<int>();

	/// <summary>
	/// Position in this array is the weapon index. Unarmed is last (index 5), and weapon cycling
	/// relies on it as the stop.
	/// </summary>
	private readonly int[] WeaponSlots = new int[] { LightWeaponSlotID, HeavyWeaponSlotID, FarmingToolsSlotID, KnifeSlotID, FlashlightSlotID, UnarmedSlotID };
	private Item[] Weapons = new Item[7];

	/// <summary>
	/// Parallel lists: PropertiesAmount[k] counts how many equipped items grant Properties[k], and
	/// a property is removed when its count reaches zero.
	/// </summary>
	public List<int> Properties = new List<int>();
	public List<int> PropertiesAmount = new List<int>();

	#endregion

	#region Properties

	/// <summary>
	/// Example: weapon index 0 gives LightWeaponSlotID (6); an index outside 0 to 5 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int WeaponSlotID => WeaponSlots[ GameClient.player.PlayerData.WeaponIndex ];
	public int WeaponSlotsCount => WeaponSlots.Length;
	public int WeaponsCount => Weapons.Length;
	private int WeaponIndex
	{
		get
		{
			return GameClient.player.PlayerData.WeaponIndex;
		}
		set
		{
			// Only a real change acts, so selecting the current weapon again neither re-switches
			// the weapon nor raises the event.
			if (GameClient.player.PlayerData.WeaponIndex != value)
			{
				GameClient.player.PlayerData.WeaponIndex = value;
				if (FPSPlayer.Instance != null)
				{
					FPSPlayer.Instance.SynchronizeWeapons();
					FPSPlayer.Instance.SwitchWeapon( (WeaponItem)Weapons[ GameClient.player.PlayerData.WeaponIndex ] );
				}
				onWeaponIndexChanged?.Invoke();
			}
		}
	}

	public bool AreAllWeaponSlotsEmpty
	{
		get
		{
			// The flashlight slot is skipped, so a held flashlight alone still counts as all
			// empty.
			for (int i = 0; i < WeaponSlots.Length; ++i)
			{
				int weaponSlotID = WeaponSlots[i];
				if (weaponSlotID == FlashlightSlotID)
					continue;
				if (Weapons[i] != null)
					return false;
			}
			return true;
		}
	}

	#endregion

	#region Public Methods

	#region Resetting

	public void Reset()
	{
		slotsMap.Clear();
		equippedItemsIDsSet.Clear();
		for (int i = 0; i < Weapons.Length; ++i)
		{
			Weapons[i] = null;
		}
		Properties.Clear();
		PropertiesMask = 0L;
		PropertiesAmount.Clear();
	}

	public void RefreshProperties()
	{
		PropertiesMask = 0;
		for (int i = 0; i < Properties.Count; ++i)
		{
			// Each property is a bit position, and because entries are unique, adding equals OR.
			// Example: Properties {3, 5} gives 8 + 32 = 40. A long shift uses only the low six
			// bits of the count, so property 64 would set bit 0.
			long bit = 1L << Properties[i];
			PropertiesMask += bit;
		}
	}

	#endregion

	#region Weapon Management

	public WeaponItem GetWeapon(int index)
	{
		return index >= 0 && index < Weapons.Length ? (WeaponItem)Weapons[index] : null;
	}

	public void NextWeapon()
	{
		if (!UI.CanProcessHUDHotKey())
			return;

		bool fishingAllowed = FishingRod.IsFishingAllowed();
		int weaponIndex = GameClient.player.PlayerData.WeaponIndex;
		// The scan wraps at WeaponSlots.Length, and because the Unarmed index always qualifies, a
		// full cycle stops within six steps of this seven-step budget. Example: from index 5 it
		// wraps to 0 and moves on past empty entries.
		int weaponsToEvaluate = Weapons.Length;
		while (weaponsToEvaluate > 0)
		{
			--weaponsToEvaluate;

			++weaponIndex;
			if (weaponIndex >= WeaponSlots.Length)
			{
				weaponIndex = 0;
			}
			WeaponItem weapon = (WeaponItem)Weapons[weaponIndex];
			if ((weapon != null && (weapon.WeaponType != WeaponItem.Types.FISHING_ROD || fishingAllowed)) || (weaponIndex == WeaponSlots.Length - 1)) //Unarmed
			{
				WeaponIndex = weaponIndex;
				break;
			}
		}
	}

	public void PreviousWeapon()
	{
		if (!UI.CanProcessHUDHotKey())
			return;

		bool fishingAllowed = FishingRod.IsFishingAllowed();
		int weaponIndex = GameClient.player.PlayerData.WeaponIndex;
		int weaponsToEvaluate = Weapons.Length;
		while (weaponsToEvaluate > 0)
		{
			--weaponsToEvaluate;

			--weaponIndex;
			// Example: from index 0 this wraps to 5, Unarmed, which is always accepted.
			if (weaponIndex < 0)
			{
				weaponIndex = WeaponSlots.Length - 1;
			}
			WeaponItem weapon = (WeaponItem)Weapons[weaponIndex];
			if ((weapon != null && (weapon.WeaponType != WeaponItem.Types.FISHING_ROD || fishingAllowed)) || (weaponIndex == WeaponSlots.Length - 1)) //Unarmed
			{
				WeaponIndex = weaponIndex;
				break;
			}
		}
	}

	public void SelectWeapon( int slotID )
	{
		if (slotID == UnarmedSlotID)
		{
			SetWeapon(null);
		}
		else
		{
			Item item = GetItemForSlot(slotID);
			if (item != null)
			{
				WeaponItem weaponItem = (WeaponItem)item;
				// Can't pull out fishing rod here
				if (weaponItem.WeaponType == WeaponItem.Types.FISHING_ROD && !FishingRod.IsFishingAllowed())
					return;
				SetWeapon(weaponItem);
			}
		}
	}

	public void SetWeapon(WeaponItem weaponItem)
	{
		// Matching is by reference. Passing null selects the first empty entry, and an item that
		// is not found leaves the selection unchanged.
		for (int i = 0; i < Weapons.Length; ++i)
		{
			if (Weapons[i] == weaponItem)
			{
				WeaponIndex = i;
				break;
			}
		}
	}

	public int GetWeaponIndex()
	{
		return GameClient.player.PlayerData.WeaponIndex;
	}

	/// <summary>
	/// Sets the index directly, skipping both the change check and FPSPlayer switching; the event
	/// fires even when the value is unchanged.
	/// </summary>
	public void ForceWeaponIndex(int weaponIndex)
	{
		GameClient.player.PlayerData.WeaponIndex = weaponIndex;
		onWeaponIndexChanged?.Invoke();
	}
	#endregion

	#region Equipment

	public void InsertItem(Item item, int slotID, bool bSynchronize = true)
	{
		// Equip it
		item.Equip();
		// Captured before the slot is overwritten so onSlotChanged can report the replaced item.
		Item prevItem = GetItemForSlot(slotID);

		GameClient.player.ChangeItemSlot(item, slotID);
		if (slotsMap.ContainsKey(slotID))
		{
			slotsMap.Remove(slotID);
		}
		slotsMap.Add(slotID, item);
		equippedItemsIDsSet.Add( item.ID );

		List<int> itemProperties = item.Properties;
		for (int i = 0; i < itemProperties.Count; ++i)
		{
			int index = Properties.IndexOf(itemProperties[i]);
			if (index >= 0)
			{
				++PropertiesAmount[index];
			}
			else
			{
				Properties.Add(itemProperties[i]);
				PropertiesAmount.Add(1);
				// The mask is rebuilt only when a new property appears; a higher count leaves the
				// set of bits unchanged.
				RefreshProperties();
			}
		}
		// Fishing rod should not be equipped if fishing is not allowed.
		if (bSynchronize && item.Type == Item.Types.WEAPON)
		{
			WeaponItem weapon = (WeaponItem)item;
			if (weapon.WeaponType == WeaponItem.Types.FISHING_ROD && !FishingRod.IsFishingAllowed())
			{
				// The rod is still stored in Weapons below, but selection and weapon switching are
				// skipped.
				bSynchronize = false;
			}
		}
		for (int i = 0; i < WeaponSlots.Length; ++i)
		{
			int weaponSlotID = WeaponSlots[i];
			if (weaponSlotID == slotID)
			{
				Weapons[i] = item;
				if (bSynchronize)
				{
					// Auto swap if the weapon is not valid
					if (Weapons[GameClient.player.PlayerData.WeaponIndex] == null)
					{
						// This writes straight to PlayerData instead of going through WeaponIndex,
						// so no switch happens here. Example: if index 0 is empty, inserting into
						// HeavyWeaponSlotID sets index 1; the check below then finds WeaponSlotID
						// 3 and shows the item.
						GameClient.player.PlayerData.WeaponIndex = i;
						onWeaponIndexChanged?.Invoke();
					}

					// If we switch to this weapon, show it instantly
					if (WeaponSlotID == weaponSlotID)
					{
						if (FPSPlayer.Instance != null)
						{
							FPSPlayer.Instance.SynchronizeWeapons();
							FPSPlayer.Instance.SwitchWeapon( (WeaponItem)item );
						}
						onWeaponIndexChanged?.Invoke();
					}
				}
				break;
			}
		}
		onSlotChanged?.Invoke(slotID, prevItem, item);
	}

	public void ReEquipItems()
	{
		foreach (Item item in slotsMap.Values)
		{
			item.UnEquip();
			item.Equip();
		}
	}

	public void RemoveItem(Item item)
	{
		item.UnEquip();
		// SlotID 0 means the item is in no slot, so such an item only gets UnEquip.
		if (item.SlotID != 0)
		{
			int slotID = item.SlotID;
			List<int> itemProperties = item.Properties;
			for (int i = 0; i < itemProperties.Count; ++i)
			{
				int index = Properties.IndexOf(itemProperties[i]);
				if (index >= 0)
				{
					--PropertiesAmount[index];
					if (PropertiesAmount[index] <= 0)
					{
						Properties.RemoveAt(index);
						PropertiesAmount.RemoveAt(index);
						RefreshProperties();
					}
				}
			}
			slotsMap.Remove(slotID);
			equippedItemsIDsSet.Remove( item.ID );
			GameClient.player.ChangeItemSlot(item, 0);
			for (int i = 0; i < WeaponSlots.Length; ++i)
			{
				int weaponSlotID = WeaponSlots[i];
				if (weaponSlotID == slotID && Weapons[i] != null)
				{
					Weapons[i] = null;
					// The selected index is kept; only the weapon shown is cleared, and only when
					// the removed weapon was the one selected.
					if (WeaponSlotID == weaponSlotID && FPSPlayer.Instance != null)
					{
						FPSPlayer.Instance.SynchronizeWeapons();
						FPSPlayer.Instance.SwitchWeapon(null);
					}
					onWeaponIndexChanged?.Invoke();
					break;
				}
			}
			onSlotChanged?.Invoke(slotID, item, null);
		}
	}

	public bool IsItemEquipped(Item item, out int slotID)
	{
		slotID = item.SlotID;
		// Belt items are found by searching slots 20 to 26 for the same ID, and the first match
		// supplies slotID.
		if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
		{
			for (int i = FirstBeltItemSlotID; i < (FirstBeltItemSlotID + BeltSlotsCount); ++i)
			{
				Item checkItem = GetItemForSlot(i);
				if (checkItem != null && checkItem.ID == item.ID)
				{
					slotID = i;
					return true;
				}
			}
		}
		return item.SlotID > 0;
	}

	public int GetSlotID( Item.EquipmentTypes equipmentType )
	{
		// Types without a case, such as belt items, get 0, which GetItemForSlot treats as no slot
		// and answers null.
		int slot = 0;
		switch (equipmentType)
		{
			case Item.EquipmentTypes.ANOMALY_DETECTOR:
				slot = AnomaliesDetectorSlotID;
				break;
			case Item.EquipmentTypes.BACKPACK:
				slot = BackpackSlotID;
				break;
			case Item.EquipmentTypes.BOOTS:
				slot = BootsSlotID;
				break;
			case Item.EquipmentTypes.FARMING_TOOLS:
				slot = FarmingToolsSlotID;
				break;
			case Item.EquipmentTypes.FLASHLIGHT:
				slot = FlashlightSlotID;
				break;
			case Item.EquipmentTypes.HEAVY_WEAPON:
				slot = HeavyWeaponSlotID;
				break;
			case Item.EquipmentTypes.HELMET:
				slot = HelmetSlotID;
				break;
			case Item.EquipmentTypes.KNIFE:
				slot = KnifeSlotID;
				break;
			case Item.EquipmentTypes.LIGHT_WEAPON:
				slot = LightWeaponSlotID;
				break;
			case Item.EquipmentTypes.PLASMA_COLLECTOR:
				slot = PlasmaCollectorSlotID;
				break;
			case Item.EquipmentTypes.VEST:
				slot = BodyArmorSlotID;
				break;
		}
		return slot;
	}

	public Item GetItemForSlot(Item.EquipmentTypes equipmentType)
	{
		int slot = GetSlotID(equipmentType);
		return GetItemForSlot(slot);
	}

	public Item GetItemForSlot(int slotID)
	{
		Item item = null;
		if ( slotID > 0 && slotsMap.TryGetValue(slotID, out item) )
		{
			return item;
		}
		return null;
	}

	public bool IsItemEquipped( int itemID )
	{
		return equippedItemsIDsSet.Contains( itemID );
	}

	#endregion
	
	#endregion

}
