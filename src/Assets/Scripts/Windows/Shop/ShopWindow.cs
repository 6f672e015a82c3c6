/*
 * Shows a tabbed list of craftable recipes, shop items, blueprints and virtual-currency IAP
 * containers, and carries out purchases from it. Callers set the static request fields (special
 * store, ingredient, recipe, container, RequestedFilter) before the window starts. Start turns
 * them into the first tab, then registers one button per tab and enables station tabs by the
 * player's proximity. Checking a button assigns Filter; its setter retitles the header, rebuilds
 * the list through fillItemsList, and starts or stops the billing service for IAP tabs. List
 * entries get this window as Owner, and PurchaseItem checks funds, level and ingredients, buys,
 * crafts or builds, then animates the icon from the entry's row. OnDestroy clears the request
 * fields and Instance, and ForceClosure runs that cleanup once without going through Close.
 */
using UnityEngine;
using System.Collections.Generic;

using Soomla.Store;

public class ShopWindow : UIWindow, IShopOwner
{
    /// <summary>
    /// Each value is one tab of the window. fillItemsList maps it to a fixed shop index, to a
    /// crafting-station recipe type, or to a special listing such as blueprints, favourites or IAP
    /// containers.
    /// </summary>
    public enum Filters
    {
        /// <summary>
        /// Used only as the starting value of filter. Because no real tab has this value, the first
        /// real assignment differs from it and runs the whole Filter setter body.
        /// </summary>
        NONE = 0,

        WEAPONS,
        EQUIPMENT,
        ARTIFACTS,
        RESOURCES,
        BANK,
        CONSTRUCTION_YARD,
        CAMPFIRE,
        FIREPLACE,
        STOVE,
        FUMATORY,
        ANVIL,
        POT_STILL,
        WORKBENCH,
        LAB_BENCH,
        METAL_WORKBENCH,
        FAVOURITES,
        BLUEPRINTS,
        IAP,

        /// <summary>
        /// These three are selected only by the special store mode or the ingredient mode that
        /// Start sets up. They have no station recipe type.
        /// </summary>
        SPECIAL_INGREDIENT,
        SPECIAL_IAP_CRYSTALS,
        SPECIAL_IAP_ITEMS
    }

    /// <summary>
    /// Tab opened by Start when no special mode, ingredient, recipe or IAP container was requested.
    /// It also picks between the two special IAP tabs. Unlike the other request fields, OnDestroy
    /// does not reset it, so the value carries over to the next opening.
    /// </summary>
    public static Filters RequestedFilter = Filters.WEAPONS;

    /// <summary>
    /// Stored as an int in each filter button's Phase. NORMAL (0) marks a usable station tab and
    /// DISABLED (1) a tab that is registered but not reachable. The search in Start for phase 1
    /// relies on these values.
    /// </summary>
    private enum CraftFilterStates { NORMAL, DISABLED }

    /// <summary>
    /// Attached to each filter button as UserData. RecipeType names the station a tab needs; it
    /// feeds the required-construction message and the disabled-tab search.
    /// </summary>
    private struct CraftFilterData
    {
        public Filters FilterType;
        public RecipeData.Types RecipeType;

        public CraftFilterData(Filters filterType)
        {
            FilterType = filterType;
            // Stays DEFAULT unless registerFilter sets a station type, so tabs that are not
            // stations report DEFAULT.
            RecipeType = RecipeData.Types.DEFAULT;
        }
    }

    /// <summary>
    /// One list entry held back in a buffer, so it can be added after the entries the player can
    /// craft right away.
    /// </summary>
    private struct ListData
    {
        public ShopData ShopData;
        public Item Item;
        public RecipeData Recipe;

        public ListData(ShopData shopData, Item item, RecipeData recipe)
        {
            ShopData = shopData;
            Item = item;
            Recipe = recipe;
        }
    }

    /// <summary>
    /// Crafting drag-N-drop modes.
    /// </summary>
    public enum DNDMode
    {
        PLACEMENT,
        REMOVAL
    }

    public const bool IsIAPAllowed = true;

    // items list components
    public UIListView VerticalItemsListView = null;

    // filter buttons controls
    public UIControlsGroup FilterButtonsGroup = null;
    /// <summary>
    /// Tint given to the icon of station tabs registered as DISABLED.
    /// </summary>
    public Color DisabledFilterIconColor = Color.white;

    // list components
    public UISprite Focus = null;
    public UISprite CurrencyOverlay = null;
    public UISprite CrystalsIcon = null;
    public UISprite TokensIcon = null;
    public UISprite SkillPointsIcon = null;
    public UICustomButton CloseButton = null;
    public UILabel HeaderLabel = null;
    public UILabel NoItemsLabel = null;
    public UILabel CrystalsLabel = null;
    public UILabel TokensLabel = null;
    public UILabel SkillPointsLabel = null;

    // animation components
    public UIPanel AnimationPanel = null;
    public GameObject AnimatedShopItemPrefab = null;

    // filter buttons components
    public GameObject FilterButtonPrefab = null;

    // static shop settings
    public static ShopWindow Instance = null;
    /// <summary>
    /// Recipe to select on opening. Start picks its station tab, then fillItemsList scrolls to it
    /// and sets this back to null, so it is used once.
    /// </summary>
    public static RecipeData RequestedRecipe = null;
    /// <summary>
    /// Container to scroll to on opening. It makes Start choose the SPECIAL_IAP_ITEMS tab, and
    /// fillItemsList clears it after use.
    /// </summary>
    public static IAPContainer RequestedIAPContainer = null;
    /// <summary>
    /// When set, the window lists only the accessible recipes that need this item, under a single
    /// SPECIAL_INGREDIENT tab that takes its title and icon from the item.
    /// </summary>
    public static Item SpecialModeIngredient = null;
    /// <summary>
    /// Switches the window to the currency store: it shows only the two special IAP tabs and live
    /// currency labels. Awake reads it, so it must be set before the window wakes; OnDestroy resets
    /// it.
    /// </summary>
    public static bool SpecialShopMode = false;
    /// <summary>
    /// One-shot callback. Close hands it to UIWindowsManager.OnAnimationsEnd and then clears it.
    /// </summary>
    public static System.Action OnClosed = null;
    public static bool InstantCraft = false;
    public static bool NoCraftLimits = false;
    /// <summary>
    /// When true, Start enables every station tab whatever the player's proximity.
    /// </summary>
    public static bool ShowAllRecipes = false;

    public ShopWindow() : base() { }

    // handles the list of shop items
    private UIList<UIShopItem, ShopItemsListConfigurator> craftItemsList = null; 

    // filter buttons
    private BetterList<UICheckButton> filtersList = new BetterList<UICheckButton>();

    // filters etc.
    private Filters filter = Filters.NONE;
    /// <summary>
    /// Recipe types of the tabs registered as usable; registerFilter fills it.
    /// </summary>
    private HashSet<RecipeData.Types> recipesLookupTypesSet = new HashSet<RecipeData.Types>();
    /// <summary>
    /// Station that the requested recipe needs when its tab is registered but disabled. DEFAULT
    /// means no message is pending. Update shows the message once windows stop animating, then
    /// resets this to DEFAULT.
    /// </summary>
    private RecipeData.Types unavailableConstructionType = RecipeData.Types.DEFAULT;

    // state flags
    private bool bShowIAPErrorMessage = false;
    /// <summary>
    /// Set in Start when the player is near a fireplace but is not inside any active fireplace or
    /// stove. It selects the fireplace message for disabled fire tabs.
    /// </summary>
    private bool bPlayerIsNearInactiveFireplace = false;
    private bool bPlayerIsNearInactiveStove = false;
    /// <summary>
    /// Set by ForceClosure after it calls OnDestroy itself. The engine's later OnDestroy call then
    /// returns at once, so the cleanup is not repeated.
    /// </summary>
    private bool bForcedDestruction = false;
    /// <summary>
    /// Records whether this window started the billing background service. The service is started
    /// once on entering an IAP tab and stopped on leaving IAP tabs or on destroy.
    /// </summary>
    private bool bStartedIABService = false;

