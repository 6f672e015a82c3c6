/*
 * Builds and runs an in-game settings window on top of the shared GlobalPlayerData. Awake records
 * a few settings so they can be compared later. Start localizes the labels, loads every widget
 * from GlobalPlayerData.Settings and wires its callbacks. Each callback writes back into the
 * settings and, when the matching live singleton exists, pushes the change to it. Sliders use a 0
 * to 1 factor that is mapped linearly onto fixed integer ranges, and Update rewrites their titles
 * every frame. On close, a change of language or compatibility mode schedules a restart message
 * and a save, and OnDestroy reports a changed loot pickup mode and removes the global click
 * listener.
 */
using UnityEngine;
using Soomla.Store;

/// <summary>
/// Some widgets are used in Start and Update without a null check: the music and ambient sliders,
/// the language widgets, the mute and auto loot boxes, and the build label. They must be assigned
/// on the object. The rest are optional and skipped when null.
/// </summary>
public class SettingsWindow : UIWindow
{
    public UISprite Background;
    public UISprite Header;
    public UISprite FirstSeparator;
    public UISprite SecondSeparator;
    /// <summary>
    /// Hilight is stretched to the full UI root size, and the window's BoxCollider2D is sized to
    /// match it. This happens in Awake and again on every screen resize.
    /// </summary>
    public UISprite Hilight;
    public UILabel HeaderLabel;
    public UILabel PlayerProgressHeaderLabel;
    public UILabel BuildVersionLabel;
    public UILabel GameLanguageLabel;
    public UILabel CurrentLanguageLabel;
    public UILabel AndroidGraphicsQualityLabel;
    public UILabel AndroidCurrentGraphicsQualityLabel;
    public UICustomButton CloseButton;
    public UICustomButton HelpButton;
    public UICustomSlider MusicVolumeSlider;
    public UICustomSlider AmbientSoundsVolumeSlider;
    public UICustomSlider MouseSensitivitySlider;
    public UICustomSlider VisibilityDistanceSlider;
    public UICustomSlider GrassVisibilityDistanceSlider;
    public UICustomButton TermsOfUseButton;
    public UICustomButton PrivacyPolicyButton;
    public UICustomButton RestoreIAPTransactionsButtons;
    public UICustomButton SuicideButton;
    public UICustomButton ReturnToMenuButton;
    public UICustomButton AndroidPreviousGraphicsQualityButton;
    public UICustomButton AndroidNextGraphicsQualityButton;
    public UICustomButton NextLanguageButton;
    public UICustomButton PreviousLanguageButton;
    public UICheckButton AAModeSelector;
    /// <summary>
    /// Pool of buttons reused as the anti-aliasing drop-down list. showAAList writes an AATypes
    /// value into each button's text and UserData, and onAAButtonClick reads that UserData back.
    /// </summary>
    public UICustomButton[] AAButtons;
    public UICheckButton MuteSoundCheckBox;
    public UICheckButton ShowGrassCheckBox;
    public UICheckButton RetinaQualityCheckBox;
    public UICheckButton SSAOCheckBox;
    public UICheckButton EffectsCheckBox;
    public UICheckButton ShadowsCheckBox;
    public UICheckButton VSyncCheckBox;
    public UICheckButton AutomaticLootPickupCheckBox;
    public UICheckButton CompatibilityModeCheckBox;
	public UICheckButton UseTwelveHourFormatCheckBox;
    public UICheckButton UseLowRenderTextureQualityCheckBox;

	private const bool AllowRestoreIAPTransactionsButton = false;

	/// <summary>
	/// Inclusive integer ranges for the sliders. Each slider's 0..1 factor maps as value = min +
	/// factor * (max - min) when read, and the inverse when loaded.
	/// </summary>
	private const int MinMouseSensitivity = 1;
	private const int MaxMouseSensitivity = 5;
    private const int MinVisibilityDistance = 40;
    private const int MaxVisibilityDistance = 200;
    private const int MinGrassVisibilityDistance = 0;
    private const int MaxGrassVisibilityDistance = 100;
    private const int MinVolumePercent = 0;
    private const int MaxVolumePercent = 100;

	private BoxCollider2D BoxCollision;
    /// <summary>
    /// Values captured in Awake. IsRestartNeeded and OnDestroy compare the current settings with
    /// them, so changing a value and then changing it back counts as no change.
    /// </summary>
    private Locale.Languages oldGameLanguage;
    private bool bWasInCompatibilityMode;
    private bool bUsedAutoLootPickupMode;	
	
	/// <summary>
	/// Cached GlobalPlayerData.S; every handler reads and writes settings through this reference.
	/// </summary>
	private GlobalPlayerData globalPlayerData;

