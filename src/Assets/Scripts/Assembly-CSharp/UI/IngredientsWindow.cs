/*
 * Shows what still stops an item from being crafted: a construction that is missing or too far
 * away, and each ingredient the player lacks, with the missing count. Show puts its arguments into
 * static fields and opens the window. Awake copies them and resets them, so each opening needs its
 * own Show call. Row buttons either place the missing construction or start crafting an ingredient
 * through its own recipe. A static counter raises the panel depth so that stacked windows draw
 * above earlier ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngredientsWindow : UIWindow
{
	public UICustomButton ActionButton;

	public UIControlsGroup RequiredIngredientsGroup;

	public UISprite Hilight;

	public UISprite TableHeader;

	public UISprite TableBackground;

	public UILabel RequiredIngredientsLabel;

	public GameObject RequiredIngredientInfoPrefab;

	private BoxCollider2D BoxCollision;

	private Dictionary<int, int> requirementsMap;

	private RecipeData recipe;

	private static Dictionary<int, int> staticRequirementsMap;

	private static RecipeData staticRecipeData;

	private static int OpenedIngredientWindowsCount;

	private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

	private static int staticItemID = -1;

	/// <summary>
	/// requirementsMap maps an item ID to the amount needed; recipe is optional and only adds the
	/// construction row.
	/// </summary>
	public static void Show(Dictionary<int, int> requirementsMap, int itemID, RecipeData recipe = null)
	{
		staticRequirementsMap = requirementsMap;
		staticRecipeData = recipe;
		staticItemID = itemID;
		UIWindowsManager.OpenWindow<IngredientsWindow>();
	}

	protected override void Awake()
	{
		base.Awake();
		// Example: the first window keeps its depth, and a second one opened on top gets depth
		// plus 1. OnDestroy decrements the counter.
		WindowPanel.depth += OpenedIngredientWindowsCount;
		OpenedIngredientWindowsCount++;
		requirementsMap = staticRequirementsMap;
		recipe = staticRecipeData;
		staticRequirementsMap = null;
		staticRecipeData = null;
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		// The item is looked up among shop items first and falls back to artifact descriptions.
		Item anyShopItem = ShopsManager.S.GetAnyShopItem(staticItemID);
		if (anyShopItem == null)
		{
			anyShopItem = ArtifactsDescriptions.S.GetItemByID(staticItemID);
		}
		staticItemID = -1;
		string key = "Recipes/" + ItemIdentifiers.S.GetValue(anyShopItem.ID);
		// A localized "Recipes/" title is used when its key exists; otherwise the item's own title
		// is used.
		string arg = ((!Locale.Instance.ContainsKey(key)) ? anyShopItem.Title : Locale.Instance.Get(key));
		RequiredIngredientsLabel.text = string.Format(Locale.Instance.Get("UI/RequiredIngredients/Header"), arg);
		ActionButton.onClickAction = onActionButtonClick;
		fillRequiredIngredients();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		OpenedIngredientWindowsCount--;
	}

	private void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
	}

	private void fillRequiredIngredients()
	{
		// At most one construction row is added. A construction that is not built gets a buildable
		// row. A construction that is built but not nearby gets a row with no button.
		if (recipe != null)
		{
			bool flag = GameClient.player.HasPlayerBuiltRequiredConstruction(recipe, false);
			bool flag2 = flag && GameClient.player.IsPlayerNearRequiredConstruction(recipe);
			if (!flag)
			{
				int recipeID = -1;
				string iconName = GetRequiredConstructionIconName(recipe.Type, out recipeID);
				string text = string.Format(Locale.Instance.Get("UI/Services/BuildConstruction"), Locale.Instance.Get("UI/Constructions/" + recipe.Type));
				addRequiredIngredient(UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION, iconName, text, recipeID);
			}
			else if (!flag2)
			{
				int recipeID2 = -1;
				string iconName2 = GetRequiredConstructionIconName(recipe.Type, out recipeID2);
				string text2 = string.Format(Locale.Instance.Get("UI/Services/StayNearConstruction"), Locale.Instance.Get("UI/Constructions/" + recipe.Type));
				addRequiredIngredient(UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION_TRIGGER, iconName2, text2, recipeID2);
			}
		}
		foreach (KeyValuePair<int, int> item in requirementsMap)
		{
			int num = 0;
			List<Item> itemsByID = GameClient.player.Inventory.GetItemsByID(item.Key);
			if (itemsByID != null)
			{
				for (int i = 0; i < itemsByID.Count; i++)
				{
					Item item2 = itemsByID[i];
					// Items that need activation and are artifacts, batteries or resurrection
					// items do not count toward the owned amount.
					if (item2.RequiresActivation && (item2.Type == Item.Types.ARTIFACT || item2.Type == Item.Types.BATTERY || item2.Type == Item.Types.RESURRECTION))
					{
						continue;
					}
					num += item2.Amount;
					// Counting stops once enough is found, so num can be larger than the amount
					// needed.
					if (num >= item.Value)
					{
						break;
					}
				}
			}
			// Example: 5 needed and 3 owned gives a row reading "Title x 2"; with 5 or more owned,
			// no row is added.
			if (num >= item.Value)
			{
				continue;
			}
			Item item3 = ShopsManager.S.GetAnyShopItem(item.Key);
			if (item3 == null)
			{
				item3 = ArtifactsDescriptions.S.GetItemByID(item.Key);
			}
			recipesList.Clear();
			// recipesList is reused and cleared for each ingredient, and it receives every recipe
			// that produces the item.
			RecipesManager.S.FindRecipes(item3.ID, null, ref recipesList);
			RecipeData recipeData = RecipesManager.S.SelectOptimalRecipe(ref recipesList);
			// Recipes of the activation or recharge kind are not offered, so such ingredients show
			// as simple entries with no button.
			if (recipeData != null && (recipeData.InteractionType == RecipeData.InteractionTypes.ACTIVATION || recipeData.InteractionType == RecipeData.InteractionTypes.RECHARGE))
			{
				recipeData = null;
			}
			string postfix = ((item3 != null) ? item3.Title : string.Empty);
			UIRequiredIngredientInfo.EntryTypes entryType = ((recipeData == null) ? UIRequiredIngredientInfo.EntryTypes.SIMPLE_INGREDIENT : UIRequiredIngredientInfo.EntryTypes.RECIPE_INGREDIENT);
			addRequiredIngredient(entryType, item3.IconName, postfix + " x " + (item.Value - num), (recipeData != null) ? recipeData.ID : (-1));
		}
		// The group is repositioned once, after every row has been added.
		RequiredIngredientsGroup.Reposition(true);
	}

	/// <summary>
	/// Searches the construction recipes whose resulting shop item maps to recipeType. It returns
	/// the first one the player can access. If there is none, it returns the first match, and if
	/// there is no match at all, it returns an empty name and -1.
	/// </summary>
	private string GetRequiredConstructionIconName(RecipeData.Types recipeType, out int recipeID)
	{
		recipeID = -1;
		string result = string.Empty;
		BetterList<RecipeData> value = null;
		if (RecipesManager.S.TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out value))
		{
			string text = string.Empty;
			int num = -1;
			for (int i = 0; i < value.size; i++)
			{
				RecipeData recipeData = value[i];
				Item anyShopItem = ShopsManager.S.GetAnyShopItem(recipeData.ResultingItemID);
				if (anyShopItem == null || RecipeData.ConvertFromItemType(anyShopItem.Type) != recipeType)
				{
					continue;
				}
				if (GameClient.player.CanPlayerAccessRecipe(recipeData))
				{
					result = anyShopItem.IconName;
					recipeID = recipeData.ID;
					break;
				}
				// Only the first inaccessible match is kept as the fallback.
				if (text.Length == 0)
				{
					text = anyShopItem.IconName;
					num = recipeData.ID;
				}
			}
			if (result.Length == 0 && text.Length > 0)
			{
				result = text;
				recipeID = num;
			}
		}
		return result;
	}

	/// <summary>
	/// Creates one row. Construction rows get red text. A button appears only for a missing
	/// construction ("Build") or a craftable ingredient ("Create"). A simple ingredient shows the
	/// "Ingredient" label, and the near-construction row shows neither.
	/// </summary>
	private void addRequiredIngredient(UIRequiredIngredientInfo.EntryTypes type, string iconName, string text, int recipeID)
	{
		UIRequiredIngredientInfo uIRequiredIngredientInfo = UI.AddUIObject<UIRequiredIngredientInfo>(RequiredIngredientsGroup.CachedGameObject, RequiredIngredientInfoPrefab);
		UI.LoadDynamicTexture(uIRequiredIngredientInfo.DynamicTexture, "/Items/" + iconName);
		uIRequiredIngredientInfo.EntryType = type;
		uIRequiredIngredientInfo.DataID = recipeID;
		uIRequiredIngredientInfo.PostfixLabel.text = text;
		uIRequiredIngredientInfo.PostfixLabel.color = (((type == UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION || type == UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION_TRIGGER) ? Color.red : Color.white));
		uIRequiredIngredientInfo.ActionButton.Visible = type == UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION || type == UIRequiredIngredientInfo.EntryTypes.RECIPE_INGREDIENT;
		uIRequiredIngredientInfo.AdditionalLabel.Visible = type == UIRequiredIngredientInfo.EntryTypes.SIMPLE_INGREDIENT;
		if (uIRequiredIngredientInfo.ActionButton.Visible)
		{
			uIRequiredIngredientInfo.ActionButton.Text = Locale.Instance.Get((type != UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION) ? "UI/RequiredIngredients/Create" : "UI/Build");
			// The row is stored on its button so that the click handler can read the entry type
			// and recipe ID.
			uIRequiredIngredientInfo.ActionButton.UserData = uIRequiredIngredientInfo;
			uIRequiredIngredientInfo.ActionButton.onClickAction = onIngredientInfoActionButtonClick;
		}
		if (uIRequiredIngredientInfo.AdditionalLabel.Visible)
		{
			uIRequiredIngredientInfo.AdditionalLabel.text = Locale.Instance.Get("UI/ItemType/Ingredient");
		}
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		base.onScreenResize();
	}

	private void onIngredientInfoActionButtonClick(UICustomButton button)
	{
		UIRequiredIngredientInfo uIRequiredIngredientInfo = (UIRequiredIngredientInfo)button.UserData;
		if (uIRequiredIngredientInfo == null)
		{
			return;
		}
		// The near-construction and simple ingredient rows have no visible button, so only these
		// two cases reach here.
		switch (uIRequiredIngredientInfo.EntryType)
		{
		case UIRequiredIngredientInfo.EntryTypes.REQUIRED_CONSTRUCTION:
		{
			RecipeData recipeData = RecipesManager.S[uIRequiredIngredientInfo.DataID];
			Item anyShopItem = ShopsManager.S.GetAnyShopItem(recipeData.ResultingItemID);
			// Places the construction placeholder and closes every window, including this one.
			GameClient.player.BuildConstructionPlaceholder(anyShopItem, recipeData, true);
			if (HUD.Instance != null)
			{
				HUD.Instance.OnAllWindowsClosure();
			}
			UIWindowsManager.CloseAllWindows();
			break;
		}
		case UIRequiredIngredientInfo.EntryTypes.RECIPE_INGREDIENT:
		{
			RecipeData itemRecipe = RecipesManager.S[uIRequiredIngredientInfo.DataID];
			Item item = ShopsManager.S.GetAnyShopItem(itemRecipe.ResultingItemID);
			if (item == null)
			{
				item = ArtifactsDescriptions.S.GetItemByID(itemRecipe.ResultingItemID);
			}
			bool bMissingChemistrySubRecipeShown = false;
			bool flag = GameClient.player.HasPlayerBuiltRequiredConstruction(itemRecipe, false);
			bool flag2 = flag && GameClient.player.IsPlayerNearRequiredConstruction(itemRecipe);
			bool flag3 = GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, itemRecipe, out bMissingChemistrySubRecipeShown);
			// If the sub-recipe is blocked by a construction or by missing collectibles, the
			// not-enough-ingredients message is shown for its own requirements.
			if (!flag || !flag2 || !flag3)
			{
				Dictionary<int, int> requiredIngredientsMap = ((itemRecipe != null) ? itemRecipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap);
				UI.ShowNotEnoughIngredientsMessageBox(requiredIngredientsMap, itemRecipe.ResultingItemID, itemRecipe);
			}
			else if (!GameClient.player.CanRecipeBeCrafted(itemRecipe))
			{
				Debug.LogError("Internal error - craft is not possible!");
			}
			else
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.OnAllWindowsClosure();
				}
				// Crafting is deferred until the close animations end; the callback has to be set
				// before CloseAllWindows.
				UIWindowsManager.OnAnimationsEnd = delegate
				{
					startIngredientCrafting(itemRecipe, item);
				};
				UIWindowsManager.CloseAllWindows();
			}
			break;
		}
		}
	}

	/// <summary>
	/// Marks the recipe as viewed and buys one unit from the shop that sells the item. It shows
	/// used-ingredient messages only when no save or load is in progress, and it forgets a bonus
	/// recipe after using it. The HUD gets a craft shortcut, and for blocking recipes it also
	/// starts crafting.
	/// </summary>
	private void startIngredientCrafting(RecipeData ingredientRecipe, Item item)
	{
		bool bSaveOrLoadInProgress = false;
		int itemShopDataID = ShopsManager.S.GetItemShopDataID(item.ID);
		ShopData shopData = ShopsManager.S.GetShopData(itemShopDataID);
		GameClient.player.PlayerData.MarkRecipeAsViewed(ingredientRecipe.ID);
		GameClient.player.BuyItem(shopData, item, ingredientRecipe, 1, ref bSaveOrLoadInProgress, false);
		if (!bSaveOrLoadInProgress && HUD.Instance != null)
		{
			HUD.Instance.ShowUsedIngredientsMessages(ingredientRecipe);
		}
		if (ingredientRecipe != null && ingredientRecipe.IsBonusRecipe)
		{
			GameClient.player.PlayerData.ForgetRecipe(ingredientRecipe.ID);
		}
		if (HUD.Instance != null)
		{
			HUD.Instance.ShowCraftShortcutButton(ingredientRecipe, item);
			if (ingredientRecipe != null && ingredientRecipe.IsBlockingCraft)
			{
				HUD.Instance.StartCrafting(ingredientRecipe, null);
			}
		}
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close();
	}
}
