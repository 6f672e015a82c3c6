/*
 * Blocks radiation on the victim using the slowdown-derived machinery, with the slow multiplier
 * fixed at 1. Act sets the victim's RadiationBlock flag once, and Clear removes it. Upgrades do
 * nothing. The main characteristic shows the duration converted from real seconds into in-game
 * hours and minutes. The transmutation view shows raw seconds.
 */
#region

using System;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Debuffs
{
    [Serializable]
    public class RadiationBlockDebuff : SlowdownDebuff
    {
        protected bool alreadyUsed = false;

        public RadiationBlockDebuff(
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
            get { return DebuffType.RADIATIONBLOCK; }
        }

        public override float SlowMultiplicator
        {
            get
            {
                return 1f;
            }
            set { }
        }

        public override void UpgradeDebuff(float amount)
        {
        }


        protected override void Act(ISupportDebuffs victim)
        {
            // alreadyUsed stays set for the life of the instance, so the flag is set at most once.
            if (!alreadyUsed && changed)
            {
                victim.RadiationBlock = true;
                alreadyUsed = true;
                changed = false;
            }

            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            victim.RadiationBlock = false;
            isActive = false;
        }


        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/BlockRadiation", null);
            float inGameHoursAmount;
            if (DayController.S != null)
            {
                // Converts real seconds into in-game hours, with one day equal to DayLength
                // seconds. Example: a duration of 130 with a day length of 600 gives 5.2 hours.
                inGameHoursAmount = Duration * 24 / DayController.S.DayLength;
            }
            else
            {
                // Without a day controller, a 600-second day is assumed.
                inGameHoursAmount = Duration * 24 / 600f;
            }
            int hoursPart = Mathf.FloorToInt(inGameHoursAmount);
            int minutesPart = Mathf.FloorToInt((inGameHoursAmount - hoursPart) * 60f);
            // 5.2 hours gives 5 hours and 12 minutes, shown as "5:12".
            characteristic.Value = hoursPart.ToString() + ":" + minutesPart.ToString("00");
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/BlockRadiation", null);
            characteristic.Title += " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds", null) + ")";
            characteristic.OldValue = Duration.ToString();
            // Both columns show the same raw duration in seconds, and newAmount is not used.
            characteristic.Value = Duration.ToString();
            characteristicsList.Add(characteristic);
        }
    }
}
