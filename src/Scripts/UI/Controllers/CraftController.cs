/*
 * Runs a full-screen overlay for the length of one craft or construction. AddToScene puts the
 * recipe and the optional construction placeholder into static fields before it creates the
 * prefab, and Awake reads them to fill the labels and the item icon. For construction recipes
 * Awake may also raise Time.timeScale. Each LateUpdate recomputes the remaining time and the
 * progress. Once the player's movement block count drops to zero, LateUpdate records the
 * completion, saves and destroys the overlay. Cancelling pauses the construction or cancels the
 * craft, then saves and destroys. OnDestroy shows the weapon again, restores the time scale and
 * clears the statics, so the next AddToScene starts clean.
 */
using UnityEngine;

public class CraftController : CachedMonoBehaviour
{
    public UICustomButton CraftCancelButton;
    public UICustomProgressBar ProgressBar;
    public UISprite Shadow;
    public UILabel CraftedItemHeaderLabel;
    public UILabel CraftedItemLabel;
    public UILabel CraftSpeedupLabel;
    public UILabel CraftSpeedupWarningLabel;
    public UILabel CraftTimeLabel;
    public UILabel ProgressBarLabel;
    public UILabel CancelHotKeyLabel;
    public GameObject InventoryButtonPrefab;
    public Vector2 InventoryButtonPosition = Vector2.zero;

    private UIInventoryButton inventoryButton;

    private BoxCollider2D BoxCollision;

    /// <summary>
    /// AddToScene assigns this before it creates the object, so Awake and LateUpdate can read it.
    /// OnDestroy resets it to null.
    /// </summary>
    private static RecipeData LinkedRecipe = null;

    /// <summary>
    /// When null, the overlay shows a plain craft. When set, it shows a construction: the remaining
    /// time comes from the placeholder's TTL, and cancelling pauses the construction instead of
    /// cancelling the craft.
    /// </summary>
    private static ConstructionPlaceholder LinkedPlaceholder = null;

    public static CraftController Instance { get; private set; }

    /// <summary>
    /// Assigning the statics first is what lets Awake see them. Calling this again while an overlay
    /// already exists overwrites the statics that the existing overlay reads.
    /// </summary>
    public static void AddToScene(RecipeData linkedRecipe, ConstructionPlaceholder linkedPlaceholder)
    {
        LinkedRecipe = linkedRecipe;
        LinkedPlaceholder = linkedPlaceholder;
        CraftController.Instance = UI.AddUIObject<CraftController>(UICamera.list[0].CachedGameObject, "UI/Global/CraftController");
    }

    /// <summary>
    /// Checks only the linked recipe's type, not whether a placeholder is linked.
    /// </summary>
    public static bool IsConstructionCraft
    {
        get
        {
            return CraftController.LinkedRecipe != null && CraftController.LinkedRecipe.Type == RecipeData.Types.CONSTRUCTION;
        }
    }

    /// <summary>
    /// Set only when Awake raised Time.timeScale, so OnDestroy knows whether to put the scale back
    /// to 1.
    /// </summary>
    public bool IsCraftSpeedup { get; private set; }

    public bool Visible
    {
        set
        {
            CraftCancelButton.Visible = value;
            ProgressBar.Visible = value;
            CraftedItemHeaderLabel.Visible = value;
            CraftedItemLabel.Visible = value;
            CraftSpeedupLabel.Visible = value;
            CraftSpeedupWarningLabel.Visible = value;
            ProgressBarLabel.Visible = value;
            Shadow.Visible = value;
            // The icon's overlay, overlay label and action button stay hidden even when value is
            // true. The weight label stays hidden for a construction. CraftTimeLabel and
            // CancelHotKeyLabel are left as they are.
            if (inventoryButton != null)
            {
                inventoryButton.Visible = value;
                inventoryButton.Overlay.Visible = false;
                inventoryButton.OverlayLabel.Visible = false;
                inventoryButton.ActionButton.Visible = false;
                if (CraftController.LinkedPlaceholder != null)
                {
                    inventoryButton.WeightLabel.Visible = false;
                }
            }
        }
    }

    public void CancelCraft()
    {
        // Goes through the same path as the cancel button: pause or cancel, save, then destroy the
        // overlay.
        onCraftCancelButtonClick(CraftCancelButton);
    }

    #region MonoBehaviour implementation

