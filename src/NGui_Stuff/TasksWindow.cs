/*
 * Lists the tasks offered at the location held in the static Location. fillTasksList adds quest
 * tasks taken at this location. If none are taken and no active story task belongs here, it offers
 * every quest task, each checked by addListItem. It then either asks the contract board for more
 * tasks or unlocks the list at once. Update refreshes the visible items once per real-time second.
 * TaskItemsListConfigurator binds a TaskData or a QuestTaskData to a UITaskItem control.
 */
using System;
using UnityEngine;

public class TaskItemsListConfigurator : UIListItemConfigurator<UITaskItem>
{
    public TaskData CurrentTask;
    public QuestTaskData CurrentQuestTask;
    public TasksWindow Owner;

    /// <summary>
    /// Resets the control before binding. When both fields are set, CurrentTask takes precedence.
    /// </summary>
    public override void UpdateData(UITaskItem control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.Owner = Owner;
        control.Reset();

        if (CurrentTask != null)
            control.CurrentTask = CurrentTask;
        else
            control.CurrentQuestTask = CurrentQuestTask;
    }

    /// <summary>
    /// Has an effect only while a control is bound to this configurator.
    /// </summary>
    public void Refresh()
    {
        if (CachedControl != null)
            CachedControl.Refresh();
    }
}

public class TasksWindow : UIWindow
{
    public UIListView TasksListView;

    public UICustomButton CloseButton;

    public UILabel HeaderLabel;

    /// <summary>
    /// Must be set before the window opens; its ID drives every filter below.
    /// </summary>
    public static LocationData Location = null;

    public static Action OnClosed;

    private UIList<UITaskItem, TaskItemsListConfigurator> taskItemsList;
    private BoxCollider2D BoxCollision;
    /// <summary>
    /// Starts at 0, so the first Update refreshes immediately.
    /// </summary>
    private float refreshTime;

    protected override void Awake()
    {
        base.Awake();

        taskItemsList = new UIList<UITaskItem, TaskItemsListConfigurator>(TasksListView);

        CloseButton.onClickAction = onCloseButtonClick;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
    }
    
    void Start()
    {
        HeaderLabel.text = Locale.Instance.Get("UI/Tasks/Header");

        fillTasksList();
    }

    protected override void Update()
    {
        base.Update();

        // Refresh at most once per second of real time, only for the items currently visible.
        if (Time.realtimeSinceStartup >= refreshTime)
        {
            for (int i = 0; i < taskItemsList.VisibleItemsList.size; i++)
            {
                TaskItemsListConfigurator configurator = taskItemsList.VisibleItemsList.buffer[i];
                configurator.Refresh();
            }
            refreshTime = Time.realtimeSinceStartup + 1.0f;
        }
    }

    protected override void onScreenResize()
    {
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        base.onScreenResize();
    }

    public void Refresh ()
    {
        fillTasksList();
    }

    /// <summary>
    /// Ends the locked fill. It is passed to RefreshContractBoard, or called directly when the
    /// board is skipped.
    /// </summary>
    void ContractBoardRefreshCallback ()
    {
        taskItemsList.IsLocked = false;
    }

    private void fillTasksList()
    {
        taskItemsList.IsLocked = true;

        taskItemsList.Clear();

        // Pooled controls are reset as well as the list being cleared.
        for (int i = 0; i < taskItemsList.ControlsList.size; i++)
        {
            taskItemsList.ControlsList.buffer[i].Reset();
        }

        bool taken = false;

        foreach (QuestTaskData questTask in GameClient.player.tasksManager.QuestTasks)
        {
            if (questTask.IsTaken == true && questTask.TakenLocationID == Location.ID)
            {
                addListItem(questTask);
                taken = true;
            }
        }

        bool storyTaken = false;
        for (int i = 0; i < GameClient.player.tasksManager.Tasks.Count; i ++)
        {
            TaskData task = GameClient.player.tasksManager.Tasks[i];
            if (task.State == BaseTaskData.States.ACTIVE && task.LocationID == Location.ID)
            {
                storyTaken = true;
                break;
            }
        }

        // Nothing is taken here and no active story task belongs here, so every quest task is
        // offered; addListItem drops the ones that don't fit this location.
        if (storyTaken == false && taken == false)
        {
            foreach (QuestTaskData questTask in GameClient.player.tasksManager.QuestTasks)
            {
                addListItem(questTask);
            }
        }

        // The contract board is refreshed only when nothing is taken here, and either the tutorial
        // story mode is over or the current game mode has no tutorial quests.
        if (taken == false &&
            ((GlobalPlayerData.S.IsTutorialStoryMode() == true && GameClient.player.PlayerData.IsTutorialOver == true) ||
             QuestTasksSettings.S.GetTutorialQuestsCount(GlobalPlayerData.S.CurrentGameMode) == 0))
            GameClient.player.RefreshContractBoard(Location.ID, addListItem, ContractBoardRefreshCallback);
        else
            ContractBoardRefreshCallback();
    }

    private void addListItem(TaskData task)
    {
        // Only active story tasks are listed.
        if (task.State != BaseTaskData.States.ACTIVE)
            return;

        TaskItemsListConfigurator configurator = new TaskItemsListConfigurator();
        configurator.Owner = this;
        configurator.UniqueID = task;
        configurator.CurrentTask = task;
        taskItemsList.Add(configurator);
    }

    private void addListItem(QuestTaskData questTask)
    {
        // Skips quest tasks that are inactive, taken at another location, or linked to locations
        // that exclude this one. For example, with links {3,5} at location 4 the task is skipped;
        // an empty link list allows any location.
        if (questTask.State != BaseTaskData.States.ACTIVE || (questTask.IsTaken == true && questTask.TakenLocationID != Location.ID) ||
            (questTask.LinkedLocations.Count > 0 && questTask.LinkedLocations.Contains(Location.ID) == false))
            return;

        TaskItemsListConfigurator configurator = new TaskItemsListConfigurator();
        configurator.Owner = this;
        configurator.UniqueID = questTask;
        configurator.CurrentQuestTask = questTask;
        taskItemsList.Add(configurator);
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
