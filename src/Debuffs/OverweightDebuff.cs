/*
 * Adds weight to a victim and keeps the victim's total in step with the current amount. realValue
 * records how much this instance has already added to victim.OverweightValue, and changed marks
 * that the amount has moved away from it. Act adds only the difference and then records it.
 * UpdateDebuff runs Act at once whenever changed is set, instead of waiting for the next tick.
 * Clear takes back exactly what was added. Loading from a stream or from parameters resets
 * realValue to 0 and sets changed, so the next Act applies the full amount.
 */
#region

using System;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Debuffs
{
    public class OverweightDebuff : TimeDependentDebuff
    {
        /// <summary>
        /// The amount the victim should carry. Negative values make this a buff.
        /// </summary>
        protected float _OverweightAmount;
        /// <summary>
        /// The amount actually added to the victim so far; it is 0 until the first Act.
        /// </summary>
        protected float realValue;
        protected bool changed = true;


        public OverweightDebuff(
            float amount = 1f,
            float duration = 10f,
            float delay = 0f,
            float tick = 0.3f,
            Color? painColor = null,
            bool activated = false)
            : base(duration, delay, tick, painColor, activated)
        {
            OverweightAmount = amount;
            realValue = 0f;
        }

        public override DebuffType type
        {
            get { return DebuffType.OVERWEIGHT; }
        }

        public override bool isBuff
        {
            get
            {
                return _OverweightAmount < 0f;
            }
        }

        /// <summary>
        /// The setter compares against the applied amount, not the stored one. A value equal to
        /// realValue is ignored and leaves both the stored amount and the flag unchanged.
        /// </summary>
        public virtual float OverweightAmount
        {
            get { return _OverweightAmount; }
            set
            {
                if (value != realValue)
                {
                    _OverweightAmount = value;
                    changed = true;
                }
            }
        }

        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            writer.Write(OverweightAmount);
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            OverweightAmount = reader.ReadSingle();
            // A freshly loaded instance has added nothing to its victim yet, so the applied amount
            // starts at zero.
            realValue = 0f;
            changed = true;
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.OverweightAmount);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.OverweightAmount = UsefulServer.DeSerializeCurve(reader);
        }

        /// <summary>
        /// Replaces the amount rather than multiplying it.
        /// </summary>
        public override void UpgradeDebuff(float amount)
        {
            OverweightAmount = amount;
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.OverweightAmount = OverweightAmount;
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            OverweightAmount = par.OverweightAmount;
            realValue = 0f;
            changed = true;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            OverweightAmount = par.OverweightAmount.Evaluate(t);
            realValue = 0f;
            changed = true;
            base.FromCurvyParams(par, t, damageMod);
        }

        protected override void OnActivation()
        {
            // Sets changed to the inverse of activated.
            changed = !activated;
        }

        protected override void OnDeactivation()
        {
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (changed)
            {
                // Example: with 1 applied and a new amount of 3, the victim gains 2 and realValue
                // becomes 3.
                victim.OverweightValue += OverweightAmount - realValue;
                realValue = OverweightAmount;
                changed = false;
            }
            JustFadeScreen();
            SetParticles(victim);
        }

        public override bool UpdateDebuff(ISupportDebuffs victim)
        {
            if (activated)
            {
                // Expiry is checked before acting, and it is skipped entirely when LastingForever
                // is set.
                if ((nextTickTime > expirationTime) && !LastingForever)
                {
                    return true;
                }
                // A pending change is applied immediately. Otherwise Act waits for the tick time,
                // and the next tick is scheduled from now.
                if (changed || (Time.time >= nextTickTime))
                {
                    Act(victim);
                    nextTickTime = Time.time + Tick;
                }
            }
            return false;
        }

        protected virtual void JustFadeScreen()
        {
            // A fully transparent pain color suppresses the fade. The HUD call is skipped when
            // there is no HUD instance.
            if ((PainColor.a != 0)
                && (HUD.Instance != null))
            {
                HUD.Instance.StartPainEffect(PainColor, 0.75f, "DefaultMask");
            }
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            Duration = -1f;
            // Removes only what this instance added. The base Clear is not called.
            victim.OverweightValue -= realValue;
            realValue = 0;
            _OverweightAmount = 0;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            OverweightAmount = par.OverweightAmount;
        }
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            OverweightAmount = par.OverweightAmount.Evaluate(t);
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;

            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun", null) + ":";
            // Two decimals, so 1.5 shows "1.50".
            characteristic.Value = OverweightAmount.ToString("0.00");
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun", null);
            characteristic.OldValue = OverweightAmount.ToString("0.00");
            characteristic.Value = newAmount.HasValue ? newAmount.Value.ToString("0.00") : characteristic.OldValue;
            characteristicsList.Add(characteristic);
        }
    }
}
