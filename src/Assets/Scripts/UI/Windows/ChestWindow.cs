/*
 * Lists the contents of the static Chest as buttons and lets the player take one item or
 * everything. Special items are picked up automatically while the list is built. The list is
 * rebuilt whenever the chest raises onChange. The window closes itself on the first LateUpdate
 * without UI animation after the chest empties, the player enters battle mode or RequestClosure is
 * set. Chest must be assigned before the window is created.
 */
using System;
using UnityEngine;


public class ChestListConfigurator : UIListItemConfigurator<UICustomButton>
{
	public Item CurrentItem;


	/// <summary>
	/// Uses "unknown" as the icon when the item has none and tints broken items. The count is shown
	/// only above one, and weight is divided by 1000 and multiplied by amount; a weight of 250 with
	/// amount 4 shows "1.00".
	/// </summary>
	public override void UpdateData(UICustomButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		control.DynamicIconSubFolder = "Items";
			control.DynamicIcon = CurrentItem.IconName.Length > 0 ? CurrentItem.IconName : "unknown";

		UITexture texture = control.GetTexture();
		texture.color = CurrentItem.IsBroken ? UIColors.Instance.BrokenItemColor : Color.white;

		control.UserData = CurrentItem;
		control.Text = (CurrentItem.Amount > 1 ? "x" + CurrentItem.Amount : string.Empty);
		control.OverlayText = (CurrentItem.Weight / 1000.0f * CurrentItem.Amount).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg");
	}
}

public class ChestWindow : UIWindow
{
	public UIListView ItemsListView;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UILabel HeaderLabel;

	public static ItemsStorage Chest = null;
	public static Action OnClosed;
	/// <summary>
	/// Asks the window to close on the next LateUpdate without UI animation; OnDestroy resets it to
	/// false.
	/// </summary>
	public static bool RequestClosure;

	private UIList<UICustomButton, ChestListConfigurator> itemsList;


	protected override void Awake()
	{
		base.Awake();

		itemsList = new UIList<UICustomButton, ChestListConfigurator>(ItemsListView);
		fillItemsList();

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;

		Chest.onChange += onChestContentsChanged;
	}

	private void Start()
	{
		HeaderLabel.text = Locale.Instance.Get("UI/ChestWindow/Header");
		ActionButton.Text = Locale.Instance.Get("UI/ChestWindow/TakeEverything");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (Chest != null)
		{
			// Unsubscribes only while Chest is still set, then clears it for the next opening.
			Chest.onChange -= onChestContentsChanged;
			Chest = null;
		}

		RequestClosure = false;
	}

	private void LateUpdate()
	{
		if (!UIWindowsManager.IsAnimating)
		{
			if (RequestClosure || (Chest.ItemsCount == 0) || FPSPlayer.Instance.IsInBattleMode)
				Close(AnimationTypes.FADE_AND_SCALE);
		}
	}


	public void Refresh()
	{
		fillItemsList();
	}

	private void fillItemsList()
	{
		// Saves the scroll position and locks the list during the rebuild, so a refresh keeps the
		// player's place.
		itemsList.SaveScrollingPosition();
		itemsList.IsLocked = true;

		itemsList.Clear();

		// Click handlers are reassigned on every control the list holds after Clear.
		for (int i = 0; i < itemsList.ControlsList.size; i++)
		{
			UICustomButton control = itemsList.ControlsList.buffer[i];
			control.onClickAction = onChestButtonClick;
		}

		UI.StartItemsAggregation();

		for (int i = 0; i < Chest.ItemsCount; i++)
		{
			Item item = Chest[i];

			// Special items are picked up at once instead of listed. i is stepped back because the
			// next item shifts into this slot once the picked-up one leaves the chest.
			if (item.Type == Item.Types.SPECIAL)
			{
				int amount = item.Amount;
				UI.RegisterAggregatedItem(item.ID, amount);
				GameClient.player.PickUpItem(item, Chest.ServerID);
				FPSPlayer.Instance.OnItemPickup(item, amount, false);
				i--;
				continue;
			}

			ChestListConfigurator config = new ChestListConfigurator();
			// The item itself serves as the list entry's unique ID.
			config.UniqueID = item;
			config.CurrentItem = item;
			itemsList.Add(config);
		}

		UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);

		itemsList.RestoreScrollingPosition();
		itemsList.IsLocked = false;
	}


	private void onChestContentsChanged()
	{
		fillItemsList();
	}

	private void onChestButtonClick(UICustomButton button)
	{
		Item item = (Item)button.UserData;
		addItem(item, true);
	}

	private void onActionButtonClick(UICustomButton button)
	{
		UI.StartItemsAggregation();

		// Always takes index 0 and relies on each pickup removing that item from Chest. Counts are
		// registered for a single aggregated popup, and addItem is passed false so no per-item
		// message appears.
		while (Chest.ItemsCount > 0)
		{
			Item item = Chest[0];
			UI.RegisterAggregatedItem(item.ID, item.Amount);
			addItem(item, false);
		}

		UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);

		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void addItem(Item item, bool bShowPickupMessage)
	{
		// Amount is read before PickUpItem so the value passed to OnItemPickup is the original
		// stack size.
		int addAmount = item.Amount;

		GameClient.player.PickUpItem(item, Chest.ServerID);
		FPSPlayer.Instance.OnItemPickup(item, addAmount, bShowPickupMessage);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
