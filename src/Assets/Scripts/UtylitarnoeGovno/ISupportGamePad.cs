/// <summary>
/// A screen that takes the game pad's input while it is active.
/// </summary>
public interface ISupportGamePad
{
    bool IsActive();
}
