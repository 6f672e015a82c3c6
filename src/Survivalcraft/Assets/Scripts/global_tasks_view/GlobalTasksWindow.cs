/*
 * Shows one window with four switchable pages: global tasks and quest tasks (both drawn in one
 * shared list view), a player statistics table and the log. Awake builds the three lists and
 * subscribes to the player's task-change events. Start applies the static RequestedFilter and adds
 * one check button per page. Changing Filter rebuilds only the page being shown, and task-change
 * events rebuild the task list only while its page is open. Update refreshes the global task rows
 * or the game-time statistic once per real second, and handles the log and tasks hotkeys, which
 * switch pages or close the window. Close hands the static OnClosed callback to UIWindowsManager.
 */
using UnityEngine;

using System

;
using System.Collections.Generic;

public class GlobalTasksWindow : UIWindow
{
	/// <summary>
	/// NONE is the default value of the filter field, so the first assignment in Start counts as a
	/// change unless RequestedFilter is also NONE.
	/// </summary>
	public enum


	Filters


	{
		NONE = 0,
		GLOBAL_TASKS = 1,
		QUEST_TASKS = 2,
		STATISTICS = 3,
		LOG = 4,
	}

    /// <summary>
    /// Static so that the static quest comparator can read the selected quest. It is set in Awake
    /// from GameClient.player and cleared in OnDestroy.
    /// </summary>
    private static Player player = null;
	
	public UIControlsGroup FilterButtonsGroup;
	public UIListView GlobalTasksListView;
	public UIListView StatisticsListView;
	public UIListView LogListView;
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UILabel NoItemsLabel;
	public UILabel NoLogEntriesLabel;
	public GameObject FilterButtonPrefab;
	
	private UIList<UIGlobalTaskItem, GlobalTaskItemsListConfigurator> globalTaskItemsList;
	private UIList<UICharacteristic, StatisticsListConfigurator> statisticsList;
	private UIList<UILogItem, LogEntriesListConfigurator> logList;
	private BoxCollider2D BoxCollision;
	
	private BetterList<UICheckButton> filtersList = new BetterList<UICheckButton>();

	private Filters filter;
	/// <summary>
	/// Scratch lists reused by fillTasksList to sort tasks before they are added, and cleared
	/// before each use.
	/// </summary>
	private BetterList<GlobalTaskData> tempTasksList = new BetterList<GlobalTaskData>();
	private BetterList<QuestTaskData> tempQuestsList = new BetterList<QuestTaskData>();
	/// <summary>
	/// Real time after which Update may refresh the visible page again. The global tasks page and
	/// the statistics page share it.
	/// </summary>
	private float refreshTime;
	/// <summary>
	/// -1 means the hotkeys are not armed yet. Update arms them 0.2 s after the opening animation
	/// stops, and moves this time 0.3 s ahead after each handled key.
	/// </summary>
	private float nextHotKeyTime = -1f;
	/// <summary>
	/// The game-time row created by fillStatisticsList, kept so that Update can rewrite just that
	/// row. It stays null until the statistics page is first filled.
	/// </summary>
	private StatisticsListConfigurator gameTimeConfigurator;
	
	/// <summary>
	/// -1 until the first statistics fill, then cached for the lifetime of this window.
	/// </summary>
	private int FOWDiscoveryPercent = -1;
	
	/// <summary>
	/// Page shown when the window starts; callers set it before opening. Nothing here resets it
	/// afterwards.
	/// </summary>
	public static Filters RequestedFilter = Filters.QUEST_TASKS;
	public static LocationData Location = null;
	/// <summary>
	/// Runs once after closing; Close moves it to UIWindowsManager and clears it.
	/// </summary>
	public static System.Action OnClosed = null;

	private static int[] taskTypePriorities = createTaskTypePriorities();
	
