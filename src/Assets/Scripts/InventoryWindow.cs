/*
 * Runs the inventory screen: it lists the player's unequipped items grouped by type, shows weapon,
 * equipment, artifact and belt slot buttons, describes the selected item, and handles
 * drag-and-drop, equipping, using, selling and throwing items away. If the static CurrentWarehouse
 * is set before the window wakes, the window also shows a second list for that storage, moves
 * items between the two lists, and hides the slots. fillInventoryList and fillWarehouseList
 * rebuild the rows from the player's inventory or from the warehouse, and they run again after
 * inventory, warehouse and filter changes. onSlotButtonCheck records the selection that
 * UpdateCharacteristics and the button handlers act on. A drag grows in ProcessDragging and ends
 * in onGlobalUIEvent, which either cancels it or routes the drop by cursor area and DNDMode.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryWindow : UIWindow
{
	/// <summary>
	/// Chooses which info box showSpecialWarehouseMessage shows when a storage refuses deposits;
	/// getSpecialMessageType derives it from the storage's flags.
	/// </summary>
	private enum SpecialMessageType
	{
		PURGATORY_STORAGE,
		STOVE,
		GENERAL
	}

	/// <summary>
	/// How a drag started. EQUIP_ITEM comes from an inventory row, UNEQUIP_OR_REPLACE_ITEM from a
	/// slot button, and WITHDRAW_ITEM from a warehouse row. processDrop and isDropPossible branch
	/// on it, and ProcessDragging uses it to pick the drag threshold.
	/// </summary>
	public enum DNDMode
	{
		EQUIP_ITEM,
		UNEQUIP_OR_REPLACE_ITEM,
		WITHDRAW_ITEM
	}

	private enum ThrowAwayButtonPhases
	{
		DEFAULT,
		EXCHANGE_FOR_SKILL_POINTS,
		EXCHANGE_FOR_CRYSTALS
	}

	private enum SlotTypes
	{
		DEFAULT,
		SPECIAL
	}

	private enum ActionButtonStates
	{
		USE,
		REPAIR
	}

	private enum FilterIconStates
	{
		DEFAULT,
		ACTIVE
	}

	/// <summary>
	/// The numeric values index filterIconsList and warehouseFilterIconsList directly. NONE (-1)
	/// means no filter is chosen yet and is never used as an index. The next and previous buttons
	/// cycle through 0 to maxFilterIndex.
	/// </summary>
	private enum FilterGroups
	{
		NONE = -1,
		ALL,
		WEAPONS,
		EQUIPMENT,
		RESOURCES,
		ARTIFACTS
	}

	/// <summary>
	/// Sets both which types the ALL filter shows and the order of their groups in the list.
	/// fillInventoryList and fillWarehouseList walk this array in order, so a type missing here
	/// never appears under ALL.
	/// </summary>
	public static readonly Item.Types[] AllItemTypesOrder = new Item.Types[27]
	{
		Item.Types.SPECIAL,
		Item.Types.PACKED,
		Item.Types.WEAPON,
		Item.Types.WEAPON_MODIFIER,
		Item.Types.AMMO,
		Item.Types.THROWABLE,
		Item.Types.ARMOR,
		Item.Types.BACKPACK,
		Item.Types.ARTIFACT,
		Item.Types.HEALTH_KIT,
		Item.Types.REMEDY,
		Item.Types.SLEEPING_BAG,
		Item.Types.VIP,
		Item.Types.FIREWOOD,
		Item.Types.EXPLOSIVE,
		Item.Types.SIREN,
		Item.Types.COLLECTIBLE,
		Item.Types.RESURRECTION,
		Item.Types.BATTERY,
		Item.Types.OPENABLE_QUEST_ITEM,
		Item.Types.QUEST,
		Item.Types.DEMOLITION_CHARGE,
		Item.Types.BOOK,
		Item.Types.BLUEPRINT,
		Item.Types.FLASHLIGHT_BATTERY,
		Item.Types.DRINK,
		Item.Types.FOOD
	};

	/// <summary>
	/// Types listed under the WEAPONS filter.
	/// </summary>
	public static readonly Item.Types[] WeaponTypesOrder = new Item.Types[2]
	{
		Item.Types.WEAPON,
		Item.Types.WEAPON_MODIFIER
	};

	/// <summary>
	/// Types listed under the EQUIPMENT filter.
	/// </summary>
	public static readonly Item.Types[] EquipmentTypesOrder = new Item.Types[3]
	{
		Item.Types.ARMOR,
		Item.Types.BACKPACK,
		Item.Types.SLEEPING_BAG
	};

	/// <summary>
	/// Types listed under the ARTIFACTS filter.
	/// </summary>
	public static readonly Item.Types[] ArtifactsTypesOrder = new Item.Types[1] { Item.Types.ARTIFACT };

	/// <summary>
	/// Types listed under the RESOURCES filter, in display order. TRAP appears here but not in
	/// AllItemTypesOrder, so items of that type are listed only while this filter is active.
	/// </summary>
	public static readonly Item.Types[] ResourcesTypesOrder = new Item.Types[21]
	{
		Item.Types.HEALTH_KIT,
		Item.Types.PACKED,
		Item.Types.REMEDY,
		Item.Types.VIP,
		Item.Types.AMMO,
		Item.Types.THROWABLE,
		Item.Types.FIREWOOD,
		Item.Types.TRAP,
		Item.Types.EXPLOSIVE,
		Item.Types.SIREN,
		Item.Types.COLLECTIBLE,
		Item.Types.RESURRECTION,
		Item.Types.BATTERY,
		Item.Types.OPENABLE_QUEST_ITEM,
		Item.Types.QUEST,
		Item.Types.DEMOLITION_CHARGE,
		Item.Types.BOOK,
		Item.Types.BLUEPRINT,
		Item.Types.FLASHLIGHT_BATTERY,
		Item.Types.DRINK,
		Item.Types.FOOD
	};

	/// <summary>
	/// A one-shot callback for when the window closes. Close hands it to
	/// UIWindowsManager.OnAnimationsEnd and then sets it to null, so each assignment fires at most
	/// once.
	/// </summary>
	public static System.Action OnClosed = null;

	/// <summary>
	/// The storage that the next window opens against. It must be set before Awake, because Awake
	/// only builds warehouseList and subscribes to the storage when this is non-null. OnDestroy
	/// sets it back to null.
	/// </summary>
	public static ItemsStorage CurrentWarehouse = null;

	/// <summary>
	/// Set from outside to ask the window to close. LateUpdate acts on it once no window animation
	/// is running, and OnDestroy clears it.
	/// </summary>
	public static bool RequestClosure = false;

	/// <summary>
	/// Mirrors bStackSelected only while UpdateCharacteristics runs. It is set at the start and
	/// forced back to false at the end, so it reads true only during that call.
	/// </summary>
	public static bool IsStackSelected = false;

	public UIListView InventoryListView;

	public UIListView WarehouseListView;

	public UIControlsGroup CharacteristicsGroup;

	public UIControlsGroup FilterIconsGroup;

	public UIControlsGroup WarehouseFilterIconsGroup;

	public UIControlsGroup EquipmentSlotsGroup;

	public UIControlsGroup WeaponsSlotsGroup;

	public UIControlsGroup ArtifactSlots;

	public UIControlsGroup BeltSlots;

	public AnimatedInventoryItem ExchangeAnimationItem;

	public UICustomButton CloseButton;

	public UICustomButton ActionButton;

	public UICustomButton SellButton;

	public UICustomButton ThrowAwayButton;

	public UICustomButton RecipesEnumerationButton;

	public UICustomButton NextFilterButton;

	public UICustomButton PreviousFilterButton;

	public UICustomButton WarehouseNextFilterButton;

	public UICustomButton WarehousePreviousFilterButton;

	public UICustomButton WarehouseMoveButton;

	public UICustomButton WarehouseMoveAllToWarehouseButton;

	public UICustomButton WarehouseMoveAllToInventoryButton;

	public UITexture DropNotPossibleIcon;

	public UITexture DropSwapIcon;

	public UITexture DraggedItemDynamicTexture;

	public UISprite Header;

	public UISprite InventoryHeader;

	public UISprite WarehouseHeader;

	public UISprite TableBackground;

	public UISprite TableHeader;

	public UISprite EquipmentBackground;

	public UISprite WeaponsBackground;

	public UISprite WeaponSlotsBackground;

	public UISprite EquipmentSlotsBackground;

	public UISprite ArtifactSlotsBackground;

	public UISprite BeltSlotsBackground;

	public UILabel HeaderLabel;

	public UILabel InventoryLabel;

	public UILabel WarehouseLabel;

	public UILabel InventoryWeightLabel;

	public UILabel WarehouseWeightLabel;

	public UILabel CurrentFilterLabel;

	public UILabel WarehouseCurrentFilterLabel;

	public UILabel WeaponSlotsLabel;

	public UILabel EquipmentSlotsLabel;

	public UILabel ArtifactSlotsLabel;

	public UILabel BeltSlotsLabel;

	public UILabel ItemTitleLabel;

	public UILabel ItemDescriptionLabel;

	public UILabel NoItemsLabel;

	public UILabel NoCharacteristicsLabel;

	public UILabel WarehouseNoItemsLabel;

	public UILabel WeightLabel;

	public float xRepairStateLabelOffset;

	public GameObject Slots;

	public GameObject Warehouse;

	public GameObject SlotButtonPrefab;

	public GameObject CharacteristicPrefab;

	public GameObject FilterIconPrefab;

	public float xRightAlignedCharacteristicPos;

	/// <summary>
	/// DNDEquipArea, DNDRemovalArea and DNDWarehouseArea are cursor regions in the same space as
	/// UI.GetCursorPosition. Each is tested with halfDraggedIconSize as a margin, so the icon
	/// counts as inside once its edge overlaps the region.
	/// </summary>
	public Rect DNDEquipArea;

	public Rect DNDRemovalArea;

	public Rect DNDWarehouseArea;

	/// <summary>
	/// Drag thresholds are horizontal distances. ProcessDragging compares only the x part of the
	/// accumulated delta against them.
	/// </summary>
	public float InventoryDraggingThreshold = 10f;

	public float SlotsDraggingThreshold = 10f;

	/// <summary>
	/// The one row or slot button that is currently checked, or null. onSlotButtonCheck keeps it
	/// unique by unchecking the previous button. The fill methods uncheck it when its item is no
	/// longer listed.
	/// </summary>
	public UICheckButton CheckedButton;

	private FilterGroups currentFilterGroup = FilterGroups.NONE;

	private FilterGroups currentWarehouseFilterGroup = FilterGroups.NONE;

	private BoxCollider2D BoxCollision;

	private Item.Types[] currentItemTypesOrder = AllItemTypesOrder;

	private Item.Types[] currentWarehouseItemTypesOrder = AllItemTypesOrder;

	private float xDefaultCharacteristicPos;

	private float refreshTime;

	/// <summary>
	/// -1 means the close hotkey is not yet armed. Update arms it 0.2 s after the window stops
	/// animating and sets it to float.MaxValue after the key has fired, so it fires at most once.
	/// </summary>
	private float nextHotKeyTime = -1f;

	/// <summary>
	/// Half the size of the dragged icon. Hit tests add it to every region so that an overlap
	/// counts as a hit. It is computed with integer division, so a 65-pixel width gives 32.
	/// </summary>
	private Vector2 halfDraggedIconSize = Vector2.zero;

	private Vector2 halfSlotButtonCollisionSize = Vector2.zero;

	/// <summary>
	/// The highest FilterGroups value that can be cycled to. Awake derives it from the enum, and
	/// Start creates maxFilterIndex + 1 filter icons.
	/// </summary>
	private int maxFilterIndex;

	/// <summary>
	/// A source of unique negative dictionary keys for non-stackable items, so that two items
	/// sharing an ID get separate rows. It only counts down and is never reset while the window
	/// lives.
	/// </summary>
	private int nextNegativeID = -1;

	/// <summary>
	/// Whether the current selection came from a row holding more than one item. It is copied into
	/// the static IsStackSelected during UpdateCharacteristics.
	/// </summary>
	private bool bStackSelected;

	/// <summary>
	/// Movement collected before a drag begins. cancelDragAndDrop resets it to zero, so each new
	/// press starts counting from nothing.
	/// </summary>
	private Vector2 accumulatedDragDelta = Vector2.zero;

	/// <summary>
	/// DraggedItem is set when a single item is dragged, and DraggedItemsStack when a whole row is
	/// dragged. The drop code prefers the stack's first item whenever the stack is non-empty.
	/// </summary>
	private Item DraggedItem;

	private BetterList<Item> DraggedItemsStack;

	private UICheckButton dndSource;

	private DNDMode dndMode;

	/// <summary>
	/// While true, updateArtifactSlots does nothing. processDropOnSlotsArea sets it around a slot
	/// assignment and then runs one recount itself.
	/// </summary>
	private bool bDisableArtifactSlotsUpdate;

	/// <summary>
	/// Whether the checked row belongs to the warehouse list. onWarehouseMoveButtonClick uses it to
	/// choose the direction of a move.
	/// </summary>
	private bool bSelectedItemIsInWarehouse;

	private BetterList<ItemCharacteristic> itemCharacteristics = new BetterList<ItemCharacteristic>();

	/// <summary>
	/// Scratch map used by the fill methods to group items into rows for one type at a time.
	/// Stackable items are keyed by item ID and non-stackable ones by nextNegativeID. It is cleared
	/// after each type.
	/// </summary>
	private Dictionary<int, InventoryListConfigurator> itemConfiguratorsMap = new Dictionary<int, InventoryListConfigurator>();

	private UIList<UIInventoryButton, InventoryListConfigurator> inventoryList;

	private UIList<UIInventoryButton, InventoryListConfigurator> warehouseList;

	private BetterList<UISlotButton> beltSlotButtons = new BetterList<UISlotButton>();

	private BetterList<UISlotButton> artifactSlotButtons = new BetterList<UISlotButton>();

	/// <summary>
	/// Every slot button, in the order Start creates them. artifactSlotButtons and beltSlotButtons
	/// hold subsets of the same objects.
	/// </summary>
	private BetterList<UISlotButton> slotButtons = new BetterList<UISlotButton>();

	private BetterList<UICharacteristic> characteristicList = new BetterList<UICharacteristic>();

	private BetterList<UISprite> filterIconsList = new BetterList<UISprite>();

	private BetterList<UISprite> warehouseFilterIconsList = new BetterList<UISprite>();

	private BetterList<Item> tempItemsList = new BetterList<Item>();

	/// <summary>
	/// The order in which a multi-unit throw-away destroys items, built by buildDestroyedItemsList
	/// and consumed by the amount selector's callback.
	/// </summary>
	private BetterList<Item> destroyedItemsList = new BetterList<Item>();

	private BetterList<InventoryListConfigurator> tempConfiguratorsList = new BetterList<InventoryListConfigurator>();

	/// <summary>
	/// Static, so it is shared across window instances. OnDestroy resets it to 0 so the next
	/// window's tickAnimation runs its step again.
	/// </summary>
	private static int animationTickCount = 0;

	/// <summary>
	/// The UserData of the checked button. The fill methods compare its item ID against the rows
	/// they build to decide whether the selection survives.
	/// </summary>
	public object CheckedButtonData { get; private set; }

	private Item SelectedItem { get; set; }

	/// <summary>
	/// Changing the filter moves the active icon phase from the old group to the new one, loads
	/// that group's type order and label, scrolls the list back to the top and rebuilds the rows.
	/// Setting the same value does nothing. filterIconsList must already hold an icon for each
	/// group, which Start ensures before its first assignment.
	/// </summary>
	private FilterGroups FilterGroup
	{
		get
		{
			return currentFilterGroup;
		}
		set
		{
			if (currentFilterGroup != value)
			{
				if (currentFilterGroup != FilterGroups.NONE)
				{
					filterIconsList[(int)currentFilterGroup].Phase = 0;
				}
				currentFilterGroup = value;
				filterIconsList[(int)currentFilterGroup].Phase = 1;
				string localizationKey = string.Empty;
				getFilterData(currentFilterGroup, ref currentItemTypesOrder, ref localizationKey);
				CurrentFilterLabel.text = Locale.Instance.Get("UI/Inventory/FilterGroups/" + localizationKey);
				inventoryList.ResetScrolling();
				fillInventoryList();
			}
		}
	}

	/// <summary>
	/// The warehouse list's copy of FilterGroup. It uses warehouseFilterIconsList and
	/// warehouseList, so it may only be set when a warehouse is open.
	/// </summary>
	private FilterGroups WarehouseFilterGroup
	{
		get
		{
			return currentWarehouseFilterGroup;
		}
		set
		{
			if (currentWarehouseFilterGroup != value)
			{
				if (currentWarehouseFilterGroup != FilterGroups.NONE)
				{
					warehouseFilterIconsList[(int)currentWarehouseFilterGroup].Phase = 0;
				}
				currentWarehouseFilterGroup = value;
				warehouseFilterIconsList[(int)currentWarehouseFilterGroup].Phase = 1;
				string localizationKey = string.Empty;
				getFilterData(currentWarehouseFilterGroup, ref currentWarehouseItemTypesOrder, ref localizationKey);
				WarehouseCurrentFilterLabel.text = Locale.Instance.Get("UI/Inventory/FilterGroups/" + localizationKey);
				warehouseList.ResetScrolling();
				fillWarehouseList();
			}
		}
	}

	public bool IsSelectedItemIsInWarehouse
	{
		get
		{
			return bSelectedItemIsInWarehouse;
		}
	}

	/// <summary>
	/// Orders rows of the same item type by descending ID; any other pair compares as equal. Rows
	/// with IDs 5 and 9 sort as 9 then 5. Each sort in the fill methods covers a single type, so
	/// this decides the order within a type group.
	/// </summary>
	private static int InventoryListConfiguratorsComparator(InventoryListConfigurator data, InventoryListConfigurator anotherData)
	{
		Item item = ((data.ItemsStack.size > 0) ? data.ItemsStack.buffer[0] : null);
		Item item2 = ((anotherData.ItemsStack.size > 0) ? anotherData.ItemsStack.buffer[0] : null);
		if (item != null && item2 != null && item.Type == item2.Type)
		{
			if (item.ID < item2.ID)
			{
				return 1;
			}
			if (item.ID > item2.ID)
			{
				return -1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Decides whether an item gets its own row instead of being merged with others of the same ID.
	/// This is true for books that are part of a series, items that require or have activations,
	/// artifacts, and armor whose equipment type is ARTIFACT. The rows of such items are keyed by
	/// the item object rather than its ID, which is why every lookup branches on this method.
	/// </summary>
	public static bool IsItemNonStackable(Item item)
	{
		if (item.Type == Item.Types.BOOK)
		{
			BookItem bookItem = (BookItem)item;
			return bookItem.IsPartOfSeries;
		}
		return item.RequiresActivation || item.ActivationsCount > 0 || item.Type == Item.Types.ARTIFACT || (item.Type == Item.Types.ARMOR && item.EquipmentType == Item.EquipmentTypes.ARTIFACT);
	}

	/// <summary>
	/// Maps a group to its type array and localization key. NONE matches no case and leaves both
	/// references untouched.
	/// </summary>
	private void getFilterData(FilterGroups filterGroup, ref Item.Types[] typesOrder, ref string localizationKey)
	{
		switch (filterGroup)
		{
		case FilterGroups.ALL:
			typesOrder = AllItemTypesOrder;
			localizationKey = "All";
			break;
		case FilterGroups.ARTIFACTS:
			typesOrder = ArtifactsTypesOrder;
			localizationKey = "Artifacts";
			break;
		case FilterGroups.EQUIPMENT:
			typesOrder = EquipmentTypesOrder;
			localizationKey = "Equipment";
			break;
		case FilterGroups.RESOURCES:
			typesOrder = ResourcesTypesOrder;
			localizationKey = "Resources";
			break;
		case FilterGroups.WEAPONS:
			typesOrder = WeaponTypesOrder;
			localizationKey = "Weapons";
			break;
		}
	}

	/// <summary>
	/// Sets up everything that does not depend on slot buttons: lists, labels, button handlers, and
	/// event subscriptions. OnDestroy removes the same subscriptions. It calls cancelDragAndDrop so
	/// that all drag icons start hidden.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		ExchangeAnimationItem.Visible = false;
		// warehouseList exists only when a warehouse is set at this point. Every later access to
		// it is guarded by a CurrentWarehouse check.
		inventoryList = new UIList<UIInventoryButton, InventoryListConfigurator>(InventoryListView);
		if (CurrentWarehouse != null)
		{
			warehouseList = new UIList<UIInventoryButton, InventoryListConfigurator>(WarehouseListView);
			Vector2 size = WarehouseMoveAllToInventoryButton.BoxCollision.size;
			size.x = 80f;
			WarehouseMoveAllToInventoryButton.BoxCollision.size = size;
			size = WarehouseMoveAllToWarehouseButton.BoxCollision.size;
			size.x = 80f;
			WarehouseMoveAllToWarehouseButton.BoxCollision.size = size;
		}
		ItemTitleLabel.text = string.Empty;
		ItemDescriptionLabel.text = string.Empty;
		NoCharacteristicsLabel.Visible = false;
		System.Array values = System.Enum.GetValues(typeof(FilterGroups));
		// Enum.GetValues sorts by unsigned magnitude, so NONE (-1) comes last. The array is ALL,
		// WEAPONS, EQUIPMENT, RESOURCES, ARTIFACTS, NONE, and the element before the last is
		// ARTIFACTS, which gives 4.
		maxFilterIndex = (int)values.GetValue(values.Length - 2);
		UI.LoadDynamicTexture(DropNotPossibleIcon, "/HUD/DropNotPossible");
		UI.LoadDynamicTexture(DropSwapIcon, "/HUD/swap");
		halfDraggedIconSize = new Vector2(DraggedItemDynamicTexture.width / 2, DraggedItemDynamicTexture.height / 2);
		cancelDragAndDrop();
		RecipesEnumerationButton.DynamicIconSubFolder = "HUD";
		RecipesEnumerationButton.DynamicIcon = "recipesIcon";
		RecipesEnumerationButton.onClickAction = onRecipesEnumerationButtonClick;
		ActionButton.Visible = false;
		SellButton.Visible = false;
		ThrowAwayButton.Visible = false;
		RecipesEnumerationButton.Visible = false;
		ActionButton.onClickAction = onActionButtonClick;
		SellButton.onClickAction = onSellButtonClick;
		ThrowAwayButton.onClickAction = onThrowAwayButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		NextFilterButton.onClickAction = onNextFilterButtonClick;
		PreviousFilterButton.onClickAction = onPreviousFilterButtonClick;
		HeaderLabel.text = Locale.Instance.Get("UI/Inventory/Header");
		NoItemsLabel.text = Locale.Instance.Get("UI/Inventory/NoItems");
		NoCharacteristicsLabel.text = Locale.Instance.Get("UI/InventoryWindow/NoDescription");
		// Measures the padding between the background and the label's printed width while the
		// label still holds its original text. It must run before the localized texts below are
		// assigned, because ChangeLabelBackgroundWidth reapplies this padding to the new widths.
		float delta = WeaponSlotsBackground.width - WeaponSlotsLabel.printedSize.x;
		WeaponSlotsLabel.text = Locale.Instance.Get("UI/Inventory/WeaponSlotsDescription");
		EquipmentSlotsLabel.text = Locale.Instance.Get("UI/Inventory/EquipmentSlotsDescription");
		// The artifact-slot caption has a separate localization key on the secondary map.
		ArtifactSlotsLabel.text = Locale.Instance.Get((Useful.GetCurrentMapType() == MapTypes.SECONDARY) ? "UI/Inventory/SecondMapArtifactSlotsDescription" : "UI/Inventory/ArtifactSlotsDescription");
		BeltSlotsLabel.text = Locale.Instance.Get("UI/Inventory/BeltSlotsDescription");
		ChangeLabelBackgroundWidth(WeaponSlotsLabel, WeaponSlotsBackground, delta);
		ChangeLabelBackgroundWidth(EquipmentSlotsLabel, EquipmentSlotsBackground, delta);
		ChangeLabelBackgroundWidth(ArtifactSlotsLabel, ArtifactSlotsBackground, delta);
		ChangeLabelBackgroundWidth(BeltSlotsLabel, BeltSlotsBackground, delta);
		GameClient.player.Inventory.onChange += onPlayerInventoryChanged;
		GameClient.player.InventorySlots.onSlotChanged += onInventorySlotChanged;
		UICamera.RegisterGlobalEventCallback(onGlobalUIEvent);
		GameClient.player.PlayerData.OnStrChange += onPlyaerStrengthChange;
		InventoryWeightLabel.Visible = CurrentWarehouse != null;
		if (CurrentWarehouse != null)
		{
			InventoryLabel.text = Locale.Instance.Get("UI/Inventory/Inventory");
			if (CurrentWarehouse.bStoveWarehouse)
			{
				WarehouseLabel.text = Locale.Instance.Get("Items/STOVE");
			}
			else
			{
				// A weight limit of -1 marks the special storage, which gets its own title.
				// updateWarehouseWeight shows a fixed symbol instead of a number for it.
				WarehouseLabel.text = Locale.Instance.Get((CurrentWarehouse.WeightLimit == -1) ? "UI/SpecialWarehouseTitle" : "UI/Warehouse/Header");
			}
			WarehouseNoItemsLabel.text = Locale.Instance.Get("UI/Warehouse/NoItems");
			InventoryWeightLabel.text = string.Empty;
			WarehouseWeightLabel.text = string.Empty;
			WarehouseNextFilterButton.onClickAction = onWarehouseNextFilterButtonClick;
			WarehousePreviousFilterButton.onClickAction = onWarehousePreviousFilterButtonClick;
			WarehouseMoveButton.IsDisabled = true;
			WarehouseMoveButton.onClickAction = onWarehouseMoveButtonClick;
			WarehouseMoveAllToWarehouseButton.onClickAction = onWarehouseMoveAllToWarehouseButtonClick;
			WarehouseMoveAllToInventoryButton.onClickAction = onWarehouseMoveAllToInventoryButtonClick;
			CurrentWarehouse.onChange += onWarehouseChanged;
		}
		bool result = false;
		// On phone resolutions the close button's collider is made taller and shifted down. The
		// out value is not used here.
		if (Useful.IsPhoneResolution(out result))
		{
			UI.ResizeBoxColliderY(CloseButton.BoxCollision, 74f);
			UI.ChangeBoxColliderCenterY(CloseButton.BoxCollision, -16f);
		}
	}

	/// <summary>
	/// Sets the background width to the measured padding plus the label's current printed width,
	/// rounded up to an even number. A padding of 20 and a printed width of 101.4 give 121, which
	/// becomes 122.
	/// </summary>
	private void ChangeLabelBackgroundWidth(UILabel label, UISprite backgroundSprite, float delta)
	{
		int num = Mathf.RoundToInt(delta + label.printedSize.x);
		if ((num & 1) == 1)
		{
			num++;
		}
		backgroundSprite.width = num;
	}

	/// <summary>
	/// Undoes Awake's subscriptions and resets every static field, so the next window starts with
	/// no warehouse, no pending closure and a fresh animation count. The player-based handlers are
	/// removed only when a player still exists.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (GameClient.HasPlayer)
		{
			GameClient.player.Inventory.onChange -= onPlayerInventoryChanged;
			GameClient.player.InventorySlots.onSlotChanged -= onInventorySlotChanged;
			if (CurrentWarehouse != null)
			{
				CurrentWarehouse.onChange -= onWarehouseChanged;
			}
		}
		UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);
		GameClient.player.PlayerData.OnStrChange -= onPlyaerStrengthChange;
		UITexturesManager.Unload(DropNotPossibleIcon);
		UITexturesManager.Unload(DropSwapIcon);
		UITexturesManager.Unload(DraggedItemDynamicTexture);
		CurrentWarehouse = null;
		RequestClosure = false;
		IsStackSelected = false;
		animationTickCount = 0;
	}

	/// <summary>
	/// Builds the slot buttons, characteristic rows and filter icons. It then selects the ALL
	/// filter, which is the first fill of the lists, so it must run after Awake. The slot IDs given
	/// here are the ones that onInventorySlotChanged, OnItemActionButtonClick and
	/// onCloseButtonClick rely on: 6 light weapon, 11 farming tools, 5 knife, 4 helmet, 1 vest, 10
	/// boots, 12 backpack, 40 to 46 artifacts, and 20 to 26 belt.
	/// </summary>
	private void Start()
	{
		UISlotButton component = SlotButtonPrefab.GetComponent<UISlotButton>();
		halfSlotButtonCollisionSize = new Vector2(component.BoxCollision.size.x * 0.5f, component.BoxCollision.size.y * 0.5f);
		UISlotButton uISlotButton = addSlotButton(WeaponsSlotsGroup.CachedGameObject, Item.EquipmentTypes.LIGHT_WEAPON, "LightWeaponSlot", 6);
		configureSlotButton(uISlotButton);
		UISlotButton uISlotButton2 = addSlotButton(WeaponsSlotsGroup.CachedGameObject, Item.EquipmentTypes.FARMING_TOOLS, "FarmingToolsSlot", 11);
		configureSlotButton(uISlotButton2);
		UISlotButton uISlotButton3 = addSlotButton(WeaponsSlotsGroup.CachedGameObject, Item.EquipmentTypes.KNIFE, "KnifeSlot", 5);
		configureSlotButton(uISlotButton3);
		UISlotButton uISlotButton4 = addSlotButton(EquipmentSlotsGroup.CachedGameObject, Item.EquipmentTypes.HELMET, "HelmetSlot", 4);
		configureSlotButton(uISlotButton4);
		UISlotButton uISlotButton5 = addSlotButton(EquipmentSlotsGroup.CachedGameObject, Item.EquipmentTypes.VEST, "ArmorSlot", 1);
		configureSlotButton(uISlotButton5);
		UISlotButton uISlotButton6 = addSlotButton(EquipmentSlotsGroup.CachedGameObject, Item.EquipmentTypes.BOOTS, (Useful.GetCurrentMapType() == MapTypes.PRIMARY) ? "BootsSlot" : "JeansSlot", 10);
		configureSlotButton(uISlotButton6);
		UISlotButton slotButton = addSlotButton(EquipmentSlotsGroup.CachedGameObject, Item.EquipmentTypes.BACKPACK, string.Empty, 12);
		// The backpack slot is the only one given the special phase.
		configureSlotButton(slotButton, true);
		// Seven artifact slots are created. updateArtifactSlots later disables those beyond the
		// allowance.
		for (int i = 0; i < 7; i++)
		{
			UISlotButton uISlotButton7 = addSlotButton(ArtifactSlots.CachedGameObject, Item.EquipmentTypes.ARTIFACT, null, 40 + i);
			configureSlotButton(uISlotButton7);
			artifactSlotButtons.Add(uISlotButton7);
		}
		for (int j = 0; j < 7; j++)
		{
			UISlotButton uISlotButton8 = addSlotButton(BeltSlots.CachedGameObject, Item.EquipmentTypes.BELT_ITEM, null, 20 + j);
			uISlotButton8.ShowAmount = true;
			configureSlotButton(uISlotButton8);
			beltSlotButtons.Add(uISlotButton8);
		}
		// Eight characteristic rows are created, and UpdateCharacteristics fills at most this
		// many. The first row's value-label x becomes the default position that centred values
		// return to.
		for (int k = 0; k < 8; k++)
		{
			UICharacteristic uICharacteristic = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);
			uICharacteristic.NameLabel.text = string.Empty;
			uICharacteristic.OldValueLabel.text = string.Empty;
			uICharacteristic.ValueLabel.text = string.Empty;
			if (k == 0)
			{
				xDefaultCharacteristicPos = uICharacteristic.ValueLabel.cachedTransform.localPosition.x;
			}
			uICharacteristic.ArrowIcon.Visible = false;
			uICharacteristic.SeparatorIcon.Visible = false;
			characteristicList.Add(uICharacteristic);
		}
		// Creates one icon per filter group, so the icon index equals the FilterGroups value. The
		// warehouse icons are only created when a warehouse is open.
		for (int l = 0; l <= maxFilterIndex; l++)
		{
			UISprite item = UI.AddUIObject<UISprite>(FilterIconsGroup.CachedGameObject, FilterIconPrefab);
			filterIconsList.Add(item);
			if (CurrentWarehouse != null)
			{
				UISprite item2 = UI.AddUIObject<UISprite>(WarehouseFilterIconsGroup.CachedGameObject, FilterIconPrefab);
				warehouseFilterIconsList.Add(item2);
			}
		}
		WeaponsSlotsGroup.Reposition(true);
		EquipmentSlotsGroup.Reposition(true);
		ArtifactSlots.Reposition(true);
		BeltSlots.Reposition(true);
		CharacteristicsGroup.Reposition(true);
		FilterIconsGroup.Reposition(true);
		// Setting the filter here is what first fills the inventory list, and updateArtifactSlots
		// then applies the allowance from the equipped armor and backpack.
		FilterGroup = FilterGroups.ALL;
		updateArtifactSlots();
		InventoryHeader.Visible = CurrentWarehouse != null;
		WarehouseHeader.Visible = CurrentWarehouse != null;
		InventoryLabel.Visible = CurrentWarehouse != null;
		WarehouseLabel.Visible = CurrentWarehouse != null;
		Warehouse.SetActive(CurrentWarehouse != null);
		// In warehouse mode the slots and the main header are hidden, and the warehouse list gets
		// its own first fill.
		if (CurrentWarehouse != null)
		{
			WarehouseFilterIconsGroup.Reposition(true);
			WarehouseFilterGroup = FilterGroups.ALL;
			Header.Visible = false;
			HeaderLabel.Visible = false;
			Slots.SetActive(false);
		}
	}

	/// <summary>
	/// Closure is deferred until no window animation runs. If the HUD exists, unchecking its
	/// inventory button is the way the window is closed; otherwise the window closes itself.
	/// </summary>
	private void LateUpdate()
	{
		if (!UIWindowsManager.IsAnimating && RequestClosure)
		{
			if (HUD.Instance != null)
			{
				HUD.Instance.InventoryButton.IsChecked = false;
			}
			else
			{
				Close(UIWindow.AnimationTypes.TOP);
			}
		}
	}

	/// <summary>
	/// Once a second, refreshes the visible rows whose first item expires or is VIP, and updates
	/// the characteristics panel. It also handles the hotkey that toggles the window.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (Time.realtimeSinceStartup >= refreshTime)
		{
			for (int i = 0; i < inventoryList.VisibleItemsList.size; i++)
			{
				InventoryListConfigurator inventoryListConfigurator = inventoryList.VisibleItemsList.buffer[i];
				if (inventoryListConfigurator.ItemsStack.buffer[0].Expires || inventoryListConfigurator.ItemsStack.buffer[0].Type == Item.Types.VIP)
				{
					inventoryList.UpdateItem(inventoryListConfigurator, true);
				}
			}
			UpdateCharacteristics();
			refreshTime = Time.realtimeSinceStartup + 1f;
		}
		// The hotkey is read with GetKey, which reports a key that is still held down. It is armed
		// 0.2 s after the window stops animating, so it does not act before then.
		if (nextHotKeyTime == -1f && !IsAnimating)
		{
			nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
		}
		if (nextHotKeyTime != -1f && Time.realtimeSinceStartup >= nextHotKeyTime && IsActive() && Input.GetKey(GlobalPlayerData.S.HotKeySettings.OpenInventoryWindow.Code))
		{
			onCloseButtonClick(CloseButton);
			nextHotKeyTime = float.MaxValue;
		}
	}

	/// <summary>
	/// On the second animation tick, deactivates and reactivates each list view and every row
	/// button once. The first tick only advances the counter, and later ticks do nothing until
	/// OnDestroy resets the static counter.
	/// </summary>
	protected override void tickAnimation()
	{
		base.tickAnimation();
		switch (animationTickCount)
		{
		case 0:
			animationTickCount++;
			break;
		case 1:
			{
				animationTickCount++;
				InventoryListView.CachedGameObject.SetActive(false);
				InventoryListView.CachedGameObject.SetActive(true);
				if (CurrentWarehouse != null)
				{
					WarehouseListView.CachedGameObject.SetActive(false);
					WarehouseListView.CachedGameObject.SetActive(true);
				}
				for (int j = 0; j < inventoryList.ControlsList.size; j++)
				{
					UIInventoryButton uIInventoryButton = inventoryList.ControlsList.buffer[j];
					uIInventoryButton.CachedGameObject.SetActive(false);
					uIInventoryButton.CachedGameObject.SetActive(true);
				}
				if (CurrentWarehouse != null)
				{
					for (int k = 0; k < warehouseList.ControlsList.size; k++)
					{
						UIInventoryButton uIInventoryButton2 = warehouseList.ControlsList.buffer[k];
						uIInventoryButton2.CachedGameObject.SetActive(false);
						uIInventoryButton2.CachedGameObject.SetActive(true);
					}
				}
				break;
			}
		}
	}

	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}

	/// <summary>
	/// Rebuilds the lists. Outside warehouse mode it also refreshes every slot button; in warehouse
	/// mode the slots are hidden and not refreshed.
	/// </summary>
	public void Refresh()
	{
		fillInventoryList();
		if (CurrentWarehouse != null)
		{
			fillWarehouseList();
			return;
		}
		for (int i = 0; i < slotButtons.size; i++)
		{
			UISlotButton uISlotButton = slotButtons.buffer[i];
			uISlotButton.Refresh();
		}
	}

	/// <summary>
	/// Re-renders the rows that show this item without rebuilding the lists. Rows of non-stackable
	/// items are found by the item object and all others by ID, matching how the fill methods set
	/// UniqueID. Null input does nothing.
	/// </summary>
	public void RefreshItem(Item item)
	{
		if (item != null)
		{
			InventoryListConfigurator inventoryListConfigurator = ((!IsItemNonStackable(item)) ? inventoryList.GetItemByID(item.ID) : inventoryList.GetItemByID(item));
			if (inventoryListConfigurator != null)
			{
				inventoryList.UpdateItem(inventoryListConfigurator, true);
			}
			if (CurrentWarehouse != null)
			{
				inventoryListConfigurator = (IsItemNonStackable(item) ? warehouseList.GetItemByID(item) : warehouseList.GetItemByID(item.ID));
				if (inventoryListConfigurator != null)
				{
					warehouseList.UpdateItem(inventoryListConfigurator, true);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the inventory rows for the current filter while keeping the scroll position. For
	/// each type in order, it groups the items into rows, sorts them by the comparator and appends
	/// them. Items are skipped when their amount is zero, when they sit in a slot, when they are
	/// equipped belt items, when they are default backpacks, or when they are VIP items in
	/// warehouse mode. Afterwards it drops the selection if the checked item is no longer listed.
	/// </summary>
	private void fillInventoryList()
	{
		inventoryList.SaveScrollingPosition();
		inventoryList.IsLocked = true;
		inventoryList.Clear();
		// Pooled row buttons are reset and rewired to onSlotButtonCheck before rows are added
		// again.
		for (int i = 0; i < inventoryList.ControlsList.size; i++)
		{
			UIInventoryButton uIInventoryButton = inventoryList.ControlsList.buffer[i];
			uIInventoryButton.Reset();
			uIInventoryButton.onCheckAction = onSlotButtonCheck;
		}
		// flag records whether the current selection is still valid. A checked slot button, or no
		// check at all, is unaffected by the list. A checked row must find its item's ID again
		// below. If the checked data is not an Item, num stays -1 and the row is always dropped.
		bool flag = CheckedButton == null || CheckedButton is UISlotButton;
		itemConfiguratorsMap.Clear();
		int num = -1;
		if (CheckedButtonData != null && CheckedButtonData is Item)
		{
			num = ((Item)CheckedButtonData).ID;
		}
		for (int j = 0; j < currentItemTypesOrder.Length; j++)
		{
			Item.Types key = currentItemTypesOrder[j];
			if (CurrentWarehouse != null && key == Item.Types.VIP)
			{
				continue;
			}
			List<Item> itemsByType = GameClient.player.Inventory.GetItemsByType(key);
			if (itemsByType == null)
			{
				continue;
			}
			for (int k = 0; k < itemsByType.Count; k++)
			{
				Item item = itemsByType[k];
				if (item.Amount == 0 || item.SlotID > 0 || (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM && GameClient.player.InventorySlots.IsItemEquipped(item.ID)))
				{
					continue;
				}
				if (item.Type == Item.Types.BACKPACK)
				{
					BackpackItem backpackItem = (BackpackItem)item;
					if (backpackItem.IsDefault || item.ID == GameClient.player.PlayerData.DefaultBackpackID)
					{
						continue;
					}
				}
				if (!flag && num >= 0 && item.ID == num)
				{
					flag = true;
				}
				InventoryListConfigurator value = null;
				// Items sharing an ID join one row. A non-stackable item always creates a new row
				// under a fresh negative key, because its ID is never looked up in the map.
				if (!itemConfiguratorsMap.TryGetValue(item.ID, out value))
				{
					value = new InventoryListConfigurator();
					value.WarehouseMode = CurrentWarehouse != null;
					value.UniqueID = item.ID;
					value.Owner = this;
					int key2 = item.ID;
					if (IsItemNonStackable(item))
					{
						value.UniqueID = item;
						key2 = nextNegativeID;
						nextNegativeID--;
					}
					itemConfiguratorsMap.Add(key2, value);
				}
				value.ItemsStack.Add(item);
			}
			// Rows are sorted and added per type, so type groups keep the order of
			// currentItemTypesOrder and only the order within a group comes from the comparator.
			tempConfiguratorsList.Clear();
			foreach (KeyValuePair<int, InventoryListConfigurator> item2 in itemConfiguratorsMap)
			{
				tempConfiguratorsList.Add(item2.Value);
			}
			tempConfiguratorsList.Sort(InventoryListConfiguratorsComparator);
			for (int l = 0; l < tempConfiguratorsList.size; l++)
			{
				inventoryList.Add(tempConfiguratorsList.buffer[l]);
			}
			itemConfiguratorsMap.Clear();
		}
		inventoryList.RestoreScrollingPosition();
		inventoryList.IsLocked = false;
		NoItemsLabel.Visible = inventoryList.ItemsCount == 0;
		updateWeight();
		if (CurrentWarehouse != null)
		{
			WarehouseMoveAllToWarehouseButton.IsDisabled = inventoryList.ItemsCount == 0;
		}
		// If the selected item vanished, either uncheck the button, which lets its check callback
		// clear the selection, or clear the stored selection directly if it was already unchecked.
		if (!flag)
		{
			if (CheckedButton.IsChecked)
			{
				CheckedButton.IsChecked = false;
			}
			else if (CheckedButtonData != null)
			{
				CheckedButtonData = null;
				SelectedItem = null;
				UpdateCharacteristics();
				if (CurrentWarehouse != null)
				{
					WarehouseMoveButton.IsDisabled = true;
				}
			}
		}
	}

	/// <summary>
	/// The warehouse counterpart of fillInventoryList. It reads from CurrentWarehouse, keeps VIP
	/// and equipped items, and hides artifacts that are being activated. Any checked button,
	/// including a slot button, counts as a selection that must be found again.
	/// </summary>
	private void fillWarehouseList()
	{
		warehouseList.SaveScrollingPosition();
		warehouseList.IsLocked = true;
		warehouseList.Clear();
		for (int i = 0; i < warehouseList.ControlsList.size; i++)
		{
			UIInventoryButton uIInventoryButton = warehouseList.ControlsList.buffer[i];
			uIInventoryButton.Reset();
			uIInventoryButton.onCheckAction = onSlotButtonCheck;
		}
		bool flag = CheckedButton == null;
		itemConfiguratorsMap.Clear();
		int num = -1;
		if (CheckedButtonData != null && CheckedButtonData is Item)
		{
			num = ((Item)CheckedButtonData).ID;
		}
		for (int j = 0; j < currentWarehouseItemTypesOrder.Length; j++)
		{
			Item.Types key = currentWarehouseItemTypesOrder[j];
			List<Item> itemsByType = CurrentWarehouse.GetItemsByType(key);
			if (itemsByType == null)
			{
				continue;
			}
			for (int k = 0; k < itemsByType.Count; k++)
			{
				Item item = itemsByType[k];
				if (item.Amount == 0)
				{
					continue;
				}
				if (key == Item.Types.ARTIFACT)
				{
					ArtifactItem artifactItem = (ArtifactItem)item;
					if (artifactItem.State == ArtifactItem.States.BEING_ACTIVATED)
					{
						continue;
					}
				}
				if (!flag && num >= 0 && item.ID == num)
				{
					flag = true;
				}
				InventoryListConfigurator value = null;
				if (!itemConfiguratorsMap.TryGetValue(item.ID, out value))
				{
					value = new InventoryListConfigurator();
					value.WarehouseMode = true;
					value.IsWarehouseItem = true;
					value.UniqueID = item.ID;
					value.Owner = this;
					int key2 = item.ID;
					if (IsItemNonStackable(item))
					{
						value.UniqueID = item;
						key2 = nextNegativeID;
						nextNegativeID--;
					}
					itemConfiguratorsMap.Add(key2, value);
				}
				value.ItemsStack.Add(item);
			}
			tempConfiguratorsList.Clear();
			foreach (KeyValuePair<int, InventoryListConfigurator> item2 in itemConfiguratorsMap)
			{
				tempConfiguratorsList.Add(item2.Value);
			}
			tempConfiguratorsList.Sort(InventoryListConfiguratorsComparator);
			for (int l = 0; l < tempConfiguratorsList.size; l++)
			{
				warehouseList.Add(tempConfiguratorsList.buffer[l]);
			}
			itemConfiguratorsMap.Clear();
		}
		warehouseList.RestoreScrollingPosition();
		warehouseList.IsLocked = false;
		WarehouseNoItemsLabel.Visible = warehouseList.ItemsCount == 0;
		WarehouseMoveAllToInventoryButton.IsDisabled = warehouseList.ItemsCount == 0;
		updateWarehouseWeight();
		if (!flag)
		{
			if (CheckedButton.IsChecked)
			{
				CheckedButton.IsChecked = false;
			}
			else if (CheckedButtonData != null)
			{
				CheckedButtonData = null;
				SelectedItem = null;
				UpdateCharacteristics();
				WarehouseMoveButton.IsDisabled = true;
			}
		}
	}

	/// <summary>
	/// Creates a slot button under the given group and labels it with its equipment type,
	/// empty-slot icon and slot ID.
	/// </summary>
	private UISlotButton addSlotButton(GameObject parent, Item.EquipmentTypes equipmentType, string emptySlotIconName, int slotID)
	{
		UISlotButton uISlotButton = UI.AddUIObject<UISlotButton>(parent, SlotButtonPrefab);
		uISlotButton.EmptySlotIconName = emptySlotIconName;
		uISlotButton.EquipmentType = equipmentType;
		uISlotButton.SlotID = slotID;
		return uISlotButton;
	}

	/// <summary>
	/// Loads the slot's current item and registers the button in slotButtons. The backpack slot
	/// passes bSpecial to get phase 1.
	/// </summary>
	private void configureSlotButton(UISlotButton slotButton, bool bSpecial = false)
	{
		slotButton.Phase = (bSpecial ? 1 : 0);
		slotButton.Initialize(GameClient.player.InventorySlots.GetItemForSlot(slotButton.SlotID));
		slotButton.onCheckAction = onSlotButtonCheck;
		slotButtons.Add(slotButton);
	}

	/// <summary>
	/// Enables one base artifact slot plus the additional slots granted by the equipped helmet,
	/// vest and backpack, and disables the rest. A helmet with 1 extra slot, a vest with 2 and no
	/// backpack give 3, so slots 0 to 3 are enabled and 4 to 6 are disabled.
	/// </summary>
	private void updateArtifactSlots()
	{
		if (!bDisableArtifactSlotsUpdate)
		{
			ArmorItem armorItem = (ArmorItem)GameClient.player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
			ArmorItem armorItem2 = (ArmorItem)GameClient.player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
			BackpackItem backpackItem = (BackpackItem)GameClient.player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
			int num = 0;
			if (armorItem != null)
			{
				num += armorItem.AdditionalArtifactSlots;
			}
			if (armorItem2 != null)
			{
				num += armorItem2.AdditionalArtifactSlots;
			}
			if (backpackItem != null)
			{
				num += backpackItem.AdditionalArtifactSlots;
			}
			for (int i = 0; i < artifactSlotButtons.size; i++)
			{
				UISlotButton uISlotButton = artifactSlotButtons.buffer[i];
				bool flag = i >= 1 + num;
				uISlotButton.IsDisabled = flag;
				uISlotButton.Refresh();
			}
		}
	}

	/// <summary>
	/// Shows the carried weight against strength. CurrentWeight is divided by 1000 and shown with
	/// one decimal, next to StrengthValue with none; 12500 and 30 display as 12.5 / 30. The same
	/// text is copied to the inventory header label in warehouse mode.
	/// </summary>
	private void updateWeight()
	{
		WeightLabel.text = Locale.Instance.Get("UI/InventoryWeight") + " " + (GameClient.player.Inventory.CurrentWeight / 1000f).ToString("0.0") + " / " + GameClient.player.PlayerData.StrengthValue.ToString("0") + " " + Locale.Instance.Get("UI/Characteristics/Kg");
		if (CurrentWarehouse != null)
		{
			InventoryWeightLabel.text = WeightLabel.text;
		}
	}

	private void updateWarehouseWeight()
	{
		// A weight limit of -1 shows a single symbol character instead of a number. Otherwise the
		// limit is divided by 1000 in integer arithmetic, so 25500 shows as 25.
		string text = ((CurrentWarehouse.WeightLimit == -1) ? (System.Convert.ToChar(8734) + string.Empty) : (CurrentWarehouse.WeightLimit / 1000).ToString());
		WarehouseWeightLabel.text = Locale.Instance.Get("UI/InventoryWeight") + " " + (CurrentWarehouse.CurrentWeight / 1000f).ToString("0.0") + " / " + text + " " + Locale.Instance.Get("UI/Characteristics/Kg");
	}

	/// <summary>
	/// Keeps the slot buttons, list rows and artifact allowance in step with a slot change. A
	/// checked slot that becomes empty is unchecked. Slot IDs 1, 4 and 12 are the vest, helmet and
	/// backpack slots created in Start, whose items set the artifact-slot count.
	/// </summary>
	private void onInventorySlotChanged(int slotID, Item oldSlotItem, Item newSlotItem)
	{
		for (int i = 0; i < slotButtons.size; i++)
		{
			UISlotButton uISlotButton = slotButtons.buffer[i];
			if (uISlotButton.SlotID == slotID)
			{
				uISlotButton.Initialize(newSlotItem);
				if (CheckedButton == uISlotButton && newSlotItem == null)
				{
					CheckedButton.IsChecked = false;
				}
			}
		}
		if (oldSlotItem != null)
		{
			InventoryListConfigurator itemByID = ((!IsItemNonStackable(oldSlotItem)) ? inventoryList.GetItemByID(oldSlotItem.ID) : inventoryList.GetItemByID(oldSlotItem));
			inventoryList.UpdateItem(itemByID);
		}
		if (newSlotItem != null)
		{
			InventoryListConfigurator itemByID2 = ((!IsItemNonStackable(newSlotItem)) ? inventoryList.GetItemByID(newSlotItem.ID) : inventoryList.GetItemByID(newSlotItem));
			inventoryList.UpdateItem(itemByID2);
		}
		if (slotID == 1 || slotID == 4 || slotID == 12)
		{
			updateArtifactSlots();
		}
	}

	private void onPlayerInventoryChanged()
	{
		fillInventoryList();
	}

	private void onWarehouseChanged()
	{
		fillWarehouseList();
	}

	/// <summary>
	/// Called repeatedly while something is dragged. Before the icon shows, it adds up the deltas
	/// and starts the drag only once the horizontal total reaches the mode's threshold; x-deltas of
	/// 4, 4 and 3 against 10 start it on the third call. After that, every call moves the icons to
	/// the cursor and updates the no-drop and swap indicators from isDropPossible.
	/// </summary>
	public void ProcessDragging(UICheckButton button, Item item, BetterList<Item> itemsStack, Vector2 delta, DNDMode mode)
	{
		if (!DraggedItemDynamicTexture.Visible)
		{
			accumulatedDragDelta += delta;
			if (Mathf.Abs(accumulatedDragDelta.x) < ((mode == DNDMode.EQUIP_ITEM || mode == DNDMode.WITHDRAW_ITEM) ? InventoryDraggingThreshold : SlotsDraggingThreshold))
			{
				return;
			}
			dndSource = button;
			DraggedItem = item;
			DraggedItemsStack = itemsStack;
			dndMode = mode;
			// Scrolling stays blocked for the whole drag; cancelDragAndDrop unblocks it.
			inventoryList.IsScrollingBlocked = true;
		}
		Vector2 cursorPosition = UI.GetCursorPosition();
		UI.RepositionXY(DraggedItemDynamicTexture, cursorPosition.x, cursorPosition.y, true);
		UI.RepositionXY(DropNotPossibleIcon, cursorPosition.x, cursorPosition.y, true);
		UI.RepositionXY(DropSwapIcon, cursorPosition.x, cursorPosition.y, true);
		UI.LoadDynamicTexture(DraggedItemDynamicTexture, "/Items/" + ((itemsStack != null) ? itemsStack.buffer[0].IconName : item.IconName));
		DraggedItemDynamicTexture.Visible = true;
		bool bSwap = false;
		DropNotPossibleIcon.Visible = !isDropPossible(cursorPosition, (itemsStack != null) ? itemsStack.buffer[0] : item, out bSwap);
		DropSwapIcon.Visible = bSwap;
	}

	/// <summary>
	/// Routes a drop that isDropPossible allowed. A drop on the warehouse area always deposits.
	/// Otherwise the mode decides: equip into a slot, move between slots or unequip, or withdraw
	/// and then equip if the cursor is on the equip area. The belt in the HUD is refreshed for belt
	/// items, and the drag state is always cleared last.
	/// </summary>
	private void processDrop()
	{
		Vector2 cursorPosition = UI.GetCursorPosition();
		if (CurrentWarehouse != null && UI.IsPointInRect(cursorPosition, DNDWarehouseArea, halfDraggedIconSize))
		{
			processDropOnWarehouseArea();
		}
		else
		{
			switch (dndMode)
			{
			case DNDMode.EQUIP_ITEM:
				processDropOnSlotsArea();
				break;
			case DNDMode.UNEQUIP_OR_REPLACE_ITEM:
				if (getSlotButton(cursorPosition) != null)
				{
					processDropOnSlotsArea();
				}
				else
				{
					processDropOnInventoryArea();
				}
				break;
			case DNDMode.WITHDRAW_ITEM:
				processItemWithdrawal();
				if (UI.IsPointInRect(cursorPosition, DNDEquipArea, halfDraggedIconSize))
				{
					processDropOnSlotsArea();
				}
				break;
			}
		}
		Item item = DraggedItem;
		if (DraggedItemsStack != null && DraggedItemsStack.size > 0)
		{
			item = DraggedItemsStack.buffer[0];
		}
		if (item != null && item.EquipmentType == Item.EquipmentTypes.BELT_ITEM && HUD.Instance != null)
		{
			HUD.Instance.UpdateBelt();
		}
		cancelDragAndDrop();
	}

	/// <summary>
	/// Returns the first enabled slot of the item's equipment type that is empty. If all such slots
	/// are full, it returns the last matching one, so that slot's item is the one replaced. It
	/// returns null when no enabled slot matches.
	/// </summary>
	private UISlotButton FindOptimalSlot(Item item)
	{
		UISlotButton uISlotButton = null;
		for (int i = 0; i < slotButtons.size; i++)
		{
			UISlotButton uISlotButton2 = slotButtons.buffer[i];
			if (!uISlotButton2.IsDisabled && uISlotButton2.EquipmentType == item.EquipmentType)
			{
				uISlotButton = uISlotButton2;
				if (uISlotButton2.CurrentItem == null)
				{
					break;
				}
			}
		}
		return uISlotButton;
	}

	/// <summary>
	/// Equips the dragged item, or the best one from a dragged stack, into the slot under the
	/// cursor. If the cursor slot is missing, disabled or of another type, it uses FindOptimalSlot
	/// instead. An artifact or belt item that already sits in a slot is moved: dropping it on
	/// nothing or on its own slot cancels, while dropping it on another slot puts that slot's
	/// previous item into the source slot.
	/// </summary>
	private void processDropOnSlotsArea()
	{
		Vector2 cursorPosition = UI.GetCursorPosition();
		UISlotButton slotButton = getSlotButton(cursorPosition);
		Item item = DraggedItem;
		if (DraggedItemsStack != null && DraggedItemsStack.size > 0)
		{
			item = GetOptimalItemFromStackToEquip(DraggedItemsStack);
			if (item == null)
			{
				return;
			}
		}
		// A slot that cannot take the item is treated as no slot, so FindOptimalSlot picks a
		// target below.
		if (slotButton != null && (slotButton.IsDisabled || slotButton.EquipmentType != item.EquipmentType))
		{
			slotButton = null;
		}
		UISlotButton uISlotButton = null;
		if (item.EquipmentType == Item.EquipmentTypes.ARTIFACT)
		{
			uISlotButton = getArtifactItemSlot(item);
		}
		else if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
		{
			uISlotButton = getBeltItemSlot(item);
		}
		if (uISlotButton != null && (slotButton == null || slotButton == uISlotButton))
		{
			cancelDragAndDrop();
			return;
		}
		if (slotButton == null)
		{
			slotButton = FindOptimalSlot(item);
		}
		if (slotButton != null)
		{
			if (uISlotButton != null)
			{
				Item currentItem = slotButton.CurrentItem;
				if (slotButton.CurrentItem != null)
				{
					slotButton.CurrentItem = null;
				}
				uISlotButton.CurrentItem = currentItem;
			}
			// The flag turns updateArtifactSlots into a no-op while the slot is assigned, so any
			// recount reached during the assignment is skipped, and a single recount runs after
			// it.
			bDisableArtifactSlotsUpdate = true;
			slotButton.CurrentItem = item;
			bDisableArtifactSlotsUpdate = false;
			updateArtifactSlots();
			slotButton.IsChecked = true;
		}
		// In warehouse mode only the affected rows are redrawn; otherwise the whole inventory list
		// is rebuilt.
		if (CurrentWarehouse != null)
		{
			RefreshItem(item);
		}
		else
		{
			fillInventoryList();
		}
	}

	/// <summary>
	/// Unequips by emptying the source slot. Only UNEQUIP_OR_REPLACE_ITEM reaches this method, so
	/// dndSource is a UISlotButton.
	/// </summary>
	private void processDropOnInventoryArea()
	{
		UISlotButton uISlotButton = (UISlotButton)dndSource;
		Item currentItem = uISlotButton.CurrentItem;
		uISlotButton.CurrentItem = null;
		uISlotButton.IsChecked = false;
		if (CurrentWarehouse != null)
		{
			RefreshItem(currentItem);
		}
		else
		{
			fillInventoryList();
		}
	}

	/// <summary>
	/// Deposits the dragged row, or the single dragged item unless it is VIP. For a non-stackable
	/// row only that exact item is moved; otherwise the move is by ID and may ask for an amount.
	/// </summary>
	private void processDropOnWarehouseArea()
	{
		if (DraggedItemsStack != null && DraggedItemsStack.size > 0)
		{
			Item item = DraggedItemsStack.buffer[0];
			int num = item.ID;
			moveItemsFromInventoryToWarehouse(num, IsItemNonStackable(item) ? item : null);
		}
		else if (DraggedItem != null && DraggedItem.Type != Item.Types.VIP)
		{
			moveItemsFromInventoryToWarehouse(DraggedItem.ID);
		}
	}

	/// <summary>
	/// Withdraws the dragged warehouse row by the same rules as processDropOnWarehouseArea, without
	/// the VIP exclusion.
	/// </summary>
	private void processItemWithdrawal()
	{
		if (DraggedItemsStack != null && DraggedItemsStack.size > 0)
		{
			Item item = DraggedItemsStack.buffer[0];
			int num = item.ID;
			moveItemsFromWarehouseToInventory(num, IsItemNonStackable(item) ? item : null);
		}
		else if (DraggedItem != null)
		{
			moveItemsFromWarehouseToInventory(DraggedItem.ID);
		}
	}

	/// <summary>
	/// Decides whether the drop indicator allows a drop at pos, checking in this order. VIP items
	/// may not be dropped in warehouse mode. The warehouse area accepts anything else. Items that
	/// require activation are refused, and so are inactive artifacts over the equip area. Over a
	/// slot, the slot must be enabled and of the item's equipment type, and bSwap reports that the
	/// slot holds another item. Elsewhere, the cursor must be in the equip area for EQUIP_ITEM or
	/// in the removal area otherwise, and an EQUIP_ITEM drop needs an equipment type other than
	/// OTHER.
	/// </summary>
	private bool isDropPossible(Vector2 pos, Item item, out bool bSwap)
	{
		bSwap = false;
		if (CurrentWarehouse != null && item.Type == Item.Types.VIP)
		{
			return false;
		}
		if (CurrentWarehouse != null && UI.IsPointInRect(pos, DNDWarehouseArea, halfDraggedIconSize))
		{
			return true;
		}
		if (item.RequiresActivation)
		{
			return false;
		}
		if (item.Type == Item.Types.ARTIFACT && UI.IsPointInRect(pos, DNDEquipArea, halfDraggedIconSize))
		{
			ArtifactItem artifactItem = (ArtifactItem)item;
			if (artifactItem.State != ArtifactItem.States.ACTIVE)
			{
				return false;
			}
		}
		UISlotButton slotButton = getSlotButton(pos);
		if (slotButton != null)
		{
			bool flag = !slotButton.IsDisabled && slotButton.EquipmentType == item.EquipmentType;
			bSwap = flag && dndMode != DNDMode.WITHDRAW_ITEM && slotButton.CurrentItem != null && slotButton.CurrentItem != item;
			return flag;
		}
		Rect rect = ((dndMode != DNDMode.EQUIP_ITEM) ? DNDRemovalArea : DNDEquipArea);
		if (!UI.IsPointInRect(pos, rect, halfDraggedIconSize))
		{
			return false;
		}
		if (dndMode == DNDMode.EQUIP_ITEM && item.EquipmentType == Item.EquipmentTypes.OTHER)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Finds the slot under pos, using each slot's box enlarged by half the slot collider and half
	/// the dragged icon. Slot positions are the slot's local position plus its parent's. Artifact
	/// and belt slots sit close enough for two boxes to overlap, so the first such hit is held and
	/// compared with a later hit by horizontal distance. Any other slot is returned on first hit.
	/// </summary>
	private UISlotButton getSlotButton(Vector2 pos)
	{
		UISlotButton uISlotButton = null;
		float num = 0f;
		for (int i = 0; i < slotButtons.size; i++)
		{
			UISlotButton uISlotButton2 = slotButtons.buffer[i];
			float num2 = uISlotButton2.CachedTransform.localPosition.x + uISlotButton2.CachedTransform.parent.localPosition.x;
			float num3 = uISlotButton2.CachedTransform.localPosition.y + uISlotButton2.CachedTransform.parent.localPosition.y;
			if (pos.x >= num2 - halfSlotButtonCollisionSize.x - halfDraggedIconSize.x && pos.x <= num2 + halfSlotButtonCollisionSize.x + halfDraggedIconSize.x && pos.y <= num3 + halfSlotButtonCollisionSize.y + halfDraggedIconSize.y && pos.y >= num3 - halfSlotButtonCollisionSize.y - halfDraggedIconSize.y)
			{
				if (uISlotButton == null)
				{
					if (uISlotButton2.EquipmentType == Item.EquipmentTypes.ARTIFACT || uISlotButton2.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
					{
						num = pos.x - num2;
						uISlotButton = uISlotButton2;
						continue;
					}
				}
				if (uISlotButton != null)
				{
					// Picks the slot whose centre is nearer to the cursor in x, taking the later
					// slot as the one to the right. With centres at 0 and 100 and the cursor at
					// 60, 60 > 40, so the second slot wins.
					return (num > num2 - pos.x) ? uISlotButton2 : uISlotButton;
				}
				return uISlotButton2;
			}
		}
		return uISlotButton;
	}

	/// <summary>
	/// Finds the enabled artifact slot holding this exact item object, or returns null.
	/// </summary>
	private UISlotButton getArtifactItemSlot(Item item)
	{
		for (int i = 0; i < artifactSlotButtons.size; i++)
		{
			UISlotButton uISlotButton = artifactSlotButtons.buffer[i];
			if (!uISlotButton.IsDisabled && uISlotButton.CurrentItem == item)
			{
				return uISlotButton;
			}
		}
		return null;
	}

	/// <summary>
	/// Finds an enabled belt slot holding an item with the same ID. The match is by ID rather than
	/// by object, so it works for any member of a stack.
	/// </summary>
	private UISlotButton getBeltItemSlot(Item item)
	{
		for (int i = 0; i < beltSlotButtons.size; i++)
		{
			UISlotButton uISlotButton = beltSlotButtons.buffer[i];
			if (!uISlotButton.IsDisabled && uISlotButton.CurrentItem != null && uISlotButton.CurrentItem.ID == item.ID)
			{
				return uISlotButton;
			}
		}
		return null;
	}

	private void onPlyaerStrengthChange()
	{
		updateWeight();
	}

	/// <summary>
	/// Handles only left-button events while a drag is showing. A drop where the no-drop icon is
	/// visible, or a drag cancel, clears the drag; any other drop is processed.
	/// </summary>
	private void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		if (UICamera.currentKey != KeyCode.Mouse0 || !DraggedItemDynamicTexture.Visible)
		{
			return;
		}
		if (eventType == UICamera.UIEventType.ON_DROP)
		{
			if (DropNotPossibleIcon.Visible)
			{
				cancelDragAndDrop();
			}
			else
			{
				processDrop();
			}
		}
		else if (eventType == UICamera.UIEventType.DND_CANCEL)
		{
			cancelDragAndDrop();
		}
	}

	/// <summary>
	/// Clears all drag state and hides the icons. After this, the next ProcessDragging call starts
	/// a new threshold count.
	/// </summary>
	private void cancelDragAndDrop()
	{
		accumulatedDragDelta = Vector2.zero;
		DraggedItemDynamicTexture.Visible = false;
		DropNotPossibleIcon.Visible = false;
		DropSwapIcon.Visible = false;
		dndSource = null;
		DraggedItem = null;
		DraggedItemsStack = null;
		inventoryList.IsScrollingBlocked = false;
	}

	/// <summary>
	/// Keeps at most one button checked and records what it selected. A slot button selects its
	/// current item, possibly null. An inventory row selects its data item and notes whether the
	/// row holds a stack. In warehouse mode it also records which list the row belongs to, flips
	/// the move-button arrow to match, and disables moving for VIP items. A newly seen item is
	/// marked viewed and its row redrawn. Unchecking the current button clears the selection. The
	/// panel is refreshed in every case.
	/// </summary>
	private void onSlotButtonCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			if (CheckedButton != null && CheckedButton != button)
			{
				CheckedButton.IsChecked = false;
			}
			CheckedButton = button;
			CheckedButtonData = button.UserData;
			if (CheckedButton is UISlotButton)
			{
				UISlotButton uISlotButton = (UISlotButton)CheckedButton;
				SelectedItem = uISlotButton.CurrentItem;
				bStackSelected = false;
				if (SelectedItem != null && GameClient.player.PlayerData.IsItemNew(SelectedItem.ID))
				{
					GameClient.player.PlayerData.MarkItemAsViewed(SelectedItem.ID);
					RefreshItem(SelectedItem);
				}
			}
			else if (CheckedButtonData is Item)
			{
				SelectedItem = (Item)CheckedButtonData;
				UIInventoryButton uIInventoryButton = (UIInventoryButton)button;
				bStackSelected = uIInventoryButton.ItemsStack.size > 1;
				if (CurrentWarehouse != null)
				{
					bSelectedItemIsInWarehouse = uIInventoryButton.IsWarehouseItem;
					UISprite sprite = WarehouseMoveButton.GetSprite(0);
					sprite.FlippingType = (bSelectedItemIsInWarehouse ? UISprite.Flip.Nothing : UISprite.Flip.Horizontally);
					WarehouseMoveButton.IsDisabled = SelectedItem.Type == Item.Types.VIP;
				}
				if (GameClient.player.PlayerData.IsItemNew(SelectedItem.ID))
				{
					GameClient.player.PlayerData.MarkItemAsViewed(SelectedItem.ID);
					RefreshItem(SelectedItem);
				}
			}
		}
		else if (!button.IsChecked && CheckedButton == button)
		{
			CheckedButton = null;
			CheckedButtonData = null;
			SelectedItem = null;
			if (CurrentWarehouse != null)
			{
				WarehouseMoveButton.IsDisabled = true;
			}
		}
		UpdateCharacteristics();
	}

	/// <summary>
	/// Rebuilds the item panel for the current selection: title, description, action, sell,
	/// throw-away and recipe buttons, and the characteristic rows. In warehouse mode it returns at
	/// once. With nothing checked it hides the buttons; with a checked empty slot it shows the
	/// slot's description.
	/// </summary>
	public void UpdateCharacteristics()
	{
		if (CurrentWarehouse != null)
		{
			return;
		}
		IsStackSelected = bStackSelected;
		itemCharacteristics.Clear();
		if (CheckedButton == null)
		{
			ItemTitleLabel.text = string.Empty;
			ItemDescriptionLabel.text = string.Empty;
			ActionButton.Visible = false;
			NoCharacteristicsLabel.Visible = true;
			SellButton.Visible = false;
			ThrowAwayButton.Visible = false;
			RecipesEnumerationButton.Visible = false;
		}
		else
		{
			Item selectedItem = SelectedItem;
			if (selectedItem == null)
			{
				ItemTitleLabel.color = Color.white;
				if (CheckedButton is UISlotButton)
				{
					UISlotButton uISlotButton = (UISlotButton)CheckedButton;
					ItemTitleLabel.text = uISlotButton.Description;
					NoCharacteristicsLabel.Visible = uISlotButton.CurrentItem == null;
				}
				else
				{
					ItemTitleLabel.text = string.Empty;
					NoCharacteristicsLabel.Visible = true;
				}
				ItemDescriptionLabel.text = string.Empty;
			}
			// flag marks an item that can be repaired: the base controller exists and the item is
			// damaged. flag2 marks an item that can be used. Belt items are usable unless they are
			// repairable. Packed items, firewood at a camp, openable quest items that can be used,
			// weapons with thermal power at a camp, and pistols are usable too. flag3 marks the
			// pistol case, whose action is an upgrade.
			bool flag = BaseModeController.Instance != null && selectedItem != null && selectedItem.DamageFactor > 0f;
			bool flag2 = selectedItem != null && !flag && selectedItem.EquipmentType == Item.EquipmentTypes.BELT_ITEM;
			bool flag3 = false;
			if (selectedItem != null && (selectedItem.Type == Item.Types.PACKED || (selectedItem.Type == Item.Types.FIREWOOD && GameClient.player.PlayerData.GetCurrentCamp() != null)))
			{
				flag2 = true;
			}
			else if (selectedItem != null && selectedItem.Type == Item.Types.OPENABLE_QUEST_ITEM)
			{
				OpenableQuestItem openableQuestItem = (OpenableQuestItem)selectedItem;
				if (openableQuestItem.CanBeUsed())
				{
					flag2 = true;
				}
			}
			else if (selectedItem != null && selectedItem.Type == Item.Types.WEAPON)
			{
				WeaponItem weaponItem = (WeaponItem)selectedItem;
				if (GameClient.player.PlayerData.GetCurrentCamp() != null && weaponItem.ThermalPower > 0f)
				{
					flag2 = true;
				}
				else if (!WeaponItem.IsMeleeWeapon(weaponItem.WeaponType) && weaponItem.WeaponType == WeaponItem.Types.PISTOL)
				{
					flag2 = true;
					flag3 = true;
				}
			}
			// Usable VIP items are limited further: an item with a non-zero effect type, or any
			// VIP item in base mode, gets no action button.
			if (flag2 && selectedItem.Type == Item.Types.VIP)
			{
				VIPItem vIPItem = (VIPItem)selectedItem;
				if (vIPItem.EffectType != 0 || BaseModeController.Instance != null)
				{
					flag2 = false;
				}
			}
			ActionButton.Visible = flag || flag2;
			SellButton.Visible = BaseModeController.Instance != null && selectedItem != null && selectedItem.IsSellable && selectedItem.Type != Item.Types.BOOK && !(selectedItem.Type == Item.Types.VIP);
			ThrowAwayButton.Visible = BaseModeController.Instance == null && selectedItem != null && selectedItem.IsSellable && !(selectedItem.Type == Item.Types.VIP);
			RecipesEnumerationButton.Visible = selectedItem != null && !selectedItem.RequiresActivation && selectedItem.ActivationsCount == 0 && RecipesManager.S.IsItemARecipeIngredient(selectedItem);
			if (selectedItem != null && selectedItem.Type == Item.Types.BACKPACK && selectedItem.ID == GameClient.player.PlayerData.DefaultBackpackID)
			{
				ThrowAwayButton.Visible = false;
			}
			// Artifacts use their own skill-point cost. Any other item uses the sum of cost times
			// amount over every inventory item with its ID; three items worth 2 each with amount 1
			// give 6. A positive total turns the button into an exchange that shows the total.
			if (ThrowAwayButton.Visible)
			{
				int num = selectedItem.CostInSkillPoints;
				if (selectedItem.Type != Item.Types.ARTIFACT)
				{
					num = 0;
					List<Item> itemsByID = GameClient.player.Inventory.GetItemsByID(selectedItem.ID);
					if (itemsByID != null)
					{
						for (int i = 0; i < itemsByID.Count; i++)
						{
							Item item = itemsByID[i];
							num += item.CostInSkillPoints * item.Amount;
						}
					}
				}
				ThrowAwayButton.Phase = ((num > 0) ? 1 : 0);
				ThrowAwayButton.Text = ((num > 0) ? string.Empty : Locale.Instance.Get("UI/Inventory/ThrowAway"));
				ThrowAwayButton.OverlayText = ((num > 0) ? Locale.Instance.Get("UI/ExchangeForSkillPoints") : string.Empty);
				ThrowAwayButton.SecondaryOverlayText = ((num > 0) ? num.ToString() : string.Empty);
			}
			// The repair branch fills pricingCurrency. The sell button's phase is set from that
			// value as it stands, which is Ingame unless the repair lookup ran; the sell lookup
			// after it updates the variable again.
			if (selectedItem != null)
			{
				Item.CurrencyTypes pricingCurrency = Item.CurrencyTypes.Ingame;
				if (flag)
				{
					ActionButton.Phase = 1;
					long operationPrice = GameClient.player.GetOperationPrice(ServiceOperations.REPAIR_ITEM, selectedItem, out pricingCurrency);
					ActionButton.Text = Locale.Instance.Get("UI/Inventory/RepairFor");
					ActionButton.OverlayText = operationPrice.ToString();
				}
				else if (flag2)
				{
					ActionButton.Phase = 0;
					if (flag3)
					{
						ActionButton.Text = Locale.Instance.Get("UI/UpgradeWeapon");
					}
					else
					{
						ActionButton.Text = Locale.Instance.Get((selectedItem.Type == Item.Types.OPENABLE_QUEST_ITEM) ? "UI/Warehouse/Interact" : "UI/Inventory/UseItem");
					}
					ActionButton.OverlayText = string.Empty;
				}
				if (flag || flag2)
				{
					UILabel label = ActionButton.GetLabel(0);
					UI.RepositionX(label, (!flag) ? 0f : xRepairStateLabelOffset, true);
				}
				if (SellButton.Visible)
				{
					SellButton.Phase = (int)pricingCurrency;
					SellButton.Text = Locale.Instance.Get("UI/Inventory/SellFor");
					SellButton.OverlayText = GameClient.player.GetOperationPrice(ServiceOperations.SELL_ITEM, selectedItem, out pricingCurrency).ToString();
				}
				// For armor, backpacks, weapons and anomaly detectors, the item in the matching
				// slot is asked for characteristics compared with the selection. When that slot is
				// empty, or holds the selection itself, the selection describes itself.
				Item equippedItem = null;
				if (selectedItem.Type == Item.Types.ANOMALY_DETECTOR || selectedItem.Type == Item.Types.ARMOR || selectedItem.Type == Item.Types.BACKPACK || selectedItem.Type == Item.Types.WEAPON)
				{
					equippedItem = GameClient.player.InventorySlots.GetItemForSlot(selectedItem.EquipmentType);
				}
				if (equippedItem != null && equippedItem != selectedItem)
				{
					equippedItem.GetCharacteristics(ref itemCharacteristics, selectedItem);
				}
				else
				{
					selectedItem.GetCharacteristics(ref itemCharacteristics);
				}
				// The title falls back to the localized ID name, and then to empty for negative
				// IDs. An empty title also shows the no-characteristics label below.
				if (selectedItem.Title.Length > 0)
				{
					ItemTitleLabel.text = selectedItem.Title;
				}
				else if (selectedItem.ID >= 0)
				{
					ItemTitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(selectedItem.ID));
				}
				else
				{
					ItemTitleLabel.text = string.Empty;
				}
				ItemTitleLabel.color = (selectedItem.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white);
				// Books show their localized contents, with the series index added to the key for
				// series books. Viewing an unread book tries to learn each linked recipe, pops a
				// message if any recipe was new and the same message is not already queued, and
				// marks the book as read.
				if (selectedItem.Type == Item.Types.BOOK)
				{
					BookItem bookItem = (BookItem)selectedItem;
					string value = ItemIdentifiers.S.GetValue(selectedItem.ID);
					ItemTitleLabel.text = selectedItem.Title;
					string text = "Books/" + value;
					if (bookItem.IsPartOfSeries)
					{
						text = text + "/" + bookItem.CurrentSeriesIndex;
					}
					ItemDescriptionLabel.text = Locale.Instance.Get(text + "/Contents").Replace("\\n", "\n");
					if (!bookItem.IsRead)
					{
						bool flag6 = false;
						for (int j = 0; j < bookItem.LinkedRecipeIDs.Count; j++)
						{
							int recipeID = bookItem.LinkedRecipeIDs[j];
							if (GameClient.player.PlayerData.LearnRecipe(recipeID))
							{
								flag6 = true;
							}
						}
						string text2 = Locale.Instance.Get("UI/LearnedNewRecipes");
						if (flag6 && !HUD.Instance.IsPopupMessageShownOrQueued(text2))
						{
							HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.LEARNED_RECIPE, text2, 3f, UIColors.Instance.AvailableRecipeReportColor);
						}
						bookItem.IsRead = true;
					}
				}
				else
				{
					ItemDescriptionLabel.text = string.Empty;
				}
				NoCharacteristicsLabel.Visible = ItemTitleLabel.text.Length == 0;
			}
		}
		// Fills the eight rows from itemCharacteristics and blanks the rest; any characteristics
		// past the eighth are not shown. Wide values are right-aligned at
		// xRightAlignedCharacteristicPos and others are centred at the default x. The arrow shows
		// only when there is an old value to compare against.
		for (int k = 0; k < characteristicList.size; k++)
		{
			UICharacteristic uICharacteristic = characteristicList.buffer[k];
			uICharacteristic.NameLabel.text = ((k < itemCharacteristics.size) ? itemCharacteristics.buffer[k].Title : string.Empty);
			uICharacteristic.ValueLabel.text = ((k < itemCharacteristics.size) ? itemCharacteristics.buffer[k].Value : string.Empty);
			uICharacteristic.OldValueLabel.text = ((k < itemCharacteristics.size) ? itemCharacteristics.buffer[k].OldValue : string.Empty);
			if (uICharacteristic.ValueLabel.text.Length > 0)
			{
				bool flag7 = k < itemCharacteristics.size && itemCharacteristics.buffer[k].IsWideValue;
				uICharacteristic.ValueLabel.pivot = (flag7 ? UIWidget.Pivot.Right : UIWidget.Pivot.Center);
				UI.RepositionX(uICharacteristic.ValueLabel, flag7 ? xRightAlignedCharacteristicPos : xDefaultCharacteristicPos, true);
			}
			uICharacteristic.ArrowIcon.Visible = k < itemCharacteristics.size && uICharacteristic.OldValueLabel.text.Length > 0;
			uICharacteristic.SeparatorIcon.Visible = k < itemCharacteristics.size;
		}
		IsStackSelected = false;
	}

	/// <summary>
	/// The row's own action. In warehouse mode it moves the row to the other list. Otherwise it
	/// toggles equipping: if any item of the row is in a slot, that slot is emptied; if not, the
	/// best item of the row goes into FindOptimalSlot's slot after that slot's current item is
	/// removed. Unequipping a backpack puts the default backpack back into slot 12.
	/// </summary>
	public void OnItemActionButtonClick(UIInventoryButton button)
	{
		Item item = button.ItemsStack.buffer[0];
		int num = item.ID;
		if (CurrentWarehouse != null)
		{
			if (button.IsWarehouseItem)
			{
				moveItemsFromWarehouseToInventory(num, IsItemNonStackable(item) ? item : null);
			}
			else
			{
				moveItemsFromInventoryToWarehouse(num, IsItemNonStackable(item) ? item : null);
			}
			return;
		}
		int slotID = 0;
		bool flag = false;
		bool flag2 = false;
		for (int i = 0; i < button.ItemsStack.size; i++)
		{
			Item item2 = button.ItemsStack.buffer[i];
			if (GameClient.player.InventorySlots.IsItemEquipped(item2, out slotID))
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			Item itemForSlot = GameClient.player.InventorySlots.GetItemForSlot(slotID);
			GameClient.player.InventorySlots.RemoveItem(itemForSlot);
			if (itemForSlot != null && itemForSlot.Type == Item.Types.BACKPACK)
			{
				List<Item> itemsByID = GameClient.player.Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);
				if (itemsByID != null && itemsByID.Count > 0)
				{
					Item newItem = itemsByID[0];
					GameClient.player.InventorySlots.InsertItem(newItem, 12);
				}
			}
		}
		else
		{
			Item optimalItemFromStackToEquip = GetOptimalItemFromStackToEquip(button.ItemsStack);
			if (optimalItemFromStackToEquip == null)
			{
				return;
			}
			UISlotButton uISlotButton = FindOptimalSlot(optimalItemFromStackToEquip);
			if (uISlotButton != null)
			{
				if (uISlotButton.CurrentItem != null)
				{
					Item currentItem = uISlotButton.CurrentItem;
					uISlotButton.CurrentItem = null;
					if (CurrentWarehouse != null)
					{
						RefreshItem(currentItem);
					}
					else
					{
						fillInventoryList();
					}
				}
				GameClient.player.InventorySlots.InsertItem(optimalItemFromStackToEquip, uISlotButton.SlotID);
				if (SelectedItem != null)
				{
					flag2 = true;
				}
			}
		}
		// Rebuilding the list replaces the row objects, so a selection that was just equipped is
		// looked up again by ID and set to the best item still in the row.
		fillInventoryList();
		if (flag2)
		{
			InventoryListConfigurator itemByID = inventoryList.GetItemByID(num);
			if (itemByID != null)
			{
				SelectedItem = GetOptimalItemFromStackToEquip(itemByID.ItemsStack);
			}
		}
		UpdateCharacteristics();
	}

	/// <summary>
	/// Picks the item to equip from a row. For armor and weapons it is the highest durability, with
	/// ties going to the earliest item. An inactive artifact shows a message and returns null.
	/// Anything else returns the first item.
	/// </summary>
	private Item GetOptimalItemFromStackToEquip(BetterList<Item> itemsStack)
	{
		Item item = itemsStack.buffer[0];
		if (item.Type == Item.Types.ARMOR)
		{
			ArmorItem armorItem = null;
			for (int i = 0; i < itemsStack.size; i++)
			{
				ArmorItem armorItem2 = (ArmorItem)itemsStack.buffer[i];
				if (armorItem == null || armorItem.Durability < armorItem2.Durability)
				{
					armorItem = armorItem2;
				}
			}
			item = armorItem;
		}
		else if (item.Type == Item.Types.ARTIFACT)
		{
			ArtifactItem artifactItem = (ArtifactItem)item;
			if (artifactItem.State != ArtifactItem.States.ACTIVE)
			{
				UIMessageBox.Show(new UIMessageBoxSettings
				{
					Mode = UIMessageBox.Modes.OK,
					Message = Locale.Instance.Get("UI/Inventory/InactiveArtifactCannotBeEquippedMessage"),
					LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
				});
				return null;
			}
		}
		else if (item.Type == Item.Types.WEAPON)
		{
			WeaponItem weaponItem = null;
			for (int j = 0; j < itemsStack.size; j++)
			{
				WeaponItem weaponItem2 = (WeaponItem)itemsStack.buffer[j];
				if (weaponItem == null || weaponItem.Durability < weaponItem2.Durability)
				{
					weaponItem = weaponItem2;
				}
			}
			item = weaponItem;
		}
		return item;
	}

	/// <summary>
	/// Opens the shop in its ingredient mode for the selected item. An open shop is closed first so
	/// that checking the store button opens it again with this ingredient.
	/// </summary>
	private void onRecipesEnumerationButtonClick(UICustomButton button)
	{
		if (HUD.Instance.StoreButton.IsChecked && ShopWindow.Instance != null)
		{
			ShopWindow.Instance.ForceClosure();
		}
		ShopWindow.SpecialModeIngredient = SelectedItem;
		HUD.Instance.StoreButton.IsChecked = true;
	}

	/// <summary>
	/// Acts on the selected item. Non-melee weapons open the weapon info window and stop. Melee
	/// weapons skip the use step and only refresh. A remedy on cooldown shows a message. Other
	/// items are used, picking the one that expires soonest among items with the same ID. An item
	/// used up while in a slot is replaced there by another item with the same ID.
	/// </summary>
	private void onActionButtonClick(UICustomButton button)
	{
		if (SelectedItem != null)
		{
			Item selectedItem = SelectedItem;
			if (selectedItem.Type == Item.Types.WEAPON)
			{
				WeaponItem weaponItem = (WeaponItem)selectedItem;
				if (!WeaponItem.IsMeleeWeapon(weaponItem.WeaponType))
				{
					WeaponInfoWindow.CurrentWeaponItem = weaponItem;
					UIWindowsManager.OpenWindow<WeaponInfoWindow>();
					return;
				}
			}
			else
			{
				if (selectedItem.Type == Item.Types.REMEDY && GameClient.player.PlayerData.GetItemCooldownEndTime(selectedItem.ID) >= 0f)
				{
					UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Messages/ItemIsOnCooldown"));
					return;
				}
				int slotID = selectedItem.SlotID;
				if (selectedItem.Expires)
				{
					List<Item> itemsByID = GameClient.player.Inventory.GetItemsByID(selectedItem.ID);
					if (itemsByID != null)
					{
						for (int i = 0; i < itemsByID.Count; i++)
						{
							Item item = itemsByID[i];
							if (item.ExpirationTime < selectedItem.ExpirationTime)
							{
								selectedItem = item;
							}
						}
					}
				}
				// Before the item is used up, the selection moves to another item of the same row,
				// so the panel still has something to show afterwards.
				if (SelectedItem == selectedItem && CheckedButton != null && CheckedButton is UIInventoryButton)
				{
					UIInventoryButton uIInventoryButton = (UIInventoryButton)CheckedButton;
					for (int j = 0; j < uIInventoryButton.ItemsStack.size; j++)
					{
						Item item2 = uIInventoryButton.ItemsStack.buffer[j];
						if (item2 != selectedItem)
						{
							SelectedItem = item2;
							break;
						}
					}
					bStackSelected = uIInventoryButton.ItemsStack.size > 1;
				}
				GameClient.player.UseItem(selectedItem);
				if (selectedItem.Amount == 0 && slotID > 0)
				{
					List<Item> itemsByID2 = GameClient.player.Inventory.GetItemsByID(selectedItem.ID);
					if (itemsByID2 != null && itemsByID2.Count > 0)
					{
						GameClient.player.AutoEquipItem(itemsByID2[0], slotID);
					}
				}
			}
			if (CurrentWarehouse != null)
			{
				RefreshItem(selectedItem);
			}
			else
			{
				fillInventoryList();
			}
			for (int k = 0; k < slotButtons.size; k++)
			{
				UISlotButton uISlotButton = slotButtons.buffer[k];
				if (uISlotButton.CurrentItem == selectedItem)
				{
					uISlotButton.Refresh();
					break;
				}
			}
			UpdateCharacteristics();
		}
	}

	/// <summary>
	/// Sells the selected item, asking first if it was bought with real currency or is equipped.
	/// The lambda captures item, so the confirmed sale acts on the item selected at click time.
	/// </summary>
	private void onSellButtonClick(UICustomButton button)
	{
		if (SelectedItem != null)
		{
			Item item = SelectedItem;
			int slotID = 0;
			if (item.CurrencyType == Item.CurrencyTypes.Real || GameClient.player.InventorySlots.IsItemEquipped(item, out slotID))
			{
				UIMessageBoxSettings uIMessageBoxSettings = new UIMessageBoxSettings();
				uIMessageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
				uIMessageBoxSettings.Message = Locale.Instance.Get((item.CurrencyType == Item.CurrencyTypes.Real) ? "UI/Inventory/ItemPurchasedWithHardCurrencySaleConfirmation" : "UI/Inventory/EquippedItemSaleConfirmation");
				uIMessageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
				uIMessageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
				uIMessageBoxSettings.OnRightButtonClick = delegate
				{
					sellItem(item);
				};
				UIMessageBox.Show(uIMessageBoxSettings);
			}
			else
			{
				sellItem(item);
			}
		}
	}

	/// <summary>
	/// Destroys the selection. For an inventory row or a belt item, the amount is the total over
	/// all items with its ID. A single unit or a non-stackable item goes through
	/// throwAwaySingleItem, behind the confirmation tip if that tip is enabled. A larger amount
	/// opens a selector from 1 to the total, ordered by buildDestroyedItemsList.
	/// </summary>
	private void onThrowAwayButtonClick(UICustomButton button)
	{
		if (SelectedItem == null)
		{
			return;
		}
		Item item = SelectedItem;
		int num = 1;
		if (CheckedButton is UIInventoryButton || item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
		{
			num = GameClient.player.Inventory.GetTotalAmount(item.ID, item.EquipmentType == Item.EquipmentTypes.BELT_ITEM);
		}
		GlobalPlayerData.Tips tips = GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION;
		bool flag = GlobalPlayerData.S.ShouldTipBeShown(tips);
		if (IsItemNonStackable(item) || num == 1)
		{
			if (flag)
			{
				UI.ShowTip(GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION, item.CostInSkillPoints > 0, delegate
				{
					throwAwaySingleItem(item);
				});
			}
			else
			{
				throwAwaySingleItem(item);
			}
			return;
		}
		buildDestroyedItemsList(item);
		// For each unit chosen, the callback destroys from the current list entry and moves on
		// once that item's amount reaches zero; items with amounts 2 and 1 and a choice of 3
		// destroy the first item twice, then the second. The inventory is locked for the batch,
		// and only the last unit plays the animation.
		UI.ShowAmountSelectorWindow(1, num, num, item.Weight, int.MaxValue, -1f, destroyedItemsList, flag ? "UI/Inventory/ItemDestructionConfirmation" : string.Empty, tips, delegate
		{
			GameClient.player.Inventory.Lock();
			int num2 = 0;
			for (int i = 0; i < AmountSelectorWindow.Amount; i++)
			{
				Item item2 = destroyedItemsList[num2];
				throwItemAway(item2, true, i == AmountSelectorWindow.Amount - 1);
				if (item2.Amount <= 0)
				{
					num2++;
				}
			}
			GameClient.player.Inventory.Unlock();
		});
	}

	/// <summary>
	/// Orders the items to destroy. Among items not in a slot, it repeatedly takes the
	/// lowest-durability armor or weapon, or the item that expires soonest. When none qualifies,
	/// for example for items that neither expire nor have durability, or when only slotted items
	/// remain, it takes the first remaining item. Slotted items therefore come last.
	/// </summary>
	private void buildDestroyedItemsList(Item item)
	{
		destroyedItemsList.Clear();
		IList<Item> list = null;
		if (CheckedButton != null && CheckedButton is UIInventoryButton)
		{
			UIInventoryButton uIInventoryButton = (UIInventoryButton)CheckedButton;
			list = uIInventoryButton.ItemsStack;
		}
		else
		{
			list = GameClient.player.Inventory.GetItemsByID(item.ID);
		}
		tempItemsList.Clear();
		for (int i = 0; i < list.Count; i++)
		{
			tempItemsList.Add(list[i]);
		}
		while (tempItemsList.size > 0)
		{
			int num = -1;
			ArmorItem armorItem = null;
			WeaponItem weaponItem = null;
			Item item2 = null;
			for (int j = 0; j < tempItemsList.size; j++)
			{
				Item item3 = tempItemsList[j];
				if (item3.SlotID > 0)
				{
					continue;
				}
				if (item.Type == Item.Types.ARMOR)
				{
					ArmorItem armorItem2 = (ArmorItem)item3;
					if (armorItem == null || armorItem2.Durability < armorItem.Durability)
					{
						armorItem = armorItem2;
						num = j;
					}
				}
				else if (item.Type == Item.Types.WEAPON)
				{
					WeaponItem weaponItem2 = (WeaponItem)item3;
					if (weaponItem == null || weaponItem2.Durability < weaponItem.Durability)
					{
						weaponItem = weaponItem2;
						num = j;
					}
				}
				else if (item.Expires && (item2 == null || item3.ExpirationTime < item2.ExpirationTime))
				{
					item2 = item3;
					num = j;
				}
			}
			if (num != -1)
			{
				destroyedItemsList.Add(tempItemsList[num]);
				tempItemsList.RemoveAt(num);
			}
			else
			{
				destroyedItemsList.Add(tempItemsList[0]);
				tempItemsList.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Destroys one item, asking first if it is equipped. For an inventory row, the row counts as
	/// equipped only when it holds exactly one item and that item is in a slot; for a slot button,
	/// the item itself is checked. The confirmed path forces the exact item.
	/// </summary>
	private void throwAwaySingleItem(Item item)
	{
		int slotID = 0;
		bool flag = false;
		if (CheckedButton != null && CheckedButton is UIInventoryButton)
		{
			UIInventoryButton uIInventoryButton = (UIInventoryButton)CheckedButton;
			if (uIInventoryButton.ItemsStack.size == 1 && GameClient.player.InventorySlots.IsItemEquipped(uIInventoryButton.ItemsStack.buffer[0], out slotID))
			{
				flag = true;
			}
		}
		else
		{
			flag = GameClient.player.InventorySlots.IsItemEquipped(item, out slotID);
		}
		if (flag)
		{
			UIMessageBoxSettings uIMessageBoxSettings = new UIMessageBoxSettings();
			uIMessageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
			uIMessageBoxSettings.Message = Locale.Instance.Get((item.CostInSkillPoints > 0) ? "UI/Inventory/EquippedArtifactThrowingAwayConfirmation" : "UI/Inventory/EquippedItemThrowingAwayConfirmation");
			uIMessageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
			uIMessageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
			uIMessageBoxSettings.OnRightButtonClick = delegate
			{
				throwItemAway(item, false, true);
			};
			UIMessageBox.Show(uIMessageBoxSettings);
		}
		else
		{
			throwItemAway(item);
		}
	}

	private void sellItem(Item item)
	{
		GameClient.player.SellItem(item);
		RefreshItem(item);
	}

	/// <summary>
	/// Destroys one unit and updates the selection. Unless bForceItem is set, the item destroyed is
	/// the first of the checked row, or the first inventory item with the same ID. Before
	/// destroying, the selection moves to another item of that list. The skill-point animation
	/// reuses the throw-away button's current texts. After a non-stackable item is destroyed, the
	/// selection is cleared, since its row is gone.
	/// </summary>
	private void throwItemAway(Item item, bool bForceItem = false, bool bAllowAnimation = true)
	{
		IList<Item> list = null;
		if (CheckedButton != null && CheckedButton is UIInventoryButton)
		{
			UIInventoryButton uIInventoryButton = (UIInventoryButton)CheckedButton;
			list = uIInventoryButton.ItemsStack;
		}
		else
		{
			list = GameClient.player.Inventory.GetItemsByID(item.ID);
		}
		if (list == null)
		{
			return;
		}
		if (!bForceItem && list.Count > 0)
		{
			item = list[0];
		}
		for (int i = 0; i < list.Count; i++)
		{
			Item item2 = list[i];
			if (item2 != item)
			{
				SelectedItem = item2;
				break;
			}
		}
		bStackSelected = list.Count > 1;
		if (bAllowAnimation && item.CostInSkillPoints > 0)
		{
			ExchangeAnimationItem.StartAnimation(AnimatedInventoryItem.VirtualCurrencies.SKILL_POINTS, ThrowAwayButton.OverlayText, ThrowAwayButton.SecondaryOverlayText);
		}
		GameClient.player.ThrowItemAway(item);
		RefreshItem(item);
		for (int j = 0; j < slotButtons.size; j++)
		{
			UISlotButton uISlotButton = slotButtons.buffer[j];
			uISlotButton.Refresh();
		}
		if (IsItemNonStackable(item))
		{
			CheckedButton = null;
			CheckedButtonData = null;
			SelectedItem = null;
		}
		UpdateCharacteristics();
	}

	/// <summary>
	/// Steps to the next filter and wraps past maxFilterIndex; ARTIFACTS (4) + 1 = 5 wraps to ALL
	/// (0).
	/// </summary>
	private void onNextFilterButtonClick(UICustomButton button)
	{
		int num = (int)(currentFilterGroup + 1);
		if (num > maxFilterIndex)
		{
			num = 0;
		}
		FilterGroup = (FilterGroups)num;
	}

	/// <summary>
	/// Steps to the previous filter and wraps below zero to maxFilterIndex.
	/// </summary>
	private void onPreviousFilterButtonClick(UICustomButton button)
	{
		int num = (int)(currentFilterGroup - 1);
		if (num < 0)
		{
			num = maxFilterIndex;
		}
		FilterGroup = (FilterGroups)num;
	}

	private void onWarehouseNextFilterButtonClick(UICustomButton button)
	{
		int num = (int)(currentWarehouseFilterGroup + 1);
		if (num > maxFilterIndex)
		{
			num = 0;
		}
		WarehouseFilterGroup = (FilterGroups)num;
	}

	private void onWarehousePreviousFilterButtonClick(UICustomButton button)
	{
		int num = (int)(currentWarehouseFilterGroup - 1);
		if (num < 0)
		{
			num = maxFilterIndex;
		}
		WarehouseFilterGroup = (FilterGroups)num;
	}

	/// <summary>
	/// Moves the checked row in the direction given by bSelectedItemIsInWarehouse. A non-stackable
	/// row moves only its exact item.
	/// </summary>
	private void onWarehouseMoveButtonClick(UICustomButton button)
	{
		if (SelectedItem != null)
		{
			UIInventoryButton uIInventoryButton = (UIInventoryButton)CheckedButton;
			Item item = uIInventoryButton.ItemsStack.buffer[0];
			int num = item.ID;
			if (bSelectedItemIsInWarehouse)
			{
				moveItemsFromWarehouseToInventory(num, IsItemNonStackable(item) ? item : null);
			}
			else
			{
				moveItemsFromInventoryToWarehouse(num, IsItemNonStackable(item) ? item : null);
			}
		}
	}

	/// <summary>
	/// Withdraws a given item object, or by ID. Without a specific item, it reads a template from
	/// the shop items, falling back to the artifact descriptions, to get the type and unit weight.
	/// One unit, or a SPECIAL item, is withdrawn in one call. More units open a selector whose
	/// weight cap is the strength capacity minus the carried weight; strength 30 with 12500 carried
	/// leaves 30000 − 12500 = 17500. Each withdrawal from a stove reports a craft completion.
	/// Nothing happens when the warehouse holds none.
	/// </summary>
	private void moveItemsFromWarehouseToInventory(int itemID, Item specificItem = null)
	{
		int totalAmount = CurrentWarehouse.GetTotalAmount(itemID, true);
		if (totalAmount == 0)
		{
			return;
		}
		if (specificItem != null)
		{
			GameClient.player.WithdrawItemFromWarehouse(CurrentWarehouse, specificItem);
			if (CurrentWarehouse.bStoveWarehouse)
			{
				GameClient.player.PlayerData.CompleteSomething(CompletionType.Craft, DeathReason.SUICIDE);
			}
			return;
		}
		Item item = ShopsManager.S.GetAnyShopItem(itemID);
		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(itemID);
		}
		if (totalAmount == 1 || item.Type == Item.Types.SPECIAL)
		{
			GameClient.player.WithdrawItemFromWarehouse(CurrentWarehouse, itemID);
			// A forced book from a withdrawal-only storage opens its information window straight
			// away.
			if (CurrentWarehouse.bWithdrawalOnly && item.Type == Item.Types.BOOK)
			{
				BookItem bookItem = (BookItem)item;
				if (bookItem.IsForced)
				{
					UI.ShowItemInformationWindow(bookItem);
				}
			}
			if (CurrentWarehouse.bStoveWarehouse)
			{
				GameClient.player.PlayerData.CompleteSomething(CompletionType.Craft, DeathReason.SUICIDE);
			}
		}
		else
		{
			UI.ShowAmountSelectorWindow(1, totalAmount, totalAmount, item.Weight, Mathf.RoundToInt(GameClient.player.PlayerData.StrengthValue * 1000f) - GameClient.player.Inventory.CurrentWeight, -1f, null, delegate
			{
				GameClient.player.WithdrawItemFromWarehouse(CurrentWarehouse, itemID, AmountSelectorWindow.Amount);
				if (CurrentWarehouse.bStoveWarehouse)
				{
					GameClient.player.PlayerData.CompleteSomething(CompletionType.Craft, DeathReason.SUICIDE);
				}
			});
		}
	}

	/// <summary>
	/// Deposits a given item object, or by ID. Withdrawal-only storages and stoves refuse with an
	/// explanatory message. Food-only storages accept only REMEDY items. A single unit moves
	/// directly. More units open a selector capped by the free warehouse weight. A failed addition
	/// shows the out-of-space message.
	/// </summary>
	private void moveItemsFromInventoryToWarehouse(int itemID, Item specificItem = null)
	{
		if (CurrentWarehouse.bWithdrawalOnly || CurrentWarehouse.bStoveWarehouse)
		{
			SpecialMessageType specialMessageType = getSpecialMessageType(CurrentWarehouse);
			showSpecialWarehouseMessage(specialMessageType);
			return;
		}
		Item item = ShopsManager.S.GetAnyShopItem(itemID);
		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(itemID);
		}
		if (CurrentWarehouse.bFoodOnly && item.Type != Item.Types.REMEDY)
		{
			showRefrigeratorMessage();
			return;
		}
		int totalAmount = GameClient.player.Inventory.GetTotalAmount(itemID, item.EquipmentType == Item.EquipmentTypes.BELT_ITEM);
		if (totalAmount == 0)
		{
			return;
		}
		if (specificItem != null)
		{
			ItemsStorage.AdditionStatus result = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
			GameClient.player.MoveItemToWarehouse(CurrentWarehouse, specificItem, out result);
			if (result != ItemsStorage.AdditionStatus.ADDED)
			{
				showWarehouseOutOfSpaceMessage();
			}
		}
		else if (totalAmount == 1)
		{
			processItemsMovementToWarehouse(itemID);
		}
		else
		{
			UI.ShowAmountSelectorWindow(1, totalAmount, totalAmount, item.Weight, CurrentWarehouse.WeightLimit - CurrentWarehouse.CurrentWeight, -1f, null, delegate
			{
				processItemsMovementToWarehouse(itemID, AmountSelectorWindow.Amount);
			});
		}
	}

	/// <summary>
	/// Moves the given amount by ID and reports when the storage could not take it.
	/// </summary>
	private void processItemsMovementToWarehouse(int itemID, int amount = 1)
	{
		ItemsStorage.AdditionStatus result = GameClient.player.MoveItemToWarehouse(CurrentWarehouse, itemID, amount);
		if (result != ItemsStorage.AdditionStatus.ADDED)
		{
			showWarehouseOutOfSpaceMessage();
		}
	}

	/// <summary>
	/// Deposits every row except VIP items, and except non-REMEDY items in a food-only storage.
	/// Items of a row are moved in the order of Player.ItemsMovedToWarehouseComparator, stopping at
	/// the first failure. One out-of-space message is shown at the end if any row failed.
	/// </summary>
	private void onWarehouseMoveAllToWarehouseButtonClick(UICustomButton button)
	{
		if (CurrentWarehouse.bWithdrawalOnly || CurrentWarehouse.bStoveWarehouse)
		{
			SpecialMessageType specialMessageType = getSpecialMessageType(CurrentWarehouse);
			showSpecialWarehouseMessage(specialMessageType);
			return;
		}
		bool flag = false;
		for (int i = 0; i < inventoryList.ItemsCount; i++)
		{
			InventoryListConfigurator inventoryListConfigurator = inventoryList[i];
			Item item = inventoryListConfigurator.ItemsStack.buffer[0];
			if ((CurrentWarehouse.bFoodOnly && item.Type != Item.Types.REMEDY) || item.Type == Item.Types.VIP)
			{
				continue;
			}
			ItemsStorage.AdditionStatus result = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
			tempItemsList.Clear();
			for (int j = 0; j < inventoryListConfigurator.ItemsStack.size; j++)
			{
				tempItemsList.Add(inventoryListConfigurator.ItemsStack.buffer[j]);
			}
			tempItemsList.Sort(Player.ItemsMovedToWarehouseComparator);
			for (int k = 0; k < tempItemsList.size; k++)
			{
				GameClient.player.MoveItemToWarehouse(CurrentWarehouse, tempItemsList.buffer[k], out result);
				if (result != ItemsStorage.AdditionStatus.ADDED)
				{
					break;
				}
			}
			// After a row moved fully, the same index is read again on the next pass. This avoids
			// skipping rows only if the moved row is gone from inventoryList by then. A row that
			// failed is left in place and passed over.
			if (result == ItemsStorage.AdditionStatus.ADDED)
			{
				i--;
			}
			else
			{
				flag = true;
			}
		}
		if (flag)
		{
			showWarehouseOutOfSpaceMessage();
		}
	}

	/// <summary>
	/// Withdraws rows from the front of the warehouse list, ordered by
	/// Player.ItemsWithdrawnFromWarehouseComparator within each row, and keeps going until the list
	/// reports no rows. Only the last forced book found is shown, after everything is moved.
	/// </summary>
	private void onWarehouseMoveAllToInventoryButtonClick(UICustomButton button)
	{
		BookItem bookItem = null;
		while (warehouseList.ItemsCount > 0)
		{
			InventoryListConfigurator inventoryListConfigurator = warehouseList[0];
			tempItemsList.Clear();
			for (int i = 0; i < inventoryListConfigurator.ItemsStack.size; i++)
			{
				tempItemsList.Add(inventoryListConfigurator.ItemsStack.buffer[i]);
			}
			tempItemsList.Sort(Player.ItemsWithdrawnFromWarehouseComparator);
			for (int j = 0; j < tempItemsList.size; j++)
			{
				Item item = tempItemsList.buffer[j];
				GameClient.player.WithdrawItemFromWarehouse(CurrentWarehouse, item);
				if (CurrentWarehouse.bWithdrawalOnly && item.Type == Item.Types.BOOK)
				{
					BookItem bookItem2 = (BookItem)item;
					if (bookItem2.IsForced)
					{
						bookItem = bookItem2;
					}
				}
				if (CurrentWarehouse.bStoveWarehouse)
				{
					GameClient.player.PlayerData.CompleteSomething(CompletionType.Craft, DeathReason.SUICIDE);
				}
			}
		}
		if (bookItem != null)
		{
			UI.ShowItemInformationWindow(bookItem);
		}
	}

	private void showWarehouseOutOfSpaceMessage()
	{
		UIMessageBox.Show(new UIMessageBoxSettings
		{
			Mode = UIMessageBox.Modes.OK,
			Message = Locale.Instance.Get("UI/InsufficientWarehouseSpaceMessage"),
			LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
		});
	}

	/// <summary>
	/// A stove takes precedence over a storage without expiration. Anything else gets the general
	/// withdrawal-only message.
	/// </summary>
	private SpecialMessageType getSpecialMessageType(ItemsStorage warehouse)
	{
		SpecialMessageType result = SpecialMessageType.GENERAL;
		if (warehouse.bStoveWarehouse)
		{
			result = SpecialMessageType.STOVE;
		}
		else if (warehouse.bNoExpiration)
		{
			result = SpecialMessageType.PURGATORY_STORAGE;
		}
		return result;
	}

	private void showSpecialWarehouseMessage(SpecialMessageType messageType)
	{
		UIMessageBoxSettings uIMessageBoxSettings = new UIMessageBoxSettings();
		switch (messageType)
		{
		case SpecialMessageType.GENERAL:
			uIMessageBoxSettings.Message = Locale.Instance.Get("UI/Messages/WithdrawalOnlyWarehouseInfo");
			break;
		case SpecialMessageType.PURGATORY_STORAGE:
			uIMessageBoxSettings.Message = Locale.Instance.Get("UI/Messages/SpecialWarehouseInfo");
			break;
		case SpecialMessageType.STOVE:
			uIMessageBoxSettings.Message = Locale.Instance.Get("UI/Messages/StoveWarehouseInfo");
			break;
		}
		uIMessageBoxSettings.Mode = UIMessageBox.Modes.OK;
		uIMessageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		UIMessageBox.Show(uIMessageBoxSettings);
	}

	private void showRefrigeratorMessage()
	{
		UIMessageBox.Show(new UIMessageBoxSettings
		{
			Mode = UIMessageBox.Modes.OK,
			Message = Locale.Instance.Get("UI/Messages/RefrigeratorInfo"),
			LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
		});
	}

	/// <summary>
	/// In warehouse mode, equips the default backpack into slot 12 if no backpack is equipped,
	/// before closing. The window then closes through the HUD button when the HUD exists, or
	/// directly.
	/// </summary>
	private void onCloseButtonClick(UICustomButton button)
	{
		if (CurrentWarehouse != null)
		{
			Item itemForSlot = GameClient.player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
			if (itemForSlot == null)
			{
				List<Item> itemsByID = GameClient.player.Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);
				if (itemsByID != null && itemsByID.Count > 0)
				{
					itemForSlot = itemsByID[0];
					GameClient.player.InventorySlots.InsertItem(itemForSlot, 12);
				}
			}
		}
		if (HUD.Instance != null)
		{
			HUD.Instance.InventoryButton.IsChecked = false;
		}
		else
		{
			Close(UIWindow.AnimationTypes.TOP);
		}
	}

	public override void OnAndroidBackButtonClick()
	{
		onCloseButtonClick(CloseButton);
	}

	/// <summary>
	/// In warehouse mode, switches the windows manager to concurrent mode and resets it when the
	/// animations end, calling OnClosed once at that point. Otherwise OnClosed is handed over as
	/// the end-of-animation callback. In both cases OnClosed is cleared so it fires only once.
	/// </summary>
	public override void Close(UIWindow.AnimationTypes animationType)
	{
		if (CurrentWarehouse != null)
		{
			UIWindowsManager.ConcurrentMode = true;
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				UIWindowsManager.ConcurrentMode = false;
				if (OnClosed != null)
				{
					OnClosed();
					OnClosed = null;
				}
			};
		}
		else if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}
}
