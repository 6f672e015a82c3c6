/*
 * Kills whatever activates the trigger. Characters and the player take damage equal to their
 * remaining hit points plus 100, with DeathReason.FALL passed, and any other object is destroyed.
 */
using UnityEngine;
using Triggers;

namespace Triggers
{
    public class DeathTrigger : BaseTrigger
    {
        public override void OnTriggerActivation(Collider col)
        {
            CharacterDamage component = col.GetComponent<CharacterDamage>();
            if (component != null)
            {
                component.ApplyDamage(null, component.hitPoints + 100f, Debuffs.DamageType.NOTYPE, false, DeathReason.FALL, false);
                return;
            }
            // Checked only when CharacterDamage is absent, so an object carrying both components
            // gets a single damage call.
            FPSPlayer component2 = col.GetComponent<FPSPlayer>();
            if (component2 != null)
            {
                component2.ApplyDamage(null, component2.hitPoints + 100f, Debuffs.DamageType.NOTYPE, DeathReason.FALL, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false);
                return;
            }
            UnityEngine.Object.Destroy(col.gameObject);
        }

        public override void OnTriggerDeactivation(Collider col)
        {
        }

        public override void Start()
        {
            base.Start();
        }
    }
}
