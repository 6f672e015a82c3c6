/*
 * Static helpers for the game's NGUI-based interface: aspect-ratio and coordinate conversion,
 * widget and collider sizing, localized message boxes and tips, purchase and revival flows, task
 * icons, quest focusing and text formatting. Most message helpers fill a UIMessageBoxSettings with
 * localized strings and button callbacks, then pass it to UIMessageBox.Show. There are three
 * pieces of shared static state: a nesting counter behind IsInputBlocked, a lazily built map of
 * tip keys per map type, and a map that sums picked-up items. Items are summed between
 * StartItemsAggregation and FinishItemsAggregationAndShowPopupMessages, which must be called in
 * that order, and each true set on IsInputBlocked should be matched by a later false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Soomla.Store;

public static class UI {
	#region  STATIC MEMBERS

	/// <summary>
	/// Logical canvas size. ConfigureBackgroundTexture scales 4:3 backgrounds by the texture's
	/// share of this size, and ConvertPositionToUIPosition uses LogicalHeight to move screen
	/// coordinates into the UI's range.
	/// </summary>
	public const float LogicalWidth = 1024;
	public const float LogicalHeight = 768;

	public const float HalfLogicalWidth = LogicalWidth / 2;
	public const float HalfLogicalHeight = LogicalHeight / 2;

	public const int ItemCharacteristicsLimit = 8;

	public static Color DarkGreyColor = new Color(0.25f, 0.25f, 0.25f, 1f);

    public const char Bullet = '•';

    public const char Infinity = '∞';

    /// <summary>
    /// Values returned by GetAspectRatio; UNKNOWN covers every resolution whose truncated ratio
    /// matches none of the four listed ratios.
    /// </summary>
    public enum AspectRatios {
		ASPECT_RATIO_UNKNOWN	= 0,
		ASPECT_RATIO_4_3		= 1,
		ASPECT_RATIO_5_4		= 2,
		ASPECT_RATIO_16_10		= 3,
		ASPECT_RATIO_16_9		= 4,
	}

	/// <summary>
	/// ConfigurePurchaseButton writes the numeric value straight into UICustomButton.Phase, so
	/// these numbers select the button's phase and must stay in step with how the button's phases
	/// are ordered.
	/// </summary>
	public enum PurchaseButtonPhases {
		REAL_MONEY_CAN_AFFORD		= 0,
		REAL_MONEY_CAN_NOT_AFFORD	= 1,
		SKILL_POINTS_CAN_AFFORD		= 2,
		SKILL_POINTS_CAN_NOT_AFFORD	= 3,
		GOLD_TOKENS_CAN_AFFORD		= 4,
		GOLD_TOKENS_CAN_NOT_AFFORD	= 5,
		CRYSTALS_CAN_AFFORD	        = 6,
		CRYSTALS_CAN_NOT_AFFORD	    = 7,
	}

	// These messages are used to show popup messages when items are picked up or expire.
	public enum AggregationMessages {
		PICKUP,
		EXPIRATION,
	}

	/// <summary>
	/// Nesting count behind IsInputBlocked; zero means input is free.
	/// </summary>
	private static int			blocksCounter		= 0;
	/// <summary>
	/// Maps an item ID to the summed amount collected between StartItemsAggregation and
	/// FinishItemsAggregationAndShowPopupMessages.
	/// </summary>
	private static Dictionary<int, int>				tempItemsMap			= new Dictionary<int, int>();
	/// <summary>
	/// Tip localization keys per map type, filled once by initializeTips; only PRIMARY and
	/// SECONDARY ever get an entry.
	/// </summary>
	private static Dictionary<MapTypes, List<string>>	tipLocalizationKeysMap	= new Dictionary<MapTypes, List<string>>();

	/// <summary>
	/// Works as a counter rather than a flag, so several callers can block input at once. Each true
	/// adds one, each false removes one, and input stays blocked until every blocker has released.
	/// Example: two sets of true followed by one false leave the count at 1, so input is still
	/// blocked.
	/// </summary>
	public static bool IsInputBlocked {
        get { return blocksCounter > 0; }
        set {
            if (value) {
                blocksCounter++;
            }
            else {
                // A false with nothing to release leaves the count at zero and only logs a
                // warning, so unpaired releases can't drive the count negative.
                if (blocksCounter > 0) {
                    blocksCounter--;
                }
                else {
                    Debug.LogWarning("Warning! Invalid input blocking logic detected!");
                }
            }
        }
	}
	#endregion


	#region  FUNCTIONALITY

	/// <summary>
	/// Returns the currently used aspect ratio.
	/// </summary>
	public static AspectRatios GetAspectRatio() {
		// Reads the physical screen size, so the result depends on the device resolution and not
		// on the UI root.
		int width = Screen.width;
		int height = Screen.height;

		// Achtung! iPad Mini 2 bug workaround!
		if ((width == 1024 && height == 600) ||
			(width == 1280 && height == 768)) {
			// These two resolutions give truncated ratios of 170 and 166, which match none of the
			// targets below. They are therefore mapped to 16:10 explicitly before the general
			// test.
			return AspectRatios.ASPECT_RATIO_16_10;
		}

		// Ratios are compared as width divided by height, times 100 and truncated, so small float
		// differences don't matter. For example, 1920x1080 gives 177, the same as 16:9, and
		// 2048x1536 gives 133, the same as 4:3.
		int approximateAspectRatio = getApproximateAspectRatio(width, height);
		if (approximateAspectRatio == getApproximateAspectRatio(4, 3)) {
			return AspectRatios.ASPECT_RATIO_4_3;
		}
		if (approximateAspectRatio == getApproximateAspectRatio(5, 4)) {
			return AspectRatios.ASPECT_RATIO_5_4;
		}
		if (approximateAspectRatio == getApproximateAspectRatio(16, 10)) {
			return AspectRatios.ASPECT_RATIO_16_10;
		}
		if (approximateAspectRatio == getApproximateAspectRatio(16, 9)) {
			return AspectRatios.ASPECT_RATIO_16_9;
		}

		return AspectRatios.ASPECT_RATIO_UNKNOWN;
	}

	// Simply calculates and returns the aspect ratio
	private static int getApproximateAspectRatio (int width, int height) {
		// Casting both sides to float avoids integer division, and the int cast truncates. For
		// example, 16/10 gives 1.6 and then 160, and 5/4 gives 125.
		float value = (float)width / (float)height;
		return (int)(value * 100);
	}

	/// <summary>
	/// Calculates and sets the actual, adapted to aspect ratio, size of a background texture.
	/// </summary>
	public static void ConfigureBackgroundTexture (UITexture texture, AspectRatios aspectRatio) {
		// Basic size of textures that use widths 1024 and smaller 
		int newWidth = 1024;
		int newHeight = 1024;
		// Wider ratios use larger square sizes, and 5:4 is the only fixed size that isn't square.
		// UNKNOWN and any unlisted ratio keep the 1024x1024 default.
		switch (aspectRatio) {
			case AspectRatios.ASPECT_RATIO_16_10:
				newWidth = 1560;
				newHeight = 1560;
				break;
			case AspectRatios.ASPECT_RATIO_16_9:
				newWidth = 1458;
				newHeight = 1458;
				break;
			case AspectRatios.ASPECT_RATIO_5_4:
				newWidth = 964;
				newHeight = 1024;
				break;
			case AspectRatios.ASPECT_RATIO_4_3:
				// For 4:3 the texture keeps its proportion of the logical canvas, scaled to the
				// root's active size. A 2048-wide texture is twice LogicalWidth, so with an
				// activeWidth of 1024 it becomes 2048 wide. Both factors are read from the
				// texture's current size.
				float kff1 = texture.width / LogicalWidth;
				float kff2 = texture.height / LogicalHeight;
				newWidth = Mathf.RoundToInt(UIRoot.Root.activeWidth * kff1);
				newHeight = Mathf.RoundToInt(UIRoot.Root.activeHeight * kff2);
				break;
		}
		texture.width = newWidth;
		texture.height = newHeight;
	}

	public static float PlatformScale(float val) {
		// Divides by UIRoot.InvertedLogicalMultiplier to turn a logical value into the current
		// platform's scale.
		return val / UIRoot.InvertedLogicalMultiplier;
	}

	public static void ScaleWidget(UIWidget widget, float widthScaleFactor, float heightScaleFactor) {
		// Each side is rounded to whole units after scaling because widget sizes are integers. For
		// example, width 101 with factor 0.3 gives 30.3, which becomes 30.
		widget.width = Mathf.RoundToInt(widget.width * widthScaleFactor);
		widget.height = Mathf.RoundToInt(widget.height * heightScaleFactor);
	}

	public static float GetScaleDelta(float value, float k) {
		// Returns half of the size change when value is scaled by k, rounded. Example: value 100
		// and k 1.2 give (120 - 100) * 0.5 = 10. The result is negative when k is below 1.
		return Mathf.Round((value * k - value) * 0.5f);
	}

	public static void ShowSimpleInfoBox(string message, Helper.MessageTypes messageType, UIInfoBox.BackgroundTypes backgroundType = UIInfoBox.BackgroundTypes.DEFAULT) {
		// Builds a one-button info box whose button shows the localized OK text.
		UIInfoBoxSettings settings = new UIInfoBoxSettings();
		settings.MessageType = messageType;
		settings.BackgroundType = backgroundType;
		settings.Message = message;
		settings.ButtonText = Locale.Instance.Get("UI/Global/Ok");
		UIInfoBox.Show(settings);
	}

	public static void ShowSimpleMessageBox(string message, UIMessageBox.BackgroundTypes backgroundType = UIMessageBox.BackgroundTypes.DEFAULT, Action onButtonClick = null) {
		// In OK mode the single button is the left one, so onButtonClick is wired to
		// OnLeftButtonClick; a null callback is passed through unchanged.
		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.OK;
		settings.BackgroundType = backgroundType;
		settings.Message = message;
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		settings.OnLeftButtonClick = onButtonClick;
		UIMessageBox.Show(settings);
	}

	public static void ShowSleepConfirmationMessageBox (SleepSettingsData data, Action onConfirmed) {
		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.YES_NO;
		// Fills the {hours}, {morale} and {satiation} placeholders of the localized text with the
		// sleep data's values, using their default ToString formatting.
		settings.Message = Locale.Instance.Get("UI/SleepConfirmation")
			.Replace("{hours}", data.SleepingHours.ToString())
			.Replace("{morale}", data.MoraleRecovery.ToString())
			.Replace("{satiation}", data.SatiationReduction.ToString());
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
		settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		// No is on the left and Yes on the right. Only Yes gets a callback, so onConfirmed runs
		// only when the player agrees.
		settings.OnRightButtonClick = onConfirmed;
		UIMessageBox.Show(settings);
	}

	public static void ShowNotEnoughCurrencyMessageBox (IAPContainer.CurrencyTypes currencyType) {
		string localizationKey = string.Empty;
		// Each virtual currency has its own localized message. REAL_MONEY and any other type fall
		// to the default case, which logs an error and shows nothing.
		switch (currencyType) {
			case IAPContainer.CurrencyTypes.CRYSTALS:
                localizationKey = "UI/Global/NotEnoughCrystals";
				break;
			case IAPContainer.CurrencyTypes.GOLD_TOKENS:
				localizationKey = "UI/Global/NotEnoughGoldTokens";
				break;
			case IAPContainer.CurrencyTypes.SKILL_POINTS:
				localizationKey = "UI/Purgatory/NotEnoughSkillPoints";
				break;
			default:
				Debug.LogError("Unsupported currency type: " + currencyType);
				return;
		}

		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.OK;
		settings.Message = Locale.Instance.Get(localizationKey);
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		UIMessageBox.Show(settings);
	}

	public static void ShowReturnToMenuConfirmation () {
		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.YES_NO;
		settings.Message = Locale.Instance.Get("UI/Settings/ReturnToMenuConfirmation");
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
		settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		// On Yes, this shows the fade and loading screen, restores weapon visibility and gestures,
		// and saves helper and game data. Loading the start scene comes last, so the saves finish
		// before the scene load begins.
		settings.OnRightButtonClick = () => {
			UIFade.AddToScene();
			LoadingScreenController.ResetSavedIndicatorDegrees = true;
			LoadingScreenController.AddToScene();
			// Depth 205 places the loading panel at the same fixed depth that processRevivalChoice
			// uses.
			LoadingScreenController.Instance.PanelDepth = 205;
			WeaponBehavior.HideWeapon = false;
			FPSGestures.AreGesturesBlocked = false;
			FPSPlayer.Instance.SaveHelperData();
			GameClient.S.saveData();
			Application.LoadLevelAsync("start");
		};
		UIMessageBox.Show(settings);
	}

	public static void ShowRestartConfirmation() {
		string localizationKey = string.Empty;

		// Picks the confirmation text by game mode; modes not listed leave the key empty.
		switch (GlobalPlayerData.S.CurrentGameMode) {
			case GameModes.ADVENTURE:
				localizationKey = "UI/Settings/AdventureSuicideConfirmation";
				break;
			case GameModes.STORY:
			case GameModes.STORY2:
			case GameModes.TUTORIAL:
				localizationKey = "UI/Settings/StorySuicideConfirmation";
				break;
			case GameModes.SURVIVAL:
			case GameModes.SURVIVAL2:
				localizationKey = "UI/Settings/SurvivalSuicideConfirmation";
				break;
		}

		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.YES_NO;
		settings.Message = Locale.Instance.Get(localizationKey);
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
		settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		// On Yes, the suicide is deferred until the window animations finish. OnAnimationsEnd is
		// set before CloseAllWindows, so the callback is already in place when closing completes.
		// Nothing happens if there is no player instance.
		settings.OnRightButtonClick = () => {
			if (FPSPlayer.Instance != null) {
				WeaponBehavior.HideWeapon = false;
				FPSGestures.AreGesturesBlocked = false;
				UIWindowsManager.OnAnimationsEnd = () => {
					FPSPlayer.Instance.Suicide();
				};
				UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
			}
		};
		UIMessageBox.Show(settings);
	}

	public static void ShowTip(GlobalPlayerData.Tips tipType, System.Object data = null, Action onConfirmed = null) {
		// Tips the player has opted out of are skipped entirely, including the onConfirmed
		// callback. Callers that need the action either way must run it themselves, as
		// ProcessIAPPurchase does.
		if (!GlobalPlayerData.S.ShouldTipBeShown(tipType)) {
			return;
		}

		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		// With a callback the box becomes No/Yes; without one it has a single OK button. The check
		// box lets the player stop the tip from appearing again.
		settings.Mode = onConfirmed != null ? UIMessageBox.Modes.YES_NO : UIMessageBox.Modes.OK;
		settings.ShowCheckBox = true;
		settings.CheckBoxText = Locale.Instance.Get("UI/TipMessage");
		settings.LeftButtonText = Locale.Instance.Get(onConfirmed != null ? "UI/Global/No" : "UI/Global/Ok");
		if (onConfirmed != null) {
			settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		}

		switch (tipType) {
			case GlobalPlayerData.Tips.CONSTRUCTION_TIP:
				settings.Message = Locale.Instance.Get("UI/Craft/ConstructionsTip");
				break;
            case GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION:
                // data must be a boxed bool here; the unboxing cast throws on null or on any other
                // type.
                bool isArtifact = (bool)data;
                settings.Message = Locale.Instance.Get(isArtifact ? "UI/Inventory/ArtifactDestructionConfirmation" : "UI/Inventory/ItemDestructionConfirmation");
                break;
			case GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION:
				// data is the formatted price-and-currency string, inserted at {0} of the
				// localized text.
				string localizedPriceAndCurrency = (string)data;
				settings.Message = string.Format(Locale.Instance.Get("UI/Store/PremiumItemPurchaseConfirmation"), localizedPriceAndCurrency);
                break;
			default:
				// An unsupported tip type still shows the box, just without a message.
				Debug.LogError("Unsupported tip type " + tipType + "!");
				break;
		}

		// Both buttons record the tip as viewed when the check box was ticked, so opting out works
		// whichever button is pressed. The data is saved immediately.
		settings.OnLeftButtonClick = () => {
			if (UIMessageBox.WasCheckBoxChecked) {
				GlobalPlayerData.S.RegisterViewedTip(tipType);
				GlobalPlayerData.S.SaveData();
			}
		};

		if (onConfirmed != null) {
			settings.OnRightButtonClick = () => {
				if (UIMessageBox.WasCheckBoxChecked) {
					GlobalPlayerData.S.RegisterViewedTip(tipType);
					GlobalPlayerData.S.SaveData();
				}
				// The confirmation action runs only after the opt-out has been recorded.
				onConfirmed();
			};
		}
		UIMessageBox.Show(settings);
	}

	public static void ConfigurePurchaseButton (UICustomButton purchaseButton, IAPContainer container, VirtualGood productData) {
		// Works out affordability per currency and maps it to a phase; REAL_MONEY is treated as
		// always affordable.
		bool canAfford = false;
		PurchaseButtonPhases phase = PurchaseButtonPhases.REAL_MONEY_CAN_AFFORD;
		switch (container.CurrencyType) {
			case IAPContainer.CurrencyTypes.CRYSTALS:
				canAfford = GlobalPlayerData.S.Crystals >= container.CostInVirtualCurrency;
				phase = canAfford ? PurchaseButtonPhases.CRYSTALS_CAN_AFFORD : PurchaseButtonPhases.CRYSTALS_CAN_NOT_AFFORD;
				break;
			case IAPContainer.CurrencyTypes.GOLD_TOKENS:
				canAfford = GlobalPlayerData.S.GoldTokens >= container.CostInVirtualCurrency;
				phase = canAfford ? PurchaseButtonPhases.GOLD_TOKENS_CAN_AFFORD : PurchaseButtonPhases.GOLD_TOKENS_CAN_NOT_AFFORD;
				break;
			case IAPContainer.CurrencyTypes.REAL_MONEY:
				canAfford = true;
				phase = canAfford ? PurchaseButtonPhases.REAL_MONEY_CAN_AFFORD : PurchaseButtonPhases.REAL_MONEY_CAN_NOT_AFFORD;
				break;
			case IAPContainer.CurrencyTypes.SKILL_POINTS:
				canAfford = GlobalPlayerData.S.SkillPoints >= container.CostInVirtualCurrency;
				phase = canAfford ? PurchaseButtonPhases.SKILL_POINTS_CAN_AFFORD : PurchaseButtonPhases.SKILL_POINTS_CAN_NOT_AFFORD;
				break;
		}
		purchaseButton.Phase = (int)phase;

		UILabel label = purchaseButton.GetLabel(0);
		UISprite currencySprite = purchaseButton.GetSprite(1);
		// Real-money prices arrive as formatted price-and-currency text with no icon, so the label
		// is centred. Virtual prices show the number with a currency sprite beside it.
		if (container.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY) {
			purchaseButton.Text = Locale.Instance.Get("UI/Shop/PurchaseFor") + " " + Useful.GetVirtualGoodPriceAndCurrency(container, productData);
			RepositionX(label, 0);
		}
		else {
			purchaseButton.Text = Locale.Instance.Get("UI/Shop/PurchaseFor") + " " + container.CostInVirtualCurrency;
			// The label is shifted left by half of the sprite width plus the gap, then the sprite
			// is placed to its right. Example with centred pivots: a sprite width of 30, a gap of
			// 6 and a printed label width of 100 put the label at -18 and the sprite at -18 + 6 +
			// (30 + 100) / 2 = 53. The label then ends at 32 and the sprite starts at 38, 6 units
			// apart, with the pair centred on zero.
			float offsetX = 6f;
			RepositionX(label, -(currencySprite.width + offsetX) * 0.5f);
			RepositionX(currencySprite, label.cachedTransform.localPosition.x + offsetX + (currencySprite.width + label.printedSize.x) * 0.5f);
		}
	}

	public static void ProcessIAPPurchase (IAPContainer container, VirtualGood productData) {
		// The default action, used for virtual-currency prices, grants the container's contents
		// and records it as bought for that currency.
		Action action = () => {
			GameClient.player.ProcessIAPItemPurchase(container, true, true, true);
			GameClient.player.PlayerData.RegisterIAPContainerPurchasedForVirtualCurrency(container);
		};

        switch (container.CurrencyType) {
			// Purchased for soft currency
			case IAPContainer.CurrencyTypes.CRYSTALS:
				// Each virtual currency is checked against the cost first. If the balance is
				// short, the not-enough message is shown and nothing is bought or asked.
				if (GlobalPlayerData.S.Crystals < container.CostInVirtualCurrency) {
					ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
					return;
				}
                break;
			// Purchased for hard currency
			case IAPContainer.CurrencyTypes.GOLD_TOKENS:
				if (GlobalPlayerData.S.GoldTokens < container.CostInVirtualCurrency) {
					ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
					return;
				}
                break;
			// Purchased for real money
			case IAPContainer.CurrencyTypes.REAL_MONEY:
                // Real-money containers replace the action with the store purchase of the product;
                // no balance check is done for this currency.
                action = () => {
                    productData.Buy(string.Empty);
                };
                break;
			// Purchased for skill points
			case IAPContainer.CurrencyTypes.SKILL_POINTS:
				if (GlobalPlayerData.S.SkillPoints < container.CostInVirtualCurrency) {
					ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
					return;
				}
                break;
		}

		// While the confirmation tip is still enabled, the action becomes its Yes callback, so
		// nothing is spent until the player confirms. Otherwise the action runs at once.
		bool shouldShowPurchaseConfirmationTip = GlobalPlayerData.S.ShouldTipBeShown(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION);
		if (shouldShowPurchaseConfirmationTip) {
			ShowTip(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency(container, productData), action);
		}
		else {
			action();
		}
	}

	public static string GetTipOfTheDay (MapTypes mapType, ref int index) {
		// Builds the key lists on first use.
		initializeTips();

		List<string> tipKeysList = null;
		// A map type with no entry or no keys logs an error and returns an empty string; index is
		// left unchanged in that case.
		if (!tipLocalizationKeysMap.TryGetValue(mapType, out tipKeysList) || tipKeysList.Count == 0) {
			Debug.LogError("No tips for map type " + mapType + "!");
			return string.Empty;
		}

		// An out-of-range index wraps to the first tip and is written back through ref, so a
		// caller that increments index on each call cycles through the list. Example: with 5 tips,
		// index 5 returns tip 0 and sets index to 0.
		if (index >= tipKeysList.Count) {
			index = 0;
		}

		string key = tipKeysList[index];
		// A stored key may lack a base entry if only its /PC variant exists; in that case the /PC
		// text is used.
		if (!Locale.Instance.ContainsKey(key)) {
			key = key + "/PC";
		}

		return Locale.Instance.Get(key);
	}

	public static string GetRandomTipOfTheDay (MapTypes mapType) {
		int tipIndex = 0;
		return GetRandomTipOfTheDay(mapType, out tipIndex);
	}

	public static string GetRandomTipOfTheDay (MapTypes mapType, out int tipIndex) {
		initializeTips();

		List<string> tipKeysList = null;
		if (!tipLocalizationKeysMap.TryGetValue(mapType, out tipKeysList) || tipKeysList.Count == 0) {
			tipIndex = 0;
			Debug.LogError("No tips for map type " + mapType + "!");
			return string.Empty;
		}

		// Range with int arguments excludes the upper bound, so the chosen index is always valid
		// for the list.
		tipIndex = UnityEngine.Random.Range(0, tipKeysList.Count);
		string key = tipKeysList[tipIndex];
		if (!Locale.Instance.ContainsKey(key)) {
			key = key + "/PC";
		}

		return Locale.Instance.Get(key);
	}

	private static void initializeTips() {
		// Runs only while the map is empty. After the first call the map always holds both
		// entries, even if no tip keys were found, so keys added to the locale later are not
		// picked up.
		if (tipLocalizationKeysMap.Count == 0) {
			List<string> firstMapKeysList = new List<string>(30);
			List<string> secondMapKeysList = new List<string>(10);
			tipLocalizationKeysMap.Add(MapTypes.PRIMARY, firstMapKeysList);
			tipLocalizationKeysMap.Add(MapTypes.SECONDARY, secondMapKeysList);

			// General tips are extracted first, so they come before map-specific ones in both
			// lists.
			extractTipKeys(MapTypes.ANY, ref firstMapKeysList, ref secondMapKeysList);
			extractTipKeys(MapTypes.PRIMARY, ref firstMapKeysList, ref secondMapKeysList);
			extractTipKeys(MapTypes.SECONDARY, ref firstMapKeysList, ref secondMapKeysList);
		}
	}

	private static void extractTipKeys(MapTypes type, ref List<string> firstMapKeysList, ref List<string> secondMapKeysList) {
		int i = 0;
		string pcPostfix = "/PC";
		// Indexes are probed from 0 upward and the scan stops at the first gap, so tips must be
		// numbered contiguously. At most 256 are read per kind. Example: keys 0, 1 and 3 yield
		// only 0 and 1.
		for (; i < 256; ++i) {
			string key = string.Empty;
			switch (type) {
				case MapTypes.ANY:
					key = "Tips/" + i;
					break;
				case MapTypes.PRIMARY:
					key = "Tips/FirstMap/" + i;
					break;
				case MapTypes.SECONDARY:
					key = "Tips/SecondMap/" + i;
					break;
			}

			// A tip counts if either its plain key or its /PC variant exists. The plain key is
			// stored either way, and the lookup falls back to /PC later.
			if (!(Locale.Instance.ContainsKey(key) || Locale.Instance.ContainsKey(key + pcPostfix))) {
				break;
			}

			switch (type) {
				case MapTypes.ANY:
					// General tips are shared by both maps.
					firstMapKeysList.Add(key);
					secondMapKeysList.Add(key);
					break;
				case MapTypes.PRIMARY:
					firstMapKeysList.Add(key);
					break;
				case MapTypes.SECONDARY:
					secondMapKeysList.Add(key);
					break;
			}
		}
	}

	public static string GetQuestTaskText (int questID, int localizationExtensionIndex = -1, string defaultValue = null) {
		// The quest ID maps to an identifier string used to build the keys. The QuestTasks_PC key
		// is tried first and the plain QuestTasks key is the fallback; defaultValue goes to the
		// final lookup.
		string localizationKey = QuestTaskIdentifiers.S.GetValue(questID);
		
		string keyPC = "QuestTasks_PC/" + localizationKey;
		// -1 means no extension. Otherwise the index becomes an extra path segment: identifier K
		// with index 2 gives QuestTasks_PC/K/2.
		if (localizationExtensionIndex != -1) {
			keyPC += "/" + localizationExtensionIndex;
		}
		if (Locale.Instance.ContainsKey(keyPC)) {
			return Locale.Instance.Get(keyPC, defaultValue);
		}

		string key = "QuestTasks/" + localizationKey;
		if (localizationExtensionIndex != -1) {
			key += "/" + localizationExtensionIndex;
		}
		return Locale.Instance.Get(key, defaultValue);
	}

	public static string GetQuestCompletionMessage (int questID, string defaultValue = null) {
		string localizationKey = QuestTaskIdentifiers.S.GetValue(questID);
		
		// Uses the same PC-first lookup as GetQuestTaskText, with a fixed /CompletionMessage
		// suffix.
		string keyPC = "QuestTasks_PC/" + localizationKey + "/CompletionMessage";
		if (Locale.Instance.ContainsKey(keyPC)) {
			return Locale.Instance.Get(keyPC, defaultValue);
		}

		string key = "QuestTasks/" + localizationKey + "/CompletionMessage";
		return Locale.Instance.Get(key, defaultValue);
	}

	public static string GetQuestDeliveryMessage (int questID, string defaultValue = null) {
		string localizationKey = QuestTaskIdentifiers.S.GetValue(questID);
		
		// Uses the same PC-first lookup for the /DeliveryMessage entry.
		string keyPC = "QuestTasks_PC/" + localizationKey + "/DeliveryMessage";
		if (Locale.Instance.ContainsKey(keyPC)) {
			return Locale.Instance.Get(keyPC, defaultValue);
		}

		string key = "QuestTasks/" + localizationKey + "/DeliveryMessage";
		return Locale.Instance.Get(key, defaultValue);
	}

	public static string GetQuestChoiceMessage (int questID, bool bPositive, string defaultValue = null) {
		string localizationKey = QuestTaskIdentifiers.S.GetValue(questID);
		
		// bPositive picks the /YES or /NO entry of the choice, trying the PC variant first.
		string keyPC = "QuestTasks_PC/" + localizationKey + (bPositive ? "/YES" : "/NO");
		if (Locale.Instance.ContainsKey(keyPC)) {
			return Locale.Instance.Get(keyPC, defaultValue);
		}

		string key = "QuestTasks/" + localizationKey + (bPositive ? "/YES" : "/NO");
		return Locale.Instance.Get(key, defaultValue);
	}

	public static bool CanProcessHUDHotKey () {
		// Hot keys act only when the HUD exists, no window is animating, open or stacked, input is
		// not blocked and the in-game menu is closed. Failing any one of these fails the check.
		return HUD.Instance != null && !UIWindowsManager.IsAnimating && 
				!IsInputBlocked && UIWindowsManager.TopWindow == null && 
				UIWindowsManager.IsStackEmpty && IngameMenuController.Instance == null;
	}

	public static void InjectHotKeysData (ref string text) {
		HotKeySettingsData settings = GlobalPlayerData.S.HotKeySettings;
		// Each placeholder is replaced by the player's current binding, rendered with colour
		// markup by LocalizeHotKey. Placeholders not listed here are left in the text.
		text = text.Replace("{hk_attack}", LocalizeHotKey(settings.Fire.Code))
					.Replace("{hk_belt_slot0}", LocalizeHotKey(settings.UseBeltSlot1.Code))
					.Replace("{hk_belt_slot7}", LocalizeHotKey(settings.UseBeltSlot7.Code))
					.Replace("{hk_craft}", LocalizeHotKey(settings.OpenCraftWindow.Code))
					.Replace("{hk_inventory}", LocalizeHotKey(settings.OpenInventoryWindow.Code))
					.Replace("{hk_shortcut}", LocalizeHotKey(settings.UseCurrentShortcut.Code))
					.Replace("{hk_throw}", LocalizeHotKey(settings.UseThrowableWeapon.Code))
					.Replace("{hk_interact}", LocalizeHotKey(settings.Interact.Code));
	}

	public static string LocalizeHotKey(KeyCode keyCode) {
		// Starts from the enum name so unlisted keys still show something; for example,
		// KeyCode.Space gives SPACE after upper-casing.
		string localization = keyCode.ToString();

		switch (keyCode) {
			case KeyCode.Alpha0:						localization = "0"; break;
			case KeyCode.Alpha1:						localization = "1"; break;
			case KeyCode.Alpha2:						localization = "2"; break;
			case KeyCode.Alpha3:						localization = "3"; break;
			case KeyCode.Alpha4:						localization = "4"; break;
			case KeyCode.Alpha5:						localization = "5"; break;
			case KeyCode.Alpha6:						localization = "6"; break;
			case KeyCode.Alpha7:						localization = "7"; break;
			case KeyCode.Alpha8:						localization = "8"; break;
			case KeyCode.Alpha9:						localization = "9"; break;
			case KeyCode.Backslash:						localization = "\\"; break;
			case KeyCode.BackQuote:						localization = "`"; break;
			case KeyCode.Backspace:						localization = "bs"; break;
			case KeyCode.CapsLock:						localization = "caps lk"; break;
			case KeyCode.Comma:							localization = ","; break;
			case KeyCode.DownArrow:						localization = "down"; break;
			case KeyCode.Equals:						localization = "="; break;
			case KeyCode.Keypad0:						localization = "num 0"; break;
			case KeyCode.Keypad1:						localization = "num 1"; break;
			case KeyCode.Keypad2:						localization = "num 2"; break;
			case KeyCode.Keypad3:						localization = "num 3"; break;
			case KeyCode.Keypad4:						localization = "num 4"; break;
			case KeyCode.Keypad5:						localization = "num 5"; break;
			case KeyCode.Keypad6:						localization = "num 6"; break;
			case KeyCode.Keypad7:						localization = "num 7"; break;
			case KeyCode.Keypad8:						localization = "num 8"; break;
			case KeyCode.Keypad9:						localization = "num 9"; break;
			case KeyCode.KeypadDivide:					localization = "num /"; break;
			case KeyCode.KeypadEnter:					localization = "num ent"; break;
			case KeyCode.KeypadEquals:					localization = "num ="; break;
			case KeyCode.KeypadMinus:					localization = "num -"; break;
			case KeyCode.KeypadMultiply:				localization = "num *"; break;
			case KeyCode.KeypadPeriod:					localization = "num '"; break;
			case KeyCode.KeypadPlus:					localization = "num +"; break;
			case KeyCode.LeftAlt:						localization = "lalt"; break;
			case KeyCode.LeftArrow:						localization = "left"; break;
			case KeyCode.LeftBracket:					localization = "["; break;
			case KeyCode.LeftCommand:					localization = "lcmd"; break;
			case KeyCode.LeftControl:					localization = "lctrl"; break;
			case KeyCode.LeftShift:						localization = "lshift"; break;
			case KeyCode.LeftWindows:					localization = "lwin"; break;
			case KeyCode.Minus:							localization = "-"; break;
			case KeyCode.Mouse0:						localization = "LMB"; break;
			case KeyCode.Mouse1:						localization = "RMB"; break;
			case KeyCode.Mouse2:						localization = "MMB"; break;
			case KeyCode.PageDown:						localization = "pg down"; break;
			case KeyCode.PageUp:						localization = "pg up"; break;
			case KeyCode.Period:						localization = "."; break;
			case KeyCode.Quote:							localization = "'"; break;
			case KeyCode.Return:						localization = "Enter"; break;
			case KeyCode.RightAlt:						localization = "ralt"; break;
			case KeyCode.RightArrow:					localization = "right"; break;
			case KeyCode.RightBracket:					localization = "]"; break;
			case KeyCode.RightCommand:					localization = "rcmd"; break;
			case KeyCode.RightControl:					localization = "rctrl"; break;
			case KeyCode.RightShift:					localization = "rshift"; break;
			case KeyCode.RightWindows:					localization = "rwin"; break;
			case KeyCode.ScrollLock:					localization = "scrl lk"; break;
			case KeyCode.Semicolon:						localization = ";"; break;
			case KeyCode.Slash:							localization = "/"; break;
			case KeyCode.UpArrow:						localization = "up"; break;
		}

		// Upper-cases the label and wraps it in NGUI colour markup. The bracketed hex code opens
		// the yellow colour and [-] restores the previous one, so Alpha1 shows as a yellow 1.
		return "[" + NGUIText.EncodeColor(Color.yellow) + "]" + localization.ToUpper() + "[-]";
	}

	public static void ShowAmountSelectorWindow(int minAmount, int maxAmount, int initialAmount, 
		int itemWeight, int freeStorageSpace, float thermalPower, BetterList<Item> itemsList, Action onClosed) {

		// Short overload without a confirmation step: the empty key turns confirmation off, and
		// the tip type only fills the parameter.
		ShowAmountSelectorWindow(minAmount, maxAmount, initialAmount, itemWeight, freeStorageSpace, thermalPower, itemsList, 
			string.Empty, GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION, onClosed);
	}

	public static void ShowAmountSelectorWindow(int minAmount, int maxAmount, int initialAmount, 
		int itemWeight, int freeStorageSpace, float thermalPower, BetterList<Item> itemsList, string confirmationLocKey, 
		GlobalPlayerData.Tips confirmationType, Action onClosed) {

		// Settings are stored in static fields of AmountSelectorWindow so they are in place before
		// OpenWindow runs. An empty key disables confirmation and leaves the previous key and type
		// untouched.
		AmountSelectorWindow.ShowConfirmation = confirmationLocKey.Length > 0;
		if (AmountSelectorWindow.ShowConfirmation) {
			AmountSelectorWindow.ConfirmationLocalizationKey = confirmationLocKey;
			AmountSelectorWindow.ConfirmationType = confirmationType;
		}
		AmountSelectorWindow.Amount = initialAmount;
		AmountSelectorWindow.MinAmount = minAmount;
		AmountSelectorWindow.MaxAmount = maxAmount;
		AmountSelectorWindow.ItemsList = itemsList;
		AmountSelectorWindow.ItemWeight = itemWeight;
		AmountSelectorWindow.FreeStorageSpace = freeStorageSpace;
		AmountSelectorWindow.ThermalPower = thermalPower;
		AmountSelectorWindow.OnClosed = onClosed;
		UIWindowsManager.OpenWindow<AmountSelectorWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	public static void ShowRequiredConstructionMessageBox(RecipeData.Types recipeType) {
		// Short-circuit && means the nearness check runs only when the construction has been
		// built.
		bool hasPlayerBuiltRequiredConstruction = GameClient.player.HasPlayerBuiltRequiredConstruction(recipeType, false);
		bool isPlayerNearRequiredConstruction = hasPlayerBuiltRequiredConstruction && GameClient.player.IsPlayerNearRequiredConstruction(recipeType);

		string message = string.Empty;
		// Not built asks the player to build it, and built but not nearby asks them to go to it.
		// When both checks pass, the method logs an error and shows nothing.
		if (!hasPlayerBuiltRequiredConstruction) {
			message = string.Format(Locale.Instance.Get("UI/Services/RequiredConstruction"), GetConstructionTitle(recipeType));
		}
		else if (!isPlayerNearRequiredConstruction) {
			message = string.Format(Locale.Instance.Get("UI/Services/RequiredConstructionInteraction"), GetConstructionTitle(recipeType));
		} 
		else {
			Debug.LogError("General UI logic fault!");
			return;
		}

		ShowSimpleMessageBox(message);
	}

    public static string GetConstructionTitle(RecipeData.Types recipeType) {
        // White is treated as no colour: only other colours wrap the localized name in colour
        // markup closed by [-].
        Color color = RecipeData.GetColor(recipeType);

        string constructionName = string.Empty;
        if (color != Color.white) {
            constructionName += "[" + NGUIText.EncodeColor(color) + "]";
        }
        constructionName += Locale.Instance.Get("UI/Constructions/" + recipeType);
        if (color != Color.white) {
            constructionName += "[-]";
        }

        return constructionName;
    }

	public static void ShowStoryModeRevivalChoiceWindow(bool bSuicide) {
		string questTaskDescription = string.Empty;
		// -1 means no checkpoint; game modes other than the three listed keep this value.
		int checkpointTaskID = -1;
		switch (GlobalPlayerData.S.CurrentGameMode) {
			case GameModes.STORY:
				checkpointTaskID = GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID;
				break;
			case GameModes.STORY2:
				checkpointTaskID = GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID;
				break;
			case GameModes.TUTORIAL:
				checkpointTaskID = GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID;
				break;
		}

		// With a checkpoint, its quest task is generated to get a highlighted title for the
		// message. Any lookup that returns null leaves the description empty.
		if (checkpointTaskID != -1) {
			QuestTaskDescriptor taskDescriptor = QuestTasksSettings.S.GetQuestDescriptor(checkpointTaskID);
			if (taskDescriptor != null) {
				QuestTaskData questTask = taskDescriptor.GenerateTask(GameClient.player);
				if (questTask != null) {
					questTaskDescription = questTask.HilightedTitle;
				}
			}
		}
		else if (!GameClient.player.PlayerData.IsQuestLineCompleted()) {
			// With no checkpoint and an unfinished quest line there is nothing to offer, so the
			// game restarts from scratch without asking.
			processRevivalChoice(false, bSuicide);
			return;
		}

		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.YES_NO;
		// {0} in the chosen text is filled with the checkpoint task title. The title is empty when
		// there is no checkpoint but the quest line is complete.
		settings.Message = string.Format(Locale.Instance.Get(bSuicide ? "UI/SuicideRevivalProposition" : "UI/DeathWindow/StoryModeRevivalProposition"), questTaskDescription);
		if (bSuicide) {
			settings.BackgroundType = UIMessageBox.BackgroundTypes.SUICIDE;
			settings.ShadowType = UIMessageBox.ShadowTypes.SUICIDE;
		}
		settings.LeftButtonText = Locale.Instance.Get("UI/DeathWindow/FromScratch");
		settings.RightButtonText = Locale.Instance.Get("UI/DeathWindow/LoadCheckpoint");
		// Left restarts from scratch and right loads the checkpoint; bSuicide is passed through to
		// processRevivalChoice in both cases.
		settings.OnLeftButtonClick = () => {
			processRevivalChoice(false, bSuicide);
		};
		settings.OnRightButtonClick = () => {
			processRevivalChoice(true, bSuicide);
		};
		UIMessageBox.Show(settings);
	}

	private static void processRevivalChoice(bool bLoadCheckpoint, bool bSuicide) {
		// Shows the fade and loading screen at depth 205, then clears per-session state (fog
		// textures, pickup aggregation, synchronization, last placeholder) before the scene
		// reload.
		UIFade.AddToScene();
		LoadingScreenController.ResetSavedIndicatorDegrees = true;
		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth = 205;
		MiniMapWindow.ResetFOWTextures();
		PickupObject.ResetAggregationData();
		FPSPlayer.ResetGameCenterSynchronization();
		ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;

		// Keep the helper from working in the old scene.
		if (FPSPlayer.Instance != null) {
			FPSPlayer.Instance.PreventHelperTicking();
		}

		if (HelperSystem.S != null) {
			UnityEngine.Object.Destroy(HelperSystem.S.CachedGameObject);
		}

		// Loading a checkpoint restores the save for the current mode and map, and requests
		// observer mode for the player.
		if (bLoadCheckpoint) {
			Useful.RestoreSaveFromCheckpoint(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID, true);
			FPSPlayer.ObserverModeRequested = true;
		}
		else {
			// Starting over resets containers bought with virtual currency for this mode, clears
			// the mode's checkpoint and death count, saves, and then deletes the mode's game save
			// for the current map.
			GlobalPlayerData.S.ResetPurchasedForVirtualCurrencyIAPContainers(GlobalPlayerData.S.CurrentGameMode);

			switch (GlobalPlayerData.S.CurrentGameMode) {
				case GameModes.STORY:
					GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 0;
					break;
				case GameModes.STORY2:
					GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.Story2ModeCurrentDeathsCount = 0;
					break;
				case GameModes.TUTORIAL:
					GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.TutorialModeCurrentDeathsCount = 0;
					GlobalPlayerData.S.IsCurrentTutorialModeCompleted = false;
					break;
			}
			// Player data is saved before the game save is removed, so the cleared checkpoint is
			// stored first.
			GlobalPlayerData.S.SaveData();
			Useful.RemoveGameSave(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID);
		}

		if (bSuicide) {
			PlayerData.IsCheckpointLoading = false;
		}

		// Reloading the current scene is the last step, after all state has been reset.
		Application.LoadLevelAsync(Application.loadedLevelName);
	}

	public static GameObject AddUIObject(GameObject parent, string prefabPath) {
		// Transform is requested because every GameObject has one, so its gameObject can be
		// returned.
		Transform t = AddUIObject<Transform>(parent, prefabPath);
		return (t != null) ? t.gameObject : null;
	}

	public static T AddUIObject<T>(GameObject parent, string prefabPath) where T : UnityEngine.Component {
		// Loads the prefab from a Resources path; Resources.Load returns null when nothing is
		// found there.
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		return AddUIObject<T>(parent, prefab);
	}

	public static T AddUIObject<T>(GameObject parent, GameObject prefab) where T : UnityEngine.Component {
		if (parent == null || prefab == null) {
			Debug.LogError("Can't add UI object!!! Invalid data!");
		}

		// NGUITools.AddChild instantiates the prefab under parent; GetComponent returns null when
		// the new object has no T.
		GameObject child = NGUITools.AddChild(parent, prefab);
		return child.GetComponent<T>();
	}

	public static void Reposition(UIWidget widget, float x, float y, float z, bool bRoundPos = true) {
		// The widget overloads pass the widget's cached transform and bRoundPos on to Useful.
		Useful.Reposition(widget.cachedTransform, x, y, z, bRoundPos);
	}

	public static void RepositionX(UIWidget widget, float x, bool bRoundPos = true) {
		Useful.RepositionX(widget.cachedTransform, x, bRoundPos);
	}

	public static void RepositionY(UIWidget widget, float y, bool bRoundPos = true) {
		Useful.RepositionY(widget.cachedTransform, y, bRoundPos);
	}

	public static void RepositionZ(UIWidget widget, float z) {
		Useful.RepositionZ(widget.cachedTransform, z);
	}

	public static void RepositionXY (UIWidget widget, float x, float y, bool bRoundPos = true) {
		Useful.RepositionXY(widget.cachedTransform, x, y, bRoundPos);
	}

    public static void Reposition(UIControl control, float x, float y, float z, bool bRoundPos = true) {
        // The same forwarding for UIControl, which exposes its transform as CachedTransform.
        Useful.Reposition(control.CachedTransform, x, y, z, bRoundPos);
    }

    public static void RepositionX(UIControl control, float x, bool bRoundPos = true) {
        Useful.RepositionX(control.CachedTransform, x, bRoundPos);
    }

    public static void RepositionY(UIControl control, float y, bool bRoundPos = true) {
        Useful.RepositionY(control.CachedTransform, y, bRoundPos);
    }

    public static void RepositionZ(UIControl control, float z) {
        Useful.RepositionZ(control.CachedTransform, z);
    }

    public static void RepositionXY(UIControl control, float x, float y, bool bRoundPos = true) {
        Useful.RepositionXY(control.CachedTransform, x, y, bRoundPos);
    }

	public static void ResizeBoxCollider (BoxCollider2D collision, float x, float y) {
		// Vector2 is a value type, so size is copied, changed and assigned back; writing
		// collision.size.x directly would not compile.
		Vector2 size = collision.size;
		size.x = x;
		size.y = y;
		collision.size = size;
	}

	public static void ResizeBoxColliderX(BoxCollider2D collision, float x) {
		Vector2 size = collision.size;
		size.x = x;
		collision.size = size;
	}

	public static void ResizeBoxColliderY(BoxCollider2D collision, float y) {
		Vector2 size = collision.size;
		size.y = y;
		collision.size = size;
	}

	public static void ChangeBoxColliderCenter (BoxCollider2D collision, float x, float y) {
		// The same copy, change and assign-back pattern, applied to the centre.
		Vector2 center = collision.center;
		center.x = x;
		center.y = y;
		collision.center = center;
	}

	public static void ChangeBoxColliderCenterX(BoxCollider2D collision, float x) {
		Vector2 center = collision.center;
		center.x = x;
		collision.center = center;
	}

	public static void ChangeBoxColliderCenterY(BoxCollider2D collision, float y) {
		Vector2 center = collision.center;
		center.y = y;
		collision.center = center;
	}

	public static void ForceUpdateBoxColliders (GameObject parent) {
		// GetComponentsInChildren includes the parent itself and, by default, skips inactive
		// objects.
		BoxCollider2D[] cols = parent.GetComponentsInChildren<BoxCollider2D>();
		foreach (BoxCollider2D col in cols) {
			// Only enabled colliders are switched off and back on; disabled ones stay disabled.
			if (col.enabled) {
				col.enabled = false;
				col.enabled = true;
			}
		}
	}

	public static void Stretch (UITexture texture) {
		// Sizes the texture to the root's active size.
		texture.width = UIRoot.Root.activeWidth;
		texture.height = UIRoot.Root.activeHeight;
	}

	public static void Stretch (BoxCollider2D collision) {
		// The same sizing, applied to a collider.
		Vector2 size = collision.size;
		size.x = UIRoot.Root.activeWidth;
		size.y = UIRoot.Root.activeHeight;
		collision.size = size;
	}

	/**
	 *	Tries to load a dynamic texture of the current quality level, falling back to high quality.
	 *	If no such texture was found - loads unknown item texture.
	 */
	public static void LoadDynamicTexture (UITexture texture, string postfix) {
		// postfix must start with a slash, as in /Items/name; the first path uses the current
		// quality folder.
		Texture tex = UITexturesManager.Load(texture, "UI/Textures/" + UIRoot.Quality + postfix);
		// When the current quality is not high, the HQ folder is tried as a second source.
		if (tex == null && !UIRoot.IsHighQuality) {
			// Should load high quality since we couldn't load the one of the current quality level :(
			tex = UITexturesManager.Load(texture, "UI/Textures/HQ" + postfix);
		}
		// If nothing has loaded, the generic unknown-item texture is used instead.
		if (tex == null) {
			UITexturesManager.Load(texture, "UI/Textures/HQ/Items/unknown");
		}
	}

	/**
	 *	Loads info texture for specified message type.
	 */
	public static void LoadInfoTexture(UITexture texture, Helper.MessageTypes messageType) {
		string textureName = string.Empty;
		string folder = string.Empty;
		// Each message type maps to a folder and a texture name. Unlisted types leave both empty,
		// giving the postfix //, which falls through to the unknown-item texture when nothing
		// exists at that path.
		switch (messageType) {
			case Helper.MessageTypes.ADVENTURE:
				textureName = "golden_skull";
				folder = "HUD";
				break;
			case Helper.MessageTypes.ANOMALY:
				textureName = "Anomaly";
				folder = "Info";
				break;
			case Helper.MessageTypes.ARTIFACT:
				textureName = "Artifact";
				folder = "Items";
				break;
			case Helper.MessageTypes.BACKPACK:
				textureName = "large_backpack";
				folder = "Items";
				break;
			case Helper.MessageTypes.HEALTH:
				textureName = "health";
				folder = "Info";
				break;
			case Helper.MessageTypes.INFORMATION:
				textureName = "InfoIcon";
				folder = "Info";
				break;
			case Helper.MessageTypes.LIGHTBULB:
				textureName = "Lightbulb";
				folder = "Info";
				break;
			case Helper.MessageTypes.LOOT_PICKUP:
				textureName = "hand";
				folder = "HUD";
				break;
			case Helper.MessageTypes.MOB_NIGHTMARE:
				textureName = "Nightmare";
				folder = "Mobs";
				break;
			case Helper.MessageTypes.MOB_THROWER:
				textureName = "Zombie_2";
				folder = "Mobs";
				break;
			case Helper.MessageTypes.MOBS:
				textureName = "mobs";
				folder = "Quests";
				break;
			case Helper.MessageTypes.MORALE:
				textureName = "morale";
				folder = "Info";
				break;
			case Helper.MessageTypes.MUTATED_MUSHROOM:
				textureName = "anomalous_mushroom";
				folder = "Quests";
				break;
			case Helper.MessageTypes.PREMIUM_WEAPONS_SET:
				textureName = "premium_weapons_set";
				folder = "Items";
				break;
			case Helper.MessageTypes.QUEST:
				textureName = "QuestIcon";
				folder = "Info";
				break;
			case Helper.MessageTypes.SATIATION:
				textureName = "satiation";
				folder = "Info";
				break;
			case Helper.MessageTypes.SLEEPING_BAG:
				textureName = "sleepingBag";
				folder = "Items";
				break;
			case Helper.MessageTypes.SURVIVAL:
				textureName = "red_skull";
				folder = "HUD";
				break;
			case Helper.MessageTypes.VIRUS:
				textureName = "virus";
				folder = "Info";
				break;
			case Helper.MessageTypes.HUNTER_SET:
				textureName = "premium_warrior2_set";
				folder = "Items";
				break;
		}

		LoadDynamicTexture(texture, "/" + folder + "/" + textureName);
	}

    public static Vector2 ProjectWorldPoint(Camera camera, Vector3 pos) {
        // Converts the world point to viewport space through the given camera, then to screen
        // space through the UI camera, so the two cameras meet in viewport space. The result is
        // then converted to UI units.
        Vector3 cameraPos = camera.WorldToViewportPoint(pos);
        Vector3 screenPos = UICamera.mainCamera.ViewportToScreenPoint(cameraPos);
        return ConvertPositionToUIPosition(new Vector2(screenPos.x, screenPos.y));
    }

    public static bool IsPointInRect (Vector2 point, Rect rect, Vector2 offset) {
        // Bounds are inclusive, so a point on an edge counts, and offset widens the rect on every
        // side. For example, x 0 and width 100 with an offset of 10 accept x from -10 to 110.
        return !(point.x < rect.x - offset.x || point.x > rect.x + rect.width + offset.x ||
                 point.y < rect.y - offset.y || point.y > rect.y + rect.height + offset.y);
    }

    public static void SynchronizeKeywordCollisions(GameObject parent, GameObject mobInfoPrefab, int depth, ref BetterList<BaseTaskData.OffsetData> offsetsList, ref BetterList<MobInfoControl> keywordControlsList) {
        // Counts the controls used so far and doubles as the index into the pool.
        int enabledCollisionsCount = 0;
        for (int i = 0; i < offsetsList.size; i++) {
            BaseTaskData.OffsetData offset = offsetsList.buffer[i];

            MobInfoControl control = null;
            // Controls from earlier calls are reused in order and re-enabled. When the pool runs
            // out, a new control is created from mobInfoPrefab under parent and added, so the list
            // only grows.
            if (enabledCollisionsCount < keywordControlsList.size) {
                control = keywordControlsList[enabledCollisionsCount];
                control.enabled = true;
                control.Underline.Visible = true;
            }
            else {
                control = UI.AddUIObject<MobInfoControl>(parent, mobInfoPrefab);
                control.ActualDepth = depth;
                keywordControlsList.Add(control);
            }

            control.CachedGameObject.name = "MobKeyword " + offset.MobID;
            control.MobID = offset.MobID;
            control.Collision.size = offset.Size;
            control.Collision.isTrigger = true;
            // The underline is 16 units narrower than the keyword box; a 120-wide box gets a
            // 104-wide underline.
            control.Underline.width = Mathf.RoundToInt(offset.Size.x - 16);
            Useful.Reposition(control.CachedTransform, offset.XCenter, offset.YCenter, 0);

            enabledCollisionsCount += 1;
        }
               
        // Leftover pooled controls are kept but emptied: zero-size non-trigger collision,
        // disabled, underline hidden.
        for (int i = enabledCollisionsCount; i < keywordControlsList.size; ++i) {
            var control = keywordControlsList.buffer[i];
            control.Collision.size = Vector2.zero;
            control.Collision.isTrigger = false;
            control.enabled = false;
            control.Underline.Visible = false;
        }
    }

    /// <summary>
    /// Returns the icon name and sets the icon folder and an overlay icon. The defaults are folder
    /// Items and overlay dummy, and the name stays empty when no item or monster is found.
    /// </summary>
    public static string GetTaskIcon(TaskTypes taskType, int targetID, out string iconsFolder, out string overlayIconName) {
        string iconName = string.Empty;
        overlayIconName = "dummy";
        iconsFolder = "Items";

        switch (taskType) {
            case TaskTypes.FIND_ITEM:
            case TaskTypes.USE_ITEM:
            case TaskTypes.BLOW_ITEM:
            case TaskTypes.LEARN_RECIPE:
            case TaskTypes.SLEEP:
                // Items are looked up in the shops first, then among artifacts.
                Item item = ShopsManager.S.GetAnyShopItem(targetID);
                if (item == null) {
                    item = ArtifactsDescriptions.S.GetItemByID(targetID);
                }

                if (item != null) {
                    iconName = item.IconName;
                }

                // Overlay choice: target for BLOW_ITEM, fishing for a FIND_ITEM whose ID is a
                // fish, and magnifier for other FIND_ITEM and LEARN_RECIPE tasks. USE_ITEM and
                // SLEEP keep dummy.
                if (taskType == TaskTypes.BLOW_ITEM) {
                    overlayIconName = "task_target_icon";
                }
                else if (taskType == TaskTypes.FIND_ITEM && GameSettings.S.FishItemsIdentifiers.Contains(targetID)) {
                    overlayIconName = "task_fishing_icon";
                }
                else if (taskType == TaskTypes.FIND_ITEM ||
                    taskType == TaskTypes.LEARN_RECIPE) {
                    overlayIconName = "task_magnifier_icon";
                }
                break;

            case TaskTypes.GATHER_PLASM:
                iconsFolder = "Tasks";
                iconName = "task_gather_plasm";
                overlayIconName = "task_magnifier_icon";
                break;

            case TaskTypes.KILL_MOB:
                iconsFolder = "Mobs";
                MonsterDescription monster = MonstersDescriptions.S.GetMonsterByID(targetID);
                if (monster != null) {
                    iconName = monster.IconName;
                }
                overlayIconName = "task_target_icon";
                break;

            case TaskTypes.KILL_MOB_FAMILY:
                iconsFolder = "Mobs";
                // targetID is read here as a family enum value.
                MobFamilyTypes family = (MobFamilyTypes)targetID;
                switch (family) {
                    case MobFamilyTypes.ANIMAL:
                        iconName = "Rat";
                        break;

                    case MobFamilyTypes.ZOMBIE:
                        iconName = "Zombie_2";
                        break;

                    default:
                        iconsFolder = "Info";
                        iconName = "QuestIcon";
                        break;
                }
                overlayIconName = "task_target_icon";
                break;

            case TaskTypes.KILL_OBJECT:
            case TaskTypes.OPEN_DOOR:
                iconsFolder = "InteractiveObjects";
                // targetID holds an entity type. Its enum name becomes the icon name by
                // lower-casing it and capitalising the first letter, so ABC_DEF becomes Abc_def.
                EntityController.EntityTypes entity = (EntityController.EntityTypes)targetID;
                string entityStrType = entity.ToString().ToLower();
                iconName = entityStrType[0].ToString().ToUpper() + entityStrType.Substring(1, entityStrType.Length - 1);
                overlayIconName = "task_target_icon";
                break;

            case TaskTypes.OPEN_LOOTBOX:
                iconsFolder = "LootBoxes";
                WarehouseTrigger.Types box = (WarehouseTrigger.Types)targetID;
                string boxStrType = box.ToString().ToLower();
                iconName = boxStrType[0].ToString().ToUpper() + boxStrType.Substring(1, boxStrType.Length - 1);
                overlayIconName = "task_target_icon";
                break;

            case TaskTypes.REACH_ZONE:
            case TaskTypes.SURVIVE:
            case TaskTypes.HOLD_OUT:
            case TaskTypes.CHOICE:
            case TaskTypes.PRIMARY_QUEST_COMPLETION:
            case TaskTypes.SECONDARY_QUEST_COMPLETION:
            case TaskTypes.CONTRACT_COMPLETION:
                iconsFolder = "Info";
                iconName = "QuestIcon";
                break;
        }

        return iconName;
    }

    /// <summary>
    /// Uses the same icon choice as GetTaskIcon plus a frame texture, with some overlay
    /// differences. OPEN_DOOR and OPEN_LOOTBOX use the key overlay, while USE_ITEM and SLEEP keep
    /// the dummy overlay.
    /// </summary>
    public static void ConfigureTaskButton(UICustomButton taskButton, BaseTaskData task, bool bAllowNewTaskState = false) {
        // The folder defaults to Tasks here, which GATHER_PLASM relies on.
        string iconsFolder = "Tasks";
        string frameName = string.Empty;
        string iconName = string.Empty;
        string overlayIconName = "dummy";

        if (task != null) {
            switch (task.Type) {
                case TaskTypes.BLOW_ITEM:
                    iconsFolder = "Items";
                    frameName = "item_find_task_bg";
                    Item item = ShopsManager.S.GetAnyShopItem(task.TargetID);
                    if (item == null) {
                        item = ArtifactsDescriptions.S.GetItemByID(task.TargetID);
                    }

                    if (item != null) {
                        iconName = item.IconName;
                    }
                    overlayIconName = "task_target_icon";
                    break;

                case TaskTypes.FIND_ITEM:
                case TaskTypes.LEARN_RECIPE:
                    iconsFolder = "Items";
                    frameName = "item_find_task_bg";
                    Item item2 = ShopsManager.S.GetAnyShopItem(task.TargetID);
                    if (item2 == null) {
                        item2 = ArtifactsDescriptions.S.GetItemByID(task.TargetID);
                    }

                    if (item2 != null) {
                        iconName = item2.IconName;
                    }

                    if (task.Type == TaskTypes.FIND_ITEM && GameSettings.S.FishItemsIdentifiers.Contains(task.TargetID)) {
                        overlayIconName = "task_fishing_icon";
                    } else {
                        overlayIconName = "task_magnifier_icon";
                    }
                    break;

                case TaskTypes.GATHER_PLASM:
                    frameName = "item_find_task_bg";
                    iconName = "task_gather_plasm";
                    overlayIconName = "task_magnifier_icon";
                    break;

                case TaskTypes.KILL_MOB:
                    iconsFolder = "Mobs";
                    frameName = "kill_task_bg";
                    MonsterDescription monster = MonstersDescriptions.S.GetMonsterByID(task.TargetID);
                    if (monster != null) {
                        iconName = monster.IconName;
                    }
                    overlayIconName = "task_target_icon";
                    break;

                case TaskTypes.KILL_MOB_FAMILY:
                    iconsFolder = "Mobs";
                    frameName = "kill_task_bg";
                    MobFamilyTypes family = (MobFamilyTypes)task.TargetID;
                    switch (family) {
                        case MobFamilyTypes.ANIMAL:
                            iconName = "Rat";
                            break;

                        case MobFamilyTypes.ZOMBIE:
                            iconName = "Zombie_2";
                            break;

                        default:
                            iconsFolder = "Info";
                            iconName = "QuestIcon";
                            break;
                    }
                    overlayIconName = "task_target_icon";
                    break;

                case TaskTypes.KILL_OBJECT:
                case TaskTypes.OPEN_DOOR:
                    iconsFolder = "InteractiveObjects";
                    // Doors use the find frame with the key overlay; other objects use the kill
                    // frame with the target overlay.
                    frameName = task.Type == TaskTypes.OPEN_DOOR ? "item_find_task_bg" : "kill_task_bg";
                    EntityController.EntityTypes entity = (EntityController.EntityTypes)task.TargetID;
                    string entityStrType = entity.ToString().ToLower();
                    iconName = entityStrType[0].ToString().ToUpper() + entityStrType.Substring(1, entityStrType.Length - 1);
                    overlayIconName = task.Type == TaskTypes.OPEN_DOOR ? "task_key_icon" : "task_target_icon";
                    break;

                case TaskTypes.OPEN_LOOTBOX:
                    iconsFolder = "LootBoxes";
                    frameName = "item_find_task_bg";
                    WarehouseTrigger.Types box = (WarehouseTrigger.Types)task.TargetID;
                    string boxStrType = box.ToString().ToLower();
                    iconName = boxStrType[0].ToString().ToUpper() + boxStrType.Substring(1, boxStrType.Length - 1);
                    overlayIconName = "task_key_icon";
                    break;

                case TaskTypes.REACH_ZONE:
                case TaskTypes.SURVIVE:
                case TaskTypes.HOLD_OUT:
                case TaskTypes.CHOICE:
                case TaskTypes.PRIMARY_QUEST_COMPLETION:
                case TaskTypes.SECONDARY_QUEST_COMPLETION:
                case TaskTypes.CONTRACT_COMPLETION:
                    iconsFolder = "Info";
                    frameName = "item_find_task_bg";
                    iconName = "QuestIcon";
                    break;
                case TaskTypes.USE_ITEM:
                case TaskTypes.SLEEP:
                    iconsFolder = "Items";
                    frameName = "item_find_task_bg";
                    Item item3 = ShopsManager.S.GetAnyShopItem(task.TargetID);
                    if (item3 == null) {
                        item3 = ArtifactsDescriptions.S.GetItemByID(task.TargetID);
                    }

                    if (item3 != null) {
                        iconName = item3.IconName;
                    }
                    break;
            }
        }
        else if (bAllowNewTaskState) {
            // A null task shows the new-task frame and icon only when that is allowed; otherwise
            // both names stay empty.
            frameName = "task_bg_newtask";
            iconName = "exclamation_mark";
        }

        UITexture frameTexture = taskButton.GetTexture(0);
        UITexture iconTexture = taskButton.GetTexture(1);

        // An empty name unloads the texture instead of loading one, so a reused button drops the
        // previous task's art.
        if (frameName.Length > 0) {
            LoadDynamicTexture(frameTexture, "/Tasks/" + frameName);
        }
        else {
            UITexturesManager.Unload(frameTexture);
        }

        if (iconName.Length > 0) {
            LoadDynamicTexture(iconTexture, "/" + iconsFolder + "/" + iconName);
        }
        else {
            UITexturesManager.Unload(iconTexture);
        }

        // The overlay sprite goes on layer 0; dummy is used when the task has no overlay.
        taskButton.SetSpritesForLayer(0, overlayIconName, null, null, null, null);
    }

    public static void SetTaskGradientColor(BaseTaskData task, UISprite gradient) {
        // Quest tasks use one fixed colour. Any other task is cast to TaskData and coloured by its
        // difficulty phase, using the normal colour for phases that are neither EASY nor HARD.
        if (task is QuestTaskData) {
            gradient.color = UIColors.Instance.QuestTaskGradientColor;
        }
        else {
            TaskData simpleTask = (TaskData)task;
            Color color = UIColors.Instance.NormalTaskGradientColor;
            if (simpleTask.GetDifficultyPhase() == (int)TaskData.DifficultyTypes.EASY) {
                color = UIColors.Instance.EasyTaskGradientColor;
            }
            else if (simpleTask.GetDifficultyPhase() == (int)TaskData.DifficultyTypes.HARD) {
                color = UIColors.Instance.HardTaskGradientColor;
            }
            gradient.color = color;
        }
    }

    /// <summary>
    /// Tries one focus action for a quest task: opening the minimap when there is something to show
    /// there, or opening the shop at the task's recipe. Returns true only if an action was taken,
    /// and false when there is no HUD, no task or nothing applies.
    /// </summary>
    public static bool ProcessQuestTaskFocus(QuestTaskData questTask) {
        bool actionDone = false;

        HUD hud = HUD.Instance;
        RecipesManager recipesManager = RecipesManager.S;
        if (hud == null) {
            return false;
        }

        // A quest waypoint takes priority over everything else. Next, a completed but undelivered
        // task with a completion zone also opens the map.
        if (questTask != null && MapIconObject.DoesQuestHaveAWaypoint(questTask.ID)) {
            hud.OpenMiniMapWindow();
            actionDone = true;
        }
        else if (questTask != null && questTask.CompletionZoneID >= 0 && questTask.State == BaseTaskData.States.COMPLETED && !questTask.IsDelivered) {
            hud.OpenMiniMapWindow();
            actionDone = true;
        }
        else if (questTask != null) {
            switch (questTask.Type) {
                case TaskTypes.USE_ITEM:
                case TaskTypes.BLOW_ITEM:
                case TaskTypes.LEARN_RECIPE:
                case TaskTypes.SLEEP:
                case TaskTypes.FIND_ITEM:
                    // For items to be blown, used or slept in, the map opens when a matching
                    // placed object exists. That can be a sanctuary with the item's ID, a simple
                    // construction still waiting for activation, or a construction placeholder
                    // whose recipe yields the item.
                    if (questTask.Type == TaskTypes.BLOW_ITEM || questTask.Type == TaskTypes.USE_ITEM || questTask.Type == TaskTypes.SLEEP) {
                        int targetID = questTask.TargetID;
                        Item targetItem = ShopsManager.S.GetAnyShopItem(targetID);
                        // Important workaround for sanctuaries
                        if (questTask.Type == TaskTypes.SLEEP && targetItem != null && targetItem.Type == Item.Types.SANCTUARY) {
                            foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries) {
                                if (sanctuary.ItemID == targetID) {
                                    hud.OpenMiniMapWindow();
                                    actionDone = true;
                                    break;
                                }
                            }

                        }
                        else if (targetItem != null && targetItem.Type == Item.Types.SIMPLE_CONSTRUCTION) {
                            foreach (SimpleConstruction simpleConstruction in SimpleConstruction.AllSimpleConstructions) {
                                // Only constructions that have an activation time and are not yet
                                // activated count.
                                if (simpleConstruction.ActivationTime > 0 && !simpleConstruction.IsActivated && simpleConstruction.ItemID == targetID) {
                                    hud.OpenMiniMapWindow();
                                    actionDone = true;
                                    break;
                                }
                            }
                        }

                        // Placeholders are checked only if the earlier searches found nothing.
                        if (!actionDone) {
                            for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++) {
                                ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
                                RecipeData recipe = recipesManager[placeholder.RecipeID];
                                if (recipe.ResultingItemID == targetID) {
                                    hud.OpenMiniMapWindow();
                                    actionDone = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (questTask.Type == TaskTypes.FIND_ITEM && !questTask.IsIndicationForbidden && 
                             SpawnRandomizerServer.MarkeredItems.size > 0 && recipesManager.FindRecipe(questTask.TargetID) == null) {
                        // FIND_ITEM opens the map when markered spawn items exist, indication is
                        // allowed and the item has no recipe. Items with a recipe go to the shop
                        // below instead.
                        hud.OpenMiniMapWindow();
                        actionDone = true;
                    }
                     
                    // As a fallback, any of these task types with a recipe opens the shop on that
                    // recipe.
                    if (!actionDone) {
                        RecipeData recipe = recipesManager.FindRecipe(questTask.TargetID);
                        if (recipe != null) {
                            // The store button's handler is removed while the button is checked
                            // and then restored, so checking it only changes its state without
                            // running its action. The shop window is opened directly instead.
                            System.Action<UICheckButton> storeButtonAction = hud.StoreButton.onCheckAction;
                            hud.StoreButton.onCheckAction = null;
                            hud.StoreButton.IsChecked = true;
                            hud.StoreButton.onCheckAction = storeButtonAction;

                            ShopWindow.RequestedRecipe = recipe;
                            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
                            actionDone = true;
                        }
                    }
                    break;
                // Zone tasks always open the map; other task types do nothing here.
                case TaskTypes.REACH_ZONE:
                    hud.OpenMiniMapWindow();
                    actionDone = true;
                    break;
            }
        }

        return actionDone;
    }

    public static Color GetDamageTypeColor (Debuffs.DamageType damageType) {
        // Damage types without a case keep white.
        Color color = Color.white;
        switch (damageType) {
            case Debuffs.DamageType.BIO:
                color = UIColors.Instance.BioDamageColor;
                break;
            case Debuffs.DamageType.CHEMICAL:
                color = UIColors.Instance.ChemicalDamageColor;
                break;
            case Debuffs.DamageType.ELECTRIC:
                color = UIColors.Instance.ElectricalDamageColor;
                break;
            case Debuffs.DamageType.PHYSICAL:
                color = UIColors.Instance.PhysicalDamageColor;
                break;
            case Debuffs.DamageType.PSI:
                color = UIColors.Instance.PsiDamageColor;
                break;
            case Debuffs.DamageType.RADIATION:
                color = UIColors.Instance.RadiationDamageColor;
                break;
            case Debuffs.DamageType.TERMAL:
                color = UIColors.Instance.ThermalDamageColor;
                break;
        }
        return color;
    }

    public static void ModifyClippingRegionYOffset(UIListView listView, float offset) {
        // baseClipRegion is read as a Vector4 copy; only its y is shifted, and the change takes
        // effect when the copy is assigned back.
        Vector4 clippingRegion = listView.Panel.baseClipRegion;
        clippingRegion.y += offset;
        listView.Panel.baseClipRegion = clippingRegion;
    }

    public static Vector2 GetCursorPosition() {
        // The last touch or mouse position in screen pixels, converted to UI coordinates.
        Vector2 pos = UICamera.lastTouchPosition;
        return ConvertPositionToUIPosition(pos);
    }

    public static Vector2 ConvertPositionToUIPosition(Vector2 pos) {
        // Integer division happens first, so an odd width of 1025 gives 512.
        float displayWidthHalf = Screen.width / 2;
        float displayHeightHalf = Screen.height / 2;

        // iPad Mini 2 fix
        int activeHeight = Mathf.RoundToInt(LogicalHeight * UIRoot.Root.pixelSizeAdjustment);
        // activeHeight is the screen height the UI root expects for the logical height. If the
        // real height differs, half height is reduced by the difference so the y shift follows the
        // expected height.
        if (Screen.height != activeHeight) {
            displayHeightHalf -= Screen.height - activeHeight;
        }

        // Moves the origin to the screen centre and converts to UI scale. For a screen exactly
        // LogicalHeight times the multiplier m tall, (y + 384m) / m - 768 = y / m - 384, so the
        // bottom edge maps to -384 and the top edge to 384.
        pos.x -= displayWidthHalf;
        pos.y += displayHeightHalf;
        pos.x = Mathf.Round(pos.x / UIRoot.LogicalMultiplier);
        pos.y = Mathf.Round(pos.y / UIRoot.LogicalMultiplier - LogicalHeight);

        return pos;
    }

    public static bool IsPointInPolygonCollider (PolygonCollider2D polygonCollider, Vector2 testPoint) {
        // Even-odd ray test. For each edge from point j to point i that straddles testPoint.y, the
        // crossing x is computed, and the inside flag flips when that crossing lies left of the
        // point; an odd number of crossings means inside. testPoint is compared with the raw
        // points array, which PolygonCollider2D keeps in the collider's local space.
        bool result = false;
        // j starts at the last point, so the first edge closes the polygon. An empty points array
        // skips the loop and returns false.
        int j = polygonCollider.points.Length - 1;
        for (int i = 0; i < polygonCollider.points.Length; ++i) {
            var point1 = polygonCollider.points[i];
            var point2 = polygonCollider.points[j];
            // The straddle test needs one y below the point and the other at or above it, so the
            // two ys differ and the division below never divides by zero.
            if ((point1.y < testPoint.y && point2.y >= testPoint.y) ||
                (point2.y < testPoint.y && point1.y >= testPoint.y)) {
                if (point1.x + (testPoint.y - point1.y) / (point2.y - point1.y) * (point2.x - point1.x) < testPoint.x) {
                    result = !result;
                }
            }
            j = i;
        }
        return result;
    }

    public static string BuildProgressBarValue(float val) {
        // Values below 1 round up, so 0.2 shows as 1 instead of 0; larger values round to the
        // nearest integer.
        string roundedValue = (val < 1) ? Mathf.CeilToInt(val).ToString() : Mathf.RoundToInt(val).ToString();
        string result = string.Empty;
        int index = roundedValue.Length - 1;
        int counter = 3;
        // Digits are copied from the right, with a space before every group of three. Example:
        // 1234567 gives 1 234 567.
        while (index >= 0) {
            if (counter == 0) {
                result = " " + result;
                counter = 3;
            }
            result = roundedValue[index] + result;
            index--;
            counter--;
        }

        return result;
    }

    public static string ConvertTime(int time) {
        // Pads to two digits: 7 gives 07 and 12 gives 12.
        return (time > 9) ? time.ToString() : "0" + time;
    }

    public static string ConvertDayTime(int hour, int minutes) {
        // Twelve-hour mode accepts hours 0 to 24. 0 and 24 become 12 am, 12 stays 12 pm, and 13
        // becomes 01 pm, so hour 13 with minutes 5 gives 01:05pm.
        if (GlobalPlayerData.S.Settings.UseTwelveHourFormat) {

            // hour:  0...24	minutes: 0.....60 --> result HH:MM am/pm
            bool pm = (hour >= 12 && hour < 24);
            if (hour == 0 || hour == 24) {
                hour = 12;
            }
            else if (hour > 12 ) {
                hour -= 12;
            }

            return ConvertTime(hour) + ":" + ConvertTime(minutes) + (pm ? "pm" : "am");
        }

        return ConvertTime(hour) + ":" + ConvertTime(minutes);
    }

    public static string ConvertToRoman(int number) {
        // Greedy recursion over X, IX, V, IV and I: 14 gives X followed by IV, so XIV. Zero or a
        // negative number returns an empty string.
        if (number >= 10) return "X" + ConvertToRoman(number - 10);
        else if (number >= 9) return "IX" + ConvertToRoman(number - 9);
        else if (number >= 5) return "V" + ConvertToRoman(number - 5);
        else if (number >= 4) return "IV" + ConvertToRoman(number - 4);
        else if (number >= 1) return "I" + ConvertToRoman(number - 1);
        else return string.Empty;
    }

    public static int ConvertDebuffMultiplier(float m) {
        // Turns a multiplier into a signed percentage change: 1.25 gives 25 and 0.8 gives -20.
        return Mathf.RoundToInt((m - 1) * 100);
    }

    public static SpecialItem CreateSpecialItem (SpecialItem.Types specialType, int amount) {
        // Special items get a fixed icon per type; unlisted types keep the factory's default icon.
        SpecialItem item = ItemsFactory.CreateItem<SpecialItem>();
        item.Type = Item.Types.SPECIAL;
        item.SpecialType = specialType;
        switch (specialType) {
            case SpecialItem.Types.CRYSTALS:
                item.IconName = "crystal";
                break;
            case SpecialItem.Types.EXPERIENCE:
                item.IconName = "icon_star";
                break;
            case SpecialItem.Types.GOLD_TOKENS:
                item.IconName = "golden_token";
                break;
            case SpecialItem.Types.HARD_CURRENCY:
                item.IconName = "icon_hard_currency";
                break;
            case SpecialItem.Types.PLASM:
                item.IconName = "icon_plasm";
                break;
            case SpecialItem.Types.SKILL_POINTS:
                item.IconName = "skill_points";
                break;
            case SpecialItem.Types.SOFT_CURRENCY:
                item.IconName = "icon_soft_currency";
                break;
        }
        item.Amount = amount;

        return item;
    }

    public static void StartItemsAggregation() {
        // Starts a fresh batch; anything registered before is dropped.
        tempItemsMap.Clear();
    }

    public static void RegisterAggregatedItem(int id, int amount) {
        // Amounts for the same ID add up, so three pickups of 2 show as one message with x6.
        if (tempItemsMap.ContainsKey(id)) {
            tempItemsMap[id] += amount;
        }
        else {
            tempItemsMap.Add(id, amount);
        }
    }

    public static void FinishItemsAggregationAndShowPopupMessages(AggregationMessages messageType = AggregationMessages.PICKUP) {
        // Shows one popup per distinct item, then clears the batch for the next round.
        foreach (var item in tempItemsMap) {
            ShowItemMessage(messageType, item.Key, item.Value);
        }
        tempItemsMap.Clear();
    }

    public static void ShowItemMessage(AggregationMessages messageType, int itemID, int amount, int additionalData = -1) {
        // The shop catalogue is checked first, then artifacts; unknown IDs show nothing.
        Item addedItem = ShopsManager.S.GetAnyShopItem(itemID);
        if (addedItem == null) {
            addedItem = ArtifactsDescriptions.S.GetItemByID(itemID);
        }

        // An item is shown only if it has a title or a non-negative ID. Special items are skipped,
        // as is every item when there is no HUD.
        if (addedItem != null && (addedItem.Title.Length > 0 || addedItem.ID >= 0)) {
            if (addedItem.Type != Item.Types.SPECIAL) {// All normal items are shown in front of the player, special is not (ex.packman)
                if (HUD.Instance != null) {
                    string title = addedItem.Title;
                    if (addedItem.Type == Item.Types.BOOK) {
                        BookItem bookItem = (BookItem)addedItem;
                        // Series books take their title from the entry for the item identifier
                        // plus additionalData, defaulting to empty. An empty title then falls back
                        // to the ID-based name below.
                        if (bookItem.IsPartOfSeries) {
                            title = Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(addedItem.ID) + "/" + additionalData, string.Empty);
                        }
                    }
                    string localizedTitle = (title.Length > 0) ? title : Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(addedItem.ID));
                    // An amount of 1 or less shows the bare title; a larger amount adds a suffix
                    // such as x3.
                    if (amount > 1) {
                        localizedTitle += " x" + amount;
                    }
                    switch (messageType) {
                        case AggregationMessages.EXPIRATION:
                            // Expired items show for 2 seconds in the expiry colour with a
                            // strikeout; pickups use the animation towards the inventory.
                            HUD.Instance.ShowPopupMessage(localizedTitle, 2f, UIColors.Instance.ExpiredItemMessageColor, "Items", 
                                addedItem.IconName, string.Empty, "strikeout", UIPopupLabel.IconAlignTypes.LEFT);
                            break;

                        case AggregationMessages.PICKUP:
                            HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, localizedTitle, 1, 
                                UIColors.Instance.ItemPickupMessageColor, "Items", addedItem.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
                            break;
                    }
                }
            }
        }
    }

    public static void ShowPickedItemPopupMessage(int itemID, int amount, int additionalData = -1) {
        ShowItemMessage(UI.AggregationMessages.PICKUP, itemID, amount, additionalData);
    }

    public static void ShowItemInformationWindow(Item item) {
        // Books open their own reader window and every other item uses the generic info window;
        // CurrentItem is set before the window opens.
        if (item.Type == Item.Types.BOOK) {
            BookWindow.CurrentItem = item;
            UIWindowsManager.OpenWindow<BookWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
        }
        else {
            ItemInfoWindow.CurrentItem = item;
            UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
        }
    }

	public static void ShowNotEnoughIngredientsMessageBox (Dictionary<int, int> requirementsMap, int itemID, RecipeData recipe = null) {
        // Delegates to the ingredients window, which shows the missing requirements; no message
        // box is built here.
        IngredientsWindow.Show(requirementsMap, itemID, recipe);
	}

	#endregion
}
