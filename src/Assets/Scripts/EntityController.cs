/*
 * Implements resource entities that take hits, lose HP and drop loot, and keeps them in shared
 * static registries. Awake rolls MaxHP and fills HP, then adds the instance to EntitiesSet and to
 * the per-type set in ActiveEntitiesMap. OnMovedToCache undoes that registration and returns an
 * EntityControllerState snapshot, and OnRestoredFromCache reverses both. Start caches the player
 * transform, which Update and updateProgress need for their distance checks. Update auto-hides the
 * 3D HP bar, throttles its distance check and fades the outline with distance. ProcessHit and
 * SpawnItems spawn optional prefabs and loot items on the ground.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

/** Base class for resources - rocks, trees, bushes and mushrooms. These entities can be chopped, harvested or mined and can drop items.
 */
public abstract class EntityController : RespawnableObject, IInteractiveEntity, IUITarget
{
	#region TYPES
	/// <summary>
	/// Each value keys ActiveEntitiesMap and EntityHitsMap; OnBeforeStateChange enumerates every
	/// value to build one active set per type.
	/// </summary>
	public enum EntityTypes
	{
		TREE = 0,
		BUSH,
		ROCK,
		GRASS,
		MUSHROOM,
		FENCE,
		DOOR,
		PIPE,
		BARREL,
		POWER_SOURCE,
		BEAM,
		WALL,
		ROOF
	}
	#endregion

	#region CONSTANTS
	/// <summary>
	/// Squared distances avoid square roots. The outline is full width up to 3 units and fades
	/// linearly to zero at 6, so a squared distance of 22.5 gives 1 - (22.5-9)/(36-9) = 0.5, half
	/// width.
	/// </summary>
	private const float MaxOutlineVisibilitySquareDistance = 3.0f*3.0f;
	private const float TotalOutlineVisibilitySquareDistance = 6.0f*6.0f;
	#endregion
	
	#region FIELDS
	/// <summary>
	/// Holds each entity that is neither destroyed nor cached; it is filled in Awake and
	/// OnRestoredFromCache and emptied in OnDestroy and OnMovedToCache.
	/// </summary>
	public static HashSet<EntityController> EntitiesSet = new HashSet<EntityController>();
	/// <summary>
	/// Filled lazily with an empty set for every EntityTypes value the first time
	/// OnBeforeStateChange runs; shared by all instances.
	/// </summary>
	public static Dictionary<EntityTypes, HashSet<EntityController>> ActiveEntitiesMap = new Dictionary<EntityTypes, HashSet<EntityController>>();
	/// <summary>
	/// Hit counters per entity type and weapon type, incremented only through RegisterHit.
	/// </summary>
	public static Dictionary<EntityTypes, Dictionary<WeaponItem.Types, int>> EntityHitsMap =
		new Dictionary<EntityTypes, Dictionary<WeaponItem.Types, int>>();
	
	/** Entity type. */
	public EntityTypes Type = EntityTypes.TREE;
	/** min-max HP values */
	public float[] MaxHPrange = new float [] { 80, 100 };
	/** Item drop list for this resource. */
	[SerializeField]
	[HideInInspector]
	public int DropListID = -1;
	/** Multiplier to min-max. */
	public float DropRadiusMultiplier = 0.5f;
	/// <summary>
	/// Added to 1.0 as the height of the damage label shown by OnDamageTaken.
	/// </summary>
	public float TextOffset = 0.0f;
	
	/// <summary>
	/// Returned by GetDamageMultiplier and compared by IsOptimalWeaponType to suggest a better
	/// carried weapon.
	/// </summary>
	public float AxeWeaponDamageModificator = 1.0f;
	public float FlashlightWeaponDamageModificator = 1.0f;
	public float MeleeWeaponDamageModificator = 1.0f;
	public float PickaxeWeaponDamageModificator = 1.0f;
	public float StickWeaponDamageModificator = 1.0f;
	public float UnarmedWeaponDamageModificator = 1.0f;
	
	/// <summary>
	/// Read by GetDurabilityModifier; there is no unarmed entry, so NONE falls through to the
	/// default of 1.
	/// </summary>
	public float AxeWeaponDurabilityModificator = 1.0f;
	public float FlashlightWeaponDurabilityModificator = 1.0f;
	public float MeleeWeaponDurabilityModificator = 1.0f;
	public float PickaxeWeaponDurabilityModificator = 1.0f;
	public float StickWeaponDurabilityModificator = 1.0f;
	
