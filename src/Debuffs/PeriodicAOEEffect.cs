/*
 * Area effect that, on each Act, finds debuff-capable targets within Radius of its source object,
 * or of the victim when there is none. To each target it applies a fresh debuff built from every
 * entry in AoeParams. Each entry's strength is evaluated at the target's distance divided by
 * Radius and rolled against its own probability. The effect does nothing on activation. Its list,
 * radius and buff flag travel through the binary file, plain parameter and curve parameter paths,
 * whose writers and readers must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class PeriodicAOEEffect : TimeDependentDebuff
    {
        [HideInInspector][SerializeField]
        protected bool _isBuff;

        /// <summary>
        /// Descriptions of the debuffs handed out; each entry becomes a new debuff instance per
        /// target on every Act.
        /// </summary>
        [HideInInspector][SerializeField]
        protected List<AllDebuffCurvyParameters> AoeParams = new List<AllDebuffCurvyParameters>();

        [NonSerialized]
        [HideInInspector]
        public GameObject AOEOwner;

        [HideInInspector][SerializeField]
        protected float Radius = 10f;

        private float lastActTime;

        public PeriodicAOEEffect():base(1f, 0f, 1f, null, false)
        {
            
        }

        public override DebuffType type
        {
            get { return DebuffType.AOE; }
        }

        public override bool isBuff
        {
            get { return _isBuff; }
        }

        /// <summary>
        /// Layout is base fields, buff flag, radius, entry count, then each entry; FromFile must
        /// read them in this exact order.
        /// </summary>
        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            writer.Write(_isBuff);
            writer.Write(Radius);

            int count = AoeParams.Count;
            writer.Write(count);
            for (int i = 0; i < count; ++i)
            {
                AoeParams[i].Serialize(writer);
            }
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            _isBuff = reader.ReadBoolean();
            Radius = reader.ReadSingle();

            // Read entries are added to whatever AoeParams already holds.
            int cnt = reader.ReadInt32();
            for (int i = 0; i < cnt; ++i)
            {
                AoeParams.Add(AllDebuffCurvyParameters.DeSerializeSt(reader));
            }
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            writer.Write(par.IsBuff);
            writer.Write(par.Radius);

            // A null list is replaced so a count of zero is written, which FromFileCurvy then
            // reads back as an empty new list.
            if (par.AoeParams == null)
            {
                par.AoeParams = new List<AllDebuffCurvyParameters>();
            }
            int count = par.AoeParams.Count;
            writer.Write(count);
            for (int i = 0; i < count; ++i)
            {
                par.AoeParams[i].Serialize(writer);
            }
        }

        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.IsBuff = reader.ReadBoolean();
            par.Radius = reader.ReadSingle();
            par.AoeParams = new List<AllDebuffCurvyParameters>();

            int cnt = reader.ReadInt32();
            for (int i = 0; i < cnt; ++i)
            {
                par.AoeParams.Add(AllDebuffCurvyParameters.DeSerializeSt(reader));
            }
        }

        public override void UpgradeDebuff(float amount)
        {
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            // Assigns the same list object rather than a copy, so later changes to it are seen
            // through both.
            par.AoeParams = AoeParams;
            par.isBuff = _isBuff;
            par.Radius = Radius;
            return base.ToParams(par);
        }

        public override void FromParams(AllDebuffParameters par)
        {
            base.FromParams(par);
            AoeParams = par.AoeParams;
            Radius = par.Radius;
            _isBuff = par.isBuff;
        }

        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            base.FromCurvyParams(par, t, damageMod);
            AoeParams = par.AoeParams;
            Radius = par.Radius;
            _isBuff = par.IsBuff;
        }

        protected override void OnActivation()
        {
        }

        protected override void OnDeactivation()
        {
        }

        protected override void Act(ISupportDebuffs victim)
        {
            // The sphere is centred on the source object when one is set, otherwise on the victim;
            // with neither, Act does nothing.
            Transform trans;
            if (sourceObj != null)
            {
                trans = sourceObj.transform;
            }
            else
            {
                if (victim != null)
                {
                    trans = victim.CachedTransform;
                }
                else
                {
                    return;
                }
            }

            int mask = 10240;
            if (PlayerDamageEffect != null)
            {
                SetParticles(true, trans);
            }
            Collider[] colliders = Physics.OverlapSphere(trans.position, Radius, mask);
            foreach (var zone in colliders)
            {
                if (zone.gameObject == AOEOwner)
                {
                    continue;
                }
                // Targets are characters with CharacterDamage, or the player's collider, whose
                // debuffs go to the player's data; every other collider is skipped.
                ISupportDebuffs deb = zone.GetComponent<CharacterDamage>();
                if (deb == null)
                {
                    if (zone.GetComponent<FPSPlayer>() != null)
                    {
                        deb = GameClient.player.PlayerData;
                    }
                    if (deb == null)
                    {
                        continue;
                    }
                }

                for (int i = 0; i < AoeParams.Count; ++i)
                {
                    var aoeEff = AoeParams[i];
                    // 0 at the centre and 1 at the edge: a target 4 m away with Radius 10 gives
                    // 0.4, at which the entry's curves are evaluated.
                    float percent = (zone.transform.position - trans.position).magnitude/Radius;
                    BaseDebuff buff = DebuffsFactory.GetDebuffByType(aoeEff.Type);
                    buff.FromParams(aoeEff.ToParameters(percent));
                    // Probability is clamped to 0..1, so 0.3 applies when the roll is at most 0.3,
                    // and 1 or more always applies.
                    if (Mathf.Clamp01(buff.Probability) < UnityEngine.Random.Range(0f, 1f))
                    {
                        continue;
                    }
                    buff.source = source;
                    buff.DRSource = DRSource;
                    // Spawned area-type effects centre on the target that was hit, so a chained
                    // area spreads from there; other debuffs keep this effect's source object.
                    if (buff.type == DebuffType.AOE || buff.type == DebuffType.DOTAOE || buff.type == DebuffType.LOUDSOUND)
                    {
                        buff.sourceObj = deb.CachedTransform.gameObject;
                    }
                    else
                    {
                        buff.sourceObj = this.sourceObj;
                    }
                    deb.ApplyDebuff(buff);
                }
            }
        }

        public override void AddParams(AllDebuffParameters par)
        {

        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            
        }


        /// <summary>
        /// Only stops the effect, since it changed nothing on the victim that needs undoing.
        /// </summary>
        public override void Clear(ISupportDebuffs victim)
        {
            isActive = false;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic outChar = new ItemCharacteristic
            {
                Title = Locale.Instance.Get("UI/Anomalies/Explodable"),
                Value = string.Empty,
                OldValue = string.Empty
            };
            characteristicsList.Add(outChar);
        }
    }
}
