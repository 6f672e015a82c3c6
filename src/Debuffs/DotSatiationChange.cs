/*
 * Changes a victim's satiation by a fixed amount each time the inherited damage-over-time logic
 * calls Act. The amount comes from the constructor, a binary stream, flat parameters, or a curve
 * evaluated at t and scaled by damageMod. The curvy stream methods only move that curve between
 * the stream and the shared curvy parameter object. A positive amount counts as a buff. Act maps
 * the debuff source to a death reason before handing the amount to the victim.
 */
#region

using System;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Debuffs
{
    public class DotSatiationChange : DotEffect
    {
        public float satiationAmount = 10f;

        public DotSatiationChange(float amount = 10f, float delay = 0f, Color? painColor = null, bool activated = false)
            : base(delay, painColor, activated)
        {
            satiationAmount = amount;
        }

        public override DebuffType type
        {
            get { return DebuffType.SATIATION; }
        }

        public override bool isBuff
        {
            get
            {
                // Zero counts as a debuff, because only a positive amount is a buff.
                return satiationAmount > 0f;
            }
        }
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            // Written after the base fields; FromFile must read it back at the same position.
            writer.Write(satiationAmount);
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            satiationAmount = reader.ReadSingle();
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.SatiationAmount);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.SatiationAmount = UsefulServer.DeSerializeCurve(reader);
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.SatiationAmount = satiationAmount;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            satiationAmount = par.SatiationAmount;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            // Example: a curve value of 4 at t with damageMod 0.5 gives a satiation amount of 2.
            satiationAmount = par.SatiationAmount.Evaluate(t) * damageMod;
            base.FromCurvyParams(par, t, damageMod);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            DeathReason dr = DeathReason.UNKNOWN;
            // Potions and artifacts report SUICIDE, game objects and independent sources use
            // DRSource, and any other source gives UNKNOWN.
            switch (source)
            {
                case DebuffSource.POTION:
                case DebuffSource.ARTIFACT:
                    dr = DeathReason.SUICIDE;
                    break;
                case DebuffSource.GAMEOBJECT:
                case DebuffSource.INDEPENDENT:
                    dr = DRSource;
                    break;
                default:
                    dr = DeathReason.UNKNOWN;
                    break;
            }
            victim.ChangeSatiation(satiationAmount, dr);
            SetParticles(victim);
        }

        public override void UpgradeDebuff(float amount)
        {
            // Multiplies the current amount. For example, 10 with a factor of 2 becomes 20, and a
            // negative factor turns the buff into a debuff.
            satiationAmount *= amount;
        }

        protected override void OnActivation()
        {
        }

        protected override void OnDeactivation()
        {
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Overwrites the amount rather than accumulating it.
            satiationAmount = par.SatiationAmount;
        }
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            // The curve value is used unscaled, unlike FromCurvyParams, which multiplies by the
            // damage modifier.
            satiationAmount = par.SatiationAmount.Evaluate(t);
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Satiation", null);
            // Unlike the morale effect, this entry is always listed. Values are rounded, with "+"
            // on non-negative ones, so 7.5 shows "+8".
            characteristic.Value = (satiationAmount >= 0f ? "+" : string.Empty) + Mathf.RoundToInt(satiationAmount).ToString();
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Satiation", null);
            // Both old and new values are printed unrounded here.
            characteristic.OldValue = satiationAmount.ToString();
            characteristic.Value = newAmount.HasValue ? newAmount.Value.ToString() : characteristic.OldValue;
            characteristicsList.Add(characteristic);
        }
    }
}
