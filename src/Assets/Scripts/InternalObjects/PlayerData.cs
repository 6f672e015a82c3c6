using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Structure with player data
/// </summary>
public class PlayerData : Debuffs.ISupportDebuffs, ISerializable
{
    /// <summary>
    /// Default player strength.
    /// </summary>
    public const float DefaultStrength = 20f;

	/// <summary>
	/// Maximum level player can reach.
	/// </summary>
    private const int MaxLevel = 20;

	/// <summary>
	/// Is quest tasks allowed?
	/// </summary>
    public bool AreQuestTasksAllowed = false;

    /// <summary>
    /// Has player seen Intro?
    /// </summary>
    public bool HasPlayerSeenIntro = false;

    /// <summary>
    /// Does player report level up?
    /// </summary>
    public bool ReportLevelUp = false;

    /// <summary>
    /// Does player report day survival?
    /// </summary>
    public bool ReportDaySurvival = false;

    /// <summary>
    /// Is tutorial over?
    /// </summary>
    public bool IsTutorialOver = false;

    /// <summary>
    /// Is player in purgatory?
    /// </summary>
    public bool IsInPurgatory = false;

    /// <summary>
    /// Is inventory available?
    /// </summary>
    public bool IsInventoryAvailable = false;

    /// <summary>
    /// Is weapon throwing available?
    /// </summary>
    public bool IsWeaponThrowingAvailable = false;

    /// <summary>
    /// Is player in construction mode?
    /// </summary>
    public bool IsConstructionMode = false;

    /// <summary>
    /// Is this a dark night?
    /// </summary>
    public bool IsDarkNight = false;

    /// <summary>
    /// Was day survival reported in game save?
    /// </summary>
    public bool DaySurvivalReportLoadedFromGameSave = false;

	/// <summary>
	/// Player armor.
	/// </summary>
	public float Armor = 0f;

	/// <summary>
	/// Time when HouseQuests report was added.
	/// </summary>
	public float STORY2HouseQuestsReportTime = 0f;

	/// <summary>
	/// Time when SparksQuests report was added.
	/// </summary>
	public float STORY2SparksQuestsReportTime = 0f;

	/// <summary>
	/// Player's current rediation level.
	/// </summary>
    public float RadiationLevel = 0;

	/// <summary>
	/// Next placeholder trigger identifier.
	/// </summary>
	public long NextPlaceholdeTriggerUniqueID = 0;

    /// <summary>
    /// Index of weapon in player's inventory.
    /// </summary>
    public int WeaponIndex = 0;

	/// <summary>
	/// Completed of tutorial quests count.
	/// </summary>
	public int CompletedTutorialQuestsCount = 0;

	/// <summary>
	/// Index of weapon before entering observer mode.
	/// </summary>
	public int WeaponIndexBeforeObserverMode = -1;

	/// <summary>
	/// Selected throwable item identifier.
	/// </summary>
	public int SelectedThrowableItemID = -1;

	/// <summary>
	/// Selected quest identifier.
	/// </summary>
	public int SelectedQuestID = -1;

    /// <summary>
    /// New log entries count.
    /// </summary>
    public int NewLogEntriesCount = 0;

	/// <summary>
	/// Default backpack identifier (in case no special backpack is equipped).
	/// </summary>
	public int DefaultBackpackID = -1;

	/// <summary>
	/// The amount of movement blocks.
	/// </summary>
	public int MovementBlocksCount = 0;

	/// <summary>
	/// The count of activated artifacts.
	/// </summary>
	public int ActivatedArtifactsCount = 0;

	/// <summary>
	/// The amount of unused skill points (used only on death until PooledSkillPoints are added via AddPooledSkillPoints method).
	/// </summary>
	public int PooledSkillPoints = 0;

	/// <summary>
	/// Amount of skill points player collected on previous playthrough.
	/// </summary>
	public int LastPlaythroughSkillsPoints = 0;

	/// <summary>
	/// The amount of survived days on last playthrough.
	/// </summary>
	public int LastPlaythroughSurvivedDays = 0;

    /// <summary>
    /// The current player's day.
    /// </summary>
	public int Day = 1;

	/// <summary>
	/// The time when player might sleep next time (in minutes).
	/// </summary>
	public int NextSleepTime = 0;

	/// <summary>
	/// Game time in minutes after which the next ad may be shown; 0 means no wait.
	/// </summary>
	public int NextAdTime = 0;

    /// <summary>
    /// Current level of plasm
    /// </summary>
    public int CurrentPlasm = 0;

    /// <summary>
    /// Maximum level of plasm
    /// </summary>
    public int MaxPlasm = 1000000;

    /// <summary>
    /// How much plasm will increase each time player picks it up
    /// </summary>
    public float PlasmMultiplier = 1.1f;

    /// <summary>
    /// Pickups counted so far; it is the exponent in the plasma growth of AddPlasm.
    /// </summary>
    private int CurPlasmPicks = 0;

	/// <summary>
	/// Player's items storage (items might appear after leveling up).
	/// </summary>
	public ItemsStorage ItemRewards = null;
	
	/// <summary>
	/// Called when level gets /increased
	/// </summary>
	public Action<int> onLevelUp = null;
	
	/// <summary>
	/// Called when level gets reduced
	/// </summary>
	public Action<int> onLevelDown = null;
	
	/// <summary>
	/// Has saved listspawners seed?
	/// </summary>
	public bool HasSavedListSpawnersSeed = false;
	
	/// <summary>
	/// Player's listspawner's saved seed.
	/// </summary>
	public int ListSpawnersSeed = 0;
	
	/// <summary>
	/// Has player saved position?
	/// </summary>
	public bool HasSavedPosition = false;

    /// <summary>
    /// Player's saved position.
    /// </summary>
    public Vector3 SavedPosition = Vector3.zero;

    /// <summary>
    /// Player's saved rotation.
    /// </summary>
    public Vector3 SavedRotation = Vector3.zero;

    /// <summary>
    /// Player's spawn point.
    /// </summary>
    public Vector3 SpawnPoint = Vector3.zero;

    /// <summary>
    /// Player spawn zone indexes by name.
    /// </summary>
    public Dictionary<string, int> PlayerSpawnZoneIndexes = new Dictionary<string, int>();

    /// <summary>
    /// Saved hit points.
    /// </summary>
    public float SavedHitPoints = -1f;

    /// <summary>
    /// End time for observer mode.
    /// </summary>
    public float ObserverModeEndTime = -1f;

    /// <summary>
    /// Timings for rain mode.
    /// </summary>
    public float RainEffectStarTime = -1f;
    public float RainEffectEndTime = -1f;
    public float RainFadeInTime = -1f;
    public float RainFadeOutTime = -1f;
    public float ThunderEffectEndTime = -1f;

    private Player Owner;

	public float MaxHealth = 100f;               //States
	public float Satiation = 100;
	public float Morale = 100;
	public float Strength = DefaultStrength;
	public float Stamina = 10;
	public float Vitality = 10;

    private bool bAnomalyDetectorResistsInterference = false;

    /// <summary>
    /// If this flag is set, it will prevent inner flow of IAP items from being sent on hud message, that will be shown upon tutorial finish by player
    /// </summary>
    private bool bDisableIAPSynchronization = false;

    private Debuffs.DebuffsController debuffsController;

    public Debuffs.DebuffsController myDebuffsController
    {
        get
        {
            return debuffsController;
        }
    }

    /// <summary>
    /// Is a checkpoint being loaded?
    /// </summary>
    public static bool IsCheckpointLoading = false;

    /// <summary>
    /// InitPlayer runs here and reads GlobalPlayerData and the character description, so both must
    /// be ready before a PlayerData is built.
    /// </summary>
    public PlayerData(Player owner)
    {
        Owner = owner;
        debuffsController = new Debuffs.DebuffsController(this);
        InitPlayer();
    }

    /// <summary>
    /// Player's level.
    /// </summary>
    public int Level
    {
        // Level, experience and both currencies live on Owner.Account; PlayerData holds no copy of
        // them.
        get { return Owner.Account.Level; }
        set { Owner.Account.Level = value; }
    }

    /// <summary>
    /// Player's experience.
    /// </summary>
    public long Experience
    {
        get { return Owner.Account.Experience; }
        set { Owner.Account.Experience = value; }
    }

    /// <summary>
    /// Player's soft currency.
    /// </summary>
    public long SoftCurrency
    {
        get { return Owner.Account.Gold; }
        set { Owner.Account.Gold = value; }
    }

    /// <summary>
    /// Player's hard currency.
    /// </summary>
    public long HardCurrency
    {
        get { return Owner.Account.Crystals; }
        set { Owner.Account.Crystals = value; }
    }

    public int PlasmaPoints
    {
        get { return CurrentPlasm; }
    }

    public int PlasmaToSoftCurrencyExchangeValue
    {
        // Rounded down; for example 2100 plasma at a ratio of 0.05 gives 105.
        get { return Mathf.FloorToInt(CurrentPlasm * GameSettings.S.PlasmaToCurrencyExchangeRatio); }
    }

    public int PlasmaToExperienceExchangeValue
    {
        get { return Mathf.FloorToInt(CurrentPlasm * GameSettings.S.PlasmaToExperienceExchangeRatio); }
    }

    #region LIST_DATA_KEEPERS

    /// <summary>
    /// Determines whether this player data has been saved before.
    /// </summary>
    /// <value><c>true</c> if this instance has saved data; otherwise, <c>false</c>.</value>
    public bool HasSavedData
    {
        get
        {
            // Tracked per location: the flag reflects whether the current location ID is in
            // _HasSavedData, and setting it true adds that ID at most once.
            int locID = GameClient.S.CurrentLocationID;
            return _HasSavedData.Contains(locID);
        }
        set
        {
            int locID = GameClient.S.CurrentLocationID;
            if (!value)
            {
                _HasSavedData.Remove(locID);
            }
            else if (!_HasSavedData.Contains(locID))
            {
                _HasSavedData.Add(locID);
            }
        }
    }

    /// <summary>
    /// The list that keeps track of all players saved game data
    /// </summary>
    public List<int> _HasSavedData = new List<int>();

	#endregion

	public bool[] EnteredMapZones = new bool[ 10 ];

	//Is this the first time loading the game?
	public bool IsFirstGameStart = true;

	//Attribute mods
	private float _StrengthMultiplier = 1f;

    /// <summary>
    /// Change the strength multiplier
    /// </summary>
    public float StrengthMultiplier
    {
        set
        {
            // Only a real change recomputes the overweight debuff and notifies OnStrChange.
            if (value != _StrengthMultiplier)
            {
                _StrengthMultiplier = value;
                if (FPSPlayer.Instance != null)
                {
                    FPSPlayer.Instance.ProcessOverweightDebuff();
                }

                if (OnStrChange != null)
                {
                    OnStrChange();
                }
            }
        }

        get
        {
            return _StrengthMultiplier;
        }
    }

    /// <summary>
    /// Strength with boosts and multiplier applied.
    /// </summary>
    public float StrengthValue
    {
        get { return Strength * Boosts.StrengthFactor * StrengthMultiplier; }
    }

    /// <summary>
    /// Called when a change to <see cref="StrengthMultiplier"/> has been made
    /// </summary>
    public Action OnStrChange;

    /// <summary>
    /// Called when the log entries change.
    /// </summary>
    public Action<bool> OnLogChange;
	
	private float _StaminaMultiplier = 1f;

    public delegate void StaminaMulChange(float mul);
    public StaminaMulChange stChange = null;
    
    public float StaminaMultiplier
    {
        set
        {
            if (value != _StaminaMultiplier)
            {
                if (stChange != null)
                {
                    // Listeners get the ratio of new to old multiplier, not the new value: 1 to
                    // 1.5 passes 1.5, then 1.5 to 1.2 passes 0.8. A stored 0 would make the ratio
                    // infinite.
                    stChange(value / _StaminaMultiplier);
                }

                _StaminaMultiplier = value;

            }
        }

        get { return _StaminaMultiplier; }
    }

    /// <summary>
    /// Stamina with boosts and multiplier applied.
    /// </summary>
    public float StaminaAmount
    {
        get { return Stamina * Boosts.StaminaFactor * StaminaMultiplier; }
    }
	
	private float _VitalityMultiplier = 1f;
    
    public float VitalityMultiplier
    {
        set { _VitalityMultiplier = value; }
        get { return _VitalityMultiplier; }
    }

    private float _OverallResistance = 1f;

    public float FullResistance
    {
        get
        {
            return _OverallResistance;
        }

        set
        {
            _OverallResistance = value;
        }
    }

    /// <summary>
    /// Vitality with boosts and multiplier applied.
    /// </summary>
    public float VitalityValue
    {
        get { return VitalityMultiplier * Boosts.VitalityFactor * Vitality; }
    }
	
	//Other multipliers
    private float _SlowdownMultiplier = 1f;
    
    public float SlowdownMultiplier
    {
        set { _SlowdownMultiplier = value; }
        get { return _SlowdownMultiplier; }
    }

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this modifier adds up to player speed reduction when he's being overweight.
    /// </summary>
    private float _OverweightValue = 0f;

	/// <summary>
	/// Gets and sets the value that defines, how overweight the player is.
	/// </summary>
	public float OverweightValue
	{
		set
		{
			_OverweightValue = value;
		}

		get
		{
			return _OverweightValue;
		}
	}

    private float _MaxHPModificator = 0f;

    private float _MeeleeDamageMultiplier = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - +infinity;
    /// this modifier is applied to player's meelee damage value.
    /// </summary>
    public float MeleeDamageMultiplier
    {
		/// <summary>
		/// Apply the specified modifier value.
		/// </summary>
        set
        {
            _MeeleeDamageMultiplier = value;
        }

		/// <summary>
		/// Gets the modifier.
		/// </summary>
        get
        {
            return _MeeleeDamageMultiplier;
        }
    }

    private float _WeaponDurabMultiplier = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this modifier defines if player's weapons should be damaged less often(or even not be damaged at all)
    /// </summary>
    public float WeaponDurabMultiplier
    {
		/// <summary>
		/// Apply the specified modifier value.
		/// </summary>
        set
        {
            _WeaponDurabMultiplier = value;
        }
        
        /// <summary>
		/// Gets the modifier.
        /// </summary>
        get
        {
            return _WeaponDurabMultiplier;
        }
    }

    private float _ArmorDurabMultiplier = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this modifier defines if player's armor should be damaged less often(or even not be damaged at all) during battle.
    /// </summary>
    public float ArmorDurabMultiplier
    {
		/// <summary>
		/// Apply the specified modifier value.
		/// </summary>
        set
        {
            _ArmorDurabMultiplier = value;
        }
        
		/// <summary>
		/// Gets the modifier.
		/// </summary>
        get
        {
            return _ArmorDurabMultiplier;
        }
    }

    private float _SilencerMult = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this modifier defines if player's weapons are being silenced or not.
    /// </summary>
    public float SilencerMult
    {
        set { _SilencerMult = value; }
        get { return _SilencerMult; }
    }

    private float _CraftSpeedMult = 1f;

    /// <summary>
    /// Min value - 1;
    /// Max value - +infinity;
    /// this modifier defines crafting speed.
    /// Higher is faster;
    /// Lower is slower;
    /// </summary>
    public float CraftSpeedMultiplier
    {
        set
        {
            _CraftSpeedMult = value;
        }
        get
        {
            return _CraftSpeedMult;
        }
    }

