/*
 * A trigger that kills the player by dealing one more than max HP. Anything else that enters is
 * destroyed: the object holding its attached rigidbody if it has one, otherwise the collider's own
 * object.
 */
using UnityEngine;

public class InstantDeathCollider : CachedMonoBehaviour 
{
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            FPSPlayer player = col.GetComponent<FPSPlayer>();

			float damage = GameClient.player.PlayerData.MaxHP + 1f;

            player.ApplyDamage(CachedTransform, damage, Debuffs.DamageType.NOTYPE, DeathReason.UNKNOWN);
        }
        else if (col.rigidbody)
        {
            Destroy(col.rigidbody.gameObject);
        }
        else
        {
            Destroy(col.gameObject);
        }
    }

    /// <summary>
    /// Reset runs in the editor when the component is added or reset. It adds a trigger BoxCollider
    /// only if the object has no collider.
    /// </summary>
    void Reset()
    {
        if (collider == null)
        {
            gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
        }
    }
}
