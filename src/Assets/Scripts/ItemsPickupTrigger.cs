/*
 * When a collider tagged Player enters and auto-loot is on in the global settings, calls
 * PickUpItem on each listed item that has an IPickupItem component, then either destroys this
 * trigger or turns it off until Update sees the reactivation time pass.
 */
using UnityEngine;

public class ItemsPickupTrigger : MonoBehaviour
{    
    public GameObject[] Items;
    /// <summary>
    /// -1 destroys the trigger after one pickup; any other value is the number of seconds of real
    /// time it stays inactive.
    /// </summary>
    public float reactivationDelay = -1;
    float reactivationTime = 0;
    bool bActive = true;

    void Update()
    {
        if (reactivationTime > 0 && Time.realtimeSinceStartup >= reactivationTime) {
            reactivationTime = 0;
            bActive = true;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (bActive && (GlobalPlayerData.S.Settings.AutoLootPickup) && (col.gameObject.tag == "Player"))
        {
            for (int i = 0; i < Items.Length; ++i)
            {
                GameObject item = Items[i];
                if (item != null)
                {
                    IPickupItem pickupComponent = (IPickupItem)item.GetComponent(typeof(IPickupItem));
                    if (pickupComponent != null)
                        pickupComponent.PickUpItem();
                }
            }
            if (reactivationDelay == -1) {
                GameObject.Destroy(gameObject);   
            } else {
                reactivationTime = Time.realtimeSinceStartup + reactivationDelay;
                bActive = false;
            }
        }
    }
}
