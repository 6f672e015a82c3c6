using System;
using UnityEngine;


/// <summary>
/// Defines a UI task control.
/// </summary>
public class UITaskItem : UIControl
{
	/// <summary>
	/// Background phase used for every quest task instead of the difficulty phase.
	/// </summary>
	private const int QuestBackgroundPhaseIndex = 3;			// The quest background sprite phase index.
	
	public UISprite Background = null;							// Specifies the background sprite.
	public UISprite Gradient = null;							// Specifies the gradient sprite.
	public UISprite ExperienceIcon = null;						// Specifies the experience icon sprite.
	public UISprite SoftCurrcencyIcon = null;					// Specifies the soft currency icon sprite.
	public UILabel DescriptionLabel = null;						// Specifies the description label.
	public UILabel TTLLabel = null;								// Specifies the TTL label.
	public UILabel ExperienceLabel = null;						// Specifies the experience label.
	public UILabel SoftCurrencyLabel = null;					// Specifies the soft currency label.
	public UICustomButton TaskButton = null;					// Specifies the task button.
	public UICustomButton ActionButton = null;					// Specifies the action button.
	public UICustomButton TransitionButton = null;				// Specifies the location transition button.
	public UIControlsGroup SubTasksGroup = null;				// Specifies the controls group that is used to access the sub tasks.
	public GameObject MobKeywordPrefab = null;					// Specifies the mob keyword control prefab.
	public GameObject SubTaskPrefab = null;						// Specifies the sub task control prefab.
	
	private TaskData currentTask = null;											// The current task.
	private QuestTaskData currentQuestTask = null;									// The current quest task.
	
	private bool bShowActionButton = true;											// Determines whether to show the action button.
	private bool bShowTransitionButton = true;										// Determines whether to show the transition button.
	
