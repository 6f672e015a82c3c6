/*
 * Runs a timed quick-time event overlay in one of three modes: plain button mashing, button
 * mashing with a randomly placed button, or swipes in a random direction. AddToScene stores the
 * mode statically and creates the prefab, and Awake reads goals, failure limits and durations from
 * GameSettings, rescaling them to a linked recipe's craft time when one is set. LateUpdate
 * advances a timed state machine through setState, while global UI click, drag and press events
 * count successes and failures. Static callbacks report each action and the final result, and
 * OnDestroy clears them together with the instance and recipe.
 */
using UnityEngine;
using System;


public class QTEController : CachedMonoBehaviour
{
	/// <summary>
	/// Singleton instance.
	/// </summary>
	public static QTEController Instance { get; private set; }

	/// <summary>
	/// When set, Awake shows the crafted item's name and rescales the goal to the craft time, and
	/// LateUpdate shows crafting progress; OnDestroy resets it to null.
	/// </summary>
	public static RecipeData			LinkedRecipe		= null;

	public UILabel						Label				= null;
	public UILabel						CraftedItemLabel	= null;
	public UILabel						ProgressLabel		= null;

	public UICustomButton				ActionButton		= null;

	public UICustomButton				QTECancelButton		= null;
	public UICustomProgressBar			ProgressBar			= null;
	public UISprite						Shadow				= null;
	public UILabel						ProgressBarLabel	= null;

	/// <summary>
	/// Area in which ADVANCED_BUTTON_MASHING places the action button; half the button's collider
	/// size is kept from each edge.
	/// </summary>
	public Rect							ButtonMashingArea;

	private BoxCollider2D 				BoxCollision		= null;

	private QTEController.QTEStates		state				= QTEController.QTEStates.INITIAL_DELAY;
	private QTEController.QTESwipesDirections	swipeDirection	= QTESwipesDirections.LEFT;


	/// <summary>
	/// Drag distance along the requested swipe direction in logical units; it is reset on every
	/// state change and on each new press.
	/// </summary>
	private float			cumulativeDragDelta;

	/// <summary>
	/// Time.time at which LateUpdate moves on from the current state.
	/// </summary>
	private float			nextQTEStateChangeTime;

	private float			QTEActivePhaseDuration;
	private float			QTEDelayDuration;
	private int				actionsCountGoal;
	private int				failedActionsLimit;
	private int				failedActionsCount			= 0;
	private int				successfulActionsCount		= 0;
	/// <summary>
	/// Set once an action has been counted, so further clicks or drags in the same cycle are
	/// ignored; only the end of a DELAY state clears it.
	/// </summary>
	private bool			bActionProcessed			= false;


	/// <summary>
	/// OnQTEEnd fires once with the result before the object is destroyed; all three are nulled in
	/// OnDestroy, so subscribers must register again for each QTE.
	/// </summary>
	public static Action OnSuccessfullAction			= null;
	public static Action OnFailedAction					= null;
	public static Action<QTEController.QTEResult> OnQTEEnd	= null;



	public enum				QTEResult						{
	SUCCESS,
	FAILURE,
	CANCELLED
}
enum					QTEStates						{
	INITIAL_DELAY,
	ACTIVE_PHASE,
	DELAY,
	ANIMATIONS_SYNCH,
	THE_END
}
enum					QTESwipesDirections				{
	LEFT,
	RIGHT,
	TOP,
	BOTTOM
}

/// <summary>
/// Stored statically by AddToScene so that Awake and the event handlers can read it.
/// </summary>
private static QTEModes Mode;

	public static void	AddToScene()
	{
		// An even or odd roll over 0..99 gives a 50/50 choice between advanced button mashing and
		// swipes; plain BUTTON_MASHING is reached only through the overload.
		QTEModes	mode	= (UnityEngine.Random.Range(0,100) % 2 == 0) ? QTEModes.ADVANCED_BUTTON_MASHING : QTEModes.SWIPE_GESTURES;
		AddToScene(mode);
	}

	public static void	AddToScene(QTEModes mode)
	{
		QTEController.Mode = mode;
		
		// Mode is assigned first so it is in place when Awake reads it.
		Instance = UI.AddUIObject<QTEController>(UICamera.list[0].CachedGameObject, "UI/Global/QTEController");
	}


