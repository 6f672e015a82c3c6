/*
 * Deals one random hit of damage of DmgType, between MinDmg and MaxDmg, each time Act runs; it
 * builds on DotEffect. The three fields pass together through binary files, flat parameters and
 * curve parameters. In the curve path, both damage bounds are evaluated at t and scaled by
 * damageMod. When the source object carries an AttackProjectile that has a Source, that source's
 * transform is passed to ApplyDamage as the attacker, and the two boolean flags are swapped.
 * AddParams and AddParamsCurvy only log an error.
 */
using UnityEngine;
using System;
using System.IO;

namespace Debuffs
{
    public class DotDamage : DotEffect
    {
        public DamageType DmgType;
        public float MinDmg = 1f;
        public float MaxDmg = 3f;

        public DotDamage(float minDmg = 1f, float maxDmg = 3f, DamageType dmgType = DamageType.PHYSICAL, float delay = 0f, Color? painColor = null, bool activated = false)
            : base(delay, painColor, activated)
        {
            MinDmg = minDmg;
            MaxDmg = maxDmg;

            DmgType = dmgType;
        }

        public override DebuffType type
        {
            get { return DebuffType.DOTDAMAGE; }
        }


        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            writer.Write(MinDmg);
            writer.Write(MaxDmg);
            // The enum is stored as an int. FromFile reads MinDmg, MaxDmg and then this int, so
            // the field order must stay in step.
            writer.Write((int)DmgType);            
        }
        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            MinDmg = reader.ReadSingle();
            MaxDmg = reader.ReadSingle();
            DmgType = (DamageType)reader.ReadInt32();
        }
        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            UsefulServer.SerializeCurve(writer, par.MinDamage);
            UsefulServer.SerializeCurve(writer, par.MaxDamage);
            writer.Write((int)par.DamageType);            
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.MinDamage = UsefulServer.DeSerializeCurve(reader);
            par.MaxDamage = UsefulServer.DeSerializeCurve(reader);
            par.DamageType = (DamageType)reader.ReadInt32();
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.MinDamage = MinDmg;
            par.MaxDamage = MaxDmg;
            par.damageType = DmgType;
            
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            MinDmg = par.MinDamage;
            MaxDmg = par.MaxDamage;
            DmgType = par.damageType;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            // Example: a curve value of 4 at t with damageMod 1.5 gives MinDmg 6.
            MinDmg = par.MinDamage.Evaluate(t) * damageMod;
            MaxDmg = par.MaxDamage.Evaluate(t) * damageMod;
            DmgType = par.DamageType;
            base.FromCurvyParams(par, t, damageMod);
        }
        protected override void Act(ISupportDebuffs victim)
        {
            // Unity's float Random.Range can return either end. A 0 to 0 range gives zero damage,
            // which skips the hit and the particles.
            float Damage = UnityEngine.Random.Range(MinDmg, MaxDmg);
            if (Damage != 0f)
            {
                AttackProjectile proj = null;
                if (sourceObj != null) {
                    proj = sourceObj.GetComponent<AttackProjectile>();
                }
                Transform tr = null;
                // An attacker transform exists only when a projectile with a non-null Source is
                // found. Otherwise tr stays null and the branch below uses it.
                if (proj != null && proj.Source != null) {
                    tr = proj.Source.transform;
                }
                if (tr == null) {
                    // With no attacker, the flags go in as true then false. The attacker branch
                    // passes them reversed.
                    victim.ApplyDamage(tr, Damage, DmgType, IsCausedByPlayer, GetDeathReason(), true, false, 0f, (Color?)PainColor);
                } else {
                    victim.ApplyDamage(tr, Damage, DmgType, IsCausedByPlayer, GetDeathReason(), false, true, 0f, (Color?)PainColor);
                }
                SetParticles(victim);
            }
        }
        public override void UpgradeDebuff(float amount)
        {
            // Scales both bounds, so 2-4 upgraded by 1.5 becomes 3-6.
            MinDmg *= amount;
            MaxDmg *= amount;
        }
        protected override void OnActivation()
        {
        }
        protected override void OnDeactivation()
        {
        }

        public override void AddParams(AllDebuffParameters par)
        {            
            Debug.LogError("You tried to add params to DotDamage Effect. That is an error");
        }


        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            Debug.LogError("You tried to add params to DotDamage Effect. That is an error");
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic ch = new ItemCharacteristic();

            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + DmgType.ToString() + "Damage");
            // The bounds are cast to int, which truncates, so 2.9-5.7 shows as "2-5".
            ch.Value = ((int)MinDmg).ToString() + "-" + ((int)MaxDmg).ToString();
            ch.OldValue = string.Empty;
            
            characteristicsList.Add(ch);

        }
    }
}
