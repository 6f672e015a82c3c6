/*
 * Drives a laboratory window where the player activates artifacts, or speeds up their activation,
 * and transmutes one active artifact with another. fillItemsList rebuilds the pooled item list
 * from inventory and warehouse according to the current mode and filter group. Selecting a row or
 * a transmute slot goes through onSlotButtonCheck, which records the selection and calls
 * updateCharacteristics to refresh the characteristic rows and the price on the action button.
 * Drag and drop between the list and the two slots runs from ProcessDragging, then
 * onGlobalUIEvent, then processDrop. Start must run before Mode or FilterGroup are set, because
 * both setters touch the filter icons that Start creates.
 */
using UnityEngine;

public class LaboratoryWindow : UIWindow
{
	[SerializeField] public UIListView ItemsListView;
	[SerializeField] public UIControlsGroup CharacteristicsGroup;
	[SerializeField] public UIControlsGroup TransmutationCharacteristcsGroup;
	[SerializeField] public UIControlsGroup ModeButtonsGroup;
	[SerializeField] public UIControlsGroup FilterIconsGroup;
	[SerializeField] public UICustomButton CloseButton;
	[SerializeField] public UICustomButton ActionButton;
	[SerializeField] public UICustomButton NextFilterButton;
	[SerializeField] public UICustomButton PreviousFilterButton;
	[SerializeField] public UITransmuteSlotButton PrimarySlot;
	[SerializeField] public UITransmuteSlotButton SecondarySlot;
	[SerializeField] public UITexture DraggedItemDynamicTexture;
	[SerializeField] public UISprite DropNotPossibleIcon;
	[SerializeField] public UISprite DropSwapIcon;
	[SerializeField] public UISprite TableBackground;
	[SerializeField] public UISprite TableHeader;
	[SerializeField] public UILabel HeaderLabel;
	[SerializeField] public UILabel CurrentFilterLabel;
	[SerializeField] public UILabel NoItemsLabel;
	[SerializeField] public UILabel TableCharacteristicsLabel;
	[SerializeField] public UILabel TableNewValueLabel;
	[SerializeField] public UILabel TableOdlValueLabel;
	[SerializeField] public float xTransmutateStateLabelOffset;

	[SerializeField] public GameObject CharacteristicPrefab;
	[SerializeField] public GameObject TransmutationCharacteristicPrefab;
	[SerializeField] public GameObject ModeButtonPrefab;
	[SerializeField] public GameObject FilterIconPrefab;

	/// <summary>
	/// Screen-space areas where a drop counts as valid when the cursor is over no slot: the first
	/// for PLACE_ITEM drags, the second for REMOVE_ITEM drags.
	/// </summary>
	[SerializeField] public Rect DNDPlaceItemArea;
	[SerializeField] public Rect DNDRemoveItemArea;

	/// <summary>
	/// Minimum accumulated horizontal movement, in the same units as the drag deltas, before a
	/// press turns into a visible drag.
	/// </summary>
	[SerializeField] public float InventoryDraggingThreshold = 10.0f;
	[SerializeField] public float SlotsDraggingThreshold = 10.0f;

	/// <summary>
	/// Half the dragged icon's size, used to widen drop hit tests so that a drop counts once the
	/// icon's edge reaches a target.
	/// </summary>
	private Vector2 halfDraggedIconSize = Vector2.zero;
	/// <summary>
	/// Sums drag deltas until the threshold is crossed; cancelDragAndDrop resets it.
	/// </summary>
	private Vector2 accumulatedDragDelta = Vector2.zero;

	private BoxCollider2D BoxCollision;

	private Item DraggedItem;
	private UICheckButton dndSource;
	private DNDMode dndMode;

	private UIList<UIInventoryButton, LaboratoryListConfigurator> itemsList;
	private BetterList<ItemCharacteristic> itemCharacteristicsList = new BetterList<ItemCharacteristic>();
	private BetterList<UICharacteristic> characteristicsList = new BetterList<UICharacteristic>();
	private BetterList<UITransmutationCharacteristic> transmutationCharacteristicsList = new BetterList<UITransmutationCharacteristic>();

	private UIControl ScientistFilterIconControl = null;
	private UISprite ScientistFilterIcon = null;
	private BetterList<UISprite> filterIconsList = new BetterList<UISprite>();

	private FilterGroups currentFilterGroup = FilterGroups.NONE;

	/// <summary>
	/// Action button phase for the "go to store" state shown when the list is empty; other states
	/// use the currency type as the phase.
	/// </summary>
	const int PlainActionButtonPhase = 2;
	private Modes mode = Modes.NONE;

	private float refreshTime = 0.0f;

	private int maxFilterIndex;
	/// <summary>
	/// While true, fillItemsList returns at once; the Mode setter uses it so that changing the
	/// filter does not trigger a second rebuild.
	/// </summary>
	private bool bBlockItemsListUpdate = false;
	/// <summary>
	/// Starts true so that the first assignment of false runs the setter body and hides the action
	/// button.
	/// </summary>
	private bool bAnyItemIsSelected = true;

