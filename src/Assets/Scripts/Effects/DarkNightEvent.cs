/*
 * Starts the player's dark night after a random delay once no rain is falling, and stops it when
 * this component is destroyed.
 */
using UnityEngine;

public class DarkNightEvent : MonoBehaviour 
{
    public float MinStartDelay = 0f;
    public float MaxStartDelay = 10f;

    float startTime;
    bool hasStarted = false;
    void Start()
    {
        startTime = Time.time + Random.Range(MinStartDelay, MaxStartDelay);
        hasStarted = false;
    }

    void Update()
    {
        // Rain or a missing player only postpones the start; hasStarted limits it to one call.
        if (!hasStarted && Time.time >= startTime && FPSPlayer.Instance != null && !FPSPlayer.IsRaining())
        {
            FPSPlayer.Instance.StartDarkNight();
            hasStarted = true;
        }
    }

    void OnDestroy()
    {
        if (FPSPlayer.Instance != null && hasStarted)
        {
            FPSPlayer.Instance.StopDarkNight();
            hasStarted = false;
        }
    }
}
