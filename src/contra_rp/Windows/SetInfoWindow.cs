using UnityEngine;

/// <summary>
/// Set information window
/// </summary>
public class SetInfoWindow : UIWindow
{
    #region Inspector variables

    /// <summary>
    /// Action button
    /// </summary>
    public UICustomButton ActionButton;

    /// <summary>
    /// Items group
    /// </summary>
    public UIControlsGroup ItemsGroup;

    /// <summary>
    /// Hilight
    /// </summary>
    public UISprite Hilight;

    /// <summary>
    /// Table header
    /// </summary>
    public UISprite TableHeader;

    /// <summary>
    /// Table background
    /// </summary>
    public UISprite TableBackground;

    /// <summary>
    /// Header label
    /// </summary>
    public UILabel HeaderLabel;

    /// <summary>
    /// Item info prefab
    /// </summary>
    public GameObject ItemInfoPrefab;

    #endregion

    #region Variables

    /// <summary>
    /// Purgatory set to display
    /// </summary>
    static DayShopData PurgatorySet = null;

    /// <summary>
    /// IAP set to display
    /// </summary>
    static IAPContainer IAPSet = null;

    /// <summary>
    /// Hilight collision area
    /// </summary>
    private BoxCollider2D BoxCollision;

    /// <summary>
    /// List of recipes
    /// </summary>
    BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

    #endregion

    /// <summary>
    /// Shows window
    /// </summary>
    public static void Show(DayShopData purgatorySet, IAPContainer iapSet)
    {
        // Both statics are set before opening, because Awake reads them. At least one must be
        // non-null, since Awake reads IAPSet.Title when PurgatorySet is null.
        PurgatorySet = purgatorySet;
        IAPSet = iapSet;

        UIWindowsManager.OpenWindow<SetInfoWindow>();
    }

    #region UI overrides

    /// <summary>
    /// Called when object is initialised
    /// </summary>
    protected override void Awake()
    {
        // Call base
        base.Awake();

        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        // Get collision area
        BoxCollision = GetComponent<BoxCollider2D>();

        // Resize collision area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Update header
        HeaderLabel.text = PurgatorySet != null ? PurgatorySet.Title : IAPSet.Title;
        // Only IAP sets get the premium header colour.
        if (IAPSet != null)
            HeaderLabel.color = UIColors.Instance.PremiumItemColor;

        // Assigm action button callback
        ActionButton.onClickAction = onActionButtonClick;

        // Fill set items list
        fillSetItems();
    }

    /// <summary>
    /// Called when object is being destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        // Call base
        base.OnDestroy();

        // Reset static
        PurgatorySet = null;
        // Cleared so a later opening cannot show this set.
        IAPSet = null;
    }

    #endregion

    /// <summary>
    /// Called on the frame when a script is enabled just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        // Update button text
        ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
    }

    #region Logic

    /// <summary>
    /// Fill set items
    /// </summary>
    void fillSetItems()
    {
        // When both sets are given, the purgatory set takes priority.
        if (PurgatorySet != null)
        {
            // Loop thtough all set items and assign them into set list
            for (int i = 0; i < PurgatorySet.SetItems.Count; i++)
            {
                DayShopData setItem = PurgatorySet.SetItems[i];
                addRequiredIngredient(setItem.EntityID, setItem.Amount);
            }
        }
        else if (IAPSet != null)
        {
            // Loop thtough all set items and assign them into set list
            for (int i = 0; i < IAPSet.SetItems.Count; i++)
            {
                IAPContainer setItem = IAPSet.SetItems[i];
                addRequiredIngredient(setItem.EntityID, setItem.Amount);
            }
        }

        // Update position of required ingredients group
        ItemsGroup.Reposition(true);
    }

    /// <summary>
    /// Add required ingredient
    /// </summary>
    /// <param name="itemID">Item ID</param>
    /// <param name="amount">Amount</param>
    private void addRequiredIngredient(int itemID, int amount)
    {
        // Get item
        Item item = ShopsManager.S.GetAnyShopItem(itemID);
        // Falls back to artifact descriptions when no shop sells the item. The code below assumes
        // one of the two lookups succeeds.
        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(itemID);
        }

        // Add required ingredient info object
        UIRequiredIngredientInfo requiredIngredientInfo = UI.AddUIObject<UIRequiredIngredientInfo>(ItemsGroup.CachedGameObject, ItemInfoPrefab);

        // Load dynamic icon
        UI.LoadDynamicTexture(requiredIngredientInfo.DynamicTexture, "/Items/" + item.IconName);

        // Assign item id
        requiredIngredientInfo.DataID = itemID;

        // Update item name
        requiredIngredientInfo.PostfixLabel.text = item.Title + " x " + amount;

        // Update label color related to item type
        requiredIngredientInfo.PostfixLabel.color = item.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;

        // Configure info button
        requiredIngredientInfo.ActionButton.Visible = true;
        requiredIngredientInfo.AdditionalLabel.Visible = false;
        requiredIngredientInfo.ActionButton.Text = Locale.Instance.Get("UI/Inventory/Info");
        requiredIngredientInfo.ActionButton.onClickAction = onItemInfoActionButtonClick;
        // The info object is stored so the click handler can recover its DataID.
        requiredIngredientInfo.ActionButton.UserData = requiredIngredientInfo;
    }

    /// <summary>
    /// Called when screen resolution is changed
    /// </summary>
    protected override void onScreenResize()
    {
        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        // Resize collison area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Call base 
        base.onScreenResize();
    }

    #endregion

    #region Events

    /// <summary>
    /// Item info action button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onItemInfoActionButtonClick(UICustomButton button)
    {
        // Validate UI object
        UIRequiredIngredientInfo requiredIngredientInfo = (UIRequiredIngredientInfo)button.UserData;
        // A null UserData passes the cast and returns here. A value of another type makes the cast
        // throw.
        if (requiredIngredientInfo == null)
        {
            // Return
            return;
        }

        // Get item
        Item item = ShopsManager.S.GetAnyShopItem(requiredIngredientInfo.DataID);
        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(requiredIngredientInfo.DataID);
        }

        // The list is reused across clicks, so it is cleared before each lookup.
        recipesList.Clear();
        RecipesManager.S.FindRecipes(item.ID, null, ref recipesList);
        // The chosen recipe is stored on the static before the information window is shown.
        ItemInfoWindow.CurrentItemRecipe = RecipesManager.S.SelectOptimalRecipe(ref recipesList);

        // Show item information window
        UI.ShowItemInformationWindow(item);
    }

    /// <summary>
    /// Action button callback
    /// </summary>
    /// <param name="button">Button</param>
    private void onActionButtonClick(UICustomButton button)
    {
        // Close window
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    #endregion
}
