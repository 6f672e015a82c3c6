/*
 * Runs part of the game HUD: construction-mode switching, picking which nearby construction the
 * player stands at, queued text and popup messages, the info box, and the night message with its
 * pointer to a campfire, fireplace or sanctuary. determineNearbyConstruction chooses a
 * RecipeData.Types value and assigns it to NearbyConstructionType, whose setter refreshes campfire
 * fuel buttons, shortcuts and the recipe-check timer. Popup messages are shown at once on a pooled
 * label or queued in delayedPopupMessages with an activation time based on the last message of the
 * same animation group. updateNightMessage shows queued item, blueprint and quest notices first,
 * then runs a NONE, VISIBLE, HIDDEN timer cycle kept in nightMessageState, nightMessageTime and
 * oldNightMessageMode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	/// <summary>
	/// Write-only switch for construction mode. Entering it closes task details and the weapons
	/// list. The active-task widgets are shown only outside construction mode and only while a task
	/// is active.
	/// </summary>
	private bool IsConstructionMode
	{
		set
		{
			if (value)
			{
				this.AreTaskDetailsVisible = false;
				this.taskDetailsClosureTime = 0f;
				this.hideWeaponsList();
			}
			// Progress widgets also need IsProgressRequired, and the time-to-live label needs a
			// positive CompletionTime.
			this.ActiveTaskCheckButton.Visible = (!value && this.activeTask != null);
			this.ActiveTaskProgressBackground.Visible = (!value && this.activeTask != null && this.activeTask.IsProgressRequired());
			this.ActiveTaskCompletionIcon.Visible = (!value && this.activeTask != null);
			this.ActiveTaskProgressLabel.Visible = (!value && this.activeTask != null && this.activeTask.IsProgressRequired());
			this.ActiveTaskTTLLabel.Visible = (!value && this.activeTask != null && this.activeTask.CompletionTime > 0f);
			if (!value)
			{
				this.updateTaskProgress();
			}
			this.UpdateBelt(false);
			// Clears every ordinary shortcut whose recipe does not fit the new mode. Outside
			// construction mode, CONSTRUCTION_BLOCK recipes are cleared. Inside it, all other
			// recipes are cleared and their available-recipe report is withdrawn first. Buttons
			// with a SpecialType other than NONE are never touched.
			for (int i = 0; i < this.craftShortcutButtons.size; i++)
			{
				UICraftShortcutButton uicraftShortcutButton = this.craftShortcutButtons.buffer[i];
				if (uicraftShortcutButton.Visible && uicraftShortcutButton.SpecialType == UICraftShortcutButton.SpecialTypes.NONE)
				{
					bool flag = uicraftShortcutButton.CurrentRecipe.InteractionType == RecipeData.InteractionTypes.CONSTRUCTION_BLOCK;
					if ((!value && flag) || (value && !flag))
					{
						if (value)
						{
							this.player.PlayerData.RemoveAvailableRecipeReport(uicraftShortcutButton.CurrentRecipe.ID);
						}
						uicraftShortcutButton.SetData(null, null, 0f);
					}
				}
			}
			// Moves the recipe-check time to now before checkRecipes runs, so the check is not
			// held back by an earlier scheduled time.
			this.nextRecipesCheckTime = Time.time;
			this.checkRecipes();
		}
	}

	/// <summary>
	/// The setter does work only when the type changes, or when bForceNearbyConstructionUpdate
	/// makes it run again for the same type.
	/// </summary>
	public RecipeData.Types NearbyConstructionType
	{
		get
		{
			return this.nearbyConstructionType;
		}
		set
		{
			if (this.nearbyConstructionType != value || this.bForceNearbyConstructionUpdate)
			{
				// Keeps the old type so that leaving every construction can still update the
				// shortcuts of the one just left.
				RecipeData.Types types = this.nearbyConstructionType;
				this.nearbyConstructionType = value;
				if (this.nearbyConstructionType == RecipeData.Types.CONSTRUCTION)
				{
					// Keeps the previous placeholder trigger before taking the current nearest
					// one. The popup below fires only on a forced update that had an earlier
					// placeholder, meaning the player moved from one placeholder to another.
					ConstructionPlaceholderTrigger constructionPlaceholderTrigger = this.nearestPlaceholderTrigger;
					this.nearestPlaceholderTrigger = ConstructionPlaceholderTrigger.NearestPlaceholder;
					if (this.bForceNearbyConstructionUpdate && constructionPlaceholderTrigger != null)
					{
						// The item is looked up in the shop first and in the artifact descriptions
						// if the shop has no match.
						Item item = this.shopManager.GetAnyShopItem(this.nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
						if (item == null)
						{
							item = this.artifactsDescriptions.GetItemByID(this.nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
						}
						this.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU, item.Title, 1f, this.uiColors.PlaceholderPopupMessageColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
					}
				}
				this.updateCampfireFuelButtons();
				// When the new type is DEFAULT, the shortcuts of the previous type are updated
				// with false. Otherwise the new type is updated with true. For example, CAMPFIRE
				// to DEFAULT calls updateNearbyConstructionShortcuts(CAMPFIRE, false).
				bool flag = this.nearbyConstructionType != RecipeData.Types.DEFAULT;
				this.updateNearbyConstructionShortcuts((!flag) ? types : this.nearbyConstructionType, flag);
				// Clearing the force flag stops the next assignment of the same type from
				// repeating this work.
				this.bForceNearbyConstructionUpdate = false;
				// Schedules the next recipe check 0.3 seconds from now.
				this.nextRecipesCheckTime = Time.time + 0.3f;
			}
		}
	}

	public MapLoader CurrentZoneExitTrigger { get; set; }

	/// <summary>
	/// Queues the message while another one is on screen, and processes it at once when the label
	/// is free.
	/// </summary>
	public void ShowMessage(HUD.MessageData data, bool bPreventDupes = false)
	{
		if (this.MessageLabel.Visible)
		{
			// Sources that are task or subtask data, or any source when bPreventDupes is set, are
			// dropped if a queued message already has the same MessageSource.
			if (data.MessageSource is BaseTaskData || data.MessageSource is SubTaskData || bPreventDupes)
			{
				for (int i = 0; i < this.messagesList.size; i++)
				{
					if (this.messagesList.buffer[i].MessageSource == data.MessageSource)
					{
						return;
					}
				}
			}
			// With bPreventDupes, a string source is localized and dropped if it matches the text
			// currently displayed.
			if (bPreventDupes && data.MessageSource is string)
			{
				string text = this.locale.Get((string)data.MessageSource, null);
				if (this.MessageLabel.text.Equals(text))
				{
					return;
				}
			}
			this.messagesList.Add(data);
		}
		else
		{
			this.processMessage(data);
		}
	}

	/// <summary>
	/// Looks for the exact text among the labels on screen and the delayed queue. The two lists are
	/// checked separately, so a message counts whether it is shown or only waiting.
	/// </summary>
	public bool IsPopupMessageShownOrQueued(string message)
	{
		for (int i = 0; i < this.popupMessagesList.size; i++)
		{
			HUD.PopupMessageData popupMessageData = this.popupMessagesList.buffer[i];
			if (popupMessageData.PopupLabel.Label.text == message)
			{
				return true;
			}
		}
		for (int j = 0; j < this.delayedPopupMessages.size; j++)
		{
			HUD.DelayedPopupMessageData delayedPopupMessageData = this.delayedPopupMessages.buffer[j];
			if (delayedPopupMessageData.message == message)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Convenience overload that uses the default FROM_CENTER_TO_TOP animation.
	/// </summary>
	public void ShowPopupMessage(string message, float TTL, Color color, string iconFolder = "", string iconName = "", string backgroundSpriteName = "", string overlaySpriteName = "", UIPopupLabel.IconAlignTypes alignType = UIPopupLabel.IconAlignTypes.LEFT, bool bForce = true)
	{
		this.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_TOP, message, TTL, color, iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType, bForce);
	}

	/// <summary>
	/// With bForce, the message is delayed whenever another popup is active or the game is paused
	/// (timeScale 0). Otherwise it is shown at once on a label.
	/// </summary>
	public void ShowPopupMessage(HUD.PopupMessageAnimationTypes animationType, string message, float TTL, Color color, string iconFolder = "", string iconName = "", string backgroundSpriteName = "", string overlaySpriteName = "", UIPopupLabel.IconAlignTypes alignType = UIPopupLabel.IconAlignTypes.LEFT, bool bForce = true)
	{
		if (bForce)
		{
			if (this.popupMessagesList.size > 0 || Time.timeScale == 0f)
			{
				float duration = (this.popupMessagesList.size == 0 || !this.arePopupAnimationTypesEqual(this.lastPopupMessageAnimationType, animationType)) ? Time.time : this.lastPopupMessageTime;
				HUD.DelayedPopupMessageData? delayedPopupMessageData = null;
				HUD.PopupMessageData? value = null;
				if (this.delayedPopupMessages.size > 0)
				{
					for (int i = this.delayedPopupMessages.size - 1; i >= 0; i--)
					{
						HUD.DelayedPopupMessageData value2 = this.delayedPopupMessages.buffer[i];
						if (this.arePopupAnimationTypesEqual(value2.animationType, animationType))
						{
							delayedPopupMessageData = new HUD.DelayedPopupMessageData?(value2);
							break;
						}
					}
					if (delayedPopupMessageData != null)
					{
						// Chains after the latest delayed message of the same animation group. For
						// example, activationTime 10, TTL 2 and NextPopupMessageDelayFactor 1 give
						// an activation at 12.
						duration = delayedPopupMessageData.Value.activationTime + delayedPopupMessageData.Value.TTL * (float)this.NextPopupMessageDelayFactor;
					}
				}
				// With no delayed message of the same group, the timing chains after the latest
				// active popup of that group, using its interpolator duration. With neither, the
				// message activates now.
				if (delayedPopupMessageData == null)
				{
					for (int j = this.popupMessagesList.size - 1; j >= 0; j--)
					{
						HUD.PopupMessageData value3 = this.popupMessagesList.buffer[j];
						if (this.arePopupAnimationTypesEqual(value3.AnimationType, animationType))
						{
							value = new HUD.PopupMessageData?(value3);
							break;
						}
					}
					if (value != null)
					{
						duration = value.Value.ActivationTime + value.Value.factorInterpolator.Duration * (float)this.NextPopupMessageDelayFactor;
					}
					else
					{
						duration = Time.time;
					}
				}
				// The local named duration holds an activation time, not a length.
				this.delayedPopupMessages.Add(new HUD.DelayedPopupMessageData(animationType, message, iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType, TTL, color, duration));
				return;
			}
		}
		// Reuses a label from the pool when one is free and creates a new one otherwise.
		bool flag = this.cachedPopupLabelsList.size > 0;
		UIPopupLabel uipopupLabel = (!flag) ? UI.AddUIObject<UIPopupLabel>(this.PopupLabelsParent, this.PopupLabelPrefab) : this.cachedPopupLabelsList.Pop();
		// The label starts at half alpha whatever alpha the caller passed.
		color.a = 0.5f;
		uipopupLabel.Label.text = message;
		uipopupLabel.Label.color = color;
		bool arg = false;
		// The phone font size is applied only to newly created labels. Pooled labels keep the size
		// they were given when created.
		if (!flag && Useful.IsPhoneResolution(out arg))
		{
			uipopupLabel.Label.fontSize = 44;
		}
		uipopupLabel.Visible = true;
		uipopupLabel.SetDynamicIcon(iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType);
		Useful.RepositionXY(uipopupLabel.CachedTransform, this.defaultPopupLabelPos.x, this.defaultPopupLabelPos.y, true);
		HUD.PopupMessageData item = new HUD.PopupMessageData(animationType, uipopupLabel, TTL);
		this.popupMessagesList.Add(item);
		// The time and type recorded here are the last shown message used by the queue timing
		// above.
		this.lastPopupMessageTime = Time.time;
		this.lastPopupMessageAnimationType = animationType;
	}

	/// <summary>
	/// Stops every active popup, hides the label and both of its icons, and returns the label to
	/// the pool. It then drops all queued and active entries so that later messages start with no
	/// chaining.
	/// </summary>
	public void ResetPopupMessages()
	{
		for (int i = 0; i < this.popupMessagesList.size; i++)
		{
			HUD.PopupMessageData popupMessageData = this.popupMessagesList[i];
			popupMessageData.factorInterpolator.Stop();
			popupMessageData.PopupLabel.Visible = false;
			popupMessageData.PopupLabel.BackgroundIcon.Visible = false;
			popupMessageData.PopupLabel.OverlayIcon.Visible = false;
			this.cachedPopupLabelsList.Add(popupMessageData.PopupLabel);
		}
		this.delayedPopupMessages.Clear();
		this.popupMessagesList.Clear();
		this.lastPopupMessageTime = 0f;
	}

	/// <summary>
	/// Two types match when they are equal or when both are on the same side of the default group.
	/// So FROM_CENTER_TO_TOP matches LEARNED_RECIPE, any two non-default types match each other,
	/// and a default type never matches a non-default one.
	/// </summary>
	private bool arePopupAnimationTypesEqual(HUD.PopupMessageAnimationTypes animationType, HUD.PopupMessageAnimationTypes anotherAnimationType)
	{
		return animationType == anotherAnimationType || this.isDefaultAnimation(animationType) == this.isDefaultAnimation(anotherAnimationType);
	}

	/// <summary>
	/// The default group is exactly these three animation types.
	/// </summary>
	private bool isDefaultAnimation(HUD.PopupMessageAnimationTypes animationType)
	{
		return animationType == HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_TOP || animationType == HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY || animationType == HUD.PopupMessageAnimationTypes.LEARNED_RECIPE;
	}

	/// <summary>
	/// The text is set before the layout is measured, so printedSize reflects the new message.
	/// </summary>
	public void ShowInfoMessage(string message, float autoClosurePeriod = -1f)
	{
		this.InfoMessageLabel.text = message;
		// The queue count text is refreshed only when the count is positive. The visibility lines
		// below hide the stale number otherwise.
		int num = this.getQueuedInfoMessagesCount();
		if (num > 0)
		{
			this.InfoMessageQueueLabel.text = num.ToString();
		}
		// The background grows by however much the printed text exceeds the default label height.
		// For example, a label height of 40, a printed height of 64 and a background height of 100
		// give a background of 124.
		float num2 = Mathf.Round(this.InfoMessageLabel.printedSize.y - this.defaultInfoMessageLabelHeight);
		this.InfoMessageBackground.height = Mathf.RoundToInt(this.defaultInfoMessageBackgroundHeight + num2);
		this.InfoMessageBackground.Visible = true;
		this.InfoMessageLabel.Visible = true;
		// Enabling the collider lets the box receive input while it is shown.
		this.InfoMessageCollisionControl.BoxCollision.enabled = true;
		this.InfoMessageQueueLabelBackground.Visible = (num > 0);
		this.InfoMessageQueueLabel.Visible = (num > 0);
		// A negative period, which is the default, leaves any earlier closure time unchanged. Zero
		// schedules closure for the current time.
		if (autoClosurePeriod >= 0f)
		{
			this.infoMessageClosureTime = Time.time + autoClosurePeriod;
		}
	}

	/// <summary>
	/// Hides the box together with its collider, so the hidden box takes no clicks.
	/// </summary>
	public void HideInfoMessage()
	{
		this.InfoMessageBackground.Visible = false;
		this.InfoMessageLabel.Visible = false;
		this.InfoMessageCollisionControl.BoxCollision.enabled = false;
		this.InfoMessageQueueLabelBackground.Visible = false;
		this.InfoMessageQueueLabel.Visible = false;
	}

	public bool IsInfoMessageBeingShown()
	{
		return this.InfoMessageLabel.Visible;
	}

	/// <summary>
	/// Counts the helper system's queued messages plus every quest message whose bUseInfoBox is
	/// false.
	/// </summary>
	private int getQueuedInfoMessagesCount()
	{
		int num = HelperSystem.S.QueuedMessagesCount;
		for (int i = 0; i < this.questMessagesList.size; i++)
		{
			if (!this.questMessagesList.buffer[i].bUseInfoBox)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Only records the box ID and item map; this method displays nothing.
	/// </summary>
	public void ReportMysteryBoxPurchase(int boxID, Dictionary<int, int> givenItemsMap)
	{
		this.mysteryBoxReportsList.Add(new HUD.MysteryBoxReportData(boxID, givenItemsMap));
	}

	/// <summary>
	/// Priority order: a construction placeholder, then an upgradable construction block, then a
	/// puddle, then the nearest crafting station. The list and the upgradable block are cleared on
	/// every call, so stale results never carry over.
	/// </summary>
	private void determineNearbyConstruction()
	{
		this.nearestConstructionsList.Clear();
		this.nearestUpgradableConstructionBlock = null;
		if (ConstructionPlaceholderTrigger.NearestPlaceholder != null)
		{
			// A different nearest placeholder forces the setter to run again even though the type
			// stays CONSTRUCTION, which triggers the placeholder popup there.
			if (this.nearestPlaceholderTrigger != ConstructionPlaceholderTrigger.NearestPlaceholder)
			{
				this.bForceNearbyConstructionUpdate = true;
			}
			this.NearbyConstructionType = RecipeData.Types.CONSTRUCTION;
		}
		else
		{
			this.nearestUpgradableConstructionBlock = ConstructionBlock.GetNearestUpgradableBlock();
			if (this.nearestUpgradableConstructionBlock != null)
			{
				this.NearbyConstructionType = RecipeData.Types.CONSTRUCTION_BLOCK_UPGRADE;
			}
			else if (FPSPlayer.Instance.IsInPuddle)
			{
				this.NearbyConstructionType = RecipeData.Types.PUDDLE;
			}
			else
			{
				// Each station the player data reports as nearby is added with the distance
				// returned by its GetNearest call. Anvils and both workbench types use the
				// overload without the boolean argument.
				Vector3 position = FPSPlayer.Instance.CachedTransform.position;
				PlayerData playerData = this.player.PlayerData;
				if (playerData.IsAroundCamp)
				{
					float num = 0f;
					Campfire.GetNearest(position, true, out num);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num, RecipeData.Types.CAMPFIRE));
				}
				if (playerData.IsNearFireplace)
				{
					float num2 = 0f;
					Fireplace.GetNearest(position, true, out num2);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num2, RecipeData.Types.FIREPLACE));
				}
				if (playerData.IsNearStove)
				{
					float num3 = 0f;
					Stove.GetNearest(position, true, out num3);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num3, RecipeData.Types.STOVE));
				}
				if (playerData.IsNearFumatory)
				{
					float num4 = 0f;
					Fumatory.GetNearest(position, true, out num4);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num4, RecipeData.Types.FUMATORY));
				}
				if (playerData.IsNearLabBench)
				{
					float num5 = 0f;
					LabBench.GetNearest(position, true, out num5);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num5, RecipeData.Types.LAB_BENCH));
				}
				if (playerData.IsNearPotStill)
				{
					float num6 = 0f;
					PotStill.GetNearest(position, true, out num6);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num6, RecipeData.Types.POT_STILL));
				}
				if (playerData.IsNearAnvil)
				{
					float num7 = 0f;
					Anvil.GetNearest(position, out num7);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num7, RecipeData.Types.ANVIL));
				}
				if (playerData.IsNearWorkbench)
				{
					float num8 = 0f;
					Workbench.GetNearest(position, out num8);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num8, RecipeData.Types.WORKBENCH));
				}
				if (playerData.IsNearMetalWorkbench)
				{
					float num9 = 0f;
					MetalWorkbench.GetNearest(position, out num9);
					this.nearestConstructionsList.Add(new HUD.NearestConstructionData(num9, RecipeData.Types.METAL_WORKBENCH));
				}
				// With no station nearby the type falls back to DEFAULT. Otherwise the first entry
				// after sorting with NearestConstructionsComparator wins.
				if (this.nearestConstructionsList.size == 0)
				{
					this.NearbyConstructionType = RecipeData.Types.DEFAULT;
				}
				else
				{
					this.nearestConstructionsList.Sort(new BetterList<HUD.NearestConstructionData>.CompareFunc(HUD.NearestConstructionsComparator));
					this.NearbyConstructionType = this.nearestConstructionsList[0].Type;
				}
			}
		}
	}

	/// <summary>
	/// Called repeatedly. Queued item, blueprint and quest notices take precedence, then the
	/// construction tip, then the sanctuary notice, and finally the timed campfire or outburst
	/// reminder.
	/// </summary>
	private void updateNightMessage()
	{
		// unreadBookNotificationEndTime of 0 means the head of the queue has not started its
		// display timer. Once the timer has run out, or the head is already handled, the head is
		// removed.
		if (this.nightObjectMessagesQueue.size > 0 && this.unreadBookNotificationEndTime != 0f)
		{
			if (Time.time >= this.unreadBookNotificationEndTime || this.isNightMessageObjectProcessed(this.nightObjectMessagesQueue[0]))
			{
				this.unreadBookNotificationEndTime = 0f;
				this.nightObjectMessagesQueue.RemoveAt(0);
			}
		}
		// Removes every handled entry anywhere in the queue. Removing the head also resets the
		// timer, so the next head gets a full display period.
		int i = 0;
		while (i < this.nightObjectMessagesQueue.size)
		{
			HUD.NightMessageObject messageObject = this.nightObjectMessagesQueue[i];
			if (this.isNightMessageObjectProcessed(messageObject))
			{
				this.nightObjectMessagesQueue.RemoveAt(i);
				if (i == 0)
				{
					this.unreadBookNotificationEndTime = 0f;
				}
			}
			else
			{
				i++;
			}
		}
		// The head notice is shown in place of the normal night message, and the method returns
		// early, so oldNightMessageMode keeps its previous value.
		if (this.nightObjectMessagesQueue.size > 0)
		{
			HUD.NightMessageObject nightMessageObject = this.nightObjectMessagesQueue[0];
			if (nightMessageObject.blueprint != null)
			{
				this.showOverridenNightMessage(string.Format(this.locale.Get("UI/BlueprintMessage", null), nightMessageObject.blueprint.Title), null, nightMessageObject.blueprint, null, null);
			}
			else if (nightMessageObject.quest != null)
			{
				this.showOverridenNightMessage(string.Format(this.locale.Get("UI/SecondaryQuest", null), nightMessageObject.quest.HilightedTitle), null, null, nightMessageObject.quest, null);
			}
			else if (nightMessageObject.secondaryQuestDescriptor != null)
			{
				this.showOverridenNightMessage(string.Format(this.locale.Get("UI/SecondaryQuest", null), nightMessageObject.secondaryQuestDescriptor.QuestTitle), null, null, null, nightMessageObject.secondaryQuestDescriptor);
			}
			else if (nightMessageObject.item.Type == Item.Types.ARTIFACT)
			{
				// Lowercases the first letter of the artifact title so it fits inside a sentence,
				// for example "Amulet" becomes "amulet". An empty title is used as it is.
				string arg = (nightMessageObject.item.Title.Length <= 0) ? nightMessageObject.item.Title : (nightMessageObject.item.Title.Substring(0, 1).ToLower() + nightMessageObject.item.Title.Substring(1, nightMessageObject.item.Title.Length - 1));
				string message = string.Format(this.locale.Get("UI/InactiveArtifactMessage", null), arg);
				this.showOverridenNightMessage(message, nightMessageObject.item, null, null, null);
			}
			else if (nightMessageObject.item.Type == Item.Types.BOOK)
			{
				BookItem bookItem = (BookItem)nightMessageObject.item;
				// Books with linked recipes use the recipe-book text, and other books use the
				// plain unread-book text.
				this.showOverridenNightMessage(this.locale.Get((bookItem.LinkedRecipeIDs.Count <= 0) ? "UI/UnreadBookMessage" : "UI/UnreadRecipeBookMessage", null), nightMessageObject.item, null, null, null);
			}
			// The timer starts only once per head, so repeated calls do not extend it.
			if (this.unreadBookNotificationEndTime == 0f)
			{
				this.unreadBookNotificationEndTime = Time.time + this.settings.HUDNightMessageDuration;
			}
			this.NightMessageInteractionTipLabel.Visible = this.CanInteractWithNightMessage();
			return;
		}
		if (this.nearbyConstructionType == RecipeData.Types.CONSTRUCTION)
		{
			this.showOverridenNightMessage(this.locale.Get("UI/Craft/ConstructionsTip", null), null, null, null, null);
			return;
		}
		if (this.player.PlayerData.IsNearSanctuary)
		{
			foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries)
			{
				if (sanctuary.IsPlayerInside && sanctuary.OffersSurgeProtection)
				{
					this.showOverridenNightMessage(this.locale.Get("UI/ImprovedSanctuaryNotification", null), null, null, null, null);
					return;
				}
			}
		}
		HUD.NightMessageModes nightMessageModes = HUD.NightMessageModes.NONE;
		// -1 marks the limit as not yet computed. It is converted once from game hours to real
		// seconds.
		if (this.timeTillOutburstInSecondsLimit == -1f)
		{
			this.timeTillOutburstInSecondsLimit = DayController.GHoursToRSeconds(this.settings.OutburstMessageTimeTillOutburst);
		}
		// Outburst mode needs a started controller that is not in an outburst and is within the
		// time limit. It takes priority over the campfire reminder.
		if (OutburstController.isInstantiated() && OutburstController.S.IsStarted && !OutburstController.S.IsInOutburst && OutburstController.S.SecondsTillOutburst <= this.timeTillOutburstInSecondsLimit)
		{
			nightMessageModes = HUD.NightMessageModes.OUTBURST;
		}
		else if (Useful.GetCurrentMapType() == MapTypes.PRIMARY)
		{
			// The hour window can wrap past midnight. For example, a minimum of 20 and a maximum
			// of 6 cover hours 20 to 23 and 0 to 5.
			if (DayController.S.CurrentHour >= this.settings.NightMessageMinHour || DayController.S.CurrentHour < this.settings.NightMessageMaxHour)
			{
				// Up to NightMessageLastDay the reminder may show on any day. After that it needs
				// a day different from lastShownCampfireNightMessageDay, so later days get one
				// showing each.
				if (this.player.PlayerData.Day <= this.settings.NightMessageLastDay || this.player.PlayerData.Day != this.lastShownCampfireNightMessageDay)
				{
					// The reminder is skipped while crafting or placing a placeholder, and while
					// the player is already at a camp or fireplace.
					if (CraftController.Instance == null && PlaceholderPlacementController.Instance == null && !this.player.PlayerData.IsAroundCamp && !this.player.PlayerData.IsNearFireplace)
					{
						nightMessageModes = HUD.NightMessageModes.CAMPFIRE;
					}
				}
			}
		}
		if (nightMessageModes != HUD.NightMessageModes.NONE)
		{
			// Switching from one active mode to another restarts the cycle from NONE.
			if (this.oldNightMessageMode != HUD.NightMessageModes.NONE && this.oldNightMessageMode != nightMessageModes)
			{
				this.resetNightMessage();
			}
			// Timer cycle: NONE starts a VISIBLE period of HUDNightMessageDuration, VISIBLE then
			// turns HIDDEN for HUDNightMessageInterval, and HIDDEN turns VISIBLE again. For
			// example, a duration of 5 and an interval of 30 show the message for 5 seconds out of
			// every 35.
			switch (this.nightMessageState)
			{
			case HUD.NightMessageStates.NONE:
				this.nightMessageState = HUD.NightMessageStates.VISIBLE;
				this.nightMessageTime = Time.time + this.settings.HUDNightMessageDuration;
				break;
			case HUD.NightMessageStates.VISIBLE:
				if (Time.time >= this.nightMessageTime)
				{
					this.nightMessageState = HUD.NightMessageStates.HIDDEN;
					this.nightMessageTime = Time.time + this.settings.HUDNightMessageInterval;
					// Finishing a visible period marks today as shown, which ends the campfire
					// reminder for today once NightMessageLastDay has passed.
					this.lastShownCampfireNightMessageDay = this.player.PlayerData.Day;
				}
				break;
			case HUD.NightMessageStates.HIDDEN:
				if (Time.time >= this.nightMessageTime)
				{
					this.nightMessageState = HUD.NightMessageStates.VISIBLE;
					this.nightMessageTime = Time.time + this.settings.HUDNightMessageDuration;
				}
				break;
			}
		}
		else
		{
			this.resetNightMessage();
		}
		RecipeData recipeData = null;
		CachedMonoBehaviour cachedMonoBehaviour = null;
		bool flag = false;
		if (nightMessageModes != HUD.NightMessageModes.NONE)
		{
			if (nightMessageModes != HUD.NightMessageModes.OUTBURST)
			{
				if (nightMessageModes == HUD.NightMessageModes.CAMPFIRE)
				{
					// Campfire mode points to the nearest active fireplace, or failing that the
					// nearest active campfire, comparing SquareDistanceToPlayer.
					recipeData = this.recipesManager[this.settings.NightMessageCampfireIdentifier];
					Fireplace fireplace = null;
					foreach (Fireplace fireplace2 in Fireplace.AllFireplaces)
					{
						if (fireplace2.IsActive && (fireplace == null || fireplace2.SquareDistanceToPlayer < fireplace.SquareDistanceToPlayer))
						{
							fireplace = fireplace2;
						}
					}
					if (fireplace != null)
					{
						cachedMonoBehaviour = fireplace;
					}
					else
					{
						Campfire campfire = null;
						foreach (Campfire campfire2 in Campfire.AllCampfires)
						{
							if (campfire2.IsActive && (campfire == null || campfire2.SquareDistanceToPlayer < campfire.SquareDistanceToPlayer))
							{
								campfire = campfire2;
							}
						}
						if (campfire != null)
						{
							cachedMonoBehaviour = campfire;
						}
					}
					// The text says the player is away from an existing fire or that none is
					// built. It is chosen before the placeholder fallback below, so a placeholder
					// target keeps the not-built text.
					this.NightMessageLabel.text = this.locale.Get((!(cachedMonoBehaviour == null)) ? "UI/HUD/NightMessage/PlayerIsNotNearCampfire" : "UI/HUD/NightMessage/CampfireNotBuilt", null);
				}
			}
			else
			{
				// Outburst mode points to the nearest sanctuary whose ItemID matches the
				// configured recipe's resulting item.
				recipeData = this.recipesManager[this.settings.OutburstMessageSanctuaryIdentifier];
				Sanctuary sanctuary2 = null;
				foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries)
				{
					if (sanctuary.ItemID == recipeData.ResultingItemID && (sanctuary2 == null || sanctuary.SquareDistanceToPlayer < sanctuary2.SquareDistanceToPlayer))
					{
						sanctuary2 = sanctuary;
					}
				}
				if (sanctuary2 != null)
				{
					cachedMonoBehaviour = sanctuary2;
				}
				this.NightMessageLabel.text = this.locale.Get((!(cachedMonoBehaviour == null)) ? "UI/HUD/OutburstMessage/PlayerIsNotNearSanctuary" : "UI/HUD/OutburstMessage/SanctuaryNotBuilt", null);
			}
			// With no built target, the nearest placeholder for the same resulting item is used
			// instead, and flag records that the target is a placeholder.
			if (cachedMonoBehaviour == null)
			{
				ConstructionPlaceholderTrigger constructionPlaceholderTrigger = null;
				for (int j = 0; j < ConstructionPlaceholderTrigger.AllPlaceholders.Count; j++)
				{
					ConstructionPlaceholderTrigger constructionPlaceholderTrigger2 = ConstructionPlaceholderTrigger.AllPlaceholders[j];
					if (constructionPlaceholderTrigger2.Placeholder.Recipe.ResultingItemID == recipeData.ResultingItemID && (constructionPlaceholderTrigger == null || constructionPlaceholderTrigger2.SquareDistanceToPlayer < constructionPlaceholderTrigger.SquareDistanceToPlayer))
					{
						constructionPlaceholderTrigger = constructionPlaceholderTrigger2;
					}
				}
				if (constructionPlaceholderTrigger != null)
				{
					cachedMonoBehaviour = constructionPlaceholderTrigger;
					flag = true;
				}
			}
		}
		// flag2 means the direction indicator is used. The button is used instead only when a mode
		// is active with no target, and it is hidden during the HIDDEN phase.
		bool flag2 = nightMessageModes != HUD.NightMessageModes.NONE && cachedMonoBehaviour != null;
		this.NightMessageButton.Visible = (nightMessageModes != HUD.NightMessageModes.NONE && !flag2);
		if (this.nightMessageState == HUD.NightMessageStates.HIDDEN)
		{
			this.NightMessageButton.Visible = false;
		}
		// During the HIDDEN phase the indicator is suppressed when its target is the placeholder
		// placed last.
		if (flag2 && ConstructionPlaceholderTrigger.LastPlacedPlaceholder != null && this.nightMessageState == HUD.NightMessageStates.HIDDEN)
		{
			GameObject cachedGameObject = ConstructionPlaceholderTrigger.LastPlacedPlaceholder.CachedGameObject;
			if (cachedGameObject == cachedMonoBehaviour.CachedGameObject)
			{
				flag2 = false;
			}
		}
		// The button shows the icon of the recipe's resulting item at the default size and
		// position, with a "dummy" sprite on layer 1 and no UserData.
		if (this.NightMessageButton.Visible)
		{
			Item item = this.shopManager.GetAnyShopItem(recipeData.ResultingItemID);
			if (item == null)
			{
				item = this.artifactsDescriptions.GetItemByID(recipeData.ResultingItemID);
			}
			this.NightMessageButton.DynamicIconSubFolder = "Items";
			this.NightMessageButton.DynamicIcon = item.IconName;
			this.NightMessageButton.SetSpritesForLayer(1, "dummy", null, null, null, null);
			this.NightMessageButton.UserData = null;
			UITexture texture = this.NightMessageButton.GetTexture(0);
			texture.width = Mathf.RoundToInt(this.defaultNightMessageButtonIconSize.x);
			texture.height = Mathf.RoundToInt(this.defaultNightMessageButtonIconSize.y);
			UI.RepositionXY(texture, this.defaultNightMessageButtonIconPos.x, this.defaultNightMessageButtonIconPos.y, true);
		}
		this.NightMessageLabel.Visible = (nightMessageModes != HUD.NightMessageModes.NONE && this.nightMessageState == HUD.NightMessageStates.VISIBLE);
		this.NightMessageBackground.Visible = (nightMessageModes != HUD.NightMessageModes.NONE && this.nightMessageState == HUD.NightMessageStates.VISIBLE);
		this.NightMessageInteractionTipLabel.Visible = (nightMessageModes != HUD.NightMessageModes.NONE && this.nightMessageState == HUD.NightMessageStates.VISIBLE && this.CanInteractWithNightMessage());
		// Restores the centered layout, because showOverridenNightMessage may have switched the
		// label to a left pivot.
		if (this.NightMessageLabel.Visible)
		{
			this.NightMessageLabel.pivot = UIWidget.Pivot.Center;
			this.NightMessageLabel.width = this.defaultNightMessageLabelWidth;
			Useful.RepositionX(this.NightMessageLabel.cachedTransform, this.xDefaultNightMessageLabelPosition, true);
		}
		// flag3 is true only when indicator visibility changes this call, so the texture and
		// colors are reloaded only then.
		bool flag3 = this.NightMessageIndicator.Visible != flag2;
		this.NightMessageIndicator.Visible = flag2;
		this.NightMessageIndicatorCollision.BoxCollision.enabled = flag2;
		if (this.NightMessageIndicator.Visible)
		{
			// The clamped target position is flattened to the player's height so the angle is
			// measured in the horizontal plane. The arrow is counter-rotated and the indicator is
			// placed on NightMessageIndicatorRadius at that angle.
			Vector3 position = cachedMonoBehaviour.CachedTransform.position;
			this.clampObjectPosition(ref position);
			position.y = FPSPlayer.Instance.CachedTransform.position.y;
			float angleBetweenTwoObjects = Useful.GetAngleBetweenTwoObjects(FPSPlayer.Instance.CachedTransform, position);
			Useful.SetRotationZ(this.NightMessageIndicator.ArrowIndicator.cachedTransform, -angleBetweenTwoObjects);
			this.NightMessageIndicator.Rotate(angleBetweenTwoObjects, this.NightMessageIndicatorRadius);
			if (flag3)
			{
				Item item2 = this.shopManager.GetAnyShopItem(recipeData.ResultingItemID);
				if (item2 == null)
				{
					item2 = this.artifactsDescriptions.GetItemByID(recipeData.ResultingItemID);
				}
				UI.LoadDynamicTexture(this.NightMessageIndicator.DynamicTexture, "/Items/" + item2.IconName);
				// Placeholder targets use arrow phase 1 and copy PlaceholderIndicator's color and
				// shader. Other targets use phase 0 with the quest indicator color and a white
				// texture. Both colors are set to half alpha.
				this.NightMessageIndicator.ArrowIndicator.Phase = ((!flag) ? 0 : 1);
				Color color = (!flag) ? this.uiColors.QuestIndicatorColor : this.PlaceholderIndicator.DynamicTexture.color;
				Color color2 = (!flag) ? Color.white : this.PlaceholderIndicator.DynamicTexture.color;
				color.a = 0.5f;
				color2.a = 0.5f;
				this.NightMessageIndicator.Circle.color = color;
				this.NightMessageIndicator.DynamicTexture.color = color2;
				this.NightMessageIndicator.DynamicTexture.shader = ((!flag) ? this.defaultQuestIndicatorTextureShader : this.PlaceholderIndicator.DynamicTexture.shader);
			}
		}
		// Stored for mode-change detection on the next call and for resetNightMessage.
		this.oldNightMessageMode = nightMessageModes;
	}

	public bool CanInteractWithNightMessage()
	{
		return this.NightMessageButton.Visible || this.NightMessageIndicatorCollision.BoxCollision.enabled;
	}

	/// <summary>
	/// The button takes priority over the indicator when both could respond.
	/// </summary>
	public void InteractWithNightMessage()
	{
		if (this.NightMessageButton.Visible)
		{
			this.onNightMessageButtonClick(this.NightMessageButton);
		}
		else if (this.NightMessageIndicatorCollision.BoxCollision.enabled)
		{
			this.onNightMessageIndicatorCollisionClick();
		}
	}

	/// <summary>
	/// An artifact counts as handled once SlotID is positive or it is no longer in the inventory,
	/// and a book once it is read. Every other notice is never handled here and leaves the queue
	/// only when its display time runs out.
	/// </summary>
	private bool isNightMessageObjectProcessed(HUD.NightMessageObject messageObject)
	{
		if (messageObject.item != null && messageObject.item.Type == Item.Types.ARTIFACT)
		{
			return messageObject.item.SlotID > 0 || this.player.Inventory.GetItemsByID(messageObject.item.ID) == null;
		}
		if (messageObject.item != null && messageObject.item.Type == Item.Types.BOOK)
		{
			BookItem bookItem = (BookItem)messageObject.item;
			return bookItem.IsRead;
		}
		return false;
	}

	/// <summary>
	/// Two layouts. With an attached object the label is centered at the default width beside a
	/// button icon. Without one the label is left-pivoted at x 0 and 20 units wider, and no button
	/// is shown.
	/// </summary>
	private void showOverridenNightMessage(string message, Item item = null, BlueprintData blueprint = null, QuestTaskData quest = null, QuestTaskDescriptor secondaryQuestDescriptor = null)
	{
		this.NightMessageLabel.pivot = UIWidget.Pivot.Center;
		if (item != null || blueprint != null || quest != null || secondaryQuestDescriptor != null)
		{
			this.NightMessageLabel.width = this.defaultNightMessageLabelWidth;
			Useful.RepositionX(this.NightMessageLabel.cachedTransform, this.xDefaultNightMessageLabelPosition, true);
			UITexture texture = this.NightMessageButton.GetTexture(0);
			if (quest != null || secondaryQuestDescriptor != null)
			{
				// Quest icons come from UI.GetTaskIcon, which writes the icon subfolder straight
				// into the button and returns the layer-1 sprite. They are drawn at 50 by 50 at
				// the origin.
				TaskTypes taskType = (quest != null) ? quest.Type : secondaryQuestDescriptor.TaskType;
				int targetID = (quest != null) ? quest.TargetID : secondaryQuestDescriptor.TargetID;
				string text2;
				string text = UI.GetTaskIcon(taskType, targetID, out this.NightMessageButton.DynamicIconSubFolder, out text2);
				this.NightMessageButton.DynamicIcon = text;
				this.NightMessageButton.SetSpritesForLayer(1, text2, null, null, null, null);
				if (quest != null)
				{
					// UserData carries the quest, descriptor, blueprint or item, with the
					// blueprint chosen over the item when both are given.
					this.NightMessageButton.UserData = quest;
				}
				else
				{
					this.NightMessageButton.UserData = secondaryQuestDescriptor;
				}
				texture.width = 50;
				texture.height = 50;
				UI.RepositionXY(texture, 0f, 0f, true);
			}
			else
			{
				this.NightMessageButton.DynamicIconSubFolder = "Items";
				this.NightMessageButton.DynamicIcon = ((blueprint != null) ? blueprint.IconName : item.IconName);
				this.NightMessageButton.SetSpritesForLayer(1, "dummy", null, null, null, null);
				if (blueprint != null)
				{
					this.NightMessageButton.UserData = blueprint;
				}
				else
				{
					this.NightMessageButton.UserData = item;
				}
				texture.width = Mathf.RoundToInt(this.defaultNightMessageButtonIconSize.x);
				texture.height = Mathf.RoundToInt(this.defaultNightMessageButtonIconSize.y);
				UI.RepositionXY(texture, this.defaultNightMessageButtonIconPos.x, this.defaultNightMessageButtonIconPos.y, true);
			}
		}
		else
		{
			Useful.RepositionX(this.NightMessageLabel.cachedTransform, 0f, true);
			this.NightMessageLabel.pivot = UIWidget.Pivot.Left;
			this.NightMessageLabel.width = this.defaultNightMessageLabelWidth + 20;
		}
		this.NightMessageLabel.text = message;
		this.NightMessageLabel.Visible = true;
		this.NightMessageBackground.Visible = true;
		this.NightMessageButton.Visible = (item != null || blueprint != null || quest != null || secondaryQuestDescriptor != null);
		// The direction indicator and its collider are turned off because the overriding message
		// replaces it.
		this.NightMessageIndicator.Visible = false;
		this.NightMessageIndicatorCollision.BoxCollision.enabled = false;
		// Resetting here restarts the timed cycle from NONE once overrides stop. If the stored
		// mode was CAMPFIRE, it also marks today as shown.
		this.resetNightMessage();
	}

	/// <summary>
	/// Leaving the campfire mode counts today as shown, even if the visible period never finished.
	/// </summary>
	private void resetNightMessage()
	{
		if (this.oldNightMessageMode == HUD.NightMessageModes.CAMPFIRE)
		{
			this.lastShownCampfireNightMessageDay = this.player.PlayerData.Day;
		}
		this.nightMessageState = HUD.NightMessageStates.NONE;
		this.nightMessageTime = 0f;
	}
}
