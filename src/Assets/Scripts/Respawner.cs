/*
 * Reactivates a disposed RespawnableObject once the real-time clock passes RespawnTime, which is
 * an absolute timestamp rather than a duration. Unless RespawnIfPlayerIsNearby is set, it waits
 * until the player is beyond ObjectActiveRange. It then removes itself, and it also removes itself
 * if the object is gone.
 */
using UnityEngine;

public class Respawner : MonoBehaviour 
{
    public RespawnableObject RespawnObject;
    public float RespawnTime;
    public bool RespawnIfPlayerIsNearby;
    private float sqrObjectActiveRange;

    void Awake()
    {
        // Squared once so Update can compare sqrMagnitude without a square root. For example, a
        // range of 50 gives 2500.
        sqrObjectActiveRange = G.S.ObjectActiveRange * G.S.ObjectActiveRange;
    }

    void Update()
    {
        if (RespawnObject == null)
        {
            Destroy(this);
            return;
        }
        if (Time.realtimeSinceStartup >= RespawnTime)
        {
            if (RespawnIfPlayerIsNearby || (RespawnObject.transform.position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude > sqrObjectActiveRange)
            {
                RespawnObject.IsDisposed = false;
                RespawnObject.CachedGameObject.SetActive(true);
                Destroy(this);
            }
        }   
    }
}
