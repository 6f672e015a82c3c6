/*
 * A destructible tree that gives items from a drop list when hit, loses HP when damaged, and
 * topples under physics once its HP reaches zero. ApplyDamage lowers HP and calls StartFalling,
 * which adds a Rigidbody, pushes it along the flattened attack direction and turns on the child
 * TreeFallDetector. The detector calls OnFallen when it touches terrain, or Update forces OnFallen
 * after MaxFallTime. OnFallen freezes the body and sets deathTime, after which Update reports the
 * destruction, spawns items and disposes the tree. The per-hit drop counter is cleared after a
 * random number of game hours, and OnTimeSkipped shortens that wait.
 */
using UnityEngine;

public class TreeController : EntityController
{
    /// <summary>
    /// Scales the single AddForce call made in StartFalling along the horizontal attack direction.
    /// </summary>
    public float FallSpeed = 10f;
    /// <summary>
    /// Seconds after the fall starts at which Update forces OnFallen if the detector has not
    /// reached terrain.
    /// </summary>
    public float MaxFallTime = 10f;
    /// <summary>
    /// Seconds between landing in OnFallen and spawning items and disposing in Update.
    /// </summary>
    public float TTLAfterFall = 0.5f;
    /// <summary>
    /// Subtracted from the stored capsule center Y while falling; OnFallen and OnMovedToCache put
    /// the original value back.
    /// </summary>
    public float CollisionCenterCompensation;
    /// <summary>
    /// Inclusive range of game hours before the drop counter resets; if Min is 0 or less, no reset
    /// is ever scheduled.
    /// </summary>
    public int MinDropsCounterResetGameHours;
    public int MaxDropsCounterResetGameHours;
    public AudioClip fallSound;
    public AudioClip groundHitSound;
    [HideInInspector]
    [SerializeField]
    public bool IsInvulnerable;
    /// <summary>
    /// Number of successful OnHit drops allowed before the counter must reset.
    /// </summary>
    public int DropsCountOnHit = 1;
    /// <summary>
    /// A negative value turns off hit drops entirely.
    /// </summary>
    public int HitDropListID = -1;

    public bool CanDropItemsOnHit
    {
        get
        {
            // Uses the same three conditions as the early return in OnHit.
            return HitDropListID >= 0 && this.dropsCount < DropsCountOnHit && HP > 0f;
        }
    }

    private Rigidbody rb;
    private TreeFallDetector detector;

    private EntityIndicator indicator;

    private int defaultLayer;

    private float defaultCapsuleColliderCenterY;

    /// <summary>
    /// This and the next two fields hold Time.time deadlines, and 0 means no deadline is pending.
    /// </summary>
    private float deathTime;
    private float definiteFallTime;
    private float dropsCountResetTime;
    private int dropsCount;

