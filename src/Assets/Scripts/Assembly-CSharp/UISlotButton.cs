using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Defines a UI slot.
/// </summary>
public class UISlotButton : UICheckButton
{
	/// <summary>
	/// Cooldown icon object.
	/// </summary>
	public UISprite CooldownIcon = null;

	/// <summary>
	/// Equipment type.
	/// </summary>
	public Item.EquipmentTypes EquipmentType = Item.EquipmentTypes.OTHER;
		
	/// <summary>
	/// Slot ID.
	/// </summary>
	public int SlotID = 0;

	/// <summary>
	/// Indication whether to show the items amount in the slot.
	/// </summary>
	public bool ShowAmount = false;
	
	
	// The empty slot icon name.
	private string emptySlotIconName = string.Empty;
	
	// The current item.
	private Item currentItem = null;


	/// <summary>
	/// Gets or sets a value indicating whether this instance is visible.
	/// </summary>
	/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		
		set
		{
			// CooldownIcon must be assigned in the inspector, because this setter uses it without
			// a null check.
			CooldownIcon.Visible = value;
			base.Visible = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the current item.
	/// </summary>
	/// <value>The item.</value>
	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		
		set
		{			
			// A disabled (locked) slot ignores assignment. Neither the inventory slot mapping nor
			// the icon changes.
			if(IsDisabled)
			{
				return;
			}
			
			if(currentItem != value)
			{
				if(currentItem != null)
				{
					// The outgoing item leaves the player's inventory slots before the new one is
					// inserted at SlotID.
					GameClient.player.InventorySlots.RemoveItem(currentItem);
				}
				
				currentItem = value;
				
				// A backpack slot falls back to the first inventory item with the default backpack
				// ID when cleared. If the inventory holds none, the slot stays empty.
				if(EquipmentType == Item.EquipmentTypes.BACKPACK &&
				   currentItem == null)
				{
					// Gets the items with the default backpack id.
					List<Item> items = GameClient.player.Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);
					
					if(items != null &&
					   items.Count > 0)
					{
						currentItem = items[0];
					}
				}
				
				if(currentItem != null)
				{
					GameClient.player.InventorySlots.InsertItem(currentItem, SlotID, true);
				}
				
				// This runs only when the item actually changed. Use Refresh to redraw an
				// unchanged item.
				onItemChange();
			}
		}
	}

	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>The description.</value>
	public string Description
	{
		get
		{
			string description = string.Empty;
			switch(EquipmentType)
			{
			case Item.EquipmentTypes.ANOMALY_DETECTOR:
				description = Locale.Instance.Get("UI/Slots/AnomalyDetector");
				break;
			case Item.EquipmentTypes.ARTIFACT:
				description = Locale.Instance.Get("UI/Slots/Artifact");
				break;
			case Item.EquipmentTypes.BACKPACK:
				description = Locale.Instance.Get("UI/Slots/Backpack");
				break;
			case Item.EquipmentTypes.BELT_ITEM:
				description = Locale.Instance.Get("UI/Slots/BeltItem");
				break;
			case Item.EquipmentTypes.BOOTS:
				// The boots slot label depends on the map: the primary map uses the boots key, and
				// every other map type uses the jeans key.
				if(Useful.GetCurrentMapType() == MapTypes.PRIMARY)
				{
					description = Locale.Instance.Get("UI/Slots/BootsItem");
				}
				else
				{
					description = Locale.Instance.Get("UI/Slots/JeansItem");
				}
				break;
			case Item.EquipmentTypes.FARMING_TOOLS:
				description = Locale.Instance.Get("UI/Slots/FarmingTools");
				break;
			case Item.EquipmentTypes.HEAVY_WEAPON:
				description = Locale.Instance.Get("UI/Slots/HeavyWeapon");
				break;
			case Item.EquipmentTypes.HELMET:
				description = Locale.Instance.Get("UI/Slots/Helmet");
				break;
			case Item.EquipmentTypes.KNIFE:
				description = Locale.Instance.Get("UI/Slots/Knife");
				break;
			case Item.EquipmentTypes.LIGHT_WEAPON:
				description = Locale.Instance.Get("UI/LightWeapon");
				break;
			case Item.EquipmentTypes.OTHER:
				description = Locale.Instance.Get("UI/Slots/Other");
				break;
			case Item.EquipmentTypes.VEST:
				description = Locale.Instance.Get("UI/Slots/Vest");
				break;
			}
			
			return description;
		}
	}
	
	/// <summary>
	/// Gets or sets the empty slot icon_name.
	/// </summary>
	/// <value>The empty slot icon_name.</value>
	public string EmptySlotIconName
	{
		get
		{
			return emptySlotIconName;
		}
		
		set
		{
			emptySlotIconName = value;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this instance is disabled.
	/// </summary>
	/// <value><c>true</c> if this instance is disabled; otherwise, <c>false</c>.</value>
	public override bool IsDisabled
	{
		get
		{
			return base.IsDisabled;
		}
		
		set
		{
			if(base.IsDisabled != value)
			{
				base.IsDisabled = value;
				
				// Unlocking shows the empty icon even if an item was assigned. The tint is reset
				// so a broken-item colour does not stay on the lock icon.
				DynamicIcon = value ? "icon_lock" : emptySlotIconName;
				
				UITexture texture = GetTexture(UITexture.States.NORMAL);
				texture.color = Color.white;
			}
		}
	}

	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		DynamicIconSubFolder = "Items";
	}

	
	/// <summary>
	/// Initialize the slot with the specified item.
	/// </summary>
	/// <param name="item">Item.</param>
	public void Initialize(Item item)
	{
		if(!IsDisabled)
		{
			// This sets the field directly. It bypasses the slot removal and insertion and the
			// backpack fallback of CurrentItem, and only redraws.
			currentItem = item;
			onItemChange();
		}
	}

	/// <summary>
	/// Refreshs this instance.
	/// </summary>
	public void Refresh()
	{
		if(!IsDisabled)
		{
			onItemChange();
		}
	}
	
	
	/// <summary>
	/// Ons the drag.
	/// </summary>
	/// <param name="draggedObject">Dragged object.</param>
	/// <param name="delta">Delta.</param>
	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		// Only left-mouse drags start dragging.
		if(UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}
		
		// Empty slots and OTHER or PLASMA_COLLECTOR items cannot be dragged out.
		if(CurrentItem == null ||
		   CurrentItem.EquipmentType == Item.EquipmentTypes.OTHER ||
		   CurrentItem.EquipmentType == Item.EquipmentTypes.PLASMA_COLLECTOR)
		{
			return;
		}
		
		if(CurrentItem.EquipmentType == Item.EquipmentTypes.BACKPACK)
		{
			BackpackItem backpackItem = (BackpackItem)CurrentItem;
			// The default backpack can never be unequipped, which matches the fallback in
			// CurrentItem.
			if(backpackItem.IsDefault ||
			   backpackItem.ID == GameClient.player.PlayerData.DefaultBackpackID)
			{
				return;
			}
		}
		
		// Requires an opened InventoryWindow. The result is used without a null check.
		InventoryWindow window = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
		window.ProcessDragging(this, CurrentItem, null, delta, InventoryWindow.DNDMode.UNEQUIP_OR_REPLACE_ITEM);
	}
	
	
	// Ons the item change.
	private void onItemChange()
	{
		DynamicIcon = currentItem != null ? currentItem.IconName : emptySlotIconName;

		UITexture texture = GetTexture(UITexture.States.NORMAL);
		texture.color = currentItem != null && currentItem.IsBroken ? UIColors.Instance.BrokenItemColor : Color.white;

		// The remedy item cooldown end time.
		float cooldownEndTime = -1;
		
		// The cooldown fill amount.
		float cooldownFillAmount = 0.0f;
		
		if(currentItem != null &&
		   currentItem.Type == Item.Types.REMEDY)
		{
			// Gets the cooldown end time.
			cooldownEndTime = GameClient.player.PlayerData.GetItemCooldownEndTime(currentItem.ID);
		}
		
		// cooldownEndTime stays -1 for non-remedy items, so their fill stays 0.
		if(cooldownEndTime >= 0)
		{
			RemedyItem remedy = (RemedyItem)currentItem;
			// Example: an end time of 30, Time.time of 20 and CooldownTime of 40 give a fill of
			// 0.25.
			cooldownFillAmount = (cooldownEndTime - Time.time) / remedy.CooldownTime;
		}
		
		CooldownIcon.fillAmount = cooldownFillAmount;
		
		// Shows the total inventory amount for this item ID, for example "x5", not the amount of
		// this single stack.
		Text = ShowAmount && currentItem != null ? "x" + GameClient.player.Inventory.GetTotalAmount(currentItem.ID, true) : string.Empty;
	}
}