	protected override void Awake()
	{
		base.Awake();
		if(Hilight!=null)
		{
			Hilight.width = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;
			// Only fetched when Hilight is set. onScreenResize uses it under the same condition,
			// so the two stay paired.
			BoxCollision = GetComponent<BoxCollider2D>();
			UI.ResizeBoxCollider(BoxCollision,Hilight.width,Hilight.height);
		}
        globalPlayerData = GlobalPlayerData.S;	
        // The values are captured here, before Start wires any handler, so they hold the settings
        // as they were when the window opened.
        oldGameLanguage = globalPlayerData.GameLanguage;
        bWasInCompatibilityMode = globalPlayerData.Settings.IsInCompatibilityMode;
        bUsedAutoLootPickupMode = globalPlayerData.Settings.AutoLootPickup;		    
	}
	
	protected virtual void Start()
	{
		// The whole Android graphics quality group is hidden, but only the label is checked for
		// null. The other three widgets are assumed present whenever the label is.
		if(AndroidGraphicsQualityLabel!=null)
		{
			AndroidGraphicsQualityLabel.Visible = false;
			AndroidCurrentGraphicsQualityLabel.Visible = false;
			AndroidPreviousGraphicsQualityButton.Visible = false;
			AndroidNextGraphicsQualityButton.Visible = false;
		}
        if (HeaderLabel != null)
        {
			HeaderLabel.text = Locale.Instance.Get("UI/Settings/Header");
		}
		if(PlayerProgressHeaderLabel!=null)
		{
			PlayerProgressHeaderLabel.text = Locale.Instance.Get("UI/Settings/PlayerProgress");
		}
		
		// Shows the localized prefix followed by the version string returned by the native plugin.
		BuildVersionLabel.text = Locale.Instance.Get("UI/Help/BuildVersion") + " " + NativePlugin.GetBundleBuildVersion();

		GameLanguageLabel.text = Locale.Instance.Get("UI/Settings/GameLanguage");
        // Fills the current language label and sets the arrow visibility before the arrows get
        // their click actions.
        refreshGameLanguageWidgets();
		NextLanguageButton.onClickAction = (UICustomButton button)=>
		{
			changeGameLanguage(true);
		};
		PreviousLanguageButton.onClickAction = (UICustomButton button)=>
		{
			changeGameLanguage(false);
		};
		if(CloseButton!=null)
        {
			CloseButton.onClickAction = onCloseButtonClick;
		}
		if(HelpButton!=null)
		{
			// With no texture at index 0 the help button shows localized text; otherwise it shows
			// the help icon from the HUD subfolder.
			if(HelpButton.GetTexture(0)==null)
			{
				HelpButton.Text = Locale.Instance.Get("UI/Help/Header");
			}
			else
			{
				HelpButton.DynamicIconSubFolder = "HUD";
				HelpButton.DynamicIcon = "helpIcon";
			}
			HelpButton.onClickAction = onHelpButtonClick;
		}
		
		MusicVolumeSlider.MinValueLabel.text = MinVolumePercent + "%";
		MusicVolumeSlider.MaxValueLabel.text = MaxVolumePercent + "%";
		// The stored percent becomes the slider factor, so 75 gives 0.75. The handler is attached
		// after the factor is set.
		MusicVolumeSlider.FactorValue = globalPlayerData.Settings.MusicVolumePercent/100f;
		MusicVolumeSlider.OnValueChanged +=  onMusicVolumeSliderValueChanged;
		
		AmbientSoundsVolumeSlider.MinValueLabel.text = MinVolumePercent + "%";
		AmbientSoundsVolumeSlider.MaxValueLabel.text = MaxVolumePercent + "%";
		AmbientSoundsVolumeSlider.FactorValue = globalPlayerData.Settings.AmbientVolumePercent/100f;
		AmbientSoundsVolumeSlider.OnValueChanged += onAmbientVolumeSliderValueChanged;
		
		if(MouseSensitivitySlider!=null)
		{
			MouseSensitivitySlider.MinValueLabel.text = MinMouseSensitivity.ToString();
			MouseSensitivitySlider.MaxValueLabel.text = MaxMouseSensitivity.ToString();
			// Example: a stored sensitivity of 3 gives (3 - 1) / (5 - 1) = 0.5, the middle of the
			// slider.
			MouseSensitivitySlider.FactorValue = (globalPlayerData.Settings.MouseSensitivity-MinMouseSensitivity)/(float)(MaxMouseSensitivity-MinMouseSensitivity);
			MouseSensitivitySlider.OnValueChanged +=  onMouseSensitivitySliderValueChanged;
		}

        if (VisibilityDistanceSlider != null)
        {
            VisibilityDistanceSlider.MinValueLabel.text = MinVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
            VisibilityDistanceSlider.MaxValueLabel.text = MaxVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
            // Example: a stored distance of 120 meters gives (120 - 40) / (200 - 40) = 0.5.
            VisibilityDistanceSlider.FactorValue = (globalPlayerData.Settings.GlobalVisibilityDistance - MinVisibilityDistance) / (float)(MaxVisibilityDistance - MinVisibilityDistance);
            VisibilityDistanceSlider.OnValueChanged += onVisibilityDistanceSliderValueChanged;
        }

		if(GrassVisibilityDistanceSlider!=null)
		{
            GrassVisibilityDistanceSlider.MinValueLabel.text = MinGrassVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
            GrassVisibilityDistanceSlider.MaxValueLabel.text = MaxGrassVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
            // Divides by the range width without subtracting the minimum. With a minimum of 0 this
            // matches the general mapping, so 50 gives 0.5.
            GrassVisibilityDistanceSlider.FactorValue = globalPlayerData.Settings.GrassVisibilityDistance/((float)MaxGrassVisibilityDistance-MinGrassVisibilityDistance);
			GrassVisibilityDistanceSlider.OnValueChanged += onGrassVisibilityDistanceSliderValueChanged;
		}
		
		if(RestoreIAPTransactionsButtons!=null)
		{
			RestoreIAPTransactionsButtons.Visible = false;
		}
		
		if(TermsOfUseButton!=null)
		{
			// The [u] prefix is NGUI text markup that underlines the link-style label.
			TermsOfUseButton.Text = "[u]"+ Locale.Instance.Get("UI/Settings/TermsOfUse");
			TermsOfUseButton.onClickAction = onTermsOfUseButtonClick;
		}
		
		if(PrivacyPolicyButton!=null)
		{
			PrivacyPolicyButton.Text = "[u]"+Locale.Instance.Get("UI/Settings/PrivacyPolicy");
			PrivacyPolicyButton.onClickAction = onPrivacyPolicyButtonClick;
		}
		
		if(SuicideButton!=null)
		{
			SuicideButton.Text = Locale.Instance.Get("UI/Settings/Suicide");
			SuicideButton.onClickAction = onSuicideButtonClick;
		}
		
		if(ReturnToMenuButton!=null)
		{
			ReturnToMenuButton.Text = Locale.Instance.Get("UI/Settings/ReturnToMenu");
			ReturnToMenuButton.onClickAction = onReturnToMenuButtonClick;
		}
		
		// The box is inverted: checked means sound is on. IsChecked is loaded as the negation of
		// MuteSound, and the handler negates it again when storing.
		MuteSoundCheckBox.IsChecked = !globalPlayerData.Settings.MuteSound;
		MuteSoundCheckBox.Text = Locale.Instance.Get("UI/Settings/DisableMusicPlayback");
		MuteSoundCheckBox.onCheckAction = (UICheckButton button)=>
		{
			globalPlayerData.Settings.MuteSound = !button.IsChecked;
			// Muting sets the global AudioListener volume to 0. Unmuting restores the music
			// percent as a fraction, so 80 becomes 0.8.
			AudioListener.volume = globalPlayerData.Settings.MuteSound ? 0 : globalPlayerData.Settings.MusicVolumePercent/100f;
		};
		
		if(ShowGrassCheckBox!=null)
		{
			ShowGrassCheckBox.IsChecked = globalPlayerData.Settings.IsGrassVisible;
			ShowGrassCheckBox.Text = Locale.Instance.Get("UI/Settings/ShowGrass");
			// The stored flag always changes. The player and grid streaming are updated only when
			// their instances exist.
			ShowGrassCheckBox.onCheckAction = (UICheckButton button)=>
			{
				globalPlayerData.Settings.IsGrassVisible = button.IsChecked;
				if(FPSPlayer.Instance!=null)
				{
					FPSPlayer.Instance.IsGrassVisible = button.IsChecked;
				}
				if(GridStreaming.S!=null)
				{
					GridStreaming.S.IsGrassVisible = button.IsChecked;
				}
			};
		}

        if (RetinaQualityCheckBox != null)
            RetinaQualityCheckBox.Visible = false;
        if (RetinaQualityCheckBox != null && RetinaQualityCheckBox.Visible)
        {
            RetinaQualityCheckBox.IsChecked = globalPlayerData.Settings.IsRetinaGraphicsQuality;
            RetinaQualityCheckBox.Text = Locale.Instance.Get("UI/Settings/RetinaQuality");
            RetinaQualityCheckBox.onCheckAction = (UICheckButton button) =>
            {
                globalPlayerData.Settings.IsRetinaGraphicsQuality = button.IsChecked;
                if (RenderTextureController.Instance != null)
                {
                    RenderTextureController.Instance.IsRetinaGraphicsQuality = button.IsChecked;
                }
            };
        }

		if(SSAOCheckBox!=null)
		{
			SSAOCheckBox.IsChecked = globalPlayerData.Settings.AllowSSAO;
			SSAOCheckBox.Text = "SSAO";
			// The stored flag changes even without an SSAOEnabler. In that case nothing is
			// reconfigured now.
			SSAOCheckBox.onCheckAction = (UICheckButton button)=>
			{
				globalPlayerData.Settings.AllowSSAO = button.IsChecked;
				if(SSAOEnabler.Instance!=null)
				{
					SSAOEnabler.Instance.ConfigureSSAO();
				}
			};
		}
		
		if(EffectsCheckBox!=null)
		{
			EffectsCheckBox.IsChecked = globalPlayerData.Settings.AllowEffects;
			EffectsCheckBox.Text = Locale.Instance.Get("UI/Settings/Effects");
			// One toggle drives several systems: player effects, then edge detection, lens flare
			// and sun shafts on SSAOEnabler, then weapon edge detection. Each is updated only when
			// its instance exists.
			EffectsCheckBox.onCheckAction = (UICheckButton button)=>
			{
				globalPlayerData.Settings.AllowEffects = button.IsChecked;
				if(FPSPlayer.Instance!=null)
				{
					FPSPlayer.Instance.OnEffectsChanged();
				}
				if(SSAOEnabler.Instance!=null)
				{
					SSAOEnabler.Instance.ConfigureEdgeDetectionEffect();
					SSAOEnabler.Instance.ConfigureLensFlareEffect();
					SSAOEnabler.Instance.ConfigureSunShaftsEffect();
				}
				if(WeaponEdgeDetectEnabler.Instance!=null)
				{
					WeaponEdgeDetectEnabler.Instance.ConfigureEdgeDetectionEffect();
				}
			};
		}
		
		if(ShadowsCheckBox!=null)
		{
			ShadowsCheckBox.IsChecked = globalPlayerData.Settings.AllowShadows;
			ShadowsCheckBox.Text = Locale.Instance.Get("UI/Settings/Shadows");
			ShadowsCheckBox.onCheckAction = (UICheckButton button)=>
			{
				globalPlayerData.Settings.AllowShadows = button.IsChecked;
				ShadowsEnabler.ReconfigureShadows();
			};
			// The toggle is shown only when the current Unity quality level is above 0.
			ShadowsCheckBox.Visible = QualitySettings.GetQualityLevel() > 0;
		}
		
		if(VSyncCheckBox!=null)
		{
			// Stored as a vsync count. Checked maps to 1 and unchecked to 0, and any count above 0
			// loads as checked.
			VSyncCheckBox.IsChecked = globalPlayerData.Settings.VSyncCount>0;
			VSyncCheckBox.Text = "VSync";
            VSyncCheckBox.onCheckAction = (UICheckButton button) =>
            {
                globalPlayerData.Settings.VSyncCount = button.IsChecked ? 1 : 0;
                QualitySettings.vSyncCount = globalPlayerData.Settings.VSyncCount;
            };
		}

        if (AAModeSelector != null)
        {
			AAModeSelector.Text = globalPlayerData.Settings.AntiAliasingType.ToString();
			AAModeSelector.onCheckAction = onAAModeSelectorCheck;
			// The global listener lets onGlobalUIEvent close the selector on clicks elsewhere.
			// OnDestroy removes it under the same null check.
			UICamera.RegisterGlobalEventCallback(onGlobalUIEvent);
		}
		if(AAButtons!=null)
		{
			// Every pool button starts hidden and shares onAAButtonClick; showAAList later decides
			// which ones become visible.
			for(int a=0;a<AAButtons.Length;a++)
			{
				UICustomButton button = AAButtons[a];
				button.onClickAction = onAAButtonClick;
				button.Visible = false;
			}
		}
        // Auto loot is only stored here. OnDestroy compares it with the Awake value and reports a
        // change once.
        AutomaticLootPickupCheckBox.IsChecked = globalPlayerData.Settings.AutoLootPickup;
        AutomaticLootPickupCheckBox.Text = Locale.Instance.Get("UI/Settings/AutomaticLootPickup");
        AutomaticLootPickupCheckBox.onCheckAction = (UICheckButton button)=>
        {
            globalPlayerData.Settings.AutoLootPickup = button.IsChecked;
        };

        if (CompatibilityModeCheckBox != null)
        {
            CompatibilityModeCheckBox.IsChecked = globalPlayerData.Settings.IsInCompatibilityMode;
            CompatibilityModeCheckBox.Text = Locale.Instance.Get("UI/Settings/CompatibilityMode");
            CompatibilityModeCheckBox.onCheckAction = (UICheckButton button) =>
            {
                globalPlayerData.Settings.IsInCompatibilityMode = button.IsChecked;
            };
        }
		
		if(UseTwelveHourFormatCheckBox!=null)
		{
            UseTwelveHourFormatCheckBox.IsChecked = globalPlayerData.Settings.UseTwelveHourFormat;
            UseTwelveHourFormatCheckBox.Text = Locale.Instance.Get("UI/Settings/UseTwelveHourFormat");
            UseTwelveHourFormatCheckBox.onCheckAction = (UICheckButton button) =>
            {
                globalPlayerData.Settings.UseTwelveHourFormat = button.IsChecked;
            };
		}

        if (UseLowRenderTextureQualityCheckBox != null)
        {
            // Checked means any quality other than DEFAULT, so both LOW and LOWEST load as
            // checked.
            UseLowRenderTextureQualityCheckBox.IsChecked = globalPlayerData.Settings.RenderTextureQuality != RenderTextureQualities.DEFAULT;
            UseLowRenderTextureQualityCheckBox.Text = Locale.Instance.Get("UI/Settings/CompatibilityMode");
            UseLowRenderTextureQualityCheckBox.onCheckAction = (UICheckButton button) =>
            {
                RenderTextureQualities oldRenderQuailty = globalPlayerData.Settings.RenderTextureQuality;
                if (button.IsChecked)
                {
                    // When checked, a GPU whose device ID is in the game settings set gets LOWEST,
                    // and any other GPU gets LOW.
                    bool useLowestQuality = GameSettings.S.StandaloneLowestRTQualityGPUIdentifiersSet.Contains(SystemInfo.graphicsDeviceID);
                    globalPlayerData.Settings.RenderTextureQuality = useLowestQuality ? RenderTextureQualities.LOWEST : RenderTextureQualities.LOW;
                }
                else
                {
                    globalPlayerData.Settings.RenderTextureQuality = RenderTextureQualities.DEFAULT;
                }
                // The controller is notified only when the quality actually changed. Re-checking a
                // box that already resolves to the same value does no work.
                if (RenderTextureController.Instance != null && globalPlayerData.Settings.RenderTextureQuality != oldRenderQuailty)
                {
                    // Update actual render texture quailty
                    RenderTextureController.Instance.OnRenderTextureQualityChanged();
                }
            };
        }

		// The shift starts as the return button's collider height, or 0 without the button, and is
		// zeroed once the button is visible.
		float globalUIMovement = ReturnToMenuButton!=null?ReturnToMenuButton.BoxCollision.size.y:0;
		if(ReturnToMenuButton!=null)
		{
			ReturnToMenuButton.Visible = true;
			if(ReturnToMenuButton.Visible)
			{
				globalUIMovement = 0;
			}
		}
		
		if(SecondSeparator!=null && FirstSeparator!=null)
		{
			// Adds the vertical distance between the two separators, whichever one is higher.
			globalUIMovement += Mathf.Abs(SecondSeparator.cachedTransform.localPosition.y - FirstSeparator.cachedTransform.localPosition.y);
		}
		
		if(ReturnToMenuButton!=null && !ReturnToMenuButton.Visible)
		{
			// The background shrinks by the full shift, while the rows move down by half and the
			// build label moves up by half. Example: a shift of 60 shrinks the background by 60
			// and moves each element 30.
			float globalUIMovement_2 = globalUIMovement*0.5f;
			Background.height -= Mathf.RoundToInt(globalUIMovement);
			
			UI.RepositionY(Header,Header.cachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(HeaderLabel,HeaderLabel.cachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(CloseButton,CloseButton.CachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(HelpButton,HelpButton.CachedTransform.localPosition.y-globalUIMovement_2,true);
			
			UI.RepositionY(GameLanguageLabel,GameLanguageLabel.cachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(CurrentLanguageLabel,CurrentLanguageLabel.cachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(NextLanguageButton,NextLanguageButton.CachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(PreviousLanguageButton,PreviousLanguageButton.CachedTransform.localPosition.y-globalUIMovement_2,true);

			UI.RepositionY(MuteSoundCheckBox,MuteSoundCheckBox.CachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(MusicVolumeSlider,MusicVolumeSlider.CachedTransform.localPosition.y-globalUIMovement_2,true);
			UI.RepositionY(AmbientSoundsVolumeSlider,AmbientSoundsVolumeSlider.CachedTransform.localPosition.y-globalUIMovement_2,true);
			if(ShowGrassCheckBox!=null)
			{
				UI.RepositionY(ShowGrassCheckBox,ShowGrassCheckBox.CachedTransform.localPosition.y-globalUIMovement_2,true);

			}
			UI.RepositionY(RetinaQualityCheckBox, RetinaQualityCheckBox.CachedTransform.localPosition.y - globalUIMovement_2, true);
			UI.RepositionY(AutomaticLootPickupCheckBox, AutomaticLootPickupCheckBox.CachedTransform.localPosition.y - globalUIMovement_2, true);
			if(CompatibilityModeCheckBox!=null)
			{
				UI.RepositionY(CompatibilityModeCheckBox, CompatibilityModeCheckBox.CachedTransform.localPosition.y - globalUIMovement_2, true);
			}

			float globalUIMovement_3 = 0;
			if(SecondSeparator!=null)
			{
				UI.RepositionY(FirstSeparator,FirstSeparator.cachedTransform.localPosition.y-globalUIMovement_2,true);
				
				if(TermsOfUseButton!=null)
				{
					UI.RepositionY(TermsOfUseButton,TermsOfUseButton.CachedTransform.localPosition.y-globalUIMovement_2,true);
				}
				if(PrivacyPolicyButton!=null)
				{
					UI.RepositionY(PrivacyPolicyButton,PrivacyPolicyButton.CachedTransform.localPosition.y-globalUIMovement_2,true);
				}
			}
			else
			{
				globalUIMovement_3 = -Mathf.Abs(SecondSeparator.cachedTransform.localPosition.y - FirstSeparator.cachedTransform.localPosition.y);
				
				UI.RepositionY(ReturnToMenuButton,ReturnToMenuButton.CachedTransform.localPosition.y-globalUIMovement_2-globalUIMovement_3,true);
			}
			
			UI.RepositionY(SecondSeparator,SecondSeparator.cachedTransform.localPosition.y-globalUIMovement_2-globalUIMovement_3,true);
			
			UI.RepositionY(PlayerProgressHeaderLabel,PlayerProgressHeaderLabel.cachedTransform.localPosition.y-globalUIMovement_2-globalUIMovement_3,true);
			UI.RepositionY(SuicideButton,SuicideButton.CachedTransform.localPosition.y-globalUIMovement_2-globalUIMovement_3,true);
			
			UI.RepositionY(BuildVersionLabel,BuildVersionLabel.cachedTransform.localPosition.y+globalUIMovement_2,true);
		}
	}
	
	/// <summary>
	/// Titles are rebuilt every frame from the stored values, so they follow slider drags and the
	/// current locale without separate change handling.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		MusicVolumeSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/MusicVolume") + ": " + globalPlayerData.Settings.MusicVolumePercent + "%";
		AmbientSoundsVolumeSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/AmbientVolume") + ": " + globalPlayerData.Settings.AmbientVolumePercent + "%";
		if(MouseSensitivitySlider!=null)
		{
			MouseSensitivitySlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/MouseSensitivity") + ": " + globalPlayerData.Settings.MouseSensitivity;
		}
        if (VisibilityDistanceSlider != null)
        {
            VisibilityDistanceSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/VisibilityDistance") + ": " + globalPlayerData.Settings.GlobalVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
        }
		if(GrassVisibilityDistanceSlider!=null)
		{
            GrassVisibilityDistanceSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/ShowGrass") + ": " + globalPlayerData.Settings.GrassVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Reports the pickup mode only when it differs from the value captured in Awake.
		if(bUsedAutoLootPickupMode != globalPlayerData.Settings.AutoLootPickup)
		{
            globalPlayerData.Settings.ReportPickupModeChange();
		}
		if(AAModeSelector!=null)
		{
			UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);
		}
	}
	
	protected override void onScreenResize()
	{
		// Resizes the highlight and its collider to the new screen size before the base class
		// handles the resize.
		if(Hilight!=null)
		{
			Hilight.width = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;
			UI.ResizeBoxCollider(BoxCollision,Hilight.width,Hilight.height);
		}
		
		base.onScreenResize();
	}
	
	/// <summary>
	/// Checking the selector opens the list of other AA types; unchecking hides the whole pool.
	/// </summary>
	private void onAAModeSelectorCheck(UICheckButton button)
	{
		if(button.IsChecked)
		{
			showAAList();
		}
		else
		{
			hideAAList();
		}
	}
	
    private void onAAButtonClick(UICustomButton button)
    {
        // UserData holds the AATypes value that showAAList wrote when it filled this button.
        AATypes newAAType = (AATypes)button.UserData;

        globalPlayerData.Settings.AntiAliasingType = newAAType;
        hideAAList();
        // The list is hidden and the selector caption updated at once. The stored type changes
        // before SSAOEnabler is asked to apply it.
        AAModeSelector.Text = newAAType.ToString();

        if (SSAOEnabler.Instance != null)
            SSAOEnabler.Instance.ConfigureAA();
    }
	
	private void showAAList()
	{
		// Walks AA indexes from 0 and skips the selected one, so the buttons list the other types
		// in order. Example: with selected 1 and three buttons the list is 0, 2, 3. A button whose
		// index reaches 4 is hidden.
		int selectedIndex = (int)globalPlayerData.Settings.AntiAliasingType;
		int enumValuesCount = 4;
		int aaTypeIndex = 0;
		for(int a=0;a<AAButtons.Length;a++)
		{
			UICustomButton aaButton = AAButtons[a];
			if(aaTypeIndex==selectedIndex)
			{
				aaTypeIndex++;
			}
			bool isVisible = aaTypeIndex < enumValuesCount;
			if(isVisible)
			{
				AATypes newAAType = (AATypes)aaTypeIndex;
				aaButton.Text = newAAType.ToString();
				aaButton.UserData = newAAType;
			}
			AAButtons[a].Visible = isVisible;
			aaTypeIndex++;
		}
	}

    private void hideAAList()
    {
        for (int a = 0; a < AAButtons.Length; a++)
            AAButtons[a].Visible = false;
    }
	
	private void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
	{
		// A click on any other object unchecks an open selector. Clicks on the selector itself are
		// left to its own check handling.
		if(eventType==UICamera.UIEventType.ON_CLICK && AAModeSelector.IsChecked && go!=AAModeSelector.CachedGameObject)
		{
			AAModeSelector.IsChecked = false;
		}
	}
	
	private void changeGameLanguage(bool bNext)
    {
        int enumValuesCount = 4;
        // Steps the language index by one, and reaching 4 wraps to 0. refreshGameLanguageWidgets
        // then hides the arrow at each end of the range.
        int languageIndex = (int)this.globalPlayerData.GameLanguage + (bNext ? 1 : -1);
        if (languageIndex >= enumValuesCount)
            languageIndex = 0;
        this.globalPlayerData.GameLanguage = (Locale.Languages)languageIndex;
        refreshGameLanguageWidgets();
    }
	
    private void refreshGameLanguageWidgets()
    {
        var language = globalPlayerData.GameLanguage;

        // The label text comes from a locale key built from the enum name, so every language value
        // needs a matching UI/Language entry.
        CurrentLanguageLabel.text = Locale.Instance.Get("UI/Language/" + language);
        
        int enumValuesCount = 4;
        int languageIndex = (int)language;
        // Both arrows are hidden when BuildVersionInfo.IsChina is set. Otherwise the next arrow
        // hides at index 3 and the previous arrow at index 0.
        NextLanguageButton.Visible = !BuildVersionInfo.IsChina && languageIndex < (enumValuesCount - 1);
        PreviousLanguageButton.Visible = !BuildVersionInfo.IsChina && languageIndex > 0;
    }
	
	private void onMusicVolumeSliderValueChanged(UICustomSlider slider)
	{
		// Converts the factor to a rounded percent: 0.456 gives 45.6, stored as 46.
		int musicVolumePercent = Mathf.RoundToInt(MinVolumePercent+MusicVolumeSlider.FactorValue*(MaxVolumePercent-MinVolumePercent));
		globalPlayerData.Settings.MusicVolumePercent = musicVolumePercent;
		// While muted, the listener volume is left alone and the box is set to checked, its
		// sound-on state under the inverted mapping.
		if(globalPlayerData.Settings.MuteSound)
		{
			MuteSoundCheckBox.IsChecked = true;
		}
		else
		{
			AudioListener.volume = musicVolumePercent/100f;
		}
	}
	
	private void onAmbientVolumeSliderValueChanged(UICustomSlider slider)
	{
		int ambientVolumePercent = Mathf.RoundToInt(MinVolumePercent+AmbientSoundsVolumeSlider.FactorValue*(MaxVolumePercent-MinVolumePercent));
		globalPlayerData.Settings.AmbientVolumePercent = ambientVolumePercent;
		// The ambient percent sets the volume of both the MusicChanger and the SoundsRandomizer
		// sources, each only when its instance and source exist.
		if(MusicChanger.Instance!=null && MusicChanger.Instance.Source!=null)
		{
			MusicChanger.Instance.Source.volume = ambientVolumePercent/100f;
		}
		if(SoundsRandomizer.Instance!=null && SoundsRandomizer.Instance.Source!=null)
		{
			SoundsRandomizer.Instance.Source.volume = ambientVolumePercent/100f;
		}
	}
	
	private void onMouseSensitivitySliderValueChanged(UICustomSlider slider)
	{
		// Example: a factor of 0.6 gives 1 + 0.6 * 4 = 3.4, rounded to 3.
		int mouseSensitivity = Mathf.RoundToInt(MinMouseSensitivity+MouseSensitivitySlider.FactorValue*(MaxMouseSensitivity-MinMouseSensitivity));
		globalPlayerData.Settings.MouseSensitivity = mouseSensitivity;
	}

    private void onVisibilityDistanceSliderValueChanged(UICustomSlider slider)
    {
        // Example: a factor of 0.3 gives 40 + 0.3 * 160 = 88 meters.
        int visibilityDistance = Mathf.RoundToInt(MinVisibilityDistance + VisibilityDistanceSlider.FactorValue * (MaxVisibilityDistance - MinVisibilityDistance));
        globalPlayerData.Settings.GlobalVisibilityDistance = visibilityDistance;
    }

	private void onGrassVisibilityDistanceSliderValueChanged(UICustomSlider slider)
	{
		int visibilityDistance = Mathf.RoundToInt(MinGrassVisibilityDistance+GrassVisibilityDistanceSlider.FactorValue*(MaxGrassVisibilityDistance-MinGrassVisibilityDistance));
		globalPlayerData.Settings.GrassVisibilityDistance = visibilityDistance;
		// Grid streaming receives the new distance directly; the stored value changes whether or
		// not it exists.
		if(GridStreaming.S!=null)
		{
			GridStreaming.S.OnGrassVisibilityDistanceChanged(visibilityDistance);
		}
	}
	
	private void onRestoreIAPTransactionsButtonsClick(UICustomButton button)
	{
        SoomlaStore.RestoreTransactions();
		onCloseButtonClick(CloseButton);
	}
	
	private void onTermsOfUseButtonClick(UICustomButton button)
	{
        // Picks the Russian page or the default page from the current language and opens it
        // through Application.OpenURL.
        var termsUrl = globalPlayerData.GameLanguage == Locale.Languages.RUSSIAN ?      //RUSSIAN
            "http://publisher.example/ru/b/termsofuse" :
            "http://publisher.example/en/b/termsofuse";
        Application.OpenURL(termsUrl);
	}
	
	private void onPrivacyPolicyButtonClick(UICustomButton button)
	{
        var policyUrl = globalPlayerData.GameLanguage == Locale.Languages.RUSSIAN ?     //RUSSIAN
            "http://publisher.example/ru/b/privacypolicy" :
            "http://publisher.example/en/b/privacypolicy";
        Application.OpenURL(policyUrl);
	}
	
	private void onSuicideButtonClick(UICustomButton button)
	{
		// Only opens a confirmation dialog; any restart happens there.
		UI.ShowRestartConfirmation();
	}
	
	private void onReturnToMenuButtonClick(UICustomButton button)
	{
		UI.ShowReturnToMenuConfirmation();
	}
	
	private void onHelpButtonClick(UICustomButton button)
	{
		// Opens the help window on top through the window manager, with the same fade-and-scale
		// animation used to close.
		UIWindowsManager.OpenWindow<HelpWindow>(AnimationTypes.FADE_AND_SCALE);
	}
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

    public bool IsRestartNeeded()
    {
        // True when the language or compatibility mode differs from the values captured in Awake.
        bool isLanguageChanged = globalPlayerData.GameLanguage != oldGameLanguage;
        bool isCompatibilityModeChanged = bWasInCompatibilityMode != globalPlayerData.Settings.IsInCompatibilityMode;
        return isLanguageChanged || isCompatibilityModeChanged;
    }
	
	public override void Close(AnimationTypes animationType)
	{
        if (IsRestartNeeded())
		{
			// The callback is set before base.Close, so the restart message and SaveData run after
			// the close animations end. Settings are saved only in this branch.
			UIWindowsManager.OnAnimationsEnd = ()=>{
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"));
				globalPlayerData.SaveData();
			};
		}
		
		base.Close(animationType);
	}
}
