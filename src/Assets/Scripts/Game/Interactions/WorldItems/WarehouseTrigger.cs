/*
 * Each storage joins AllWarehouses in Awake and leaves it in OnDestroy; Initialize builds its
 * ItemsStorage from a WarehouseItem and fills it from the item's drop list. TryToOpen checks the
 * linked quest, the key item and the code lock before open shows the storage in the inventory
 * window, and walking out of the trigger closes it again. Start registers a storage for saving
 * once, or destroys a map-placed one when a loaded save already holds the same storage at that
 * spot; Save and Load write and rebuild it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/** Storage construction (chest, refrigerator, withdrawal-only box): holds its ItemsStorage, which the inventory window opens. */
public class WarehouseTrigger : Construction
{
	public enum Types
	{
		SIMPLE_STORAGE
	}

	public static BetterList<WarehouseTrigger> AllWarehouses = new BetterList<WarehouseTrigger>();
	private static byte version = 0;

	public Types Type = Types.SIMPLE_STORAGE;

	[NonSerialized]
	[HideInInspector]
	public ItemsStorage Warehouse;

	private int requiredItemID = -1;
	private int linkedQuestID = -1;
	private int code;
	private int codeItemID = -1;
	private List<int> digitsWithScuffMark;
	private bool bAutoVanish;
	// A loot box reports its first opening to the tasks
	private bool bOpened;
	private bool bLoaded;

