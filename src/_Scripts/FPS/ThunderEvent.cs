/*
 * Runs thunder and lightning with no time limit while this object exists, when a player instance
 * is present.
 */
using UnityEngine;

public class ThunderEvent : MonoBehaviour
{
    protected virtual void Start()
    {
        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.StartThunderAndLightning(float.MaxValue);
        }
    }

    protected virtual void OnDestroy()
    {
        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.StopThunderAndLightning();
        }
    }
}
