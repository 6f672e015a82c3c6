/*
 * Lists the modifiers of the static CurrentWeaponItem, which must be set before Awake because
 * Awake reads its title and icon. fillModifiersList rebuilds the entries on each inventory change
 * and after each install or removal, then redraws the characteristics. Dragging has two parts.
 * ProcessDragging, called as a drag goes on, shows the dragged icon once a threshold is passed.
 * The global UI callback then installs the modifier on a drop inside DNDPlaceItemArea, or cancels.
 * OnDestroy undoes the subscriptions made in Awake, so inventory changes stop calling the closed
 * window.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A firearm's modifiers, opened from the inventory for CurrentWeaponItem: the weapon's characteristics and the list of
/// its modifiers (installed, or in the player's inventory), one entry for each kind. A modifier is installed with its
/// action button or by dragging it onto the weapon (in place of an installed one of its type), and an installed one is
/// taken off back into the inventory with its action button; the checked one shows what the weapon would be with it.
/// </summary>
public class WeaponInfoWindow : UIWindow
{
	public enum DNDMode
	{
		PLACE_ITEM
	}

	public UIListView ModifiersListView;
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UILabel CharacteristicsLabel;
	public UILabel NoModifiersLabel;
	public UITexture WeaponDynamicTexture;
	public UITexture DraggedItemDynamicTexture;
	/// <summary>
	/// Screen rectangle where a dropped modifier is installed; the cursor position is tested
	/// against it on drop.
	/// </summary>
	public Rect DNDPlaceItemArea;
	/// <summary>
	/// Horizontal drag distance, summed over calls, before dragging starts. With a threshold of 10,
	/// deltas of 4, 4 and 3 start it on the third call. Vertical movement alone never starts it.
	/// </summary>
	public float DraggingThreshold = 10.0f;

	public static WeaponItem CurrentWeaponItem = null;

	/// <summary>
	/// The first modifier of the checked entry.
	/// </summary>
	public object CheckedButtonData { get; private set; }

	private UIList<UIInventoryButton, WeaponInfoModifiersListConfigurator> modifiersList;
	private BetterList<ItemCharacteristic> characteristicsList = new BetterList<ItemCharacteristic>();
	private UICheckButton checkedButton;
	private BetterList<WeaponModifierItem> draggedStack;
	private Vector2 accumulatedDragDelta = Vector2.zero;

	protected override void Awake()
	{
		base.Awake();

		// Must be created before cancelDragAndDrop, which sets scrolling on this list.
		modifiersList = new UIList<UIInventoryButton, WeaponInfoModifiersListConfigurator>(ModifiersListView);
		CloseButton.onClickAction = onCloseButtonClick;
		HeaderLabel.text = CurrentWeaponItem.Title;
		UI.LoadDynamicTexture(WeaponDynamicTexture, "/Items/" + CurrentWeaponItem.IconName);
		cancelDragAndDrop();

		UICamera.RegisterGlobalEventCallback(onGlobalUIEvent);
		GameClient.player.Inventory.onChange += fillModifiersList;
		// Fills the list once with the current contents; after that, the inventory's onChange
		// refills it.
		fillModifiersList();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameClient.player.Inventory.onChange -= fillModifiersList;
		UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);
		UITexturesManager.Unload(WeaponDynamicTexture);
		UITexturesManager.Unload(DraggedItemDynamicTexture);
	}

	public void OnItemActionButtonClick(UIInventoryButton button)
	{
		applyModifier(button.ModificatorsStack);
	}

	public void ProcessDragging(UICheckButton button, Item item, BetterList<WeaponModifierItem> modificatorsStack, Vector2 delta, DNDMode mode)
	{
		// While the icon is hidden, calls only add up the delta. Once the drag has started, each
		// call just moves the icon to the cursor.
		if (!DraggedItemDynamicTexture.Visible)
		{
			accumulatedDragDelta += delta;
			if (Mathf.Abs(accumulatedDragDelta.x) < DraggingThreshold)
			{
				return;
			}

			// Kept here because the drop arrives through the global callback, which does not carry
			// the button.
			draggedStack = modificatorsStack;
			modifiersList.IsScrollingBlocked = true;
			UI.LoadDynamicTexture(DraggedItemDynamicTexture, "/Items/" + modificatorsStack[0].IconName);
			DraggedItemDynamicTexture.Visible = true;
		}

		Vector2 cursorPosition = UI.GetCursorPosition();
		UI.RepositionXY(DraggedItemDynamicTexture, cursorPosition.x, cursorPosition.y, true);
	}

	private void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		// Only left-button events matter, and only while an icon is being dragged.
		if (UICamera.currentKey != KeyCode.Mouse0 || !DraggedItemDynamicTexture.Visible)
		{
			return;
		}

		if (eventType == UICamera.UIEventType.ON_DROP)
		{
			WeaponModifierItem installed = CurrentWeaponItem.GetModifier(draggedStack[0].ModifierType);
			// Dropping the modifier already installed is ignored. Otherwise applyModifier would
			// take it off instead of keeping it.
			if (UI.IsPointInRect(UI.GetCursorPosition(), DNDPlaceItemArea, Vector2.zero) && (installed == null || installed.ID != draggedStack[0].ID))
			{
				applyModifier(draggedStack);
			}
			// Any drop ends the drag, inside the area or not.
			cancelDragAndDrop();
		}
		else if (eventType == UICamera.UIEventType.DND_CANCEL)
		{
			cancelDragAndDrop();
		}
	}

	private void cancelDragAndDrop()
	{
		accumulatedDragDelta = Vector2.zero;
		DraggedItemDynamicTexture.Visible = false;
		draggedStack = null;
		modifiersList.IsScrollingBlocked = false;
	}

	// Takes off the installed modifier of the same kind; installs one of the entry's own unless that was it.
	private void applyModifier(BetterList<WeaponModifierItem> modificatorsStack)
	{
		// For example, with scope A installed, applying B takes off A and installs B. Applying A
		// itself only takes A off, so the action button toggles.
		WeaponModifierItem modifier = modificatorsStack[0];
		WeaponModifierItem installed = CurrentWeaponItem.GetModifier(modifier.ModifierType);
		if (installed != null)
		{
			GameClient.player.RemovedModifier(CurrentWeaponItem, modifier.ModifierType);
		}
		if (installed == null || installed.ID != modifier.ID)
		{
			GameClient.player.InstallModifier(CurrentWeaponItem, modifier);
		}
		fillModifiersList();
	}

	private void fillModifiersList()
	{
		modifiersList.IsLocked = true;
		modifiersList.Clear();
		// Buttons still held in ControlsList are reset and get the check callback again before new
		// entries come in.
		for (int i = 0; i < modifiersList.ControlsList.size; ++i)
		{
			UIInventoryButton button = modifiersList.ControlsList.buffer[i];
			button.Reset();
			button.onCheckAction = onModifierCheck;
		}

		// The inventory's modifiers for this weapon, one entry for each kind, and the installed ones of the other kinds.
		Dictionary<int, WeaponInfoModifiersListConfigurator> entries = new Dictionary<int, WeaponInfoModifiersListConfigurator>();
		List<Item> items = GameClient.player.Inventory.GetItemsByType(Item.Types.WEAPON_MODIFIER);
		for (int i = 0; items != null && i < items.Count; ++i)
		{
			WeaponModifierItem modifier = (WeaponModifierItem)items[i];
			// Modifiers for other weapon types and stacks with no items left are skipped.
			if (modifier.CompatibleWeaponType == CurrentWeaponItem.WeaponType && modifier.Amount > 0)
			{
				addModifier(entries, modifier);
			}
		}
		foreach (WeaponModifierItem modifier in CurrentWeaponItem.ModifiersMap.Values)
		{
			// An installed modifier whose ID already has an inventory entry is not added to that
			// entry's stack.
			if (!entries.ContainsKey(modifier.ID))
			{
				addModifier(entries, modifier);
			}
		}

		// The check is cleared when its modifier is no longer listed, so the preview does not show
		// a modifier that has gone.
		if (CheckedButtonData != null && !entries.ContainsKey(((WeaponModifierItem)CheckedButtonData).ID))
		{
			checkedButton = null;
			CheckedButtonData = null;
		}
		modifiersList.IsLocked = false;

		NoModifiersLabel.text = entries.Count > 0 ? string.Empty : Locale.Instance.Get("UI/WeaponInfo/NoModifiers");
		updateCharacteristics();
	}

	private void addModifier(Dictionary<int, WeaponInfoModifiersListConfigurator> entries, WeaponModifierItem modifier)
	{
		WeaponInfoModifiersListConfigurator entry;
		if (!entries.TryGetValue(modifier.ID, out entry))
		{
			entry = new WeaponInfoModifiersListConfigurator();
			entry.Owner = this;
			entry.UniqueID = modifier.ID;
			entries.Add(modifier.ID, entry);
			modifiersList.Add(entry);
		}
		// Items with the same ID share one entry. The first one added is the one that applying and
		// dragging use.
		entry.ModificatorsStack.Add(modifier);
	}

	private void onModifierCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			// Only one entry can be checked, so checking a new one unchecks the previous one.
			if (checkedButton != null && checkedButton != button)
			{
				checkedButton.IsChecked = false;
			}
			checkedButton = button;
			// UserData holds the entry's stack.
			CheckedButtonData = ((BetterList<WeaponModifierItem>)button.UserData)[0];
		}
		else if (checkedButton == button)
		{
			checkedButton = null;
			CheckedButtonData = null;
		}

		updateCharacteristics();
	}

	private void updateCharacteristics()
	{
		characteristicsList.Clear();
		// The checked modifier is passed in for the preview; it is null when nothing is checked.
		CurrentWeaponItem.GetExtendedCharacteristics(ref characteristicsList, CheckedButtonData as WeaponModifierItem);

		StringBuilder text = new StringBuilder();
		for (int i = 0; i < characteristicsList.size; ++i)
		{
			ItemCharacteristic characteristic = characteristicsList[i];
			text.Append(characteristic.Title).Append(": ").Append(characteristic.Value);
			// The old value is shown only when it differs. For example, Value "30" and OldValue
			// "25" give "Damage: 30 (25)"; equal values give "Damage: 30".
			if (!string.IsNullOrEmpty(characteristic.OldValue) && characteristic.OldValue != characteristic.Value)
			{
				text.Append(" (").Append(characteristic.OldValue).Append(")");
			}
			text.Append('\n');
		}
		CharacteristicsLabel.text = text.ToString();
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