    // collider
    private BoxCollider2D BoxCollision = null;

    // animation
    private AnimatedShopItem animatedShopItem = null;

    // IAP
    private Dictionary<IAPContainer, VirtualGood> goodsMap = new Dictionary<IAPContainer, VirtualGood>();

    // item list sorting
    private BetterList<ListData>
    secondaryItemsList = new BetterList<ListData>(),
    lastItemsList = new BetterList<ListData>();
    /// <summary>
    /// Holds blueprints that cannot be assembled yet, so they are listed after the ones that can.
    /// </summary>
    private BetterList<BlueprintData>
    tempBlueprintsList = new BetterList<BlueprintData>();

    // hot key support
    private float nextHotKeyTime = -1f;

    // content setup

    // controller setter
    public Filters Filter
    {
        get
        {
            return filter;
        }

        // Only a change of value does anything. A change retitles the header, clears the list and
        // scrolls it to the top, refills it, starts or stops the billing service, and may show the
        // construction tip. Assigning the current value does nothing, so use RefreshList to
        // rebuild the current tab.
        private set
        {
            if (filter != value)
            {
                filter = value;

                switch (filter)
                {
                    case Filters.ANVIL: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Anvil"); break; }
                    case Filters.ARTIFACTS: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Artifacts"); break; }
                    case Filters.BANK: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Bank"); break; }
                    case Filters.BLUEPRINTS: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Blueprints"); break; }
                    case Filters.CAMPFIRE: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Campfire"); break; }
                    case Filters.CONSTRUCTION_YARD: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/ConstructionYard"); break; }
                    case Filters.EQUIPMENT: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Equipment"); break; }
                    case Filters.FAVOURITES: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Favourites"); break; }
                    case Filters.FIREPLACE: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Fireplace"); break; }
                    case Filters.FUMATORY: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Fumatory"); break; }
                    case Filters.LAB_BENCH: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/LabBench"); break; }
                    case Filters.METAL_WORKBENCH: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/MetalWorkbench"); break; }
                    case Filters.POT_STILL: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/PotStill"); break; }
                    case Filters.RESOURCES: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Resources"); break; }
                    // Needs SpecialModeIngredient to be set; the item's title is formatted into
                    // the localized header.
                    case Filters.SPECIAL_INGREDIENT: { HeaderLabel.text = string.Format(Locale.Instance.Get("UI/ShopFilters/IngredientEnumeration"), SpecialModeIngredient.Title); break; }
                    case Filters.STOVE: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Stove"); break; }
                    // With a BaseModeController the WEAPONS tab is titled as weapons, otherwise as
                    // recipes. This matches fillItemsList, which lists shop 2 in the first case
                    // and DEFAULT-type recipes in the second.
                    case Filters.WEAPONS: { HeaderLabel.text = Locale.Instance.Get((BaseModeController.Instance != null) ? ("UI/ShopFilters/Weapons") : ("UI/ShopFilters/Recipes")); break; }
                    case Filters.WORKBENCH: { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Workbench"); break; }
                    case Filters.IAP:
                    case Filters.SPECIAL_IAP_CRYSTALS:
                    case Filters.SPECIAL_IAP_ITEMS:
                    { HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/IAP"); break; }
                    default: break;
                }

                NoItemsLabel.Visible = false;
                // Clearing and resetting the scroll before the refill makes every tab switch start
                // at the top of the list.
                craftItemsList.Clear();
                craftItemsList.ResetScrolling();

                // fill in the list with the new items
                fillItemsList();

                // The three IAP tabs share one service start, so moving between them leaves the
                // service running. Any other tab stops it if this window started it.
                if (filter == Filters.IAP || filter == Filters.SPECIAL_IAP_CRYSTALS || filter == Filters.SPECIAL_IAP_ITEMS)
                {
                    if (!bStartedIABService)
                    {
                        SoomlaStore.StartIabServiceInBg();
                        bStartedIABService = true;
                    }
                }
                else
                {
                    if (bStartedIABService)
                    {
                        SoomlaStore.StopIabServiceInBg();
                        bStartedIABService = false;
                    }
                }

                if (filter == Filters.CONSTRUCTION_YARD)
                {
                    UI.ShowTip(GlobalPlayerData.Tips.CONSTRUCTION_TIP);
                }
            }
        }
    }

    /// <summary>
    /// Selects a tab by checking its registered button instead of setting Filter, which leaves the
    /// switch to the button's check handling. A mode with no registered button is ignored.
    /// </summary>
    public void SwitchToMode(Filters newMode)
    {
        for (int f = 0; f < filtersList.size; ++f)
        {
            UICheckButton filter = filtersList.buffer[f];
            if (((CraftFilterData)filter.UserData).FilterType == newMode)
            {
                filter.IsChecked = true;
                break;
            }
        }
    }

    /// <summary>
    /// Purchases the item/reicpe via the shop referral button and spawns a currency animation.
    /// </summary>
    public bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, VirtualGood IAPProductData = null)
    {
        // Blueprint entries only close the window. The assembly is put on
        // UIWindowsManager.OnAnimationsEnd, and true is returned before the assembly happens.
        if (blueprint != null)
        {
            UIWindowsManager.OnAnimationsEnd = delegate()
            {
                GameClient.player.PlayerData.AssembleBlueprint(blueprint.ID);
            };

            Close(AnimationTypes.TOP);

            return true;
        }

        // IAP container entries. The purchase is wrapped in successAction, which runs either at
        // once or from the confirmation tip.
        if (container != null)
        {
            // Virtual-currency purchase: it grants the container, records the purchase, refreshes
            // the rows, flies the icon from the container's row and puts the IAP header back.
            System.Action successAction = delegate()
            {
                // complete the transaction
                GameClient.player.ProcessIAPItemPurchase(container, true, true, true,false);

                // register the attempt in order to be able to refuse the payment
                GameClient.player.PlayerData.RegisterIAPContainerPurchasedForVirtualCurrency(container);

                craftItemsList.UpdateItems(true);

                playPurchaseAnimation(container, null, Item.CurrencyTypes.Ingame, 0L, container);

                // fix the title label
                HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/IAP");
            };

            switch (container.CurrencyType)
            {
                // Real-money containers replace the grant with a store purchase of the matching
                // VirtualGood, so IAPProductData must not be null on this path.
                case IAPContainer.CurrencyTypes.REAL_MONEY:
                {
                    successAction = delegate()
                    {
                        IAPProductData.Buy(string.Empty);
                    };

                    break;
                }

                // Each virtual currency is compared with the container's cost before anything
                // happens. A shortfall shows the currency message and returns false; for example,
                // 40 crystals against a cost of 50 stops here.
                case IAPContainer.CurrencyTypes.CRYSTALS:
                {
                    if (GlobalPlayerData.S.Crystals < container.CostInVirtualCurrency)
                    {
                        UI.ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
                        return false;
                    }

                    break;
                }

                case IAPContainer.CurrencyTypes.GOLD_TOKENS:
                {
                    if (GlobalPlayerData.S.GoldTokens < container.CostInVirtualCurrency)
                    {
                        UI.ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
                        return false;
                    }

                    break;
                }

                case IAPContainer.CurrencyTypes.SKILL_POINTS:
                {
                    if (GlobalPlayerData.S.SkillPoints < container.CostInVirtualCurrency)
                    {
                        UI.ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
                        return false;
                    }

                    break;
                }
            }

            // When the confirmation tip is due, successAction runs from the tip's callback. True
            // is then returned even though the player may still decline.
            bool bShowTip = GlobalPlayerData.S.ShouldTipBeShown(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION);
            if (bShowTip)
            {
                UI.ShowTip(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency(container, IAPProductData), successAction);
            }
            else
            {
                successAction();
            }

            return true;
        }

        bool bConstruction = (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION);
        Item.CurrencyTypes currencyType = item.CurrencyType;
        // Recipes cost no currency here, so price is 0. Shop items take the buy price from the
        // player, and that call may also replace currencyType with a different currency from the
        // item's own.
        long price = (recipe != null) ? (0L) : GameClient.player.GetOperationPrice(ServiceOperations.BUY_ITEM, item, out currencyType);
        // Special items are always charged as one unit; other items by their stack Amount. For
        // example, Amount 5 at price 10 needs 50 of the currency.
        int calculatedAmount = (item.Type != Item.Types.SPECIAL) ? (item.Amount) : (1);

        // sufficient funds check
        bool bMissingRecipe = false;
        // The funds check applies only to shop items; recipes skip it.
        if (recipe == null && !GameClient.player.PlayerData.CanAffordPrice(currencyType, price * calculatedAmount))
        {
            // show appropriate message box
            UIMessageBoxSettings settings = new UIMessageBoxSettings();
            settings.Mode = UIMessageBox.Modes.YES_NO;
            settings.Message = Locale.Instance.Get((currencyType == Item.CurrencyTypes.Ingame) ? "UI/Shop/NotEnoughMoney" : "UI/Shop/NotEnoughCrystals");
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/Cancel");
            settings.RightButtonText = Locale.Instance.Get("UI/Global/GoToBank");
            // The go-to-bank button checks the BANK tab's button. If no BANK button is registered,
            // the click does nothing.
            settings.OnRightButtonClick = delegate()
            {
                for (int f = 0; f < filtersList.size; ++f)
                {
                    UICheckButton filter = filtersList[f];
                    if (((CraftFilterData)filter.UserData).FilterType == Filters.BANK)
                    {
                        filter.IsChecked = true;
                        break;
                    }
                }
            };
            UIMessageBox.Show(settings);
            return false;
        }

        // Level gate. For example, RequiredLevel 10 with the player at level 8 shows the message
        // with {x} replaced by 10 and returns false.
        if (item.ShopInfo != null && GameClient.player.PlayerData.Level < item.ShopInfo.RequiredLevel)
        {
            UIMessageBox.Show(new UIMessageBoxSettings()
            {
                Mode = UIMessageBox.Modes.OK,
                Message = Locale.Instance.Get("UI/Shop/LevelIsTooLow").Replace("{x}", item.ShopInfo.RequiredLevel.ToString()),
                LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
            });
            return false;
        }

        // construction/collectibles checking
        if (item.ShopInfo != null)
        {
            // Purchases that are not constructions need the required station built, the player
            // near it and enough collectibles. Proximity is only checked once the station is
            // built.
            if (!bConstruction)
            {
                bool bBuilt = GameClient.player.HasPlayerBuiltRequiredConstruction(recipe, false);
                bool bNear = bBuilt && GameClient.player.IsPlayerNearRequiredConstruction(recipe);
                bool bCollectiblesAvailable = GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bMissingRecipe);

                if (!bBuilt || !bNear || !bCollectiblesAvailable)
                {
                    // The missing-ingredients box lists the recipe's ingredients. With no recipe
                    // it lists the item's required collectibles and passes -1 as the result item
                    // ID.
                    Dictionary<int, int> recipeOrCollectiblesMap = (recipe != null) ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
                    UI.ShowNotEnoughIngredientsMessageBox(recipeOrCollectiblesMap, (recipe != null) ? recipe.ResultingItemID : -1, recipe);
                    return false;
                }
            }
        }

        // checking if the crafting is possible
        if (!GameClient.player.CanRecipeBeCrafted(recipe))
        {
            // Last gate. A failure only logs an error, shows the player no message, and returns
            // false.
            Debug.LogError("Internal error - craft is not possible!");
            return false;
        }

        // purchase
        bool bCreationApproved = false;
        if (!bConstruction)
        {
            // Exactly one unit is bought. bCreationApproved comes back by ref, and when it is
            // false the HUD lists the ingredients the recipe used.
            GameClient.player.BuyItem(shop, item, recipe, 1, ref bCreationApproved, false);

            // checking the crafting result
            if (!bCreationApproved)
            {
                // show messages about the ingredients used
                if (HUD.Instance != null)
                {
                    HUD.Instance.ShowUsedIngredientsMessages(recipe);
                }
            }
        }
        else if (bConstruction)
        {
            // Constructions are not bought; they are placed as a placeholder instead.
            GameClient.player.BuildConstructionPlaceholder(item, recipe, true);
        }

        // Bonus recipes are single use: the player forgets the recipe after this purchase.
        if (recipe != null && recipe.IsBonusRecipe)
        {
            // this is a bonus recipe, we need to forget it
            GameClient.player.PlayerData.ForgetRecipe(recipe.ID);
        }

        // All rows are refreshed to reflect the purchase before the animation starts from the row.
        craftItemsList.UpdateItems(true);

        // The recipe is the row key, matching addListItem's UniqueID. The price shown is 0 for
        // recipes.
        playPurchaseAnimation(recipe, item, currencyType, price);

        // Placing a construction tells the HUD and then closes every window.
        if (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION)
        {
            if (HUD.Instance != null)
            {
                HUD.Instance.OnAllWindowsClosure();
            }

            UIWindowsManager.CloseAllWindows(AnimationTypes.TOP, true);
        }
        else if (recipe != null && recipe.IsBlockingCraft)
        {
            if (HUD.Instance != null)
            {
                HUD.Instance.OnAllWindowsClosure();
            }

            // For a blocking craft, the HUD starts crafting from OnAnimationsEnd after all windows
            // are closed.
            UIWindowsManager.OnAnimationsEnd = delegate()
            {
                HUD.Instance.StartCrafting(recipe);
            };

            UIWindowsManager.CloseAllWindows(AnimationTypes.TOP, true);
        }

        return true;
    }

