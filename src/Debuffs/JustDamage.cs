/*
 * Periodic damage that stops at an HP floor and can also stop at a total budget. Each Act clamps
 * the inherited Damage so the victim's HP stays at or above MinHP. When useDamageLimit is on, it
 * also keeps the hit within the remaining DamageLimit and takes the amount dealt off that budget,
 * before the base applies it. UpdateDebuff returns true early once the budget is spent.
 * DamageLimit and MinHP travel through files, flat parameters and curve parameters, and every
 * loader turns the limit on only for a positive value.
 */
using System.IO;
using UnityEngine;

namespace Debuffs
{
    public class JustDamage : PeriodicDamageDebuff
    {
        public float DamageLimit;
        public float MinHP;
        protected bool useDamageLimit = true;

        public JustDamage(float minDamage = 0f, float maxDamage = 0f, DamageType damageType = DamageType.PHYSICAL, float? DamageLimit = null, float MinHP = -1, Color? painColor = null, float delay = 0f, float duration = 0f, float tick = 1f, bool activated = false)
            : base(minDamage, maxDamage, damageType, painColor, delay, duration, tick, activated)
        {
            // A null or zero limit turns limiting off. Any other value, including a negative one,
            // turns it on here.
            if (DamageLimit == null || (DamageLimit == 0f && DamageLimit != null))
            {
                this.DamageLimit = 0f;
                this.useDamageLimit = false;
            }
            else
            {
                this.DamageLimit = (float)DamageLimit;
                useDamageLimit = true;
            }
            this.MinHP = MinHP;
        }
        public override DebuffType type
        {
            get
            {
                return DebuffType.DAMAGE;
            }
        }

        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            writer.Write(DamageLimit);
            writer.Write(MinHP);
        }
        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            DamageLimit = reader.ReadSingle();
            MinHP = reader.ReadSingle();
            // The flag is not stored in the file, so it is rebuilt from the loaded limit.
            useDamageLimit = DamageLimit > 0;
        }
        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);

            UsefulServer.SerializeCurve(writer, par.DamageLimit);
            UsefulServer.SerializeCurve(writer, par.MinHP);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.DamageLimit = UsefulServer.DeSerializeCurve(reader);
            par.MinHP = UsefulServer.DeSerializeCurve(reader);
        }
        public override void UpgradeDebuff(float amount)
        {
            base.UpgradeDebuff(amount);
        }

        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.DamageLimit = DamageLimit;
            par.MinHP = MinHP;
            
            return base.ToParams(par);
        }
        public override void FromParams(AllDebuffParameters par)
        {
            DamageLimit = par.DamageLimit;
            MinHP = par.MinHP;
            useDamageLimit = DamageLimit > 0;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            // Only the limit is scaled by damageMod; MinHP is taken straight from its curve.
            DamageLimit = par.DamageLimit.Evaluate(t) * damageMod;
            MinHP = par.MinHP.Evaluate(t);
            useDamageLimit = DamageLimit > 0;
            base.FromCurvyParams(par, t, damageMod);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            if (useDamageLimit)
            {
                // Example: Damage 10, HP 50, MinHP 45 and limit 8 give min(10, 5, 8) = 5, and the
                // budget drops to 3.
                Damage = Mathf.Min(new float[] { Damage, victim.HP - MinHP, DamageLimit });
                // Clamping at zero covers HP already below MinHP, so a negative amount is never
                // passed on and the budget never grows.
                Damage = Mathf.Max(Damage, 0f);
                DamageLimit -= Damage;
            }
            else
            {
                // With the default MinHP of -1, HP 20 and Damage 30 give min(30, 21) = 21.
                Damage = Mathf.Max(Mathf.Min(Damage, victim.HP - MinHP), 0);
            }
            base.Act(victim);
        }
        public override bool UpdateDebuff(ISupportDebuffs victim)
        {
            // A 0.001 tolerance absorbs float leftovers. Once the budget is used up, the base
            // update is skipped and true is returned.
            if (useDamageLimit && DamageLimit <= 0.001f)
            {
                return true;
            }
            return base.UpdateDebuff(victim);
        }

        public override void AddParams(AllDebuffParameters par)
        {
            base.AddParams(par);
            DamageLimit = par.DamageLimit;
            MinHP = par.MinHP;
            useDamageLimit = DamageLimit > 0;
        }

        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            base.AddParamsCurvy(par, t, DamageMod);
            DamageLimit = par.DamageLimit.Evaluate(t) * DamageMod;
            MinHP = par.MinHP.Evaluate(t);
            useDamageLimit = DamageLimit > 0;
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            ItemCharacteristic ch = new ItemCharacteristic();
            
            ch.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/" + damageType.ToString() + "Damage");
            // Shows the total over the whole duration: the per-tick bounds times Duration / Tick.
            // For example, 2-4 per tick with duration 10 and tick 2 shows "10-20". The HP floor
            // and the limit are not applied here.
            ch.Value = Mathf.RoundToInt(MinDamage * Duration / Tick).ToString() + "-" + Mathf.RoundToInt(MaxDamage * Duration / Tick).ToString();
            ch.OldValue = string.Empty;
            
            characteristicsList.Add(ch);

        }
    }
}
