/*
 * Each instance adds a one-time amount (sourceRadiation) and a per-tick amount to a global
 * radiation level held by the radiation controller. It then keeps a set of stat debuffs on the
 * victim matched to the band that level falls in. The band boundaries come from the controller's
 * RadiationChangePlaces. curRadationState indexes both those thresholds and the controller's
 * RadiationDebuffs list. The band index, the eight band debuffs and the count of instances that
 * applied their one-time amount are static, so they are shared by every instance. The last counted
 * instance to be cleared resets them. Non-player victims end the effect without any radiation
 * change.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Debuffs
{
    public class RadiationDamage : TimeDependentDebuff
    {
        /// <summary>
        /// Added to the global level on every Act.
        /// </summary>
        public float RadiationPerTick;
        /// <summary>
        /// Added once, on the first Act that finds a controller.
        /// </summary>
        public float sourceRadiation;

        public List<AllDebuffParameters> DebuffsToApply;

        // Radation affects to permanent debuff
        protected static TimeDependentDebuff slowdown;
        protected static TimeDependentDebuff strdown;
        protected static TimeDependentDebuff enddown;
        protected static TimeDependentDebuff vitdown;
        protected static TimeDependentDebuff bleed;
        protected static TimeDependentDebuff blackout;
        protected static TimeDependentDebuff damage;
        protected static TimeDependentDebuff craftSpeed;
        /// <summary>
        /// Counts instances that applied their one-time amount. Clear decrements it, and at zero
        /// the shared band state is reset.
        /// </summary>
        protected static int RadiationsAmount = 0;
        protected bool CurRadiationApplied = false;

        public RadiationDamage(float radiationPerTick = 0, Color? painColor = null, float curRadiation = 0f, float duration = 100f, float delay = 0f, float tick = 0.5f, bool activated = false)
            : base(duration, delay, tick, painColor, activated)
        {
            RadiationPerTick = radiationPerTick;

            sourceRadiation = curRadiation;
        }

        /// <summary>
        /// Band index: 0 means at or below the first threshold, and Count means above the last one.
        /// </summary>
        public static int curRadationState = 0;

        public override DebuffType type
        {
            get { return DebuffType.RADIATION; }
        }

        public static float CurRadiation
        {
            get
            {
                if (RadiationController.Contoroller != null)
                {
                    return RadiationController.Contoroller.CurrentRadiation;
                }

                // Without a controller, reads return 0 and writes are dropped.
                return 0f;
            }
            set
            {
                if (RadiationController.Contoroller != null)
                {
                    RadiationController.Contoroller.CurrentRadiation = value;
                    return;
                }
            }
        }

        public override bool isBuff
        {
            get
            {
                // A buff when radiation falls per tick, or when nothing is added per tick and the
                // one-time amount is negative.
                return (RadiationPerTick < 0f) || ((RadiationPerTick == 0) && (sourceRadiation < 0f));
            }
        }

        protected override void ToFile(BinaryWriter writer)
        {
            base.ToFile(writer);
            writer.Write(RadiationPerTick);
            // Written after the base fields in this order; FromFile reads them back identically.
            writer.Write(sourceRadiation);
        }

        protected override void FromFile(BinaryReader reader)
        {
            base.FromFile(reader);
            RadiationPerTick = reader.ReadSingle();
            sourceRadiation = reader.ReadSingle();
        }

        protected override void ToFileCurvy(BinaryWriter writer, AllDebuffCurvyParameters par)
        {
            base.ToFileCurvy(writer, par);
            // Only the per-tick curve is stored. The one-time amount has no curvy form.
            UsefulServer.SerializeCurve(writer, par.RadiationPerTick);
        }
        protected override void FromFileCurvy(BinaryReader reader, AllDebuffCurvyParameters par)
        {
            base.FromFileCurvy(reader, par);
            par.RadiationPerTick = UsefulServer.DeSerializeCurve(reader);
        }

        public override void UpgradeDebuff(float amount)
        {
            sourceRadiation *= amount;
            RadiationPerTick *= amount;
        }

        public override void FromParams(AllDebuffParameters par)
        {
            RadiationPerTick = par.RadiationPerTick;
            // The parameters' CurRadiation field holds the one-time amount.
            sourceRadiation = par.CurRadiation;
            base.FromParams(par);
        }
        public override void FromCurvyParams(AllDebuffCurvyParameters par, float t, float damageMod)
        {
            // damageMod is not applied, and sourceRadiation is left as it was.
            RadiationPerTick = par.RadiationPerTick.Evaluate(t);
            base.FromCurvyParams(par, t, damageMod);
        }
        public override AllDebuffParameters ToParams(AllDebuffParameters par)
        {
            par.RadiationPerTick = RadiationPerTick;
            par.CurRadiation = sourceRadiation;
            return base.ToParams(par);
        }

        protected override void Act(ISupportDebuffs victim)
        {
            // Returning before the flag below is set means the one-time amount still applies on
            // the first Act after a controller appears.
            if (RadiationController.Contoroller == null)
            {
                return;
            }

            if (!CurRadiationApplied)
            {
                CurRadiationApplied = true;
                float tempCurRadiation = 1f;
                if (sourceRadiation < 0)
                {
                    // Only reductions are scaled by the player's anti-radiation boost. For
                    // example, -20 with a factor of 1.5 becomes -30.
                    tempCurRadiation *= GameClient.player.PlayerData.Boosts.AntiRadiationMedicineEfficiencyFactor;
                }
                CurRadiation += sourceRadiation * tempCurRadiation;
                // Counted once per instance, matching the single decrement in Clear.
                RadiationsAmount++;
            }
            CurRadiation += RadiationPerTick;

            List<float> arrayToUse = RadiationController.Contoroller.RadiationChangePlaces;
            // Recomputes the band only when the level is above the current band's upper threshold
            // or not above its lower one. Example: with thresholds [10, 50] and state 1, a level
            // of 60 exceeds 50, so the first loop raises the state to 2 and SetDebuffs uses
            // RadiationDebuffs[2].
            if (((curRadationState != arrayToUse.Count) && !(CurRadiation <= arrayToUse[curRadationState]))
                || ((curRadationState != 0) && !(CurRadiation > arrayToUse[curRadationState - 1])))
            {
                while ((curRadationState < arrayToUse.Count) && (CurRadiation > arrayToUse[curRadationState]))
                {
                    curRadationState++;
                }
                while ((curRadationState > 0) && (CurRadiation < arrayToUse[curRadationState - 1]))
                {
                    curRadationState--;
                }

                SetDebuffs(victim);
            }
        }

        public override bool UpdateDebuff(ISupportDebuffs victim)
        {
            // Returns true without acting, so a non-player victim gets no radiation.
            if (!victim.IsPlayer)
            {
                return true;
            }
            return base.UpdateDebuff(victim);
        }

        /// <summary>
        /// Drops the shared reference after switching the debuff off. It does not call the debuff's
        /// own Clear.
        /// </summary>
        private void ClearOne(ref TimeDependentDebuff cur)
        {
            if (cur != null)
            {
                cur.LastingForever = false;
                cur.isActive = false;
                cur = null;
            }
        }

        public override void Clear(ISupportDebuffs victim)
        {
            base.Clear(victim);
            // Only instances that were counted in Act are uncounted here.
            if (CurRadiationApplied) RadiationsAmount--;
            if (RadiationsAmount == 0)
            {
                // With no counted instances left, the band returns to 0 and every band debuff is
                // released.
                curRadationState = 0;
                ClearOne(ref slowdown);
                ClearOne(ref strdown);
                ClearOne(ref enddown);
                ClearOne(ref vitdown);
                ClearOne(ref bleed);
                ClearOne(ref blackout);
                ClearOne(ref damage);
                ClearOne(ref craftSpeed);
            }
        }

        public override AdditionReturnType AddDebuff(BaseDebuff addMe)
        {
            // Radiation from each source always stays a separate instance instead of merging.
            return AdditionReturnType.ADDSEPARATE;
        }

        protected override void OnActivation()
        {
        }

        protected override void OnDeactivation()
        {
        }

        public override void AddParams(AllDebuffParameters par)
        {
            // Only the per-tick amount is replaced; the one-time amount is kept.
            RadiationPerTick = par.RadiationPerTick;
        }
        public override void AddParamsCurvy(AllDebuffCurvyParameters par, float t, float DamageMod)
        {
            RadiationPerTick = par.RadiationPerTick.Evaluate(t);
        }

        public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList)
        {
            base.GetCharacteristics(ref characteristicsList);
            if (sourceRadiation != 0f)
            {
                ItemCharacteristic characteristic;
                characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Radiation", null) + " " + Locale.Instance.Get("UI/Characteristics/Points", null);
                characteristic.Value = (sourceRadiation > 0f ? "+" : string.Empty) + sourceRadiation.ToString("0.0");
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
            if (RadiationPerTick != 0f)
            {
                ItemCharacteristic characteristic;
                characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Radiation", null) + " " + Locale.Instance.Get("UI/Characteristics/Debuffs/PointsPerSecond", null);
                // Shown per second rather than per tick. For example, 0.25 per tick with a tick of
                // 0.5 shows "+0.5".
                characteristic.Value = (RadiationPerTick > 0f ? "+" : string.Empty) + (RadiationPerTick / Tick).ToString("0.0");
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
        }

        public override void GetTransmutationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, float? newAmount)
        {
            base.GetTransmutationCharacteristics(ref characteristicsList, newAmount);
            if (RadiationPerTick != 0f)
            {
                ItemCharacteristic characteristic;
                characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/Debuffs/Radiation", null);
                characteristic.OldValue = RadiationPerTick.ToString("0.0");
                // This view shows the per-tick amount, not the per-second rate used above.
                characteristic.Value = newAmount.HasValue ? newAmount.Value.ToString("0.0") : characteristic.OldValue;
                characteristicsList.Add(characteristic);
            }
        }

        /// <summary>
        /// Builds one band debuff and applies it. Blackout is built directly with the VIRUS type,
        /// and every other type comes from the factory. The result is isolated and lasts forever
        /// with a transparent pain color, until SetOneDebuff or ClearOne ends it.
        /// </summary>
        protected TimeDependentDebuff SetTimeDebuffs(ISupportDebuffs victim, DebuffType type, AllDebuffParameters par)
        {
            TimeDependentDebuff debuff;
            if (type == DebuffType.BLACKOUT)
            {
                debuff = new BlackoutDebuff(BlackoutTypes.VIRUS, 1f, 10f, 0f, 1f, null, false);
            }
            else
            {
                debuff = (TimeDependentDebuff)DebuffsFactory.GetDebuffByType(type);
            }
            // This writes into the parameter object taken from the controller's list.
            par.damageType = DamageType.RADIATION;
            debuff.FromParams(par);
            debuff.Duration = 100f;
            debuff.IsIsolated = true;
            debuff.LastingForever = true;
            debuff.PainColor = new Color(0f, 0f, 0f, 0f);
            debuff.DRSource = DeathReason.RADIATION;
            victim.ApplyDebuff(debuff);

            return debuff;
        }


        private void SetOneDebuff(ISupportDebuffs victim, DebuffType type, AllDebuffParameters par, bool condition, ref TimeDependentDebuff debuff)
        {
            // There are four cases. If the debuff is missing and needed, it is created. If missing
            // and not needed, nothing happens. If present and no longer needed, it is cleared and
            // dropped. If present and still needed, its values are updated in place through
            // AddParams.
            if (debuff == null)
            {
                if (condition)
                {
                    debuff = SetTimeDebuffs(victim, type, par);
                }
                return;
            }

            if (!condition)
            {
                debuff.Clear(victim);
                debuff = null;
            }
            else
            {
                debuff.AddParams(par);
            }
        }

        protected virtual void SetDebuffs(ISupportDebuffs victim)
        {
            // RadiationDebuffs needs an entry for every band index from 0 through the threshold
            // count, since the state can reach that count.
            AllDebuffParameters par = RadiationController.Contoroller.RadiationDebuffs[curRadationState];
            SetOneDebuff(victim, DebuffType.SLOWDOWN, par, (par.SlowMultiplicator != 1f), ref slowdown);
            SetOneDebuff(victim, DebuffType.STRENGTHDOWN, par, (par.StrMultiplicator != 1f), ref strdown);
            SetOneDebuff(victim, DebuffType.STAMINADOWN, par, (par.StamMultiplicator != 1f), ref enddown);
            SetOneDebuff(victim, DebuffType.VITALITYDOWN, par, (par.VitMultiplicator != 1f), ref vitdown);
            // A blackout is active whenever its power differs from 1.
            SetOneDebuff(victim, DebuffType.BLACKOUT, par, (par.BlackoutPower != 1f), ref blackout);
            SetOneDebuff(victim, DebuffType.BLEED, par, (par.BleedAmount != 0f), ref bleed);
            // Damage is applied only when both the minimum and maximum damage are non-zero.
            SetOneDebuff(victim, DebuffType.DAMAGE, par, ((par.MinDamage != 0) && (par.MaxDamage != 0)), ref damage);
            SetOneDebuff(victim, DebuffType.CRAFTSPEED, par, (par.CraftSpeedMultiplicator != 1f), ref craftSpeed);
        }
    }
}