    /// <summary>
    /// Plays currency animation from the appropriate button control.
    /// </summary>
    private void playPurchaseAnimation(object listItemID, Item item, Item.CurrencyTypes currencyType, long price, IAPContainer container = null)
    {
        // Finds the row keyed by listItemID. A key with no row means no animation plays.
        ShopItemsListConfigurator listItem = craftItemsList.GetItemByID(listItemID);
        if (listItem != null)
        {
            bool bVisible = false;
            // A row counts as visible when it is one of the entries at indices below View.Rows.
            // Otherwise the animation gets an offset of one ItemHeight.
            for (int i = 0; i < craftItemsList.View.Rows; ++i)
            {
                if (craftItemsList[i] == listItem)
                {
                    bVisible = true;
                    break;
                }
            }

            // Adds up the local x and y of each transform from the row's start point up to this
            // window, which gives the point in window space without scale or rotation. The start
            // point must lie under this window, because the walk only stops there. For example, a
            // point at (10, 5) in a row at (0, -120) gives (10, -115).
            Vector2 pos = Vector2.zero;
            Transform t = listItem.CachedControl.AnimationStartPoint;
            while (t != CachedTransform)
            {
                pos.x += t.localPosition.x;
                pos.y += t.localPosition.y;
                t = t.parent;
            }

            float yOffset = bVisible ? (0f) : (craftItemsList.ItemHeight);
            startPurchaseAnimation(pos, yOffset, item, currencyType, price, container);
        }
    }