	/// <summary>
	/// Maps each task type, cast to int, to its sort rank, and lower ranks sort first. Types not
	/// listed keep rank 0 and tie with REACH_LOCATION. Every Types value cast to int must be below
	/// 20, or the comparator's indexing throws.
	/// </summary>
	private static int[] createTaskTypePriorities()
	{
		int[] priorities = new int[20];
		priorities[(int)GlobalTaskData.Types.REACH_LOCATION] = 0;
		priorities[(int)GlobalTaskData.Types.FIND_ITEM] = 1;
		priorities[(int)GlobalTaskData.Types.FIND_ITEMS_GROUP] = 2;
		priorities[(int)GlobalTaskData.Types.LEARN_FIRE_RECIPES] = 3;
		priorities[(int)GlobalTaskData.Types.LEARN_WORKBENCH_RECIPES] = 4;
		priorities[(int)GlobalTaskData.Types.LEARN_ANVIL_RECIPES] = 5;
		priorities[(int)GlobalTaskData.Types.CRAFT_ITEM] = 6;
		priorities[(int)GlobalTaskData.Types.CRAFT_CONSTRUCTION] = 7;
		priorities[(int)GlobalTaskData.Types.CRAFT_ITEMS_GROUP] = 8;
		priorities[(int)GlobalTaskData.Types.KILL_ANIMALS] = 9;
		priorities[(int)GlobalTaskData.Types.BUILD_CAMP] = 10;
		priorities[(int)GlobalTaskData.Types.BUILD_FARM] = 11;
		priorities[(int)GlobalTaskData.Types.FIND_HIDDEN_RECIPE] = 12;
		priorities[(int)GlobalTaskData.Types.FIND_SUBMERGED_OBJECT] = 13;
		priorities[(int)GlobalTaskData.Types.FIND_OBJECTS_GROUP] = 14;
		priorities[(int)GlobalTaskData.Types.USE_ITEM] = 15;
		priorities[(int)GlobalTaskData.Types.SURVIVE_IN_WILDERNESS] = 16;

		return priorities;
	}
	
	protected override void Awake()
	{
		base.Awake();

		player = GameClient.player;
		// Resetting the static counter lets the panel workaround in tickAnimation run again for
		// this window.
		animationTickCount = 0;

		HeaderLabel.text = Locale.Instance.Get("UI/Tasks/Header");
		NoItemsLabel.text = Locale.Instance.Get("UI/Tasks/NoQuests");
		NoLogEntriesLabel.text = Locale.Instance.Get("UI/Log/NoEntries");

		globalTaskItemsList = new UIList<UIGlobalTaskItem, GlobalTaskItemsListConfigurator>(GlobalTasksListView);
		statisticsList = new UIList<UICharacteristic, StatisticsListConfigurator>(StatisticsListView);
		logList = new UIList<UILogItem, LogEntriesListConfigurator>(LogListView);

		CloseButton.onClickAction = onCloseButtonClick;
		
		// Paired with the unsubscriptions in OnDestroy; the manager's events would otherwise keep
		// references to this destroyed window.
		player.tasksManager.OnGlobalTasksChanged += onGlobalTasksChanged;
		player.tasksManager.OnQuestTasksChanged += onQuestTasksChanged;

		BoxCollision = GetComponent<BoxCollider2D>();
		// Sizes the collider to the full UI root; onScreenResize repeats this when the screen
		// changes.
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
	}
	
	private void Start()
	{
		// Assigning Filter also fills the chosen page. The buttons are registered afterwards, so
		// each one reads the Filter already set to decide whether it starts checked.
		Filter = RequestedFilter;

		// Survival mode gets no quest button, so in that mode selectFilter(QUEST_TASKS) finds
		// nothing to check.
		if (!GlobalPlayerData.S.IsSurvivalMode())
		{
			registerFilter(Filters.QUEST_TASKS);
		}

		registerFilter(Filters.LOG);
		registerFilter(Filters.GLOBAL_TASKS);
		registerFilter(Filters.STATISTICS);
		FilterButtonsGroup.Reposition();

		UI.ModifyClippingRegionYOffset(GlobalTasksListView, 10f);
		UI.ModifyClippingRegionYOffset(StatisticsListView, 10f);
		UI.ModifyClippingRegionYOffset(LogListView, 10f);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		player.tasksManager.OnGlobalTasksChanged -= onGlobalTasksChanged;
		player.tasksManager.OnQuestTasksChanged -= onQuestTasksChanged;

		player = null;
	}
	
