/*
 * A paralysis effect built on the slowdown debuff, with a slow multiplier fixed at 1. Act sets the
 * victim's paralysis flag once, guarded by its own flag and the inherited changed flag, and then
 * only triggers the screen fade. Clear lifts paralysis and deactivates the effect. Upgrades have
 * no effect. The characteristics report the duration in seconds.
 */
#region

using System;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Debuffs
{
    [Serializable]
    public class ParalyzeDebuff : SlowdownDebuff
    {
        protected bool alreadyParalyzed = false;

        public ParalyzeDebuff(
            float duration = 10f,
            float delay = 0f,
            float tick = 0.3f,
            Color? painColor = null,
            bool activated = false)
            : base(1f, duration, delay, tick, painColor, activated)
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.PARALYZATION; }
        }

        public override float SlowMultiplicator
        {
            get
            {
                // Always 1, and assignments are discarded, so the slowdown base cannot apply a
                // speed change here.
                return 1f;
            }
            set { }
        }

        public override void UpgradeDebuff(float amount)
        {
        }


        protected override void Act(ISupportDebuffs victim)
        {
            // alreadyParalyzed is never reset in this class, so one instance sets the flag at most
            // once.
            if (!alreadyParalyzed && changed)
            {
                victim.IsParalyzed = true;
                alreadyParalyzed = true;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            // Unlike the overweight Clear it builds on, this does not touch Duration or the weight
            // values.
            TimeLeft = -1f;
            victim.IsParalyzed = false;
            isActive = false;
        }


        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Paralyze", null);
            characteristic.Title += " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds", null) + ")";
            characteristic.Value = Duration.ToString();
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Paralyze", null);
            characteristic.Title += " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds", null) + ")";
            characteristic.OldValue = Duration.ToString();
            // Old and new values both show the current duration; newAmount is ignored.
            characteristic.Value = Duration.ToString();
            characteristicsList.Add(characteristic);
        }
    }
}
