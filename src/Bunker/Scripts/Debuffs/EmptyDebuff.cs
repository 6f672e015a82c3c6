/*
 * Placeholder effect of type EMPTY with no data of its own. It reports itself always active,
 * ignores upgrades and returns true from every update.
 */
using System;
using UnityEngine;

namespace Debuffs
{
    [Serializable]
    public class EmptyDebuff : BaseDebuff
    {
        
        public EmptyDebuff() : base()
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.EMPTY; }
        }

        public override bool isActive
        {
            get { return true; }
            set { }
        }

        // nothing to do: it ends at once
        public override bool UpdateDebuff(ISupportDebuffs victim)
        {
            return true;
        }

        public override void UpgradeDebuff(float amount)
        {
        }
    }
}
