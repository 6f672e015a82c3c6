/*
 * Scales the victim's ArmorDurabMultiplier by SlowMultiplicator, using the SlowdownDebuff timing,
 * the changed flag and realMultiplicator to track the applied factor. Fixed values travel through
 * AllDebuffParameters.ArmorDurabMultiplicator, and level-based values through a curve that binary
 * files store after the base data. Act reapplies the factor when changed is set, and Clear removes
 * it and resets both factors to 1. The buff test comes from the base class.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class ArmorDurabilityDebuff : SlowdownDebuff
    {
        public ArmorDurabilityDebuff(float durabMul = 1f, float duration = 10f, float delay = 0f, float tick = 1f,
            Color? painColor = null, bool activated = false) : base(durabMul, duration, delay, tick, painColor, activated)
        { }

        #region Properties
        public override DebuffType type
        {
            get { return DebuffType.ARMORDURABILITY; }
        }
        #endregion

        #region Overrides
        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            // Set before the base writes its own fields into the same parameter object.
            par.ArmorDurabMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SlowMultiplicator = par.ArmorDurabMultiplicator;
        }
        /// <summary>
        /// damageMod goes to the base but does not scale the durability factor.
        /// </summary>
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.ArmorDurabMultiplicator.Evaluate(t);
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            // Must mirror FromFileCurvy: base data first, then the durability curve.
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.ArmorDurabMultiplicator);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.ArmorDurabMultiplicator = UsefulServer.DeSerializeCurve(reader);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (changed)
            {
                // The previous factor is divided out before the new one is multiplied in. Example:
                // a total of 1.5 with 1.5 applied and a new factor of 1.2 gives 1.5 / 1.5 * 1.2 =
                // 1.2.
                victim.ArmorDurabMultiplier = victim.ArmorDurabMultiplier / realMultiplicator * SlowMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1;
            victim.ArmorDurabMultiplier = victim.ArmorDurabMultiplier / realMultiplicator;
            // After the reset a later Act divides by 1, so the removed factor is not divided out a
            // second time.
            realMultiplicator = 1f;
            // Writes the backing field directly, not through the SlowMultiplicator property.
            _SlowMultiplicator = 1f;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Replaces the factor rather than combining it.
            SlowMultiplicator = par.ArmorDurabMultiplicator;
        }
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            SlowMultiplicator = par.ArmorDurabMultiplicator.Evaluate(t);
        }

        public override float GetCurrentMult()
        {
            // Reads the local player's multiplier, not the victim's.
            return GameClient.player.PlayerData.ArmorDurabMultiplier;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic characteristic;

            characteristic = new ItemCharacteristic();
            // Example: a factor of 0.8 that is not a buff shows -20, and 1.25 as a buff shows +25.
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun") + ":";
            if (isBuff)
                characteristic.Value = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100f);
            else
                characteristic.Value = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100f);
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }
        /// <summary>
        /// newAmount is a raw multiplier and keeps the sign of the current factor's side; without
        /// it, Value equals OldValue.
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
