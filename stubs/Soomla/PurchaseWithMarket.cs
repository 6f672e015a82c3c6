// Stands in for the Soomla store: how a good is paid for (through the market, by its product id).
namespace Soomla.Store
{
	public class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;
	}

	public class MarketItem
	{
		public string ProductId;

		// The price as the market shows it; no market is reachable here to give one.
		public string MarketPriceAndCurrency = "";
	}
}