	public enum Modes { NONE, ARTIFACT_ACTIVATION, ARTIFACT_TRANSMUTATION }
	public enum DNDMode { PLACE_ITEM, REMOVE_ITEM }

	/// <summary>
	/// Values 0 to 3 double as indexes into filterIconsList; NONE means no group is chosen yet.
	/// </summary>
	private enum FilterGroups { NONE = -1, ALL, SCIENTIST, INVENTORY, WAREHOUSE }
	private enum FilterIconStates { DEFAULT, ACTIVE }

	/// <summary>
	/// Static one-shot callback that Close hands to the window manager, to run when the closing
	/// animation ends.
	/// </summary>
	public static System.Action OnClosed = null;

	private UICheckButton CheckedButton
	{
		get;
		set;
	}

	public System.Object CheckedButtonData
	{
		get;
		private set;
	}

	public Modes Mode
	{
		get
		{
			return mode;
		}

		// Switching mode drops the current selection, rebuilds the list and resets the slots and
		// the scientist filter icon. The scientist group has no items in transmutation mode, so
		// that mode forces ALL; the block flag stops the FilterGroup setter from filling the list
		// before the mode's own rebuild below.
		private set
		{
			if(mode != value)
			{
				mode = value;

				if(CheckedButton != null)
				{
					CheckedButton.IsChecked = false;
				}

				if((mode == Modes.ARTIFACT_TRANSMUTATION) && (FilterGroup == FilterGroups.SCIENTIST))
				{
					bBlockItemsListUpdate = true;
					FilterGroup = FilterGroups.ALL;
					bBlockItemsListUpdate = false;
				}

				itemsList.Clear();
				itemsList.ResetScrolling();
				ActionButton.Visible = false;

				fillItemsList();

				// Runs after fillItemsList so that the action button stays hidden until something
				// is selected in the new mode.
				IsAnyItemSelected = false;

				PrimarySlot.Visible = (mode == Modes.ARTIFACT_TRANSMUTATION);
				SecondarySlot.Visible = (mode == Modes.ARTIFACT_TRANSMUTATION);

				configureSlotButton(PrimarySlot);
				configureSlotButton(SecondarySlot);

				ScientistFilterIcon.Visible = (mode == Modes.ARTIFACT_ACTIVATION);
				ScientistFilterIconControl.Visible = (mode == Modes.ARTIFACT_ACTIVATION);
				FilterIconsGroup.Reposition(false);
			}
		}
	}

	private bool IsAnyItemSelected
	{
		get
		{
			return bAnyItemIsSelected;
		}

		set
		{
			// Only an actual change updates visibility; both compare-table headers are hidden, and
			// updateCharacteristics shows them again in compare mode.
			if(bAnyItemIsSelected != value)
			{
				bAnyItemIsSelected = value;
				ActionButton.Visible = bAnyItemIsSelected;

				TableNewValueLabel.Visible = false;
				TableOdlValueLabel.Visible = false;
			}
		}
	}

	private FilterGroups FilterGroup
	{
		get
		{
			return currentFilterGroup;
		}

		set
		{
			// Moves the highlight from the old group's icon to the new one's. NONE has no icon, so
			// the old icon is reset only for real groups. The icons must already exist, as the
			// list is filled in Start.
			if(currentFilterGroup != value)
			{
				if(currentFilterGroup != FilterGroups.NONE)
				{
					filterIconsList[(int)currentFilterGroup].Phase = (int)FilterIconStates.DEFAULT;
				}

				currentFilterGroup = value;
				filterIconsList[(int)currentFilterGroup].Phase = (int)FilterIconStates.ACTIVE;

				switch(currentFilterGroup)
				{
					case FilterGroups.ALL: CurrentFilterLabel.text = Locale.Instance.Get("UI/Laboratory/FilterGroups/All"); break;
					case FilterGroups.INVENTORY: CurrentFilterLabel.text = Locale.Instance.Get("UI/Laboratory/FilterGroups/Inventory"); break;
					case FilterGroups.SCIENTIST: CurrentFilterLabel.text = Locale.Instance.Get("UI/Laboratory/FilterGroups/Scientist"); break;
					case FilterGroups.WAREHOUSE: CurrentFilterLabel.text = Locale.Instance.Get("UI/Laboratory/FilterGroups/Warehouse"); break;
				}

				itemsList.ResetScrolling();
				fillItemsList();
			}
		}
	}

	public bool IsTransmutationMode
	{
		get
		{
			return (Mode == Modes.ARTIFACT_TRANSMUTATION);
		}
	}

	void configureSlotButton(UITransmuteSlotButton slotButton)
	{
		// Slots are shown only in transmutation mode. A visible slot is emptied and routed to the
		// same check handler as the list buttons.
		slotButton.Visible = IsTransmutationMode;

		if(slotButton.Visible)
		{
			slotButton.CurrentItem = null;
			slotButton.onCheckAction = onSlotButtonCheck;

			switch(Mode)
			{
				case Modes.ARTIFACT_TRANSMUTATION: slotButton.Initialize(Item.Types.ARTIFACT, "ArtifactSlot"); break;
			}
		}
	}

