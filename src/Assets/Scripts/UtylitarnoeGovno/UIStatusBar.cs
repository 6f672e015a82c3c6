/*
 * Shows the player's health, radiation, experience and level, both currencies and carried weight
 * on the HUD status bar. The public Update methods write the labels and also cache hitPoints and
 * radiation. LateUpdate reads those cached values every frame to pulse the health and radiation
 * icons through two interpolators, and turns currency labels back to white when a highlight set by
 * OnItemPurchase runs out. Awake subscribes the weight refresh to inventory and strength changes,
 * and OnDestroy unsubscribes it. The bank and settings buttons open windows through
 * UIWindowsManager, then uncheck themselves at once so they behave as push buttons.
 */
using UnityEngine;

using System;

using Debuffs;

public class UIStatusBar : CachedMonoBehaviour {
    public Color PurchaseHilightColor = Color.white;
    public Color BankPurchaseHilightColor = Color.green;
    /// <summary>
    /// Threshold in percent, compared with radiation, which UpdateRadiation scales to 0–100 of the
    /// controller's maximum.
    /// </summary>
    public const int HighRadiation = 80;
    /// <summary>
    /// Lower bound of the pulsing icon alpha: alpha = MinIconsAlpha + (1 - MinIconsAlpha) * v, so
    /// with 0.6 and v = 0.5 the icon shows at 0.8.
    /// </summary>
    public float MinIconsAlpha = 0.6f;
    public UISprite Background;
    public UISprite HealthIcon;
    public UISprite RadiationIcon;
    public UILabel PlayerExperienceLabel;
    public UILabel PlayerLevelLabel;
    public UILabel PlayerHealthLabel;
    public UILabel PlayerRadiationLabel;
    public UILabel HardCurrencyLabel;
    public UILabel SoftCurrencyLabel;
    public UILabel WeightLabel;
    public UICheckButton AddCurrencyButton;
    public UICheckButton SettingsButton;
	public UICustomButton DebugConsoleButton;
    public UICustomProgressBar ExperienceBar;
    public UICustomProgressBar WeightBar;

    /// <summary>
    /// Set only by AddToScene and cleared in OnDestroy.
    /// </summary>
    public static UIStatusBar Instance { get; private set; }

    private UIPanel StatusBarPanel;
    /// <summary>
    /// Lets the first LateUpdate pass before the panel's widgets are marked static.
    /// </summary>
    private bool bFirstUpdate = true;
    private CustomInterpolator healthIconInterpolator;
    private CustomInterpolator radiationIconInterpolator;
    /// <summary>
    /// Expiry moments on the realtimeSinceStartup clock; 0 means no highlight is pending.
    /// </summary>
    private float softCurrencyLabelColorChangeTime;
    private float hardCurrencyLabelColorChangeTime;
    /// <summary>
    /// When true the interpolator value is used as is for the icon alpha, when false it is used as
    /// 1 minus the value.
    /// </summary>
    private bool bReverseHealthInterpolatorMode;
    private bool bReverseRadiationInterpolatorMode;
    /// <summary>
    /// Cached by UpdateHealth and UpdateRadiation and read only by LateUpdate; radiation holds a
    /// percentage, not the raw amount.
    /// </summary>
    private int hitPoints;
    private int radiation;

    public static void AddToScene() {
        // Builds the status bar from the given resource path under the first UI camera's object.
        Instance = UI.AddUIObject<UIStatusBar>(UICamera.list[0].CachedGameObject, "UI/Global/StatusBar");
    }
    public bool Visible { set { CachedGameObject.SetActive(value); } }
    
    private void Awake() {
        StatusBarPanel = GetComponent<UIPanel>();
        // Stretches the background across the root's active width.
        Background.width = UIRoot.Root.activeWidth;

        // Separate interpolators on the same curve, so the health and radiation pulses start and
        // stop independently.
        healthIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
        radiationIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);

