/*
 * World pickup for a drink. PickUpItem adds the item amount to storage; when storage is full it
 * plays the optional full sound at the cached position, and otherwise it removes the object only
 * if removeOnUse is set, playing no pickup sound.
 */
using UnityEngine;

public class DrinkPickup : PickupObject {

    public AudioClip fullSound;

    [HideInInspector]
    [SerializeField]
    private DrinkItem ItemDescriptor = ItemsFactory.CreateItem<DrinkItem>();

    public bool removeOnUse = true;
    public int thirstToRemove = 15;


    /// <summary>
    /// Cached in Start and used as the position of the full sound, so PickUpItem relies on Start
    /// having run first.
    /// </summary>
    private Transform myTransform;

    protected override void Awake()
    {
        base.Awake();
        ItemDescriptor.Type = Item.Types.DRINK;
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
        ItemDescriptor = (DrinkItem) item;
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
        else if (removeOnUse)
        {
            Dispose();
        }
    }
}
