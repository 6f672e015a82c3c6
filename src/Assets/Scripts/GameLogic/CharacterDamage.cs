/*
 * Keeps a mob's hit points, applies incoming damage through per-type modifiers, overall resistance
 * and a backstab bonus, and runs its death, loot and kill rewards. Every enabled instance
 * registers in the static BotsMap under its own ID and under -1, and is removed on destroy. Update
 * drives lazy setup through Init, which binds either the older AI or BetterAI, sets usesBetterAI,
 * loads the monster description and rescales hit points whenever the game hour changes. Most
 * methods then branch on usesBetterAI to forward hits, sounds and death to whichever AI is
 * present. Damage that takes hit points to zero or below calls Die, which either spawns a ragdoll
 * replacement or lets the AI play a death animation, and spawns loot either way.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Debuffs;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

// Health and damage handling for NPC mobs
public class CharacterDamage : RespawnableObject, ISupportDebuffs, IUITarget
{
	// DamageDirection allows to customize damage appereance on target depending
	// upon source direction
	public enum DamageDirection
	{
		LEFT_SIDE,
		RIGHT_SIDE,
		UNKNOWN_SIDE,
	}
	
	[NonSerialized][HideInInspector] public float    DropRadius;             // Weapon radius for this character, used to determine how far apart weapons drop from enemy
	[NonSerialized][HideInInspector] public bool     IsProgressBarAllowed;   // Flag to check if progress bar should show (for storty instructions, etc)
	[NonSerialized][HideInInspector] public bool     IsAggressive;           // Flag denoting aggression level (used for indicator arrow)
	[NonSerialized][HideInInspector] public bool     IsInvincible;           // Invincibility flag for quest mobs

	/// <summary>
	/// Spawned by Die when no death animation is used; its collider bones are posed to match this
	/// body by CopyTransformsRecurse.
	/// </summary>
	public Transform deadReplacement;
	public MeshRenderer StateMeshRenderer; // Effect that shows enemies aggression
	public AudioClip   dieSound;
	public AudioClip   hitSound;
	/// <summary>
	/// When true, Die enables the replacement's RemoveBody component and hands it bodyStayTime;
	/// when false, that component is disabled so the body stays.
	/// </summary>
	public bool        removeBody;
	/// <summary>
	/// Attacker position and attack direction from the last directional ApplyDamage, kept so Die
	/// can push the ragdoll away from the killing blow.
	/// </summary>
	private Vector3 attackerPos2;
	private Vector3 attackDir2;
	private Transform myTransform;
	private Transform stateTransform;
	private Debuffs.DebuffsController debuffsController;

	[NonSerialized][HideInInspector] public AI        ai; // reference for the older state machine AI
	[NonSerialized][HideInInspector] public BetterAI  betterAI;        // the new and improved state machine AI
	[NonSerialized][HideInInspector] public bool      usesBetterAI;  // reference for whether to use the new AI or the old

	/// <summary>
	/// Full-health baseline. Init reads it after the description's Init to set or rescale
	/// hitPoints, and MaxHP subtracts MaxHPModificator from it.
	/// </summary>
	[NonSerialized][HideInInspector] public float           defaultHitPoints;

	// The default amount of skill points earned when this character kills enemies
	[NonSerialized][HideInInspector] public float           skillPoints;

	/// <summary>
	/// Lifetime; when positive, initialize turns it into deathTime by adding
	/// DayController.GHoursToRSeconds(TTL) to Time.time.
	/// </summary>
	[NonSerialized][HideInInspector] public float           TTL;

	[NonSerialized][HideInInspector] public MobFamilyTypes  MobFamilyType;

	/// <summary>
	/// Recipe IDs offered to the player in onKilledByPlayer, which iterates the list, so it must be
	/// assigned before a player kill.
	/// </summary>
	[NonSerialized][HideInInspector] public List<int>       LearnedRecipeIDs;

	private DeathLootSpawner   lootSpawner;
	private NPCAttack          npcAttack;
	private Camera             mainCamera;
	private Transform          mainCameraTransform;
	private bool               bInitialized;
	private MonsterDescription myDescr;
	private float              deathTime;									// Time at which the mob is removed, derived from TTL
	/// <summary>
	/// Subtracted from defaultHitPoints to give MaxHP, so a positive value lowers the health cap.
	/// </summary>
	private float              _MaxHPModificator = 0.0f;
	/// <summary>
	/// Nesting counters behind IsParalyzed and IsKnockedDown; each true adds one, each false
	/// removes one, never below zero.
	/// </summary>
	private int                _isParalyzed;
	private int                _isKnockedDown;
	private float              timeLeft;                                    // Healthbar time
	private bool               isShowingHealth;                             // Flag whether healthbar is currently displayed
	private ThreeDimensionalProgress healthBar;

	[NonSerialized] public float hitPoints = 100;

	public float MinHealthForEscape = -1;              // Minimum required hp in order to perform escaping   (from ai)
	public float EscapeActionDelay = 60f;              // The higher it is, the lower the chance to escaping   (from ai)
	public float EscapeProbability = 100f;			   // Defines how probable the escaping is                (from ai)
	public float EscapeChecksDelay = 30f;              // Delay between escape probability checks             (from ai)
	public float LowHPPercentage = 30;              // Percentage under wich character is considered injured (from ai)
	public float MinDistanceToHead = 2.15f;            // Defines how close should teammate be to his leader to injured) (from ai)
	public float HealthBarOffset = 2f;						   // Height off the ground in meters
    [HideInInspector]
    public bool IsLowHP
    {
        // Example: defaultHitPoints 200 and hitPoints 60 give 30 percent, which is at or under the
        // default LowHPPercentage of 30, so the mob counts as low.
        get { return hitPoints / defaultHitPoints * 100.0f <= LowHPPercentage; }
    }
	public Debuffs.DebuffsController MyDebuffsController
	{
		get
		{
			// Created on first access so debuffs can arrive before initialize runs; initialize
			// checks the same field and keeps an existing controller.
			if (debuffsController == null)
				debuffsController = new Debuffs.DebuffsController(this);

			return debuffsController;
		}
	}
	#region bot id representation
	[SerializeField][HideInInspector] public int    ID = -1;                 // Mob ID corresponds to a row index in MonstersDescriptions.xml file
	[NonSerialized][HideInInspector] public int    DropListID = -1;         // Mob drops are linked through specific IDs with DeathDrops list (check compositeDeathDrop.asset for details)
	[NonSerialized][HideInInspector] public string DropsPrefab = String.Empty;       // Lies in SpawnAssets/Dropables folder
	#endregion

	#region back stab settings
	[NonSerialized][HideInInspector] public float  BackstabAngle = 20f;   // Angle used to determine if player retrieves backstab
	/// <summary>
	/// Damage multiplier applied by the directional ApplyDamage when the hit falls within
	/// BackstabAngle of the mob's back.
	/// </summary>
	[NonSerialized][HideInInspector] public float BackstabMult = 20.0f;
	#endregion
	/// <summary>
	/// Seconds a health bar stays up; ShowHealthBar resets timeLeft to this and counts it down in
	/// 0.1 second steps.
	/// </summary>
	private static readonly float HealthbarTime = 15.0f;
	public float bodyStayTime = 15.0f;
	/// <summary>
	/// Mask with only layer 9 set, used by the sphere cast in Die that looks for a rigidbody to
	/// push.
	/// </summary>
	private LayerMask raymask = (LayerMask) (1 << 9);

	/// <summary>
	/// Per-type damage multipliers maintained by AddDamageMod; a type with no entry counts as 1.
	/// </summary>
	[NonSerialized]
	public Dictionary<Debuffs.DamageType, float> DamageModificators = new Dictionary<Debuffs.DamageType, float>();

	/// <summary>
	/// 100 is the not-yet-set marker: Init runs the description setup when lastTime equals 100 or
	/// differs from the current hour.
	/// </summary>
	private byte lastTime = 100;
	
	private float _SlowdownMultiplier      = 1.0f;
	private float _MeeleeDamageMultiplier  = 1.0f;
	private float _WeaponDurabMultiplier   = 1.0f;
	private float _ArmorDurabMultiplier    = 1.0f;
	private float _DrunkMultiplier         = 1.0f;
	private float _StrengthMultiplier      = 1.0f;
	private float _VitalityMultiplier      = 1.0f;
	private float _OverallResistance       = 1.0f;
	private float _StaminaMultiplier       = 1.0f;	
	private float _SilencerMult            = 1.0f;
	private float _BlackoutPower           = 1.0f;
	private float _InvisibleMult           = 1.0f;
	
	/// <summary>
	/// Key ID lists the live bots with that ID; key -1 lists all of them. A bot whose own ID is -1
	/// lands in the same list twice over, and the Contains checks in OnEnable keep it to one entry.
	/// </summary>
	static public Dictionary<int, List<CharacterDamage>> BotsMap = new Dictionary<int, List<CharacterDamage>>();

	/// <summary>
	/// Restores every registered bot to defaultHitPoints, skipping null lists; bots under both
	/// their ID and -1 are simply reset twice.
	/// </summary>
	public static void ResetHealth()
	{
		foreach (KeyValuePair<int, List<CharacterDamage>> pair in BotsMap)
		{
			if (pair.Value == null)
				continue;

			for (int i = 0; i < pair.Value.Count; ++i)
			{
				CharacterDamage bot = pair.Value[i];
				bot.hitPoints = bot.defaultHitPoints;
			}
		}
	}

	/// <summary>
	/// With BetterAI, deactivation is allowed unless it sets CantBeDeactivated; with the older AI
	/// it must not be resupplying and must itself agree. A missing AI allows it.
	/// </summary>
	public override bool CanBeDeactivated()
	{
		if (usesBetterAI)
			return betterAI == null || !betterAI.CantBeDeactivated;

		return ai == null || (!ai.IsResupplying && ai.CanBeDeactivated());
	}

	public override RespawnableObject.Types GetObjectType()
	{
		return RespawnableObject.Types.MOB;
	}

	public override bool IsInvisibleMob()
	{
		return betterAI != null && betterAI.Invisible.IsInvisible;
	}

	protected override void Awake()
	{
		base.Awake();
	}
		

	/// <summary>
	/// One-time setup guarded by bInitialized; on a missing AI or NPCAttack it logs and destroys
	/// the game object instead of finishing.
	/// </summary>
	private void initialize()
	{
		if (bInitialized)
			return;
		
		// Set before calling Init, because Init calls back into initialize while this flag is
		// false; setting it later would recurse endlessly.
		bInitialized = true;
		mainCamera          = Camera.main;
		mainCameraTransform = mainCamera.transform;
		// The older AI takes priority; BetterAI is looked up only when no AI component exists, and
		// only then is usesBetterAI set.
		ai = GetComponent<AI>();
		if (ai == null)
		{
			betterAI = GetComponent<BetterAI>();
			if (betterAI == null)
			{
				Debug.LogError("Character damage attached to an object without AI. Here: " + name);
				Destroy(this.CachedGameObject);
				return;
			}

			usesBetterAI = true;
		}
		lootSpawner = GetComponent<DeathLootSpawner>();
		npcAttack   = GetComponent<NPCAttack>();

		if (npcAttack == null)
		{
			Debug.LogError("Character damage attached to an object without NPCAttack. Here: " + name);
			Destroy(this.CachedGameObject);
			return;
		}

		// Hide effect by default
		if (StateMeshRenderer != null)
		{
			// Hides the aggression effect and drops the reference, so onStateChange and LateUpdate
			// later find it null and skip their work.
			StateMeshRenderer.enabled = false;
			StateMeshRenderer = null;
		}

		Init();
		
		if (debuffsController == null)
			debuffsController = new Debuffs.DebuffsController(this);
		
		// Example: with TTL 2, deathTime becomes Time.time plus GHoursToRSeconds(2), and Update
		// calls Die once that moment passes.
		if (TTL > 0)
			deathTime = Time.time + DayController.GHoursToRSeconds(TTL);
	}

    /// <summary>
    /// First call hands off to initialize, which calls back here once the flag is set. Then the
    /// description is fetched by ID once, and rerun whenever the hour changes, keeping the same
    /// health fraction.
    /// </summary>
    public void Init()
    {
        if (bInitialized == false)
        {
            initialize();
            return;
        }
        bool firstTime = false;
        if (myDescr == null)
        {
            myDescr = MonstersDescriptions.S.GetMonsterByID(ID);
            firstTime = true;
            if (myDescr == null)
            {
                Debug.LogError("Unknown monster ID at " + name);
                Destroy(this.CachedGameObject);
                return;
            }
        }
        // Without a DayController the hour stays at lastTime, so only the initial 100 marker
        // triggers the description setup.
        byte timeOfDay = lastTime;
        if (DayController.S != null)
            timeOfDay = DayController.S.CurrentHour;
        // Saved before the description Init so the old and new baselines can be compared. Example:
        // 50 of 100 hit points with a new default of 150 becomes 50 * 150 / 100 = 75.
        float oldDefaultHitPoints = defaultHitPoints;
        if (lastTime != timeOfDay || lastTime == 100)
        {
            lastTime = timeOfDay;

            if (usesBetterAI)
                myDescr.Init(lastTime, GameClient.player.PlayerData.Day, betterAI, npcAttack, this);
            else
                myDescr.Init(lastTime, GameClient.player.PlayerData.Day, ai, npcAttack, this);

            if (firstTime)
                hitPoints = defaultHitPoints;
            else
                hitPoints *= defaultHitPoints / oldDefaultHitPoints;
        }
    }

	/// <summary>
	/// Caches the transform used by Die to aim the chest impulse.
	/// </summary>
	private void Start()
	{
		myTransform = transform;
	}

	/// <summary>
	/// Init is cheap after the first frame since it only compares the hour. deathTime is zeroed
	/// before Die so the TTL expiry fires once.
	/// </summary>
	private void Update()
	{
		Init();
		debuffsController.Tick();

		if (deathTime > 0 && Time.time > deathTime)
		{
			deathTime = 0;
			Die(false, 0);
		}
	}
	
	/// <summary>
	/// Keeps the state icon facing the player while it is shown.
	/// </summary>
	private void LateUpdate()
	{
		if (StateMeshRenderer != null && stateTransform != null && StateMeshRenderer.enabled)
			stateTransform.LookAt(FPSPlayer.Instance.CachedTransform.position);
	}

	/// <summary>
	/// Registers this bot in BotsMap, creating the ID list and the -1 list on first use; the
	/// Contains checks stop repeated enables from adding duplicates.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// Register in maps
		List<CharacterDamage> sameIDBots = null;
		List<CharacterDamage> wholeWorldBots = null;
		if (BotsMap.TryGetValue(this.ID, out sameIDBots) == false)
		{
			sameIDBots = new List<CharacterDamage>();
			BotsMap.Add(this.ID, sameIDBots);
		}

		if (BotsMap.TryGetValue(-1, out wholeWorldBots) == false)
		{
			wholeWorldBots = new List<CharacterDamage>();
			BotsMap.Add(-1, wholeWorldBots);
		}

		if (!sameIDBots.Contains(this))
			sameIDBots.Add(this);
		if (!wholeWorldBots.Contains(this))
			wholeWorldBots.Add(this);
	}

	/// <summary>
	/// Removes this bot from both lists and deletes any list left empty, so GetBotsByID returns
	/// null for an ID with no live bots.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unregister
		List<CharacterDamage> sameIDBots = null;
		List<CharacterDamage> wholeWorldBots = null;
		if (BotsMap.TryGetValue(this.ID, out sameIDBots) == true)
		{
			sameIDBots.Remove(this);

			if (sameIDBots.Count == 0)
				BotsMap.Remove(this.ID);
		}

		if (BotsMap.TryGetValue(-1, out wholeWorldBots) == true)
		{
			wholeWorldBots.Remove(this);

			if (wholeWorldBots.Count == 0)
				BotsMap.Remove(-1);
		}
	}

	/// <summary>
	/// Returns the mob to a fresh state: debuffs cleared, full defaultHitPoints, attack reset, and
	/// the older AI reset when it is the one in use.
	/// </summary>
	protected override void OnResetSettings()
	{
		debuffsController.ClearDebuffs(false);
		hitPoints = defaultHitPoints;
		npcAttack.OnResetSettings();
		
		if (!usesBetterAI)
		{
			ai.OnResetSettings();
		}
	}

	public override void OverrideDefaults()
	{
		base.OverrideDefaults();

		if (ai != null)
		{
			ai.OverrideSpawnPosition();
		}
	}

	/// <summary>
	/// Clears the list, then adds the voice source of the active AI and the footstep source when
	/// present.
	/// </summary>
	public override void GetAudioSources(ref BetterList<AudioSource> sourcesList)
	{
		sourcesList.Clear();

		if (!usesBetterAI && ai != null)
			sourcesList.Add(ai.SoundSource);
		else if (usesBetterAI && betterAI != null)
			sourcesList.Add(betterAI.audioSource);

		if (npcAttack != null && npcAttack.StepsSoundSource != null)
			sourcesList.Add(npcAttack.StepsSoundSource);
	}

	/// <summary>
	/// Multiplies the stored factor on add and divides on remove, so a removal undoes a matching
	/// add. Example: adding 0.5 twice gives 0.25; removing 0.5 gives 0.5 again. NOTYPE is ignored,
	/// and removing an absent type logs an error.
	/// </summary>
	public void AddDamageMod(Debuffs.DamageType type, float mul, bool bRemoveModifier)
	{
		if (type == Debuffs.DamageType.NOTYPE)
			return;

		if (!DamageModificators.ContainsKey(type))
		{
			if (bRemoveModifier)
			{
				Debug.LogError("Damage modifiers logic failure!");
				return;
			}

			DamageModificators.Add(type, mul);
		}
		else
		{
			if (bRemoveModifier)
				DamageModificators[type] /= mul;
			else
				DamageModificators[type] *= mul;
		}
	}

	/// <summary>
	/// Runs initialize first, since this can arrive before the first Update. Shows the icon only
	/// when a renderer exists and the active AI's Invisible.ShowStuff is set; states other than the
	/// three listed hide it.
	/// </summary>
	public void onStateChange(MobState state)
	{
		initialize();
		if (StateMeshRenderer == null || ((!usesBetterAI && !ai.Invisible.ShowStuff) || (usesBetterAI && !betterAI.Invisible.ShowStuff)))
			return;
		
		Texture  stateTexture = null;
		switch (state) 
		{
			case MobState.Angry:
				stateTexture = Resources.Load<Texture>("MobAIStates/AIState_Angry");
				break;
		
			case MobState.Attacking:
				stateTexture = Resources.Load<Texture>("MobAIStates/AIState_Attack");
				break;
		
			case MobState.LookingForPlayer:
				stateTexture = Resources.Load<Texture>("MobAIStates/AIState_Searching");
				break;
		}
		StateMeshRenderer.enabled = stateTexture != null;
		if (stateTexture != null)
			StateMeshRenderer.material.mainTexture = stateTexture;
	}
	
	/// <summary>
	/// Each call resets the shared timeLeft, so a new hit extends a bar already counting down.
	/// isShowingHealth keeps a second coroutine from registering another bar.
	/// </summary>
	private IEnumerator ShowHealthBar()
	{
        timeLeft = HealthbarTime;
        IsProgressBarAllowed = false;
		if (isShowingHealth == false && IsProgressBarAllowed == true)
        {
            healthBar = HUD.Instance.Register3DProgress(CachedTransform.position, HealthBarOffset, UIColors.Instance.CampFireLabelColor, ProgressDataCallback);

            // Register health bar, and update its visibility if needed
            isShowingHealth = true;
            // Repositions the bar every 0.1 seconds and stops when time runs out, the bar is freed
            // elsewhere, or the AI hides its visuals; the bar is then freed.
            while (timeLeft > 0 && healthBar != null && ((!usesBetterAI && ai.Invisible.ShowStuff) || (usesBetterAI && betterAI.Invisible.ShowStuff)))
            {
                healthBar.Initialize(CachedTransform.position, HealthBarOffset);
                bool bHide = false;

                healthBar.Visible = !bHide;

                yield return new WaitForSeconds(0.1f);
                timeLeft -= 0.1f;
            }

            isShowingHealth = false;
            freeHealthBar();
        }
        
		yield break;
	}

	/// <summary>
	/// Directional damage. The multiplier is the type modifier times FullResistance, times
	/// BackstabMult on a backstab. Dead or invincible mobs and raw damage of 0.01 or less are
	/// ignored. attackerTransform must be non-null, because its position is read unconditionally.
	/// </summary>
	public void ApplyDamage(float damage, Vector3 attackDir, Transform attackerTransform, Debuffs.DamageType damageType, float impulse = 0, bool bAttackedByPlayer = false)
	{
		if (hitPoints <= 0 || this.IsInvincible) return;
		if (Mathf.Abs(damage) <= 0.01f) return;

		float damageMult = 0;
			
		if (!DamageModificators.TryGetValue(damageType, out damageMult))
			damageMult = 1.0f;

		damageMult *= FullResistance;

		// Example: BackstabAngle 20 gives cos(160 degrees), about -0.94. The negated, flattened
		// attack direction must point within 20 degrees of straight behind for the dot product
		// with forward to fall below that.
		float cosByAngle = Mathf.Cos((180 - BackstabAngle) * Mathf.Deg2Rad);

		Vector3 attackDirVec = -attackDir;
		attackDirVec.y = 0;
		attackDirVec.Normalize();

		bool bIsBackstab = false;
		if (Vector3.Dot(CachedTransform.forward, attackDirVec) < cosByAngle)
		{
			damageMult *= BackstabMult;
			bIsBackstab = true;
		}

		// Example: 10 damage with modifier 1, resistance 1 and a backstab at the default 20 gives
		// 200.
		float totalDamage = damage * damageMult;
        if (usesBetterAI == true)
            // this line DOES 100% need to be called first
            betterAI.ProcessDamaging(totalDamage);
        
		// Totals of 0.5 or less stop here without touching hit points, though BetterAI has already
		// been told of them.
		if (Mathf.Abs(totalDamage) <= 0.5f) return;

		if (bAttackedByPlayer)
        {
			if (this.CachedGameObject.activeInHierarchy == true)
				StartCoroutine(ShowHealthBar());

			if (bIsBackstab)
				GameClient.player.PlayerStatistics.TotalBackstabsCount++;
		}
			
		hitPoints -= totalDamage;
		// Untyped damage shows no floating number, which keeps trims from ChangeMaxHP silent.
		if (damageType != Debuffs.DamageType.NOTYPE)
			HUD.Instance.Show3DLabel(CachedTransform.position, this.Height * 0.5f,
			                              Mathf.RoundToInt(totalDamage).ToString(),
			                              UI.GetDamageTypeColor(damageType), 0, false);

		// Refreshes where the older AI last saw its target when the hit came from that target.
		if (!usesBetterAI && attackerTransform == ai.target) 
			ai.realLastSeenPos = attackerTransform.position;

		attackDir2 = attackDir;
		attackerPos2 = attackerTransform.position;

		//Damage anti sniping effect
		AI attackerAI = attackerTransform.GetComponent<AI>();
		if (attackerAI == null)
		{
			if (!usesBetterAI && ai != null)
				ai.AntiSnipingAttackRangeMod = 3; // 3 times higher attack range
			else if (usesBetterAI && betterAI != null)
				betterAI.VisionProperties.AntiSnipingVisionMod = 3;
		}

		if (!usesBetterAI && ai)
		{
			if (bAttackedByPlayer)
				ai.wasShot = true;
			ai.OnHit(bAttackedByPlayer);
		}
		else if (usesBetterAI && betterAI != null)
		{ 
			betterAI.ProcessHit(attackerTransform, bAttackedByPlayer);
		}

		// Kill rewards go only to player kills; the anomaly is notified before Die runs.
		if (hitPoints <= 0)
        {
			if (bAttackedByPlayer)
				onKilledByPlayer();

			CripplingAnomaly.OnNPCDeath(this.gameObject);

			Die(false, impulse);
		}
		else if (hitSound)
		{
			if (!usesBetterAI)
				ai.SoundSource.PlayOneShot(hitSound);
			else
				betterAI.audioSource.PlayOneShot(hitSound);
		}
	}
	
	/// <summary>
	/// Non-directional damage used by debuffs and by ChangeMaxHP with a null attacker. It has no
	/// backstab, anti-sniping or health bar, and it reports hits to the AI without an attacker.
	/// </summary>
	public void ApplyDamage(Transform attacker, float damage, Debuffs.DamageType damageType, bool bAttackedByPlayer, DeathReason source, 
	                        bool bFromDebuff = false, bool bRangedAttack = false, float impulse = 0, Color? painColor = null)
	{
		if (hitPoints <= 0 || this.IsInvincible) return;
		float damageMult = 0;
		
		if (!DamageModificators.TryGetValue(damageType, out damageMult))
			damageMult = 1.0f;

		damageMult *= FullResistance;

		float totalDamage = damage * damageMult;
		if (Mathf.Abs(totalDamage) <= 0.5f) return;

		hitPoints -= totalDamage;
		if (damageType != Debuffs.DamageType.NOTYPE)
			HUD.Instance.Show3DLabel(CachedTransform.position, this.Height * 0.5f,
			                              Mathf.RoundToInt(totalDamage).ToString(),
			                              UI.GetDamageTypeColor(damageType), 0, false);

		if (hitPoints <= 0)
		{
			// A kill here pays rewards only when it comes from a debuff the player caused.
			if (bFromDebuff && bAttackedByPlayer)
				onKilledByPlayer();

			CripplingAnomaly.OnNPCDeath(this.gameObject);

			Die(false, impulse);
		}
		else
		{
			if (!usesBetterAI && ai)
			{
				ai.OnHit(false);
			}
			else if (usesBetterAI && betterAI != null)
			{ 
				betterAI.ProcessHit(null, false);
			}

			if (hitSound)
			{
				if (!usesBetterAI)
					ai.SoundSource.PlayOneShot(hitSound);
				else
					betterAI.audioSource.PlayOneShot(hitSound);
			}
		}
	}

	/// <summary>
	/// Skill points are the base times the day multiplier times every active challenge modifier for
	/// this ID, then rounded. Example: 10 * 1.5 * 2 = 30. Recipes are learned, and the popup is
	/// skipped when the same text is already shown or queued.
	/// </summary>
	private void onKilledByPlayer()
	{
		float skillPointsAmount = skillPoints;
		DayData dayData = DayBonusesData.S[GameClient.player.PlayerData.Day];
		if (dayData != null)
		{
			skillPointsAmount = skillPoints * dayData.GetMobSkillPointsMultiplier();
		}

		for (int i = 0; i < GameClient.player.tasksManager.ChallengeTasks.Count; ++i)
		{
			ChallengeTaskData challengeTaskData = GameClient.player.tasksManager.ChallengeTasks[i];
			if (challengeTaskData.State == BaseTaskData.States.ACTIVE && challengeTaskData.TargetSkillPointsModifier != 1.0f && challengeTaskData.TargetID == ID)
			{
				skillPointsAmount *= challengeTaskData.TargetSkillPointsModifier;
			}
		}
		skillPointsAmount = Mathf.Round(skillPointsAmount);

		if (skillPointsAmount > 0.0f)
		{
			GameClient.player.PlayerData.AddSkillPoints(Mathf.RoundToInt(skillPointsAmount));
			HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + skillPointsAmount, 1.0f, UIColors.Instance.ItemPickupMessageColor,
			                              "Items", "skill_points", String.Empty, String.Empty, UIPopupLabel.IconAlignTypes.LEFT);
		}

		bool bAtLeastOneRecipeLearned = false;
		for (int i = 0; i < LearnedRecipeIDs.Count; ++i)
		{
			int recipeID = LearnedRecipeIDs[i];
			if (GameClient.player.PlayerData.LearnRecipe(recipeID) == true)
			{
				bAtLeastOneRecipeLearned = true;
			}
		}

		string learnedNewRecipesText = Locale.Instance.Get("UI/LearnedNewRecipes");
		if (bAtLeastOneRecipeLearned == true && HUD.Instance != null && HUD.Instance.IsPopupMessageShownOrQueued(learnedNewRecipesText) == false)
		{
			HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.LEARNED_RECIPE, learnedNewRecipesText, 3f, UIColors.Instance.AvailableRecipeReportColor, String.Empty,
			                              String.Empty, String.Empty, String.Empty, UIPopupLabel.IconAlignTypes.LEFT);
		}

		// Send information to player tasks manager
		GameClient.player.tasksManager.OnMobKilled(ID, MobFamilyType);

		// Send information to player statistics
		GameClient.player.PlayerStatistics.RegisterKilledMob(ID);

		// Send statistics to unity analytics
		if (GlobalPlayerData.S.IsStoryMode() == true)
		{
			string customEventName = String.Empty;
			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY:
					customEventName = "Story killed mob";
					break;
				case GameModes.STORY2:
					customEventName = "Story2 killed mob";
					break;
				case GameModes.TUTORIAL:
					customEventName = "Tutorial killed mob";
					break;
			}

			string mobID = MobIdentifiers.S.GetValue(ID);
			UnityAnalytics.SendCustomEvent(customEventName, "ID", mobID);
		}
	}

	public void ChangeSatiation(float amount, DeathReason source) { }
	public void ChangeMorale(float amount, DeathReason source) {}
	public void ApplyDebuff(Debuffs.BaseDebuff debuffData) { debuffsController.ApplyDebuff(debuffData); }

    /// <summary>
    /// Raising the modifier lowers MaxHP. Example: default 100 with modifier 30 gives 70, so a mob
    /// at 90 takes 20 untyped damage. That trim still passes through FullResistance and the 0.5
    /// floor, and it can kill.
    /// </summary>
    public void ChangeMaxHP(float amount, DeathReason source)
    {
        MaxHPModificator += amount;
        if (hitPoints > MaxHP)
        {
            ApplyDamage(null, hitPoints - MaxHP, Debuffs.DamageType.NOTYPE, false, source, false, false, 0, new Color(0, 0, 0, 0));
        }
    }
	/// <summary>
	/// Uses MaxHP, so any MaxHPModificator is respected.
	/// </summary>
	public void Recover() { hitPoints = MaxHP; }

	/// <summary>
	/// Lets DeathLootSpawner drop the list for DropListID within DropRadius, then optionally
	/// instantiates DropsPrefab. The prefab's own position acts as an offset from the mob, since
	/// the mob's position is added to it.
	/// </summary>
	private void SpawnLoot()
	{
		lootSpawner.Die(DropListID, DropRadius);

		if (DropsPrefab != String.Empty)
		{
			GameObject g = (GameObject) Instantiate (ResourcesLoader.LoadGameObject(DropsPrefab));
            g.transform.parent = G.S.GetObjectParent(g);

			g.transform.position += CachedTransform.position;
			g.SetActive(true);
		}
	}

    /// <summary>
    /// fromAI true means the AI already ran its own death, so it is not called again. BetterAI can
    /// refuse by returning false, which aborts the whole death.
    /// </summary>
    public void Die(bool fromAI, float impulse = 0)
    {
		if (!fromAI)
		{
			if (!usesBetterAI)
			{
				ai.Die();
			}
			else
			{
				if (!betterAI.Die())
					return;
			}
		}

		debuffsController.ClearDebuffs(false);
		
		freeHealthBar();
		if (StateMeshRenderer != null)
			StateMeshRenderer.enabled = false;
		isShowingHealth = false;
		
		if (dieSound)
		{
			if (!usesBetterAI)
				ai.SoundSource.PlayOneShot(dieSound);
			else
				betterAI.audioSource.PlayOneShot(dieSound);
		}

		// A ragdoll replaces the mob only when a replacement prefab exists and the AI will not
		// play a death animation: BetterAI without HasDeathAnim, or the older AI lacking low-HP
		// animations or not at low health.
		if (deadReplacement && ((usesBetterAI && !betterAI.HasDeathAnim) || (!usesBetterAI && (!ai.HasLowHPAnimations || !IsLowHP))))
		{
			Transform obj = Instantiate (deadReplacement, transform.position, transform.rotation) as Transform;
			CopyTransformsRecurse(transform, obj);

			if (impulse > 0.01f)
			{
                // Just a fix for bodies not flying away when being killed with high knock back force
                RaycastHit hit;
                // Casts along the stored attack from the attacker's position; a rigidbody hit with
                // a nonzero x direction is pushed directly. Otherwise every child rigidbody named
                // "Chest" is pushed away from the attacker.
                if ((Physics.SphereCast(attackerPos2, 0.2f, attackDir2, out hit, 750, raymask) == true) &&
					hit.rigidbody && attackDir2.x != 0)
                {
                    hit.rigidbody.AddForce(attackDir2 * impulse, ForceMode.Impulse);
                }
                else
                {
                    Component[] rigids = obj.GetComponentsInChildren<Rigidbody>();
                    foreach (Rigidbody r in rigids)
                    {
                        if (r.transform.name == "Chest")
                        {
                            r.AddForce((myTransform.position - attackerPos2).normalized * impulse, ForceMode.Impulse);
                        }
                    }
                }
			}
			if (obj.GetComponent<RemoveBody>())
			{
				if (removeBody)
				{
					obj.GetComponent<RemoveBody>().enabled = true;
					obj.GetComponent<RemoveBody>().bodyStayTime = bodyStayTime;
				}
				else
				{
					obj.GetComponent<RemoveBody>().enabled = false;
				}
			}

            // Loot spawns before Dispose, while CachedTransform still holds the death position.
            SpawnLoot();
            Dispose();
		}
		else
		{
			// The older AI disposes this object through the callback when its animation ends;
			// BetterAI handles its own death playback.
			if (!usesBetterAI)
				ai.PlayDeathAnimation(delegate() { Dispose(); });
			else
				betterAI.PlayDead();
			
			SpawnLoot();
		}

	}

	/// <summary>
	/// Returns the bar to the HUD, calls RegisterTarget(this, 0, false), and clears the reference
	/// so repeated calls do nothing.
	/// </summary>
	private void freeHealthBar()
	{
		if (healthBar != null)
		{
            HUD.Instance.Free3DProgress(healthBar);
            HUD.Instance.RegisterTarget(this, 0, false);
			healthBar = null;
		}
	}

	/// <summary>
	/// Example: 42.3 of 100 gives factor 0.423 and the text "43 / 100", since the current value is
	/// rounded up; the ratio uses defaultHitPoints, not MaxHP.
	/// </summary>
	public HUD.ProgressData ProgressDataCallback()
	{
		HUD.ProgressData data = new HUD.ProgressData();
		data.ProgressFactor = hitPoints / defaultHitPoints;
		data.ProgressString = Mathf.CeilToInt(hitPoints).ToString() + " / " + Mathf.RoundToInt(defaultHitPoints).ToString();
		return data;
	}

	public float GetHeightOffset()
	{
		return 0.0f;
	}

	/// <summary>
	/// Walks the replacement hierarchy and pairs each child with a same-named child of the source;
	/// only transforms with a Collider take the source pose. Unmatched children and their subtrees
	/// are skipped.
	/// </summary>
	private static void CopyTransformsRecurse(Transform src, Transform dst)
	{
		if (dst.GetComponent<Collider>() != null)
		{
			dst.position = src.position;
			dst.rotation = src.rotation;
		}

		foreach (Transform child in dst)
		{
			// Match the transform with the same name
			var curSrc = src.Find(child.name);
			if(curSrc)
				CopyTransformsRecurse(curSrc, child);
		}
	}

	/// <summary>
	/// Explicit ISupportDebuffs members forward to the base MonoBehaviour so debuffs can run
	/// coroutines and read the transform.
	/// </summary>
	Coroutine ISupportDebuffs.StartCoroutine(IEnumerator s)
	{
		return base.StartCoroutine(s);
	}
	
	void ISupportDebuffs.StopCoroutine(string method)
	{
		base.StopCoroutine(method);
	}
	
	Transform ISupportDebuffs.CachedTransform
	{
		get
		{
			return base.CachedTransform;
		}
	}
	
	#region parameters

	public float MaxHPModificator
	{
		get { return _MaxHPModificator; }
		set { _MaxHPModificator = value; }
	}
	
    public float               HP { get { return hitPoints; } }
    /// <summary>
    /// Default minus modifier; with no modifier it equals defaultHitPoints.
    /// </summary>
    public float               MaxHP { get { return defaultHitPoints - MaxHPModificator; } }
    
    public string              Name { get { return ("Bot " + CachedGameObject.name); } }
	/// <summary>
	/// Example: setting true twice then false once leaves the counter at 1, so the mob stays
	/// paralyzed until a second false.
	/// </summary>
	public bool                IsParalyzed { get { return _isParalyzed > 0; } set { _isParalyzed = Mathf.Max(_isParalyzed + (value ? 1 : -1), 0); } }
    public bool                IsKnockedDown { get { return _isKnockedDown > 0; } set { _isKnockedDown = Mathf.Max(_isKnockedDown + (value ? 1 : -1), 0); } }
    
    public float               SlowdownMultiplier { get { return _SlowdownMultiplier; } set { _SlowdownMultiplier = value; } }
    public float               MeleeDamageMultiplier { get { return _MeeleeDamageMultiplier; } set { _MeeleeDamageMultiplier = value; } }
    public float               WeaponDurabMultiplier { get { return _WeaponDurabMultiplier; } set { _WeaponDurabMultiplier = value; } }
    public float               ArmorDurabMultiplier { get { return _ArmorDurabMultiplier; } set { _ArmorDurabMultiplier = value; } }
    public float               DrunkMultiplier { get { return _DrunkMultiplier; } set { _DrunkMultiplier = value; } }
    public float               StrengthMultiplier { get { return _StrengthMultiplier; } set { _StrengthMultiplier = value; } }
    public float               VitalityMultiplier { get { return _VitalityMultiplier; } set { _VitalityMultiplier = value; } }
    public float               FullResistance { get { return _OverallResistance; } set { _OverallResistance = value; } }
    public float               StaminaMultiplier { get { return _StaminaMultiplier; } set { _StaminaMultiplier = value; } }
    public float               OverweightValue { get; set; }
    public float               SilencerMult { get { return _SilencerMult; } set { _SilencerMult = value; } }
    public float               BlackoutPower { get { return _BlackoutPower; } set { _BlackoutPower = value; } }
    public float               InvisibleMult { get { return _InvisibleMult; } set { _InvisibleMult = value; } }
    
    #region not used
    
    public float               CraftSpeedMultiplier { get { return 1.0f; } set { } }
    public float               AccuracyMultiplier { get { return (float)1.0f; } set { } }
    public float               RecoilMultiplier { get { return (float)1.0f; } set { } }
    public float               RadiationMult { get { return 1.0f; } set { } }
    public bool                RadiationBlock { get { return false; } set { } }
    public bool                MoraleReductionBlock { get { return false; } set { } }
    public bool                IsPlayer { get { return false; } }
    #endregion
    
    /// <summary>
    /// True when the position is in front of the camera and inside the horizontal viewport range.
    /// The vertical range is not checked, and the result is false before initialize sets
    /// mainCamera.
    /// </summary>
    public bool                IsVisibleByPlayer()
                                    {
        if (CachedTransform == null || mainCamera == null)
            return false;

        Vector3 bla = mainCamera.WorldToViewportPoint(CachedTransform.position);

        return (bla.z > 0.0f &&
                bla.x > 0.0f && bla.x < 1.0f);
    }
	/// <summary>
	/// The active AI's height scaled by this object's local Y scale; 0 when neither AI is present.
	/// </summary>
	public float Height
	{
		get
		{
			float height = 0.0f;
			if (ai != null)
				height = ai.Height;
			else if (betterAI != null)
				height = betterAI.Height;

			return height * CachedTransform.localScale.y;
		}
	}
	#endregion

	/// <summary>
	/// Returns the live list itself, or null when no bot with that ID is registered; ID -1 returns
	/// every bot.
	/// </summary>
	public static List<CharacterDamage> GetBotsByID(int id)
	{
		List<CharacterDamage> l = BotsMap.ContainsKey(id) ? BotsMap[id] : null;
		return l;
	}
	
	public bool IsRealTime()
	{
		return true;
	}
	
	public Vector3 GetPosition()
	{
		return CachedTransform.position;
	}
}
