/*
 * Shows one row of the task list, for either a global task or a quest task, never both at once.
 * The CurrentGlobalTask and CurrentQuestTask setters fill the labels, buttons and background,
 * clear the other task, and end with Refresh, which sets the timer and reward controls. curTask
 * always points at whichever task is active, and the Visible setter and Refresh both read it.
 * Awake must run before either setter, because it records the default widths that the global task
 * layout restores. ShowFakeEmptyElement and Reset handle a placeholder row that has no task.
 */
using System;
using UnityEngine;

/// <summary>
/// Container for global task wrappers with additional logic for usage.
/// </summary>
public class UIGlobalTaskItem : UIControl
{
	/// <summary>
	/// Each value is cast to int and used as LeftBackgroundPart.Phase, so the order of the members
	/// selects the background variant.
	/// </summary>
	private enum BackgroundStates
	{
		DEFAULT,
		COMPLETED,
		FAKE,
		PRIMARY_QUEST,
		SECONDARY_QUEST,
		CONTRACT
	}

	// All controls must be linked in the inspector
	public UISprite LeftBackgroundPart;
	public UISprite RightBackgroundPart;
	public UISprite TimerBackground;
	public UISprite CompletionIcon;
	public UISprite FocusIndicatorIcon;
	public UICheckButton TrackingCheckButton;
	public UICustomButton TaskButton;
	public UICustomButton RewardButton;
	public UICustomButton RefuseQuestButton;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel ProgressLabel;
	public UILabel QuestProgressLabel;
	public UILabel RewardLabel;
	public UILabel TTLLabel;
	public UILabel FocusIndicatorLabel;
	/// <summary>
	/// Layout values set in the inspector; both task setters apply them to DescriptionLabel and
	/// LeftBackgroundPart.
	/// </summary>
	public float yQuestTaskDescriptionLabelPos;
	public int CompletedGlobalTaskDescriptionLabelWidth;
	public int QuestTaskLeftBackgroundPartWidth;
	public int QuestTaskDescriptionLabelWidth;

	/// <summary>
	/// Assigned at runtime by the owning window. The tracking and refusal handlers call into it, so
	/// it must be set before those buttons are used.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public GlobalTasksWindow Owner;

	/// <summary>
	/// At most one of globalTask and questTask is non-null; each task setter nulls the other one.
	/// </summary>
	private GlobalTaskData globalTask;
	private QuestTaskData questTask;

	/// <summary>
	/// Текущее задание для урпавления интерфейсом.
	/// </summary>
	private BaseTaskData curTask;

	/// <summary>
	/// These three flags are computed in the CurrentQuestTask setter and cleared by Reset, so that
	/// Visible can show or hide the optional controls again later.
	/// </summary>
	private bool bAllowQuestFocus;
	private bool bAllowRefuseQuestButton;
	private bool bAllowQuestTrackingButton;
	/// <summary>
	/// Marks the placeholder state from ShowFakeEmptyElement, so that Reset knows it has to hide
	/// the background.
	/// </summary>
	private bool bFakeElement;
	/// <summary>
	/// Captured in Awake and restored when a global task that is not completed is shown.
	/// </summary>
	private int defaultLeftBackgroundPartWidth;
	private int defaultDescriptionLabelWidth;

	/// <summary>
	/// Sets the visibility.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible == value)
			{
				return;
			}
			bVisible = value;

			// bCompleted is false when no task is set, so a row with no task is laid out like an
			// active one.
			bool bCompleted = curTask != null && curTask.State == BaseTaskData.States.COMPLETED;
			bool bGlobalTaskCompleted = globalTask != null && bCompleted;

			this.LeftBackgroundPart.Visible = bVisible;
			this.RightBackgroundPart.Visible = bVisible && questTask == null && !bGlobalTaskCompleted;
			// A negative TimeLimit hides the timer; with no task set, the timer background still
			// follows bVisible.
			this.TimerBackground.Visible = bVisible && !bCompleted && questTask == null && (curTask == null ? true : curTask.TimeLimit >= 0);
			this.CompletionIcon.Visible = bVisible && bGlobalTaskCompleted;
			this.FocusIndicatorIcon.Visible = bVisible && questTask != null && bAllowQuestFocus;
			this.TaskButton.Visible = bVisible;
			this.RefuseQuestButton.Visible = bVisible && bAllowRefuseQuestButton;
			this.TrackingCheckButton.Visible = bVisible && bAllowQuestTrackingButton;
			// UserData is only set by the global task setter, so the reward button reappears only
			// if a reward item was found there.
			this.RewardButton.Visible = bVisible && this.RewardButton.UserData != null && questTask == null && !bGlobalTaskCompleted;
			this.TitleLabel.Visible = bVisible && questTask != null;
			this.DescriptionLabel.Visible = bVisible;
			this.TTLLabel.Visible = bVisible && !bCompleted && questTask == null && (curTask == null ? true : curTask.TimeLimit >= 0);
			this.ProgressLabel.Visible = bVisible && questTask == null && !bGlobalTaskCompleted;
			this.QuestProgressLabel.Visible = bVisible && questTask != null && !questTask.IsProgressHidden && questTask.Type != TaskTypes.LEARN_RECIPE && questTask.Type != TaskTypes.REACH_ZONE && questTask.TargetObjectsCount > 1; // For these task types the progress is represented as a map icon.
			this.RewardLabel.Visible = bVisible && !bCompleted && questTask == null;
			this.FocusIndicatorLabel.Visible = bVisible && questTask != null && bAllowQuestFocus;