    private float _InvisibleMult = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this multiplier defines how close to player enemy could be before it jumps for attack.
    /// </summary>
    public float InvisibleMult
    {
        set { _InvisibleMult = value; }
        get { return _InvisibleMult; }
    }

    /// <summary>
    /// Read from GameSettings when the object is constructed.
    /// </summary>
    private float _FogVisibilityDistance = GameSettings.S.DefaultVisibilityDistance;
    
    public float FogVisibilityDistance
    {
        get { return _FogVisibilityDistance; }
        set {
            if (_FogVisibilityDistance != value)
            {
                float oldvalue = RenderSettings.fogEndDistance / _FogMultiplier;
                // Rescales the current fog end in proportion to the new distance, keeping the fog
                // multiplier out of the ratio. For example with fog end 300, multiplier 1 and
                // distance 100, setting 200 gives fog end 600.
                RenderSettings.fogEndDistance = (oldvalue / _FogVisibilityDistance) * value * _FogMultiplier;

                _FogVisibilityDistance = value;
            }
        }
    }

    private float _FogMultiplier = 1f;

    public float FogMultiplier
    {
        get { return _FogMultiplier; }
        set {
            float v = value;
            if (v <= 0) v = 0.01f; //чтобы не случилось деления на ноль ))
            // Without a live FPSPlayer nothing is stored; the value is dropped, not deferred. Fog
            // distances are divided by the multiplier, so 2 halves them: fog end 300 at multiplier
            // 1 becomes 150.
            if (FPSPlayer.Instance != null && value != _FogMultiplier) {
                RenderSettings.fogStartDistance = (RenderSettings.fogStartDistance * _FogMultiplier) / v;
                RenderSettings.fogEndDistance = (RenderSettings.fogEndDistance * _FogMultiplier) / v;
                _FogMultiplier = v;
            }            
        }
    }

    private float _DrunkMultiplier = 1f;

    public float DrunkMultiplier
    {
        set { _DrunkMultiplier = value; }
        get { return _DrunkMultiplier; }
    }

    private float _AccuracyMultiplier = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this multiplier adds up to player accuracy.
    /// </summary>
    public float AccuracyMultiplier
    {
        get { return _AccuracyMultiplier * Boosts.RangedWeaponAccuracyFactor; }
        // Stores the value divided by the current boost factor, so reading it back right away
        // returns what was assigned. If the boost changes later, the reading scales with it: 0.8
        // set at factor 2 stores 0.4, which reads 0.4 once the factor is 1.
        set { _AccuracyMultiplier = value / Boosts.RangedWeaponAccuracyFactor; }
    }

    private float _RecoilMultiplier = 1f;

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this multiplier adds up to player recoil.
    /// </summary>
    public float RecoilMultiplier
    {
        get { return _RecoilMultiplier * Boosts.RangedWeaponRecoilFactor; }
        // Same boost-relative storage as AccuracyMultiplier.
        set { _RecoilMultiplier = value / Boosts.RangedWeaponRecoilFactor; }
    }

    public float MaxHPModificator
    {
        get { return _MaxHPModificator; }
        set { _MaxHPModificator = value; }
    }

    public void ChangeMaxHP(float amount, DeathReason source)
    {
        MaxHPModificator += amount;
        // When lowering max health leaves current HP above it, the excess is applied as damage; in
        // the 80 example, HP 95 takes 15. Without a live FPSPlayer, HP reads as MaxHP and nothing
        // is applied.
        if (HP > MaxHP)
        {
            ApplyDamage(null, HP - MaxHP, Debuffs.DamageType.NOTYPE, false, source, false, false, 0f);
        }
    }

    /// <summary>
    /// Min value - 0;
    /// Max value - +infinity;
    /// this modifier defines the amount of experience, that player gains per gaining experience event.
    /// </summary>
    public int ExperienceMultiplier
    {
        get
        {
            // A percentage where 100 is normal. Only the first VIP experience item counts, and it
            // is checked for expiry on every read; without an active one the result is 100.
            List<Item> items = Owner.Inventory.GetItems(Item.Types.VIP, (int)VIPItem.Types.EXPERIENCE_MULTIPLIER);
            if (items != null && items.Count > 0)
            {
                VIPItem vipItem = (VIPItem)items[0];
                vipItem.CheckIfExpired();
                if (!vipItem.HasExpired)
                {
                    return vipItem.ExperienceMultiplier;
                }
            }
            return 100;
        }
    }

    /// <summary>
    /// When this flag is set, it forses PlayerSkills to recalculate 'accuracymod', which is used in shooting process, 
    /// giving every fired shot more accuracy the more skill points were spent on agility.
    /// </summary>
    public bool IsAgilityMirrorOn = false;

    /// <summary>
    /// When this flag is set, it forses PlayerSkills to recalculate 'recoilmod', which is used in shooting process,
    /// Causing the weapon to recoil less/less often than basic weapon, increasing accuracy of fire.
    /// </summary>
    public bool IsRecoilMirrorOn = false;

	// The player character blackout flags
	[HideInInspector]
	public float BlackoutCameraRollingPowerFactor = 1.0f;
	[HideInInspector]
    public float BlackoutSpeedFactor = 1.0f;
    private BetterList<BlackoutTypes> AppliedBlackouts = new BetterList<BlackoutTypes>();
    public BlackoutTypes CurrentBlackoutType { get; private set; }
    public bool Blackout
    {
        get
        {
            return AppliedBlackouts.Count > 0;
        }
    }

    #region HITPOINTS

    public float HP
    {
        get
        {
            // Falls back to MaxHP when no FPSPlayer exists, so callers see full health outside a
            // level.
            return FPSPlayer.Instance != null ? FPSPlayer.Instance.HP : MaxHP;
        }
    }

	public float MaxHP
    {
        get
        {
            // The modificator is subtracted, so a positive MaxHPModificator lowers max health.
            // With MaxHealth 100, a health factor of 1 and a modificator of 20, MaxHP is 80.
            return MaxHealth * Boosts.MaxHealthFactor - MaxHPModificator;
        }
    }

    #endregion

    public Transform CachedTransform
    {
        get { return FPSPlayer.Instance != null ? FPSPlayer.Instance.CachedTransform : null; }
    }

    /// <summary>
    /// Determines whether this instance is player or not
    /// </summary>
    /// <returns>always true.</returns>
    public bool IsPlayer
    {
        get { return true; }
    }

    /// <summary>
    /// Returns this instance's name if exists, otherwise returns this instance's string representation.
    /// </summary>
    /// <value>the name.</value>
    public string Name
    {
        get { return "Player"; }
    }

    /// <summary>
    /// Camps the player is currently around.
    /// </summary>
    private BetterList<ICampfireConstruction> _currentCamp = new BetterList<ICampfireConstruction>();

    /// <summary>
    /// Adds the camp such as <see cref="ICampFire"/>.
    /// </summary>
    /// <param name='camp'>
    /// Camp.
    /// </param>
    public void AddCamp(ICampfireConstruction camp)
    {
        // Adds a holder to the IsAroundCamp counter along with the list entry, and RemoveCamp
        // removes one, so the two calls must be paired per camp.
        IsAroundCamp = true;
        _currentCamp.Add(camp);
    }

    /// <summary>
    /// Removes the camp such as <see cref="ICampFire"/>.
    /// </summary>
    /// <param name='camp'>
    /// Camp.
    /// </param>
    public void RemoveCamp(ICampfireConstruction camp)
    {
        IsAroundCamp = false;
        _currentCamp.Remove(camp);
    }

    /// <summary>
    /// Gets the campfires.
    /// it always return at least one campfire cause spawn campfire enables itself automaticly.
    /// </summary>
    /// <returns>The campfires.</returns>
    public BetterList<ICampfireConstruction> GetCampfires()
    {
        return _currentCamp;
    }

    /// <summary>
    /// Gets the current camp that cause the player to recover morale 
    /// </summary>
    /// <returns>The current camp.</returns>
    public ICampfireConstruction GetCurrentCamp() 
    {
        // The most recently added camp counts as the current one.
        return _currentCamp.size > 0 ? _currentCamp[_currentCamp.size - 1] : null;
    }

    /// <summary>
    /// Disables the player control.
    /// </summary>
    private int _isParalyzed = 0;

