/// <summary>
/// Graphics quality levels, of which only MEDIUM is declared.
/// </summary>
public enum GraphicsQualityTypes
{
    MEDIUM
}
