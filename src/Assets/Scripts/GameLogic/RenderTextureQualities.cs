/// <summary>
/// Render texture quality choices, named either by level or by a fixed resolution.
/// </summary>
public enum RenderTextureQualities
{
    DEFAULT,
    LOW,
    LOWEST,
    FORCE_1366_x_768,
    FORCE_1920_x_1080
}
