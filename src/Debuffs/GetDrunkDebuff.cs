/*
 * Scales the victim's drunk multiplier by SlowMultiplicator, reusing the SlowdownDebuff lifecycle.
 * Flat parameters map the factor to DrunkMultiplicator, while curve parameters read it from the
 * SlowMultiplicator curve. Act replaces the previously applied factor only when changed is set,
 * and Clear divides the factor back out. The characteristic methods present the factor as a signed
 * percentage.
 */
using UnityEngine;

namespace Debuffs
{
    public class GetDrunkDebuff : SlowdownDebuff
    {
        public GetDrunkDebuff(float drunkMul = 1f, float duration = 10f, float delay = 0f, float tick = 1f, Color? painColor = null, bool activated = false)
            : base(drunkMul, duration, delay, tick, painColor, activated)
        {
        }
        public override DebuffType type
        {
            get
            {
                return DebuffType.GETDRUNK;
            }
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.DrunkMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            // Assigned after the base call, so the drunk value is the one left in
            // SlowMultiplicator.
            SlowMultiplicator = par.DrunkMultiplicator;
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.SlowMultiplicator.Evaluate(t);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (changed)
            {
                // Example: drunk multiplier 2, realMultiplicator 2 and new factor 3 give 2 / 2 * 3
                // = 3, so the old factor is replaced rather than stacked.
                victim.DrunkMultiplier = victim.DrunkMultiplier / realMultiplicator * SlowMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }
        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            // Undoes the last applied factor. For example, 3 / 3 gives 1 when no other source
            // changed the multiplier.
            victim.DrunkMultiplier = victim.DrunkMultiplier / realMultiplicator;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            base.AddParams(par);
            // The base runs first, then the drunk factor overrides SlowMultiplicator.
            SlowMultiplicator = par.DrunkMultiplicator;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            base.AddParamsCurvy(par, t, DamageMod);
            SlowMultiplicator = par.SlowMultiplicator.Evaluate(t);
        }

        public override float GetCurrentMult()
        {
            // Returns the local player's drunk multiplier, not a victim's.
            return GameClient.player.PlayerData.DrunkMultiplier;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun") + ":";
            if (isBuff)
            {
                // For a buff, 1.4 displays as "+40". For a debuff, the other branch turns 0.75
                // into "-25".
                ch.Value = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100).ToString();
            }
            else
            {
                ch.Value = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100).ToString();

            }
            ch.OldValue = string.Empty;
            characteristicsList.Add(ch);

        }
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun");
            if (isBuff)
            {
                ch.OldValue = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100);
                // A missing new amount repeats the old text, so the preview shows no change.
                ch.Value = newAmount.HasValue ? "+" + Mathf.RoundToInt((newAmount.Value - 1f) * 100) : ch.OldValue;
            }
            else
            {
                ch.OldValue = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100);
                ch.Value = newAmount.HasValue ? "-" + Mathf.RoundToInt((1f - newAmount.Value) * 100) : ch.OldValue;
            }
            characteristicsList.Add(ch);
        }
    }
}