        AddCurrencyButton.onCheckAction = onBankButtonCheck;
        SettingsButton.onCheckAction = onSettingsButtonCheck;
        // Weight display is refreshed on inventory changes and on strength changes, since both
        // feed updateWeight.
        GameClient.player.Inventory.onChange += updateWeight;
		GameClient.player.PlayerData.OnStrChange += updateWeight;
    }
    private void Start() {
        PlayerHealthLabel.Alias = null;
        PlayerRadiationLabel.Alias = null;
    }
    private void OnDestroy() {
        // Unsubscribes only while a player still exists, because the handlers hang off
        // GameClient.player.
        if (GameClient.HasPlayer) {
            GameClient.player.Inventory.onChange -= updateWeight;
		    GameClient.player.PlayerData.OnStrChange -= updateWeight;
        }

        Instance = null;
    }

    private void LateUpdate() {
        // The first call leaves the panel untouched; every later call sets widgetsAreStatic to
        // true if it is not already.
        if (bFirstUpdate) {
            bFirstUpdate = false;
        } else if (!StatusBarPanel.widgetsAreStatic) {
            StatusBarPanel.widgetsAreStatic = true;
        }
        
        // In god mode the health pulse is stopped and the icon is restored to full alpha.
        if (FPSPlayer.GodMode) {
            if (healthIconInterpolator.IsActive) {
                HealthIcon.alpha = 1f;
                healthIconInterpolator.Stop();
            }
        } else if (hitPoints <= GameSettings.S.HUDCriticalPlayerHealthValue && !healthIconInterpolator.IsActive) {
            healthIconInterpolator.Start();
            bReverseHealthInterpolatorMode = HealthIcon.alpha < 1f;
        } else if (hitPoints > GameSettings.S.HUDCriticalPlayerHealthValue && (healthIconInterpolator.IsActive || HealthIcon.alpha < 1f)) {
            bReverseHealthInterpolatorMode = true;
            if (!healthIconInterpolator.IsActive) {
                healthIconInterpolator.Start();
            }
        }

        if (healthIconInterpolator.IsActive) {
            float v = healthIconInterpolator.GetValue();
            if (!bReverseHealthInterpolatorMode) {
                v = 1f - v;
            }
            HealthIcon.alpha = MinIconsAlpha + (1f - MinIconsAlpha) * v;
        }

        // Same pulsing logic as health but driven by the HighRadiation percentage, with no
        // god-mode exception.
        if (radiation >= HighRadiation && !radiationIconInterpolator.IsActive) {
			radiationIconInterpolator.Start();
			bReverseRadiationInterpolatorMode = RadiationIcon.alpha < 1f;
		} else if (radiation < HighRadiation && (radiationIconInterpolator.IsActive || RadiationIcon.alpha < 1f)) {
			bReverseRadiationInterpolatorMode = true;
            if (!radiationIconInterpolator.IsActive) {
                radiationIconInterpolator.Start();
            }
        }

		if (radiationIconInterpolator.IsActive) {
			float v = radiationIconInterpolator.GetValue();
			if (!bReverseRadiationInterpolatorMode) {
				v = 1f - v;
			}
			RadiationIcon.alpha = MinIconsAlpha + (1f - MinIconsAlpha) * v;
		}

        // Once the highlight time has passed, the label goes back to white and the timer is reset
        // to 0 so this runs only once.
        if (softCurrencyLabelColorChangeTime > 0f && Time.realtimeSinceStartup >= softCurrencyLabelColorChangeTime) {
            softCurrencyLabelColorChangeTime = 0f;
            SoftCurrencyLabel.color = Color.white;
        }

        if (hardCurrencyLabelColorChangeTime > 0f && Time.realtimeSinceStartup >= hardCurrencyLabelColorChangeTime) {
            hardCurrencyLabelColorChangeTime = 0f;
            HardCurrencyLabel.color = Color.white;
        }
    }

    public void UpdateSoftCurrency() {
        SoftCurrencyLabel.text = GameClient.player.PlayerData.SoftCurrency.ToString();
    }

    public void UpdateHardCurrency() {
        HardCurrencyLabel.text = GameClient.player.PlayerData.HardCurrency.ToString();
    }

    public void UpdateExperience() {
        PlayerExperienceLabel.text = GameClient.player.PlayerData.Experience.ToString();
        PlayerLevelLabel.text = GameClient.player.PlayerData.Level.ToString();

        // Progress within the current level, e.g. current level needs 100, next needs 300,
        // experience 200: e = 100, n = 200, progress 0.5. If there is no next level entry the bar
        // stays full at 1.
        LevelData curLevelData = LevelupData.S[GameClient.player.PlayerData.Level];
        LevelData nextLevelData = LevelupData.S[GameClient.player.PlayerData.Level + 1];
        float progress = 1f;

        if (nextLevelData != null) { 
            // The values are taken as double so the division gives a fraction.
            double e = GameClient.player.PlayerData.Experience - curLevelData.NeededExperience;
            double n = nextLevelData.NeededExperience - curLevelData.NeededExperience;

            progress = (float)(e / n);      
        }

        ExperienceBar.SetProgress(progress, 0f, 1f, false);
    }

    public void UpdateHealth() {
        // While a BaseModeController exists health is fixed at 100; otherwise it is FPSPlayer's
        // hitPoints rounded to an int. An invulnerable player shows the infinity sign instead of a
        // number.
        hitPoints = BaseModeController.Instance != null ? 100 : Mathf.RoundToInt(FPSPlayer.Instance.hitPoints);
        PlayerHealthLabel.text = BaseModeController.Instance == null && FPSPlayer.Instance.IsInvulnerable ? ('\u221E').ToString() : hitPoints.ToString();
        
        // Critical is checked before low, so the lower tier wins; in god mode the color is always
        // normal.
        if (!FPSPlayer.GodMode && hitPoints <= GameSettings.S.HUDCriticalPlayerHealthValue) {
            PlayerHealthLabel.color = UIColors.Instance.CrititcalPlayerHealthColor;
        } else if (!FPSPlayer.GodMode && hitPoints <= GameSettings.S.HUDLowPlayerHealthValue) {
            PlayerHealthLabel.color = UIColors.Instance.LowPlayerHealthColor;
        } else {
            PlayerHealthLabel.color = UIColors.Instance.NormalPlayerHealthColor;
        }
  }

    public void UpdateRadiation() {
        RadiationController rc = RadiationController.Contoroller;
        if (rc != null) {
            // Percentage of the maximum, e.g. 40 of 50 gives 80, which reaches HighRadiation.
            // Without a controller the previous label and cached value are left as they were.
            radiation = Mathf.RoundToInt(rc.CurrentRadiation / rc.MaxRadiation * 100f);
            PlayerRadiationLabel.text = radiation + "%";
            PlayerRadiationLabel.color = radiation >= HighRadiation ? UIColors.Instance.HighRadiationColor : UIColors.Instance.NormalRadiationColor;
        }
    }

    public void updateWeight() {
        // Current weight is divided by 1000 and shown with one decimal against StrengthValue, e.g.
        // 12345 and 20 give "12.3/ 20" followed by the localized unit. The bar uses StrengthValue
        // as its maximum.
        WeightLabel.text = (GameClient.player.Inventory.CurrentWeight / 1000f).ToString("0.0") + "/ " + GameClient.player.PlayerData.StrengthValue.ToString("0") + " " + Locale.Instance.Get("UI/Characteristics/Kg");
        WeightBar.SetProgress(GameClient.player.Inventory.CurrentWeight / 1000f, 0f, GameClient.player.PlayerData.StrengthValue, false);
    }

    /// <summary>
    /// Highlights the matching currency label, in the bank color or the normal purchase color,
    /// until the configured duration elapses; any other currency type is ignored.
    /// </summary>
    public void OnItemPurchase(Item.CurrencyTypes currency, long price, bool bBankPurchase) {
        switch (currency) {
            case Item.CurrencyTypes.Ingame:
                SoftCurrencyLabel.Alias = null;
                SoftCurrencyLabel.color = bBankPurchase ? BankPurchaseHilightColor : PurchaseHilightColor;
                softCurrencyLabelColorChangeTime = Time.realtimeSinceStartup + GameSettings.S.UIStatusBarCurrencyHilightDuration;
                break;
            case Item.CurrencyTypes.Real:
                HardCurrencyLabel.Alias = null;
                HardCurrencyLabel.color = bBankPurchase ? BankPurchaseHilightColor : PurchaseHilightColor;
                hardCurrencyLabelColorChangeTime = Time.realtimeSinceStartup + GameSettings.S.UIStatusBarCurrencyHilightDuration;
                break;
        }
    }

    /// <summary>
    /// If a shop window is already open it is switched to the bank filter. Otherwise the shop is
    /// opened on the bank filter after the current window animations end.
    /// </summary>
    private void onBankButtonCheck(UICheckButton button) {
        if (button.IsChecked) {
            InventoryWindow invWindow = HUD.Instance != null ? UIWindowsManager.GetOpenedWindow<InventoryWindow>() : null;
            ShopWindow shopWindow = UIWindowsManager.GetOpenedWindow<ShopWindow>();

            if (shopWindow != null) {
                shopWindow.SwitchToMode(ShopWindow.Filters.BANK);
            } else {
                Action openShopWindow = () => { 
                    ShopWindow.RequestedFilter = ShopWindow.Filters.BANK;
                    UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
                };

                // When the inventory is open, its HUD button is unchecked and the open action is
                // added to OnAnimationsEnd. Otherwise OnAnimationsEnd is replaced outright and
                // every window is closed first.
                if (invWindow != null) {
                    HUD.Instance.InventoryButton.IsChecked = false;

                    UIWindowsManager.OnAnimationsEnd += openShopWindow;
                } else {
                    if (HUD.Instance != null) {
                        HUD.Instance.OnAllWindowsClosure();
                    }
                    
                    UIWindowsManager.OnAnimationsEnd = openShopWindow;

                    UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE);
                }
            }

            // Unchecks the button right away so the next press fires the check action again.
            AddCurrencyButton.IsChecked = false;
        }
    }

    private void onSettingsButtonCheck(UICheckButton button) {
        if (button.IsChecked) {
            UIWindowsManager.OpenWindow<SettingsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
            // Unchecked immediately, like the bank button, so it works as a push button.
            SettingsButton.IsChecked = false;
        }
    }
}
