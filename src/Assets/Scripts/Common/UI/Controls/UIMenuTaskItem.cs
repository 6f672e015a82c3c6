/*
 * Displays one menu entry that can show a global task, a quest task, an adventure or an adventure
 * requirement. Each of the four setters fills the widgets for its source and clears the other
 * three fields, so at most one source is active; curTask mirrors whichever task kind is set. The
 * Visible setter recomputes completion and progress visibility from the active source.
 * ShowFakeEmptyElement and Reset together manage a placeholder that shows only its background.
 */
using UnityEngine;

public class UIMenuTaskItem : UIControl
{
	/// <summary>
	/// These values are written into Background.Phase, so their order picks the background phase:
	/// 0, 1 and 2.
	/// </summary>
	private enum BackgroundStates
	{
		DEFAULT,
		COMPLETED,
		FAKE,
	}

	public UISprite			Background;
	public UISprite			Overlay;
	public UISprite			CompletionIcon;
	public UITexture		TaskTexture;
	public UICustomButton	TaskButton;
	public UILabel			TitleLabel;
	public UILabel			ProgressLabel;

	private GlobalTaskData	globalTask;
	private QuestTaskData	questTask;
	private BaseTaskData	curTask;
	private MapDescription	adventure;
	private AdventureRequirement adventureRequirement;

	/// <summary>
	/// Set by ShowFakeEmptyElement so that Reset knows to hide the placeholder background.
	/// </summary>
	private bool			bFakeElement = false;

	private Color			defaultTitleColor = Color.white;

	protected override void Awake()
	{
		base.Awake();
		defaultTitleColor = TitleLabel.color;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (TaskTexture != null) UITexturesManager.Unload(TaskTexture);
	}

	public override bool Visible
	{
		get { return bVisible; }
		set
		{
			if (bVisible != value)
			{
				bVisible = value;

				// Completion comes from the adventure's completed flag, else the requirement's
				// IsMet, else whether the current task is COMPLETED.
				bool	completionVisible = (curTask != null && curTask.State == BaseTaskData.States.COMPLETED);
				if (adventure != null)
				{
					completionVisible = GlobalPlayerData.S.IsAdventureCompleted(adventure.ID);
				}
				else if (adventureRequirement != null)
				{
					completionVisible = adventureRequirement.IsMet;
				}

				Background.Visible		= bVisible;
				if (CompletionIcon != null) CompletionIcon.Visible	= (bVisible && completionVisible);
				if (Overlay != null) Overlay.Visible	= bVisible;
				// TaskButton takes precedence; TaskTexture is used only when no button is
				// assigned, and neither shows for an adventure.
				if (TaskButton != null) TaskButton.Visible	= (bVisible && adventure == null);
				else if (TaskTexture != null) TaskTexture.Visible	= (bVisible && adventure == null);
				TitleLabel.Visible		= bVisible;
				// Progress shows only when no requirement is set and the item is not completed. A
				// quest task must also not be hidden, not be LEARN_RECIPE or REACH_ZONE, and have
				// more than one target object; with no quest task the last clause passes.
				ProgressLabel.Visible	= (bVisible) && 
					(adventureRequirement == null) &&
					!completionVisible && 
					(questTask == null || 
					(!questTask.IsProgressHidden && questTask.Type != TaskTypes.LEARN_RECIPE && questTask.Type != TaskTypes.REACH_ZONE && questTask.TargetObjectsCount > 1));

				// For an adventure the label holds the difficulty, so it shows whenever the item
				// does.
				if (adventure != null && bVisible)
				{
					ProgressLabel.Visible = true;
				}

				BoxCollider2D bc		= BoxCollision;
				bc.enabled				= bVisible;

				onVisibilityChange();
			}
		}
	}

	public GlobalTaskData CurrentGlobalTask
	{
		get { return globalTask; }
		set 
		{ 
			// Applies only on change; the new value is dereferenced below, so it must not be null.
			if (globalTask != value)
			{
				globalTask				= value;
				curTask					= value;
				questTask				= null;
				adventure				= null;
				adventureRequirement	= null;

				bool	taskCompleted	= (globalTask.State == BaseTaskData.States.COMPLETED);

				if (TaskButton != null) 
				{
					UI.ConfigureTaskButton(TaskButton, globalTask);
					TaskButton.Visible	= true;
				}

				TitleLabel.text			= globalTask.Description;
				TitleLabel.color		= defaultTitleColor;
				TitleLabel.Visible		= true;

				// The global progress text puts the count on its own line, for example
				// "<Progress>\n3 / 10".
				ProgressLabel.text		= Locale.Instance.Get("UI/GlobalTasks/Progress") + "\n" + globalTask.CurrentAmount + " / " + globalTask.TargetObjectsCount;
				ProgressLabel.Visible	= !taskCompleted;

				if (CompletionIcon != null) CompletionIcon.Visible	= taskCompleted;

				Background.Phase		= (int)(taskCompleted ? BackgroundStates.COMPLETED : BackgroundStates.DEFAULT);
			}
		}
	}

