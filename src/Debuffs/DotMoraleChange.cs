/*
 * Changes a victim's morale by a fixed amount each time the inherited damage-over-time logic calls
 * Act. The amount comes from the constructor, a binary stream, flat parameters, or a curve
 * evaluated at t and scaled by damageMod. The curvy stream methods only move that curve between
 * the stream and the shared curvy parameter object. The sign of the amount decides whether the
 * effect counts as a buff. Act turns the debuff source into a death reason before passing the
 * amount to the victim.
 */
#region

using System;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Debuffs
{
    public class DotMoraleChange : DotEffect
    {
        public float moraleAmount = 10f;

        public DotMoraleChange(float amount = 10f, float delay = 0f, Color? painColor = null, bool activated = false)
            : base(delay, painColor, activated)
        {
            moraleAmount = amount;
        }

        public override DebuffType type
        {
            get { return DebuffType.MORALE; }
        }

        public override bool isBuff
        {
            get
            {
                // Only a positive amount is a buff, so zero counts as a debuff.
                return moraleAmount > 0f;
            }
        }
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            // Written after the base fields, and FromFile reads it back in the same position, so
            // the two must stay in step.
            writer.Write(moraleAmount);
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            moraleAmount = reader.ReadSingle();
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.MoraleAmount);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.MoraleAmount = UsefulServer.DeSerializeCurve(reader);
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.MoraleAmount = moraleAmount;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            moraleAmount = par.MoraleAmount;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            // Example: a curve value of 5 at t with damageMod 2 gives an amount of 10.
            moraleAmount = par.MoraleAmount.Evaluate(t) * damageMod;
            base.FromCurvyParams(par, t, damageMod);
        }
        protected override void Act(ISupportDebuffs victim)
        {
            DeathReason dr = DeathReason.UNKNOWN;
            // Potions and artifacts are self-applied, so they report SUICIDE. Game objects and
            // independent sources pass on DRSource, and anything else is UNKNOWN.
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
            victim.ChangeMorale(moraleAmount, dr);
            SetParticles(victim);
        }

        public override void UpgradeDebuff(float amount)
        {
            // Scales rather than replaces. For example, 10 upgraded by 1.5 becomes 15, and a
            // negative factor flips the sign and with it isBuff.
            moraleAmount *= amount;
        }

        protected override void OnActivation()
        {
        }

        protected override void OnDeactivation()
        {
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Replaces the amount outright instead of adding to it.
            moraleAmount = par.MoraleAmount;
        }
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            // Unlike FromCurvyParams, DamageMod is not applied here.
            moraleAmount = par.MoraleAmount.Evaluate(t);
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            // On primary maps the entry is always shown; on other maps it is shown only when the
            // game settings do not hide morale.
            if (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
            {
                ItemCharacteristic characteristic;
                characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/Morale", null);
                // Rounded to the nearest integer, with "+" for non-negative values. For example, 0
                // shows "+0" and -3.6 shows "-4".
                characteristic.Value = (moraleAmount >= 0f ? "+" : string.Empty) + Mathf.RoundToInt(moraleAmount).ToString();
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Morale", null);
            characteristic.OldValue = Mathf.RoundToInt(moraleAmount).ToString();
            // The old value is rounded, but the new value is printed unrounded.
            characteristic.Value = newAmount.HasValue ? newAmount.Value.ToString() : characteristic.OldValue;
            characteristicsList.Add(characteristic);
        }
    }
}
