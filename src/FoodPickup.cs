/*
 * World pickup for food: PickUpItem adds the item amount to storage. With no space it plays the
 * optional full sound at the transform cached in Start; otherwise it removes the object only when
 * removeOnUse is set, and plays no pickup sound.
 */
using UnityEngine;

public class FoodPickup : PickupObject { 
	
	public AudioClip fullSound;

    [SerializeField]
    [HideInInspector]
    private FoodItem ItemDescriptor = ItemsFactory.CreateItem<FoodItem>();
	
	public bool removeOnUse = true;
	public int hungerToRemove = 15;


	private Transform myTransform;

    protected override void Awake()
    {
        base.Awake();
        // Tagged in Awake, before any pickup, so the stored item is marked as food.
        ItemDescriptor.Type = Item.Types.FOOD;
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
        ItemDescriptor = (FoodItem) item;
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
