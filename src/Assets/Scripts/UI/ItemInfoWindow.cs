/*
 * Shows a popup describing one item: title, amount, weight, icon, a characteristics table and, for
 * recipes, the required construction and ingredients with a craft, build or research button.
 * Callers pass parameters through the static fields before the window is created, and Awake copies
 * them into instance fields, so each window keeps its own values. Awake fills and lays out
 * everything except characteristics; Start, which runs after Awake, creates the characteristic
 * rows and fills them, and Update refreshes them once a second for expiring or VIP items. The
 * craft button either installs a picked artifact or closes all windows and crafts once their close
 * animations end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a window which shows up the information about selected item.
/// </summary>
public class ItemInfoWindow : UIWindow
{
	public UIControlsGroup	  CharacteristicsGroup;
	public UIControlsGroup    RequiredIngredientsGroup;
	public UICustomButton	  CloseButton;
	public UICustomButton	  CraftItemButton;
	public UICustomButton 	  RecipesEnumerationButton;
	public UICheckButton	  FavouritesButton;
	public UICustomProgressBar CraftProgressBar;

	public UITexture	ItemDynamicTexture;

	public UISprite		Header;
	public UISprite		Hilight;
	public UISprite		Background;
	public UISprite		ItemBackground;
	public UISprite		TableBackground;
	public UISprite		TableHeader;

	public UILabel		HeaderLabel;
	public UILabel		CharacteristicsLabel;
	public UILabel		CraftTimeLabel;

	public UILabel		ItemTitleLabel;
	public UILabel		ItemAmountLabel;
	public UILabel		ItemWeightLabel;
	public UILabel		RequiredIngredientsLabel;

	public GameObject	CharacteristicPrefab;
	public GameObject	IngredientInfoPrefab;

	/// <summary>
	/// Local x for right-aligned (wide) characteristic values; the centered default is read from
	/// the first row created in Start.
	/// </summary>
	public float 		xRightAlignedCharacteristicPos;

// -------------------------------------------
// Private variables

	private BoxCollider2D BoxCollision;
	/// <summary>
	/// Captured from the first characteristic row's value label in Start and used by
	/// refreshCharacteristics for centered values.
	/// </summary>
	private float       xDefaultCharacteristicPos;

	/// <summary>
	/// Next realtimeSinceStartup at which Update may refresh characteristics; starting at 0 lets
	/// the first Update refresh at once.
	/// </summary>
	private float refreshTime = 0.0f;

	/// <summary>
	/// Refilled from the item on every refresh; characteristicsList holds the UI rows created in
	/// Start.
	/// </summary>
	private BetterList<ItemCharacteristic> itemCharacteristicsList = new BetterList<ItemCharacteristic>();
	private BetterList<UICharacteristic>   characteristicsList     = new BetterList<UICharacteristic>();

	/// <summary>
	/// Set in Awake only when the craft button is shown for a non-construction recipe, and read
	/// again on the craft click to decide whether to show the missing-ingredients message instead
	/// of crafting.
	/// </summary>
	private bool bPlayerBuiltRequiredConstruction  = false;
	private bool bPlayerIsNearRequiredConstruction = false;
	private bool bPlayerHasEnoughIngredients       = false;

// -------------------------------------------
// Static variables (used as a parameters)

	public static Item		   CurrentItem		  = null;
	/// <summary>
	/// Input parameters, set before the window is created and copied in Awake, which then resets
	/// every one of them except OnClosed.
	/// </summary>
	public static RecipeData   CurrentItemRecipe  = null;
	/// <summary>
	/// Handed by Close to UIWindowsManager.OnAnimationsEnd so it runs after the close animation.
	/// </summary>
	public static Action       OnClosed           = null;
	public static bool		   IsRecipeUnavailable= false;
	public static bool        ForceRecipe         = false;
	public static bool        PickedArtifactMode  = false;

	/// <summary>
	/// Per-window copies of the static parameters; the rest of the class reads only these.
	/// </summary>
	private Action      onClosed;
	private Item		currentItem;
	private RecipeData  currentItemRecipe;
	private bool		bRecipeUnavailable;
	private bool		bForceRecipe;
	private bool        bPickedArtifactMode;

// -------------------------------------------
// MonoBehaviour's functions

	protected override void Awake()
	{
		base.Awake();

		onClosed		   = OnClosed;
		currentItem		   = CurrentItem;
		currentItemRecipe  = CurrentItemRecipe;
		bRecipeUnavailable = IsRecipeUnavailable;
		bForceRecipe       = ForceRecipe;
		bPickedArtifactMode     = PickedArtifactMode;

		// Hilight is stretched to the full UI root size and the box collider resized to match, so
		// the window's collider covers the whole screen; onScreenResize repeats this.
		Hilight.width  = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		CloseButton.onClickAction      = onCloseButtonClick;
		CraftItemButton.onClickAction  = onCraftItemButtonClick;
		FavouritesButton.onCheckAction = onFavouritesButtonCheck;

		HeaderLabel.text			= Locale.Instance.Get("UI/ItemInfo/Title");
		CharacteristicsLabel.text	= Locale.Instance.Get("UI/Laboratory/Table/Characteristics");

		// Try to get localized name of the recipe's result
        var recipeItemKey = currentItemRecipe != null ? "Recipes/" + ItemIdentifiers.S.GetValue(currentItem.ID) : string.Empty;
		// A recipe uses the localized title stored under "Recipes/" plus the item identifier when
		// that key exists; otherwise, or with no recipe, the item's own Title.
		var itemTitle = recipeItemKey.Length > 0 && Locale.Instance.ContainsKey(recipeItemKey) ?
						Locale.Instance.Get(recipeItemKey) : currentItem.Title;
		
		ItemTitleLabel.text		    = itemTitle;
		// Amount is shown only above 1, e.g. 3 becomes "x3".
		ItemAmountLabel.text		= currentItem.Amount > 1 ? "x" + currentItem.Amount : string.Empty;
		// Weight is divided by 1000 and given two decimals, e.g. 1250 becomes "1.25" plus the kg
		// label; special, VIP and zero-weight items show nothing.
		ItemWeightLabel.text		= (currentItem.Type != Item.Types.SPECIAL && currentItem.Type != Item.Types.VIP && currentItem.Weight > 0) ?
									  (currentItem.Weight / 1000.0f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") :
									  string.Empty;

		// Must run before the layout below, because the row count it returns sets how much the
		// window grows.
		int fillLength = fillRequiredIngredients();
		RequiredIngredientsLabel.text = fillLength > 0 ? Locale.Instance.Get("UI/ItemInfo/RequiredIngredients") : string.Empty;

		BoxCollider2D linesCollider = IngredientInfoPrefab.GetComponent<BoxCollider2D>();
		// Each row is as tall as the prefab's collider; e.g. 3 rows of height 40 make 120, the
		// background grows by 120 and delta is 60, so the upper part moves up 60 and the table
		// moves down 60, keeping the window centered.
		float requiredIngredientsGroupLength = linesCollider.size.y * fillLength;
		float delta = Mathf.Round(requiredIngredientsGroupLength * 0.5f);

		Background.height += Mathf.RoundToInt(requiredIngredientsGroupLength);

		UI.RepositionY(Header, 		   Header.cachedTransform.localPosition.y       + delta, true);
		UI.RepositionY(HeaderLabel,    HeaderLabel.cachedTransform.localPosition.y  + delta, true);

		UI.RepositionY(CloseButton,        CloseButton.CachedTransform.localPosition.y  + delta, true);
		UI.RepositionY(ItemBackground,     ItemBackground.cachedTransform.localPosition.y + delta, true);
		UI.RepositionY(ItemDynamicTexture, ItemDynamicTexture.cachedTransform.localPosition.y + delta, true);

		UI.RepositionY(CraftItemButton,  CraftItemButton.CachedTransform.localPosition.y + delta, true);
		UI.RepositionY(CraftProgressBar, CraftProgressBar.CachedTransform.localPosition.y + delta, true);
		UI.RepositionY(FavouritesButton, FavouritesButton.CachedTransform.localPosition.y + delta, true);

		UI.RepositionY(ItemTitleLabel,  ItemTitleLabel.cachedTransform.localPosition.y + delta, true);
		UI.RepositionY(ItemAmountLabel, ItemAmountLabel.cachedTransform.localPosition.y + delta, true);
		UI.RepositionY(ItemWeightLabel, ItemWeightLabel.cachedTransform.localPosition.y + delta, true);

		UI.RepositionY(RecipesEnumerationButton, RecipesEnumerationButton.CachedTransform.localPosition.y + delta, true);
		UI.RepositionY(RequiredIngredientsLabel, RequiredIngredientsLabel.cachedTransform.localPosition.y + delta, true);
		
		Useful.RepositionY(RequiredIngredientsGroup.CachedTransform, RequiredIngredientsGroup.CachedTransform.localPosition.y + delta, true);

		// The characteristics table and its labels move down by the same delta.
		UI.RepositionY(TableBackground, TableBackground.cachedTransform.localPosition.y - delta, true);
		UI.RepositionY(TableHeader, 	TableHeader.cachedTransform.localPosition.y - delta, true);

		UI.RepositionY(CharacteristicsLabel, 	 CharacteristicsLabel.cachedTransform.localPosition.y - delta, true);
		Useful.RepositionY(CharacteristicsGroup.CachedTransform, CharacteristicsGroup.CachedTransform.localPosition.y - delta, true);

		// Activation and recharge recipes never show the craft button or the recipes-enumeration
		// button.
		bool bFinalActivationBonusRecipe = currentItemRecipe != null && (currentItemRecipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION || currentItemRecipe.InteractionType == RecipeData.InteractionTypes.RECHARGE);

		// The craft button needs no game menu, an open shop window or a forced recipe, a recipe,
		// and no picked-artifact mode.
		CraftItemButton.Visible 		= UIGameMenu.Instance == null && (ShopWindow.Instance != null || bForceRecipe) && currentItemRecipe != null && !bPickedArtifactMode && !bFinalActivationBonusRecipe;
		CraftTimeLabel.Visible 			= false;
		CraftProgressBar.Visible        = false;

		// Becomes true only when the requirement check below fails, and drives the item background
		// phase.
		bool bNotEnoughIngredients = false;
		if (CraftItemButton.Visible)
		{
			var currentRecipe = currentItemRecipe;

			bool bOneTimeBuy = false;

			// The resulting item is looked up in the shops first, then in the artifact
			// descriptions.
			Item craftedItem = ShopsManager.S.GetAnyShopItem(currentRecipe.ResultingItemID);
			if (craftedItem == null)
				craftedItem = ArtifactsDescriptions.S.GetItemByID(currentRecipe.ResultingItemID);
			
			// Virtual books are one-time buys: the button reads Research and the amount label is
			// cleared.
			if (craftedItem.Type == Item.Types.BOOK)
			{
				// Ok, check if it is virtual book...
				BookItem book = craftedItem as BookItem;
				if (book.IsVirtual)
				{
					// ... seems so
					bOneTimeBuy = true;
					// Reset text
					ItemAmountLabel.text = string.Empty;
				}
			}
			
			if (bOneTimeBuy)
			{
				CraftItemButton.Text = Locale.Instance.Get("UI/Research");
			}
			else
			{
				if (currentRecipe.Type == RecipeData.Types.CONSTRUCTION)
				{
					CraftItemButton.Text = Locale.Instance.Get("UI/Build");
				}
				else
				{
					// Plural or single craft text from the locale, with {x} replaced by the recipe
					// amount.
					CraftItemButton.Text = currentRecipe.Amount > 1 ? Locale.Instance.Get("UI/CraftItem").Replace("{x}", currentRecipe.Amount.ToString()) : Locale.Instance.Get("UI/CraftSingleItem").Replace("{x}", currentRecipe.Amount.ToString());

					BetterList<CraftedItemData> crafted = null;

					// While entries of this recipe are being crafted, the remaining time and
					// progress bar replace the craft button.
					if (GameClient.player.CraftedItemsMap.TryGetValue(currentRecipe.ID, out crafted))
					{
						// Remaining times of all entries are summed; e.g. entries with 30 and 50
						// seconds left give 80.
						float maxTimeLeft = 0f;
						float defaultMultiplier = 1.0f;
						for (int i = 0; i < crafted.size; i++)
						{
							var data = crafted.buffer[i];
							float timeLeft = (data.CraftStartTime + currentRecipe.GetActualCraftTime(data.CraftSpeeMultiplier)) - Time.time;
							maxTimeLeft = maxTimeLeft + timeLeft;
							if (i == 0)
							{
								// Default set up
								defaultMultiplier = data.CraftSpeeMultiplier;
							}
						}
						// Finished entries give negative time, so the total is clamped at 0.
						if (maxTimeLeft < 0) maxTimeLeft = 0;

						CraftTimeLabel.text = Locale.Instance.Get("UI/Craft/TimeLeft") + " " + DayController.RSecondsToString(maxTimeLeft);

						// Progress is remaining time over the craft time at the first entry's
						// speed multiplier, e.g. 80 of 100 seconds gives 0.8.
						CraftProgressBar.SetProgress(maxTimeLeft / currentRecipe.GetActualCraftTime(defaultMultiplier), 0, 1, false);

						CraftTimeLabel.Visible		= true;
						CraftProgressBar.Visible    = true;
						CraftItemButton.Visible 	= false;
					}
					else if (bRecipeUnavailable)
					{
						CraftItemButton.Text = Locale.Instance.Get("UI/CraftUnavailable");
					}
				}
			}
			
			// Checked again because the crafting branch above may have hidden the button.
			if (CraftItemButton.Visible)
			{
				bool bEnoughCraftTimePassed = false;

				Color textColor = Color.white;

				// Check if player meets all the requirements for this recipe

				if (currentRecipe.Type != RecipeData.Types.CONSTRUCTION)
				{
					// The near check runs only when the construction is built; all three flags are
					// kept for onCraftItemButtonClick.
					bPlayerBuiltRequiredConstruction  = GameClient.player.HasPlayerBuiltRequiredConstruction(currentRecipe, false);
					bPlayerIsNearRequiredConstruction = bPlayerBuiltRequiredConstruction && GameClient.player.IsPlayerNearRequiredConstruction(currentRecipe);
					bPlayerHasEnoughIngredients       = GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(craftedItem, currentRecipe, out bEnoughCraftTimePassed);

					// Any failed requirement or an unavailable recipe turns the text red and sets
					// the RED phase; the button stays clickable unless the recipe is unavailable,
					// so a click shows what is missing.
					if (!bPlayerBuiltRequiredConstruction || !bPlayerIsNearRequiredConstruction || !bPlayerHasEnoughIngredients || bRecipeUnavailable)
					{
						bNotEnoughIngredients = true;
						textColor = Color.red;
						CraftItemButton.Phase = (int)CraftItemButtonPhases.RED;
					}
				}

				UILabel label = CraftItemButton.GetLabel(0);
				label.color = textColor;
				CraftItemButton.IsClickable = !bRecipeUnavailable;
			}
		}

		// Background phase 1 marks unmet requirements, 0 otherwise.
		ItemBackground.Phase = bNotEnoughIngredients ? 1 : 0;

		// Premium overrides the states above: the button is always shown with the premium text but
		// cannot be clicked.
		if (currentItem.IsPremium)
		{
			// Premium item!
			ItemTitleLabel.color			= UIColors.Instance.PremiumItemColor;
			CraftItemButton.Phase 			= (int)CraftItemButtonPhases.PREMIUM;
			CraftItemButton.Text 			= Locale.Instance.Get("UI/PremiumItem");
			CraftItemButton.IsClickable 	= false;
			CraftItemButton.Visible         = true;
		} 
		else if (bPickedArtifactMode)
		{
			// In picked-artifact mode the button is reused to install the artifact.
			CraftItemButton.Text            = Locale.Instance.Get("UI/Inventory/InstallArtifact");
			CraftItemButton.Visible         = true;
		}
		
		// This overwrites the red text set above with white or the premium color; the RED phase
		// stays.
		if (CraftItemButton.Visible)
		{
			UILabel label = CraftItemButton.GetLabel(0);
			label.color = currentItem.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;
		}

		UI.LoadDynamicTexture(ItemDynamicTexture, "/Items/" + currentItem.IconName);
		// Broken items get a tint, and artifacts that need activation get the inactive tint
		// instead.
		ItemDynamicTexture.color = currentItem.IsBroken ? UIColors.Instance.BrokenItemColor : Color.white;

		if (currentItem.Type == Item.Types.ARTIFACT)
		{
			// Manage color
			if (currentItem.RequiresActivation)
			{
				ItemDynamicTexture.color = UIColors.Instance.InactiveArtifactColor;
			}
		}
		
		// Shown only for items that are an ingredient of some recipe, outside the game menu and
		// purgatory, with no activations and no activation requirement.
		RecipesEnumerationButton.Visible = UIGameMenu.Instance == null && UIPurgatory.Instance == null && !currentItem.RequiresActivation &&
			!bFinalActivationBonusRecipe && currentItem.ActivationsCount == 0 && RecipesManager.S.IsItemARecipeIngredient(currentItem);

		if (RecipesEnumerationButton.Visible)
		{
			RecipesEnumerationButton.DynamicIconSubFolder = "HUD";
			RecipesEnumerationButton.DynamicIcon          = "recipesIcon";
			RecipesEnumerationButton.onClickAction        = onRecipesEnumerationButtonClick;
		}

		// Update restores CurrentItemRecipe briefly around each refresh, so characteristic code
		// can still see the recipe.
		CurrentItem 	 = null;
		CurrentItemRecipe= null;
		IsRecipeUnavailable = false;
		ForceRecipe      = false;
		PickedArtifactMode = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Releases the icon texture loaded in Awake.
		UITexturesManager.Unload(ItemDynamicTexture);

		CurrentItemRecipe = null;
	}

	private void Start()
	{
		// Relies on Awake having set the craft button state; the checks before IsBonusRecipe keep
		// the picked-artifact and premium cases from reaching the recipe.
		FavouritesButton.Visible = 	!bPickedArtifactMode && CraftItemButton.Visible && CraftItemButton.IsClickable && !bRecipeUnavailable && !currentItemRecipe.IsBonusRecipe;

		if (FavouritesButton.Visible) {
			FavouritesButton.IsChecked = GameClient.player.PlayerData.IsRecipeBeingFavourite(currentItemRecipe.ID);
		}

		bool bIsChineseTabletResolution = false;
		// Non-phone resolutions use font size 22 on the craft button label.
		if(!Useful.IsPhoneResolution(out bIsChineseTabletResolution))
		{
			UILabel label = CraftItemButton.GetLabel(0);
			label.fontSize = 22;
		}


// Characteristics are placed on the left and right sides of horizontal line.
// Because of that each item consists of two labels: one is left-aligned and 
// the other is right-aligned.
// Prefab of such item has four sub-labels.
//
// -----------------------------------------
// |                       |               |
// |                       |     Value     |
// -----------------------------------------
// |           Name        |   Old value   |
// -----------------------------------------

		const int nMAX_ITEMS = 8;

		// A fixed eight rows are created; characteristics past the eighth are not shown and unused
		// rows stay blank.
		for (int i = 0; i < nMAX_ITEMS; ++i)
		{
			UICharacteristic UIChar = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);

			UIChar.OldValueLabel.text = string.Empty;
			UIChar.ArrowIcon.Visible  = false;

			// The first row's value x is kept as the default centered position.
			if (i == 0)
				xDefaultCharacteristicPos = UIChar.ValueLabel.cachedTransform.localPosition.x;

			characteristicsList.Add(UIChar);
		}

		CharacteristicsGroup.Reposition(true);
		refreshCharacteristics();
	}

	private int fillRequiredIngredients()
	{
		// Ingredients are listed only with a shop window open or a forced recipe; returning 0
		// keeps the window from growing.
		if (ShopWindow.Instance == null && !bForceRecipe)
			return 0;

		int fillLength = 0;

		// NGUI color markup: this prefix turns text red and "[-]" closes it.
		string red = "[" + NGUIText.EncodeColor(Color.red) + "]";

		Dictionary<int, int> requiredIngredientsMap = null;

		if (currentItemRecipe != null)
			requiredIngredientsMap = currentItemRecipe.RequiredIngredientsMap;

		if (requiredIngredientsMap != null)
		{
			var currentRecipe = currentItemRecipe;

			// Non-construction recipes get one leading row for the construction of their workbench
			// type, taken from the first construction recipe the player can access whose item type
			// matches; on a secondary map the metal workbench is accepted without the access
			// check.
			if (currentRecipe != null && currentRecipe.Type != RecipeData.Types.CONSTRUCTION && currentRecipe.Type != RecipeData.Types.INVALID)
			{
				// Add a construction used for this recipe

				string title = UI.GetConstructionTitle(currentRecipe.Type);

				BetterList<RecipeData> constructions = null;

				if (RecipesManager.S.TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out constructions))
				{
					Item.Types type = RecipeData.ConvertTypeToItemType(currentRecipe.Type);

					for (int i = 0; i < constructions.size; ++i)
					{
						var RecipeData = constructions.buffer[i];

						if ((Useful.GetCurrentMapType() == MapTypes.SECONDARY && currentRecipe.Type == RecipeData.Types.METAL_WORKBENCH) || GameClient.player.CanPlayerAccessRecipe(RecipeData))
						{
							Item item = ShopsManager.S.GetAnyShopItem(RecipeData.ResultingItemID);

							if (item.Type == type)
							{
								addRequiredIngredient(item.IconName, title);
								fillLength++;
								// Stops after the first match, so at most one construction row is
								// added.
								break;
							}
						}
					}
				}
			}

			foreach (var temp in requiredIngredientsMap)
			{
				Item ingredientItem = ShopsManager.S.GetAnyShopItem(temp.Key);

				if (ingredientItem == null)
					ingredientItem = ArtifactsDescriptions.S.GetItemByID(temp.Key);

				if (ingredientItem != null)
				{
					string description = string.Empty;

					// Compares the total amount the player has with the required count, which
					// decides the red markup.
					bool bEnough = GameClient.player.Inventory.GetTotalAmount(temp.Key, true) >= temp.Value;

					if (!bEnough)
						description += red;

					// The first letter is lowercased and " x N" appended, e.g. "Iron" needing 3
					// gives "iron x 3"; an empty title stays empty.
					description += ingredientItem.Title.Length > 0 ? ingredientItem.Title.Substring(0, 1).ToLower() + ingredientItem.Title.Substring(1, ingredientItem.Title.Length - 1) + " x " + temp.Value : ingredientItem.Title;

					if (!bEnough)
						description += "[-]";

					addRequiredIngredient(ingredientItem.IconName, description);
					fillLength++;
				}
			}
		}

		RequiredIngredientsGroup.Reposition(true);
		return fillLength;
	}
	
	/// <summary>
	/// Creates one row under the group, loads its icon and sets its text; the caller counts the
	/// rows.
	/// </summary>
	private void addRequiredIngredient(string iconName, string description)
	{
		UIIngredientInfo uiComponent = UI.AddUIObject<UIIngredientInfo>(RequiredIngredientsGroup.CachedGameObject, IngredientInfoPrefab);

		UI.LoadDynamicTexture(uiComponent.DynamicTexture, "/Items/" + iconName);
		
		uiComponent.PostfixLabel.text = description;
	}

	/// <summary>
	/// Refills the item's characteristics and writes them into the rows; rows past the data get
	/// empty texts, and only rows with a value get their pivot and x changed.
	/// </summary>
	private void refreshCharacteristics()
	{
		itemCharacteristicsList.Clear();
		currentItem.GetCharacteristics(ref itemCharacteristicsList);

		for (int i = 0; i < characteristicsList.size; ++i)
		{
			UICharacteristic UIChar = characteristicsList.buffer[i];

			bool bItemExist = i < itemCharacteristicsList.size;

			UIChar.NameLabel.text  = bItemExist ? itemCharacteristicsList[i].Title : string.Empty;
			UIChar.ValueLabel.text = bItemExist ? itemCharacteristicsList[i].Value : string.Empty;

			if (UIChar.ValueLabel.text.Length > 0)
			{
				bool bWideValue = bItemExist && itemCharacteristicsList[i].IsWideValue;

				// Wide values are right-pivoted at xRightAlignedCharacteristicPos, others centered
				// at the default x.
				UIChar.ValueLabel.pivot = bWideValue ? UIWidget.Pivot.Right : UIWidget.Pivot.Center;
				UI.RepositionX(UIChar.ValueLabel, bWideValue ? xRightAlignedCharacteristicPos : xDefaultCharacteristicPos, true);
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// Runs at most once per second of real time, and only expiring or VIP items are refreshed.
		if(currentItem != null && Time.realtimeSinceStartup >= refreshTime)
		{
			if(currentItem.Expires ||  currentItem.Type == Item.Types.VIP )
			{
				CurrentItemRecipe = currentItemRecipe;
				refreshCharacteristics();
				CurrentItemRecipe = null;
			}
			refreshTime = Time.realtimeSinceStartup + 1.0f;
		}
	}

	protected override void onScreenResize()
	{
		// Same full-screen resize as in Awake.
		Hilight.width  = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

// -------------------------------------------
// Events reactions

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCraftItemButtonClick(UICustomButton button)
	{
		// In picked-artifact mode the button installs the artifact and closes the window.
		if (bPickedArtifactMode)
		{
			GameClient.player.AutoEquipArtifact(currentItem.ID, false);
			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			RecipeData recipe = currentItemRecipe;
			Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

			if (item == null)
				item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);

			// Constructions skip the requirement check; for other recipes the flags from Awake
			// decide whether to show what is missing and keep the window open.
			if (recipe.Type != RecipeData.Types.CONSTRUCTION)
			{

				if (!bPlayerBuiltRequiredConstruction || !bPlayerIsNearRequiredConstruction || !bPlayerHasEnoughIngredients)
				{
                    var requiredMap = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
                    UI.ShowNotEnoughIngredientsMessageBox(requiredMap, recipe != null ? recipe.ResultingItemID : -1, recipe);
					return;
				}
			}

			// A last check before crafting; a failure only logs an error.
			if (!GameClient.player.CanRecipeBeCrafted(recipe))
			{
				Debug.LogError("Internal error - craft is not possible!");
				return;
			}

			if (HUD.Instance != null)
			{
				HUD.Instance.OnAllWindowsClosure();
			}

			// Crafting waits until the close animations of all windows end; recipe and item are
			// captured by the delegate.
			UIWindowsManager.OnAnimationsEnd = delegate()
			{
				craftItem(recipe, item);
			};

			UIWindowsManager.CloseAllWindows(AnimationTypes.FADE_AND_SCALE, true);
		}
	}

	private void onFavouritesButtonCheck(UICheckButton button)
	{
		if (currentItemRecipe != null)
		{
			GameClient.player.PlayerData.ChangeRecipeState(currentItemRecipe.ID, button.IsChecked);

			if (ShopWindow.Instance != null)
			{
				ShopWindow.Instance.RefreshList();
			}
		}
	}

	private void onRecipesEnumerationButtonClick(UICustomButton button)
	{
		if (HUD.Instance.StoreButton.IsChecked && ShopWindow.Instance != null)
		{
			ShopWindow.Instance.ForceClosure();
		}

		ShopWindow.SpecialModeIngredient = currentItem;

		HUD.Instance.StoreButton.IsChecked = true;
	}

// -------------------------------------------
// General

	private void craftItem(RecipeData recipe, Item item)
	{
		// Non-construction recipes go through BuyItem with the item's shop data, while
		// constructions place a construction placeholder.
		GameClient.player.PlayerData.MarkRecipeAsViewed(recipe.ID);

		bool bIsBookUnlocking = recipe.Type != RecipeData.Types.CONSTRUCTION;

		bool bCouldBuyItem = false;

		if (bIsBookUnlocking)
		{
			int shopDataID = ShopsManager.S.GetItemShopDataID(item.ID);

			ShopData shopData = ShopsManager.S.GetShopData(shopDataID);

			GameClient.player.BuyItem(shopData, item, recipe, 1, ref bCouldBuyItem, false);

			// Show message about used ingredients
			if (!bCouldBuyItem && HUD.Instance != null)
			{
				HUD.Instance.ShowUsedIngredientsMessages(recipe);
			}
		}
		else
		{
			GameClient.player.BuildConstructionPlaceholder(item, recipe, true);
		}
		// Bonus recipes are forgotten after one craft.
		if(recipe != null && recipe.IsBonusRecipe)
		{
			GameClient.player.PlayerData.ForgetRecipe(recipe.ID);
		}
		if (HUD.Instance != null)
		{
			// Shows the craft shortcut; blocking recipes also start crafting in the HUD.
			HUD.Instance.ShowCraftShortcutButton(recipe, item, 0f, false);

			if (recipe.IsBlockingCraft)
			{
				// Alloy's time-dependant slabs, charging procedures etc.
				HUD.Instance.StartCrafting(recipe);
			}
		}
	}

// -------------------------------------------
// Overriden parent's functions

	public override void Close(UIWindow.AnimationTypes animationType)
	{
		// onClosed is handed over once and cleared, so a second Close schedules nothing.
		if (onClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = onClosed;
			onClosed = null;
		}

		CurrentItemRecipe = null;

		base.Close(animationType);
	}

// -------------------------------------------
// Nested members

	enum CraftItemButtonPhases
	{
		/// <summary>
		/// Values written to CraftItemButton.Phase.
		/// </summary>
		DEFAULT			= 0,
		RED             = 1,
		PREMIUM			= 2
	}
}