	/// <summary>
	/// When set, Update overrides its "_Outline" shader float every frame through a property block,
	/// leaving the shared material untouched.
	/// </summary>
	public MeshRenderer OutlineMesh = null;
	
	/// <summary>
	/// Optional anchor that GetPosition and the progress bar's starting position use instead of the
	/// entity's own transform.
	/// </summary>
	public Transform ProgressBarLink;
	
	public AudioClip hitSound;
	
	/// <summary>
	/// When false, the IsProgressBarActive setter ignores writes and Update skips all progress
	/// handling.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public bool AllowProgressBar = true;
	/// <summary>
	/// Squared once in Awake into sqrProgressVisibilityDistance, so changes made after Awake do not
	/// reach updateProgress.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public float ProgressVisibilityDistance = 10.0f;
	[SerializeField]
	[HideInInspector]
	public float ProgressHeightOffset = 1.7f;
	
	/// <summary>
	/// A percentage compared with Random.Range(0, 100) in ProcessHit, together with a minimum
	/// player day; a value of 15 passes about 15% of hits.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public float OnHitSpawnProbability = 15.0f;
	[HideInInspector]
	[SerializeField]
	public string OnHitSpawnPrefab = string.Empty;
	[SerializeField]
	[HideInInspector]
	public int OnHitSpawnMinDay = 4;
	/// <summary>
	/// This and the next setting are copied onto the StreamingObject that ProcessHit registers,
	/// along with OnHitSpawnMinDist as MinDisappearSqrDist.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public bool OnHitSpawnCheckAngle = true;
	[SerializeField]
	[HideInInspector]
	public float OnHitSpawnSpawnMaxCos = 0.7f;
	[HideInInspector]
	[SerializeField]
	public float OnHitSpawnMinDist = 25.0f;
	
	/// <summary>
	/// The after-death settings mirror the on-hit ones and are read by SpawnItems instead of
	/// ProcessHit.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public float AfterDeathSpawnProbability = 15.0f;
	[HideInInspector]
	[SerializeField]
	public string SpawnAfterDeathPrefab = string.Empty;
	[SerializeField]
	[HideInInspector]
	public int AfterDeathSpawnMinDay = 4;
	[SerializeField]
	[HideInInspector]
	public bool AfterDeathCheckAngle = true;
	[SerializeField]
	[HideInInspector]
	public float AfterDeathSpawnMaxCos = 0.7f;
	[HideInInspector]
	[SerializeField]
	public float AfterDeathSpawnMinDist = 25.0f;
    /** Prefab object for distant location (white icon). */
    [HideInInspector]
    [SerializeField]
    public GameObject DistantObject;
    /** Gameobject within prefab, active when the entity is close. */
    [HideInInspector]
    [SerializeField]
    public GameObject CloseObject;
    /** Max entity health. */
    [NonSerialized]
    [HideInInspector]
    public float MaxHP = 0.0f;
    /** Current entity health. */
    [NonSerialized]
    [HideInInspector]
    public float HP = 0.0f;

    protected AudioSource audioSource;
    protected CapsuleCollider capsuleCollider;
    /// <summary>
    /// Set to the entity's own collider in Awake, or to the first collider found in its children
    /// when it has none.
    /// </summary>
    protected Collider collision;
	
	/// <summary>
	/// The weapon types IsOptimalWeaponType may suggest; FLASHLIGHT is absent, so it is never
	/// suggested even with a high multiplier.
	/// </summary>
	private readonly HashSet<WeaponItem.Types> SupportedWeaponTypes = new HashSet<WeaponItem.Types>(new WeaponItem.Types[]
	{
		WeaponItem.Types.AXE,
		WeaponItem.Types.MELEE,
		WeaponItem.Types.NONE,
		WeaponItem.Types.PICKAXE,
		WeaponItem.Types.STICK
	});

    /// <summary>
    /// Scratch set shared by all instances, refilled in IsOptimalWeaponType with the supported
    /// weapon types the player carries.
    /// </summary>
    private static HashSet<WeaponItem.Types> weaponTypesSet = new HashSet<WeaponItem.Types>();
    /// <summary>
    /// Write-only; sets castShadows on every MeshRenderer on this object and its children.
    /// </summary>
    public bool AreShadowsEnabled
    {
        set
        {
            MeshRenderer rootMesh = GetComponentInChildren<MeshRenderer>();
            MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
            if (rootMesh != null)
                rootMesh.castShadows = value;
            for (int i = 0; i < meshes.Length; i++)
                meshes[i].castShadows = value;
        }
    }
    
