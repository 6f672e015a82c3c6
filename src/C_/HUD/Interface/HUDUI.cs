/*
 * Sets up the HUD's standalone controls at start and runs the quest selector, the active-task
 * widgets and the quest dialog boxes. Start swaps several mobile controls for standalone ones,
 * wires button callbacks and player, inventory and task events, records default icon sizes,
 * reopens a blocking craft and queues a completed quest for reporting. getQuests picks at most one
 * primary, optional and generated quest for the loaded location; selectQuest and ProcessActiveTask
 * set activeTask, then OnActiveTaskChange rebuilds the task widgets and subscribes
 * updateTaskProgress. Description and message boxes refuse to open while other windows,
 * controllers or save reports are active, so pending items wait in nonShownQuestTasksList or
 * questMessagesList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	private void Start()
	{
		// Each swap below hides the mobile control and then points the field at its standalone
		// twin, so all later code works on the standalone control.
		InventoryWeightLabel.Visible = false;
		// The text is copied before the field is replaced, so the standalone label starts with the
		// current weight text.
		InventoryWeightLabel_Standalone.text = InventoryWeightLabel.text;
		InventoryWeightLabel = InventoryWeightLabel_Standalone;
		// The mobile button's texture is read before it is hidden so its colour can be copied onto
		// the standalone button's texture.
		UITexture texture = InventoryButton.GetTexture(0);
		InventoryButton.Visible = false;
		InventoryButton = InventoryButton_Standalone;
		// The caption shows the localized hotkey bound to opening the inventory window.
		InventoryButton.Text = UI.LocalizeHotKey(this.globalPlayerData.HotKeySettings.OpenInventoryWindow.Code);
		UITexture texture2 = InventoryButton.GetTexture(0);
		texture2.color = texture.color;
		StoreButton.Visible = false;
		StoreButton = StoreButton_Standalone;
		StoreButton.Text = UI.LocalizeHotKey(this.globalPlayerData.HotKeySettings.OpenCraftWindow.Code);
		SelectedWeaponDurabilityProgressBar.Visible = false;
		SelectedWeaponDurabilityProgressBar = SelectedWeaponDurabilityProgressBar_Standalone;
		// Only slot 0 of the throwable and weapon arrays gets a standalone replacement; the slots
		// from index 1 are hidden further down.
		ThrowableButtons[0].Visible = false;
		ThrowableButtons[0] = ThrowablesSelector_Standalone;
		WeaponButtons[0].Visible = false;
		WeaponButtons[0] = WeaponSelector_Standalone;
		// When MovementBlocksCount is positive a craft scene is reopened: first for any crafted
		// item whose recipe is blocking, and only if none is found, for the first placeholder
		// whose construction is in progress and not paused.
		if (this.player.PlayerData.MovementBlocksCount > 0)
		{
			// Records whether a blocking recipe was found, so the placeholder pass runs only as a
			// fallback.
			bool flag = false;
			using (Dictionary<int, BetterList<CraftedItemData>>.Enumerator enumerator = this.player.CraftedItemsMap.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, BetterList<CraftedItemData>> current = enumerator.Current;
					RecipeData recipeData = this.recipesManager[current.Key];
					if (recipeData.IsBlockingCraft)
					{
						// No placeholder is passed because this craft comes from the crafted items
						// map; the break keeps it to a single scene.
						CraftController.AddToScene(recipeData, null);
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				// The placeholder pass also stops at its first match.
				for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
				{
					ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
					if (placeholder.IsConstructionInProgress() && !placeholder.IsCraftPaused)
					{
						CraftController.AddToScene(placeholder.Recipe, placeholder);
						break;
					}
				}
			}
		}
		PlayerHealthLabel.Alias = null;
		JumpButton.Visible = false;
		ActiveTaskCheckButton.onPressAction = new Action<UICustomButton, bool>(onActiveTaskPress);
		ThrowableButtons[0].onPressAction = new Action<UICustomButton, bool>(onCurrentThrowablePress);
		WeaponButtons[0].onClickAction = new Action<UICustomButton>(onWeaponSelectorButtonClick);
		FireButton.ShowBulletsCount = true;
		TimeIndicatorArrow.Visible = false;
		FireButton.Visible = false;
		CrouchButton.Visible = false;
		RunButton.Visible = false;
		// The localized tip is a format string whose placeholder is filled with the localized
		// night-message hotkey.
		NightMessageInteractionTipLabel.text = string.Format(Locale.Instance.Get("UI/KeyboardInteractionTip"), UI.LocalizeHotKey(this.globalPlayerData.HotKeySettings.InteractWithNightMessage.Code));
		// Slot 0 stays visible here; only the tutorial check below can hide it.
		for (int j = 1; j < ThrowableButtons.Length; j++)
		{
			ThrowableButtons[j].Visible = false;
		}
		// In tutorial story mode the throwable selector stays hidden until throwing is made
		// available.
		if (this.globalPlayerData.IsTutorialStoryMode() && !this.player.PlayerData.IsWeaponThrowingAvailable)
		{
			ThrowableButtons[0].Visible = false;
		}
		for (int k = 1; k < WeaponButtons.Length; k++)
		{
			WeaponButtons[k].Visible = false;
			WeaponButtons[k].ShowBulletsCount = false;
		}
		for (int l = 0; l < QuestButtons.Length; l++)
		{
			QuestButtons[l].Visible = false;
		}
		// These calls come after slot 0 points at the standalone selectors, so they refresh those
		// controls.
		onWeaponsChange();
		restoreSelectedThrowable();
		updateThrowablesSelectorPhase();
		TimeIndicatorButton.onPressAction = new Action<UICustomButton, bool>(onTimeIndicatorButtonPress);
		// A press and a click are handled apart: the press goes to onTimeIndicatorButtonPress, the
		// click opens the minimap window.
		TimeIndicatorButton.onClickAction = delegate(UICustomButton UIButton)
		{
			OpenMiniMapWindow();
		};
		CompassButton.onClickAction = delegate(UICustomButton UIButton)
		{
			OpenMiniMapWindow();
		};
		CompassButton.Visible = false;
		TaskDetailsQuestLogButton.Text = this.locale.Get("UI/QuestsLog");
		TaskDetailsQuestLogButton.onClickAction = onTaskDetailsQuestLogButtonClick;
		TaskDetailsFocusButton.Text = this.locale.Get("UI/TaskFocus");
		TaskDetailsFocusButton.onClickAction = onTaskDetailsFocusButtonClick;
		TaskRefuseButton.Text = this.locale.Get("UI/AbandonOptionalQuest");
		TaskRefuseButton.onClickAction = onTaskRefuseButtonClick;
		// The default inventory icon size is read after this call, so it is the size of the
		// texture this call leaves in place.
		updateInventoryButtonTexture();
		InventoryButton.onCheckAction = onInventoryButtonCheck;
		UITexture texture3 = InventoryButton.GetTexture(0);
		defaultInventoryButtonDynamicTextureSize = new Vector2(texture3.width, texture3.height);
		// The inventory button and weight label are hidden only in tutorial story mode while
		// inventory access is not yet granted.
		InventoryButton.Visible = (!this.globalPlayerData.IsTutorialStoryMode() || this.player.PlayerData.IsInventoryAvailable);
		InventoryWeightLabel.Visible = (!this.globalPlayerData.IsTutorialStoryMode() || this.player.PlayerData.IsInventoryAvailable);
		AllowPlayerJump = this.globalPlayerData.Settings.AllowPlayerJump;
		Joystick.Visible = false;
		JoystickBackground.Visible = false;
		// Default sizes for the menu, time indicator and stat icons are taken from their width and
		// height as they stand here.
		UITexture texture4 = StoreButton.GetTexture(0);
		defaultRecipesButtonDynamicTextureSize = new Vector2(texture4.width, texture4.height);
		UITexture texture5 = SpecialStoreButton.GetTexture(0);
		defaultTasksButtonDynamicTextureSize = new Vector2(texture5.width, texture5.height);
		defaultTimeIndicatorBackgroundTextureSize = new Vector2(TimeIndicatorBackground.width, TimeIndicatorBackground.height);
		defaultTimeIndicatorArrowTextureSize = new Vector2(TimeIndicatorArrow.width, TimeIndicatorArrow.height);
		defaultHealthIconSize = new Vector2(HealthIcon.width, HealthIcon.height);
		defaultMoraleIconSize = new Vector2(MoraleIcon.width, MoraleIcon.height);
		defaultSatiationIconSize = new Vector2(SatiationIcon.width, SatiationIcon.height);
		defaultVirusIconSize = new Vector2(VirusIcon.width, VirusIcon.height);
		// From here the HUD reacts to inventory changes, added items, slot and weapon index
		// changes, and quest completion or delivery events.
		this.player.Inventory.onChange += onPlayerInventoryChanged;
		this.player.Inventory.onItemAdded += onItemAddedToPlayerInventory;
		this.player.InventorySlots.onSlotChanged += onPlayerInventorySlotsChanged;
		this.player.InventorySlots.onWeaponIndexChanged += onPlayerInventoryWeaponIndexChanged;
		this.player.tasksManager.OnQuestTaskCompletion += onQuestTaskCompletion;
		this.player.tasksManager.OnQuestTaskDeliveryStart += onQuestTaskDeliveryStart;
		// DayController.S may be null; when it exists the handler also runs once with the current
		// day time, so the HUD matches it without waiting for the next change.
		if (DayController.S != null)
		{
			DayController.S.OnTimeOfTheDayChanged += OnTimeOfTheDayChanged;
			OnTimeOfTheDayChanged(DayController.S.CurrentDayTime);
		}
		// Radiation is handled only on the secondary map; if the controller is already active the
		// handler runs at once, and the subscription covers later activation.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY && Debuffs.RadiationController.Contoroller != null)
		{
			if (Debuffs.RadiationController.Contoroller.IsActive)
			{
				onRadiationControllerActivated();
			}
			Debuffs.RadiationController.Contoroller.OnActivated += onRadiationControllerActivated;
		}
		// Finds a taken, completed quest on this location that is primary or in second-map mode
		// and whose completion zone is -1 or already entered; the break keeps only the first such
		// quest.
		using (HashSet<QuestTaskData>.Enumerator enumerator2 = this.player.tasksManager.QuestTasks.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				QuestTaskData current2 = enumerator2.Current;
				if (current2.IsTaken && (current2.IsPrimaryQuest || this.globalPlayerData.IsSecondMapMode()) && current2.TakenLocationID == this.player.LoadedLocationID && current2.State == global::BaseTaskData.States.COMPLETED && (current2.CompletionZoneID == -1 || QuestZoneTrigger.HasPlayerEnteredZone(current2.CompletionZoneID)))
				{
					completedQuestTasksWhichNeedReporting.Add(current2);
					break;
				}
			}
		}
		// Registers onGlobalUIEvent to receive global UI events.
		UICamera.RegisterGlobalEventCallback(onGlobalUIEvent);
		// Chooses the initial active task and builds the task widgets without showing unlocked
		// recipes.
		ProcessActiveTask(false);
		SpecialStoreButton.DynamicIconSubFolder = "CraftFilters";
		SpecialStoreButton.DynamicIcon = "crystal_shop";
		SpecialStoreButton.onCheckAction = new Action<UICheckButton>(onSpecialStoreButtonCheck);
		StoreButton.DynamicIconSubFolder = "HUD";
		StoreButton.DynamicIcon = "recipesIcon";
		StoreButton.onCheckAction = new Action<UICheckButton>(onStoreButtonCheck);
		PauseButton.DynamicIconSubFolder = "HUD";
		PauseButton.DynamicIcon = "pauseIcon";
		SpecialStoreButton.Visible = false;
		PauseButton.Visible = false;
		MenuButtonsBackground.Visible = false;
		IsConstructionMode = this.player.PlayerData.IsConstructionMode;
		showEntitiesBeingCrafted();
		// When genuineness cannot be checked Start simply ends; otherwise a failed check shows a
		// red popup for 60 seconds.
		if (!GameClient.CouldCheckGenuine)
		{
			return;
		}
		if (!GameClient.IsGenuine)
		{
			ShowPopupMessage("ERROR: Application you are using is not genuine", 60f, Color.red, string.Empty);
		}
	}

	/// <summary>
	/// Stretches three input areas from their defaults by how far the active UI size exceeds
	/// 1024x768. For a 1280x800 root, num is 256, num2 is 32, num3 is 128 and num4 is 16: the
	/// joystick area moves 256 left and 32 down in y and grows 128 wide and 16 tall, while the
	/// health bar moves by the half value and grows by the full one. Smaller screens give negative
	/// values and shrink the areas; integer division truncates toward zero, so -3 / 2 is -1.
	/// </summary>
	private void recalculateUIAreas()
	{
		int num = UIRoot.Root.activeWidth - 1024;
		int num2 = UIRoot.Root.activeHeight - 768;
		int num3 = num / 2;
		int num4 = num2 / 2;
		JoystickMovementArea.x = defaultJoystickMovementArea.x - num;
		JoystickMovementArea.width = defaultJoystickMovementArea.width + num3;
		JoystickMovementArea.y = defaultJoystickMovementArea.y - num2;
		JoystickMovementArea.height = defaultJoystickMovementArea.height + num4;
		HealthBarArea.x = defaultHealthBarArea.x - num3;
		HealthBarArea.width = defaultHealthBarArea.width + num;
		HealthBarArea.y = defaultHealthBarArea.y - num2;
		HealthBarArea.height = defaultHealthBarArea.height + num4;
		ThrowablesActiveArea.x = defaultThrowablesActiveArea.x - num;
		ThrowablesActiveArea.width = defaultThrowablesActiveArea.width + num3;
		ThrowablesActiveArea.y = defaultThrowablesActiveArea.y - num2;
		ThrowablesActiveArea.height = defaultThrowablesActiveArea.height + num4;
	}

	/// <summary>
	/// Returns how many of the three quest categories are filled, from 0 to 3.
	/// </summary>
	private int getQuestsCount()
	{
		QuestTaskData primaryQuest = null;
		QuestTaskData optionalQuest = null;
		QuestTaskData contract = null;
		return getQuests(out primaryQuest, out optionalQuest, out contract);
	}

	/// <summary>
	/// Clears the caller's list and refills it in primary, optional, contract order, leaving out
	/// the quest passed as exception.
	/// </summary>
	private void getQuests(ref BetterList<QuestTaskData> questsList, BaseTaskData exception = null)
	{
		questsList.Clear();
		QuestTaskData primaryQuest = null;
		QuestTaskData optionalQuest = null;
		QuestTaskData contract = null;
		getQuests(out primaryQuest, out optionalQuest, out contract);
		if (primaryQuest != null && primaryQuest != exception)
		{
			questsList.Add(primaryQuest);
		}
		if (optionalQuest != null && optionalQuest != exception)
		{
			questsList.Add(optionalQuest);
		}
		if (contract != null && contract != exception)
		{
			questsList.Add(contract);
		}
	}

	/// <summary>
	/// Only taken quests on the loaded location count, and non-primary quests only in second-map
	/// mode, where generated quests are contracts. If several quests fit one category the last one
	/// enumerated wins, and HashSet enumeration order is not defined.
	/// </summary>
	private int getQuests(out QuestTaskData primaryQuest, out QuestTaskData optionalQuest, out QuestTaskData contract)
	{
		int num = 0;
		primaryQuest = null;
		optionalQuest = null;
		contract = null;
		using (HashSet<QuestTaskData>.Enumerator enumerator = this.player.tasksManager.QuestTasks.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				QuestTaskData current = enumerator.Current;
				if (current.IsTaken && current.TakenLocationID == this.player.LoadedLocationID)
				{
					if (current.IsPrimaryQuest)
					{
						primaryQuest = current;
					}
					else if (this.globalPlayerData.IsSecondMapMode())
					{
						if (current.IsGeneratedQuest)
						{
							contract = current;
						}
						else
						{
							optionalQuest = current;
						}
					}
				}
			}
		}
		if (primaryQuest != null)
		{
			num++;
		}
		if (optionalQuest != null)
		{
			num++;
		}
		if (contract != null)
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// These three entry points act only in second-map mode, where they refresh the selector and
	/// make the given quest active.
	/// </summary>
	public void OnTakeContract(QuestTaskData questTask)
	{
		if (this.globalPlayerData.IsSecondMapMode())
		{
			updateQuestSelector();
			selectQuest(questTask);
		}
	}

	public void OnTakeOptionalQuest(QuestTaskData questTask)
	{
		if (this.globalPlayerData.IsSecondMapMode())
		{
			updateQuestSelector();
			selectQuest(questTask);
		}
	}

	public void TrackQuest(QuestTaskData questTask)
	{
		if (this.globalPlayerData.IsSecondMapMode())
		{
			updateQuestSelector();
			selectQuest(questTask);
		}
	}

	/// <summary>
	/// The old task's progress handler is removed first because OnActiveTaskChange subscribes the
	/// handler again. The first taken quest on this location that is primary, or any such quest in
	/// SURVIVAL2 when unlocked recipes are not shown, becomes active; if none matches, activeTask
	/// and SelectedQuestID keep their old values.
	/// </summary>
	public void ProcessActiveTask(bool bShowUnlockedRecipes = false)
	{
		if (activeTask != null)
		{
			activeTask.onProgressChanged -= updateTaskProgress;
		}
		foreach (QuestTaskData questTask in this.player.tasksManager.QuestTasks)
		{
			if (questTask.IsTaken && questTask.TakenLocationID == this.player.LoadedLocationID && (questTask.IsPrimaryQuest || (!bShowUnlockedRecipes && this.globalPlayerData.CurrentGameMode == GameModes.SURVIVAL2)))
			{
				activeTask = questTask;
				this.player.PlayerData.SelectedQuestID = ((activeTask != null) ? activeTask.ID : (-1));
				break;
			}
		}
		OnActiveTaskChange(bShowUnlockedRecipes);
	}

	/// <summary>
	/// Every task widget is hidden in construction mode or without an active task; the progress
	/// widgets also need required progress, and the time-to-live label a positive CompletionTime.
	/// </summary>
	public void OnActiveTaskChange(bool bShowUnlockedRecipes)
	{
		updateQuestSelector();
		// A checked button is cleared when there is no task to show.
		if (ActiveTaskCheckButton.IsChecked && activeTask == null)
		{
			ActiveTaskCheckButton.IsChecked = false;
		}
		ActiveTaskCheckButton.Visible = (!this.player.PlayerData.IsConstructionMode && activeTask != null);
		ActiveTaskCheckButton.onCheckAction = onActiveTaskCheckButtonCheck;
		ActiveTaskProgressBackground.Visible = (!this.player.PlayerData.IsConstructionMode && activeTask != null && activeTask.IsProgressRequired());
		ActiveTaskCompletionIcon.Visible = (!this.player.PlayerData.IsConstructionMode && activeTask != null);
		ActiveTaskProgressLabel.Visible = (!this.player.PlayerData.IsConstructionMode && activeTask != null && activeTask.IsProgressRequired());
		ActiveTaskTTLLabel.Visible = (!this.player.PlayerData.IsConstructionMode && activeTask != null && activeTask.CompletionTime > 0f);
		if (activeTask != null)
		{
			activeTask.onProgressChanged += updateTaskProgress;
			UI.ConfigureTaskButton(ActiveTaskCheckButton, activeTask);
			ActiveTaskProgressBackground.Phase = activeTask.GetDifficultyPhase();
			updateTaskProgress();
			TaskDetailsBackground.Phase = ActiveTaskProgressBackground.Phase;
			// Depth for the keyword controls is one above the label's combined depth; panel depth
			// 3 and label depth 5 give 3006.
			int num = MainPanel.depth * 1000 + TaskDetailsDescriptionLabel.depth + 1;
			// GetEnhancedDescription fills offsetsList, which SynchronizeKeywordCollisions then
			// reads to place the keyword controls.
			TaskDetailsDescriptionLabel.text = activeTask.GetEnhancedDescription(TaskDetailsDescriptionLabel, this.player.LoadedLocationID, ref offsetsList);
			UI.SynchronizeKeywordCollisions(TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, num, ref offsetsList, ref keywordControlsList);
			UI.SetTaskGradientColor(activeTask, TaskDetailsGradient);
			updateTaskProgress();
			// A description popup is tried only for a non-generated quest not yet shown; if it
			// cannot open now, the quest is queued once in nonShownQuestTasksList.
			if (!activeTask.IsDescriptionShown && !activeTask.IsGeneratedQuest)
			{
				activeTask.ShowUnlockedRecipes = bShowUnlockedRecipes;
				if (!nonShownQuestTasksList.Contains(activeTask) && !showQuestTaskDescription(activeTask))
				{
					nonShownQuestTasksList.Add(activeTask);
				}
			}
		}
		// For other taken non-primary, non-generated quests whose descriptions were never shown:
		// without unlocked recipes they are marked shown with no popup; with them, only the first
		// such quest is tried, and queued if it cannot open.
		if (this.globalPlayerData.IsSecondMapMode())
		{
			bool flag = true;
			using (HashSet<QuestTaskData>.Enumerator enumerator = this.player.tasksManager.QuestTasks.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QuestTaskData current = enumerator.Current;
					if (!current.IsTaken || current.IsPrimaryQuest || current.TakenLocationID != this.player.LoadedLocationID || current.IsDescriptionShown || current.IsGeneratedQuest)
					{
						continue;
					}
					current.ShowUnlockedRecipes = bShowUnlockedRecipes;
					if (!bShowUnlockedRecipes)
					{
						current.IsDescriptionShown = true;
					}
					else if (flag)
					{
						if (!showQuestTaskDescription(current))
						{
							nonShownQuestTasksList.Add(current);
						}
						flag = false;
					}
				}
			}
		}
		// Any task change closes the task details and resets their closure timer.
		AreTaskDetailsVisible = false;
		taskDetailsClosureTime = 0f;
	}

	private void updateQuestSelector()
	{
		// The selector phase is set to DEFAULT on every call.
		QuestSelectorPhases questSelectorPhases = QuestSelectorPhases.DEFAULT;
		ActiveTaskCheckButton.Phase = (int)questSelectorPhases;
		UI.ConfigureTaskButton(ActiveTaskCheckButton, activeTask);
	}

	/// <summary>
	/// Priority is primary, then optional, then contract. With bForceSelection a null result is
	/// still selected, which clears the active task and sets SelectedQuestID to -1.
	/// </summary>
	private void selectOptimalQuest(bool bForceSelection = false)
	{
		QuestTaskData primaryQuest = null;
		QuestTaskData optionalQuest = null;
		QuestTaskData contract = null;
		getQuests(out primaryQuest, out optionalQuest, out contract);
		QuestTaskData questTaskData = (primaryQuest != null) ? primaryQuest : optionalQuest;
		if (questTaskData == null)
		{
			questTaskData = contract;
		}
		if (questTaskData != null || bForceSelection)
		{
			selectQuest(questTaskData);
		}
	}

	/// <summary>
	/// SelectedQuestID is written after the widgets are rebuilt, and is -1 when questTask is null.
	/// </summary>
	private void selectQuest(QuestTaskData questTask)
	{
		activeTask = questTask;
		OnActiveTaskChange(false);
		this.player.PlayerData.SelectedQuestID = ((questTask != null) ? questTask.ID : (-1));
	}

	/// <summary>
	/// Abandoning the active quest picks a replacement, forced in SURVIVAL2 so the task clears when
	/// nothing remains; otherwise only the selector is refreshed.
	/// </summary>
	public void OnPlayerAbandonedSecondaryQuestTask(QuestTaskData questTask)
	{
		if (activeTask == questTask)
		{
			selectOptimalQuest(this.globalPlayerData.CurrentGameMode == GameModes.SURVIVAL2);
		}
		else
		{
			updateQuestSelector();
		}
	}

	/// <summary>
	/// Lowercases only the first character of strings longer than one, so "Wolf" becomes "wolf"; a
	/// one-character string is left as is.
	/// </summary>
	public void SetTargetText(string text)
	{
		if (text.Length > 1)
		{
			text = text[0].ToString().ToLower() + text.Substring(1, text.Length - 1);
		}
		CurrentTargetLabel.text = text;
	}

	/// <summary>
	/// Returns false without showing anything while any window, controller, save or purchase
	/// report, or horrific death is active, leaving the caller to retry later.
	/// </summary>
	private bool showQuestTaskDescription(QuestTaskData questTask)
	{
		if (UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || IngameMenuController.Instance != null || FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave || FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery || FPSPlayer.ReportFailedIAPTransactionsRecovery || FPSPlayer.IsHorrificDeath)
		{
			return false;
		}
		// An activation sound delays the box: the first call with ActivationTime 0 plays the clip,
		// sets ActivationTime to now plus its length and returns false; later calls return false
		// until then. A 2.5 s clip played at 100 lets a call at 102.5 or later show the box.
		if (questTask != null && questTask.ActivationTime > 0f && Time.realtimeSinceStartup < questTask.ActivationTime)
		{
			return false;
		}
		QuestTaskDescriptor questDescriptor = (questTask != null) ? QuestTasksSettings.S.GetQuestDescriptor(questTask.ID) : null;
		if (questDescriptor != null && questDescriptor.ActivationSoundPath.Length > 0 && questTask.ActivationTime == 0f)
		{
			AudioClip audioClip = Resources.Load<AudioClip>(questDescriptor.ActivationSoundPath);
			if (audioClip != null)
			{
				NGUITools.PlaySound(audioClip, 1f);
				questTask.ActivationTime = Time.realtimeSinceStartup + audioClip.length;
				return false;
			}
			// When the clip fails to load, the error is logged and the box still opens without
			// sound.
			Debug.LogError("Failed to load audio clip " + questDescriptor.ActivationSoundPath + "!");
		}
		// The quest is marked shown before the box is built, so it is not offered again.
		questTask.IsDescriptionShown = true;
		UIInfoBoxSettings uIInfoBoxSettings = new UIInfoBoxSettings();
		uIInfoBoxSettings.MessageType = Helper.MessageTypes.QUEST;
		uIInfoBoxSettings.Message = questTask.Description;
		uIInfoBoxSettings.ButtonText = locale.Get("UI/Global/Ok");
		// Any earlier callback is cleared so only this box's follow-up, if set below, runs after
		// the animations end.
		UIWindowsManager.OnAnimationsEnd = null;
		if (questTask != null && questDescriptor != null && questDescriptor.MessageIconPath.Length > 0)
		{
			uIInfoBoxSettings.CustomIconPostfix = "/" + questDescriptor.MessageIconPath;
		}
		// Quests that show unlocked recipes or are CHOICE quests get embedded dialog pages and a
		// follow-up after the box animations end.
		if (questTask.ShowUnlockedRecipes || questTask.Type == TaskTypes.CHOICE)
		{
			embedQuestDialogs(uIInfoBoxSettings, questDescriptor, questTask, true);
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				if (!tasksButtonInterpolator.IsActive)
				{
					tasksButtonInterpolator.Start();
				}
				// Counts a recipe as new when it is linked to this quest, the player can access
				// it, it is not in the unlocked set and its item is not a virtual book; shop items
				// are looked up first, then artifact descriptions.
				HashSet<int> unlockedRecipeIDsSet = settings.GetUnlockedRecipeIDsSet();
				bool bNewRecipesUnlocked = false;
				using (Dictionary<int, RecipeData>.Enumerator enumerator3 = recipesManager.RecipesMap.GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						KeyValuePair<int, RecipeData> current3 = enumerator3.Current;
						if (current3.Value.LinkedQuestIDs.Contains(questTask.ID) && player.CanPlayerAccessRecipe(current3.Value))
						{
							if (unlockedRecipeIDsSet != null && unlockedRecipeIDsSet.Contains(current3.Key))
							{
								continue;
							}
							Item shopItem = shopManager.GetAnyShopItem(current3.Value.ResultingItemID);
							if (shopItem == null)
							{
								shopItem = artifactsDescriptions.GetItemByID(current3.Value.ResultingItemID);
							}
							if (shopItem.Type == Item.Types.BOOK)
							{
								BookItem bookItem = (BookItem)shopItem;
								if (bookItem.IsVirtual)
								{
									continue;
								}
							}
							bNewRecipesUnlocked = true;
						}
					}
				}
				string text = locale.Get("UI/LearnedNewRecipes");
				// The popup is skipped if the same text is already shown or queued.
				if (bNewRecipesUnlocked && !IsPopupMessageShownOrQueued(text))
				{
					ShowPopupMessage(PopupMessageAnimationTypes.LEARNED_RECIPE, text, 3f, uiColors.AvailableRecipeReportColor, string.Empty);
				}
				// Some quests also announce, in a popup, that inventory access or throwable
				// weapons are now available.
				if (questDescriptor != null)
				{
					string text2 = string.Empty;
					switch (questDescriptor.UnlockedActionType)
					{
					case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
						text2 = "UI/Tutorial/InventoryBecameAvailableMessage";
						break;
					case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
						text2 = "UI/Tutorial/ThrowableWeaponsBecameAvailableMessage";
						break;
					}
					if (text2.Length > 0)
					{
						ShowPopupMessage(locale.Get(text2), 3f, uiColors.AvailableRecipeReportColor, string.Empty);
					}
				}
			};
		}
		UIInfoBox.Show(uIInfoBoxSettings);
		return true;
	}

	/// <summary>
	/// Blocked by the same conditions as quest descriptions, plus a missing or dead player and, for
	/// non-info-box messages, an info message already on screen; a blocked message is queued only
	/// when bAddToQueue is true.
	/// </summary>
	private bool showQuestMessage(string message, bool bUseInfoBox, bool bAddToQueue = true)
	{
		if (UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || IngameMenuController.Instance != null || FPSPlayer.IsHorrificDeath || FPSPlayer.Instance == null || FPSPlayer.Instance.IsDead || (!bUseInfoBox && IsInfoMessageBeingShown()) || FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave || FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery || FPSPlayer.ReportFailedIAPTransactionsRecovery)
		{
			if (bAddToQueue)
			{
				questMessagesList.Add(new QuestMessageData(message, bUseInfoBox));
			}
			return false;
		}
		if (bUseInfoBox)
		{
			UIInfoBox.Show(new UIInfoBoxSettings
			{
				MessageType = Helper.MessageTypes.QUEST,
				Message = message,
				ButtonText = locale.Get("UI/Global/Ok")
			});
		}
		else
		{
			// Non-info-box messages close on their own after the configured completion-message
			// period.
			ShowInfoMessage(message, settings.GlobalTaskCompletionMessageAutoClosurePeriod);
		}
		return true;
	}

	/// <summary>
	/// The completion icon shows for a COMPLETED task; the background shows when completed or when
	/// progress is required; the label only when progress is required and not completed. Hidden
	/// progress removes the label and keeps the background only for the icon.
	/// </summary>
	private void updateTaskProgress()
	{
		if (activeTask == null)
		{
			return;
		}
		bool flag = activeTask.IsProgressRequired();
		ActiveTaskCompletionIcon.Visible = (activeTask.State == BaseTaskData.States.COMPLETED);
		ActiveTaskProgressBackground.Visible = (ActiveTaskCompletionIcon.Visible || flag);
		ActiveTaskProgressLabel.Visible = (!ActiveTaskCompletionIcon.Visible && flag);
		if (activeTask.IsProgressHidden)
		{
			ActiveTaskProgressLabel.Visible = false;
			ActiveTaskProgressBackground.Visible = ActiveTaskCompletionIcon.Visible;
		}
		if (!ActiveTaskProgressLabel.Visible)
		{
			return;
		}
		// HOLD_OUT shows time left until CompletionTime; other types except LEARN_RECIPE show a
		// count such as "3/10".
		if (activeTask.Type == TaskTypes.HOLD_OUT)
		{
			ActiveTaskProgressLabel.text = DayController.RSecondsToString(activeTask.CompletionTime - Time.time);
			return;
		}
		if (activeTask.Type != TaskTypes.LEARN_RECIPE)
		{
			ActiveTaskProgressLabel.text = activeTask.CurrentAmount + "/" + activeTask.TargetObjectsCount;
			return;
		}
		// For LEARN_RECIPE the label shows the summed remaining craft time of the first RESEARCH
		// recipe linked to the quest.
		float num = 0f;
		int result = -1;
		foreach (KeyValuePair<int, RecipeData> current in recipesManager.RecipesMap)
		{
			if (current.Value.InteractionType == RecipeData.InteractionTypes.RESEARCH && current.Value.LinkedQuestIDs.Contains(activeTask.ID))
			{
				result = current.Key;
				break;
			}
		}
		RecipeData recipeData = recipesManager[result];
		foreach (KeyValuePair<int, BetterList<CraftedItemData>> current2 in this.player.CraftedItemsMap)
		{
			for (int i = 0; i < current2.Value.size; i++)
			{
				CraftedItemData craftedItemData = current2.Value.buffer[i];
				if (craftedItemData.RecipeID == result)
				{
					// Remaining time is start plus actual craft time minus now; a craft started at
					// 50 with 120 s actual time gives 70 at time 100, and several crafts add up.
					num += craftedItemData.CraftStartTime + recipeData.GetActualCraftTime(craftedItemData.CraftSpeeMultiplier) - Time.time;
				}
			}
		}
		ActiveTaskProgressLabel.text = DayController.RSecondsToString(num);
	}

	/// <summary>
	/// Completes the quest through the tasks manager; for a primary quest the next quest is chosen
	/// and processed, and ForcebShowUnlockedRecipes is reset so it applies only once.
	/// </summary>
	private void showQuestTaskCompletionWindow(QuestTaskData questTask)
	{
		this.player.tasksManager.CompleteQuestTask(questTask);
		if (questTask.IsPrimaryQuest)
		{
			selectOptimalQuest();
			ProcessActiveTask(ForcebShowUnlockedRecipes);
			ForcebShowUnlockedRecipes = false;
		}
	}

	/// <summary>
	/// Chains dialog pages onto the info box button. Activation uses QUEST_START and AFTER_START
	/// pages, otherwise QUEST_INTRO and QUEST_OUTRO. Intro pages come first and replace the quest
	/// text; after them the quest text returns with its icon, then any outro pages; the last page
	/// sets the OK caption, closes the box and restores the original click action. The closures
	/// capture intro, outro and the shared dialogIndex and change them across clicks.
	/// </summary>
	private void embedQuestDialogs(UIInfoBoxSettings settings, QuestTaskDescriptor descriptor, QuestTaskData quest, bool bQuestAcitvation)
	{
		if (descriptor == null)
		{
			return;
		}
		dialogIndex = 0;
		string introIconPostfix = string.Empty;
		string outroIconPostfix = string.Empty;
		DialogTypes dialogType = (!bQuestAcitvation) ? DialogTypes.QUEST_INTRO : DialogTypes.QUEST_START;
		DialogTypes dialogType2 = (!bQuestAcitvation) ? DialogTypes.QUEST_OUTRO : DialogTypes.AFTER_START;
		AudioClip introVoiceOver = null;
		AudioClip outroVoiceOver = null;
		string intro = getDialogPart(quest.ID, dialogType, dialogIndex, descriptor.DialogNPCID, ref introIconPostfix, out introVoiceOver);
		string outro = getDialogPart(quest.ID, dialogType2, dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, out outroVoiceOver);
		// The original click action and message are kept so the last page can restore them.
		Action dialogEndAction = settings.OnButtonClick;
		string questMessage = settings.Message;
		if (intro.Length > 0)
		{
			settings.Message = intro;
			settings.ButtonText = locale.Get("UI/Dialogs/Next");
			settings.CustomIconPostfix = introIconPostfix;
			playDialogSound(introVoiceOver);
			// Keeps the box open between pages; only the last page sets it back to close.
			settings.CloseWindowOnActionButtonClick = false;
			settings.OnButtonClick = delegate
			{
				dialogIndex++;
				intro = getDialogPart(quest.ID, dialogType, dialogIndex, descriptor.DialogNPCID, ref introIconPostfix, out introVoiceOver);
				playDialogSound(introVoiceOver);
				if (introIconPostfix.Length > 0)
				{
					UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, introIconPostfix);
				}
				if (intro.Length > 0)
				{
					UIInfoBox.Instance.MessageLabel.text = intro;
				}
				else
				{
					UIInfoBox.Instance.MessageLabel.text = questMessage;
					bool flag = false;
					if (descriptor.MessageIconPath.Length > 0)
					{
						string text = "/" + descriptor.MessageIconPath;
						if (text.Length > 0)
						{
							UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, text);
							flag = true;
						}
					}
					if (!flag)
					{
						UI.LoadInfoTexture(UIInfoBox.Instance.DynamicTexture, settings.MessageType);
					}
					if (outro.Length == 0)
					{
						// With no outro, a story finale may take over the button; if
						// embedStoryFinale returns false, the box ends with OK.
						if (!embedStoryFinale(settings, descriptor, quest))
						{
							UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
							settings.CloseWindowOnActionButtonClick = true;
							settings.OnButtonClick = dialogEndAction;
						}
					}
					else
					{
						// The index restarts for the outro; page 0 was fetched when the box was
						// built, so each click shows the held page and fetches the next one.
						dialogIndex = 0;
						settings.OnButtonClick = delegate
						{
							UIInfoBox.Instance.MessageLabel.text = outro;
							if (outroIconPostfix.Length > 0)
							{
								UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, outroIconPostfix);
							}
							dialogIndex++;
							outro = getDialogPart(quest.ID, dialogType2, dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, out outroVoiceOver);
							playDialogSound(outroVoiceOver);
							if (outro.Length == 0)
							{
								UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
								settings.CloseWindowOnActionButtonClick = true;
								settings.OnButtonClick = dialogEndAction;
							}
						};
					}
				}
			};
		}
		else if (outro.Length > 0)
		{
			settings.ButtonText = locale.Get("UI/Dialogs/Next");
			settings.CloseWindowOnActionButtonClick = false;
			// With no intro, the box opens on the quest text while the first outro voice-over
			// plays, and the clicks step through the outro pages.
			playDialogSound(outroVoiceOver);
			settings.OnButtonClick = delegate
			{
				UIInfoBox.Instance.MessageLabel.text = outro;
				if (outroIconPostfix.Length > 0)
				{
					UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, outroIconPostfix);
				}
				dialogIndex++;
				outro = getDialogPart(quest.ID, dialogType2, dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, out outroVoiceOver);
				playDialogSound(outroVoiceOver);
				if (outro.Length == 0)
				{
					UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
					settings.CloseWindowOnActionButtonClick = true;
					settings.OnButtonClick = dialogEndAction;
				}
			};
		}
		else
		{
			// With no dialog pages at all, only the story finale is embedded.
			embedStoryFinale(settings, descriptor, quest);
		}
	}
}