	/// <summary>
	/// Price of the action for the current selection. In transmutation mode the selection is
	/// ignored and the slots decide the price.
	/// </summary>
	long getSelectedItemPrice(out Item.CurrencyTypes currencyType)
	{
		Item item = CheckedButtonData as Item;
		return GetItemPrice(item, out currencyType);
	}

	/// <summary>
	/// In transmutation mode the price depends on both slot items, whatever item is passed. With no
	/// item the result is 0 in the in-game currency. In activation mode the item must be an
	/// ArtifactItem: an inactive one is priced for activation, one already being activated for a
	/// speedup.
	/// </summary>
	public long GetItemPrice(Item item, out Item.CurrencyTypes currencyType)
	{
		Item otherItem = null;

		if(Mode == Modes.ARTIFACT_TRANSMUTATION)
		{
			item = PrimarySlot.CurrentItem;
			otherItem = SecondarySlot.CurrentItem;
		}

		if(item == null)
		{
			currencyType = Item.CurrencyTypes.Ingame;
			return 0;
		}

		ServiceOperations operation = ServiceOperations.TRANSMUTE_ARTIFACT;

		if(Mode == Modes.ARTIFACT_ACTIVATION)
		{
			ArtifactItem artifact = (ArtifactItem)item;
			operation = (artifact.State == ArtifactItem.States.INACTIVE) ? ServiceOperations.ACTIVATE_ARTIFACT : ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION;
		}

		return GameClient.player.GetOperationPrice(operation, item, otherItem, out currencyType);
	}

	/// <summary>
	/// True when the item sits in either transmute slot; null never matches.
	/// </summary>
	public bool IsItemInSlot(Item item)
	{
		return (item != null) && (PrimarySlot.CurrentItem == item || SecondarySlot.CurrentItem == item);
	}

	//=========================================================================
	protected override void Awake()
	{
		base.Awake();

		// The window's collider is stretched to the full UI root size, and onScreenResize repeats
		// this.
		BoxCollision = GetComponent<BoxCollider2D>();	
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

		itemsList = new UIList<UIInventoryButton, LaboratoryListConfigurator>(ItemsListView);

		System.Array filterValues = System.Enum.GetValues(typeof(FilterGroups));
		// Enum.GetValues orders values by unsigned magnitude, so NONE (-1) sorts last. The
		// second-to-last entry is therefore WAREHOUSE, which makes the highest filter index 3.
		maxFilterIndex = (int)filterValues.GetValue(filterValues.Length - 2);

		halfDraggedIconSize = new Vector2(DraggedItemDynamicTexture.width / 2, DraggedItemDynamicTexture.height / 2);
		// Starts with the drag icons hidden and no drag state.
		cancelDragAndDrop();

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		NextFilterButton.onClickAction = onNextFilterButtonClick;
		PreviousFilterButton.onClickAction = onPreviousFilterButtonClick;

		HeaderLabel.text = Locale.Instance.Get("UI/Laboratory/Header");
		TableCharacteristicsLabel.text = Locale.Instance.Get("UI/Laboratory/Table/Characteristics");
		TableNewValueLabel.text = Locale.Instance.Get("UI/Laboratory/Table/NewValue");
		TableOdlValueLabel.text = Locale.Instance.Get("UI/Laboratory/Table/OldValue");

		UICamera.RegisterGlobalEventCallback(onGlobalUIEvent);

		// Any inventory change rebuilds the list; OnDestroy removes this handler and the global UI
		// callback.
		GameClient.player.Inventory.onChange += onPlayerInventoryChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameClient.player.Inventory.onChange -= onPlayerInventoryChanged;
		UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);

