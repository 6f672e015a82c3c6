using UnityEngine;

public class LootRemover : MonoBehaviour {

    public float DeathTime { get; set; }
    // Update is called once per frame
    void Update () {
        // Compared against unscaled real time, so DeathTime must be set on that clock. A DeathTime
        // of 0 removes the object on its first Update.
        if (Time.realtimeSinceStartup >= DeathTime)
            Destroy(this.gameObject);
     }
}
