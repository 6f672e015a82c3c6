/// <summary>
/// A pickup that does nothing when picked up and carries no item data.
/// </summary>
public class MinePickup : PickupObject
{
	public override void PickUpItem()
	{
	}

	public override Item GetItemData()
	{
		return null;
	}

	public override void SetItemData(Item item)
	{
	}
}
