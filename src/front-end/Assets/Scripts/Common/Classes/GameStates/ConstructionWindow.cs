/*
 * Drives the window for a construction site. It reads the recipe named by the static Placeholder
 * and shows three ingredient slots, each comparing what the site holds against what the recipe
 * needs. The player can move materials from the inventory into the site one unit at a time or all
 * at once. Each inventory change re-runs refreshIngredients. Once every requirement is met, it
 * queues StartBuildingConstruction on the static OnClosed and closes, so building starts after the
 * close animation. Placeholder and PlaceholderTrigger must be assigned before the window wakes,
 * and OnDestroy clears them along with RequestClosure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConstructionWindow : UIWindow
{
    public UIControlsGroup IngredientsGroup;

    public UICustomButton CloseButton;
    public UICustomButton CancelConstructionButton;

    public UICustomButton UseAllMaterialsButton;

    public UITexture ItemDynamicTexture;

    public UILabel HeaderLabel;
    public UILabel ItemNameLabel;
    public UILabel MaterialsLabel;
    public UILabel CraftTimeLabel;

    public UILabel[] IngredientLabels;

    public GameObject IngredientPrefab;

    private BoxCollider2D BoxCollision;

    /// <summary>
    /// Looked up once in Awake from Placeholder.RecipeID and never reassigned afterwards.
    /// </summary>
    private RecipeData recipe;
    private Item item;

    /// <summary>
    /// Always three buttons; refreshIngredients pairs slot i and IngredientLabels[i] with the i-th
    /// entry of recipe.RequiredIngredientsMap in enumeration order.
    /// </summary>
    private List<UIInventoryButton> ingredientsList = new List<UIInventoryButton>();
    /// <summary>
    /// Cleared and refilled on each use-all click with ingredient ID to amount still missing, then
    /// passed to the not-enough message box.
    /// </summary>
    private Dictionary<int, int> tempRequirementsMap = new Dictionary<int, int>();

    private BetterList<Item> tempItemsList = new BetterList<Item>();

    /// <summary>
    /// Set by the close, cancel, use-all and withdraw handlers so repeated clicks are ignored; only
    /// the use-all path clears it again, and only when materials ran short.
    /// </summary>
    private bool bBlockInput;

    /// <summary>
    /// NGUI color opening tag built in Awake; refreshIngredients closes it with "[-]" to tint a
    /// shortfall.
    /// </summary>
    private string encodedInsufficientAmountColor = String.Empty;

    public static ConstructionPlaceholder Placeholder;
    public static ConstructionPlaceholderTrigger PlaceholderTrigger;

    /// <summary>
    /// Set from outside to ask for closure; LateUpdate acts on it only while no window animation is
    /// running.
    /// </summary>
    public static bool RequestClosure;

	/// <summary>
	/// Handed to UIWindowsManager.OnAnimationsEnd by Close and then cleared; refreshIngredients
	/// appends the build start to it.
	/// </summary>
	public static System.Action OnClosed = null;

    protected override void Awake()
    {
        base.Awake();

        // Placeholder must already be set when the window is instantiated, since its RecipeID is
        // read here.
        recipe = RecipesManager.S[Placeholder.RecipeID];
        item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

        BoxCollision = GetComponent<BoxCollider2D>();
        // Stretches the collider over the whole active UI area; onScreenResize repeats this after
        // size changes.
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        CancelConstructionButton.Text = Locale.Instance.Get("UI/Construction/CancelConstruction");
        UseAllMaterialsButton.Text = Locale.Instance.Get("UI/Construction/UseAllMaterials");

        CloseButton.onClickAction = onCloseButtonClick;
        CancelConstructionButton.onClickAction = onCancelConstructionButtonClick;
        UseAllMaterialsButton.onClickAction = onUseAllMaterialsButtonClick;

        HeaderLabel.text = Locale.Instance.Get("UI/Construction/Header");
        MaterialsLabel.text = Locale.Instance.Get("UI/Construction/Materials");
        CraftTimeLabel.text = String.Format(Locale.Instance.Get("UI/Construction/CraftTime"), DayController.RSecondsToString(recipe.GetActualCraftTime(1f)));

        encodedInsufficientAmountColor = "[" + NGUIText.EncodeColor(UIColors.Instance.InsufficientCollectiblesColor) + "]";

        // Removed in OnDestroy, and earlier in refreshIngredients once every ingredient is in
        // place.
        GameClient.player.Inventory.onChange += onPlayerInventoryChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The handler is detached only while a player still exists.
        if (GameClient.HasPlayer)
        {
            GameClient.player.Inventory.onChange -= onPlayerInventoryChanged;
        }

        UITexturesManager.Unload(ItemDynamicTexture);

        Placeholder = null;
        PlaceholderTrigger = null;

        RequestClosure = false;
    }

    void Start()
    {
        bool resolutionFlag = false;

        // On resolutions not reported as phone, both wide button labels use font size 22.
        if (!Useful.IsPhoneResolution(out resolutionFlag))
        {
            var label = CancelConstructionButton.GetLabel();
            label.fontSize = 22;

            label = UseAllMaterialsButton.GetLabel();
            label.fontSize = 22;
        }

        ItemNameLabel.text = item.Title;
        UI.LoadDynamicTexture(ItemDynamicTexture, "/Items/" + item.IconName);

        // Slots past the recipe's ingredient count hide their amount, info, weight, overlay and
        // action parts and show the unused-ingredient title at Y 0.
        for(int i = 0; i < 3; i++)
        {
            var button = UI.AddUIObject<UIInventoryButton>(IngredientsGroup.CachedGameObject, IngredientPrefab);
            button.ActionButtonClickCallback = onIngredientActionButtonClick;

            button.DisableDragAndDrop = true;
            button.IsClickable = false;

            ingredientsList.Add(button);

            if (i >= recipe.RequiredIngredientsMap.Count)
            {
                button.AmountLabel.Visible = false;
                button.InfoLabel.Visible = false;
                button.WeightLabel.Visible = false;
                button.Overlay.Visible = false;
                button.OverlayLabel.Visible = false;
                button.ActionButton.Visible = false;

                button.TitleLabel.text = Locale.Instance.Get("UI/Construction/UnusedIngredient");
                UI.RepositionY(button.TitleLabel, 0f);
            }
        }

        // Labels past the ingredient count stay hidden; refreshIngredients writes only labels for
        // real ingredients.
        for(int i = recipe.RequiredIngredientsMap.Count; i < IngredientLabels.Length; i++)
        {
            IngredientLabels[i].Visible = false;
        }

        IngredientsGroup.Reposition(true);

        // First fill. If the site already holds everything, this call closes the window
        // immediately.
        refreshIngredients();
    }

    void LateUpdate()
    {
        if (!UIWindowsManager.IsAnimating && RequestClosure)
        {
            Close();
        }
    }

    protected override void onScreenResize()
    {
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        base.onScreenResize();
    }

    /// <summary>
    /// Rebuilds every real ingredient slot from the site's stored totals and the player's
    /// inventory, and finishes the window when nothing is lacking. An ingredient whose shop item
    /// cannot be found counts as lacking, so the window stays open.
    /// </summary>
    private void refreshIngredients()
    {
        var ingredientsEnoughAmount = true;

        var i = 0;

        foreach(var requirement in recipe.RequiredIngredientsMap)
        {
            var ingredientButton = ingredientsList[i];

            var ingredient = ShopsManager.S.GetAnyShopItem(requirement.Key);

            var ingredientLabel = IngredientLabels[i];

            if (ingredient != null)
            {
                // The slot receives a clone rather than the shop lookup result itself.
                ingredient = ingredient.Clone();

                ingredientButton.CurrentItem = ingredient;

                ingredientButton.Overlay.Visible = false;
                ingredientButton.OverlayLabel.Visible = false;

                var requiredAmount = requirement.Value;
                var currentAmount = Placeholder.GetTotalAmount(requirement.Key);

                // The inventory is searched only while the site is short. The action button
                // appears only when the player also holds at least one stack of that ID.
                var lackRequirementItems = currentAmount < requiredAmount ? GameClient.player.Inventory.GetItemsByID(ingredient.ID) : null;

                ingredientButton.ActionButton.Visible = lackRequirementItems != null && lackRequirementItems.Count > 0;

                if (ingredientButton.ActionButton.Visible)
                {
                    ingredientButton.ActionButton.Text = Locale.Instance.Get("UI/Construction/UseMaterial");
                }

                var totalPlayerAmount = GameClient.player.Inventory.GetTotalAmount(ingredient.ID);

                // Player's total, e.g. "x7"; blank when the player has none.
                ingredientButton.AmountLabel.text = totalPlayerAmount > 0 ? "x" + totalPlayerAmount : String.Empty;

                var itemRequiredAmount = String.Empty;

                // With 5 required and 3 stored, the line reads 3 / 5 with the 5 wrapped in the
                // insufficient-amount color; at 5 or more stored the 5 is plain.
                if (currentAmount < requiredAmount)
                {
                    itemRequiredAmount = encodedInsufficientAmountColor + requiredAmount + "[-]";
                }
                else
                {
                    itemRequiredAmount = requiredAmount.ToString();
                }

                ingredientLabel.text = Locale.Instance.Get("UI/Construction/MaterialsUsed") + "\n" + currentAmount + " / " + itemRequiredAmount;

                if (currentAmount < requiredAmount)
                {
                    ingredientsEnoughAmount = false;
                }
            }
            else
            {
                ingredientsEnoughAmount = false;
            }

            i++;
        }

        // Everything is met. The inventory handler is detached first so further changes cannot
        // re-enter this path. The build start is then queued on OnClosed, and Close passes it to
        // the window manager.
        if (ingredientsEnoughAmount)
        {
            if (GameClient.HasPlayer)
            {
                GameClient.player.Inventory.onChange -= onPlayerInventoryChanged;
            }

            OnClosed += () =>
            {
                // Runs after the close animations and reads the static Placeholder at that moment.
                GameClient.player.StartBuildingConstruction(Placeholder, item, recipe);
            };

            Close();
        }
    }

    private void onPlayerInventoryChanged()
    {
        refreshIngredients();
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        if (bBlockInput)
        {
            return;
        }

        bBlockInput = true;

        Close();
    }

    /// <summary>
    /// Moves one unit of the first matching inventory stack into the site: a single-unit clone goes
    /// to Placeholder and that stack's Amount drops by one. It never sets bBlockInput, so it can be
    /// clicked repeatedly.
    /// </summary>
    private void onIngredientActionButtonClick(UICustomButton button)
    {
        if (bBlockInput)
        {
            return;
        }

        var ingredientButton = (UIInventoryButton)button;

        var items = GameClient.player.Inventory.GetItemsByID(ingredientButton.CurrentItem.ID);

        if (items != null && items.Count > 0)
        {
            var ingredient = items[0].Clone();
            ingredient.Amount = 1;

            Placeholder.AddItem(ingredient);
            items[0].Amount--;
        }
    }

    /// <summary>
    /// Returns everything stored in the site to the inventory, destroys the trigger's game object
    /// and closes.
    /// </summary>
    private void onCancelConstructionButtonClick(UICustomButton button)
    {
        if (bBlockInput)
        {
            return;
        }

        bBlockInput = true;

        // The loop exits only when Placeholder.ItemsCount is zero; each pass hands the first
        // stored item to Inventory.AddItem.
        while (Placeholder.ItemsCount > 0)
        {
            GameClient.player.Inventory.AddItem(Placeholder[0]);
        }

        UnityEngine.Object.Destroy(PlaceholderTrigger.CachedGameObject);

        Close();
    }

    /// <summary>
    /// Covers every shortfall from the player's items in one pass and reports what is still
    /// missing.
    /// </summary>
    private void onUseAllMaterialsButtonClick(UICustomButton button)
    {
        if (bBlockInput)
        {
            return;
        }

        bBlockInput = true;

        var notEnoughIngredients = false;

        tempRequirementsMap.Clear();

        foreach(var requirement in recipe.RequiredIngredientsMap)
        {
            var currentAmount = Placeholder.GetTotalAmount(requirement.Key);

            var lackRequirementsAmount = requirement.Value - currentAmount;

            // Ingredients already satisfied or exceeded are skipped.
            if (lackRequirementsAmount <= 0)
            {
                continue;
            }

            GameClient.player.TakePlayerItems(requirement.Key, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref lackRequirementsAmount);

            // Example: 5 required and 2 stored gives a shortfall of 3. If TakePlayerItems leaves
            // lackRequirementsAmount at 1, missedRequirements = 5 - 2 - 1 = 2, and two single-unit
            // clones are added to the site.
            var missedRequirements = requirement.Value - currentAmount - lackRequirementsAmount;

            var ingredient = ShopsManager.S.GetAnyShopItem(requirement.Key);

            // With ShopWindow.NoCraftLimits set, the number of clones added is the shortfall left
            // after the take instead.
            if (ShopWindow.NoCraftLimits)
            {
                missedRequirements = lackRequirementsAmount;
            }

            for(var i = 0; i < missedRequirements; i++)
            {
                var clonedIngredient = ingredient.Clone();
                clonedIngredient.Amount = 1;

                Placeholder.AddItem(clonedIngredient);
            }

            if (lackRequirementsAmount > 0)
            {
                tempRequirementsMap.Add(requirement.Key, lackRequirementsAmount);
                notEnoughIngredients = true;
            }
        }

        // May close the window if every requirement is now met. Otherwise, when something is
        // short, input is unblocked and the dialog lists tempRequirementsMap for the resulting
        // item.
        refreshIngredients();

        if (notEnoughIngredients)
        {
            bBlockInput = false;

            UI.ShowNotEnoughIngredientsMessageBox(tempRequirementsMap, recipe.ResultingItemID);
        }
    }

    /// <summary>
    /// Returns all stored items to the inventory and redraws the slots without closing.
    /// </summary>
    private void onWithdrawMaterialsButtonClick(UICustomButton button)
    {
        if (bBlockInput)
        {
            return;
        }

        bBlockInput = true;

        while (Placeholder.ItemsCount > 0)
        {
            GameClient.player.Inventory.AddItem(Placeholder[0]);
        }

        refreshIngredients();
    }

	/// <summary>
	/// Moves any pending OnClosed callback to UIWindowsManager.OnAnimationsEnd and clears the
	/// static so it fires once, then runs the base close.
	/// </summary>
	public override void Close(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.FADE_AND_SCALE)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
