/*
 * Timed counterpart of the canceller. It stores the same list of effect IDs and buff-or-debuff
 * flag, saved and copied in the same layouts after the timed base data. Instead of acting when
 * effects stack, it blocks them: MayBuff and MayDebuff refuse any effect of the flagged kind whose
 * MyDebuffID is listed. Activation, ticks, deactivation and parameter merges are empty. The UI
 * lists each blocked effect together with the preventer's duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace Debuffs
{
    public class EffectPreventer : TimeDependentDebuff
    {
        protected bool _isBuff = true;
        public List<int> CancelType = new List<int>();
        
        /// <summary>
        /// Passes duration and delay through, with a tick of 1 and no colour. With the defaults,
        /// the preventer has a duration of 20 and starts inactive.
        /// </summary>
        public EffectPreventer(List<int> cancelType = null, bool cancellsDebuff = true, float duration = 20f, float delay = 0f, bool activated = false) : base(duration, delay, 1f, null, activated)
        {
            if(cancelType != null)
                CancelType = cancelType;
            else
                CancelType = new List<int>();
            _isBuff = cancellsDebuff;
        }

        public override DebuffType type { get { return DebuffType.PREVENTER; } }
        public override bool isBuff { get { return _isBuff; } }
        
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            // Uses the canceller's layout of count, IDs and then flag, placed after the timed base
            // data.
            int cancelCount = CancelType.Count;
            writer.Write(cancelCount);
            for (int i = 0; i < cancelCount; i++)
            {
                writer.Write(CancelType[i]);
            }

            writer.Write(_isBuff);
        }
        
        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            CancelType.Clear();
            int cancelCount = reader.ReadInt32();
            for (int i = 0; i < cancelCount; i++)
            {
                int cType = reader.ReadInt32();
                CancelType.Add(cType);
            }

            _isBuff = reader.ReadBoolean();
        }
        
        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            int cancelCount = par.CancelType.Count;
            writer.Write(cancelCount);
            for (int i = 0; i < cancelCount; i++)
            {
                writer.Write(par.CancelType[i]);
            }
            writer.Write(par.IsBuff);
        }
        
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.CancelType.Clear();
            int cancelCount = reader.ReadInt32();
            for (int i = 0; i < cancelCount; i++)
            {
                int cType = reader.ReadInt32();
                par.CancelType.Add(cType);
            }

            par.IsBuff = reader.ReadBoolean();
        }

        public override void UpgradeDebuff(float amount)
        {
            
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            // Shares the list object with par rather than copying it.
            par.cancelType = CancelType;
            par.isBuff = _isBuff;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            CancelType = par.cancelType;
            _isBuff = par.isBuff;
            base.FromParams(par);
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            CancelType = par.CancelType;
            _isBuff = par.IsBuff;
            base.FromCurvyParams(par, t, damageMod);
        }

        protected override bool MayBuff(BaseDebuff me)
        {
            // A preventer aimed at buffs (isBuff false) refuses a buff whose ID is listed.
            // Example: with the flag false and list [5], a buff with MyDebuffID 5 gets false,
            // while ID 6 falls through to the base check.
            if(!isBuff && CancelType.Contains(me.MyDebuffID)) 
                return false;
            return base.MayBuff(me);
        }
        
        protected override bool MayDebuff(BaseDebuff me)
        {
            // A preventer aimed at debuffs refuses listed debuff IDs; any other case returns the
            // result of the base MayBuff call.
            if(isBuff && CancelType.Contains(me.MyDebuffID)) 
                return false;
            return base.MayBuff(me);
        }
        public override AdditionReturnType AddDebuff(BaseDebuff addMe)
        {
            // Gives the same stacking answers as the canceller: KILLFIRSTADDSECOND only for an
            // incoming effect of the kind this preventer targets.
            if(isBuff)
                return AdditionReturnType.KILLFIRSTADDSECOND;
            return AdditionReturnType.ADDSEPARATE;
        }
        
        public override AdditionReturnType AddBuff(BaseDebuff buff)
        {
            if(!isBuff)
                return AdditionReturnType.KILLFIRSTADDSECOND;
            return AdditionReturnType.ADDSEPARATE;
        }


        /// <summary>
        /// These hooks do nothing; the preventer works only through the MayBuff and MayDebuff
        /// checks while it is present.
        /// </summary>
        protected override void OnActivation()
        {
            
        }

        protected override void Act(ISupportDebuffs victim)
        {
        }

        protected override void OnDeactivation()
        {
        }

        public override void AddParams(AllDebuffParameters par)
        {
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            for (int i = 0; i < CancelType.Count; i++)
            {
                var characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Cancells");
                characteristic.Value = Locale.Instance.Get("UI/Characteristics/Debuffs/" + DebuffIdentifiers.S.IdentifiersMap[CancelType[i]]);
                characteristic.OldValue = string.Empty;
                characteristic.IsWideValue = true;
                characteristicsList.Add(characteristic);

                // A duration row follows every cancel row, so two IDs give four rows. A Duration
                // of 30000 or more shows the infinity sign, while 45 is formatted by
                // DayController.RSecondsToString.
                var characteristicDur = new ItemCharacteristic();
                characteristicDur.Title = Locale.Instance.Get("UI/TimeSpan");
                characteristicDur.Value = Duration >= 30000f ? '∞'.ToString() : DayController.RSecondsToString(Duration);
                characteristicDur.OldValue = string.Empty;
                characteristicsList.Add(characteristicDur);
            }
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            for (int i = 0; i < CancelType.Count; i++)
            {
                var characteristic = new ItemCharacteristic();
                // Transmutation rows carry no duration: the effect's name joins the title and both
                // values stay empty.
                var cancellType = Locale.Instance.Get("UI/Characteristics/Debuffs/" + DebuffIdentifiers.S.IdentifiersMap[CancelType[i]]);
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Cancells") + " " + cancellType;
                characteristic.OldValue = string.Empty;
                characteristic.Value = string.Empty;
                characteristic.IsWideValue = true;
                characteristicsList.Add(characteristic);
            }
        }
    }
}