	/// <summary>
	/// Setter only; each time the controls are shown, a new random button position or swipe
	/// direction is rolled, while hiding just hides them.
	/// </summary>
	private bool	AreQTEControlsVisible
	{
		set
		{
			switch (QTEController.Mode) {
				case QTEModes.ADVANCED_BUTTON_MASHING:
					this.ActionButton.Visible = value;
					if (this.ActionButton.Visible) {
						// Example: area x 0, width 400 and a 100-wide collider give x between 50
						// and 350, so the centred button stays fully inside the area.
						float	minX	= ButtonMashingArea.x + ActionButton.BoxCollision.size.x / 2f;
						float	maxX	= ButtonMashingArea.x + ButtonMashingArea.width - ActionButton.BoxCollision.size.x / 2f;
						float	minY	= ButtonMashingArea.y + ActionButton.BoxCollision.size.y / 2f;
						float	maxY	= ButtonMashingArea.y + ButtonMashingArea.height - ActionButton.BoxCollision.size.y / 2f;
						
						float	xPos	= UnityEngine.Random.Range(minX, maxX);
						float	yPos	= UnityEngine.Random.Range(minY, maxY);
						UI.RepositionXY(ActionButton, xPos, yPos);
					}
					break;

				case QTEModes.BUTTON_MASHING:
					this.ActionButton.Visible = value;
					break;

				case QTEModes.SWIPE_GESTURES:
					Label.Visible = value;
					if (value) {
						// The integer Random.Range excludes its maximum, giving 0..3, one value
						// for each of the four directions.
						this.swipeDirection = (QTEController.QTESwipesDirections)UnityEngine.Random.Range(0, 4);
						string	swipeDirectionStr = this.swipeDirection.ToString().ToLower();
						// Capitalises the enum name, so LEFT becomes "Left" and the key becomes
						// "UI/QTEMessages/LeftSwipe".
						swipeDirectionStr = swipeDirectionStr[0].ToString().ToUpper() + swipeDirectionStr.Substring(1, swipeDirectionStr.Length - 1);
						Label.text = Locale.Instance.Get("UI/QTEMessages/" + swipeDirectionStr + "Swipe");
					}
					break;
			}
		}
	}


	void	Awake()
	{
		// The shadow and this object's collider are sized to the whole active UI area.
		this.Shadow.width	= UIRoot.Root.activeWidth;
		this.Shadow.height	= UIRoot.Root.activeHeight;
		
		BoxCollision	= this.GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, this.Shadow.width, this.Shadow.height);
		
		this.Label.Visible = false;

		ActionButton.Visible	= false;

		this.Label.text	= string.Empty;
		
		this.ActionButton.onClickAction		= this.onActionButtonClick;
		
		if (QTEController.LinkedRecipe != null) {
			Item	recipeResultingItem	= ShopsManager.S.GetAnyShopItem(QTEController.LinkedRecipe.ResultingItemID);
			this.CraftedItemLabel.text = string.Format(Locale.Instance.Get("UI/Craft/CraftedItem"), recipeResultingItem.Title);
		}
		else {
			this.CraftedItemLabel.text = string.Empty;
		}

		this.ProgressLabel.text				= string.Empty;
		this.QTECancelButton.Text		= Locale.Instance.Get("UI/QTE/CancelCraft");
		this.QTECancelButton.onClickAction		= this.onQTECancelButtonClick;

		this.ProgressBar.SetProgress(0f, 0f, 1f, false);

