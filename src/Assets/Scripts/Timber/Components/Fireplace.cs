using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class that implements one time burning fireplace and campfire
/// </summary>
public class Fireplace : Construction, ICampfireConstruction
{
	/// <summary>
	/// Set of all fireplaces created
	/// </summary>
	public static System.Collections.Generic.HashSet<Fireplace> AllFireplaces = new System.Collections.Generic.HashSet<Fireplace>();

	/// <summary>
	/// Serialization version
	/// </summary>
	private static byte version = 2;

	/// <summary>
	/// Effect object of the fire
	/// </summary>
	public GameObject Effect;

	/// <summary>
	/// Light source of the fire
	/// </summary>
	public Light LightSource;

	/// <summary>
	/// Flag if player is in range so that it may interact with fireplace
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;

	/// <summary>
	/// Remaining burning time in seconds
	/// </summary>
	public float TTL { get { return curLifetime; } }

	/// <summary>
	/// Efficiency of the fireplace, which is its life regeneration modifier
	/// </summary>
	public float Efficiency { get { return LifeRegenMod; } }

	/// <summary>
	/// Time at which the fire goes out
	/// </summary>
	private float endTime;

	/// <summary>
	/// Effect particle system to control intensity of the displayed stuff on the fly
	/// </summary>
	private ParticleSystem effectPrimaryParticleSystem;

	/// <summary>
	/// 3D clock that is displayed in the world over time skip button
	/// </summary>
	private ThreeDimensionalClock clock;

	/// <summary>
	/// 3D label that is displayed in the world when camp has some loot waiting for you
	/// </summary>
	private ThreeDimensionalLabel lootLabel;

	/// <summary>
	/// Original max particles on fireplace effect
	/// </summary>
	private int originalEffectMaxParticles;

	/// <summary>
	/// Original lifetime of fireplace effect particles
	/// </summary>
	private float originalEffectLifetime;

	/// <summary>
	/// Original size of fireplace effect particles
	/// </summary>
	private float originalEffectSize;

	/// <summary>
	/// Original intensity of fireplace light
	/// </summary>
	private float originalLightIntensity;

	/// <summary>
	/// Squared visibility distance for displaying a label
	/// </summary>
	private float sqrVisibilityDistance;

	/// <summary>
	/// Visibility distance for displaying a label
	/// </summary>
	public float VisibilityDistance = 10.0f;
	
	/// <summary>
	/// Label offset
	/// </summary>
	public float LabelHeightOffset = 1.5f;

	/// <summary>
	/// Loot label offset
	/// </summary>
	public float LootLabelHeightOffset = 1.2f;

	/// <summary>
	/// Time before fire all goes away, in seconds
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float MaxLifetime = 2 * 60;

	/// <summary>
	/// Time loss in seconds when there is fire
	/// So in 24 hours, losses will be 1 * 24 * 60 * 60 in seconds
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float LifeLoss = 1;

	/// <summary>
	/// Life regeneratino modifier in case with effective fireplaces
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float LifeRegenMod = 0.4f;

	/// <summary>
	/// Morale to add per second while player inside
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float MoralePerSecond = 2;

	/// <summary>
	/// HP to add per second while player inside
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float HPPerSecond = 0.5f;

	/// <summary>
	/// How much slower in seconds it will reduce the remaining time in seconds because of the raining
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float RainMultiplier = 3;

	/// <summary>
	/// Amount of items that fire already crafted
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	/// <summary>
	/// Setting this variable to false will disable effect on player
	/// as well as light and camp effect, preserving lifetime
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public bool IsActive = true;

	/// <summary>
	/// Color of effect from the start
	/// </summary>
	private Color originalEffectColor = Color.white;

	/// <summary>
	/// Color of light from the start
	/// </summary>
	private Color originalLightColor = Color.white;
	
	/// <summary>
	/// Flag if camp actually can be interacted with
	/// </summary>
	private bool bCanBeInteractedWith;
	
	/// <summary>
	/// Is component loaded, to avoid double call to Awake
	/// </summary>
	private bool IsLoaded;

	/// <summary>
	/// Medium intensity of fire
	/// </summary>
	private bool bFaded;

