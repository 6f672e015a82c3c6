/*
 * An extra trigger volume that reports layer-11 entries and exits to its parent
 * SecuritySystemTrigger, which sets Parent in its own Awake.
 */
using UnityEngine;

public class SecuritySystemChildTrigger : CachedMonoBehaviour {
    public SecuritySystemTrigger Parent { get; set; }

    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.layer == 11) {
            Parent.OnPlayerEnteredChild();
        }
    }

    private void OnTriggerExit(Collider col) {
        if (col.gameObject.layer == 11) {
            Parent.OnPlayerLeftChild();
        }
    }
}
