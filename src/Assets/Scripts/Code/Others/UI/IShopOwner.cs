/*
 * Callbacks a shop window offers its list entries: refresh one entry or the whole list, buy
 * something, and switch the active tab.
 */
using UnityEngine;

public interface IShopOwner
{
    void RefreshItem(RecipeData craft);
    bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, Soomla.Store.VirtualGood IAPProductData = null);
    void SwitchToMode(ShopWindow.Filters newMode);
    void RefreshList();
}