	public static void GetWarehouses(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 point = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < AllWarehouses.size; i++)
		{
			WarehouseTrigger w = AllWarehouses[i];
			if (w.IsPlacedManually) continue;

			// Height is levelled to the storage's, so only horizontal distance is measured against
			// the inclusive square range; manually placed storages are left out.
			point.y = w.CachedTransform.position.y;
			float d = (point - w.CachedTransform.position).sqrMagnitude;
			if (d >= minSquareDistance && d <= maxSquareDistance)
			{
				objectsList.Add(new ConstructionData(w.CachedTransform, d, ConstructionData.ConstructionTypes.WAREHOUSE, true));
			}
		}
	}

	public static int GetWarehouseCount(int itemID)
	{
		int count = 0;
		for (int i = 0; i < AllWarehouses.size; i++)
		{
			if (AllWarehouses[i].ItemID == itemID) count++;
		}
		return count;
	}

	public override void Initialize(Item item)
	{
		WarehouseItem it = (WarehouseItem)item;
		PrefabName = it.PrefabName;
		ItemID = it.ID;
		Warehouse = new ItemsStorage();
		// The number of storages registered at this moment is added to the base, so the ID depends
		// on the order in which storages are created.
		Warehouse.ServerID = Player.PlacedWarehousesInitialServerID + AllWarehouses.size;
		Warehouse.WeightLimit = it.WeightLimit;
		Warehouse.ExpirationRateMultiplicator = it.ExpirationRateModifier;
		Warehouse.bFoodOnly = it.IsRefrigerator;
		Warehouse.bWithdrawalOnly = it.WithdrawalOnly;
		applyDescription(it);
		// A negative drop list means no loot: the storage counts as already opened, so it reports
		// no first opening to the tasks and skips its code lock.
		bOpened = it.DropListID < 0;
		if (!bOpened)
		{
			ItemsStorage loot = GameClient.player.GenerateChest(it.DropListID, null);
			if (loot != null) Warehouse.Merge(loot);
		}
	}

	private void applyDescription(WarehouseItem it)
	{
		requiredItemID = it.RequiredItemID;
		linkedQuestID = it.LinkedQuestID;
		code = it.Code;
		codeItemID = it.CodeItemID;
		digitsWithScuffMark = it.DigitsWithScuffMark;
		bAutoVanish = it.AutoVanish;
	}

	/** Registers the warehouse for saving even if it never comes into the scene (the purgatory's special warehouse). */
	public void ForceSave()
	{
		GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Warehouse);
		bLoaded = true;
	}

	public void TryToOpen()
	{
		// Without a storage, or while the linked quest is not active, nothing happens and no
		// message is shown.
		if (Warehouse == null || (linkedQuestID >= 0 && !GameClient.player.PlayerData.IsQuestActive(linkedQuestID)))
		{
			return;
		}
		if (requiredItemID >= 0)
		{
			// The key only needs to be in the inventory; nothing here takes it away.
			List<Item> keys = GameClient.player.Inventory.GetItemsByID(requiredItemID);
			if (keys == null || keys.Count == 0)
			{
				HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/ObjectInteractionIsNotPossible").Replace("{x}", ShopsManager.S.GetAnyShopItem(requiredItemID).Title), 1.5f, UIColors.Instance.EmptyChestMessageColor);
				return;
			}
		}
		// The code lock asks only before the first opening; once open runs, bOpened is set and
		// later attempts go straight to open.
		if (code > 0 && !bOpened)
		{
			List<Item> codeItems = GameClient.player.Inventory.GetItemsByID(codeItemID);
			// The player is told the code when the inventory holds the item of codeItemID.
			CodeLockWindow.DoesPlayerKnowCode = codeItems != null && codeItems.Count > 0;
			CodeLockWindow.Code = code.ToString();
			CodeLockWindow.DigitsWithScuffMark = digitsWithScuffMark;
			CodeLockWindow.OnEnteredCorrectCode = open;
			UIWindowsManager.OpenWindow<CodeLockWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			return;
		}
		open();
	}

	private void open()
	{
		if (!bOpened)
		{
			bOpened = true;
			GameClient.player.tasksManager.OnPlayerOpenedLootBox(Type);
		}
		InventoryWindow.CurrentWarehouse = Warehouse;
		// through the HUD's inventory button, which the window's close button unchecks to close it
		HUD.Instance.InventoryButton.IsChecked = true;
	}

	protected override void Awake()
	{
		base.Awake();
		AllWarehouses.Add(this);
	}

	protected override void Start()
	{
		// a storage that the map places comes back from the save of a continued game: the saved one stays
		for (int i = 0; i < AllWarehouses.size && !bLoaded && ManualConstructionItemID >= 0; i++)
		{
			WarehouseTrigger w = AllWarehouses[i];
			// A squared distance under 0.01 means the two storages lie within 0.1 units of each
			// other.
			if (w.bLoaded && w.IsPlacedManually && w.ItemID == ManualConstructionItemID && (w.CachedTransform.position - CachedTransform.position).sqrMagnitude < 0.01f)
			{
				// Deactivated first because Destroy takes effect only at the end of the frame,
				// while base.Start and registration must not run for it.
				CachedGameObject.SetActive(false);
				Destroy(CachedGameObject);
				return;
			}
		}
		base.Start();
		// bLoaded, also set by Load and ForceSave, keeps a storage from being registered for
		// saving twice.
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Warehouse);
			bLoaded = true;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Vanishes only after it has been opened, once it is empty, and not while the inventory
		// window shows it.
		if (bAutoVanish && bOpened && Warehouse != null && Warehouse.ItemsCount == 0 && InventoryWindow.CurrentWarehouse != Warehouse)
		{
			Destroy(CachedGameObject);
		}
	}

	// The storage closes when the player walks away from it
	private void OnTriggerExit(Collider col)
	{
		if ((col.gameObject.layer != 11 && col.gameObject.tag != "Player") || Warehouse == null || InventoryWindow.CurrentWarehouse != Warehouse)
		{
			return;
		}
		InventoryWindow window = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
		if (window == null) return;
		// While windows are animating, closing is left to InventoryWindow through RequestClosure.
		if (UIWindowsManager.IsAnimating)
			InventoryWindow.RequestClosure = true;
		else
			window.Close();
	}

	private void OnDestroy()
	{
		AllWarehouses.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		// The field order here must match the reads in Load.
		writer.Write(version);
		WarehouseTrigger w = go.GetComponent<WarehouseTrigger>();
		writer.Write(w.PrefabName);
		writer.Write(w.ItemID);
		writer.Write(w.IsPlacedManually);
		writer.Write(w.bOpened);
		w.Warehouse.Save(writer);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();
		string prefabName = reader.ReadString();
		// Instantiate runs Awake, which already adds the copy to AllWarehouses.
		WarehouseTrigger w = (WarehouseTrigger)Instantiate(Resources.Load<WarehouseTrigger>(prefabName));
		w.PrefabName = prefabName;
		w.ItemID = reader.ReadInt32();
		w.IsPlacedManually = reader.ReadBoolean();
		// Restoring bOpened keeps the first-opening report from firing again.
		w.bOpened = reader.ReadBoolean();
		w.Warehouse = new ItemsStorage();
		w.Warehouse.Load(reader);
		// Quest, key, code and vanish rules are not saved but come back from the item's current
		// description; when the ID is not found they keep their defaults (-1 and 0), so no lock or
		// key is asked for.
		WarehouseItem item = ShopsManager.S.GetAnyShopItem(w.ItemID) as WarehouseItem;
		if (item != null) w.applyDescription(item);
		// -1 keeps Start's search for saved duplicates from running for this copy.
		w.ManualConstructionItemID = -1;
		w.bLoaded = true;
		return w.CachedGameObject;
	}
}