    /// <summary>
    /// Starts the item purchase animation.
    /// </summary>
    private void startPurchaseAnimation(Vector2 pos, float yOffset, Item item, Item.CurrencyTypes currencyType, long price, IAPContainer container)
    {
        // One animated item is created the first time and then reused. Stopping it first lets a
        // new purchase restart the animation from the new row.
        if (animatedShopItem == null)
        {
            animatedShopItem = UI.AddUIObject<AnimatedShopItem>(AnimationPanel.cachedGameObject, AnimatedShopItemPrefab);
        }

        animatedShopItem.StopAnimation();
        // The container's icon takes priority over the item's, so item must not be null when there
        // is no container. An empty name keeps whatever texture the reused item already shows.
        string iconName = (container != null) ? (container.IconName) : (item.IconName);
        if (iconName.Length > 0)
        {
            UI.LoadDynamicTexture(animatedShopItem.DynamicTexture, "/Items/" + iconName);
        }
        Useful.RepositionXY(animatedShopItem.CachedTransform, pos.x, pos.y, true);

        // Top edge in UI units: half the screen height divided by the root multiplier. For
        // example, a height of 1080 with a multiplier of 2 gives 1080 / 2 / 2 = 270.
        float top = Screen.height / 2f / UIRoot.LogicalMultiplier;
        // Containers show their virtual-currency cost. Other purchases show the price passed in,
        // which is 0 for recipes.
        if (container != null)
        {
            animatedShopItem.SetVirtualCurrencyCost(container.CurrencyType, container.CostInVirtualCurrency);
        }
        else
        {
            animatedShopItem.SetCurrency(currencyType, price);
        }

        animatedShopItem.StartAnimation(pos.y, top, yOffset);
    }
    // end of content setup
    // content update

    public void RefreshItem(RecipeData recipe)
    {
        // Updates only the row keyed by this recipe; a null or unlisted recipe is ignored.
        if (recipe != null)
        {
            ShopItemsListConfigurator listItem = craftItemsList.GetItemByID(recipe);
            if (listItem != null)
            {
                craftItemsList.UpdateItem(listItem, true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the list for the current tab without going through the Filter setter. The header,
    /// the billing service and the scroll reset are left alone.
    /// </summary>
    public void RefreshList()
    {
        fillItemsList(true);
    }
    // end content update

    private void updateCurrency()
    {
        // Called every frame in special store mode, the only mode in which these labels are shown.
        GlobalPlayerData playerData = GlobalPlayerData.S;

        CrystalsLabel.text = playerData.Crystals.ToString();
        TokensLabel.text = playerData.GoldTokens.ToString();
        SkillPointsLabel.text = playerData.SkillPoints.ToString();
    }

    protected override void Awake()
    {
        base.Awake();

        // Static handle to the live window; OnDestroy clears it.
        Instance = this;

        // The list must exist before Start, because the first Filter assignment there fills it.
        craftItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>(VerticalItemsListView);

        // hooking on events
        CloseButton.onClickAction = onCloseButtonClick;

        // list components
        Focus.Visible = false;
        // The currency overlay, icons and labels appear only in special store mode.
        CurrencyOverlay.Visible = SpecialShopMode;
        CrystalsIcon.Visible = SpecialShopMode;
        TokensIcon.Visible = SpecialShopMode;
        SkillPointsIcon.Visible = SpecialShopMode;
        CrystalsLabel.Visible = SpecialShopMode;
        TokensLabel.Visible = SpecialShopMode;
        SkillPointsLabel.Visible = SpecialShopMode;

        // collider
        BoxCollision = GetComponent<BoxCollider2D>();
        // The collider is sized to the whole active UI area and is resized again in
        // onScreenResize.
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        bool biPhone4Resolution = false;
        // On phone resolutions the close button's collider centre is moved down by 6 units.
        if (Useful.IsPhoneResolution(out biPhone4Resolution))
        {
            UI.ChangeBoxColliderCenterY(CloseButton.BoxCollision, -6f);
        }
    }

    // Use this for initialization
    private void Start()
    {
        // header label
        HeaderLabel.text = Locale.Instance.Get((BaseModeController.Instance == null) ? ("UI/Craft") : ("UI/Shop/Header"));
        NoItemsLabel.text = string.Empty;

        // setting the filter
        bool bConstruction = false;
        // The first tab is chosen in this order: special store, ingredient listing, the requested
        // recipe's station, the requested container, then RequestedFilter. It is set before any
        // button is registered, so registerFilter can check the matching button.
        if (SpecialShopMode)
        {
            // RequestedFilter is used here only when it is SPECIAL_IAP_ITEMS; any other value
            // opens the crystals tab.
            Filter = (RequestedFilter == Filters.SPECIAL_IAP_ITEMS) ? (Filters.SPECIAL_IAP_ITEMS) : (Filters.SPECIAL_IAP_CRYSTALS);
        }
        else if (SpecialModeIngredient != null)
        {
            Filter = Filters.SPECIAL_INGREDIENT;
        }
        else if (RequestedRecipe != null)
        {
            // A station tab is used only if the player can access a construction recipe for that
            // station; otherwise the WEAPONS tab opens. For example, a STOVE recipe with no known
            // stove construction opens WEAPONS.
            switch (RequestedRecipe.Type)
            {
                case RecipeData.Types.ANVIL:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.ANVIL) ? (Filters.ANVIL) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.CAMPFIRE:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.CAMPFIRE) ? (Filters.CAMPFIRE) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.CONSTRUCTION:
                {
                    Filter = isAnyConstructionRecipeLearned() ? (Filters.CONSTRUCTION_YARD) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.FIREPLACE:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.FIREPLACE) ? (Filters.FIREPLACE) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.FUMATORY:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.FUMATORY) ? (Filters.FUMATORY) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.LAB_BENCH:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.LAB_BENCH) ? (Filters.LAB_BENCH) : (Filters.WEAPONS);
                    break;
                }

                // METAL_WORKBENCH is chosen without a learned-recipe check.
                case RecipeData.Types.METAL_WORKBENCH:
                {
                    Filter = Filters.METAL_WORKBENCH;
                    break;
                }

                case RecipeData.Types.POT_STILL:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.POT_STILL) ? (Filters.POT_STILL) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.STOVE:
                {
                    Filter = isConstructionRecipeLearned(Item.Types.STOVE) ? (Filters.STOVE) : (Filters.WEAPONS);
                    break;
                }

                case RecipeData.Types.WORKBENCH:
                {
                    // On the secondary map the workbench tab opens even without a learned
                    // workbench recipe.
                    Filter = (isConstructionRecipeLearned(Item.Types.WORKBENCH) || Useful.GetCurrentMapType() == MapTypes.SECONDARY) ? (Filters.WORKBENCH) : (Filters.WEAPONS);
                    break;
                }

                default:
                {
                    Filter = Filters.WEAPONS;
                    break;
                }
            }

