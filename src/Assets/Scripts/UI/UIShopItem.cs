/*
 * A shop list entry that shows one of three kinds of content: an item (optionally made by a
 * crafting recipe), a blueprint, or an in-app purchase container. Assigning CurrentItem,
 * CurrentBlueprint or CurrentIAPContainer rebuilds the icon texture, the labels, the action button
 * and up to three ingredient slots, and clears the other two kinds' state. For a recipe, Recipe
 * must be set before CurrentItem, because that setter compares against Recipe and reads it. The
 * Visible property later re-applies visibility from the flags those setters left behind. Clicks,
 * the action button and the favourites toggle go to Owner, the player data and the info windows.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopItem : UIControl
{
	/// <summary>
	/// ActionButton.Phase values chosen by the setters. In CurrentItem's regular purchase case, the
	/// phase is instead the price currency type cast to int.
	/// </summary>
	private const int BankModeActionButtonPhase = 2;
	private const int ImpossibleCraftActionButtonPhase = 3;
	
	/// <summary>
	/// ActionButton.Phase values for IAP containers. CurrentIAPContainer picks one phase per
	/// currency, depending on whether the player's balance covers the cost.
	/// </summary>
	private const int IAPDefaultActionButtonPhase = 4;			
	private const int IAPSkillPointsCanAffordPhase = 5;
	private const int IAPSkillPointsCanNotAffordPhase = 6;
	private const int IAPGoldTokensCanAffordPhase = 7;
	private const int IAPGoldTokensCanNotAffordPhase = 8;
	private const int IAPCrystalsCanAffordPhase = 9;
	private const int IAPCrystalsCanNotAffordPhase = 10;

	/// <summary>
	/// ActualDepth given to ingredient slots. The second value is used while the entry is marked
	/// unavailable.
	/// </summary>
	private const int DefaultCollectibleDepth = 4;
	private const int UnavailableStateCollectibleDepth = 6;
	
	/// <summary>
	/// Values written to Background.Phase. In CurrentItem, UNAVAILABLE overrides DEFAULT and
	/// SPECIAL whenever the item or the recipe is unavailable.
	/// </summary>
	public enum BackgroundPhases
	{
		DEFAULT = 0,
		SPECIAL,
		UNAVAILABLE,
		BLUEPRINT
	}
	
	public Transform AnimationStartPoint;
	public UIControlsGroup CollectiblesGroup;
	public UICustomProgressBar CraftProgressBar = null;
	public UISprite Background;
	public UISprite Overlay;
	public UILabel OverlayLabel;
	public UISprite UnavailableStateOverlay;
	public UITexture DynamicTexture;
	
	public UILabel AmountLabel;
	public UILabel InfoLabel;
	public UILabel TitleLabel;
	public UILabel SubTitleLabel;
	public UILabel RequiredLevelLabel;
	public UILabel WeightLabel;
	public UILabel CraftTimeLabel;
	public UILabel SpecialAmountLabel;	
	
	public UICustomButton ActionButton;
	public UICheckButton FavouritesButton;				
	public GameObject CollectiblePrefab;
	
	//for internal use
	[System.NonSerialized][HideInInspector]
	public ShopData Shop;				
	/// <summary>
	/// Read by the CurrentItem setter. If Recipe changes, the entry is rebuilt even when the same
	/// item is assigned again.
	/// </summary>
	[System.NonSerialized][HideInInspector]
	public RecipeData Recipe;				
	/// <summary>
	/// Used by CurrentIAPContainer to detect an already owned lifetime good and to format the
	/// real-money price. It is also passed through on purchase.
	/// </summary>
	[System.NonSerialized][HideInInspector]
	public Soomla.Store.VirtualGood IAPProductData;
	/// <summary>
	/// Makes the next call to any of the three content setters rebuild the entry even if the value
	/// is unchanged. That setter then resets it to false.
	/// </summary>
	[System.NonSerialized][HideInInspector]
	public bool ForcedUpdate = false;


	/// <summary>
	/// Holds the three ingredient slots created in Awake. The setters fill them in order and hide
	/// the rest, so requirements beyond the third are not shown.
	/// </summary>
	private BetterList<UICollectible> collectiblesList = new BetterList<UICollectible>();	
	
	private Item currentItem;
	private RecipeData currentRecipe;
	private BlueprintData currentBlueprint;
	private IAPContainer currentIAPContainer;
	/// <summary>
	/// Non-null while the player has crafts in progress for this recipe. In that state the action
	/// button is replaced by the progress bar and the time label.
	/// </summary>
	private BetterList<CraftedItemData> craftedItemsList = null;
	/// <summary>
	/// The action button label's local X position, captured in Awake before any setter moves the
	/// label.
	/// </summary>
	private float defaultActionButtonTextLabelXPos;
	/// <summary>
	/// Number of leading slots the Visible setter shows. It counts only slots whose ingredient
	/// counts are displayed.
	/// </summary>
	private int visibleCollectibles;
	/// <summary>
	/// Set by the setters and read by Visible, so the unavailable overlay survives hiding and
	/// showing the entry.
	/// </summary>
	private bool bItemIsUnavailable;
	private bool bVirtualBook;	
	private bool bRecipeIsUnavailable;
	
	[HideInInspector]
	public IShopOwner Owner;
		
	/// <summary>
	/// Acts only when the value actually changes. Every child's visibility is recomputed from the
	/// state the last content setter left. RequiredLevelLabel always stays hidden.
	/// </summary>
	public override bool Visible 
	{
		get
		{
			return bVisible;
		}
		
		set
		{
			if (bVisible != value) 
			{
				bVisible = value;
				
				Background.Visible = bVisible;
				UnavailableStateOverlay.Visible = bVisible && bItemIsUnavailable;
				DynamicTexture.Visible = bVisible;
				// Despite the variable's name, this is true while the recipe is still new, and the
				// "new" overlay is shown in that case.
				bool bRecipeAlreadyViewed = Recipe != null ? GameClient.player.PlayerData.IsRecipeNew(Recipe.ID) : false;				
				Overlay.Visible = bVisible && bRecipeAlreadyViewed;
				OverlayLabel.Visible = bVisible && bRecipeAlreadyViewed;				

				AmountLabel.Visible = bVisible;				
				InfoLabel.Visible = bVisible && currentIAPContainer == null;				
				TitleLabel.Visible = bVisible;
				SubTitleLabel.Visible = bVisible && !bVirtualBook;
				RequiredLevelLabel.Visible = false;
				WeightLabel.Visible = bVisible;
				SpecialAmountLabel.Visible = bVisible && currentIAPContainer != null;				
				ActionButton.Visible = bVisible && craftedItemsList == null;
				FavouritesButton.Visible = bVisible && !bRecipeIsUnavailable && (Recipe == null || !Recipe.IsBonusRecipe) && currentIAPContainer == null && currentBlueprint == null;
				CraftProgressBar.Visible = bVisible && craftedItemsList != null;
				CraftTimeLabel.Visible = bVisible && craftedItemsList != null;
				
				// The collider is turned off while hidden, so a hidden entry gets no clicks or
				// hover.
				BoxCollider2D localCollider = BoxCollision;
				localCollider.enabled = bVisible;
				
				for (int i = 0; i < collectiblesList.size; ++i)
				{
					// Only the first visibleCollectibles slots come back when the entry is shown;
					// the others stay hidden.
					collectiblesList[i].Visible = bVisible ? i < visibleCollectibles : false;
				}
								
				onVisibilityChange();
			}
		}
	}
	
	public Item CurrentItem 
	{
		get { return currentItem; }
		set
		{
			// The recipe is compared as well, because the same item can be shown for different
			// recipes.
			if (currentItem != value || currentRecipe != Recipe || ForcedUpdate)
			{
				currentItem = value;
				currentRecipe = Recipe;
				currentBlueprint = null;
				currentIAPContainer = null;
				craftedItemsList = null;
				ForcedUpdate = false;
								
				if (currentItem != null && currentItem.IconName.Length > 0)
				{
					UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentItem.IconName);
				}
				else
				{
					UITexturesManager.Unload(DynamicTexture);
				}
				
				int index = 0;
				visibleCollectibles = 0;
				
				UILabel actionButtonLabel = ActionButton.GetLabel(0);
								
				if (currentItem != null)
				{
					// The recipe's output amount takes precedence over the item's stack size. For
					// example, 5 gives "x5", while 1 leaves the label empty.
					int amount = currentRecipe != null ? currentRecipe.Amount : currentItem.Amount;					
					AmountLabel.text = amount > 1 ? "x" + amount : string.Empty;					
					InfoLabel.text = CurrentItem.Information;		

					bVirtualBook = false;
					// A virtual book shows no amount and no weight, and hides the subtitle. It
					// also gets the research button text outside base mode, and left clicks open
					// no info window.
					if (currentItem.Type == Item.Types.BOOK)
					{
						BookItem book = (BookItem)currentItem;
						if (book.IsVirtual) 
						{
							bVirtualBook = true;
							AmountLabel.text = string.Empty;
						}
					}
					
					SubTitleLabel.Visible = !bVirtualBook;
					if (bVirtualBook)
					{
						WeightLabel.text = string.Empty;
					}
					else if (currentItem.Type == Item.Types.VIP)
					{
						// The player's own copy is used when one exists, so the expiration time
						// shown is the owned one rather than the catalogue one.
						List<Item> items = GameClient.player.Inventory.GetItemsByID(currentItem.ID);						
						VIPItem vip = items != null && items.Count > 0 ? (VIPItem)items[0] : (VIPItem)currentItem;						
						WeightLabel.text = vip.TimeBeforeExpiration;
					}
					else
					{											
						// Weight is divided by 1000 and shown with two decimals and the localized
						// kilogram suffix. For example, 2500 becomes "2.50" followed by the
						// suffix.
						WeightLabel.text = currentItem.Type != Item.Types.SPECIAL && currentItem.Weight > 0?
							((currentItem.Weight/1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg")) : string.Empty;
					}					
										
					string locId = string.Empty;
					
					// The title comes from, in order of preference: a recipe-specific locale key
					// if the locale has it, the item's own title, a lookup by item ID, and finally
					// an empty string.
					if (currentRecipe != null)
					{
						switch (currentRecipe.InteractionType)
						{
						case RecipeData.InteractionTypes.ACTIVATION:
							locId = "UI/ActivationRecipe";
							break;
							
						case RecipeData.InteractionTypes.RECHARGE:
							locId = "UI/RechargeRecipe";
							break;
							
						default:							
							locId = "Recipes/" + ItemIdentifiers.S.GetValue(CurrentItem.ID);
							break;
						}
					}
					
					if (locId.Length > 0 && currentRecipe != null && Locale.Instance.ContainsKey(locId))
					{					
						TitleLabel.text = Locale.Instance.Get(locId);
					}					
					else if (currentItem.Title.Length > 0)
					{
						TitleLabel.text = currentItem.Title;
					}
					else if (currentItem.ID >= 0)
					{
						TitleLabel.text = Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(currentItem.ID));
					}
					else
					{						
						TitleLabel.text = string.Empty;
					}
										
					TitleLabel.color = Color.white;					
										
					// Without a recipe, or for a construction recipe, both the subtitle and the
					// weight are cleared. This overrides the weight text set above.
					if (Recipe != null && Recipe.Type != RecipeData.Types.CONSTRUCTION)
					{
						SubTitleLabel.text = Locale.Instance.Get("UI/Craft/AmountInInventory").Replace("{x}",
							GameClient.player.Inventory.GetTotalAmount(currentItem.ID).ToString());
					}
					else
					{
						SubTitleLabel.text = string.Empty;
						WeightLabel.text = string.Empty;
					}
					
					
					// True when the player already owns the VIP item or has the extension
					// installed. The button then shows the purchased text and is made
					// non-clickable.
					bool bActionButtonIsClekable = false;

					if (CurrentItem.Type == Item.Types.VIP)
					{
						List<Item> items = GameClient.player.Inventory.GetItemsByID(CurrentItem.ID);						
						if (items != null && items.Count > 0) bActionButtonIsClekable = true;						
					}
					else if (CurrentItem.Type == Item.Types.SPECIAL)
					{
						SpecialItem si = (SpecialItem)CurrentItem;
						if (si.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION ||
							si.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION) 
						{
							bActionButtonIsClekable = GameClient.player.PlayerData.IsExtensionInstalled(si.ID);
						}						
					}
					
					Item.CurrencyTypes priceCurrencyType = CurrentItem.CurrencyType;
					// The price comes from the player's operation price, and the out parameter
					// replaces the currency type. The overlay shows the price times the stack
					// size, with special items counted as 1. For example, price 30 with a stack of
					// 5 shows "150".
					long operationPrice = GameClient.player.GetOperationPrice (ServiceOperations.BUY_ITEM, currentItem, out priceCurrencyType);
					int itemsInStackCount = currentItem.Type != Item.Types.SPECIAL ? CurrentItem.Amount : 1;
					
					ActionButton.IsClickable = !bActionButtonIsClekable;
					// In base mode, an item that is not yet owned takes its currency type as the
					// phase. Otherwise the bank phase is used.
					ActionButton.Phase = BaseModeController.Instance != null && !bActionButtonIsClekable ? 
						(int)priceCurrencyType : BankModeActionButtonPhase;
					ActionButton.Text = Locale.Instance.Get(bActionButtonIsClekable ? "UI/Shop/PurchasedItem" : "UI/Shop/PurchaseFor");
					ActionButton.OverlayText = bActionButtonIsClekable ? string.Empty : (operationPrice*itemsInStackCount).ToString();	
					
					// Outside base mode, the entry acts as a crafting entry. The button reads
					// research, build or craft (with the recipe's amount), the price overlay is
					// cleared and the label is re-centred.
					if (BaseModeController.Instance == null)
					{
						if (bVirtualBook)
						{							
							ActionButton.Text = Locale.Instance.Get("UI/Research");	
						}
						else if (Recipe != null && Recipe.Type == RecipeData.Types.CONSTRUCTION)
						{							
							ActionButton.Text = Locale.Instance.Get("UI/Build");							
						}
						else
						{
							ActionButton.Text = Locale.Instance.Get(Recipe.Amount > 1 ? "UI/CraftItem" : "UI/CraftSingleItem")
								.Replace("{x}", Recipe.Amount.ToString());												
						}
						
						ActionButton.OverlayText = string.Empty;						
						UI.RepositionX(actionButtonLabel, 0f);
					}
					
					bool bIsRecipeBonus = Recipe != null && Recipe.IsBonusRecipe;
					Background.Phase = (int)(bIsRecipeBonus ? 
						BackgroundPhases.SPECIAL : BackgroundPhases.DEFAULT);					

					bool hasToDisplayRegularIcon = false;

					// Without a recipe, the player counts as near the construction, so only the
					// collectible check below decides availability.
					bool bRequiredConstructionIsBuidlt = Recipe != null ? 
						GameClient.player.HasPlayerBuiltRequiredConstruction(Recipe, false) : 
						false;

					bool bIsPlayerNearRequiredConstruction = Recipe != null ?
						bRequiredConstructionIsBuidlt && GameClient.player.IsPlayerNearRequiredConstruction(Recipe) : true;
					
					// The collectible check also reports, through hasToDisplayRegularIcon, whether
					// ingredient slots should be hidden instead of showing owned/required counts.
					bItemIsUnavailable = !bIsPlayerNearRequiredConstruction || !GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(currentItem,
						Recipe, out hasToDisplayRegularIcon);

					bRecipeIsUnavailable = false;
					
					// A recipe is unavailable when its construction is not built, or when the
					// player is not near it. This gives the CraftUnavailable text, no favourites
					// button and a non-clickable button later on.
					if (Recipe != null && !bRequiredConstructionIsBuidlt)
					{
						bRecipeIsUnavailable = true;
					}
					else if (Recipe != null && !bIsPlayerNearRequiredConstruction)
					{
						bRecipeIsUnavailable = true;
					}
					
					if (bRecipeIsUnavailable)
					{
						ActionButton.Text = Locale.Instance.Get("UI/CraftUnavailable");
					}
					
					if (bIsRecipeBonus || bRecipeIsUnavailable)
					{
						FavouritesButton.Visible = false;
					}
					else
					{
						FavouritesButton.IsChecked = Recipe != null ? GameClient.player.PlayerData.IsRecipeBeingFavourite(Recipe.ID) : false;
						FavouritesButton.Visible = true;
					}
					
					// Recipes list their ingredients. Plain items use the collectibles required by
					// their shop info.
					Dictionary<int, int> collectiblesMap = Recipe != null ? Recipe.RequiredIngredientsMap : currentItem.ShopInfo.RequiredCollectiblesMap;
					
					foreach (var kvp in collectiblesMap)
					{
						UICollectible collectible = collectiblesList[index];
						
						// The ID is looked up among shop items first, then among artifacts. IDs
						// found in neither are skipped without using up a slot.
						Item i = ShopsManager.S.GetAnyShopItem(kvp.Key);
						
						if (i == null)
						{
							i = ArtifactsDescriptions.S.GetItemByID(kvp.Key);
						}
						
						if (i != null)
						{
							// A clone is modified so that setting Amount does not touch the shared
							// catalogue item.
							i = i.Clone();
							int requiredAmount = kvp.Value;				
							int ownedAmount = 0;
							
							// When slots stay hidden, the owned amount stays 0 and the label stays
							// empty.
							if (!hasToDisplayRegularIcon)
							{
								ownedAmount = GameClient.player.Inventory.GetTotalAmount(kvp.Key);
								i.Amount = ownedAmount;
							}							
							
							UI.LoadDynamicTexture(collectible.DynamicTexture, "/Items/" + i.IconName);
							collectible.CurrentItem = i;
							// For example, owning 2 of 5 required shows "2/5" in the insufficient
							// colour, while owning 5 or more shows white.
							collectible.Label.text = hasToDisplayRegularIcon ? string.Empty : (ownedAmount + "/" + requiredAmount);
							collectible.Label.color = ownedAmount < requiredAmount ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;
							collectible.ActualDepth = !bItemIsUnavailable ? DefaultCollectibleDepth : UnavailableStateCollectibleDepth;
							collectible.Visible = !hasToDisplayRegularIcon;
							
							++index;
							
							if (!hasToDisplayRegularIcon) 
							{
								++visibleCollectibles;
							}
							
							// The loop stops once all three slots are filled.
							if (index >= collectiblesList.size) 
							{
								break;
							}
						}
					}
					
					if (Recipe != null)
					{
						// A recipe without an entry in the crafted map gets a null list, which
						// keeps the purchase button visible.
						if (!GameClient.player.CraftedItemsMap.TryGetValue(Recipe.ID, out craftedItemsList))
						{
							craftedItemsList = null;
						}
						else
						{
							float timeLeft = 0f;
							float repeaionCount = 1f;
							
							for (int i=0; i<craftedItemsList.size; ++i)
							{
								CraftedItemData cid = craftedItemsList[i];								
								// Remaining time is summed over every queued craft. For example, a
								// craft started at 100 with an actual craft time of 60 has 30
								// seconds left at time 130.
								timeLeft += cid.CraftStartTime + Recipe.GetActualCraftTime(cid.CraftSpeeMultiplier) - Time.time;

								// The progress denominator uses the first craft's speed
								// multiplier.
								if (i == 0) repeaionCount = cid.CraftSpeeMultiplier;
							}
							
							// Overdue crafts would make the sum negative, so it is clamped to
							// zero.
							if (timeLeft < 0f) 
							{
								timeLeft = 0f;
							}
							
							CraftTimeLabel.text = Locale.Instance.Get("UI/Craft/TimeLeft") + " " + 
								DayController.RSecondsToString(timeLeft);
							
							// The bar gets the remaining fraction. In the example above, 30 out of
							// 60 gives 0.5, and the value falls toward 0 as crafting finishes.
							CraftProgressBar.SetProgress(timeLeft/Recipe.GetActualCraftTime(repeaionCount));
	
						}
					}				
				}
				else
				{
					bItemIsUnavailable = false;
				}			
				
				RequiredLevelLabel.Visible = false;								
				// Construction recipes never show the unavailable overlay or background from the
				// collectible check.
				if (Recipe != null && Recipe.Type == RecipeData.Types.CONSTRUCTION) bItemIsUnavailable = false;
				
				ActionButton.Visible = craftedItemsList == null;				
				CraftTimeLabel.Visible = craftedItemsList != null;
				CraftProgressBar.Visible = craftedItemsList != null;
				SpecialAmountLabel.Visible = false;
				bool bRecipeAlreadyViewed = Recipe != null ? GameClient.player.PlayerData.IsRecipeNew(Recipe.ID) : false;				
				Overlay.Visible = bRecipeAlreadyViewed;
				OverlayLabel.Visible = bRecipeAlreadyViewed;				
				UnavailableStateOverlay.Visible = bItemIsUnavailable;				
				
				if (bItemIsUnavailable || bRecipeIsUnavailable)
				{
					Background.Phase = (int)BackgroundPhases.UNAVAILABLE;
				}
				
				// The label turns red when the recipe is unavailable, or when a non-construction
				// recipe lacks collectibles or proximity. In both cases the impossible-craft phase
				// replaces the phase chosen earlier.
				bool shouldButtonLabelBeRed = bRecipeIsUnavailable || (bItemIsUnavailable && Recipe != null && Recipe.Type != RecipeData.Types.CONSTRUCTION);
				actionButtonLabel.color = shouldButtonLabelBeRed ? Color.red : Color.white;
				
				ActionButton.IsClickable = !bRecipeIsUnavailable;
				
				if (shouldButtonLabelBeRed) 
				{
					ActionButton.Phase = ImpossibleCraftActionButtonPhase;
				}
				
				// Any slots left over from a previous fill are hidden.
				for (int i = index; i < collectiblesList.size; ++i)
				{
					collectiblesList[i].Visible = false;
				}
			}
		}
	}
	
	public BlueprintData CurrentBlueprint
	{
		get { return currentBlueprint; }
		set
		{
			// Switching to a blueprint clears the item, recipe and IAP state, so later clicks and
			// purchases see only the blueprint.
			if (currentBlueprint != value || ForcedUpdate)
			{
				currentBlueprint = value;
				currentItem = null;
				currentRecipe = null;
				currentIAPContainer = null;
				craftedItemsList = null;
				ForcedUpdate = false;
				
				if (currentBlueprint != null && currentBlueprint.IconName.Length > 0)
				{
					UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentBlueprint.IconName);
				}
				else
				{
					UITexturesManager.Unload(DynamicTexture);
				}
				
				TitleLabel.text = currentBlueprint.Title;
				TitleLabel.color = Color.white;
				AmountLabel.text = string.Empty;
				WeightLabel.text = string.Empty;
								
				// Whether the blueprint can be assembled decides the background, the button phase,
				// whether the button is clickable, a grey label and the unavailable overlay.
				bool isBlueprintAssembled = currentBlueprint.CanBeAssembled();
				
				Background.Phase = isBlueprintAssembled ? (int)BackgroundPhases.BLUEPRINT : (int)BackgroundPhases.UNAVAILABLE;
				ActionButton.IsClickable = isBlueprintAssembled;
				
				ActionButton.Phase = isBlueprintAssembled ? BankModeActionButtonPhase : ImpossibleCraftActionButtonPhase;
				ActionButton.Text = Locale.Instance.Get("UI/BlueprintWindow/Assemble");
				ActionButton.OverlayText = string.Empty;
				
				UILabel label = ActionButton.GetLabel(0);
				label.color = isBlueprintAssembled ? Color.white : Color.grey;
				UI.RepositionX(label, 0f);
				
				int index = 0;
				visibleCollectibles = 0;
				
				// The slots are filled the same way as for items, except that owned/required
				// counts are always shown and every found component counts as visible.
				foreach(var kvp in currentBlueprint.RequiredComponentsMap)
				{
					UICollectible collectible = collectiblesList[index];
						
					Item i = ShopsManager.S.GetAnyShopItem(kvp.Key);
						
					if (i == null)
					{
						i = ArtifactsDescriptions.S.GetItemByID(kvp.Key);
					}
						
					if (i != null)
					{
						i = i.Clone();
						int requiredAmount = kvp.Value;				
						int amount = GameClient.player.Inventory.GetTotalAmount(kvp.Key);							
						i.Amount = amount;
						UI.LoadDynamicTexture(collectible.DynamicTexture, "/Items/" + i.IconName);
						collectible.CurrentItem = i;
						collectible.Label.text = amount + "/" + requiredAmount;
						collectible.Label.color = amount < requiredAmount ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;
						collectible.ActualDepth = isBlueprintAssembled ? DefaultCollectibleDepth : UnavailableStateCollectibleDepth;
						collectible.Visible = true;
						
						++index;
						++visibleCollectibles;
						
						if (index >= collectiblesList.size) 
						{
							break;
						}
					}
				}
				
				for (int i = index; i < collectiblesList.size; ++i)
				{
					collectiblesList[i].Visible = false;
				}
				
				FavouritesButton.Visible = false;
				InfoLabel.Visible = false;
				RequiredLevelLabel.Visible = false;
				SubTitleLabel.Visible = false;
				CraftTimeLabel.Visible = false;
				CraftProgressBar.Visible = false;
				Overlay.Visible = false;
				OverlayLabel.Visible = false;
				SpecialAmountLabel.Visible = false;
				UnavailableStateOverlay.Visible = !isBlueprintAssembled;
				// Stored so that the Visible setter keeps the unavailable overlay for this
				// blueprint.
				bItemIsUnavailable = !isBlueprintAssembled;
			}
		}
	}
	
	public IAPContainer CurrentIAPContainer
	{
		get { return currentIAPContainer; }
		set
		{
			// Switching to an IAP container clears item, recipe and blueprint state. IAP entries
			// never count as unavailable.
			if (currentIAPContainer != value || ForcedUpdate)
			{
				currentIAPContainer = value;
				currentItem = null;
				currentRecipe = null;
				currentBlueprint = null;
				craftedItemsList = null;
				ForcedUpdate = false;
				bItemIsUnavailable = false;
				
				if (currentIAPContainer != null && currentIAPContainer.IconName.Length > 0)
				{
					UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentIAPContainer.IconName);
				}
				else
				{
					UITexturesManager.Unload(DynamicTexture);
				}
				
				if (currentIAPContainer != null)
				{	
					Item item = null;
					
					if (currentIAPContainer.Type == IAPContainer.EntityTypes.ITEM)
					{
						item = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);						
						if (item == null) item = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);
					}
					
					// A special item shows the container amount in SpecialAmountLabel and nothing
					// in AmountLabel. Anything else shows the amount in AmountLabel only when it
					// is above 1.
					SpecialAmountLabel.text = item != null && item.Type == Item.Types.SPECIAL ? 
						"x" + currentIAPContainer.Amount : string.Empty;
					
					SpecialAmountLabel.Visible = true;
					
					AmountLabel.text = item == null || item.Type != Item.Types.SPECIAL ?
						(currentIAPContainer.Amount > 1 ? "x" + currentIAPContainer.Amount : string.Empty) : string.Empty;
					
					bVirtualBook = false;
					SubTitleLabel.Visible = !bVirtualBook;					
					WeightLabel.text = string.Empty;
					
					int totalWeight = currentIAPContainer.TotalWeight;
					
					WeightLabel.text = totalWeight > 0 ?
						(totalWeight/1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg") : string.Empty;					
					
					TitleLabel.text = item != null && item.Type == Item.Types.SPECIAL ? item.Title : currentIAPContainer.Title;					
					TitleLabel.color = UIColors.Instance.PremiumItemColor;					
					SubTitleLabel.text = string.Empty;
					
					UILabel priceLabel = ActionButton.GetLabel(0);
					UILabel realMoneyCostLabel = ActionButton.GetLabel(2);
					UISprite goldTokenIcon = ActionButton.GetSprite(1);
					
					priceLabel.color = Color.white;
					
					bool bItemIsRealMoneyContainer = currentIAPContainer.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY;
					// A real-money container counts as acquired only when the product is a
					// lifetime good with a positive balance. Real-money containers are always
					// treated as affordable.
					bool bItemIsLifetimeType = bItemIsRealMoneyContainer && IAPProductData is Soomla.Store.LifetimeVG;					
					bool bItemIsAcquired = bItemIsRealMoneyContainer && bItemIsLifetimeType && IAPProductData.GetBalance() > 0;
					bool bCanAfford = bItemIsRealMoneyContainer;
					int actionButtonPhase = IAPDefaultActionButtonPhase;
					
					// Virtual currencies are compared with the global balance. For example, 40
					// crystals against a cost of 50 selects the crystals cannot-afford phase.
					switch (currentIAPContainer.CurrencyType)
					{
					case IAPContainer.CurrencyTypes.CRYSTALS:
						bCanAfford = GlobalPlayerData.S.Crystals >= currentIAPContainer.CostInVirtualCurrency;
						actionButtonPhase = bCanAfford ? IAPCrystalsCanAffordPhase : IAPCrystalsCanNotAffordPhase;
						break;
						
					case IAPContainer.CurrencyTypes.GOLD_TOKENS:
						bCanAfford = GlobalPlayerData.S.GoldTokens >= currentIAPContainer.CostInVirtualCurrency;							
						actionButtonPhase = bCanAfford ? IAPGoldTokensCanAffordPhase : IAPGoldTokensCanNotAffordPhase;
						break;
						
					case IAPContainer.CurrencyTypes.REAL_MONEY:						
						actionButtonPhase = bCanAfford ? IAPDefaultActionButtonPhase : ImpossibleCraftActionButtonPhase;
						break;
						
					case IAPContainer.CurrencyTypes.SKILL_POINTS:
						bCanAfford = GlobalPlayerData.S.SkillPoints >= currentIAPContainer.CostInVirtualCurrency;							
						actionButtonPhase = bCanAfford ? IAPSkillPointsCanAffordPhase : IAPSkillPointsCanNotAffordPhase;
						break;
					}
					
					string buttonText = Locale.Instance.Get("UI/Shop/PurchaseFor");
					string overlayText = string.Empty;
					
					// A real-money price is appended as the product's formatted price and
					// currency, with the label centred. An acquired lifetime good shows the
					// purchased text instead.
					if (currentIAPContainer.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY)
					{
						UI.RepositionX(priceLabel, 0f);
						
						if (bItemIsAcquired)
						{
							buttonText = Locale.Instance.Get("UI/Shop/PurchasedItem");
						}
						else
						{
							buttonText += " " + Useful.GetVirtualGoodPriceAndCurrency(currentIAPContainer, IAPProductData);	
						}												
					}
					else
					{
						UI.RepositionX(priceLabel, defaultActionButtonTextLabelXPos);
						buttonText += " " + currentIAPContainer.CostInVirtualCurrency.ToString();
					}
													
					ActionButton.Text = buttonText;					
					ActionButton.OverlayText = string.Empty;
					 
					// For virtual currencies, the price label is shifted left by half of the icon
					// width plus spacing, and the currency icon is placed just right of the
					// printed text. For example, a 20 px icon puts the label at -13 and the icon
					// at -7 + (20 + text width)/2.
					if (currentIAPContainer.CurrencyType != IAPContainer.CurrencyTypes.REAL_MONEY)
					{
						float spacing = 6f;
						
						UI.RepositionX(priceLabel, -(goldTokenIcon.width + spacing)*0.5f);
						UI.RepositionX(goldTokenIcon, priceLabel.cachedTransform.localPosition.x + spacing + (goldTokenIcon.width + priceLabel.printedSize.x)*0.5f);
					}
					
					ActionButton.IsClickable = !bItemIsAcquired;
					ActionButton.Phase = actionButtonPhase;
					// The container that ShopWindow was asked to show gets the special background.
					Background.Phase = ShopWindow.RequestedIAPContainer == currentIAPContainer ? (int)BackgroundPhases.SPECIAL : (int)BackgroundPhases.DEFAULT;
					
					FavouritesButton.Visible = false;
				}
				
				RequiredLevelLabel.Visible = false;
				ActionButton.Visible = true;
				CraftTimeLabel.Visible = false;
				CraftProgressBar.Visible = false;
				Overlay.Visible = false;
				OverlayLabel.Visible = false;
				UnavailableStateOverlay.Visible = false;
				// IAP entries show no ingredient slots, so Visible keeps all slots hidden.
				visibleCollectibles = 0;
				
				InfoLabel.Visible = false;
				
				for (int i = 0; i < collectiblesList.size; ++i)
				{
					collectiblesList[i].Visible = false;
				}
			}
		}
	}	
	
	/// <summary>
	/// Everything the setters rely on is prepared here: the label's default position, three
	/// ingredient slots, and the button handlers.
	/// </summary>
	protected override void Awake()
	{					
		base.Awake();
		
		UILabel actionButtonLabel = ActionButton.GetLabel(0);
		defaultActionButtonTextLabelXPos = actionButtonLabel.cachedTransform.localPosition.x;
		
		// The purchase passes all current contents to Owner. Because the setters clear the other
		// kinds, only the active kind is non-null, apart from Recipe and Shop.
		ActionButton.onClickAction = (UICustomButton button) => 
		{
			markRecipeAsViewed();
			Owner.PurchaseItem(Shop, CurrentItem, Recipe, currentBlueprint, currentIAPContainer, IAPProductData);
		};
		
		FavouritesButton.onCheckAction = onFavouritesButtonCheck;
		
		// Exactly three slots are created. This fixes the maximum number of requirements an entry
		// can display.
		for (int i=0; i<3; ++i)
        {
			UICollectible c = UI.AddUIObject<UICollectible>(CollectiblesGroup.CachedGameObject, CollectiblePrefab);
			
			c.OnClick = () =>
			{
				markRecipeAsViewed();
			};
			
			collectiblesList.Add(c);			
		}
		
		CollectiblesGroup.Reposition();
		
		for (int i=0; i<collectiblesList.size; ++i) 
		{
			collectiblesList[i].Visible = false;
		}
	}
	
	void Start()
	{
		bool isPhone = false;
		
		// Outside phone resolution, the price label gets a larger fixed font size.
		if (!Useful.IsPhoneResolution (out isPhone)) {
			
			var priceLabel = ActionButton.GetLabel(0);
			priceLabel.fontSize = 22;
		}
		
		OverlayLabel.text = Locale.Instance.Get("UI/Inventory/NewItem");
	}
	
	void Update()
	{
		// Hovering the entry is enough to clear the "new" mark.
		if (CachedGameObject == UICamera.hoveredObject)
			markRecipeAsViewed ();
	}
	
	void markRecipeAsViewed()
	{
		// This does nothing unless the recipe is still new. Otherwise it hides the overlay
		// immediately and records the recipe as viewed.
		if (Recipe != null && GameClient.player.PlayerData.IsRecipeNew (Recipe.ID)) {

			Overlay.Visible = false;
			OverlayLabel.Visible = false;
			GameClient.player.PlayerData.MarkRecipeAsViewed(Recipe.ID);			
		}
	}
	
	public override void onClick()
	{
		// A left click opens information for whichever kind is active. For an artifact blueprint,
		// the item made by the blueprint's recipe is shown.
		if (UICamera.currentKey == KeyCode.Mouse0)
		{
			markRecipeAsViewed();
			
			if (currentItem != null && !bVirtualBook)
			{
				ItemInfoWindow.CurrentItemRecipe = Recipe;
				ItemInfoWindow.IsRecipeUnavailable = bRecipeIsUnavailable;
				UI.ShowItemInformationWindow (currentItem);
			}
			else if (currentBlueprint != null && currentBlueprint.EntityType == BlueprintData.EntityTypes.ARTIFACT)
			{
				RecipeData recipe = RecipesManager.S[currentBlueprint.EntityID];
				Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
				ItemInfoWindow.CurrentItemRecipe = null;
				UI.ShowItemInformationWindow (item);
			}
			else if (currentIAPContainer != null && !bVirtualBook)
			{
				switch (currentIAPContainer.Type)
				{
				case IAPContainer.EntityTypes.ITEM:
					
					Item item = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);						
					if (item == null) item = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);		
					
					if (item != null)
					{
						// Openable quest items open the magic box window. Its purchase callback
						// captures the current container and product.
						if (item.Type == Item.Types.OPENABLE_QUEST_ITEM)
						{	
							MagicBoxWindow.CurrentItem = item;
							MagicBoxWindow.Container = currentIAPContainer;
							MagicBoxWindow.ProductData = IAPProductData;
							MagicBoxWindow.PurchaseCallback = () => 
							{
								onProcessMagicBoxPurchase(currentIAPContainer, IAPProductData);
							};
							UIWindowsManager.OpenWindow<MagicBoxWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);	
						}
						else
						{
							UI.ShowItemInformationWindow(item);
						}
					}
					break;
					
				case IAPContainer.EntityTypes.SET:									
					SetInfoWindow.Show(null, currentIAPContainer);
					break;
				}								
			}							
		}
		else		
		{			
			// A right click on an ingredient item opens the store filtered by that ingredient.
			// This applies only to items that need no activation and have zero activations, and
			// for IAP containers the contained item is checked. An already open store is
			// force-closed before the ingredient is set and StoreButton is checked.
			if (UICamera.currentKey == KeyCode.Mouse1)
			{
				Item itemToCheck = null;
			
				if (!bVirtualBook)
				{
					itemToCheck = currentItem;
				
					if (currentIAPContainer != null && currentIAPContainer.Type == IAPContainer.EntityTypes.ITEM)
					{
						itemToCheck = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);
						if (itemToCheck == null) itemToCheck = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);
					}
				}
				
				if (itemToCheck != null && !itemToCheck.RequiresActivation && itemToCheck.ActivationsCount == 0
					&& RecipesManager.S.IsItemARecipeIngredient(itemToCheck))
				{
					if (HUD.Instance.StoreButton.IsChecked && ShopWindow.Instance != null)
					{
						ShopWindow.Instance.ForceClosure();
					}					
					
					ShopWindow.SpecialModeIngredient = itemToCheck;
					HUD.Instance.StoreButton.IsChecked = true;
				}
			}
		}
	}
	
	/// <summary>
	/// When the shop window exists, the purchase goes through Owner with this entry's fields rather
	/// than the parameters. Otherwise the container is bought directly through UI.
	/// </summary>
	private void onProcessMagicBoxPurchase(IAPContainer container, Soomla.Store.VirtualGood productData)
	{
		if (ShopWindow.Instance != null)
		{
			Owner.PurchaseItem(Shop, CurrentItem, Recipe, currentBlueprint, currentIAPContainer, IAPProductData);
		}
		else
		{
			UI.ProcessIAPPurchase(container, productData);				
		}
	}
	
	/// <summary>
	/// Opens the item information window for item entries, in the same way as a left click.
	/// </summary>
	private void onInfoButtonClick(UICustomButton button)
	{
		if (currentItem != null)
		{
			markRecipeAsViewed();
			ItemInfoWindow.CurrentItemRecipe = Recipe;
			ItemInfoWindow.IsRecipeUnavailable = bRecipeIsUnavailable;
			UI.ShowItemInformationWindow(currentItem);
		}
	}
	
	/// <summary>
	/// Stores the favourite state of the recipe. The shop list is refreshed when it is filtered by
	/// favourites.
	/// </summary>
	private void onFavouritesButtonCheck(UICheckButton button)
	{
		if (Recipe != null)
		{
			markRecipeAsViewed();
			GameClient.player.PlayerData.ChangeRecipeState(Recipe.ID, button.IsChecked);
			
			if (ShopWindow.Instance.Filter == ShopWindow.Filters.FAVOURITES)
			{
				ShopWindow.Instance.RefreshList();
			}
		}
	}
	
	/// <summary>
	/// Releases the entry's dynamic texture together with the object.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}