    /// <summary>
    /// The "_Outline" property ID, resolved once by the first Awake that has an OutlineMesh and
    /// reused by every instance.
    /// </summary>
    private static int shaderOutlinePropertyID = -1;
    /// <summary>
    /// The HUD-owned bar, or null while hidden; only updateProgress creates it and only
    /// freeProgress releases it.
    /// </summary>
    private ThreeDimensionalProgress progress = null;
    private MaterialPropertyBlock outlinePropertyBlock = null;
    private FPSPlayer fpsPlayer = null;
    private Transform playerTransform = null;
    /// <summary>
    /// Replaced in Awake by the material's own "_Outline" value, so fading scales from the authored
    /// width.
    /// </summary>
    private float defaultOutlineWidth = 0.003f;
    private float sqrProgressVisibilityDistance = 0.0f;
    /// <summary>
    /// Lets Update call updateProgress at most once every 0.1 seconds.
    /// </summary>
    private float nextVisibilityCheckTime = 0.0f;
    /// <summary>
    /// Zero means no auto-hide is pending; otherwise it holds the Time.time at which Update
    /// switches the bar off.
    /// </summary>
    private float progressBarHidingTime = 0.0f;
    private bool bProgressBarIsActive = false;
	#endregion

    #region PROPERTIES
    /// <summary>
    /// Projects the entity into the main camera's viewport. It is visible only when z &gt; 0 (in
    /// front of the camera) and x and y lie strictly between 0 and 1. A point behind the camera has
    /// negative z and returns false.
    /// </summary>
    public bool IsVisibleByPlayer
    {
        get
        {
            if (CachedTransform == null)
                return false;
            Vector3 positionInViewport = FPSPlayer.Instance.mainCamera.WorldToViewportPoint(CachedTransform.position);
            return positionInViewport.z > 0.0f && positionInViewport.x > 0.0f && positionInViewport.x < 1.0f && positionInViewport.y > 0.0f && positionInViewport.y < 1.0f;
        }
    }
    /// <summary>
    /// Setting true starts an auto-hide deadline of now plus the game's hiding time; setting false
    /// clears it to 0. updateProgress runs first so the bar is created or freed before the HUD
    /// registers the same deadline.
    /// </summary>
    public bool IsProgressBarActive
    {
        get { return bProgressBarIsActive; }
        set
        {
            if (!AllowProgressBar)
                return;
            bProgressBarIsActive = value;
            updateProgress();
            progressBarHidingTime = bProgressBarIsActive ? (Time.time + GameSettings.S.InteractiveEntitiesProgressBarHidingTime) : 0.0f;
            HUD.Instance.RegisterTarget(this, progressBarHidingTime, bProgressBarIsActive);
        }
    }
    #endregion
    
    #region METHODS
    /// <summary>
    /// Creates the inner dictionary on the first hit for a type. Two axe hits on a tree leave
    /// EntityHitsMap[TREE][AXE] at 2.
    /// </summary>
    public static void RegisterHit(EntityTypes entityType, WeaponItem.Types weaponType)
	{
		Dictionary<WeaponItem.Types, int> weaponTypeHits = null;
		if (!EntityHitsMap.TryGetValue(entityType, out weaponTypeHits))
		{
			weaponTypeHits = new Dictionary<WeaponItem.Types, int>();
			EntityHitsMap.Add(entityType, weaponTypeHits);
		}
		
		if (!weaponTypeHits.ContainsKey(weaponType))
			weaponTypeHits.Add(weaponType, 1);
		else
			weaponTypeHits[weaponType]++;
	}
    
    public bool IsRealTime()
    {
        return false;
    }

    /// <summary>
    /// Used as the UI target position; the ProgressBarLink anchor takes priority when assigned.
    /// </summary>
    public Vector3 GetPosition()
    {
        return (ProgressBarLink != null) ? (ProgressBarLink.position) : (CachedTransform.position);
    }

    public float GetInteractionButtonHeightOffset()
    {
        return 0.0f;
    }

    protected virtual bool isOutlineAllowed()
    {
        return false;
    }

