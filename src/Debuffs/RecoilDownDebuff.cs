/*
 * Timed effect that scales the victim's recoil multiplier, with factors above 1 counted as a buff.
 * Act divides out the last applied factor and multiplies in the current one, so only the latest
 * factor stays in effect. Clear divides out the last applied factor. Values come from
 * RecMultiplicator in both the plain and the curve parameter sets.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class RecoilDownDebuff : SlowdownDebuff
    {
        public RecoilDownDebuff(float recMul = 1f, float duration = 10f, float delay = 0f, float tick = 1f, Color? painColor = null, bool activated = false)
            : base(recMul, duration, delay, tick, painColor, activated)
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.RECOILDOWN; }
        }

        public override bool isBuff
        {
            // Above 1 counts as good, so 1.3 is a buff and 0.8 a debuff.
            get { return SlowMultiplicator > 1f; }
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.RecMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SlowMultiplicator = par.RecMultiplicator;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.RecMultiplicator.Evaluate(t);
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.RecMultiplicator);
        }

        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.RecMultiplicator = UsefulServer.DeSerializeCurve(reader);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            
            if (changed)
            {
                // Swaps the old factor for the new one: a recoil of 1.5 with 1.5 applied and a new
                // factor of 2 becomes 1.5 / 1.5 * 2 = 2.
                victim.RecoilMultiplier = victim.RecoilMultiplier/realMultiplicator*SlowMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            // Removes the last applied factor, for example 2 / 2 = 1.
            victim.RecoilMultiplier = victim.RecoilMultiplier/realMultiplicator;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // The base stacking step runs first, and then the factor is replaced.
            base.AddParams(par);
            SlowMultiplicator = par.RecMultiplicator;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            base.AddParamsCurvy(par, t, DamageMod);
            SlowMultiplicator = par.RecMultiplicator.Evaluate(t);
        }

        public override float GetCurrentMult()
        {
            return GameClient.player.PlayerData.RecoilMultiplier;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic resCurve = new ItemCharacteristic();
            resCurve.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun") + ":";
            // Shown as a percent change: 1.3 gives +30 and 0.8 gives -20.
            if (isBuff)
            {
                resCurve.Value = "+" + Mathf.RoundToInt((SlowMultiplicator - 1)*100f);
            }
            else
            {
                resCurve.Value = "-" + Mathf.RoundToInt((1 - SlowMultiplicator) * 100f);
            }
            resCurve.OldValue = string.Empty;
            characteristicsList.Add(resCurve);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic resCurve = new ItemCharacteristic();
            resCurve.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun");
            // With a current factor of 1.2 and a newAmount of 1.5, the old column shows +20 and
            // the new one +50.
            if (isBuff)
            {
                resCurve.OldValue = "+" + Mathf.RoundToInt((SlowMultiplicator - 1) * 100f);
                resCurve.Value = newAmount.HasValue
                    ? "+" + Mathf.RoundToInt((newAmount.Value - 1) * 100f)
                    : resCurve.OldValue;
            }
            else
            {
                resCurve.OldValue = "-" + Mathf.RoundToInt((1 - SlowMultiplicator) * 100f);
                resCurve.Value = newAmount.HasValue
                    ? "-" + Mathf.RoundToInt((1 - newAmount.Value) * 100f)
                    : resCurve.OldValue;
            }

            characteristicsList.Add(resCurve);
        }
    }
}
