/*
 * Copies the shop, owner, recipe and product data onto each shop item control after the base
 * update, and passes it exactly one of item, blueprint or IAP container.
 */
using Soomla.Store;

public class ShopItemsListConfigurator : UIListItemConfigurator<UIShopItem>
{
	public ShopData					Shop;
	public Item						CurrentItem;
	public BlueprintData			CurrentBlueprint;
	public IAPContainer				CurrentIAPContainer;
	public RecipeData				Recipe;
	public VirtualGood				IAPProductData;
	public IShopOwner				Owner;
	
	public override void UpdateData(UIShopItem control, bool bForced)
	{
		base.UpdateData(control, bForced);
		
		// ForcedUpdate is only raised here and never cleared by this method.
		if (bForced)
		{
			control.ForcedUpdate = true;
		}
		
		control.Shop			= Shop;
		control.Owner			= Owner;
		control.Recipe			= Recipe;
		control.IAPProductData	= IAPProductData;
		// The item takes priority over the blueprint. The IAP container is assigned only when both
		// are null, even if it is null itself.
		if (CurrentItem != null)
		{
			control.CurrentItem = CurrentItem;
		}
		else if (CurrentBlueprint != null)
		{
			control.CurrentBlueprint = CurrentBlueprint;
		}
		else
		{
			control.CurrentIAPContainer = CurrentIAPContainer;
		}
	}
}
