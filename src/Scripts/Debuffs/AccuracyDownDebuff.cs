/*
 * Scales the victim's AccuracyMultiplier by SlowMultiplicator, using the SlowdownDebuff timing,
 * the changed flag and realMultiplicator to track what is applied. Fixed values travel through
 * AllDebuffParameters.AccMultiplicator, and level-based values through a curve in
 * AllDebuffCurvyParameters that is written after the base data in binary files. Act reapplies the
 * factor only when changed is set, and Clear divides it back out.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class AccuracyDownDebuff : SlowdownDebuff
    {
        public AccuracyDownDebuff(float accMul = 1f, float duration = 10f, float delay = 0f, float tick = 1f,
            Color? painColor = null, bool activated = false) : base(accMul, duration, delay, tick, painColor, activated)
        { }

        #region Properties
        public override DebuffType type
        {
            get { return DebuffType.ACCURACYDOWN; }
        }
        public override bool isBuff
        {
            // Only a factor above 1 counts as a buff; exactly 1 is treated as a debuff.
            get { return SlowMultiplicator > 1f; }
        }
        #endregion

        #region Overrides
        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            // Set before the base fills its own fields into the same parameter object.
            par.AccMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SlowMultiplicator = par.AccMultiplicator;
        }
        /// <summary>
        /// t picks the point on the curve; damageMod goes to the base but does not scale the
        /// accuracy factor.
        /// </summary>
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.AccMultiplicator.Evaluate(t);
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            // The write order here, base data then the accuracy curve, must match the read order
            // in FromFileCurvy.
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.AccMultiplicator);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.AccMultiplicator = UsefulServer.DeSerializeCurve(reader);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (changed)
            {
                // Dividing by the last applied factor removes it before the new one is multiplied
                // in, which leaves other effects on the same multiplier intact. Example: a total
                // of 0.9 with 0.9 applied and a new factor of 0.8 gives 0.9 / 0.9 * 0.8 = 0.8.
                victim.AccuracyMultiplier = victim.AccuracyMultiplier / realMultiplicator * SlowMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1;
            // Divides out only the last applied factor; realMultiplicator itself is not reset
            // here.
            victim.AccuracyMultiplier = victim.AccuracyMultiplier / realMultiplicator;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Replaces the factor with the incoming one instead of combining the two.
            SlowMultiplicator = par.AccMultiplicator;
        }
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            SlowMultiplicator = par.AccMultiplicator.Evaluate(t);
        }

        public override float GetCurrentMult()
        {
            // Reads the local player's multiplier, not the victim's.
            return GameClient.player.PlayerData.AccuracyMultiplier;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;

            characteristic = new ItemCharacteristic();
            // The percentage is the distance from 1: a factor of 1.2 shows +20, and 0.75 shows
            // -25.
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun") + ":";
            if (isBuff)
                characteristic.Value = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100f);
            else
                characteristic.Value = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100f);
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }
        /// <summary>
        /// newAmount is a raw multiplier like SlowMultiplicator, and its sign is taken from the
        /// current factor's side of 1. Without newAmount, Value repeats OldValue.
        /// </summary>
        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic characteristic;
            characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun");
            if (isBuff)
            {
                characteristic.OldValue = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100f);
                characteristic.Value = newAmount.HasValue ? "+" + Mathf.RoundToInt((newAmount.Value - 1f) * 100f) : characteristic.OldValue;
            }
            else
            {
                characteristic.OldValue = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100f);
                characteristic.Value = newAmount.HasValue ? "-" + Mathf.RoundToInt((1f - newAmount.Value) * 100f) : characteristic.OldValue;
            }
            characteristicsList.Add(characteristic);
        }
        #endregion
    }
}