	protected override void Update()
	{
		base.Update();
		if (Filter == Filters.GLOBAL_TASKS)
		{
			// Once per real second, calls Refresh on the currently visible global task rows
			// instead of rebuilding the list.
			if (Time.realtimeSinceStartup >= refreshTime)
			{
				for (int i = 0; i < globalTaskItemsList.VisibleItemsList.size; i++)
				{
					GlobalTaskItemsListConfigurator item = globalTaskItemsList.VisibleItemsList[i];
					item.Refresh();
				}

				refreshTime = Time.realtimeSinceStartup + 1f;	
			}
		}
		else if (Filter == Filters.STATISTICS)
		{
			// Only the game-time row is rewritten, and only after the statistics page has been
			// filled at least once.
			if (gameTimeConfigurator != null && Time.realtimeSinceStartup >= refreshTime)
			{
				gameTimeConfigurator.Value = getGameTime();
				statisticsList.UpdateItem(gameTimeConfigurator);

				refreshTime = Time.realtimeSinceStartup + 1f;
			}
		}

		// Hotkeys are armed only once the window has stopped animating, after a further 0.2 s.
		if (nextHotKeyTime == -1f && !IsAnimating)
		{
			nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
		}

		if (nextHotKeyTime != -1f && IsActive() && Time.realtimeSinceStartup >= nextHotKeyTime)
		{
			// Log key: closes the window when the log page is shown, otherwise switches to it.
			if (Input.GetKey(GlobalPlayerData.S.HotKeySettings.OpenLog.Code))
			{
				if (filter == Filters.LOG)
				{
					onCloseButtonClick(CloseButton);
				}
				else
				{
					selectFilter(Filters.LOG);
				}

				// Input.GetKey stays true while a key is held, so each handled press pushes the
				// next check 0.3 s ahead. Without this, one press would toggle or close again on
				// the following frames.
				nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
			}
			else if (Input.GetKey(GlobalPlayerData.S.HotKeySettings.OpenTasksWindow.Code))
			{
				// Tasks key: closes the window when the quest page is shown. In survival mode it
				// switches between the global tasks page and closing; in other modes it switches
				// to the quest page.
				if (filter == Filters.QUEST_TASKS)
				{
					onCloseButtonClick(CloseButton);
					nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
				}
				else if (GlobalPlayerData.S.IsSurvivalMode())
				{
					if (filter == Filters.GLOBAL_TASKS)
					{
						onCloseButtonClick(CloseButton);
						nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
					}
					else
					{
						selectFilter(Filters.GLOBAL_TASKS);
						nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
					}
				}
				else
				{
					selectFilter(Filters.QUEST_TASKS);
					nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
				}
			}
		}
	}
	
