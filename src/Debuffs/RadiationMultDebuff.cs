/*
 * Timed debuff that changes the victim's radiation multiplier, storing its factor in the inherited
 * SlowMultiplicator. Factors below 1 count as a buff. Act pushes only changes, as the ratio of the
 * new factor to the last one applied. Clear assigns the inverse of the last applied factor and
 * resets both factors to 1.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class RadiationMultDebuff : SlowdownDebuff
    {
        public RadiationMultDebuff(float radMul = 1f, float duration = 10f, float delay = 0f, float tick = 1f, Color? painColor = null, bool activated = false)
            : base(radMul, duration, delay, tick, painColor, activated)
        {
        }

        public override DebuffType type
        {
            get { return DebuffType.RADIATIONMULT; }
        }

        public override bool isBuff
        {
            // Less radiation is good, so a factor of 0.7 counts as a buff.
            get { return SlowMultiplicator < 1f; }
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.RadiationMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SlowMultiplicator = par.RadiationMultiplicator;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.RadiationMultiplicator.Evaluate(t);
        }

        /// <summary>
        /// Writes only the radiation curve after the base fields, and FromFileCurvy reads it back
        /// from the same position.
        /// </summary>
        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.RadiationMultiplicator);
        }

        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.RadiationMultiplicator = UsefulServer.DeSerializeCurve(reader);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (changed)
            {
                // Assigns the ratio of the new factor to the one applied before: going from 0.8 to
                // 0.5 assigns 0.625, and realMultiplicator then records 0.5.
                victim.RadiationMult = SlowMultiplicator/realMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            // Assigns the inverse of the last applied factor, for example 2 for 0.5, then resets
            // both factors to 1.
            victim.RadiationMult = 1f/realMultiplicator;
            realMultiplicator = 1;
            _SlowMultiplicator = 1;
            isActive = false;
        }

        /// <summary>
        /// Stacking replaces the factor rather than multiplying it.
        /// </summary>
        public override void AddParams(AllDebuffParameters par)
        {
            SlowMultiplicator = par.RadiationMultiplicator;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            SlowMultiplicator = par.RadiationMultiplicator.Evaluate(t);
        }

        /// <summary>
        /// Reads the player's value whatever victim the debuff is on.
        /// </summary>
        public override float GetCurrentMult()
        {
            return GameClient.player.PlayerData.RadiationMult;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic resCurve = new ItemCharacteristic();
            resCurve.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/"+type+"Noun")+":";
            // Shown as a percent change: 0.75 gives +25 and 1.2 gives -20.
            if (isBuff)
            {
                resCurve.Value = "+" + Mathf.RoundToInt((1 - SlowMultiplicator)*100f);
            }
            else
            {
                resCurve.Value = "-" + Mathf.RoundToInt((SlowMultiplicator - 1)*100f);
            }
            resCurve.OldValue = string.Empty;
            characteristicsList.Add(resCurve);
        }

        /// <summary>
        /// newAmount is a candidate factor shown beside the current one; without it, both columns
        /// show the same value.
        /// </summary>
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic resCurve = new ItemCharacteristic();
            resCurve.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun");
            if (isBuff)
            {
                resCurve.OldValue = "+" + Mathf.RoundToInt((1 - SlowMultiplicator) * 100f);
                resCurve.Value = newAmount.HasValue
                    ? "+" + Mathf.RoundToInt((1 - newAmount.Value) * 100f)
                    : resCurve.OldValue;
            }
            else
            {
                resCurve.OldValue = "-" + Mathf.RoundToInt((SlowMultiplicator - 1)*100f);
                resCurve.Value = newAmount.HasValue
                    ? "-" + Mathf.RoundToInt((newAmount.Value - 1) * 100f)
                    : resCurve.OldValue;
            }

            characteristicsList.Add(resCurve);
        }
    }
}
