/*
 * Lets the player pick an item amount with a slider. Callers set the static parameters before
 * opening, and Start reads them to fill the slider and labels. Each slider move recomputes the
 * static Amount and the info label. OK or the confirm hotkey closes the window, optionally after a
 * yes/no confirmation. Cancelling sets Amount to 0, and Close hands OnClosed to UIWindowsManager
 * to run after the window animations end.
 */
using UnityEngine;

public class AmountSelectorWindow : UIWindow
{
	public UISprite Background;
	public UISprite Header;
    public UISprite Hilight;

	public UILabel HeaderLabel;
	public UILabel TotalWeightLabel;

	public UICustomSlider Slider;

	public UICustomButton CloseButton;
	public UICustomButton OkButton;

    private BoxCollider2D BoxCollision;

	// Parameters which should be set before opening
	public static string ConfirmationLocalizationKey = string.Empty;
    public static bool ShowConfirmation = false;
    public static GlobalPlayerData.Tips ConfirmationType = GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION;
	public static int MinAmount = 1;
	public static int MaxAmount = 2;
	public static int Amount = 1;
	public static int ItemWeight = 0;
	public static int FreeStorageSpace = 0;
    /// <summary>
    /// A negative value selects the weight display; zero or more switches the info label to a camp
    /// lifetime gain instead.
    /// </summary>
    public static float ThermalPower = -1.0f;
    /// <summary>
    /// Stacks used to total a skill-point cost. OnDestroy clears it, while the other statics keep
    /// their values into the next opening.
    /// </summary>
    public static BetterList<Item> ItemsList = null;
    public static System.Action OnClosed = null;

    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        ItemsList = null;
    }

    void Start()
	{
        bool adjusted = false;

        // On phone resolutions the dialog is drawn at double size: widgets, fonts, colliders and
        // offsets are scaled by 2, and the parts are repositioned around the enlarged background.
        if (Useful.IsPhoneResolution(out adjusted))
        {
            float scale = 2.0f;

            // Offsets are half the background size read before scaling; for a 200-high background
            // shift2 is 100, which raises the header, labels and close button relative to the
            // background's own position.
            float shift1 = Mathf.Round(Background.width / scale);
            float shift2 = Mathf.Round(Background.height / scale);
            float shift3 = Mathf.Round(Background.height / scale);

            UI.ScaleWidget(Background, scale, scale);
            UI.ScaleWidget(Header, scale, scale);
            UI.ScaleWidget(Slider.Background, scale, scale);

            CloseButton.CachedTransform.localScale = new Vector3(scale, scale, scale);
            Slider.SliderButton.ScaleContents(scale, scale);

            HeaderLabel.Alias = null;
            HeaderLabel.fontSize = Mathf.RoundToInt(HeaderLabel.fontSize * scale);

            var oldWheightSize = TotalWeightLabel.fontSize;
            
            TotalWeightLabel.fontSize = Mathf.RoundToInt(TotalWeightLabel.fontSize * scale);
            // delta is how much the weight label font grew, so a change from 20 to 40 gives 20,
            // which then pushes the weight label and the slider down by that amount.
            var delta = TotalWeightLabel.fontSize - oldWheightSize;

            UI.RepositionY(Header, Header.cachedTransform.localPosition.y + shift2 - Background.cachedTransform.localPosition.y);

            UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + shift2 - Background.cachedTransform.localPosition.y);
            UI.RepositionY(TotalWeightLabel, TotalWeightLabel.cachedTransform.localPosition.y + shift2 - Background.cachedTransform.localPosition.y - delta);
            UI.RepositionXY(CloseButton, CloseButton.CachedTransform.localPosition.x + shift1, CloseButton.CachedTransform.localPosition.y + shift2 - Background.cachedTransform.localPosition.y);

            Useful.RepositionY(Slider.CachedTransform, Slider.CachedTransform.localPosition.y - delta);

            Slider.TitleLabel.fontSize = Mathf.RoundToInt(Slider.TitleLabel.fontSize * scale);
            Slider.MinValueLabel.fontSize = Mathf.RoundToInt(Slider.MinValueLabel.fontSize * scale);
            Slider.MaxValueLabel.fontSize = Mathf.RoundToInt(Slider.MaxValueLabel.fontSize * scale);

            // The slider collider grows with the visuals so the enlarged slider still receives
            // input.
            var newSize = Slider.BoxCollision.size;
            newSize *= scale;
            Slider.BoxCollision.size = newSize;

            UI.RepositionX(Slider.Background, Slider.Background.cachedTransform.localPosition.x * scale);
            UI.RepositionX(Slider.MinValueLabel, Slider.MinValueLabel.cachedTransform.localPosition.x * scale);
            UI.RepositionX(Slider.MaxValueLabel, Slider.MaxValueLabel.cachedTransform.localPosition.x * scale);
            UI.RepositionY(Slider.TitleLabel, Slider.TitleLabel.cachedTransform.localPosition.y * scale);

            var label = OkButton.GetLabel(0);
            label.fontSize = Mathf.RoundToInt(label.fontSize * scale);
            label.width = Mathf.RoundToInt(label.width * scale);
            label.height = Mathf.RoundToInt(label.height * scale);

            OkButton.ScaleContents(scale, scale);
            UI.RepositionY(OkButton, OkButton.CachedTransform.localPosition.y - shift3);
        }
        
        HeaderLabel.text = Locale.Instance.Get("UI/ItemsAmountSelector/Header");

		CloseButton.onClickAction = onCloseButtonClick;
		
		OkButton.Text = Locale.Instance.Get("UI/Global/Ok");
		OkButton.onClickAction = onOkButtonClick;

		Slider.MinValueLabel.text = MinAmount.ToString();
		Slider.MaxValueLabel.text = MaxAmount.ToString();
		// Places the knob at Amount divided by MaxAmount; 3 of 10 gives 0.3.
		Slider.FactorValue = (float)Amount / MaxAmount;
		Slider.OnValueChanged += onSliderValueChanged;
		Slider.TitleLabel.text = "x" + Amount;

		// Fills the info label once before any slider movement.
		updateTotalWeight();
	}
	
	protected override void Update()
	{
        base.Update();

		// Player may also press the confirm hotkey to submit
        if (IsActive() && Input.GetKey(GlobalPlayerData.S.HotKeySettings.Confirm.Code))
        {
            // The hotkey goes through the same path as clicking OK, including any confirmation.
            onOkButtonClick(OkButton);
        }
	}
    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    private void onSliderValueChanged(UICustomSlider slider)
	{
		// Maps the 0..1 slider factor onto the MinAmount..MaxAmount range and rounds; with 1 and
		// 11, a factor of 0.5 yields 6.
		Amount = Mathf.RoundToInt(MinAmount + slider.FactorValue * (MaxAmount - MinAmount));
		Slider.TitleLabel.text = "x" + Amount;

		updateTotalWeight();
	}

	private void updateTotalWeight()
	{
        // Camp mode: the lifetime gain is ThermalPower times Amount, formatted by
        // DayController.GHoursToString.
        if (ThermalPower >= 0.0f)
        {
            var formattedTime = DayController.GHoursToString(ThermalPower * Amount);
            var labelText = Locale.Instance.Get("UI/Characteristics/CampLifeTime");

            TotalWeightLabel.text = labelText + " +" + formattedTime;
        }
        else
        {
            // Weight mode: ItemWeight is in grams, and the total is shown in kilos with one
            // decimal from 0.1 upward and two below, so 80 g reads 0.08 and 120 g reads 0.1.
            int totalWeightInGrams = ItemWeight * Amount;
            float totalWeightInKilos = totalWeightInGrams / 1000.0f;

            var totalWeightString = (totalWeightInKilos >= 0.1f) ? totalWeightInKilos.ToString("0.0") : totalWeightInKilos.ToString("0.00");

            // When the total exceeds FreeStorageSpace, the number is wrapped in NGUI color tags
            // and shown red.
            if (totalWeightInGrams > FreeStorageSpace)
            {
                totalWeightString = "[" + NGUIText.EncodeColor(Color.red) + "]" + totalWeightString + "[-]";
            }

            TotalWeightLabel.text = string.Format(Locale.Instance.Get("UI/ItemsAmountSelector/TotalWeight"), totalWeightString);

            if (ItemsList != null)
            {
                int totalPrice = 0;

                // Walks the stacks in order, pricing only as many items as Amount still needs.
                // With Amount 5 and stacks of 3 at cost 2 and 4 at cost 1, the price is 3 times 2
                // plus 2 times 1, which is 8.
                int totalCount = System.Math.Min(Amount, ItemsList.size);
                int thatCount = Amount;
                for (int i = 0; i < totalCount; ++i)
                {
                    if (thatCount <= 0)
                    {
                        break;
                    }

                    var item = ItemsList[i];
                    totalPrice += item.CostInSkillPoints * System.Math.Min(item.Amount, thatCount);

                    thatCount -= item.Amount;
                }

                // The cost text is appended only when the priced stacks add up to more than zero.
                if (totalPrice > 0)
                {
                    TotalWeightLabel.text += "     " + string.Format(Locale.Instance.Get("UI/ItemsAmountSelector/TotalCostInSkillPoints"), totalPrice);
                }
            }
        }
	}

	private void onOkButtonClick(UICustomButton button)
	{
        // With ShowConfirmation set, a yes/no box asks first. Either answer saves the tip as
        // viewed when its checkbox is ticked; No also sets Amount to 0, and both answers close the
        // window.
        if (ShowConfirmation)
        {
            UIMessageBoxSettings settings = new UIMessageBoxSettings();
            settings.Mode = global::UIMessageBox.Modes.YES_NO;
            settings.Message = Locale.Instance.Get(ConfirmationLocalizationKey);
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
            settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
            settings.ShowCheckBox = true;
            settings.CheckBoxText = Locale.Instance.Get("UI/TipMessage");

            settings.OnLeftButtonClick = (() =>
            {
                if (global::UIMessageBox.WasCheckBoxChecked)
                {
                    GlobalPlayerData.S.RegisterViewedTip(ConfirmationType);
                    GlobalPlayerData.S.SaveData();
                }

                Amount = 0;
                Close(AnimationTypes.FADE_AND_SCALE);
            });
            settings.OnRightButtonClick = (() =>
            {
                if (global::UIMessageBox.WasCheckBoxChecked)
                {
                    GlobalPlayerData.S.RegisterViewedTip(ConfirmationType);
                    GlobalPlayerData.S.SaveData();
                }

                Close(AnimationTypes.FADE_AND_SCALE);
            });

            global::UIMessageBox.Show(settings);
        }
        else
        {
            Close(AnimationTypes.FADE_AND_SCALE);
        }
    }

	private void onCloseButtonClick(UICustomButton button)
	{
		// Zeroing Amount marks a cancel for whoever reads it after close; the Android back button
		// takes this path too.
		Amount = 0;
		Close(AnimationTypes.FADE_AND_SCALE);
	}

    public override void OnAndroidBackButtonClick()
    {
        onCloseButtonClick(CloseButton);
    }

    /// <summary>
    /// OnClosed becomes UIWindowsManager.OnAnimationsEnd and is cleared here, so one assignment
    /// fires at most once.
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
