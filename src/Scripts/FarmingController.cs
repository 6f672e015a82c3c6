/*
 * A damageable world object that gives items when hit and disappears when its HP runs out. OnHit
 * adds a drop list's items to the inventory, up to DropsCountOnHit per cycle, and the counter can
 * reset after a random number of game hours. ApplyDamage lowers HP and, at zero, updates
 * statistics and calls StartVanishing. StartVanishing hides the renderers and collision and spawns
 * items, then Update calls Dispose after VanishingDelay. A static list holds the instances
 * monsters may destroy, and the cache and time-skip hooks keep the drop counter and its reset
 * timer consistent.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmingController : EntityController 
{
  public bool  IsInvulnerable          = false;
  public int   DropsCountOnHit         = 1;
  /// <summary>
  /// A value of 0 disables the counter reset; when Min equals Max the delay is fixed.
  /// </summary>
  public int   MinDropsCounterResetGameHours = 0;
  public int   MaxDropsCounterResetGameHours = 0;
  public float VanishingDelay          = 0.5f;
  public int   HitDropListID           = -1;
  public int   LinkedQuestID           = -1;
  public int   RequiredQuestID         = -1;
  public AudioClip vanishingSound;
  // Monsters variables
  public bool  MonstersCanDestroy      = false;
  public float MonstersDamageMult      = 1.0f;

  /// <summary>
  /// Shared by all instances. Entries are added in Awake when MonstersCanDestroy is set and removed
  /// in StartVanishing and OnDestroy.
  /// </summary>
  private static List<FarmingController> DestroyableByMonsters = new List<FarmingController>();
  /// <summary>
  /// Zero means no reset is pending; otherwise it holds a Time.time deadline.
  /// </summary>
  private float      dropsCountResetTime = 0.0f;
  /// <summary>
  /// Zero means the object is not vanishing; otherwise it holds the Time.time at which Dispose
  /// runs.
  /// </summary>
  private float      vanishingTime       = 0.0f;
  private int        dropsCount          = 0;
  /// <summary>
  /// Starts empty so the loops over it do nothing before Awake fills it.
  /// </summary>
  private MeshRenderer[] meshRenderers   = new MeshRenderer[0];

  public bool CanDropItemsOnHit 
  {
    // Matches the early-return guard in OnHit.
    get { return HitDropListID >= 0 && dropsCount < DropsCountOnHit && (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)); }
  }
  public bool CanShowIndicator 
  {
    // True unless a required quest applies in STORY2 mode and that quest is neither taken nor
    // completed.
    get { return RequiredQuestID == -1 || GlobalPlayerData.S.CurrentGameMode != GameModes.STORY2 || GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID); }
  }

  #region Static methods
  public static FarmingController GetNearestForMonsters(Vector3 position, float maxSqrDist) 
  {
    // Returns null for a non-positive range or an empty list.
    if (maxSqrDist <= 0.0f || DestroyableByMonsters.Count <= 0)
      return null;
    FarmingController obj  = null;
    float             dist = 0.0f;
    for (int i = 0; i < DestroyableByMonsters.Count; i++) 
    {
      FarmingController controller = DestroyableByMonsters[i];
      float sqrDist = (controller.CachedTransform.position - position).sqrMagnitude;
      // The strict less-than keeps the first of equally distant entries. With a range of 25 and
      // entries at 9 and 4, the one at 4 is returned.
      if (sqrDist <= maxSqrDist &&(obj == null || sqrDist < dist)) 
      {
        obj  = controller;
        dist = sqrDist;
      }
    }
    return obj;
  }
  #endregion

  public bool IsVanishing() { return vanishingTime > 0.0f; }
  public bool IsInvulnerabilitySupported()
  {
    return Type == EntityController.EntityTypes.BARREL    || Type == EntityController.EntityTypes.BEAM ||
           Type == EntityController.EntityTypes.DOOR      || Type == EntityController.EntityTypes.FENCE ||
           Type == EntityController.EntityTypes.PIPE      || Type == EntityController.EntityTypes.POWER_SOURCE ||
           Type == EntityController.EntityTypes.ROCK      || Type == EntityController.EntityTypes.ROOF ||
           Type == EntityController.EntityTypes.WALL;
  }

  protected override bool isOutlineAllowed() { return CanDropItemsOnHit; }
  
  protected override void Awake()
  {
    base.Awake();
    meshRenderers = GetComponentsInChildren<MeshRenderer>();
    // The Contains check keeps the list free of duplicates.
    if (MonstersCanDestroy && !DestroyableByMonsters.Contains(this))
      DestroyableByMonsters.Add(this);
  }

  protected override void Update() 
  {
    base.Update();
    // Vanishing takes priority; the counter reset is only checked on frames that do not dispose.
    if (vanishingTime > 0.0f && Time.time >= vanishingTime)
    {
      vanishingTime = 0f;
      Dispose();
    }
    else if (dropsCountResetTime > 0.0f && Time.time >= dropsCountResetTime)
    {
      dropsCountResetTime = 0.0f;
      dropsCount = 0;
    }
  }

  public override IRespawnableObjectState OnMovedToCache() 
  {
    // The cast relies on the base returning an EntityControllerState.
    EntityControllerState state = (EntityControllerState)base.OnMovedToCache();
    state.DropsCount = dropsCount;
    return state;
  }

  public override void OnRestoredFromCache(IRespawnableObjectState state) 
  {
    base.OnRestoredFromCache(state);
    // Without a state, the counter starts fresh.
    if (state != null) 
    {
      EntityControllerState objState = (EntityControllerState)state;
      dropsCount = objState.DropsCount;
    }
    else
      dropsCount = 0;
    vanishingTime = 0f;
  }

  public override void OnTimeSkipped(float seconds)
  {
    if (dropsCountResetTime > 0.0f)
    {
      // Clamped because zero or less would read as "no reset pending". For example, a deadline 300
      // seconds away with 350 skipped becomes -50, so Time.time is used instead and the next
      // Update resets the counter.
      dropsCountResetTime -= seconds;
      if (dropsCountResetTime <= 0.0f)
        dropsCountResetTime = Time.time;
    }
  }
  
  protected override void OnResetSettings() 
  {
    base.OnResetSettings();
    vanishingTime = 0f;
    // Undoes the hiding done by StartVanishing.
    for (int i = 0; i < meshRenderers.Length; i++)
      meshRenderers[i].enabled = true;
    collision.enabled = true;
  }

  public void ApplyDamage(float damage) 
  {
    // Dead objects take no damage, and neither do objects whose quest gate blocks the indicator.
    if (HP <= 0.0f || (RequiredQuestID != -1 && GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2 && !GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID)))
      return;
    // Invulnerable objects keep their HP but still get the hit feedback below.
    if (!IsInvulnerable)
    {
      HP -= damage;
      OnDamageTaken(damage);
    }
    if (HP <= 0.0f)
    {
      // Types not listed go straight to StartVanishing without statistics.
      switch (Type)
      {
        case EntityTypes.BUSH:
          GameClient.player.PlayerStatistics.DestroyedInteractiveBushesPerDay++;
          GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveBushes++;
          GameClient.player.PlayerStatistics.TotalDestroyedBushes++;
          break;
        case EntityTypes.GRASS:
          GameClient.player.PlayerStatistics.DestroyedInteractiveGrassPerDay++;
          GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveGrass++;
          GameClient.player.PlayerStatistics.TotalGrassPicked++;
          break;
        case EntityTypes.MUSHROOM:
          GameClient.player.PlayerStatistics.DestroyedInteractiveMushroomsPerDay++;
          GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveMushrooms++;
          GameClient.player.PlayerStatistics.TotalDestroyedMushrooms++;
          break;
        case EntityTypes.ROCK:
          GameClient.player.PlayerStatistics.DestroyedInteractiveStonesPerDay++;
          GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveStones++;
          GameClient.player.PlayerStatistics.TotalCrushedRocks++;
          break;
      }
      StartVanishing();
    }
    else
    {
      IsProgressBarActive = true;
      if (hitSound)
        audioSource.PlayOneShot(hitSound);
    }
  }

  public void OnHit() 
  {
    // The same conditions as CanDropItemsOnHit.
    if (HitDropListID < 0 || dropsCount >= DropsCountOnHit || (LinkedQuestID != -1 && !GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)))
      return;
    bool itemWasAdded = false;
    // If no chest is generated, nothing is added and the counter is unchanged.
    ItemsStorage chest = GameClient.player.GenerateChest(HitDropListID);
    if (chest != null) 
    {
      UI.StartItemsAggregation();
      FPSPlayer   player    = FPSPlayer.Instance;
      ItemsStorage inventory = GameClient.player.Inventory;
      // The inventory is locked for the whole loop and unlocked before the popups are shown.
      inventory.Lock();
      for (int i = 0; i < chest.ItemsCount; i++) 
      {
        Item item = chest[i];
        int amount = item.Amount;
        // Special items go through AddSpecialItem and always count as added.
        if (item.Type == Item.Types.SPECIAL)
        {
          GameClient.player.AddSpecialItem(item, true, true);
          itemWasAdded = true;
        }
        else 
        {
          // The amount is read before cloning. Other items count only when the addition does not
          // report NOT_ENOUGH_SPACE.
          item = item.Clone();
          ItemsStorage.AdditionStatus additionStatus = inventory.AddClonedItem(item, amount);
          if (additionStatus != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE) 
          {
            UI.RegisterAggregatedItem(item.ID, amount);
            player.OnItemPickup(item, amount);
            itemWasAdded = true;
          }
        }
      }
      inventory.Unlock();
      UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
    }
    // The counter grows only when something was added, so a full inventory does not use up a drop.
    if (itemWasAdded)
    {
      dropsCount++;
      if (dropsCount >= DropsCountOnHit && MinDropsCounterResetGameHours > 0)
      {
        // The integer Random.Range excludes its maximum, so +1 includes it; Min 2 and Max 5 give 2
        // to 5 hours.
        int gameHours = MinDropsCounterResetGameHours == MaxDropsCounterResetGameHours ? MinDropsCounterResetGameHours : UnityEngine.Random.Range(MinDropsCounterResetGameHours, MaxDropsCounterResetGameHours + 1);
        dropsCountResetTime = Time.time + DayController.GHoursToRSeconds(gameHours);
      }
    }
  }

  public void StartVanishing() 
  {
    // The object is hidden and loses collision at once; Dispose waits for VanishingDelay in
    // Update.
    IsProgressBarActive = false;
    if (vanishingSound)
      audioSource.PlayOneShot(vanishingSound);
    for (int i = 0; i < meshRenderers.Length; i++)
      meshRenderers[i].enabled = false;
    collision.enabled = false;
    GameClient.player.tasksManager.OnDestroyedInteractiveObject(Type);
    SpawnItems();
    vanishingTime = Time.time + VanishingDelay;
    // Removed so GetNearestForMonsters no longer returns a vanishing object.
    DestroyableByMonsters.Remove(this);
  }

  protected override void OnDestroy()
  {
    DestroyableByMonsters.Remove(this);
    base.OnDestroy();
  }
}