		UITexturesManager.Unload(DraggedItemDynamicTexture);
	}

	private void Start()
	{
		// Creates a fixed pool of eight plain and eight transmutation characteristic rows;
		// updateCharacteristics never shows more than eight.
		for(int i = 0; i < 8; ++i)
		{
			UICharacteristic characteristic = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);
			characteristicsList.Add(characteristic);
			characteristic.Initialize();

			UITransmutationCharacteristic transmutation = UI.AddUIObject<UITransmutationCharacteristic>(TransmutationCharacteristcsGroup.CachedGameObject, TransmutationCharacteristicPrefab);
			transmutationCharacteristicsList.Add(transmutation);
			transmutation.Initialize();
		}

		// Creates one icon per filter group (0 to maxFilterIndex, four in all), so an icon's
		// position in filterIconsList equals its FilterGroups value.
		for(int iFilter = 0; iFilter <= maxFilterIndex; ++iFilter)
		{
			UISprite filterIcon = UI.AddUIObject<UISprite>(FilterIconsGroup.CachedGameObject, FilterIconPrefab);
			filterIconsList.Add(filterIcon);

			if(iFilter == (int)FilterGroups.SCIENTIST)
			{
				ScientistFilterIcon = filterIcon;
				ScientistFilterIconControl = filterIcon.GetComponent<UIControl>();
			}
		}

		CharacteristicsGroup.Reposition();
		TransmutationCharacteristcsGroup.Reposition();
		FilterIconsGroup.Reposition();

		// Mode must be set after the icons exist, because its setter hides or shows
		// ScientistFilterIcon. Its list rebuild runs while the filter is still NONE, so nothing is
		// added until FilterGroup is set to ALL on the next line.
		Mode = Modes.ARTIFACT_ACTIVATION;
		FilterGroup = FilterGroups.ALL;

		// Tabs are registered after Mode is set, so the activation tab starts checked.
		registerTab(Modes.ARTIFACT_ACTIVATION, "UI/Services/Modes/ActivateArtifact");
		registerTab(Modes.ARTIFACT_TRANSMUTATION, "UI/Services/Modes/TransmutateArtifact");

		ModeButtonsGroup.Reposition();
	}

	void registerTab(Modes tabMode, string localizationKey)
	{
		UICheckButton tabButton = UI.AddUIObject<UICheckButton>(ModeButtonsGroup.CachedGameObject, ModeButtonPrefab);
		// The tab's mode is stored as UserData and read back in onModeButtonCheck.
		tabButton.UserData = tabMode;
		tabButton.IsChecked = (Mode == tabMode);
		tabButton.onCheckAction = onModeButtonCheck;
		tabButton.Text = Locale.Instance.Get(localizationKey);
	}

	//=========================================================================
	protected override void Update()
	{
		base.Update();

		// In activation mode the list and characteristics are rebuilt once per second of real
		// time. Setting refreshTime to 0 forces a rebuild on the next frame.
		if((Mode == Modes.ARTIFACT_ACTIVATION) && (Time.realtimeSinceStartup >= refreshTime))
		{
			fillItemsList();
			updateCharacteristics();
			refreshTime = Time.realtimeSinceStartup + 1.00f;
		}
	}

	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}

	//=========================================================================
	public void RefreshItem(Item item)
	{
		if(item != null)
		{
			LaboratoryListConfigurator configurator = itemsList.GetItemByID(item);

			if(configurator != null)
			{
				itemsList.UpdateItem(configurator, bForce : true);
			}
		}
	}

	void onPlayerInventoryChanged()
	{
		fillItemsList();
	}

	void fillItemsList()
	{
		if(bBlockItemsListUpdate)
		{
			return;
		}

		// The scroll position is saved and the list locked while it is cleared and refilled, so
		// the view does not jump.
		itemsList.SaveScrollingPosition();
		itemsList.IsLocked = true;
		itemsList.Clear();

		//@HACK: until implementation of proper items update pooling with data binding
		for(int i = 0; i < itemsList.ControlsList.size; ++i)
		{
			UIInventoryButton button = itemsList.ControlsList.buffer[i];
			button.Reset();
			button.onCheckAction = onSlotButtonCheck;
			button.DisableDragAndDrop = !IsTransmutationMode;
			button.ServicesMode = true;
		}

		// A selected slot, or no selection at all, cannot vanish from the list, so only a selected
		// list row has to be found again while adding items.
		bool bFoundSelectedItemData = ((CheckedButton == null) || (CheckedButton is UITransmuteSlotButton));

		// The scientist pass takes warehouse artifacts being activated. It runs first, so those
		// rows lead the ALL view.
		if((FilterGroup == FilterGroups.ALL || FilterGroup == FilterGroups.SCIENTIST) && Mode == Modes.ARTIFACT_ACTIVATION)
		{
			addArtifacts(GameClient.player.Warehouse, bWarehouse : true, bScientist : true, bFoundSelectedItemData : ref bFoundSelectedItemData);
		}

		if(FilterGroup == FilterGroups.ALL || FilterGroup == FilterGroups.INVENTORY)
		{
			addArtifacts(GameClient.player.Inventory, bWarehouse : false, bScientist : false, bFoundSelectedItemData : ref bFoundSelectedItemData);
		}

		if(FilterGroup == FilterGroups.ALL || FilterGroup == FilterGroups.WAREHOUSE)
		{
			addArtifacts(GameClient.player.Warehouse, bWarehouse : true, bScientist : false, bFoundSelectedItemData : ref bFoundSelectedItemData);
		}

		itemsList.RestoreScrollingPosition();
		itemsList.IsLocked = false;

		NoItemsLabel.text = (itemsList.ItemsCount > 0) ? string.Empty : Locale.Instance.Get((Mode == Modes.ARTIFACT_ACTIVATION) ? "UI/Laboratory/ActivationMode/NoItems" : "UI/Laboratory/TransmutationMode/NoItems");

		// The selected row's data is no longer listed. Unchecking the button clears the selection
		// through its check handler; if the button was already unchecked, the stale data is
		// cleared here directly.
		if(!bFoundSelectedItemData)
		{
			if(CheckedButton.IsChecked)
			{
				CheckedButton.IsChecked = false;
			}
			else if(CheckedButtonData != null)
			{
				CheckedButtonData = null;
				updateCharacteristics();
			}
		}
	}

	void addArtifacts(ItemsStorage storage, bool bWarehouse, bool bScientist, ref bool bFoundSelectedItemData)
	{
		System.Collections.Generic.List<Item> items = storage.GetItemsByType(Item.Types.ARTIFACT);

		if(items == null)
		{
			return;
		}

		int count = items.Count;

		for(int i = 0; i < count; ++i)
		{
			ArtifactItem artifact = (ArtifactItem)items[i];

			switch(Mode)
			{
				case Modes.ARTIFACT_ACTIVATION:
				{
					// Activation mode never lists active artifacts. The inventory pass keeps
					// inactive and in-activation ones, the plain warehouse pass keeps only
					// inactive ones, and the scientist pass keeps only ones being activated. Each
					// warehouse artifact is therefore listed at most once under ALL.
					if(artifact.State == ArtifactItem.States.ACTIVE || (bWarehouse && !bScientist && artifact.State == ArtifactItem.States.BEING_ACTIVATED) || (bWarehouse && bScientist && artifact.State != ArtifactItem.States.BEING_ACTIVATED))
					{
						continue;
					}
				}
				break;

				case Modes.ARTIFACT_TRANSMUTATION:
				{
					// Only active artifacts can be transmuted.
					if(artifact.State != ArtifactItem.States.ACTIVE)
					{
						continue;
					}
				}
				break;
			}

			addListItem(artifact);

			// Reference equality with the selection data tells fillItemsList whether the selection
			// is still listed.
			if(!bFoundSelectedItemData && artifact == CheckedButtonData)
			{
				bFoundSelectedItemData = true;
			}
		}
	}

	void addItems(ItemsStorage storage, Item.Types type, ref bool bFoundSelectedItemData)
	{
		System.Collections.Generic.List<Item> items = storage.GetItemsByType(type);

		if(items != null)
		{
			int count = items.Count;

			for(int i = 0; i < count; ++i)
			{
				Item item = items[i];

				addListItem(item);

				if(!bFoundSelectedItemData && item == CheckedButtonData)
				{
					bFoundSelectedItemData = true;
				}
			}
		}
	}

	void addListItem(Item item)
	{
		LaboratoryListConfigurator configurator = new LaboratoryListConfigurator();

		configurator.Owner = this;
		// The item is its own unique ID, which RefreshItem and GetItemByID rely on.
		configurator.UniqueID = item;
		configurator.CurrentItem = item;

		itemsList.Add(configurator);
	}

	//=========================================================================
	public void ProcessDragging(UICheckButton button, Item item, Vector2 delta, DNDMode mode)
	{
		// The drag stays latent until the accumulated horizontal delta reaches the threshold. For
		// example, with a threshold of 10, deltas of 4 and 7 start the drag on the second call.
		// Once the icon is visible, later calls skip straight to repositioning.
		if(!DraggedItemDynamicTexture.Visible)
		{
			accumulatedDragDelta += delta;

			if(Mathf.Abs(accumulatedDragDelta.x) < ((mode == DNDMode.PLACE_ITEM || mode == DNDMode.REMOVE_ITEM) ? InventoryDraggingThreshold : SlotsDraggingThreshold))
			{
				return;
			}

			dndSource = button;
			DraggedItem = item;
			dndMode = mode;

			// The list must not scroll while an item is being dragged; cancelDragAndDrop unblocks
			// it.
			itemsList.IsScrollingBlocked = true;
		}

		Vector2 cursorPosition = UI.GetCursorPosition();

		UI.RepositionXY(DraggedItemDynamicTexture, cursorPosition.x, cursorPosition.y, true);
		UI.RepositionXY(DropNotPossibleIcon, cursorPosition.x, cursorPosition.y, true);
		UI.RepositionXY(DropSwapIcon, cursorPosition.x, cursorPosition.y, true);

		UI.LoadDynamicTexture(DraggedItemDynamicTexture, "/Items/" + item.IconName);

		DraggedItemDynamicTexture.Visible = true;

		bool bSwap;
		// Recomputed on every move, so the icons shown during the drag decide what onGlobalUIEvent
		// does on release.
		DropNotPossibleIcon.Visible = !isDropPossible(cursorPosition, item, out bSwap);
		DropSwapIcon.Visible = bSwap;
	}

	void processDrop()
	{
		Vector2 cursorPosition = UI.GetCursorPosition();

		switch(dndMode)
		{
			// Placing always ends in a slot. Removing either moves the item to the slot under the
			// cursor or takes it out of its slot.
			case DNDMode.PLACE_ITEM:
			{
				processDropOnSlotsArea();
			}
			break;

			case DNDMode.REMOVE_ITEM:
			{
				UITransmuteSlotButton slotButton = getSlotButton(cursorPosition);

				if(slotButton != null)
				{
					processDropOnSlotsArea();
				}
				else
				{
					processDropOnInventoryArea();
				}
			}
			break;
		}

		// Drag state is cleared after any completed drop.
		cancelDragAndDrop();
	}

	void processDropOnSlotsArea()
	{
		Vector2 cursorPosition = UI.GetCursorPosition();

		UITransmuteSlotButton slotButton = getSlotButton(cursorPosition);

		if(slotButton == null)
		{
			// With no slot under the cursor, the item goes to the primary slot if it is empty, and
			// to the secondary slot otherwise.
			slotButton = (PrimarySlot.CurrentItem == null) ? PrimarySlot : SecondarySlot;
		}

		// The dragged item is removed from its current slot first, so dragging from primary to
		// secondary moves it rather than duplicating it. An item already in the target slot is
		// replaced.
		if(PrimarySlot.CurrentItem == DraggedItem)
		{
			PrimarySlot.CurrentItem = null;
		}
		else if(SecondarySlot.CurrentItem == DraggedItem)
		{
			SecondarySlot.CurrentItem = null;
		}

		slotButton.CurrentItem = DraggedItem;
		// Checking the target slot makes it the selection, and the refill and characteristics
		// update follow from that.
		slotButton.IsChecked = true;

		fillItemsList();
		updateCharacteristics();
	}

	void processDropOnInventoryArea()
	{
		// dndSource must be a UITransmuteSlotButton here, or the cast throws.
		UITransmuteSlotButton button = (UITransmuteSlotButton)dndSource;

		button.CurrentItem = null;
		button.IsChecked = false;

		fillItemsList();
		updateCharacteristics();
	}

	bool isDropPossible(Vector2 pos, Item item, out bool bSwap)
	{
		bSwap = false;

		UITransmuteSlotButton intersectedSlotButton = getSlotButton(pos);

		if(intersectedSlotButton != null)
		{
			// A slot accepts only items of its own type. Swap is shown when a placed item lands on
			// a slot that already holds a different item.
			if(intersectedSlotButton.ItemType != item.Type)
			{
				return false;
			}

			bSwap = (dndMode == DNDMode.PLACE_ITEM) && (intersectedSlotButton.CurrentItem != item && intersectedSlotButton.CurrentItem != null);

			return true;
		}

		Rect currRect = (dndMode == DNDMode.PLACE_ITEM) ? DNDPlaceItemArea : DNDRemoveItemArea;

		// Off the slots, the drop is valid only inside the area for the current drag mode, widened
		// by half the icon size.
		if(!UI.IsPointInRect(pos, currRect, halfDraggedIconSize))
		{
			return false;
		}

		return true;
	}

	UITransmuteSlotButton getSlotButton(Vector2 pos)
	{
		// The secondary slot is tested first, so it wins where the two widened hit boxes overlap.
		if(isSlotButtonIntersection(SecondarySlot, pos))
		{
			return SecondarySlot;
		}

		if(isSlotButtonIntersection(PrimarySlot, pos))
		{
			return PrimarySlot;
		}

		return null;
	}

	bool isSlotButtonIntersection(UITransmuteSlotButton button, Vector2 pos)
	{
		// The slot's position is taken as its local position plus its parent's, and compared with
		// the cursor in that space.
		float x = button.CachedTransform.localPosition.x + button.CachedTransform.parent.localPosition.x;
		float y = button.CachedTransform.localPosition.y + button.CachedTransform.parent.localPosition.y;
		Vector2 extents = button.BoxCollision.size / 2;

		// The collider's half-size and half the icon size both widen the box. For example, a slot
		// at x = 100 with a collider 80 wide and an icon 64 wide accepts x from 28 to 172.
		return pos.x >= (x - extents.x - halfDraggedIconSize.x) &&
			pos.x <= (x + extents.x + halfDraggedIconSize.x) &&
			pos.y <= (y + extents.y + halfDraggedIconSize.y) &&
			pos.y >= (y - extents.y - halfDraggedIconSize.y);
	}

	void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		// Only left-button events matter, and only while a drag is visible; otherwise the event is
		// ignored.
		if(UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if(!DraggedItemDynamicTexture.Visible)
		{
			return;
		}

		if(eventType == UICamera.UIEventType.ON_DROP)
		{
			// A release where the drop is impossible simply cancels the drag.
			if(DropNotPossibleIcon.Visible)
			{
				cancelDragAndDrop();
			}
			else
			{
				processDrop();
			}
		}
		else if(eventType == UICamera.UIEventType.DND_CANCEL)
		{
			cancelDragAndDrop();
		}
	}

	void cancelDragAndDrop()
	{
		// dndMode is not reset; each new drag sets it again in ProcessDragging.
		accumulatedDragDelta = Vector2.zero;

		DraggedItemDynamicTexture.Visible = false;
		DropNotPossibleIcon.Visible = false;
		DropSwapIcon.Visible = false;

		dndSource = null;
		DraggedItem = null;

		itemsList.IsScrollingBlocked = false;
	}

	//=========================================================================
	void onSlotButtonCheck(UICheckButton button)
	{
		// One selection at a time, shared by list rows and slots: checking a button unchecks the
		// previous one. Unchecking clears the selection only when the unchecked button is the
		// current one.
		if(button.IsChecked)
		{
			if(CheckedButton != null && CheckedButton != button)
			{
				CheckedButton.IsChecked = false;
			}

			CheckedButton = button;
			CheckedButtonData = button.UserData;
		}
		else if(!button.IsChecked && CheckedButton == (UICheckButton)button)
		{
			CheckedButton = null;
			CheckedButtonData = null;
		}

		updateCharacteristics();
	}

	void onModeButtonCheck(UICheckButton button)
	{
		// Unchecking a tab does nothing; only the newly checked tab changes the mode.
		if(button.IsChecked)
		{
			Mode = (Modes)button.UserData;
		}
	}

	void updateCharacteristics()
	{
		itemCharacteristicsList.Clear();

		Item item = null;
		bool bCompareMode = false;

		// With both slots filled and either no selection or a slot selected, the table compares
		// the primary item against the secondary one.
		if(IsTransmutationMode && PrimarySlot.CurrentItem != null && SecondarySlot.CurrentItem != null)
		{
			if(CheckedButton == null || CheckedButton is UITransmuteSlotButton)
			{
				item = PrimarySlot.CurrentItem;
				bCompareMode = true;
			}
		}

		UILabel actionButtonLabel = ActionButton.GetLabel((int)Localization.TextStyles.REGULAR);

		if(CheckedButton == null && item == null)
		{
			IsAnyItemSelected = false;
		}
		else
		{
			if(item == null)
			{
				// The item comes from the selection's data; a slot whose data is null falls back
				// to its CurrentItem.
				item = (Item)CheckedButtonData;
			}

			if(CheckedButton is UITransmuteSlotButton)
			{
				UITransmuteSlotButton button = (UITransmuteSlotButton)CheckedButton;

				if(item == null)
				{
					item = button.CurrentItem;
				}
			}

			IsAnyItemSelected = (item != null);

			TableNewValueLabel.Visible = bCompareMode;
			TableOdlValueLabel.Visible = bCompareMode;

			Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
			double actionPrice = getSelectedItemPrice(out currencyType);

			if(item != null)
			{
				// In transmutation mode the action needs both slots filled.
				ActionButton.Visible = (!IsTransmutationMode || (PrimarySlot.CurrentItem != null && SecondarySlot.CurrentItem != null));

				if(ActionButton.Visible)
				{
					// The button phase follows the currency of the price. The label is shifted to
					// make room for the price overlay.
					ActionButton.Phase = (int)currencyType;
					UI.RepositionX(actionButtonLabel, xTransmutateStateLabelOffset);

					switch(Mode)
					{
						case Modes.ARTIFACT_ACTIVATION:
						{
							ArtifactItem artifact = (ArtifactItem)item;
							ActionButton.Text = (artifact.State == ArtifactItem.States.BEING_ACTIVATED) ? Locale.Instance.Get("UI/Laboratory/SpeedupActivationFor") : Locale.Instance.Get("UI/Laboratory/ActivateFor");
							ActionButton.OverlayText = actionPrice.ToString();
						}
						break;

						case Modes.ARTIFACT_TRANSMUTATION:
						{
							ActionButton.Text = Locale.Instance.Get("UI/Services/Transmutate");
							ActionButton.OverlayText = actionPrice.ToString();
						}
						break;
					}
				}

				// Viewing an item clears its "new" mark, and its row is redrawn to drop the
				// marker.
				if(GameClient.player.PlayerData.IsItemNew(item.ID))
				{
					GameClient.player.PlayerData.MarkItemAsViewed(item.ID);
					RefreshItem(item);
				}
			}

			if(item != null)
			{
				if(bCompareMode)
				{
					ArtifactItem artifact = (ArtifactItem)item;
					artifact.GetTransmutationCharacteristics(ref itemCharacteristicsList, (ArtifactItem)SecondarySlot.CurrentItem);
				}
				else
				{
					item.GetCharacteristics(ref itemCharacteristicsList);
				}
			}
		}

		// An empty list overrides everything above with a "go to store" button that has no price;
		// onActionButtonClick checks the same condition.
		if(itemsList.ItemsCount == 0)
		{
			ActionButton.Visible = true;
			ActionButton.Phase = PlainActionButtonPhase;
			ActionButton.Text = Locale.Instance.Get("UI/Laboratory/GotoStore");
			ActionButton.OverlayText = string.Empty;
			UI.RepositionX(actionButtonLabel, 0);
		}

		for(int i = 0; i < characteristicsList.size; ++i)
		{
			UICharacteristic characteristicControl = characteristicsList.buffer[i];
			// Plain rows are filled only outside compare mode, and transmutation rows only inside
			// it. Rows past the last characteristic are blanked, and any characteristic beyond the
			// eighth is not shown.
			bool bFilled = (!bCompareMode && i < itemCharacteristicsList.size);

			characteristicControl.NameLabel.text = (bFilled ? itemCharacteristicsList.buffer[i].Title : string.Empty);
			characteristicControl.ValueLabel.text = (bFilled ? itemCharacteristicsList.buffer[i].Value : string.Empty);

			characteristicControl.SeparatorIcon.Visible = bFilled;
		}

		for(int i = 0; i < transmutationCharacteristicsList.size; ++i)
		{
			UITransmutationCharacteristic control = transmutationCharacteristicsList.buffer[i];
			bool bFilled = (bCompareMode && i < itemCharacteristicsList.size);

			if(bFilled)
			{
				control.SetData(itemCharacteristicsList[i]);
			}
			else
			{
				control.Initialize();
			}
		}
	}

	//=========================================================================
	void onActionButtonClick(UICustomButton button)
	{
		// With nothing listed, the button closes the window and opens the shop on artifacts. The
		// callback is stored in OnClosed for Close to hand over.
		if(itemsList.ItemsCount == 0)
		{
			OnClosed = delegate()
			{
				ShopWindow.RequestedFilter = ShopWindow.Filters.ARTIFACTS;
				UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			};

			Close(AnimationTypes.BOTTOM);
			return;
		}

		Item item = CheckedButtonData as Item;

		// In transmutation mode both slots must hold artifacts. The Transmutate result serves here
		// only as a non-null check before the price test.
		if(Mode == Modes.ARTIFACT_TRANSMUTATION)
		{
			ArtifactItem artifact1 = (ArtifactItem)PrimarySlot.CurrentItem;
			ArtifactItem artifact2 = (ArtifactItem)SecondarySlot.CurrentItem;

			item = artifact1.Transmutate(artifact2);
		}

		if(item == null)
		{
			return;
		}

		Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
		long itemPrice = getSelectedItemPrice(out currencyType);

		bool bAffordPrice = GameClient.player.PlayerData.CanAffordPrice(currencyType, itemPrice);

		// When the player cannot afford the price, a message box offers to go to the bank: that
		// closes this window and opens the shop on the bank filter once animations end.
		if(!bAffordPrice)
		{
			UIMessageBoxSettings messageBoxSettings = new UIMessageBoxSettings();
			messageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
			messageBoxSettings.Message = Locale.Instance.Get((currencyType == Item.CurrencyTypes.Ingame) ? "UI/Laboratory/NotEnoughMoney" : "UI/Laboratory/NotEnoughCrystals");
			messageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/Cancel");
			messageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/GoToBank");
			messageBoxSettings.OnRightButtonClick = delegate()
			{
				Close(AnimationTypes.BOTTOM);
				UIWindowsManager.OnAnimationsEnd += delegate()
				{
					ShopWindow.RequestedFilter = ShopWindow.Filters.BANK;
					UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
				};
			};

			UIMessageBox.Show(messageBoxSettings);
			return;
		}

		switch(Mode)
		{
			case Modes.ARTIFACT_ACTIVATION:
			{
				ArtifactItem artifact = (ArtifactItem)item;

				if(artifact.State == ArtifactItem.States.INACTIVE)
				{
					// The returned object becomes the selection data, so that the next
					// fillItemsList finds it and keeps the row selected.
					CheckedButtonData = GameClient.player.ActivateArtifact(artifact);
				}
				else
				{
					CheckedButtonData = GameClient.player.SpeedupArtifactActivation(artifact);
				}

				// Forces Update to rebuild on the next frame.
				refreshTime = 0;
			}
			break;

			case Modes.ARTIFACT_TRANSMUTATION:
			{
				ArtifactItem artifact1 = (ArtifactItem)PrimarySlot.CurrentItem;
				ArtifactItem artifact2 = (ArtifactItem)SecondarySlot.CurrentItem;

				GameClient.player.TransmuteArtifact(artifact1, artifact2);

				// Both slots are emptied after a transmutation, and a selected slot is unchecked.
				PrimarySlot.CurrentItem = null;
				SecondarySlot.CurrentItem = null;

				if(CheckedButton != null && CheckedButton is UITransmuteSlotButton)
				{
					CheckedButton.IsChecked = false;
				}
			}
			break;
		}

		fillItemsList();
		updateCharacteristics();
	}

	void onNextFilterButtonClick(UICustomButton button)
	{
		// Steps forward with wrap-around, skipping SCIENTIST in transmutation mode: ALL (0) goes
		// to INVENTORY (2), and WAREHOUSE (3) wraps to ALL.
		int tmpFilterIndex = (int)currentFilterGroup + 1;

		if(Mode == Modes.ARTIFACT_TRANSMUTATION && tmpFilterIndex == (int)FilterGroups.SCIENTIST)
		{
			++tmpFilterIndex;
		}

		if(tmpFilterIndex > maxFilterIndex)
		{
			tmpFilterIndex = 0;
		}

		FilterGroup = (FilterGroups)tmpFilterIndex;
	}

	void onPreviousFilterButtonClick(UICustomButton button)
	{
		// Steps backward in the same way: INVENTORY (2) skips to ALL (0) in transmutation mode,
		// and ALL wraps to WAREHOUSE (3).
		int tmpFilterIndex = (int)currentFilterGroup - 1;

		if(Mode == Modes.ARTIFACT_TRANSMUTATION && tmpFilterIndex == (int)FilterGroups.SCIENTIST)
		{
			--tmpFilterIndex;
		}

		if(tmpFilterIndex < 0)
		{
			tmpFilterIndex = maxFilterIndex;
		}

		FilterGroup = (FilterGroups)tmpFilterIndex;
	}

	void onCloseButtonClick(UICustomButton button)
	{
		Close(UIWindow.AnimationTypes.BOTTOM);
	}

	public override void Close(UIWindow.AnimationTypes animationType)
	{
		// A pending OnClosed callback replaces the manager's end-of-animation handler and is
		// cleared, so it runs once.
		if(OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
