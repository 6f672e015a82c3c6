/*
 * Turns off the local player's detector for the debuff's duration by setting the DisableDetector
 * flag in GameClient player data. Act sets the flag once, on the first tick after a change, and
 * only when the victim is a player. After that, the inherited alreadyParalyzed flag keeps later
 * ticks to a screen fade. Clear drops the flag and deactivates the debuff. The characteristic
 * methods list the duration in seconds.
 */
using System;
using UnityEngine;

namespace Debuffs
{
    [Serializable]
    public class DisableDetectorDebuff : ParalyzeDebuff
    {
        public DisableDetectorDebuff(float duration = 10f, float delay = 0f, float tick = 0.3f, Color? painColor = null, bool activated = false)
            : base(duration, delay, tick, painColor, activated)
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.DISABLEDETECTOR; }
        }
        
        protected override void Act(ISupportDebuffs victim)
        {
            // Both guards must pass. Once applied, changed is cleared and alreadyParalyzed set, so
            // the flag is written at most once per activation.
            if (!alreadyParalyzed && changed)
            {
                if (victim.IsPlayer)
                {
                    GameClient.player.PlayerData.DisableDetector = true;
                }
                alreadyParalyzed = true;
                changed = false;
            }
            JustFadeScreen();
        }


        public override void Clear(ISupportDebuffs victim)
        {
            // Clear sets TimeLeft to -1 and isActive to false together, in the same way as the
            // sibling debuffs.
            TimeLeft = -1f;
            GameClient.player.PlayerData.DisableDetector = false;
            isActive = false;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/DisableDetector") + " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds") + ")";
            ch.Value = Duration.ToString();
            ch.OldValue = string.Empty;
            characteristicsList.Add(ch);

        }
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/DisableDetector") + " (" + Locale.Instance.Get("UI/Characteristics/Debuffs/Seconds") + ")";
            ch.OldValue = Duration.ToString();
            // Old and new values are both the duration and newAmount is not read, so transmutation
            // shows no change.
            ch.Value = Duration.ToString();
            characteristicsList.Add(ch);
        }
    }
}
