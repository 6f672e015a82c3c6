/*
 * Shows one inventory entry as a list cell, in one of three forms: a single Item, a stack of Items
 * whose amounts are added together, or a stack of weapon modifiers. Assigning CurrentItem,
 * ItemsStack or ModificatorsStack redraws the icon, labels, colours, action button text and the
 * "new" overlay. A redraw happens only when the reference changes, unless ForcedUpdate is set. The
 * action button reports through ActionButtonClickCallback, the info button opens a book or item
 * info window, right click sends recipe ingredients to the shop, and hovering marks the item as
 * viewed. Dragging hands the stack to the open weapon info or inventory window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInventoryButton : UICheckButton
	{
		public UILabel AmountLabel;
		public UILabel InfoLabel;
		public UILabel TitleLabel;
		public UILabel WeightLabel;

		public UISprite Overlay;
		public UILabel OverlayLabel;

		public UICustomButton ActionButton;
		public UICustomButton InfoButton;

		/// <summary>
		/// Remembers whether the last shown content allows an action button, so the Visible setter
		/// keeps the button hidden when the cell is shown again.
		/// </summary>
		private bool bShowActionButton = true;

		override public bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{ 
				// Acts only on a real change, so setting the same visibility twice does not call
				// onVisibilityChange again.
				if (base.Visible != value)
				{
					base.Visible = value;	
					AmountLabel.Visible = value;
					InfoLabel.Visible = value;
					TitleLabel.Visible = value;
					WeightLabel.Visible = value;

					ActionButton.Visible = value && bShowActionButton;

					if (InfoButton != null)
					{
						InfoButton.Visible = value;
					}

					// The overlay here depends on CurrentItem alone; with no current item it is
					// hidden whenever visibility changes.
					bool bIsNew = CurrentItem != null && GameClient.player.PlayerData.IsItemNew(CurrentItem.ID);
					Overlay.Visible = value && CurrentItem != null && bIsNew;
					OverlayLabel.Visible = value && CurrentItem != null && bIsNew;

					onVisibilityChange();
				}
			}
		}

		/// <summary>
		/// Makes the next content setter redraw even when given the same reference; that setter
		/// sets it back to false, so it covers one assignment.
		/// </summary>
		public bool ForcedUpdate { get; set; }

        /// <summary>
        /// When non-null, onDrag treats the cell as holding weapon modifiers.
        /// </summary>
        private BetterList<WeaponModifierItem> modificatorsStack;

        /// <summary>
        /// Blocks every drag in onDrag.
        /// </summary>
        public bool DisableDragAndDrop;
		public bool WarehouseMode;
		/// <summary>
		/// Chooses the drag mode: warehouse items are withdrawn, others are equipped.
		/// </summary>
		public bool IsWarehouseItem;
		public bool ServicesMode;

		public BetterList<Item> ItemsStack
		{
			get
			{
				return itemsStack;
			}
			set
			{
				if (itemsStack != value || ForcedUpdate)
				{
					itemsStack = value;

					ForcedUpdate = false;

					// The first element supplies icon, info, title and colours, so the stack must
					// be non-null with at least one element.
					Item item = itemsStack.buffer[0];
					UITexture texture = GetTexture(0);

					DynamicIcon = item.IconName;

					int iTotalAmount = 0;

					// A single item keeps its own amount and red/inactive tint. A larger stack
					// adds its amounts; for example, items with amounts 2, 1 and 5 show "x8" with
					// a white icon.
					if (itemsStack.size <= 1)
					{
						iTotalAmount = item.Amount;

						texture.color = item.IsBroken ? Color.red : Color.white;

						if (item.Type == Item.Types.ARTIFACT && item.RequiresActivation)
						{
							texture.color = UIColors.Instance.InactiveArtifactColor;
						}
					}
					else
					{
						for (int i = 0; i < itemsStack.size; ++i)
						{
							Item itemInStack = itemsStack.buffer[i];
							iTotalAmount += itemInStack.Amount;
						}

						texture.color = Color.white;
					}
					
					// An amount of 1 or less shows no text.
					AmountLabel.text = iTotalAmount > 1 ? "x" + iTotalAmount : string.Empty;
					InfoLabel.text = item.Information;

					if (item.Type == Item.Types.VIP)
					{
						List<Item> vips = GameClient.player.Inventory.GetItemsByID(item.ID);

						// Expiry text comes from the first inventory item with the same ID, or
						// from this item if none is found; both are cast to VIPItem.
						VIPItem vipItem = vips != null && vips.Count > 0 ? (VIPItem)vips[0] : (VIPItem)item;
						WeightLabel.text = vipItem.TimeBeforeExpiration;
					}
					else
					{
						// Weight is divided by 1000 and multiplied by the total amount. For
						// example, Weight 1500 with amount 4 shows "6.00" plus the localized unit.
						// SPECIAL items and weights of zero or less show nothing.
						WeightLabel.text = item.Type != Item.Types.SPECIAL && item.Weight > 0 ? (item.Weight / 1000f * iTotalAmount).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;
					}

					// Title order: the item's own title, then a localized name looked up by a
					// non-negative ID, then empty.
					if (item.Title.Length > 0)
					{
						TitleLabel.text = item.Title;
					}
					else if (item.ID >= 0)
					{
						TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(item.ID));
					}
					else
					{
						TitleLabel.text = string.Empty;
					}

					TitleLabel.color = item.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;

					// No action button for items that need activation or whose equipment type is
					// FLASHLIGHT or OTHER.
					bShowActionButton = !item.RequiresActivation && item.EquipmentType != Item.EquipmentTypes.FLASHLIGHT && item.EquipmentType != Item.EquipmentTypes.OTHER;
					ActionButton.Visible = bShowActionButton;

					if (ActionButton.Visible)
					{
						int iIndex = 0;

						bool bIsItemEquipped = false;

						// The stack counts as equipped if any member is equipped; the loop stops
						// at the first match, and the slot index is not used.
						for (int i = 0; i < itemsStack.size; ++i)
						{
							Item itemInStack = itemsStack.buffer[i];

							if (GameClient.player.InventorySlots.IsItemEquipped(itemInStack, out iIndex))
							{
								bIsItemEquipped = true;

								break;
							}
						}

						// Belt items, artifacts and other equipment each get their own pair of
						// remove/install texts, chosen by the equipped state.
						if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
						{
							ActionButton.Text = Locale.Instance.Get(bIsItemEquipped ? "UI/Inventory/RemoveItemFromBelt" : "UI/Inventory/AddItemToBelt");
						}
						else if (item.Type == Item.Types.ARTIFACT)
						{
							ActionButton.Text = Locale.Instance.Get(bIsItemEquipped ? "UI/Inventory/RemoveArtifact" : "UI/Inventory/InstallArtifact");
						}
						else
						{
							ActionButton.Text = Locale.Instance.Get(bIsItemEquipped ? "UI/Inventory/RemoveEquipmentFromSlot" : "UI/Inventory/InstallEquipmentIntoSlot");
						}
					}

					// The overlay follows the first item's "new" flag and is set directly,
					// whatever the cell's visibility.
					bool bIsNew = GameClient.player.PlayerData.IsItemNew(item.ID);
					Overlay.Visible = bIsNew;
					OverlayLabel.Visible = bIsNew;
				}
			}
		}

		/// <summary>
		/// Same redraw as ItemsStack, but for one item. The value must be non-null, because it is
		/// dereferenced at once.
		/// </summary>
		public Item CurrentItem
		{
			get
			{
				return currentItem;
			}
			set
			{
				if (currentItem != value || ForcedUpdate)
				{
					currentItem = value;

					ForcedUpdate = false;

					UITexture texture = GetTexture(0);

					DynamicIcon = currentItem.IconName;

					texture.color = CurrentItem.IsBroken ? Color.red : Color.white;

					if (currentItem.Type == Item.Types.ARTIFACT && currentItem.RequiresActivation)
					{
						texture.color = UIColors.Instance.InactiveArtifactColor;
					}

					AmountLabel.text = currentItem.Amount > 1 ? "x" + currentItem.Amount : string.Empty;

					InfoLabel.text = currentItem.Information;

					if (currentItem.Type == Item.Types.VIP)
					{
						List<Item> vips = GameClient.player.Inventory.GetItemsByID(currentItem.ID);

						VIPItem vipItem = vips != null && vips.Count > 0 ? (VIPItem)vips[0] : (VIPItem)currentItem;
						WeightLabel.text = vipItem.TimeBeforeExpiration;
					}
					else
					{
						// Shows the weight of one unit, not multiplied by Amount. For example,
						// Weight 1500 with amount 4 still shows "1.50".
						WeightLabel.text = currentItem.Type != Item.Types.SPECIAL && currentItem.Weight > 0 ? (currentItem.Weight / 1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;
					}

					if (currentItem.Title.Length > 0)
					{
						TitleLabel.text = currentItem.Title;
					}
					else if (currentItem.ID >= 0)
					{
						TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(currentItem.ID));
					}
					else
					{
						TitleLabel.text = string.Empty;
					}

					TitleLabel.color = currentItem.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;

					bShowActionButton = !currentItem.RequiresActivation && currentItem.EquipmentType != Item.EquipmentTypes.FLASHLIGHT && currentItem.EquipmentType != Item.EquipmentTypes.OTHER;
					ActionButton.Visible = bShowActionButton;

					if (ActionButton.Visible)
					{
						int iIndex = 0;
						// Only this item is checked, unlike the stack loop in ItemsStack.
						bool bIsItemEquipped = GameClient.player.InventorySlots.IsItemEquipped(currentItem, out iIndex);

						if (currentItem.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
						{
							ActionButton.Text = Locale.Instance.Get(bIsItemEquipped ? "UI/Inventory/RemoveItemFromBelt" : "UI/Inventory/AddItemToBelt");
						}
						else if (currentItem.Type == Item.Types.ARTIFACT)
						{
							ActionButton.Text = Locale.Instance.Get(bIsItemEquipped ? "UI/Inventory/RemoveArtifact" : "UI/Inventory/InstallArtifact");
						}
						else
						{
							ActionButton.Text = Locale.Instance.Get(bIsItemEquipped ? "UI/Inventory/RemoveEquipmentFromSlot" : "UI/Inventory/InstallEquipmentIntoSlot");
						}
					}

					bool bIsNew = GameClient.player.PlayerData.IsItemNew(currentItem.ID);
					Overlay.Visible = bIsNew;
					OverlayLabel.Visible = bIsNew;
				}
			}
		}

		public BetterList<WeaponModifierItem> ModificatorsStack
		{
			get
			{
				return modificatorsStack;
			}
			set
			{
				if (modificatorsStack != value || ForcedUpdate)
				{
					modificatorsStack = value;

					ForcedUpdate = false;

					WeaponModifierItem modificator = modificatorsStack.buffer[0];
					UITexture texture = GetTexture(0);

					DynamicIcon = modificator.IconName;

					int iTotalAmount = 0;

					if (modificatorsStack.size <= 1)
					{
						iTotalAmount = modificator.Amount;

						texture.color = modificator.IsBroken ? Color.red : Color.white;
					}
					else
					{
						// Here a stack shows its element count, not the sum of Amount: three
						// modifiers of amount 2 each show "x3".
						iTotalAmount = modificatorsStack.size;

						texture.color = Color.white;
					}

					AmountLabel.text = iTotalAmount > 1 ? "x" + iTotalAmount : string.Empty;
					InfoLabel.text = modificator.Information;
					WeightLabel.text = string.Empty;

					if (modificator.Title.Length > 0)
					{
						TitleLabel.text = modificator.Title;
					}
					else if (modificator.ID >= 0)
					{
						TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(modificator.ID));
					}
					else
					{
						TitleLabel.text = string.Empty;
					}

					TitleLabel.color = modificator.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;

					// Modifiers always get an action button, and they have no weight line.
					bShowActionButton = true;
					ActionButton.Visible = bShowActionButton;

					// Compares against the modifier that WeaponInfoWindow.CurrentWeaponItem has of
					// the same ModifierType; the same ID means this one is installed, so the
					// button offers removal.
					WeaponModifierItem currentWeaponModificator = WeaponInfoWindow.CurrentWeaponItem.GetModifier(modificatorsStack[0].ModifierType);
					bool bIsModeSameAsInInstalled = currentWeaponModificator != null && currentWeaponModificator.ID == modificatorsStack[0].ID;
					ActionButton.Text = Locale.Instance.Get(bIsModeSameAsInInstalled ? "UI/WeaponInfo/RemoveModifier" : "UI/WeaponInfo/InstallModifier");

					bool bIsNew = GameClient.player.PlayerData.IsItemNew(modificator.ID);
					Overlay.Visible = bIsNew;
					OverlayLabel.Visible = bIsNew;
				}
			}
		}

        /// <summary>
        /// Called with this cell when the action button is clicked; if it is null, clicks do
        /// nothing.
        /// </summary>
        public System.Action<UIInventoryButton> ActionButtonClickCallback;

		private BetterList<Item> itemsStack;
		private Item currentItem;

		protected override void Awake()
		{
			base.Awake();

			ActionButton.Text = string.Empty;
			ActionButton.onClickAction = onActionButtonClick;

			if (InfoButton != null)
			{
				InfoButton.onClickAction = onInfoButtonClick;
			}

			// Right click uses the stack's first item in place of currentItem. Only items that
			// need no activation, have zero activations and are recipe ingredients open the shop
			// in ingredient mode; if the store is already open it is force-closed before the
			// ingredient is set and the store button checked again.
			onRightClickAction = delegate(UICustomButton button)
			{
				Item cachedCurrentItem = currentItem;

                if (itemsStack != null)
                {
                    cachedCurrentItem = itemsStack.buffer[0];
                }

                if (cachedCurrentItem != null && !cachedCurrentItem.RequiresActivation && cachedCurrentItem.ActivationsCount == 0 && RecipesManager.S.IsItemARecipeIngredient(cachedCurrentItem))
                {
                    if (HUD.Instance.StoreButton.IsChecked && ShopWindow.Instance != null)
                    {
                        ShopWindow.Instance.ForceClosure();
                    }
                    ShopWindow.SpecialModeIngredient = cachedCurrentItem;
                    HUD.Instance.StoreButton.IsChecked = true;
                }
            };

            if (InfoButton != null)
			{
				InfoButton.Text = Locale.Instance.Get("UI/Inventory/Info");
			}

			OverlayLabel.text = Locale.Instance.Get("UI/Inventory/NewItem");

			DynamicIconSubFolder = "Items";
		}

		/// <summary>
		/// While this cell is the highlighted button, each frame marks the shown item as viewed and
		/// refreshes it in an open inventory window.
		/// </summary>
		protected override void Update()
		{
			base.Update();

            if (UICustomButton.CurrentHilightedButton == this)
            {
                Item cachedCurrentItem = currentItem;

                if (itemsStack != null)
                {
                    cachedCurrentItem = itemsStack.buffer[0];
                }

                if (cachedCurrentItem != null)
                {
                    GameClient.player.PlayerData.MarkItemAsViewed(cachedCurrentItem.ID);

                    InventoryWindow inventoryWindow = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
                    if (inventoryWindow != null)
                    {
                        inventoryWindow.RefreshItem(cachedCurrentItem);
                    }
                }
            }
		}

		/// <summary>
		/// Clears only the references, not the labels, so the next assignment to any content setter
		/// redraws, because it is compared against null.
		/// </summary>
		public void Reset()
		{
			currentItem = null;
			itemsStack = null;
			modificatorsStack = null;
		}

		private void onActionButtonClick(UICustomButton button)
		{
            if (ActionButtonClickCallback != null)
            {
                ActionButtonClickCallback(this);
            }
		}

		/// <summary>
		/// The stack's first item takes priority over currentItem, as in the right-click and hover
		/// handlers.
		/// </summary>
		private void onInfoButtonClick(UICustomButton button)
		{
            Item cachedCurrentItem = currentItem;

            if (itemsStack != null)
            {
                cachedCurrentItem = itemsStack.buffer[0];
            }

			if (cachedCurrentItem != null)
			{
				InventoryWindow inventoryWindow = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
				// The laboratory window is looked up only when no inventory window is open; the
				// close callbacks refresh whichever one was found.
				LaboratoryWindow laboratoryWindow = inventoryWindow == null ? UIWindowsManager.GetOpenedWindow<LaboratoryWindow>() : null;

				if (cachedCurrentItem.Type == Item.Types.BOOK)
				{
                    BookWindow.CurrentItem = cachedCurrentItem;

					// Only a new item gets an OnClosed callback, which marks it as viewed and
					// refreshes its cell once the book is closed.
					if (GameClient.player.PlayerData.IsItemNew(cachedCurrentItem.ID))
					{
						BookWindow.OnClosed = delegate()
						{
                            GameClient.player.PlayerData.MarkItemAsViewed(cachedCurrentItem.ID);

							if (inventoryWindow != null)
							{
								inventoryWindow.RefreshItem(cachedCurrentItem);
							}
							else if (laboratoryWindow != null)
							{
								laboratoryWindow.RefreshItem(cachedCurrentItem);
							}
						};

					}

					UIWindowsManager.OpenWindow<BookWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
					// Books return here, so they never reach ItemInfoWindow.
					return;
				}

				ItemInfoWindow.CurrentItem = cachedCurrentItem;

				if (GameClient.player.PlayerData.IsItemNew(cachedCurrentItem.ID))
				{
					ItemInfoWindow.OnClosed = delegate()
					{
                        GameClient.player.PlayerData.MarkItemAsViewed(cachedCurrentItem.ID);

						if (inventoryWindow != null)
						{
							inventoryWindow.RefreshItem(cachedCurrentItem);
						}
						else if (laboratoryWindow != null)
						{
							laboratoryWindow.RefreshItem(cachedCurrentItem);
						}
					};

				}

				UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			}
		}

		override public void onDrag(GameObject draggedObject, Vector2 delta)
		{
			// Only left-mouse drags are handled.
			if (UICamera.currentKey != KeyCode.Mouse0)
			{
				return;
			}

			// There is nothing to drag when dragging is disabled or the active stack is missing or
			// empty.
			if (DisableDragAndDrop || (modificatorsStack == null && (ItemsStack == null || ItemsStack.size == 0)) || (modificatorsStack != null && modificatorsStack.size == 0))
			{
				return;
			}

			// weapon modifiers
			if (modificatorsStack != null)
			{
				// Assumes a WeaponInfoWindow is open, since the lookup result is used without a
				// null check.
				UIWindowsManager.GetOpenedWindow<WeaponInfoWindow>().ProcessDragging(this, null, ModificatorsStack, delta, WeaponInfoWindow.DNDMode.PLACE_ITEM);
				return;
			}

			// inventory or warehouse
			UIWindowsManager.GetOpenedWindow<InventoryWindow>().ProcessDragging(this, CurrentItem, ItemsStack, delta, IsWarehouseItem ? InventoryWindow.DNDMode.WITHDRAW_ITEM : InventoryWindow.DNDMode.EQUIP_ITEM);
		}
	}
