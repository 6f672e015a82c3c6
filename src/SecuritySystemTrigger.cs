/*
 * A countdown zone. When layer 11 enters it or any child trigger, it starts a timer of
 * ActivationTime seconds, plays its audio and becomes the static ActiveSecuritySystem; TTL gives
 * the seconds left. It stays active while the player is in the main trigger or in at least one
 * child. It deactivates when the player leaves all of them, or when a linked quest stops being
 * active. OnTimeSkipped moves the deadline earlier by the skipped time.
 */
using UnityEngine;

public class SecuritySystemTrigger : CachedMonoBehaviour {
    public static SecuritySystemTrigger ActiveSecuritySystem = null;

    private AudioSource audioSource;

    [SerializeField]
    [HideInInspector]
    public float ActivationTime = 300f;

    [HideInInspector]
    [SerializeField]
    public int LinkedQuestID = -1;

    public SecuritySystemChildTrigger[] Children = new SecuritySystemChildTrigger[0];
    public float TTL { get { return playerDeathTime - Time.time; } }
    public void OnTimeSkipped(float seconds) { playerDeathTime -= seconds; }

    /// <summary>
    /// 0 means inactive; otherwise the deadline in game time. For example, activating at time 100
    /// with ActivationTime 300 stores 400, so TTL at time 150 is 250.
    /// </summary>
    private float playerDeathTime = 0f;
    private int activeChilrenCount = 0;
    private bool bEntered;

    private void Awake() {
        // Uses the legacy Component.audio property first, then searches the children.
        audioSource = audio;
        if (audioSource == null) {
            audioSource = GetComponentInChildren<AudioSource>();
        }

        for (int i = 0; i < Children.Length; i++) {
            // Children must be assigned before Awake, since their Parent is set only here.
            Children[i].Parent = this;
        }
    }

    public void OnDestroy() {
        if (ActiveSecuritySystem == this) {
            ActiveSecuritySystem = null;
        }
    }

    private void Update() {
        if (playerDeathTime != 0f && LinkedQuestID != -1 && !GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)) {
            deactivate();
        }
    }

    public void OnPlayerEnteredChild() {
        activeChilrenCount++;
        // While the player is outside the main trigger, each child entry calls activate and
        // restarts the countdown from full.
        if (!bEntered && activeChilrenCount > 0) {
            activate();
        }
    }

    public void OnPlayerLeftChild() {
        activeChilrenCount--;
        if (!bEntered && activeChilrenCount <= 0) {
            deactivate();
        }
    }

    private void OnTriggerEnter(Collider col) {
        if (!bEntered && col.gameObject.layer == 11) {
            if (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)) {
                bEntered = true;
                // Entering the main trigger while already counting keeps the running deadline.
                if (playerDeathTime == 0f) {
                    activate();
                }
            }
        }
    }

    /// <summary>
    /// Also catches a player already inside when the linked quest becomes active later.
    /// </summary>
    private void OnTriggerStay(Collider col) {
        if (!bEntered && col.gameObject.layer == 11) {
            if (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)) {
                bEntered = true;
                if (playerDeathTime == 0f) {
                    activate();
                }
            }
        }
    }

    private void OnTriggerExit(Collider col) {
        if (bEntered && col.gameObject.layer == 11) {
            bEntered = false;
            // Leaving the main trigger keeps the timer running while any child still counts the
            // player.
            if (activeChilrenCount <= 0) {
                deactivate();
            }
        }
    }

    private void activate() {
        playerDeathTime = Time.time + ActivationTime;

        ActiveSecuritySystem = this;

        if (audioSource != null) {
            audioSource.Play();
        }
    }

    private void deactivate() {
        playerDeathTime = 0f;

        ActiveSecuritySystem = null;

        if (audioSource != null) {
            audioSource.Stop();
        }
    }

}
