using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// The game's goods in the Soomla store: one for each IAP container sold for real money (IAPData), under the container's
/// IAP identifier, which is also its product id in the market.
/// </summary>
public class GameStoreAssets : IStoreAssets
{
	private VirtualGood[] goods;

	public VirtualGood[] GetGoods()
	{
		if (goods == null)
		{
			List<VirtualGood> list = new List<VirtualGood>();
			foreach (KeyValuePair<int, IAPContainer> pair in IAPData.S.ContainersMap)
			{
				if (pair.Value.CurrencyType != IAPContainer.CurrencyTypes.REAL_MONEY)
					continue;

				string id = IAPIdentifiers.S.GetValue(pair.Key);
				PurchaseWithMarket purchase = new PurchaseWithMarket();
				purchase.MarketItem = new MarketItem();
				purchase.MarketItem.ProductId = id;
				VirtualGood good = new VirtualGood();
				good.ItemId = id;
				good.PurchaseType = purchase;
				list.Add(good);
			}
			goods = list.ToArray();
		}
		return goods;
	}
}
