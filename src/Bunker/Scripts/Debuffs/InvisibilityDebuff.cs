/*
 * Scales a victim's InvisibleMult by a factor kept in the slowdown base's field. The factor is fed
 * from the InvMultiplicator entries of the parameter objects and appended as a curve in the curvy
 * save format. Act swaps the old factor for the new one when the changed flag is set, and Clear
 * divides the last one back out. Factors below 1 count as buffs.
 */
using UnityEngine;
using System.IO;

namespace Debuffs
{
    public class InvisibilityDebuff : SlowdownDebuff
    {
        public InvisibilityDebuff(float invMul = 1f, float duration = 10f, float delay = 0f, float tick = 1f,
            Color? painColor = null, bool activated = false) : base(invMul, duration, delay, tick, painColor, activated)
        {
            
        }
        
        public override DebuffType type
        {
            get { return DebuffType.INVISIBILITY;  }
        }
        
        /// <summary>
        /// Reads the backing field directly: 0.6 is a buff, while 1.3 is not.
        /// </summary>
        public override bool isBuff { get { return _SlowMultiplicator < 1f; } }
        
        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.InvMultiplicator = SlowMultiplicator;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            // Setting this after the base call makes the invisibility value win over anything the
            // base assigns.
            SlowMultiplicator = par.InvMultiplicator;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            SlowMultiplicator = par.InvMultiplicator.Evaluate(t);
        }
        
        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            // The invisibility curve follows the base curve data, and FromFileCurvy reads it back
            // at the same point.
            UsefulServer.SerializeCurve(writer, par.InvMultiplicator);
        }
        
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.InvMultiplicator = UsefulServer.DeSerializeCurve(reader);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if(changed)
            {
                // Example: InvisibleMult 1 with old factor 1 and new factor 1.3 becomes 1.3; a
                // change to 1.5 then gives 1.3 / 1.3 × 1.5 = 1.5.
                victim.InvisibleMult = victim.InvisibleMult / realMultiplicator * SlowMultiplicator;
                realMultiplicator = SlowMultiplicator;
                changed = false;
            }
            JustFadeScreen();
        }

        public override void Clear(ISupportDebuffs victim)
        {
            TimeLeft = -1f;
            // Divides out the last applied factor, so 1.5 / 1.5 leaves 1.
            victim.InvisibleMult = victim.InvisibleMult / realMultiplicator;
            isActive = false;
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Replaces the factor without calling the base merge.
            SlowMultiplicator = par.InvMultiplicator;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            SlowMultiplicator = par.InvMultiplicator.Evaluate(t);
        }

        public override float GetCurrentMult()
        {
            // Reads the local player's value, not the victim's.
            return GameClient.player.PlayerData.InvisibleMult;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun") + ":";
            // Non-buff factors are shown as an increase, so 1.3 gives +30; a buff factor of 0.6
            // gives -40.
            if(!isBuff)
                characteristic.Value = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100f).ToString();
            else
                characteristic.Value = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100f).ToString();
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList,
            float? newAmount)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + type.ToString() + "Noun");
            // OldValue comes from the current factor. When newAmount is given it uses the same
            // formula; otherwise Value repeats OldValue.
            if (isBuff)
            {
                characteristic.OldValue = "+" + Mathf.RoundToInt((SlowMultiplicator - 1f) * 100f);
                characteristic.Value = newAmount.HasValue ? ("+" + Mathf.RoundToInt((newAmount.Value - 1f) * 100f)) : characteristic.OldValue;
            }
            else
            {
                characteristic.OldValue = "-" + Mathf.RoundToInt((1f - SlowMultiplicator) * 100f);
                characteristic.Value = newAmount.HasValue ? ("-" + Mathf.RoundToInt((1f - newAmount.Value) * 100f)) : characteristic.OldValue;
            }

            characteristicsList.Add(characteristic);
        }
    }
}
