/// <summary>
/// Kinds of flashback; NONE is 0, so an unset value means none.
/// </summary>
public enum FlashbackTypes
{
    NONE,
    DEFAULT,
    TUTORIAL,
    RESURRECTION
}
