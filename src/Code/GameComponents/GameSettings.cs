/*
 * Holds the game's tuning values in one lazily created instance reached through S, and reads and
 * writes them as a single flat binary record. The first read of S, or a call to Preload or Reload,
 * builds the instance and fills it through LoadData, which passes the object to
 * Useful.LoadUpdatableData. Save and Load go through the same fields in the same order, each with
 * a matching reader and writer type, so the byte layout is set by those two methods and not by the
 * order of the declarations. After reading, Load computes the squared-distance fields, and
 * InitMapPlayer passes a character and map identifier to every per-character value.
 * SleepingBagMinSleepDelay and GetUnlockedRecipeIDsSet choose among loaded values by the current
 * map or game mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Contains all the game settings stored in one class
/// </summary>
public class GameSettings : ISerializable
{
	/// <summary>
	/// Strings go through BinaryWriter.Write(string), which writes a length prefix and then the
	/// UTF-8 bytes, so any length round-trips. Write throws on a null string. Every string field
	/// starts as string.Empty and ReadString never returns null, so a new or loaded instance can
	/// always be saved.
	/// </summary>
	public string AppID = string.Empty;
	public string AppsFlyerKey = string.Empty;

	/// <summary>
	/// These two strings are written and read in the order Debug, then release. Swapping the two
	/// lines in only one of Save or Load would put each value into the other field without any
	/// error.
	/// </summary>
	public string UnityAdsDebugGameID = string.Empty;
	public string UnityAdsGameID = string.Empty;

	public string UnityAdsDefaultZone = string.Empty;
	public string UnityAdsRewardedZone = string.Empty;
	/// <summary>
	/// This is the only int among the ad fields. It is written right after the two zone strings as
	/// a 4-byte Int32.
	/// </summary>
	public int UnityAdsRewardedZoneReward = 0;

	/// <summary>
	/// Each unlock day is a 4-byte int, written in the order Adventure, then Survival.
	/// </summary>
	public int AdventureModeUnlockDay = 0;
	public int SurvivalModeUnlockDay = 0;

	public int ArmorDurabilityThreshold = 0;
	public int SleepingBagDurabilityThreshold = 0;

	/// <summary>
	/// SleepingBagMinSleepDelay returns one of these two, chosen by the current map type. Read them
	/// through that property unless a specific map's value is needed.
	/// </summary>
	public int PrimaryMapSleepingBagMinSleepDelay = 0;
	public int SecondaryMapSleepingBagMinSleepDelay = 0;

	public int UnityAdsDelay = 0;

	/// <summary>
	/// These gold-token costs are 4-byte ints. The record holds the five values from
	/// PlayerResurrection to BoxUnlocking first, then the two activation costs, in exactly this
	/// order.
	/// </summary>
	public int PlayerResurrectionCostInGoldTokens = 0;
	public int ArtifactActivationSpeedupCostInGoldTokens = 0;
	public int ArtifactRechargeSpeedupCostInGoldTokens = 0;
	public int BatteryRechargeSpeedupCostInGoldTokens = 0;
	public int BoxUnlockingSpeedupCostInGoldTokens = 0;
	public int ArtifactActivationCostInGoldTokens = 0;
	public int SpecialRessurrectionArtifactActivationCostInGoldTokens = 0;

	/// <summary>
	/// These are written as 4-byte floats with Write(float) and read back with ReadSingle.
	/// </summary>
	public float CraftMinCraftTimeToStartQTE = 0;
	public float CraftMovementSpeedFactor = 0;
	public float CraftTargetTime = 0;

	/// <summary>
	/// The ten weapon defaults are CharMapFloat objects. Each one saves and loads itself through
	/// its own Save and Load, and InitMapPlayer prepares it. A new CharMapFloat has to be added to
	/// InitMapPlayer, Save and Load, at the same relative position in Save and Load.
	/// </summary>
	public CharMapFloat DefaultWeaponAccuracy = new CharMapFloat();
	public CharMapFloat DefaultWeaponFireRate = new CharMapFloat();
	public CharMapFloat DefaultWeaponHeadShotMultiplier = new CharMapFloat();
	public CharMapFloat DefaultWeaponMaxDamage = new CharMapFloat();
	public CharMapFloat DefaultWeaponMinDamage = new CharMapFloat();
	public CharMapFloat DefaultWeaponRange = new CharMapFloat();
	public CharMapFloat DefaultWeaponRecoil = new CharMapFloat();
	public CharMapFloat DefaultWeaponSoundAgressionPoints = new CharMapFloat();
	public CharMapFloat DefaultWeaponSoundMemoryTime = new CharMapFloat();
	public CharMapFloat DefaultWeaponSoundRange = new CharMapFloat();

	/// <summary>
	/// The starting values 1000000, 1.1 and 1 last only until Load runs. The record holds all five
	/// of these fields, so Load always overwrites them.
	/// </summary>
	public int DefaultPlasmMax = 1000000;
	public int PlasmaDeathPenalty = 0;
	public float DefaultPlasmMultiplier = 1.1f;
	public float PlasmaToCurrencyExchangeRatio = 1;
	public float PlasmaToExperienceExchangeRatio = 1;

	/// <summary>
	/// The two task limits are 4-byte ints, written Challenge first.
	/// </summary>
	public int ChallengeTasksLimit = 0;
	public int GlobalTasksLimit = 0;

	/// <summary>
	/// Load also squares FishingGuaranteedCatchDistance, FishingMaxDistanceOffset and
	/// FishingMaxFishDistance into the matching Sqr fields. Changing one of these three at runtime
	/// without running Load leaves its squared copy stale.
	/// </summary>
	public float FishingDefaultCastDistance = 0;
	public float FishingGuaranteedCatchDistance = 0;
	public float FishingInitialFishingSliderTime = 0;
	public float FishingLineSpillLimit = 0;
	public float FishingLineSpillSpeed = 0;
	public float FishingMaxCastDistance = 0;
	public float FishingMaxDistanceOffset = 0;
	public float FishingMaxDuration = 0;
	public float FishingMaxFishDistance = 0;
	public float FishingMaxRotationOffset = 0;
	public float FishingMinWaterDepth = 0;
	public float FishingSpeedReductionMultiplier = 0;

	/// <summary>
	/// The fog-of-war size and radius are ints, written as three 4-byte values in the order width,
	/// height, radius.
	/// </summary>
	public int FogOfWarTextureWidth = 0;
	public int FogOfWarTextureHeight = 0;
	public int FogOfWarAreaRadius = 0;

	/// <summary>
	/// Both visibility distances are ints, not floats, so the record uses ReadInt32 for them.
	/// </summary>
	public int DefaultVisibilityDistance = 0;
	public int iPad3VisibilityDistance = 0;

	/// <summary>
	/// These four intro delays are floats, written in declaration order.
	/// </summary>
	public float GameIntroPagesDelay = 0;
	public float GameIntroSlidesDelay = 0;
	public float GameIntro2PagesDelay = 0;
	public float GameIntro2SlidesDelay = 0;

	/// <summary>
	/// HUD values are floats except HUDDesiredCraftShortcutsLimit, which is written and read as an
	/// Int32 between float neighbours. HUDHealthBarMaxTargetDistance also has a squared copy
	/// computed by Load.
	/// </summary>
	public float HUDBeltInfoShowDelay = 0;
	public float HUDCheckpointIndicatorShowTime = 0;
	public float HUDConstructorIndicatorMaxDistance = 0;
	public float HUDConstructorIndicatorMinDistance = 0;
	public float HUDConstructorIndicatorTransitionDistance = 0;
	public float HUDCraftShortcutVanishingAnimationTime = 0;
	public float HUDCriticalPlayerHealthValue = 0;
	public float HUDCriticalPlayerMoraleValue = 0;
	public float HUDCriticalPlayerSatiationValue = 0;
	public float HUDCrosshairShrinkingDelay = 0;
	public float HUDCrosshairShrinkingDuration = 0;
	public float HUDCrosshairStretchingDuration = 0;
	public float HUDCrosshairSwitchDuration = 0;
	public float HUDDamageMarksFadeDuration = 0;
	public int HUDDesiredCraftShortcutsLimit = 0;
	public float HUDHealthBarMaxTargetDistance = 0;
	public float HUDLowPlayerHealthValue = 0;
	public float HUDLowPlayerMoraleValue = 0;
	public float HUDLowPlayerSatiationValue = 0;
	public float HUDMaxCrosshairScaleFactor = 0;
	public float HUDMobIndicatorMaxDistance = 0;
	public float HUDMobIndicatorMinDistance = 0;
	public float HUDNightDangerousMoraleValue = 0;
	public float HUDNightMessageDuration = 0;
	public float HUDNightMessageInterval = 0;
	public float HUDPopupMessagesDelay = 0;
	public float HUDRadarMaxTargetDistance = 0;
	public float HUDRangedMobIndicatorFadeDuration = 0;
	public float HUDTaskDetailsDisplayDuration = 0;
	public float HUDThrowablesCooldownPeriod = 0;
	public float HUDThrowablesListShowDelay = 0;
	public float HUDWeaponsListAutoClosureTime = 0;
	public float HUDWeaponsListShowDelay = 0;

	/// <summary>
	/// These hash codes are kept as strings and copied through Save and Load unchanged, without any
	/// parsing.
	/// </summary>
	public string AndroidDevelopmentPackageNameHashCode = string.Empty;
	public string AndroidReleasePackageNameHashCode = string.Empty;
	public string AndroidGooglePlayStoreHashCode = string.Empty;
	public string AndroidAmazonStoreHashCode = string.Empty;

	public float InteractiveEntitiesProgressBarHidingTime = 0;

	/// <summary>
	/// The insanity block is written as four floats, then five ints, then InsanityWarpProbability
	/// as a float. Changing the type of any one of them shifts every later byte of the record.
	/// </summary>
	public float InsanityKnockdownRecoveryPeriod = 0;
	public float InsanityMaxMoraleAfterSeizure = 0;
	public float InsanityMinMoraleAfterSeizure = 0;
	public float InsanityWarpDistance = 0;

	public int InsanityHealthReductionAfterSeizure = 0;
	public int InsanityHoursPassedMax = 0;
	public int InsanityHoursPassedMin = 0;
	public int InsanityMinHitPointsAfterSeizure = 0;
	public int InsanitySatiationReductionAfterSeizure = 0;

	public float InsanityWarpProbability = 0;

	/// <summary>
	/// These are three floats followed by the int scaling step, read in that order.
	/// </summary>
	public float InsanitySpawnZonesMinDistance = 0;
	public float InsanitySpawnZonesMaxDistance = 0;
	public float InsanitySpawnZonesDistanceScalingFactor = 0;
	public int InsanitySpawnZonesDistanceScalingStep = 0;

	/// <summary>
	/// This is one float, written between the spawn-zone block and the intro window period.
	/// </summary>
	public float InteractiveObjectMaxDistance = 0;

	public float IntroWindowAutoClosurePeriod = 0;
	public float InventoryOverweightIndicationPeriod = 0;
	public float ItemPickupSoundDelayTime = 0;

	/// <summary>
	/// All nine knockdown values are floats, written in declaration order.
	/// </summary>
	public float KnockDownFailMaxCameraPitchAngle = 0;
	public float KnockDownFailMinCameraPitchAngle = 0;
	public float KnockDownRecoveryHeightChangeRate = 0;
	public float KnockDownRecoveryMaxCameraPitchAngle = 0;
	public float KnockDownRecoveryMinCameraPitchAngle = 0;
	public float KnockedDownPlayerHeightChangeRate = 0;
	public float KnockedDownPlayerMaxCameraPitchAngle = 0;
	public float KnockedDownPlayerMinCameraPitchAngle = 0;
	public float KnockedDownPlayerCameraRotationSpeedFactor = 0;

	/// <summary>
	/// The two logo show times are floats, written developer first.
	/// </summary>
	public float LaunchDeveloperLogoShowTime = 0;
	public float LaunchGameLogoShowTime = 0;

	/// <summary>
	/// This is one Int32 between float blocks, so it is read with ReadInt32.
	/// </summary>
	public int LogEntriesLimit = 0;

	/// <summary>
	/// Zone area sizes are floats, written as width-then-height pairs: two zones for the first map,
	/// then four for the second.
	/// </summary>
	public float FirstMapFirstZoneAreaWidth = 0;
	public float FirstMapFirstZoneAreaHeight = 0;
	public float FirstMapSecondZoneAreaWidth = 0;
	public float FirstMapSecondZoneAreaHeight = 0;

	public float SecondMapFirstZoneAreaWidth = 0;
	public float SecondMapFirstZoneAreaHeight = 0;
	public float SecondMapSecondZoneAreaWidth = 0;
	public float SecondMapSecondZoneAreaHeight = 0;
	public float SecondMapThirdZoneAreaWidth = 0;
	public float SecondMapThirdZoneAreaHeight = 0;
	public float SecondMapFourthZoneAreaWidth = 0;
	public float SecondMapFourthZoneAreaHeight = 0;
	/// <summary>
	/// This multiplier is the last value of the second map's block and is read right after the
	/// fourth zone's height.
	/// </summary>
	public float SecondMapExpirationMultiplier = 0;

	/// <summary>
	/// Load squares ManualPickupMaxDistance into SqrManualPickupMaxDistance. The two button offsets
	/// have no squared copy.
	/// </summary>
	public float ManualPickupButtonHeightOffset = 0;
	public float ManualPickupButtonHeightOffsetStandalone = 0;
	public float ManualPickupMaxDistance = 0;

	/// <summary>
	/// Load squares this into SqrMaxDangerousMobCheckDistance.
	/// </summary>
	public float MaxDangerousMobCheckDistance = 0;

	/// <summary>
	/// This is a 4-byte int, read with ReadInt32.
	/// </summary>
	public int MaxItemsDestructionConfirmationsCount = 0;

	public int MeleeWeaponsDullingDurabilityThreshold = 0;

	/// <summary>
	/// The two outburst timings are ints, unlike OutburstMessageTimeTillOutburst further down,
	/// which is a float.
	/// </summary>
	public int OutburstCountdownStartTime = 0;
	public int OutburstWarningPeriod = 0;

	/// <summary>
	/// Load squares both outline distances, into SqrMaxOutlineVisibilityDistance and
	/// SqrTotalOutlineVisibilityDistance. Those names drop the PickupObjects prefix. The cooldown
	/// period between them is not squared.
	/// </summary>
	public float PickupObjectsMaxOutlineVisibilityDistance = 0;
	public float PickupObjectsNotEnoughSpaceMessageCooldownPeriod = 0;
	public float PickupObjectsTotalOutlineVisibilityDistance = 0;

	/// <summary>
	/// PlayerBagRecoveryTime is an int, while the five values after it are floats. The record order
	/// follows these declarations.
	/// </summary>
	public int PlayerBagRecoveryTime = 0;
	public float PlayerBattleModeDuration = 0;
	public float PlayerExplosivesSpawnDistance = 0;
	public float PlayerInvulnerabilityDuration = 0;
	public float PlayerSirenSpawnDistance = 0;
	public float PlasmaDisplayDuration = 0;

	/// <summary>
	/// This is one Int32, written right after PlasmaDisplayDuration.
	/// </summary>
	public int PlayerHitPointsAfterResurrection = 0;

	public int RatingWindowDay = 0;

	public int SecondPlaythroughMaxPrimaryQuestIdentifier = 0;

	/// <summary>
	/// Load squares this into SqrSpecialWarehouseVanishingDistance.
	/// </summary>
	public float SpecialWarehouseVanishingDistance = 0;

	/// <summary>
	/// These six quest requirements are ints, written in the order listed here.
	/// </summary>
	public int StoryModeQuestRequiredForBreakingSticks = 0;
	public int StoryModeQuestRequiredToUnlockCraft = 0;
	public int StoryModeQuestRequiredToUnlockRecipes = 0;
	public int StoryModeQuestRequiredToUnlockSkills = 0;
	public int StoryModeQuestRequiredToUnlockIAP = 0;
	public int StoryModeQuestRequiredToUnlockSTORY2 = 0;

	public int RecipeShortcutAlwaysShownInTutorial = 0;

	public int TutorialModeFinishingSkillPointsReward = 0;

	/// <summary>
	/// The three death rewards and the house quest giver identifier are consecutive Int32 values.
	/// </summary>
	public int FirstPlayerDeathReward = 0;
	public int SecondPlayerDeathReward = 0;
	public int ThirdPlayerDeathReward = 0;
	public int HouseQuestGiverIdentifier = 0;

	/// <summary>
	/// The two hours are single bytes, so they hold only 0 to 255 and take one byte each in the
	/// record. Changing them to int would switch to the 4-byte Write overload and shift every later
	/// value.
	/// </summary>
	public byte NightMessageMinHour = 0;
	public byte NightMessageMaxHour = 0;
	public int NightMessageCampfireIdentifier = 0;
	public int NightMessageLastDay = 0;
	public int OutburstMessageSanctuaryIdentifier = 0;
	public float OutburstMessageTimeTillOutburst = 0;

	/// <summary>
	/// The observer mode duration and fade time are floats, written in this order.
	/// </summary>
	public float ObserverModeDuration = 0;
	public float ObserverModeFadeTime = 0;

	/// <summary>
	/// These three out-of-bounds values are floats, written in declaration order.
	/// </summary>
	public float PlayerOutOfBoundsCheckPeriod = 0;
	public float PlayerOutOfBoundsCheckRayDistance = 0;
	public float PlayerOutOfBoundsCheckTimeLimit = 0;

	public float PrimaryQuestsDelay = 0;

	/// <summary>
	/// Each QTE block has three floats and then two ints, failures limit first and goal second. The
	/// swipe block has four floats before its two ints.
	/// </summary>
	public float QTEAdvancedButtonMashingButtonVisibilityTime = 0;
	public float QTEAdvancedButtonMashingDelay = 0;
	public float QTEAdvancedButtonMashingInitialDelay = 0;
	public int QTEAdvancedButtonMashingFailuresLimit = 0;
	public int QTEAdvancedButtonMashingGoal = 0;

	public float QTEButtonMashingButtonVisibilityTime = 0;
	public float QTEButtonMashingDelay = 0;
	public float QTEButtonMashingInitialDelay = 0;
	public int QTEButtonMashingFailuresLimit = 0;
	public int QTEButtonMashingGoal = 0;

	public float QTESwipeGesturesDelay = 0;
	public float QTESwipeGesturesInitialDelay = 0;
	public float QTESwipeGesturesSwipeLength = 0;
	public float QTESwipeGesturesSwipeTimeLimit = 0;
	public int QTESwipeGesturesFailuresLimit = 0;
	public int QTESwipeGesturesGoal = 0;

	/// <summary>
	/// The four quest reward numbers are 64-bit. Each is written as 8 bytes and read with
	/// ReadInt64, and the three fields after them are floats again.
	/// </summary>
	public long QuestBaseMonetaryReward = 0;
	public long QuestExperienceRewardMultiplier = 0;
	public long QuestMonetaryRewardLevelMultiplier = 0;
	public long QuestMonetaryRewardLevelPower = 0;
	public float GlobalTaskCompletionMessageAutoClosurePeriod = 0;
	public float QuestCompletionMessageAutoClosurePeriod = 0;
	public float QuestSphereRadius = 0;

	public int RangedWeaponsJammingDurabilityThreshold = 0;

	/// <summary>
	/// The three UI animation durations are floats.
	/// </summary>
	public float UIInventoryExchangeAnimationDuration = 0;
	public float UIShopPurchaseAnimationDuration = 0;
	public float UIStatusBarCurrencyHilightDuration = 0;

	/// <summary>
	/// The -1 here stays only if no data has been loaded, because Load replaces it. In the record
	/// each quest number comes right after its own message timeout: house timeout, house quest,
	/// sparks timeout, sparks quest.
	/// </summary>
	public float STORY2OptionalQuestsHouseMessageTimeout = 0;
	public int STORY2OptionalQuestsHouseRequiredQuest = -1;

	public float STORY2OptionalQuestsSparksMessageTimeout = 0;
	public int STORY2OptionalQuestsSparksRequiredQuest = -1;

	/// <summary>
	/// Declared here, but in the record it comes after NoticeBoardRefreshTime. The file order of
	/// Save and Load governs, not the order of the declarations.
	/// </summary>
	public int SkillPointsItemID = -1;

	/// <summary>
	/// Written as one byte with Write(bool) and read with ReadBoolean, after the STORY2 quest
	/// values and before NoticeBoardRefreshTime.
	/// </summary>
	public bool STORY2IsMoraleHidden = false;

	public float NoticeBoardRefreshTime = 0;

	/// <summary>
	/// Both death penalty values are ints. StandaloneSplashScreenTTL, the float after them, is read
	/// next.
	/// </summary>
	public int StandaloneDeathPenaltyItemsDurabilityCostPercent = 0;
	public int StandaloneDeathPenaltyItemsExpirationHours = 0;

	public float StandaloneSplashScreenTTL = 0;

	/// <summary>
	/// These two strings come after StandaloneSplashScreenTTL and before the per-character block.
	/// </summary>
	public string FyberAppID = string.Empty;
	public string FyberSecurityToken = string.Empty;

	/// <summary>
	/// Although declared before the Sqr fields, these two floats are written after the whole
	/// per-character block.
	/// </summary>
	public float WaterMaxDepth = 0;
	public float WaterMinSpeedModifierFactor = 0;

	/// <summary>
	/// These are derived values that Save never writes. As its last step, Load sets each one to the
	/// square of its source, so a ManualPickupMaxDistance of 2.5 gives 6.25 and a source of -3
	/// gives 9. Before any Load they are 0.
	/// </summary>
	public float SqrFishingGuaranteedCatchDistance = 0;
	public float SqrFishingMaxDistanceOffset = 0;
	public float SqrFishingMaxFishDistance = 0;
	public float SqrHUDHealthBarMaxTargetDistance = 0;
	public float SqrManualPickupMaxDistance = 0;
	public float SqrMaxDangerousMobCheckDistance = 0;
	public float SqrMaxOutlineVisibilityDistance = 0;
	public float SqrSpecialWarehouseVanishingDistance = 0;
	public float SqrTotalOutlineVisibilityDistance = 0;

	#region Moral And Satiation
	/// <summary>
	/// Twenty per-character morale and satiation values. Together with the ten weapon defaults they
	/// make up all thirty CharMapFloat fields, and InitMapPlayer, Save and Load each call all
	/// thirty.
	/// </summary>
	public CharMapFloat CriticalMoraleDamage = new CharMapFloat();
	public CharMapFloat CriticalMoraleDamagePeriod = new CharMapFloat();
	public CharMapFloat CriticalMoralePercentToApplyDamage = new CharMapFloat();
	public CharMapFloat CriticalMoralePercentToCauseInsanity = new CharMapFloat();
	public CharMapFloat CriticalMoralePercentToIncreaseSatiationReductionSpeed = new CharMapFloat();
	public CharMapFloat CriticalMoraleSatiationPeriodMultiplier = new CharMapFloat();

	public CharMapFloat CriticalSatiationDamage = new CharMapFloat();
	public CharMapFloat CriticalSatiationDamagePeriod = new CharMapFloat();
	public CharMapFloat CriticalSatiationPercent = new CharMapFloat();
	public CharMapFloat CriticalSatiationPercentToIncreaseMoraleReductionSpeed = new CharMapFloat();
	public CharMapFloat CriticalSatiationMoralePeriodMultiplier = new CharMapFloat();

	public CharMapFloat MinHitPointsInTheMorning = new CharMapFloat();
	public CharMapFloat MinMoraleInTheMorning = new CharMapFloat();
	public CharMapFloat MinSatiationInTheMorning = new CharMapFloat();

	public CharMapFloat MoraleReductionPercent = new CharMapFloat();
	public CharMapFloat MoraleReductionPeriod = new CharMapFloat();

	public CharMapFloat SatiationReductionPercent = new CharMapFloat();
	public CharMapFloat SatiationReductionPeriod = new CharMapFloat();

	public CharMapFloat FirstMapNightTimeMoraleReductionPeriodMultiplier = new CharMapFloat();
	public CharMapFloat SecondMapNightTimeMoraleReductionPeriodMultiplier = new CharMapFloat();
	#endregion

	/// <summary>
	/// Keys are saved as one byte each, so a CompletionType value above 255 is cut down by the cast
	/// in Save. For example, 300 becomes 44 and would then clash with a real 44 when Load adds it.
	/// </summary>
	public Dictionary<CompletionType, float> MoralePerCompletion = new Dictionary<CompletionType, float>();
	/// <summary>
	/// Each value saves and loads itself through MoraleAndSatiation's own Save and Load, after its
	/// Int32 key.
	/// </summary>
	public Dictionary<int, MoraleAndSatiation> InsanitySeizureBonus = new Dictionary<int, MoraleAndSatiation>();
	/// <summary>
	/// Only ItemID and Amount of each PlayerItemData are stored. Load builds each value with new,
	/// so any other member comes back at its constructor default.
	/// </summary>
	public Dictionary<int, PlayerItemData> CraftIngredientsReplacementMap = new Dictionary<int, PlayerItemData>();
	/// <summary>
	/// Load reads each key as a shortcut identifier and each value as a quest identifier, as two
	/// Int32 values per entry.
	/// </summary>
	public Dictionary<int, int> TutorialQuestsNeededToUnblockShortcutsMap = new Dictionary<int, int>();

	/// <summary>
	/// Both exchange maps use the same int-to-int layout as the tutorial shortcut map, written Acid
	/// first, then Water.
	/// </summary>
	public Dictionary<int, int> AcidPuddleExchangeMap = new Dictionary<int, int>();
	public Dictionary<int, int> WaterPuddleExhchangeMap = new Dictionary<int, int>();
	/// <summary>
	/// Each GPU identifier set is written as a count followed by its ints, in whatever order the
	/// HashSet enumerates them. Load does not depend on that order and rebuilds the same contents.
	/// </summary>
	public HashSet<int> StandaloneQualityBeautifulGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityFantasticGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityFastGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityFastestGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualityGoodGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneQualitySimpleGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneLowRTQualityGPUIdentifiersSet = new HashSet<int>();
	public HashSet<int> StandaloneLowestRTQualityGPUIdentifiersSet = new HashSet<int>();
	/// <summary>
	/// This is the fish item set, with the same layout as the GPU sets before it.
	/// </summary>
	public HashSet<int> FishItemsIdentifiers = new HashSet<int>();
	/// <summary>
	/// GetUnlockedRecipeIDsSet returns one of these three sets, chosen by the current game mode.
	/// </summary>
	public HashSet<int> STORY2ModeUnlockedRecipeIDsList = new HashSet<int>();
	public HashSet<int> SurvivalModeUnlockedRecipeIDsList = new HashSet<int>();
	public HashSet<int> Survival2ModeUnlockedRecipeIDsList = new HashSet<int>();

	/// <summary>
	/// These three sets hold GPU names as strings. Each is saved as a count plus length-prefixed
	/// strings.
	/// </summary>
	public HashSet<string> AndroidHiEndDevicesGPUNamesSet = new HashSet<string>();
	public HashSet<string> AndroidLowEndDevicesGPUNamesSet = new HashSet<string>();
	public HashSet<string> AndroidAbsoluteGarbageDevicesGPUNamesSet = new HashSet<string>();

	/// <summary>
	/// It stays 300 until Load replaces it, and it is the final value in the record.
	/// </summary>
	public float GameSaveInterval = 300.0f;

	/// <summary>
	/// Save writes this as the first byte of the record.
	/// </summary>
	private byte version;


    #region Public static

    /// <summary>
    /// Backing store for S. It stays null until createInstance runs, and Reload reuses it instead
    /// of replacing it.
    /// </summary>
    private static GameSettings instance = null;

    /// <summary>
    /// Returns game settings instance. If there is no instance created, instance will be created with settings loaded from the settings data file.
    /// </summary>
    public static GameSettings S
    {

        // The first read creates and loads the instance, and later reads return the same object. A
        // value changed on it is therefore seen by every caller.
        get
        {
			if (instance == null)
			{
				createInstance();
			}

            return instance;
        }

    }

	/// <summary>
	/// Loads settings data. Should be called in game start.
	/// </summary>
	public static void Preload()
	{
		// Performs the same creation as the first read of S, so calling it at startup moves the
		// load cost away from the first access. A second call does nothing.
		if (instance == null)
		{
			createInstance();
		}
	}

    /// <summary>
    /// Forces game settings to be reloaded from the settings data file. Reinitializes current settings instance.
    /// </summary>
    public static void Reload()
    {
		// An existing instance is reloaded in place, so references to it held elsewhere see the
		// new values. Load clears every collection before refilling it, so reloading does not add
		// duplicates.
		if (instance != null)
		{
			// LoadData's success flag is ignored here, as it is in createInstance.
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
    }

    /// <summary>
    /// Returns a value indicating if game settings singleton instance is initialized
    /// </summary>
    public static bool IsInitialized
    {
        // This turns true as soon as createInstance assigns the instance, which happens before
        // LoadData runs. It does not tell whether loading succeeded.
        get { return instance != null; }
    }

    #endregion

	static void createInstance()
	{
		// The instance is assigned before loading, so any read of S made while LoadData runs
		// returns this same, partly filled object instead of starting a second creation.
		instance = new GameSettings();
		instance.LoadData();
	}

	#region Public properties


	/// <summary>
	/// Picks the primary or secondary sleep delay by the map type reported when the property is
	/// read. The value can therefore change between reads if the map changes.
	/// </summary>
	public int SleepingBagMinSleepDelay
	{
		get
		{
			// Any map type other than PRIMARY gets the secondary value.
			if (Useful.GetCurrentMapType() == MapTypes.PRIMARY)
			{
				return PrimaryMapSleepingBagMinSleepDelay;
			}
			else
			{
				return SecondaryMapSleepingBagMinSleepDelay;
			}
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Returns the live set, not a copy. Adding to or removing from the result changes the settings
	/// for every caller until the next Load clears and refills it.
	/// </summary>
	public HashSet<int> GetUnlockedRecipeIDsSet()
	{
		// The result stays null for any game mode without a case below, so callers must handle a
		// null return.
		HashSet<int> result = null;

		// The current game mode is read from GlobalPlayerData on each call, so the result follows
		// mode changes without any reload.
		switch (GlobalPlayerData.S.CurrentGameMode)
		{
			case GameModes.STORY2:
			{
				result = STORY2ModeUnlockedRecipeIDsList;
				break;
			}
			case GameModes.SURVIVAL:
			{
				result = SurvivalModeUnlockedRecipeIDsList;
				break;
			}
			case GameModes.SURVIVAL2:
			{
				result = Survival2ModeUnlockedRecipeIDsList;
				break;
			}
		}

		return result;
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Passes this instance to Useful.LoadUpdatableData with the names "Settings" and "Data" and
	/// returns that call's bool result.
	/// </summary>
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("Settings", "Data", this, 0d);
	}

	/// <summary>
	/// Forwards the same character and map identifiers to all thirty CharMapFloat fields, in the
	/// same grouping used by Save and Load.
	/// </summary>
	public void InitMapPlayer(int charID, int mapID)
	{
		DefaultWeaponAccuracy.Init(charID, mapID);
		DefaultWeaponFireRate.Init(charID, mapID);
		DefaultWeaponHeadShotMultiplier.Init(charID, mapID);
		DefaultWeaponMaxDamage.Init(charID, mapID);
		DefaultWeaponMinDamage.Init(charID, mapID);
		DefaultWeaponRange.Init(charID, mapID);
		DefaultWeaponRecoil.Init(charID, mapID);
		DefaultWeaponSoundAgressionPoints.Init(charID, mapID);
		DefaultWeaponSoundMemoryTime.Init(charID, mapID);
		DefaultWeaponSoundRange.Init(charID, mapID);

		#region Moral And Satiation
		// The morale and satiation values get the same identifiers as the weapon defaults. None of
		// them is left out, so each can be read after one call.
		CriticalMoraleDamage.Init(charID, mapID);
		CriticalMoraleDamagePeriod.Init(charID, mapID);
		CriticalMoralePercentToApplyDamage.Init(charID, mapID);
		CriticalMoralePercentToCauseInsanity.Init(charID, mapID);
		CriticalMoralePercentToIncreaseSatiationReductionSpeed.Init(charID, mapID);
		CriticalMoraleSatiationPeriodMultiplier.Init(charID, mapID);

		CriticalSatiationDamage.Init(charID, mapID);
		CriticalSatiationDamagePeriod.Init(charID, mapID);
		CriticalSatiationPercent.Init(charID, mapID);
		CriticalSatiationPercentToIncreaseMoraleReductionSpeed.Init(charID, mapID);
		CriticalSatiationMoralePeriodMultiplier.Init(charID, mapID);

		MinHitPointsInTheMorning.Init(charID, mapID);
		MinMoraleInTheMorning.Init(charID, mapID);
		MinSatiationInTheMorning.Init(charID, mapID);
		
		MoraleReductionPercent.Init(charID, mapID);
		MoraleReductionPeriod.Init(charID, mapID);
		
		SatiationReductionPercent.Init(charID, mapID);
		SatiationReductionPeriod.Init(charID, mapID);

		FirstMapNightTimeMoraleReductionPeriodMultiplier.Init(charID, mapID);
		SecondMapNightTimeMoraleReductionPeriodMultiplier.Init(charID, mapID);
		#endregion
	}

	#endregion
	/// <summary>
	/// Writes the record as a flat sequence with no field names or tags. Load reads it back only if
	/// both methods list the same fields in the same order with matching sizes: int and float are 4
	/// bytes, long is 8, byte and bool are 1, and strings are length-prefixed.
	/// </summary>
	public void Save(System.IO.BinaryWriter writer)
	{
		// The version byte is always the first byte of the record, before any setting.
		writer.Write(version);

		// The two string identifiers open the record.
		writer.Write(AppID);
		writer.Write(AppsFlyerKey);

		writer.Write(UnityAdsDebugGameID);
		writer.Write(UnityAdsGameID);

		writer.Write(UnityAdsDefaultZone);
		writer.Write(UnityAdsRewardedZone);
		writer.Write(UnityAdsRewardedZoneReward);

		writer.Write(AdventureModeUnlockDay);
		writer.Write(SurvivalModeUnlockDay);

		writer.Write(ArmorDurabilityThreshold);
		writer.Write(SleepingBagDurabilityThreshold);

		writer.Write(PrimaryMapSleepingBagMinSleepDelay);
		writer.Write(SecondaryMapSleepingBagMinSleepDelay);

		writer.Write(UnityAdsDelay);

		writer.Write(PlayerResurrectionCostInGoldTokens);
		writer.Write(ArtifactActivationSpeedupCostInGoldTokens);
		writer.Write(ArtifactRechargeSpeedupCostInGoldTokens);
		writer.Write(BatteryRechargeSpeedupCostInGoldTokens);
		writer.Write(BoxUnlockingSpeedupCostInGoldTokens);

		writer.Write(ArtifactActivationCostInGoldTokens);
		writer.Write(SpecialRessurrectionArtifactActivationCostInGoldTokens);

		writer.Write(CraftMinCraftTimeToStartQTE);
		writer.Write(CraftMovementSpeedFactor);
		writer.Write(CraftTargetTime);

		// Each CharMapFloat writes its own bytes in place, so its layout becomes part of this
		// record's layout.
		DefaultWeaponAccuracy.Save(writer);
		DefaultWeaponFireRate.Save(writer);
		DefaultWeaponHeadShotMultiplier.Save(writer);
		DefaultWeaponMaxDamage.Save(writer);
		DefaultWeaponMinDamage.Save(writer);
		DefaultWeaponRange.Save(writer);
		DefaultWeaponRecoil.Save(writer);
		DefaultWeaponSoundAgressionPoints.Save(writer);
		DefaultWeaponSoundMemoryTime.Save(writer);
		DefaultWeaponSoundRange.Save(writer);

		// Writes one int, then one more int, then three floats, matching the reads in Load.
		writer.Write(DefaultPlasmMax);
		writer.Write(PlasmaDeathPenalty);
		writer.Write(DefaultPlasmMultiplier);
		writer.Write(PlasmaToCurrencyExchangeRatio);
		writer.Write(PlasmaToExperienceExchangeRatio);

		writer.Write(ChallengeTasksLimit);
		writer.Write(GlobalTasksLimit);

		writer.Write(FishingDefaultCastDistance);
		writer.Write(FishingGuaranteedCatchDistance);
		writer.Write(FishingInitialFishingSliderTime);
		writer.Write(FishingLineSpillLimit);
		writer.Write(FishingLineSpillSpeed);
		writer.Write(FishingMaxCastDistance);
		writer.Write(FishingMaxDistanceOffset);
		writer.Write(FishingMaxDuration);
		writer.Write(FishingMaxFishDistance);
		writer.Write(FishingMaxRotationOffset);
		writer.Write(FishingMinWaterDepth);
		writer.Write(FishingSpeedReductionMultiplier);

		writer.Write(FogOfWarTextureWidth);
		writer.Write(FogOfWarTextureHeight);
		writer.Write(FogOfWarAreaRadius);

		writer.Write(DefaultVisibilityDistance);
		writer.Write(iPad3VisibilityDistance);

		writer.Write(GameIntroPagesDelay);
		writer.Write(GameIntroSlidesDelay);
		writer.Write(GameIntro2PagesDelay);
		writer.Write(GameIntro2SlidesDelay);

		writer.Write(HUDBeltInfoShowDelay);
		writer.Write(HUDCheckpointIndicatorShowTime);
		writer.Write(HUDConstructorIndicatorMaxDistance);
		writer.Write(HUDConstructorIndicatorMinDistance);
		writer.Write(HUDConstructorIndicatorTransitionDistance);
		writer.Write(HUDCraftShortcutVanishingAnimationTime);
		writer.Write(HUDCriticalPlayerHealthValue);
		writer.Write(HUDCriticalPlayerMoraleValue);
		writer.Write(HUDCriticalPlayerSatiationValue);
		writer.Write(HUDCrosshairShrinkingDelay);
		writer.Write(HUDCrosshairShrinkingDuration);
		writer.Write(HUDCrosshairStretchingDuration);
		writer.Write(HUDCrosshairSwitchDuration);
		writer.Write(HUDDamageMarksFadeDuration);
		// This is the one Int32 write in the HUD block. Load reads it with ReadInt32 at the same
		// position.
		writer.Write(HUDDesiredCraftShortcutsLimit);
		writer.Write(HUDHealthBarMaxTargetDistance);
		writer.Write(HUDLowPlayerHealthValue);
		writer.Write(HUDLowPlayerMoraleValue);
		writer.Write(HUDLowPlayerSatiationValue);
		writer.Write(HUDMaxCrosshairScaleFactor);
		writer.Write(HUDMobIndicatorMaxDistance);
		writer.Write(HUDMobIndicatorMinDistance);
		writer.Write(HUDNightDangerousMoraleValue);
		writer.Write(HUDNightMessageDuration);
		writer.Write(HUDNightMessageInterval);
		writer.Write(HUDPopupMessagesDelay);
		writer.Write(HUDRadarMaxTargetDistance);
		writer.Write(HUDRangedMobIndicatorFadeDuration);
		writer.Write(HUDTaskDetailsDisplayDuration);
		writer.Write(HUDThrowablesCooldownPeriod);
		writer.Write(HUDThrowablesListShowDelay);
		writer.Write(HUDWeaponsListAutoClosureTime);
		writer.Write(HUDWeaponsListShowDelay);

		// The four hash code strings come after the HUD block and before the progress bar hiding
		// time.
		writer.Write(AndroidDevelopmentPackageNameHashCode);
		writer.Write(AndroidReleasePackageNameHashCode);
		writer.Write(AndroidGooglePlayStoreHashCode);
		writer.Write(AndroidAmazonStoreHashCode);

		writer.Write(InteractiveEntitiesProgressBarHidingTime);

		writer.Write(InsanityKnockdownRecoveryPeriod);
		writer.Write(InsanityMaxMoraleAfterSeizure);
		writer.Write(InsanityMinMoraleAfterSeizure);
		writer.Write(InsanityWarpDistance);
		// The five insanity ints follow the four floats above, and the warp probability float
		// comes last.
		writer.Write(InsanityHealthReductionAfterSeizure);
		writer.Write(InsanityHoursPassedMax);
		writer.Write(InsanityHoursPassedMin);
		writer.Write(InsanityMinHitPointsAfterSeizure);
		writer.Write(InsanitySatiationReductionAfterSeizure);
		writer.Write(InsanityWarpProbability);

		writer.Write(InsanitySpawnZonesMinDistance);
		writer.Write(InsanitySpawnZonesMaxDistance);
		writer.Write(InsanitySpawnZonesDistanceScalingFactor);
		// The scaling step is an int, written after three floats.
		writer.Write(InsanitySpawnZonesDistanceScalingStep);

		writer.Write(InteractiveObjectMaxDistance);

		writer.Write(IntroWindowAutoClosurePeriod);
		writer.Write(InventoryOverweightIndicationPeriod);
		writer.Write(ItemPickupSoundDelayTime);

		writer.Write(KnockDownFailMaxCameraPitchAngle);
		writer.Write(KnockDownFailMinCameraPitchAngle);
		writer.Write(KnockDownRecoveryHeightChangeRate);
		writer.Write(KnockDownRecoveryMaxCameraPitchAngle);
		writer.Write(KnockDownRecoveryMinCameraPitchAngle);
		writer.Write(KnockedDownPlayerHeightChangeRate);
		writer.Write(KnockedDownPlayerMaxCameraPitchAngle);
		writer.Write(KnockedDownPlayerMinCameraPitchAngle);
		writer.Write(KnockedDownPlayerCameraRotationSpeedFactor);

		writer.Write(LaunchDeveloperLogoShowTime);
		writer.Write(LaunchGameLogoShowTime);

		// This is a 4-byte int between two float groups.
		writer.Write(LogEntriesLimit);

		writer.Write(FirstMapFirstZoneAreaWidth);
		writer.Write(FirstMapFirstZoneAreaHeight);
		writer.Write(FirstMapSecondZoneAreaWidth);
		writer.Write(FirstMapSecondZoneAreaHeight);

		writer.Write(SecondMapFirstZoneAreaWidth);
		writer.Write(SecondMapFirstZoneAreaHeight);
		writer.Write(SecondMapSecondZoneAreaWidth);
		writer.Write(SecondMapSecondZoneAreaHeight);
		writer.Write(SecondMapThirdZoneAreaWidth);
		writer.Write(SecondMapThirdZoneAreaHeight);
		writer.Write(SecondMapFourthZoneAreaWidth);
		writer.Write(SecondMapFourthZoneAreaHeight);
		writer.Write(SecondMapExpirationMultiplier);

		writer.Write(ManualPickupButtonHeightOffset);
		writer.Write(ManualPickupButtonHeightOffsetStandalone);
		writer.Write(ManualPickupMaxDistance);

		writer.Write(MaxDangerousMobCheckDistance);

		// An Int32, followed by three more ints before the outline distances.
		writer.Write(MaxItemsDestructionConfirmationsCount);

		writer.Write(MeleeWeaponsDullingDurabilityThreshold);
		writer.Write(OutburstCountdownStartTime);
		writer.Write(OutburstWarningPeriod);

		writer.Write(PickupObjectsMaxOutlineVisibilityDistance);
		writer.Write(PickupObjectsNotEnoughSpaceMessageCooldownPeriod);
		writer.Write(PickupObjectsTotalOutlineVisibilityDistance);

		// The int recovery time comes first, then five floats.
		writer.Write(PlayerBagRecoveryTime);
		writer.Write(PlayerBattleModeDuration);
		writer.Write(PlayerExplosivesSpawnDistance);
		writer.Write(PlayerInvulnerabilityDuration);
		writer.Write(PlayerSirenSpawnDistance);
		writer.Write(PlasmaDisplayDuration);

		writer.Write(PlayerHitPointsAfterResurrection);

		writer.Write(RatingWindowDay);

		writer.Write(SecondPlaythroughMaxPrimaryQuestIdentifier);

		writer.Write(SpecialWarehouseVanishingDistance);
		
		writer.Write(StoryModeQuestRequiredForBreakingSticks);
		writer.Write(StoryModeQuestRequiredToUnlockCraft);
		writer.Write(StoryModeQuestRequiredToUnlockRecipes);
		writer.Write(StoryModeQuestRequiredToUnlockSkills);
		writer.Write(StoryModeQuestRequiredToUnlockIAP);
		writer.Write(StoryModeQuestRequiredToUnlockSTORY2);

		writer.Write(RecipeShortcutAlwaysShownInTutorial);

		writer.Write(TutorialModeFinishingSkillPointsReward);

		writer.Write(FirstPlayerDeathReward);
		writer.Write(SecondPlayerDeathReward);
		writer.Write(ThirdPlayerDeathReward);
		writer.Write(HouseQuestGiverIdentifier);

		// These fields are bytes, so this picks the one-byte Write overload.
		writer.Write(NightMessageMinHour);
		writer.Write(NightMessageMaxHour);
		writer.Write(NightMessageCampfireIdentifier);
		writer.Write(NightMessageLastDay);
		writer.Write(OutburstMessageSanctuaryIdentifier);
		writer.Write(OutburstMessageTimeTillOutburst);

		writer.Write(ObserverModeDuration);
		writer.Write(ObserverModeFadeTime);

		writer.Write(PlayerOutOfBoundsCheckPeriod);
		writer.Write(PlayerOutOfBoundsCheckRayDistance);
		writer.Write(PlayerOutOfBoundsCheckTimeLimit);

		writer.Write(PrimaryQuestsDelay);

		writer.Write(QTEAdvancedButtonMashingButtonVisibilityTime);
		writer.Write(QTEAdvancedButtonMashingDelay);
		writer.Write(QTEAdvancedButtonMashingInitialDelay);
		writer.Write(QTEAdvancedButtonMashingFailuresLimit);
		writer.Write(QTEAdvancedButtonMashingGoal);

		writer.Write(QTEButtonMashingButtonVisibilityTime);
		writer.Write(QTEButtonMashingDelay);
		writer.Write(QTEButtonMashingInitialDelay);
		writer.Write(QTEButtonMashingFailuresLimit);
		writer.Write(QTEButtonMashingGoal);

		writer.Write(QTESwipeGesturesDelay);
		writer.Write(QTESwipeGesturesInitialDelay);
		writer.Write(QTESwipeGesturesSwipeLength);
		writer.Write(QTESwipeGesturesSwipeTimeLimit);
		writer.Write(QTESwipeGesturesFailuresLimit);
		writer.Write(QTESwipeGesturesGoal);

		// These are the only 8-byte writes in the record.
		writer.Write(QuestBaseMonetaryReward);
		writer.Write(QuestExperienceRewardMultiplier);
		writer.Write(QuestMonetaryRewardLevelMultiplier);
		writer.Write(QuestMonetaryRewardLevelPower);
		writer.Write(GlobalTaskCompletionMessageAutoClosurePeriod);
		writer.Write(QuestCompletionMessageAutoClosurePeriod);
		writer.Write(QuestSphereRadius);

		writer.Write(RangedWeaponsJammingDurabilityThreshold);

		writer.Write(UIInventoryExchangeAnimationDuration);
		writer.Write(UIShopPurchaseAnimationDuration);
		writer.Write(UIStatusBarCurrencyHilightDuration);

		writer.Write(STORY2OptionalQuestsHouseMessageTimeout);
		// The quest requirements are ints between float timeouts.
		writer.Write(STORY2OptionalQuestsHouseRequiredQuest);
		writer.Write(STORY2OptionalQuestsSparksMessageTimeout);
		writer.Write(STORY2OptionalQuestsSparksRequiredQuest);

		// Written as a single byte.
		writer.Write(STORY2IsMoraleHidden);

		writer.Write(NoticeBoardRefreshTime);

		// SkillPointsItemID goes here, after NoticeBoardRefreshTime and not at its declared
		// position. Load reads it at this same point.
		writer.Write(SkillPointsItemID);

		writer.Write(StandaloneDeathPenaltyItemsDurabilityCostPercent);
		writer.Write(StandaloneDeathPenaltyItemsExpirationHours);

		writer.Write(StandaloneSplashScreenTTL);

		// The last strings before the per-character block.
		writer.Write(FyberAppID);
		writer.Write(FyberSecurityToken);

		#region Moral And Satiation
		// The second run of CharMapFloat writes, in the same order InitMapPlayer and Load use.
		CriticalMoraleDamage.Save(writer);
		CriticalMoraleDamagePeriod.Save(writer);
		CriticalMoralePercentToApplyDamage.Save(writer);
		CriticalMoralePercentToCauseInsanity.Save(writer);
		CriticalMoralePercentToIncreaseSatiationReductionSpeed.Save(writer);
		CriticalMoraleSatiationPeriodMultiplier.Save(writer);

		CriticalSatiationDamage.Save(writer);
		CriticalSatiationDamagePeriod.Save(writer);
		CriticalSatiationPercent.Save(writer);
		CriticalSatiationPercentToIncreaseMoraleReductionSpeed.Save(writer);
		CriticalSatiationMoralePeriodMultiplier.Save(writer);
		
		MinHitPointsInTheMorning.Save(writer);
		MinMoraleInTheMorning.Save(writer);
		MinSatiationInTheMorning.Save(writer);

		MoraleReductionPercent.Save(writer);
		MoraleReductionPeriod.Save(writer);

		SatiationReductionPercent.Save(writer);
		SatiationReductionPeriod.Save(writer);

		FirstMapNightTimeMoraleReductionPeriodMultiplier.Save(writer);
		SecondMapNightTimeMoraleReductionPeriodMultiplier.Save(writer);
		#endregion

		// The water values come after the per-character block, then the collections.
		writer.Write(WaterMaxDepth);
		writer.Write(WaterMinSpeedModifierFactor);

		// Each collection is an Int32 count followed by its entries. For example, a two-entry
		// MoralePerCompletion takes 4 bytes of count plus 2 × (1 + 4) = 14 bytes.
		writer.Write(MoralePerCompletion.Count);
		foreach (KeyValuePair<CompletionType, float> kvp in MoralePerCompletion)
		{
			// The enum key is cut to one byte. Load casts it back to CompletionType.
			writer.Write((byte)kvp.Key);
			writer.Write(kvp.Value);
		}

		writer.Write(InsanitySeizureBonus.Count);
		foreach (KeyValuePair<int, MoraleAndSatiation> kvp in InsanitySeizureBonus)
		{
			writer.Write(kvp.Key);
			// The value writes its own bytes right after its 4-byte key.
			kvp.Value.Save(writer);
		}

		writer.Write(CraftIngredientsReplacementMap.Count);
		foreach (KeyValuePair<int, PlayerItemData> kvp in CraftIngredientsReplacementMap)
		{
			// Each entry takes 12 bytes: the key, then ItemID, then Amount.
			writer.Write(kvp.Key);
			writer.Write(kvp.Value.ItemID);
			writer.Write(kvp.Value.Amount);
		}

		writer.Write(TutorialQuestsNeededToUnblockShortcutsMap.Count);
		foreach (KeyValuePair<int, int> kvp in TutorialQuestsNeededToUnblockShortcutsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}

		// Both exchange maps take 8 bytes per entry after their count.
		writer.Write(AcidPuddleExchangeMap.Count);
		foreach (KeyValuePair<int, int> kvp in AcidPuddleExchangeMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}

		writer.Write(WaterPuddleExhchangeMap.Count);
		foreach (KeyValuePair<int, int> kvp in WaterPuddleExhchangeMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}

		// For each int set, the count is followed by one 4-byte identifier per element. An empty
		// set writes only a zero count.
		writer.Write(StandaloneQualityBeautifulGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneQualityBeautifulGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneQualityFantasticGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneQualityFantasticGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneQualityFastGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneQualityFastGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneQualityFastestGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneQualityFastestGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneQualityGoodGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneQualityGoodGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneQualitySimpleGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneQualitySimpleGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneLowRTQualityGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneLowRTQualityGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(StandaloneLowestRTQualityGPUIdentifiersSet.Count);
		foreach (var identifier in StandaloneLowestRTQualityGPUIdentifiersSet)
		{
			writer.Write(identifier);
		}

		writer.Write(FishItemsIdentifiers.Count);
		foreach (var identifier in FishItemsIdentifiers)
		{
			writer.Write(identifier);
		}

		// The three recipe sets are written in the order STORY2, Survival, Survival2. Load refills
		// them in that order.
		writer.Write(STORY2ModeUnlockedRecipeIDsList.Count);
		foreach (var identifier in STORY2ModeUnlockedRecipeIDsList)
		{
			writer.Write(identifier);
		}

		writer.Write(SurvivalModeUnlockedRecipeIDsList.Count);
		foreach (var identifier in SurvivalModeUnlockedRecipeIDsList)
		{
			writer.Write(identifier);
		}

		writer.Write(Survival2ModeUnlockedRecipeIDsList.Count);
		foreach (var identifier in Survival2ModeUnlockedRecipeIDsList)
		{
			writer.Write(identifier);
		}

		// String sets write each name as a length-prefixed string after the count.
		writer.Write(AndroidHiEndDevicesGPUNamesSet.Count);
		foreach (var gpuName in AndroidHiEndDevicesGPUNamesSet)
		{
			writer.Write(gpuName);
		}

		writer.Write(AndroidLowEndDevicesGPUNamesSet.Count);
		foreach (var gpuName in AndroidLowEndDevicesGPUNamesSet)
		{
			writer.Write(gpuName);
		}

		writer.Write(AndroidAbsoluteGarbageDevicesGPUNamesSet.Count);
		foreach (var gpuName in AndroidAbsoluteGarbageDevicesGPUNamesSet)
		{
			writer.Write(gpuName);
		}

		// The last value of the record. Nothing after it is read back, and the Sqr fields are not
		// written.
		writer.Write(GameSaveInterval);
	}

	/// <summary>
	/// Reads the fields back in Save's order. Every serialized field is overwritten and every
	/// collection is cleared before it is refilled. If the stream ends early, a Read call throws,
	/// so the fields read so far are updated and the rest keep their old values.
	/// </summary>
	public void Load(System.IO.BinaryReader reader)
	{
		// Consumes the leading version byte into a local. Nothing below branches on it, so the
		// layout must match Save exactly.
		byte version = reader.ReadByte();

		// ReadString reads the length prefix written by Write(string) and returns a non-null
		// string.
		AppID = reader.ReadString();
		AppsFlyerKey = reader.ReadString();

		UnityAdsDebugGameID = reader.ReadString();
		UnityAdsGameID = reader.ReadString();

		UnityAdsDefaultZone = reader.ReadString();
		UnityAdsRewardedZone = reader.ReadString();
		UnityAdsRewardedZoneReward = reader.ReadInt32();

		AdventureModeUnlockDay = reader.ReadInt32();
		SurvivalModeUnlockDay = reader.ReadInt32();

		ArmorDurabilityThreshold = reader.ReadInt32();
		SleepingBagDurabilityThreshold = reader.ReadInt32();

		PrimaryMapSleepingBagMinSleepDelay = reader.ReadInt32();
		SecondaryMapSleepingBagMinSleepDelay = reader.ReadInt32();

		UnityAdsDelay = reader.ReadInt32();

		PlayerResurrectionCostInGoldTokens = reader.ReadInt32();
		ArtifactActivationSpeedupCostInGoldTokens = reader.ReadInt32();
		ArtifactRechargeSpeedupCostInGoldTokens = reader.ReadInt32();
		BatteryRechargeSpeedupCostInGoldTokens = reader.ReadInt32();
		BoxUnlockingSpeedupCostInGoldTokens = reader.ReadInt32();

		ArtifactActivationCostInGoldTokens = reader.ReadInt32();
		SpecialRessurrectionArtifactActivationCostInGoldTokens = reader.ReadInt32();

		CraftMinCraftTimeToStartQTE = reader.ReadSingle();
		CraftMovementSpeedFactor = reader.ReadSingle();
		CraftTargetTime = reader.ReadSingle();

		// Each CharMapFloat reads its own bytes, which must be exactly as many as its Save wrote.
		DefaultWeaponAccuracy.Load(reader);
		DefaultWeaponFireRate.Load(reader);
		DefaultWeaponHeadShotMultiplier.Load(reader);
		DefaultWeaponMaxDamage.Load(reader);
		DefaultWeaponMinDamage.Load(reader);
		DefaultWeaponRange.Load(reader);
		DefaultWeaponRecoil.Load(reader);
		DefaultWeaponSoundAgressionPoints.Load(reader);
		DefaultWeaponSoundMemoryTime.Load(reader);
		DefaultWeaponSoundRange.Load(reader);

		// The int and float reads here mirror the mixed write types in Save.
		DefaultPlasmMax = reader.ReadInt32();
		PlasmaDeathPenalty = reader.ReadInt32();
		DefaultPlasmMultiplier = reader.ReadSingle();
		PlasmaToCurrencyExchangeRatio = reader.ReadSingle();
		PlasmaToExperienceExchangeRatio = reader.ReadSingle();

		ChallengeTasksLimit = reader.ReadInt32();
		GlobalTasksLimit = reader.ReadInt32();

		FishingDefaultCastDistance = reader.ReadSingle();
		FishingGuaranteedCatchDistance = reader.ReadSingle();
		FishingInitialFishingSliderTime = reader.ReadSingle();
		FishingLineSpillLimit = reader.ReadSingle();
		FishingLineSpillSpeed = reader.ReadSingle();
		FishingMaxCastDistance = reader.ReadSingle();
		FishingMaxDistanceOffset = reader.ReadSingle();
		FishingMaxDuration = reader.ReadSingle();
		FishingMaxFishDistance = reader.ReadSingle();
		FishingMaxRotationOffset = reader.ReadSingle();
		FishingMinWaterDepth = reader.ReadSingle();
		FishingSpeedReductionMultiplier = reader.ReadSingle();

		FogOfWarTextureWidth = reader.ReadInt32();
		FogOfWarTextureHeight = reader.ReadInt32();
		FogOfWarAreaRadius = reader.ReadInt32();

		DefaultVisibilityDistance = reader.ReadInt32();
		iPad3VisibilityDistance = reader.ReadInt32();

		GameIntroPagesDelay = reader.ReadSingle();
		GameIntroSlidesDelay = reader.ReadSingle();
		GameIntro2PagesDelay = reader.ReadSingle();
		GameIntro2SlidesDelay = reader.ReadSingle();

		HUDBeltInfoShowDelay = reader.ReadSingle();
		HUDCheckpointIndicatorShowTime = reader.ReadSingle();
		HUDConstructorIndicatorMaxDistance = reader.ReadSingle();
		HUDConstructorIndicatorMinDistance = reader.ReadSingle();
		HUDConstructorIndicatorTransitionDistance = reader.ReadSingle();
		HUDCraftShortcutVanishingAnimationTime = reader.ReadSingle();
		HUDCriticalPlayerHealthValue = reader.ReadSingle();
		HUDCriticalPlayerMoraleValue = reader.ReadSingle();
		HUDCriticalPlayerSatiationValue = reader.ReadSingle();
		HUDCrosshairShrinkingDelay = reader.ReadSingle();
		HUDCrosshairShrinkingDuration = reader.ReadSingle();
		HUDCrosshairStretchingDuration = reader.ReadSingle();
		HUDCrosshairSwitchDuration = reader.ReadSingle();
		HUDDamageMarksFadeDuration = reader.ReadSingle();
		// This is the only ReadInt32 in the HUD block, at the same position as its write.
		HUDDesiredCraftShortcutsLimit = reader.ReadInt32();
		HUDHealthBarMaxTargetDistance = reader.ReadSingle();
		HUDLowPlayerHealthValue = reader.ReadSingle();
		HUDLowPlayerMoraleValue = reader.ReadSingle();
		HUDLowPlayerSatiationValue = reader.ReadSingle();
		HUDMaxCrosshairScaleFactor = reader.ReadSingle();
		HUDMobIndicatorMaxDistance = reader.ReadSingle();
		HUDMobIndicatorMinDistance = reader.ReadSingle();
		HUDNightDangerousMoraleValue = reader.ReadSingle();
		HUDNightMessageDuration = reader.ReadSingle();
		HUDNightMessageInterval = reader.ReadSingle();
		HUDPopupMessagesDelay = reader.ReadSingle();
		HUDRadarMaxTargetDistance = reader.ReadSingle();
		HUDRangedMobIndicatorFadeDuration = reader.ReadSingle();
		HUDTaskDetailsDisplayDuration = reader.ReadSingle();
		HUDThrowablesCooldownPeriod = reader.ReadSingle();
		HUDThrowablesListShowDelay = reader.ReadSingle();
		HUDWeaponsListAutoClosureTime = reader.ReadSingle();
		HUDWeaponsListShowDelay = reader.ReadSingle();

		AndroidDevelopmentPackageNameHashCode = reader.ReadString();
		AndroidReleasePackageNameHashCode = reader.ReadString();
		AndroidGooglePlayStoreHashCode = reader.ReadString();
		AndroidAmazonStoreHashCode = reader.ReadString();

		InteractiveEntitiesProgressBarHidingTime = reader.ReadSingle();

		InsanityKnockdownRecoveryPeriod = reader.ReadSingle();
		InsanityMaxMoraleAfterSeizure = reader.ReadSingle();
		InsanityMinMoraleAfterSeizure = reader.ReadSingle();
		InsanityWarpDistance = reader.ReadSingle();
		// Five ints sit between the insanity floats, just as in Save.
		InsanityHealthReductionAfterSeizure = reader.ReadInt32();
		InsanityHoursPassedMax = reader.ReadInt32();
		InsanityHoursPassedMin = reader.ReadInt32();
		InsanityMinHitPointsAfterSeizure = reader.ReadInt32();
		InsanitySatiationReductionAfterSeizure = reader.ReadInt32();
		InsanityWarpProbability = reader.ReadSingle();

		InsanitySpawnZonesMinDistance = reader.ReadSingle();
		InsanitySpawnZonesMaxDistance = reader.ReadSingle();
		InsanitySpawnZonesDistanceScalingFactor = reader.ReadSingle();
		InsanitySpawnZonesDistanceScalingStep = reader.ReadInt32();

		InteractiveObjectMaxDistance = reader.ReadSingle();

		IntroWindowAutoClosurePeriod = reader.ReadSingle();
		InventoryOverweightIndicationPeriod = reader.ReadSingle();
		ItemPickupSoundDelayTime = reader.ReadSingle();

		KnockDownFailMaxCameraPitchAngle = reader.ReadSingle();
		KnockDownFailMinCameraPitchAngle = reader.ReadSingle();
		KnockDownRecoveryHeightChangeRate = reader.ReadSingle();
		KnockDownRecoveryMaxCameraPitchAngle = reader.ReadSingle();
		KnockDownRecoveryMinCameraPitchAngle = reader.ReadSingle();
		KnockedDownPlayerHeightChangeRate = reader.ReadSingle();
		KnockedDownPlayerMaxCameraPitchAngle = reader.ReadSingle();
		KnockedDownPlayerMinCameraPitchAngle = reader.ReadSingle();
		KnockedDownPlayerCameraRotationSpeedFactor = reader.ReadSingle();

		LaunchDeveloperLogoShowTime = reader.ReadSingle();
		LaunchGameLogoShowTime = reader.ReadSingle();

		LogEntriesLimit = reader.ReadInt32();

		FirstMapFirstZoneAreaWidth = reader.ReadSingle();
		FirstMapFirstZoneAreaHeight = reader.ReadSingle();
		FirstMapSecondZoneAreaWidth = reader.ReadSingle();
		FirstMapSecondZoneAreaHeight = reader.ReadSingle();

		SecondMapFirstZoneAreaWidth = reader.ReadSingle();
		SecondMapFirstZoneAreaHeight = reader.ReadSingle();
		SecondMapSecondZoneAreaWidth = reader.ReadSingle();
		SecondMapSecondZoneAreaHeight = reader.ReadSingle();
		SecondMapThirdZoneAreaWidth = reader.ReadSingle();
		SecondMapThirdZoneAreaHeight = reader.ReadSingle();
		SecondMapFourthZoneAreaWidth = reader.ReadSingle();
		SecondMapFourthZoneAreaHeight = reader.ReadSingle();
		SecondMapExpirationMultiplier = reader.ReadSingle();

		ManualPickupButtonHeightOffset = reader.ReadSingle();
		ManualPickupButtonHeightOffsetStandalone = reader.ReadSingle();
		ManualPickupMaxDistance = reader.ReadSingle();

		MaxDangerousMobCheckDistance = reader.ReadSingle();

		MaxItemsDestructionConfirmationsCount = reader.ReadInt32();

		MeleeWeaponsDullingDurabilityThreshold = reader.ReadInt32();
		OutburstCountdownStartTime = reader.ReadInt32();
		OutburstWarningPeriod = reader.ReadInt32();

		PickupObjectsMaxOutlineVisibilityDistance = reader.ReadSingle();
		PickupObjectsNotEnoughSpaceMessageCooldownPeriod = reader.ReadSingle();
		PickupObjectsTotalOutlineVisibilityDistance = reader.ReadSingle();

		// The int recovery time comes before five floats.
		PlayerBagRecoveryTime = reader.ReadInt32();
		PlayerBattleModeDuration = reader.ReadSingle();
		PlayerExplosivesSpawnDistance = reader.ReadSingle();
		PlayerInvulnerabilityDuration = reader.ReadSingle();
		PlayerSirenSpawnDistance = reader.ReadSingle();
		PlasmaDisplayDuration = reader.ReadSingle();

		PlayerHitPointsAfterResurrection = reader.ReadInt32();

		RatingWindowDay = reader.ReadInt32();

		SecondPlaythroughMaxPrimaryQuestIdentifier = reader.ReadInt32();

		SpecialWarehouseVanishingDistance = reader.ReadSingle();

		StoryModeQuestRequiredForBreakingSticks = reader.ReadInt32();
		StoryModeQuestRequiredToUnlockCraft = reader.ReadInt32();
		StoryModeQuestRequiredToUnlockRecipes = reader.ReadInt32();
		StoryModeQuestRequiredToUnlockSkills = reader.ReadInt32();
		StoryModeQuestRequiredToUnlockIAP = reader.ReadInt32();
		StoryModeQuestRequiredToUnlockSTORY2 = reader.ReadInt32();

		RecipeShortcutAlwaysShownInTutorial = reader.ReadInt32();

		TutorialModeFinishingSkillPointsReward = reader.ReadInt32();

		FirstPlayerDeathReward = reader.ReadInt32();
		SecondPlayerDeathReward = reader.ReadInt32();
		ThirdPlayerDeathReward = reader.ReadInt32();
		HouseQuestGiverIdentifier = reader.ReadInt32();

		// Single bytes, read with ReadByte to match the byte fields.
		NightMessageMinHour = reader.ReadByte();
		NightMessageMaxHour = reader.ReadByte();
		NightMessageCampfireIdentifier = reader.ReadInt32();
		NightMessageLastDay = reader.ReadInt32();
		OutburstMessageSanctuaryIdentifier = reader.ReadInt32();
		OutburstMessageTimeTillOutburst = reader.ReadSingle();

		ObserverModeDuration = reader.ReadSingle();
		ObserverModeFadeTime = reader.ReadSingle();

		PlayerOutOfBoundsCheckPeriod = reader.ReadSingle();
		PlayerOutOfBoundsCheckRayDistance = reader.ReadSingle();
		PlayerOutOfBoundsCheckTimeLimit = reader.ReadSingle();

		PrimaryQuestsDelay = reader.ReadSingle();

		QTEAdvancedButtonMashingButtonVisibilityTime = reader.ReadSingle();
		QTEAdvancedButtonMashingDelay = reader.ReadSingle();
		QTEAdvancedButtonMashingInitialDelay = reader.ReadSingle();
		QTEAdvancedButtonMashingFailuresLimit = reader.ReadInt32();
		QTEAdvancedButtonMashingGoal = reader.ReadInt32();

		QTEButtonMashingButtonVisibilityTime = reader.ReadSingle();
		QTEButtonMashingDelay = reader.ReadSingle();
		QTEButtonMashingInitialDelay = reader.ReadSingle();
		QTEButtonMashingFailuresLimit = reader.ReadInt32();
		QTEButtonMashingGoal = reader.ReadInt32();

		QTESwipeGesturesDelay = reader.ReadSingle();
		QTESwipeGesturesInitialDelay = reader.ReadSingle();
		QTESwipeGesturesSwipeLength = reader.ReadSingle();
		QTESwipeGesturesSwipeTimeLimit = reader.ReadSingle();
		QTESwipeGesturesFailuresLimit = reader.ReadInt32();
		QTESwipeGesturesGoal = reader.ReadInt32();

		// ReadInt64 for the four 64-bit reward values.
		QuestBaseMonetaryReward = reader.ReadInt64();
		QuestExperienceRewardMultiplier = reader.ReadInt64();
		QuestMonetaryRewardLevelMultiplier = reader.ReadInt64();
		QuestMonetaryRewardLevelPower = reader.ReadInt64();
		GlobalTaskCompletionMessageAutoClosurePeriod = reader.ReadSingle();
		QuestCompletionMessageAutoClosurePeriod = reader.ReadSingle();
		QuestSphereRadius = reader.ReadSingle();

		RangedWeaponsJammingDurabilityThreshold = reader.ReadInt32();

		UIInventoryExchangeAnimationDuration = reader.ReadSingle();
		UIShopPurchaseAnimationDuration = reader.ReadSingle();
		UIStatusBarCurrencyHilightDuration = reader.ReadSingle();

		STORY2OptionalQuestsHouseMessageTimeout = reader.ReadSingle();
		STORY2OptionalQuestsHouseRequiredQuest = reader.ReadInt32();
		STORY2OptionalQuestsSparksMessageTimeout = reader.ReadSingle();
		STORY2OptionalQuestsSparksRequiredQuest = reader.ReadInt32();

		// Reads one byte as a bool.
		STORY2IsMoraleHidden = reader.ReadBoolean();

		NoticeBoardRefreshTime = reader.ReadSingle();

		// Read after NoticeBoardRefreshTime, matching its position in Save.
		SkillPointsItemID = reader.ReadInt32();

		StandaloneDeathPenaltyItemsDurabilityCostPercent = reader.ReadInt32();
		StandaloneDeathPenaltyItemsExpirationHours = reader.ReadInt32();

		StandaloneSplashScreenTTL = reader.ReadSingle();

		FyberAppID = reader.ReadString();
		FyberSecurityToken = reader.ReadString();

		#region Moral And Satiation
		// The second CharMapFloat run, read in the same order Save wrote it.
		CriticalMoraleDamage.Load(reader);
		CriticalMoraleDamagePeriod.Load(reader);
		CriticalMoralePercentToApplyDamage.Load(reader);
		CriticalMoralePercentToCauseInsanity.Load(reader);
		CriticalMoralePercentToIncreaseSatiationReductionSpeed.Load(reader);
		CriticalMoraleSatiationPeriodMultiplier.Load(reader);

		CriticalSatiationDamage.Load(reader);
		CriticalSatiationDamagePeriod.Load(reader);
		CriticalSatiationPercent.Load(reader);
		CriticalSatiationPercentToIncreaseMoraleReductionSpeed.Load(reader);
		CriticalSatiationMoralePeriodMultiplier.Load(reader);
		
		MinHitPointsInTheMorning.Load(reader);
		MinMoraleInTheMorning.Load(reader);
		MinSatiationInTheMorning.Load(reader);

		MoraleReductionPercent.Load(reader);
		MoraleReductionPeriod.Load(reader);

		SatiationReductionPercent.Load(reader);
		SatiationReductionPeriod.Load(reader);

		FirstMapNightTimeMoraleReductionPeriodMultiplier.Load(reader);
		SecondMapNightTimeMoraleReductionPeriodMultiplier.Load(reader);
		#endregion

		// The water floats follow the per-character block.
		WaterMaxDepth = reader.ReadSingle();
		WaterMinSpeedModifierFactor = reader.ReadSingle();

		// Clearing first means a second Load, as done by Reload, replaces the entries instead of
		// merging with them.
		MoralePerCompletion.Clear();
		// A count of 0 skips the loop and leaves the dictionary empty. The local count is reused
		// for every collection below.
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			// Widens the stored byte back to the enum. A value cut down in Save comes back as the
			// smaller number.
			CompletionType key = (CompletionType)reader.ReadByte();
			float value = reader.ReadSingle();
			// Dictionary.Add throws on a repeated key, so two entries with the same key stop Load
			// here and leave the later collections unread.
			MoralePerCompletion.Add(key, value);
		}

		InsanitySeizureBonus.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			// A fresh object for each entry, filled from the stream by its own Load.
			MoraleAndSatiation value = new MoraleAndSatiation();
			value.Load(reader);
			InsanitySeizureBonus.Add(key, value);
		}

		CraftIngredientsReplacementMap.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int recipeID = reader.ReadInt32();
			// Builds the replacement from the two stored ints. Every other member keeps its
			// default.
			PlayerItemData replacementData = new PlayerItemData();
			replacementData.ItemID = reader.ReadInt32();
			replacementData.Amount = reader.ReadInt32();
			CraftIngredientsReplacementMap.Add(recipeID, replacementData);
		}

		TutorialQuestsNeededToUnblockShortcutsMap.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			// Load reads the key as a shortcut identifier and the value as a quest identifier,
			// matching the order Save wrote them.
			int shortcutID = reader.ReadInt32();
			int questID = reader.ReadInt32();
			TutorialQuestsNeededToUnblockShortcutsMap.Add(shortcutID, questID);
		}

		AcidPuddleExchangeMap.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			// Key first, then value, 4 bytes each. A repeated key throws like the dictionaries
			// above.
			int radroonItemID = reader.ReadInt32();
			int radroonPartIdentifier = reader.ReadInt32();
			AcidPuddleExchangeMap.Add(radroonItemID, radroonPartIdentifier);
		}

		WaterPuddleExhchangeMap.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int radroonWaterItemID = reader.ReadInt32();
			int radroonWaterPartIdentifier = reader.ReadInt32();
			WaterPuddleExhchangeMap.Add(radroonWaterItemID, radroonWaterPartIdentifier);
		}

		StandaloneQualityBeautifulGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for(int i = 0; i < count; ++i)
		{
			// HashSet.Add ignores a repeated identifier instead of throwing, so a set can end up
			// smaller than its stored count.
			int identifier = reader.ReadInt32();
			StandaloneQualityBeautifulGPUIdentifiersSet.Add(identifier);
		}

		StandaloneQualityFantasticGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneQualityFantasticGPUIdentifiersSet.Add(identifier);
		}

		StandaloneQualityFastGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneQualityFastGPUIdentifiersSet.Add(identifier);
		}

		StandaloneQualityFastestGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneQualityFastestGPUIdentifiersSet.Add(identifier);
		}

		StandaloneQualityGoodGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneQualityGoodGPUIdentifiersSet.Add(identifier);
		}

		StandaloneQualitySimpleGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneQualitySimpleGPUIdentifiersSet.Add(identifier);
		}

		StandaloneLowRTQualityGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneLowRTQualityGPUIdentifiersSet.Add(identifier);
		}

		StandaloneLowestRTQualityGPUIdentifiersSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			StandaloneLowestRTQualityGPUIdentifiersSet.Add(identifier);
		}

		FishItemsIdentifiers.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			FishItemsIdentifiers.Add(identifier);
		}

		// These recipe sets are refilled in place, so a set obtained earlier from
		// GetUnlockedRecipeIDsSet shows the new contents.
		STORY2ModeUnlockedRecipeIDsList.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			STORY2ModeUnlockedRecipeIDsList.Add(identifier);
		}

		SurvivalModeUnlockedRecipeIDsList.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			SurvivalModeUnlockedRecipeIDsList.Add(identifier);
		}

		Survival2ModeUnlockedRecipeIDsList.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int identifier = reader.ReadInt32();
			Survival2ModeUnlockedRecipeIDsList.Add(identifier);
		}

		AndroidHiEndDevicesGPUNamesSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			// Names are read as length-prefixed strings, one per counted entry.
			string gpuName = reader.ReadString();
			AndroidHiEndDevicesGPUNamesSet.Add(gpuName);
		}

		AndroidLowEndDevicesGPUNamesSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			string gpuName = reader.ReadString();
			AndroidLowEndDevicesGPUNamesSet.Add(gpuName);
		}

		AndroidAbsoluteGarbageDevicesGPUNamesSet.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			string gpuName = reader.ReadString();
			AndroidAbsoluteGarbageDevicesGPUNamesSet.Add(gpuName);
		}

		// The final stored value. The derived squares below depend on fields that are already
		// loaded.
		GameSaveInterval = reader.ReadSingle();

		// Squares are computed only here, after every source has been read. For example, a
		// FishingGuaranteedCatchDistance of 3 gives 9.
		SqrFishingGuaranteedCatchDistance = FishingGuaranteedCatchDistance * FishingGuaranteedCatchDistance;
		SqrFishingMaxDistanceOffset = FishingMaxDistanceOffset * FishingMaxDistanceOffset;
		SqrFishingMaxFishDistance = FishingMaxFishDistance * FishingMaxFishDistance;
		SqrHUDHealthBarMaxTargetDistance = HUDHealthBarMaxTargetDistance * HUDHealthBarMaxTargetDistance;
		SqrManualPickupMaxDistance = ManualPickupMaxDistance * ManualPickupMaxDistance;
		SqrMaxDangerousMobCheckDistance = MaxDangerousMobCheckDistance * MaxDangerousMobCheckDistance;
		// The source fields carry the PickupObjects prefix, but the Sqr names do not, so these two
		// lines pair fields whose names differ.
		SqrMaxOutlineVisibilityDistance = PickupObjectsMaxOutlineVisibilityDistance * PickupObjectsMaxOutlineVisibilityDistance;
		SqrSpecialWarehouseVanishingDistance = SpecialWarehouseVanishingDistance * SpecialWarehouseVanishingDistance;
		SqrTotalOutlineVisibilityDistance = PickupObjectsTotalOutlineVisibilityDistance * PickupObjectsTotalOutlineVisibilityDistance;
	}
}
