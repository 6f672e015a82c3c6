/*
 * Timed effect that adds a damage modifier for one DamageType to the victim, with factors below 1
 * counted as a buff. Act registers the current factor through AddDamageMod whenever it changes.
 * Clear removes it once through the same call with its last argument true, and repeated Clear
 * calls do nothing. ResistType travels with the base fields through the file, plain parameter and
 * curve parameter paths.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class ResistanceDownDebuff : SlowdownDebuff
    {
        /// <summary>
        /// Set by the first Clear so the modifier is never removed twice by this instance.
        /// </summary>
        private bool bCleared;
        public DamageType ResistType;

        public ResistanceDownDebuff(DamageType resistance = DamageType.PHYSICAL, float mul = 1f, float duration = 10f,float delay = 0f,float tick = 1f,Color? painColor = null, bool activated = false) : base(mul, duration, delay, tick, painColor, activated)
        {
            ResistType = resistance;
        }

        public override DebuffType type
        {
            get { return DebuffType.RESISTANCE; }
        }

        public override bool isBuff
        {
            get { return SlowMultiplicator < 1f; }
        }

        /// <summary>
        /// Offsets the damage type to give each type its own code: a type value of 2 gives 10002.
        /// </summary>
        public override int GetTypeCode()
        {
            return (int) (10000 + ResistType);
        }

        /// <summary>
        /// ResistType is written as an int after the base fields, and FromFile reads it at the same
        /// position.
        /// </summary>
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            writer.Write((int) ResistType);
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            ResistType = (DamageType) reader.ReadInt32();
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            writer.Write((int) par.DamageType);
        }

        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.DamageType = (DamageType) reader.ReadInt32();
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            // Uses the general SlowMultiplicator and damageType slots of the parameter set.
            par.SlowMultiplicator = SlowMultiplicator;
            par.damageType = ResistType;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SlowMultiplicator = par.SlowMultiplicator;
            ResistType = par.damageType;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.SlowMultiplicator.Evaluate(t);
            ResistType = par.DamageType;
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (changed)
            {
                // Registers the factor with the victim, and realMultiplicator records it.
                victim.AddDamageMod(ResistType, SlowMultiplicator, false);
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            if (bCleared)
            {
                return;
            }

            TimeLeft = -1f;
            // Removes the modifier using the current factor and resistance type.
            victim.AddDamageMod(ResistType, SlowMultiplicator, true);
            bCleared = true;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            base.AddParams(par);
            SlowMultiplicator = par.SlowMultiplicator;
            ResistType = par.damageType;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            base.AddParamsCurvy(par, t, DamageMod);
            SlowMultiplicator = par.SlowMultiplicator.Evaluate(t);
            ResistType = par.DamageType;
        }

        public override float GetCurrentMult()
        {
            float res;
            // Returns 0 when the player has no modifier for this type.
            if (GameClient.player.PlayerData.DamageModificators.TryGetValue(ResistType, out res))
            {
                return res;
            }
            return 0;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic resCurve = new ItemCharacteristic();
            // The title joins the debuff noun with the resistance name for this type.
            resCurve.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun") + " " +
                             Locale.Instance.Get("UI/Characteristics/Debuffs/" + ResistType + "Resistance") + ":";
            if (isBuff)
            {
                resCurve.Value = "+" + Mathf.RoundToInt((1 - SlowMultiplicator) * 100f);
            }
            else
            {
                resCurve.Value = "-" + Mathf.RoundToInt((SlowMultiplicator - 1) * 100f);
            }
            resCurve.OldValue = string.Empty;
            characteristicsList.Add(resCurve);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            ItemCharacteristic resCurve = new ItemCharacteristic();
            resCurve.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type + "Noun") + " " +
                             Locale.Instance.Get("UI/Characteristics/Debuffs/" + ResistType + "Resistance");
            // The sign follows the value: 0.8 gives +20, 1.1 gives -10 through ToString, and 1
            // gives 0.
            var val = Mathf.RoundToInt((1 - SlowMultiplicator)*100f);
            resCurve.OldValue = val>0?"+" +val : val.ToString();
            if (newAmount.HasValue)
            {
                var val2 = Mathf.RoundToInt((1 - newAmount.Value)*100f);
                resCurve.Value = val2 > 0 ? "+" + val2 : val2.ToString();
            }
            else
            {
                resCurve.Value = resCurve.OldValue;
            }

            characteristicsList.Add(resCurve);
        }
    }
}
