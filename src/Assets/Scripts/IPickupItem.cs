/// <summary>
/// A pickup that the player can take automatically.
/// </summary>
public interface IPickupItem
{
    void PickUpItem();
}
