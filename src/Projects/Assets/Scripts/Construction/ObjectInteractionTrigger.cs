/*
 * Runs an interactable spot in the world that shows a hotkey button when the player is close, and
 * when it is used opens a code lock, uses up a required item or opens with no requirement. Opening
 * plays a sound, can hand out a generated chest and can hide a linked object. A click made while
 * other UI is busy sets a pending flag, which Update retries each frame until the UI is free. Save
 * and Load write and read the trigger's state as versioned binary, and both must keep the same
 * field order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class ObjectInteractionTrigger : Construction
{
	/// <summary>
	/// Any value above zero makes this a code-lock trigger, and the code branch in TryToOpen takes
	/// priority over ActualItemID.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int Code;
	/// <summary>
	/// Item ID that must be in the inventory to open; one unit is used up each time it opens.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int ActualItemID = -1;
	/// <summary>
	/// Drop list passed to GenerateChest when the trigger opens; a negative value gives no loot.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int DropListID = -1;
	/// <summary>
	/// When zero or above, the trigger only shows and works while this quest is active.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public int LinkedQuestID = -1;
	/// <summary>
	/// Owning any item with this ID tells the code lock window that the player already knows the
	/// code.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int CodeItemID = -1;

	/// <summary>
	/// Item reported to the tasks manager after the correct code is entered.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public int DoorItemID = -1;

	[SerializeField]
	[HideInInspector]
	public List<int> DigitsWithScuffMark = new List<int>();

	public GameObject ObjectToHide;
	public float VisibilityDistance = 10;
	public float ButtonHeightOffset = 1.5f;
	public float ButtonForwardMultiplier = 0.1f;
	public Vector3 ButtonOffset = Vector3.zero;
	public bool IsAlwaysVisible;
	public bool AllowLookAt = true;
	public bool IsOneShot = true;
	public bool showMissingItemMessage = true;
	public bool OfferPurchase;

	public bool IsGlobalTaskDoor;

	private ThreeDimensionalButton button;
	private float sqrVisibilityDistance;
	/// <summary>
	/// Format version written by Save; Load reads older data according to the version it finds.
	/// </summary>
	private byte version = 6;

	/// <summary>
	/// Pending open request from a click made while the UI could not take it; Update retries it.
	/// </summary>
	private bool bOpen;

	/// <summary>
	/// Returns false only when a quest is linked and that quest is not active.
	/// </summary>
	public bool CanInteract()
	{
		if (LinkedQuestID >= 0 && !GameClient.player.PlayerData.IsQuestActive(LinkedQuestID))
		{
			return false;
		}

		return true;
	}

	protected override void Awake()
	{
		base.Awake();
		// Cached once here, so changing VisibilityDistance after Awake does not change the check
		// in OnUpdate.
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
	}

	public void OnDestroy()
	{
		freeButton();
	}

	public override void Initialize(Item item)
	{
	}

	protected override void Update()
	{
		base.Update();

		if (bOpen)
		{
			// The request stays pending frame after frame until canBeOpened passes, and the flag
			// is cleared before TryToOpen runs.
			if (canBeOpened())
			{
				bOpen = false;
				TryToOpen();
			}
		}
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// Squared distances are compared, so for a distance of 10 anything within a squared
		// distance of 100 counts.
		bool bVisible = (IsAlwaysVisible || IsVisibleByPlayer) && sqrDistanceToPlayer <= sqrVisibilityDistance;

		if (LinkedQuestID >= 0 &&  !GameClient.player.PlayerData.IsQuestActive(LinkedQuestID))
		{
			bVisible = false;
		}

		if (bVisible && button == null)
		{
			// Button position is the object position, pushed along forward by
			// ButtonForwardMultiplier, plus Cross(forward, ButtonOffset); with forward (0,0,1) and
			// offset (0,1,0) the cross product is (-1,0,0), a sideways shift.
			button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.INTERACTION,
												CachedTransform.position + CachedTransform.forward * ButtonForwardMultiplier + Vector3.Cross(CachedTransform.forward, ButtonOffset),
												ButtonHeightOffset);
			button.Button.Text = UI.LocalizeHotKey(GlobalPlayerData.S.HotKeySettings.Interact.Code);
			// The button only shows the interact hotkey label and is not clickable itself;
			// onClickAction is still wired to on3DButtonClick.
			button.Button.IsClickable = false;
			button.AllowLookAt = AllowLookAt;

			if (!AllowLookAt)
			{
				button.CachedTransform.rotation = CachedTransform.rotation;
			}
			button.Button.onClickAction = on3DButtonClick;
		}
		else if (!bVisible && button != null)
		{
			// Hiding the button also drops any pending open request, so walking away cancels it.
			freeButton();
			bOpen = false;
		}

		if (bVisible && button != null)
		{
			if (!AllowLookAt)
			{
				button.CachedTransform.rotation = CachedTransform.rotation;
			}
			// Position is recomputed every visible frame so the button follows the object if it
			// moves.
			button.Initialize(CachedTransform.position + CachedTransform.forward * ButtonForwardMultiplier + Vector3.Cross(CachedTransform.forward, ButtonOffset),
													ButtonHeightOffset);
		}
	}

	private void freeButton()
	{
		if (button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}

	private void on3DButtonClick(UICustomButton button)
	{
		if (canBeOpened())
		{
			TryToOpen();
		}
		else
		{
			bOpen = true;
		}
	}

	private bool canBeOpened()
	{
		// Opening is refused while the player is not ready, the HUD inventory hook is unset, a
		// window is animating or stacked, a QTE, craft, placement or in-game menu controller
		// exists, or a horrific death is in progress.
		if ((FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized) || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null  ||
			UIWindowsManager.IsAnimating || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null ||
			IngameMenuController.Instance != null || !UIWindowsManager.IsStackEmpty || FPSPlayer.IsHorrificDeath)
		{
			return false;
		}

		var inventory = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
		// An open inventory window also blocks opening.
		return inventory == null && !UIWindowsManager.IsAnimating;
	}

	public void TryToOpen()
	{
		bool success = false;

		// The code-lock branch sets up static fields on CodeLockWindow before opening it, and the
		// door opens only later through OnEnteredCorrectCode.
		if (Code > 0)
		{
			var codeItems = GameClient.player.Inventory.GetItemsByID(CodeItemID);
			CodeLockWindow.DoesPlayerKnowCode = codeItems != null && codeItems.Count > 0;
			CodeLockWindow.Code = Code.ToString();
			CodeLockWindow.DigitsWithScuffMark = DigitsWithScuffMark;
			CodeLockWindow.OnEnteredCorrectCode = () => {
				onOpened();

				if (DoorItemID >= 0)
				{
					var doorItem = ShopsManager.S.GetAnyShopItem(DoorItemID);
					GameClient.player.tasksManager.OnPlayerUsedItem(doorItem);
				}
			};

			UIWindowsManager.OpenWindow<CodeLockWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
		else if (ActualItemID >= 0)
		{
			Player player = GameClient.player;
			List<Item> items = player.Inventory.GetItemsByID(ActualItemID);
			// Only the first stack returned is decremented, by exactly one.
			if (items != null && items.Count > 0)
			{
				Item item = items[0];
				item.Amount--;

				if (HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(item.Title + " -1", 1f, UIColors.Instance.ExpiredItemMessageColor, "Items", item.IconName);
				}

				if (IsGlobalTaskDoor)
				{
					player.tasksManager.OnPlayerOpenedGenericDoor();
				}

				success = true;
			}
		}
		else
		{
			success = true;
		}

		// success is set only by the item branch or by the branch with no requirement.
		if (success)
		{
			onOpened();
		}
		else
		{
			if (showMissingItemMessage)
			{
				// The required item is looked up first among shop items and then among artifact
				// descriptions.
				var requiredItem = ShopsManager.S.GetAnyShopItem(ActualItemID);
				if (requiredItem == null)
				{
					requiredItem = ArtifactsDescriptions.S.GetItemByID(ActualItemID);
				}

				if (requiredItem != null)
				{
					var messageBoxOptions = new UIMessageBoxSettings();

					// Lower-cases only the first character so the title reads inside a sentence,
					// for example "Key" becomes "key"; an empty title is passed through unchanged.
					string item = requiredItem.Title.Length > 0 ? requiredItem.Title.Substring(0, 1).ToLower() + requiredItem.Title.Substring(1, requiredItem.Title.Length - 1) : requiredItem.Title;
					messageBoxOptions.Mode = UIMessageBox.Modes.OK;
					// The localized template gets {x} replaced by the item name, and literal
					// backslash-n sequences are turned into real line breaks.
					messageBoxOptions.Message = Locale.Instance.Get(OfferPurchase ? "UI/LockedContainer/DoorPurchaseOffer_PC" : "UI/ObjectInteractionIsNotPossible")
														.Replace("{x}", item).Replace("\\n", "\n");
					OfferPurchase = false;
					messageBoxOptions.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");

					if (OfferPurchase)
					{
						messageBoxOptions.RightButtonText = Locale.Instance.Get("UI/Base/Menu/Shop");
						messageBoxOptions.OnRightButtonClick = () => {

							IAPContainer shopIAP = null;
							// Picks the first IAP container that sells this exact item in the
							// current game mode; if none is found the shop opens on the special
							// IAP items filter instead.
							foreach (var kvp in IAPData.S.ContainersMap)
							{
								var iap = kvp.Value;
								if (iap.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) &&
									iap.Type == IAPContainer.EntityTypes.ITEM &&
									iap.EntityID == requiredItem.ID)
								{
									shopIAP = iap;
									break;
								}
							}

							if (shopIAP!= null)
							{
								ShopWindow.RequestedIAPContainer = shopIAP;
							}
							else
							{
								ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
							}

							ShopWindow.SpecialShopMode = true;
							UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
						};
					}

					UIMessageBox.Show(messageBoxOptions);
				}
			}
		}
	}

	private void onOpened()
	{
		var audio = UISounds.Instance.DefaultDoorOpeningSound;

		// A code lock takes priority over the OfferPurchase check when choosing the opening sound.
		if (Code > 0)
		{
			audio = UISounds.Instance.CodeLockedDoorOpeningSound;
		}
		//no OfferPurchase is a quest door
		else if (!OfferPurchase)
		{
			audio = UISounds.Instance.QuestDoorOpeningSound;
		}

		if (audio != null)
		{
			NGUITools.PlaySound(audio);
		}

		if (DropListID >= 0)
		{
			var items = GameClient.player.GenerateChest(DropListID);
			UI.StartItemsAggregation();

			var player = FPSPlayer.Instance;
			var inventory = GameClient.player.Inventory;

			// The inventory is locked for the whole batch of additions and unlocked afterwards, so
			// the chest is added as one group.
			inventory.Lock();

			for (int i = 0; i < items.ItemsCount; i++)
			{
				var item = items[i];
				// The amount is read before cloning and adding, so it is the value passed to
				// AddClonedItem and to the pickup popup.
				var amount = item.Amount;

				if (item.Type == Item.Types.SPECIAL)
				{
					GameClient.player.AddSpecialItem(item, true);
				}
				else
				{
					item = item.Clone();
					var status = inventory.AddClonedItem(item, amount);

					// Items rejected with NOT_ENOUGH_SPACE are left out of the pickup popup and
					// the pickup event; any other status counts as picked up.
					if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
					{
						UI.RegisterAggregatedItem(item.ID, amount);
						player.OnItemPickup(item, amount);
					}
				}
			}

			inventory.Unlock();

			UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
		}

		if (ObjectToHide != null)
		{
			ObjectToHide.SetActive(false);

			// The trigger object is destroyed only when an ObjectToHide exists and IsOneShot is
			// set; otherwise it stays usable.
			if (IsOneShot)
			{
				Destroy(gameObject);
			}
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);

		NewStringSaver.Save(name, writer);

		Transform thisTransform = transform;
		UsefulServer.SerializeVector3(writer, thisTransform.position);
		UsefulServer.SerializeVector3(writer, thisTransform.eulerAngles);

		// Save needs a BoxCollider on this object, because its center, size and trigger flag are
		// written.
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();

		UsefulServer.SerializeVector3(writer, boxCollider.center);
		UsefulServer.SerializeVector3(writer, boxCollider.size);
		// Three flags are packed into one byte in this order: collider trigger flag, IsOneShot,
		// showMissingItemMessage; Load unpacks them by the same indexes.
		UsefulServer.SerializeBoolsToByte(writer, new bool[] {boxCollider.isTrigger, IsOneShot, showMissingItemMessage});
		writer.Write(DropListID);
		writer.Write(ActualItemID);
		writer.Write(LinkedQuestID);

		writer.Write(Code);
		writer.Write(CodeItemID);
		writer.Write(DoorItemID);

		writer.Write(OfferPurchase);

		writer.Write(DigitsWithScuffMark.Count);
		for (int i = 0, count = DigitsWithScuffMark.Count; i < count; i++)
		{
			writer.Write(DigitsWithScuffMark[i]);
		}
	}

	public static ObjectInteractionTrigger Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Version 5 and later use the newer string format for the name.
		string name = loadedVersion >= 5 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
		GameObject objectInteractionTrigger = new GameObject(name);
		Transform objectInteractionTriggerTransform = objectInteractionTrigger.transform;
		objectInteractionTriggerTransform.position = UsefulServer.DeSerializeVector3(reader);
		objectInteractionTriggerTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);

		BoxCollider boxCollider = objectInteractionTrigger.AddComponent<BoxCollider>();
		boxCollider.center = UsefulServer.DeSerializeVector3(reader);
		boxCollider.size = UsefulServer.DeSerializeVector3(reader);
		bool[] bools = UsefulServer.DeSerializeBoolsToByte(reader);
		boxCollider.isTrigger = bools[0];
		ObjectInteractionTrigger objectInteraction = objectInteractionTrigger.AddComponent<ObjectInteractionTrigger>();
		objectInteraction.IsOneShot = bools[1];
		objectInteraction.showMissingItemMessage = bools[2];

		// Each block is read only if its version wrote it, and the blocks follow the order of
		// Save; fields that are skipped keep their field defaults.
		if (loadedVersion >= 1)
		{
			objectInteraction.DropListID = reader.ReadInt32();
		}

		objectInteraction.ActualItemID = reader.ReadInt32();

		if (loadedVersion >= 4)
		{
			objectInteraction.LinkedQuestID = reader.ReadInt32();
		}

		if (loadedVersion >= 2)
		{
			objectInteraction.Code = reader.ReadInt32();
			objectInteraction.CodeItemID = reader.ReadInt32();
			objectInteraction.DoorItemID = reader.ReadInt32();
		}

		if (loadedVersion >= 6)
		{
			objectInteraction.OfferPurchase = reader.ReadBoolean();
		}

		if (loadedVersion >= 3)
		{
			objectInteraction.DigitsWithScuffMark.Clear();
			for (int i = 0, count = reader.ReadInt32(); i < count; i++)
			{
				int digit = reader.ReadInt32();
				objectInteraction.DigitsWithScuffMark.Add(digit);
			}
		}

		// The trigger is placed under the parent that G.S chooses for the new object.
		objectInteractionTriggerTransform.parent = G.S.GetObjectParent(objectInteractionTrigger);

		return objectInteraction;
	}
}
