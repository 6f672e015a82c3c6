/// <summary>
/// Kinds of anomaly bonus; BonusDescription saves the value as one byte.
/// </summary>
public enum BonusType
{
    ARTIFACT,
    MONSTER,
    DROPLIST
}
