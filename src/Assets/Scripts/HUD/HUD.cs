
/*
 * Holds the fields, settings and properties of the HUD singleton, which AddToScene creates and
 * stores in the static Instance. Static fields set game-wide defaults; serialized public fields
 * hold widgets, prefabs and layout values filled in the inspector; private fields hold timers,
 * sentinels, interpolators and scratch collections used by the rest of the class. Several
 * properties do more than store a value: setting IsFishing, AreTaskDetailsVisible,
 * CrosshairScaleFactor or AllowPlayerJump updates the matching widgets straight away. The three
 * static comparators order throwables, weapons and nearby constructions when those lists are
 * sorted, and OnLastPlacedPlaceholderChanged lets outside code force an arrow indicator refresh.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#region


#endregion


public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    #region config

    /// <summary>
    /// These config values are static, so they belong to the type rather than to any HUD object,
    /// and they keep their values when Instance is replaced by a later AddToScene call. By default
    /// the treasure detector is off.
    /// </summary>
    public static bool IsTreasureDetectorAllowed = false;
    /// <summary>
    /// Lower and upper bounds of the treasure detector distance range, 0 and 50 by default.
    /// </summary>
    public static float TreasureDetectorMinDistance = 0.0f;
    public static float TreasureDetectorMaxDistance = 50.0f;
    /// <summary>
    /// Lower and upper blink durations for the treasure indicator, 0.1 and 1.0 by default; the
    /// minimum is kept below the maximum.
    /// </summary>
    public static float TreasureDetectorMinBlinkDuration = 0.1f;
    public static float TreasureDetectorMaxBlinkDuration = 1.0f;

    /// <summary>
    /// Static tuning value for mob indicators, 6 by default, shared by every HUD object.
    /// </summary>
    public static float MaxMobIndicatorsAngleDelta = 6.0f;

    public static bool ForcebShowUnlockedRecipes = false;

    /// <summary>
    /// Campfire fuel types in a fixed order: FIREWOOD first, then WEAPON. Readonly only blocks
    /// swapping in a new array; the entries can still be overwritten, and any such change affects
    /// every reader.
    /// </summary>
    public static readonly Item.Types[] CampfireFuelTypesOrder = { Item.Types.FIREWOOD, Item.Types.WEAPON };

    /// <summary>
    /// Because these flags are const, a branch on them is fixed when the code is compiled, so
    /// changing them needs a rebuild rather than an inspector edit.
    /// </summary>
    private const bool AllowFishCatchingAreaRepositioning = true;
    private const bool AlignQuestSelectorVariants = true;

    private const int AILookingForPlayerState = 2;
    private const int AIAttackingState = 3;

    /// <summary>
    /// Backing field for AllowPlayerJump. Being static, it keeps a value set before any HUD exists,
    /// but the JumpButton is only shown or hidden if Instance already exists when the setter runs.
    /// </summary>
    private static bool bAllowPlayerJump = false;

    #endregion

    #region labels

    public UILabel AnomalyOutburstLabel;

    public UILabel AnomalyOutburstWarningLabel;

    public UILabel CurrentDayLabel;

    public UILabel ObserverLabel;

    public UILabel InventoryWeightLabel;

    public UILabel InventoryWeightLabel_Standalone;

    public UILabel PlayerHealthLabel;

    public UILabel PlayerSatiationLabel;

    public UILabel PlayerMoraleLabel;

    public UILabel PlayerStaminaLabel;

    public UILabel PlayerVirusLabel;

    public UILabel CraftHeaderLabel;

    public UILabel CampfireFuelHeaderLabel;

    public UILabel ConstructionActionsLabel;

    public UILabel ConstructionHeaderLabel;

    public UILabel CurrentTargetLabel;

    public UILabel MessageLabel;

    public UILabel PauseLabel;

    public UILabel PlasmaAmountLabel;

    public UILabel OutburstCountdownLabel;

    public UILabel TargetHealthBarLabel;

    public UILabel InfoMessageLabel;

    public UISprite InfoMessageBackground;

    public UICollisionControl InfoMessageCollisionControl;

    public UILabel InfoMessageQueueLabel;

    public UISprite InfoMessageQueueLabelBackground;

    public UILabel NightMessageLabel;

    public UILabel NightMessageInteractionTipLabel;

    public UISprite NightMessageBackground;

    public UIIndicator NightMessageIndicator;

    public UICustomButton NightMessageButton;

    public UICollisionControl NightMessageIndicatorCollision;

    #endregion

    #region buttons

    /// <summary>
    /// Several controls below come in pairs, with a plain field and a _Standalone field; each one
    /// is a separate serialized reference and must be assigned on its own.
    /// </summary>
    public UICheckButton StoreButton;

    public UICheckButton StoreButton_Standalone;

    public UICheckButton PauseButton;

    public UICustomButton DebugConsoleButton;

    public UICustomButton TimeIndicatorButton;

    public UICustomButton CompassButton;

    public UIWeaponButton FireButton;

    public UICustomButton JumpButton;

    public UICustomButton RunButton;

    public UICustomButton PushOffButton;

    public UICustomButton LootPickupButton;

    public UICustomButton ConstructionModeButton;

    public UICustomButton IndicatorButton;

    public UICheckButton SpecialStoreButton;

    /// <summary>
    /// The serialized arrays hold whatever number of buttons the inspector assigns; their length is
    /// not fixed here.
    /// </summary>
    public UIQuestButton[] QuestButtons;

    public UIThrowableButton[] ThrowableButtons;

    public UIThrowableButton ThrowablesSelector_Standalone;

    public UIWeaponButton[] WeaponButtons;

    public UIWeaponButton WeaponSelector_Standalone;

    public UICustomProgressBar SelectedWeaponDurabilityProgressBar;

    public UICustomProgressBar SelectedWeaponDurabilityProgressBar_Standalone;

    public UICustomProgressBar TargetHealthBar;

    public UICheckButton CrouchButton;

    public UICheckButton InventoryButton;

    public UICheckButton InventoryButton_Standalone;

    #endregion

    #region sprites

    public UISprite AnomalyOutburstWarningIcon;

    public UISprite RadarBackground;

    public UISprite Compass;

    public UISprite Crosshair;

    public UISprite TreasureIndicator;

    public UISprite Joystick;

    public UISprite JoystickBackground;

    public UISprite HealthIcon;

    public UISprite SatiationIcon;

    public UISprite MoraleIcon;

    public UISprite StaminaIcon;

    public UISprite VirusIcon;

    public UISprite VirusGradeIcon;

    public UISprite CharacteristicsBackground;

    public UISprite MenuButtonsBackground;

    public UISprite TimeIndicatorOverlay;

    #endregion

    #region controls groups

    public UIControlsGroup ArtifactIndicatorsGroup;

    public UIControlsGroup CampfireFuelGroup;

    public UIControlsGroup CraftShortcutsGroup;

    public UIControlsGroup SpecialOffersGroup;

    public UIControlsGroup DebuffsGroup;

    public UIControlsGroup SlotsGroup;

    #endregion

    #region interactive areas

    public UIInteracitveArea HealthInteractiveArea;

    public UIInteracitveArea SatiationInteractiveArea;

    public UIInteracitveArea MoraleInteractiveArea;

    public UIInteracitveArea StaminaInteractiveArea;

    public UIInteracitveArea VirusInteractiveArea;

    #endregion
	
    #region quest and message UI elements

    public UISprite CraftIndicator;

    public UILabel CraftIndicatorLabel;

    public UICheckButton ActiveTaskCheckButton;

    public UICheckButton ActiveTaskCheckButton_Standalone;

    public UISprite ActiveTaskProgressBackground;

    public UISprite ActiveTaskProgressBackground_Standalone;

    public UISprite ActiveTaskCompletionIcon;

    public UISprite ActiveTaskCompletionIcon_Standalone;

    public UILabel ActiveTaskProgressLabel;

    public UILabel ActiveTaskProgressLabel_Standalone;

    public UILabel ActiveTaskTTLLabel;

    public UILabel FlashbackMessageLabel;

    public UILabel FlashbackMessageSkipLabel;

    public UISprite TaskDetailsBackground;

    public UILabel TaskDetailsDescriptionLabel;

    public UISprite TaskDetailsGradient;

    public UICustomButton TaskDetailsQuestLogButton;

    public UICustomButton TaskDetailsFocusButton;

    public UICustomButton TaskRefuseButton;

    public UICollisionControl TaskDetailsCollisionControl;

    public UIIndicator QuestIndicator;

    public UIIndicator PlaceholderIndicator;

    #endregion

    #region fishing elements

    public UISprite FishCatchingBackground;

    public UISprite FishCatchingArea;

    public UISprite FishCatchingSlider;

    public UITexture FishCatchingTexture;

    #endregion

    #region flashbacks and blackout

    public UITexture BlackoutTexture;

    public UITexture FlashbackTexture;

    public UITexture LeftFlashbackFiller;

    public UITexture RightFlashbackFiller;

    #endregion

    #region time indicator, damage marks and broken armor

    public UITexture TimeIndicatorBackground;

    public UITexture TimeIndicatorArrow;

    public UITexture LeftDamageMark;

    public UITexture RightDamageMark;

    public UITexture BrokenArmorIndicator;

    public UITexture BrokenArmorPlateIndicator;

    #endregion

    #region save indicator

    public UILabel SaveIndicatorLabel;

    public UITexture SaveIndicatorTexture;

    public UITexture SaveIndicatorOverlayTexture;

    #endregion

    #region panels

    public UIPanel MainPanel;

    public UIPanel ButtonsPanel;

    public UIPanel PainPanel;

    public UIPanel BlackoutPanel;

    public UIPanel FlashbacksPanel;

    public UIPanel FlashbacksMessagePanel;

    #endregion

    #region 3D UI elements

    public UIPanel ConstructionIndicatorsPanel;

    public UIPanel MobIndicatorsPanel;

    public UIPanel ThreeDimensionalLabelsPanel;

    public UIPanel TopMostThreeDimensionalLabelsPanel;

    #endregion

    #region game objects

    public GameObject PopupLabelsParent;

    public GameObject RadarObjects;

    #endregion

    #region transforms

    public Transform RightAnchor;

    public Transform TopLeftAnchor;

    public Transform CharacteristicsTarget;

    public Transform ConstructionMenuTarget;

    public Transform InventoryTarget;

    public Transform MenuTarget;

    public Transform RecipesTarget;

    public Transform WeaponSelectorTarget;

    #endregion

    #region audio sources

    public AudioSource SpecialSoundsSource;

    public AudioSource DialogsSource;

    #endregion

    #region prefabs

    public GameObject ArtifactIndicatorPrefab;

    public GameObject CampfireFuelButtonPrefab;

    public GameObject CraftShortcutPrefab;

    public GameObject StandaloneCraftShortcutPrefab;

    public GameObject SpecialOfferPrefab;

    public GameObject DebuffButtonPrefab;

    public GameObject ConstructionIndicatorPrefab;

    public GameObject MobIndicatorPrefab;

    public GameObject MobKeywordPrefab;

    public GameObject RangedMobIndicatorPrefab;

    public GameObject PopupLabelPrefab;

    public GameObject RadarObjectPrefab;

    public GameObject SlotButtonPrefab;

    public GameObject StandaloneSlotButtonPrefab;

    public GameObject ThreeDimensionalButtonPrefab;

    public GameObject ThreeDimensionalCraftButtonPrefab;

    public GameObject ThreeDimensionalInteractionButtonPrefab;

    public GameObject ThreeDimensionalPickupButtonPrefab;

    public GameObject ThreeDimensionalTopMostButtonPrefab;

    public GameObject ThreeDimensionalClockPrefab;

    public GameObject ThreeDimensionalLabelPrefab;

    public GameObject ThreeDimensionalProgressPrefab;

    public GameObject TopMostThreeDimensionalLabelPrefab;

    public GameObject MusicPlayerPrefab;

    public GameObject MusicPlayerSeconMapPrefab;

    public GameObject PainPrefab;

    #endregion

    #region standalone-specific settings

    /// <summary>
    /// The initializers only apply to fresh components; Unity serialization replaces these zeros
    /// with the values saved on the prefab or scene object.
    /// </summary>
    public Vector2 StandaloneActiveTaskPos = Vector2.zero;

    public Vector2 StandaloneCraftIndicatorsPos = Vector2.zero;

    public Vector2 StandaloneCraftShortcutsGroupPos = Vector2.zero;

    public Vector2 StandaloneSlotsGroupPos = Vector2.zero;

    public float StandaloneBrokenItemsIndicatorsXPos = 0.0f;

    #endregion

    #region misc constants and settings

    /// <summary>
    /// Icon alpha floor, 0.3 by default; Unity UI alpha runs from 0 to 1.
    /// </summary>
    public float MinIconsAlpha = 0.3f;

    /// <summary>
    /// Joystick stick radius, 44 by default; it can be overridden in the inspector.
    /// </summary>
    public float MoveStickRadius = 44.0f;

    /// <summary>
    /// Message lifetime, 2.0 by default; NextPopupMessageDelayFactor, 0.55 by default, is a plain
    /// multiplier applied to a popup delay.
    /// </summary>
    public float MessageTTL = 2.0f;

    public float NextPopupMessageDelayFactor = 0.55f;

    /// <summary>
    /// Fields with no initializer start at 0 until the inspector provides a value.
    /// </summary>
    public float InvisibleRangedMobsRadiusDelta;

    public float VisibleRangedMobsRadiusDelta;

    public float ArrowIndicatorsRadius;

    public float ArrowIndicatorsXOffset = 0.0f;

    public float iPhoneCampfireFuelGroupXPosition;

    public float DefaultConstructionIndicatorWidth;

    public float DefaultConstructionIndicatorHeight;

    public float TwelveHourFormatCurrentDayLabelXPos;

    public int PrimaryMapCharacteristicsBackgroundWidthDelta;

    public float PrimaryMapDebuffsGroupXDelta;

    public Vector2 defaultPopupLabelPos = Vector2.zero;
	
    /// <summary>
    /// These default sizes start at zero and are private, so the inspector cannot set them; code
    /// that scales a widget from one of them before it is filled gets zero width and height.
    /// </summary>
    private Vector2 defaultInventoryButtonDynamicTextureSize = Vector2.zero;

    private Vector2 defaultRecipesButtonDynamicTextureSize = Vector2.zero;

    private Vector2 defaultTasksButtonDynamicTextureSize = Vector2.zero;

    private Vector2 defaultTimeIndicatorBackgroundTextureSize = Vector2.zero;

    private Vector2 defaultTimeIndicatorArrowTextureSize = Vector2.zero;
    private Vector2 defaultNightMessageButtonIconSize = Vector2.zero;

    private Vector2 defaultNightMessageButtonIconPos = Vector2.zero;

    private Vector2 defaultHealthIconSize = Vector2.zero;

    private Vector2 defaultMoraleIconSize = Vector2.zero;

    private Vector2 defaultSatiationIconSize = Vector2.zero;

    private Vector2 defaultVirusIconSize = Vector2.zero;

    /// <summary>
    /// The initial and target crosshair positions are kept apart so the crosshair can be moved
    /// between them.
    /// </summary>
    private Vector2 initialCrosshairPosition = Vector2.zero;

    private Vector2 targetCrosshairPosition = Vector2.zero;

    /// <summary>
    /// Rect is a struct, so the private default copies declared further down hold their own values;
    /// later changes to HealthBarArea, JoystickMovementArea or ThrowablesActiveArea don't alter
    /// those copies.
    /// </summary>
    public Rect HealthBarArea;

    public Rect JoystickMovementArea;

    public Rect ThrowablesActiveArea;

    /// <summary>
    /// The CrosshairScaleFactor setter multiplies this size by its scale, so the crosshair
    /// collapses to 0 by 0 while this is still zero.
    /// </summary>
    private Vector2 defaultCrosshairSize = Vector2.zero;

    private Vector2 constructionIndicatorsCircleRadius = Vector2.zero;

    /// <summary>
    /// A center point and a focal point are kept for construction indicators and again for mob
    /// indicators; each pair can be tuned on its own.
    /// </summary>
    public Vector2 ConstructionIndicatorsCenterPoint = Vector2.zero;

    public Vector2 ConstructionIndicatorsFocalPoint = Vector2.zero;

    public Vector2 MobIndicatorsCenterPoint = Vector2.zero;

    public Vector2 MobIndicatorsFocalPoint = Vector2.zero;

    #endregion

    #region private constants

    /// <summary>
    /// The Type object is fetched once and kept here, so repeated type checks against
    /// IInteractiveObject reuse the same reference.
    /// </summary>
    private readonly System.Type interactiveObjectType = typeof(IInteractiveObject);

    // List of weapon's slots to search primary weapons in
    private readonly int[] PrimaryWeaponSlots =
    {
        6, 3
    };

    #endregion

    /// <summary>
    /// Kept squared, so it can be compared with squared distances such as Vector3.sqrMagnitude
    /// without taking a square root.
    /// </summary>
    private float sqrSphereRadius = 0.0f;

    #region private variables

    /// <summary>
    /// The encoded color strings start empty and carry no color until they are filled in.
    /// </summary>
    private string encodedInsufficientAmountColor = string.Empty;

    private string encodedAllIngredientsAddedColor = string.Empty;

    private string encodedNPCColor = string.Empty;

    private string encodedPlayerColor = string.Empty;

    /// <summary>
    /// Private baseline copies of the public Rects, held by value.
    /// </summary>
    private Rect defaultHealthBarArea;

    private Rect defaultJoystickMovementArea;

    private Rect defaultThrowablesActiveArea;

    private Shader defaultQuestIndicatorTextureShader;

    /// <summary>
    /// Starts at -1, a value no real time in seconds takes, so the unset state can be told apart
    /// from a real limit of 0.
    /// </summary>
    private float timeTillOutburstInSecondsLimit = -1.0f;

    private float crosshairScaleFactor;

    private float maxCrosshairDistance;

    /// <summary>
    /// Starts at -1, which Time.time never returns because it counts up from 0, so a flashback that
    /// hasn't started can be told apart from one that started at time 0.
    /// </summary>
    private float flashbackStartTime = -1.0f;

    private float messageHideTime;

    private float messageShowTime;

    private float fireButtonCooldownTime;

    private float fireButtonCooldownEndTime;

    private float infoMessageClosureTime;

    private float outburstRefreshTime;

    private float plasmaAmountLabelVanishingTime;

    private float playerDeathTime;

    private float mobIndicatorsCircleRadius;

    private float nextArrowIndicatorsUpdateTime;

    private float nextMobIndicatorsUpdateTime;

    private float nextRadarObjectsUpdateTime;

    private float nextThrowTime;

    private float throwingTime;

    private float nextRecipesCheckTime;

    private float taskDetailsClosureTime;

    private float weaponsListHideTime;

    private float weaponsListShowTime;

    private float throwablesListShowTime;

    private float questsListShowTime;

    private float beltItemInfoShowTime;

    private float timeIndicatorShowTime;

    private float healthCharacteristicInfoShowTime;

    private float satiationCharacteristicInfoShowTime;

    private float moraleCharacteristicInfoShowTime;

    private float staminaCharacteristicInfoShowTime;

    private float virusCharacteristicInfoShowTime;

    private float lastPopupMessageTime;

    private float defaultFlashbackMessageSkipLabelYPos;

    private float defaultCurrentDayLabelXPos;

    private float defaultInfoMessageBackgroundHeight;

    private float defaultInfoMessageLabelHeight;

    /// <summary>
    /// The indicator distance limits are kept squared, like sqrSphereRadius, so range checks can
    /// use squared distances directly.
    /// </summary>
    private float sqrConstructionIndicatorMaxDistance;

    private float sqrConstructionIndicatorMinDistance;

    private float sqrMobIndicatorMaxDistance;

    private float sqrMobIndicatorMinDistance;

    private float saveIndicatorDegrees;

    private float saveIndicatorVanishingTime;

    private float xDefaultNightMessageLabelPosition;

    private float nightMessageTime;

    private float unreadBookNotificationEndTime;

    private float fishingSliderStartTime;

    private float fishingSliderTime;

    private float defaultTimeIndicatorOverlayWidth;

    private float yDefaultActiveTaskCheckButtonArrowSpritePos;

    private float yDefaultQuestButtonVariantsPos;

    private float NightMessageIndicatorRadius;

    private float treasureBlinkDuration;

    private float nextTreasureBlinkTime;

    private float yFirstArmorIndicatorPos;

    private float ySecondArmorIndicatorPos;

    private int defaultFishCatchingAreaHeight;

    private int defaultNightMessageLabelWidth;

    private int previouslySelectedWeaponIndex;

    private int fishingFailedAttempts;

    private int dialogIndex;

    /// <summary>
    /// The ID fields start at -1 so that the unset state differs from a real ID of 0.
    /// </summary>
    private int curPlaceholderIconID = -1;

    private int cutQuestIndicatorItemID = -1;

    /// <summary>
    /// Starts at -1 for no touch. Unity touch finger IDs are never negative, so -1 can't match a
    /// real touch.
    /// </summary>
    private int joystickTouchID = -1;

    private int QTERecipeID = -1;

    /// <summary>
    /// Starts at -1 so that it differs from any real day number, including day 0, and the first
    /// day's message is not treated as already shown.
    /// </summary>
    private int lastShownCampfireNightMessageDay = -1;

    /// <summary>
    /// Starts at -1 so the first real stamina percent, anywhere from 0 to 100, always differs from
    /// the stored value.
    /// </summary>
    private int staminaPercent = -1;

    private bool bBlackout;

    private bool bForbidWindowsOpening;

    private bool bWasPressed;

    private bool bWeaponsListIsBeingShown;

    private bool bThrowablesListIsBeingShown;

    private bool bWasThrowablesListShown;

    private bool bQuestsListIsBeingShown;

    private bool bWasQuestsListShown;

    private bool bBlockNearbyConstructionShortcutsUpdate;

    private bool bConstructionCanBeBuilt;

    private bool bFenceCanBeUpgraded;

    private bool bForceNearbyConstructionUpdate;

    private bool bFishing;

    private bool bReverseFishingSlider;

    private bool bStopFlashback;

    /// <summary>
    /// Starts true. OnLastPlacedPlaceholderChanged checks it and does nothing while it is still
    /// true.
    /// </summary>
    private bool bFirstUpdate = true;

    /// <summary>
    /// Starts true, which asks for the popup timings to be worked out on first use.
    /// </summary>
    private bool bRecalculatePopupMessagesTimings = true;

    private bool bAllowPainSetRemoval = true;

    /// <summary>
    /// Defaults to the identity curve, which maps 0 to 0 and 1 to 1, so progress passes through
    /// unchanged until another curve is assigned.
    /// </summary>
    private AnimationCurve currentFlashbackCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>
    /// Null until a callback is stored; an invocation must check for null first.
    /// </summary>
    private System.Action onFlashbackFinished;

    private FlashbackTypes currentFlashbackType;

    private RecipeData.Types nearbyConstructionType;

    private ConstructionPlaceholderTrigger nearestPlaceholderTrigger;

    private ConstructionBlock nearestUpgradableConstructionBlock;
	
    private PopupMessageAnimationTypes lastPopupMessageAnimationType;

    private UIBeltButton pressedBeltButton;

    private UIDebuffButton enemyAlertNotificator;

    private UIDebuffButton radiationShelterNotificator;

    private UIThrowableButton hilightedThrowableButton;

    private UIQuestButton hilightedQuestButton;

    private CustomInterpolator inventoryButtonInterpolator;

    private CustomInterpolator recipesButtonInterpolator;

    private CustomInterpolator tasksButtonInterpolator;

    private CustomInterpolator crosshairInterpolator;

    private CustomInterpolator timeIndicatorInterpolator;

    private PickupObject lastNearestPickupObject;
    private Throwable lastNearestThrowableObject;

    private NightMessageModes oldNightMessageMode;

    private NightMessageStates nightMessageState;

    private GameObject throwingHandsObject;

    private CrosshairTypes crosshairType;

    private float crosshairChangeTime;

    private float fCrosshairStretchAnimation;
    #endregion

    #region collections

    /// <summary>
    /// Keyed by debuff type as an int; a Dictionary holds at most one button per key.
    /// </summary>
    private Dictionary<int, UIDebuffButton> debuffTypesMap = new Dictionary<int, UIDebuffButton>();

    private Dictionary<Item, UIArtifactIndicatorButton> artifactIndicatorsMap = new Dictionary<Item, UIArtifactIndicatorButton>();

    /// <summary>
    /// The temp collections are fields, so their contents stay between calls; each user must clear
    /// one before refilling it, or leftover entries get mixed in.
    /// </summary>
    private HashSet<UIArtifactIndicatorButton> tempArtifactIndicatorsSet = new HashSet<UIArtifactIndicatorButton>();

    /// <summary>
    /// A HashSet holds each ranged mob transform at most once and checks membership without
    /// scanning a list.
    /// </summary>
    private HashSet<Transform> rangedMobsMap = new HashSet<Transform>();

    /// <summary>
    /// One callback per transform. Assigning through the indexer replaces the stored callback,
    /// while Dictionary.Add throws if the transform is already a key.
    /// </summary>
    private Dictionary<Transform, System.Action> pushOffCallbacksMap = new Dictionary<Transform, System.Action>();

    private Dictionary<int, int> campfireIngredientsMap = new Dictionary<int, int>();

    private Dictionary<int, int> tempRequirementsMap = new Dictionary<int, int>();

    private BetterList<Item> tempItemsList = new BetterList<Item>();

    private BetterList<ThrowableItem> tempThrowableItemsList = new BetterList<ThrowableItem>();

    private BetterList<QuestTaskData> tempQuestList = new BetterList<QuestTaskData>();

    private BetterList<MysteryBoxReportData> mysteryBoxReportsList = new BetterList<MysteryBoxReportData>();

    private BetterList<QuestMessageData> questMessagesList = new BetterList<QuestMessageData>();

    private BetterList<UIArtifactIndicatorButton> artifactIndicators = new BetterList<UIArtifactIndicatorButton>();

    private BetterList<UICraftShortcutButton> craftShortcutButtons = new BetterList<UICraftShortcutButton>();

    private BetterList<UICraftShortcutButton> animatedCraftShortcutButtons = new BetterList<UICraftShortcutButton>();

    private BetterList<UICustomButton> campfireFuelButtons = new BetterList<UICustomButton>();

    private BetterList<UICustomButton> specialOfferButtons = new BetterList<UICustomButton>();

    private BetterList<UIBeltButton> slotButtons = new BetterList<UIBeltButton>();

    private BetterList<UIDebuffButton> debuffButtonsList = new BetterList<UIDebuffButton>();

    private BetterList<UIDebuffButton> clickerNotificationsList = new BetterList<UIDebuffButton>();

    private BetterList<Debuffs.BaseDebuff> queuedDebuffsList = new BetterList<Debuffs.BaseDebuff>();

    /// <summary>
    /// The cached lists keep created widgets so they can be reused rather than instantiated again.
    /// </summary>
    private BetterList<UIPopupLabel> cachedPopupLabelsList = new BetterList<UIPopupLabel>();

    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalButtons = new BetterList<ThreeDimensionalButton>();

    private BetterList<ThreeDimensionalButton> cachedTopMostThreeDimensionalButtons = new BetterList<ThreeDimensionalButton>();

    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalCraftButtons = new BetterList<ThreeDimensionalButton>();

    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalInteractionButtons = new BetterList<ThreeDimensionalButton>();

    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalPickupButtons = new BetterList<ThreeDimensionalButton>();

    private BetterList<ThreeDimensionalClock> cachedThreeDimensionalClocks = new BetterList<ThreeDimensionalClock>();

    private BetterList<ThreeDimensionalLabel> cachedThreeDimensionalLabels = new BetterList<ThreeDimensionalLabel>();

    private BetterList<ThreeDimensionalLabel> cachedTopMostThreeDimensionalLabels = new BetterList<ThreeDimensionalLabel>();

    private BetterList<ThreeDimensionalProgress> cachedThreeDimensionalProgresses = new BetterList<ThreeDimensionalProgress>();

    private BetterList<Delayed3DLabel> delayed3DLabelsList = new BetterList<Delayed3DLabel>();

    /// <summary>
    /// The pain widgets are held in a list and again in a HashSet; the set answers whether a widget
    /// is present without scanning, so both must change together when one is added or removed.
    /// </summary>
    private BetterList<UIPain> painCache = new BetterList<UIPain>();

    private HashSet<UIPain> painSet = new HashSet<UIPain>();

    private BetterList<ConstructionData> constructionsList = new BetterList<ConstructionData>();

    private BetterList<UISprite> constructionIndicatorsList = new BetterList<UISprite>();

    private BetterList<UISprite> mobIndicatorsList = new BetterList<UISprite>();

    private BetterList<RangedMobData> rangedMobIndicatorsList = new BetterList<RangedMobData>();

    private BetterList<UISprite> cachedRangedMobIndicatorsList = new BetterList<UISprite>();

    private BetterList<MessageData> messagesList = new BetterList<MessageData>();

    private BetterList<NearbyMobData> nearbyMobsList = new BetterList<NearbyMobData>();

    private BetterList<PopupMessageData> popupMessagesList = new BetterList<PopupMessageData>();

    private BetterList<DelayedPopupMessageData> delayedPopupMessages = new BetterList<DelayedPopupMessageData>();

    private BetterList<BaseTaskData.OffsetData> offsetsList = new BetterList<BaseTaskData.OffsetData>();

    /// <summary>
    /// Stays empty. AreTaskDetailsVisible passes it when hiding, so keyword syncing is given no
    /// offsets.
    /// </summary>
    private BetterList<BaseTaskData.OffsetData> emptyOffsetsList = new BetterList<BaseTaskData.OffsetData>();

    private BetterList<MobInfoControl> keywordControlsList = new BetterList<MobInfoControl>();

    private BetterList<QuestTaskData> completedQuestTasksWhichNeedReporting = new BetterList<QuestTaskData>();

    private BetterList<QuestTaskData> questTasksWhichNeedDeliveryStartReporting = new BetterList<QuestTaskData>();

    private BetterList<QuestTaskData> optionalQuestsWhichNeedCompletion = new BetterList<QuestTaskData>();

    private BetterList<UITargetData> targetsList = new BetterList<UITargetData>();

    private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

    private BetterList<NightMessageObject> nightObjectMessagesQueue = new BetterList<NightMessageObject>();

    private BetterList<UIRadarObject> radarObjectsList = new BetterList<UIRadarObject>();

    private Dictionary<int, WeaponItem> tempWeaponsMap = new Dictionary<int, WeaponItem>();

    private BetterList<WeaponItem> tempWeaponsList = new BetterList<WeaponItem>();

    private BetterList<NearestConstructionData> nearestConstructionsList = new BetterList<NearestConstructionData>();

    private BetterList<QuestTaskData> nonShownQuestTasksList = new BetterList<QuestTaskData>();

    /// <summary>
    /// A Queue hands the stored coroutines back in the order they were added.
    /// </summary>
    private Queue<IEnumerator> nonStartedCoroutines = new Queue<IEnumerator>();

    #endregion

    #region interpolators

    private CustomInterpolator blackoutFadeInterpolator;

    private CustomInterpolator crosshairPositionInterpolator;

    private CustomInterpolator damageMarksInterpolator;

    private CustomInterpolator healthIconInterpolator;

    private CustomInterpolator satiationIconInterpolator;

    private CustomInterpolator moraleIconInterpolator;

    private CustomInterpolator virusIconInterpolator;

    private CustomInterpolator healthIconSizeInterpolator;

    private CustomInterpolator moraleIconSizeInterpolator;

    private CustomInterpolator satiationIconSizeInterpolator;

    private CustomInterpolator virusIconSizeInterpolator;

    /// <summary>
    /// Keeping the IEnumerator allows this exact blackout coroutine to be passed to StopCoroutine
    /// later.
    /// </summary>
    private IEnumerator blackoutRoutine;

    #endregion

    #region singleton factory method

    /// <summary>
    /// Needs at least one UICamera registered, since it parents the HUD to the first one. A second
    /// call overwrites Instance with the new object; the earlier HUD is not destroyed here.
    /// </summary>
    public static void AddToScene()
    {
        Instance = UI.AddUIObject<HUD>(UICamera.list[0].CachedGameObject, "UI/Global/HUD");
    }

    #endregion

    #region comparators

    /// <summary>
    /// Orders throwables by ascending Priority, so priority 1 sorts before priority 4; equal
    /// priorities return 0 and keep no set order.
    /// </summary>
    private static int ThrowableItemsComparator(ThrowableItem throwable, ThrowableItem anotherThrowableItem)
    {
        if (throwable.Priority < anotherThrowableItem.Priority)
        {
            return -1;
        }

        if (throwable.Priority > anotherThrowableItem.Priority)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Orders weapons by descending ID, the reverse of the other comparators: IDs 5 and 9 sort as
    /// 9, then 5.
    /// </summary>
    private static int WeaponItemsComparator(WeaponItem weapon, WeaponItem anotherWeapon)
    {
        if (weapon.ID < anotherWeapon.ID)
        {
            return 1;
        }

        if (weapon.ID > anotherWeapon.ID)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Orders by ascending squared distance, so the nearest construction comes first. Squaring
    /// keeps the order of non-negative distances, so squared distances 4 and 25 sort the same as
    /// distances 2 and 5.
    /// </summary>
    private static int NearestConstructionsComparator(NearestConstructionData data, NearestConstructionData anotherData)
    {
        if (data.SquareDistance < anotherData.SquareDistance)
        {
            return -1;
        }

        if (data.SquareDistance > anotherData.SquareDistance)
        {
            return 1;
        }

        return 0;
    }

    #endregion

    /// <summary>
    /// Refreshes the arrow indicators at once, but only once a HUD exists and bFirstUpdate has been
    /// cleared. Setting the next update time to now before the call marks the refresh as due
    /// immediately rather than at its scheduled time.
    /// </summary>
    public static void OnLastPlacedPlaceholderChanged()
    {
        if (Instance != null && !Instance.bFirstUpdate)
        {
            Instance.nextArrowIndicatorsUpdateTime = Time.time;
            Instance.updateArrowIndicators();
        }
    }

    /// <summary>
    /// The fields from here to the end of the class are private per-object state with no
    /// initializers. The reference fields stay null and the numbers stay 0 until assigned.
    /// </summary>
    private int hitPoints;

    private QuestTaskData activeTask;

    private ThreeDimensionalButton pickupButton;

    private ThreeDimensionalButton interactionButton;

    private bool bReverseHealthInterpolatorMode;

    private bool bReverseSatiationInterpolatorMode;

    private bool bReverseMoraleInterpolatorMode;

    private bool bReverseVirusInterpolatorMode;

    #region input support

    private int curRadarObjectsIndex;

    private int radarEastCulledObjectCount;

    private int radarWestCulledObjectCount;

    private float delayedCrosshairAnimationTime;

    private float delayedCrosshairAnimationStretchMode;

    /// <summary>
    /// References to other managers and settings, cached on the HUD. Many members below use
    /// settings, so it must be assigned before the CrosshairScaleFactor or CrosshairType setters
    /// run.
    /// </summary>
    private AudioManager audioManager;

    private BlueprintsManager bluePrintsManager;

    private Locale locale;

    private Player player;

    private GlobalPlayerData globalPlayerData;

    private GameSettings settings;

    private UIColors uiColors;

    private RecipesManager recipesManager;

    private ShopsManager shopManager;

    private ArtifactsDescriptions artifactsDescriptions;

    #endregion

    public bool CanPickItem;

    #region public properties

    public static HUD Instance { get; private set; }

    /// <summary>
    /// The flag is static, but the setter also shows or hides JumpButton on the current Instance. A
    /// HUD created after the flag was set does not get the button state from this setter.
    /// </summary>
    public static bool AllowPlayerJump
    {
        get
        {
            return bAllowPlayerJump;
        }
        set
        {
            bAllowPlayerJump = value;

            if (Instance != null)
            {
                Instance.JumpButton.Visible = bAllowPlayerJump;
            }
        }
    }

    /// <summary>
    /// Write-only. Turning the GameObject off also stops its Update calls and any coroutines
    /// running on it.
    /// </summary>
    public bool Visible
    {
        set
        {
            CachedGameObject.SetActive(value);
        }
    }

    public QuestTaskData ActiveTask
    {
        get
        {
            return activeTask;
        }
    }

    /// <summary>
    /// Can only be set inside HUD and is null until it is first set.
    /// </summary>
    public UITargetData CurrentTarget { get; private set; }

    public AudioManager AudioManager
    {
        get
        {
            return audioManager;
        }
    }

    /// <summary>
    /// Read-only views of the construction and fence flags; they change only through the private
    /// fields.
    /// </summary>
    public bool CanCurrentConstructionBeBuilt
    {
        get
        {
            return bConstructionCanBeBuilt;
        }
    }

    public bool CanCurrentFenceBeUpgraded
    {
        get
        {
            return bFenceCanBeUpgraded;
        }
    }

    /// <summary>
    /// Write-only; it sets the flag and shows or hides all four fishing widgets together.
    /// </summary>
    public bool IsFishing
    {
        set
        {
            bFishing = value;
            FishCatchingBackground.Visible = bFishing;
            FishCatchingArea.Visible = bFishing;
            FishCatchingSlider.Visible = bFishing;
            FishCatchingTexture.Visible = bFishing;
        }
    }

    #endregion

    #region private properties

    /// <summary>
    /// Clamps the factor to 0..1 and scales the crosshair linearly from its default size at 0 to
    /// HUDMaxCrosshairScaleFactor times that size at 1. Example: a factor of 0.5, a maximum of 2
    /// and a default of 32 by 32 give a scale of 1.5 and a 48 by 48 crosshair.
    /// </summary>
    private float CrosshairScaleFactor
    {
        get
        {
            return crosshairScaleFactor;
        }
        set
        {
            // The equality check compares the incoming value before clamping, so passing 1.5 twice
            // recomputes the size each time, though the stored factor stays 1.
            if (crosshairScaleFactor != value)
            {
                crosshairScaleFactor = Mathf.Clamp01(value);
                float scale = 1.0f + crosshairScaleFactor * (settings.HUDMaxCrosshairScaleFactor - 1.0f);
                Crosshair.width = Mathf.RoundToInt(defaultCrosshairSize.x * scale);
                Crosshair.height = Mathf.RoundToInt(defaultCrosshairSize.y * scale);
            }
        }
    }

    /// <summary>
    /// The getter reads only the background's visibility. The setter switches every task detail
    /// widget and then syncs the keyword collision controls.
    /// </summary>
    private bool AreTaskDetailsVisible
    {
        get
        {
            return TaskDetailsBackground.Visible;
        }
        set
        {
            TaskDetailsBackground.Visible = value;
            TaskDetailsDescriptionLabel.Visible = value;
            TaskDetailsGradient.Visible = value;

            // Must start false. When value is false or activeTask is null, short-circuiting skips
            // IsFocusButtonRequired, so the flag keeps this value and the refuse button stays
            // hidden.
            bool bRefusable = false;
            // The quest log button appears only when there is more than one quest.
            TaskDetailsQuestLogButton.Visible = value && getQuestsCount() > 1;
            // This line must run before the refuse button line, because it is what fills
            // bRefusable; the focus and refuse buttons are never shown together.
            TaskDetailsFocusButton.Visible = value && activeTask != null && activeTask.IsFocusButtonRequired(out bRefusable) && !bRefusable;
            TaskRefuseButton.Visible = value && bRefusable;
            TaskDetailsCollisionControl.Visible = value;

            // Puts the keywords one depth step above the description label within the main panel's
            // range. Example: panel depth 5 and label depth 10 give 5 * 1000 + 10 + 1 = 5011.
            int keywordsDepth = MainPanel.depth * 1000 + TaskDetailsDescriptionLabel.depth + 1;
            // When hiding, the empty list is passed so the sync finds no keywords to keep.
            BetterList<BaseTaskData.OffsetData> offsets = value ? offsetsList : emptyOffsetsList;
            UI.SynchronizeKeywordCollisions(TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, keywordsDepth, ref offsets, ref keywordControlsList);
        }
    }

    #endregion

    #region Crosshair type

    /// <summary>
    /// The setter records a switch end time only when the type actually changes, so setting the
    /// same type again does not restart the switch.
    /// </summary>
    public CrosshairTypes CrosshairType
    {
        get
        {
            return crosshairType;
        }
        set
        {
            if (crosshairType != value)
            {
                crosshairType = value;
                crosshairChangeTime = Time.time + settings.HUDCrosshairSwitchDuration;
            }
        }
    }

    #endregion
}
