/*
 * Each time Act runs, it announces a sound to the AI from the effect's position and shows
 * particles there. It carries one HeardSoundData, saved through that object's own Save and Load
 * after the base data. The same data is copied to and from parameter objects, or evaluated from
 * curve parameters at t. Clear only marks the effect inactive because it changes no stat, and the
 * UI gets a single label row.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Debuffs
{
    public class LoudSoundEffect : TimeDependentDebuff
    {
        /// <summary>
        /// Unity serializes this field but hides it in the Inspector.
        /// </summary>
        [HideInInspector, SerializeField] 
        protected HeardSoundData SoundData;

        /// <summary>
        /// Passes 1 and 0 as the first two base arguments, the positions where EffectPreventer
        /// passes duration and delay.
        /// </summary>
        public LoudSoundEffect() : base(1f, 0f)
        {

        }

        public override DebuffType type
        {
            get { return DebuffType.LOUDSOUND;  }
        }

        public override bool isBuff { get { return false; } }
        
        protected override void ToFile(System.IO.BinaryWriter writer)
        {
            base.ToFile(writer);
            // Written after the base data; FromFile loads into the existing SoundData object in
            // the same order.
            SoundData.Save(writer);
        }

        protected override void FromFile(System.IO.BinaryReader reader)
        {
            base.FromFile(reader);
            SoundData.Load(reader);
        }

        protected override void ToFileCurvy(System.IO.BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            par.SoundData.Save(writer);
        }

        protected override void FromFileCurvy(System.IO.BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.SoundData.Load(reader);
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.SoundData = SoundData;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            SoundData = par.SoundData;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            // Evaluate(t) produces the sound data for this point on the curve and replaces the
            // field.
            SoundData = par.SoundData.Evaluate(t);
        }

        public override void UpgradeDebuff(float amount)
        {
        }

        protected override void OnActivation()
        {
            
        }

        protected override void OnDeactivation()
        {
            
        }
        
        protected override void Act(ISupportDebuffs victim)
        {
            Transform target = null;
            // The source object's transform takes priority over the victim's. With neither,
            // nothing is heard and no particles are shown.
            if(sourceObj != null)
                target = sourceObj.transform;
            else if(victim != null)
                target = victim.CachedTransform;
            else
                return;

            SoundData.SoundPosition = target.position;
            
            // The position is set just before, so the clone handed to the AI carries it; the field
            // itself is not passed on.
            AI.OnHeardSound(SoundData.Clone());

            SetParticles(true, target);
        }

        public override void AddParams(AllDebuffParameters par)
        {
            
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            
        }

        public override void Clear(ISupportDebuffs victim)
        {
            // There is nothing to undo on the victim, so only the active flag is cleared.
            isActive = false;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            var characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/Anomalies/HasLoudSound");
            characteristic.Value = string.Empty;
            characteristic.OldValue = string.Empty;
            characteristicsList.Add(characteristic);
        }
    }
}
