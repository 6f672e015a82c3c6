/// <summary>
/// Cause given for a death; AttackProjectile's debuffs pass MONSTER.
/// </summary>
public enum DeathReason
{
    UNKNOWN,
    DEMORALIZATION,
    STARVATION,
    SLEEP,
    MONSTER,
    SUICIDE,
    GUNNED_DOWN,
    DROWN,
    FALL,
    THIRST,
    RADIATION,
    ANOMALY,
    OUTBURST,
    EXPLOSION
}