    private void Awake()
    {
        // Stays hidden for the overlay's whole life, because OnDestroy sets it back to false.
        WeaponBehavior.HideWeapon = true;

        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;

        // The collider is sized to match the shadow that covers the active UI area.
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

        if (CraftController.LinkedRecipe != null)
        {
            // Looks up the resulting item in the shops first and falls back to the artifact
            // descriptions.
            Item item = ShopsManager.S.GetAnyShopItem(CraftController.LinkedRecipe.ResultingItemID);
            if (item == null)
            {
                item = ArtifactsDescriptions.S.GetItemByID(CraftController.LinkedRecipe.ResultingItemID);
            }

            string idForCraftedItemStringKey = string.Empty;
            // Activation and recharge recipes use fixed title keys. Every other recipe builds its
            // key from "Recipes/" and the identifier string for the item's ID.
            switch (CraftController.LinkedRecipe.InteractionType)
            {
                case RecipeData.InteractionTypes.ACTIVATION:
                    idForCraftedItemStringKey = "UI/ActivationRecipe";
                    break;
                case RecipeData.InteractionTypes.RECHARGE:
                    idForCraftedItemStringKey = "UI/RechargeRecipe";
                    break;
                default:
                    idForCraftedItemStringKey = "Recipes/" + ItemIdentifiers.S.GetValue(item.ID);
                    break;
            }
            // Uses the localized title when that key exists; otherwise it uses the item's own
            // title.
            string title = (Locale.Instance.ContainsKey(idForCraftedItemStringKey)) ? Locale.Instance.Get(idForCraftedItemStringKey) : item.Title;

            // The localized header is formatted with an empty string as its only argument.
            CraftedItemHeaderLabel.text = string.Format(Locale.Instance.Get((CraftController.LinkedPlaceholder != null) ? "UI/Craft/ConstructedItem" : "UI/Craft/CraftedItem"), string.Empty);
            CraftedItemLabel.text = title;

            inventoryButton = UI.AddUIObject<UIInventoryButton>(CachedGameObject, InventoryButtonPrefab);
            UI.RepositionXY(inventoryButton, InventoryButtonPosition.x, InventoryButtonPosition.y);
            bool bPhoneRes;
            // On a phone resolution the amount and weight labels drop to font size 20.
            if (Useful.IsPhoneResolution(out bPhoneRes))
            {
                inventoryButton.AmountLabel.fontSize = 20;
                inventoryButton.WeightLabel.fontSize = 20;
            }

            inventoryButton.CurrentItem = item;
            // For example, an amount of 3 shows "x3", and an amount of 1 or less shows nothing.
            inventoryButton.AmountLabel.text = (CraftController.LinkedRecipe.Amount > 1) ? "x" + CraftController.LinkedRecipe.Amount : string.Empty;
            inventoryButton.IsClickable = false;
            inventoryButton.TitleLabel.Visible = false;
            inventoryButton.Overlay.Visible = false;
            inventoryButton.OverlayLabel.Visible = false;
            inventoryButton.ActionButton.Visible = false;
            if (CraftController.LinkedPlaceholder != null)
            {
                inventoryButton.WeightLabel.Visible = false;
            }

            string speedupString = string.Empty;

            // Only construction recipes can speed up time.
            if (CraftController.LinkedRecipe.Type == RecipeData.Types.CONSTRUCTION)
            {
                float xpModifier = 1;

                var timeLeft = (CraftController.LinkedPlaceholder != null) ? CraftController.LinkedPlaceholder.TTL : GameClient.player.GetCraftTime(CraftController.LinkedRecipe, out xpModifier);
                if (timeLeft > GameSettings.S.CraftTargetTime)
                {
                    // The scale makes the remaining time pass in CraftTargetTime real seconds. For
                    // example, 120 s left with a target of 30 gives a timeScale of 4, and the
                    // label shows 4. The scale is only raised when the time left exceeds the
                    // target, so it is always above 1.
                    Time.timeScale = timeLeft / GameSettings.S.CraftTargetTime;
                    speedupString = string.Format(Locale.Instance.Get("UI/Craft/CraftSpeedup"), Mathf.RoundToInt(Time.timeScale));
                    IsCraftSpeedup = true;
                }
            }

            // A sped-up craft shows the speedup text plus a warning. Otherwise the label shows the
            // plain time-left text and the warning stays empty.
            CraftSpeedupLabel.text = (speedupString.Length > 0) ? speedupString : Locale.Instance.Get("UI/CraftTTL");
            CraftSpeedupWarningLabel.text = (speedupString.Length > 0) ? Locale.Instance.Get("UI/Craft/TimeSpeedUpWarning") : string.Empty;
        }
        else
        {
            CraftedItemHeaderLabel.text = string.Empty;
            CraftedItemLabel.text = string.Empty;
            CraftSpeedupLabel.text = string.Empty;
            CraftSpeedupWarningLabel.text = string.Empty;
        }

        CancelHotKeyLabel.Visible = false;

        CraftTimeLabel.text = string.Empty;

        CraftCancelButton.Text = Locale.Instance.Get((CraftController.LinkedPlaceholder != null) ? "UI/Craft/PauseConstruction" : "UI/QTE/CancelCraft");
        // Adds the localized Cancel hotkey in parentheses after the button text.
        CraftCancelButton.Text += " (" + UI.LocalizeHotKey(GlobalPlayerData.S.HotKeySettings.Cancel.Code) + ")";
        CraftCancelButton.onClickAction = onCraftCancelButtonClick;

        // The bar starts empty; LateUpdate fills it every frame.
        ProgressBar.SetProgress(0f, 0f, 1f);

        UICamera.onScreenResize += onScreenResize;
    }