		float	initialDelay	= 0f;
		switch (QTEController.Mode) {
			case QTEModes.ADVANCED_BUTTON_MASHING:
				this.actionsCountGoal	= GameSettings.S.QTEAdvancedButtonMashingGoal;
				this.failedActionsLimit	= GameSettings.S.QTEAdvancedButtonMashingFailuresLimit;
				initialDelay			= GameSettings.S.QTEAdvancedButtonMashingInitialDelay;
				QTEActivePhaseDuration	= GameSettings.S.QTEAdvancedButtonMashingButtonVisibilityTime;
				QTEDelayDuration		= GameSettings.S.QTEAdvancedButtonMashingDelay;
				break;
			case QTEModes.BUTTON_MASHING:
				this.actionsCountGoal	= GameSettings.S.QTEButtonMashingGoal;
				this.failedActionsLimit	= GameSettings.S.QTEButtonMashingFailuresLimit;
				initialDelay			= GameSettings.S.QTEButtonMashingInitialDelay;
				QTEActivePhaseDuration	= GameSettings.S.QTEButtonMashingButtonVisibilityTime;
				QTEDelayDuration		= GameSettings.S.QTEButtonMashingDelay;
				break;
			case QTEModes.SWIPE_GESTURES:
				this.actionsCountGoal	= GameSettings.S.QTESwipeGesturesGoal;
				this.failedActionsLimit	= GameSettings.S.QTESwipeGesturesFailuresLimit;
				initialDelay			= GameSettings.S.QTESwipeGesturesInitialDelay;
				QTEActivePhaseDuration	= GameSettings.S.QTESwipeGesturesSwipeTimeLimit;
				QTEDelayDuration		= GameSettings.S.QTESwipeGesturesDelay;
				break;
		}

		nextQTEStateChangeTime	= Time.time + initialDelay;


		/// Control the QTE success chance by the amount of totaly allowed actions ///
		if (QTEController.LinkedRecipe != null) {
			// The ratio is kept so the rescaled failure limit stays proportional to the rescaled
			// goal.
			float	failuresToActionsRatio		= (float)this.failedActionsLimit / (float)this.actionsCountGoal;
			float	timeForActionsExecution		= QTEController.LinkedRecipe.GetActualCraftTime(1f) - initialDelay;
			// Half as many actions as full active-plus-delay cycles fit in the craft time.
			// Example: 20s craft, 2s initial delay, 1s active and 0.5s delay give 18 / 1.5 * 0.5 =
			// 6 actions; a 10-goal, 3-failure setting (ratio 0.3) then gives round(1.8) = 2
			// failures.
			int		adjustedActionsCountGoal	= Mathf.RoundToInt(timeForActionsExecution / (QTEActivePhaseDuration + QTEDelayDuration) * 0.5f);
			// Both values stay at least 1, even when the craft time is shorter than the initial
			// delay.
			this.actionsCountGoal	= System.Math.Max(1, adjustedActionsCountGoal);
			this.failedActionsLimit	= System.Math.Max(1, Mathf.RoundToInt((float)this.actionsCountGoal * failuresToActionsRatio));
		}

