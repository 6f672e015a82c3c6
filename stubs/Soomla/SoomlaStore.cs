// Stands in for the Soomla store: the billing service, which reaches no market here and so answers unpaid.
using System.Collections.Generic;

namespace Soomla.Store
{
	// The goods that the game's store holds.
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();
	}

	public static class SoomlaStore
	{
		public static void Initialize(IStoreAssets storeAssets) => StoreInfo.Assets = storeAssets;

		// No market is reachable here: there is no billing service to start or stop, and nothing is restored.
		public static void StartIabServiceInBg()
		{
		}

		public static void StopIabServiceInBg()
		{
		}

		public static void RestoreTransactions()
		{
		}
	}

	public static class StoreInfo
	{
		internal static IStoreAssets Assets;

		// The good sold under the market's product id; throws when the store holds none.
		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			if (Assets != null)
				foreach (VirtualGood good in Assets.GetGoods())
					if (good.PurchaseType is PurchaseWithMarket p && p.MarketItem != null && p.MarketItem.ProductId == productId)
						return good;
			throw new KeyNotFoundException("No good is sold under the product id " + productId);
		}
	}

	// The balances of the goods: 0 until a call sets one (no purchase ever does here).
	public static class VirtualGoodsStorage
	{
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetBalance(VirtualItem item)
		{
			int balance;
			return balances.TryGetValue(item.ItemId, out balance) ? balance : 0;
		}

		public static void SetBalance(VirtualItem item, int balance) => balances[item.ItemId] = balance;
	}
}
