/*
 * Maps a DebuffType to a newly constructed effect of the matching class, which the loaders, the
 * curvy savers and Clone use to get an object of the right subclass before filling or dispatching
 * on it.
 */
using UnityEngine;

namespace Debuffs
{
    public static class DebuffsFactory
    {
        /// <summary>
        /// Each call returns a new object, so callers own it and may overwrite its state; the
        /// constructor arguments are only initial values, which FromFile, FromCurvyParams or
        /// FromParams replace for the fields they handle. A type without a case here loads as an
        /// EmptyDebuff.
        /// </summary>
        public static BaseDebuff GetDebuffByType(DebuffType type)
        {
            switch (type)
            {
                case DebuffType.BLEED:
                    return new BleedDamage(10f, 10f, 0f, 1f);
                case DebuffType.DAMAGE:
                    return new JustDamage(0f, 0f, DamageType.PHYSICAL);
                case DebuffType.PARALYZATION:
                    return new ParalyzeDebuff(10f, 0f, 0.3f);
                case DebuffType.POISON:
                    return new PoisonDamage(0f, 0f);
                case DebuffType.RADIATION:
                    return new RadiationDamage(0f);
                case DebuffType.SLOWDOWN:
                    return new SlowdownDebuff(1f, 10f, 0f, 0.3f);
                case DebuffType.CANCELLER:
                    return new EffectCanceler(null, true);
                case DebuffType.DOTDAMAGE:
                    return new DotDamage(1f, 3f, DamageType.PHYSICAL);
                case DebuffType.DOTHEAL:
                    return new DotHeal(25f);
                case DebuffType.PREVENTER:
                    return new EffectPreventer(null, true, 20f);
                case DebuffType.STAMINADOWN:
                    return new StaminaDownDebuff(1f, 10f, 0f, 1f);
                case DebuffType.VITALITYDOWN:
                    return new VitalityDownDebuff(1f, 10f, 0f, 1f);
                case DebuffType.STRENGTHDOWN:
                    return new StrengthDownDebuff(1f, 10f, 0f, 1f);
                case DebuffType.AOE:
                    return new PeriodicAOEEffect();
                case DebuffType.DOTAOE:
                    return new DotAOEEffect();
                case DebuffType.PUSH:
                    return new PushEffect();
                case DebuffType.RESISTANCE:
                    // Resistance effects start with DamageType.PHYSICAL; the + operator compares
                    // ResistType and treats two resistances as unrelated unless these match.
                    return new ResistanceDownDebuff(DamageType.PHYSICAL, 1f, 10f, 0f, 1f);
                case DebuffType.ACCURACYDOWN:
                    return new AccuracyDownDebuff(1f, 10f, 0f, 1f);
                case DebuffType.RECOILDOWN:
                    return new RecoilDownDebuff(1f, 10f, 0f, 1f);
                case DebuffType.GETDRUNK:
                    return new GetDrunkDebuff(1f, 10f, 0f, 1f);
                case DebuffType.LOUDSOUND:
                    return new LoudSoundEffect();
                case DebuffType.DISABLEDETECTOR:
                    return new DisableDetectorDebuff(10f, 0f, 0.3f);
                case DebuffType.NOSHOOTING:
                    return new NoShootingDebuff(10f, 0f, 0.3f);
                case DebuffType.DISABLERADAR:
                    return new DisableRadarDebuff(10f, 0f, 0.3f);
                case DebuffType.DISABLEINDICATOR:
                    return new DisableIndicatorDebuff(10f, 0f, 0.3f);
                case DebuffType.FOGGY:
                    return new FoggyEffect(1f, 10f, 0f, 1f);
                case DebuffType.PERIODICHEAL:
                    return new PeriodicHeal(5f, 1f, 0f, 1f);
                case DebuffType.SILENCER:
                    return new SilencerEffect(1f, 10f, 0f, 1f);
                case DebuffType.FULLRESISTANCE:
                    return new FullResistanceDebuff(1f, 10f, 0f, 1f);
                case DebuffType.INVISIBILITY:
                    return new InvisibilityDebuff(1f, 10f, 0f, 1f);
                case DebuffType.KNOCKDOWN:
                    return new KnockDownDebuff(10f, 0f, 0.3f);
                case DebuffType.SATIATION:
                    return new DotSatiationChange(10f);
                case DebuffType.MORALE:
                    return new DotMoraleChange(10f);
                case DebuffType.BLACKOUT:
                    return new BlackoutDebuff(BlackoutTypes.DEFAULT);
                case DebuffType.MELEEDAMAGE:
                    return new MeleePowerDebuff(1f, 10f, 0f, 1f);
                case DebuffType.WEAPONDURABILITY:
                    return new WeaponDurabilityDebuff(1f, 10f, 0f, 1f);
                case DebuffType.ARMORDURABILITY:
                    return new ArmorDurabilityDebuff(1f, 10f, 0f, 1f);
                case DebuffType.CRAFTSPEED:
                    return new CraftSpeedDebuff(1f, 10f, 0f, 1f);
                case DebuffType.RADIATIONBLOCK:
                    return new RadiationBlockDebuff(10f, 0f, 0.3f);
                case DebuffType.RADIATIONMULT:
                    return new RadiationMultDebuff(1f, 10f, 0f, 1f);
                case DebuffType.MORALEREDUCTIONBLOCK:
                    return new MoraleReductionBlockDebuff(10f, 0f, 0.3f);
            }
            // Any type without a case, NONE included, falls through to an EmptyDebuff instead of
            // null, so LoadDebuffFromFile always has an object to read into.
            return new EmptyDebuff();
        }
    }
}
