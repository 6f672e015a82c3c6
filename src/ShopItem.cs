// A shop's item as the target text shows it
public class ShopItem
{
	private readonly Item item;

	private ShopItem(Item item)
	{
		this.item = item;
	}

	public string Title
	{
		get { return item.Title; }
	}

	public static implicit operator ShopItem(Item item)
	{
		// A null Item converts to null rather than to a wrapper, so Title never reads a null item.
		return item == null ? null : new ShopItem(item);
	}
}
