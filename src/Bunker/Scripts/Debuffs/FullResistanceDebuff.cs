/*
 * Scales a victim's FullResistance by a factor kept in the slowdown base's field, using the
 * generic SlowMultiplicator slots of the parameter objects. Act replaces the previously applied
 * factor with the current one when the changed flag is set, and Clear divides the last factor back
 * out. A factor below 1 counts as a buff, and the UI shows lower factors as positive percentages.
 */
using UnityEngine;

namespace Debuffs
{
    public class FullResistanceDebuff : SlowdownDebuff
    {
        public FullResistanceDebuff(float mul = 1f, float duration = 10f, float delay = 0f, float tick = 1f,
            Color? painColor = null, bool activated = false) : base(mul, duration, delay, tick, painColor, activated)
        {
            
        }
        
        public override DebuffType type
        {
            get { return DebuffType.FULLRESISTANCE;  }
        }

        /// <summary>
        /// Example: 0.8 counts as a buff, while 1.0 and 1.2 do not.
        /// </summary>
        public override bool isBuff { get { return SlowMultiplicator < 1f; } } 
        
        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.SlowMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SlowMultiplicator = par.SlowMultiplicator;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.SlowMultiplicator.Evaluate(t);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if(changed)
            {
                // Divide-then-multiply swaps only this effect's share. Example: FullResistance 1
                // with old factor 1 and new factor 0.5 becomes 0.5; a later change to 0.25 gives
                // 0.5 / 0.5 × 0.25 = 0.25.
                victim.FullResistance = victim.FullResistance / realMultiplicator * SlowMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            // Undoes the last applied factor, so 0.25 / 0.25 returns 1.
            victim.FullResistance = victim.FullResistance / realMultiplicator;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Runs the base merge first, then overwrites the factor from par.
            base.AddParams(par);
            SlowMultiplicator = par.SlowMultiplicator;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            base.AddParamsCurvy(par, t, DamageMod);
            SlowMultiplicator = par.SlowMultiplicator.Evaluate(t);
        }

        public override float GetCurrentMult()
        {
            // Reads the local player's value, whatever the victim is.
            return GameClient.player.PlayerData.FullResistance;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun") + ":";
            // A buff factor of 0.7 shows +30; a debuff factor of 1.25 shows -25.
            if(isBuff)
                characteristic.Value = "+" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100f).ToString();
            else
                characteristic.Value = "-" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100f).ToString();
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList,
            float? newAmount)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun");
            // The sign comes from the value itself: 0.7 gives +30, 1.25 gives -25, and 1.0 gives 0
            // with no sign.
            int oldValue = Mathf.RoundToInt((1f - SlowMultiplicator) * 100f);
            characteristic.OldValue = oldValue > 0 ? "+" + oldValue : oldValue.ToString();
            if(newAmount.HasValue)
            {
                int newValue = Mathf.RoundToInt((1f - newAmount.Value) * 100f);
                characteristic.Value = newValue > 0 ? "+" + newValue : newValue.ToString();
            }
            else
            {
                characteristic.Value = characteristic.OldValue;
            }

            characteristicsList.Add(characteristic);
        }
    }
}
