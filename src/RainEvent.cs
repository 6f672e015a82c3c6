/*
 * Starts rain with no end after a random delay, waiting while the night is flagged dark, and stops
 * it with a fade when destroyed.
 */
using UnityEngine;

public class RainEvent : MonoBehaviour {
    public float MinStartDelay;
    public float MaxStartDelay = 10f;
    public float FadeInTime = 10f;
    public float FadeOutTime = 10f;

    private float startTime;
    private bool hasStarted;

    void Start() {
        // For example, with the default range the delay is some float from 0 to 10 seconds.
        startTime = Time.time + Random.Range(MinStartDelay, MaxStartDelay);
        hasStarted = false;
    }

    void Update() {
        if (!hasStarted && Time.time >= startTime && FPSPlayer.Instance != null && !GameClient.player.PlayerData.IsDarkNight) {
            // A duration of float.MaxValue keeps the rain going until OnDestroy stops it.
            FPSPlayer.Instance.StartRain(float.MaxValue, FadeInTime, FadeOutTime);
            hasStarted = true;
        }
    }

    private void OnDestroy() {
        if (FPSPlayer.Instance != null && hasStarted) {
            FPSPlayer.Instance.StopRainWithFadeOut(FadeOutTime);
            hasStarted = false;
        }
    }
}
