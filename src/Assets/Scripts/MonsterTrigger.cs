/*
 * Keeps its listed NPCs hidden until a player first enters this trigger. Start marks each one's
 * RespawnableObject as disposed and deactivates it, and the player's entry clears that flag and
 * reactivates it.
 */
using UnityEngine;

public class MonsterTrigger : MonoBehaviour
{
    public GameObject[] npcsToTrigger;

    void Start()
    {
        for (int i = 0; i < npcsToTrigger.Length; ++i)
        {
            GameObject currGameObj = npcsToTrigger[i];
            if (currGameObj)
            {
                RespawnableObject currRespawnable = currGameObj.GetComponent<RespawnableObject>();
                currRespawnable.IsDisposed = true;
                currGameObj.SetActive(false);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            for (int i = 0; i < npcsToTrigger.Length; ++i)
            {
                GameObject currGameObj = npcsToTrigger[i];
                if (currGameObj)
                {
                    RespawnableObject currRespawnable = currGameObj.GetComponent<RespawnableObject>();
                    currRespawnable.IsDisposed = false;
                    currGameObj.SetActive(true);
                }
            }
            // Destroys itself after the first player entry so the NPCs are released once; other
            // colliders leave the trigger in place.
            GameObject.Destroy(this.gameObject);
        }
    }
}