			BoxCollider2D bc = BoxCollision;
			bc.enabled = bVisible;

			onVisibilityChange();
		}
	}

	/// <summary>
	/// Сборщик задания
	/// </summary>
	public GlobalTaskData CurrentGlobalTask
	{
		get
		{
			return globalTask;
		}

		set
		{
			// Compares by reference, so assigning the same task object again does nothing. The
			// value is dereferenced right away, so the setter needs a task that is not null.
			if (globalTask != value)
			{
				globalTask = value;
				curTask = value;
				questTask = null;

				bool bCompleted = globalTask.State == BaseTaskData.States.COMPLETED;

				UI.ConfigureTaskButton(TaskButton, globalTask, false);

				RefuseQuestButton.Visible = false;
				TrackingCheckButton.Visible = false;

				TitleLabel.Visible = false;
				DescriptionLabel.text = globalTask.Description;
				// Example: CurrentAmount 3 and TargetObjectsCount 10 give the localized progress
				// word, a newline, then "3 / 10".
				ProgressLabel.text = Locale.Instance.Get("UI/GlobalTasks/Progress") + "\n" + globalTask.CurrentAmount + " / " + globalTask.TargetObjectsCount;

				if (!bCompleted)
				{
					// The reward item is looked up in the shops first and then in the artifact
					// descriptions; if both fail, no icon is set and the button is hidden.
					Item itemToInfo = ShopsManager.S.GetAnyShopItem(globalTask.RewardItemID);

					if (itemToInfo == null)
					{
						itemToInfo = ArtifactsDescriptions.S.GetItemByID(globalTask.RewardItemID);
					}

					if (itemToInfo != null)
					{
						RewardButton.DynamicIcon = itemToInfo.IconName;
					}

					// Examples: Amount 1 with override 0 gives empty text; Amount 3 with override
					// 0 gives "x3"; Amount 1 with override 5 gives "x5"; Amount 5 with override 1
					// gives "x1", because a positive override always wins.
					RewardButton.Text = itemToInfo == null || (itemToInfo.Amount <= 1 && globalTask.RewardItemAmountOverride <= 1) ? string.Empty : "x" + (globalTask.RewardItemAmountOverride > 0 ? globalTask.RewardItemAmountOverride : itemToInfo.Amount);
					// The item is kept on the button for onRewardButtonClick and for the check in
					// Visible.
					RewardButton.UserData = itemToInfo;
					RewardButton.Visible = itemToInfo != null;
				}
				else
				{
					RewardButton.Visible = false;
				}
				ProgressLabel.Visible = !bCompleted;
				QuestProgressLabel.Visible = false;

				RightBackgroundPart.Visible = !bCompleted;
				CompletionIcon.Visible = bCompleted;
				FocusIndicatorIcon.Visible = false;
				FocusIndicatorLabel.Visible = false;

				LeftBackgroundPart.Phase = bCompleted ? (int)BackgroundStates.COMPLETED : (int)BackgroundStates.DEFAULT;
				// A completed global task takes the quest widths; a global task that is not
				// completed returns to the widths captured in Awake.
				LeftBackgroundPart.width = bCompleted ? QuestTaskLeftBackgroundPartWidth : defaultLeftBackgroundPartWidth; // Data for the QUESTS window changes.

				DescriptionLabel.width = bCompleted ? CompletedGlobalTaskDescriptionLabelWidth : defaultDescriptionLabelWidth;
				DescriptionLabel.pivot = UIWidget.Pivot.Left;
				UI.RepositionY(DescriptionLabel, yQuestTaskDescriptionLabelPos);

				Refresh();
			}
		}
	}

	/// <summary>
	/// Составной квест
	/// </summary>
	public QuestTaskData CurrentQuestTask
	{
		get
		{
			return questTask;
		}

		set
		{
			if (questTask != value)
			{
				questTask = value;
				curTask = value;
				globalTask = null;

				UI.ConfigureTaskButton(TaskButton, questTask, false);

				// Abandoning is offered only on secondary maps, and only for quests that are not
				// primary and have CanAbandon set.
				bAllowRefuseQuestButton = Useful.GetCurrentMapType() == MapTypes.SECONDARY && !questTask.IsPrimaryQuest && questTask.CanAbandon;
				bAllowQuestTrackingButton = Useful.GetCurrentMapType() == MapTypes.SECONDARY;
				this.RefuseQuestButton.Visible = bAllowRefuseQuestButton;
				this.TrackingCheckButton.Visible = bAllowQuestTrackingButton;
				if (TrackingCheckButton.Visible)
				{
					// The handler is detached while IsChecked is assigned and attached again
					// afterwards, so it is not active during the programmatic change.
					TrackingCheckButton.onCheckAction = null;
					int trackedQuestID = GameClient.player.PlayerData.SelectedQuestID;
					// The box is checked if this quest is the tracked one, or if nothing is
					// tracked (-1) and this is the primary quest.
					TrackingCheckButton.IsChecked = questTask.ID == trackedQuestID || (trackedQuestID == -1 && questTask.IsPrimaryQuest);
					TrackingCheckButton.onCheckAction = onTrackingCheckButtonCheck;
				}

				TitleLabel.text = string.Empty;
				TitleLabel.Visible = true;

				string descriptionString = questTask.Description;
				if (questTask.HilightedTitle.Length > 0)
				{
					string quest = string.Empty;
					if (questTask.IsPrimaryQuest)
					{
						quest = "UI/Quests/PrimaryQuestPrefix";
					}
					else
					{
						quest = questTask.IsGeneratedQuest ? "UI/Quests/ContractPrefix" : "UI/Quests/SecondaryQuestPrefix";
					}

					// Example: "[tag]Find the ship" becomes "[tag]" + the localized prefix + "
					// find the ship". Everything up to and including the first ']' is kept, and
					// the first letter after it is lowercased.
					int endIndex = descriptionString.IndexOf(']');
					if (endIndex != -1)
					{
						string realString = descriptionString.Substring(endIndex + 1, descriptionString.Length - endIndex - 1);
						realString = realString[0].ToString().ToLower() + realString.Substring(1, realString.Length - 1);
						descriptionString = descriptionString.Substring(0, endIndex + 1) + Locale.Instance.Get(quest) + " " + realString;
					}
				}

				DescriptionLabel.text = descriptionString;
				QuestProgressLabel.Visible = !questTask.IsProgressHidden && questTask.Type != TaskTypes.LEARN_RECIPE && questTask.Type != TaskTypes.REACH_ZONE && questTask.TargetObjectsCount > 1; // For these task types the progress is represented as a map icon.
				if (QuestProgressLabel.Visible)
				{
					QuestProgressLabel.text = Locale.Instance.Get("UI/GlobalTasks/Progress") + " " + questTask.CurrentAmount + " / " + questTask.TargetObjectsCount;
				}

				ProgressLabel.Visible = false;

				RewardButton.Visible = false;

				RightBackgroundPart.Visible = false;
				CompletionIcon.Visible = false;
				bool bFocusOwner = false;
				// The flag is saved so that Visible and onClick can respect it later.
				bAllowQuestFocus = questTask.IsFocusButtonRequired(out bFocusOwner);
				FocusIndicatorIcon.Visible = bAllowQuestFocus;
				FocusIndicatorLabel.Visible = bAllowQuestFocus;

				// Inside the game menu the background shows only completion; elsewhere it shows
				// the kind of quest (primary, contract or secondary).
				BackgroundStates phase = BackgroundStates.DEFAULT;
				if (UIGameMenu.Instance != null)
				{
					phase = questTask.State == BaseTaskData.States.COMPLETED ? BackgroundStates.COMPLETED : BackgroundStates.DEFAULT;
				}
				else
				{
					if (questTask.IsPrimaryQuest)
					{
						phase = BackgroundStates.PRIMARY_QUEST;
					}
					else
					{
						phase = questTask.IsGeneratedQuest ? BackgroundStates.CONTRACT : BackgroundStates.SECONDARY_QUEST;
					}
				}

				LeftBackgroundPart.Phase = (int)phase;
				LeftBackgroundPart.width = QuestTaskLeftBackgroundPartWidth; // Данные для окна квестов отличаются.

				DescriptionLabel.width = QuestTaskDescriptionLabelWidth;
				DescriptionLabel.pivot = UIWidget.Pivot.Left;
				UI.RepositionY(DescriptionLabel, yQuestTaskDescriptionLabelPos);

				Refresh();
			}
		}
	}

	/// <summary>
	/// Покажет элемент-маскировку.
	/// </summary>
	public void ShowFakeEmptyElement()
	{
		// Setting Visible to false hides every control and disables the collider. bVisible is then
		// set directly, so the row reports itself as visible while only the FAKE background is
		// shown.
		this.Visible = false;
		bVisible = true;
		this.LeftBackgroundPart.Phase = (int)BackgroundStates.FAKE;
		this.LeftBackgroundPart.width = QuestTaskLeftBackgroundPartWidth;
		this.LeftBackgroundPart.Visible = true;
		bFakeElement = true;
	}

	/// <summary>
	/// Сбросить состояние.
	/// </summary>
	public void Reset()
	{
		// Only the task references and flags are cleared; the controls keep their state, except
		// the placeholder background, which is hidden.
		globalTask = null;
		questTask = null;
		curTask = null;

		if (bFakeElement)
		{
			bVisible = false;
			this.LeftBackgroundPart.Visible = false;
			bFakeElement = false;
		}
		bAllowQuestFocus = false;
		bAllowRefuseQuestButton = false;
		bAllowQuestTrackingButton = false;
	}

	/// <summary>
	/// Обновить контролы.
	/// </summary>
	public void Refresh()
	{
		// curTask is dereferenced here, so Refresh must be called only after one of the task
		// setters has assigned a task.
		bool bCompleted = curTask.State == BaseTaskData.States.COMPLETED;

		this.RewardLabel.Visible = !bCompleted && questTask == null;
		this.TimerBackground.Visible = !bCompleted && questTask == null && (curTask == null ? true : curTask.TimeLimit >= 0);
		this.TTLLabel.Visible = !bCompleted && questTask == null && (curTask.TimeLimit < 0 ? false : true);
		if (TTLLabel.Visible)
		{
			// Days are folded into hours: a remaining time of 1 day, 2 hours and 5 minutes passes
			// 26 and 5 to UI.ConvertTime.
			TimeSpan ttl = curTask.ExpirationTime - Shared.ServerTime.S.DateTime;
			TTLLabel.text = UI.ConvertTime(ttl.Days * 24 + ttl.Hours) + ":" + UI.ConvertTime(ttl.Minutes);
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		this.RewardLabel.text = Locale.Instance.Get("UI/GlobalTasks/Reward");
		this.TitleLabel.color = UIColors.Instance.QuestTaskTitleColor;

		this.RewardButton.DynamicIconSubFolder = "Items";
		this.RewardButton.onClickAction = onRewardButtonClick;

		this.RefuseQuestButton.Text = Locale.Instance.Get("UI/AbandonOptionalQuest");
		this.RefuseQuestButton.onClickAction = onRefuseQuestButtonClick;

		this.TrackingCheckButton.onCheckAction = onTrackingCheckButtonCheck;

		// These are read before any task setter changes the widths, which gives the default
		// layout.
		defaultLeftBackgroundPartWidth = LeftBackgroundPart.width;
		defaultDescriptionLabelWidth = DescriptionLabel.width;
	}

	public override void onClick()
	{
		// Only left-button clicks are handled.
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		// Focus is only available for a quest task whose setter allowed it.
		if (questTask != null && bAllowQuestFocus)
		{
			UI.ProcessQuestTaskFocus(questTask);
		}
	}

	void onRewardButtonClick(UICustomButton button)
	{
		// UserData holds the Item stored by the global task setter.
		Item dummyItem = (Item)button.UserData;

		UI.ShowItemInformationWindow(dummyItem);
	}

	void onTrackingCheckButtonCheck(UICheckButton button)
	{
		// Tracks the quest, then has the owning window refresh so that the check marks on the
		// other rows update.
		HUD.Instance.TrackQuest(questTask);
		Owner.Refresh();
	}

	void onRefuseQuestButtonClick(UICustomButton button)
	{
		if (questTask == null)
		{
			return;
		}

		UIMessageBoxSettings msgBoxSettings = new UIMessageBoxSettings();
		msgBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
		msgBoxSettings.Message = Locale.Instance.Get("UI/Messages/OptionalQuestRefusalConfirmation");
		msgBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
		msgBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		// The lambda reads questTask when Yes is pressed, not when the box opens, so it abandons
		// whatever quest the row holds at that moment.
		msgBoxSettings.OnRightButtonClick = () => { Owner.AbandonOptionalQuest(questTask); };
		UIMessageBox.Show(msgBoxSettings);
	}
}
