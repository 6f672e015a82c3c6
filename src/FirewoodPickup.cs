/*
 * World pickup for firewood: Awake tags the descriptor as firewood that stacks, and PickUpItem
 * adds its amount to storage. When there is no space, the optional full sound plays and the object
 * stays; otherwise the pickup sound plays and the object is removed.
 */
using UnityEngine;

public class FirewoodPickup : PickupObject {

    public AudioClip fullSound;

    [SerializeField]
    [HideInInspector]
    private FirewoodItem ItemDescriptor = ItemsFactory.CreateItem<FirewoodItem>();

    protected override void Awake()
    {
        base.Awake();

        ItemDescriptor.Type = Item.Types.FIREWOOD;
        // Set after the base Awake, so firewood stacks regardless of the serialized data.
        ItemDescriptor.AlwaysStacks = true;
    }

    public override Item GetItemData()
    {
        return ItemDescriptor;
    }

    public override void SetItemData(Item item)
    {
        ItemDescriptor = (FirewoodItem) item;
    }

    public override void PickUpItem()
    {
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
}
