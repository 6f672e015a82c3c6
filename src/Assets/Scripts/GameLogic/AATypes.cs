/// <summary>
/// Anti-aliasing choice that SSAOEnabler reads from the settings.
/// </summary>
public enum AATypes
{
    NONE,
    FAST_APPROXIMATE
}
