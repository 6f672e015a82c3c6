/*
 * Shows one location with the task it offers and a button that opens the tasks window for it.
 * Assigning a different location runs Refresh. Refresh picks a task, configures the action button,
 * and shows the progress counter and moves the button to match.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILocationButton : UICustomButton
{
	public UILabel			TitleLabel;
	public UILabel			ProgressLabel;
	public UISprite			ProgressBackground;
	public UICustomButton	ActionButton;
	public float			ActionButtonNoTaksModeYPos;

	private LocationData	currentLocation;
	private float			defaultActionButtonNoTaksModeYPos;

	public override bool Visible
	{
		get { return base.Visible; }
		set
		{
			if (base.Visible != value)
			{
				base.Visible = value;

				TitleLabel.Visible			= value;
				ProgressLabel.Visible		= value;
				ProgressBackground.Visible	= value;
				ActionButton.Visible		= value;

				onVisibilityChange();
			}
		}
	}

	public LocationData CurrentLocation
	{
		get { return currentLocation; }
		set 
		{ 
			// Refreshes only when a different object is assigned; call Refresh directly after the
			// task state changes.
			if (currentLocation != value)
			{
				currentLocation = value;
				Refresh();
			}
		}
	}

	public void Refresh()
	{
		// sprawdzamy czy bierzemy dla tej lokacji zadanie
		// NOTE: wazniejsze sa te zadania biezace, pozniej zadania na jakikolwiek obiekt
		BaseTaskData selectedTask = null;
		foreach (QuestTaskData task in GameClient.player.tasksManager.QuestTasks)
		{
			if (task.IsTaken && task.TakenLocationID == currentLocation.ID)
			{
				selectedTask = task;
				break;
			}
		}

		// With no taken quest task here, falls back to the first KILL_MOB task for the location,
		// then to FIND_ITEM if the first lookup leaves the list empty.
		if (selectedTask == null)
		{
			List<TaskData> freeTasks = new List<TaskData>(1);
			GameClient.player.tasksManager.GetTasks(TaskTypes.KILL_MOB, currentLocation.ID, ref freeTasks);

			if (freeTasks.Count == 0)
			{
				GameClient.player.tasksManager.GetTasks(TaskTypes.FIND_ITEM, currentLocation.ID, ref freeTasks);
			}
			
			selectedTask = (freeTasks.Count > 0) ? freeTasks[0] : null;
		}

		UI.ConfigureTaskButton(ActionButton, selectedTask, true);
		TitleLabel.text				= currentLocation.Title;
		ProgressLabel.Visible		= selectedTask != null && selectedTask.Type != TaskTypes.REACH_ZONE;
		ProgressBackground.Visible	= selectedTask != null && selectedTask.Type != TaskTypes.REACH_ZONE;

		// With progress shown the button returns to the Y recorded in Awake; otherwise it goes to
		// the inspector's ActionButtonNoTaksModeYPos.
		UI.RepositionY(ActionButton, (ProgressLabel.Visible) ? defaultActionButtonNoTaksModeYPos : ActionButtonNoTaksModeYPos, true);

		if (selectedTask != null) ProgressBackground.Phase = selectedTask.GetDifficultyPhase();

		if (ProgressLabel.Visible)
		{
			ProgressLabel.text = selectedTask.CurrentAmount + "/" + selectedTask.TargetObjectsCount;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Records the button's layout Y as the with-progress position that Refresh uses.
		defaultActionButtonNoTaksModeYPos = ActionButton.CachedTransform.localPosition.y;
		ActionButton.onClickAction = onActionButtonClick;
	}

	private void onActionButtonClick(UICustomButton button)
	{
		// The location is passed to the window through this static property, so it is set before
		// the window opens.
		TasksWindow.Location = CurrentLocation;
		UIWindowsManager.OpenWindow<TasksWindow>();
	}
}
