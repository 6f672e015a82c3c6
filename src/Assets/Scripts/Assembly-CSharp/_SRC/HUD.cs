/*
 * Part of the HUD class that builds and voices dialog lines, runs the closing choice of the second
 * story mode and keeps the backpack icon and artifact slots in line with the equipped gear. Dialog
 * text, speaker names and button labels all come from the shared `locale` lookup, and equipment
 * state is read from and written back to `player.InventorySlots`. The finale logic rewires the
 * shared `UIInfoBox` settings so that one dialog runs twice, first as a Yes/No prompt and then as
 * an OK confirmation. Teardown undoes the event subscriptions and texture loads that the HUD
 * holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	private void playDialogSound(AudioClip clip)
	{
		// Every dialog line shares this one source, so setting a new clip and playing it replaces
		// any line that is still playing.
		DialogsSource.clip = clip;
		DialogsSource.Play();
	}

	/// <summary>
	/// Returns true only for a CHOICE task in STORY2 mode, after taking over the info box. The
	/// caller's settings are then rewired for a two-click flow: Yes or No shows a message for that
	/// choice, and the following OK runs the finish action.
	/// </summary>
	private bool embedStoryFinale(UIInfoBoxSettings settings, QuestTaskDescriptor descriptor, QuestTaskData quest)
	{
		if (globalPlayerData.CurrentGameMode == GameModes.STORY2 && descriptor.TaskType == TaskTypes.CHOICE)
		{
			UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.YES_NO);
			// The window stays open on No so that the follow-up message can replace the prompt.
			settings.CloseWindowOnRightActionButtonClick = false;
			UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Yes");
			UIInfoBox.Instance.RightActionButton.Text = locale.Get("UI/Global/No");
			// Completes the quest and saves both the data and a checkpoint before the loading
			// screen appears and the "start" scene loads asynchronously.
			Action finishGameAction = delegate
			{
				quest.State = BaseTaskData.States.COMPLETED;
				player.tasksManager.CompleteQuestTask(quest);
				ShowCheckpointSaveIndicator();
				FPSPlayer.Instance.SaveHelperData();
				GameClient.S.saveData();
				GameClient.S.SaveCheckpoint(true, true);
				UIFade.AddToScene();
				LoadingScreenController.ResetSavedIndicatorDegrees = true;
				LoadingScreenController.AddToScene();
				LoadingScreenController.Instance.PanelDepth = 205;
				Application.LoadLevelAsync("start");
			};
			settings.OnButtonClick = delegate
			{
				UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.OK);
				UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
				UIInfoBox.Instance.MessageLabel.text = UI.GetQuestChoiceMessage(quest.ID, true);
				settings.CloseWindowOnActionButtonClick = true;
				// Both answers swap in the same finish action, so the next OK click ends the game
				// whichever choice was made.
				settings.OnButtonClick = finishGameAction;
			};
			settings.OnRightButtonClick = delegate
			{
				UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.OK);
				UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
				UIInfoBox.Instance.MessageLabel.text = UI.GetQuestChoiceMessage(quest.ID, false);
				settings.CloseWindowOnActionButtonClick = true;
				settings.OnButtonClick = finishGameAction;
			};
			return true;
		}
		return false;
	}

	/// <summary>
	/// The key is built as identifier/type/n, for example "Q/Talk/2". If that key is missing, "/N"
	/// is tried as an NPC line, and otherwise "/P" is assumed to be a player line even when it does
	/// not exist. With bVerifyOnly set, only the raw text is returned, with no speaker prefix, icon
	/// or voice-over.
	/// </summary>
	private string getDialogPart(int questID, DialogTypes dialogType, int n, int dialogNPC, ref string iconPostfix, out AudioClip voiceOver, bool bVerifyOnly = false)
	{
		voiceOver = null;
		string key = QuestTaskIdentifiers.S.GetValue(questID) + "/" + dialogType + "/" + n;
		bool isNPCLine = true;
		if (!locale.ContainsKey(key))
		{
			if (locale.ContainsKey(key + "/N"))
			{
				key += "/N";
			}
			else
			{
				key += "/P";
				isNPCLine = false;
			}
		}
		// A missing key yields an empty string, and an empty message skips all decoration below.
		string message = locale.Get(key, string.Empty);
		if (!bVerifyOnly && message.Length > 0)
		{
			NPCData npcData = null;
			if (isNPCLine)
			{
				npcData = NPCsManager.S[dialogNPC];
				if (npcData == null)
				{
					Debug.LogError("Can't show dialog part, because dialog NPC is not specified for quest " + QuestTaskIdentifiers.S.GetValue(questID) + "!");
					return string.Empty;
				}
			}
			string color = ((!isNPCLine) ? encodedPlayerColor : encodedNPCColor);
			string speaker = ((!isNPCLine) ? locale.Get("UI/Dialogs/Player") : npcData.Title);
			// Wraps the speaker in a colour tag, and "[-]" ends that colour before the text.
			message = color + speaker + "[-]: " + message;
			iconPostfix = "/NPCs/" + ((!isNPCLine) ? "player" : npcData.IconName);
			string voiceOverName = key.Replace('/', '_');
			int separatorIndex = voiceOverName.IndexOf('_');
			if (separatorIndex != -1)
			{
				// Only the first underscore becomes "--". For example, "Q_Talk_2_N" becomes
				// "Q--Talk_2_N".
				voiceOverName = voiceOverName.Substring(0, separatorIndex) + "--" + voiceOverName.Substring(separatorIndex + 1, voiceOverName.Length - separatorIndex - 1);
			}
			voiceOver = Resources.Load<AudioClip>("VoiceOver/Dialogs/" + voiceOverName);
		}
		return message;
	}

	private void updateInventoryButtonTexture()
	{
		Item item = player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
		if (item == null)
		{
			// With no backpack equipped, the default backpack's catalog entry supplies the icon.
			item = shopManager.GetAnyShopItem(player.PlayerData.DefaultBackpackID);
		}
		if (item != null)
		{
			InventoryButton.DynamicIconSubFolder = "Items";
			InventoryButton.DynamicIcon = item.IconName;
		}
	}

	/// <summary>
	/// Slots 40–46 are seven artifact slots. One slot is always usable, plus the bonuses from the
	/// helmet, vest and backpack. For example, bonuses of 1 and 2 keep slots 40–43 and empty slots
	/// 44–46.
	/// </summary>
	private void updateArtifactSlots()
	{
		ArmorItem helmet = (ArmorItem)player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
		ArmorItem vest = (ArmorItem)player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
		BackpackItem backpack = (BackpackItem)player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
		int additionalSlots = 0;
		if (helmet != null)
		{
			additionalSlots += helmet.AdditionalArtifactSlots;
		}
		if (vest != null)
		{
			additionalSlots += vest.AdditionalArtifactSlots;
		}
		if (backpack != null)
		{
			additionalSlots += backpack.AdditionalArtifactSlots;
		}
		for (int i = 40; i < 47; i++)
		{
			int artifactIndex = i - 40;
			if (artifactIndex >= 1 + additionalSlots)
			{
				Item slotItem = player.InventorySlots.GetItemForSlot(i);
				if (slotItem != null)
				{
					player.InventorySlots.RemoveItem(slotItem);
					// If the removed item is a backpack, the first default backpack the player
					// owns is inserted into that slot.
					if (slotItem.EquipmentType == Item.EquipmentTypes.BACKPACK)
					{
						List<Item> defaultBackpacks = player.Inventory.GetItemsByID(player.PlayerData.DefaultBackpackID);
						if (defaultBackpacks != null && defaultBackpacks.Count > 0)
						{
							player.InventorySlots.InsertItem(defaultBackpacks[0], i, true);
						}
					}
				}
			}
		}
	}

	private void OnDestroy()
	{
		// Without a player, the event sources below are not touched.
		if (GameClient.HasPlayer)
		{
			player.Inventory.onChange -= onPlayerInventoryChanged;
			player.Inventory.onItemAdded -= onItemAddedToPlayerInventory;
			player.InventorySlots.onSlotChanged -= onPlayerInventorySlotsChanged;
			player.InventorySlots.onWeaponIndexChanged -= onPlayerInventoryWeaponIndexChanged;
			player.tasksManager.OnQuestTaskCompletion -= onQuestTaskCompletion;
			player.tasksManager.OnQuestTaskDeliveryStart -= onQuestTaskDeliveryStart;
			player.PlayerData.myDebuffsController.OnAppliedDebuff -= onAppliedPlayerDebuff;
			player.PlayerData.myDebuffsController.OnClearedDebuff -= onRemovedPlayerDebuff;
		}
		UITexturesManager.Unload(FishCatchingTexture);
		UITexturesManager.Unload(BlackoutTexture);
		UITexturesManager.Unload(FlashbackTexture);
		UITexturesManager.Unload(LeftFlashbackFiller);
		UITexturesManager.Unload(RightFlashbackFiller);
		UITexturesManager.Unload(BrokenArmorIndicator);
		UITexturesManager.Unload(BrokenArmorPlateIndicator);
		UITexturesManager.Unload(SaveIndicatorTexture);
		UITexturesManager.Unload(SaveIndicatorOverlayTexture);
		if (DayController.S != null)
		{
			DayController.S.OnTimeOfTheDayChanged -= OnTimeOfTheDayChanged;
		}
		// The radiation handler is detached only on secondary maps, the case where it is treated
		// as subscribed.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY && Debuffs.RadiationController.Contoroller != null)
		{
			Debuffs.RadiationController.Contoroller.OnActivated -= onRadiationControllerActivated;
		}
		if (activeTask != null)
		{
			activeTask.onProgressChanged -= updateTaskProgress;
		}
		UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);
		UICamera.onScreenResize -= onScreenResize;
		IsTreasureDetectorAllowed = false;
		// Clearing the static reference stops other code from reaching the destroyed HUD.
		Instance = null;
	}
}