	/// <summary>
	/// Setting the current value does nothing. A new value shows the task list for every page
	/// except STATISTICS and LOG, hides the log's empty label, and refills the shown page. Task
	/// pages are refilled with scrolling reset.
	/// </summary>
	public Filters Filter
	{
		get { return filter; }
		private set
		{
			if (filter != value)
			{
				filter = value;

				globalTaskItemsList.Visible = filter != Filters.STATISTICS && filter != Filters.LOG;
				statisticsList.Visible = filter == Filters.STATISTICS;
				logList.Visible = filter == Filters.LOG;
				NoLogEntriesLabel.Visible = false;

				if (filter == Filters.LOG)
				{
					fillLogList();
				}
				else if (filter == Filters.STATISTICS)
				{
					fillStatisticsList();
				}
				else
				{
					fillTasksList(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Static and reset in Awake. It counts animation ticks so that the workaround below runs once,
	/// on the second tick.
	/// </summary>
	private static int animationTickCount = 0;
	
	protected override void tickAnimation()
	{
		base.tickAnimation();
		
		if (Useful.IsUIPanelsHackRequired())
		{
			// Runs only when Useful.IsUIPanelsHackRequired is true. The first tick only counts;
			// the second switches each list view and each of its controls off and on again; later
			// ticks do nothing.
			switch (animationTickCount)
			{
				case 0:
					++animationTickCount;
					break;
				case 1:
					++animationTickCount;
					
					GlobalTasksListView.CachedGameObject.SetActive(false);
					GlobalTasksListView.CachedGameObject.SetActive(true);
					
					LogListView.CachedGameObject.SetActive(false);
					LogListView.CachedGameObject.SetActive(true);
					
					StatisticsListView.CachedGameObject.SetActive(false);
					StatisticsListView.CachedGameObject.SetActive(true);
					
					for (int i = 0; i < globalTaskItemsList.ControlsList.size; i++)
					{
						UIGlobalTaskItem item = globalTaskItemsList.ControlsList[i];
						item.CachedGameObject.SetActive(false);
						item.CachedGameObject.SetActive(true);
					}
					
					for (int i = 0; i < logList.ControlsList.size; i++)
					{
						UILogItem item = logList.ControlsList[i];
						item.CachedGameObject.SetActive(false);
						item.CachedGameObject.SetActive(true);
					}
					
					for (int i = 0; i < statisticsList.ControlsList.size; i++)
					{
						UICharacteristic item = statisticsList.ControlsList[i];
						item.CachedGameObject.SetActive(false);
						item.CachedGameObject.SetActive(true);
					}
					
					break;
			}
		}	
	}
	
	protected override void onScreenResize()
	{
		// The collider is resized before the base handler runs.
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}
	
	/// <summary>
	/// Creates one filter button under FilterButtonsGroup and tags it with its page in UserData;
	/// selectFilter and onFilterButtonCheck read that tag back. NONE gets no label text.
	/// </summary>
	private void registerFilter(Filters filterType)
	{
		UICheckButton button = UI.AddUIObject<UICheckButton>(FilterButtonsGroup.CachedGameObject, FilterButtonPrefab);
		button.UserData = filterType;
		// The button is checked before onCheckAction is assigned, so marking the current page does
		// not run onFilterButtonCheck.
		button.IsChecked = filterType == Filter;

		switch (filterType)
		{
			case Filters.GLOBAL_TASKS:
				button.Text = Locale.Instance.Get("UI/GlobalTasks/Header");	
				break;
			case Filters.LOG:
				button.Text = Locale.Instance.Get("UI/Log/Header");	
				break;
			case Filters.QUEST_TASKS:
				button.Text = Locale.Instance.Get("UI/QuestTasks/Header");	
				break;
			case Filters.STATISTICS:
				button.Text = Locale.Instance.Get("UI/Statistics/Header");	
				break;
		}
		
		button.onCheckAction = onFilterButtonCheck;
		
		filtersList.Add(button);
	}

	/// <summary>
	/// Only checks the button whose UserData matches and does not set Filter directly. Filter
	/// changes only through onFilterButtonCheck, the check action wired in registerFilter. If no
	/// matching button was registered, nothing happens.
	/// </summary>
	private void selectFilter(Filters filterType)
	{
		for (int i = 0; i < filtersList.size; ++i)
		{
			UICheckButton button = filtersList[i];
			if ((Filters)button.UserData == filterType)
			{
				button.IsChecked = true;
				return;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the task list with the scroll position kept. The statistics and log pages are not
	/// refilled by this call.
	/// </summary>
	public void Refresh()
	{
		fillTasksList();
	}
	
	/// <summary>
	/// Abandons the quest through the tasks manager, tells the HUD when one exists, then rebuilds
	/// the task list with the scroll position kept.
	/// </summary>
	public void AbandonOptionalQuest(QuestTaskData questTask)
	{
		player.tasksManager.AbandonOptionalQuest(questTask);
		
		if (HUD.Instance != null)
		{
			HUD.Instance.OnPlayerAbandonedSecondaryQuestTask(questTask);
		}
		
		fillTasksList();
	}

	/// <summary>
	/// Task-change events rebuild the list only while the matching page is shown; the other page is
	/// rebuilt when it is selected.
	/// </summary>
	private void onGlobalTasksChanged()
	{
		if (Filter == Filters.GLOBAL_TASKS)
		{
			fillTasksList();
		}
	}

	private void onQuestTasksChanged()
	{
		if (Filter == Filters.QUEST_TASKS)
		{
			fillTasksList();
		}
	}
	
	/// <summary>
	/// Rebuilds the shared task list for the current Filter, locked while rows are added. With
	/// bSaveScrolling the scroll position is saved before clearing and restored after filling;
	/// without it scrolling is reset, as on a page switch.
	/// </summary>
	private void fillTasksList(bool bSaveScrolling = true)
	{
		if (bSaveScrolling)
		{
			globalTaskItemsList.SaveScrollingPosition();
		}
		
		globalTaskItemsList.IsLocked = true;
		globalTaskItemsList.Clear();
		
		if (!bSaveScrolling)
		{
			globalTaskItemsList.ResetScrolling();
		}
		
		// Resets every control in ControlsList, not only the visible ones, so no control keeps
		// data from the previous fill.
		for (int i = 0; i < globalTaskItemsList.ControlsList.size; ++i)
		{
			globalTaskItemsList.ControlsList[i].Reset();
		}
		
		switch (Filter)
		{
			case Filters.GLOBAL_TASKS:
			{
				tempTasksList.Clear();
				
				// Completed global tasks are rebuilt from their descriptors by ID, limited to
				// descriptors that support the current game mode. Each is forced to COMPLETED,
				// then the group is sorted and added first.
				foreach (int index in GlobalPlayerData.S.CompletedGlobalTaskIDs)
				{
					GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(index);
					if (descriptor != null && descriptor.SupportedGameModesList.Contains(GlobalPlayerData.S.CurrentGameMode))
					{
						GlobalTaskData data = descriptor.GenerateTask(player);
						data.State = BaseTaskData.States.COMPLETED;
						
						tempTasksList.Add(data);
					}
				}
				
				tempTasksList.Sort(GlobalTasksComparator);
				
				for (int i = 0; i < tempTasksList.size; ++i)
				{
					addListItem(tempTasksList[i]);
				}

				// The manager's unfinished global tasks are sorted separately and appended, so
				// completed tasks stay above them whatever their rank. Example: a completed
				// KILL_ANIMALS task (rank 9) still comes before a pending FIND_ITEM task (rank 1).
				tempTasksList.Clear();
				List <GlobalTaskData> globalTasksList = player.tasksManager.GlobalTasks;
				for (int i = 0;  i < globalTasksList.Count;  ++i)
				{
					GlobalTaskData globalTask = globalTasksList[i];
					if (globalTask.State != BaseTaskData.States.COMPLETED)
					{
						tempTasksList.Add(globalTask);
					}
				}

				tempTasksList.Sort(GlobalTasksComparator);

				for (int i = 0; i < tempTasksList.size; ++i)
				{
					addListItem(tempTasksList[i]);
				}

				break;
			}
			
			case Filters.QUEST_TASKS:
			{
				HashSet<QuestTaskData> allQuestTasks = player.tasksManager.QuestTasks;
				tempQuestsList.Clear();
				// A quest is listed only if it is taken and is either active or completed but not
				// yet delivered.
				foreach (QuestTaskData task in allQuestTasks)
				{
					if ((task.State == BaseTaskData.States.ACTIVE) || 
					    ((task.State == BaseTaskData.States.COMPLETED) && (!task.IsDelivered)))
					{
						if (task.IsTaken)
						{
							tempQuestsList.Add(task);
						}
					}
				}

				// Sorted by determingQuestPriority: the selected quest first, then primary, other
				// and generated quests.
				tempQuestsList.Sort(QuestsComparator);
				for (int i = 0; i < tempQuestsList.Count; ++i)
				{
					addListItem(tempQuestsList[i]);
				}

				break;
			}
		}	
		
		if (bSaveScrolling)
		{
			globalTaskItemsList.RestoreScrollingPosition();
		}
		
		globalTaskItemsList.IsLocked = false;
		
		// The empty label appears only for the quest page; an empty global tasks page shows no
		// label.
		NoItemsLabel.Visible = (Filter == Filters.QUEST_TASKS) && globalTaskItemsList.ItemsCount == 0;
	}
	
	/// <summary>
	/// Always resets scrolling and lists every log entry in PlayerData order. It shows the log's
	/// own empty label and hides the quest one.
	/// </summary>
	private void fillLogList(bool bSaveScrolling = true)
	{
		logList.IsLocked = true;
		logList.Clear();
		logList.ResetScrolling();
		
		for (int i = 0; i < player.PlayerData.LogEntriesList.size; ++i)
		{
			LogEntry entry = player.PlayerData.LogEntriesList[i];
			addLogEntry(entry);
		}

		logList.IsLocked = false;
		
		NoLogEntriesLabel.Visible = logList.ItemsCount == 0;
		NoItemsLabel.Visible = false;
	}
	
	/// <summary>
	/// Rebuilds the statistics table from scratch in a fixed order. Pairs with an empty key and an
	/// empty value add blank separator rows, and some rows depend on the game mode or map.
	/// </summary>
	private void fillStatisticsList()
	{
		statisticsList.IsLocked = true;
		statisticsList.Clear();
		statisticsList.ResetScrolling();
		
		if (FOWDiscoveryPercent == -1)
		{
			FOWDiscoveryPercent = MiniMapWindow.GetFOWDiscoveryPercent();
		}
		
		string skillPointsValue = GlobalPlayerData.S.SkillPoints.ToString();
		
		// Pooled points are appended in brackets: SkillPoints 12 with 3 pooled gives "12 (+3)";
		// with 0 pooled it is just "12".
		if (player.PlayerData.PooledSkillPoints > 0)
		{
			skillPointsValue += " (+" + player.PlayerData.PooledSkillPoints + ")";
		}
		
		addStatistic("UI/Statistics/TotalSkillPoints",  skillPointsValue);
		addStatistic(string.Empty, string.Empty);
		
		// The row is kept so that Update can refresh the game time each second.
		gameTimeConfigurator = addStatistic("UI/Statistics/GameTime", getGameTime());
		addStatistic("UI/Statistics/GameSessions", player.PlayerStatistics.GameSessionsCount.ToString("0"));
		addStatistic("UI/Statistics/FOWDiscoveryPercent", FOWDiscoveryPercent.ToString() + "%");
		addStatistic("UI/Statistics/DistanceTraveled", player.PlayerStatistics.TravelledDistance.ToString("0"));
		// The weight is divided by 1000 and shown with two decimals, so 2500 gives "2.50".
		addStatistic("UI/Statistics/TotalPickedItemsWeight", (player.PlayerStatistics.TotalPickedItemsWeight / 1000f).ToString("0.00"));
				
		addStatistic(string.Empty, string.Empty);

		addStatistic("UI/Statistics/Survial/DaysRecord", player.PlayerStatistics.SurvivedDaysRecord.ToString());
		// Day is reduced by one, so day 1 shows 0.
		addStatistic("UI/Statistics/Survial/Days", (player.PlayerData.Day - 1).ToString());
		// CurrentFullTime is divided by 60, then 24 and StartTime are subtracted and the result is
		// floored. Example: 3000 with StartTime 8 gives 50 - 24 - 8 = 18.
		int hoursAmount = Mathf.FloorToInt(DayController.S.CurrentFullTime / 60f - 24f - DayController.S.StartTime);
		addStatistic("UI/Statistics/Survial/Hours", hoursAmount.ToString());
		addStatistic("UI/Statistics/TotalSleepHours", player.PlayerStatistics.TotalSleepHours.ToString());
		// There is no deaths row in ADVENTURE. Story and tutorial modes read their per-mode
		// counters from GlobalPlayerData; other modes use the player statistics.
		if (GlobalPlayerData.S.CurrentGameMode != GameModes.ADVENTURE)
		{
			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY:
					addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.Story1ModeCurrentDeathsCount.ToString());
					break;
				case GameModes.STORY2:
					addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.Story2ModeCurrentDeathsCount.ToString());
					break;
				case GameModes.TUTORIAL:
					addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.TutorialModeCurrentDeathsCount.ToString());
					break;
				default:
					addStatistic("UI/Statistics/TotalDeathsCount", player.PlayerStatistics.TotalDeathsCount.ToString());
					break;
			}
		}
		addStatistic(string.Empty, string.Empty);

		// Quest counts appear only outside survival mode, and the secondary count is also left out
		// in ADVENTURE. Each shows completed / registered.
		if (!GlobalPlayerData.S.IsSurvivalMode())
		{
			addStatistic("UI/Statistics/CompletedPrimaryTasks", player.PlayerData.GetCompletedQuestTasksCount(true) + " / " + player.PlayerData.GetRegisteredQuestTasks(true));
			if (GlobalPlayerData.S.CurrentGameMode != GameModes.ADVENTURE)
			{
				addStatistic("UI/Statistics/CompletedSecondaryTasks", player.PlayerData.GetCompletedQuestTasksCount(false) + " / " + player.PlayerData.GetRegisteredQuestTasks(false));
			}
		}
		addStatistic("UI/Statistics/CompletedGlobalTasks", GlobalPlayerData.S.GetCompletedGlobalTasksCount(GlobalPlayerData.S.CurrentGameMode)  + " / " + GlobalPlayerData.S.GetRegisteredGlobalTasks(GlobalPlayerData.S.CurrentGameMode));
		// Tutorial mode gets no secret recipe row.
		if (GlobalPlayerData.S.CurrentGameMode != GameModes.TUTORIAL)
		{
			addStatistic("UI/Statistics/SecretRecipesFound", player.PlayerData.GetLearnedRecipesCount() + " / " + RecipesManager.S.GetHiddenRecipesCount());
		}

		int totalBlueprints = BlueprintsManager.S.GetBlueprintsCount(GlobalPlayerData.S.CurrentGameMode);
		// The blueprint row is shown only when the current mode has any blueprints.
		if (totalBlueprints > 0)
		{
			addStatistic("UI/Statistics/AssembledBlueprints", player.PlayerData.GetAssembledBlueprintsCount() + " / " + totalBlueprints);
		}
		addStatistic(string.Empty, string.Empty);

		addStatistic("UI/Statistics/TotalFoundItems", player.PlayerStatistics.TotalFoundItems.ToString());
		addStatistic("UI/Statistics/TotalCraftedItems", player.PlayerStatistics.TotalCraftedItems.ToString());
		addStatistic("UI/Statistics/TotalConstructionsBuilt", player.PlayerStatistics.TotalConstructionsBuilt.ToString());
		addStatistic("UI/Statistics/TotalCollectedPoints", player.PlayerStatistics.TotalCollectedSkillPoints.ToString());
		addStatistic("UI/Statistics/TotalSkillPointsSpent", GlobalPlayerData.S.TotalSkillPointsSpent.ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/ItemsUsed", player.PlayerStatistics.TotalUsedItems.ToString());
		addStatistic("UI/Statistics/ItemsFedToCampfire", player.PlayerStatistics.TotalItemsFedToCampfire.ToString());
		addStatistic("UI/Statistics/ItemsThrownAway", player.PlayerStatistics.TotalThrownAwayItems.ToString());
		addStatistic("UI/Statistics/ThrowableWeaponsUsageCount", player.PlayerStatistics.ThrowableWeaponsUsageCount.ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/TotalMobsKilled", player.PlayerStatistics.TotalMobsKilled.ToString());
		addStatistic("UI/Statistics/ChoppedTrees", player.PlayerStatistics.TotalChoppedTrees.ToString());
		addStatistic("UI/Statistics/CrushedRocks", player.PlayerStatistics.TotalCrushedRocks.ToString());
		addStatistic("UI/Statistics/DestroyedBushes", player.PlayerStatistics.TotalDestroyedBushes.ToString());
		addStatistic("UI/Statistics/DestroyedMushrooms", player.PlayerStatistics.TotalDestroyedMushrooms.ToString());
		addStatistic("UI/Statistics/GrassPicked", player.PlayerStatistics.TotalGrassPicked.ToString());

		// The fish count is shown only on a SECONDARY map.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			addStatistic("UI/Statistics/CaughtFish", player.PlayerStatistics.TotalCaughtFishCount.ToString());
		}
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/TotalBrokenWeapons", player.PlayerStatistics.TotalBrokenWeaponsCount.ToString());
		addStatistic("UI/Statistics/BrokenArmors", player.PlayerStatistics.TotalBrokenArmorsCount.ToString());		
		addStatistic("UI/Statistics/InsanitySeizuresCount", player.PlayerStatistics.TotalInsanitySeizuresCount.ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/BackstabsCount", player.PlayerStatistics.TotalBackstabsCount.ToString());
		addStatistic("UI/Statistics/TotalInflictedDamage", Mathf.RoundToInt(player.PlayerStatistics.TotalInflictedDamage).ToString());
		addStatistic("UI/Statistics/TotalSustainedDamage", Mathf.RoundToInt(player.PlayerStatistics.TotalSustainedDamage).ToString());
		addStatistic(string.Empty, string.Empty);
		addStatistic("UI/Statistics/MaxInflictedDamage", Mathf.RoundToInt(player.PlayerStatistics.MaxInflictedDamage).ToString());
		addStatistic("UI/Statistics/MaxTakenDamage", Mathf.RoundToInt(player.PlayerStatistics.MaxTakenDamage).ToString());
		addStatistic("UI/Statistics/InteractiveObjectHitsCount", player.PlayerStatistics.InteractiveObjectHitsCount.ToString());
		
		statisticsList.IsLocked = false;
		
		NoItemsLabel.Visible = false;
	}
	
	/// <summary>
	/// The task object itself is the row's UniqueID, and Owner is set to this window.
	/// </summary>
	private void addListItem(QuestTaskData questTask)
	{
		GlobalTaskItemsListConfigurator itemConfigurator = new GlobalTaskItemsListConfigurator();
		itemConfigurator.Owner = this;
		itemConfigurator.UniqueID = questTask;
		itemConfigurator.CurrentQuestTask = questTask;
		
		globalTaskItemsList.Add(itemConfigurator);
	}
	
	private void addListItem(GlobalTaskData globalTask)
	{
		GlobalTaskItemsListConfigurator itemConfigurator = new GlobalTaskItemsListConfigurator();
		itemConfigurator.Owner = this;
		itemConfigurator.UniqueID = globalTask;
		itemConfigurator.CurrentGlobalTask = globalTask;
		
		globalTaskItemsList.Add(itemConfigurator);
	}
	
	private void addLogEntry(LogEntry entry)
	{
		LogEntriesListConfigurator itemConfigurator = new LogEntriesListConfigurator();
		itemConfigurator.UniqueID = entry;
		itemConfigurator.Entry = entry;
		
		logList.Add(itemConfigurator);

	}
	
	/// <summary>
	/// The configurator is its own UniqueID, so rows stay distinct even when titles and values
	/// repeat, as the blank separators do. An empty key gives an empty title without a locale
	/// lookup. The row is returned so callers can update it later.
	/// </summary>
	private StatisticsListConfigurator addStatistic(string localizationKey, string value)
	{
		StatisticsListConfigurator itemConfigurator = new StatisticsListConfigurator();
		itemConfigurator.UniqueID = itemConfigurator;
		itemConfigurator.Title = localizationKey.Length > 0 ? Locale.Instance.Get(localizationKey) : string.Empty;
		itemConfigurator.Value = value;
		
		statisticsList.Add(itemConfigurator);
		return itemConfigurator;
	}
	
	/// <summary>
	/// TotalGameTime is read as seconds, and whole days are folded into the hours. Example: 93784 s
	/// is 1 day 2 h 3 min 4 s, giving hours 26, minutes 3 and seconds 4, each passed through
	/// UI.ConvertTime.
	/// </summary>
	private string getGameTime()
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(player.PlayerStatistics.TotalGameTime);
		int hours = timeSpan.Hours + (24 * timeSpan.Days);
		return UI.ConvertTime(hours) + ":" + UI.ConvertTime(timeSpan.Minutes) + ":" + UI.ConvertTime(timeSpan.Seconds);
	}
	
	/// <summary>
	/// Orders global tasks by ascending taskTypePriorities rank. Tasks of equal rank compare as 0,
	/// so their order is left to the sort.
	/// </summary>
	public static int GlobalTasksComparator(GlobalTaskData data, GlobalTaskData anotherData)
	{
		int priority = taskTypePriorities[(int)data.Type];
		int anotherPriority = taskTypePriorities[(int)anotherData.Type];
		if (priority < anotherPriority)
		{
			return -1;
		}
		else
		{
			if (priority > anotherPriority)
			{
				return 1;
			}
		}

		return 0;
	}

	public static int QuestsComparator(QuestTaskData quest, QuestTaskData anotherQuest)
	{
		int priority = determingQuestPriority(quest);
		int anotherPriority = determingQuestPriority(anotherQuest);
		if (priority < anotherPriority)
		{
			return -1;
		}
		else
		{
			if (priority > anotherPriority)
			{
				return 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Ranks are: selected quest 0, primary 1, neither primary nor generated 2, generated 3. The
	/// selected check comes first, so a selected generated quest still ranks 0. It reads the static
	/// player, which is set only while a window exists.
	/// </summary>
	private static int determingQuestPriority(QuestTaskData quest)
	{
		if (quest.ID == player.PlayerData.SelectedQuestID)
		{
			return 0;
		}
		
		if (quest.IsPrimaryQuest)
		{
			return 1;
		}
		
		if (quest.IsGeneratedQuest)
		{
			return 3;
		}
		
		return 2;
	}
	
	/// <summary>
	/// Only a button becoming checked changes the page; unchecks are ignored.
	/// </summary>
	private void onFilterButtonCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			Filter = (Filters)button.UserData;
		}
	}
	
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.TOP);
	}

	/// <summary>
	/// Moves any pending OnClosed callback to UIWindowsManager.OnAnimationsEnd and clears the
	/// static, so the callback is handed over once and not reused by the next window.
	/// </summary>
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
