/*
 * Runs a timed campfire: while burning it registers with PlayerData when a layer-11 collider is
 * inside and it is visible, and each frame adds morale and heals. When its time runs out it
 * generates loot and turns off its sound, effect and light, then destroys itself once nothing is
 * left to collect. Remaining time is kept as an absolute end time, and rain, feeding, skipping and
 * loading all change it through curLifetime. A static set backs the lookups, counts and rain
 * scaling. Save and Load share one fixed field order under a version byte.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Campfire to keep player warm and restore health
/// </summary>
public class Campfire : Construction, ICampfireConstruction
{
	/// <summary>
	/// Filled when a campfire first starts or is loaded, and emptied in OnDestroy; the static
	/// lookups and ProcessRaining walk it.
	/// </summary>
	public static HashSet<Campfire> AllCampfires = new HashSet<Campfire>();

	[System.NonSerialized]
	[HideInInspector]
	public float MaxLifetime = 120.0f;

	[System.NonSerialized]
	[HideInInspector]
	public float LifeLoss = 1;

	[System.NonSerialized]
	[HideInInspector]
	public float LifeRegenMod = 0.4f;

	[System.NonSerialized]
	[HideInInspector]
	public float MoralePerSecond = 2.0f;

	[System.NonSerialized]
	[HideInInspector]
	public float HPPerSecond = 0.5f;

	/// <summary>
	/// Remaining time is divided by this when rain starts and multiplied back when it stops, so a
	/// value of 3 makes the fire burn three times as fast in rain.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public float RainMultiplier = 3.0f;

	[System.NonSerialized]
	[HideInInspector]
	public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

	[System.NonSerialized]
	[HideInInspector]
	public bool IsActive = true;

	/// <summary>
	/// Drop list passed to GenerateChest when the fire runs out; any negative value means no loot.
	/// </summary>
	public int DropListID = -1;

	public float VisibilityDistance = 10.0f;
	public float LabelHeightOffset = 1.5f;
	public float LootLabelHeightOffset = 1.2f;

	public float MinFadeTime = 15.0f;
	public Color FadeEffectColor = Color.white;
	public Color FadeLightColor = Color.white;
	public int FadeEffectMaxParticles = 10;
	public float FadeEffectLifetime = 0.5f;
	public float FadeEffectSize = 1.0f;
	public float FadeLightIntensity = 0.5f;

	[System.NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;

	public GameObject Effect;
	public Light LightSource;
	public AudioClip Sound;

	[System.NonSerialized]
	[HideInInspector]
	public ItemsStorage DroppedItems;

	/// <summary>
	/// Square of VisibilityDistance, computed in Awake so OnUpdate can compare it directly with the
	/// squared distance it receives.
	/// </summary>
	private float sqrVisibilityDistance;

	private AudioSource audioSource;
	private ParticleSystem effectPrimaryParticleSystem;
	private BoxCollider innerCollision;
	private ThreeDimensionalLabel lootLabel;
	private ThreeDimensionalClock clock;

	/// <summary>
	/// Time.time at which the fire runs out; read and written only through curLifetime.
	/// </summary>
	private float endTime;
	/// <summary>
	/// Particle and light settings captured in Awake so that Update can restore them when the fire
	/// leaves the faded state.
	/// </summary>
	private int originalEffectMaxParticles;
	private float originalEffectLifetime;
	private float originalEffectSize;
	private Color originalEffectColor = Color.white;
	private float originalLightIntensity;
	private Color originalLightColor = Color.white;

	/// <summary>
	/// Set by Load and at the end of Start, so the first-placement setup in Start runs once and
	/// never for loaded fires.
	/// </summary>
	private bool IsLoaded;

	// 0 - initial version
	// 1 - isPlacedManually
	// 2 - rain multiplier
	static byte version = 2;

	private bool bCanBeInteractedWith;
	private bool bFaded;

	public float Efficiency
	{
		get { return LifeRegenMod; }
	}

	private float curLifetime
	{
		// At Time.time 100, setting 30 stores 130, and a read at 110 gives 20; nothing clamps the
		// read, so it turns negative once endTime has passed.
		get { return endTime - Time.time; }
		set { endTime = Time.time + value; }
	}

	public static void ProcessRaining(bool bRaining)
	{
		foreach (Campfire campfire in AllCampfires)
		{
			// skip non-active campfires
			if (!campfire.IsActive)
			{
				continue;
			}

			// Only the remaining time is scaled: 60 s left with RainMultiplier 3 becomes 20 s when
			// rain starts and 60 s again when it stops.
			float curDuration = campfire.curLifetime;
			if (bRaining)
			{
				campfire.curLifetime = curDuration / campfire.RainMultiplier;
			}
			else
			{
				campfire.curLifetime = curDuration * campfire.RainMultiplier;
			}
		}
	}

	public static Campfire GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestCampfireSqrDistance)
	{
		Campfire nearestCampfire = null;
		nearestCampfireSqrDistance = float.MaxValue;

		// find nearest camp to player
		foreach (Campfire campfire in AllCampfires)
		{
			if (!campfire.IsActive || (bCheckPlayerVisibility && !campfire.IsVisibleByPlayer))
			{
				continue;
			}

			// only check horizontal distance
			position.y = campfire.CachedTransform.position.y;
			// Distance is horizontal only, because position.y is matched to each campfire; with
			// <=, a later campfire at equal distance wins, and null comes back when none qualify.
			float curDistance = (campfire.CachedTransform.position - position).sqrMagnitude;
			if (curDistance <= nearestCampfireSqrDistance)
			{
				nearestCampfire = campfire;
				nearestCampfireSqrDistance = curDistance;
			}
		}

		return nearestCampfire;
	}

	public static void GetCampfires(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;

		foreach (Campfire campfire in AllCampfires)
		{
			// skip objects placed manually
			if (campfire.IsPlacedManually)
			{
				continue;
			}

			// only check horizontal distance
			position.y = campfire.CachedTransform.position.y;
			float curDistance = (position - campfire.CachedTransform.position).sqrMagnitude;
			if (curDistance >= minSquareDistance && curDistance <= maxSquareDistance)
			{
				// Burnt-out campfires inside the band are still listed, with IsActive passed so
				// the receiver can tell them apart.
				objectsList.Add(new ConstructionData(campfire.CachedTransform, curDistance, ConstructionData.ConstructionTypes.CAMPFIRE, campfire.IsActive));
			}
		}
	}

	public static int GetCampfiresCount(int itemID, bool bConsiderInactive)
	{
		int result = 0;
		foreach (Campfire campfire in AllCampfires)
		{
			// When bConsiderInactive is false, burnt-out fires still waiting for pickup are left
			// out of the count.
			if (!bConsiderInactive && !campfire.IsActive)
			{
				continue;
			}

			if (campfire.ItemID == itemID)
			{
				++result;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns true if there is at least one currently active campfire
	/// </summary>
	public static bool IsActiveCampfirePresent
	{
		get
		{
			foreach (Campfire campfire in AllCampfires)
			{
				if (campfire.IsActive)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool HasItems
	{
		// Update keeps an inactive fire alive only while this is true.
		get { return CraftedItemsList.size > 0 || (DroppedItems != null && DroppedItems.ItemsCount > 0); }
	}

	public float TTL
	{
		get { return curLifetime; }
	}

	public override void Initialize(Item item)
	{
		CampfireItem campfireItem = (CampfireItem)item;
		// Game hours are converted to real seconds and then scaled by the player's
		// CraftMasteryFactor.
		MaxLifetime = DayController.GHoursToRSeconds(campfireItem.MaxLifetime) * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
		LifeLoss = campfireItem.LifeLoss;
		LifeRegenMod = campfireItem.LifeRegenMod;
		curLifetime = MaxLifetime;
		HPPerSecond = campfireItem.HPPerSecond;
		MoralePerSecond = campfireItem.MoralePerSecond;
		RainMultiplier = campfireItem.RainMultiplier;
		PrefabName = campfireItem.PrefabName;
		ItemID = campfireItem.ID;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.CAMPFIRE;
	}

	public override float GetTTL()
	{
		return curLifetime;
	}

	private void checkState()
	{
		var nowCanBeInteractedWith = HasPlayerInside && IsVisibleByPlayer;
		// Adds or removes this camp in PlayerData only when the combined inside-and-visible flag
		// changes, so repeated calls never register it twice.
		if (bCanBeInteractedWith != nowCanBeInteractedWith)
		{
			bCanBeInteractedWith = nowCanBeInteractedWith;
			if (bCanBeInteractedWith)
			{
				// register
				GameClient.player.PlayerData.AddCamp(this);
			}
			else
			{
				// unregister
				GameClient.player.PlayerData.RemoveCamp(this);
			}
		}
	}

	/// <summary>
	/// Awake is called only once ever
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;

		audioSource = audio;
		innerCollision = GetComponentInChildren<BoxCollider>();
		if (Effect != null)
		{
			effectPrimaryParticleSystem = Effect.GetComponent<ParticleSystem>();
			if (effectPrimaryParticleSystem != null)
			{
				originalEffectMaxParticles = effectPrimaryParticleSystem.maxParticles;
				originalEffectLifetime = effectPrimaryParticleSystem.startLifetime;
				originalEffectSize = effectPrimaryParticleSystem.startSize;
				originalEffectColor = effectPrimaryParticleSystem.startColor;
			}
		}

		if (LightSource != null)
		{
			originalLightIntensity = LightSource.intensity;
			originalLightColor = LightSource.color;
		}
	}

	protected override void Start()
	{
		base.Start();

		if (!IsLoaded)
		{
			// Only newly placed fires start at full lifetime and register; loaded fires keep their
			// saved remaining time and were added to AllCampfires by Load.
			curLifetime = MaxLifetime;

			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Campfire);

			AllCampfires.Add(this);
		}

		if (!IsActive)
		{
			// A loaded fire saved with no time left is already inactive, so its visuals are
			// removed instead of starting the looping sound.
			deactivate();
		}
		else if (audioSource != null && Sound != null)
		{
			audioSource.clip = Sound;
			audioSource.loop = true;
			audioSource.Play();
		}

		IsLoaded = true;
	}

	/// <summary>
	/// Registers player inside an active campfire, otherwise picks up items
	/// </summary>
	public void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 11)
		{
			// An active fire registers the player; entering a burnt-out fire, or entering while
			// already counted inside, collects any loot instead.
			if (IsActive && !HasPlayerInside)
			{
				HasPlayerInside = true;
				checkState();
			}
			else if (HasItems)
			{
				giveLootToPlayer();
			}
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (IsActive && HasPlayerInside && col.gameObject.layer == 11)
		{
			HasPlayerInside = false;
			checkState();
		}
	}

	/// <summary>
	/// Since there might be two or more campfires in the same trigger, we'll only notice one of enter events =\
	/// </summary>
	private void OnTriggerStay(Collider col)
	{
		if (col.gameObject.layer == 11 && HasItems)
		{
			// Looting repeats on every physics step while inside, which picks up items added after
			// entry and covers missed enter events.
			giveLootToPlayer();
		}
	}

	private float timeCallback()
	{
		return curLifetime;
	}

	protected override void Update()
	{
		base.Update();

		if (IsActive)
		{
			if (curLifetime <= 0.0f)
			{
				// Runs on the first frame with no time left; after it, IsActive is false, so this
				// branch never repeats.
				if (DropListID >= 0)
				{
					DroppedItems = GameClient.player.GenerateChest(DropListID);
				}

				// campfire turned off: force client side internal state change
				if (HasPlayerInside)
				{
					// The registration is dropped here directly, since OnTriggerExit ignores exits
					// once IsActive is false.
					GameClient.player.PlayerData.RemoveCamp(this);
					HasPlayerInside = false;
				}

				IsActive = false;
				deactivate();
			}
			else
			{
				// Faded while the remaining time is at most MinFadeTime: with 15, a fire at 20 s
				// looks normal, at 10 s it is faded, and feeding it back above 15 restores it. A
				// MinFadeTime of zero or less turns fading off.
				bool bNowFaded = MinFadeTime > 0 && curLifetime <= MinFadeTime;
				if (bNowFaded != bFaded)
				{
					bFaded = bNowFaded;
					if (effectPrimaryParticleSystem != null)
					{
						effectPrimaryParticleSystem.maxParticles = bFaded ? FadeEffectMaxParticles : originalEffectMaxParticles;
						effectPrimaryParticleSystem.startColor = bFaded ? FadeEffectColor : originalEffectColor;
						effectPrimaryParticleSystem.startLifetime = bFaded ? FadeEffectLifetime : originalEffectLifetime;
						effectPrimaryParticleSystem.startSize = bFaded ? FadeEffectSize : originalEffectSize;
					}

					if (LightSource != null)
					{
						LightSource.intensity = bFaded ? FadeLightIntensity : originalLightIntensity;
						LightSource.color = bFaded ? FadeLightColor : originalLightColor;
					}
				}

				if (HasPlayerInside)
				{
					PlayerData playerData = GameClient.player.PlayerData;

					// add morale
					if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
					{
						// Morale is always given on the PRIMARY map, and elsewhere only when
						// STORY2IsMoraleHidden is off.
						playerData.ChangeMorale(MoralePerSecond * Time.deltaTime, DeathReason.UNKNOWN);
					}

					// add health
					if (playerData.MaxHP - playerData.HP > 0.5f)
					{
						// Healing is passed as negative damage; with missing HP positive,
						// Mathf.Min yields -HPPerSecond * Time.deltaTime, so 0.5 HP/s at 60 fps
						// gives about -0.0083 per frame. It runs only while HP is more than 0.5
						// below MaxHP.
						playerData.ApplyDamage(null, Mathf.Min(playerData.MaxHP - playerData.HP, -HPPerSecond * Time.deltaTime), Debuffs.DamageType.NOTYPE,
							false, DeathReason.UNKNOWN);
					}
				}
			}
		}
		else
		{
			if (!HasItems)
			{
				// A burnt-out fire stays in the world until its loot is taken, and then destroys
				// its own GameObject.
				Destroy(CachedGameObject);
				return;
			}
		}
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// The loot label shows only while the fire is visible, within VisibilityDistance and
		// holding items, and is freed once it leaves view.
		bool bNowVisible = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;

		if (bNowVisible && lootLabel == null && HasItems)
		{
			// show label
			lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor, false);
		}
		else if (!bNowVisible && lootLabel != null)
		{
			freeLootLabel();
		}

		if (bNowVisible && clock != null)
		{
			clock.Initialize(CachedTransform.position, LabelHeightOffset);
		}

		if (bNowVisible && lootLabel != null)
		{
			lootLabel.Initialize(CachedTransform.position, LootLabelHeightOffset);
		}

		if (lootLabel != null)
		{
			// Refreshed on every call so the counts drop as items are collected.
			updateLootLabelText();
		}

		checkState();
	}

	public void Feed(float amount)
	{
		// Fuel adds amount × LifeRegenMod seconds, divided by RainMultiplier during rain so that
		// ProcessRaining's later multiplication restores it. For example, amount 10, mod 0.4 and
		// multiplier 3 give 4 s when dry and about 1.33 s in rain.
		float newLifetime = amount * LifeRegenMod;
		if (FPSPlayer.IsRaining())
		{
			newLifetime /= RainMultiplier;
		}
		curLifetime += newLifetime;
	}

	public void Extinguish()
	{
		// Update sees the zero on its next frame and runs the burn-out steps.
		curLifetime = 0.0f;
	}

	public void OnTimeSkipped(float seconds)
	{
		float newTime = curLifetime - seconds;
		// Clamped so a long skip leaves the fire exactly at burn-out: 50 s left minus 80 s skipped
		// gives 0, not -30.
		if (newTime < 0.0f)
		{
			newTime = 0.0f;
		}

		curLifetime = newTime;
	}

	/// <summary>
	/// Adds crafted item data to list
	/// </summary>
	public void AddCraftData(CraftedItemData craftData)
	{
		CraftedItemsList.Add(craftData);
		// A player already inside gets the item at once, because no new enter event will fire for
		// them.
		if (HasPlayerInside)
		{
			// force process
			giveLootToPlayer();
		}
	}

	/// <summary>
	/// Called after MonoBehaviour is destroyed
	/// </summary>
	public void OnDestroy()
	{
		// when destoyed - make sure to destroy any related logic
		if (IsActive && HasPlayerInside && GameClient.HasPlayer)
		{
			// Going through checkState makes PlayerData drop this camp before destruction;
			// GameClient.HasPlayer avoids touching a missing player.
			HasPlayerInside = false;
			checkState();
		}

		AllCampfires.Remove(this);

		// Returns any HUD clock and label so they do not stay on screen after the fire is gone.
		freeClock();
		freeLootLabel();
	}

	/// <summary>
	/// Turns off sound, effect and light
	/// </summary>
	private void deactivate()
	{
		if (audioSource != null && audioSource.isPlaying)
		{
			audioSource.Stop();
		}

		if (Effect != null)
		{
			// The fields are nulled after Destroy so the null checks elsewhere treat the effect
			// and light as gone.
			Destroy(Effect);
			Effect = null;
			effectPrimaryParticleSystem = null;
		}

		if (LightSource != null)
		{
			Destroy(LightSource);
			LightSource = null;
		}
	}

	/// <summary>
	/// Collects all items from campfire and gives them to player
	/// </summary>
	private void giveLootToPlayer()
	{
		if (CraftedItemsList.size > 0)
		{
			for (int i = 0; i < CraftedItemsList.size; i++)
			{
				CraftedItemData data = CraftedItemsList.buffer[i];
				GameClient.player.CompleteItemCraft(data, null);
			}
			// Cleared after completing every stored craft so that none is handed out twice.
			CraftedItemsList.Clear();
		}

		if (DroppedItems != null)
		{
			// Pickups are bracketed by the aggregation calls so that they are reported together in
			// one round of popup messages.
			UI.StartItemsAggregation();
			// The loop ends only when ItemsCount reaches zero, so it relies on each branch
			// removing item 0 from DroppedItems; special items go through AddSpecialItem and have
			// their Amount set to zero.
			while (DroppedItems.ItemsCount > 0)
			{
				Item item = DroppedItems[0];
				// Read before AddItem so the pickup report uses the amount the player received.
				int amount = item.Amount;
				if (item.Type == Item.Types.SPECIAL)
				{
					GameClient.player.AddSpecialItem(item);
					item.Amount = 0;
				}
				else
				{
					UI.RegisterAggregatedItem(item.ID, amount);
					GameClient.player.Inventory.AddItem(item);
					FPSPlayer.Instance.OnItemPickup(item, amount, false);
				}
			}
			UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
		}
	}

	/// <summary>
	/// Updates text to show amount of dropped items
	/// </summary>
	private void updateLootLabelText()
	{
		string content = string.Empty;

		if (CraftedItemsList.size > 0)
		{
			int craftedItemsCount = 0;
			for (int i = 0; i < CraftedItemsList.size; i++)
			{
				// Sums quantities rather than entries: crafts of 2 and 3 items show 5.
				craftedItemsCount += CraftedItemsList.buffer[i].Quantity;
			}
			if (craftedItemsCount > 0)
			{
				content = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), craftedItemsCount.ToString());
			}
		}

		if (DroppedItems != null && DroppedItems.ItemsCount > 0)
		{
			if (content.Length > 0)
			{
				// The dropped-items line goes below the crafted-items line when both are present.
				content += "\n";
			}

			content += string.Format(Locale.Instance.Get("Campfire/DroppedItems"), DroppedItems.ItemsCount.ToString());
		}

		lootLabel.Label.text = content;
	}

	/// <summary>
	/// Frees current clock if any
	/// </summary>
	private void freeClock()
	{
		if (clock != null)
		{
			HUD.Instance.FreeStatic3DClock(clock);
			clock = null;
		}
	}

	/// <summary>
	/// Frees current label if any
	/// </summary>
	private void freeLootLabel()
	{
		if (lootLabel != null)
		{
			HUD.Instance.FreeStatic3DLabel(lootLabel);
			lootLabel = null;
		}
	}

	/// <summary>
	/// Adjusts height to match terrain, parents to map object
	/// </summary>
	private void ProcessRaycast(Vector3 position, GameObject go)
	{
		Transform curTransform = go.transform;
		RaycastHit hitInfo;
		int layerMask = 1 << 10;
		if (Physics.Raycast(position, -Vector3.up, out hitInfo, float.PositiveInfinity, layerMask))
		{
			position = hitInfo.point + Vector3.up * 0.1f;
		}
		curTransform.position = position;
		curTransform.parent = G.S.GetObjectParent(go);
	}

	/// <summary>
	/// Spawns items nearby
	/// </summary>
	private void SpawnItems()
	{
		if (DropListID < 0)
		{
			return;
		}

		// generate loot
		ItemsStorage chest = GameClient.player.GenerateChest(DropListID);
		float yPosition = CachedTransform.position.y + innerCollision.size.y;
		Vector3 position = CachedTransform.position + CachedTransform.rotation * (innerCollision.center + Vector3.up * innerCollision.size.y / 2.0f);
		Vector3 direction = CachedTransform.rotation * -Vector3.up;
		float builderWidth = 0;
		for (int itemIndex = 0; itemIndex < chest.ItemsCount; ++itemIndex)
		{
			Item item = chest[itemIndex];
			GameObject itemPrefab = Resources.Load<GameObject>("Pickups/" + item.PrefabName);
			if (itemPrefab == null)
			{
				Debug.LogError("Could not load prefab " + item.PrefabName + " for tree loot");
				continue;
			}

			for (int i = 0; i < item.Amount; ++i)
			{
				GameObject go = Object.Instantiate(itemPrefab) as GameObject;
				if (item.sourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
				{
					ArtifactPickup pickup2 = go.GetComponent<ArtifactPickup>();
					pickup2.ArtId = item.ID;
				}
				else
				{
					Item itemData = item.Clone();
					itemData.Amount = 1;
					PickupObject pickup = go.GetComponent<PickupObject>();
					pickup.SetItemData(itemData);
				}
				ProcessRaycast(position + direction * builderWidth, go);
			}
		}
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		// Field order must match Load exactly; curLifetime is written as remaining seconds, so
		// Load rebuilds endTime from the clock at load time.
		writer.Write(version);

		Campfire fire = go.GetComponent<Campfire>();
		writer.Write(fire.PrefabName);
		writer.Write(fire.MaxLifetime);
		writer.Write(fire.LifeLoss);
		writer.Write(fire.LifeRegenMod);
		writer.Write(fire.MoralePerSecond);
		writer.Write(fire.RainMultiplier);
		writer.Write(fire.HPPerSecond);
		writer.Write(fire.curLifetime);
		writer.Write(fire.DropListID);
		writer.Write(fire.VisibilityDistance);
		writer.Write(fire.ItemID);
		writer.Write(fire.IsPlacedManually);
		writer.Write(fire.CraftedItemsList.size);
		for (int i = 0; i < fire.CraftedItemsList.size; i++)
		{
			CraftedItemData data = fire.CraftedItemsList.buffer[i];
			data.Save(writer);
		}
		writer.Write(fire.DroppedItems != null);
		if (fire.DroppedItems != null)
		{
			fire.DroppedItems.Save(writer);
		}
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte loadVersion = reader.ReadByte();

		string prefabPath = reader.ReadString();

		Campfire prefab = Resources.Load<Campfire>(prefabPath);
		Campfire fire = Object.Instantiate(prefab) as Campfire;
		fire.PrefabName = prefabPath;
		fire.MaxLifetime = reader.ReadSingle();
		fire.LifeLoss = reader.ReadSingle();
		fire.LifeRegenMod = reader.ReadSingle();
		fire.MoralePerSecond = reader.ReadSingle();
		if (loadVersion >= 2)
		{
			// Saves older than version 2 have no RainMultiplier, so it keeps its field default of
			// 3.
			fire.RainMultiplier = reader.ReadSingle();
		}
		fire.HPPerSecond = reader.ReadSingle();
		fire.curLifetime = reader.ReadSingle();
		fire.DropListID = reader.ReadInt32();
		fire.VisibilityDistance = reader.ReadSingle();
		fire.ItemID = reader.ReadInt32();
		if (loadVersion >= 1)
		{
			// Version 0 saves carry no manual-placement flag, so it stays false.
			fire.IsPlacedManually = reader.ReadBoolean();
		}

		fire.CraftedItemsList.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			CraftedItemData data = new CraftedItemData();
			data.Load(reader);
			fire.CraftedItemsList.Add(data);
		}

		bool bExist = reader.ReadBoolean();
		if (bExist)
		{
			fire.DroppedItems = new ItemsStorage();
			// A false flag leaves DroppedItems null, matching a fire that had no loot when saved.
			fire.DroppedItems.Load(reader);
		}

		// Added here because Start skips registration for loaded fires.
		AllCampfires.Add(fire);
		
		// A fire saved with no time left comes back inactive, so Start removes its visuals and
		// Update keeps it only while it still holds items.
		fire.IsActive = fire.curLifetime > 0.0f;
		fire.ManualConstructionItemID = -1;
		fire.IsLoaded = true;

		return fire.CachedGameObject;
	}

	/// <summary>
	/// Explicit interface member that exposes the cached transform through ICampfireConstruction.
	/// </summary>
	Transform ICampfireConstruction.CachedTransform
	{
		get { return CachedTransform; }
	}
}