    public bool IsParalyzed
    {
        get { return _isParalyzed > 0; }
        // Acts as a counter, not a flag: true adds one holder, false removes one, and the count
        // never drops below 0. Every true must be paired with one false; with two holders, a
        // single false leaves the player paralyzed. The other Is* and Disable* counters below work
        // the same way.
        set { _isParalyzed = Mathf.Max(_isParalyzed + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is in campfire zone.
    /// </summary>
    /// <returns>true if is in compfire zone; otherwise, false.</returns>
    private int _isAroundCamp = 0;

    public bool IsAroundCamp
    {
        get { return _isAroundCamp > 0; }
        set { _isAroundCamp = Mathf.Max(_isAroundCamp + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near anvil.
    /// </summary>
    /// <returns>true if is near anvil; otherwise, false.</returns>
    private int _isNearAnvil = 0;

    public bool IsNearAnvil
    {
        get { return _isNearAnvil > 0; }
        set { _isNearAnvil = Mathf.Max(_isNearAnvil + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near fireplace.
    /// </summary>
    /// <returns>true if is near fireplace; otherwise, false.</returns>
    private int _isNearFireplace = 0;

    public bool IsNearFireplace
    {
        get { return _isNearFireplace > 0; }
        set { _isNearFireplace = Mathf.Max(_isNearFireplace + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near fumatory.
    /// </summary>
    /// <returns>true if is near fumatory; otherwise, false.</returns>
    private int _isNearFumatory = 0;

    public bool IsNearFumatory
    {
        get { return _isNearFumatory > 0; }
        set { _isNearFumatory = Mathf.Max(_isNearFumatory + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near lab bench.
    /// </summary>
    /// <returns>true if is near lab bench; otherwise, false.</returns>
    private int _isNearLabBench = 0;

    public bool IsNearLabBench
    {
        get { return _isNearLabBench > 0; }
        set { _isNearLabBench = Mathf.Max(_isNearLabBench + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near pot still.
    /// </summary>
    /// <returns>true if is near pot still; otherwise, false.</returns>
    private int _isNearPotStill = 0;

    public bool IsNearPotStill
    {
        get { return _isNearPotStill > 0; }
        set { _isNearPotStill = Mathf.Max(_isNearPotStill + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near sanctuary.
    /// </summary>
    /// <returns>true if is near sanctuary; otherwise, false.</returns>
    private int _isNearSanctuary = 0;

    public bool IsNearSanctuary
    {
        get { return _isNearSanctuary > 0; }
        set { _isNearSanctuary = Mathf.Max(_isNearSanctuary + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near workbench.
    /// </summary>
    /// <returns>true if is near workbench; otherwise, false.</returns>
    private int _isNearWorkbench = 0;

    public bool IsNearWorkbench
    {
        get { return _isNearWorkbench > 0; }
        set { _isNearWorkbench = Mathf.Max(_isNearWorkbench + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near metalworkbench.
    /// </summary>
    /// <returns>true if is near metalworkbench; otherwise, false.</returns>
    private int _isNearMetalWorkbench = 0;

    public bool IsNearMetalWorkbench
    {
        get { return _isNearMetalWorkbench > 0; }
        set { _isNearMetalWorkbench = Mathf.Max(_isNearMetalWorkbench + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is near stove.
    /// </summary>
    /// <returns>true if is near stove; otherwise, false.</returns>
    private int _isNearStove = 0;

    public bool IsNearStove
    {
        get { return _isNearStove > 0; }
        set { _isNearStove = Mathf.Max(_isNearStove + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player is knocked down.
    /// </summary>
    /// <returns>true if is knocked down; otherwise, false.</returns>
    private int _isKnockedDown = 0;

    public bool IsKnockedDown
    {
        get { return _isKnockedDown > 0; }
        set
        {
            int v = Mathf.Max(_isKnockedDown + (value ? 1 : -1), 0);
            // FPSPlayer is told only when the count crosses between zero and nonzero, not on every
            // nested change.
            if (v > 0 != _isKnockedDown > 0 && FPSPlayer.Instance != null)
            {
                FPSPlayer.Instance.IsKnockedDown = (v > 0);
            }
            _isKnockedDown = v;
        }
    }

    /// <summary>
    /// Determines whether this player's detector is disabled.
    /// </summary>
    /// <returns>true if is detector disabled; otherwise, false.</returns>
    private int _DisableDetector;

    public bool DisableDetector
    {
        get { return _DisableDetector > 0; }
        set 
        { 
            _DisableDetector = Mathf.Max(_DisableDetector + (value ? 1 : -1), 0);
        }
    }

    /// <summary>
    /// Determines whether this player's ability to shoot is disabled.
    /// </summary>
    /// <returns>true if shooting is disabled; otherwise, false.</returns>
    private int _NoShooting = 0;

    public bool NoShooting
    {
        get { return _NoShooting > 0; }
        set { _NoShooting = Mathf.Max(_NoShooting + (value ? 1 : -1), 0); }
    }

    /// <summary>
    /// Determines whether this player's ability to use detector is disabled.
    /// </summary>
    /// <returns>true if ability to use detector is disabled; otherwise, false.</returns>
    private int _DisableRadar = 0;

    public bool DisableRadar
    {
        get 
        {
            // Reports false while the detector in the slot resists interference, whatever the
            // count.
            return !bAnomalyDetectorResistsInterference && _DisableRadar > 0;
        }
        set 
        { 
            _DisableRadar = Mathf.Max(_DisableRadar + (value ? 1 : -1), 0); 
            
            AnomalyDetectorItem detectorItemInHands = (AnomalyDetectorItem)Owner.InventorySlots.GetItemForSlot(InventorySlots.AnomaliesDetectorSlotID);
            // The resistance flag is refreshed only when the slot holds a detector; with an empty
            // slot the previous value stays.
            if (detectorItemInHands != null)
            {
                bAnomalyDetectorResistsInterference = detectorItemInHands.DoesResistInterference;
            }
        }
    }

    /// <summary>
    /// Determines whether this player's ability to use health indicator is disabled.
    /// </summary>
    /// <returns>true if ability to use health indicator is disabled; otherwise, false.</returns>
    private int _DisableIndicator;

    public bool DisableIndicator
    {
        get { return _DisableIndicator > 0; }
        set 
        { 
            _DisableIndicator = Mathf.Max(_DisableIndicator + (value ? 1 : -1), 0);
        }
    }

    public float BlackoutPower
    {
        get
        {
            return _BlackoutPower;
        }
        set
        {
            this._BlackoutPower = value;

            // The raw value is kept, but the camera and speed factors are clamped to 0.02..0.98;
            // for example 1 gives 0.98.
            float cappedPower = UnityEngine.Mathf.Clamp(_BlackoutPower, 0.02f, 0.98f);
            this.BlackoutCameraRollingPowerFactor = cappedPower;
            this.BlackoutSpeedFactor = cappedPower;
        }
    }
    private float _BlackoutPower = 1;

    private int _RadiationBlock = 0;

    public bool RadiationBlock
    {
        get { return _RadiationBlock != 0; }
        // Unlike the clamped counters, this one can go below zero, and the getter tests != 0, so
        // an unmatched false also reads as blocked.
        set { _RadiationBlock += value ? 1 : -1; }
    }

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this modifier adds up to player resistance to radiation.
    /// </summary>
    private float _RadiationMult = 1f;

    public float RadiationMult
    {
        get
        {
            if (_RadiationBlock == 0)
            {
                // Returns 0 while any radiation block is held.
                return _RadiationMult * Boosts.VirusResistFactor * this._RadiationModificator;
            }
            else
            {
                return 0;
            }
        }
        // Assignment multiplies into the stored value instead of replacing it; setting 0.5 twice
        // leaves 0.25. Reset does not restore it.
        set { _RadiationMult *= value; }
    }

    /// <summary>
    /// Min value - 0;
    /// Max value - 1;
    /// this modifier adds up to what radiation value player actually takes.
    /// </summary>
    private float _RadiationModificator = 1f;

    public float RadiationModificator
    {
        get { return _RadiationModificator; }
        set
        {
            // Values within 0.01 of 1 snap to exactly 1, so repeated multiply and divide cannot
            // leave a near-1 residue; for example 0.995 stores 1.
            if (Math.Abs(1f - value) < 0.01)
            {
                _RadiationModificator = 1f;
            }
            else
            {
                _RadiationModificator = value;
            }
        }
    }

    private int _MoraleReductionBlock = 0;

    public bool MoraleReductionBlock
    {
        get { return _MoraleReductionBlock != 0; }
        // Same unclamped counter as RadiationBlock.
        set { _MoraleReductionBlock += value ? 1 : -1; }
    }

    public void ApplyDebuff(Debuffs.BaseDebuff debuffData)
    {
        Debuffs.AdditionReturnType addRes = debuffsController.ApplyDebuff(debuffData);
        if (addRes == Debuffs.AdditionReturnType.ADDSEPARATE)
        {
            // Shows a popup only for newly added separate effects, skipping heal-over-time buffs
            // and damage-dealing debuffs, and only once FPSPlayer is initialized.
            if ((debuffData.isBuff && debuffData.type != Debuffs.DebuffType.DOTHEAL && debuffData.type != Debuffs.DebuffType.PERIODICHEAL) || (!debuffData.isBuff && debuffData.type != Debuffs.DebuffType.DAMAGE && debuffData.type != Debuffs.DebuffType.POISON && debuffData.type != Debuffs.DebuffType.AOE && debuffData.type != Debuffs.DebuffType.DOTAOE && debuffData.type != Debuffs.DebuffType.DOTDAMAGE))
            {
                if (FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized)
                {
                    FPSPlayer.Instance.ShowPopupDebuff(debuffData);
                }
            }
        }
    }

    /// <summary>
    /// GlobalGameController handles all the lethal damage only. The rest is handled by <see cref="DebuffsController"/>
    /// and other scripts that use <see cref="ApplyDebuff"/> and <see cref="ApplyInstantDebuff"/>
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="damage"></param>
    /// <param name="painColor"></param>
    /// <param name="source"></param>
    /// <param name="bAttackedByPlayer"></param>
    public void ApplyDamage(Transform attacker, float damage, Debuffs.DamageType damageType, bool bAttackedByPlayer,
        DeathReason source, bool bFromDebuff = false, bool bRangedAttack = false, float impulse = 0f, Color? painColor = null)
    {
        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.ApplyDamage(attacker, damage, damageType, source, bFromDebuff,
                CharacterDamage.DamageDirection.UNKNOWN_SIDE, bRangedAttack, painColor);
        }
    }

    public void ChangeSatiation(float amount, DeathReason source)
    {
        // Clamped to 0..100. The animation keys on the requested amount, so a change of 5 or more
        // plays it even when clamping absorbs most of it.
        Satiation = Mathf.Min(Mathf.Max(0f, Satiation + amount), 100f);
        if (HUD.Instance != null)
        {
            HUD.Instance.UpdateSatiation(Mathf.FloorToInt((float)Satiation));
            if (Mathf.Abs(amount) >= 5f)
            {
                HUD.Instance.PlayCriticalSatiationChangeAnimation();
            }
        }
    }

    // Changes player's morale
    public void ChangeMorale(float amount, DeathReason source)
    {
        // Same clamping and animation rule as ChangeSatiation.
        Morale = Mathf.Min(Mathf.Max(0f, Morale + amount), 100f);
        if (HUD.Instance != null)
        {
            HUD.Instance.UpdateMorale(Mathf.FloorToInt((float)Morale));
            if (Mathf.Abs(amount) >= 5f)
            {
                HUD.Instance.PlayCriticalMoraleChangeAnimation();
            }
        }
    }

    /// <summary>
    /// Determines whether sleep is possible.
    /// </summary>
    /// <param name="timeLeft">Time left.</param>
    /// <returns>true if sleep is possible; otherwise, false.</returns>
    public bool IsSleepPossible(out TimeSpan timeLeft)
    {
        timeLeft = TimeSpan.Zero;
        if (DayController.S == null)
        {
            return true;
        }

        int currentTime = DayController.S.CurrentFullTime;
        // NextSleepTime 0 means no wait was ever set. Times are in game minutes; for example
        // NextSleepTime 600 at time 540 leaves 60 minutes. Without a DayController, sleep is
        // always allowed.
        if (NextSleepTime == 0 || currentTime >= NextSleepTime)
        {
            return true;
        }
        else
        {
            timeLeft = TimeSpan.FromMinutes(NextSleepTime - DayController.S.CurrentFullTime);
            return false;
        }
    }

    /// <summary>
    /// Determines whether ad can be shown.
    /// </summary>
    /// <param name="timeLeft">Time left.</param>
    /// <returns>true if ad can be shown; otherwise, false.</returns>
    public bool CanShowAd(out TimeSpan timeLeft)
    {
        timeLeft = TimeSpan.Zero;
        if (DayController.S == null)
        {
            return true;
        }

        int currentTime = DayController.S.CurrentFullTime;
        // Same rule as IsSleepPossible, using NextAdTime.
        if (NextAdTime == 0 || currentTime >= NextAdTime)
        {
            return true;
        }
        else
        {
            timeLeft = TimeSpan.FromMinutes(NextAdTime - DayController.S.CurrentFullTime);
            return false;
        }
    }

    public void ResetCharacteristics()
    {
        Morale = 100;
        Satiation = 100;
    }

    public Dictionary<Debuffs.DamageType, float> DamageModificators = new Dictionary<Debuffs.DamageType, float>();

    /// <summary>
    /// Modifiers combine multiplicatively, and removal divides by the same factor, so a remove must
    /// pass the factor that was added. Adding 0.5 and then 0.8 stores 0.4; removing 0.5 leaves 0.8.
    /// The entry stays in the map after returning to 1. NOTYPE is ignored, and removing an absent
    /// type only logs an error.
    /// </summary>
    public void AddDamageMod(Debuffs.DamageType type, float mul, bool bRemoveModifier)
    {
        if (type == Debuffs.DamageType.NOTYPE)
        {
            return;
        }

        if (!DamageModificators.ContainsKey(type))
        {
            if (bRemoveModifier)
            {
                Debug.LogError("Damage modifiers logic failure!");
            }
            else
            {
                DamageModificators.Add(type, mul);
            }
        }
        else
        {
            if (bRemoveModifier)
            {
                DamageModificators[type] /= mul;
            }
            else
            {
                DamageModificators[type] *= mul;
            }
        }
    }

    /// <summary>
    /// Maximum health factor modificator.
    /// </summary>
    public float MaxHealthFactorModificator = 1.0f;

    /// <summary>
    /// Factor modificator that sets the maximum power of the blackout effect.
    /// Defaults to 1. Maximum blackout power will be multiplied by this amount
    /// </summary>
    /// <remarks>Should be MODIFIED and KEPT track of using the Global Function and Power system only</remarks>
    [HideInInspector]
    public float BlackoutPowerLimiter = 1f;

    private void StartBlackout(float maxAlpha = 0.5f, float fadeLength = 2f, float delayBetweenBlinks = 1f,
        float cameraRollingFactor = 1f, BlackoutTypes blackoutType = BlackoutTypes.DEFAULT)
    {
		HUD.Instance.StartBlackout(maxAlpha, fadeLength, delayBetweenBlinks, blackoutType);
    }

    private void StopBlackout(bool bHard = false)
    {
        // Stopping resets BlackoutPower to 1, which sets both blackout factors to 0.98.
        BlackoutPower = 1f;
		HUD.Instance.StopBlackout(bHard);
    }

	//Add blackout singals to list
	public void AddBlackout(BlackoutTypes type)
	{
        // AppliedBlackouts holds one entry per request, duplicates included. DEFAULT outranks
        // VIRUS: the HUD effect restarts hard only when DEFAULT arrives over an active VIRUS,
        // while VIRUS over DEFAULT is only recorded.
        if (AppliedBlackouts.Count == 0)
        {
			CurrentBlackoutType = type;
			BlackoutTypes blackoutType = CurrentBlackoutType;
			StartBlackout(0.5f, 2f, 1f, 1f, blackoutType);
		}
        else if (CurrentBlackoutType == BlackoutTypes.VIRUS && type == BlackoutTypes.DEFAULT)
        {
			CurrentBlackoutType = type;
			StopBlackout(true);
			BlackoutTypes blackoutType = CurrentBlackoutType;
			StartBlackout(0.5f, 2f, 1f, 1f, blackoutType);
		}
		AppliedBlackouts.Add(type);
	}

    //Remove blackout signal from list, and shutdown blackout if all not actually work
	public void RemoveBlackout(BlackoutTypes type)
	{
        if (AppliedBlackouts.Count <= 0 || !AppliedBlackouts.Contains(type))
        {
			Debug.LogError("Blackout disabled before being enabled");			
        }
        else{
			AppliedBlackouts.Remove(type);
			if (AppliedBlackouts.Count == 0){
				StopBlackout();
			}
			else
            {
				BlackoutTypes prevBlackoutType = CurrentBlackoutType;
				// After a removal, the remaining entries decide the type again with DEFAULT first;
				// the HUD effect restarts only if the type changed.
				if (AppliedBlackouts.Contains(BlackoutTypes.DEFAULT))
                {
					CurrentBlackoutType = BlackoutTypes.DEFAULT;
                }
				else
                {
					CurrentBlackoutType = BlackoutTypes.VIRUS;
                }
				if (prevBlackoutType != CurrentBlackoutType)
                {
					StopBlackout(true);
					BlackoutTypes blackoutType = CurrentBlackoutType;
					StartBlackout(0.5f, 2f, 1f, 1f, blackoutType);
				}
			}
        }
	}

    /// <summary>
    /// Returns the nearest available <see cref="ICampFireConstruction"> construction </see>
    /// </summary>
    /// <param name="position"></param>
    /// <param name="bCheckPlayerVisibility"></param>
    /// <param name="sqrDist"></param>
    /// <returns></returns>
    public ICampfireConstruction GetClosestCampfire(Vector3 position, bool bCheckPlayerVisibility, out float sqrDist)
    {
        float sqrDistCamp = 0f, sqrDistFireplace = 0f, sqrDistStove = 0f;
        Campfire curCamp = Campfire.GetNearest(position, bCheckPlayerVisibility, out sqrDistCamp);
        Fireplace curFireplace = Fireplace.GetNearest(position, bCheckPlayerVisibility, out sqrDistFireplace);
        Stove curStove = Stove.GetNearest(position, bCheckPlayerVisibility, out sqrDistStove);
        if (curCamp == null && curFireplace == null && curStove == null)
        {
            sqrDist = -1f;
            return null;
        }
        else
        {
            // Distances are squared. Ties keep the earlier candidate, campfire before fireplace
            // before stove, since only a strictly smaller distance replaces it. With nothing
            // found, sqrDist is -1 and the result is null.
            ICampfireConstruction retVal = curCamp;
            sqrDist = sqrDistCamp;
            if (curFireplace != null)
            {
                if (retVal == null || sqrDistFireplace < sqrDist)
                {
                    retVal = curFireplace;
                    sqrDist = sqrDistFireplace;
                }
            }
            if (curStove != null)
            {
                if (retVal == null || sqrDistStove < sqrDist)
                {
                    retVal = curStove;
                    sqrDist = sqrDistStove;
                }
            }
            return retVal;
        }
    }

    /// <summary>
    /// Gets the fireplace, that is closer to player than <see cref="sqrRadius"/> and purges. Works good with provided player's visibility check
    /// </summary>
    /// <returns>The nearest fireplace.</returns>
    /// <param name="position">Position.</param>
    /// <param name="bCheckPlayerVisibility">If set to <c>true</c> b check player visibility.</param>
    /// <param name="sqrRadius">Sqr radius.</param>
    public ICampfireConstruction GetClosestFireplace(Vector3 position, bool bCheckPlayerVisibility, out float sqrDist)
    {
        float sqrDistFireplace = 0f, sqrDistStove = 0f;
        Fireplace curFireplace = Fireplace.GetNearest(position, bCheckPlayerVisibility, out sqrDistFireplace);
        Stove curStove = Stove.GetNearest(position, bCheckPlayerVisibility, out sqrDistStove);
        if (curFireplace == null && curStove == null)
        {
            sqrDist = -1f;
            return null;
        }
        else
        {
            // Same tie rule as GetClosestCampfire, with fireplace before stove.
            ICampfireConstruction retVal = curFireplace;
            sqrDist = sqrDistFireplace;
            if (curStove != null)
            {
                if (retVal == null || sqrDistStove < sqrDist)
                {
                    retVal = curStove;
                    sqrDist = sqrDistStove;
                }
            }
            return retVal;
        }
    }

    public Coroutine StartCoroutine(System.Collections.IEnumerator cor)
    {
        // Coroutines run on FPSPlayer and stop with it; without one nothing starts and null is
        // returned.
        if (FPSPlayer.Instance != null)
        {
            return FPSPlayer.Instance.StartCoroutine(cor);
        }
        return null;
    }

    public void StopCoroutine(string method)
    {
        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.StopCoroutine(method);
        }
    }
	
	/// <summary>
	/// Adds the experience.
	/// </summary>
	/// <param name="points">Points.</param>
	public void AddExperience(Int64 points)
	{
		// Gains stop at MaxLevel, but negative points still apply there, so a player at the cap
		// can lose experience and levels.
		if ( points >= 0 && Level >= MaxLevel )
		{
			return;
		}
			
		// The multiplier is a percentage applied with long division, which truncates toward zero.
		// For example 57 points at 150 adds 85 (8550 / 100), and -57 at 150 removes 85.
		Experience += points * ExperienceMultiplier / 100;
		
		// Experience never goes below 0. At level 1 there is nothing to drop, so the method
		// returns here after the status bar has been refreshed.
		if (Experience < 0)
		{
			Experience = 0;
			
			if( UIStatusBar.Instance != null )
			{
				UIStatusBar.Instance.UpdateExperience();
			}
			
			// Player just lost his last experience
            if (Level == 1)
                return;
        }
		
		// Level up/down loop
		while (true)
		{
            // The direction comes from the sign of the original points, not of the multiplied
            // amount; only gains level up and only losses level down.
            if (points >= 0)
            {
                // Level up

                LevelData levelNext = LevelupData.S[Level + 1];
                // A missing LevelData for Level + 1 ends the climb, so levelling stops at the last
                // configured level.
                if (levelNext != null && Experience >= levelNext.NeededExperience)
                {
                    Level++;

                    // Skill points from a level up are pooled, not granted; they reach the player
                    // only through AddPooledSkillPoints.
                    AddSkillPoints(levelNext.SkillPoints, true, true);
                    // The experience reward goes through the multiplier again and may level up
                    // further inside the recursive call. Level was already raised, so the MaxLevel
                    // check there uses the new level. When the call returns, this loop checks the
                    // next level again.
                    AddExperience(levelNext.ExperienceReward);

                    AddMoney(Item.CurrencyTypes.Ingame, levelNext.SoftCurrencyReward);
                    AddMoney(Item.CurrencyTypes.Real, levelNext.HardCurrencyReward);

                    // Generate chest that accumulates level up rewards ("items" that our dear player can claim)
                    if (levelNext.ItemRewardsDropListID != -1)
                    {
                        // The chest arrives through a callback. Every level up replaces
                        // ItemRewards rather than adding to it.
                        Owner.GenerateChest(levelNext.ItemRewardsDropListID, delegate(ItemsStorage chest) {
                            ItemRewards = chest;
                        });
                    }
                    else
                    {
                        ItemRewards = new ItemsStorage();
                    }

                    ReportLevelUp = true;

                    Owner.tasksManager.RefreshQuestsRequest = true;

                    if (this.onLevelUp != null)
                    {
                        onLevelUp(Level);
                    }

                    continue;
                }
                else
                {
                    break;
                }
            }
            else
            {
                // Level down

                LevelData levelPrev = LevelupData.S[Level - 1];
                LevelData levelCur = LevelupData.S[Level];
                if (levelPrev != null && levelCur != null)
                {
                    // Drops a level while experience is below what the current level needed. Zero
                    // experience forces a drop on every round until no previous LevelData exists.
                    if ((Experience < levelCur.NeededExperience) || (Experience == 0))
                    {
                        Level--;

                        // Removes the level's skill points from the pool. AddSkillPoints clamps
                        // the pool at 0, so points already granted are not taken back.
                        AddSkillPoints(-levelCur.SkillPoints, true, true);

                        if (this.onLevelDown != null)
                        {
                            onLevelDown(Level);
                        }

                        continue;
                    }
                    else
                    {
                        // Not enough xp for leveldown.
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
		
		if( UIStatusBar.Instance != null )
		{
			UIStatusBar.Instance.UpdateExperience();
		}
	}

    /// <summary>
    /// Adds the gold tokens.
    /// </summary>
    /// <param name="tokens">Tokens.</param>
    /// <param name="bShowPopupMessage">If set to <c>true</c> b show popup message. This flag might be used when we know we're gonna pick up a lot of gold tokens, so no need to notify user about every picked up goldtoken</param>
    public void AddGoldTokens(int tokens, bool bShowPopupMessage = true)
    {
        GlobalPlayerData.S.GoldTokens += tokens;
        if (HUD.Instance != null && bShowPopupMessage)
        {
            HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/GOLD_TOKENS") + " x " + tokens, 1f, UIColors.Instance.ItemPickupMessageColor, "Items", "golden_token");
        }
    }

    /// <summary>
    /// Adds the crystals.
    /// </summary>
    /// <param name="tokens">Crystals.</param>
    /// <param name="bShowPopupMessage">If set to <c>true</c> b show popup message.</param>
    public void AddCrystals(int crystals, bool bShowPopupMessage = true)
    {
        // Goes to GlobalPlayerData.S.Crystals, not to HardCurrency, which reads
        // Owner.Account.Crystals.
        GlobalPlayerData.S.Crystals += crystals;
        if (HUD.Instance != null && bShowPopupMessage)
        {
            HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/CRYSTALS") + " x " + crystals, 1f, UIColors.Instance.ItemPickupMessageColor, "Items", "crystal");
        }
    }
	
	/// <summary>
	/// Adds a skill point.
	/// </summary>
	/// <param name="points">Points.</param>
	/// <param name="bPool">If set to <c>true</c> points are not added but pooled to add them later via calling AddPooledSkillPoints method.</param>
    public void AddSkillPoints(int points, bool bPool = true, bool bChangeStatistics = true)
    {
        // add and save
        if (bPool)
        {
            // Pooled points skip analytics and statistics; only direct, positive grants count
            // toward statistics and the leaderboard report.
            PooledSkillPoints += points;
        }
        else
        {
            GlobalPlayerData.S.SkillPoints += points;
            
			// Analytics
			string analyticsEventName = (points >= 0)?"Gained skill points":"Lost skill points";
			string analyticsCount = GlobalPlayerData.S.SkillPoints.ToString();
			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(analyticsEventName, "SP", analyticsCount);
        }

        // report to global leaderboard
        if (points > 0 && !bPool)
        {
            if (bChangeStatistics)
            {
                Owner.PlayerStatistics.CollectedSkillPointsPerDay += points;
                Owner.PlayerStatistics.CurrentPlaythroughSkillsPoints += points;
                Owner.PlayerStatistics.TotalCollectedSkillPoints += points;
            }

            Owner.ReportGameCenterHighscore();
        }

        // make sure that there are no negative values
        if (bPool && this.PooledSkillPoints < 0)
        {
            PooledSkillPoints = 0;
        }
        else if (!bPool && GlobalPlayerData.S.SkillPoints < 0)
        {
            GlobalPlayerData.S.SkillPoints = 0;
        }
    }

    /// <summary>
    /// Adds the pooled skill points.
    /// </summary>
    public void AddPooledSkillPoints()
    {
        // Grants the whole pool directly, then empties it.
        AddSkillPoints(PooledSkillPoints, false, true);
        PooledSkillPoints = 0;
    }

    /// <summary>
    /// Determines whether this instance can afford given price.
    /// </summary>
    /// <returns><c>true</c> if this instance can afford given price; otherwise, <c>false</c>.</returns>
    /// <param name="currencyType">Currency type.</param>
    /// <param name="price">Price.</param>
    public bool CanAffordPrice(Item.CurrencyTypes currencyType, long price)
    {
		// Any currency type other than Ingame and Real can never be afforded.
		return ( (currencyType == Item.CurrencyTypes.Ingame && price <= SoftCurrency) || (currencyType == Item.CurrencyTypes.Real && price <= HardCurrency) );
    }

    /// <summary>
    /// Adds the money.
    /// </summary>
    /// <param name="currencyType">Currency type.</param>
    /// <param name="amount">Amount.</param>
    public void AddMoney(Item.CurrencyTypes currencyType, Int64 amount)
    {
        switch (currencyType)
        {
        case Item.CurrencyTypes.Ingame:
            // "Soft" money
            SoftCurrency += amount;
            
            if( UIStatusBar.Instance != null )
            {
                UIStatusBar.Instance.UpdateSoftCurrency();
            }
			
            break;
        case Item.CurrencyTypes.Real:
            // "Hard" money
            HardCurrency += amount;
            
            if( UIStatusBar.Instance != null )
            {
                UIStatusBar.Instance.UpdateHardCurrency();
            }
			
            break;
        }
    }

    public void ExperimentalSOOMLABalanceOverride()
    {
        // While this is set, SynchronizeIAP returns at once, so no synchronization runs in the
        // middle of this loop. This pass only ever raises a store balance up to the recorded
        // count, never lowers it.
        bDisableIAPSynchronization = true;

        foreach(Soomla.Store.VirtualGood good in GameLauncher.SoomlaStoreAssets.GetGoods())
        {
            int amount = good.GetBalance();
            int containerID = IAPIdentifiers.S.FindIDByValue(good.ItemId);
            IAPContainer container = IAPData.S[containerID];
            if (container == null || !container.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
            {
                continue;
            }
            else
            {
                if (container.Type == IAPContainer.EntityTypes.ITEM)
                {
                    // unique items, recreating the inventory from the bottom up is no bueno
                    Item data = ShopsManager.S.GetAnyShopItem(container.EntityID);
                    if (data == null)
                    {
                        data = ArtifactsDescriptions.S.GetItemByID(container.EntityID);
                    }
                    if (data == null)
                    {
                        continue;
                    }
                    
                    // unique item specific code
                    if (data.Type == Item.Types.SPECIAL)
                    {
                        // override only unique items for now
                        int num = 0;
                        // Unique items are compared against the global map; other containers use
                        // this player's SynchedIAPContainersMap below.
                        if (GlobalPlayerData.S.SynchedIAPContainersMap.TryGetValue(containerID, out num))
                        {
                            if (num > amount)
                            {
                                // override
                                Soomla.Store.VirtualGoodsStorage.SetBalance(good, num);
                            }
                        }
                        
                        continue;
                    }
                    
                    // stackable items (generate as we go)
                    
                }
                // currency IAP, and stackable item IAP (synchronizing default behaviour if necessary)
                int num2 = 0;
                if (SynchedIAPContainersMap.TryGetValue(containerID, out num2))
                {
                    if (num2 > amount)
                    {
                        // override
                        Soomla.Store.VirtualGoodsStorage.SetBalance(good, num2);
                    }
                }
            }
        }

        bDisableIAPSynchronization = false;
    }

    public void SynchronizeIAP()
    {
        if (bDisableIAPSynchronization)
        {
            // no synchronization
            return;
        }

        bool bDirty = false;

        // show popup messages only in story tutorial mode before quest finish directing player to village
        bool bShowPopupMessages = GlobalPlayerData.S.IsTutorialStoryMode() && !IsTutorialOver;
        // Popups stop once the quest that unlocks IAP in story mode is completed.
        if (bShowPopupMessages && IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockIAP))
        {
            bShowPopupMessages = false;
        }

        foreach( Soomla.Store.VirtualGood good in GameLauncher.SoomlaStoreAssets.GetGoods() )
        {
            int amount = good.GetBalance();
            // A zero or empty balance is skipped, so a store that reports nothing triggers no
            // refunds of what was already granted.
            if (amount <= 0)
            {
                // we don't want to override purchased containers, right?
                continue;
            }

            int containerID = IAPIdentifiers.S.FindIDByValue(good.ItemId);
            IAPContainer container = IAPData.S[containerID];
            if (container == null || !container.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
            {
                continue;
            }
            else
            {
                if (container.Type == IAPContainer.EntityTypes.ITEM)
                {
                    // get component item to get list of items from the global inventory
                    // unique items, recreating the inventory from the bottom up is no bueno
                    Item data = ShopsManager.S.GetAnyShopItem(container.EntityID);
                    if (data == null)
                    {
                        data = ArtifactsDescriptions.S.GetItemByID(container.EntityID);
                    }
                    if (data == null)
                    {
                        continue;
                    }

                    // unique item specific code
                    if (data.Type == Item.Types.SPECIAL)
                    {
                        // initialze
                        int num = 0;
                        if (!GlobalPlayerData.S.SynchedIAPContainersMap.TryGetValue(containerID, out num))
                        {
                            num = 0;
                        }

                        // The difference is granted or refunded one unit at a time. For example
                        // recorded 2 and balance 5 gives three purchases, and the count is then
                        // stored as 5.
                        if (num < amount)
                        {
                            // synchronize unique items by addition - there should be no deletion since item is unique
                            for (int i=num; i<amount; ++i)
                            {
                                Owner.ProcessIAPItemPurchase(container, true, true);
                            }

                        }
                        else if (num > amount)
                        {
                            // about overrides in story tuturial mode: 
                            // game might handle them appropriatelly
                            // this code shouldn't be called in story tutorial mode
                            // also: no need to handle overrides here, since it's handled through second synchronization pass
                            for (int i=amount; i<num; ++i)
                            {
                                Owner.ProcessIAPItemRefund(container);
                            }
                        }

                        // Only unique-item counts live in GlobalPlayerData, so only they mark the
                        // data dirty and trigger SaveData at the end.
                        if (num != amount)
                        {
                            // save result
                            GlobalPlayerData.S.RegisterGlobalIAPContainerPurchase(containerID, amount);
                            bDirty = true;
                        }

                        continue;
                    }																														

                    // stackable items (generate as we go)

                }
                // currency IAP, and stackable item IAP (synchronizing default behaviour if necessary)
                bool alreadyExisted = true;
                int num2 = 0;
                if (!SynchedIAPContainersMap.TryGetValue(containerID, out num2))
                {
                    alreadyExisted = false;
                    num2 = 0;
                }

                if (num2 < amount)
                {
                    for (int i=num2; i<amount; ++i)
                    {
                        Owner.ProcessIAPItemPurchase(container, !bShowPopupMessages, !bShowPopupMessages);
                    }
                }
                else if (num2 > amount)
                {
                    for (int i = amount; i < num2; ++i)
                    {
                        Owner.ProcessIAPItemRefund(container);
                    }
                }

                if (num2 != amount)
                {
                    // no dirty flag here, since SynchedIAPContainersMap are not saved
                    if (alreadyExisted)
                    {
                        SynchedIAPContainersMap[containerID] = amount;
                    }
                    else
                    {
                        SynchedIAPContainersMap.Add(containerID, amount);
                    }
                }
            }
        }

        // synchronize purchases made for virtual currency in the global player's GlobalModeData
        {
            GlobalModeData data = GlobalPlayerData.S.GetModeData(GlobalPlayerData.S.CurrentGameMode);
            if (data != null)
            {
                foreach(KeyValuePair<int/*containerID*/,int/*amount*/> kvp in data.PurchasedForVirtualCurrencyContainersMap)
                {
                    IAPContainer container = IAPData.S[kvp.Key];
                    if (container == null || !container.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
                    {
                        continue;
                    }
                    else
                    {
                        bool alreadyExisted = true;
                        int num2 = 0;
                        if (!SynchedIAPContainersMap.TryGetValue(kvp.Key, out num2))
                        {
                            alreadyExisted = false;
                            num2 = 0;
                        }

                        // Virtual-currency purchases are only ever added in this pass, never
                        // refunded.
                        if (num2 < kvp.Value)
                        {
                            for (int i=num2; i<kvp.Value; ++i)
                            {
                                Owner.ProcessIAPItemPurchase(container, !bShowPopupMessages, !bShowPopupMessages, true, true);
                            }

                            // no dirty flag here, since SynchedIAPContainersMap are not saved
                            if (alreadyExisted)
                            {
                                SynchedIAPContainersMap[kvp.Key] = kvp.Value;
                            }
                            else
                            {
                                SynchedIAPContainersMap.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }
        }

        Owner.ShowAgregatedIAPPopupMessages();

        // save
        if (bDirty)
        {
            GlobalPlayerData.S.SaveData();
        }
    }

    public void RegisterIAPContainerPurchasedForVirtualCurrency(IAPContainer container)
    {
        // register the container for synchronization routine
        if (SynchedIAPContainersMap.ContainsKey(container.ID))
        {
            // Raises the synced count so the virtual-currency pass in SynchronizeIAP treats this
            // unit as already granted instead of granting it again.
            SynchedIAPContainersMap[container.ID] += 1;
        }
        else
        {
            SynchedIAPContainersMap.Add(container.ID, 1);
        }
    }

    private Dictionary<int,int> SynchedIAPContainersMap = new Dictionary<int,int>();

    private Dictionary<int,float> ItemCooldownsMap = new Dictionary<int,float>();

	private Dictionary<int,int> CompletedChallengeTasksMap = new Dictionary<int,int>();

	private Dictionary<int,int> KnownBookPartsMap = new Dictionary<int,int>();

	public HashSet<int> CompletedQuestTaskIDs = new HashSet<int>();
    private HashSet<int> InstalledExtensionIDs = new HashSet<int>();
    private HashSet<int> AssembledBlueprintsIDs = new HashSet<int>();
    private HashSet<int> LearnedRecipesIDs = new HashSet<int>();
    private HashSet<int> FoundSecretRecipesIDs = new HashSet<int>();

    private HashSet<int> ViewedItemIDs = new HashSet<int>();
    private HashSet<int> ViewedRecipeIDs = new HashSet<int>();
    private HashSet<int> ReportedAvailableRecipesIDs = new HashSet<int>();
    private HashSet<int> ReportedSpecialOffersIDs = new HashSet<int>();
    private HashSet<int> UnlockedTutorialRecipeIDs = new HashSet<int>();
    public HashSet<string> VisitedMapObjectNames = new HashSet<string>();

	public HashSet<int> FavouriteRecipeIDs = new HashSet<int>();

    // Stuff that carries over to the next playthrough
    public HashSet<int> PurchasedBonusesHash = new HashSet<int>();

    /// <summary>
    /// Amount of items spawned today, by item identifier.
    /// </summary>
    public Dictionary<int, int> DailyItemsSpawns = new Dictionary<int, int>();

    /// <summary>
    /// Amount of items spawned overall, by item identifier.
    /// </summary>
    public Dictionary<int, int> OverallItemsSpawns = new Dictionary<int, int>();

    private byte version = 23;

    /// <summary>
    /// Removes expired item cooldowns.
    /// </summary>
    public void UpdateCooldowns()
    {
        // Keys are collected first because a Dictionary cannot be changed while it is enumerated.
        tempIDsList.Clear();
        foreach (KeyValuePair<int, float> kvp in ItemCooldownsMap)
        {
            if (Time.time >= kvp.Value)
            {
                tempIDsList.Add(kvp.Key);
            }
        }
        for (int i = 0; i < tempIDsList.size; ++i)
        {
            ItemCooldownsMap.Remove(tempIDsList[i]);
        }
    }

    /// <summary>
    /// Starts the item cooldown.
    /// </summary>
    /// <param name="itemID">Item ID.</param>
    /// <param name="cooldownTime">Cooldown time.</param>
    public void StartItemCooldown(int itemID, float cooldownTime)
    {
        if (ItemCooldownsMap.ContainsKey(itemID))
        {
            // End times are absolute Time.time values; starting again replaces any running
            // cooldown.
            ItemCooldownsMap[itemID] = Time.time + cooldownTime;
        }
        else
        {
            ItemCooldownsMap.Add(itemID, Time.time + cooldownTime);
        }
    }

    /// <summary>
    /// Gets the item cooldown end time.
    /// </summary>
    /// <returns>The end time, or -1 if item has no active cooldown.</returns>
    public float GetItemCooldownEndTime(int itemID)
    {
        float endTime = -1f;
        // An expired entry still in the map also returns -1, so callers need not run
        // UpdateCooldowns first.
        if (ItemCooldownsMap.TryGetValue(itemID, out endTime) && endTime > Time.time)
        {
            return endTime;
        }
        return -1f;
    }

    public bool IsChallengeTaskCompleted(int challengeTaskID)
    {
        return CompletedChallengeTasksMap.ContainsKey(challengeTaskID);
    }

    public bool IsQuestTaskCompleted(int questTaskID)
    {
        return CompletedQuestTaskIDs.Contains(questTaskID);
    }

    /// <summary>
    /// Gets the last known book part.
    /// </summary>
    /// <returns>The last known book part, or -1 if none is known.</returns>
    public int GetLastKnownBookPart(int itemID)
    {
        int part = -1;
        return KnownBookPartsMap.TryGetValue(itemID, out part) ? part : -1;
    }

    /// <summary>
    /// Gets the next known book part.
    /// </summary>
    public int GetNextKnownBookPart(int itemID)
    {
        int lastPart = GetLastKnownBookPart(itemID);
        // -1 (nothing known) gives part 0; otherwise the next part, so a last part of 2 gives 3.
        return lastPart == -1 ? 0 : lastPart + 1;
    }

    /// <summary>
    /// Determines whether quest is taken and active on the loaded location.
    /// </summary>
    public bool IsQuestActive(int questTaskID)
    {
        foreach (QuestTaskData task in GameClient.player.tasksManager.QuestTasks)
        {
            // Only a quest taken on the location now loaded counts.
            if (task.ID == questTaskID && task.IsTaken && task.State == BaseTaskData.States.ACTIVE && task.TakenLocationID == GameClient.player.LoadedLocationID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether quest is taken or completed.
    /// </summary>
    public bool IsQuestTakenOrCompleted(int questTaskID)
    {
        // A recorded completion counts on any location; tasks found in the quest list must belong
        // to the loaded location.
        if (IsQuestTaskCompleted(questTaskID))
        {
            return true;
        }

        foreach (QuestTaskData task in GameClient.player.tasksManager.QuestTasks)
        {
            if (task.ID == questTaskID)
            {
                if ((task.IsTaken && task.State == BaseTaskData.States.ACTIVE) || task.State == BaseTaskData.States.COMPLETED)
                {
                    if (task.TakenLocationID == GameClient.player.LoadedLocationID)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether the final primary quest was completed.
    /// </summary>
    public bool IsQuestLineCompleted()
    {
        foreach (int questID in CompletedQuestTaskIDs)
        {
            QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(questID);
            if (desc != null && desc.IsFinalPrimaryQuest)
            {
                return true;
            }
        }
        return false;
    }

    public void RegisterCompletedChallengeTask(int challengeTaskID)
    {
        if (CompletedChallengeTasksMap.ContainsKey(challengeTaskID))
        {
            CompletedChallengeTasksMap[challengeTaskID] += 1;
        }
        else
        {
            CompletedChallengeTasksMap.Add(challengeTaskID, 1);
        }
    }

    /// <summary>
    /// Registers the completed quest task. Skipped tutorial quests that follow are completed as well.
    /// </summary>
    public void RegisterCompletedQuestTask(int questTaskID, bool bTutorialQuest)
    {
        // Repeated completions are ignored, so the unlock and tutorial checks below run once per
        // quest.
        if (IsQuestTaskCompleted(questTaskID))
        {
            return;
        }

        CompletedQuestTaskIDs.Add(questTaskID);

        if (bTutorialQuest)
        {
            QuestTaskDescriptor nextDesc = QuestTasksSettings.S.GetNextTutorialQuestDescriptor(GlobalPlayerData.S.CurrentGameMode, questTaskID);
            // Only the immediately following tutorial quest is auto-completed when it is skipped,
            // one step only, and never in TUTORIAL mode.
            if (nextDesc != null && nextDesc.IsSkipped && GlobalPlayerData.S.CurrentGameMode != GameModes.TUTORIAL)
            {
                CompletedQuestTaskIDs.Add(nextDesc.QuestTaskID);

                switch (nextDesc.UnlockedActionType)
                {
                case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
                    if (!IsInventoryAvailable)
                    {
                        IsInventoryAvailable = true;
                        if (HUD.Instance != null)
                        {
                            HUD.Instance.OnFunctionalityUnlock(nextDesc.UnlockedActionType);
                            HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Tutorial/InventoryBecameAvailableMessage"), 3f, UIColors.Instance.AvailableRecipeReportColor);
                        }
                    }
                    break;
                case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
                    if (!IsWeaponThrowingAvailable)
                    {
                        IsWeaponThrowingAvailable = true;
                        if (HUD.Instance != null)
                        {
                            HUD.Instance.OnFunctionalityUnlock(nextDesc.UnlockedActionType);
                            HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Tutorial/ThrowableWeaponsBecameAvailableMessage"), 3f, UIColors.Instance.AvailableRecipeReportColor);
                        }
                    }
                    break;
                }
            }

            QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(questTaskID);
            GameModes mode = GlobalPlayerData.S.CurrentGameMode;
            // CompletedTutorialQuestsCount is not changed here. The tutorial ends when that count
            // reaches the mode's total, or on the final tutorial quest when the mode is not
            // TUTORIAL or that quest is skipped.
            if (CompletedTutorialQuestsCount >= QuestTasksSettings.S.GetTutorialQuestsCount(mode) ||
                (desc != null && desc.IsFinalTutorialQuest && (mode != GameModes.TUTORIAL || desc.IsSkipped)))
            {
                IsTutorialOver = true;
                if (GlobalPlayerData.S.IsTutorialStoryMode())
                {
                    UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("Story completed tutorial", (Dictionary<string, object>)null);
                }
            }
        }
    }

    public void ClearCompletedChallengeTasksMap()
    {
        CompletedChallengeTasksMap.Clear();
    }

    public void SetLastKnownBookPart(int itemID, int part)
    {
        if (!KnownBookPartsMap.ContainsKey(itemID))
        {
            KnownBookPartsMap.Add(itemID, part);
        }
        else
        {
            KnownBookPartsMap[itemID] = part;
        }
    }

    public void ClearCompletedQuestTaskIDs()
    {
        CompletedQuestTaskIDs.Clear();
    }

    /// <summary>
    /// Gets the completed quest tasks count.
    /// </summary>
    /// <param name="bPrimary">Count primary quests if set to <c>true</c>, secondary otherwise.</param>
    public int GetCompletedQuestTasksCount(bool bPrimary)
    {
        int count = 0;
        GameModes mode = GlobalPlayerData.S.CurrentGameMode;
        foreach (int questID in CompletedQuestTaskIDs)
        {
            QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(questID);
            if (desc == null)
            {
                continue;
            }
            // Same filters as GetRegisteredQuestTasks, so the completed and registered counts are
            // comparable; a change belongs in both.
            if (desc.IsSkipped && mode != GameModes.TUTORIAL)
            {
                continue;
            }
            if (desc.IsPrimaryQuest != bPrimary)
            {
                continue;
            }
            if (mode == GameModes.STORY && desc.IsTutorialQuest)
            {
                continue;
            }
            ++count;
        }
        return count;
    }

    /// <summary>
    /// Gets the amount of quest tasks registered for the current map.
    /// </summary>
    /// <param name="bPrimary">Count primary quests if set to <c>true</c>, secondary otherwise.</param>
    public int GetRegisteredQuestTasks(bool bPrimary)
    {
        if (GlobalPlayerData.S.IsSurvivalMode())
        {
            return 0;
        }

        int count = 0;
        GameModes mode = GlobalPlayerData.S.CurrentGameMode;
        List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
        if (descriptors != null)
        {
            for (int i = 0; i < descriptors.Count; ++i)
            {
                QuestTaskDescriptor desc = descriptors[i];
                if (desc.IsSkipped && mode != GameModes.TUTORIAL)
                {
                    continue;
                }
                if (desc.IsPrimaryQuest != bPrimary)
                {
                    continue;
                }
                if (mode == GameModes.STORY && desc.IsTutorialQuest)
                {
                    continue;
                }
                ++count;
            }
        }
        return count;
    }

    public int GetCompletedChallengeTasksCount()
    {
        int count = 0;
        foreach (KeyValuePair<int, int> kvp in CompletedChallengeTasksMap)
        {
            // Repeated completions of one challenge task are all counted.
            count += kvp.Value;
        }
        return count;
    }

    public bool IsExtensionInstalled(int extensionID)
    {
        return InstalledExtensionIDs.Contains(extensionID);
    }

    public void RegisterInstalledExtension(int extensionID)
    {
        InstalledExtensionIDs.Add(extensionID);
    }

    #region LOG

    /// <summary>
    /// Player's log entries list.
    /// </summary>
    public BetterList<LogEntry> LogEntriesList = new BetterList<LogEntry>();

    public void MarkLogEntryAsViewed(LogEntry entry)
    {
        entry.IsNew = false;
        // Call only for entries still marked new; the counter is decremented whatever IsNew was.
        NewLogEntriesCount--;

        if (OnLogChange != null)
        {
            OnLogChange(false);
        }
    }

    #endregion

    private BetterList<int> tempIDsList = new BetterList<int>();
    private BetterList<Item> tempItemsList = new BetterList<Item>();

    #region PUBLIC_METHODS

    /// <summary>
    /// Determines whether recipe is being favourite.
    /// </summary>
    /// <returns><c>true</c> if this instance is recipe being favourite the specified recipeID; otherwise, <c>false</c>.</returns>
    public bool IsRecipeBeingFavourite(int recipeID)
    {
        return FavouriteRecipeIDs.Contains(recipeID);
    }

    /// <summary>
    /// Changes the state of the recipe.
    /// </summary>
    /// <param name="recipeID">Recipe ID.</param>
    /// <param name="bFavourite">Is recipe selected as favourite state or a regular one.</param>
    public void ChangeRecipeState(int recipeID, bool bFavourite)
    {
        if (bFavourite && !FavouriteRecipeIDs.Contains(recipeID))
        {
            FavouriteRecipeIDs.Add(recipeID);
        }
        else if (!bFavourite && FavouriteRecipeIDs.Contains(recipeID))
        {
            FavouriteRecipeIDs.Remove(recipeID);
        }
    }

    /// <summary>
    /// Gets the amount of assembled blueprints.
    /// </summary>
    /// <returns>The amount of assembled blueprints.</returns>
    public int GetAssembledBlueprintsCount()
    {
        return AssembledBlueprintsIDs.Count;
    }

    /// <summary>
    /// Determines whether blueprint is assembled.
    /// </summary>
    /// <returns><c>true</c> if this instance is blueprint assembled the specified blueprintID; otherwise, <c>false</c>.</returns>
    public bool IsBlueprintAssembled(int blueprintID)
    {
        return AssembledBlueprintsIDs.Contains(blueprintID);
    }

    /// <summary>
    /// Assembles the blueprint.
    /// </summary>
    /// <returns><c>true</c>, if blueprint was assembled, <c>false</c> otherwise.</returns>
    /// <param name="blueprintID">Blueprint ID.</param>
    public bool AssembleBlueprint(int blueprintID)
    {
        // Returns false only for a blueprint already assembled; it returns true even when the
        // resulting item or recipe cannot be found. Components are taken before the blueprint is
        // marked.
        if (AssembledBlueprintsIDs.Contains(blueprintID))
        {
            return false;
        }

        // delete components
        BlueprintData bpData = BlueprintsManager.S[blueprintID];
        foreach (KeyValuePair<int, int> kvp in bpData.RequiredComponentsMap)
        {
            int amount = kvp.Value;
            GameClient.player.TakePlayerItems(kvp.Key, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref amount);
        }

        // new item
        AssembledBlueprintsIDs.Add(blueprintID);

        switch (bpData.EntityType)
        {
        case BlueprintData.EntityTypes.ITEM:
        {
            Item itm = ShopsManager.S.GetAnyShopItem(bpData.EntityID);
            if (itm == null)
            {
                itm = ArtifactsDescriptions.S.GetItemByID(bpData.EntityID);
            }
            if (itm != null)
            {
                itm = itm.Clone();
                itm.Amount = 1;
                Owner.Inventory.AddItem(itm, true);

                if (HUD.Instance != null)
                {
                    HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, itm.Title, 1f, UIColors.Instance.ItemPickupMessageColor, "Items", itm.IconName);
                }

                if (itm.Type == Item.Types.BOOK)
                {
                    BookItem b = (BookItem)itm;
                    if (b.IsForced)
                    {
                        UI.ShowItemInformationWindow(itm);
                    }
                    else if (HUD.Instance != null)
                    {
                        HUD.Instance.RegisterItemMessage(itm);
                    }
                }
                else if (itm.Type == Item.Types.ARTIFACT)
                {
                    if (HUD.Instance != null)
                    {
                        HUD.Instance.RegisterItemMessage(itm);
                    }
                }
            }
        }
            break;
        case BlueprintData.EntityTypes.RECIPE:
        {
            if (GameClient.player.PlayerData.LearnRecipe(bpData.EntityID))
            {
                RecipeData recData = RecipesManager.S[bpData.EntityID];
                if (recData != null)
                {
                    Item itm = ShopsManager.S.GetAnyShopItem(recData.ResultingItemID);
                    if (itm == null)
                    {
                        itm = ArtifactsDescriptions.S.GetItemByID(recData.ResultingItemID);
                    }

                    string key = String.Concat("Recipes/", ItemIdentifiers.S.GetValue(itm.ID));                    
                    string recName = Locale.Instance.ContainsKey(key) ? Locale.Instance.Get(key) : itm.Title;
                    string message = string.Format(Locale.Instance.Get("UI/LearnedRecipeReport"), recName);
                    
                    HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.LEARNED_RECIPE, message, 3, UIColors.Instance.AvailableRecipeReportColor);
                }
                else
                {
                    Debug.LogError("Blueprint " + BlueprintIdentifiers.S.GetValue(blueprintID) + " has recipe id: " + bpData.EntityID + ", which is unknown!");
                }
            }
        }
            break;
        }

        return true;
    }

    /// <summary>
    /// Determines whether recipe is learned.
    /// </summary>
    /// <returns><c>true</c> if this instance is recipe learned the specified recipeID; otherwise, <c>false</c>.</returns>
    public bool IsRecipeLearned(int recipeID)
    {
        return LearnedRecipesIDs.Contains(recipeID);
    }

    /// <summary>
    /// Learns recipe specified by recipeID. Notifies quests, that recipe was learned.
    /// </summary>
    /// <returns><c>true</c>, if recipe was learned, <c>false</c> otherwise.</returns>
    /// <param name="recipeID">Recipe ID.</param>
    public bool LearnRecipe(int recipeID)
    {
        if (LearnedRecipesIDs.Contains(recipeID))
        {
            return false;
        }

        RecipeData recipeData = RecipesManager.S[recipeID];
        if (recipeData == null)
        {
            return false;
        }

        if (!recipeData.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
        {
            return false;
        }

        bool bStandalone = true;
        // bStandalone is fixed at true, so MOBILE_ONLY recipes are always rejected and
        // STANDALONE_ONLY ones accepted. && binds tighter than ||, so each platform test pairs
        // with its own flag.
        if (recipeData.PlatformType == PlatformTypes.DISABLED ||
            recipeData.PlatformType == PlatformTypes.MOBILE_ONLY && bStandalone ||
            recipeData.PlatformType == PlatformTypes.STANDALONE_ONLY && !bStandalone)
        {
            return false;
        }

        LearnedRecipesIDs.Add(recipeID);

        // adjust achievements
        Owner.tasksManager.OnPlayerLearnedRecipe(recipeID);

        return true;
    }
    /// <summary>
    /// Forgets the recipe. No achievements or quest notifications involved.
    /// </summary>
    /// <param name="recipeID">Recipe I.</param>
    public void ForgetRecipe(int recipeID)
    {
        LearnedRecipesIDs.Remove(recipeID);
    }

    /// <summary>
    /// Determines whether recipe is unlocked until tutorial is over.
    /// </summary>
    /// <returns><c>true</c> if this instance is recipe unlocked in tutorial the specified recipeID; otherwise, <c>false</c>.</returns>
    public bool IsRecipeUnlockedInTutorial(int recipeID)
    {
        return UnlockedTutorialRecipeIDs.Contains(recipeID);
    }

    /// <summary>
    /// Registers the recipe unlocked during tutorial. It won't be erased from LearnedRecipeIDs list in ClearRecipes method.
    /// </summary>
    /// <param name="recipeID">Recipe I.</param>
    public void RegisterUnlockedRecipeInTutorial(int recipeID)
    {
        if (!UnlockedTutorialRecipeIDs.Contains(recipeID))
        {
            UnlockedTutorialRecipeIDs.Add(recipeID);
        }
    }

    /// <summary>
    /// Gets the learned recipes count.
    /// </summary>
    /// <returns>The learned recipes count.</returns>
    public int GetLearnedRecipesCount()
    {
        int retVal = 0;
        HashSet<int> recipeIDsUnlockedWithGameSettings = GameSettings.S.GetUnlockedRecipeIDsSet();
        foreach (int recID in LearnedRecipesIDs)
        {
            RecipeData rd = RecipesManager.S[recID];
            if (rd != null && !rd.IsBonusRecipe)
            {
                // Recipes unlocked automatically through GameSettings are left out unless they are
                // available by default; bonus recipes and IDs without RecipeData are never
                // counted.
                if (!rd.IsAvailableByDefault && recipeIDsUnlockedWithGameSettings != null && recipeIDsUnlockedWithGameSettings.Contains(recID))
                {
                    // do not count automatically unlockable recipes
                    continue;
                }

                retVal += 1;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Registers the found secret recipe with it resulting unknown item identifier.
    /// </summary>
    /// <param name="unknownItemID">Unknown item I.</param>
    /// <param name="recipeID">Recipe I.</param>
    public void RegisterFoundSecretRecipe(int recipeID)
    {
        if (!FoundSecretRecipesIDs.Contains(recipeID))
        {
            FoundSecretRecipesIDs.Add(recipeID);
        }
    }

    /// <summary>
    /// Determines whether item is new.
    /// </summary>
    /// <returns><c>true</c> if this instance is item new the specified itemID; otherwise, <c>false</c>.</returns>
    public bool IsItemNew(int itemID)
    {
        return !ViewedItemIDs.Contains(itemID);
    }

    /// <summary>
    /// Marks the item as viewed.
    /// </summary>
    /// <param name="itemID">Item I.</param>
    public void MarkItemAsViewed(int itemID)
    {
        ViewedItemIDs.Add(itemID);
    }

    /// <summary>
    /// Determines whether recipe is new.
    /// </summary>
    /// <returns><c>true</c> if this instance is recipe new the specified recipeID; otherwise, <c>false</c>.</returns>
    public bool IsRecipeNew(int recipeID)
    {
        return !ViewedRecipeIDs.Contains(recipeID);
    }

    /// <summary>
    /// Marks the recipe as viewed.
    /// </summary>
    /// <param name="recipeID">Recipe I.</param>
    public void MarkRecipeAsViewed(int recipeID)
    {
        ViewedRecipeIDs.Add(recipeID);
    }

    /// <summary>
    /// Wases the available recipe reported.
    /// </summary>
    /// <returns><c>true</c> if this instance is available recipe reported the specified recipeID; otherwise, <c>false</c>.</returns>
    public bool WasAvailableRecipeReported(int recipeID)
    {
        return ReportedAvailableRecipesIDs.Contains(recipeID);
    }

    /// <summary>
    /// Registers the available recipe display on HUD short cut.
    /// </summary>
    /// <param name="recipeID">Recipe I.</param>
    public void RegisterAvailableRecipeReport(int recipeID)
    {
        ReportedAvailableRecipesIDs.Add(recipeID);
    }

    /// <summary>
    /// Removes the available recipe report.
    /// </summary>
    /// <param name="recipeID">Recipe I.</param>
    public void RemoveAvailableRecipeReport(int recipeID)
    {
        ReportedAvailableRecipesIDs.Remove(recipeID);
    }

    /// <summary>
    /// Determines whether special offer was reported.
    /// </summary>
    /// <returns><c>true</c> if this instance is special offer reported the specified offerID; otherwise, <c>false</c>.</returns>
    public bool WasSpecialOfferReported(int offerID)
    {
        return ReportedSpecialOffersIDs.Contains(offerID);
    }

    /// <summary>
    /// Registers the special offer report.
    /// </summary>
    /// <param name="offerID">Offer I.</param>
    public void RegisterSpecialOfferReport(int offerID)
    {
        ReportedSpecialOffersIDs.Add(offerID);
    }

    /// <summary>
    /// Registers the log entry.
    /// </summary>
    /// <param name="messageType">Message type.</param>
    /// <param name="entryType">Entry type.</param>
    /// <param name="localizationKey">Localization key.</param>
    public void RegisterLogEntry(Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, string localizationKey)
    {
        addLogEntry(new LogEntry(messageType, entryType, localizationKey));
    }

    /// <summary>
    /// Registers the log entry.
    /// </summary>
    /// <param name="messageType">Message type.</param>
    /// <param name="entryType">Entry type.</param>
    /// <param name="id">Message I.</param>
    public void RegisterLogEntry(Helper.MessageTypes messageType, LogEntry.EntryTypes entryType, int id)
    {
        addLogEntry(new LogEntry(messageType, entryType, id));
    }

    /// <summary>
    /// Adds the log entry.
    /// </summary>
    /// <param name="entry">Entry.</param>
    private void addLogEntry(LogEntry entry)
    {
        // Newest entries go first. Past the limit the oldest is dropped, and the unread counter
        // falls with it if it was still new; with a limit of 50, the 51st entry pushes out the
        // last one.
        LogEntriesList.Insert(0, entry);
        NewLogEntriesCount++;

        if (LogEntriesList.size > GameSettings.S.LogEntriesLimit)
        {
            if (LogEntriesList[LogEntriesList.size - 1].IsNew)
            {
                NewLogEntriesCount--;
            }
            LogEntriesList.RemoveAt(LogEntriesList.size - 1);
        }

        if (OnLogChange != null)
        {
            OnLogChange(true);
        }
    }

    /// <summary>
    /// Gets the next placeholde trigger unique identifier.
    /// </summary>
    /// <returns>The next placeholde trigger unique identifier.</returns>
    public long GetNextPlaceholdeTriggerUniqueIdentifier()
    {
        // Returns the value before the increment, so the first identifier after Reset is 0.
        ++NextPlaceholdeTriggerUniqueID;
        return NextPlaceholdeTriggerUniqueID - 1;
    }

    /// <summary>
    /// Declares how many plasma points player will actually get from picking up "PlasmadonNuclear" item
    /// </summary>
    /// <returns></returns>
    ///
    public int HowManyPlasmaPointsWillBeActuallyAdded(int initialAmount)
    {
        // Preview of AddPlasm: it runs the same loop on copies and changes neither CurrentPlasm
        // nor CurPlasmPicks. Both loops must stay identical, or the preview stops matching what is
        // actually added.
        if (initialAmount <= 0 || CurrentPlasm >= MaxPlasm)
        {
            return 0;
        }

        int oldPlasmaAmount = CurrentPlasm;
        int newPlasmaAmount = CurrentPlasm;
        int plasmPicks = CurPlasmPicks;

        while (initialAmount > 0)
        {
            // do not scale first nine plasma pickups - make them always dynamically scalable... or simply -- do not touch
            if (newPlasmaAmount > 999)
            {
                // no plasma pickup multiplier up to ten
                // first number: 150
                newPlasmaAmount += Mathf.FloorToInt(1000 * Mathf.Pow(PlasmMultiplier, plasmPicks));
            }
            else
            {
                newPlasmaAmount = 1000;
            }

            if (newPlasmaAmount >= MaxPlasm)
            {
                // set and break
                newPlasmaAmount = MaxPlasm;
                break;
            }
            else
            {
                // keep going
                newPlasmaAmount = Mathf.Min(newPlasmaAmount, MaxPlasm);
                --initialAmount;
                ++plasmPicks;
            }
        }

        // return the difference
        return newPlasmaAmount - oldPlasmaAmount;
    }
    
    /// <summary>
    /// Adds the given amount of plasm picks, each new pick could add additional plasm
    /// according to <see cref="GameSettings.DefaultPlasmMultiplier">global plasm multiplier</see>
    /// </summary>
    /// <param name="amount"></param>
    public void AddPlasm(int amount)
    {
        // Any pickup below 1000 plasma jumps straight to 1000; from there each pickup adds
        // floor(1000 * PlasmMultiplier ^ CurPlasmPicks). With PlasmMultiplier 1.1 and starting at
        // 0, the first pickup gives 1000 and the second adds 1100, for 2100. CurPlasmPicks counts
        // every pickup that stays under MaxPlasm, including the jump to 1000; reaching the cap
        // ends the loop without counting it.
        if (amount <= 0 || CurrentPlasm >= MaxPlasm)
        {
            return;
        }

        int oldPlasmaAmount = CurrentPlasm;

        while (amount > 0)
        {
            // do not scale first nine plasma pickups - make them always dynamically scalable... or simply -- do not touch
            if (CurrentPlasm > 999)
            {
                // no plasma pickup multiplier up to ten
                // first number: 150
                CurrentPlasm += Mathf.FloorToInt(1000 * Mathf.Pow(PlasmMultiplier, CurPlasmPicks));
            }
            else
            {
                CurrentPlasm = 1000;
            }

            if (CurrentPlasm >= MaxPlasm)
            {
                // set and break
                CurrentPlasm = MaxPlasm;
                break;
            }
            else
            {
                // keep going
                CurrentPlasm = Mathf.Min(CurrentPlasm, MaxPlasm);
                --amount;
                ++CurPlasmPicks;
            }
        }

        if (HUD.Instance != null)
        {
            HUD.Instance.OnPlasmaAmountChange(CurrentPlasm);
            HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/PlasmaPickupMessage").Replace("{x}", (CurrentPlasm - oldPlasmaAmount).ToString()), 10, UIColors.Instance.PlasmaPickupMessageColor);
        }

        Owner.tasksManager.onPlasmPickup(CurrentPlasm - oldPlasmaAmount);
    }

    /// <summary>
    /// Calculates how much plasm player loses after death
    /// </summary>
    /// <returns></returns>
    public void ReducePlasmaAfterDeath()
    {
        // Integer percentage. Multiplying before dividing keeps small values from truncating to 0;
        // for example 2100 plasma with a penalty of 40 keeps 840.
        CurrentPlasm = CurrentPlasm * GameSettings.S.PlasmaDeathPenalty / 100;
    }

    /// <summary>
    /// Kepts the count of player deaths on every map. Used to show player statistics/death history.
    /// </summary>
    /// <value>The deaths.</value>
    public Dictionary<int, List<DeathDescription>> Deaths = new Dictionary<int, List<DeathDescription>>();

    /// <summary>
    /// Available NPC quests maps for the second story.
    /// </summary>
    public Dictionary<int, int> STORY2AvailableNPCQuestsMaps = new Dictionary<int, int>();

    /// <summary>
    /// Adds the death to array
    /// </summary>
    /// <param name="deathMapID"></param>
    /// <return>count of all deaths on this map</return>
    /// <param name="deathReason"></param>
    
    public void AddDeath(int locID, DeathDescription desc)
    {
        List<DeathDescription> list;
        if (Deaths.TryGetValue(locID, out list))
        {
            list.Add(desc);
        }
        else
        {
            list = new List<DeathDescription>();
            list.Add(desc);
            Deaths.Add(locID, list);
        }
    }
    #endregion

    /// <summary>
    /// Reset data before new game
    /// </summary>
    public void Reset()
    {
        // Reset keeps what carries over between playthroughs: viewed items and recipes, assembled
        // blueprints, tutorial-unlocked recipes, book parts, challenge completions, visited map
        // objects, deaths, purchased bonuses and non-bonus learned recipes.
        myDebuffsController.ClearDebuffs(false);

        DamageModificators.Clear();
        _currentCamp.Clear();

        stChange = null;

        _StrengthMultiplier = 1f;
        _StaminaMultiplier = 1f;
        _VitalityMultiplier = 1f;
        _OverallResistance = 1f;

        _SlowdownMultiplier = 1f;

        _SilencerMult = 1f;
        _InvisibleMult = 1f;

        _FogMultiplier = 1f;
        _DrunkMultiplier = 1f;
        _AccuracyMultiplier = 1f;
        _RecoilMultiplier = 1f;

        _MaxHPModificator = 0f;

        _isParalyzed = 0;
        _isAroundCamp = 0;
        _isKnockedDown = 0;
        _DisableDetector = 0;
        _NoShooting = 0;
        _DisableRadar = 0;
        _DisableIndicator = 0;

        IsFirstGameStart = true;

        AreQuestTasksAllowed = false; // this includes tutorial quests

        ReportLevelUp = false;
        ReportDaySurvival = false;
        IsDarkNight = false;

        // MaxHP here still uses the MaxHealth from before the reset a few lines below; only the
        // modificator has already been zeroed.
        SavedHitPoints = MaxHP;
        ObserverModeEndTime = -1f;
        RainEffectStarTime = -1f;
        RainEffectEndTime = -1f;

        MaxHealth = 100;
        Armor = 0;

        Satiation = 100;
        Morale = 100;

        Strength = DefaultStrength;
        Stamina = 10;
        Vitality = 10;

        RadiationLevel = 0;
        NextPlaceholdeTriggerUniqueID = 0;

        WeaponIndex = 0;
        WeaponIndexBeforeObserverMode = -1;
        SelectedThrowableItemID = -1;
        SelectedQuestID = -1;

        NewLogEntriesCount = 0;

        DefaultBackpackID = -1;
		
		MovementBlocksCount = 0;
		ActivatedArtifactsCount = 0;
        PooledSkillPoints = 0;

		Day = 1;

        NextSleepTime = 0;
        NextAdTime = 0;

        CurrentPlasm = 0;
        MaxPlasm = 1000000;
        PlasmMultiplier = 1.1f;
        CurPlasmPicks = 0;

        bAnomalyDetectorResistsInterference = false;

        InstalledExtensionIDs.Clear();
        FoundSecretRecipesIDs.Clear();

        ReportedAvailableRecipesIDs.Clear();
        ReportedSpecialOffersIDs.Clear();

        ItemCooldownsMap.Clear();

        SynchedIAPContainersMap.Clear();

        // Bonus recipes and IDs without RecipeData are removed after enumeration, since a HashSet
        // cannot change while it is enumerated.
        List<int> idsToRemove = new List<int>();
        // clear bonus recipes
        foreach (int id in LearnedRecipesIDs)
        {
            RecipeData data = RecipesManager.S[id];
            if (data == null || data.IsBonusRecipe)
            {
                idsToRemove.Add(id);
            }
        }
        for (int i = 0; i < idsToRemove.Count; ++i)
        {
            LearnedRecipesIDs.Remove(idsToRemove[i]);
        }
        idsToRemove.Clear();

        foreach (int id in FavouriteRecipeIDs)
        {
            RecipeData data = RecipesManager.S[id];
            if (data == null || data.IsBonusRecipe)
            {
                idsToRemove.Add(id);
            }

        }
        for (int i = 0; i < idsToRemove.Count; ++i)
        {
            FavouriteRecipeIDs.Remove(idsToRemove[i]);
        }

        // clear quest tasks
        List<QuestTaskDescriptor> secondPlaythroughTasks = new List<QuestTaskDescriptor>();
        int maxAllowedIdentifier = GameSettings.S.SecondPlaythroughMaxPrimaryQuestIdentifier;
        // Completed quests reachable from the configured primary quest through its requirements
        // are collected before the set is cleared, then put back; all other completions are
        // forgotten.
        getSecondPlaythroughCompletedQuestTasks(maxAllowedIdentifier, ref secondPlaythroughTasks);
        CompletedQuestTaskIDs.Clear();
        for (int i = 0; i < secondPlaythroughTasks.Count; ++i)
        {
            QuestTaskDescriptor desc = secondPlaythroughTasks[i];
            CompletedQuestTaskIDs.Add(desc.QuestTaskID);
        }

        LogEntriesList.Clear();

        ItemRewards = null;

        // Removes only the current location's entry.
        HasSavedData = false;

        HasSavedPosition = false;
        SavedPosition = Vector3.zero;
        SavedRotation = Vector3.zero;

        HasSavedListSpawnersSeed = false;
    }
    
    /// <summary>
    /// Retrieves the completed quest tasks in the given sequence via provided identifiers chain
    /// </summary>
    /// <param name="questTaskID"></param>
    /// <param name="tasksList"></param>
    void getSecondPlaythroughCompletedQuestTasks(int questTaskID, ref List<QuestTaskDescriptor> tasksList)
    {
        // Walks the requirement chain depth first, and -1 ends a branch. Every reached ID needs a
        // descriptor and the requirements must not form a loop, or the recursion fails or never
        // ends. Shared requirements are visited more than once and can appear twice in the list,
        // which is harmless because they go into a HashSet.
        if (questTaskID != -1)
        {
            var curDesc = QuestTasksSettings.S.GetQuestDescriptor(questTaskID);
            if (CompletedQuestTaskIDs.Contains(questTaskID))
            {
                tasksList.Add(curDesc);
            }
            for (int i = 0; i < curDesc.RequiredQuestIDsList.Count; ++i)
            {
                int reqID = curDesc.RequiredQuestIDsList[i];
                getSecondPlaythroughCompletedQuestTasks(reqID, ref tasksList);
            }
        }
    }

    /// <summary>
    /// Saves player data.
    /// </summary>
    /// <param name="writer">Writer.</param>
    public void Save(BinaryWriter writer)
    {
        // The first byte is the format version that Load uses to gate fields added in later
        // formats. Fields are read back strictly in this order, so a new field needs a higher
        // version here and a matching version gate at the same position in Load.
        writer.Write(version);

        // saved player spawn zones
        {
            writer.Write(PlayerSpawnZoneIndexes.Count);
            foreach (KeyValuePair<string, int> kvp in PlayerSpawnZoneIndexes)
            {
                writer.Write(kvp.Key);
                writer.Write(kvp.Value);
            }
        }
        writer.Write(NextPlaceholdeTriggerUniqueID);

        // Only indexes 0 to 255 survive the round trip, since the index is written as a byte and
        // Load reads a byte back.
        writer.Write((byte)WeaponIndex);
        writer.Write(WeaponIndexBeforeObserverMode);
        writer.Write(SelectedThrowableItemID);
        writer.Write(SelectedQuestID);
        writer.Write(ReportLevelUp);
        writer.Write(ReportDaySurvival);
        writer.Write(IsTutorialOver);
        writer.Write(IsInPurgatory);
        writer.Write(IsInventoryAvailable);
        writer.Write(IsWeaponThrowingAvailable);
        writer.Write(IsConstructionMode);
        writer.Write(IsDarkNight);
        
        writer.Write(AreQuestTasksAllowed);
        writer.Write(HasPlayerSeenIntro);
        
        writer.Write(SavedHitPoints);
		// Absolute times are stored as offsets from Time.time, because Time.time counts from the
		// start of the running game; Load adds the new Time.time back. For example an end time of
		// 130 at Time.time 100 is written as 30 and becomes 35 if loaded at Time.time 5. An unset
		// -1 is written as a negative offset, and Load shifts only positive offsets, so it stays
		// negative.
		writer.Write(ObserverModeEndTime - Time.time);
        writer.Write(RainEffectStarTime - Time.time);
        writer.Write(RainEffectEndTime - Time.time);
        // Fade times are written unshifted, and Load reads them back unshifted.
        writer.Write(RainFadeInTime);
        writer.Write(RainFadeOutTime);
        writer.Write(ThunderEffectEndTime - Time.time);

        writer.Write(MaxHealth);
        writer.Write(Armor);
        writer.Write(Satiation);
        writer.Write(Morale);
        writer.Write(Strength);
        writer.Write(Stamina);
        writer.Write(Vitality);

		writer.Write(Day);
		writer.Write(NextSleepTime);
        writer.Write(NextAdTime);

        writer.Write(RadiationLevel);
        writer.Write(CurrentPlasm);

        writer.Write(CompletedTutorialQuestsCount);
        writer.Write(NewLogEntriesCount);
        
        writer.Write(DefaultBackpackID);
        
		writer.Write(MovementBlocksCount);
		writer.Write(ActivatedArtifactsCount);
        writer.Write(PooledSkillPoints);

		writer.Write(LastPlaythroughSkillsPoints);
		writer.Write(LastPlaythroughSurvivedDays);
		
		// Zero marks an unset report time and is written as zero. Any other value is stored as an
		// offset from Time.time, which Load adds back only to nonzero values.
		writer.Write(STORY2HouseQuestsReportTime == 0.0f ? STORY2HouseQuestsReportTime : STORY2HouseQuestsReportTime - Time.time);
		writer.Write(STORY2SparksQuestsReportTime == 0.0f ? STORY2SparksQuestsReportTime : STORY2SparksQuestsReportTime - Time.time);
		
		// Drops expired cooldowns first so only running ones are written. Each is stored as its
		// remaining time, and Load adds Time.time back.
		UpdateCooldowns();
		
		writer.Write(SynchedIAPContainersMap.Count);
		foreach (KeyValuePair<int, int> kvp in SynchedIAPContainersMap)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value);
        }
		
		writer.Write(ItemCooldownsMap.Count);
		foreach (KeyValuePair<int, float> kvp in ItemCooldownsMap)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value - Time.time);
        }

		writer.Write(CompletedChallengeTasksMap.Count);
		foreach (KeyValuePair<int, int> kvp in CompletedChallengeTasksMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);	
		}
		
		writer.Write(KnownBookPartsMap.Count);
		foreach (KeyValuePair<int, int> kvp in KnownBookPartsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);	
		}
		
        writer.Write(CompletedQuestTaskIDs.Count);
        foreach (int id in CompletedQuestTaskIDs)
        {
            writer.Write(id);
        }
        
        writer.Write(InstalledExtensionIDs.Count);
        foreach (int id in InstalledExtensionIDs)
        {
            writer.Write(id);
        }

        writer.Write(FavouriteRecipeIDs.Count);
        foreach (int id in FavouriteRecipeIDs)
        {
            writer.Write(id);
        }

        writer.Write(AssembledBlueprintsIDs.Count);
        foreach (int id in AssembledBlueprintsIDs)
        {
            writer.Write(id);
        }

        writer.Write(LearnedRecipesIDs.Count);
        foreach (int id in LearnedRecipesIDs)
        {
            writer.Write(id);
        }

        writer.Write(FoundSecretRecipesIDs.Count);
        foreach (int id in FoundSecretRecipesIDs)
        {
            writer.Write(id);
        }

        writer.Write(ViewedItemIDs.Count);
        foreach (int id in ViewedItemIDs)
        {
            writer.Write(id);
        }

        writer.Write(ViewedRecipeIDs.Count);
        foreach (int id in ViewedRecipeIDs)
        {
            writer.Write(id);
        }

        writer.Write(ReportedAvailableRecipesIDs.Count);
        foreach (int id in ReportedAvailableRecipesIDs)
        {
            writer.Write(id);
        }

        writer.Write(ReportedSpecialOffersIDs.Count);
        foreach (int id in ReportedSpecialOffersIDs)
        {
            writer.Write(id);
        }
        
        writer.Write(UnlockedTutorialRecipeIDs.Count);
        foreach (int id in UnlockedTutorialRecipeIDs)
        {
            writer.Write(id);
        }

        writer.Write(VisitedMapObjectNames.Count);
        foreach (string mapObjectName in VisitedMapObjectNames)
        {
            writer.Write(mapObjectName);
        }
        
        // save the log entries
        writer.Write(LogEntriesList.size);
        for( int i=0; i<LogEntriesList.size; ++i)
        {
            LogEntriesList[i].Save(writer);
        }
        
        // save item rewards if not null (that happens sometimes on new game)
        writer.Write(ItemRewards != null);
        if (ItemRewards != null)
        {
            ItemRewards.Save(writer);
        }

        // death counters
        var deaths_count = Deaths.Count;
        writer.Write(deaths_count);
        foreach (KeyValuePair<int, List<DeathDescription>> kvp in Deaths)
        {
            writer.Write(kvp.Key);
            int listCount = kvp.Value.Count;
            writer.Write(listCount);
            for (int i = 0; i < listCount; ++i)
            {
                kvp.Value[i].Save(writer);                
            }
        }

		writer.Write(STORY2AvailableNPCQuestsMaps.Count);
		foreach(KeyValuePair<int, int> kvp in STORY2AvailableNPCQuestsMaps)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}

        writer.Write(PurchasedBonusesHash.Count);
        foreach (int hash in PurchasedBonusesHash)
        {
            writer.Write(hash);
        }

        // The live transform and mouse-look angles are captured before the position block below is
        // written. Without a live player, the previously stored SavedPosition and SavedRotation
        // are written unchanged. Rotation keeps X and Y from SmoothMouseLook; Z is always 0.
        if (FPSPlayer.Instance != null)
        {
            SavedPosition = FPSPlayer.Instance.CachedTransform.position;
            SmoothMouseLook comp = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent;
            SavedRotation = new Vector3(comp.rotationX, comp.rotationY, 0f);
        }
        
        // saved data location identifiers
        int count = _HasSavedData.Count;
        writer.Write(count);
        for ( int i=0; i<count; ++i)
        {
            writer.Write( _HasSavedData[i] );
        }

        writer.Write(HasSavedPosition);
        UsefulServer.SerializeVector3(writer, SavedPosition);
        UsefulServer.SerializeVector3(writer, SavedRotation);
        UsefulServer.SerializeVector3(writer, SpawnPoint);
        
        writer.Write(HasSavedListSpawnersSeed);
        writer.Write(ListSpawnersSeed);

        count = DailyItemsSpawns.Count;
        writer.Write(count);
        foreach (KeyValuePair<int, int> kvp in DailyItemsSpawns)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value);
        }

        count = OverallItemsSpawns.Count;
        writer.Write(count);
        foreach (KeyValuePair<int, int> kvp in OverallItemsSpawns)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value);
        }
    }

	public Boosts Boosts = new Boosts();

	/// <summary>
    /// Loads player data.
    /// </summary>
    /// <param name="reader">Reader.</param>

    public void Load(BinaryReader reader)
    {
        // InitPlayer re-adds the character's damage modifiers through AddDamageMod, which
        // multiplies into existing entries. Clearing first keeps them from compounding on every
        // load.
        DamageModificators.Clear();
        InitPlayer();

        // The plasma cap and multiplier are not part of the save; they come from GameSettings on
        // every load. CurPlasmPicks is neither saved nor reset here, so pickup scaling continues
        // from the in-memory count.
        MaxPlasm = GameSettings.S.DefaultPlasmMax;
        PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;
        // we've just loaded data - so clear this up
        IsFirstGameStart = false;
        // This local shadows the version field, which keeps 23, so the next Save always writes the
        // current layout whatever was read here. Every read below must stay in the order Save
        // writes, and a field added in a later format is read only when the stored version is at
        // least the one that introduced it.
        byte version = reader.ReadByte();
        
        PlayerSpawnZoneIndexes.Clear();
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                string s = reader.ReadString();
                int i2 = reader.ReadInt32();
                // A repeated zone name keeps the first index read. The IAP map uses the same
                // guard, while the other dictionaries below use Add, which throws
                // ArgumentException on a repeated key.
                if (!PlayerSpawnZoneIndexes.ContainsKey(s))
                {
                    PlayerSpawnZoneIndexes.Add(s, i2);
                }
            }
        }

        if (version >= 1)
        {
            NextPlaceholdeTriggerUniqueID = reader.ReadInt64();
        }
        
        WeaponIndex = reader.ReadByte();
        if (version >= 22)
        {
            WeaponIndexBeforeObserverMode = reader.ReadInt32();
        }
		
        SelectedThrowableItemID = reader.ReadInt32();
        if (version >= 11)
        {
            SelectedQuestID = reader.ReadInt32();
        }
        ReportLevelUp = reader.ReadBoolean();
        ReportDaySurvival = reader.ReadBoolean();
        IsTutorialOver = reader.ReadBoolean();
        // Story mode with no tutorial quests configured can never complete a tutorial quest, so
        // the flag is forced on after reading.
        if ((GlobalPlayerData.S.IsStoryMode() && false == IsTutorialOver) && (0 == QuestTasksSettings.S.GetTutorialQuestsCount(GlobalPlayerData.S.CurrentGameMode)))
        {
            // in case there are no tutorial quests, but IsTutorialFlag is false, balance it out
           IsTutorialOver = true;
        }
        IsInPurgatory = reader.ReadBoolean();
        IsInventoryAvailable = reader.ReadBoolean();
        IsWeaponThrowingAvailable = reader.ReadBoolean();
        if (version >= 20)
        {
            IsConstructionMode = reader.ReadBoolean();
        }
        if (version >= 23)
        {
            IsDarkNight = reader.ReadBoolean();
        }
        AreQuestTasksAllowed = reader.ReadBoolean();
        HasPlayerSeenIntro = reader.ReadBoolean();

        // Keeps the value read from the save before the checkpoint rule below can overwrite
        // ReportDaySurvival.
        DaySurvivalReportLoadedFromGameSave = ReportDaySurvival;
        // IsCheckpointLoading is static and is consumed here: it is cleared after one story-mode
        // load. Outside story mode it stays set.
        if (IsCheckpointLoading && GlobalPlayerData.S.IsStoryMode())
        {
            // do not show day survived message when loading checkpoint
            ReportDaySurvival = true;
            DaySurvivalReportLoadedFromGameSave = true;
            IsCheckpointLoading = false;
        }

        SavedHitPoints = reader.ReadSingle();
        if (version >= 13)
        {
            ObserverModeEndTime = reader.ReadSingle();
            if(ObserverModeEndTime > 0)
            {
                ObserverModeEndTime = this.ObserverModeEndTime + Time.time;
            }
        }
        if (version >= 15)
        {
            RainEffectStarTime = reader.ReadSingle();
            if(RainEffectStarTime > 0)
            {
                RainEffectStarTime = this.RainEffectStarTime + Time.time;
            }
        }
        if (version >= 14)
        {
            RainEffectEndTime = reader.ReadSingle();
            if (RainEffectEndTime > 0)
            {
                RainEffectEndTime = this.RainEffectEndTime + Time.time;
            }
        }
        if (version >= 16)
        {
            RainFadeInTime = reader.ReadSingle();
            RainFadeOutTime = reader.ReadSingle();
        }
        if (version >= 17)
        {
            ThunderEffectEndTime = reader.ReadSingle();
            if (ThunderEffectEndTime > 0)
            {
                ThunderEffectEndTime = this.ThunderEffectEndTime + Time.time;
            }
        }

        MaxHealth = reader.ReadSingle();
        Armor = reader.ReadSingle();
        Satiation = reader.ReadSingle();
        Morale = reader.ReadSingle();
        Strength = reader.ReadSingle();
        Stamina = reader.ReadSingle();
        Vitality = reader.ReadSingle();

        Day = reader.ReadInt32();
        NextSleepTime = reader.ReadInt32();
        if (version >= 18)
        {
            NextAdTime = reader.ReadInt32();
        }

        RadiationLevel = reader.ReadSingle();
        CurrentPlasm = reader.ReadInt32();

        CompletedTutorialQuestsCount = reader.ReadInt32();
        NewLogEntriesCount = reader.ReadInt32();

        DefaultBackpackID = reader.ReadInt32();

        MovementBlocksCount = reader.ReadInt32();
        if (version >= 19)
        {
            ActivatedArtifactsCount = reader.ReadInt32();
        }
        if (version >= 3)
        {
            PooledSkillPoints = reader.ReadInt32();
        }

		LastPlaythroughSkillsPoints = reader.ReadInt32();
		LastPlaythroughSurvivedDays = reader.ReadInt32();

        if (version >= 9)
        {
            STORY2HouseQuestsReportTime = reader.ReadSingle();
            if(STORY2HouseQuestsReportTime != 0.0f)
            {
                STORY2HouseQuestsReportTime += Time.time;
            }

            STORY2SparksQuestsReportTime = reader.ReadSingle();
            if(STORY2SparksQuestsReportTime != 0.0f)
            {
                STORY2SparksQuestsReportTime += Time.time;
            }
        }

        if (version >= 2)
        {
            SynchedIAPContainersMap.Clear();
            int num = reader.ReadInt32();
            for (int i=0; i<num; ++i)
            {
                int key = reader.ReadInt32();
                int val = reader.ReadInt32();
                if (!SynchedIAPContainersMap.ContainsKey(key))
                {
                    SynchedIAPContainersMap.Add(key, val);
                }
            }
        }

        ItemCooldownsMap.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                float val = Time.time + reader.ReadSingle();
                ItemCooldownsMap.Add(key, val);
            }
        }

		CompletedChallengeTasksMap.Clear();
		{
			int count = reader.ReadInt32();
			for (int i=0; i<count; ++i)
			{
				int key = reader.ReadInt32();
				int value = reader.ReadInt32();
				CompletedChallengeTasksMap.Add(key, value);
			}
		}
		
		if (version >= 12)
		{
			KnownBookPartsMap.Clear();
			int count = reader.ReadInt32();
			for (int i=0; i<count; ++i)
			{
				int key = reader.ReadInt32();
				int value = reader.ReadInt32();
				KnownBookPartsMap.Add(key, value);
			}
		}

        CompletedQuestTaskIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                CompletedQuestTaskIDs.Add(key);
            }
        }

        InstalledExtensionIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                InstalledExtensionIDs.Add(key);
            }
        }

        FavouriteRecipeIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                FavouriteRecipeIDs.Add(key);
            }
        }

        if (version >= 7)
        {
            AssembledBlueprintsIDs.Clear();
            int count = reader.ReadInt32();
            for (int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                AssembledBlueprintsIDs.Add(key);
            }
        }

        LearnedRecipesIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                LearnedRecipesIDs.Add(key);
            }
        }

        FoundSecretRecipesIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                FoundSecretRecipesIDs.Add(key);
            }
        }
        if (version >= 6)
        {
            ViewedItemIDs.Clear();
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    int key = reader.ReadInt32();
                    ViewedItemIDs.Add(key);
                }
            }

            ViewedRecipeIDs.Clear();
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    int key = reader.ReadInt32();
                    ViewedRecipeIDs.Add(key);
                }
            }
        }

        // -1 means no recipe is filtered. While the story tutorial is running, the always-shown
        // shortcut recipe is dropped from the reported set so that it can be reported again.
        int tutorialShortcutRecipeID = -1;
        if (GlobalPlayerData.S.IsTutorialStoryMode() && false == IsTutorialOver)
        {
            tutorialShortcutRecipeID = GameSettings.S.RecipeShortcutAlwaysShownInTutorial;
        }

        ReportedAvailableRecipesIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                if (key != tutorialShortcutRecipeID)
                {
                    ReportedAvailableRecipesIDs.Add(key);
                }
            }
        }

        if (version >= 21)
        {
            ReportedSpecialOffersIDs.Clear();
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    int key = reader.ReadInt32();
                    ReportedSpecialOffersIDs.Add(key);
                }
            }
        }

        UnlockedTutorialRecipeIDs.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                UnlockedTutorialRecipeIDs.Add(key);
            }
        }
        
        if (version >= 4)
        {
            VisitedMapObjectNames.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                string key = reader.ReadString();
                VisitedMapObjectNames.Add(key);
            }
        }
        
        // read the log entries
        LogEntriesList.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                LogEntry entry = new LogEntry();
                entry.Load(reader);
                LogEntriesList.Add(entry);
            }
        }

        // When the flag is false, ItemRewards keeps whatever it held before Load; it is not set to
        // null here.
        bool bItemRewards = reader.ReadBoolean();
        if (bItemRewards)
        {
            ItemRewards = new ItemsStorage();
            ItemRewards.Load(reader);            
        }
        Deaths.Clear();
        var deaths_count = reader.ReadInt32();
        for (int i = 0; i < deaths_count; ++i)
        {
            int k = reader.ReadInt32();
            List<DeathDescription> list = new List<DeathDescription>();
            int listCount = reader.ReadInt32();
            for (int j = 0; j < listCount; ++j)
            {
                DeathDescription desc = new DeathDescription();
                desc.Load(reader);
                list.Add(desc);
            }
            Deaths.Add(k, list);
        }

		if (version >= 10)
		{
			STORY2AvailableNPCQuestsMaps.Clear();
			int count = reader.ReadInt32();
			for (int i=0; i<count; ++i)
			{
				int key = reader.ReadInt32();
				int value = reader.ReadInt32();
				STORY2AvailableNPCQuestsMaps.Add(key, value);
			}
		}

        // carriables	
        PurchasedBonusesHash.Clear();
        {
            int count = reader.ReadInt32();
            for(int i=0; i<count; ++i)
            {
                int key = reader.ReadInt32();
                PurchasedBonusesHash.Add(key);
            }
        }

        // read saved data location identifiers
        int num1 = reader.ReadInt32();
        // The list is not cleared before this loop; IDs read here are appended to whatever
        // _HasSavedData already holds.
        for ( int i=0; i<num1; ++i)
        {
            _HasSavedData.Add( reader.ReadInt32() );
        }

        HasSavedPosition = reader.ReadBoolean();
        SavedPosition = UsefulServer.DeSerializeVector3(reader);
        SavedRotation = UsefulServer.DeSerializeVector3(reader);
        SpawnPoint = UsefulServer.DeSerializeVector3(reader);
        
        // Upon loading
        {
            // Learned skills are reapplied to the owner after the stats above are loaded; skill
            // IDs without a Skill entry are skipped. This block reads nothing from the stream, so
            // its place between the vectors and the seed does not affect the format.
            foreach(int skillID in GlobalPlayerData.S.LearnedSkillIDs)
            {
                Skill skill = PlayerSkills.S.GetSkill(skillID);
                if (skill != null)
                {
                    skill.ApplySkill(Owner);
                }
            }
        }

        if (version >= 5)
        {
            HasSavedListSpawnersSeed = reader.ReadBoolean();
            ListSpawnersSeed = reader.ReadInt32();
        }

        // Both spawn counters are cleared even for saves older than version 8, which then start
        // with empty counts.
        DailyItemsSpawns.Clear();
        OverallItemsSpawns.Clear();
        if (version >= 8)
        {
            num1 = reader.ReadInt32();
            for (int i = 0; i < num1; ++i)
            {
                int key = reader.ReadInt32();
                int val = reader.ReadInt32();
                DailyItemsSpawns.Add(key, val);
            }
            num1 = reader.ReadInt32();
            for (int i = 0; i < num1; ++i)
            {
                int key = reader.ReadInt32();
                int val = reader.ReadInt32();
                OverallItemsSpawns.Add(key, val);
            }
        }
        
    }

    #region rebalancers and stuff

    /// <summary>
    /// To initialize player with correct stats.
    /// </summary>
    public void InitPlayer()
    {
        int charID = GlobalPlayerData.S.GetCharID();
        GameSettings.S.InitMapPlayer(charID, GlobalPlayerData.S.CurrentMapID);

        CharacterDescription charDesc = CharactersDescriptions.S.GetCharByID( charID);
        Strength = charDesc.Strength;
        Vitality = charDesc.Vitality;
        Stamina = charDesc.Stamina;
        MaxHealth = charDesc.MaxHealth;
        // Hit points go straight to the live player when it exists; otherwise they wait in
        // SavedHitPoints.
        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.hitPoints = MaxHealth;
        }
        else
        {
            SavedHitPoints = MaxHealth;
        }
        
        // DamageTypes and DamageMods are parallel lists read by the same index; DamageMods must be
        // at least as long.
        for( int i=0, count = charDesc.DamageTypes.Count; i<count; ++i)
        {
            this.AddDamageMod(charDesc.DamageTypes[i], charDesc.DamageMods[i], false);
        }
    }
    
    /// <summary>
    /// To send the info about morale-changing events.
    /// </summary>
    /// <param name="index">Index.</param>    
    public void CompleteSomething(CompletionType type, DeathReason reason = DeathReason.SUICIDE)
    {
        // Morale is left unchanged on secondary maps when it is hidden; completion types without a
        // configured value are ignored.
        if(Useful.GetCurrentMapType() == MapTypes.SECONDARY && GameSettings.S.STORY2IsMoraleHidden)
        {
            return;
        }
        
        float val;
        if(GameSettings.S.MoralePerCompletion.TryGetValue(type, out val))
        {
            ChangeMorale(val, reason);
        }
    }

    /// <summary>
    /// Checks if certain amount of specific item is available (using daily and overall limits)
    /// </summary>
    /// <param name="id"></param>
    /// <param name="amouht">By default this parameter should be greater than zero</param>
    /// <param name="descr"></param>
    /// <returns>How many items is available</returns>
    public int CheckItemLimit(int id, int amount, ItemLimitDescription descr)
    {
        // The returned amount is also recorded against both counters, so a call reserves those
        // items. A limit of 0 or less means no limit of that kind. For example with daily limit 5
        // and 3 spawned today, a request for 4 gives 2; if the overall limit is 10 with 9 spawned,
        // it gives 1. The result can be 0 or negative when a limit is already met, and nothing is
        // recorded then; treat any value of 0 or less as none available.
        int newAmount = amount;

        bool needToAddEntry1 = false, needToAddEntry2 = false;

        int existsAmount = 0;

        if (descr.DailyLimit > 0)
        {
            if (!this.DailyItemsSpawns.TryGetValue(id, out existsAmount))
            {
                needToAddEntry1 = true;
                existsAmount = 0;
            }

            newAmount = Mathf.Min(newAmount, descr.DailyLimit - existsAmount);
        }

        if (newAmount > 0)
        {
            if (descr.OverallLimit > 0)
            {
                if (!this.OverallItemsSpawns.TryGetValue(id, out existsAmount))
                {
                    needToAddEntry2 = true;
                    existsAmount = 0;
                }

                newAmount = Mathf.Min(newAmount, descr.OverallLimit - existsAmount);
                if (newAmount > 0)
                {
                    if (needToAddEntry2)
                    {
                        OverallItemsSpawns.Add(id, newAmount);
                    }
                    else
                    {
                        this.OverallItemsSpawns[id] += newAmount;
                    }
                }
            }
        }

        if (newAmount > 0)
        {
            if (descr.DailyLimit > 0)
            {
                if (needToAddEntry1)
                {
                    DailyItemsSpawns.Add(id, newAmount);
                }
                else
                {
                    this.DailyItemsSpawns[id] += newAmount;
                }
            }
        }

        return newAmount;
    }
    #endregion
}