    protected override void Awake()
    {
        // The detector and indicator are found before base.Awake, but capsuleCollider is read only
        // after base.Awake has run.
        detector = GetComponentInChildren<TreeFallDetector>();
        indicator = GetComponentInChildren<EntityIndicator>();
        defaultLayer = CachedGameObject.layer;
        base.Awake();
        if (capsuleCollider != null)
        {
            defaultCapsuleColliderCenterY = capsuleCollider.center.y;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Fallback for falls in which the detector never touches terrain; MarkAsTriggered stops a
        // later terrain contact from calling OnFallen a second time.
        if (definiteFallTime > 0f && Time.time >= definiteFallTime)
        {
            detector.MarkAsTriggered();
            OnFallen();
        }

        // The death branch takes priority, so the drop counter resets only in frames where the
        // death check fails.
        if (deathTime > 0f && Time.time >= deathTime)
        {
            deathTime = 0f;
            GameClient.player.tasksManager.OnDestroyedInteractiveObject(Type);
            SpawnItems();
            Dispose();
        }
        else
        if (dropsCountResetTime > 0f && Time.time >= dropsCountResetTime)
        {
            dropsCountResetTime = 0f;
            dropsCount = 0;
        }
    }

    /// <summary>
    /// When cached, the tree takes dropsCount from the saved state, or 0 if there is none, and
    /// clears its fall timers, detector and collider offset so a reused tree starts standing.
    /// </summary>
    public override IRespawnableObjectState OnMovedToCache()
    {
        var state = base.OnMovedToCache();
        if (state != null)
        {
            var entityControllerState = (EntityControllerState)state;
            dropsCount = entityControllerState.DropsCount;
        } else {
            dropsCount = 0;
        }
        detector.Reset();
        deathTime = 0f;
        definiteFallTime = 0f;
        if (indicator != null)
        {
            indicator.IsHidden = false;
        }
        if (capsuleCollider != null)
        {
            var newCenter = capsuleCollider.center;
            newCenter.y = defaultCapsuleColliderCenterY;
            capsuleCollider.center = newCenter;
        }
        return state;
    }

    /// <summary>
    /// Moves a pending reset earlier by the skipped seconds. Example: a reset due at 100 with 150
    /// seconds skipped gives -50, which is replaced by Time.time so the next Update clears the
    /// counter.
    /// </summary>
    public override void OnTimeSkipped(float seconds)
    {
        if (dropsCountResetTime > 0f)
        {
            dropsCountResetTime -= seconds;
            if (dropsCountResetTime <= 0f)
            {
                dropsCountResetTime = Time.time;
            }
        }
    }

    protected override void OnResetSettings()
    {
        base.OnResetSettings();
        detector.Reset();
        deathTime = 0f;
        definiteFallTime = 0f;
        if (indicator != null)
        {
            indicator.IsHidden = false;
        }
    }

    /// <summary>
    /// Undoes StartFalling: removes the added Rigidbody, restores the layer, turns the collider
    /// back on and hides the detector.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        if (rb != null)
        {
            Destroy(rb);
            rb = null;
        }
        CachedGameObject.layer = this.defaultLayer;
        if (capsuleCollider != null)
        {
            capsuleCollider.enabled = true;
        }
        detector.CachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Grants one chest rolled from HitDropListID. Special items always count as picked up; other
    /// items are cloned and count only if the inventory had space. dropsCount rises by one per call
    /// when anything was obtained, however many items there were.
    /// </summary>
    public void OnHit()
    {
        if (HitDropListID < 0 || this.dropsCount >= DropsCountOnHit || HP <= 0f)
        {
            return;
        }
        var atLeastOneItemPickedUp = false;
        var chest = GameClient.player.GenerateChest(HitDropListID);
        if (chest != null)
        {
            UI.StartItemsAggregation();
            var player = FPSPlayer.Instance;
            var inventory = GameClient.player.Inventory;
            // The inventory stays locked across the loop, and the UI aggregation merges all
            // pickups into one popup.
            inventory.Lock();
            for (var i = 0; i < chest.ItemsCount; ++i)
            {
                var item = chest[i];
                var amount = item.Amount;
                if (item.Type == Item.Types.SPECIAL)
                {
                    GameClient.player.AddSpecialItem(item, true, true);
                    atLeastOneItemPickedUp = true;
                }
                else
                {
                    item = item.Clone();
                    var additionStatus = inventory.AddClonedItem(item, amount);
                    if (additionStatus != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
                    {
                        UI.RegisterAggregatedItem(item.ID, amount);
                        player.OnItemPickup(item, amount, false);
                        atLeastOneItemPickedUp = true;
                    }
                }
            }
            inventory.Unlock();
            UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
        }
        if (atLeastOneItemPickedUp)
        {
            dropsCount++;
            if (dropsCount >= DropsCountOnHit && MinDropsCounterResetGameHours > 0)
            {
                // Example: Min 2, Max 4 gives Random.Range(2, 5), which is 2, 3 or 4 hours,
                // converted to real seconds.
                var hours = MinDropsCounterResetGameHours == MaxDropsCounterResetGameHours ? MinDropsCounterResetGameHours : Random.Range(MinDropsCounterResetGameHours, MaxDropsCounterResetGameHours + 1);
                dropsCountResetTime = Time.time + DayController.GHoursToRSeconds(hours);
            }
        }
    }

    public void ApplyDamage(float damage, Vector3 attackDirection)
    {
        // Returning early once HP is at or below zero makes StartFalling run only once per life.
        if (HP <= 0f)
        {
            return;
        }
        // An invulnerable tree loses no HP but still plays the hit sound and shows the progress
        // bar.
        if (!IsInvulnerable)
        {
            HP -= damage;
            OnDamageTaken(damage);
        }
        var actualAttackDirection = attackDirection;
        // Zeroing Y keeps the push horizontal; a purely vertical direction normalizes to zero and
        // gives no push.
        actualAttackDirection.y = 0f;
        actualAttackDirection.Normalize();
        if (HP <= 0f)
        {
            StartFalling(actualAttackDirection);
            GameClient.player.PlayerStatistics.DestroyedInteractiveTreesPerDay++;
            GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveTrees++;
            GameClient.player.PlayerStatistics.TotalChoppedTrees++;
        }
        else
        {
            IsProgressBarActive = true;
            if (hitSound)
            {
                audioSource.PlayOneShot(hitSound);
            }
        }
    }

    /// <summary>
    /// Reached from the detector or the Update timeout. It locks every axis, restores the collider
    /// center, sets deathTime, and clears definiteFallTime so the timeout cannot fire again.
    /// </summary>
    public void OnFallen()
    {
        if (rb != null)
        {
            rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            rb.freezeRotation = true;
        }
        if (capsuleCollider != null)
        {
            var newCenter = capsuleCollider.center;
            newCenter.y = defaultCapsuleColliderCenterY;
            capsuleCollider.center = newCenter;
        }
        if (groundHitSound)
        {
            audioSource.PlayOneShot(groundHitSound);
        }
        deathTime = Time.time + TTLAfterFall;
        definiteFallTime = 0f;
    }

    void StartFalling(Vector3 direction)
    {
        IsProgressBarActive = false;
        if (fallSound)
        {
            audioSource.PlayOneShot(fallSound);
        }
        if (capsuleCollider != null)
        {
            var newCenter = capsuleCollider.center;
            newCenter.y = defaultCapsuleColliderCenterY - CollisionCenterCompensation;
            capsuleCollider.center = newCenter;
        }
        // Reset sets the layer back to defaultLayer.
        CachedGameObject.layer = (int)Layer.NonCollidingTreeFalling;
        rb = CachedGameObject.AddComponent<Rigidbody>();
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        // Only Y rotation is locked, so the tree can tip over around X and Z.
        rb.constraints = RigidbodyConstraints.FreezeRotationY;
        rb.drag = 1f;
        rb.angularDrag = 1f;
        rb.AddForce(direction * FallSpeed);
        detector.CachedGameObject.SetActive(true);
        definiteFallTime = Time.time + MaxFallTime;
        if (indicator != null)
        {
            indicator.IsHidden = true;
        }
    }
}

/// <summary>
/// A child trigger that tells the parent TreeController about its first terrain contact; bTriggered
/// allows at most one OnFallen call until Reset.
/// </summary>
public class TreeFallDetector :
    CachedMonoBehaviour
{
    private TreeController owner;
    private bool bTriggered;

    void Awake()
    {
        // Expects to be a direct child of the tree.
        this.owner = CachedTransform.parent.GetComponent<TreeController>();
    }

    public void Reset()
    {
        bTriggered = false;
    }

    public void MarkAsTriggered()
    {
        bTriggered = true;
    }


    void OnTriggerEnter(Collider collision)
    {
        if (!bTriggered && collision.gameObject.layer == (int)Layer.Terrain)
        {
            bTriggered = true;
            owner.OnFallen();
        }
    }
}