	/// <summary>
	/// Time in seconds before the fire goes away at which we change needed constants
	/// So it seems like fire just fades, look of it
	/// </summary>
	public float MinFadeTime = 15;

	/// <summary>
	/// Effect color that should be used when fire is down
	/// </summary>
	public Color FadeEffectColor = Color.white;

	/// <summary>
	/// Light color that should be used when fire is down
	/// </summary>
	public Color FadeLightColor = Color.white;

	/// <summary>
	/// Faded state max particles limit
	/// </summary>
	public int FadeEffectMaxParticles = 10;

	/// <summary>
	/// Faded state max effect lifetime
	/// </summary>
	public float FadeEffectLifetime = 0.5f;

	/// <summary>
	/// Faded state effect size
	/// </summary>
	public float FadeEffectSize = 1.0f;

	/// <summary>
	/// Light intensity when faded
	/// </summary>
	public float FadeLightIntensity = 0.5f;

	/// <summary>
	/// Gets the current time left in seconds before the fire will go out.
	/// </summary>
	/// <value>The current lifetime.</value>
	private float curLifetime
	{
		// Remaining time is derived from the absolute end time, so it shrinks as Time.time
		// advances with no per-frame bookkeeping, and it goes negative once the fire is out.
		get	{ return endTime - Time.time; }
		// Setting stores an end time. At Time.time 100, assigning 30 gives endTime 130, and
		// reading at Time.time 110 returns 20.
		set	{ endTime = Time.time + value; }
	}

