/*
 * A Unity component for the first-person player, with one live instance kept in Instance. It owns
 * hit points and runs the whole damage, death and resurrection flow. FixedUpdate polls gameplay
 * hotkeys and casts rays from TargetRayOrigins to pick the object the player may interact with.
 * Update runs the timed systems (morale, satiation, rain, thunder, observer mode, out-of-bounds
 * checks, the death sequence and distance-based activation of world objects), each on its own
 * "next…Time" deadline. Awake must run first: it sets Instance, loads the helper state and
 * subscribes to inventory changes. Start then resolves the cameras and weapon components that the
 * later methods read. A death passes through Die, embraceDeath and showDelayedDeathBox, and Update
 * completes it once deathBoxShowTime is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Anomalies;
using Debuffs;
using UnityEngine;

public class FPSPlayer : CachedMonoBehaviour
{
	/// <summary>
	/// Activation radius for objects that report IsInteractiveEntity in
	/// UpdateObjectRangeActivation, where it is squared before comparison. It is static, so a
	/// change applies to every scene.
	/// </summary>
	public static float StandaloneModeInteractiveObjectsRange = 160.0f;
	
	/// <summary>
	/// Restart walks each of these objects and disables every MonoBehaviour found beneath it.
	/// </summary>
	[HideInInspector] public GameObject[] children;
	public GameObject weaponCameraObj;
	[HideInInspector] public GameObject weaponObj;
	[HideInInspector] public GameObject painFadeObj;
	/// <summary>
	/// Prefab instantiated for every full-screen fade here: sleep, insanity warp, death, restart,
	/// return to base and the loading fade in Start.
	/// </summary>
	public GameObject levelLoadFadeObj;
	
	public float healthRegenMul;
	/// <summary>
	/// Hit points per second that Update passes to HealPlayer after multiplying by Time.deltaTime.
	/// For example, vitality 10 with healthRegenMul 0.2 gives 2 HP per second, so 1 HP over half a
	/// second.
	/// </summary>
	public float healthRegenRate { get { return GameClient.player.PlayerData.VitalityValue * healthRegenMul; } }
	
	public const double header = 61453.0d;
	public const double newHeader = 3735944941.0d; //0xdeadfeed
	public const string globalSaveName = "global.bin";
	/// <summary>
	/// File name that saveHelperState and loadHelperState pass to Useful.SaveFile and
	/// Useful.LoadFile.
	/// </summary>
	public const string helperStateName = "helperState.bin";
	public const string fogOfWarDataName = "fogOfWar";
	public const string playerAccountName = "account.bin";
	public const string masterSpawnerName = "spawn.bin";
	/// <summary>
	/// Middle part of the per-level dropped inventory file name built by
	/// GetDroppedInventoryFileName.
	/// </summary>
	public const string droppedItemsDataName = "droppedItems.bin";
	public const string constructionsName = "constructions.bin";
	
	/// <summary>
	/// Real seconds from showDelayedDeathBox until Update first reacts. It is measured on
	/// realtimeSinceStartup, so the slowed time scale during death does not stretch it.
	/// </summary>
	public const float DeathDuration = 4.0f;
	/// <summary>
	/// Length of the fade to black that showDelayedDeathBox starts when the player dies.
	/// </summary>
	public const float DeathFadeTime = 8.0f;
	/// <summary>
	/// Time scale used during the death delay, which gives a slow-motion effect until Update
	/// restores 1.0 before showing the death box.
	/// </summary>
	public const float DeathTimeScale = 0.35f;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Static callers such as OnHeardSound check it for null
	/// before use.
	/// </summary>
	public static FPSPlayer Instance {get; private set;}

	/// <summary>
	/// Health regeneration in Update starts only healthRegenDelay seconds after this time.
	/// Starvation and thirst ticks also refresh it.
	/// </summary>
	private float timeLastDamaged = 0.0f;
	/// <summary>
	/// UpdateHunger stamps lastHungerTime and UpdateThirst stamps lastThirstTime, so each gains one
	/// point per interval. The starve and thirst-damage times space out the damage ticks taken at
	/// the maximum.
	/// </summary>
	private float lastHungerTime;
	private float lastStarveTime;
	private float lastThirstTime;
	private float lastThirstDamTime;
	private float pausedTime;

	/// <summary>
	/// Backing flags for the IsInsane, IsInvulnerable, IsKnockedDown and QTEMode properties, whose
	/// setters act only when the value changes.
	/// </summary>
	private bool bInsane;
	private bool bInvulnerable;
	/// <summary>
	/// Set when an out-of-bounds check finds no terrain at all. If the next check finds the same,
	/// the player is killed with a fall.
	/// </summary>
	private bool bOutOfBounds;
	private bool bKnockedDown;
	private bool bQTEMode;
	/// <summary>
	/// When set, Update will not switch the time scale back from 0 to 1 once windows close.
	/// </summary>
	private bool bPaused;
	/// <summary>
	/// Makes the overweight popup appear once per overweight episode. It is cleared when the
	/// slowdown reaches zero or the debuff is removed.
	/// </summary>
	private bool bReportedOverweight;
	
	public bool usePlayerHunger = false;
	[HideInInspector] public float hungerPoints;
	public bool usePlayerThirst = false;
	[HideInInspector] public float thirstPoints;

	[HideInInspector] public bool bulletTimeActive;

	private float zoomStopTime;
	/// <summary>
	/// While zoomed the crosshair is hidden, and the screen kick from damage is divided by three.
	/// </summary>
	public bool zoomed;

	// Water Drop Effect
	private GameObject	rainDropsGameObject;
	private ParticleSystem rainDropsParticleSystem;
	
	private GameObject rainGameObject;
	
	private GameObject thunderGameObject;
	
	/// <summary>
	/// Screen water-drop filter on the weapon camera, used at quality level 3 and above. Lower
	/// quality levels use rainDropsParticleSystem instead.
	/// </summary>
	private CameraFilterPack_AAA_WaterDrop waterDrops;

	/// <summary>
	/// Where the player stands relative to a roof during rain. It drives the distortion transitions
	/// in updateRainEffect.
	/// </summary>
	private RainDropsStates rainDropsState;
	private float rainDropsStartTime = -1.0f;
	/// <summary>
	/// Distortion at the moment the roof state last changed. It is the start value for the
	/// 2.5-second transition.
	/// </summary>
	private float waterDropsInitialDistortion = -1.0f;
	/// <summary>
	/// Start time of the current roof transition. It is -1 when no transition is running.
	/// </summary>
	private float waterDropsStateChangedTime = -1.0f;

	/// <summary>
	/// At 100 the drops are invisible and updateRainEffect disables the filter. At 30
	/// (RainWaterDropsDistortion) they are fully visible. The 100 value also serves as the length
	/// of the upward roof-check ray.
	/// </summary>
	public const float DefaultWaterDropsDistortion = 100.0f;
	public const float RainWaterDropsDistortion = 30.0f;
	public const float WaterDropsDistortionChangeTime = 5.0f;
	public const float WaterDropsDistortionHouseChangeTime = 2.5f;

	private RainController rainController;
	private Transform rainTransform;

	/// <summary>
	/// Targets chosen by FixedUpdate on every physics step and read through CanPickObject and
	/// CanInteractWithConstruction. They are reset at each step before being set again.
	/// </summary>
	private IInteractiveEntity currentInteractiveEntity;
	private PickupObject currentPickupObject;
	private Throwable currentThrowableObject;

	/// <summary>
	/// The particle-system rain drops are rechecked every 0.1 s. Play or Stop is called only when
	/// the wanted state differs from bRainDropEffectIsPlaying.
	/// </summary>
	private float nextRainDropsCheckTime;
	private bool bRainDropEffectIsPlaying;

	private bool zoomStartState;
	private float zoomEnd;
	
	private bool zoomEndState;
	
	/// <summary>
	/// Computed in Awake from game hours. During the last observerModeFadeTime seconds of observer
	/// mode, the factor passed to g falls linearly from 1 to 0.
	/// </summary>
	private float observerModeFadeTime;

	/// <summary>
	/// Deadlines polled by Update. A value of 0 fires on the first check, and several branches skip
	/// their effect on that first pass by testing the old value for &gt; 0.
	/// </summary>
	private float nextCraftedItemsUpdateTime;
	private float nextFOWUpdateTime;

	private float nextGameTimeUpdate;
	private float nextHelperSystemTickTime;
	private float nextOutOfBoundsCheckTime;
	private float nextWaterCheckTime;
	private float nextMoralUpdateTime;
	private float nextSatiationUpdateTime;
	private float nextPlayerDamageTimeBecauseOfMorale;
	private float nextPlayerDamageTimeBecauseOfSatiation;
	private float nextTrapsTickTime;
	private float nextTravelledDistanceUpdateTime;
	private float nextMoraleFadeTime;
	
	/// <summary>
	/// Set by BlockWeapons. When Update reaches weaponsUnblockTime (real time) it lifts the block
	/// and runs the stored action once.
	/// </summary>
	private float weaponsUnblockTime;
	private float hotKeysUnblockTime;
	private Action weaponsUnblockAction;
	
	/// <summary>
	/// Set 0.7 s after Start. When Update reaches it, loadingFade fades in from black.
	/// </summary>
	private float loadingFadeInTime;

	/// <summary>
	/// 0 means no death sequence is running. Otherwise it is a realtimeSinceStartup deadline that
	/// Update moves forward once, when it adds DeathReasonController.
	/// </summary>
	private float deathBoxShowTime;
	/// <summary>
	/// Makes DeathReasonController be added only once per death. It is reset when the death box is
	/// shown.
	/// </summary>
	private bool bShownDeathReasonController;
	private float invulnerabilityEndTime;
	/// <summary>
	/// Hotkey debounce deadlines on realtimeSinceStartup, so they keep counting while the time
	/// scale is 0 and menus are open.
	/// </summary>
	private float beltHotKeyEnableTime;
	private float weaponHotKeyEnableTime;
	private float hudShortcutHotKeyEnableTime;
	private float throwableWeaponHotKeyEnableTime;
	private float interactHotKeyEnableTime;
	private float useHintHotKeyEnableTime;
	private float knockDownHotKeyEnableTime;
	private float exitHotKeyEnableTime;
	private float confirmationHotKeyEnableTime;
	private float cancelHotKeyEnableTime;
	
	/// <summary>
	/// Set by SetBattleMode. Update clears IsInBattleMode once game time passes it.
	/// </summary>
	private float battleModeEndTime;

	/// <summary>
	/// 0 means no knockdown is waiting to recover. While it is non-zero, morale and satiation ticks
	/// in Update are suspended.
	/// </summary>
	private float knockDownRecoveryTime;
	
	/// <summary>
	/// Together with resourcesUloadTimeOperation, limits memory-warning unloads to one running
	/// operation and one per 10 real seconds.
	/// </summary>
	private float lastResourcesUnloadTime;
	private float unusedAssetsUnloadTime;
	private AsyncOperation resourcesUloadTimeOperation;
	
	private float nextIAPSynchronizationTime;
	
	/// <summary>
	/// Day number on which the day-end sound last played at hour 0 and at hour 12, so each plays
	/// once per day.
	/// </summary>
	private int daySoundPlayedAtNight;
	private int daySoundPlayedAtDay;
	
	// Graphic console screenshots taking
	private bool bCanMakeScreenshot = true;
	/// <summary>
	/// Screenshot and UI-toggle state used with the makeScreenshot coroutine, which clears
	/// bCanMakeScreenshot while it runs.
	/// </summary>
	private float screenshotHotkeyEnableTime;
	
	private bool bHiddenUIParts = false;
	private float UIPartsToggleHotkeyEnableTime;
	
	private bool bShowUI = true;
	private float hideAllUIHotkeyEnableTime;
	
	/// <summary>
	/// Cleared after a successful throw and set again in Update when the throw key is released, so
	/// holding the key throws once.
	/// </summary>
	private bool bAllowThrowing = true;
	/// <summary>
	/// Starts true so inventory onChange events raised while Awake and Start load equipment do not
	/// apply the overweight debuff. Start clears it before the first real check.
	/// </summary>
	private bool bDisableOverweightDebuffUpdate = true;
	
	/// <summary>
	/// Cached so Update can compare the top window's type against it without calling typeof every
	/// frame.
	/// </summary>
	private Type infoBoxType = typeof(UIInfoBox);
	
	/// <summary>
	/// makeScreenshot sets each width/height pair in turn and takes one screenshot at each. Because
	/// the keys are widths, each width can hold only one height.
	/// </summary>
	public static readonly Dictionary<int, int> ScreenshotResolutions = new Dictionary<int, int>
	{
		{ 960, 640 },
		{ 1024, 768 },
		{ 1136, 640 },
		{ 1334, 750 },
		{ 1920, 1080 },
		{ 2208, 1242 }
	};
	
	public bool useAxisInput;

	public KeyCode jump;
	public KeyCode zoom;
	public KeyCode fireMode;
	public KeyCode holsterWeapon;
	public KeyCode selectWeapon1;
	public KeyCode selectWeapon2;
	public KeyCode selectWeapon3;
	public KeyCode selectWeapon4;
	public KeyCode selectWeapon5;
	public KeyCode selectWeapon6;
	public KeyCode selectWeapon7;
	public KeyCode selectWeapon8;
	public KeyCode selectWeapon9;
	public KeyCode selectWeapon10;
	public KeyCode dropWeapon;
	public KeyCode use;
	public KeyCode moveObject;
	public KeyCode throwObject;
	public KeyCode enterBulletTime;
	public KeyCode restartScene;

	// DEBUG KEYS
	public bool DEBUG_KEYS = true;
	public KeyCode finishDay = KeyCode.F9;
	public KeyCode QTETest = KeyCode.F10;
	public KeyCode knockDown = KeyCode.F11;
	public KeyCode takeOneScreenshot = KeyCode.L;
	public KeyCode takeOneScreenshotNoUI = KeyCode.N;
	public KeyCode takeScreenshot = KeyCode.X;
	public KeyCode takeScreenshotNoUI = KeyCode.V;
	public KeyCode toggleSomeUIPartsVisibility = KeyCode.Slash;
	public KeyCode hideAllUI = KeyCode.Alpha0;
	
	[HideInInspector] public string LoadedLevelName = string.Empty;
	
	[HideInInspector] public PlayerControlDisfunctionData DisfunctionData = new PlayerControlDisfunctionData();

	// jump/climb
	[HideInInspector] public FPSRigidBodyWalker FPSWalkerComponent;

	// main cam
	public Camera mainCamera;
	
	//weapon cam
	[HideInInspector] public Camera WeaponCamera;
	
	public Transform mainCamTransform;
	
	public Transform HorrorPlaceholder;
	
	/// <summary>
	/// Rays are cast from each origin in array order. The first origin whose ray finds something
	/// usable ends the search. Null entries are skipped.
	/// </summary>
	public Transform[] TargetRayOrigins;

	// internal
	private Ironsights IronsightsComponent;
	private PlayerWeapons PlayerWeaponsComponent;
	private WeaponBehavior WeaponBehaviorComponent;
	
	//character
	[HideInInspector] public CapsuleCollider Collision;

	/// <summary>
	/// Used by Update to add travelled distance every 0.1 s. TeleportToPosition overwrites it, so a
	/// teleport adds no distance.
	/// </summary>
	public Vector3 LastKnownPosition = Vector3.zero;

	public float hitPoints = 100.0f;
	public bool regenerateHealth = true;
	public float maxRegenHealth = 100.0f;
	/// <summary>
	/// Regeneration waits this many seconds after timeLastDamaged.
	/// </summary>
	public float healthRegenDelay = 7.0f;

	/// <summary>
	/// Hunger and thirst parameters. The damage amounts are negative because Update passes them to
	/// HealPlayer, which adds them to hitPoints.
	/// </summary>
	private float maxHungerPoints = 100.0f;
	public float hungerInterval = 7.0f;
	public float starveInterval = 3.0f;
	public float starveAmt = -5.0f;

	private float maxThirstPoints = 100.0f;
	public float thirstInterval = 7.0f;
	public float thirstDamInterval = 3.0f;
	public float thirstDamAmt = -5.0f;
	/// <summary>
	/// Earliest game time at which another pain sound may play. Each sound pushes it 0.5–0.75 s
	/// ahead.
	/// </summary>
	private float gotHitTimer = -1.0f;

	public Color PainColor = new Color(0.75f, 0.0f, 0.0f, 0.5f);
	/// <summary>
	/// Divisor in the damage camera-kick formula. With 0.016 the divisor is 0.16, so any damage of
	/// 2 or more already exceeds the 0.15 clamp.
	/// </summary>
	public float painScreenKickAmt = 0.016f;

	/// <summary>
	/// Written by GetWaterSpeedModifier every 0.1 s in Update on secondary maps. FixedUpdate reads
	/// IsInPuddle when deciding whether a water hit counts.
	/// </summary>
	[NonSerialized] [HideInInspector] public bool IsInWater;
	[NonSerialized] [HideInInspector] public bool IsInPuddle;
	[NonSerialized] [HideInInspector] public WaterFreeZoneTrigger.ZoneTypes PuddleZoneType;
	[NonSerialized] [HideInInspector] public float WaterDepth;

	// binoculars
	private bool zoomBtnState = true;
	/// <summary>
	/// zoomDelay is overwritten every Update from Ironsights.zoomMode: 0.4 for both, 0 for hold,
	/// 999 for toggle.
	/// </summary>
	private float zoomStart = -2.0f;
	private float zoomDelay = 0.4f; //time to wait when control button down (if mode both zoomDelay overridden automatically)
	public float bulletTimeSpeed = 0.35f; //Time speed for bullet time, 1=normal speed, 0= nothing moves		

	// reticles
	public Texture2D aimingReticle;
	public Texture2D pickupReticle;
	public Texture2D swapReticle;
	public Texture2D noPickupReticle;
	private Texture2D pickupTex;
	
	public GameObject PlayerBagPrefab;

	// collisions
	[HideInInspector] public LayerMask rayMask;
	
	[HideInInspector] public bool restarting;
	[HideInInspector] public bool IsInitialized;
	[HideInInspector] public bool IsInBattleMode;
	[HideInInspector] public bool IsPickupObjectsIsUnderPlayerFeet;
	
	//debuffs resistances related properties
	public AnimationCurve JammingProbabilityCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 0.7f, 1.0f, 0.0f));
	public AnimationCurve DullingProbabilityCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 0.7f, 1.0f, 0.0f));
	/// <summary>
	/// Used in lowerArmorDurability to turn how far durability has sunk below the break threshold
	/// (0..1) into a resistance decrease factor.
	/// </summary>
	public AnimationCurve ArmorResistancesDecreaseCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 0.7f, 1.0f, 0.0f));

	/// <summary>
	/// Keyed by morale value. Both curves use flat tangents, so at morale 15 the period is exactly
	/// halfway between the keys, (0.8 + 15) / 2 = 7.9 s.
	/// </summary>
	public AnimationCurve MoraleFadePeriod = new AnimationCurve(new Keyframe(0.0f, 0.8f), new Keyframe(30.0f, 15.0f));
	/// <summary>
	/// Alpha of the dark pulse at a given morale. At morale 15 it is (0.7 + 0.1) / 2 = 0.4. Toward
	/// 31 it falls below 0.1, and Update then skips the pulse.
	/// </summary>
	public AnimationCurve MoraleFadeAlpha = new AnimationCurve(new Keyframe(0.0f, 0.7f), new Keyframe(30.0f, 0.1f), new Keyframe(31.0f, -1.0f));
	
	/// <summary>
	/// Radius passed to the radiation controller on every physics step, around the player position.
	/// </summary>
	public float NearbyAnomalyMaxDistance = 5.0f;
	/// <summary>
	/// Typed damage is divided by 1 + vitality × VitalityProtection. With vitality 50 that divisor
	/// is 1.5.
	/// </summary>
	public float VitalityProtection = 0.01f;

	public bool autoItemsPickup = true;
	public bool crosshairEnabled = true;
	private Color pickupReticleColor = Color.white;
	private Color reticleColor = Color.white;
	private bool pickUpBtnState = true;

	private bool crosshairVisibleState = true;
	private bool crosshairTextureState;
	public bool useSwapReticle = true;
	
	// sounds
	public AudioClip painLittle;
	public AudioClip painBig;
	public AudioClip painDrown;
	public AudioClip gasp;
	public AudioClip catchBreath;
	public AudioClip die;
	public AudioClip dieDrown;
	public AudioClip jumpfx;
	public AudioClip enterBulletTimeFx;
	public AudioClip exitBulletTimeFx;
	public AudioClip knockDownSound;
	public AudioClip knockDownRecoverySound;
	public AudioClip[] CraftSounds;
	public AudioClip ItemPickupSound;
	public AudioClip ThrowableWeaponSound;
	
	/// <summary>
	/// All AudioSources on the player. The first is used as otherfx, whose pitch Update keeps equal
	/// to the time scale.
	/// </summary>
	[HideInInspector] private AudioSource[] aSources;
	private AudioSource otherfx;
	
	/// <summary>
	/// Loaded in Awake and saved on pause, on quit and on a non-story death.
	/// </summary>
	private HelperState helperState = new HelperState();
	
	/// <summary>
	/// Reusable buffers, cleared after each use, for per-frame work in UpdateObjectRangeActivation
	/// and lowerItemsDurability.
	/// </summary>
	private BetterList<AudioSource> audioSourcesList = new BetterList<AudioSource>();
	private BetterList<Item> tempItemsList = new BetterList<Item>();
	/// <summary>
	/// Activation changes collected during the scan of RespawnableObject.ActiveObjectsSet and
	/// applied in a second loop once the scan has finished.
	/// </summary>
	private Dictionary<RespawnableObject, bool> changedObjectsMap = new Dictionary<RespawnableObject, bool>();
	private BetterList<MobDistanceData> mobDataList = new BetterList<MobDistanceData>();

	/// <summary>
	/// Filled by RecipeData.GetCompatibleRecipeTypes inside canAccessConstruction and reused on
	/// each call.
	/// </summary>
	private HashSet<RecipeData.Types> compatibleRecipeTypes = new HashSet<RecipeData.Types>();
	
	/// <summary>
	/// Passed by ref to Useful.GetRandomSound so the chosen index persists between calls.
	/// </summary>
	private int lastCraftSoundIndex = -1;
	/// <summary>
	/// -1 marks "not yet shown". On the first Update the virus grade is pushed to the HUD without a
	/// popup.
	/// </summary>
	private int oldVirusGrade = -1;
	
	private bool bCanInteractWithConstruction;
	private bool bCanInteractWithPuddle;

	/// <summary>
	/// Input flags that other code can set. FixedUpdate consumes PickItem. The knockdown setter and
	/// startQTE set StandUp.
	/// </summary>
	public bool Fire;
	public bool Reload;
	public bool PickItem;
	public bool StandUp;

	/// <summary>
	/// When set, SaveHelperData does nothing, which also covers the quit and pause saves.
	/// </summary>
	public bool ForbidPlayerDataSave;
	
	/// <summary>
	/// Artifact reactions are recomputed every ArtUpdatePeriod real seconds.
	/// </summary>
	[NonSerialized] private float NextArtUpdateTime;
	[NonSerialized] private float ArtUpdatePeriod = 0.1f;
	
	/// <summary>
	/// Static state survives scene reloads. bPlayerDied turns into IsRevived in the next Start.
	/// OnDestroy resets the rain and thunder flags because their objects die with the scene.
	/// </summary>
	private static bool bPlayerDied;
	private static bool bRaining;
	private static bool bThunderAndLightning;
	private static bool bCompletedGameCenterSynchronization;

	/// <summary>
	/// Global mode flags read by other systems. OnDestroy resets IsObserverMode and
	/// PlayerWasRessurected.
	/// </summary>
	public static bool IsHorrificDeath;
	public static bool IsObserverMode;
	public static bool ObserverModeRequested;
	public static bool AreDebuffPopupsBlocked;
	public static bool DisableOverweight;
	public static bool PlayerWasRessurected;
	public static bool GodMode;
	
	/// <summary>
	/// Update checks the version-mismatch and the two corrupted-save flags, stops time and shows a
	/// message until the player confirms.
	/// </summary>
	public static bool ReportCorruptedGlobalSave;
	public static bool ReportCorruptedSave;
	public static bool ReportCorruptedSaveCheckpointRecovery;
	public static bool ReportSaveVersionsMismatch;
	public static bool ReportSuccessfulIAPTransactionsRecovery;
	public static bool ReportFailedIAPTransactionsRecovery;
	public static bool ReportCorruptedSpawnerSave;
	
	/// <summary>
	/// 0 means the overweight highlight is not scheduled. Otherwise Update calls
	/// hilightInventoryButton when game time reaches it.
	/// </summary>
	private float nextInventoryButtonHilightTime;
	
	/// <summary>
	/// Spaces out item pickup sounds by GameSettings.ItemPickupSoundDelayTime real seconds.
	/// </summary>
	private float nextItemPickupSoundPlayTime;

	/// <summary>
	/// Last computed water speed factor, 1.0 on dry land.
	/// </summary>
	[NonSerialized] [HideInInspector] public float WaterSpeedModifier = 1.0f;
	[NonSerialized] [HideInInspector] public DeathReason LastDeathReason = DeathReason.UNKNOWN;
	[NonSerialized] [HideInInspector] public bool HasPlayerCommitedSuicide;

	/// <summary>
	/// Cached singletons taken in Awake. g may be null, and every use checks it first.
	/// </summary>
	private NoiseDetector noiseDetector;
	private GlobalPlayerData globalPlayerData;
	private DayController dayController;
	private G g;
	
	/// <summary>
	/// A non-null overweightDebuff means the player is overweight, as IsOverweight reports.
	/// blackoutDebuff exists only while morale is at or below the insanity threshold.
	/// </summary>
	private TimeDependentDebuff overweightDebuff;
	private BlackoutDebuff blackoutDebuff;
	
	/// <summary>
	/// deathFade is faded in by Arise or reused by ReturnToBase. delayedDeathFade and
	/// resurrectionFade belong to the death sequence in Update. loadingFade is the black screen
	/// shown at scene start.
	/// </summary>
	private LevelLoadFade deathFade;
	private LevelLoadFade delayedDeathFade;
	private LevelLoadFade resurrectionFade;
	private LevelLoadFade loadingFade;
	
	/// <summary>
	/// Created in Start around the player transform and the noise detector's range and memory
	/// modifier.
	/// </summary>
	[HideInInspector]
	public AgressionLevelSList Agression;

	[HideInInspector]
	public float LocationEntryTime;
	
	public float HP { get { return hitPoints; } }
	
	public HelperState HelperState { get { return helperState; } }
	
	/// <summary>
	/// Write-only switch for bit 27 of the main camera culling mask: OR sets it, AND with the
	/// complement clears it.
	/// </summary>
	public bool IsGrassVisible
	{
		set
		{
			if (value)
			{
				mainCamera.cullingMask |= 1 << 27;
			}
			else
			{
				mainCamera.cullingMask &= ~(1 << 27);
			}
		}
	}
	
	/// <summary>
	/// GodMode forces reads to true but never changes bInvulnerable. Setting true starts a timer of
	/// PlayerInvulnerabilityDuration that Update ends. Setting false refreshes health and plays the
	/// critical animation.
	/// </summary>
	public bool IsInvulnerable
	{
		get { return GodMode ? true : bInvulnerable; }
		set
		{
			if (bInvulnerable != value)
			{
				bInvulnerable = value;
				HUD.Instance.UpdateHealth();
				if (!bInvulnerable) { HUD.Instance.PlayCriticalHealthChangeAnimation(); }
				invulnerabilityEndTime = bInvulnerable ? Time.time + GameSettings.S.PlayerInvulnerabilityDuration : 0.0f;
			}
		}
	}
	
	/// <summary>
	/// On a change it requests StandUp, blocks gestures and informs mouse look. This setter never
	/// unblocks gestures; Die and stopQTE do.
	/// </summary>
	public bool IsKnockedDown
	{
		get { return bKnockedDown; }
		set
		{
			if (bKnockedDown != value)
			{
				bKnockedDown = value;
				StandUp = true;
				FPSGestures.AreGesturesBlocked = true;
				FPSWalkerComponent.SmoothMouseLookComponent.IsKnockDownInProgress = true;
				FPSWalkerComponent.SmoothMouseLookComponent.IsPlayerKnockedDown = bKnockedDown;
				
				if (bKnockedDown && knockDownSound != null)
				{
					AudioSource.PlayClipAtPoint(knockDownSound, mainCamTransform.position);
				}
				else if (!bKnockedDown && knockDownRecoverySound != null)
				{
					AudioSource.PlayClipAtPoint(knockDownRecoverySound, mainCamTransform.position);
				}
			}
		}
	}
	
	/// <summary>
	/// Becoming insane starts the warp sequence. Becoming sane (Update does this when knockdown
	/// recovery ends) shows the recovery message.
	/// </summary>
	public bool IsInsane
	{
		get { return bInsane; }
		set
		{
			if (bInsane != value)
			{
				bInsane = value;
				if (bInsane)
				{
					InitiateInsaneWarp();
				}
				else
				{
					UIMessageBox.Show(new UIMessageBoxSettings()
					{
						Mode = UIMessageBox.Modes.OK,
						Message = Locale.Instance.Get("UI/Messages/InsaneKnockdownRecovery"),
						LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
					});
				}
			}
		}
	}
	
	/// <summary>
	/// If windows are open, QTE start is deferred until they finish closing, through
	/// UIWindowsManager.OnAnimationsEnd. Otherwise it starts at once. Turning it off tears the QTE
	/// down.
	/// </summary>
	public bool QTEMode
	{
		get { return bQTEMode; }
		set
		{
			if (bQTEMode != value)
			{
				bQTEMode = value;
				if (bQTEMode)
				{
					if (UIWindowsManager.TopWindow != null)
					{
						if (HUD.Instance != null) { HUD.Instance.OnAllWindowsClosure(); }
						UIWindowsManager.OnAnimationsEnd = startQTE;
						UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
					}
					else
					{
						startQTE();
					}
				}
				else
				{
					stopQTE();
				}
			}
		}
	}
	
	public bool IsDead { get; private set; }
	public bool IsRevived { get; private set; }
	public bool AreWeaponsBlocked { get; private set; }
	
	/// <summary>
	/// Lets the next Update run Game Center synchronization again.
	/// </summary>
	public static void ResetGameCenterSynchronization()
	{
		bCompletedGameCenterSynchronization = false;
	}
	
	public static bool IsDarkNight()
	{
		return GameClient.player.PlayerData.IsDarkNight;
	}
	
	public static bool IsRaining()
	{
		return bRaining;
	}
	
	/// <summary>
	/// Rebuilds the rain-drop effect while raining, so a changed quality or effects setting takes
	/// effect.
	/// </summary>
	public void OnEffectsChanged()
	{
		if (bRaining) { initializeRainDrops(); }
	}
	
	/// <summary>
	/// Both methods store the flag in PlayerData and return early when it already has the requested
	/// value.
	/// </summary>
	public void StartDarkNight()
	{
		if (!GameClient.HasPlayer) { return; }
		if (GameClient.player.PlayerData.IsDarkNight) { return; }
		
		GameClient.player.PlayerData.IsDarkNight = true;
	}
	
	public void StopDarkNight()
	{
		if (!GameClient.HasPlayer) { return; }
		if (!GameClient.player.PlayerData.IsDarkNight) { return; }
		
		GameClient.player.PlayerData.IsDarkNight = false;
	}
	
	/// <summary>
	/// The end time goes into PlayerData, so Start can resume thunder with the remaining duration
	/// after a reload. updateThunderAndLightningEffect stops it when time runs out.
	/// </summary>
	public void StartThunderAndLightning(float durationInSeconds)
	{
		if (bThunderAndLightning) { return; }
		if (!GameClient.HasPlayer) { return; }
		
		bThunderAndLightning = true;
		
		PlayerData playerData = GameClient.player.PlayerData;
		playerData.ThunderEffectEndTime = Time.time + durationInSeconds;
		
		GameObject lightningPrefab = Resources.Load<GameObject>("Rain/Lightning");
		thunderGameObject = (GameObject)Instantiate(lightningPrefab);
	}
	
	/// <summary>
	/// Clears the flag and end time, then destroys the lightning object if one exists.
	/// </summary>
	public void StopThunderAndLightning()
	{
		if (!bThunderAndLightning) { return; }
		if (!GameClient.HasPlayer) { return; }
		
		bThunderAndLightning = false;
		
		PlayerData playerData = GameClient.player.PlayerData;
		playerData.ThunderEffectEndTime = -1.0f;
		
		if (thunderGameObject != null)
		{
			Destroy(thunderGameObject);
			thunderGameObject = null;
		}
	}
	
	/// <summary>
	/// Records start, end and fade times in PlayerData for updateRainEffect and for Start after a
	/// reload. Rain sound starts at volume 0 and fades in from there.
	/// </summary>
	public void StartRain(float durationInSeconds, float fadeInDuration, float fadeOutDuration)
	{
		if (bRaining) { return; }
		if (!GameClient.HasPlayer) { return; }
		
		bRaining = true;
		
		PlayerData playerData = GameClient.player.PlayerData;
		playerData.RainEffectStarTime = Time.time;
		playerData.RainEffectEndTime = Time.time + durationInSeconds;
		playerData.RainFadeInTime = fadeInDuration;
		playerData.RainFadeOutTime = fadeOutDuration;
		
		// Campfires and fireplaces are told that rain started. StopRain reverses this.
		Campfire.ProcessRaining(true);
		Fireplace.ProcessRaining(true);
		
		GameObject rainPrefab = Resources.Load<GameObject>("Rain/Rain_Standalone");
		rainGameObject = (GameObject)Instantiate(rainPrefab);
		if (rainGameObject != null)
		{
			rainController = rainGameObject.GetComponent<RainController>();
			rainTransform = rainGameObject.transform;
			
			if (rainController) { rainController.SetRainSoundVolumeFactor(0.0f); }
		}
		
		// Sets up the drop effect for the current quality level and runs one rain update
		// immediately.
		initializeRainDrops();
	}
	
	/// <summary>
	/// Quality 3 and above uses the camera water-drop filter, added to the weapon camera if
	/// missing. Lower quality uses a particle prefab parented to the weapon camera at its near clip
	/// plane. Both start from "no visible drops".
	/// </summary>
	private void initializeRainDrops()
	{
		if (QualitySettings.GetQualityLevel() >= 3)
		{
			if (waterDrops == null)
			{
				waterDrops = weaponCameraObj.GetComponent<CameraFilterPack_AAA_WaterDrop>();
				if (waterDrops == null)
				{
					waterDrops = weaponCameraObj.AddComponent<CameraFilterPack_AAA_WaterDrop>();
				}
			}
			
			// Starting at 100 means the first updateRainEffect ramps distortion down from
			// invisible over five seconds.
			waterDrops.Distortion = DefaultWaterDropsDistortion;
			rainDropsState = RainDropsStates.DEFAULT;
			waterDrops.enabled = globalPlayerData.Settings.AllowEffects;
			rainDropsStartTime = Time.time;
		}
		else
		{
			if (rainDropsGameObject == null)
			{
				GameObject rainDropsPrefab = Resources.Load<GameObject>("Rain/RainDrops");
				rainDropsGameObject = (GameObject)Instantiate(rainDropsPrefab);
				if (rainDropsGameObject != null)
				{
					Transform rainDropsTransform = rainDropsGameObject.transform;
					rainDropsTransform.parent = WeaponCamera.transform;
					rainDropsTransform.localPosition = new Vector3(0.0f, 0.0f, WeaponCamera.nearClipPlane);
					rainDropsTransform.localRotation = Quaternion.identity;
					rainDropsTransform.localScale = Vector3.one;
					
					rainDropsParticleSystem = rainDropsGameObject.GetComponentInChildren<ParticleSystem>();
				}
			}
			
			if (rainDropsParticleSystem != null)
			{
				// Stopped here and checked on the next update, so drops start only if the player
				// is not under a building.
				rainDropsParticleSystem.Stop(true);
				nextRainDropsCheckTime = Time.time;
				bRainDropEffectIsPlaying = false;
			}
		}
		
		updateRainEffect(GameClient.player);
	}
	
	/// <summary>
	/// Moves the end time forward to now plus the fade. For example, a 3 s fade gives volume factor
	/// remaining/3 until updateRainEffect sees the end and calls StopRain.
	/// </summary>
	public void StopRainWithFadeOut(float fadeOutDuration)
	{
		if (!bRaining) { return; }
		if (!GameClient.HasPlayer) { return; }
		
		GameClient.player.PlayerData.RainEffectEndTime = Time.time + fadeOutDuration;
		GameClient.player.PlayerData.RainFadeOutTime = fadeOutDuration;
		
		updateRainEffect(GameClient.player);
	}
	
	/// <summary>
	/// Clears the flag and times, tells fires the rain ended, destroys the rain objects and
	/// disables the filter. The filter is kept so it can be reused.
	/// </summary>
	public void StopRain()
	{
		if (!bRaining) { return; }
		if (!GameClient.HasPlayer) { return; }
		
		bRaining = false;
		
		PlayerData playerData = GameClient.player.PlayerData;
		playerData.RainEffectStarTime = -1.0f;
		playerData.RainEffectEndTime = -1.0f;
		
		Campfire.ProcessRaining(false);
		Fireplace.ProcessRaining(false);
		
		if (rainDropsGameObject != null)
		{
			Destroy(rainDropsGameObject);
			rainDropsGameObject = null;
			rainDropsParticleSystem = null;
		}
		
		if (rainGameObject != null)
		{
			Destroy(rainGameObject);
			rainGameObject = null;
			rainTransform = null;
			rainController = null;
		}
		
		if (waterDrops != null)
		{
			waterDrops.enabled = false;
		}
	}
	
	public void OnFinishedNonDefaultFlashback(bool bSkipped)
	{
		if (bSkipped)
		{
			// After a skipped flashback, hotkeys stay blocked for 0.3 s of game time. Update lifts
			// the block.
			hotKeysUnblockTime = Time.time + 0.3f;
		}
		
		// Runs one Update pass immediately, without waiting for the next frame.
		Update();
	}
	
	/// <summary>
	/// Knocks the player down and blocks UI input for the duration. FinishHorrificDeath kills the
	/// player if they are still alive afterwards.
	/// </summary>
	public void StartHorrificDeath()
	{
		IsHorrificDeath = true;
		IsKnockedDown = true;
		UI.IsInputBlocked = true;
	}
	
	public void FinishHorrificDeath()
	{
		IsHorrificDeath = false;
		UI.IsInputBlocked = false;
		
		if (!IsDead && hitPoints > 0.0f)
		{
			Annihilate();
		}
	}
	
	/// <summary>
	/// Picks the first NPC that AI.GetNPCSNearPlayer reports, turns the camera toward its head and
	/// locks mouse look. It then hides the HUD and adds a QTE controller in one of three random
	/// modes.
	/// </summary>
	private void startQTE()
	{
		BetterList<NearbyMobData> nearbyMobs = new BetterList<NearbyMobData>();
		AI.GetNPCSNearPlayer(225.0f, false, ref nearbyMobs);
		if (nearbyMobs.size == 0)
		{
			Debug.LogError("Can't start QTE mode - no mobs are nearby!");
			// Written directly instead of through QTEMode, so stopQTE is not run for a QTE that
			// never started.
			bQTEMode = false;
			return;
		}
		
		BetterAI.QTEMob = nearbyMobs.size > 0 ? nearbyMobs.buffer[0].Trans : null;
		
		CharacterDamage characterDamage = BetterAI.QTEMob.GetComponent<CharacterDamage>();
		float headDistance = characterDamage != null ? characterDamage.MinDistanceToHead : 1.0f;
		// The look target is raised by the mob's MinDistanceToHead, or by 1 unit when the mob has
		// no CharacterDamage.
		FPSWalkerComponent.SmoothMouseLookComponent.transform.LookAt(BetterAI.QTEMob.position + Vector3.up * headDistance);
		FPSWalkerComponent.SmoothMouseLookComponent.IsBlocked = true;
		
		HUD.Instance.Visible = false;
		StandUp = true;
		FPSGestures.AreGesturesBlocked = true;
		
		// Random.Range with integers excludes the maximum, so the mode is 0, 1 or 2.
		QTEModes mode = (QTEModes)UnityEngine.Random.Range(0, 3);
		QTEController.AddToScene(mode);
	}
	
	/// <summary>
	/// Destroys the QTE controller and restores the HUD, gestures and mouse look.
	/// </summary>
	private void stopQTE()
	{
		Destroy(QTEController.Instance.CachedGameObject);
		HUD.Instance.Visible = true;
		BetterAI.QTEMob = null;
		FPSGestures.AreGesturesBlocked = false;
		FPSWalkerComponent.SmoothMouseLookComponent.IsBlocked = false;
	}
	
	/// <summary>
	/// Forwards heard sounds to the aggression list together with the player's hearing modifier. It
	/// is ignored until Start has created Agression.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		if (Instance == null || Instance.Agression == null) { return; }
		
		Instance.Agression.HearSound(data, Instance.noiseDetector.PlayerHearingModifier, true);
	}
	
	public AudioClip GetRandomCraftSound()
	{
		return Useful.GetRandomSound(ref CraftSounds, ref lastCraftSoundIndex);
	}
	
	public void SaveHelperData()
	{
		if (ForbidPlayerDataSave) { return; }
		
		saveHelperState();
	}
	
	public void LoadHelperData()
	{
		loadHelperState();
	}

	/// <summary>
	/// Raycast-based interaction and gameplay hotkeys run only when the HUD exists, no QTE or menu
	/// is active and no window is open or animating. The crosshair and pick-up state below are
	/// updated on every step.
	/// </summary>
	void FixedUpdate()
	{
		Anomalies.RadiationEffectController.UpdateRadiation(CachedTransform.position, NearbyAnomalyMaxDistance);

		// Only Update clears hotKeysUnblockTime, so this stays true until the next Update passes
		// the deadline.
		bool bHotKeysBlocked = hotKeysUnblockTime > 0.0f;
		
		if (HUD.Instance != null && !QTEMode && !UIWindowsManager.IsAnimating &&
		    UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty && IngameMenuController.Instance == null)
		{
			 // Belt slots hotkeys
			if (!bHotKeysBlocked && Time.realtimeSinceStartup >= beltHotKeyEnableTime)
			{
				// Each belt key is tested separately. A successful slot use sets a 0.1 s real-time
				// debounce, but several keys held in the same step can each fire before it takes
				// effect.
				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot1.Code) && HUD.Instance.UseBeltSlot(0))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot2.Code) && HUD.Instance.UseBeltSlot(1))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot3.Code) && HUD.Instance.UseBeltSlot(2))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}

				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot4.Code) && HUD.Instance.UseBeltSlot(3))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}

				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot5.Code) && HUD.Instance.UseBeltSlot(4))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot6.Code) && HUD.Instance.UseBeltSlot(5))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.UseBeltSlot7.Code) && HUD.Instance.UseBeltSlot(6))
				{
					beltHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
			}
			
			// Weapon hot keys
			if (!bHotKeysBlocked && Time.realtimeSinceStartup >= weaponHotKeyEnableTime && !AreWeaponsBlocked && !IsObserverMode)
			{
				// The slot numbers passed to SelectWeapon are 8 for unarmed, 5 for knife, 11 for
				// farming tools and 6 for light weapon.
				if (Input.GetKey(globalPlayerData.HotKeySettings.SelectUnarmedWeapon.Code))
				{
					GameClient.player.InventorySlots.SelectWeapon(8);
					weaponHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.SelectKnifeWeaponSlot.Code))
				{
					GameClient.player.InventorySlots.SelectWeapon(5);
					weaponHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.SelectFarmingToolsSlot.Code))
				{
					GameClient.player.InventorySlots.SelectWeapon(11);
					weaponHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
					
				if (Input.GetKey(globalPlayerData.HotKeySettings.SelectLightWeaponSlot.Code))
				{
					GameClient.player.InventorySlots.SelectWeapon(6);
					weaponHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
			}

			// HUD shortcut hotkey
			if (!bHotKeysBlocked && Time.realtimeSinceStartup >= hudShortcutHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.UseCurrentShortcut.Code) && CraftController.Instance == null)
			{
				// Disabled while crafting. The 0.3 s debounce keeps a held key from firing on
				// every physics step.
				HUD.Instance.UseCurrentShortcut();
				hudShortcutHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
			}

			// Throwables controls
			if (!bHotKeysBlocked && Input.GetKey(globalPlayerData.HotKeySettings.UseThrowableWeapon.Code) && bAllowThrowing && !IsObserverMode)
			{
				// In tutorial story mode, throwing needs IsWeaponThrowingAvailable. In other modes
				// it is always allowed.
				if (!GlobalPlayerData.S.IsTutorialStoryMode() || GameClient.player.PlayerData.IsWeaponThrowingAvailable)
				{
					if (HUD.Instance.ThrowThrowable())
					{
						bAllowThrowing = false;
					}
				}
			}
			
			// Cycles the selected throwable, at most once per 0.3 real seconds.
			if (!bHotKeysBlocked && Time.realtimeSinceStartup >= throwableWeaponHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.ChangeThrowableWeapon.Code))
			{
				HUD.Instance.SelectNextThrowableWeapon();
				throwableWeaponHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
			}
			
			RaycastHit hit = new RaycastHit();
			// Layers the interaction rays can hit. Some bits are labeled in the code; the rest are
			// written as they stand.
			int InteractionLayerMask = (1 << 0) | (1 << 4/*Water*/) | (1 << 9) | (1 << 10/*Terrain*/) | (1 << 12/*Construction*/) | (1 << 13) |
			                           (1 << 19) | (1 << 27) | (1 << 28/*Items*/) | (1 << 29/*InteractiveObject*/) | (1 << 30) | (1 << 31/*Pickupable*/);
			CharacterDamage characterDamage = null;
			Construction construction = null;
			EntityController entityController = null;
			ObjectInteractionTrigger objectInteractionTrigger = null;
			PickupObject pickupObject = null;
			QuestGiver questGiver = null;
			ConstructionPlaceholderTrigger constructionPlaceholderTrigger = null;
			Sanctuary sanctuary = null;
			Throwable throwable = null;
			WarehouseTrigger warehouse = null;
			// Only set when the ray hits the water layer while the player already stands in a
			// puddle.
			bool bIsWaterClosest = false;
			bool bSomethingVisible = false;
			
			// For each origin a 6-unit ray looks first for a placeholder trigger that has an
			// optional button. Then a 3-unit ray collects interactive components from the hit
			// object, or from its parent where checked. The loop stops at the first origin that
			// yields something.
			for (int i = 0; i < TargetRayOrigins.Length; i++)
			{
				Transform rayOrigin = TargetRayOrigins[i];
				
				if (rayOrigin == null)
					continue;
				
				if (Physics.Raycast(rayOrigin.position, rayOrigin.forward, out hit, 6.0f, InteractionLayerMask))
				{
					constructionPlaceholderTrigger = hit.collider.gameObject.GetComponent<ConstructionPlaceholderTrigger>();
					if (constructionPlaceholderTrigger != null && constructionPlaceholderTrigger.OptionalInteractionButtonPlaceholder != null)
					{
						bSomethingVisible = true;
						break;
					}
				}
				
				if (Physics.Raycast(rayOrigin.position, rayOrigin.forward, out hit, 3.0f, InteractionLayerMask))
				{
					GameObject hitGameObject = hit.collider.gameObject;
					Transform hitGameObjectTransform = hitGameObject.transform;
					Transform hitGameObjectParentTransform = hitGameObjectTransform.parent;
				
					construction = hitGameObject.GetComponent<Construction>();
					entityController = hitGameObject.GetComponent<EntityController>();
					characterDamage = hitGameObject.GetComponent<CharacterDamage>();
					constructionPlaceholderTrigger = hitGameObject.GetComponent<ConstructionPlaceholderTrigger>();
					pickupObject = hitGameObject.GetComponent<PickupObject>();
					questGiver = hitGameObject.GetComponent<QuestGiver>();
					throwable = hitGameObject.GetComponent<Throwable>();
					if (throwable == null && hitGameObjectParentTransform != null) { throwable = hitGameObjectParentTransform.GetComponent<Throwable>(); }
					// A throwable that refuses interaction is treated as if none was hit.
					if (throwable != null && !throwable.CanInteract()) { throwable = null; }
				
					// Sanctuary, warehouse and interaction trigger are looked up only on the
					// resolved construction, which may be the parent of the hit collider.
					if (construction == null && hitGameObjectParentTransform != null) { construction = hitGameObjectParentTransform.GetComponent<Construction>(); }
					if (construction != null)
					{
						objectInteractionTrigger = construction.GetComponent<ObjectInteractionTrigger>();
						sanctuary = construction.GetComponent<Sanctuary>();
						warehouse = construction.GetComponent<WarehouseTrigger>();
					}
				
					if (entityController == null && hitGameObjectParentTransform != null) { entityController = hitGameObjectParentTransform.GetComponent<EntityController>(); }
					if (questGiver == null && hitGameObjectParentTransform != null) { questGiver = hitGameObjectParentTransform.GetComponent<QuestGiver>(); }
				
					if (hitGameObject.layer == 4 && FPSPlayer.Instance.IsInPuddle) { bIsWaterClosest = true; }
					
					if (construction != null || entityController != null || characterDamage != null || constructionPlaceholderTrigger != null ||
					    pickupObject != null || questGiver != null || throwable != null || bIsWaterClosest)
					{
						bSomethingVisible = true;
						break;
					}
				}
			}
			
			// Can't interact with construction or something else - check what is under player's feet for PickupObject or Throwable
			IsPickupObjectsIsUnderPlayerFeet = false;
			// When no ray found anything, the nearest PickupObject or Throwable overlapping a
			// sphere around the player capsule is used instead. A PickupObject on the same object
			// is preferred over a Throwable.
			if (!bSomethingVisible)
			{
				LayerMask itemsAndPickupableLayerMask = (1 << 28/*Items*/) | (1 << 9);
				
				// Radius is the length of the capsule bounds' extents vector, which reaches the
				// bounds' corners.
				Collider[] colliders = Physics.OverlapSphere(Collision.bounds.center, Collision.bounds.extents.magnitude, itemsAndPickupableLayerMask);
				float nearestDistance = float.MaxValue;
				for (int i = 0; i < colliders.Length; ++i)
				{
					Collider collider = colliders[i];
					GameObject go = collider.gameObject;
					if (go != null)
					{
						PickupObject foundPickupObject = go.GetComponent<PickupObject>();
						Throwable foundThrowable = foundPickupObject != null ? null : go.GetComponent<Throwable>();
						
						if (foundPickupObject != null || foundThrowable != null)
						{
							Vector3 positon = foundPickupObject != null ? foundPickupObject.CachedTransform.position : foundThrowable.CachedTransform.position;
							float distanceSqr = (positon - CachedTransform.position).sqrMagnitude;
							if ((pickupObject == null && throwable == null) || distanceSqr < nearestDistance)
							{
								if (foundPickupObject != null) { pickupObject = foundPickupObject; }
								else { throwable = foundThrowable; }
								nearestDistance = distanceSqr;
							}
						}
					}
				}
				
				// Set only when a PickupObject, not a Throwable, was chosen. Ray hits elsewhere
				// leave it false because this block is skipped.
				if (pickupObject != null) { IsPickupObjectsIsUnderPlayerFeet = true; }
			}
			
			// Checking for nonactivatable
			if (entityController != null && entityController.Type == EntityController.EntityTypes.POWER_SOURCE) { entityController = null; }
			
			// Setting hint and interactions related variables
			if (bIsWaterClosest)
			{
				// Hint text follows this priority: puddle, construction, entity, creature, pickup,
				// throwable, quest giver, placeholder. Otherwise it is cleared.
				HUD.Instance.SetTargetText(Locale.Instance.Get("UI/Interaction/Puddle"));
			}
			else if (construction != null)
			{
				// Constructions with ItemID -1 use ManualConstructionItemID to look up their shop
				// title.
				ShopItem shopItem = ShopsManager.S.GetAnyShopItem(construction.ItemID == -1 ? construction.ManualConstructionItemID : construction.ItemID);
				string constructionTitle = (shopItem != null) ? shopItem.Title : string.Empty;
				float TTL = construction.GetTTL();
				// A negative TTL means the construction has no lifetime to show.
				if (TTL >= 0.0f)
				{
					constructionTitle += " (" + Locale.Instance.Get("UI/Characteristics/CampLifeTime") + " " + DayController.RSecondsToString(TTL) + ")";
				}
				HUD.Instance.SetTargetText(constructionTitle);
			}
			else if (entityController != null)
			{
				// Power sources were set to null just above, so they never show a hint here.
				HUD.Instance.SetTargetText(Locale.Instance.Get("InteractiveObjects/" + entityController.Type));
			}
			else if (characterDamage != null)
			{
				HUD.Instance.SetTargetText(Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(characterDamage.ID)));
			}
			else if (pickupObject != null)
			{
				Item itemData = pickupObject.GetItemData();
				HUD.Instance.SetTargetText(itemData != null ? itemData.Title : string.Empty);
			}
			else if (throwable != null)
			{
				ShopItem shopItem = ShopsManager.S.GetAnyShopItem(throwable.ItemID);
				HUD.Instance.SetTargetText(shopItem != null ? shopItem.Title : string.Empty);
			}
			else if (questGiver != null)
			{
				HUD.Instance.SetTargetText(Locale.Instance.Get("UI/NoticeBoard"));
			}
			else if (constructionPlaceholderTrigger != null)
			{
				string craftState = string.Empty;
				if (constructionPlaceholderTrigger.Placeholder != null && constructionPlaceholderTrigger.Placeholder.IsCraftPaused &&
				   constructionPlaceholderTrigger.Placeholder.Recipe != null)
				{
					// Progress is the share of craft time already spent. For example, TTL 30 of a
					// 120 s recipe gives 1 − 0.25 = 0.75, shown as " (75%)".
					float progress = Mathf.Clamp01(1.0f - constructionPlaceholderTrigger.Placeholder.TTL / constructionPlaceholderTrigger.Placeholder.Recipe.GetActualCraftTime());
					craftState = " (" + Mathf.RoundToInt(progress * 100) + "%)";
				}
				ShopItem shopItem = ShopsManager.S.GetAnyShopItem(constructionPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
				HUD.Instance.SetTargetText(shopItem != null ? shopItem.Title + craftState : string.Empty);
			}
			else
			{
				HUD.Instance.SetTargetText(string.Empty);
			}
			
			// Interaction state is cleared every step, then set by priority: pickup, throwable,
			// interaction trigger, sanctuary, warehouse, accessible construction, placeholder,
			// puddle.
			bCanInteractWithConstruction = false;
			bCanInteractWithPuddle = false;
			currentInteractiveEntity = null;
			currentPickupObject = null;
			currentThrowableObject = null;
			
			if (pickupObject != null)
			{
				currentPickupObject = pickupObject;
			}
			else if (throwable != null)
			{
				currentThrowableObject = throwable;
			}
			else if (objectInteractionTrigger != null && objectInteractionTrigger.CanInteract())
			{
				// This branch enables interaction but leaves currentInteractiveEntity null.
				bCanInteractWithConstruction = true;
			}
			else if (sanctuary != null && sanctuary.CanInteract())
			{
				currentInteractiveEntity = sanctuary;
				bCanInteractWithConstruction = true;
			}
			else if (warehouse != null)
			{
				currentInteractiveEntity = warehouse;
				bCanInteractWithConstruction = true;
			}
			else if (construction != null && objectInteractionTrigger == null &&
				     sanctuary == null && warehouse == null && canAccessConstruction(construction))
			{
				// Plain constructions count only when no trigger, sanctuary or warehouse is
				// attached and canAccessConstruction allows access.
				currentInteractiveEntity = construction;
				bCanInteractWithConstruction = true;
			}
			else if (constructionPlaceholderTrigger != null)
			{
				currentInteractiveEntity = constructionPlaceholderTrigger;
				bCanInteractWithConstruction = true;
			}
			else if (bIsWaterClosest && canInteractWithPuddle())
			{
				bCanInteractWithPuddle = true;
			}

			// The interact key is ignored while input is blocked or while crafting, placement,
			// loading or the in-game menu is active.
			if (!UI.IsInputBlocked && CraftController.Instance == null && LoadingScreenController.Instance == null &&
			    PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null)
			{
				// Interactions
				if (!bHotKeysBlocked && Time.realtimeSinceStartup >= interactHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.Interact.Code))
				{
					// Acts on the interaction key in this order: pickup, throwable, trigger,
					// sanctuary, warehouse, puddle, construction, placeholder. The puddle is
					// checked before constructions here, unlike in the state above.
					if (pickupObject != null)
					{
						pickupObject.TryToPickItem();
					}
					else if (throwable != null)
					{
						throwable.TryToPick();
					}
					else if (objectInteractionTrigger != null && objectInteractionTrigger.CanInteract())
					{
						objectInteractionTrigger.TryToOpen();
					}
					else if (sanctuary != null && sanctuary.CanInteract())
					{
						sanctuary.Interact();
					}
					else if (warehouse != null)
					{
						warehouse.TryToOpen();
					}
					else if (bIsWaterClosest && canInteractWithPuddle())
					{
						InteractionWindow.ConstructionType = RecipeData.Types.PUDDLE;
						InteractionWindow.HeaderText = Locale.Instance.Get("UI/Interaction/Puddle");
						UIWindowsManager.OpenWindow<InteractionWindow>(UIWindow.AnimationTypes.FADE);
					}
					else if (construction != null && canAccessConstruction(construction))
					{
						// An InteractionWindow opens only for non-CONSTRUCTION types or when a
						// placeholder trigger was also hit. SimpleConstruction interacts directly.
						// A plain CONSTRUCTION does nothing here.
						if (construction.GetConstructionType() != RecipeData.Types.CONSTRUCTION ||
							constructionPlaceholderTrigger != null || construction is SimpleConstruction)
						{
							if (construction is SimpleConstruction)
							{
								SimpleConstruction simpleConstruction = (SimpleConstruction)construction;
								simpleConstruction.Interact();
							}
							else
							{
								InteractionWindow.CurrentConstruction = construction;
								InteractionWindow.ConstructionType = construction.GetConstructionType();
								ShopItem shopItem = ShopsManager.S.GetAnyShopItem(construction.ItemID == -1 ? construction.ManualConstructionItemID : construction.ItemID);
								InteractionWindow.HeaderText = shopItem != null ? shopItem.Title : string.Empty;
								UIWindowsManager.OpenWindow<InteractionWindow>(UIWindow.AnimationTypes.FADE);
							}
						}
					}
					else if (constructionPlaceholderTrigger != null)
					{
						// A paused craft resumes. A bonus recipe builds at once. Any other recipe
						// opens a confirmation window.
						if (constructionPlaceholderTrigger.Placeholder != null && constructionPlaceholderTrigger.Placeholder.IsCraftPaused)
						{
							constructionPlaceholderTrigger.ContinueCraft();
						}
						// Check whether recipe require more things to craft placeholder. If no - build without confiramtion window
						else if (constructionPlaceholderTrigger.Placeholder != null && constructionPlaceholderTrigger.Placeholder.Recipe.IsBonusRecipe)
						{
							HUD.Instance.BuildPlaceholder(constructionPlaceholderTrigger);
						}
						else
						{
							InteractionWindow.ConstructionType = RecipeData.Types.CONSTRUCTION;
							InteractionWindow.PlaceholderTrigger = constructionPlaceholderTrigger;
							ShopItem shopItem = ShopsManager.S.GetAnyShopItem(constructionPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
							InteractionWindow.HeaderText = shopItem != null ? shopItem.Title : string.Empty;
							UIWindowsManager.OpenWindow<InteractionWindow>(UIWindow.AnimationTypes.FADE);

						}
					}
					
					// The debounce is set after any press, even if nothing was there to interact
					// with.
					interactHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
				else if (!bHotKeysBlocked && Time.realtimeSinceStartup >= useHintHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.InteractWithNightMessage.Code) && HUD.Instance.CanInteractWithNightMessage())
				{
					// Reached only when the interact key is not pressed, because this is an
					// else-if.
					HUD.Instance.InteractWithNightMessage();
					useHintHotKeyEnableTime = Time.realtimeSinceStartup + 0.1f;
				}
			}
		}
		
		//crosshair
		// show when in sights or reloading and "reloading" or "zoomed"
		if(this.IronsightsComponent.reloading || this.zoomed)
		{
			// Hidden while reloading or zoomed, except during a melee swing delay or when unarmed.
			// crosshairVisibleState keeps the HUD from being written every step.
			if (this.WeaponBehaviorComponent.meleeSwingDelay == 0.0f && !this.WeaponBehaviorComponent.unarmed && this.crosshairVisibleState) //MeleeSwingDelay removes overlapping
			{
				HUD.Instance.Crosshair.Visible = false;
				this.crosshairVisibleState = false;
			}
		}
		// no real-time stuff and is not reloading or zoomed
		else if(this.WeaponBehaviorComponent.bulletsPerClip != this.WeaponBehaviorComponent.bulletsToReload && this.WeaponBehaviorComponent.reloadLastStartTime + this.WeaponBehaviorComponent.reloadLastTime < Time.time || this.WeaponBehaviorComponent.bulletsPerClip == this.WeaponBehaviorComponent.bulletsToReload)
		{
			// Shown again 0.2 s after zoom stops, once the clip is full or the last reload has
			// finished. In the condition above, && binds tighter than ||.
			if (!this.crosshairVisibleState && this.zoomStopTime + .2f < Time.time)
			{
				HUD.Instance.Crosshair.Visible = true;
				this.crosshairVisibleState = true;
			}
		}
		
		// The crosshair alpha is 0.5 only when the crosshair is enabled and the weapon asks for an
		// aiming crosshair. Otherwise it is 0.
		if (crosshairEnabled) 
		{
			if (WeaponBehaviorComponent.showAimingCrosshair) 
			{
				reticleColor.a = .5f;
				HUD.Instance.Crosshair.color = reticleColor;
			} 
			else 
			{
				reticleColor.a = 0f;
				HUD.Instance.Crosshair.color = reticleColor;
			}
		} 
		else 
		{
			reticleColor.a = 0f;
			HUD.Instance.Crosshair.color = reticleColor;
		}
		
		// True means the pickup reticle is showing. UpdateReticle(true) switches back to the
		// aiming reticle and clears the flag.
		if(crosshairTextureState)
			UpdateReticle(true);
		
		////pick up ////
		if(Input.GetKey(use) || PickItem)
		{
			// PickItem is a one-shot request: it is consumed here together with the held use key.
			pickUpBtnState = false;
			PickItem = false;
		}
		else
			pickUpBtnState = true;
		
		//disable picking text
		HUD.Instance.CanPickItem = false;
	}

	void OnDestroy()
	{
		// Undoes the Awake subscriptions so destroyed players get no callbacks.
		if (GameClient.HasPlayer)
		{
			GameClient.player.Inventory.onChange -= onPlayerInventoryChanged;
		}
		
		if (OutburstController.S != null)
		{
			OutburstController.S.OutburstEndCallback -= onSurgeEnd;
		}
		
		LoadedLevelName = string.Empty;
		LocationEntryTime = 0.0f;
		
		// Static flags are reset here because they outlive the scene. Start rebuilds rain and
		// thunder from the end times in PlayerData.
		Instance = null;
		
		PlayerWasRessurected = false;
		IsObserverMode = false;
		
		bRaining = false;
		bThunderAndLightning = false;
	}
	
	/// <summary>
	/// Helper state is saved on quit and when the app is paused, which on mobile is the last
	/// reliable point before the process may end.
	/// </summary>
	void OnApplicationQuit()
	{
		if (Instance != null)
		{
			SaveHelperData();
		}
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && Instance != null)
		{
			SaveHelperData();
		}
	}
	
	/// <summary>
	/// Starts at most one unload at a time and at most one every 10 real seconds. Update collects
	/// garbage and records the time once it finishes. A lastResourcesUnloadTime of 0 means no
	/// unload has happened yet.
	/// </summary>
	public void OnReceivedMemoryWarning()
	{
		if (resourcesUloadTimeOperation == null)
		{
			if (lastResourcesUnloadTime == 0.0f || Time.realtimeSinceStartup - lastResourcesUnloadTime >= 10.0f)
			{
				Debug.Log("Unloading unused assets, because application received memory warning");
				
				if (GridStreaming.S != null)
				{
					GridStreaming.S.ForceUnusedChunksUnload();
				}
				
				resourcesUloadTimeOperation = Resources.UnloadUnusedAssets();
			}
		}
	}
	
	public void OnTimeSkipped(float seconds)
	{
		// Each active timed effect has its end time moved earlier by the skipped seconds and is
		// re-evaluated at once. For example, rain with 600 s left and a 3600 s skip ends
		// immediately through StopRain.
		if (IsObserverMode)
		{
			GameClient.player.PlayerData.ObserverModeEndTime -= seconds;
			updateObserverMode(Time.time, GameClient.player, GameSettings.S);
		}
		
		if (bThunderAndLightning)
		{
			GameClient.player.PlayerData.ThunderEffectEndTime -= seconds;
			updateThunderAndLightningEffect(GameClient.player);
		}
		
		if (bRaining)
		{
			GameClient.player.PlayerData.RainEffectEndTime -= seconds;
			updateRainEffect(GameClient.player);
		}
	}
	
	public void TeleportToPosition(Vector3 pos)
	{
		CachedTransform.position = pos;
		// Updating LastKnownPosition keeps the jump out of the travelled-distance statistics.
		LastKnownPosition = pos;
		Camera.main.GetComponent<CameraKick>().TeleportToPosition(pos);
	}
	
	/// <summary>
	/// Rotation is applied to both the transform and mouse look, so mouse look does not snap back
	/// to its old angles.
	/// </summary>
	public void MoveAndRotate(Vector3 pos, Vector3 euler)
	{
		TeleportToPosition(pos);
		CachedTransform.eulerAngles = euler;
		FPSWalkerComponent.SmoothMouseLookComponent.SetRotation(euler);
	}
	
	/// <summary>
	/// Blacks out the screen and shows a message that closes after 1 s or on tap. The confirm
	/// callback warps the player, rerolls morale, lowers satiation and health, and knocks the
	/// player down until InsanityKnockdownRecoveryPeriod passes.
	/// </summary>
	public void InitiateInsaneWarp()
	{
		if (HUD.Instance != null) { HUD.Instance.ResetPopupMessages(); }
		
		GameObject levelLoadFade = Instantiate(levelLoadFadeObj) as GameObject;
		LevelLoadFade fade = levelLoadFade.GetComponent<LevelLoadFade>();
		// Screen goes black at once. The fade created here is faded in over 4 s after the warp.
		fade.ClearScreen(Color.black);
		
		UIMessageBoxSettings messageBoxSettings = new UIMessageBoxSettings();
		messageBoxSettings.Mode = UIMessageBox.Modes.OK;
		messageBoxSettings.Message = Locale.Instance.Get("UI/Messages/InsanityOverwhelms");
		messageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		messageBoxSettings.AutoClosurePeriod = 1.0f;
		messageBoxSettings.AllowClosureViaScreenTap = true;
		
		GameClient.player.PlayerStatistics.TotalInsanitySeizuresCount += 1;
		
		messageBoxSettings.OnLeftButtonClick = () =>
		{
			int mapIndex = 0;
			MiniMapWindow.GetCurrentMapData(CachedTransform.position, out mapIndex);
			MasterSpawner.S.WarpInsanePlayer(mapIndex);
			
			IsInvulnerable = true;
			TeleportToPosition(CachedTransform.position);
			fade.FadeIn(4.0f);
			
			// On secondary maps with hidden morale, morale is set to 100. Otherwise a random value
			// between the configured minimum and maximum is used.
			float morale = Useful.GetCurrentMapType() == MapTypes.SECONDARY && GameSettings.S.STORY2IsMoraleHidden ? 100.0f :
			               UnityEngine.Random.Range(GameSettings.S.InsanityMinMoraleAfterSeizure, GameSettings.S.InsanityMaxMoraleAfterSeizure);
			// ChangeMorale takes a delta, so the target minus the current value is passed. For
			// example, morale 5 with target 40 passes +35.
			GameClient.player.PlayerData.ChangeMorale(morale - GameClient.player.PlayerData.Morale, DeathReason.DEMORALIZATION);
			GameClient.player.PlayerData.ChangeSatiation(-GameSettings.S.InsanitySatiationReductionAfterSeizure, DeathReason.STARVATION);
			
			// Health drops only above the floor and never below it. For example, 80 HP, reduction
			// 30, floor 20 gives max(50, 20) = 50. 15 HP is left unchanged.
			if (hitPoints > GameSettings.S.InsanityMinHitPointsAfterSeizure)
			{
				hitPoints = Mathf.Max(hitPoints - GameSettings.S.InsanityHealthReductionAfterSeizure, (float)GameSettings.S.InsanityMinHitPointsAfterSeizure);
			}
			
			IsKnockedDown = true;
			
			if (blackoutDebuff != null)
			{
				blackoutDebuff.Clear(GameClient.player.PlayerData);
			}
			
			// Update clears the knockdown and insanity when this game time is reached.
			knockDownRecoveryTime = Time.time + GameSettings.S.InsanityKnockdownRecoveryPeriod;
			
			// The setter ignores assignments that do not change the value, so going false then
			// true is what restarts the invulnerability timer from now.
			IsInvulnerable = false;
			IsInvulnerable = true;
		};
		
		UIMessageBox.Show(messageBoxSettings);
	}
	
	/// <summary>
	/// Blacks out, closes all windows, advances the day clock and applies recoveries, then fades
	/// back in over 2 s. It always returns true.
	/// </summary>
	public bool Sleep(SleepSettingsData data)
	{
		GameObject levelLoadFade = Instantiate(levelLoadFadeObj) as GameObject;
		LevelLoadFade fade = levelLoadFade.GetComponent<LevelLoadFade>();
		fade.ClearScreen(Color.black);
		
		if (HUD.Instance != null) { HUD.Instance.OnAllWindowsClosure(); }
		UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.NONE, true);
		
		dayController.SleepHours(data.SleepingHours);
		
		float newHitPoints = hitPoints + data.HitPointsRecovery;
		// Recovery is capped by both the sleep setting and MaxHealth. For example, 40 HP + 50 with
		// caps 80 and 100 gives 80, so HealPlayer(40). Gains under 1 are skipped.
		float maxHitPoints = Mathf.Min((float)data.MaxHitPointsRecovery, GameClient.player.PlayerData.MaxHealth);
		if (newHitPoints > maxHitPoints) { newHitPoints = maxHitPoints; }
		if (newHitPoints - hitPoints >= 1.0f) { HealPlayer(newHitPoints - hitPoints); }
		
		// Morale is restored except on secondary maps where morale is hidden.
		if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
		{
			GameClient.player.PlayerData.ChangeMorale(data.MoraleRecovery, DeathReason.SLEEP);
		}
		
		// Satiation falls but not below the minimum. For example, 60 − 30 with minimum 20 gives
		// 30, a −30 change. At 10 with minimum 20 the computed 20 would be a gain, so the ≥ 1
		// check leaves it unchanged.
		float newSatiation = GameClient.player.PlayerData.Satiation - data.SatiationReduction;
		float minSatiation = Mathf.Max((float)data.MinSatiationReduction, 0.0f);
		if (newSatiation < minSatiation) { newSatiation = minSatiation; }
		if (GameClient.player.PlayerData.Satiation - newSatiation >= 1.0f)
		{
			GameClient.player.PlayerData.ChangeSatiation(newSatiation - GameClient.player.PlayerData.Satiation, DeathReason.SLEEP);
		}
		
		// The next allowed sleep time is the current full time plus the minimum delay multiplied
		// by 60.
		GameClient.player.PlayerData.NextSleepTime = dayController.CurrentFullTime + GameSettings.S.SleepingBagMinSleepDelay * 60;
		GameClient.player.PlayerStatistics.TotalSleepHours += data.SleepingHours;
		
		fade.FadeIn(2.0f);
		
		return true;
	}
	
	public void PlayItemPickupSound(Vector3 position)
	{
		if (ItemPickupSound != null)
		{
			// A zero time means no sound has played yet, so the first pickup always plays.
			if (nextItemPickupSoundPlayTime == 0.0f || Time.realtimeSinceStartup >= nextItemPickupSoundPlayTime)
			{
				AudioSource.PlayClipAtPoint(ItemPickupSound, position, 0.75f);
				nextItemPickupSoundPlayTime = Time.realtimeSinceStartup + GameSettings.S.ItemPickupSoundDelayTime;
			}
		}
	}
	
	/// <summary>
	/// Pushes the next helper tick 10000 real seconds ahead. If Update has not initialized yet, its
	/// first pass resets the tick to one second later.
	/// </summary>
	public void PreventHelperTicking()
	{
		nextHelperSystemTickTime = Time.realtimeSinceStartup + 10000.0f;
	}
	
	/// <summary>
	/// Restores normal time, starts a 2 s fade that loads the level, then disables every behaviour
	/// under children so nothing runs during the fade.
	/// </summary>
	public void Restart()
	{
		Time.timeScale = 1.0f;
		GameObject levelLoadFade = Instantiate(levelLoadFadeObj) as GameObject;
		levelLoadFade.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2.0f);
		
		restarting = true;
		
		foreach (GameObject child in children)
		{
			Component[] objects = child.GetComponentsInChildren<MonoBehaviour>();
			
			foreach (Component obj in objects)
			{
				MonoBehaviour mb = obj as MonoBehaviour;
				if (mb)
				{
					mb.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// false shows the pickup reticle texture and colour. true restores the aiming reticle.
	/// crosshairTextureState records which one is showing.
	/// </summary>
	private void UpdateReticle(bool reticleType)
	{
		if (!reticleType)
		{
			HUD.Instance.Crosshair.spriteName = (pickupTex != null) ? pickupTex.name : null;
			HUD.Instance.Crosshair.color = pickupReticleColor;
			crosshairTextureState = true;
		}
		else
		{
			HUD.Instance.Crosshair.spriteName = (aimingReticle != null) ? aimingReticle.name : null;
			HUD.Instance.Crosshair.color = reticleColor;
			crosshairTextureState = false;
		}
	}
	
	public void HealPlayer (float healAmt)
	{
		// A player below 1 HP counts as dead, and healing is ignored.
		if (hitPoints < 1.0f) { return; }
		
		float actualAmount = healAmt;
		// Healing is capped at MaxHP, and the animation uses the amount actually gained. For
		// example, 95 HP healing 10 with max 100 gains 5 and plays it. A negative amount just
		// lowers hitPoints.
		if (hitPoints + healAmt > GameClient.player.PlayerData.MaxHP)
		{
			actualAmount = GameClient.player.PlayerData.MaxHP - hitPoints;
			hitPoints = GameClient.player.PlayerData.MaxHP;
		}
		else
		{
			hitPoints += healAmt;
		}
		
		HUD.Instance.UpdateHealth();
		if (actualAmount >= 5.0f) { HUD.Instance.PlayCriticalHealthChangeAnimation(); }
	}

	/// <summary>
	/// Hunger and thirst points rise toward their maximum. Update deals damage while they sit at
	/// the maximum. Calls are ignored for a player below 1 HP.
	/// </summary>
	public void UpdateHunger (float hungerAmt)
	{
		if (hitPoints < 1.0f) { return; }
		
		if (hungerPoints + hungerAmt > maxHungerPoints)
		{
			hungerPoints = maxHungerPoints;
		}
		else
		{
			hungerPoints += hungerAmt;
		}

		lastHungerTime = Time.time;
	}

	public void UpdateThirst (float thirstAmt)
	{
		if (hitPoints < 1.0f) { return; }
		
		if (thirstPoints + thirstAmt > maxThirstPoints)
		{
			thirstPoints = maxThirstPoints;
		}
		else
		{
			thirstPoints += thirstAmt;
		}

		lastThirstTime = Time.time;
	}
	
	/// <summary>
	/// Applies typed or untyped damage after resistances, wears armor, plays feedback and calls Die
	/// below 1 HP. An untyped negative amount acts as healing.
	/// </summary>
	public void ApplyDamage(Transform attacker, float damage, DamageType damageType, DeathReason source, bool bFromDebuff = false,
	                        CharacterDamage.DamageDirection damageDirection = CharacterDamage.DamageDirection.UNKNOWN_SIDE,
	                        bool bRangedAttack = false, Color? painColor = null)
	{
		// Monster attacks enter battle mode even when the player is invulnerable, because this
		// runs before that check.
		if (source == DeathReason.MONSTER && damageType != DamageType.NOTYPE)
		{
			SetBattleMode();
		}
		
		if (IsInvulnerable) { return; }
		
		if (hitPoints < 1.0f) { return; }
		
		if (damageType != DamageType.NOTYPE)
		{
			// The multiplier is type modifier × resistance ÷ (1 + vitality × protection) ×
			// type-specific boost. For example, 1.2 × 0.8 ÷ 1.5 × 0.5 = 0.32, so 50 damage becomes
			// 16. Types with no entry use 1.
			float damageMultiplier = 1.0f;
			
			Dictionary<DamageType, float> damageModificators = GameClient.player.PlayerData.DamageModificators;
			if (!damageModificators.TryGetValue(damageType, out damageMultiplier))
			{
				damageMultiplier = 1.0f;
			}
			
			damageMultiplier *= GameClient.player.PlayerData.FullResistance;
			damageMultiplier /= 1.0f + GameClient.player.PlayerData.VitalityValue * VitalityProtection;
			switch (damageType)
			{
				case DamageType.BIO: damageMultiplier *= GameClient.player.PlayerData.Boosts.BioProtectionFactor; break;
				case DamageType.CHEMICAL:
					damageMultiplier *= GameClient.player.PlayerData.Boosts.ChemicalProtectionFactor;
					damageMultiplier *= GameClient.player.PlayerData.Boosts.PoisonDamageFactor;
					break;
				case DamageType.ELECTRIC: damageMultiplier *= GameClient.player.PlayerData.Boosts.ElectricalProtectionFactor; break;
				case DamageType.PSI: damageMultiplier *= GameClient.player.PlayerData.Boosts.PsiProtectionFactor; break;
				case DamageType.RADIATION: damageMultiplier *= GameClient.player.PlayerData.Boosts.RadiationProtectionFactor; break;
				case DamageType.TERMAL: damageMultiplier *= GameClient.player.PlayerData.Boosts.ThermalProtectionFactor; break;
			}
			damage *= damageMultiplier;
			
			// Starvation and demoralization damage, and hits under 2, show no damage popup.
			if (damage >= 2.0f && source != DeathReason.STARVATION && source != DeathReason.DEMORALIZATION) { ShowPopupDamage(damage, damageType); }
			
			if (damage > GameClient.player.PlayerStatistics.MaxTakenDamage) { GameClient.player.PlayerStatistics.MaxTakenDamage = damage; }
			GameClient.player.PlayerStatistics.TotalSustainedDamage += damage;
	
			// Melee hits show direction marks and ranged hits show an indicator toward the
			// attacker. Damage caused by debuffs shows neither.
			if (damage > 0.0f && source == DeathReason.MONSTER && !bFromDebuff)
			{
				if (!bRangedAttack) { HUD.Instance.ShowDamageMarks(damageDirection); }
				else if (attacker != null) { HUD.Instance.ShowRangedMobIndicator(attacker); }
			}
		}
		else if (damage < 0.0f)
		{
			//Healing
			damage *= GameClient.player.PlayerData.Boosts.HealingMedicineEfficiencyFactor;
		}

		timeLastDamaged = Time.time;
		
		int random = 0;

		// actualDamageAmount is capped at the remaining health. For example, 10 HP taking 25
		// counts 10. Untyped healing arrives negative and, after the medicine factor, raises
		// hitPoints in the subtraction below.
		float actualDamageAmount = hitPoints - damage >= 0.0f ? damage : hitPoints;
		hitPoints -= damage;
		if (hitPoints < 0.0f) { hitPoints = 0.0f; }
		
		// On secondary maps, all armor in slots 40–46 wears with every typed hit. The helmet, body
		// and leg slots (1, 4, 10) wear only if they resist the damage type.
		if (damageType != DamageType.NOTYPE)
		{
			// Armor
			if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
			{
				for (int i = 0; i < 7; ++i)
				{
					Item currentItem = GameClient.player.InventorySlots.GetItemForSlot(40 + i);
					if (currentItem != null && currentItem.Type == Item.Types.ARMOR)
					{
						lowerArmorDurability((ArmorItem)currentItem, damage);
					}
				}
			}
		
			ArmorItem helmet = GameClient.player.InventorySlots.GetItemForSlot(1) as ArmorItem;
			ArmorItem body = GameClient.player.InventorySlots.GetItemForSlot(4) as ArmorItem;
			ArmorItem legs = GameClient.player.InventorySlots.GetItemForSlot(10) as ArmorItem;
			
			if (helmet != null && helmet.HasResist(damageType)) { lowerArmorDurability(helmet, damage); }
			if (body != null && body.HasResist(damageType)) { lowerArmorDurability(body, damage); }
			if (legs != null && legs.HasResist(damageType)) { lowerArmorDurability(legs, damage); }
		}
		HUD.Instance.UpdateHealth();
		// The critical animation plays when at least 5 HP were actually lost.
		if (actualDamageAmount >= 5.0f) { HUD.Instance.PlayCriticalHealthChangeAnimation(); }
		
		if (damage >= 2.0f)
		{
			// A pain colour with alpha 0.02 or less suppresses the red flash. No colour means
			// PainColor is used.
			if (painColor == null  || painColor.Value.a > 0.02f)
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.StartPainEffect(painColor.HasValue ? painColor.Value : PainColor, 0.75f, "DefaultMask");
				}
			}
		}
		if (damage >= 2.0f && source != DeathReason.STARVATION && source != DeathReason.DEMORALIZATION)
		{
			// While breath is held the drowning sound plays. Otherwise the big pain sound plays
			// below 40 HP or above 30 damage, and the little one plays in other cases.
			if (!this.FPSWalkerComponent.holdingBreath)
			{
				if (Time.time > this.gotHitTimer && this.painBig && this.painLittle)
				{
					if (this.hitPoints < 40 || damage > 30.0f)
					{
						AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
						this.gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f,0.75f);
					}
					else
					{
						AudioSource.PlayClipAtPoint(painLittle, mainCamTransform.position);
						this.gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f,0.75f);
					}
				}
			}
			else if (Time.time > this.gotHitTimer && this.painDrown)
			{
				AudioSource.PlayClipAtPoint(painDrown, mainCamTransform.position);
				this.gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f,0.75f);
			}

			// Kick components between 1 and 49 in size are pushed out to ±50, so a nonzero kick is
			// never small.
			random = UnityEngine.Random.Range(100,-100);
			if(random < 50 && random > 0) { random = 50; }
			if(random < 0 && random > -50) { random = -50; }
			
			int random2 = UnityEngine.Random.Range(100,-100);
			if(random2 < 50 && random2 > 0) { random2 = 50; }
			if(random2 < 0 && random2 > -50) { random2 = -50; }
			
			// Kick strength is damage ÷ (painScreenKickAmt × 10), divided by three when zoomed,
			// then clamped to 0.15. For example, 10 damage gives 62.5, clamped to 0.15.
			float kickamt;
			if(this.zoomed == true)
			{
				kickamt = (damage / (this.painScreenKickAmt*10.0f))/3.0f;
			}
			else
			{
				kickamt = damage / (this.painScreenKickAmt*10.0f);
			}

			kickamt = Mathf.Clamp(kickamt, 0.0f, 0.15f);
			Kick(random,random2, kickamt);
		}
		
		// Below 1 HP counts as dead, matching the early returns above.
		if (hitPoints < 1.0f)	{ Die(source); }
	}
	
	/// <summary>
	/// Both force invulnerability off and zero health before Die. Suicide passes the suicide flag,
	/// which later changes the death-box path.
	/// </summary>
	public void Suicide()
	{
		IsInvulnerable = false;
		hitPoints = 0.0f;
		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}
		
		if (painBig)
		{
			AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
		}
		
		Die(DeathReason.SUICIDE, true);
	}
	
	public void Annihilate()
	{
		IsInvulnerable = false;
		hitPoints = 0.0f;
		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}
		if (painBig)
		{
			AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
		}
		Die(DeathReason.GUNNED_DOWN);
	}

	/// <summary>
	/// Slerps the camera's local rotation a fraction amt of the way toward the offset angles. amt
	/// 0.15 moves it 15% of the way.
	/// </summary>
	public void Kick(float kickUp, float kickSide, float amt)
	{
		Quaternion kickedquat = Quaternion.Euler(mainCamTransform.localRotation.eulerAngles - new Vector3(kickUp,kickSide,0));
		mainCamTransform.localRotation =  Quaternion.Slerp(mainCamTransform.localRotation, kickedquat, amt);
	}

	/// <summary>
	/// Each call extends battle mode to PlayerBattleModeDuration from now.
	/// </summary>
	public void SetBattleMode()
	{
		IsInBattleMode = true;
		battleModeEndTime = Time.time + GameSettings.S.PlayerBattleModeDuration;
	}

	public void FinishCurrentDay()
	{
		// Ignored for a dead player.
		if (Instance != null) { if (Instance.IsDead || Instance.hitPoints < 1.0f) { return; } }
		
		// Day bonuses are looked up by the current day number. Only positive amounts are granted.
		DayData dayBonuses = DayBonusesData.S[GameClient.player.PlayerData.Day];
		if (dayBonuses != null)
		{
			if (dayBonuses.GetSkillPoints() > 0)
			{
				GameClient.player.PlayerData.AddSkillPoints(dayBonuses.GetSkillPoints(), true, true);
			}
			if (dayBonuses.GetGoldTokens() > 0)
			{
				GameClient.player.PlayerData.AddGoldTokens(dayBonuses.GetGoldTokens(), false);
			}
			if (dayBonuses.GetCrystals() > 0)
			{
				GameClient.player.PlayerData.AddCrystals(dayBonuses.GetCrystals(), false);
			}
		}
		
		// Adventure mode moves to the next day at once. Other modes pool skill points and report
		// survival; the window opens now if allowed, or later from Update.
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			GameClient.player.StartNextDay();
		}
		else
		{
			GameClient.player.PlayerData.AddPooledSkillPoints();
			GameClient.player.PlayerData.ReportDaySurvival = true;
			
			if (canOpenSurvivalWindow()) { openSurvivalWindow(); }
		}
		
		GameClient.player.tasksManager.OnDayChanged();
	}
	
	/// <summary>
	/// True only with no window, controller, menu, QTE or horrific death in progress.
	/// </summary>
	private bool canOpenSurvivalWindow()
	{
		return !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty &&
		       QTEController.Instance == null && CraftController.Instance == null &&
		       PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null &&
		       !IsHorrificDeath;
	}

	private void openSurvivalWindow()
	{
		// The next day starts only when the survival window closes.
		SurvivalWindow.OnClosed = () => { GameClient.player.StartNextDay(); };
		UIWindowsManager.OpenWindow<SurvivalWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	public void ForceIAPSynchronization()
	{
		GameClient.player.PlayerData.SynchronizeIAP();
		// Resets the 1 s timer so Update does not sync again right away.
		nextIAPSynchronizationTime = Time.time + 1.0f;
	}
	
	private void onSurgeEnd()
	{
		GameClient.player.tasksManager.OnSurgeEnd();
	}
	
	/// <summary>
	/// Wears armor by damage. Crossing the threshold counts as broken, resistances then shrink
	/// along the curve, and at zero the item is removed and its broken drop list is given.
	/// </summary>
	private void lowerArmorDurability(ArmorItem armorItem, float damage)
	{
		if (armorItem != null && armorItem.Durability > 0.0f)
		{
			// Both the threshold and durability are fractions. A setting of 20 means 0.2.
			float threshold = GameSettings.S.ArmorDurabilityThreshold / 100.0f;
			
			bool bThresholdTrespassed = armorItem.Durability <= threshold;
			
			// Wear is (DurabilityPerTakenDamage ÷ 100) ÷ ArmorDurabMultiplier × damage. For
			// example, 2, multiplier 1 and 10 damage remove 0.2.
			armorItem.Durability -= (armorItem.DurabilityPerTakenDamage / 100.0f) /
				GameClient.player.PlayerData.ArmorDurabMultiplier * damage;
			if (armorItem.Durability < 0.0f) { armorItem.Durability = 0.0f; }
			if (armorItem.Durability <= threshold)
			{
				// Depth below the threshold, 0..1. For example, durability 0.15 with threshold 0.2
				// gives 1 − 0.75 = 0.25, and the curve maps that to the decrease factor.
				float threshholdRatio = 1.0f - armorItem.Durability / threshold;
				armorItem.ResistancesDecreaseFactor = Mathf.Clamp01(ArmorResistancesDecreaseCurve.Evaluate(threshholdRatio));
			}
			
			// The broken-armor statistic is registered only on the hit that first crosses the
			// threshold.
			if (!bThresholdTrespassed && armorItem.Durability <= threshold)
			{
				GameClient.player.PlayerStatistics.RegisterBrokenArmor(armorItem.ID);
				Debug.Log("Armor " + armorItem.Title + " is broken!");
			}
			
			if (armorItem.Durability == 0.0f)
			{
				GameClient.player.InventorySlots.RemoveItem(armorItem);
				
				if (armorItem.BrokenDropListID >= 0)
				{
					GameClient.player.GiveItemsFromChest(armorItem.BrokenDropListID, true);
				}
				
				armorItem.Amount--;
			}
		}
	}
	
	/// <summary>
	/// When the end time is reached, observer mode ends and the weapon saved in Die is reselected
	/// if its index is above 0. Before that, g gets a factor that fades over the final seconds.
	/// </summary>
	private void updateObserverMode(float currentTime, Player player, GameSettings settings)
	{
		if (IsObserverMode)
		{
			if (currentTime >= player.PlayerData.ObserverModeEndTime)
			{
				player.PlayerData.ObserverModeEndTime = -1.0f;
				IsObserverMode = false;
				
				if (player.PlayerData.WeaponIndexBeforeObserverMode > 0)
				{
					PlayerWeaponsComponent.StartCoroutine(PlayerWeaponsComponent.SelectWeapon(player.PlayerData.WeaponIndexBeforeObserverMode, true));
				}
				player.PlayerData.WeaponIndexBeforeObserverMode = -1;
				
				if (g != null)
				{
					g.OnObserverModeChanged();
				}
			}
			else
			{
				float timeRemaining = player.PlayerData.ObserverModeEndTime - currentTime;
				// For example, with a 60 s fade and 15 s left the factor is 0.25.
				float observerModeFactor = timeRemaining <= observerModeFadeTime ? timeRemaining / observerModeFadeTime : 1.0f;

				if (g != null)
				{
					g.SetObserverModeFactor(observerModeFactor);
				}
			}
		}
	}
	
	private void updateThunderAndLightningEffect(Player player)
	{
		if (bThunderAndLightning && Time.time >= player.PlayerData.ThunderEffectEndTime)
		{
			StopThunderAndLightning();
		}
	}
	
	/// <summary>
	/// Stops rain once its end time passes. Otherwise it updates drop distortion, drop particles,
	/// the rain object's position, sound volume and particle caps.
	/// </summary>
	private void updateRainEffect(Player player)
	{
		if (bRaining)
		{
			if (Time.time >= player.PlayerData.RainEffectEndTime)
			{
				StopRain();
			}
			else
			{
				float timeRemaining = player.PlayerData.RainEffectEndTime - Time.time;
				
				float timePassed = Time.time - player.PlayerData.RainEffectStarTime;
				
				#region Rain effect
				if (globalPlayerData.Settings.AllowEffects)
				{
					#region Droplets
					if (QualitySettings.GetQualityLevel() >= 3)
					{
						timeRemaining = player.PlayerData.RainEffectEndTime - Time.time;
						timePassed = Time.time - player.PlayerData.RainEffectStarTime;
						
						// Ramps between 100 and 30 over the first and last five seconds of rain.
						// For example, 2 s left gives 30 + 70 × 0.6 = 72, and 1 s in gives 100 −
						// 70 × 0.2 = 86.
						float targetDistortion = RainWaterDropsDistortion;
						if (timeRemaining <= 5.0f)
						{
							targetDistortion = RainWaterDropsDistortion + (DefaultWaterDropsDistortion - RainWaterDropsDistortion) * (1.0f - (timeRemaining / 5.0f));
						}
						else if (timePassed <= 5.0f)
						{
							targetDistortion = DefaultWaterDropsDistortion - (DefaultWaterDropsDistortion - RainWaterDropsDistortion) * (timePassed / 5.0f);
						}

						RaycastHit buildingHit;
						int sphereLayerMask = 1 << 10;
						// Roof check: a 100-unit ray upward against layer 10 counts as a house
						// when the hit collider's name contains "building".
						bool bHitsHouse = Physics.Raycast(CachedTransform.position, Vector3.up, out buildingHit, DefaultWaterDropsDistortion, sphereLayerMask)
						                 ? buildingHit.collider.name.ToLower().Contains("building") : false;
						
						RainDropsStates currentRainDropsState = this.rainDropsState;
						
						// Under a roof the state becomes ENTERED_HOUSE whenever rain has been
						// running for any time. Stepping out after entering becomes LEFT_HOUSE.
						if (bHitsHouse)
						{
							currentRainDropsState = timePassed > 0.0f ? RainDropsStates.ENTERED_HOUSE : RainDropsStates.IN_THE_HOUSE;
						}
						else
						{
							if (rainDropsState == RainDropsStates.ENTERED_HOUSE)
							{
								currentRainDropsState = RainDropsStates.LEFT_HOUSE;
							}
						}
						
						// A state change records the starting distortion and time for the 2.5 s
						// transition.
						if (currentRainDropsState != rainDropsState)
						{
							waterDropsInitialDistortion = waterDrops.Distortion;
							waterDropsStateChangedTime = Time.time;
						}
						
						float shaderEffectTimePassed = Time.time - waterDropsStateChangedTime;
						// Once a transition has lasted 2.5 s, the state settles to IN_THE_HOUSE or
						// DEFAULT and the transition timer is cleared.
						if (currentRainDropsState != RainDropsStates.DEFAULT && waterDropsStateChangedTime != -1.0f && shaderEffectTimePassed > WaterDropsDistortionHouseChangeTime)
						{
							currentRainDropsState = bHitsHouse ? RainDropsStates.IN_THE_HOUSE : RainDropsStates.DEFAULT;
							waterDropsStateChangedTime = -1.0f;
						}
						
						switch (currentRainDropsState)
						{
							case RainDropsStates.IN_THE_HOUSE:
							targetDistortion = DefaultWaterDropsDistortion;
							break;
							
							case RainDropsStates.ENTERED_HOUSE:
							// Interpolates toward invisible. For example, starting at 30, 1.25 s
							// in gives 30 + 70 × 0.5 = 65. LEFT_HOUSE interpolates back down
							// toward 30.
							targetDistortion = waterDropsInitialDistortion + (DefaultWaterDropsDistortion - waterDropsInitialDistortion) * (shaderEffectTimePassed / WaterDropsDistortionHouseChangeTime);
							break;
							
							case RainDropsStates.LEFT_HOUSE:
							targetDistortion = waterDropsInitialDistortion - (waterDropsInitialDistortion - RainWaterDropsDistortion) * (shaderEffectTimePassed / WaterDropsDistortionHouseChangeTime);
							break;
						}
						
						// Clamped to the range 30–100.
						if (targetDistortion > DefaultWaterDropsDistortion)
						{
							targetDistortion = DefaultWaterDropsDistortion;
						}
						else if (targetDistortion < RainWaterDropsDistortion)
						{
							targetDistortion = RainWaterDropsDistortion;
						}
						
						if (waterDrops != null)
						{
							waterDrops.Distortion = targetDistortion;
							// The filter is disabled at 100, where the drops would not be visible
							// anyway.
							waterDrops.enabled = targetDistortion < DefaultWaterDropsDistortion;
						}
						
						rainDropsState = currentRainDropsState;
					}
					#endregion
					
					float currentTime = Time.time;
					
					if (rainDropsParticleSystem != null && currentTime >= nextRainDropsCheckTime)
					{
						// Particles play only while at least 1 s of rain remains and no building
						// is overhead.
						bool bIsRaining = player.PlayerData.RainEffectEndTime - Time.time >= 1.0f;
						if (bIsRaining)
						{
							RaycastHit buildingHit;
							int sphereLayerMask = 1 << 10;
							bIsRaining = Physics.Raycast(CachedTransform.position, Vector3.up, out buildingHit, DefaultWaterDropsDistortion, sphereLayerMask) ? !buildingHit.collider.name.ToLower().Contains("building") : true;
						}
						
						if (bIsRaining != bRainDropEffectIsPlaying)
						{
							if (bIsRaining)
							{
								rainDropsParticleSystem.Play();
							}
							else
							{							
								rainDropsParticleSystem.Stop(true);
							}
							
							bRainDropEffectIsPlaying = bIsRaining;
						}
						
						nextRainDropsCheckTime = Time.time + 0.1f;
					}
				}
				#endregion
				
				#region Rain
				// The rain object follows the camera horizontally and keeps its own height.
				if (rainTransform != null && mainCamTransform != null)
				{
					Vector3 rainPoisiton = mainCamTransform.position;
					rainPoisiton.y = rainTransform.position.y;
					rainTransform.position = rainPoisiton;
				}
				
				if (rainController != null)
				{
					// The fade-out takes precedence over the fade-in. For example, fade-out 10
					// with 4 s left gives 0.4, and fade-in 8 at 2 s gives 0.25.
					float rainFactor = 1.0f;
					timeRemaining = player.PlayerData.RainEffectEndTime - Time.time;
					timePassed = Time.time - player.PlayerData.RainEffectStarTime;
					if (timeRemaining <= player.PlayerData.RainFadeOutTime)
					{
						rainFactor = timeRemaining / player.PlayerData.RainFadeOutTime;
					}
					else if (timePassed <= player.PlayerData.RainFadeInTime)
					{
						rainFactor = timePassed / player.PlayerData.RainFadeInTime;
					}
					
					rainController.SetRainSoundVolumeFactor(rainFactor);
					
					// Lowering max particles limit for weak devices
					int maxParticlesLimit = rainController.MaxParticlesLimit;
					
					int qualityLevel = QualitySettings.GetQualityLevel();
					float minLimit = 100.0f;
					float maxLimit = 1000.0f;
					// The particle cap scales with quality: 100 + 900 × level ÷ 5. Level 3 gives
					// 640, and a rain factor of 0.4 then gives 256 per system.
					maxParticlesLimit = Mathf.RoundToInt(minLimit + (maxLimit - minLimit) * (qualityLevel / 5.0f));
					
					for (int i = 0; i < rainController.RainParticleSystems.Length; ++i)
					{
						rainController.RainParticleSystems[i].maxParticles = Mathf.RoundToInt(maxParticlesLimit * rainFactor);
					}
				}
				#endregion
			}
		}
	}
	
	/// <summary>
	/// Scales current health with no clamp and refreshes both health displays.
	/// </summary>
	public void MulCurHP(float amount)
	{
		hitPoints *= amount;
		if (HUD.Instance != null) { HUD.Instance.UpdateHealth(); }
		if (UIStatusBar.Instance != null) { UIStatusBar.Instance.UpdateHealth(); }
	}
	
	/// <summary>
	/// Records the reason, plays a normal or drowning death sound, stops movement, cancels any
	/// craft or placement through their cancel buttons and remembers the weapon for after observer
	/// mode. It then starts the death sequence.
	/// </summary>
	private void Die(DeathReason reason, bool bSuicide = false)
	{
		LastDeathReason = reason;
		HasPlayerCommitedSuicide = bSuicide;
		
		if (!FPSWalkerComponent.drowning)
		{
			AudioSource.PlayClipAtPoint(die, mainCamTransform.position);
		}
		else
		{
			AudioSource.PlayClipAtPoint(dieDrown, mainCamTransform.position);
		}

		FPSWalkerComponent.inputX = 0.0f;
		FPSWalkerComponent.inputY = 0.0f;
		FPSWalkerComponent.cancelSprint = true;
		
		WeaponBehavior.HideWeapon = false;
		
		FPSGestures.AreGesturesBlocked = false;
		if (CraftController.Instance != null)
		{
			CraftController.Instance.CraftCancelButton.onClickAction(CraftController.Instance.CraftCancelButton);
		}
		if (PlaceholderPlacementController.Instance != null)
		{
			PlaceholderPlacementController.Instance.CancelPlacementButton.onClickAction(PlaceholderPlacementController.Instance.CancelPlacementButton);
		}
		
		// An index of 0 or below is stored as -1, which updateObserverMode treats as nothing to
		// reselect.
		GameClient.player.PlayerData.WeaponIndexBeforeObserverMode = PlayerWeaponsComponent.currentWeapon > 0 ? PlayerWeaponsComponent.currentWeapon : -1;
		
		embraceDeath(reason, bSuicide);
	}
	
	private bool resurrectPlayerWithGoldTokens(int cost, DeathReason reason, bool bSuicide, ResurrectionWindowSettings settings)
	{
		// Without enough tokens, the special shop opens. On close, the pending window may close
		// only if the player can now afford the cost. This call returns false.
		if (GlobalPlayerData.S.GoldTokens < cost)
		{
			ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
			ShopWindow.SpecialShopMode = true;
			ShopWindow.OnClosed = () =>
			{
				settings.CloseWindowOnLeftButtonClick = GlobalPlayerData.S.GoldTokens >= cost;
			};
			
			UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
			return false;
		}
		else
		{
			GlobalPlayerData.S.SpendCurrency(IAPContainer.CurrencyTypes.GOLD_TOKENS, cost);
			ressurrectPlayer(reason, bSuicide);
			return true;
		}
	}
	
	/// <summary>
	/// If the player cannot be resurrected, the death sequence restarts. On success, enemy
	/// aggression forgets all sounds it heard.
	/// </summary>
	private void ressurrectPlayer(DeathReason reason, bool bSuicide)
	{
		if (!GameClient.player.ResurrectPlayer(0))
		{
			embraceDeath(reason, bSuicide);
		}
		else
		{
			Agression.ForgetAllSounds();
		}
	}
	
	private void embraceDeath(DeathReason reason, bool bSuicide)
	{
		// With windows open, the death box waits until they have animated closed.
		if (UIWindowsManager.IsStackEmpty)
		{
			showDelayedDeathBox(reason, bSuicide);
		}
		else
		{
			UIWindowsManager.OnAnimationsEnd = () => { showDelayedDeathBox(reason, bSuicide); };
			UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
		}
	}
	
	/// <summary>
	/// Starts the slow-motion fade to black and blocks input. Update shows DeathReasonController 3
	/// real seconds later (DeathDuration − 1), then moves the deadline 3 s further before the death
	/// box.
	/// </summary>
	private void showDelayedDeathBox(DeathReason reason, bool bSuicide)
	{
		GameObject levelLoadFade = (GameObject)Instantiate(levelLoadFadeObj);
		delayedDeathFade = levelLoadFade.GetComponent<LevelLoadFade>();
		delayedDeathFade.FadeAndLoadLevel(Color.black, DeathFadeTime, false, string.Empty, true);
		
		IsKnockedDown = true;
		UI.IsInputBlocked = true;
		WeaponBehavior.HideWeapon = true;
		
		Time.timeScale = DeathTimeScale;
		
		deathBoxShowTime = Time.realtimeSinceStartup + DeathDuration;
	}
	
	/// <summary>
	/// Adventure returns to the menu when the window closes. Story resurrects, and other modes
	/// restart. A suicide shows the revival choice in story mode or goes straight to the menu
	/// otherwise. A story death skips the window and runs the close action at once.
	/// </summary>
	private void showDeathBox(DeathReason reason, bool bSuicide)
	{
		WeaponBehavior.HideWeapon = false;
		
		bool bStoryMode = GlobalPlayerData.S.IsStoryMode();
		
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
			FPSGestures.AreGesturesBlocked = false;
			DeathWindow.OnClosed = () => { Useful.ReturnToGameMenu(); };
		}
		else
		{
			ProcessPlayerDeath(reason, bSuicide, false);
			
			if (bStoryMode)
			{
				DeathWindow.OnClosed = () => { ressurrectPlayer(reason, bSuicide); };
			}
			else
			{
				DeathWindow.OnClosed = () => { GameClient.player.RestartGame(true); };
			}
		}
		
		if (bSuicide)
		{
			if (GlobalPlayerData.S.IsStoryMode())
			{
				UI.ShowStoryModeRevivalChoiceWindow(true);
			}
			else
			{
				Useful.ReturnToGameMenu();
			}
		}
		else if (GlobalPlayerData.S.IsStoryMode())
		{
			// Start reads this flag to enter observer mode after the resurrection path reloads or
			// resumes the player.
			ObserverModeRequested = true;
			
			if (DeathWindow.OnClosed != null)
			{
				DeathWindow.OnClosed();
				DeathWindow.OnClosed = null;
			}
		}
		else
		{
			UIWindowsManager.OpenWindow<DeathWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
	}
	
	/// <summary>
	/// Records the death, clears debuffs and radiation, grants early-death rewards and playthrough
	/// statistics, and counts deaths. Outside story mode it marks the player dead; in story mode it
	/// applies the death penalty.
	/// </summary>
	public void ProcessPlayerDeath(DeathReason reason, bool bSuicide, bool bOnQuit)
	{
		bool bStoryMode = GlobalPlayerData.S.IsStoryMode();
		
		DeathDescription desc = new DeathDescription();
		desc.Reason = reason;
		desc.DTime = DateTime.Now;
		desc.Position = CachedTransform.position;
		GameClient.player.Die(GameClient.player.LoadedLocationID, desc, !bStoryMode);
		
		ProcessOverweightDebuff();
		
		GameClient.player.tasksManager.OnPlayerDeath();
		
		GameClient.player.PlayerData.myDebuffsController.ClearDebuffs(bStoryMode);
		GameClient.player.PlayerData.RadiationLevel = 0.0f;
		
		if (HUD.Instance != null) { HUD.Instance.ResetPopupMessages(); }
		
		if (GlobalPlayerData.S.IsSurvivalMode())
		{
			GlobalPlayerData.S.ResetPurchasedForVirtualCurrencyIAPContainers(GlobalPlayerData.S.CurrentGameMode);
			GameClient.player.PlayerData.IsInPurgatory = true;
		}
		
		if (!bSuicide)
		{
			int skillPointsReward = 0;
			// DeathsCount is read before the increment further down, so the first death pays
			// FirstPlayerDeathReward. Fourth and later deaths pay nothing.
			switch (GlobalPlayerData.S.DeathsCount)
			{
				case 0: skillPointsReward = GameSettings.S.FirstPlayerDeathReward; break;
				case 1: skillPointsReward = GameSettings.S.SecondPlayerDeathReward; break;
				case 2: skillPointsReward = GameSettings.S.ThirdPlayerDeathReward; break;
			}
			if (skillPointsReward > 0) { GameClient.player.PlayerData.AddSkillPoints(skillPointsReward, false, true); }
		}
		
		GameClient.player.PlayerData.LastPlaythroughSkillsPoints = GameClient.player.PlayerStatistics.CurrentPlaythroughSkillsPoints;
		// The current day is not counted as survived: day 5 records 4.
		GameClient.player.PlayerData.LastPlaythroughSurvivedDays = GameClient.player.PlayerData.Day - 1;
		
		// Outside story mode, IsDead stops Update's survival logic, and the static bPlayerDied
		// makes the next Start set IsRevived.
		if (!bStoryMode)
		{			
			helperState.ProcessPlayerDeath();
			saveHelperState();
			IsDead = true;
			bPlayerDied = true;
		}
		
		if (!bSuicide)
		{
			GlobalPlayerData.S.DeathsCount += 1;
			switch (GlobalPlayerData.S.CurrentGameMode)
			{
			  case GameModes.STORY: GlobalPlayerData.S.Story1ModeCurrentDeathsCount += 1; break;
		      case GameModes.STORY2: GlobalPlayerData.S.Story2ModeCurrentDeathsCount += 1; break;
		      case GameModes.TUTORIAL: GlobalPlayerData.S.TutorialModeCurrentDeathsCount += 1; break;
			}
			GlobalPlayerData.S.SaveData();
			
			GameClient.player.PlayerStatistics.TotalDeathsCount += 1;
		}
		
		FPSGestures.AreGesturesBlocked = false;

		bulletTimeActive = false;

		if (bStoryMode)
		{
			ApplyDeathPenalty(bOnQuit);
			
			// When quitting, resurrection happens here instead of through the death window.
			if (bOnQuit)
			{
				ressurrectPlayer(reason, bSuicide);
			}
		}
	}
	
	/// <summary>
	/// Story-mode penalty: moves the player to the best resurrection zone, wears or ages stored
	/// items, puts out every fire, stove, spawner and trap, and resets the sleep timer and pooled
	/// skill points.
	/// </summary>
	private void ApplyDeathPenalty(bool bOnQuit)
	{
		Player player = GameClient.player;
		
		ResurrectionZone optimalZone = ResurrectionZone.GetOptimalZone();
		if (optimalZone != null)
		{
			Vector3 optimalZonePosition = optimalZone.transform.position;
			Instance.TeleportToPosition(optimalZonePosition);
			
			// Chunks around the zone are streamed in, except on quit.
			if (!bOnQuit && GridStreaming.S != null)
			{
				GridStreaming.S.LoadChunksNearPoint(optimalZonePosition);
			}
		}
		
		// The weapons object is active while item durability is lowered and is deactivated again
		// afterwards.
		PlayerWeaponsComponent.gameObject.SetActive(true);
		
		float expirationTime = DayController.GHoursToRSeconds(GameSettings.S.StandaloneDeathPenaltyItemsExpirationHours);
		// The durability cost is a percent setting turned into a fraction, so 25 becomes 0.25.
		float durabilityCost = GameSettings.S.StandaloneDeathPenaltyItemsDurabilityCostPercent / 100.0f;
		lowerItemsDurability(player.Inventory, expirationTime, durabilityCost);
		for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; ++i)
		{
			WarehouseTrigger warehouse = WarehouseTrigger.AllWarehouses[i];
			ItemsStorage warehouseStorage = warehouse.Warehouse;
			// Only simple-storage warehouses with a storage object are affected.
			if (warehouseStorage == null || warehouse.Type != WarehouseTrigger.Types.SIMPLE_STORAGE) { continue; }
			
			lowerItemsDurability(warehouseStorage, expirationTime, durabilityCost);
		}
		
		PlayerWeaponsComponent.gameObject.SetActive(false);
		
		foreach (Campfire campfire in Campfire.AllCampfires)
		{
			if (campfire.IsActive)
			{
				campfire.Extinguish();
			}
		}
		
		foreach (Fireplace fireplace in Fireplace.AllFireplaces)
		{
			if (fireplace.IsActive)
			{
				fireplace.Extinguish();
			}
		}
		
		foreach (SpawnerConstruct sc in SpawnerConstruct.AllSpawnerConstructs)
		{
			sc.Extinguish();
		}
		
		foreach (Stove stove in Stove.AllStoves)
		{
			if (stove.IsActive)
			{
				stove.Extinguish();
			}
		}
		
		foreach (TrapTrigger trap in TrapTrigger.AllTraps)
		{
			trap.Extinguish();
		}
		
		player.PlayerData.NextSleepTime = dayController.CurrentFullTime + GameSettings.S.SleepingBagMinSleepDelay * 60;
		player.PlayerData.PooledSkillPoints = 0;
		
		if (!bOnQuit) { CharacterDamage.ResetHealth(); }
	}
	
	/// <summary>
	/// Zeroes every item except activated or unsellable ones that need no activation, premium items
	/// and the exception. Clearing the equipped weapon also drops its saved index.
	/// </summary>
	private void removeNonCriticalItemsFromStorage(ItemsStorage itemsStorage, Item exception = null, Item equippedWeapon = null)
	{
		itemsStorage.Lock();
		List<Item> items = itemsStorage.GetItemsListAccess();
		for (int i = 0; i < items.Count; ++i)
		{
			Item item = items[i];
			if (item.ActivationsCount > 0 && !item.RequiresActivation ||
				!item.IsSellable && !item.RequiresActivation ||
				item.IsPremium || item == exception)
			{
				continue;
			}
			
			if (equippedWeapon != null && item.ID == equippedWeapon.ID)
			{
				GameClient.player.PlayerData.WeaponIndexBeforeObserverMode = -1;
				equippedWeapon = null;
			}
			
			// The --i re-reads the same index, so the loop expects a zero Amount to remove the
			// item from the list.
			item.Amount = 0;
			--i;
		}
		itemsStorage.Unlock();
	}
	
	/// <summary>
	/// Skips premium items and equipped armor or weapons. Items that expire advance by
	/// expirationTime; others lose durabilityCost. Targets are gathered first, then changed in a
	/// second pass.
	/// </summary>
	private void lowerItemsDurability(ItemsStorage itemsStorage, float expirationTime, float durabilityCost)
	{
		List<Item> items = itemsStorage.GetItemsListAccess();
		for (int i = 0; i < items.Count; ++i)
		{
			Item item = items[i];
			if (item.IsPremium ||
				(item.SlotID != 0 && (item.Type == Item.Types.ARMOR || item.Type == Item.Types.WEAPON)))
			{
				continue;
			}
			
			if (item.Expires || item.CanLowerDurability())
			{
				tempItemsList.Add(item);
			}
		}
		
		for (int i = 0; i < tempItemsList.Count; ++i)
		{
			Item item = tempItemsList[i];
			
			if (item.Expires)
			{
				item.OnTimeSkipped(expirationTime);
			}
			else
			{
				item.LowerDurability(durabilityCost);
			}
		}
		
		tempItemsList.Clear();
	}

	/// <summary>
	/// Restores the player after resurrection: clears debuffs, resets characteristics, health,
	/// morale and satiation, grants spawn invulnerability, re-enables weapons and view, fades in
	/// and starts observer mode.
	/// </summary>
	public void Arise()
	{
		Player player = GameClient.player;
		player.PlayerData.myDebuffsController.ClearDebuffs(GlobalPlayerData.S.IsStoryMode());
		player.PlayerData.RadiationLevel = 0.0f;
		player.PlayerData.ResetCharacteristics();
		
		// Clearing the reference first makes ProcessOverweightDebuff build a fresh debuff, since
		// ClearDebuffs removed the old one.
		overweightDebuff = null;
		ProcessOverweightDebuff();

		// Health is a percentage of MaxHP, rounded. For example, 120 max at 50% gives 60.
		hitPoints = Mathf.Round(player.PlayerData.MaxHP * (GameSettings.S.PlayerHitPointsAfterResurrection / 100.0f));
		// Deltas that set morale and satiation to exactly 50.
		player.PlayerData.ChangeMorale(-player.PlayerData.Morale + 50.0f, DeathReason.UNKNOWN);
		player.PlayerData.ChangeSatiation(-player.PlayerData.Satiation + 50.0f, DeathReason.UNKNOWN);
		
		HUD hud = HUD.Instance;
		hud.UpdateHealth();
		
		IsInvulnerable = true;
		IsKnockedDown = false;

		IronsightsComponent.enabled = true;
		IronsightsComponent.enabled = true;
		IronsightsComponent.HorizontalBob.enabled = true;

		PlayerWeaponsComponent.gameObject.SetActive(true);
		
		// Fly mode keeps vertical position frozen. Otherwise all constraints are lifted.
		rigidbody.constraints = FPSWalkerComponent.flyMode ? RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.None;
		
		FPSWalkerComponent.SmoothMouseLookComponent.enabled = true;

		if (deathFade != null)
		{
			deathFade.FadeIn(2.0f);
			deathFade = null;
		}
		
		hud.ClearPainEffects();
		
		// Re-applies the lasting, isolated radiation debuff that ClearDebuffs removed. Start
		// applies the same one.
		RadiationDamage radiationDamage = new RadiationDamage(0.0f, null, 0.0f, 100.0f, 0.0f, 0.5f);
		radiationDamage.LastingForever = true;
		radiationDamage.IsIsolated = true;
		player.PlayerData.myDebuffsController.ApplyDebuff(radiationDamage);
		
		// One extra second is added to the observer duration, as in Start.
		player.PlayerData.ObserverModeEndTime = Time.time + DayController.GHoursToRSeconds(GameSettings.S.ObserverModeDuration) + 1.0f;
		ObserverModeRequested = false;
		IsObserverMode = true;
		
		if (g != null)
		{
			g.OnObserverModeChanged();
		}
	}

	private bool isPlayerOutOfBounds()
	{
		// Standing in a puddle always counts as in bounds.
		if (IsInPuddle) { return false; }

		Vector3 rayOrigin = CachedTransform.position + Vector3.up * Collision.height * 0.5f;

		// In bounds means terrain lies below the capsule's mid-height within
		// PlayerOutOfBoundsCheckRayDistance.
		return !Physics.Raycast(rayOrigin, Vector3.down, GameSettings.S.PlayerOutOfBoundsCheckRayDistance,
		                        1 << 10 /*Terrain only layer*/);
	}
	
	private bool IsWater(Vector3 position, out RaycastHit hitInfo)
	{
		LayerMask layerMask = (1 << 10 /*Terrain layer*/) | (1 << 4 /*Water layer*/);
		// Casts from 50 units above down 100 units, so it reaches 50 below the position. It counts
		// as water only if the first terrain or water hit is water.
		return Physics.Raycast(position + Vector3.up * 50.0f, Vector3.down, out hitInfo, 100.0f, layerMask) &&
			   hitInfo.collider.gameObject.layer == 4 /*Water layer*/;
	}
	
	/// <summary>
	/// Bridges and water-free zones disable water slowdown. Puddles count there, but not on
	/// bridges. In open water, depth is measured from the water surface down to terrain or default
	/// geometry.
	/// </summary>
	public float GetWaterSpeedModifier(Vector3 position, out bool bInWater, out bool bInPuddle, out float waterDepth, ref WaterFreeZoneTrigger.ZoneTypes zoneType)
	{
		waterDepth = 0.0f;
		
		RaycastHit hitInfo = new RaycastHit();
		bool bIsAnyBridgeEntered = BridgeTrigger.IsAnyBridgeEntered();
		// Because of the &&, the zone is queried only when no bridge is entered. Otherwise
		// zoneType keeps its previous value.
		if (!bIsAnyBridgeEntered && !WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zoneType))
		{
			bInWater = IsWater(position, out hitInfo);
			bInPuddle = false;
			if (bInWater)
			{
				if (Physics.Raycast(hitInfo.point, Vector3.down, out hitInfo, 100.0f, 1 << 10 | 1 << 0)) //Terrain and default layers
				{
					waterDepth = hitInfo.distance;
					// For example, max depth 2 and depth 0.5 give 0.75. Depth 3 gives −0.5, which
					// the minimum factor replaces.
					return Mathf.Max(1.0f - hitInfo.distance / GameSettings.S.WaterMaxDepth, GameSettings.S.WaterMinSpeedModifierFactor);
				}
			}
		}
		else
		{
			bInWater = false;
			bInPuddle = !bIsAnyBridgeEntered && IsWater(position, out hitInfo);
		}
		
		return 1.0f;
	}

	/// <summary>
	/// Reuses the pending death fade if present. Otherwise a new 2 s fade loads the purgatory
	/// level.
	/// </summary>
	public void ReturnToBase()
	{
		if (deathFade != null)
		{
			deathFade.LoadLevel("purgatory");
			deathFade = null;
		}
		else
		{
			GameObject levelLoadFade = (GameObject)Instantiate(levelLoadFadeObj);
			levelLoadFade.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2.0f, false, "purgatory", false);
		}
	}

	public void OnPickedDroppedItems()
	{
		SynchronizeWeapons();
	}

	public void SynchronizeWeapons ()
	{
		GameObject playerWeaponsObject = this.weaponObj;
		PlayerWeapons PlayerWeaponsComp = playerWeaponsObject.GetComponent<PlayerWeapons>();
		PlayerWeaponsComp.SynchronizeWeapons(true);
	}
	
	public void ResetWeapons ()
	{
		GameObject playerWeaponsObject = this.weaponObj;
		PlayerWeapons PlayerWeaponsComp = playerWeaponsObject.GetComponent<PlayerWeapons>();
		PlayerWeaponsComp.ResetWeapons();
	}
	
	/// <summary>
	/// A null item selects slot 0. Otherwise weaponOrder is searched from index 1 for the entry
	/// holding this item, and selection is skipped if it is already current and the check is
	/// requested.
	/// </summary>
	public void SwitchWeapon(WeaponItem weaponItem, bool bCheckIfAlreadySelected = false)
	{
		GameObject playerWeaponsObject = this.weaponObj;
		PlayerWeapons PlayerWeaponsComp = playerWeaponsObject.GetComponent<PlayerWeapons>();
		
		if (weaponItem == null)
		{
			PlayerWeaponsComp.StartCoroutine(PlayerWeaponsComp.SelectWeapon(0, false));
		}
		else
		{
			// Search for weapon in player's inventory
			for (int i = 1; i < PlayerWeaponsComp.weaponOrder.Length; ++i)
			{
				WeaponBehavior weapon = PlayerWeaponsComp.weaponOrder[i];
				
				if (weapon.WeaponItem == weaponItem)
				{
					// Already equipped
					if (bCheckIfAlreadySelected && weapon.weaponNumber == PlayerWeaponsComp.currentWeapon)
					{
						return;
					}
					
					PlayerWeaponsComp.StartCoroutine(PlayerWeaponsComp.SelectWeapon(weapon.weaponNumber, false));
				}
			}
		}
	}
	
	/// <summary>
	/// Index 0 of weaponOrder is never searched. Null items return null at once.
	/// </summary>
	public WeaponBehavior FindWeapon(WeaponItem weaponItem)
	{
		if (weaponItem == null) { return null; }

		GameObject playerWeaponsObject = this.weaponObj;
		PlayerWeapons PlayerWeaponsComp = playerWeaponsObject.GetComponent<PlayerWeapons>();
		for (int i = 1; i < PlayerWeaponsComp.weaponOrder.Length; ++i)
		{
			WeaponBehavior weapon = PlayerWeaponsComp.weaponOrder[i];
			// Search for weapon in player's inventory
			if (weapon.WeaponItem == weaponItem) { return weapon; }
		}
		
		return null;
	}
	
	/// <summary>
	/// Runs on every inventory change: refreshes the belt and currencies and re-evaluates
	/// overweight.
	/// </summary>
	private void onPlayerInventoryChanged()
	{
		HUD.Instance.UpdateBelt(false);
		
		if (UIStatusBar.Instance != null)
		{
			UIStatusBar.Instance.UpdateSoftCurrency();
			UIStatusBar.Instance.UpdateHardCurrency();
		}

		ProcessOverweightDebuff();
	}
	
	public void OnItemPickup(Item item, int amount, bool bShowPickupMessage = false)
	{
		Player player = GameClient.player;
		player.tasksManager.OnItemPickup(item, amount, false);
		player.PlayerStatistics.TotalFoundItems += 1;
		player.PlayerStatistics.TotalPickedItemsWeight += item.Weight * amount;
		
		// Books with skill points grant them on pickup and show a popup.
		if (item.Type == Item.Types.BOOK)
		{
			BookItem book = (BookItem)item;
			if (book.SkillPoints > 0)
			{
				player.PlayerData.AddSkillPoints(book.SkillPoints, true, true);
				
				if (HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + book.SkillPoints, new object[0]), 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
				}
			}
		}
		
		bool bPickedWeapon = item.Type == Item.Types.WEAPON;
		// Negative IDs are not registered in the statistics.
		if (item.ID >= 0)
		{
			if (bPickedWeapon)
			{
				player.PlayerStatistics.RegisterPickedWeapon(item.ID);
			}
			else
			{
				player.PlayerStatistics.RegisterPickedItem(item.ID);
			}
		}
		
		if (bShowPickupMessage)
		{
			UI.ShowPickedItemPopupMessage(item.ID, amount);
		}
		
		// Auto-equip runs last, after statistics and rewards.
		player.AutoEquipItem(item);
	}
	
	/// <summary>
	/// Shows only the first characteristic of the debuff, adding its value when it is non-empty. It
	/// is suppressed while AreDebuffPopupsBlocked is set.
	/// </summary>
	public void ShowPopupDebuff(BaseDebuff deb)
	{
		if (AreDebuffPopupsBlocked) { return; }
		
		BetterList<ItemCharacteristic> characteristics = new BetterList<ItemCharacteristic>();
		deb.GetCharacteristics(ref characteristics);
		if (characteristics.size > 0)
		{
			string message = characteristics[0].Title;
			if (characteristics[0].Value.Length > 0) { message += " : " + characteristics[0].Value; }
			if (HUD.Instance != null)
			{
				HUD.Instance.ShowPopupMessage(message, 1.0f, UIColors.Instance.DebuffMessageColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
			}
		}
	}
	
	public void ShowPopupDamage(float amount, DamageType type)
	{
		string message;
		Color color;
		
		if (amount > 0.0f)
		{
			// The locale key is built from the damage type name plus "Damage". Negative amounts
			// are shown as healing by their absolute value.
			string debuffType = (type == DamageType.NOTYPE) ? "NOTYPE" : type.ToString();
			message = Locale.Instance.Get("UI/Characteristics/Debuffs/" + debuffType + "Damage") + " " + Mathf.RoundToInt(amount).ToString();
			
			color = UIColors.Instance.DamageMessageColor;
		}
		else
		{
			message = Locale.Instance.Get("UI/Characteristics/Debuffs/Healing") + " " + Mathf.RoundToInt(-amount).ToString();
			color = UIColors.Instance.HealingMessageColor;
		}
		
		if (HUD.Instance != null)
		{
			HUD.Instance.ShowPopupMessage(message, 1.0f, color, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
		}
	}
	
	public KeyCode GetSlotInteractionHotKey(int slotIndex)
	{
		KeyCode result = KeyCode.Question;
		
		// Fetched here in case Awake has not set it yet. Slots outside 0–6 return
		// KeyCode.Question.
		if (globalPlayerData == null) { globalPlayerData = GlobalPlayerData.S; }
		
		switch (slotIndex)
		{
			case 0: result = globalPlayerData.HotKeySettings.UseBeltSlot1.Code; break;
			case 1: result = globalPlayerData.HotKeySettings.UseBeltSlot2.Code; break;
			case 2: result = globalPlayerData.HotKeySettings.UseBeltSlot3.Code; break;
			case 3: result = globalPlayerData.HotKeySettings.UseBeltSlot4.Code; break;
			case 4: result = globalPlayerData.HotKeySettings.UseBeltSlot5.Code; break;
			case 5: result = globalPlayerData.HotKeySettings.UseBeltSlot6.Code; break;
			case 6: result = globalPlayerData.HotKeySettings.UseBeltSlot7.Code; break;
		}
		
		return result;
	}
	
	/// <summary>
	/// Report what FixedUpdate chose on its last step. Nothing is recomputed here.
	/// </summary>
	public bool CanPickObject(out PickupObject pickupObject, out Throwable throwableObject)
	{
		pickupObject = this.currentPickupObject;
		throwableObject = this.currentThrowableObject;
		return this.currentPickupObject != null || this.currentThrowableObject != null;
	}
	
	public bool CanInteractWithConstruction(out IInteractiveEntity interactiveEntity)
	{
		interactiveEntity = this.currentInteractiveEntity;
		return this.bCanInteractWithConstruction;
	}
	
	public bool CanInteractWithPuddle()
	{
		return this.bCanInteractWithPuddle;
	}
	
	public void ResetCurrentInteractiveEntity()
	{
		currentInteractiveEntity = null;
	}
	
	public bool IsOverweight()
	{
		return overweightDebuff != null;
	}
	
	/// <summary>
	/// Capacity is strength × 1000. Above capacity a slowdown debuff is kept at 0.9 raised to
	/// round((weight ÷ capacity − 1) × 20). Otherwise the debuff is removed and the HUD weight
	/// display is refreshed.
	/// </summary>
	public void ProcessOverweightDebuff()
	{
		// Blocked until Start has re-equipped items.
		if (bDisableOverweightDebuffUpdate) { return; }
		
		if (GameClient.player.Inventory.CurrentWeight > GameClient.player.PlayerData.StrengthValue * 1000.0f &&
		    !DisableOverweight)
		{
			// For example, 12,500 weight over 10,000 capacity gives 0.25 × 20 = 5 and 0.9⁵ ≈ 0.59.
			// At about 3.2× capacity the factor falls under 0.01 and becomes 0, meaning the player
			// cannot move.
			float speedFactor = Mathf.Pow(0.9f, Mathf.Round((GameClient.player.Inventory.CurrentWeight / (GameClient.player.PlayerData.StrengthValue * 1000.0f) - 1.0f) * 20.0f));
			if (speedFactor < 0.01f) { speedFactor = 0.0f; }
			
			// The popup appears once while the player can still move. Reaching zero speed resets
			// the flag so the message can appear again later.
			if (!bReportedOverweight && speedFactor != 0.0f)
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Overweight"), 3.0f, UIColors.Instance.CriticalPlayerMoraleColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
					
					HUD.Instance.PlayInventoryButtonAnimation();
				}
				
				bReportedOverweight = true;
			}
			else if (bReportedOverweight && speedFactor == 0.0f)
			{
				bReportedOverweight = false;
				
				stopInventoryButtonHilight();
			}
			
			// The inventory button is highlighted only while slowed but still moving.
			if (speedFactor == 0.0f) { stopInventoryButtonHilight(); }
			else { hilightInventoryButton(); }
			
			// The first overweight check creates the debuff. Later checks upgrade its factor in
			// place.
			if (overweightDebuff == null)
			{
				overweightDebuff = new SlowdownDebuff(speedFactor, 10000.0f, 0.0f, 0.3f);
				overweightDebuff.IsIsolated = true;
				overweightDebuff.LastingForever = true;
				GameClient.player.PlayerData.ApplyDebuff(overweightDebuff);
			}
			else
			{
				overweightDebuff.UpgradeDebuff(speedFactor);
			}
		}
		else
		{
			stopInventoryButtonHilight();
			
			if (overweightDebuff != null)
			{
				overweightDebuff.Clear(GameClient.player.PlayerData);
				overweightDebuff = null;
				
				bReportedOverweight = false;
			}
		}
		
		if (HUD.Instance != null)
		{
			HUD.Instance.UpdateWeight(overweightDebuff != null);
		}
	}
	
	/// <summary>
	/// Adds the highlight if none is showing and reschedules it InventoryOverweightIndicationPeriod
	/// + 3 s later. Update calls this again when that time comes.
	/// </summary>
	private void hilightInventoryButton()
	{
		if (nextInventoryButtonHilightTime == 0.0f || Time.time >= nextInventoryButtonHilightTime)
		{
			if (UIHilight.Instance == null)
			{
				QuestTaskDescriptor.UIHilightTypes hilightType = QuestTaskDescriptor.UIHilightTypes.BOTTOM;
				UIHilight.AddToScene(QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON, hilightType, -1, 3.0f);
			}
			
			nextInventoryButtonHilightTime = Time.time + GameSettings.S.InventoryOverweightIndicationPeriod + 3.0f;
		}
	}
	
	private void stopInventoryButtonHilight()
	{
		nextInventoryButtonHilightTime = 0.0f;
		
		// Removes the highlight only if the current one is the inventory button, leaving other
		// highlights alone.
		if (UIHilight.Instance != null && UIHilight.Instance.HilightedElementType == QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON)
		{
			UIHilight.RemoveFromScene();
		}
	}
	
	public DroppedItemsStorage dropInventoryItems()
	{
		return dropInventoryItems(CachedTransform.position, CachedTransform.eulerAngles);
	}
	
	public DroppedItemsStorage dropInventoryItems(Vector3 position, Vector3 eulerAngles)
	{
		DroppedItemsStorage droppedItems = null;
		TaskData newTaskData;
		droppedItems = GameClient.player.dropInventoryItems(position, eulerAngles, out newTaskData);
		return droppedItems;
	}
	
	/// <summary>
	/// Returns the first index from 0 to 255 with no saved file, or 256 if all exist.
	/// </summary>
	public int getAvailableDroppedInventoryIndex()
	{
		int result = 0;
		for (; result < 256; result++)
		{
			string destination = NativePlugin.GetDocumentsDirectory() + GetDroppedInventoryFileName(result);
			if (!Useful.IsFileExists(destination)) { break; }
		}

		return result;
	}
	
	/// <summary>
	/// For example, level "Forest" and index 2 give "Forest_droppedItems.bin_2".
	/// </summary>
	public static string GetDroppedInventoryFileName(int index)
	{
		return Application.loadedLevelName + "_" + droppedItemsDataName + "_" + index;
	}
	
	#region Loading & Saving
	private bool saveDroppedInventory(ItemsStorage inventory, string inventoryName)
	{
		// Files sit in a folder named after the map in adventure mode, or after the game mode
		// otherwise.
		string currentLocationName = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ?
		                             MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : GlobalPlayerData.S.CurrentGameMode.ToString();
		return Useful.SaveFile(currentLocationName + "/" + inventoryName, writer => inventory.Save(writer));
	}
	
	private bool saveHelperState()
	{
		return Useful.SaveFile(helperStateName, writer => helperState.Save(writer));
	}

	/// <summary>
	/// Succeeds only when the loader reports LOADED_DATA.
	/// </summary>
	private bool loadDroppedInventory(ItemsStorage droppedInventory, string inventoryName)
	{
		string currentLocationName = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ?
		                             MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : GlobalPlayerData.S.CurrentGameMode.ToString();
		return Useful.LoadFile(currentLocationName + "/" + inventoryName,
		      reader => loadDroppedInventory(droppedInventory, reader)) == DeserializationResults.LOADED_DATA;
	}
	
	private bool loadHelperState()
	{
		return Useful.LoadFile(helperStateName,
		      reader => processHelperStateLoading(helperState, reader)) == DeserializationResults.LOADED_DATA;
	}
	
	private bool processHelperStateLoading(HelperState helperState, BinaryReader reader)
	{
		helperState.Load(reader);
		return true;
	}
	
	private bool loadDroppedInventory(ItemsStorage droppedInventory, BinaryReader reader)
	{
		droppedInventory.Load(reader);
		return true;
	}
	#endregion

	/// <summary>
	/// Uses real time, so the block also runs out while the game is paused. If the action blocks
	/// weapons again, it is kept for the next unblock.
	/// </summary>
	public void BlockWeapons(float blockDuration, Action unblockAction)
	{
		AreWeaponsBlocked = true;
		weaponsUnblockAction = unblockAction;
		weaponsUnblockTime = Time.realtimeSinceStartup + blockDuration;
	}

	/// <summary>
	/// Must run before other code uses Instance. It caches singletons, loads helper state,
	/// subscribes to inventory and surge events and adds the HUD and loading screen.
	/// </summary>
	void Awake()
	{
		Instance = this;
		FPSWalkerComponent = GetComponent<FPSRigidBodyWalker>();
		Collision = GetComponent<CapsuleCollider>();
		
		globalPlayerData = GlobalPlayerData.S;
		dayController = DayController.S;
		g = G.S;
		
		observerModeFadeTime = DayController.GHoursToRSeconds(GameSettings.S.ObserverModeFadeTime);
		
		if (PlayerBagPrefab == null) { PlayerBagPrefab = Resources.Load<GameObject>("Pickups/PlayerBag"); }
		
		// Listener volume follows the music volume percent, or 0 when sound is muted.
		AudioListener.volume = GlobalPlayerData.S.Settings.MuteSound ? 0.0f : GlobalPlayerData.S.Settings.MusicVolumePercent / 100.0f;
		
		LoadHelperData();
		GameClient.player.Inventory.onChange += onPlayerInventoryChanged;

		HUD.AddToScene();
		
		if (OutburstController.S != null)
		{
			OutburstController.S.OutburstEndCallback += onSurgeEnd;
		}
		
		LoadingScreenController.ResetSavedIndicatorDegrees = false;
		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.Percent = 35;
	}

	/// <summary>
	/// Restores the scene: health, observer mode, weather, components, dropped bags, equipment,
	/// debuffs and HUD. It then sets global layer-collision rules and shows a black screen that
	/// fades in 0.7 s later.
	/// </summary>
	private void Start()
	{
		Player player = GameClient.player;
		
		Statistics.OnNewSession();
		
		mainCamera = Camera.main;
		mainCamTransform = mainCamera.transform;

		WeaponCamera = weaponCameraObj.GetComponent<Camera>();
		
		// -1 means no saved health, so the inspector value is kept.
		if (player.PlayerData.SavedHitPoints != -1)
		{
			hitPoints = player.PlayerData.SavedHitPoints;
		}
		
		// A requested observer mode starts fresh. Otherwise a positive saved end time resumes the
		// mode in progress.
		if (ObserverModeRequested)
		{
			player.PlayerData.ObserverModeEndTime = Time.time + DayController.GHoursToRSeconds(GameSettings.S.ObserverModeDuration) + 1.0f;
			ObserverModeRequested = false;
			IsObserverMode = true;
			if (g != null)
			{
				g.OnObserverModeChanged();
			}
		}
		else if (player.PlayerData.ObserverModeEndTime > 0.0f)
		{
			IsObserverMode = true;
			if (g != null)
			{
				g.OnObserverModeChanged();
			}
		}
		
		// Weather resumes with its remaining time. StartRain resets the start time, so the fade-in
		// plays again.
		if (player.PlayerData.ThunderEffectEndTime > Time.time)
		{
			StartThunderAndLightning(player.PlayerData.ThunderEffectEndTime - Time.time);
		}
		
		if (player.PlayerData.RainEffectEndTime > Time.time)
		{
			StartRain(player.PlayerData.RainEffectEndTime - Time.time, player.PlayerData.RainFadeInTime, player.PlayerData.RainFadeOutTime);
		}
		
		// Fog
		player.PlayerData.FogVisibilityDistance = GlobalPlayerData.S.Settings.IsInCompatibilityMode && !Useful.IsJunkDevice() ?
		                                          PlayerSettingsData.CompatibilityModeDistance : GlobalPlayerData.S.Settings.VisibilityDistance;
		
		// Enabling hearing magnifier
		noiseDetector = CachedGameObject.AddComponent<NoiseDetector>();
		
		// Enabling agression
		Agression = new AgressionLevelSList(CachedTransform, noiseDetector.PlayerHearingRange,
												  noiseDetector.PlayerMemoryModifier);

		IronsightsComponent = base.GetComponent<Ironsights>();
		PlayerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		WeaponBehaviorComponent = PlayerWeaponsComponent.weaponOrder[PlayerWeaponsComponent.currentWeapon];

		aSources = GetComponents<AudioSource>();
		otherfx = aSources[0];
		
		if (bPlayerDied)
		{
			bPlayerDied = false;
			IsRevived = true;
		}
		
		// Spawn invulnerability for PlayerInvulnerabilityDuration.
		IsInvulnerable = true;
		
		player.InventorySlots.ForceWeaponIndex(player.PlayerData.WeaponIndex);

		LoadedLevelName = Application.loadedLevelName;
		LocationEntryTime = Time.time;
		player.CurrentMap = LoadedLevelName;
		
		CripplingAnomaly.ResetCounters();

		// At base there is no grass toggle and no bags are spawned.
		if (!GameClient.S.IsAtBase)
		{
			IsGrassVisible = GlobalPlayerData.S.Settings.IsGrassVisible;
			
			List<TaskData> tasks = new List<TaskData>();
			player.tasksManager.GetTasks(TaskTypes.RECOVER_INVENTORY, BaseTaskData.States.ACTIVE, player.LoadedLocationID, ref tasks);
			for (int i = 0; i < tasks.Count; ++i)
			{
				TaskData task = tasks[i];
				
				// Offline, bag contents come from the saved file, and the bag spawns only if it
				// loaded with items. Online, only the stored position is used and the storage
				// starts empty.
				if (GameClient.S.IsOfflineMode())
				{
					DroppedItemsStorage droppedItems = new DroppedItemsStorage();
					string inventoryName = GetDroppedInventoryFileName(task.UserIndex);
					if (loadDroppedInventory(droppedItems, inventoryName) && droppedItems.ItemsCount > 0)
					{
						GameObject playerBagObj = (GameObject)Instantiate(PlayerBagPrefab);
						playerBagObj.transform.parent = g.GetObjectParent(playerBagObj);
						playerBagObj.transform.position = droppedItems.SpawnPosition;
						playerBagObj.transform.rotation = Quaternion.Euler(droppedItems.EulerAngles);
						PlayerBag bag = playerBagObj.GetComponent<PlayerBag>();
						bag.DroppedInventory = droppedItems;
						// Liquidation is set in real time from the seconds left until the task
						// expires on the server clock.
						TimeSpan timeSpan = task.ExpirationTime - Shared.ServerTime.S.DateTime;
						bag.LiquidationTime = Time.realtimeSinceStartup + (float)timeSpan.TotalSeconds;
					}
				}
				else
				{
					Vector3 position;
					if (player.DroppedStorages.TryGetValue(task.UserIndex, out position))
					{
						GameObject playerBagObj = (GameObject)Instantiate(PlayerBagPrefab);
						playerBagObj.transform.parent = g.GetObjectParent(playerBagObj);
						playerBagObj.transform.position = position;
						PlayerBag bag = playerBagObj.GetComponent<PlayerBag>();
						bag.DroppedInventory = new DroppedItemsStorage();
						TimeSpan timeSpan = task.ExpirationTime - Shared.ServerTime.S.DateTime;
						bag.LiquidationTime = Time.realtimeSinceStartup + (float)timeSpan.TotalSeconds;
					}
					else
					{
						Debug.Log("Can't create player bag #" + task.UserIndex);
					}
				}
			}
		}
		
		player.InventorySlots.ReEquipItems();
		
		// Overweight updates are enabled only after re-equipping, so equipment loading cannot
		// trigger them.
		bDisableOverweightDebuffUpdate = false;
		ProcessOverweightDebuff();
		
		RadiationDamage radiationDamage = new RadiationDamage(0.0f, null, 0.0f, 100.0f, 0.0f, 0.5f);
		radiationDamage.LastingForever = true;
		radiationDamage.IsIsolated = true;
		player.PlayerData.myDebuffsController.ApplyDebuff(radiationDamage);
		
		HUD.Instance.UpdateBelt(false);
		HUD.Instance.UpdateMorale(Mathf.RoundToInt(player.PlayerData.Morale));
		HUD.Instance.UpdateSatiation(Mathf.RoundToInt(player.PlayerData.Satiation));
		
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			HUD.Instance.UpdateVirusGrade(RadiationDamage.curRadationState);
		}
		
		if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder != null)
		{
			PlaceholderPlacementController.AddToScene();
		}

		Time.timeScale = 1.0f;

		// IgnoreLayerCollision is global physics state, so these pairs stay in effect after the
		// scene changes.
		Physics.IgnoreLayerCollision(11, 12);
		Physics.IgnoreLayerCollision(12, 12);
		Physics.IgnoreLayerCollision(11, 9);
		Physics.IgnoreLayerCollision(9, 13);
		Physics.IgnoreLayerCollision(8, 2);
		Physics.IgnoreLayerCollision(8, 13);
		
		Physics.IgnoreLayerCollision(8, 12);
		Physics.IgnoreLayerCollision(8, 11);
		Physics.IgnoreLayerCollision(8, 10);
		Physics.IgnoreLayerCollision(8, 9);
		
		GameObject levelLoadFade = (GameObject)Instantiate(levelLoadFadeObj);
		loadingFade = levelLoadFade.GetComponent<LevelLoadFade>();
		loadingFade.ClearScreen(Color.black);
		loadingFadeInTime = Time.time + 0.7f;
		
		HUD.Instance.Crosshair.spriteName = (aimingReticle != null) ? aimingReticle.name : null;

		// The pickup reticle is fully opaque. The aiming reticle uses 0.5 when the crosshair is
		// enabled.
		pickupReticleColor.a = 1.0f;
		
		if (this.crosshairEnabled == true)
		{
			reticleColor.a = .5f;
		}
		else
		{
			reticleColor.a = 0.0f;
			HUD.Instance.Crosshair.color = reticleColor;
		}

		HUD.Instance.UpdateHealth();
		
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			HUD.Instance.UpdateVirusPercent();
		}

		// Hunger and thirst are switched off here regardless of inspector values.
		usePlayerHunger = false;
		usePlayerThirst = false;
		
		ProcessOverweightDebuff();
	}
	
	public void IncreaseEscapeHotKeyEnableTime()
	{
		exitHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
	}
	
	/// <summary>
	/// Runs early checks, then may return early for blocking dialogs and the intro. After that it
	/// runs time-scale control, the death sequence, timed survival systems, statistics and object
	/// activation.
	/// </summary>
	private void Update()
	{
		// The hotkey block set by OnFinishedNonDefaultFlashback ends once game time passes it.
		if (hotKeysUnblockTime > 0.0f && Time.time >= hotKeysUnblockTime) { hotKeysUnblockTime = 0.0f; }
		bool bHotKeysBlocked = hotKeysUnblockTime > 0.0f;
		
		if (Time.timeScale == 0.0f)
		{
			Screen.lockCursor = false;
		}
		HUD hud = HUD.Instance;
		
		float currentTime = Time.time;
		float currentRealTime = Time.realtimeSinceStartup;
		
		// Once the unload from OnReceivedMemoryWarning finishes, a GC pass runs and the throttle
		// time is recorded.
		if (resourcesUloadTimeOperation != null && resourcesUloadTimeOperation.isDone)
		{
			GC.Collect();
			lastResourcesUnloadTime = currentRealTime;
			resourcesUloadTimeOperation = null;
		}
		
		MapTypes currentMapType = Useful.GetCurrentMapType();
		
		// Daylight end sound
		if (currentMapType == MapTypes.SECONDARY && UISounds.Instance.DayEndSound != null && dayController != null)
		{
			// On secondary maps the day-end sound plays once when hour 0 starts and once when hour
			// 12 starts on each day.
			int currentDayHour = dayController.CurrentHour;
			if ((currentDayHour == 0 && GameClient.player.PlayerData.Day != daySoundPlayedAtNight) ||
			    (currentDayHour == 12 && GameClient.player.PlayerData.Day != daySoundPlayedAtDay))
			{
				NGUITools.PlaySound(UISounds.Instance.DayEndSound);
				if (currentDayHour == 0)
				{
					daySoundPlayedAtNight = GameClient.player.PlayerData.Day;
				}
				else
				{
					daySoundPlayedAtDay = GameClient.player.PlayerData.Day;
				}
			}
		}
		
		// Hotkeys
		if (!bHotKeysBlocked &&
		    !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty &&
		    !UI.IsInputBlocked && CraftController.Instance == null && LoadingScreenController.Instance == null)
		{
			// Window hotkeys are handled as an else-if chain, so one opens per frame. Craft is
			// locked in the tutorial story until the required quest is done.
			if (Input.GetKey(globalPlayerData.HotKeySettings.OpenInventoryWindow.Code) &&
			   hud.InventoryButton.Visible && hud.InventoryButton.IsClickable)
			{
				hud.InventoryButton.IsChecked = !hud.InventoryButton.IsChecked;
			}
			else if (Input.GetKey(globalPlayerData.HotKeySettings.OpenCraftWindow.Code) &&
			   !(GlobalPlayerData.S.IsTutorialStoryMode() && !GameClient.player.PlayerData.IsTutorialOver &&
			     !GameClient.player.PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockCraft)))
			{
				hud.StoreButton.IsChecked = !hud.StoreButton.IsChecked;
			}
			else if (Input.GetKey(globalPlayerData.HotKeySettings.OpenLog.Code))
			{
				hud.OpenLogWindow();
			}
			else if (Input.GetKey(globalPlayerData.HotKeySettings.OpenMapWindow.Code))
			{
				hud.OpenMiniMapWindow();
			}
			else if (Input.GetKey(globalPlayerData.HotKeySettings.OpenTasksWindow.Code))
			{
				hud.OpenTasksWindow();
			}
		}
			
		// Hotkeys while there are no active windows
		if (!bHotKeysBlocked && !UI.IsInputBlocked && !UIWindowsManager.IsAnimating && LoadingScreenController.Instance == null)
		{
			// Cancel stops crafting first. Otherwise it cancels the nearest placeholder build when
			// no window or menu is open.
			if (currentRealTime >= cancelHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.Cancel.Code))
			{
				if (CraftController.Instance != null)
				{
					CraftController.Instance.CancelCraft();
					cancelHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
				}
				else if (UIWindowsManager.TopWindow == null && IngameMenuController.Instance == null &&
				         HUD.Instance.NearbyConstructionType == RecipeData.Types.CONSTRUCTION)
				{
					HUD.Instance.CancelNearestPlaceholderConstructionBuilding();
					cancelHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
				}
			}
			
			// Escape closes a non-embedded top window, or the in-game menu, or otherwise opens the
			// pause menu.
			if (currentRealTime >= exitHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.Escape.Code))
			{
				if (UIWindowsManager.TopWindow != null && !UIWindowsManager.TopWindow.IsEmbedded())
				{
					UIWindowsManager.TopWindow.OnAndroidBackButtonClick();
					exitHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
				}
				else if (IngameMenuController.Instance != null)
				{
					Destroy(IngameMenuController.Instance.CachedGameObject);
					exitHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
				}
				else if (UIWindowsManager.TopWindow == null && CraftController.Instance == null &&
				         IngameMenuController.Instance == null && UIWindowsManager.IsStackEmpty)
				{
					HUD.Instance.PauseButton.IsChecked = true;
					
					exitHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
				}
			}
			else if (UIWindowsManager.TopWindow == null && CraftController.Instance == null &&
				     IngameMenuController.Instance == null && HUD.Instance != null &&
					 HUD.Instance.IsInfoMessageBeingShown() && UIWindowsManager.IsStackEmpty &&
					 currentRealTime >= confirmationHotKeyEnableTime && Input.GetKey(globalPlayerData.HotKeySettings.Confirm.Code))
			{
				// Confirm dismisses an info message only when nothing else is open and Escape was
				// not handled.
				HUD.Instance.HideInfoMessage();
				confirmationHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
			}
		}
		
		// Releasing the throw key re-arms throwing after FixedUpdate disabled it.
		if (!bAllowThrowing && Input.GetKeyUp(globalPlayerData.HotKeySettings.UseThrowableWeapon.Code))
		{
			bAllowThrowing = true;
		}
		
		if (!bCompletedGameCenterSynchronization && GameClient.IsGameCenterAvailable)
		{
			GameClient.player.SynchronizeGameCenterData();
			bCompletedGameCenterSynchronization = true;
		}
		
		// Each report stops time, shows its message once and returns every frame until the player
		// confirms, which restores time and clears the flag.
		if (ReportSaveVersionsMismatch)
		{
			if (Time.timeScale != 0.0f)
			{
				Time.timeScale = 0.0f;
				
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/SaveVersionsMismatchMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE,
				delegate()
				{
					Time.timeScale = 1.0f;
					ReportSaveVersionsMismatch = false;
				});
			}
			
			return;
		}
		
		if (ReportCorruptedGlobalSave)
		{
			if (Time.timeScale != 0.0f)
			{
				Time.timeScale = 0.0f;
				
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/CorruptedGlobalSaveMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE,
				delegate()
				{
					Time.timeScale = 1.0f;
					ReportCorruptedGlobalSave = false;
				});
			}
			
			return;
		}
		
		if (ReportCorruptedSave)
		{
			if (Time.timeScale != 0.0f)
			{
				Time.timeScale = 0.0f;
				
				UI.ShowSimpleMessageBox(Locale.Instance.Get(ReportCorruptedSaveCheckpointRecovery ?
				                        "UI/CorruptedSaveRecoveredFromCheckpointMessage" : "UI/CorruptedSaveMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE,
				delegate()
				{
					Time.timeScale = 1.0f;
					ReportCorruptedSave = false;
					ReportCorruptedSaveCheckpointRecovery = false;
				});
			}
			
			return;
		}
		
		// Story modes other than the tutorial show the intro once, with time stopped, before
		// anything else updates.
		if (GlobalPlayerData.S.IsStoryMode() && GlobalPlayerData.S.CurrentGameMode != GameModes.TUTORIAL && !GameClient.player.PlayerData.HasPlayerSeenIntro)
		{
			if (Time.timeScale != 0.0f)
			{
				Time.timeScale = 0.0f;
				
				StoryIntroWindow.OnClosed = () => { Time.timeScale = 1.0f; GameClient.player.PlayerData.HasPlayerSeenIntro = true; };
				UIWindowsManager.OpenWindow<StoryIntroWindow>(UIWindow.AnimationTypes.NONE, null, false);
			}
			return;
		}
		
		CraftController craftController = CraftController.Instance;
		IngameMenuController ingameMenuController = IngameMenuController.Instance;
		PlaceholderPlacementController placeholderPlacemenetController = PlaceholderPlacementController.Instance;
		UIWindow topWindow = UIWindowsManager.TopWindow;
		GameSettings gameSettings = GameSettings.S;
		Player player = GameClient.player;
		
		// Multi touch
		bool bIsAnyWindowActive = UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty || topWindow != null || ingameMenuController != null;
		bool bAllowMultiTouch = placeholderPlacemenetController == null && (craftController != null || !bIsAnyWindowActive);
		if (!bAllowMultiTouch && topWindow != null && topWindow.GetType() == infoBoxType)
		{
			bAllowMultiTouch = true;
		}
		UICamera.IsMultiTouchAllowed = bAllowMultiTouch;
		
		// Without a death sequence or special flashback, and without sped-up crafting, windows or
		// the Steam overlay pause time. Only the values 1 and 0 are switched, so slow motion and
		// speedups are left alone.
		if (deathBoxShowTime == 0.0f && !HUD.Instance.IsNonDefaultFlashBackPlaying())
		{
			if (craftController == null || !craftController.IsCraftSpeedup)
			{
				bool bTimeShouldBeVeloscity = bIsAnyWindowActive;
				if (SteamManager.IsSteamOverlayShown) { bTimeShouldBeVeloscity = true; }
				
				if (bTimeShouldBeVeloscity && Time.timeScale == 1.0f)
				{
					Time.timeScale = 0.0f;
				}
				else if (!bTimeShouldBeVeloscity && Time.timeScale == 0.0f && !bPaused)
				{
					// bPaused keeps time stopped after windows close.
					Time.timeScale = 1.0f;
				}
			}
		}
		
		if (!IsInitialized)
		{
			IsInitialized = true;
			
			// The first helper tick comes one second after initialization.
			nextHelperSystemTickTime = currentRealTime + 1.0f;
		}
		
		updateObserverMode(currentTime, player, gameSettings);
		
		updateThunderAndLightningEffect(player);
		updateRainEffect(player);
		
		// Death timeline: at deadline − 1 the reason controller appears and the deadline moves 3 s
		// ahead. When that passes, the death box follows, unless a flashback is playing.
		if (deathBoxShowTime > 0.0f && !bShownDeathReasonController && currentRealTime >= deathBoxShowTime - 1.0f)
		{
			DeathReasonController.AddToScene();
			bShownDeathReasonController = true;
			deathBoxShowTime = Time.realtimeSinceStartup + 3.0f;
		}
		else if (deathBoxShowTime > 0.0f && currentRealTime >= deathBoxShowTime && !HUD.Instance.IsFlashBackPlaying())
		{
			// In story mode, the first pass shows the resurrection flashback with time stopped.
			// Because deathBoxShowTime stays set, a later pass takes the else branch, fades in,
			// restores control and shows the death box.
			if (GlobalPlayerData.S.IsStoryMode())
			{
				DeathReasonController.RemoveFromScene();
				
				if (delayedDeathFade != null && HUD.Instance != null)
				{
					delayedDeathFade.FadeIn(0.0f);
					delayedDeathFade = null;
					Time.timeScale = 0.0f;
					HUD.Instance.ShowFlashBack("Resurrection", FlashbackTypes.RESURRECTION);
					
					GameObject levelLoadFade = (GameObject)Instantiate(levelLoadFadeObj);
					resurrectionFade = levelLoadFade.GetComponent<LevelLoadFade>();
					resurrectionFade.ClearScreen(Color.black);
					
					if (HUD.Instance != null)
					{
						HUD.Instance.Visible = true;
					}
				}
				else
				{
					if (HUD.Instance != null)
					{
						HUD.Instance.Visible = true;
					}
					resurrectionFade.FadeIn(0.12f);
					resurrectionFade = null;
					UI.IsInputBlocked = false;
					WeaponBehavior.HideWeapon = false;
					Time.timeScale = 1.0f;
					deathBoxShowTime = 0.0f;
					bShownDeathReasonController = false;
					showDeathBox(LastDeathReason, HasPlayerCommitedSuicide);
				}
			}
			else
			{
				
				// Outside story mode the death box follows the reason controller directly.
				DeathReasonController.RemoveFromScene();
				bShownDeathReasonController = false;
				UI.IsInputBlocked = false;
				WeaponBehavior.HideWeapon = false;
				Time.timeScale = 1.0f;
				deathBoxShowTime = 0.0f;
				showDeathBox(LastDeathReason, HasPlayerCommitedSuicide);
			}
		}
		
		if (loadingFadeInTime > 0.0f && currentTime >= loadingFadeInTime)
		{
			loadingFadeInTime = 0.0f;
			loadingFade.FadeIn(2.0f);
		}

		if (IsInBattleMode && currentTime >= battleModeEndTime)
		{
			IsInBattleMode = false;
		}
		
		// Knocked down recovery
		if (craftController == null && placeholderPlacemenetController == null && !bIsAnyWindowActive)
		{
			// Knockdown recovery waits while any window or controller is open.
			if (knockDownRecoveryTime > 0.0f && currentTime >= knockDownRecoveryTime)
			{
				knockDownRecoveryTime = 0.0f;
				IsKnockedDown = false;
				IsInsane = false;
			}
		}
		
		// Inventory button animation
		if (nextInventoryButtonHilightTime != 0.0f && currentTime >= nextInventoryButtonHilightTime)
		{
			hilightInventoryButton();
		}
		
		// Artifact reactions to the player's position are refreshed every 0.1 real seconds.
		if (currentRealTime >= NextArtUpdateTime)
		{
			List<Item> items = player.Inventory.GetItemsByType(Item.Types.ARTIFACT);
			if (items != null)
			{
				for (int i = 0; i < items.Count; ++i)
				{
					ArtifactItem artItem = (ArtifactItem)items[i];
					artItem.CurrentReactionState = RandomAnomaly.GetArtifactReactions(artItem, CachedTransform.position);
				}
			}
			
			NextArtUpdateTime = currentRealTime + ArtUpdatePeriod;
		}
		
		// IAP state is synced once per game second.
		if (currentTime >= nextIAPSynchronizationTime)
		{
			player.PlayerData.SynchronizeIAP();
			
			nextIAPSynchronizationTime = currentTime + 1.0f;
		}
		
		if (IsInitialized && !IsDead)
		{
			// Water
			if (currentMapType == MapTypes.SECONDARY && currentTime >= nextWaterCheckTime)
			{
				// Water state is refreshed every 0.1 s on secondary maps only.
				WaterSpeedModifier = GetWaterSpeedModifier(CachedTransform.position, out IsInWater, out IsInPuddle, out WaterDepth, ref PuddleZoneType);
				
				nextWaterCheckTime = currentTime + 0.1f;
			}
			
			// Checking player position
			if (currentTime >= nextOutOfBoundsCheckTime)
			{
				float checkPeriod = gameSettings.PlayerOutOfBoundsCheckPeriod;
				// Out of bounds: water above the head drowns the player. Water below means a
				// recheck next frame. Terrain found higher up teleports the player 1.5 units above
				// it. If nothing is found, the player gets one grace period, and a second failure
				// is a fatal fall.
				if (isPlayerOutOfBounds())
				{
					RaycastHit hitInfo;
					if (Physics.Raycast(CachedTransform.position + Vector3.up * Collision.height * 0.5f, Vector3.up,
										out hitInfo, 50.0f, 1 << 4)) //Water layer
					{
						// Damage of hitPoints + 100 is lethal unless the player is invulnerable,
						// and untyped damage is not reduced by resistances.
						ApplyDamage(null, hitPoints + 100.0f, DamageType.NOTYPE, DeathReason.DROWN, false); //drown
					}
					else if (Physics.Raycast(CachedTransform.position + Vector3.up * 20.0f, Vector3.down,
										out hitInfo, 50.0f, 1 << 4)) //Water layer
					{
						// A zero period rechecks on the next frame.
						checkPeriod = 0.0f;
					}
					else
					{
						Vector3 pos = CachedTransform.position;
						float rayDistance = gameSettings.PlayerOutOfBoundsCheckRayDistance;
						pos.y += rayDistance * 2.0f;
		
						// Searches downward from twice the ray distance above the player for
						// terrain.
						if (Physics.Raycast(pos, Vector3.down, out hitInfo, rayDistance * 2.0f,
						                    1 << 10 /*Terrain only layer*/))
						{
							bOutOfBounds = false;
							TeleportToPosition(hitInfo.point + Vector3.up * 1.5f);
						}
						else
						{
							if (bOutOfBounds) 
							{ 
								ApplyDamage(null, hitPoints + 100.0f, DamageType.NOTYPE, DeathReason.FALL, false); //fall
								bOutOfBounds = false;
							}
							else
							{
								checkPeriod = gameSettings.PlayerOutOfBoundsCheckTimeLimit;
								bOutOfBounds = true;
							}
						}
					}
				}
				else
				{
					bOutOfBounds = false;
				}
				
				nextOutOfBoundsCheckTime = currentTime + checkPeriod;
			}
		}

		// Survival ticks run only when the player can be hurt, no knockdown recovery is pending
		// and time is running.
		if (IsInitialized && !IsInvulnerable && knockDownRecoveryTime == 0.0f && Time.timeScale > 0.0f)
		{
			// Morale
			if (currentTime >= nextMoralUpdateTime)
			{
				// Morale falls unless blocked, in a shelter, or on a secondary map with hidden
				// morale.
				bool bShouldPerformMoraleReduction = !player.PlayerData.MoraleReductionBlock && !RadiationShelter.IsPlayerInsideShelter() &&
				                                     (currentMapType == MapTypes.PRIMARY || !gameSettings.STORY2IsMoraleHidden);
				// The first pass only schedules the next tick. Morale drops after day 1 and not
				// while building.
				if (nextMoralUpdateTime > 0.0f && bShouldPerformMoraleReduction)
				{
					if (player.PlayerData.Day > 1 && !player.IsBuilding)
					{
						player.PlayerData.ChangeMorale(-gameSettings.MoraleReductionPercent.CurValue, DeathReason.DEMORALIZATION);
					}
					
					// Critical morale arms the damage timer, which fires on this frame.
					if (gameSettings.CriticalMoraleDamage.CurValue > 0.0f && player.PlayerData.Morale <= gameSettings.CriticalMoralePercentToApplyDamage.CurValue)
					{
						nextPlayerDamageTimeBecauseOfMorale = currentTime;
					}
				}
				
				// Without reduction, conditions are rechecked every 0.1 s.
				float updatePeriod = 0.1f;
				if (bShouldPerformMoraleReduction)
				{
					// The period is scaled by boosts, the location factor, night or rain and low
					// satiation. For example, 60 × 1.5 gives 90, and a 0.5 location factor makes
					// it 45. Factors below 1 make morale fall faster.
					updatePeriod = gameSettings.MoraleReductionPeriod.CurValue * player.PlayerData.Boosts.MoraleDecreaseSpeedFactor;
					if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
					{
						MapDescription currentLocation = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
						if (currentLocation != null && currentLocation.MoraleDecreaseSpeedFactor != 0.0f)
						{
							updatePeriod *= currentLocation.MoraleDecreaseSpeedFactor;
						}
					}
					
					WeaponItem weapon = player.InventorySlots.GetWeapon(player.PlayerData.WeaponIndex);
					// Holding a weapon with a special-effect durability cost exempts the player
					// from the night or rain multiplier, as being around camp does.
					bool bAroundCamp = weapon != null && weapon.SpecialEffectDurabilityCost > 0.0f;
					if (player.PlayerData.Morale <= 0.01f || (dayController != null &&
					    !player.PlayerData.IsAroundCamp && !bAroundCamp &&
					    (dayController.CurrentDayTime == TimeOfTheDay.Night || IsRaining())))
					{
						updatePeriod *= currentMapType == MapTypes.PRIMARY ? gameSettings.FirstMapNightTimeMoraleReductionPeriodMultiplier.CurValue :
						                                                     gameSettings.SecondMapNightTimeMoraleReductionPeriodMultiplier.CurValue;
					}

					if (gameSettings.CriticalSatiationPercentToIncreaseMoraleReductionSpeed.CurValue >= 0.0f &&
					    player.PlayerData.Satiation <= gameSettings.CriticalSatiationPercentToIncreaseMoraleReductionSpeed.CurValue)
					{
						updatePeriod *= gameSettings.CriticalSatiationMoralePeriodMultiplier.CurValue;
					}
				}
				
				// Insanity
				// Checking whether any window is active
				if (craftController == null && placeholderPlacemenetController == null)
				{
					// Insanity is not rolled during an active outburst.
					if (!OutburstController.isInstantiated() || !OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst)
					{
						// At zero morale with no window open, each tick has
						// InsanityWarpProbability percent chance. For example, 5 gives about a 5%
						// chance per tick.
						if (!bIsAnyWindowActive && player.PlayerData.Morale <= 0.01f && UnityEngine.Random.value * 100 <= gameSettings.InsanityWarpProbability && !IsDead)
						{
							IsInsane = true;
						}
					}
				}
			
				// Blackout
				if (player.PlayerData.Morale <= gameSettings.CriticalMoralePercentToCauseInsanity.CurValue)
				{
					// Blackout strength scales from 0.5 at morale 0 to 1 at the threshold. For
					// example, threshold 20 and morale 10 give 0.75.
					float blackoutAmountMultiplier = player.PlayerData.Morale / gameSettings.CriticalMoralePercentToCauseInsanity.CurValue * 0.5f + 0.5f;
					
					if (blackoutDebuff == null)
					{
						blackoutDebuff = new BlackoutDebuff(BlackoutTypes.DEFAULT, blackoutAmountMultiplier, 10.0f, 0.0f, 1.0f);
						blackoutDebuff.LastingForever = true;
						blackoutDebuff.IsIsolated = true;
						player.PlayerData.ApplyDebuff(blackoutDebuff);
					}
					else
					{
						blackoutDebuff.UpgradeDebuff(blackoutAmountMultiplier);
					}
					
					// HUD
					int currentMorale = Mathf.RoundToInt(player.PlayerData.Morale);
					// Warnings appear at morale equal to the threshold, the threshold ÷ 1.5 and
					// the threshold ÷ 3 (integer division). A threshold of 20 gives 20, 13 and 6.
					int criticalMoraleValue = Mathf.RoundToInt(gameSettings.CriticalMoralePercentToCauseInsanity.CurValue);
					if (currentMorale == criticalMoraleValue || currentMorale == Mathf.RoundToInt(gameSettings.CriticalMoralePercentToCauseInsanity.CurValue / 1.5f) ||
					    currentMorale == criticalMoraleValue / 3)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Messages/InsanityWarning"), 3.0f,
						                              UIColors.Instance.CriticalPlayerMoraleColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
					}
				}
				else if (blackoutDebuff != null)
				{
					blackoutDebuff.Clear(player.PlayerData);
					blackoutDebuff = null;
				}
				
				nextMoralUpdateTime = currentTime + updatePeriod;
			}
			
			// Morale fade effect
			float morale = player.PlayerData.Morale;
			// The dark pulse repeats at a morale-dependent period. When alpha is under 0.1, the
			// next check waits for the next morale tick.
			if (currentTime >= nextMoraleFadeTime)
			{
				float moraleFadeAlpha = MoraleFadeAlpha.Evaluate(morale);
				if (moraleFadeAlpha >= 0.1f)
				{
					if (HUD.Instance != null)
					{
						HUD.Instance.StartPainEffect(new Color(0.0f, 0.0f, 0.0f, moraleFadeAlpha), 0.75f, "DefaultMask");
					}
					nextMoraleFadeTime = currentTime + MoraleFadePeriod.Evaluate(morale);	
				}
				else
				{
					nextMoraleFadeTime = nextMoralUpdateTime;
				}				
			}
			
			// Satiation
			if (currentTime >= nextSatiationUpdateTime)
			{
				// The first pass only schedules. Later ticks subtract SatiationReductionPercent,
				// clamp at 0 and arm satiation damage when it is critical.
				if (nextSatiationUpdateTime > 0.0f)
				{
					player.PlayerData.Satiation -= gameSettings.SatiationReductionPercent.CurValue;
					if (player.PlayerData.Satiation < 0.0f) { player.PlayerData.Satiation = 0.0f; }
					HUD.Instance.UpdateSatiation(Mathf.RoundToInt((float)player.PlayerData.Satiation));
				
					if (gameSettings.CriticalSatiationDamage.CurValue > 0.0f && player.PlayerData.Satiation <= gameSettings.CriticalSatiationPercent.CurValue)
					{
						nextPlayerDamageTimeBecauseOfSatiation = currentTime;
					}
				}
				
				float updatePeriod = gameSettings.SatiationReductionPeriod.CurValue;
				if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
				{
					MapDescription currentLocation = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
					if (currentLocation != null && currentLocation.SatiationDecreaseSpeedFactor != 0.0f)
					{
						updatePeriod *= currentLocation.SatiationDecreaseSpeedFactor;
					}
				}
				
				// Low morale scales the satiation period by its multiplier.
				if (gameSettings.CriticalMoralePercentToIncreaseSatiationReductionSpeed.CurValue >= 0.0f && player.PlayerData.Morale <= gameSettings.CriticalMoralePercentToIncreaseSatiationReductionSpeed.CurValue)
				{
					updatePeriod *= gameSettings.CriticalMoraleSatiationPeriodMultiplier.CurValue;
				}
				
				nextSatiationUpdateTime = currentTime + updatePeriod;
			}
			
			// Critical-state damage repeats each period while the condition holds and stops once
			// the value recovers. In observer mode the timer runs but no damage is dealt.
			if (nextPlayerDamageTimeBecauseOfMorale > 0.0f && currentTime >= nextPlayerDamageTimeBecauseOfMorale)
			{
				if (player.PlayerData.Morale > gameSettings.CriticalMoralePercentToApplyDamage.CurValue)
				{
					// No damage is needed
					nextPlayerDamageTimeBecauseOfMorale = 0.0f;
				}
				else
				{
					if (!IsObserverMode)
					{
						player.PlayerData.ApplyDamage(null, gameSettings.CriticalMoraleDamage.CurValue, DamageType.PHYSICAL, false,
						                              DeathReason.DEMORALIZATION, false, false, 0.0f, new Color(0, 0, 0, 0));
					}
					nextPlayerDamageTimeBecauseOfMorale = currentTime + gameSettings.CriticalMoraleDamagePeriod.CurValue;
				}
			}

			if (nextPlayerDamageTimeBecauseOfSatiation > 0.0f && currentTime >= nextPlayerDamageTimeBecauseOfSatiation)
			{
				if (player.PlayerData.Satiation > gameSettings.CriticalSatiationPercent.CurValue)
				{
					// No damage is needed
					nextPlayerDamageTimeBecauseOfSatiation = 0.0f;
				}
				else
				{
					if (!IsObserverMode)
					{
						player.PlayerData.ApplyDamage(null, gameSettings.CriticalSatiationDamage.CurValue, DamageType.PHYSICAL, false,
						                              DeathReason.STARVATION, false, false, 0.0f, new Color(0, 0, 0, 0));
					}
					nextPlayerDamageTimeBecauseOfSatiation = currentTime + gameSettings.CriticalSatiationDamagePeriod.CurValue;
				}
			}
		}
		
		// Level up
		if (player.PlayerData.ReportLevelUp && player.PlayerData.ItemRewards != null && topWindow == null &&
		    ingameMenuController == null && !UI.IsInputBlocked && !UIWindowsManager.IsAnimating &&
		    craftController == null && placeholderPlacemenetController == null)
		{
			// Rewards are handed to the window, and the report is cleared so it opens once.
			LevelUpWindow.ItemRewards = player.PlayerData.ItemRewards;
			player.PlayerData.ReportLevelUp = false;
			player.PlayerData.ItemRewards = null;
			
			UIWindowsManager.OpenWindow<LevelUpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
		
		// Survival
		if (player.PlayerData.ReportDaySurvival && canOpenSurvivalWindow())
		{
			// Story saves that carried a survival report ask about skills, or start the next day
			// at once when none are available. Otherwise SurvivalWindow opens.
			bool showSurvivalWindow = GlobalPlayerData.S.IsStoryMode() && player.PlayerData.DaySurvivalReportLoadedFromGameSave;
			
			if (showSurvivalWindow)
			{
				if (Useful.GetAvailableSkillsCount() == 0)
				{
					player.StartNextDay();
				}
				else
				{
					UIMessageBoxSettings messageBoxSettings = new UIMessageBoxSettings();
					messageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
					messageBoxSettings.Message = Locale.Instance.Get("UI/SurvivalMessageBox/Message");
					messageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/SurvivalMessageBox/UpgradeSkills");
					messageBoxSettings.RightButtonText = Locale.Instance.Get("UI/SurvivalMessageBox/Continue");
					messageBoxSettings.OnLeftButtonClick = () =>
					{
						StoryModeSkillsWindow.OnClosed = () => { player.StartNextDay(); };
						UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
					};
					messageBoxSettings.OnRightButtonClick = () => { player.StartNextDay(); };
					UIMessageBox.Show(messageBoxSettings);
				}
			}
			else
			{
				openSurvivalWindow();
			}
		}

		// Debuffs tick every frame, even while dead or paused.
		player.PlayerData.myDebuffsController.Tick();

		if (IsInitialized && currentTime >= nextFOWUpdateTime)
		{
			MiniMapWindow.ProcessPlayerMovement();
			
			nextFOWUpdateTime = currentTime + 0.1f;
		}

		if (currentRealTime >= nextGameTimeUpdate)
		{
			// Counts whole real seconds of play, skipping the first pass.
			if (nextGameTimeUpdate > 0.0f)
			{
				player.PlayerStatistics.TotalGameTime += 1;
			}
			
			nextGameTimeUpdate = currentRealTime + 1.0f;
		}
		
		if (IsInitialized && currentTime >= nextTravelledDistanceUpdateTime)
		{
			// Travelled distance is added every 0.1 game seconds.
			float delta = Vector3.Distance(CachedTransform.position, LastKnownPosition);
			player.PlayerStatistics.TravelledDistance += delta;
			player.PlayerStatistics.TravelledDistancePerDay += delta;
			player.PlayerStatistics.CurrentPlaythroughTravelledDistance += delta;
			
			LastKnownPosition = CachedTransform.position;

			nextTravelledDistanceUpdateTime = currentTime + 0.1f;
		}

		if (IsInitialized && !IsDead && currentRealTime >= nextHelperSystemTickTime)
		{
			// The helper system's own UpdateDelay sets the next tick.
			HelperSystem.S.Tick();

			nextHelperSystemTickTime = currentRealTime + HelperSystem.S.UpdateDelay;
		}
		
		// Crafted items update
		if (IsInitialized)
		{
			// With time sped above 1, crafted items update every frame.
			if (currentTime >= nextCraftedItemsUpdateTime || Time.timeScale > 1.0f)
			{
				player.UpdateCraftedItemsProgress();
				nextCraftedItemsUpdateTime = currentTime + 1.0f;
			}
		}
		
		if (IsInitialized && currentTime >= nextTrapsTickTime)
		{
			for (int i = 0; i < TrapTrigger.AllTraps.size; ++i)
			{
				TrapTrigger trap = TrapTrigger.AllTraps[i];
				// A trap whose Tick returns false is destroyed.
				if (trap.TrapInstance != null && !trap.TrapInstance.Tick()) { Destroy(trap.CachedGameObject); }
			}
			
			nextTrapsTickTime = currentTime + 1.0f;
		}
		
		// Invulnerability ends when its game-time deadline passes.
		if (bInvulnerable && currentTime >= invulnerabilityEndTime)
		{
			IsInvulnerable = false;
		}

		if (AreWeaponsBlocked && weaponsUnblockTime > 0.0f && currentRealTime >= weaponsUnblockTime)
		{
			AreWeaponsBlocked = false;
			weaponsUnblockTime = 0.0f;
			if (weaponsUnblockAction != null)
			{
				weaponsUnblockAction();
				// The action is cleared unless it blocked weapons again, so a chained block keeps
				// its callback.
				if (!AreWeaponsBlocked) { weaponsUnblockAction = null; }
			}
		}
		
		// Effects pitch follows the time scale, for example 0.35 during death.
		otherfx.pitch = Time.timeScale;
	
		switch(IronsightsComponent.zoomMode)
		{
			case Ironsights.zoomType.both:
				zoomDelay = 0.4f;
				break;
			case Ironsights.zoomType.hold:
				zoomDelay = 0.0f;
				break;
			case Ironsights.zoomType.toggle:
				zoomDelay = 999.0f;
				break;
		}
	
		////health regen - start
		if (this.regenerateHealth)
		{
			// Regeneration starts healthRegenDelay seconds after the last damage and is capped by
			// HealPlayer.
			if (this.hitPoints < player.PlayerData.MaxHP && this.timeLastDamaged + this.healthRegenDelay < currentTime)
			{
				HealPlayer(this.healthRegenRate*Time.deltaTime);
			}
		}

		////hunger////
		if (usePlayerHunger)
		{
			// Each interval adds one hunger point. At the maximum, starveAmt is applied every
			// starveInterval. Die is called here because HealPlayer does not check for death.
			if (this.lastHungerTime + this.hungerInterval < currentTime)
			{
				UpdateHunger(1.0f);
			}

			if (this.hungerPoints == maxHungerPoints)
			{
				if (this.lastStarveTime + this.starveInterval < currentTime && this.hitPoints > 0.0f)
				{
					HealPlayer(this.starveAmt);
					
					if (HUD.Instance != null)
					{
						HUD.Instance.StartPainEffect(PainColor, 0.75f, "DefaultMask");
					}

					if (this.hitPoints < 1.0f)
					{
						Die(DeathReason.STARVATION); //Starvation
					}
					
					timeLastDamaged = currentTime;
					this.lastStarveTime = currentTime;
				}
			}
		}
		
		////thirst////
		if (usePlayerThirst)
		{
			// Thirst works the same way as hunger, with its own timers and a THIRST death.
			if (this.lastThirstTime + this.thirstInterval < currentTime)
			{
				UpdateThirst(1.0f);
			}

			if (this.thirstPoints == maxThirstPoints)
			{
				if (this.lastThirstDamTime + this.thirstDamInterval < currentTime && this.hitPoints > 0.0f)
				{
					HealPlayer(this.thirstDamAmt);
					
					if (HUD.Instance != null)
					{
						HUD.Instance.StartPainEffect(PainColor, 0.75f, "DefaultMask");
					}

					if (this.hitPoints < 1.0f)
					{
						Die(DeathReason.THIRST); //Dehydration
					}

					timeLastDamaged = currentTime;
					this.lastThirstDamTime = currentTime;
				}
			}
		}
		
		#region Virus updating
		int radRadationState = RadiationDamage.curRadationState;
		
		// A grade rising from 0 counts as a new infection.
		if (oldVirusGrade == 0 && radRadationState > 0)
		{
			player.PlayerStatistics.TotalViralInfectionsCount += 1;
		}
		
		if (currentMapType == MapTypes.SECONDARY && HUD.Instance != null)
		{
			if (radRadationState != oldVirusGrade)
			{
				HUD.Instance.UpdateVirusGrade(radRadationState);
				// No popup appears on the first frame, when the previous grade is still -1.
				if (oldVirusGrade != -1)
				{
					HUD.Instance.ShowPopupMessage(Locale.Instance.Get("STORY2/VirusGradeMessage/" + radRadationState), 1.0f, Color.white,
					                              string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
				}
			}
			
			HUD.Instance.UpdateVirusPercent();
			
			// Critical
			if (radRadationState > oldVirusGrade)
			{
				// A rising grade plays the critical animation.
				HUD.Instance.PlayCriticalVirusChangeAnimation();
			}
		}
		
		oldVirusGrade = radRadationState;
		#endregion
		
		UpdateObjectRangeActivation();
	}
	
	/// <summary>
	/// Activates or deactivates world objects by distance from the player, sets mob audio priority
	/// by distance and enables the displacement camera when an invisible mob is in range.
	/// </summary>
	private void UpdateObjectRangeActivation()
	{
		if (g == null) { return; }
		
		bool somethingDetected = false;
		
		float fogRange = GlobalPlayerData.S.Settings.VisibilityDistance;
		
		float visibilityDistSq = fogRange * fogRange;
		
		float standaloneModeInteractiveObjectsRange = StandaloneModeInteractiveObjectsRange;
		float standaloneModeInteractiveObjectsRangeSq = standaloneModeInteractiveObjectsRange * standaloneModeInteractiveObjectsRange;

		// Mobs use the fog distance minus 15. For example, fog 100 gives 85, squared to 7225.
		float mobVisibilityDistance = fogRange - 15.0f;
		float mobVisibilityDistSq = mobVisibilityDistance * mobVisibilityDistance;
		
		Vector3 playerPosition = CachedTransform.position;
		
		mobDataList.Clear();
		
		Transform objTransform = null;
		GameObject objGameObj = null;
		
		HashSet<Transform> lockedTransforms = SpawnRandomizerServer.LockedTransforms;
		HashSet<GameObject> forcedTriggerableObjects = MasterSpawner.S.AllTriggerableObjects;
		bool bIsMob = false;
		bool bIsTriggerable = false;
		bool bShouldBeActive = false;
		float dSq = 0.0f;
		float distSq = 0.0f;
		
		foreach (RespawnableObject obj in RespawnableObject.ActiveObjectsSet)
		{
			bIsMob = obj.GetObjectType() == RespawnableObject.Types.MOB;
			// Non-mob objects that cannot be deactivated are skipped. Mobs are still measured for
			// audio priority.
			if (!bIsMob && !obj.CanBeDeactivated()) { continue; }
			
			objTransform = obj.transformRef;
			objGameObj = obj.gameObjectRef;
			
			dSq = (objTransform.position - playerPosition).sqrMagnitude;
			
			distSq = bIsMob ? mobVisibilityDistSq : visibilityDistSq;
			// Interactive entities use the standalone range instead of fog distance.
			if (obj.IsInteractiveEntity()) { distSq = standaloneModeInteractiveObjectsRangeSq; }
			bShouldBeActive = dSq < distSq;
			
			// If object is locked - it shouldn't be activated
			if (bShouldBeActive && !objGameObj.activeSelf && lockedTransforms.Contains(objTransform)) { continue; }
			
			if (bIsMob)
			{
				if (bShouldBeActive)
				{
					mobDataList.Add(new MobDistanceData(obj, dSq));
				}
				
				if (!obj.CanBeDeactivated()) { continue; }
			}
			
			// Objects in the forced triggerable set are kept inactive here even within range.
			bIsTriggerable = bShouldBeActive && !forcedTriggerableObjects.Contains(objGameObj);
			// If SwapLOD handles the change, the active state is left alone.
			if (!obj.SwapLOD(bShouldBeActive))
			{
				if (objGameObj.activeSelf != bIsTriggerable)
				{
					changedObjectsMap.Add(obj, bIsTriggerable);
				}
			}
		}
		
		// Each change is announced to the object before its GameObject is switched.
		foreach (KeyValuePair<RespawnableObject, bool> pair in changedObjectsMap)
		{
			pair.Key.OnBeforeStateChange(pair.Value);
			pair.Key.CachedGameObject.SetActive(pair.Value);
		}
		
		changedObjectsMap.Clear();
		
		// The nearest mob gets AudioSource priority 100 and each farther one the next number, up
		// to 255. Lower numbers have higher priority in Unity.
		int mobImportance = 100;
		mobDataList.Sort(MobDistanceData.Comparator);
		
		MobDistanceData value = new MobDistanceData();
		for (int i = 0; i < mobDataList.size; ++i)
		{
			value = mobDataList.buffer[i];
			
			value.Controller.GetAudioSources(ref audioSourcesList);
			for (int j = 0; j < audioSourcesList.size; ++j)
			{
				audioSourcesList[j].priority = mobImportance;
			}
			if (mobImportance < 255) { ++mobImportance; }
			
			if (!somethingDetected && value.Controller.IsInvisibleMob())
			{
				somethingDetected = true;
			}
		}

		// Other
		float anomalyVisibilityDistance;
		Anomalies.RandomAnomaly anomaly = null;
		for (int i = 0; i < RandomAnomaly.AnomaliesList.size; ++i)
		{
			anomaly = RandomAnomaly.AnomaliesList[i];
			
			objTransform = anomaly.CachedTransform;
			objGameObj = anomaly.CachedGameObject;
			
			// Anomalies use the fog distance plus their size, squared. For example, 100 + 5 gives
			// 11025.
			anomalyVisibilityDistance = fogRange + anomaly.mySize;
			anomalyVisibilityDistance *= anomalyVisibilityDistance;
			bShouldBeActive = (objTransform.position - playerPosition).sqrMagnitude < anomalyVisibilityDistance;
			
			// If object is locked - it shouldn't be activated
			if (bShouldBeActive && !objGameObj.activeSelf && lockedTransforms.Contains(objTransform)) { continue; }			
			
			bIsTriggerable = bShouldBeActive && !forcedTriggerableObjects.Contains(objGameObj);
			if (objGameObj.activeSelf != bIsTriggerable)
			{
				objGameObj.SetActive(bIsTriggerable);
			}
		}
		
		g.IsDisplacementAllowed = somethingDetected;
		g.DisplaceCamera.enabled = somethingDetected;
	}
	
	private void setGameViewResolution(int width, int height)
	{
		Screen.SetResolution(width, height, Screen.fullScreen);
	}
	
	/// <summary>
	/// Hides the UI by clearing UI camera culling masks, or only the pause label. It takes one
	/// screenshot, or one per listed resolution and then restores the screen size, and finally
	/// restores the UI.
	/// </summary>
	private IEnumerator makeScreenshot(bool bHideUI, bool bChangeResolution)
	{
		bCanMakeScreenshot = false;
		
		if (bHideUI)
		{
			for (int i = 0; i < UICamera.list.size; ++i)
			{
				UICamera camera = UICamera.list[i];
				camera.camera.cullingMask = 0;
			}
		}
		else
		{
			HUD.Instance.PauseLabel.cachedGameObject.SetActive(false);
		}
		
		if (bChangeResolution)
		{
			int savedWidth = Screen.width;
			int savedHeight = Screen.height;
		
			foreach (KeyValuePair<int, int> data in ScreenshotResolutions)
			{
				setGameViewResolution(data.Key, data.Value);
				// Waits a frame for the resolution to apply, then until rendering ends, before
				// capturing.
				yield return 0;
				yield return new WaitForEndOfFrame();
				NativePlugin.TakeScreenshot();
			}
			
			setGameViewResolution(savedWidth, savedHeight);
		}
		else
		{
			yield return new WaitForEndOfFrame();
			NativePlugin.TakeScreenshot();
		}
		
		if (bHideUI)
		{
			for (int i = 0; i < UICamera.list.size; ++i)
			{
				UICamera camera = UICamera.list[i];
				// UI cameras are restored to a mask with only layer 20.
				camera.camera.cullingMask =  1 << 20;
			}
		}
		else
		{
			HUD.Instance.PauseLabel.cachedGameObject.SetActive(true);
		}
		
		bCanMakeScreenshot = true;
	}

	/// <summary>
	/// Campfire-type constructions must belong to the player and be the nearest of their kind. Fuel
	/// in the inventory allows access. Otherwise at least one recipe must exist for a compatible
	/// type. Simple constructions decide for themselves, and traps and spawners are refused.
	/// </summary>
	private bool canAccessConstruction(Construction construction)
	{
		RecipeData.Types constructionType = construction.GetConstructionType();

		bool fuelCheck = false;
		if (construction is ICampfireConstruction)
		{
			ICampfireConstruction campfire = (ICampfireConstruction)construction;
			if (!GameClient.player.PlayerData.GetCampfires().Contains(campfire)) { return false; }
			
			ICampfireConstruction closestFire = null;
			float closestDist = 0.0f;
			switch (constructionType)
			{
				case RecipeData.Types.CAMPFIRE: closestFire = GameClient.player.PlayerData.GetClosestCampfire(Instance.CachedTransform.position, true, out closestDist); break;
				case RecipeData.Types.FIREPLACE: closestFire = GameClient.player.PlayerData.GetClosestFireplace(Instance.CachedTransform.position, true, out closestDist); break;
				case RecipeData.Types.STOVE: closestFire = Stove.GetNearest(Instance.CachedTransform.position, true, out closestDist); break;
			}
			if (closestFire != campfire) { return false; }
			
			// Fuel means any item of a fuel type with positive thermal power, firewood or weapon.
			for (int i = 0; i < HUD.CampfireFuelTypesOrder.Length; ++i)
			{
				Item.Types itemType = HUD.CampfireFuelTypesOrder[i];
				List<Item> itemsList = GameClient.player.Inventory.GetItemsByType(itemType);
				if (itemsList == null) { continue; }
				for (int j = 0; j < itemsList.Count; ++j)
				{
					Item item = itemsList[j];
					float thermalPower = 0.0f;
					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem)item;
						thermalPower = firewoodItem.ThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem)item;
						thermalPower = weaponItem.ThermalPower;
					}
					
					if (thermalPower > 0.0f) { fuelCheck = true; break; }
				}
			}
		}
		else if (construction is SimpleConstruction)
		{
			// SimpleConstruction returns its own answer and skips the proximity check below.
			SimpleConstruction simpleConstruction = (SimpleConstruction)construction;
			return simpleConstruction.IsInteractionPossible();
		}
		else if (construction is TrapTrigger ||
		         construction is SpawnerConstruct)
		{
				return false;
		}
		
		// The player must be near the construction type the recipes require.
		if (!GameClient.player.IsPlayerNearRequiredConstruction(constructionType)) { return false; }
		
		if (!fuelCheck)
		{
			bool haveValidRecipeTypes = false;
			RecipeData.GetCompatibleRecipeTypes(constructionType, ref compatibleRecipeTypes);
			
			RecipesManager recipesManager = RecipesManager.S;
			foreach (RecipeData.Types recipeDataType in compatibleRecipeTypes)
			{
				BetterList<RecipeData> recipeDataList= null;
				if (!recipesManager.TypeRecipesMap.TryGetValue(recipeDataType, out recipeDataList)) { continue; }
				
				// The inner loop sets the flag when a compatible type has at least one recipe.
				for (int i = 0; i < recipeDataList.size; ++i)
				{
					haveValidRecipeTypes = true;
					break;
				}
			}
			
			if (!haveValidRecipeTypes) { return false; }
		}
		
		return true;
	}
	
	private bool canInteractWithPuddle()
	{
		Dictionary<int, int> exchangeMap = null;
		// Acid and water puddles each use their own exchange map. Other zone types allow no
		// interaction.
		switch (Instance.PuddleZoneType)
		{
			case WaterFreeZoneTrigger.ZoneTypes.ACID: exchangeMap = GameSettings.S.AcidPuddleExchangeMap; break;
			case WaterFreeZoneTrigger.ZoneTypes.WATER: exchangeMap = GameSettings.S.WaterPuddleExhchangeMap; break;
		}
		
		if (exchangeMap != null)
		{
			foreach (KeyValuePair<int, int> pair in exchangeMap)
			{
				List<Item> items = GameClient.player.Inventory.GetItemsByID(pair.Key);
				// True when the inventory holds any item whose ID is a key in the map.
				if (items != null && items.Count > 0) { return true; }
			}
		}

		return false;
	}
	
	/// <summary>
	/// Roof states for the rain drop filter: IN_THE_HOUSE and DEFAULT are steady, ENTERED_HOUSE and
	/// LEFT_HOUSE are 2.5 s transitions.
	/// </summary>
	private enum RainDropsStates
	{
		DEFAULT,
		IN_THE_HOUSE,
		ENTERED_HOUSE,
		LEFT_HOUSE
	}
}
