/*
 * Heals a victim through the DotEffect machinery. Act passes a negative amount to ApplyDamage,
 * capped at the HP the victim is missing, and then sets particles. HealAmount is stored in binary
 * files as a float after the base fields, and in curvy form as a curve. It can also come from
 * fixed parameters, from a curve sampled at t, or be scaled through UpgradeDebuff.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class DotHeal : DotEffect
    {
        /// <summary>
        /// Heal per application in HP.
        /// </summary>
        public float HealAmount = 25f;

        public DotHeal(float healAmount = 25f, float delay = 0f, Color? painColor = null, bool activated = false) : base(delay, painColor, activated)
        {
            HealAmount = healAmount;
        }

        #region Properties
        public override DebuffType type
        {
            get { return DebuffType.DOTHEAL; }
        }
        public override bool isBuff
        {
            get { return true; }
        }
        #endregion

        #region Overrides

        #region Serializtion\Desserialization
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            // Must stay after the base fields, since FromFile reads the float after base.FromFile.
            writer.Write(HealAmount);
        }
        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            HealAmount = reader.ReadSingle();
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.HealAmount);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.HealAmount = UsefulServer.DeSerializeCurve(reader);
        }
        #endregion

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.HealAmount = HealAmount;
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            HealAmount = par.HealAmount;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            // The curvy path scales the heal by damageMod, but AddParamsCurvy does not.
            HealAmount = par.HealAmount.Evaluate(t) * damageMod;
            base.FromCurvyParams(par, t, damageMod);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            // The cap stops overhealing: with MaxHP 100, HP 90 and HealAmount 25 the call receives
            // -10.
            victim.ApplyDamage(null, -Mathf.Min(victim.MaxHP - victim.HP, HealAmount), DamageType.NOTYPE, false,
                GetDeathReason(), true, false, 0f,  PainColor);
            SetParticles(victim);
        }
        
        public override void UpgradeDebuff(float amount)
        {
            // Upgrades compound: 25 upgraded by 1.2 becomes 30, and again by 1.2 becomes 36.
            HealAmount *= amount;
        }

        protected override void OnActivation()
        { }
        protected override void OnDeactivation()
        { }

        /// <summary>
        /// Fixed
        /// </summary>
        public override void AddParams(AllDebuffParameters par)
        {
            HealAmount = par.HealAmount;
        }
        /// <summary>
        /// Interpolation happends here
        /// </summary>
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            HealAmount = par.HealAmount.Evaluate(t);
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;

            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Healing");
            // Shows the raw float without rounding, e.g. 27.5.
            characteristic.Value = HealAmount.ToString();
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Healing");
            characteristic.OldValue = HealAmount.ToString();
            // newAmount is shown as given; without it the old value is repeated.
            characteristic.Value = newAmount.HasValue ? newAmount.Value.ToString() : characteristic.OldValue;
            characteristicsList.Add(characteristic);
        }
        #endregion
    }
}
