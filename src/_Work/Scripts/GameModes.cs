/// <summary>
/// Enumerates the game modes; NONE, the first, is the default value.
/// </summary>
public enum GameModes
{
    NONE,
    ADVENTURE,
    STORY,
    STORY2,
    SURVIVAL,
    SURVIVAL2,
    TUTORIAL
}
