using Debuffs;

// One stat of an artifact: the effect of a debuff type (and damage type, for resistances)
public class SingleSkillDescription
{
    public string Stat;

    public SingleSkillDescription(DebuffType type, DamageType damageType)
    {
        Stat = damageType == DamageType.NOTYPE ? type.ToString() : type + "/" + damageType;
    }

    // Finds the level that the stat value reaches (the value is kept within the levels' range),
    // applies its multiplier to the effect and returns it
    public AllArtifactsStats.StatLevel GetStatMulAndUpdate(BaseDebuff debuff, ref float value)
    {
        var levels = AllArtifactsStats.S.GetLevels(Stat);
        if (levels == null)
        {
            UnityEngine.Debug.LogError("Artifact stat " + Stat + " has no levels!");
            return new AllArtifactsStats.StatLevel { Amount = 1f };
        }

        value = UnityEngine.Mathf.Clamp(value, levels[0].Threshold, levels[levels.Count - 1].Threshold);
        var level = levels[AllArtifactsStats.GetLevelIndex(levels, value)];
        debuff.UpgradeDebuff(level.Amount);
        return level;
    }
}
