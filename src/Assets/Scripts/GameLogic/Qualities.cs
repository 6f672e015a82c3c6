// QualitySettings levels, as PlayerSettingsData.SetDefaultQuality sets them.
public enum Qualities
{
    /// <summary>
    /// Listed lowest first; reordering changes the level each name maps to.
    /// </summary>
    FASTEST,
    FAST,
    SIMPLE,
    GOOD,
    BEAUTIFUL,
    FANTASTIC
}
