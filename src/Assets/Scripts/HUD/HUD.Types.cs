using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Class for game UI controlling.
/// </summary>
public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	/// <summary>
	/// Represents universal map data for time-dependent 3D-labels.
	/// </summary>
	public class UITargetData
	{
		/// <summary>
		/// 3D-label host object.
		/// </summary>
		public IUITarget Target;

		/// <summary>
		/// Label vanishing time. Set zero value to abort vanishing for showing label infinitely.
		/// </summary>
		public float VanishingTime;
	}

	/// <summary>
	/// Represents possible states for virus grade label phases.
	/// </summary>
	enum VirusGradeStates
	{
		/// <summary>
		/// Default phase.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Virus is activated, contamination happens.
		/// </summary>
		CONTAMINATION
	}

	/// <summary>
	/// Represents possible states of night mode mobs indicator.
	/// </summary>
	enum RangedMobIndicatorStates
	{
		/// <summary>
		/// Default phase.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Indicator is visible.
		/// </summary>
		VISIBLE
	}

	/// <summary>
	/// Represents possible states for fuel add button in Campire window.
	/// </summary>
	public enum CampfireFuelButtonStates
	{
		/// <summary>
		/// Default button state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Ingredients have been added, they may be cancelled.
		/// </summary>
		INGREDIENTS_ADDED,

		/// <summary>
		/// No ingredients were added in previous taps.
		/// </summary>
		NO_INGREDIENTS,

		/// <summary>
		/// Some ingredients are already added, adding may be continued.
		/// </summary>
		INGREDIENTS_CAN_BE_ADDED
	}

	/// <summary>
	/// Represents possible types for 3D-buttons on game scene.
	/// </summary>
	public enum ThreeDimensionalButtonTypes
	{
		/// <summary>
		/// Default type.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Should be activated for opening recipe in craft mode.
		/// </summary>
		CRAFT,

		/// <summary>
		/// Should be always on top of game view.
		/// </summary>
		TOP_MOST,

		/// <summary>
		/// Should be activated to add weapon to inventory.
		/// </summary>
		PICKUP,

		/// <summary>
		/// Should be activated to interact with special scene object. Visibility will be changed via common routine.
		/// </summary>
		INTERACTION
	}

	/// <summary>
	/// Represents possible states for night message.
	/// </summary>
	enum NightMessageStates
	{
		/// <summary>
		/// Default state.
		/// </summary>
		NONE,

		/// <summary>
		/// Lovely text message is visible.
		/// </summary>
		VISIBLE,

		/// <summary>
		/// Lovely text message is hidden.
		/// </summary>
		HIDDEN
	}

	/// <summary>
	/// Represents possible corner modes for nigth mode message.
	/// </summary>
	enum NightMessageModes
	{
		/// <summary>
		/// Inactive.
		/// </summary>
		NONE,

		/// <summary>
		/// Campfire mode.
		/// </summary>
		CAMPFIRE,

		/// <summary>
		/// Virus growing mode.
		/// </summary>
		OUTBURST
	}

	/// <summary>
	/// Represents data about text messages, which should be shown later.
	/// </summary>
	public struct MessageData
	{
		public MessageData(object MessageSource, float MessageDuration = 0f, bool bAlreadyLocalized = false)
		{
			this.MessageSource = MessageSource;
			this.MessageDuration = MessageDuration;
			this.bAlreadyLocalized = bAlreadyLocalized;
		}

		/// <summary>
		/// Should be string or Locale object. Other values are prohibited (default behaviour is the same as ToString()).
		/// </summary>
		public object MessageSource;

		/// <summary>
		/// Any value lower or equal zero will be interpreted as default value. Negative value will be converted to zero.
		/// </summary>
		public float MessageDuration;

		/// <summary>
		/// Tells whether message was already localized.
		/// </summary>
		public bool bAlreadyLocalized;
	}
	
	/// <summary>
	/// Represents possible night arrow phases.
	/// </summary>
	enum NightArrowPhases
	{
		/// <summary>
		/// Default phase.
		/// </summary>
		CONSTRUCTION = 0,

		/// <summary>
		/// Placeholder phase.
		/// </summary>
		PLACEHOLDER
	}

	/// <summary>
	/// Represents possible crosshair types.
	/// </summary>
	public enum CrosshairTypes
	{
		/// <summary>
		/// By default player may hit mob and change it's state.
		/// </summary>
		DEFAULT,

		/// <summary>
		/// Player will never hit mob since it is out of range.
		/// </summary>
		OUT_OF_RANGE,

		/// <summary>
		/// There is a mob that may be attacked.
		/// </summary>
		AUTO_AIM
	}

	/// <summary>
	/// Represents possible progress view states.
	/// </summary>
	enum WeaponProgressBarStates
	{
		/// <summary>
		/// Current weapon is in normal conditions.
		/// </summary>
		DEFAULT,

		/// <summary>
		/// Shows that current weapon is going to be broken.
		/// </summary>
		BROKEN
	}

	/// <summary>
	/// Represents possible states of weapon selector window.
	/// </summary>
	enum WeaponSelectorPhases
	{
		/// <summary>
		/// Default state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Current weapon may be changed.
		/// </summary>
		WITHOUT_ARROW
	}

	/// <summary>
	/// Represents possible states of throwable selector window.
	/// </summary>
	enum ThrowableSelectorPhases
	{
		/// <summary>
		/// Default state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Current throwable may be changed.
		/// </summary>
		WITH_ARROW
	}

	/// <summary>
	/// Represents possible states of weapon button.
	/// </summary>
	enum WeaponButtonPhases
	{
		/// <summary>
		/// Default state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Weapon is equipped.
		/// </summary>
		EQUIPPED
	}

	/// <summary>
	/// Represents possible quest selector window phases.
	/// </summary>
	enum QuestSelectorPhases
	{
		/// <summary>
		/// Default state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Some other quests may be activated.
		/// </summary>
		WITH_ARROW
	}

	/// <summary>
	/// Represents possible states of any throwable or weapon slot button.
	/// </summary>
	enum SlotButtonPhases
	{
		/// <summary>
		/// Default state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Current selector button has no item.
		/// </summary>
		EMPTY
	}

	/// <summary>
	/// Represents possible states of health icon.
	/// </summary>
	enum HealthIconStates
	{
		/// <summary>
		/// Default state.
		/// </summary>
		DEFAULT = 0,

		/// <summary>
		/// Player is virus.
		/// </summary>
		VIRUS
	}

	/// <summary>
	/// Represents possible corner popup message animation behaviors.
	/// </summary>
	public enum PopupMessageAnimationTypes
	{
		/// <summary>
		/// Message will be moved from middle of HUD above.
		/// </summary>
		FROM_CENTER_TO_TOP = 0,

		/// <summary>
		/// Wrench button will bounce a few times when message is appearing.
		/// </summary>
		FROM_CENTER_TO_INVENTORY,

		/// <summary>
		/// User icon button will bounce a few times when message is appearing.
		/// </summary>
		FROM_CENTER_TO_CHARACTERISTICS,

		/// <summary>
		/// Pause button will bounce a few times when message is appearing.
		/// </summary>
		FROM_CENTER_TO_MENU,

		/// <summary>
		/// Equipped weapon selector button will bounce a few times when message is appearing.
		/// </summary>
		FROM_CENTER_TO_WEAPON_SELECTOR,

		/// <summary>
		/// Idle blueprint will bounce a few times when message is appearing.
		/// </summary>
		FROM_CENTER_TO_PLACEHOLDER_MENU,

		/// <summary>
		/// Knowledge button will bounce a few times when message is appearing.
		/// </summary>
		LEARNED_RECIPE
	}

	/// <summary>
	/// Represents data, that define progress which is changing step by step from 0 to 1.
	/// </summary>
	public struct ProgressData
	{
		/// <summary>
		/// How many progress was completed (from 0 to 1).
		/// </summary>
		public float ProgressFactor;

		/// <summary>
		/// String to be shown by taking into account progress factor value.
		/// </summary>
		public string ProgressString;
	}

	/// <summary>
	/// Should return progress widget state.
	/// </summary>
	/// <returns>Progress data.</returns>
	public delegate ProgressData ProgressDataRequestDelegate();

	/// <summary>
	/// Defines method that should return real time.
	/// </summary>
	/// <returns>Current time in game.</returns>
	public delegate float TimeRequestDelegate();

	/// <summary>
	/// Describes how any popup label should be shown considering time.
	/// </summary>
	internal struct PopupMessageData
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		/// <param name="animationType">Animation type.</param>
		/// <param name="popupLabel">Message label.</param>
		/// <param name="animationDuration">Animation time in seconds.</param>
		public PopupMessageData(PopupMessageAnimationTypes animationType, UIPopupLabel popupLabel, float animationDuration)
		{
			this.AnimationType = animationType;
			this.PopupLabel = popupLabel;
			this.factorInterpolator = new CustomInterpolator(animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU ? UIAnimationCurves.Instance.HUDConstructionPopupMessageCurve : UIAnimationCurves.Instance.HUDPopupMessageCurve, false);
			this.factorInterpolator.Duration = animationDuration;
			this.factorInterpolator.Start();
			this.ActivationTime = Time.time;
		}

		/// <summary>
		/// Popup label type. See <see cref="PopupMessageAnimationTypes"/> for details.
		/// </summary>
		public PopupMessageAnimationTypes AnimationType;

		/// <summary>
		/// Popup label object.
		/// </summary>
		public UIPopupLabel PopupLabel;

		/// <summary>
		/// Animation control object.
		/// </summary>
		public CustomInterpolator factorInterpolator;

		/// <summary>
		/// Time when message was shown.
		/// </summary>
		public float ActivationTime;
	}

	/// <summary>
	/// Delayed popup data.
	/// </summary>
	internal struct DelayedPopupMessageData
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		public DelayedPopupMessageData(
			PopupMessageAnimationTypes AnimationType,
			string message,
			string iconFolder,
			string iconName,
			string backgroundSpriteName,
			string overlaySpriteName,
			UIPopupLabel.IconAlignTypes alignType,
			float TTL,
			Color color,
			float activationTime)
		{
			this.animationType = AnimationType;
			this.message = message;
			this.iconFolder = iconFolder;
			this.iconName = iconName;
			this.backgroundSpriteName = backgroundSpriteName;
			this.overlaySpriteName = overlaySpriteName;
			this.AlignType = alignType;
			this.TTL = TTL;
			this.color = color;
			this.activationTime = activationTime;
		}

		/// <summary>
		/// Delayed popup message animation type.
		/// </summary>
		public PopupMessageAnimationTypes animationType;

		/// <summary>
		/// Delayed popup message localized message.
		/// </summary>
		public string message;

		/// <summary>
		/// Delayed popup message icon folder.
		/// </summary>
		public string iconFolder;

		/// <summary>
		/// Delayed popup message icon name.
		/// </summary>
		public string iconName;

		/// <summary>
		/// Delayed popup message background sprite name.
		/// </summary>
		public string backgroundSpriteName;

		/// <summary>
		/// Delayed popup message overlay sprite name.
		/// </summary>
		public string overlaySpriteName;

		/// <summary>
		/// Delayed popup message icon align type.
		/// </summary>
		public UIPopupLabel.IconAlignTypes AlignType;

		/// <summary>
		/// Delayed popup message time in seconds.
		/// </summary>
		public float TTL;

		/// <summary>
		/// Delayed popup message color.
		/// </summary>
		public Color color;

		/// <summary>
		/// Time when message should be shown.
		/// </summary>
		public float activationTime;
	}

	/// <summary>
	/// Delayed label data.
	/// </summary>
	internal struct Delayed3DLabel
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		public Delayed3DLabel(Vector3 hostPosition, float hostHeight, string text, Color color, float activationTime, bool bTopMost)
		{
			this.hostPosition = hostPosition;
			this.hostHeight = hostHeight;
			this.text = text;
			this.color = color;
			this.activationTime = activationTime;
			this.bTopMost = bTopMost;
		}

		/// <summary>
		/// It's position.
		/// </summary>
		public Vector3 hostPosition;

		/// <summary>
		/// Host height for attaching label.
		/// </summary>
		public float hostHeight;

		/// <summary>
		/// Label plain text.
		/// </summary>
		public string text;

		/// <summary>
		/// Label color.
		/// </summary>
		public Color color;

		/// <summary>
		/// Time when label should be shown.
		/// </summary>
		public float activationTime;

		/// <summary>
		/// If true, label should be added to top-most container.
		/// </summary>
		public bool bTopMost;
	}

	/// <summary>
	/// Represents data for ranged mobs control UI widgets.
	/// </summary>
	internal struct RangedMobData
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		public RangedMobData(UISprite indicator, Transform mob)
		{
			this.Indicator = indicator;
			this.Mob = mob;

			// Autosetup
			this.Interpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDRangedMobIndicatorFadeCurve, true);
			this.Interpolator.Duration = GameSettings.S.HUDRangedMobIndicatorFadeDuration; 
			this.Interpolator.Start();
		}

		/// <summary>
		/// Ranged mob shadow indicator.
		/// </summary>
		public UISprite Indicator;

		/// <summary>
		/// Ranged mob itself.
		/// </summary>
		public Transform Mob;

		/// <summary>
		/// Fader.
		/// </summary>
		public CustomInterpolator Interpolator;
	}

	/// <summary>
	/// Represents quest text message info.
	/// </summary>
	internal struct QuestMessageData
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		public QuestMessageData(string message, bool bUseInfoBox)
		{
			Message = message;
			this.bUseInfoBox = bUseInfoBox;
		}

		/// <summary>
		/// Message to be shown.
		/// </summary>
		public string Message;

		/// <summary>
		/// Tell whether message should be shown in info box, otherwise it will be shown in chronology window.
		/// </summary>
		public bool bUseInfoBox;
	}

	/// <summary>
	/// Describes data about item that should be added on specified recipe.
	/// </summary>
	public struct IngredientData
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		/// <param name="itemID">Ingredient ID.</param>
		/// <param name="recipe">Construction recipe.</param>
		public IngredientData(int itemID, RecipeData recipe)
		{
			ItemID = itemID;
			Recipe = recipe;
		}

		/// <summary>
		/// ItemID to be added.
		/// </summary>
		public int ItemID;

		/// <summary>
		/// Construction recipe.
		/// </summary>
		public RecipeData Recipe;
	}

	/// <summary>
	/// Represents data about nearest construction.
	/// </summary>
	internal struct NearestConstructionData
	{
		/// <summary>
		/// Initializes instance with specified data.
		/// </summary>
		/// <param name="squareDistance">Square distance between player and nearest construction.</param>
		/// <param name="type">Recipe type.</param>
		public NearestConstructionData(float squareDistance, RecipeData.Types type)
		{
			SquareDistance = squareDistance;
			Type = type;
		}

		/// <summary>
		/// Distance between player and nearest construction.
		/// </summary>
		public float SquareDistance;

		/// <summary>
		/// Recipe type.
		/// </summary>
		public RecipeData.Types Type;
	}

	/// <summary>
	/// Represents data of hint object.
	/// </summary>
	internal struct NightMessageObject
	{
		public NightMessageObject(BlueprintData blueprint)
		{
			this.blueprint = blueprint;
			this.item = null;
			this.quest = null;
			this.secondaryQuestDescriptor = null;
		}

		public NightMessageObject(Item item)
		{
			this.blueprint = null;
			this.item = item;
			this.quest = null;
			this.secondaryQuestDescriptor = null;
		}

		public NightMessageObject(QuestTaskData quest)
		{
			this.blueprint = null;
			this.item = null;
			this.quest = quest;
			this.secondaryQuestDescriptor = null;
		}

		public NightMessageObject(QuestTaskDescriptor secondaryQuestDescriptor)
		{
			this.blueprint = null;
			this.item = null;
			this.quest = null;
			this.secondaryQuestDescriptor = secondaryQuestDescriptor;
		}

		public BlueprintData blueprint;
		public Item item;
		public QuestTaskData quest;
		public QuestTaskDescriptor secondaryQuestDescriptor;
	}

	/// <summary>
	/// Container for Mystery Box reports.
	/// </summary>
	internal struct MysteryBoxReportData
	{
		public MysteryBoxReportData(int ID, Dictionary<int, int> map)
		{
			this.MysteryBoxID = ID;
			this.GivenItemsMap = new Dictionary<int, int>(map);
		}

		public int MysteryBoxID;
		public Dictionary<int, int> GivenItemsMap;
	}

	/// <summary>
	/// Callback for processing common UI event.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="go">Event object.</param>
	/// <param name="data">Event data.</param>
	void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		// Any event whose current key is not the left mouse button is dropped here, before every
		// branch below, including the joystick and double-tap handling.
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}


		// Refresh UI
		if (eventType == UICamera.UIEventType.ON_CLICK && go != ActiveTaskCheckButton.CachedGameObject && ActiveTaskCheckButton.IsChecked)
		{
			ActiveTaskCheckButton.IsChecked = false;
		}

		// A click with no UI object under it lands on the game view; it only requests an item
		// pickup when CanPickItem allows it.
		if (eventType == UICamera.UIEventType.ON_CLICK &&  go == null)
		{
			// Set pick item command
			if (CanPickItem)
			{
				FPSPlayer.Instance.PickItem = true;
			}
		}
		else if (eventType == UICamera.UIEventType.ON_PRESS && (bool)data == false)
		{
			// Устанавливаем текущий предмет
			if (UICamera.currentTouch != null && UICamera.currentTouch.current != null)
			{
				// Lookup order decides the winner: a throwable button first, then a weapon button,
				// and quest buttons only in second map mode when neither of the others was found.
				UIThrowableButton throwableButton = UICamera.currentTouch.current.GetComponent<UIThrowableButton>();
				UIWeaponButton weaponButton = (throwableButton == null) ? UICamera.currentTouch.current.GetComponent<UIWeaponButton>() : null;
				UIQuestButton questButton = (globalPlayerData.IsSecondMapMode() && throwableButton == null && weaponButton == null) ? UICamera.currentTouch.current.GetComponent<UIQuestButton>() : null;

				if (throwableButton != null)
				{
					// Slot 0 holds the current throwable. Releasing over another throwable button
					// moves its item into slot 0 and empties that button rather than swapping the
					// two items.
					UIThrowableButton currentThrowableButton = ThrowableButtons[0];

					if (currentThrowableButton != throwableButton)
					{
						currentThrowableButton.CurrentItem = throwableButton.CurrentItem;
						throwableButton.CurrentItem = null;
						// -1 is stored when slot 0 ends up empty.
						player.PlayerData.SelectedThrowableItemID = (currentThrowableButton.CurrentItem != null) ? currentThrowableButton.CurrentItem.ID : -1;
					}
				}
				else if (questButton != null)
				{
					selectQuest(questButton.CurrentQuest);
				}
				else if (weaponButton != null && weaponButton != FireButton && weaponButton != WeaponButtons[0])
				{
					// Select weapon
					WeaponItem item = weaponButton.CurrentWeapon;

					// An item already equipped is not reinserted. Otherwise whatever occupies its
					// equipment slot is removed first, so the slot holds a single item.
					if (item != null && !player.InventorySlots.IsItemEquipped(item.ID))
					{
						int slotID = player.InventorySlots.GetSlotID(item.EquipmentType);
						Item previousItem = player.InventorySlots.GetItemForSlot(slotID);

						if (previousItem != null)
						{
							player.InventorySlots.RemoveItem(previousItem);
						}

						player.InventorySlots.InsertItem(item, slotID, true);
					}
					
					player.InventorySlots.SetWeapon(item);

					// Notify about selected weapon
					if (item != null)
					{
						string hintMessage = string.Empty;
						// A weapon-specific locale key takes priority; without one, the generic
						// message is formatted with the weapon title.
						string customHintKey = "UI/HUD/CustomWeaponMessages/" + ItemIdentifiers.S.GetValue(item.ID);

						if (locale.ContainsKey(customHintKey))
						{
							hintMessage = locale.Get(customHintKey);
						}
						else
						{
							hintMessage = string.Format(locale.Get("UI/HUD/EquippedWeaponMessage"), item.Title);
						}

						ShowPopupMessage(hintMessage, 2f, uiColors.PlaceholderPopupMessageColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
					}
				}
			}
			
			// Hide selectors
			if (bThrowablesListIsBeingShown)
			{
				hideThrowablesList();
			}

			if (bWeaponsListIsBeingShown && go != WeaponButtons[0].CachedGameObject)
			{
				hideWeaponsList();
			}

			if (bQuestsListIsBeingShown)
			{
				hideQuestsList();
			}
		}
		else if (eventType == UICamera.UIEventType.ON_DRAG)
		{
			// Drag and drop effects
			if (bThrowablesListIsBeingShown)
			{
				Vector2 cursorPos = getCursorPos();
				// Throwable search starts at index 1 because index 0 is the current slot, while
				// quest search starts at 0. The previous highlight is cleared before a new one is
				// set, so at most one button is ever forced into the pressed state.
				UIThrowableButton underlyingThrowableButton = getUnderlyingButton<UIThrowableButton>(cursorPos, 1, ref ThrowableButtons);

				if (hilightedThrowableButton != null)
				{
					hilightedThrowableButton.IsForcedPressedState = false;
					hilightedThrowableButton = null;
				}

				if (underlyingThrowableButton != null)
				{
					underlyingThrowableButton.IsForcedPressedState = true;
					hilightedThrowableButton = underlyingThrowableButton;
				}
			}
			else if (bQuestsListIsBeingShown)
			{
				Vector2 cursorPos = getCursorPos();
				UIQuestButton underlyingQuestButton = getUnderlyingButton<UIQuestButton>(cursorPos, 0, ref QuestButtons);

				if (hilightedQuestButton != null)
				{
					hilightedQuestButton.IsForcedPressedState = false;
					hilightedQuestButton = null;
				}

				if (underlyingQuestButton != null)
				{
					underlyingQuestButton.IsForcedPressedState = true;
					hilightedQuestButton = underlyingQuestButton;
				}
			}
		}
		
		// Joystick control in game zone
		if (eventType == UICamera.UIEventType.ON_PRESS && (go == null || (CraftController.Instance != null && go == CraftController.Instance.CachedGameObject)))
		{
			bool bIsPressed = (bool)data;
			Vector2 cursorPos = getCursorPos();

			// bWasPressed keeps a second finger from moving the joystick while one touch already
			// owns it.
			if (bIsPressed && !bWasPressed && UI.IsPointInRect(cursorPos, JoystickMovementArea, Vector2.zero))
			{
				// Combined with the shift in getCursorPos, x ends up as raw x plus half the active
				// width. For activeWidth 1280, getCursorPos subtracts 128 and this adds
				// (1280+256)/2 = 768, a net +640.
				int widthDelta = UIRoot.Root.activeWidth - 1024;
				cursorPos.x += (UIRoot.Root.activeWidth + widthDelta) / 2f;
				cursorPos.y += UIRoot.Root.activeHeight / 2f;

				UI.RepositionXY(JoystickBackground, cursorPos.x, cursorPos.y, true);

				bWasPressed = bIsPressed;
				joystickTouchID = UICamera.currentTouchID;
				JoystickBackground.Visible = true;
				Joystick.Visible = true;
			}
			else if (!bIsPressed && joystickTouchID == UICamera.currentTouchID)
			{
				bWasPressed = false;
				joystickTouchID = -1;
				JoystickBackground.Visible = false;
				Joystick.Visible = false;
			}

			return;
		}
		
		// Double click callback
		if (eventType == UICamera.UIEventType.ON_DOUBLE_CLICK && go == null && globalPlayerData.Settings.ThrowViaDoubleTap)
		{
			Vector2 cursorPos = getCursorPos();

			if (UI.IsPointInRect(cursorPos, this.ThrowablesActiveArea, Vector2.zero))
			{
				onCurrentThrowablePress(ThrowableButtons[0], false);
			}
		}
	}

	/// <summary>
	/// Gets interactive object under player cursor.
	/// </summary>
	/// <param name="cursorPos">Cursor position on screen.</param>
	/// <returns>Interactive object or 'null'.</returns>
	IInteractiveObject getInteractiveObjectUnderCursor(Vector3 cursorPos)
	{
		// Only the first collider within 100 units is examined, so a nearer non-interactive
		// collider hides an interactive one behind it.
		Ray ray = FPSPlayer.Instance.mainCamera.ScreenPointToRay(cursorPos);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, 100f) && hit.collider.gameObject != null)
		{
			GameObject gameObject = hit.collider.gameObject;
			IInteractiveObject interactiveObject = (IInteractiveObject)gameObject.GetComponent(interactiveObjectType);

			// Only the hit object and its immediate parent are searched; deeper ancestors are not.
			if (interactiveObject == null && gameObject != null && gameObject.transform.parent != null)
			{
				interactiveObject = (IInteractiveObject)gameObject.transform.parent.GetComponent(interactiveObjectType);
			}

			return interactiveObject;
		}

		return null;
	}

	/// <summary>
	/// Processes interactive object click, which may have own range or default range.
	/// </summary>
	/// <param name="interactiveObject">Interactive object.</param>
	void processInteractiveObjectClick(IInteractiveObject interactiveObject)
	{
		if (interactiveObject == null)
		{
			return;
		}

		Transform interactiveTransform = interactiveObject.GetTransform();
		Vector3 interactivePosition = interactiveTransform.position;
		
		// When the vertical gap is within half the player collider height, the height difference
		// is ignored and only horizontal distance counts. Otherwise the full 3D distance is used.
		if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - interactivePosition.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
		{
			interactivePosition.y = FPSPlayer.Instance.CachedTransform.position.y;
		}

		float squareDistance = (interactivePosition - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;

		// Squared distances are compared to avoid a square root; a max distance of 3 gives a limit
		// of 9. Clicks out of range are ignored silently.
		if (squareDistance <= (this.settings.InteractiveObjectMaxDistance * this.settings.InteractiveObjectMaxDistance))
		{
			interactiveObject.Activate();
		}
	}
	
	/// <summary>
	/// Gets button subordinate under passed coords.
	/// </summary>
	/// <param name="cursorPos">Cursor position.</param>
	/// <param name="firstButtonIndex">First button index in array.</param>
	/// <param name="buttonsArray">Buttons array.</param>
	/// <returns>Underlying button or 'null'.</returns>
	T getUnderlyingButton<T>(Vector2 cursorPos, int firstButtonIndex, ref T[] buttonsArray) where T : UICustomButton
	{
		// Every button is assumed to share the parent and collider size of the button at
		// firstButtonIndex. The walk sums only local positions, so scale and rotation are ignored.
		Transform parentTransform = buttonsArray[firstButtonIndex].CachedTransform.parent;
		Vector2 halfButtonBoundsSize = buttonsArray[firstButtonIndex].BoxCollision.size / 2f;
		Vector2 cumulativeRelativeParentPosition = Vector2.zero;
		
		// HUD's transform must be an ancestor of the buttons. Otherwise the walk reaches a null
		// parent and throws.
		while (parentTransform != CachedTransform)
		{
			cumulativeRelativeParentPosition.x += parentTransform.localPosition.x;
			cumulativeRelativeParentPosition.y += parentTransform.localPosition.y;		
			parentTransform = parentTransform.parent;
		}

		// Offset by parent state
		cumulativeRelativeParentPosition.x -= (UIRoot.Root.activeWidth - 1024)/2;

		// Bounds are inclusive and the first match in array order wins; null is returned when the
		// cursor is over no button.
		for (int i = firstButtonIndex; i < buttonsArray.Length; i++)
		{
			T button = buttonsArray[i];
			Vector2 cumulativeRelativeButtonPosition = cumulativeRelativeParentPosition;
			cumulativeRelativeButtonPosition.x += button.CachedTransform.localPosition.x;
			cumulativeRelativeButtonPosition.y += button.CachedTransform.localPosition.y;

			if (cursorPos.x >= cumulativeRelativeButtonPosition.x - halfButtonBoundsSize.x &&
				cursorPos.x <= cumulativeRelativeButtonPosition.x + halfButtonBoundsSize.x &&
				cursorPos.y >= cumulativeRelativeButtonPosition.y - halfButtonBoundsSize.y &&
				cursorPos.y <= cumulativeRelativeButtonPosition.y + halfButtonBoundsSize.y)
			{
				return button;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Converts screen coordinates to inner coordinates for UI widgets.
	/// </summary>
	/// <returns>Converted coordinates.</returns>
	Vector2 getCursorPos()
	{
		Vector2 cursorPos = UI.GetCursorPosition();
		// Shifts into the 1024-wide layout frame; for activeWidth 1280 this subtracts 128. Only x
		// is adjusted.
		cursorPos.x -= (UIRoot.Root.activeWidth - 1024) / 2;

		return cursorPos;
	}
}
