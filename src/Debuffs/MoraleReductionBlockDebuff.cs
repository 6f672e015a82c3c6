/*
 * A buff that blocks morale loss on the victim for its duration, built on SlowdownDebuff with the
 * factor fixed at 1. Act sets MoraleReductionBlock once after a change, and Clear removes it. The
 * characteristic method converts the duration into in-game hours and minutes.
 */
using System;
using UnityEngine;

namespace Debuffs
{
    [Serializable]
    public class MoraleReductionBlockDebuff : SlowdownDebuff
    {
        protected bool alreadyUsed;

        public MoraleReductionBlockDebuff(float duration = 10f, float delay = 0f, float tick = 0.3f, Color? painColor = null, bool activated = false)
            : base(1f, duration, delay, tick, painColor, activated)
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.MORALEREDUCTIONBLOCK; }
        }
        /// <summary>
        /// Fixed at 1 with an empty setter, so loaded or upgraded factors are ignored.
        /// </summary>
        public override float SlowMultiplicator
        {
            get { return 1f; }
            set { }
        }

        /// <summary>
        /// The isBuff override makes this effect always report as a buff.
        /// </summary>
        public override bool isBuff{
            get { return true; }
        }

        public override void UpgradeDebuff(float amount)
        {
            // there is no improvements possible
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (!alreadyUsed && changed)
            {
                // alreadyUsed and changed together make this write happen once per activation.
                victim.MoraleReductionBlock = true;
                alreadyUsed = true;
                changed = false;
            }
            JustFadeScreen();
        }
        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            victim.MoraleReductionBlock = false;
            isActive = false;
        }
        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/BlockMoraleReduction");

            float hours = 0f;
            if (DayController.S != null)
            {
                // Maps the duration onto a 24-hour day of DayLength. For example, Duration 150
                // with day length 600 gives 6 hours. A day length of 600 is used when no
                // DayController exists.
                hours = Duration * 24f / DayController.S.DayLength;
            }
            else
            {
                hours = Duration * 24f / 600f;
            }


            int h = Mathf.FloorToInt(hours);
            // The fraction of an hour becomes whole minutes, so 6.5 hours shows as "6:30", with
            // minutes padded to two digits.
            int min = Mathf.FloorToInt((hours - h) * 60f);

            ch.Value = h.ToString() + ":" + min.ToString("00");
            ch.OldValue = string.Empty;

            characteristicsList.Add(ch);

        }
    }
}
