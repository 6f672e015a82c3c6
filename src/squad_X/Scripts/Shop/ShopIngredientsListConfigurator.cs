
/// <summary>
/// Gives each ingredient button in the list the shop window and item stack, then refreshes it so it
/// redraws from them.
/// </summary>
public class ShopIngredientsListConfigurator : UIListItemConfigurator<UIShopIngredientButton>
{
	public ShopWindow								Owner;

	public BetterList<Item>							ItemsStack = new BetterList<Item>();
	
	public override void UpdateData(UIShopIngredientButton control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.Owner = Owner;
		control.ItemsStack = ItemsStack;
		control.Refresh();
	}
}
