/*
 * Runs a one-time timed activation for objects on layer 11. Entering the trigger sets a deadline
 * ActivationTime seconds ahead, and leaving before that cancels it. Update fires the activation
 * once the deadline passes. Each step shows a HUD popup, and after activation both trigger
 * handlers stop reacting.
 */
using UnityEngine;

public class ActivatedEntityTestTrigger : CachedMonoBehaviour
{
    bool bHasPlayerInside = false;
    bool bActivated = false;

    public float ActivationTime = 60f;
    /// <summary>
    /// A value of -1 means no countdown is running. Update checks for it before comparing against
    /// Time.time, and exit and activation both reset to it.
    /// </summary>
    float activationTime = -1f;

    void OnTriggerEnter(Collider col)
    {
        if (!bActivated && !bHasPlayerInside && col.gameObject.layer == 11)
        {
            bHasPlayerInside = true;
            activationTime = Time.time + ActivationTime;
            HUD.Instance.ShowPopupMessage("Activation started", 1f, Color.yellow, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
        }
    }
    void OnTriggerExit(Collider col)
    {
        if (!bActivated && bHasPlayerInside && col.gameObject.layer == 11)
        {
            bHasPlayerInside = false;
            activationTime = -1f;
            HUD.Instance.ShowPopupMessage("Activation cancelled", 1f, Color.red, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
        }
    }

    void Update()
    {
        // Because bActivated is set here, the trigger handlers and this check are all skipped from
        // then on.
        if (!bActivated && activationTime != -1f && Time.time >= activationTime)
        {
            activationTime = -1f;
            bActivated = true;
            HUD.Instance.ShowPopupMessage("Activated!", 1f, Color.green, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
        }
    }
}