	public QuestTaskData CurrentQuestTask
	{
		get { return questTask; }
		set 
		{ 
			if (questTask != value)
			{
				questTask				= value;
				curTask					= value;
				globalTask				= null;
				adventure				= null;
				adventureRequirement	= null;

				bool	taskCompleted	= (questTask.State == BaseTaskData.States.COMPLETED);

				if (TaskButton != null) 
				{
					UI.ConfigureTaskButton(TaskButton, questTask);
					TaskButton.Visible	= true;
				}
				else if (TaskTexture != null)
				{
					string	prefix		= string.Empty;
					string	postfix		= string.Empty;
					string	folder		= UI.GetTaskIcon(questTask.Type, questTask.TargetID, out prefix, out postfix);
					UI.LoadDynamicTexture(TaskTexture, "/" + prefix + "/" + folder);
					TaskTexture.Visible = true;
				}

				TitleLabel.text			= questTask.Title;
				TitleLabel.color		= defaultTitleColor;
				TitleLabel.Visible		= true;
				// Same progress rule as Visible: a non-hidden FIND_ITEM task with 2 of 5 collected
				// shows "<Progress> 2 / 5", while a task with a single target hides the label.
				ProgressLabel.Visible	= !taskCompleted && !questTask.IsProgressHidden && questTask.Type != TaskTypes.LEARN_RECIPE && questTask.Type != TaskTypes.REACH_ZONE && questTask.TargetObjectsCount > 1;
				if (ProgressLabel.Visible)
				{
					ProgressLabel.text	= Locale.Instance.Get("UI/GlobalTasks/Progress") + " " + questTask.CurrentAmount + " / " + questTask.TargetObjectsCount;
				}

				if (CompletionIcon != null) CompletionIcon.Visible	= taskCompleted;

				Background.Phase		= (int)(taskCompleted ? BackgroundStates.COMPLETED : BackgroundStates.DEFAULT);
			}
		}
	}

	public MapDescription CurrentAdventure
	{
		get { return adventure; }
		set 
		{ 
			if (adventure != value)
			{
				adventure				= value;
				curTask					= null;
				globalTask				= null;
				questTask				= null;
				adventureRequirement	= null;

				// Adventure completion is read from global player data, not from a task state.
				bool	completed		= GlobalPlayerData.S.IsAdventureCompleted(adventure.ID);

				if (TaskButton != null) 
				{
					TaskButton.Visible	= false;
				}

				string adventureLabel	= MapIdentifiers.S.GetValue(adventure.ID);
				TitleLabel.text			= Locale.Instance.Get("Adventures/" + adventureLabel + "/Title");
				TitleLabel.color		= defaultTitleColor;
				TitleLabel.Visible		= true;

				// Here the progress label shows the localized difficulty name instead of a count.
				ProgressLabel.text		= Locale.Instance.Get("Adventues/Difficulty/" + adventure.Difficulty);
				ProgressLabel.Visible	= true;

				if (CompletionIcon != null) CompletionIcon.Visible	= completed;

				Background.Phase		= (int)(completed ? BackgroundStates.COMPLETED : BackgroundStates.DEFAULT);
			}
		}
	}

	public AdventureRequirement CurrentAdventureRequirement
	{
		get { return adventureRequirement; }
		set
		{
			if (adventureRequirement != value)
			{
				adventureRequirement	= value;
				curTask					= null;
				globalTask				= null;
				questTask				= null;
				adventure				= null;

				bool	ready			= adventureRequirement.IsMet;

				if (TaskButton != null) 
				{
					// NOTE: podmiana zadania na zdobywanie itemu bo to nie zadanie w istocie
					UITexture	prevTexture	= TaskButton.GetTexture(0);
					// Layer 0's texture is released and replaced by the "dummy" sprite, while
					// layer 1 gets the quest icon.
					UITexture	nextTexture	= TaskButton.GetTexture(1);

					UITexturesManager.Unload(prevTexture);
					UI.LoadDynamicTexture(nextTexture, "/Info/QuestIcon");
					TaskButton.SetSpritesForLayer(0, "dummy");

					TaskButton.Visible	= true;
				}

				TitleLabel.text			= adventureRequirement.Title;

				// An unmet requirement is shown with a red title.
				TitleLabel.color		= ready ? defaultTitleColor : Color.red;

				TitleLabel.Visible		= true;
				ProgressLabel.Visible	= false;
				
				if (CompletionIcon != null) CompletionIcon.Visible	= ready;

				Background.Phase		= (int)(ready ? BackgroundStates.COMPLETED : BackgroundStates.DEFAULT);
			}
		}
	}

	/// <summary>
	/// Hides every widget through Visible, then sets bVisible back to true without the setter, so
	/// only the background shows, in the FAKE phase. Because bVisible is now true, a later Visible
	/// = true does nothing until Reset clears it.
	/// </summary>
	public void ShowFakeEmptyElement()
	{
		Visible				= false;
		bVisible			= true;
		Background.Phase	= (int)BackgroundStates.FAKE;
		Background.Visible	= true;

		bFakeElement		= true;
	}

	/// <summary>
	/// Clears all data sources; the widgets of a normal item keep their last content until a setter
	/// or Visible updates them.
	/// </summary>
	public void Reset()
	{
		globalTask			= null;
		questTask			= null;
		curTask				= null;
		adventure			= null;
		adventureRequirement= null;

		// jezeli to fejkowy element, to ukrywamy obiekt. naponizej tlo w reakcji na metody Visible jest ukrywane
		if (bFakeElement)
		{
			bVisible			= false;
			Background.Visible	= false;
			bFakeElement		= false;
		}
	}
}