    private void OnDestroy()
    {
        WeaponBehavior.HideWeapon = false;
        // The time scale is reset only if this overlay changed it.
        if (IsCraftSpeedup)
        {
            Time.timeScale = 1f;
        }

        UICamera.onScreenResize -= onScreenResize;
        CraftController.LinkedRecipe = null;
        CraftController.LinkedPlaceholder = null;
        CraftController.Instance = null;
    }

    private void LateUpdate()
    {
        if (CraftController.LinkedRecipe != null)
        {
            float xpModifier = 1;
            var timeLeft = (CraftController.LinkedPlaceholder != null) ? CraftController.LinkedPlaceholder.TTL : GameClient.player.GetCraftTime(CraftController.LinkedRecipe, out xpModifier);
            // For a construction, xpModifier stays 1. For example, an actual craft time of 60 s
            // with 15 s left gives 0.75, and the label shows "75%". Clamp01 keeps the bar between
            // 0 and 1.
            float progress = Mathf.Clamp01(1 - timeLeft / CraftController.LinkedRecipe.GetActualCraftTime(xpModifier));

            CraftTimeLabel.text = DayController.RSecondsToString(timeLeft);
            ProgressBar.SetProgress(progress, 0, 1);
            ProgressBarLabel.text = Mathf.RoundToInt(progress * 100) + "%";
        }

        // Completion is detected by the movement block count reaching zero, not by the timer. The
        // completion is recorded as Craft or Building depending on the placeholder, the game is
        // saved, and the overlay removes itself.
        if (GameClient.player.PlayerData.MovementBlocksCount == 0)
        {
            if (HUD.Instance.SpecialSoundsSource.isPlaying)
            {
                HUD.Instance.SpecialSoundsSource.Stop();
            }

            if (CraftController.LinkedPlaceholder == null)
            {
                GameClient.player.PlayerData.CompleteSomething(CompletionType.Craft, DeathReason.SUICIDE);
            }
            else
            {
                GameClient.player.PlayerData.CompleteSomething(CompletionType.Building, DeathReason.SUICIDE);
                GameClient.player.IsBuilding = false;
            }
            GameClient.S.saveData();

            Destroy(CachedGameObject);
        }
        else if (CraftController.LinkedPlaceholder != null)
        {
            // While a construction is still running, IsBuilding is set again on every frame.
            GameClient.player.IsBuilding = true;
        }
    }

    #endregion

    private void onCraftCancelButtonClick(UICustomButton button)
    {
        // A construction is paused through the HUD. A craft cancels its QTE by recipe ID, which
        // requires LinkedRecipe to be set. Both paths then save and destroy, and OnDestroy
        // restores the shared state.
        if (CraftController.LinkedPlaceholder != null)
        {
            HUD.Instance.PauseConstruction(CraftController.LinkedPlaceholder);
        }
        else
        {
            HUD.Instance.CancelQTE(CraftController.LinkedRecipe.ID);
        }

        GameClient.S.saveData();

        Destroy(CachedGameObject);
    }

    private void onScreenResize()
    {
        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;

        // Fetches the collider again and resizes it to the new shadow size, then forces the UI
        // colliders to refresh.
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

        UI.ForceUpdateBoxColliders(CachedGameObject);
    }
}