	/// <summary>
	/// Searches for the nearest visible fireplace which will later be used for one time spawn spot in time skip life
	/// </summary>
	/// <returns>Null of no visible player is found</returns>
	/// <param name="position">Distance will be measured from this position</param>
	/// <param name="bCheckPlayerVisibility">Whether to check player Animal visibility</param>
	/// <param name="nearestFireplaceSqrDistance">Squared distance at which we found nearest fireplace</param>
	public static Fireplace GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestFireplaceSqrDistance)
	{
		// With no fireplaces, or none visible when visibility is checked, the result stays null
		// and the out distance stays float.MaxValue.
		Fireplace nearestFireplace = null;
		nearestFireplaceSqrDistance = float.MaxValue;

		foreach (Fireplace fireplace in AllFireplaces)
		{
			if (bCheckPlayerVisibility && !fireplace.IsVisibleByPlayer)
				continue;

			// position is a local copy. Matching its height to each fireplace makes the distance
			// horizontal only.
			position.y = fireplace.CachedTransform.position.y;
			float distance = (fireplace.CachedTransform.position - position).sqrMagnitude;

			// Because of <=, when two fireplaces are at the same distance the one enumerated later
			// wins.
			if (distance <= nearestFireplaceSqrDistance)
			{
				nearestFireplace = fireplace;
				nearestFireplaceSqrDistance = distance;
			}
		}

		return nearestFireplace;
	}

	/// <summary>
	/// Gets the fireplaces between min/max square distance.
	/// </summary>
	/// <returns>The fireplaces.</returns>
	/// <param name="minSquareDistance">Minimum square distance.</param>
	/// <param name="maxSquareDistance">Max square distance.</param>
	/// <param name="fireplaceList">List with fireplaces to fill.</param>
	public static void GetFireplaces(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		// Reads the player transform, so FPSPlayer.Instance must exist when this is called.
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Fireplace f in AllFireplaces)
		{
			// Manually placed fireplaces never go into the list.
			if (f.IsPlacedManually)
				continue;

			// Height is flattened per fireplace, so the bounds compare horizontal squared
			// distances.
			position.y = f.CachedTransform.position.y;
			float distance = (position - f.CachedTransform.position).sqrMagnitude;

			// Both bounds are inclusive squared distances, e.g. 25 and 100 for a ring from 5 to 10
			// units.
			if (distance >= minSquareDistance && distance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(f.CachedTransform, distance, ConstructionData.ConstructionTypes.FIREPLACE, f.IsActive));
		}
	}

	/// <summary>
	/// Gets the count of constructions, which have a same item ID.
	/// </summary>
	/// <returns>Count of constructions.</returns>
	/// <param name="itemID">Item ID</param>
	/// <param name="bConsiderInactive">Whether to include inactive constructs in result.</param>
	public static int GetFireplacesCount(int itemID, bool bConsiderInactive)
	{
		int count = 0;
		foreach (Fireplace f in AllFireplaces)
		{
			// Inactive fireplaces are counted only when bConsiderInactive is true.
			if (!bConsiderInactive && !f.IsActive)
				continue;

			if (f.ItemID == itemID)
				++count;
		}

		return count;
	}

	/// <summary>
	/// Gets a value indicating whether there is an active fireplace in the scene.
	/// </summary>
	/// <value><c>true</c> if this component has an active fireplace in the scene; otherwise, <c>false</c>.</value>
	public static bool IsActiveFireplacePresent
	{
		get
		{
			foreach (Fireplace fireplace in AllFireplaces)
			{
				if (fireplace.IsActive)
					return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Raining or not it will process fireplaces appropriately
	/// </summary>
	/// <param name="bRaining">Whether it is raining right now</param>
	public static void ProcessRaining(bool bRaining)
	{
        // Each call rescales every active fire once, so call it only when the rain state changes;
        // two calls with the same flag compound. With RainMultiplier 3, 90 s left becomes 30 s
        // when rain starts and returns to 90 s when it stops. RainMultiplier must be non-zero.
        foreach (Fireplace fireplace in AllFireplaces)
		{
			// Inactive fires keep their remaining time untouched.
			if (!fireplace.IsActive)
				continue;

			float curTime = fireplace.curLifetime;

			if (bRaining)
				fireplace.curLifetime = curTime / fireplace.RainMultiplier;
			else
				fireplace.curLifetime = curTime * fireplace.RainMultiplier;
		}
	}

	/// <summary>
	/// Initializes fireplace without additional crafted items, just adds a fireplace of given type
	/// </summary>
	/// <param name="itemID">Item ID for a fireplace</param>
	public override void Initialize(Item item)
	{
		CampfireItem fireplace = (CampfireItem)item;

		// The item lifetime is in game hours. It is converted to real seconds before the craft
		// mastery factor scales it.
		MaxLifetime = DayController.GHoursToRSeconds(fireplace.MaxLifetime);
		MaxLifetime *= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;

		LifeLoss = fireplace.LifeLoss;
		LifeRegenMod = fireplace.LifeRegenMod;
		// Must come after the scaling so the fire starts with the boosted lifetime.
		curLifetime = MaxLifetime;

		HPPerSecond = fireplace.HPPerSecond;
		MoralePerSecond = fireplace.MoralePerSecond;
		RainMultiplier = fireplace.RainMultiplier;

		PrefabName = fireplace.PrefabName;
		ItemID = fireplace.ID;
	}

	/// <summary>
	/// Gets the type of the construction as a recipe type.
	/// Recipe types and construction types were initially interconnected
	/// </summary>
	/// <returns>Construction type.</returns>
	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.FIREPLACE;
	}

	/// <summary>
	/// Gets the time to live, which determines by how much time fire will last longer.
	/// </summary>
	/// <returns>The time to live.</returns>
	public override float GetTTL()
	{
		return curLifetime;
	}
	
	private void checkState()
	{
		// PlayerData is touched only when the combined state flips, which keeps AddCamp and
		// RemoveCamp paired for each fireplace.
		bool bCanBeInteractedWith = this.HasPlayerInside && this.IsVisibleByPlayer;
		if ( this.bCanBeInteractedWith != bCanBeInteractedWith )
		{
			this.bCanBeInteractedWith = bCanBeInteractedWith;
			GameClient.player.PlayerData.IsNearFireplace = this.bCanBeInteractedWith;
			
			if ( this.bCanBeInteractedWith )
				GameClient.player.PlayerData.AddCamp ( this );
			else
				GameClient.player.PlayerData.RemoveCamp ( this );
		}
	}

	/// <summary>
	/// If fireplace was created not by initial world loader, then we should
	/// make its lifetime to zero, so it will immediately vanish
	/// </summary>
	protected override void OnPlacedManually()
	{
		// Marks the fire as out and inactive. Start removes the visuals of an inactive fire.
		curLifetime = 0.0f;
		IsActive = false;
	}

	/// <summary>
	/// Initialization part that is unrelated to actual yet.
	/// Start is called too late after instantiation, thus it was moved here
	/// in case we need components or values that were loaded
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// The prefab's particle and light settings are captured here so the fade in Update can
		// restore them. If Effect has no ParticleSystem, the particle values stay at zero and
		// white.
		if ( Effect != null )
		{
			effectPrimaryParticleSystem = Effect.GetComponent<ParticleSystem>();
			if ( effectPrimaryParticleSystem != null )
			{
				originalEffectMaxParticles = effectPrimaryParticleSystem.maxParticles;
				originalEffectLifetime = effectPrimaryParticleSystem.startLifetime;
				originalEffectSize = effectPrimaryParticleSystem.startSize;
				originalEffectColor = effectPrimaryParticleSystem.startColor;
			}
		}

		if ( LightSource != null )
		{
			originalLightIntensity = LightSource.intensity;
			originalLightColor = LightSource.color;
		}
	}

	/// <summary>
	/// Initialize component after Awake
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// we need squared distance to optimize delegate calls so that
		// we will not calculate square root too fast
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;

		// Load already adds loaded fireplaces to AllFireplaces and sets IsLoaded, so only freshly
		// built ones are registered with the player here.
		if(!this.IsLoaded)
		{
			GameClient.player.RegisterSpecialObject(this.CachedGameObject, SpecialObjectType.Fireplace);
			AllFireplaces.Add(this);
		}
		// Covers loaded fires whose saved lifetime had run out, and fires placed manually.
		if ( !IsActive )
			deactivate();
		this.IsLoaded = true;
	}
	
	/// <summary>
	///  Trigger enter is being called when player has entered the
	///  burning zone of the fireplace
	/// </summary>
	public void OnTriggerEnter( Collider col )
	{
		// Only colliders on layer 11 count. The HasPlayerInside guard ignores repeated enters.
		if(!this.HasPlayerInside && col.gameObject.layer == 11)
		{
			this.HasPlayerInside = true;

			checkState();
			// Pending loot is handed over on entry instead of waiting for the next stay or update.
			if (CraftedItemsList.size > 0)
                giveLootToPlayer();
		}
	}

	public void OnTriggerExit( Collider col )
	{
		if (this.HasPlayerInside && col.gameObject.layer == 11)
		{
			this.HasPlayerInside = false;

			checkState();
		}
	}

	private void OnTriggerStay(Collider col)
	{
        // HasPlayerInside is not checked, so any layer 11 collider staying in the trigger causes
        // pending loot to be delivered to the player.
        if (col.gameObject.layer == 11 && CraftedItemsList.size > 0)
            giveLootToPlayer();
	}

	/// <summary>
	/// Setups the fireplace appearance and time remaining.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void Feed(float amount)
	{
		// this fireplace is dead and probably will not regenerate, reinstantiate,
		// setup its data and activate it after need of fuel is gone
		if (curLifetime <= 0.0f)
		{
			// Setting a negative remainder to zero first keeps the time overshot after burnout
			// from eating into the new fuel.
			curLifetime = 0.0f;
			IsActive = true;

			// deactivate destroyed the effect and light of a dead fire, so fresh ones are taken
			// from a temporary prefab instance.
			GameObject prefab = Resources.Load<GameObject>(PrefabName);
			GameObject fireplaceGO = (GameObject)Instantiate(prefab);
			Fireplace fireplace = fireplaceGO.GetComponent<Fireplace>();

			LightSource = fireplace.LightSource;
			Transform lightSourceTr = LightSource.transform;
			// The light keeps its prefab-local offset, while the effect is centered on this
			// fireplace.
			Vector3 localPosition = lightSourceTr.localPosition;
			lightSourceTr.parent = CachedTransform;
			lightSourceTr.localScale = Vector3.one;
			lightSourceTr.localPosition = localPosition;
			lightSourceTr.localRotation = Quaternion.identity;

			Effect = fireplace.Effect;
			Transform effectTr = Effect.transform;
			effectTr.parent = CachedTransform;
			effectTr.localScale = Vector3.one;
			effectTr.localPosition = Vector3.zero;
			effectTr.localRotation = Quaternion.identity;

			// Only the particle system reference is renewed. The original values captured in Awake
			// are still used for fading.
			effectPrimaryParticleSystem = Effect.GetComponent<ParticleSystem>();

			// The light and effect were reparented first, so only the temporary root and whatever
			// stayed on it is destroyed.
			Destroy(fireplaceGO);
		}

		// Example: amount 100 with LifeRegenMod 0.4 gives 40 s, or about 13.3 s in rain with
		// RainMultiplier 3.
		float additionalLifetime = amount * LifeRegenMod;

		if ( FPSPlayer.IsRaining() )
			additionalLifetime /= RainMultiplier;
		
		curLifetime += additionalLifetime;
	}

    public void Extinguish()
    {
        curLifetime = 0.0f;
    }

	/// <summary>
	/// This method called when player skips time by sleeping or being timewarped after respawn
	/// </summary>
	/// <param name="seconds">Seconds passed on time skip</param>
	public void OnTimeSkipped( float seconds )
	{
		// Clamped at zero so a long skip cannot leave a large negative remainder. The next Update
		// then puts the fire out.
		float tempLifetime = curLifetime - seconds;
		if ( tempLifetime < 0.0f )
			tempLifetime = 0.0f;
		curLifetime = tempLifetime;
	}

	/// <summary>
	/// Serves as deltatime calculator for LifeLoss changes, also checks if the player is in
	/// fire dangers and then decreases HP and Moral properly, all per second
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (IsActive)
		{
			// IsActive is cleared before deactivate so the teardown runs only once.
			if ( curLifetime <= 0.0f )
			{
				IsActive = false;
				deactivate();
			}
			else
			{
				{
					// A MinFadeTime of 0 or less disables fading. With 15, the fire switches to
					// the faded look when 15 s or less remain.
					bool bFaded = MinFadeTime > 0 && curLifetime <= MinFadeTime;
					// Particle and light settings are written only on a transition, not every
					// frame.
					if ( this.bFaded != bFaded )
					{
						this.bFaded = bFaded;
						if ( effectPrimaryParticleSystem )
						{
							effectPrimaryParticleSystem.maxParticles = ( this.bFaded ? FadeEffectMaxParticles : originalEffectMaxParticles );
							effectPrimaryParticleSystem.startColor = ( this.bFaded ? FadeEffectColor : originalEffectColor );
							effectPrimaryParticleSystem.startLifetime = ( this.bFaded ? FadeEffectLifetime : originalEffectLifetime );
							effectPrimaryParticleSystem.startSize = ( this.bFaded ? FadeEffectSize : originalEffectSize );
						}

						if ( LightSource )
						{
							LightSource.intensity = ( this.bFaded ? FadeLightIntensity : originalLightIntensity );
							LightSource.color = ( this.bFaded ? FadeLightColor : originalLightColor );
						}
					}
				}

				if ( HasPlayerInside )
				{
					PlayerData player = GameClient.player.PlayerData;
					
					// Morale is always given on the primary map, and elsewhere only when morale is
					// not hidden.
					if ( Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
						player.ChangeMorale( MoralePerSecond * Time.deltaTime, DeathReason.UNKNOWN );

					// Runs only when more than 0.5 HP is missing. The amount passed is negative:
					// HPPerSecond scaled by frame time.
					if (player.MaxHP - player.HP > 0.5f)
					player.ApplyDamage(null, Mathf.Min(player.MaxHP - player.HP, - HPPerSecond * Time.deltaTime),
						Debuffs.DamageType.NOTYPE, false, DeathReason.UNKNOWN, true);
				}
			}
		}

        // Runs even for an inactive fire, so loot can still be collected after the fire goes out.
        if (HasPlayerInside && CraftedItemsList.size > 0)
            giveLootToPlayer();
	}

	/// <summary>
	/// Call when player updates only, used to provide a true frame
	/// dependent or NOT code into the object update methods by PlayerData
	/// it calls this method because of the IPlayerProximity interface implementation
	/// </summary>
	protected override void OnUpdate( float sqrDistanceToPlayer )
	{
		// Squared distances avoid a square root on each call. With VisibilityDistance 10 the
		// threshold is 100.
		bool bIsVisibilityReached = this.IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
		if ( bIsVisibilityReached )
		{
			// The label is created only when the fire is visible and has pending loot, and it is
			// released as soon as visibility is lost.
			if ( this.lootLabel == null && this.CraftedItemsList.size > 0 )
			{
				this.lootLabel = HUD.Instance.ShowStatic3DTimeLabel ( this.CachedTransform.position, this.LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false );
			}
		}
		else
		{
			if ( this.lootLabel )
				freeLootLabel();
		}
		
		if ( bIsVisibilityReached && this.clock )
		{
			this.clock.Initialize ( this.CachedTransform.position, this.LabelHeightOffset );
		}
		
		if ( bIsVisibilityReached && this.lootLabel != null )
		{
			this.lootLabel.Initialize ( this.CachedTransform.position, this.LootLabelHeightOffset );
		}
		
		// After loot has been delivered, the label stays with empty text until the player is out
		// of range.
		if ( this.lootLabel != null )
			this.updateLootLabelText ();

		// Visibility can change without a trigger event, so the interaction state is rechecked on
		// every call.
		checkState();
	}

	/// <summary>
	/// Chekcs player presence and sets it to zero while this object is destroyed soon enough for player to process lootables
	/// </summary>
	public void OnDestroy()
	{
		// Player flags are cleared before the fireplace leaves the set, so PlayerData does not
		// keep a destroyed camp. Skipped when no player exists.
		if (HasPlayerInside && GameClient.HasPlayer)
		{
			HasPlayerInside = false;
			checkState();
		}

		AllFireplaces.Remove (this);
		freeClock();
		freeLootLabel();
	}

	/// <summary>
	/// Add an crafted item to fire, which upon it's destruction player should recieve instead
	/// </summary>
	/// <param name="craftData">Item that was crafted</param>
	public void AddCraftData(CraftedItemData craftData)
	{
		// Loot is stored until the player is inside, and delivered at once if the player already
		// is.
		CraftedItemsList.Add (craftData);

		if (HasPlayerInside)
			giveLootToPlayer ();
	}

	/// <summary>
	/// Delegate to get the lifetime at this particular time
	/// </summary>
	/// <returns></returns>
	private float timeCallback()
	{
		return curLifetime;
	}

	/// <summary>
	/// Destroy all objects responsible for visible fire
	/// </summary>
	private void deactivate()
	{
		if ( Effect != null )
		{
			Destroy(Effect);
			Effect = null;
			effectPrimaryParticleSystem = null;
		}

		if ( LightSource != null )
		{
			// The whole light GameObject is destroyed, not just the Light component. Feed brings a
			// new one from the prefab.
			Destroy(LightSource.gameObject);
			LightSource = null;
		}
	}

	/// <summary>
	/// Adds the crafted item to player
	/// </summary>
	private void giveLootToPlayer()
	{
		if (this.CraftedItemsList.size > 0) 
		{
			// Only the first size entries of buffer are valid.
			for (int i = 0; i < CraftedItemsList.size; i++) {
				CraftedItemData item = CraftedItemsList.buffer [i];
				GameClient.player.CompleteItemCraft (item, null);
			}
			
			// The list is emptied only after every item has been handed over.
			CraftedItemsList.Clear();
		}
	}

	/// <summary>
	/// Updates the loot label text.
	/// </summary>
	private void updateLootLabelText()
	{
		string text = string.Empty;
		if ( this.CraftedItemsList.size > 0 ) 
		{
			// The label shows the sum of Quantity over all entries, not the number of entries. No
			// text is shown when the sum is 0.
			int itemsCount = 0;
			for (int i = 0; i < CraftedItemsList.size; i++)
				itemsCount += CraftedItemsList.buffer[i].Quantity;
			
			if ( itemsCount > 0 )
				text = string.Format ( Locale.Instance.Get ( "Campfire/CraftedItems" ), itemsCount.ToString () );
		}
		
		lootLabel.Label.text = text;
	}

	/// <summary>
	/// Frees the clock.
	/// </summary>
	private void freeClock()
	{
		if (this.clock)
		{
			HUD.Instance.FreeStatic3DClock ( this.clock );
			this.clock = null;
		}
	}
	
	/// <summary>
	/// Frees the loot label.
	/// </summary>
	private void freeLootLabel()
	{
		if ( this.lootLabel != null )
		{
			HUD.Instance.FreeStatic3DLabel ( this.lootLabel );
			this.lootLabel = null;
		}
	}

	/// <summary>
	/// Saves the specified game object and writer.
	/// </summary>
	/// <param name="writer">Writer.</param>
	/// <param name="go">Go.</param>
	public static void Save(BinaryWriter writer, GameObject go)
	{
		// The version byte comes first, and the field order must match Load exactly. A new field
		// needs a version bump and a guarded read.
		writer.Write(version);
		
		Fireplace fp = go.GetComponent<Fireplace>();
		writer.Write(fp.PrefabName);
		writer.Write(fp.MaxLifetime);
		writer.Write(fp.LifeLoss);
		writer.Write(fp.LifeRegenMod);
		writer.Write(fp.MoralePerSecond);
		writer.Write(fp.RainMultiplier);
		writer.Write(fp.HPPerSecond);
		// Remaining seconds are written, not endTime, because Time.time does not carry over
		// between sessions. Load rebuilds endTime from the current Time.time.
		writer.Write(fp.curLifetime);
		writer.Write(fp.VisibilityDistance);


		writer.Write(fp.ItemID);
		writer.Write(fp.IsPlacedManually);

		writer.Write(fp.CraftedItemsList.size);
		for (int i = 0; i < fp.CraftedItemsList.size; i++) 
		{
			CraftedItemData tempCraftData = fp.CraftedItemsList.buffer[i];
			tempCraftData.Save(writer);
		}
		
	}
	
	/// <summary>
	/// Loads the fireplace
	/// </summary>
	/// <returns>The loaded game object with a fireplace component</returns>
	/// <param name="reader">Reader.</param>
	public static GameObject Load(BinaryReader reader)
	{
		// Version 1 added IsPlacedManually and version 2 added RainMultiplier. Older saves skip
		// those reads.
		byte ver = reader.ReadByte();

		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject go = (GameObject)Instantiate(prefab);
		Fireplace fp = go.GetComponent<Fireplace>();

		fp.PrefabName = prefabName;
		fp.MaxLifetime = reader.ReadSingle();
		fp.LifeLoss = reader.ReadSingle();
		fp.LifeRegenMod = reader.ReadSingle();
		fp.MoralePerSecond = reader.ReadSingle();
		// Older saves keep the field default of 3, since RainMultiplier is not Unity-serialized.
		if ( ver >= 2 )
			fp.RainMultiplier = reader.ReadSingle();
		fp.HPPerSecond = reader.ReadSingle();
		fp.curLifetime = reader.ReadSingle();
		fp.VisibilityDistance = reader.ReadSingle();

		fp.ItemID = reader.ReadInt32();

		// Version 0 saves leave IsPlacedManually as the prefab has it.
		if ( ver >= 1 )
			fp.IsPlacedManually = reader.ReadBoolean();

		fp.CraftedItemsList.Clear();
		int craftCount = reader.ReadInt32();
		for (int i = 0; i < craftCount; i++)
		{
			CraftedItemData tempCraftData = new CraftedItemData();
			tempCraftData.Load(reader);
			fp.CraftedItemsList.Add(tempCraftData);
		}

		// Adding here and setting IsLoaded keeps Start from registering the fireplace a second
		// time.
		AllFireplaces.Add(fp);
		// A save with no time left loads inactive, and Start then removes its visuals.
		fp.IsActive = fp.curLifetime > 0.0f ? true : false;
		fp.ManualConstructionItemID = -1;
		fp.IsLoaded = true;

		return fp.CachedGameObject;
	}

	/// <summary>
	/// Transform
	/// </summary>
	Transform ICampfireConstruction.CachedTransform
	{
		get { return this.CachedTransform; }
	}
}
