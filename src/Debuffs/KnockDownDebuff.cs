/*
 * Knocks the victim down for the duration. It uses SlowdownDebuff timing but pins
 * SlowMultiplicator at 1, so no speed factor comes into play. Act sets IsKnockedDown once, guarded
 * by alreadyFallen and changed, and Clear stands the victim back up. Upgrades do nothing, and the
 * characteristic methods show the duration in seconds.
 */
using System;
using UnityEngine;

namespace Debuffs
{
    [Serializable]
    public class KnockDownDebuff : SlowdownDebuff
    {
        protected bool alreadyFallen;

        /// <summary>
        /// The base gets a factor of 1, matching the fixed override below.
        /// </summary>
        public KnockDownDebuff(float duration = 10, float delay = 0, float tick = 0.3f, Color? painColor = null, bool activated = false)
            : base(1f, duration, delay, tick, painColor, activated)
        {
        }
        public override DebuffType type
        {
            get { return DebuffType.KNOCKDOWN; }
        }

        /// <summary>
        /// The getter always returns 1 and the setter discards its value, so parameter loaders that
        /// assign the factor have no effect.
        /// </summary>
        public override float SlowMultiplicator
        {
            get { return 1f; }
            set { }
        }
        public override void UpgradeDebuff(float amount)
        {
            // there is no improvements possible
        }

        protected override void Act(ISupportDebuffs victim)
        {
            // alreadyFallen keeps the knockdown from being set again on later ticks of the same
            // activation.
            if (!alreadyFallen && changed)
            {
                victim.IsKnockedDown = true;
                alreadyFallen = true;
                changed = false;
            }
            JustFadeScreen();   
        }
        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            // Clear unsets the knockdown flag on the victim passed in, then expires and
            // deactivates the debuff.
            victim.IsKnockedDown = false;
            isActive = false;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/KNOCKDOWN") + " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds") + ")";
            ch.Value = Duration.ToString();
            ch.OldValue = string.Empty;
            characteristicsList.Add(ch);

        }
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/KNOCKDOWN") + " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds") + ")";
            // newAmount is not read; both columns show the duration.
            ch.OldValue = Duration.ToString();
            ch.Value = Duration.ToString();
            characteristicsList.Add(ch);
        }
    }
}
