/*
 * Runs the interaction window for the construction type in the static ConstructionType. Its left
 * part is a craft list: build and cancel buttons for a construction placeholder, exchange
 * shortcuts for a puddle, or the compatible recipes. Its right part is a fuel list: either
 * placeholder ingredients with added and required counts, or campfire fuel gathered from the
 * inventory. Awake reads ConstructionType to choose the recipe types and the layout, and Start
 * fills both lists. Click handlers act on the player and then refill the lists with their
 * scrolling kept. Work that must wait for the closing animation is stored in the static OnClosed
 * and handed over by Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractionWindow : UIWindow
{
	/// <summary>
	/// Set at the end of Awake and cleared in OnDestroy, so it is null whenever no window exists.
	/// </summary>
	public static InteractionWindow Instance { get; private set; }

	public UISprite Header;
	public UILabel HeaderLabel;
	public UISprite TopBackground;
	public UISprite BottomBackground;
	public UILabel CraftHeaderLabel;
	public UILabel FuelHeaderLabel;
	public UILabel NoCraftShortcutsLabel;
	public UILabel NoFuelShortcutsLabel;
	public UIListView CraftListView;
	public UIListView FuelListView;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public Transform Contents;
	/// <summary>
	/// In the shrinked layout Contents moves down by half of this and ActionButton moves up by all
	/// of it; with 100, Contents drops 50 units and the button rises 100.
	/// </summary>
	public float ShrinkedModeYDelta;
	/// <summary>
	/// Added to TopBackground height in the shrinked layout, where BottomBackground is hidden.
	/// </summary>
	public int ShrinkedModeBackgroundHeightDelta;

	/// <summary>
	/// Copied into HeaderLabel in Start and used again as the prefix of the lifetime header that
	/// Update rebuilds every frame.
	/// </summary>
	public static string HeaderText = string.Empty;
	/// <summary>
	/// A non-null value switches the fuel list to placeholder ingredients and the fuel handlers to
	/// IngredientData user data. OnDestroy resets it to null, but ConstructionType and
	/// CurrentConstruction are not reset.
	/// </summary>
	public static ConstructionPlaceholderTrigger PlaceholderTrigger = null;
	public static Construction CurrentConstruction = null;
	/// <summary>
	/// Awake reads this, so it must hold the right value before the window's Awake runs.
	/// </summary>
	public static RecipeData.Types ConstructionType = RecipeData.Types.DEFAULT;

	/// <summary>
	/// Only fillFuelList in placeholder mode writes this. In other modes it keeps its default of
	/// false.
	/// </summary>
	public bool CanCurrentConstructionBeBuilt
	{
		get { return bConstructionCanBeBuilt; }
	}

	private UIList<UICraftShortcutButton, CraftShorcutConfigurator> craftShortcutsList;
	private UIList<UICustomButton, FuelShorcutConfigurator> fuelShortcutsList;
	/// <summary>
	/// Filled from ConstructionType in Awake. It selects the recipe groups in the craft list and
	/// whether campfire fuel is listed.
	/// </summary>
	private HashSet<RecipeData.Types> compatibleRecipeTypes = new HashSet<RecipeData.Types>();
	/// <summary>
	/// Scratch map from item ID to the amount summed over all inventory stacks of that fuel item.
	/// It is cleared on each campfire fill.
	/// </summary>
	private Dictionary<int, int> campfireIngredientsMap = new Dictionary<int, int>();
	/// <summary>
	/// Kept between calls and reused rather than created each time, like tempItemsList below.
	/// </summary>
	private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();
	private BetterList<Item> tempItemsList = new BetterList<Item>();
	private bool bConstructionCanBeBuilt;
	/// <summary>
	/// -1 means the Interact hot key is not armed yet. After arming it holds the time from which
	/// the key closes the window, and after a hot-key close it holds Single.MaxValue.
	/// </summary>
	private float nextHotKeyTime = -1f;
	
	/// <summary>
	/// The action to run after the closing animation. Close moves it to UIWindowsManager and clears
	/// it.
	/// </summary>
	private static Action OnClosed = null;
	/// <summary>
	/// Static and reset in OnDestroy, so every new window starts its tick sequence from zero.
	/// </summary>
	private static int animationTickCount = 0;
	
	protected override void Awake()
	{
		base.Awake();

		BoxCollider2D box = GetComponent<BoxCollider2D>();
		// The collider covers the whole active screen area.
		UI.ResizeBoxCollider(box, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

		CloseButton.onClickAction = onCloseButtonClick;
		ActionButton.onClickAction = onActionButtonClick;
		NoCraftShortcutsLabel.Visible = false;
		NoFuelShortcutsLabel.Visible = false;
		// Only CAMPFIRE, CONSTRUCTION, FIREPLACE and STOVE get the full window with the fuel part.
		// Any other type uses the shrinked layout without it.
		bool bSimpleConstructionWindow = ConstructionType != RecipeData.Types.CAMPFIRE
			&& ConstructionType != RecipeData.Types.CONSTRUCTION
			&& ConstructionType != RecipeData.Types.FIREPLACE
			&& ConstructionType != RecipeData.Types.STOVE;
		
		RecipeData.GetCompatibleRecipeTypes(ConstructionType, ref compatibleRecipeTypes);
		
		craftShortcutsList = new UIList<UICraftShortcutButton, CraftShorcutConfigurator>(CraftListView);
		fuelShortcutsList = new UIList<UICustomButton, FuelShorcutConfigurator>(FuelListView);
		// Handlers are bound once, to the controls that ControlsList holds right after the lists
		// are created.
		for (int i = 0; i < craftShortcutsList.ControlsList.size; ++i)
		{
			UICraftShortcutButton button = craftShortcutsList.ControlsList.buffer[i];
			button.onClickAction = onCraftShortcutButtonClick;
		}

		for (int i = 0; i < fuelShortcutsList.ControlsList.size; ++i)
		{
			UICustomButton button = fuelShortcutsList.ControlsList.buffer[i];
			button.onClickAction = onCampfireFuelButtonClick;
			button.onRightClickAction = onCampfireFuelRightButtonClick;
		}

		if (bSimpleConstructionWindow)
		{
			// In the shrinked layout the fuel list is made invisible, so Start and the craft click
			// handler skip every fuel list fill.
			Useful.RepositionY(Contents, Contents.localPosition.y - ShrinkedModeYDelta * 0.5f);
			UI.RepositionY(ActionButton, ActionButton.CachedTransform.localPosition.y + ShrinkedModeYDelta);
			TopBackground.height += ShrinkedModeBackgroundHeightDelta;
			BottomBackground.Visible = false;
			fuelShortcutsList.Visible = false;
			FuelHeaderLabel.Visible = false;
		}

		Instance = this;
	}
	
	private void Start()
	{
		HeaderLabel.text = HeaderText;
		// The action button only closes the window, so it is labelled as a close button.
		ActionButton.Text = Locale.Instance.Get("UI/Interaction/Close");
		
		string key = "UI/HUD/CraftHeader";

		// For a puddle the header follows the player's zone type. Any zone type other than ACID or
		// WATER keeps the generic craft header.
		if (ConstructionType == RecipeData.Types.PUDDLE)
		{
			switch (FPSPlayer.Instance.PuddleZoneType)
			{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:
				{
					key = "UI/HUD/CollectAcid";
					break;
				}
				
				case WaterFreeZoneTrigger.ZoneTypes.WATER:
				{
					key = "UI/HUD/GatherWater";
					break;
				}
			}
		}
		
		CraftHeaderLabel.text = Locale.Instance.Get(key);
		NoCraftShortcutsLabel.text = Locale.Instance.Get("UI/Craft/NoRecipes");
		
		fillCraftList(false);
		
		if (fuelShortcutsList.Visible)
		{
			// The header reads as ingredients for a placeholder and as fuel otherwise.
			FuelHeaderLabel.text = Locale.Instance.Get((PlaceholderTrigger != null)
				? "UI/Construction/IngredientsHeader"
				: "UI/HUD/CampfireFuelHeader" );
			NoFuelShortcutsLabel.text = Locale.Instance.Get("UI/Purgatory/NoShopItems");
			fillFuelList(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		PlaceholderTrigger = null;
		
		Instance = null;
		animationTickCount = 0;
	}
	
	protected override void tickAnimation()
	{
		base.tickAnimation();

		// The first call only counts. The second call deactivates and reactivates both list views
		// and each button in them. Later calls do nothing, because the counter stays at 2 until
		// OnDestroy.
		switch (animationTickCount)
		{
			case 0:
			{
				++animationTickCount;
				break;
			}

			case 1:
			{
				++animationTickCount;

				CraftListView.CachedGameObject.SetActive(false);
				CraftListView.CachedGameObject.SetActive(true);

				for (int i = 0; i < craftShortcutsList.ControlsList.size; ++i)
				{
					UICraftShortcutButton button = craftShortcutsList.ControlsList[i];
					button.CachedGameObject.SetActive(false);
					button.CachedGameObject.SetActive(true);
				}

				FuelListView.CachedGameObject.SetActive(false);
				FuelListView.CachedGameObject.SetActive(true);

				for (int i = 0; i < fuelShortcutsList.ControlsList.size; ++i)
				{
					UICustomButton button = fuelShortcutsList.ControlsList[i];
					button.CachedGameObject.SetActive(false);
					button.CachedGameObject.SetActive(true);
				}
				
				break;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// A negative TTL, or no current construction, leaves the header as Start set it.
		float remainingTime = CurrentConstruction != null ? CurrentConstruction.GetTTL() : -1f;
		
		if (remainingTime >= 0f)
		{
			HeaderLabel.text = HeaderText + " (" + Locale.Instance.Get("UI/Characteristics/CampLifeTime")
				+ " " + DayController.RSecondsToString(remainingTime) + ")";
		}
		
		// The hot key is armed 0.2 s of real time after the opening animation ends. Without this
		// delay, a still-held Interact key would close the window at once.
		if ((nextHotKeyTime == -1f) && (!IsAnimating))
		{
			nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
		}

		// Example: the animation ends at 10.0 s, so nextHotKeyTime becomes 10.2. Holding Interact
		// at 10.25 closes the window once, and the MaxValue set below blocks any further close
		// while the key is held.
		if ((nextHotKeyTime != -1f) && (Time.realtimeSinceStartup >= nextHotKeyTime)
			&& IsActive() && Input.GetKey(GlobalPlayerData.S.HotKeySettings.Interact.Code))
		{
			onCloseButtonClick(CloseButton);
			nextHotKeyTime = Single.MaxValue;	// to prevent multiple closing pressing once
		}
	}

	/// <summary>
	/// Rebuilds the craft list. Passing true keeps the scroll position and is used after clicks;
	/// passing false resets it on the first fill. The list is locked while it is refilled and
	/// unlocked at the end.
	/// </summary>
	private void fillCraftList(bool bSaveScrolling)
	{
		if (bSaveScrolling)
		{
			craftShortcutsList.SaveScrollingPosition();
		}

		craftShortcutsList.IsLocked = true;
		craftShortcutsList.Clear();

		if (!bSaveScrolling)
		{
			craftShortcutsList.ResetScrolling();
		}
		
		if (ConstructionType == RecipeData.Types.CONSTRUCTION)
		{
			// The build button carries the recipe's actual craft time for an argument of 1f.
			addSpecialShortcut(
				UICraftShortcutButton.SpecialTypes.BUILD_BUTTON,
				PlaceholderTrigger.Placeholder.Recipe.GetActualCraftTime(1f),
				null
			);

			if (PlaceholderTrigger.ManualPlaceholderRecipeID == -1)
			{
				// Allow to destroy construction only if it wasn't created via crafting
				addSpecialShortcut(UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON, 0f, null);
			}
		}
		else if (ConstructionType == RecipeData.Types.PUDDLE)
		{
			// The exchange map's key is an inventory item ID and its value is the ID of the item
			// given in return; the PUDDLE_SHORTCUT click reads it the same way. With an unhandled
			// zone type the map stays null and no shortcut is added.
			Dictionary<int, int> exchangeMap = null;
			string key = string.Empty;
				
			switch (FPSPlayer.Instance.PuddleZoneType)
			{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:
				{
					exchangeMap = GameSettings.S.AcidPuddleExchangeMap;
					key = "UI/HUD/CollectAcid";
					break;
				}				
				
				case WaterFreeZoneTrigger.ZoneTypes.WATER:
				{
					exchangeMap = GameSettings.S.WaterPuddleExhchangeMap;
					key = "UI/HUD/GatherWater";
					break;
				}
			}

			if (exchangeMap != null)
			{
				foreach (KeyValuePair<int, int> pair in exchangeMap)
				{
					List<Item> itemsList = GameClient.player.Inventory.GetItemsByID(pair.Key);

					if (itemsList != null && itemsList.Count > 0)
					{
						Item targetItem = ShopsManager.S.GetAnyShopItem(pair.Value);

						// Each shortcut carries the first inventory stack of the exchanged item.
						addSpecialShortcut(
							UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT,
							0f,
							itemsList[0]
						);
					}
				}
			}
		}
		else
		{
			RecipesManager recipeManager = RecipesManager.S;
			Player player = GameClient.player;
			
			foreach (RecipeData.Types type in compatibleRecipeTypes)
			{
				BetterList<RecipeData> recipes = null;

				if (!recipeManager.TypeRecipesMap.TryGetValue(type, out recipes))
				{
					continue;
				}

				// For blocking craft types, a recipe without enough collectibles is hidden even if
				// the player has crafted the item before.
				bool bCraftForExistingItemIsDisallowed = RecipeData.IsBlockingCraftType(type);

				for (int i = 0; i < recipes.size; ++i)
				{
					RecipeData recipe = recipes.buffer[i];
					
					// A recipe is listed if the player can access it or has marked it as a
					// favourite.
					if (!player.CanPlayerAccessRecipe(recipe)
						&& !player.PlayerData.IsRecipeBeingFavourite(recipe.ID))
					{
						continue;
					}

					bool purchaseViaCollectiblesIsAllowed;

					if (!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, recipe,
							out purchaseViaCollectiblesIsAllowed))
					{
						// Don't show info about recipes which result items can't be purchased from shops,
						// excluding cases when there are crafted instances of such items.
						BetterList<CraftedItemData> craftedItems = null;

						if (bCraftForExistingItemIsDisallowed
							|| !player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItems))
						{
							continue;
						}
					}

					// Recipes that pass end up here, in the order of compatibleRecipeTypes and
					// then of each type's recipe list.
					addShortcut(recipe);
				}
			}
		}

		if (bSaveScrolling)
		{
			craftShortcutsList.RestoreScrollingPosition();
		}

		craftShortcutsList.IsLocked = false;
		NoCraftShortcutsLabel.Visible = (craftShortcutsList.ItemsCount == 0);
	}

	/// <summary>
	/// Special shortcuts normally use their special type as UniqueID, so each build or cancel
	/// button is unique. Puddle shortcuts all share one special type, so they use the item itself
	/// to keep each entry distinct.
	/// </summary>
	private void addSpecialShortcut(UICraftShortcutButton.SpecialTypes specialType, float craftTime, Item item)
	{
		CraftShorcutConfigurator configurator = new CraftShorcutConfigurator();
		configurator.Owner = this;

		if (specialType == UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT)
		{
			configurator.UniqueID = item;				// item, not just ID! Pretty nice solution, huh?
		}
		else
		{
			configurator.UniqueID = specialType;
		}
		
		configurator.SpecialType = specialType;
		configurator.CraftTime = craftTime;
		configurator.CraftItem = item;
			
		craftShortcutsList.Add(configurator);
	}

	private void addShortcut(RecipeData recipe)
	{
		// The resulting item comes from the shops and otherwise from the artifact descriptions. It
		// stays null when neither knows the ID.
		Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
		}

		CraftShorcutConfigurator configurator = new CraftShorcutConfigurator();
		configurator.Owner = this;
		configurator.UniqueID = recipe;
		configurator.Recipe = recipe;
		configurator.CraftItem = item;

		craftShortcutsList.Add(configurator);
	}

	/// <summary>
	/// Rebuilds the fuel list with the same scrolling and locking rules as fillCraftList. In
	/// placeholder mode it also updates bConstructionCanBeBuilt and may close the window.
	/// </summary>
	private void fillFuelList(bool bSaveScrolling)
	{
		if (bSaveScrolling)
		{
			fuelShortcutsList.SaveScrollingPosition();
		}

		fuelShortcutsList.IsLocked = true;
		fuelShortcutsList.Clear();

		if (!bSaveScrolling)
		{
			fuelShortcutsList.ResetScrolling();
		}

		// These are NGUI colour tags: "[rrggbb]" starts a colour and "[-]" ends it in the amount
		// strings below.
		string insufficientIngredientsColor = "[" + NGUIText.EncodeColor(UIColors.Instance.InsufficientCollectiblesColor) + "]";
		string sufficientIngredientsColor = "[" + NGUIText.EncodeColor(UIColors.Instance.RadarPlayerColor) + "]";

		Player player = GameClient.player;
		ShopsManager shopManager = ShopsManager.S;
		RecipesManager recipesManager = RecipesManager.S;
		ArtifactsDescriptions artifactsDescriptions = ArtifactsDescriptions.S;

		if (PlaceholderTrigger != null)
		{
			// "Done so far" means every ingredient is already in the placeholder. "Can be built"
			// means that, for each ingredient, added plus inventory amount reaches the
			// requirement.
			bool bConstructionIsDoneSoFar = true;
			bConstructionCanBeBuilt = true;
			ConstructionPlaceholder placeholder = PlaceholderTrigger.Placeholder;

			if (placeholder.Recipe.IsBonusRecipe)
			{
				// Bonus constructions can't be built via spend some items, they may be available under some
				// circumstances only (events, time conditions, etc.). They'll be constructed right away
				// (placeholders won't be used) and any worker who knows it can start such crafting.
				// NOTE: take a note, Player.CanPlayerAccessRecipe doesn't cover this case at all.
				bConstructionIsDoneSoFar = false;
			}

			// Full list of construction ingredients:
			foreach (KeyValuePair<int, int> pair in placeholder.Recipe.RequiredIngredientsMap)
			{
				Item item = shopManager.GetAnyShopItem(pair.Key);

				if (item == null)
				{
					item = artifactsDescriptions.GetItemByID(pair.Key);
				}

				if (item != null)
				{
					int requiredAmount = pair.Value;
					int addedAmount = placeholder.GetTotalAmount(pair.Key);
					int inventoryAmount = player.Inventory.GetTotalAmount(item.ID);
					string amountString = string.Empty;
					HUD.CampfireFuelButtonStates buttonState = HUD.CampfireFuelButtonStates.DEFAULT;

					// Example with 5 required: added 2 with 3 in the inventory gives "2 / 5" with
					// only 5 coloured insufficient and state INGREDIENTS_CAN_BE_ADDED; added 2
					// with none in the inventory colours the whole text and gives NO_INGREDIENTS;
					// added 5 gives the sufficient colour and INGREDIENTS_ADDED.
					if (addedAmount < requiredAmount)
					{
						if (inventoryAmount > 0)
						{
							amountString = addedAmount + " / " + insufficientIngredientsColor
								+ requiredAmount + "[-]";
							buttonState = HUD.CampfireFuelButtonStates.INGREDIENTS_CAN_BE_ADDED;
						}
						else
						{
							amountString = insufficientIngredientsColor + addedAmount + " / "
								+ requiredAmount + "[-]";
							buttonState = HUD.CampfireFuelButtonStates.NO_INGREDIENTS;
						}
					}
					else
					{
						amountString = sufficientIngredientsColor + addedAmount + " / "
							+ requiredAmount + "[-]";
						buttonState = HUD.CampfireFuelButtonStates.INGREDIENTS_ADDED;
					}
					
					// The inventory list is only fetched while the ingredient is still short. A
					// complete ingredient therefore has a null list and also gets an optimal
					// recipe lookup.
					List<Item> inventoryItemsList = (addedAmount < requiredAmount)
						? player.Inventory.GetItemsByID(item.ID)
						: null;
					RecipeData optimalRecipe = null;

					if (inventoryItemsList == null || inventoryItemsList.Count == 0)
					{
						// Player doesn't have ingredient in inventory, let's find its optimal recipe
						// to give the player a chance to create it right away.
						recipesList.Clear();
						recipesManager.FindRecipes(item.ID, null, ref recipesList);
						optimalRecipe = recipesManager.SelectOptimalRecipe(ref recipesList);
					}

					// A button is clickable only while more of its ingredient can be added.
					bool bIsClickable = (addedAmount < requiredAmount);
					
					addFuelShortcut(
						(int) buttonState,
						bIsClickable,
						item.IconName,
						amountString,
						string.Empty,
						new HUD.IngredientData(item.ID, optimalRecipe)
					);

					if (addedAmount < requiredAmount)
					{
						bConstructionIsDoneSoFar = false;
					}

					// What if player has required ingredients on another PC/tablet?
					// Yep, we have to give him a chance to build this construction.
					if (addedAmount + inventoryAmount < requiredAmount)
					{
						bConstructionCanBeBuilt = false;
					}
				}
				else
				{
					// Ingredient is not known to this client, won't build in anyway and action button
					// will not switch to Build mode.
					bConstructionIsDoneSoFar = false;
					bConstructionCanBeBuilt = false;
				}
			}

			// A refill after the last ingredient is added takes this path too, so the fuel button
			// click can close the window.
			if (bConstructionIsDoneSoFar)
			{
				// Player has added all required ingredients and should be allowed to build this construction.
				OnClosed = () =>
				{
					ConstructionPlaceholderTrigger.NearestPlaceholder = null;
					Item targetItem = shopManager.GetAnyShopItem(placeholder.Recipe.ResultingItemID);
					player.StartBuildingConstruction(placeholder, targetItem, placeholder.Recipe);
				};
				
				Close(AnimationTypes.FADE_AND_SCALE);
			}
		}
		else
		{
			// Campfire fuel
			if (compatibleRecipeTypes.Contains(RecipeData.Types.CAMPFIRE))
			{
				// Example: two firewood stacks of ID 7 with amounts 3 and 4 give map[7] = 7 and
				// one button with the overlay "1 / 7". Items whose ThermalPower is 0 or less, and
				// types other than firewood or weapon, are left out.
				campfireIngredientsMap.Clear();

				for (int i = 0; i < HUD.CampfireFuelTypesOrder.Length; ++i)
				{
					Item.Types type = HUD.CampfireFuelTypesOrder[i];
					List<Item> items = player.Inventory.GetItemsByType(type);

					if (items == null)
					{
						continue;
					}

					for (int j = 0; j < items.Count; ++j)
					{
						Item item = items[j];
						float itemThermalPower = 0f;

						if (item.Type == Item.Types.FIREWOOD)
						{
							FirewoodItem firewoodItem = (FirewoodItem) (object) item;
							itemThermalPower = firewoodItem.ThermalPower;
						}
						else if (item.Type == Item.Types.WEAPON)
						{
							WeaponItem weaponItem = (WeaponItem) (object) item;
							itemThermalPower = weaponItem.ThermalPower;
						}

						if (itemThermalPower <= 0)
						{
							continue;
						}

						if (campfireIngredientsMap.ContainsKey(item.ID))
						{
							campfireIngredientsMap[item.ID] += item.Amount;
						}
						else
						{
							campfireIngredientsMap.Add(item.ID, item.Amount);
						}
					}
				}

				foreach (KeyValuePair<int, int> pair in campfireIngredientsMap)
				{
					Item item = shopManager.GetAnyShopItem(pair.Key);

					if (item == null)
					{
						item = artifactsDescriptions.GetItemByID(pair.Key);
					}

					float fThermalPower = 0f;
					
					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem) (object) item;
						fThermalPower = firewoodItem.RealThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem) (object) item;
						fThermalPower = weaponItem.RealThermalPower;
					}
					
					// The filter above uses ThermalPower, while the shown bonus uses
					// RealThermalPower, formatted by DayController.GHoursToString.
					string powerString = "+" + DayController.GHoursToString(fThermalPower);
					string amountString = "1" + " / " + pair.Value;

					// In campfire mode the user data is the boxed item ID, which both fuel click
					// handlers cast back to int.
					addFuelShortcut((int) 0, true, item.IconName, powerString, amountString, (object) pair.Key);
				}
			}
		}

		if (bSaveScrolling)
		{
			fuelShortcutsList.RestoreScrollingPosition();
		}

		fuelShortcutsList.IsLocked = false;
		NoFuelShortcutsLabel.Visible = (fuelShortcutsList.ItemsCount == 0);
	}

	/// <summary>
	/// userData also serves as UniqueID. Placeholder mode passes a new IngredientData and campfire
	/// mode passes the boxed item ID.
	/// </summary>
	private void addFuelShortcut(int phase, bool bClickable, string iconName, string text,
		string overlayText, object userData)
	{
		FuelShorcutConfigurator configurator = new FuelShorcutConfigurator();
		configurator.UniqueID = userData;		// actually, should be unique among placeholder ingredients only,
												// but there might be some battens on campfires in future.
		configurator.Phase = phase;
		configurator.IsClickable = bClickable;
		configurator.IconName = iconName;
		configurator.Text = text;
		configurator.OverlayText = overlayText;
		configurator.UserData = userData;

		fuelShortcutsList.Add(configurator);
	}
	
	private void onCraftShortcutButtonClick(UICustomButton button)
	{
		UICraftShortcutButton shortcutButton = (UICraftShortcutButton) button;

		switch (shortcutButton.SpecialType)
		{
			case UICraftShortcutButton.SpecialTypes.BUILD_BUTTON:
			{
				// On success the building starts only after the closing animation, through
				// OnClosed. Otherwise only the fuel list is refreshed.
				if (HUD.Instance.BuildPlaceholder(PlaceholderTrigger))
				{
					OnClosed = () =>
					{
						ConstructionPlaceholderTrigger.NearestPlaceholder = null;
						Item targetItem = ShopsManager.S.GetAnyShopItem(
							PlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
						GameClient.player.StartBuildingConstruction(
							PlaceholderTrigger.Placeholder, targetItem,
							PlaceholderTrigger.Placeholder.Recipe);
					};
					
					Close(AnimationTypes.FADE_AND_SCALE);
				}
				else
				{
					// Not enough materials, just update left part of window: fuel list.
					fillFuelList(true);
				}

				break;
			}
			
			case UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON:
			{
				HUD.Instance.CancelConstructionBulding(PlaceholderTrigger);
				Close(AnimationTypes.FADE_AND_SCALE);
				break;
			}
			
			case UICraftShortcutButton.SpecialTypes.NONE:
			{
				RecipeData recipe = shortcutButton.CurrentRecipe;
				Item item = shortcutButton.CurrentItem;

				GameClient.player.PlayerData.MarkRecipeAsViewed(recipe.ID);

				// Construction recipes skip the collectibles and already-crafted checks and go to
				// BuildConstructionPlaceholder instead of crafting.
				bool isRecipe = (recipe.Type != RecipeData.Types.CONSTRUCTION);
				bool purchaseViaCollectiblesIsAllowed = false;
				bool bCraftForExistingItemIsDisallowed =
					(recipe.Type != RecipeData.Types.CONSTRUCTION
					&& GameClient.player.CraftedItemsMap.ContainsKey(recipe.ID));

				// Do we have ingredients for crafting?
				if ((item.ShopInfo != null && isRecipe
					&& !GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(
						item, recipe, out purchaseViaCollectiblesIsAllowed))
					|| bCraftForExistingItemIsDisallowed
					|| !GameClient.player.CanRecipeBeCrafted(recipe)
					|| !GameClient.player.IsPlayerNearRequiredConstruction(recipe))
				{
					// No, we don't: switch to store and show some "No ingredients message",
					// "You have to build..." message or warn that only single item of the same type can be crafted.
					HUD.Instance.StoreButton.IsChecked = true;
					return;
				}

				if (isRecipe)
				{
					// Just craft something: either just an item or construction.
					if (RecipeData.IsBlockingCraftType(recipe.Type))
					{
						OnClosed = () =>
						{
							HUD.Instance.StartItemCrafting(recipe, item);
						};
						
						Close(AnimationTypes.FADE_AND_SCALE);
					}
					else
					{
						HUD.Instance.StartItemCrafting(recipe, item);
					}
				}
				else
				{
					// Build known construction.
					GameClient.player.BuildConstructionPlaceholder(item, recipe, true);
				}

				fillCraftList(true);			// need since PlayerData.ViewedRecipes array has been changed +
												// Player.CanBuildConstructions field can change after manual building +
												// Player.DoesPlayerHaveEnoughCollectiblesForPurchase also can change.
				
				if (fuelShortcutsList.Visible)
				{
					fillFuelList(true);
				}

				break;
			}

			case UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT:
			{
				// The window closes in every case, whether or not the exchange succeeded.
				Dictionary<int, int> exchangeMap = null;
				
				switch (FPSPlayer.Instance.PuddleZoneType)
				{
					case WaterFreeZoneTrigger.ZoneTypes.ACID:
					{
						exchangeMap = GameSettings.S.AcidPuddleExchangeMap;
						break;
					}
				
					case WaterFreeZoneTrigger.ZoneTypes.WATER:
					{
						exchangeMap = GameSettings.S.WaterPuddleExhchangeMap;
						break;
					}
				}
				
				int exchangedItemID = -1;
				
				if (exchangeMap.TryGetValue(shortcutButton.CurrentItem.ID, out exchangedItemID))
				{
					Item exchangedItem = ShopsManager.S.GetAnyShopItem(exchangedItemID);
					
					if (exchangedItem != null)
					{
						string iconName = shortcutButton.CurrentItem.IconName;
						string title = shortcutButton.CurrentItem.Title;
						// TakePlayerItems reports success by setting errorCode to 0, so starting
						// at 1 treats a call that leaves it unchanged as a failure.
						int errorCode = 1;
						
						// remove 1 item from inventory
						GameClient.player.TakePlayerItems(
							shortcutButton.CurrentItem.ID,
							RecipeData.InteractionTypes.DEFAULT,
							ref tempItemsList,
							ref errorCode
						);
						
						if (errorCode == 0)
						{
							exchangedItem = exchangedItem.Clone();
							exchangedItem.Amount = 1;
							
							HUD.Instance.ShowPopupMessage(
								title + " -1",
								1f,
								UIColors.Instance.ExpiredItemMessageColor,
								"Items",
								iconName,
								String.Empty,
								String.Empty,
								UIPopupLabel.IconAlignTypes.LEFT,
								true
							);
							
							HUD.Instance.ShowPopupMessage(
								HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY,
								exchangedItem.Title,
								1f,
								UIColors.Instance.ItemPickupMessageColor,
								"Items",
								exchangedItem.IconName,
								String.Empty,
								String.Empty,
								UIPopupLabel.IconAlignTypes.LEFT,
								true
							);
							
							// Add but don't save! Should be crafted but not saved. That's intentionally.
							// The HUD.SaveItemCraftingData will be called when HUD.CloseCraftWindow closes window,
							// which, in it's turn, called from UIWindow.Close.
							GameClient.player.Inventory.AddItem(exchangedItem, true);
							GameClient.player.AutoEquipItem(exchangedItem);
						}
					}
				}
				
				Close(AnimationTypes.FADE_AND_SCALE);
				break;
			}
		}
	}
	
	/// <summary>
	/// In placeholder mode one unit moves from the inventory into the placeholder. If the inventory
	/// has none, the handler shows the ingredient's recipe or item information. In campfire mode
	/// the handler burns fuel, through an amount selector when more than one unit exists.
	/// </summary>
	private void onCampfireFuelButtonClick(UICustomButton button)
	{
		if (PlaceholderTrigger != null)
		{
			HUD.IngredientData ingredientData = (HUD.IngredientData) button.UserData;
			List<Item> itemsList = GameClient.player.Inventory.GetItemsByID(ingredientData.ItemID);

			if (itemsList != null && itemsList.Count > 0)
			{
				// A one-unit clone goes into the placeholder and the first stack loses one unit,
				// so the refill shows the new counts.
				Item item = itemsList[0].Clone();
				item.Amount = 1;
				PlaceholderTrigger.Placeholder.AddItem(item);

				itemsList[0].Amount--;
				
				fillFuelList(true);
			}
			else
			{
				if (ingredientData.Recipe != null)
				{
					Item targetItem = ShopsManager.S.GetAnyShopItem(ingredientData.ItemID);
					
					if (targetItem == null)
					{
						targetItem = ArtifactsDescriptions.S.GetItemByID(ingredientData.ItemID);
					}

					bool bPurchaseViaCollectiblesIsAllowed = false;
					bool bCraftingForExistingItemIsAllowed =
						GameClient.player.HasPlayerBuiltRequiredConstruction(ingredientData.Recipe, false);
					bool bIsNearRequiredConstruction =
						bCraftingForExistingItemIsAllowed
						&& GameClient.player.IsPlayerNearRequiredConstruction(ingredientData.Recipe);
					// The message box appears if any of the three checks fails: required
					// construction built, player near it, or enough collectibles. Otherwise the
					// item window opens with the recipe forced.
					bool bCanCraftOrBeBought =
						GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(
							targetItem, ingredientData.Recipe,
							out bPurchaseViaCollectiblesIsAllowed);

					// If we can't craft it or buy it, just open messagebox with ingredients.
					if (!bCraftingForExistingItemIsAllowed
						|| !bIsNearRequiredConstruction
						|| !bCanCraftOrBeBought)
					{
						UI.ShowNotEnoughIngredientsMessageBox(
							ingredientData.Recipe.RequiredIngredientsMap,
							ingredientData.ItemID, ingredientData.Recipe
						);
					}
					else
					{
						// That's also good case, some player has crafted item and now crafting construction,
						// but doesn't have something in his inventory.
						ItemInfoWindow.ForceRecipe = true;
						ItemInfoWindow.CurrentItemRecipe = ingredientData.Recipe;

						UI.ShowItemInformationWindow(targetItem);
					}
				}
				else
				{
					// No recipe. Show just information about item itself.
					Item targetItem = ShopsManager.S.GetAnyShopItem(ingredientData.ItemID);

					if (targetItem == null)
					{
						targetItem = ArtifactsDescriptions.S.GetItemByID(ingredientData.ItemID);
					}
				
					ItemInfoWindow.ForceRecipe = true;
					ItemInfoWindow.CurrentItemRecipe = null;
				
					UI.ShowItemInformationWindow(targetItem);
				}
			}
		}
		else
		{
			int itemID = (int) button.UserData;
			List<Item> itemsList = GameClient.player.Inventory.GetItemsByID(itemID);

			if (itemsList != null && itemsList.Count > 0)
			{
				Item item = itemsList[0];
				// Example: a StrengthValue of 2.5 allows 2500, so with an inventory weight of 1800
				// the free weight is 700.
				int freeWeight = Mathf.RoundToInt(GameClient.player.PlayerData.StrengthValue * 1000f)
					- GameClient.player.Inventory.CurrentWeight;
				int totalAmount = GameClient.player.Inventory.GetTotalAmount(itemID, true);
				
				if (totalAmount > 1)
				{
					// > 1 because if amount is 1, then we need to use item instead of
					// clicking some stupid amount selector, actually, just wasting time.
					float itemThermalPower = 0;

					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem) (object) item;
						itemThermalPower = firewoodItem.RealThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem) (object) item;
						itemThermalPower = weaponItem.RealThermalPower;
					}

					UI.ShowAmountSelectorWindow(
						1,
						totalAmount,
						1,
						item.Weight,
						freeWeight,
						itemThermalPower,
						null,
						() =>
						{
							// Work on a copy, since the inventory list may change while player is choosing.
							List<Item> itemsList1 = new List<Item>(itemsList);
                            // The amount chosen in the selector is spent in two passes over the
                            // copied stacks.
                            int newValue = AmountSelectorWindow.Amount;
							int amountToPut = 0;

							if (newValue > 0)
							{
								// The first pass keeps one unit on equipped stacks (SlotID > 0)
								// and skips equipped stacks with 1 or fewer. Example for 5:
								// equipped A with 3 uses 2, then unequipped B with 2 uses 2,
								// leaving 1 for the second pass.
								for (int i = 0; i < itemsList1.Count; ++i)
								{
									// First, just use amount while it's available.
									Item targetItem = itemsList1[i];
									int count = Mathf.Min(targetItem.Amount, newValue);

									// And right slot
									if (targetItem.SlotID > 0) {
										if (targetItem.Amount <= 1) {
											// That's the empty one
											continue;
										}

										if (count >= targetItem.Amount) {
											count--;
										}
									}

									for (int j = 0; j < count; ++j)
									{
										GameClient.player.UseItem(targetItem, 1, false);
										--newValue;
										++amountToPut;
									}

									if (newValue <= 0)
									{
										break;
									}
								}

								if (newValue > 0)
								{
									// Hmm, player has more weight than it can, but due to lazyness of
									// introduced algorithm above, there are some items available.
									// Let's put it into campfire.
									for (int i = 0; i < itemsList1.Count; ++i)
									{
										Item targetItem = itemsList1[i];
										int count = Mathf.Min(targetItem.Amount, newValue);
										
										for (int j = 0; j < count; ++j)
										{
											GameClient.player.UseItem(targetItem, 1, false);
											--newValue;
											++amountToPut;
										}

										if (newValue <= 0)
										{
											break;
										}
									}
								}

								fillCraftList(true);
								fillFuelList(true);
							}
						}
					);
				}
				else
				{
					// If item is in the right slot - set item to something non-weared,
					// since crafting items in the right slot is strictly prohibited.
					if (item.SlotID > 0) {
						// If every other stack is equipped too, the first stack is used as it is.
						for (int i = 1; i < itemsList.Count; i++) {
							Item anotherItem = itemsList[i];

							if (anotherItem.SlotID == 0) {
								// Not in this slot
								item = anotherItem;
								break;
							}
						}
					}

					GameClient.player.UseItem(item, 1, true);
					
					fillCraftList(true);
					fillFuelList(true);
				}
			}
		}
	}

	/// <summary>
	/// A right click only shows item information. In placeholder mode the recipe is passed and
	/// forced, while in campfire mode the window opens only if the item is found.
	/// </summary>
	private void onCampfireFuelRightButtonClick(UICustomButton button)
	{
		if (PlaceholderTrigger != null)
		{
			HUD.IngredientData ingredientData = (HUD.IngredientData) button.UserData;
			Item targetItem = ShopsManager.S.GetAnyShopItem(ingredientData.ItemID);
					
			if (targetItem == null)
			{
				targetItem = ArtifactsDescriptions.S.GetItemByID(ingredientData.ItemID);
			}

			ItemInfoWindow.CurrentItemRecipe = ingredientData.Recipe;
			ItemInfoWindow.IsRecipeUnavailable = false;
			ItemInfoWindow.ForceRecipe = true;
			
			UI.ShowItemInformationWindow(targetItem);
		}
		else
		{
			int itemID = (int) button.UserData;
			Item targetItem = ShopsManager.S.GetAnyShopItem(itemID);
					
			if (targetItem == null)
			{
				targetItem = ArtifactsDescriptions.S.GetItemByID(itemID);
			}

			if (targetItem != null)
			{
				UI.ShowItemInformationWindow(targetItem);
			}
		}
	}
	
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// OnClosed is moved into UIWindowsManager.OnAnimationsEnd, replacing what was there, and
	/// cleared, so it runs at most once after the animations end.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		
		base.Close(animationType);
	}
}