            // Marks that a recipe was requested, so the disabled-tab search below runs.
            bConstruction = true;
        }
        else if (RequestedIAPContainer != null)
        {
            Filter = Filters.SPECIAL_IAP_ITEMS;
        }
        else
        {
            Filter = RequestedFilter;
        }

        // registering filters
        if (SpecialShopMode)
        {
            // Special modes register only their own tabs, none of which is a station.
            registerFilter(Filters.SPECIAL_IAP_CRYSTALS, false);
            registerFilter(Filters.SPECIAL_IAP_ITEMS, false);
        }
        else if (SpecialModeIngredient != null)
        {
            registerFilter(Filters.SPECIAL_INGREDIENT, false);
        }
        else
        {
            // lookups: recipes
            registerFilter(Filters.WEAPONS, true);
            // With a BaseModeController the tabs are shops. Without one they are crafting
            // stations, each added only when its construction is known or the map allows it.
            if (BaseModeController.Instance != null)
            {
                registerFilter(Filters.EQUIPMENT, false);
                registerFilter(Filters.ARTIFACTS, false);
                registerFilter(Filters.RESOURCES, false);
            }
            else
            {
                // lookups: construction yard
                if (isAnyConstructionRecipeLearned())
                {
                    registerFilter(Filters.CONSTRUCTION_YARD, true);
                }

                // lookups: campfire
                if (isConstructionRecipeLearned(Item.Types.CAMPFIRE))
                {
                    // The campfire tab is usable when the player is around camp and inside any
                    // active campfire, fireplace or stove, or when ShowAllRecipes is on.
                    bool bInActiveCampfire = false;
                    foreach (Campfire campfire in Campfire.AllCampfires)
                    {
                        if (campfire.HasPlayerInside && campfire.IsActive)
                        {
                            bInActiveCampfire = true;
                            break;
                        }
                    }
                    foreach (Fireplace fireplace in Fireplace.AllFireplaces)
                    {
                        if (fireplace.HasPlayerInside && fireplace.IsActive)
                        {
                            bInActiveCampfire = true;
                            break;
                        }
                    }
                    foreach (Stove stove in Stove.AllStoves)
                    {
                        if (stove.HasPlayerInside && stove.IsActive)
                        {
                            bInActiveCampfire = true;
                            break;
                        }
                    }

                    registerFilter(Filters.CAMPFIRE, (GameClient.player.PlayerData.IsAroundCamp && bInActiveCampfire) || ShowAllRecipes);
                }

                // lookups: fireplace
                if (isConstructionRecipeLearned(Item.Types.FIREPLACE))
                {
                    // The fireplace tab is usable near a fireplace or stove while the player is
                    // inside an active fireplace or stove. Being near a fireplace while inside no
                    // active one sets the flag for the disabled-tab message.
                    bool bInActiveFireplace = false;
                    foreach (Fireplace fireplace in Fireplace.AllFireplaces)
                    {
                        if (fireplace.HasPlayerInside && fireplace.IsActive)
                        {
                            bInActiveFireplace = true;
                            break;
                        }
                    }
                    foreach (Stove stove in Stove.AllStoves)
                    {
                        if (stove.HasPlayerInside && stove.IsActive)
                        {
                            bInActiveFireplace = true;
                            break;
                        }
                    }

                    if (GameClient.player.PlayerData.IsNearFireplace && !bInActiveFireplace)
                    {
                        bPlayerIsNearInactiveFireplace = true;
                    }

                    registerFilter(Filters.FIREPLACE, ((GameClient.player.PlayerData.IsNearFireplace || GameClient.player.PlayerData.IsNearStove) && bInActiveFireplace) || ShowAllRecipes);
                }

                // lookups: fumatory
                if (Useful.GetCurrentMapType() == MapTypes.PRIMARY && isConstructionRecipeLearned(Item.Types.FUMATORY))
                {
                    // The fumatory tab exists only on the primary map and is usable when the
                    // player is near one.
                    registerFilter(Filters.FUMATORY, GameClient.player.PlayerData.IsNearFumatory || ShowAllRecipes);
                }

                // lookups: anvil
                if (isConstructionRecipeLearned(Item.Types.ANVIL))
                {
                    registerFilter(Filters.ANVIL, GameClient.player.PlayerData.IsNearAnvil || ShowAllRecipes);
                }

                // lookups: pot still
                if (isConstructionRecipeLearned(Item.Types.POT_STILL))
                {
                    registerFilter(Filters.POT_STILL, GameClient.player.PlayerData.IsNearPotStill || ShowAllRecipes);
                }

                // lookups: workbench
                if (isConstructionRecipeLearned(Item.Types.WORKBENCH) || Useful.GetCurrentMapType() == MapTypes.SECONDARY)
                {
                    // The workbench tab is also usable near a metal workbench.
                    registerFilter(Filters.WORKBENCH, GameClient.player.PlayerData.IsNearWorkbench || GameClient.player.PlayerData.IsNearMetalWorkbench || ShowAllRecipes);
                }

                // lookups: secondary only stations
                if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
                {
                    // On the secondary map the lab bench tab is registered only when the player is
                    // near one or ShowAllRecipes is on, so it never appears disabled. The metal
                    // workbench tab is always registered there.
                    if (GameClient.player.PlayerData.IsNearLabBench || ShowAllRecipes)
                    {
                        registerFilter(Filters.LAB_BENCH, GameClient.player.PlayerData.IsNearLabBench || ShowAllRecipes);
                    }

                    registerFilter(Filters.METAL_WORKBENCH, GameClient.player.PlayerData.IsNearMetalWorkbench || ShowAllRecipes);
                }

                // lookups: favourites
                registerFilter(Filters.FAVOURITES, false);

                // lookups: blueprints
                if (GlobalPlayerData.S.IsSecondMapMode())
                {
                    registerFilter(Filters.BLUEPRINTS, false);
                }

                // invalid filter
                if (bConstruction)
                {
                    // Phase 1 is CraftFilterStates.DISABLED. If the tab opened for the requested
                    // recipe is registered but disabled, its station type is stored and Update
                    // shows the required-construction message. If no button matches, the value
                    // stays DEFAULT.
                    int searchingPhase = 1;
                    for (int i = 0; i < filtersList.size; ++i)
                    {
                        UICheckButton filter = filtersList[i];
                        CraftFilterData filterData = (CraftFilterData)filter.UserData;
                        if (filterData.FilterType == Filter && filter.Phase == searchingPhase)
                        {
                            unavailableConstructionType = filterData.RecipeType;
                            break;
                        }
                    }
                }
            }
        }

        // reposition the filter buttons
        FilterButtonsGroup.Reposition(true);
    }

    protected override void OnDestroy()
    {
        // When ForceClosure has already run this cleanup, the engine's call ends here.
        if (bForcedDestruction)
        {
            return;
        }
        base.OnDestroy();

        // resetting a static member
        RequestedRecipe = null;
        // The request fields are cleared so the next window opens in normal mode. RequestedFilter,
        // OnClosed and the craft flags are kept.
        RequestedIAPContainer = null;
        SpecialModeIngredient = null;
        SpecialShopMode = false;

        Instance = null;

        // Stops the billing service only if this window started it.
        if (bStartedIABService)
        {
            SoomlaStore.StopIabServiceInBg();
        }

        // Resets the shared tick counter so the next window replays the list refresh on its first
        // ticks.
        animationTickCount = 0;
    }

    protected override void Update()
    {
        base.Update();

        if (SpecialShopMode)
        {
            updateCurrency();
        }

        // Messages wait until no window is animating. A pending construction message is shown
        // before the IAP error, and at most one message appears per frame.
        if (!UIWindowsManager.IsAnimating)
        {
            if (unavailableConstructionType != RecipeData.Types.DEFAULT)
            {
                UI.ShowRequiredConstructionMessageBox(unavailableConstructionType);
                unavailableConstructionType = RecipeData.Types.DEFAULT;
            }
            else if (bShowIAPErrorMessage)
            {
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/IAP/FailureMessage"), UIMessageBox.BackgroundTypes.SUICIDE);
                bShowIAPErrorMessage = false;
            }
        }

        // Hot-key closing: nextHotKeyTime stays -1 until this window stops animating, then is set
        // 0.2 s ahead. Holding the open-craft key after that time closes the window once, and
        // float.MaxValue blocks any further trigger.
        if (nextHotKeyTime == -1f && !IsAnimating)
        {
            nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
        }
        if (nextHotKeyTime != -1f && Time.realtimeSinceStartup >= nextHotKeyTime && IsActive() && Input.GetKey(GlobalPlayerData.S.HotKeySettings.OpenCraftWindow.Code))
        {
            onCloseButtonClick(CloseButton);
            nextHotKeyTime = float.MaxValue;
        }
    }

    /// <summary>
    /// Static, so all ShopWindow instances share it; OnDestroy resets it.
    /// </summary>
    private static int animationTickCount = 0;

    protected override void tickAnimation()
    {
        base.tickAnimation();

        // The first tick does nothing. The second tick turns the list view and each row control
        // off and on once, which runs their OnDisable and OnEnable again. Later ticks do nothing.
        switch (animationTickCount)
        {
            case 0: { ++animationTickCount; break; }

            case 1:
            {
                ++animationTickCount;
                VerticalItemsListView.CachedGameObject.SetActive(false);
                VerticalItemsListView.CachedGameObject.SetActive(true);

                for (int i = 0; i < craftItemsList.ControlsList.size; ++i)
                {
                    var control = craftItemsList.ControlsList.buffer[i];

                    control.CachedGameObject.SetActive(false);
                    control.CachedGameObject.SetActive(true);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Keeps the full-screen collider matched to the active UI size before the base resize handling
    /// runs.
    /// </summary>
    protected override void onScreenResize()
    {
        // collider
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        base.onScreenResize();
    }
    // end of init

    // checks if the player can access at least one construction recipe
    private bool isAnyConstructionRecipeLearned()
    {
        BetterList<RecipeData> recipes = null;
        // With no construction recipes registered, none can be learned.
        if (!RecipesManager.S.TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out recipes))
        {
            return false;
        }

        // Returns true at the first construction recipe the player can access.
        for (int i = 0; i < recipes.size; ++i)
        {
            RecipeData recipe = recipes.buffer[i];
            if (GameClient.player.CanPlayerAccessRecipe(recipe))
            {
                return true;
            }
        }

        return false;
    }

    // checks if the player can access a construction recipe producing an item of the given type
    private bool isConstructionRecipeLearned(Item.Types type)
    {
        BetterList<RecipeData> recipes = null;
        if (!RecipesManager.S.TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out recipes))
        {
            return false;
        }

        for (int i = 0; i < recipes.size; ++i)
        {
            RecipeData recipe = recipes.buffer[i];
            if (GameClient.player.CanPlayerAccessRecipe(recipe))
            {
                // The type of the constructed item decides which station it is. Recipes whose
                // result is in no shop are ignored. For example, an accessible recipe that
                // produces an ANVIL item makes the ANVIL check true.
                Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
                if (item != null && item.Type == type)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // adds a filter button to the scroller
    private void registerFilter(Filters filterType, bool bCanFindRecipe)
    {
        // Each call adds a new button, so the tab order follows the order of registration.
        UICheckButton button = UI.AddUIObject<UICheckButton>(FilterButtonsGroup.CachedGameObject, FilterButtonPrefab);
        CraftFilterData filterData = new CraftFilterData(filterType);

        // icon/state
        button.IsChecked = (filterType == Filter);
        // The ingredient tab takes its icon from the item icons; every other tab uses the filter
        // icons.
        button.DynamicIconSubFolder = (filterType == Filters.SPECIAL_INGREDIENT) ? ("Items") : ("CraftFilters");
        // Station tabs also record their recipe type, which the required-construction message and
        // the disabled-tab search use.
        switch (filterType)
        {
            case Filters.ANVIL:
            {
                button.DynamicIcon = "anvil";
                filterData.RecipeType = RecipeData.Types.ANVIL;
                break;
            }

            case Filters.BLUEPRINTS:
            {
                button.DynamicIcon = "blueprints";
                break;
            }

            case Filters.CAMPFIRE:
            {
                button.DynamicIcon = "campfire";
                filterData.RecipeType = RecipeData.Types.CAMPFIRE;
                break;
            }

            case Filters.CONSTRUCTION_YARD:
            {
                button.DynamicIcon = "constructionYard";
                filterData.RecipeType = RecipeData.Types.CONSTRUCTION;
                break;
            }

            case Filters.FAVOURITES:
            {
                button.DynamicIcon = "favourites";
                break;
            }

            case Filters.FIREPLACE:
            {
                button.DynamicIcon = "fireplace";
                filterData.RecipeType = RecipeData.Types.FIREPLACE;
                break;
            }

            case Filters.FUMATORY:
            {
                button.DynamicIcon = "fumatory";
                filterData.RecipeType = RecipeData.Types.FUMATORY;
                break;
            }

            case Filters.IAP:
            {
                button.DynamicIcon = "IAP";
                break;
            }

            case Filters.LAB_BENCH:
            {
                // Uses the same icon as the pot still tab.
                button.DynamicIcon = "pot_still";
                filterData.RecipeType = RecipeData.Types.LAB_BENCH;
                break;
            }

            case Filters.METAL_WORKBENCH:
            {
                button.DynamicIcon = "metalWorkbench";
                filterData.RecipeType = RecipeData.Types.METAL_WORKBENCH;
                break;
            }

            case Filters.POT_STILL:
            {
                button.DynamicIcon = "pot_still";
                filterData.RecipeType = RecipeData.Types.POT_STILL;
                break;
            }

            case Filters.SPECIAL_IAP_CRYSTALS:
            {
                button.DynamicIcon = "crystal_shop";
                break;
            }

            case Filters.SPECIAL_IAP_ITEMS:
            {
                button.DynamicIcon = "IAP";
                break;
            }

            case Filters.SPECIAL_INGREDIENT:
            {
                button.DynamicIcon = SpecialModeIngredient.IconName;
                break;
            }

            case Filters.STOVE:
            {
                button.DynamicIcon = "stove";
                filterData.RecipeType = RecipeData.Types.STOVE;
                break;
            }

            case Filters.WEAPONS:
            {
                button.DynamicIcon = "recipes";
                filterData.RecipeType = RecipeData.Types.DEFAULT;
                break;
            }

            case Filters.WORKBENCH:
            {
                button.DynamicIcon = "workbench";
                filterData.RecipeType = RecipeData.Types.WORKBENCH;
                break;
            }
        }

        // lookups
        if (bCanFindRecipe)
        {
            // Usable tabs get NORMAL and add their recipe type to the lookup set.
            recipesLookupTypesSet.Add(filterData.RecipeType);
            button.Phase = (int)CraftFilterStates.NORMAL;
        }
        else if (filterType != Filters.FAVOURITES && filterType != Filters.BLUEPRINTS && filterType != Filters.IAP && filterType != Filters.SPECIAL_IAP_CRYSTALS && filterType != Filters.SPECIAL_IAP_ITEMS && filterType!=Filters.SPECIAL_INGREDIENT)
        {
            // Any other tab registered as unusable, the shop tabs included, becomes DISABLED with
            // a tinted icon. Favourites, blueprints, IAP and ingredient tabs keep the button's
            // default phase.
            button.Phase = (int)CraftFilterStates.DISABLED;
            UITexture icon = button.GetTexture(0);
            icon.color = DisabledFilterIconColor;
        }

        // final assignments
        button.UserData = filterData;
        // The handler is attached last, after the first checked state is set.
        button.onCheckAction = onFilterButtonCheck;
        filtersList.Add(button);
    }

    /// <summary>
    /// Makes the missing-product error possible only on this window's first IAP listing.
    /// </summary>
    private bool bFirstIAPItemsEnumeration = true;

    private void fillItemsList(bool bSaveScrollingPosition=false)
    {
        // The list stays locked while it is rebuilt. Every existing control is marked for a forced
        // update so reused rows redraw.
        craftItemsList.IsLocked = true;

        craftItemsList.Clear();

        for (int i=0;i<craftItemsList.ControlsList.size;++i)
        {
            craftItemsList.ControlsList.buffer[i].ForcedUpdate = true;
        }

        ShopData shop = null;
        RecipeData.Types recipeType = RecipeData.Types.DEFAULT;
        // Shop tabs map to fixed shop indices (EQUIPMENT 0, RESOURCES 1, WEAPONS 2, ARTIFACTS 3,
        // BANK 4); station tabs map to a recipe type. WEAPONS keeps recipeType DEFAULT for the
        // crafting listing.
        switch (Filter)
        {
            case Filters.ANVIL: { recipeType = RecipeData.Types.ANVIL; break; }
            case Filters.EQUIPMENT: { shop = ShopsManager.S.GetShopData(0); break; }
            case Filters.ARTIFACTS: { shop = ShopsManager.S.GetShopData(3); break; }
            case Filters.BANK: { shop = ShopsManager.S.GetShopData(4); break; }
            case Filters.CAMPFIRE: { recipeType = RecipeData.Types.CAMPFIRE; break; }
            case Filters.CONSTRUCTION_YARD: { recipeType = RecipeData.Types.CONSTRUCTION; break; }
            case Filters.FIREPLACE: { recipeType = RecipeData.Types.FIREPLACE; break; }
            case Filters.FUMATORY: { recipeType = RecipeData.Types.FUMATORY; break; }
            case Filters.LAB_BENCH: { recipeType = RecipeData.Types.LAB_BENCH; break; }
            case Filters.METAL_WORKBENCH: { recipeType = RecipeData.Types.METAL_WORKBENCH; break; }
            case Filters.POT_STILL: { recipeType = RecipeData.Types.POT_STILL; break; }
            case Filters.RESOURCES: { shop = ShopsManager.S.GetShopData(1); break; }
            case Filters.STOVE: { recipeType = RecipeData.Types.STOVE; break; }
            case Filters.WEAPONS: { shop = ShopsManager.S.GetShopData(2); break; }
            case Filters.WORKBENCH: { recipeType = RecipeData.Types.WORKBENCH; break; }
        }

        // final items check - recipes and items which are known (e.g. a recipe from a blueprint that is already learned or an artifact that is owned) will be filtered out
        if (Filter == Filters.BLUEPRINTS)
        {
            // Blueprints already assembled, or not supported in the current game mode, are
            // skipped. Those that can be assembled are listed first and the rest after them.
            tempBlueprintsList.Clear();
            foreach (var kvp in BlueprintsManager.S.BlueprintsMap)
            {
                if (GameClient.player.PlayerData.IsBlueprintAssembled(kvp.Key) || !kvp.Value.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
                {
                    continue;
                }
                else if (kvp.Value.CanBeAssembled())
                {
                    addBlueprint(kvp.Value);
                }
                else
                {
                    tempBlueprintsList.Add(kvp.Value);
                }
            }

            for (int i = 0; i < tempBlueprintsList.size; ++i)
            {
                addBlueprint(tempBlueprintsList[i]);
            }
        }
        else if (Filter == Filters.FAVOURITES)
        {
            foreach (var id in GameClient.player.PlayerData.FavouriteRecipeIDs)
            {
                // Each favourite is resolved to its result item from any shop, or from the
                // artifact descriptions if no shop has it, and to the shop that holds it.
                RecipeData recipe = RecipesManager.S[id];

                int resultShopID = -1;
                Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID, out resultShopID);
                if (item == null)
                {
                    item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
                }

                shop = ShopsManager.S.GetShopData(resultShopID);
                addListItem(shop, item, recipe);
            }
        }
        else if (Filter == Filters.IAP || Filter == Filters.SPECIAL_IAP_CRYSTALS || Filter == Filters.SPECIAL_IAP_ITEMS)
        {
            // add store items - these are not recipes!!!
            bool bShowForcedClosureError = false;
            GameModes currentGameMode = GlobalPlayerData.S.CurrentGameMode;
            // Only containers supported in the current game mode that are not special offers are
            // listed.
            foreach (var kvp in IAPData.S.ContainersMap)
            {
                // first check - the container must be supported in the current game mode and may not be a special offer
                if (!kvp.Value.SupportedGameModes.Contains(currentGameMode) || kvp.Value.IsSpecialOffer)
                {
                    continue;
                }

                // additional checks for special filters
                bool bCrystals = (filter == Filters.SPECIAL_IAP_CRYSTALS);
                // The crystals tab keeps item containers whose item is a SPECIAL of the CRYSTALS
                // type. The items tab keeps every other container. The plain IAP tab skips both
                // checks.
                bool bSpecialItems = (filter == Filters.SPECIAL_IAP_ITEMS);
                if (bCrystals || bSpecialItems)
                {
                    if (bCrystals && kvp.Value.Type != IAPContainer.EntityTypes.ITEM)
                    {
                        continue;
                    }

                    Item item = ShopsManager.S.GetAnyShopItem(kvp.Value.EntityID);
                    SpecialItem spec = (item != null && item.Type == Item.Types.SPECIAL) ? ((SpecialItem)item) : (null);
                    bool bCrystalsProduct =  (spec != null && spec.SpecialType == SpecialItem.Types.CRYSTALS);
                    // && binds tighter than ||. Entries on the crystals tab that are not crystals
                    // are skipped, and so are entries on the items tab that are.
                    if (bCrystals && !bCrystalsProduct || bSpecialItems && bCrystalsProduct)
                    {
                        continue;
                    }
                }

                // ignore cryshal packs
                if (kvp.Value.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY)
                {
                    // Only virtual-currency containers are listed; real-money ones are skipped
                    // here.
                    continue;
                }

                VirtualGood productData = null;
                if (kvp.Value.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY && !goodsMap.TryGetValue(kvp.Value, out productData))
                {
                    Debug.LogError("Can't show IAP container " + IAPIdentifiers.S.GetValue(kvp.Key) + " - virtual good is not registered!");
                    bShowForcedClosureError = true;
                    continue;
                }

                // Keyed by the container, so RequestedIAPContainer can be scrolled to later.
                AddIAPContainer(kvp.Value, productData);
            }

            // The error flag is raised only on the window's first IAP listing; Update shows the
            // message.
            if (bFirstIAPItemsEnumeration && bShowForcedClosureError)
            {
                bShowIAPErrorMessage = true;
            }
            bFirstIAPItemsEnumeration = false;
        }
        else if (Filter == Filters.SPECIAL_INGREDIENT)
        {
            // Ingredient listing order: recipes the player can craft now at a nearby station
            // first, then constructions, then the rest.
            secondaryItemsList.Clear();
            lastItemsList.Clear();

            foreach (var kvp in RecipesManager.S.RecipesMap)
            {
                RecipeData recipe = kvp.Value;

                if (!GameClient.player.CanPlayerAccessRecipe(recipe))
                {
                    continue;
                }

                // determine if the recipe contains the required ingredient
                bool bRequiresSpecialModeIngredient = false;
                // A recipe qualifies if the ingredient's ID is one of its required-ingredient
                // keys.
                foreach (var riKVP in recipe.RequiredIngredientsMap)
                {
                    if (riKVP.Key == SpecialModeIngredient.ID)
                    {
                        bRequiresSpecialModeIngredient = true;
                        break;
                    }
                }
                if (!bRequiresSpecialModeIngredient)
                {
                    continue;
                }

                int resultShopID = -1;
                Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID, out resultShopID);
                if (item == null)
                {
                    item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
                }

                // add constructions
                shop = ShopsManager.S.GetShopData(resultShopID);
                // Constructions go to the second group whether or not the player can afford them.
                if (recipe.Type == RecipeData.Types.CONSTRUCTION)
                {
                    secondaryItemsList.Add(new ListData(shop, item, recipe));
                    continue;
                }

                // collect possible item list member candidates
                bool bMissingRecipe = false;
                // Craftable now means the player has enough collectibles and is near the required
                // station.
                if (GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bMissingRecipe) && GameClient.player.IsPlayerNearRequiredConstruction(recipe))
                {
                    addListItem(shop, item, recipe);
                }
                else
                {
                    lastItemsList.Add(new ListData(shop, item, recipe));
                }
            }

            // sorted list
            for (int i = 0; i < secondaryItemsList.size; ++i)
            {
                ListData listItem = secondaryItemsList.buffer[i];
                addListItem(listItem.ShopData, listItem.Item, listItem.Recipe);
            }
            for (int i = 0; i < lastItemsList.size; ++i)
            {
                ListData listItem = lastItemsList.buffer[i];
                addListItem(listItem.ShopData, listItem.Item, listItem.Recipe);
            }
        }
        else if ((Filter == Filters.WEAPONS || Filter == Filters.CONSTRUCTION_YARD || Filter == Filters.CAMPFIRE || Filter == Filters.FIREPLACE || Filter == Filters.STOVE || Filter == Filters.FUMATORY || Filter == Filters.ANVIL || Filter == Filters.POT_STILL || Filter == Filters.WORKBENCH || Filter == Filters.METAL_WORKBENCH || Filter == Filters.LAB_BENCH) && BaseModeController.Instance == null)
        {
            // secondary items
            secondaryItemsList.Clear();

            // main items
            foreach (var recipeKVP in RecipesManager.S.RecipesMap)
            {
                // Station tabs, used only without a BaseModeController, list every accessible
                // recipe of the tab's type. Recipes the player has enough collectibles for come
                // first and the others follow. For example, WEAPONS lists the DEFAULT-type
                // recipes.
                RecipeData recipe = recipeKVP.Value;

                if (!GameClient.player.CanPlayerAccessRecipe(recipe))
                {
                    continue;
                }

                int resultShopID = -1;
                Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID, out resultShopID);
                if (item == null)
                {
                    item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
                }

                // process valid items only
                shop = ShopsManager.S.GetShopData(resultShopID);
                // Proximity to the station is not checked here, unlike in the ingredient listing.
                if (recipe.Type == recipeType)
                {
                    bool bMissingRecipe=false;
                    if (GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bMissingRecipe))
                    {
                        addListItem(shop, item, recipe);
                    }
                    else
                    {
                        secondaryItemsList.Add(new ListData(shop, item, recipe));
                    }
                }
            }

            for (int i = 0; i < secondaryItemsList.size; ++i)
            {
                ListData listItem = secondaryItemsList.buffer[i];
                addListItem(listItem.ShopData, listItem.Item, listItem.Recipe);
            }
        }
        else if (shop != null)
        {
            // normal shop items
            for (int i = 0; i < shop.ItemsList.size; ++i)
            {
                // Shop tabs list the shop's items in their stored order, with no recipe.
                Item item = shop.ItemsList.buffer[i];
                addListItem(shop, item, null);
            }
        }

        craftItemsList.IsLocked = false;
        // The empty-list message depends on the tab; stations and shops share the no-recipes text.
        NoItemsLabel.Visible = craftItemsList.ItemsCount == 0;
        if (NoItemsLabel.Visible)
        {
            switch (Filter)
            {
                case Filters.BLUEPRINTS: { NoItemsLabel.text = Locale.Instance.Get("UI/NoAvailableBlueprints"); break; }
                case Filters.FAVOURITES: { NoItemsLabel.text = Locale.Instance.Get("UI/Craft/NoFavouriteRecipes"); break; }
                case Filters.IAP:
                case Filters.SPECIAL_IAP_CRYSTALS:
                case Filters.SPECIAL_IAP_ITEMS:
                { NoItemsLabel.text = Locale.Instance.Get("UI/IAP/NoAvailablePurchases"); break; }

                default: { NoItemsLabel.text = Locale.Instance.Get("UI/Craft/NoRecipes"); break; }
            }
        }

        // Scrolls to a requested recipe or container once, then clears the request whether or not
        // it was listed.
        if (RequestedRecipe != null)
        {
            ShopItemsListConfigurator listItem = craftItemsList.GetItemByID(RequestedRecipe);
            if (listItem != null)
            {
                craftItemsList.ScrollToItem(listItem);
            }
            RequestedRecipe = null;
        }
        else if (RequestedIAPContainer != null)
        {
            ShopItemsListConfigurator listItem = craftItemsList.GetItemByID(RequestedIAPContainer);
            if (listItem != null)
            {
                craftItemsList.ScrollToItem(listItem);
            }
            RequestedIAPContainer = null;
        }
    }

    private void addListItem(ShopData shop, Item item, RecipeData recipe)
    {
        ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
        configurator.Owner = this;
        // Rows are keyed by recipe, the key that RefreshItem and playPurchaseAnimation look up.
        // Plain shop items get a null key.
        configurator.UniqueID = recipe;
        configurator.Shop = shop;
        configurator.Recipe = recipe;
        configurator.CurrentItem = item;

        craftItemsList.Add(configurator);
    }

    private void addBlueprint(BlueprintData blueprint)
    {
        ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
        configurator.Owner = this;
        // Keyed by the blueprint itself.
        configurator.UniqueID = blueprint;
        configurator.CurrentBlueprint = blueprint;

        craftItemsList.Add(configurator);
    }

    private void AddIAPContainer(IAPContainer container, VirtualGood productData)
    {
        ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
        configurator.Owner = this;
        // Keyed by the container, so it matches RequestedIAPContainer lookups.
        configurator.UniqueID = container;
        configurator.CurrentIAPContainer = container;
        configurator.IAPProductData = productData;

        craftItemsList.Add(configurator);
    }

    private void onFilterButtonCheck(UICheckButton button)
    {
        // Unchecking is ignored; only the newly checked button switches the tab.
        if (button.IsChecked)
        {
            CraftFilterData data = (CraftFilterData)button.UserData;
            // The tab switches even when it is disabled, so its recipes can still be browsed, and
            // a message then explains why. The inactive-fireplace message takes priority over the
            // stove message, which takes priority over the generic station message.
            Filter = data.FilterType;

            CraftFilterStates state = (CraftFilterStates)button.Phase;
            if (state == CraftFilterStates.DISABLED)
            {
                if (bPlayerIsNearInactiveFireplace && (data.FilterType == Filters.CAMPFIRE || data.FilterType == Filters.FIREPLACE))
                {
                    UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Shop/RequiredActiveFireplaceMessage"), UIMessageBox.BackgroundTypes.DEFAULT);
                }
                else if (bPlayerIsNearInactiveStove && (data.FilterType == Filters.CAMPFIRE || data.FilterType == Filters.FIREPLACE || data.FilterType == Filters.STOVE))
                {
                    UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Shop/RequiredActiveStoveMessage"), UIMessageBox.BackgroundTypes.DEFAULT);
                }
                else
                {
                    UI.ShowRequiredConstructionMessageBox(data.RecipeType);
                }
            }
        }
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.TOP);
    }

    public void ForceClosure()
    {
        // SpecialShopMode is read before OnDestroy resets it, so the matching HUD button can be
        // unchecked.
        bool bIsSpecialStore = SpecialShopMode;

        GameObject globject = CachedGameObject;
        // Runs the cleanup now, then sets the flag so the engine's later OnDestroy returns early.
        // This path skips Close, OnClosed and the IAP popups.
        OnDestroy();

        bForcedDestruction = true;
        Destroy(globject);

        if (HUD.Instance != null)
        {
            if (bIsSpecialStore)
            {
                HUD.Instance.SpecialStoreButton.IsChecked = false;
            }
            else
            {
                HUD.Instance.StoreButton.IsChecked = false;
            }
        }
    }

    public override void Close(AnimationTypes animationType)
    {
        // Refreshes the menu indicators and unchecks the HUD store button that matches the mode,
        // then runs the base close.
        if (IngameMenuController.Instance != null)
        {
            IngameMenuController.Instance.RefreshIndicators();
        }

        if (HUD.Instance != null)
        {
            if (SpecialShopMode)
            {
                HUD.Instance.SpecialStoreButton.IsChecked = false;
            }
            else
            {
                HUD.Instance.StoreButton.IsChecked = false;
            }
        }

        // some action may be called on shop closure, e.g. showing crafting tips for various stations
        if (OnClosed != null)
        {
            // Moved to OnAnimationsEnd and cleared so it is used only once. It replaces any
            // callback that was set there before this close.
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        // Aggregated IAP popup messages are shown on every close that goes through this method.
        GameClient.player.ShowAgregatedIAPPopupMessages();

        base.Close(animationType);
    }
}
