/*
 * Destroys its own object when the static DemolitionCharge.OnDetonation event fires with an ID
 * equal to ItemID. It listens from Awake until OnDestroy.
 */
using UnityEngine;

public class DemolitionChargeVictim : MonoBehaviour {

    public int ItemID = -1;

    void Awake()
    {
        DemolitionCharge.OnDetonation += onDemolitionChargeDetonation;
    }

    void OnDestroy()
    {
        // Without this, the static event would keep calling into a destroyed component.
        DemolitionCharge.OnDetonation -= onDemolitionChargeDetonation;
    }

    void onDemolitionChargeDetonation(int demolitionChargeID)
    {
        if (demolitionChargeID == ItemID)
        {
            Destroy(gameObject);
        }
    }
}
