/*
 * A trigger area that lowers outburst damage while the player is inside it. On entry it sets
 * OutburstController.S.DamageMod to 1 − DamageReduction/100, so 50 gives 0.5 and 100 gives 0. When
 * the player leaves, it restores the value to 1.
 */
using UnityEngine;

public class OutburstShelter : Triggers.BaseTrigger
{
    public float DamageReduction = 50f;
    
    public override void OnTriggerActivation(Collider col)
    {
        base.OnTriggerActivation(col);
        if (col.gameObject == FPSPlayer.Instance.CachedGameObject)
        {
            if (OutburstController.S != null)
            {
                OutburstController.S.DamageMod = 1f - DamageReduction / 100f;
            }
        }
    }
    public override void OnTriggerDeactivation(Collider col)
    {
        base.OnTriggerDeactivation(col);
        if (col.gameObject == FPSPlayer.Instance.CachedGameObject)
        {
            if (OutburstController.S != null)
            {
                OutburstController.S.DamageMod = 1f;
            }
        }
    }
}
