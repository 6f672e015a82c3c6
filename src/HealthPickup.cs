/*
 * World pickup for a health kit. Awake tags the descriptor and turns stacking off, so each kit is
 * stored on its own. PickUpItem adds the amount to storage; when there is no space it plays the
 * optional full sound, and otherwise it plays the pickup sound and removes the object if
 * removeOnUse is set.
 */
using UnityEngine;

public class HealthPickup : PickupObject {

    public AudioClip fullSound;

    [HideInInspector]
    [SerializeField]
    private HealthKitItem ItemDescriptor = ItemsFactory.CreateItem<HealthKitItem>();

    public Texture2D healthPickupReticle;
    public bool removeOnUse = true;
    private Transform myTransform;

    protected override void Awake()
    {
        base.Awake();
        ItemDescriptor.Type = Item.Types.HEALTH_KIT;
        // Set to false, so kits never merge into stacks, unlike collectibles or firewood.
        ItemDescriptor.AlwaysStacks = false;
    }

    protected override void Start()
    {
        base.Start();
        myTransform = transform;
    }

    public override Item GetItemData()
    {
        return ItemDescriptor;
    }

    public override void SetItemData(Item item)
    {
        ItemDescriptor = (HealthKitItem) item;
    }

    public override void PickUpItem()
    {
        ItemsStorage.AdditionStatus additionStatus = onItemPickup(ItemDescriptor.Amount);
        if (additionStatus == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
        {
            if (fullSound)
            {
                AudioSource.PlayClipAtPoint(fullSound, myTransform.position, 0.75F);
            }
        }
        else
        {
            if (FPSPlayer.Instance != null)
            {
                FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position); 
            }      
            if (removeOnUse)
            {
                Dispose();
            }
        }
    }
}
