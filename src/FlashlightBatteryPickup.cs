/*
 * World pickup for a flashlight battery. Awake tags the descriptor and sets its charge from
 * valuePerBattery. Start finds PlayerWeapons under the weapon object that the main camera's
 * CameraKick points to. PickUpItem has an empty body, so a pickup neither adds anything nor
 * removes the object.
 */
using UnityEngine;

public class FlashlightBatteryPickup : PickupObject {
    
    public AudioClip fullSound;

    [HideInInspector]
    [SerializeField]
    private FlashlightBatteryItem ItemDescriptor = ItemsFactory.CreateItem<FlashlightBatteryItem>();
    GameObject weaponObj;
    PlayerWeapons playerWeaponsComponent;

    public bool removeOnUse = true;
    public int newBatteryAmmount = 1;
    public float valuePerBattery = 50f;
 
    protected override void Awake()
    {
        base.Awake();
        ItemDescriptor.Type = Item.Types.FLASHLIGHT_BATTERY;
        // Replaces the serialized charge with the inspector value, for example 50 per battery.
        ItemDescriptor.BatteryAmount = valuePerBattery;   
    }

    protected override void Start()
    {
        base.Start();
		// Needs a main camera that carries a CameraKick with its weaponObj assigned.
		weaponObj = Camera.main.transform.GetComponent<CameraKick>().weaponObj;
        playerWeaponsComponent = weaponObj.GetComponentInChildren<PlayerWeapons>();

    }

    public override Item GetItemData()
    {
        return ItemDescriptor;
    }

    public override void SetItemData(Item item)
    {
        ItemDescriptor = (FlashlightBatteryItem) item;
    }

    public override void PickUpItem()
    { 
    }
}