	/// <summary>
	/// Passed instead of offsetsList while hidden, so the keyword controls are synchronized against
	/// no offsets.
	/// </summary>
	private BetterList<BaseTaskData.OffsetData> emptyOffsetsList = new BetterList<BaseTaskData.OffsetData>();	// The empty offsets list.
	private BetterList<BaseTaskData.OffsetData> offsetsList = new BetterList<BaseTaskData.OffsetData>();		// The offsets list.
	private BetterList<MobInfoControl> keywordControlsList = new BetterList<MobInfoControl>();					// The keyword controls list.
	private BetterList<UISubTaskControl> subTaskskList = new BetterList<UISubTaskControl>();					// The sub task controls list.
	
	
	/// <summary>
	/// Gets or sets the owner.
	/// </summary>
	/// <value>The owner.</value>
	public TasksWindow Owner
	{
		get;
		set;
	}
	
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is visible.
	/// </summary>
	/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
	public override bool Visible
	{
		get
		{
			return bVisible;
		}
		
		set
		{			
			if(bVisible != value)
			{
				bVisible = value;
				
				Background.Visible = bVisible;
				Gradient.Visible = bVisible;
				ExperienceIcon.Visible = bVisible;
				SoftCurrcencyIcon.Visible = bVisible;
				ExperienceLabel.Visible = bVisible;
				SoftCurrencyLabel.Visible = bVisible;
				DescriptionLabel.Visible = bVisible;
				TTLLabel.Visible = bVisible;
				TaskButton.Visible = bVisible;
				// The action and transition buttons also need the flags computed in Refresh.
				ActionButton.Visible = bVisible && bShowActionButton;
				TransitionButton.Visible = bVisible && bShowTransitionButton;
				
				for(int i = 0; i < subTaskskList.size; i++)
				{
					subTaskskList.buffer[i].Visible = bVisible;
				}
				
				BoxCollider2D boxCollider = BoxCollision;
				boxCollider.enabled = bVisible;		
				
				// Example: a panel depth of 2 and a label depth of 5 give 2006, which places
				// keyword controls just above the label within that panel. When hidden or without
				// an Owner, the depth is 0.
				int baseDepth = (value && Owner != null) ? (Owner.TasksListView.Panel.depth * 1000 + DescriptionLabel.depth + 1) : 0;
				
				// Select the keyword offsets to synchronize.
				BetterList<BaseTaskData.OffsetData> offsets = bVisible ? offsetsList : emptyOffsetsList;
				// A local is needed because the list is passed by ref.
				UI.SynchronizeKeywordCollisions(CachedGameObject, MobKeywordPrefab, baseDepth, ref offsets, ref keywordControlsList);
				
				onVisibilityChange();
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the current task.
	/// </summary>
	/// <value>The current task.</value>
	public TaskData CurrentTask
	{
		get
		{
			return currentTask;
		}
		
		set
		{
			if(currentTask != value)
			{
				currentTask = value;
				
				// Configure the task button.
				UI.ConfigureTaskButton(TaskButton, currentTask, false);
				
				// The value and Owner must be non-null because both are dereferenced.
				// currentQuestTask is not cleared here, and Refresh prefers currentTask when it is
				// set.
				Background.Phase = currentTask.GetDifficultyPhase();
				
				UI.SetTaskGradientColor(currentTask, Gradient);
				
				int baseDepth = (Owner.TasksListView.Panel.depth * 1000 + DescriptionLabel.depth + 1);
				
				// GetEnhancedDescription fills offsetsList, so it must run before the keyword
				// collisions are synchronized.
				DescriptionLabel.text = currentTask.GetEnhancedDescription(DescriptionLabel, ref offsetsList);
				
				UI.SynchronizeKeywordCollisions(CachedGameObject, MobKeywordPrefab, baseDepth, ref offsetsList, ref keywordControlsList);
				
				ExperienceLabel.text = currentTask.BaseExperienceReward.ToString();
				SoftCurrencyLabel.text = currentTask.BaseGoldReward.ToString();
				
				Refresh();
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the current quest task.
	/// </summary>
	/// <value>The current quest task.</value>
	public QuestTaskData CurrentQuestTask
	{
		get
		{
			return currentQuestTask;
		}
		
		set
		{
			if(currentQuestTask != value)
			{
				currentQuestTask = value;
				
				// Configure the task button.
				UI.ConfigureTaskButton(TaskButton, currentQuestTask, false);
				
				Background.Phase = QuestBackgroundPhaseIndex;
				
				UI.SetTaskGradientColor(currentQuestTask, Gradient);
				
				int baseDepth = (Owner.TasksListView.Panel.depth * 1000 + DescriptionLabel.depth + 1);
				
				DescriptionLabel.text = currentQuestTask.GetEnhancedDescription(DescriptionLabel, TasksWindow.Location.ID, ref offsetsList);
				
				UI.SynchronizeKeywordCollisions(CachedGameObject, MobKeywordPrefab, baseDepth, ref offsetsList, ref keywordControlsList);
				
				ExperienceLabel.text = currentQuestTask.ExperienceReward.ToString();
				SoftCurrencyLabel.text = currentQuestTask.MonetaryReward.ToString();

				// Quest tasks show no TTL.
				TTLLabel.text = string.Empty;
				
				Refresh();
			}
		}
	}

	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		// Clears the fields only, without touching the UI, so reassigning the same task afterwards
		// passes the change check and redraws.
		currentTask = null;
		currentQuestTask = null;
	}
	
	
	/// <summary>
	/// Refreshs this instance.
	/// </summary>
	public void Refresh()
	{				
		// Check if the task or quest task was taken.
		bool bTaken = currentTask != null ? GameClient.player.tasksManager.Tasks.Contains(currentTask) : currentQuestTask.IsTaken;

		// At least one of the two tasks must be set, because currentQuestTask is dereferenced when
		// currentTask is null.
		if(currentTask != null)
		{
			// A taken task shows the time left until expiration by server time. An untaken task
			// shows its full limit, for example a TimeLimit of 90 shows 01:30:00. A negative limit
			// hides the label.
			TimeSpan expirationInterval = bTaken
				? currentTask.ExpirationTime - Shared.ServerTime.S.DateTime
					: TimeSpan.FromMinutes(currentTask.TimeLimit);
			
			TTLLabel.text = currentTask.TimeLimit >= 0 ? UI.ConvertTime(expirationInterval.Hours) + ":" +
					UI.ConvertTime(expirationInterval.Minutes) + ":" + UI.ConvertTime(expirationInterval.Seconds) : string.Empty;
			
			// An untaken task can be accepted only when no FIND_ITEM or KILL_MOB task exists in
			// this location.
			bShowActionButton = bTaken || (GameClient.player.tasksManager.GetTasksCount(TaskTypes.FIND_ITEM, TasksWindow.Location.ID) == 0
			                           	  && GameClient.player.tasksManager.GetTasksCount(TaskTypes.KILL_MOB, TasksWindow.Location.ID) == 0);

			// Only active tasks may be closed.
			bShowTransitionButton = bTaken && (currentTask.State == BaseTaskData.States.ACTIVE);
		}
		else
		{
			// Check if the task is taken.
			if(bTaken)
			{
				// A taken quest always offers revocation.
				bShowActionButton = true;
			}
			else
			{
				// Initialize with true.
				bShowActionButton = true;
				
				// Iterate through the quest tasks.
				foreach(QuestTaskData questTask in GameClient.player.tasksManager.QuestTasks)
				{
					// Check if the current quest task was taken in the current location.
					if(questTask.IsTaken && questTask.TakenLocationID == TasksWindow.Location.ID)
					{
						// Only one quest may be taken per location, so accepting is hidden once
						// another quest is taken here.
						bShowActionButton = false;
						break;
					}
				}
			}
			
			// Only active tasks may be closed.
			bShowTransitionButton = bTaken && (currentQuestTask.State == BaseTaskData.States.ACTIVE);
		}
		
		ActionButton.Visible = bShowActionButton;
		if(ActionButton.Visible)
		{
			// The same button revokes a taken task and accepts an untaken one.
			ActionButton.Text = Locale.Instance.Get(bTaken ? "UI/Tasks/RevokeTask" : "UI/Tasks/AcceptTask");
		}
		
		TransitionButton.Visible = bShowTransitionButton;
		
		for(int i = 0; i < subTaskskList.size; i++)
		{
			UISubTaskControl subTask = subTaskskList.buffer[i];
			// Sub task controls are filled in order. Extra controls get null, which hides their
			// icons, and quest tasks show none.
			subTask.SubTask = (currentTask != null && i < currentTask.SubTasks.Count) ? currentTask.SubTasks[i] : null;
		}
	}
	
	
	// Awake this instance.
	protected override void Awake()
	{	
		// Localize the transition button.
		TransitionButton.Text = Locale.Instance.Get("UI/Tasks/LocationTransition");
		
		ActionButton.onClickAction = onActionButtonClick;
		TransitionButton.onClickAction = onTransitionButtonClick;
		
		// Exactly four sub task controls are created, so sub tasks beyond the fourth are not
		// shown.
		for(int i = 0; i < 4; i++)
		{
			UISubTaskControl subTask = UI.AddUIObject<UISubTaskControl>(SubTasksGroup.CachedGameObject, SubTaskPrefab);
			subTask.Icon.Visible = false;
			
			subTaskskList.Add(subTask);
		}
		
		SubTasksGroup.Reposition(true);
	}
	
	
	// On the action button click.
	private void onActionButtonClick(UICustomButton button)
	{
		// Check if the task was taken.
		bool bTaken = currentTask != null ? GameClient.player.tasksManager.Tasks.Contains(currentTask) : currentQuestTask.IsTaken;
			
		if(bTaken)
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.YES_NO;
			
			settings.Message = Locale.Instance.Get(currentTask != null ? "UI/Tasks/TaskRevokeConfirmation" : 
			                                       "UI/Tasks/QuestTaskRevokeConfirmation"); 
			
			settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
			settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
			
			// "Yes" is the right button, so the confirmation runs on the right click.
			settings.OnRightButtonClick = delegate()
			{
				if(currentTask != null)
				{
					GameClient.player.RevokeTask(currentTask);
				}
				else
				{
					GameClient.player.RevokeQuestTask(currentQuestTask);
				}
				
				// The handler is set before closing the window, so the locations refresh runs
				// after the fade animation.
				UIWindowsManager.OnAnimationsEnd = delegate()
				{
					BaseModeController.Instance.RefreshLocations();
				};
				
				UIWindowsManager.CloseWindow(Owner, UIWindow.AnimationTypes.FADE_AND_SCALE, false);
			};
			
			UIMessageBox.Show(settings);
		}
		else
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.YES_NO;
			settings.Message = Locale.Instance.Get(currentTask != null ? "UI/Tasks/GotoZoneProposal" : 
			                                       "UI/Tasks/QuestTaskGotoZoneProposal"); 
			
			settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
			settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
			
			settings.OnRightButtonClick = delegate()
			{
				if(currentTask != null)
				{
					GameClient.player.TakeTask(currentTask.ServerID);
				}
				else
				{
					// The spawners and outburst are updated after the quest is taken. The outburst
					// controller may be absent in a scene.
					GameClient.player.TakeQuestTask(currentQuestTask, TasksWindow.Location.ID);
                    
                    MasterSpawner.S.UpdateSpawnersQuest();

                    if(OutburstController.S != null)
                    {
                        OutburstController.S.QuestTaken();
                    }
				}
				
				// Closes the window without animation and loads the scene right away, instead of
				// waiting for an animation.
				UIWindowsManager.CloseWindow(Owner, UIWindow.AnimationTypes.NONE, false);
				GameClient.S.LoadScene(TasksWindow.Location.SceneName, false);
			};
			
			UIMessageBox.Show(settings);	
		}	
	}
	
	
	// On the transition button click.
	private void onTransitionButtonClick(UICustomButton button)
	{
		// The handler must be set before CloseWindow so the scene loads after the fade ends.
		UIWindowsManager.OnAnimationsEnd = delegate()
		{
			GameClient.S.LoadScene(TasksWindow.Location.SceneName, false);
		};
		UIWindowsManager.CloseWindow(Owner, UIWindow.AnimationTypes.FADE_AND_SCALE, false);
	}
}
