/*
 * Mine pickup that can be collected as an item or armed where it lies. SetItemData copies the
 * item's blast values into each MineExplosion, and Awake keeps those components disabled. Activate
 * removes the rigidbody, blocks pickup and respawn, and starts a countdown. Update then shows the
 * remaining whole seconds above the mine once per second and enables the explosions when the
 * countdown ends. Until it is armed, it is collected like the other stacking pickups.
 */
using UnityEngine;

public class ExplosivePickup : PickupObject {

    [SerializeField]
    [HideInInspector]
    private ExplosiveItem ItemDescriptor = ItemsFactory.CreateItem<ExplosiveItem>();

    public AudioClip fullSound;
    public MineExplosion[] MineExplosions;

    /// <summary>
    /// Real-time moment at which the mine arms; zero means no countdown is running.
    /// </summary>
    private float activationTime;
    private float nextActivationTextNotificationTime;
    
    private bool bActivated = false;

    protected override void Awake()
    {
        base.Awake();
        ItemDescriptor.Type = Item.Types.EXPLOSIVE;
        ItemDescriptor.AlwaysStacks = true;

        // Keep mine explosion components disabled until activation
        for (int i = 0; i < MineExplosions.Length; i += 1)
        {
            MineExplosion explosion = MineExplosions[i];
            explosion.DisableAlign = true;
            explosion.enabled = false;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Show time notification before explosion
        if (activationTime > 0.0f && Time.realtimeSinceStartup >= nextActivationTextNotificationTime)
        {
            // The remaining time is rounded, so 2.6 s left shows 3; under 0.5 s it rounds to 0 and
            // no label is drawn.
            int seconds = Mathf.RoundToInt(activationTime - Time.realtimeSinceStartup);
            if (seconds >= 1)
            {
                HUD.Instance.Show3DLabel(CachedTransform.position,
                                         FPSPlayer.Instance.Collision.radius * 0.5f,
                                         seconds.ToString(),
                                         UIColors.Instance.ExplosiveCountdownColor,
                                         0.2f,
                                         false);
                // Limits the label to one refresh per second.
                nextActivationTextNotificationTime = Time.realtimeSinceStartup + 1.0f;
            }
        }
        
        // Checked apart from the label, so the mine still arms after the label has stopped.
        if (activationTime > 0.0f && Time.realtimeSinceStartup >= activationTime)
        {
            for (int i = 0; i < MineExplosions.Length; i += 1)
            {
                MineExplosions[i].enabled = true;
            }
            // Resetting to zero makes the explosions get enabled only once.
            activationTime = 0.0f;
        }
    }

    public override Item GetItemData()
    {
        return ItemDescriptor;
    }

    public override void SetItemData(Item item)
    {
        // The values are copied here, so the MineExplosions array must be assigned before item
        // data is set.
        ItemDescriptor = (ExplosiveItem) item;

        // Pass explosion parameters to MineExplosion component
        for (int i = 0; i < MineExplosions.Length; i += 1)
        {
            MineExplosion explosion = MineExplosions[i];
            explosion.explosionDamage = ItemDescriptor.ExplosionDamage;
            explosion.damageDelay = ItemDescriptor.DamageDelay;
            explosion.blastForce = ItemDescriptor.BlastForce;
            explosion.BlastSoundRange = ItemDescriptor.BlastSoundRange;
            explosion.BlastSoundAggressionPoints = ItemDescriptor.BlastSoundAgressionPoints;
            explosion.BlastSoundMemoryTime = ItemDescriptor.BlastSoundMemoryTime;
        }
    }

    public override void PickUpItem()
    {
        // Once armed, the mine cannot be taken back into storage.
        if (bActivated)
        {
            // Do not allow
            return;
        }
        ItemsStorage.AdditionStatus additionStatus = onItemPickup(ItemDescriptor.Amount);
        if (additionStatus == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
        {
            if (fullSound)
            {
                AudioSource.PlayClipAtPoint(fullSound, CachedTransform.position, 0.75F);
            }
        }
        else
        {
            if (FPSPlayer.Instance != null)
            {
                FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
            }
            Dispose();
        }
    }

    public void Activate()
    {
        // Remove any physics from the mine
        Rigidbody rigidBody = rigidbody;
        if (rigidBody != null)
        {
            Destroy(rigidBody);
        }
        bActivated = true;
        respawnTime = -1.0f; // Disable respawn time

        // Activate mine
        activationTime = Time.realtimeSinceStartup + ItemDescriptor.ActivationDelay;
    }

}
