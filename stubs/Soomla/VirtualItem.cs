// Stands in for the Soomla store: the virtual goods that the game sells for real money.
namespace Soomla.Store
{
	public class VirtualItem
	{
		public string ItemId { get; set; }
	}

	public class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		// No market is reachable here: nothing is bought.
		public void Buy(string payload)
		{
		}
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public int GetBalance() => VirtualGoodsStorage.GetBalance(this);
	}

	// A good bought once and kept for life.
	public class LifetimeVG : VirtualGood
	{
	}
}