		// bind to global UI events
		UICamera.RegisterGlobalEventCallback(this.onGlobalEvent);
		// Both registrations are undone in OnDestroy.
		UICamera.onScreenResize	+= this.onScreenResize;
	}

	void	OnDestroy()
	{
		UICamera.RemoveGlobalEventCallback(this.onGlobalEvent);
		UICamera.onScreenResize	-= this.onScreenResize;
		
		// Each new QTE therefore starts without the previous one's subscribers or recipe.
		OnSuccessfullAction			= null;
		OnFailedAction				= null;
		OnQTEEnd					= null;

		LinkedRecipe				= null;
		Instance					= null;
	}

	void	LateUpdate()
	{
		if (LinkedRecipe != null) {
			float	craftTimeDelta	= 1f;
			float	craftTime	= GameClient.player.GetCraftTime(LinkedRecipe, out craftTimeDelta);
			// Example: GetCraftTime returning 5 against a full craft time of 20 gives 0.75, shown
			// as 75%.
			float	progressValue	= Mathf.Clamp01(1f - craftTime / LinkedRecipe.GetActualCraftTime(craftTimeDelta));
			this.ProgressBar.SetProgress(progressValue, 0f, 1f, false);
			this.ProgressBarLabel.text	= Mathf.RoundToInt(progressValue * 100f) + "%";
		}
		
		this.ProgressLabel.text	= Locale.Instance.Get("UI/QTE/Disclaimer") + " "
								+ this.successfulActionsCount + " / " + this.actionsCountGoal
								+ " (" + Locale.Instance.Get("UI/QTE/Failures") + " " + this.failedActionsCount + " / " + this.failedActionsLimit + ")";

		if (this.state != QTEStates.THE_END && Time.time >= this.nextQTEStateChangeTime) {
			switch (this.state) {
			case QTEStates.ACTIVE_PHASE:
				// In button modes an active phase that times out unanswered always counts as a
				// failure; in swipe mode it fails only if the drag fell short of the swipe length,
				// otherwise it moves to DELAY.
				if (this.bActionProcessed == false) {
					if (QTEController.Mode == QTEModes.BUTTON_MASHING
						|| QTEController.Mode == QTEModes.ADVANCED_BUTTON_MASHING
						|| (QTEController.Mode == QTEModes.SWIPE_GESTURES && this.cumulativeDragDelta < GameSettings.S.QTESwipeGesturesSwipeLength)) {
						this.onFailedAction();
					}
					else {
						this.setState(QTEStates.DELAY);
					}
				}
				else {
					this.setState(QTEStates.DELAY);
				}
				break;
			// ANIMATIONS_SYNCH gets a deadline of the current time, so it passes on to DELAY on
			// the next LateUpdate.
			case QTEStates.ANIMATIONS_SYNCH:
				this.setState(QTEStates.DELAY);
				break;
			case QTEStates.DELAY:
				this.setState(QTEStates.ACTIVE_PHASE);
				break;
			case QTEStates.INITIAL_DELAY:
				this.setState(QTEStates.ACTIVE_PHASE);
				break;
			}
		}
	}

	private void	setState(QTEStates newState)
	{
		// The new state must be stored before onStateFinish, which reads it to set visibility and
		// the next deadline.
		QTEController.QTEStates	previousState	= this.state;
		this.state									= newState;
		this.onStateFinish(previousState);
	}

	private void	onStateFinish(QTEStates finishedState)
	{
		// Controls show only when an active phase starts after INITIAL_DELAY or DELAY; any other
		// transition, for example ACTIVE_PHASE to ANIMATIONS_SYNCH, hides them.
		this.AreQTEControlsVisible	= (this.state != QTEStates.THE_END
										&& (finishedState == QTEStates.INITIAL_DELAY || finishedState == QTEStates.DELAY));
		
		switch (this.state) {
			case QTEStates.ACTIVE_PHASE:
				this.nextQTEStateChangeTime	= Time.time + this.QTEActivePhaseDuration;
				break;
			case QTEStates.ANIMATIONS_SYNCH:
				this.nextQTEStateChangeTime	= Time.time;
				break;
			case QTEStates.DELAY:
				this.nextQTEStateChangeTime	= Time.time + this.QTEDelayDuration;
				break;
			case QTEStates.THE_END:
				// Destroying runs OnDestroy, which clears the callbacks, so OnQTEEnd has to be
				// invoked before switching to THE_END, as both action handlers do.
				Destroy(this.CachedGameObject);
				break;
		}
		
		cumulativeDragDelta	= 0f;

		// Reset only after a DELAY, so an action counted during an active phase keeps blocking
		// input through ANIMATIONS_SYNCH and DELAY until the next phase.
		if (finishedState == QTEStates.DELAY) {
			this.bActionProcessed	= false;
		}
	}

	private void	onFailedAction()
	{
		if (this.bActionProcessed) {
			return;
		}

		++this.failedActionsCount;

		// Example: with a limit of 2, the second failure ends the QTE with FAILURE instead of
		// calling OnFailedAction.
		if (this.failedActionsCount >= this.failedActionsLimit) {
			if (OnQTEEnd != null)	OnQTEEnd(QTEResult.FAILURE);
			this.setState(QTEStates.THE_END);
		}
		else {
			if (OnFailedAction != null)	OnFailedAction();
			this.setState(QTEStates.ANIMATIONS_SYNCH);
		}
		// The setState calls above never finish a DELAY state, so this flag stays set until the
		// next DELAY ends.
		this.bActionProcessed	= true;
	}
	
	private void	onSuccessfulAction()
	{
		if (this.bActionProcessed) {
			return;
		}

		++this.successfulActionsCount;

		if (this.successfulActionsCount >= this.actionsCountGoal) {
			if (OnQTEEnd != null)	OnQTEEnd(QTEResult.SUCCESS);
			this.setState(QTEStates.THE_END);
		}
		else {
			if (OnSuccessfullAction != null)	OnSuccessfullAction();
			this.setState(QTEStates.ANIMATIONS_SYNCH);
		}
		this.bActionProcessed	= true;
	}

	private void	onActionButtonClick(UICustomButton button)
	{
		this.onSuccessfulAction();
	}

	private void	onQTECancelButtonClick(UICustomButton button)
	{
		// Cancelling skips setState and destroys the object directly after reporting CANCELLED.
		if (OnQTEEnd != null)	OnQTEEnd(QTEResult.CANCELLED);
		Destroy(this.CachedGameObject);
	}
	
	private void	onDrag(Vector2 delta)
	{
		// Only drags made with the primary mouse button or touch count.
		if (UICamera.currentKey != KeyCode.Mouse0)	return;
		
		float	cumulativeDelta	= 0f;
		// Projects the drag onto the requested direction, so movement the opposite way subtracts;
		// dividing by LogicalMultiplier puts it in the units of QTESwipeGesturesSwipeLength.
		switch (this.swipeDirection) {
			case QTESwipesDirections.LEFT:
				cumulativeDelta	= -delta.x / UIRoot.LogicalMultiplier;
				break;
			case QTESwipesDirections.RIGHT:
				cumulativeDelta	= delta.x / UIRoot.LogicalMultiplier;
				break;
			case QTESwipesDirections.TOP:
				cumulativeDelta	= delta.y / UIRoot.LogicalMultiplier;
				break;
			case QTESwipesDirections.BOTTOM:
				cumulativeDelta	= -delta.y / UIRoot.LogicalMultiplier;
				break;
		}
		
		this.cumulativeDragDelta	+= cumulativeDelta;
		
		// Once the threshold is reached the success is counted, and onSuccessfulAction's guard
		// ignores any later drag in that phase.
		if (this.cumulativeDragDelta >= GameSettings.S.QTESwipeGesturesSwipeLength) {
			this.onSuccessfulAction();
		}
	}

	private void	onScreenResize()
	{
		// Keeps the shadow and collider matching the new active UI size.
		this.Shadow.width	= UIRoot.Root.activeWidth;
		this.Shadow.height	= UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(BoxCollision, this.Shadow.width, this.Shadow.height);
		UI.ForceUpdateBoxColliders(CachedGameObject);
	}

	private void	onGlobalEvent(UICamera.UIEventType eventType, GameObject go, System.Object data)
	{
		if (UICamera.currentKey != KeyCode.Mouse0)	return;
		if (this.state == QTEStates.THE_END)	return;
		
		switch (QTEController.Mode) {
			case QTEModes.BUTTON_MASHING:
			case QTEModes.ADVANCED_BUTTON_MASHING:
				// In button modes, a click on any object other than the action or cancel button
				// during an unanswered active phase counts as a miss.
				if (eventType == UICamera.UIEventType.ON_CLICK
					&& go != Instance.ActionButton.CachedGameObject
					&& go != Instance.QTECancelButton.CachedGameObject
					&& Instance.bActionProcessed == false
					&& Instance.state == QTEStates.ACTIVE_PHASE) {
					this.onFailedAction();
				}
				break;
				
			case QTEModes.SWIPE_GESTURES:
				if (eventType == UICamera.UIEventType.ON_DRAG) {
					if (Instance.state == QTEStates.ACTIVE_PHASE) {
						this.onDrag((Vector2)data);
					}
				}
				else if (eventType == UICamera.UIEventType.ON_PRESS) {
					// A press starts a fresh swipe; releasing before the swipe length is reached
					// during an unanswered active phase counts as a failure.
					bool pressed	= (bool)data;
					if (pressed) {
						Instance.cumulativeDragDelta	= 0f;
					}
					else if (Instance.bActionProcessed == false && Instance.state == QTEStates.ACTIVE_PHASE) {
						if (Instance.cumulativeDragDelta < GameSettings.S.QTESwipeGesturesSwipeLength) {
							this.onFailedAction();
						}
					}
				}
				break;
		}
	}
}