    /// <summary>
    /// The order matters: MaxHP must be rolled before Reset copies it into HP. For example, range
    /// {80, 100} with a roll of 93.7 is floored to 93, and HP becomes 93.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        audioSource = GetComponent<AudioSource>();
        capsuleCollider = GetComponent<CapsuleCollider>();
		collision = base.collider;
		if (collision == null)
			collision = GetComponentInChildren<Collider>();
        MaxHP = Mathf.Floor(Random.Range(MaxHPrange[0], MaxHPrange[1]));
        Reset();
        sqrProgressVisibilityDistance = ProgressVisibilityDistance * ProgressVisibilityDistance;
        // Only ever turns shadows off here, following the player's dynamic-shadow setting.
        if (!GlobalPlayerData.S.Settings.ShowDynamicObjectsShadows)
            AreShadowsEnabled = false;
        if (OutlineMesh != null)
        {
            if (shaderOutlinePropertyID == -1)
                shaderOutlinePropertyID = Shader.PropertyToID("_Outline");
            outlinePropertyBlock = new MaterialPropertyBlock();
            defaultOutlineWidth = OutlineMesh.sharedMaterial.GetFloat(shaderOutlinePropertyID);
        }
		
		// Registration comes last so the sets never hold a half-initialised entity.
		EntitiesSet.Add(this);
        OnBeforeStateChange(true);
    }
    
    // Use this for initialization
    protected virtual void Start()
    {
        // Update and updateProgress dereference playerTransform, so they depend on this having
        // run.
        fpsPlayer = FPSPlayer.Instance;
        playerTransform = fpsPlayer.CachedTransform;
        if (MasterSpawner.isInstantiated() && !MasterSpawner.S.UseNewSpawnConcept && DistantObject != null)
            DistantObject.SetActive(false);
    }
    
    // Update is called once per frame
    protected virtual void Update()
    {
        if (AllowProgressBar)
        {
            // Once the deadline passes, the setter hides the bar and frees it through
            // updateProgress.
            if (progressBarHidingTime != 0.0f && Time.time >= progressBarHidingTime)
            {
                IsProgressBarActive = false;
                progressBarHidingTime = 0.0f;
            }
                if (bProgressBarIsActive && progress != null)
                {
                    bool lineOfSightVisibility = true;
                    progress.Visible = lineOfSightVisibility;
                }
            // Rechecks distance periodically so the bar appears or disappears as the player moves
            // without registering a new hit.
            if (Time.time >= nextVisibilityCheckTime)
            {
                updateProgress();
                nextVisibilityCheckTime = Time.time + 0.1f;
            }
        }
        
        if (OutlineMesh != null)
        {
            Vector3 entityPosition = CachedTransform.position;
            // If the height gap is within half the player's collider height, the entity's y is
            // replaced by the player's so only horizontal distance counts. With a collider 2 tall,
            // an entity 0.8 lower is treated as level with the player.
            if (Mathf.Abs(playerTransform.position.y - entityPosition.y) <= fpsPlayer.Collision.bounds.size.y * 0.5f)
                entityPosition.y = playerTransform.position.y;
            float squareDistanceToPlayer = (entityPosition - playerTransform.position).sqrMagnitude;
            float outlineWidth = 0.0f;
            
            // The width stays 0 unless a subclass allows outlines; the block is still written,
            // which clears the outline when it is disallowed or beyond 6 units.
            if (isOutlineAllowed())
            {
                if (squareDistanceToPlayer <= MaxOutlineVisibilitySquareDistance)
                    outlineWidth = defaultOutlineWidth;
                else if (squareDistanceToPlayer <= TotalOutlineVisibilitySquareDistance)
                    outlineWidth = defaultOutlineWidth * (1 - (squareDistanceToPlayer - MaxOutlineVisibilitySquareDistance)/(TotalOutlineVisibilitySquareDistance - MaxOutlineVisibilitySquareDistance));
            }
            
            // Clearing first leaves the block holding only the outline width.
            outlinePropertyBlock.Clear();
            outlinePropertyBlock.SetFloat(shaderOutlinePropertyID, outlineWidth);
            OutlineMesh.SetPropertyBlock(outlinePropertyBlock);
        }
    }
    
    /// <summary>
    /// Performs the same release and deregistration as OnMovedToCache so destroyed entities leave
    /// no stale HUD bar or set entry.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (AllowProgressBar)
            freeProgress();
		
		EntitiesSet.Remove(this);
        OnBeforeStateChange(false);
    }
    
    /// <summary>
    /// Frees the HUD bar, leaves both registries and deactivates the object, then returns HP, MaxHP
    /// and pose for OnRestoredFromCache. DropsCount keeps its default of 0.
    /// </summary>
    public override IRespawnableObjectState OnMovedToCache()
    {
        base.OnMovedToCache();
        if (AllowProgressBar)
            freeProgress();
		
		EntitiesSet.Remove(this);
        OnBeforeStateChange(false);
        CachedGameObject.SetActive(false);
        return new EntityControllerState()
        {
            HP = HP,
            MaxHP = MaxHP,
            Position = CachedTransform.position,
            EulerAngles = CachedTransform.eulerAngles
        };
    }
    
    /// <summary>
    /// A non-null state restores HP and pose exactly. A null state rerolls MaxHP and refills HP as
    /// Awake does. Either way the bar starts hidden before the entity re-registers and reactivates.
    /// </summary>
    public override void OnRestoredFromCache(IRespawnableObjectState state)
    {
        base.OnRestoredFromCache(state);
        if (state != null)
        {
            // The direct cast throws InvalidCastException if the state is any other
            // IRespawnableObjectState implementation.
            EntityControllerState entityControllerState = (EntityControllerState)state;
            MaxHP = entityControllerState.MaxHP;
            HP = entityControllerState.HP;
            CachedTransform.position = entityControllerState.Position;
            CachedTransform.eulerAngles = entityControllerState.EulerAngles;
        }
        else
        {
            MaxHP = Mathf.Floor(Random.Range(MaxHPrange[0], MaxHPrange[1]));
            Reset();
        }
        bProgressBarIsActive = false;
        progressBarHidingTime = 0.0f;
		
		EntitiesSet.Add(this);
        OnBeforeStateChange(true);
        CachedGameObject.SetActive(true);
    }
    
    public override bool IsInteractiveEntity()
    {
        return true;
    }
    
    /// <summary>
    /// Always reports this entity as interactive and returns its Type.
    /// </summary>
    public override bool IsInteractiveEntity(out EntityTypes entityType)
    {
        entityType = Type;
        return true;
    }
    
    public virtual void OnTimeSkipped(float seconds)
    {
    }
    
    /// <summary>
    /// The bar shows only while active and within ProgressVisibilityDistance, using the same height
    /// snapping as the outline. A distance of 10 compares squared distances against 100. The bar is
    /// created on demand and freed when hidden.
    /// </summary>
    private void updateProgress()
    {
        bool showProgress = bProgressBarIsActive;
        if (showProgress)
        {
            Vector3 entityPosition = CachedTransform.position;
            if (Mathf.Abs(playerTransform.position.y - entityPosition.y) <= fpsPlayer.Collision.bounds.size.y * 0.5f)
                entityPosition.y = playerTransform.position.y;
            float squareDistanceToPlayer = (entityPosition - playerTransform.position).sqrMagnitude;
            showProgress = squareDistanceToPlayer <= sqrProgressVisibilityDistance;
        }
        if (showProgress && progress == null)
        {
            Vector3 progressStartingPosition = (ProgressBarLink != null) ? (ProgressBarLink.position) : (CachedTransform.position);
            // Passing ProgressDataCallback lets the HUD pull the current HP whenever it redraws.
            progress = HUD.Instance.Register3DProgress(progressStartingPosition, ProgressHeightOffset, UIColors.Instance.CampFireLabelColor, ProgressDataCallback);
        }
        else if (!showProgress && progress != null)
        {
            freeProgress();
        }
        if (progress != null)
            progress.UpdateProgress();
    }
	
	/// <summary>
	/// Add and remove are guarded by Contains, so repeated calls with the same flag have no effect.
	/// The set is chosen by the current Type.
	/// </summary>
	public override void OnBeforeStateChange(bool bActive)
	{
		if (ActiveEntitiesMap.Count == 0)
		{
			foreach (int type in Enum.GetValues(typeof(EntityTypes)))
				ActiveEntitiesMap.Add((EntityTypes)type, new HashSet<EntityController>());
		}
		
		HashSet<EntityController> targetActiveSet = ActiveEntitiesMap[this.Type];
		bool bHasInSet = targetActiveSet.Contains(this);
		if (bActive && !bHasInSet)
			targetActiveSet.Add(this);
		else if (!bActive && bHasInSet)
			targetActiveSet.Remove(this);
	}
    
    /// <summary>
    /// Refills HP to the existing MaxHP without rerolling it, and drops any pending bar state.
    /// </summary>
    protected override void OnResetSettings()
    {
        bProgressBarIsActive = false;
        progressBarHidingTime = 0.0f;
        Reset();
    }
    
    protected virtual void Reset()
    {
        HP = MaxHP;
    }

    /// <summary>
    /// Damage below 0.5 rounds to 0 and shows no label; 12.6 shows as "13". Trees pass a flag to
    /// the HUD label.
    /// </summary>
    protected void OnDamageTaken(float damage)
    {
        // here goes logic for displaying the damage amount above the entity being hit
        int roundedDamage = Mathf.RoundToInt(damage);
        if (roundedDamage < 1)
            return;
        bool isTree = Type == EntityTypes.TREE;

        HUD.Instance.Show3DLabel(CachedTransform.position, 1.0f + TextOffset, roundedDamage.ToString(),
                                                        UI.GetDamageTypeColor(Debuffs.DamageType.PHYSICAL), 0.0f, isTree);
    }
    
    /// <summary>
    /// Requires the player's day to reach OnHitSpawnMinDay and a random roll within the
    /// probability. The prefab is placed by casting down from 3 units above the entity, then queued
    /// with SpawnRandomizerServer.
    /// </summary>
    public void ProcessHit()
    {
        if (OnHitSpawnPrefab != null && GameClient.player.PlayerData.Day >= OnHitSpawnMinDay && OnHitSpawnProbability >= Random.Range(0.0f, 100.0f))
        {
            GameObject go = Resources.Load<GameObject>(OnHitSpawnPrefab);
            if (go != null)
            {
                go = (GameObject)Instantiate(go);
                ProcessRaycast(CachedTransform.position + Vector3.up * 3.0f, go);
                StreamingObject streamObject = SpawnRandomizerServer.RegisterPrefabObject(go, OnHitSpawnPrefab);
                streamObject.MinDisappearSqrDist = OnHitSpawnMinDist;
                streamObject.CheckAngle = OnHitSpawnCheckAngle;
                streamObject.MaxDotValue = OnHitSpawnSpawnMaxCos;
                SpawnRandomizerServer.DelayItemSpawn(streamObject);
            }
        }
    }
	
	/// <summary>
	/// Weapon types without a case, including any added later, get 0.
	/// </summary>
	public float GetDamageMultiplier(WeaponItem.Types weaponType)
	{
		float modifier = 0.0f;
		switch (weaponType)
		{
		case WeaponItem.Types.AXE:
			modifier = AxeWeaponDamageModificator;
			break;
		case WeaponItem.Types.FLASHLIGHT:
			modifier = FlashlightWeaponDamageModificator;
			break;
		case WeaponItem.Types.MELEE:
			modifier = MeleeWeaponDamageModificator;
			break;
		case WeaponItem.Types.NONE:
			modifier = UnarmedWeaponDamageModificator;
			break;
		case WeaponItem.Types.PICKAXE:
			modifier = PickaxeWeaponDamageModificator;
			break;
		case WeaponItem.Types.STICK:
			modifier = StickWeaponDamageModificator;
			break;
		default:
			break;
		}
		return modifier;
	}
	
	/// <summary>
	/// Unlike the damage multiplier, unlisted types, including NONE, default to 1.
	/// </summary>
	public float GetDurabilityModifier(WeaponItem.Types weaponType)
	{
		float modifier = 1.0f;
		switch (weaponType)
		{
		case WeaponItem.Types.AXE:
			modifier = AxeWeaponDurabilityModificator;
			break;
		case WeaponItem.Types.FLASHLIGHT:
			modifier = FlashlightWeaponDurabilityModificator;
			break;
		case WeaponItem.Types.MELEE:
			modifier = MeleeWeaponDurabilityModificator;
			break;
		case WeaponItem.Types.PICKAXE:
			modifier = PickaxeWeaponDurabilityModificator;
			break;
		case WeaponItem.Types.STICK:
			modifier = StickWeaponDurabilityModificator;
			break;
		default:
			break;
		}
		return modifier;
	}
	
	/// <summary>
	/// Gathers the supported weapon types the player carries, then looks for one whose damage
	/// multiplier is strictly higher than the given weapon's. For example, a pickaxe at 2 against a
	/// carried axe at 3 returns false with AXE. With the axe at 0.5 it returns true with NONE.
	/// </summary>
	public bool IsOptimalWeaponType(WeaponItem.Types weaponType, out WeaponItem.Types optimalWeaponType)
	{
		optimalWeaponType = WeaponItem.Types.NONE;
		float weaponTypeModifier = GetDamageMultiplier(weaponType);
		float optimalModifier = weaponTypeModifier;
		List<Item> weapons = GameClient.player.Inventory.GetItemsByType(Item.Types.WEAPON);
		if (weapons != null)
		{
			weaponTypesSet.Clear();
			for (int i = 0; i < weapons.Count; i++)
			{
				WeaponItem weapon = (WeaponItem)weapons[i];
				if (!SupportedWeaponTypes.Contains(weapon.WeaponType))
					continue;
				weaponTypesSet.Add(weapon.WeaponType);
				// Stops scanning the inventory once every supported type has been seen.
				if (weaponTypesSet.Count == SupportedWeaponTypes.Count)
					break;
			}
		}
		foreach (WeaponItem.Types supportedWeaponType in SupportedWeaponTypes)
		{
			float newModifier = GetDamageMultiplier(supportedWeaponType);
			if (newModifier > optimalModifier && weaponTypesSet.Contains(supportedWeaponType))
			{
				optimalModifier = newModifier;
				optimalWeaponType = supportedWeaponType;
			}
		}
		return optimalWeaponType == WeaponItem.Types.NONE;
	}
	
	/// <summary>
	/// Returns the bar to the HUD and drops the reference so updateProgress can create a fresh one
	/// later.
	/// </summary>
	private void freeProgress()
	{
		if (progress != null)
		{
			HUD.Instance.Free3DProgress(progress);
			progress = null;
		}
	}
	
	/// <summary>
	/// Label heights per type; subclasses may override them.
	/// </summary>
	public virtual float GetHeightOffset()
	{
		if (Type == EntityTypes.TREE)
			return 1.5f;
		if (Type == EntityTypes.DOOR)
			return 1.8f;
		if (Type == EntityTypes.BEAM || Type == EntityTypes.ROOF || Type == EntityTypes.WALL)
			return 2.0f;
		if (Type == EntityTypes.ROCK)
			return 0.5f;
		return 1.0f;
	}

	/// <summary>
	/// HP 42.3 of 93 gives a factor of about 0.455 and the text "43 / 93", since HP is rounded up
	/// and MaxHP to nearest.
	/// </summary>
	public HUD.ProgressData ProgressDataCallback()
	{
		HUD.ProgressData data = new HUD.ProgressData();
		data.ProgressFactor = HP / MaxHP;
		data.ProgressString = Mathf.CeilToInt(HP) + " / " + Mathf.RoundToInt(MaxHP);
		return data;
	}
    
    /// <summary>
    /// Casts straight down against layer 10 only. On a hit the object is placed 0.1 above the hit
    /// point; on a miss it stays at the given position. It is then parented under
    /// G.S.GetObjectParent.
    /// </summary>
    private void ProcessRaycast(Vector3 position, GameObject go)
    {
        Transform t = go.transform;
        RaycastHit hit;

        int layerMask = 1 << 10;
        if (Physics.Raycast(position, -Vector3.up, out hit, float.PositiveInfinity, layerMask))
            position = hit.point + Vector3.up * 0.1f;
        
        t.position = position;
        t.parent = G.S.GetObjectParent(go);
    }
    
    /// <summary>
    /// First rolls the optional after-death prefab the same way ProcessHit does. Loot is generated
    /// only when DropListID is at least 0, and each unit of each item becomes its own pickup.
    /// </summary>
    protected void SpawnItems()
    {
        if (SpawnAfterDeathPrefab != null && GameClient.player.PlayerData.Day >= AfterDeathSpawnMinDay && AfterDeathSpawnProbability >= Random.Range(0.0f, 100.0f))
        {
            GameObject go = Resources.Load<GameObject>(SpawnAfterDeathPrefab);
            if (go != null)
            {
                go = (GameObject)Instantiate(go);
                ProcessRaycast(CachedTransform.position + Vector3.up * 3.0f, go);
                StreamingObject streamObject = SpawnRandomizerServer.RegisterPrefabObject(go, SpawnAfterDeathPrefab);
                streamObject.MinDisappearSqrDist = AfterDeathSpawnMinDist;
                streamObject.CheckAngle = AfterDeathCheckAngle;
                streamObject.MaxDotValue = AfterDeathSpawnMaxCos;
                SpawnRandomizerServer.DelayItemSpawn(streamObject);
            }
        }

        if (DropListID < 0)
            return;
        // create loot
        ItemsStorage items = GameClient.player.GenerateChest(DropListID, null);
        float maxHeight = 0.5f;
        Vector3 topPosition = CachedTransform.position;
        // Without a capsule, drops start at the entity's origin with a 0.5 stack height. With one,
        // they start at the capsule centre moved down by half its height along the entity's
        // rotation, and may stack up to the full height.
        if (capsuleCollider != null)
        {
            maxHeight = capsuleCollider.height;
            topPosition += CachedTransform.rotation * (capsuleCollider.center - (Vector3.up * capsuleCollider.height / 2f));
        }
        Vector3 topDirection = CachedTransform.rotation * Vector3.up;
        float accumulatedHeight = 0.0f;
        for (int i = 0; i < items.ItemsCount; i++)
        {
            Item item = items[i];
            GameObject go = ResourcesLoader.LoadGameObject("Pickups/" + item.PrefabName);
            if (go == null)
            {
                Debug.LogError("Could not load prefab " + item.PrefabName + " for tree loot");
                continue;
            }
            for (int j = 0; j < item.Amount; j++)
            {
                GameObject inst = (GameObject)Instantiate(go);
                // Artifact pickups receive only the item ID. Others receive a clone with Amount 1,
                // so a stack of 3 becomes three single pickups.
                if (item.sourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
                {
                    ArtifactPickup artPickup = inst.GetComponent<ArtifactPickup>();
                    artPickup.ArtId = item.ID;
                }
                else
                {
                    Item clonedItem = item.Clone();
                    clonedItem.Amount = 1;
                    inst.GetComponent<PickupObject>().SetItemData(clonedItem);
                }
                // Tree drops are spread up the trunk axis in random 0.5 to 1.5 steps and wrap to 0
                // past maxHeight; each is then dropped to the ground by the raycast. With
                // maxHeight 4: 0, 1.2, 2.5, 3.9, then 4.8 wraps to 0.
                if (Type == EntityTypes.TREE)
                {
                    ProcessRaycast(topPosition + topDirection * accumulatedHeight, inst);
                    accumulatedHeight += UnityEngine.Random.Range(0.5f, 1.5f);
                    if (accumulatedHeight > maxHeight)
                        accumulatedHeight = 0.0f;
                }
                else
                {
                    // Other entities scatter drops in a horizontal disc. The radius is the capsule
                    // radius times DropRadiusMultiplier (0.6 × 0.5 = 0.3), or 1 without a capsule.
                    float radius = capsuleCollider != null ? capsuleCollider.radius * DropRadiusMultiplier : 1.0f;
                    Vector2 dropLocation = UnityEngine.Random.insideUnitCircle * radius;
                    Vector3 dropPosition = CachedTransform.position + new Vector3(dropLocation.x, 0.0f, dropLocation.y);
                    ProcessRaycast(dropPosition, inst);
                }
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing unless both LOD objects exist and the new spawn concept is
    /// in use. Otherwise active shows the close object and hides the distant one.
    /// </summary>
    public override bool SwapLOD(bool active)
    {
        if (DistantObject == null || CloseObject == null || !MasterSpawner.S.UseNewSpawnConcept)
            return false;
        DistantObject.SetActive(!active);
        CloseObject.SetActive(active);
        return true;
    }
	#endregion

}

/** Entity state kept while the entity is cached for respawning. */
public struct EntityControllerState : ISerializable, IRespawnableObjectState
{
	#region FIELDS
    /// <summary>
    /// The byte layout is version, position, euler angles, MaxHP, HP, DropsCount; Load must read
    /// the fields in exactly this order.
    /// </summary>
    private const byte version = 0x0;
    public Vector3 Position;
    public Vector3 EulerAngles;
    public float MaxHP;
    public float HP;
    public int DropsCount;
	#endregion
	
	#region METHODS
    public void Save(BinaryWriter writer)
    {
        writer.Write((byte)version);
        UsefulServer.SerializeVector3(writer, Position);
        UsefulServer.SerializeVector3(writer, EulerAngles);
        writer.Write(MaxHP);
        writer.Write(HP);
        writer.Write(DropsCount);
    }
    
    /// <summary>
    /// Reads the fields in the order Save writes them, so both methods must change together.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        byte v = reader.ReadByte();
        Position = UsefulServer.DeSerializeVector3(reader);
        EulerAngles = UsefulServer.DeSerializeVector3(reader);
        MaxHP = reader.ReadSingle();
        HP = reader.ReadSingle();
        DropsCount = reader.ReadInt32();
    }
	#endregion

}
