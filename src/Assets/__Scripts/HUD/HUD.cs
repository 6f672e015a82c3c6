/*
 * Builds and lays out the in-game HUD when the component wakes up. Awake caches the shared
 * singletons, creates pooled groups of artifact, craft shortcut, campfire fuel, special offer,
 * debuff and belt buttons, wires their click handlers, and hides most indicators until later code
 * needs them. When the device check reports a tablet, a long block enlarges and shifts the menu,
 * weapon, throwable, belt, night message, task details and info message widgets, each offset built
 * from the size gained by scaling. Default sizes and positions are recorded only after that block,
 * so they hold the final layout. Last, existing player debuffs are shown and the HUD subscribes to
 * debuff and screen resize events.
 */
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {
    private void Awake() {
        // The singletons are cached once here so the rest of Awake and the other HUD methods read
        // fields instead of static accessors.
        locale = Locale.Instance;
        player = GameClient.player;
        globalPlayerData = GlobalPlayerData.S;
        settings = GameSettings.S;
        uiColors = UIColors.Instance;
        recipesManager = RecipesManager.S;
        shopManager = ShopsManager.S;
        artifactsDescriptions = ArtifactsDescriptions.S;
        // Only one music player is spawned, picked by map type: the PRIMARY map gets
        // MusicPlayerPrefab and every other map type gets MusicPlayerSeconMapPrefab.
        Instantiate(Useful.GetCurrentMapType() == MapTypes.PRIMARY ? MusicPlayerPrefab : MusicPlayerSeconMapPrefab);
        // The blackout texture is stretched to the full virtual screen size reported by the UI
        // root, so a fade covers the whole view at any resolution.
        BlackoutTexture.width = UIRoot.Root.activeWidth;
        BlackoutTexture.height = UIRoot.Root.activeHeight;
        // The crosshair's width and height are stored before any layout change. On tablets the
        // crosshair grows through its transform scale, not its widget size, so these values stay
        // the unscaled base.
        defaultCrosshairSize.x = Crosshair.width;
        defaultCrosshairSize.y = Crosshair.height;
        // The quest indicator's starting shader is kept so it can be restored after a different
        // one has been applied.
        defaultQuestIndicatorTextureShader = QuestIndicator.DynamicTexture.shader;
        QuestIndicator.Visible = false;
        PlaceholderIndicator.Visible = false;
        // The quest and placeholder indicators share one handler, so clicking either opens the
        // mini map window.
        QuestIndicator.CollisionControl.onClickAction = OpenMiniMapWindow;
        PlaceholderIndicator.CollisionControl.onClickAction = OpenMiniMapWindow;
        LeftDamageMark.Visible = false;
        RightDamageMark.Visible = false;
        TreasureIndicator.Visible = false;
        IndicatorButton.Visible = false;
        IsFishing = false;
        // Each interpolator gets its own curve from the shared animation curve set. The same
        // constructor flag is passed to every interpolator made in Awake.
        inventoryButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDInventoryButtonCurve, true);
        recipesButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDRecipesButtonCurve, true);
        tasksButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDTasksButtonCurve, true);
        crosshairInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.UICrosshairAnimationCurve, true);
        timeIndicatorInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDTimeIndicatorCurve, true);
        audioManager = GetComponent<AudioManager>();
        bluePrintsManager = BlueprintsManager.S;
        bool isPhoneResolution = false;
        // The returned flag is kept as isTablet and gates the enlarged layout block below. The out
        // flag isPhoneResolution is used only to pick the quest details scale factor.
        bool isTablet = Useful.IsPhoneResolution(out isPhoneResolution);
        // Six artifact indicators are made up front and hidden. Later code shows as many as it
        // needs instead of creating widgets at runtime.
        for (int i = 0; i < 6; i++) {
            UIArtifactIndicatorButton indicator = UI.AddUIObject<UIArtifactIndicatorButton>(ArtifactIndicatorsGroup.CachedGameObject,
                                                                                            ArtifactIndicatorPrefab);
            artifactIndicators.Add(indicator);
            indicator.onClickAction = onArtifactIndicatorButtonClick;
            indicator.Visible = false;
        }
        GameObject shortcutPrefab = StandaloneCraftShortcutPrefab;
        // Ten craft shortcut buttons are pooled in the same way, all built from the standalone
        // prefab.
        for (int i = 0; i < 10; i++) {
            UICraftShortcutButton shortcut = UI.AddUIObject<UICraftShortcutButton>(CraftShortcutsGroup.CachedGameObject, shortcutPrefab);
            craftShortcutButtons.Add(shortcut);
            shortcut.onClickAction = onCraftShortcutButtonClick;
            shortcut.Visible = false;
        }
        for (int i = 0; i < 10; i++) {
            UICustomButton fuelButton = UI.AddUIObject<UICustomButton>(CampfireFuelGroup.CachedGameObject, CampfireFuelButtonPrefab);
            campfireFuelButtons.Add(fuelButton);
            // On tablets both labels of each fuel button are set to a fixed size of 20 rather than
            // scaled from the prefab value.
            if (isTablet) {
                fuelButton.GetLabel(0).fontSize = 20;
                fuelButton.GetLabel(1).fontSize = 20;
            }
            fuelButton.onClickAction = onCampfireFuelButtonClick;
            // Dynamic icons for fuel and special offer buttons are loaded from the "Items"
            // subfolder, so only an item icon name has to be set later.
            fuelButton.DynamicIconSubFolder = "Items";
            fuelButton.Visible = false;
        }
        // Four special offer buttons are pooled and hidden until offers are shown.
        for (int i = 0; i < 4; i++) {
            UICustomButton specialOfferButton = UI.AddUIObject<UICustomButton>(SpecialOffersGroup.CachedGameObject,
                                                                               SpecialOfferPrefab);
            specialOfferButton.DynamicIconSubFolder = "Items";
            specialOfferButton.onClickAction = onSpecialOfferButtonClick;
            specialOfferButtons.Add(specialOfferButton);
            specialOfferButton.Visible = false;
        }
        // The debuff pool size depends on the map: seven buttons on the PRIMARY map and five on
        // any other.
        int debuffsNecessaryCount = Useful.GetCurrentMapType() == MapTypes.PRIMARY ? 7 : 5;
        for (int i = 0; i < debuffsNecessaryCount; i++) {
            UIDebuffButton button = UI.AddUIObject<UIDebuffButton>(DebuffsGroup.CachedGameObject, DebuffButtonPrefab);
            debuffButtonsList.Add(button);
            button.Visible = false;
        }
        // Seven belt slot buttons are created. The same press handler is bound to both the normal
        // and the disabled press action, so a press reaches onSlotButtonPress even while a slot is
        // disabled. These buttons are not hidden here.
        for (int i = 0; i < 7; i++) {
            UIBeltButton button = UI.AddUIObject<UIBeltButton>(SlotsGroup.CachedGameObject, StandaloneSlotButtonPrefab);
            button.onClickAction = onSlotButtonClick;
            button.onPressAction = onSlotButtonPress;
            button.onDisabledPressAction = onSlotButtonPress;
            slotButtons.Add(button);
        }
        //Setup the platform dependent sizes and colliders
        ActiveTaskProgressBackground.Visible = false;
        // Each default active task widget is hidden and its field then pointed at the standalone
        // variant. This swap has to come before any code that reads these fields, such as the
        // repositioning of the check button's parent and the arrow sprite lookup near the end of
        // Awake.
        ActiveTaskProgressBackground = ActiveTaskProgressBackground_Standalone;
        ActiveTaskProgressLabel.Visible = false;
        ActiveTaskProgressLabel = ActiveTaskProgressLabel_Standalone;
        ActiveTaskCheckButton.Visible = false;
        ActiveTaskCheckButton = ActiveTaskCheckButton_Standalone;
        ActiveTaskCompletionIcon.Visible = false;
        ActiveTaskCompletionIcon = ActiveTaskCompletionIcon_Standalone;
        // The first belt button's progress bar width is read before any tablet scaling. Inside the
        // tablet loop every bar is reset to this width before it is scaled, so all bars grow from
        // the same base.
        int beltButtonProgressBarWidth = slotButtons[0].ProgressBar.Bar.width;
        //Setup the set of colors to use for the farm ingredients in the tasks dialog
        encodedInsufficientAmountColor = "[" + NGUIText.EncodeColor(uiColors.InsufficientCollectiblesColor) + "]";
        encodedAllIngredientsAddedColor = "[" + NGUIText.EncodeColor(uiColors.RadarPlayerColor) + "]";
        //Setup the set of colors to use for dialogs
        encodedNPCColor = "[" + NGUIText.EncodeColor(uiColors.NPCDialogColor) + "]";
        encodedPlayerColor = "[" + NGUIText.EncodeColor(uiColors.PlayerDialogColor) + "]";
        //Update the UI in standalone format
        SlotsGroup.Reposition();
        UpdateBelt(true);
        //Bind callback to the details popup's collision control
        TaskDetailsCollisionControl.onClickAction = () => {
            ActiveTaskCheckButton.IsChecked = false;
            taskDetailsClosureTime = 0f;
        };
        //Setup initial parameters of several buttons
        PushOffButton.onClickAction = onPushOffButtonClick;
        PushOffButton.DynamicIconSubFolder = "Items";
        PushOffButton.DynamicIcon = "unarmed_weapon";
        PushOffButton.Visible = false;
        LootPickupButton.onClickAction = on3DPickupButtonClick;
        LootPickupButton.DynamicIconSubFolder = "HUD";
        LootPickupButton.DynamicIcon = "hand";
        ConstructionModeButton.onClickAction = onConstructionModeButtonClick;
        ConstructionModeButton.DynamicIconSubFolder = "HUD";
        // The button shows the icon of the mode the player would switch to: "survival_mode" while
        // construction mode is on, "construction_mode" otherwise.
        ConstructionModeButton.DynamicIcon = player.PlayerData.IsConstructionMode ? "survival_mode" : "construction_mode";
        SaveIndicatorLabel.text = locale.Get("UI/HUD/CheckpointSave");
        UI.LoadDynamicTexture(SaveIndicatorTexture, "/HUD/loading_circle_small");
        UI.LoadDynamicTexture(SaveIndicatorOverlayTexture, "/HUD/skull_red_small");
        SaveIndicatorLabel.Visible = false;
        SaveIndicatorTexture.Visible = false;
        SaveIndicatorOverlayTexture.Visible = false;
        TargetHealthBarLabel.Visible = false;
        TargetHealthBar.Visible = false;
        JoystickBackground.Visible = false;
        Joystick.Visible = false;
        // The joystick radius is set in logical units and multiplied by the root's logical
        // multiplier, so the stick travels the same relative distance at any scale.
        MoveStickRadius *= UIRoot.LogicalMultiplier;
        VirusIcon.Visible = false;
        VirusGradeIcon.Visible = false;
        PlayerVirusLabel.Visible = false;
        CraftIndicator.Visible = false;
        CraftIndicatorLabel.Visible = false;
        // The characteristics background is widened by the configured delta on every map and
        // device, not only the primary map.
        CharacteristicsBackground.width += PrimaryMapCharacteristicsBackgroundWidthDelta;
        // The night message indicator starts with the shared arrow indicator radius. On tablets it
        // is scaled by 1.5 further down.
        NightMessageIndicatorRadius = ArrowIndicatorsRadius;
        int currentHeight = UIRoot.Root.activeHeight;
        // The flashback texture is a square as tall as the screen. The two black fillers cover the
        // side bars. At 1920x1080 each filler is round(840*0.5)+4 = 424 wide and sits at ±(960+4)
        // = ±964, so both overlap the square by 4 units and leave no visible gap.
        FlashbackTexture.width = currentHeight;
        FlashbackTexture.height = FlashbackTexture.width;
        float fillerXPos = Mathf.Round(UIRoot.Root.activeWidth * 0.5f) + 4f;
        UI.LoadDynamicTexture(LeftFlashbackFiller, "/HUD/black");
        UI.LoadDynamicTexture(RightFlashbackFiller, "/HUD/black");
        int fillerWidth = Mathf.RoundToInt((UIRoot.Root.activeWidth - UIRoot.Root.activeHeight) * 0.5f) + 4;
        LeftFlashbackFiller.width = fillerWidth;
        LeftFlashbackFiller.height = FlashbackTexture.height;
        RightFlashbackFiller.width = fillerWidth;
        RightFlashbackFiller.height = FlashbackTexture.height;
        UI.RepositionX(LeftFlashbackFiller, -fillerXPos);
        UI.RepositionX(RightFlashbackFiller, fillerXPos);
        // The standalone positions are applied on every device. On tablets the code below shifts
        // these widgets further from where they are placed here.
        Useful.RepositionXY(ActiveTaskCheckButton.CachedTransform.parent, StandaloneActiveTaskPos.x, StandaloneActiveTaskPos.y);
        UI.RepositionX(BrokenArmorIndicator, StandaloneBrokenItemsIndicatorsXPos);
        UI.RepositionX(BrokenArmorPlateIndicator, StandaloneBrokenItemsIndicatorsXPos);
        UI.RepositionXY(CraftIndicator, StandaloneCraftIndicatorsPos.x, StandaloneCraftIndicatorsPos.y);
        UI.RepositionXY(CraftIndicatorLabel, StandaloneCraftIndicatorsPos.x, StandaloneCraftIndicatorsPos.y);
        Useful.RepositionXY(CraftShortcutsGroup.CachedTransform, StandaloneCraftShortcutsGroupPos.x, StandaloneCraftShortcutsGroupPos.y);
        Useful.RepositionXY(SlotsGroup.CachedTransform, StandaloneSlotsGroupPos.x, StandaloneSlotsGroupPos.y);
        // The broken armor indicators' y positions are recorded after the x reposition, because
        // only x was changed and later code can place the indicators back at these heights.
        yFirstArmorIndicatorPos = BrokenArmorIndicator.cachedTransform.localPosition.y;
        ySecondArmorIndicatorPos = BrokenArmorPlateIndicator.cachedTransform.localPosition.y;
        UI.LoadDynamicTexture(BrokenArmorIndicator, "/Items/coat");
        UI.LoadDynamicTexture(BrokenArmorPlateIndicator, "/Items/steel_plate");
        BrokenArmorIndicator.Visible = false;
        BrokenArmorPlateIndicator.Visible = false;
        if (isTablet) {
            // Scaling the crosshair transform by 2 doubles its on-screen size without changing its
            // widget size. The target label font is doubled separately, for example 20 to 40.
            float crosshairScaling = 2f;
            Crosshair.cachedTransform.localScale = new Vector3(crosshairScaling, crosshairScaling, crosshairScaling);
            CurrentTargetLabel.fontSize = Mathf.RoundToInt(CurrentTargetLabel.fontSize * crosshairScaling);
            //Changes for campfire fuel menu
            float fuelMenuFontScaling = 1.5f;
            float campfireFuelHeaderLabelXPos = CampfireFuelHeaderLabel.cachedTransform.localPosition.x;
            // On tablets the campfire fuel header, construction header and fuel group are moved
            // under the top left anchor and left-aligned. The headers are placed at the negated x
            // of the fuel header, read before it was reparented.
            CampfireFuelHeaderLabel.cachedTransform.parent = TopLeftAnchor;
            CampfireFuelHeaderLabel.pivot = UIWidget.Pivot.Left;
            UI.RepositionX(CampfireFuelHeaderLabel, -campfireFuelHeaderLabelXPos);
            ConstructionHeaderLabel.cachedTransform.parent = TopLeftAnchor;
            ConstructionHeaderLabel.pivot = UIWidget.Pivot.Left;
            UI.RepositionX(ConstructionHeaderLabel, -campfireFuelHeaderLabelXPos);
            CampfireFuelGroup.alignment = UIControlsGroup.Alignment.LEFT;
            CampfireFuelGroup.CachedTransform.parent = TopLeftAnchor;
            Useful.RepositionX(CampfireFuelGroup.CachedTransform, iPhoneCampfireFuelGroupXPosition);
            CraftHeaderLabel.fontSize = Mathf.RoundToInt(CraftHeaderLabel.fontSize * fuelMenuFontScaling);
            CampfireFuelHeaderLabel.fontSize = Mathf.RoundToInt(CampfireFuelHeaderLabel.fontSize * fuelMenuFontScaling);
            ConstructionActionsLabel.fontSize = Mathf.RoundToInt(ConstructionActionsLabel.fontSize * fuelMenuFontScaling);
            ConstructionHeaderLabel.fontSize = Mathf.RoundToInt(ConstructionHeaderLabel.fontSize * fuelMenuFontScaling);
            PauseLabel.fontSize = Mathf.RoundToInt(PauseLabel.fontSize * fuelMenuFontScaling);
            //Changes for anomaly outburst labels
            float newLabelXPos = 4f;
            float anomalyOutburstLabelScaling = 2f;
            int newFontSize = Mathf.RoundToInt(AnomalyOutburstLabel.fontSize * anomalyOutburstLabelScaling);
            // yDelta is integer division of the growth in font size. A font of 24 becomes 48 with
            // yDelta 12, and 25 becomes 50 with yDelta 12, since 25/2 truncates. The label is
            // lowered by yDelta and, a few lines down, the task checkbox parent is lowered by the
            // same amount.
            float yDelta = (newFontSize - AnomalyOutburstLabel.fontSize) / 2;
            AnomalyOutburstLabel.fontSize = newFontSize;
            AnomalyOutburstLabel.pivot = UIWidget.Pivot.Left;
            AnomalyOutburstWarningLabel.fontSize = Mathf.RoundToInt(AnomalyOutburstWarningLabel.fontSize * anomalyOutburstLabelScaling);
            UI.RepositionXY(AnomalyOutburstLabel, newLabelXPos, AnomalyOutburstLabel.cachedTransform.localPosition.y - yDelta);
            //Change height of the task's checkbox
            Transform checkButtonParentT = ActiveTaskCheckButton.CachedTransform.parent;
            Useful.RepositionY(checkButtonParentT, checkButtonParentT.localPosition.y - yDelta);
            //Modify left menu
            float menuButtonsScaleFactor = 2f;
            float iconsScaleFactor = 1.5f;
            // Every width and height delta is read before ScaleContents runs, so each one comes
            // from the unscaled size.
            float pauseWidthDelta = PauseButton.GetScaleWidthDelta(menuButtonsScaleFactor);
            float specialStoreWidthDelta = SpecialStoreButton.GetScaleWidthDelta(menuButtonsScaleFactor);
            float storeWidthDelta = StoreButton.GetScaleWidthDelta(menuButtonsScaleFactor);
            float heightDelta = PauseButton.GetScaleHeightDelta(menuButtonsScaleFactor);
            float buttonYOffset = heightDelta * 0.5f;
            PauseButton.ScaleContents(menuButtonsScaleFactor, menuButtonsScaleFactor);
            // menuPos sums the leftward shift across the menu row. If GetScaleWidthDelta reports
            // 40 for pause, 30 for special store and 50 for store, menuPos goes 20, then 50, then
            // 50+round(25+15) = 90, and the background widens by round(90+25) = 115.
            float menuPos = Mathf.Round(pauseWidthDelta * 0.5f);
            UI.RepositionXY(PauseButton, PauseButton.CachedTransform.localPosition.x - menuPos,
                            PauseButton.CachedTransform.localPosition.y - buttonYOffset);
            SpecialStoreButton.ScaleContents(menuButtonsScaleFactor, menuButtonsScaleFactor);
            menuPos += Mathf.Round(specialStoreWidthDelta);
            UI.RepositionXY(SpecialStoreButton, SpecialStoreButton.CachedTransform.localPosition.x - menuPos,
                            SpecialStoreButton.CachedTransform.localPosition.y - buttonYOffset);
            StoreButton.ScaleContents(menuButtonsScaleFactor, menuButtonsScaleFactor);
            menuPos += Mathf.Round(storeWidthDelta * 0.5f + specialStoreWidthDelta * 0.5f);
            UI.RepositionXY(StoreButton, StoreButton.CachedTransform.localPosition.x - menuPos,
                            StoreButton.CachedTransform.localPosition.y - buttonYOffset);
            MenuButtonsBackground.width += Mathf.RoundToInt(menuPos + storeWidthDelta * 0.5f);
            MenuButtonsBackground.height += Mathf.RoundToInt(heightDelta);
            //Bottom left
            float inventoryTextOffset = Mathf.Round((InventoryButton.CachedTransform.localPosition.x -
                                                     InventoryWeightLabel.cachedTransform.localPosition.x) * iconsScaleFactor);
            float inventoryHeightOffset = Mathf.Round((InventoryButton.CachedTransform.localPosition.y -
                                                     InventoryWeightLabel.cachedTransform.localPosition.y) * iconsScaleFactor);
            float inventoryXOffset = Mathf.Round(InventoryButton.GetScaleWidthDelta(iconsScaleFactor) * 0.5f);
            float inventoryYOffset = Mathf.Round(InventoryButton.GetScaleHeightDelta(iconsScaleFactor) * 0.5f);
            InventoryButton.ScaleContents(iconsScaleFactor, iconsScaleFactor);
            InventoryWeightLabel.fontSize = Mathf.RoundToInt(InventoryWeightLabel.fontSize * iconsScaleFactor);
            // The inventory button continues the menu row: menuPos grows by the other half of the
            // store delta plus half the inventory delta, and the extra 0.5 pushes the rounding
            // upward.
            menuPos += Mathf.Round(storeWidthDelta * 0.5f + inventoryXOffset + 0.5f);
            UI.RepositionXY(InventoryButton, InventoryButton.CachedTransform.localPosition.x - menuPos,
                            InventoryButton.CachedTransform.localPosition.y - inventoryYOffset);
            UI.RepositionXY(InventoryWeightLabel, InventoryButton.CachedTransform.localPosition.x - inventoryTextOffset,
                            InventoryButton.CachedTransform.localPosition.y - inventoryHeightOffset);
            //Bottom right
            UISprite firstWeaponButtonIcon = WeaponButtons[0].GetSprite(0);
            // The left edge of the first weapon button is measured before the loop moves it and
            // again after. The difference is used to shift the debuff group.
            float xWeaponBtnsStartPosition = WeaponButtons[0].CachedTransform.localPosition.x -
                                             firstWeaponButtonIcon.width / 2;
            float weaponButtonWidthOffset = WeaponButtons[0].GetScaleWidthDelta(iconsScaleFactor);
            float yPositionOffset = 0f;
            for (int i = 0; i < WeaponButtons.Length; i++) {
                UIWeaponButton button = WeaponButtons[i];
                float widthDelta = button.GetScaleWidthDelta(iconsScaleFactor);
                float heightOffset = button.GetScaleHeightDelta(iconsScaleFactor);
                // yPositionOffset builds up down the column: the first button moves by half its
                // height gain, and each later button by a further full gain. With a gain of 20 per
                // button the offsets are 10, 30, 50 and so on.
                if (i == 0) {
                    yPositionOffset += Mathf.Round(heightOffset * 0.5f);
                } else {
                    yPositionOffset += heightOffset;
                }
                UITexture icon = button.GetTexture(0);
                UILabel label = button.GetLabel(0);
                UILabel secondLabel = button.GetLabel(1);
                UILabel altFireTypeLabel = button.GetLabel(2);
                float startingWidth = icon.width;
                // The icon moves left by half its width gain, for example a 64 wide icon at 1.5
                // moves 16, so it stays centered on the button.
                float xOffset = Mathf.Round((startingWidth * iconsScaleFactor - startingWidth) * 0.5f);
                UI.RepositionX(icon, icon.cachedTransform.localPosition.x - xOffset);
                float scaledFontSize = label.fontSize * iconsScaleFactor;
                float iconXOffset = Mathf.Round(scaledFontSize - label.fontSize);
                label.fontSize = Mathf.RoundToInt(scaledFontSize);
                UI.RepositionX(label, label.cachedTransform.localPosition.x + iconXOffset);
                // The second and alternate fire labels are optional, and each is scaled only when
                // GetLabel returned one.
                if (secondLabel != null) {
                    float newSecondLabelFontSize = secondLabel.fontSize * iconsScaleFactor;
                    float secondLabelXOffset = Mathf.Round(newSecondLabelFontSize - secondLabel.fontSize);
                    secondLabel.fontSize = Mathf.RoundToInt(newSecondLabelFontSize);
                    UI.RepositionX(secondLabel, secondLabel.cachedTransform.localPosition.x - secondLabelXOffset);
                }
                if (altFireTypeLabel != null) {
                    altFireTypeLabel.fontSize = Mathf.RoundToInt(altFireTypeLabel.fontSize * iconsScaleFactor);
                    UI.RepositionX(altFireTypeLabel, altFireTypeLabel.cachedTransform.localPosition.x + widthDelta * 0.5f);
                }
                // Only the first weapon button has an armor sprite at index 1. Its height gain is
                // added to heightOffset, and after scaling the sprite is lowered by half of that
                // total.
                UISprite armorSprite = (i == 0) ? button.GetSprite(1) : null;
                if (i == 0) {
                    float spriteHeight = armorSprite.height;
                    heightOffset += Mathf.Round(spriteHeight * iconsScaleFactor - spriteHeight);
                }
                button.ScaleContents(iconsScaleFactor, iconsScaleFactor);
                UI.RepositionXY(button, button.CachedTransform.localPosition.x - menuPos - widthDelta,
                                button.CachedTransform.localPosition.y - yPositionOffset);
                if (i == 0) {
                    UI.RepositionY(armorSprite, armorSprite.cachedTransform.localPosition.y - heightOffset * 0.5f);
                }
            }
            //Special handling for the durability progress bar
            float widthOffset = SelectedWeaponDurabilityProgressBar.GetScaleWidthDelta(iconsScaleFactor);
            float heightDeltaForProgressBar = SelectedWeaponDurabilityProgressBar.GetScaleHeightDelta(iconsScaleFactor);
            SelectedWeaponDurabilityProgressBar.ScaleContents(iconsScaleFactor);
            float yPosition = SelectedWeaponDurabilityProgressBar.CachedTransform.localPosition.y;
            UI.RepositionXY(SelectedWeaponDurabilityProgressBar, SelectedWeaponDurabilityProgressBar.CachedTransform.localPosition.x -
                            menuPos - weaponButtonWidthOffset - widthOffset * 0.5f, yPosition - heightDeltaForProgressBar);
            //Reposition the group of player's debuffs
            float xWeaponBtnsEndPosition = WeaponButtons[0].CachedTransform.localPosition.x - firstWeaponButtonIcon.width / 2;
            float xDelta = Mathf.Abs(Mathf.Round((xWeaponBtnsEndPosition - xWeaponBtnsStartPosition) * 0.5f));
            Useful.RepositionX(DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.x - xDelta);
            //Modify colliders of the buttons from menu and bottom row
            UI.ResizeBoxColliderX(PauseButton.BoxCollision, 90f);
            UI.ChangeBoxColliderCenterX(PauseButton.BoxCollision, 12f);
            UI.ResizeBoxColliderX(SpecialStoreButton.BoxCollision, 68f);
            UI.ResizeBoxColliderX(StoreButton.BoxCollision, 142f);
            //Modify bottom right when in-game
            float gameRightButtonsScaleFactor = 1.5f;
            Vector3 gameRightButtonsScaleVector = new Vector3(gameRightButtonsScaleFactor, gameRightButtonsScaleFactor,
                                                              gameRightButtonsScaleFactor);
            float gameRightButtonsScaleDownFactor = 1f/gameRightButtonsScaleFactor;
            Vector3 gameRightButtonsScaleDownVector = new Vector3(gameRightButtonsScaleDownFactor, gameRightButtonsScaleDownFactor,
                                                                  gameRightButtonsScaleDownFactor);
            UITexture fireBtnIcon = FireButton.GetTexture(0);
            UILabel fireButtonLabel = FireButton.GetLabel(0);
            // The icon widget is enlarged and its transform, like the label's, is set to 1/1.5,
            // while the button's transform goes to 1.5. The product of the two scales is 1, so
            // icon and label appear at their enlarged pixel sizes and the button's other children
            // appear 1.5 times larger.
            float heightDeltaForFireButton = Mathf.Round(FireButton.GetScaleHeightDelta(gameRightButtonsScaleFactor) * 0.5f);
            fireButtonLabel.fontSize = Mathf.RoundToInt(fireButtonLabel.fontSize * gameRightButtonsScaleFactor);
            UI.ScaleWidget(fireBtnIcon, gameRightButtonsScaleFactor, gameRightButtonsScaleFactor);
            fireBtnIcon.cachedTransform.localScale = gameRightButtonsScaleDownVector;
            fireButtonLabel.cachedTransform.localScale = gameRightButtonsScaleDownVector;
            FireButton.CachedTransform.localScale = gameRightButtonsScaleVector;
            UI.RepositionY(FireButton, FireButton.CachedTransform.localPosition.y - heightDeltaForFireButton);
            //Modify throw buttons
            yPositionOffset = 0f;
            for (int i = 0; i < ThrowableButtons.Length; i++) {
                UIThrowableButton button = ThrowableButtons[i];
                UISprite armorSprite = (i == 0) ? button.GetSprite(1) : null;
                float heightOffset = button.GetScaleHeightDelta(gameRightButtonsScaleFactor);
                float spriteHeight = 0f;
                if (i == 0) {
                    // yPositionOffset starts negative for the throwable column, so subtracting it
                    // raises each button. The first moves up by 1.5 times its height gain, and
                    // each later one by one more gain. The first button also adds the growth of
                    // its armor sprite.
                    yPositionOffset -= Mathf.Round(heightOffset * 1.5f);
                    spriteHeight = armorSprite.height;
                }
                UITexture icon = button.GetTexture(0);
                UILabel label = button.GetLabel(0);
                UI.ScaleWidget(icon, gameRightButtonsScaleFactor, gameRightButtonsScaleFactor);
                label.fontSize = Mathf.RoundToInt(label.fontSize * gameRightButtonsScaleFactor);
                icon.cachedTransform.localScale = gameRightButtonsScaleDownVector;
                label.cachedTransform.localScale = gameRightButtonsScaleDownVector;
                button.CachedTransform.localScale = gameRightButtonsScaleVector;
                // Every throwable button also moves 10 units left.
                UI.RepositionXY(button, button.CachedTransform.localPosition.x - 10f,
                                button.CachedTransform.localPosition.y- yPositionOffset);
                if (i == 0) {
                    armorSprite.cachedTransform.localScale = gameRightButtonsScaleDownVector;
                    yPositionOffset -= Mathf.Round(spriteHeight * iconsScaleFactor - spriteHeight);
                }
                yPositionOffset -= heightOffset;
            }
            //Special modifications for crouch and run buttons
            float crouchWidthDelta = Mathf.Round(CrouchButton.GetScaleWidthDelta(gameRightButtonsScaleFactor) * 0.5f);
            float runWidthDelta = Mathf.Round(RunButton.GetScaleWidthDelta(gameRightButtonsScaleFactor) * 0.5f);
            // The vertical gap between run and crouch is scaled by 1.5 before both buttons move
            // under the right anchor. Crouch goes to the fixed y of 86 and run is placed that
            // scaled gap away from it.
            float yCrosshouchOffset = Mathf.Round((RunButton.CachedTransform.localPosition.y - CrouchButton.CachedTransform.localPosition.y) *
                                                  gameRightButtonsScaleFactor);
            CrouchButton.CachedTransform.localScale = gameRightButtonsScaleVector;
            RunButton.CachedTransform.localScale = gameRightButtonsScaleVector;
            CrouchButton.CachedTransform.parent = RightAnchor;
            RunButton.CachedTransform.parent = RightAnchor;
            UI.RepositionY(CrouchButton, 86f);
            UI.RepositionXY(RunButton, RunButton.CachedTransform.localPosition.x - crouchWidthDelta - runWidthDelta,
                            CrouchButton.CachedTransform.localPosition.y + yCrosshouchOffset);
            //Add fixed position for the pickup button
            float xPickupDelta = Mathf.Round(LootPickupButton.GetScaleWidthDelta(gameRightButtonsScaleFactor) * 0.5f);
            LootPickupButton.ScaleContents(gameRightButtonsScaleFactor, gameRightButtonsScaleFactor);
            UI.RepositionXY(LootPickupButton, LootPickupButton.CachedTransform.localPosition.x - xPickupDelta * 2f,
                            LootPickupButton.CachedTransform.localPosition.y + xPickupDelta);
            //Modify position and size of the slots
            float beltScaleFactor = 1.5f;
            // All slots are scaled from the first slot's collider size. At a width of 80 the gain
            // is 40 and the symmetry shift 20. The name label moves right and down by the shift,
            // the count label moves left and up, and the whole group moves right and up by the
            // shift.
            float firstButtonWidth = slotButtons.buffer[0].BoxCollision.size.x;
            float firstButtonHeight = slotButtons.buffer[0].BoxCollision.size.y;
            float deltaForButtonWidth = firstButtonWidth * beltScaleFactor - firstButtonWidth;
            float deltaForButtonHeight = firstButtonHeight * beltScaleFactor - firstButtonHeight;
            float xBeltSymmetryShift = Mathf.Round(deltaForButtonWidth * 0.5f);
            float yBeltSymmetryShift = Mathf.Round(deltaForButtonHeight * 0.5f);
            for (int i = 0; i < slotButtons.size; i++) {
                UIBeltButton button = slotButtons.buffer[i];
                button.ScaleContents(beltScaleFactor, beltScaleFactor);
                UILabel slotName = button.GetLabel(0);
                slotName.fontSize = Mathf.RoundToInt(slotName.fontSize * beltScaleFactor);
                UI.RepositionXY(slotName, slotName.cachedTransform.localPosition.x + xBeltSymmetryShift,
                                slotName.cachedTransform.localPosition.y - yBeltSymmetryShift);
                UILabel itemCount = button.GetLabel(1);
                itemCount.fontSize = Mathf.RoundToInt(itemCount.fontSize * beltScaleFactor);
                UI.RepositionXY(itemCount, itemCount.cachedTransform.localPosition.x - xBeltSymmetryShift,
                                itemCount.cachedTransform.localPosition.y + yBeltSymmetryShift);
                float beltButtonWidthDelta = button.ProgressBar.GetScaleWidthDelta(beltScaleFactor);
                float beltButtonHeightDelta = button.ProgressBar.GetScaleHeightDelta(beltScaleFactor);
                // The bar width is reset to the value read before scaling, so every bar scales
                // from the same base width.
                button.ProgressBar.Bar.width = beltButtonProgressBarWidth;
                button.ProgressBar.ScaleContents(beltScaleFactor);
                UI.RepositionXY(button.ProgressBar, button.ProgressBar.CachedTransform.localPosition.x - xBeltSymmetryShift * 0.5f,
                                button.ProgressBar.CachedTransform.localPosition.y - yBeltSymmetryShift + beltButtonHeightDelta);
            }
            Useful.RepositionXY(SlotsGroup.CachedTransform, SlotsGroup.CachedTransform.localPosition.x + xBeltSymmetryShift,
                                SlotsGroup.CachedTransform.localPosition.y + yBeltSymmetryShift);
            SlotsGroup.Reposition();
            //Modify statistics labels
            UI.RepositionY(TargetHealthBar, TargetHealthBar.CachedTransform.localPosition.y + yBeltSymmetryShift * 2f);
            Transform nightMessageParentTransform = NightMessageBackground.cachedTransform.parent;
            Useful.RepositionY(nightMessageParentTransform, nightMessageParentTransform.localPosition.y + yBeltSymmetryShift * 2f);
            //Modify the construction mode button
            float constructionBtnScaleWidthDelta = Mathf.Round(ConstructionModeButton.GetScaleWidthDelta(beltScaleFactor) * 0.5f);
            ConstructionModeButton.ScaleContents(beltScaleFactor, beltScaleFactor);
            // The construction button moves left by its own width gain plus the slot shift times
            // the slot count. With a shift of 20 and 7 slots that is 140 more.
            UI.RepositionXY(ConstructionModeButton, ConstructionModeButton.CachedTransform.localPosition.x - constructionBtnScaleWidthDelta * 2f -
                            xBeltSymmetryShift * slotButtons.size, ConstructionModeButton.CachedTransform.localPosition.y +
                            constructionBtnScaleWidthDelta);
            //Modify night message
            float nightMessageScaleFactor = 1.5f;
            int originalNightMessageBgHeight = NightMessageBackground.height;
            NightMessageBackground.width = Mathf.RoundToInt(NightMessageBackground.width * nightMessageScaleFactor);
            NightMessageBackground.height = Mathf.RoundToInt(NightMessageBackground.height * nightMessageScaleFactor);
            NightMessageLabel.width = Mathf.RoundToInt(NightMessageLabel.width * nightMessageScaleFactor);
            NightMessageLabel.fontSize = Mathf.RoundToInt(NightMessageLabel.fontSize * nightMessageScaleFactor);
            NightMessageInteractionTipLabel.fontSize = Mathf.RoundToInt(NightMessageInteractionTipLabel.fontSize * nightMessageScaleFactor);
            NightMessageIndicatorRadius = Mathf.RoundToInt(NightMessageIndicatorRadius * nightMessageScaleFactor);
            NightMessageIndicator.ScaleContents(nightMessageScaleFactor, nightMessageScaleFactor);
            NightMessageButton.ScaleContents(nightMessageScaleFactor, nightMessageScaleFactor);
            float oldXPos = NightMessageButton.CachedTransform.localPosition.x;
            // The night message button and indicator x positions are multiplied by the scale
            // factor, for example 40 becomes 60, so their distance from the parent grows with the
            // background.
            UI.RepositionX(NightMessageButton, Mathf.Round(oldXPos * nightMessageScaleFactor));
            oldXPos = NightMessageIndicator.CachedTransform.localPosition.x;
            Useful.RepositionX(NightMessageIndicator.CachedTransform, Mathf.Round(oldXPos * nightMessageScaleFactor));
            // The parent rises by exactly the background's height gain. A 60 high background
            // becomes 90 and the parent moves up 30.
            Useful.RepositionY(nightMessageParentTransform, nightMessageParentTransform.localPosition.y +
                               (NightMessageBackground.height - originalNightMessageBgHeight));
            //Modify quest details panel
            float questDescriptionScaleFactor = isPhoneResolution ? 1.9f : 2f;
            UISprite questLogButtonSprite = TaskDetailsQuestLogButton.GetSprite(0);
            UISprite focusOnTaskButtonSprite = TaskDetailsFocusButton.GetSprite(0);
            float xDescriptionDelta = TaskDetailsDescriptionLabel.width * questDescriptionScaleFactor - TaskDetailsDescriptionLabel.width;
            float yDescriptionDelta = TaskDetailsDescriptionLabel.height * questDescriptionScaleFactor - TaskDetailsDescriptionLabel.height;
            // These offsets are worked out from the unscaled label and button sprites before any
            // scaling, then applied to the scaled buttons.
            float questLogBtnXOffset = Mathf.RoundToInt((questLogButtonSprite.width * questDescriptionScaleFactor
                                                         - questLogButtonSprite.width) * 0.5f);
            float questLogBtnYOffset = Mathf.RoundToInt(yDescriptionDelta + questLogButtonSprite.height / questDescriptionScaleFactor);
            float focusOnTaskXOffset = Mathf.RoundToInt(xDescriptionDelta - focusOnTaskButtonSprite.width
                                                        / questDescriptionScaleFactor);
            float focusOnTaskYOffset = Mathf.RoundToInt(yDescriptionDelta + focusOnTaskButtonSprite.height
                                                        / questDescriptionScaleFactor);
            UI.ScaleWidget(TaskDetailsBackground, questDescriptionScaleFactor, questDescriptionScaleFactor);
            UI.ScaleWidget(TaskDetailsGradient, questDescriptionScaleFactor, questDescriptionScaleFactor);
            TaskDetailsDescriptionLabel.fontSize = Mathf.RoundToInt(TaskDetailsDescriptionLabel.fontSize * questDescriptionScaleFactor);
            TaskDetailsDescriptionLabel.width = Mathf.RoundToInt(TaskDetailsDescriptionLabel.width * questDescriptionScaleFactor);
            TaskDetailsDescriptionLabel.height = Mathf.RoundToInt(TaskDetailsDescriptionLabel.height * questDescriptionScaleFactor);
            TaskDetailsQuestLogButton.ScaleContents(questDescriptionScaleFactor, questDescriptionScaleFactor);
            TaskDetailsFocusButton.ScaleContents(questDescriptionScaleFactor, questDescriptionScaleFactor);
            UILabel buttonLabel = TaskDetailsQuestLogButton.GetLabel(0);
            buttonLabel.fontSize = Mathf.RoundToInt(buttonLabel.fontSize * questDescriptionScaleFactor);
            UI.RepositionXY(TaskDetailsQuestLogButton, TaskDetailsQuestLogButton.CachedTransform.localPosition.x + questLogBtnXOffset,
                            TaskDetailsQuestLogButton.CachedTransform.localPosition.y - questLogBtnYOffset);
            buttonLabel = TaskDetailsFocusButton.GetLabel(0);
            buttonLabel.fontSize = Mathf.RoundToInt(buttonLabel.fontSize * questDescriptionScaleFactor);
            UI.RepositionXY(TaskDetailsFocusButton, TaskDetailsFocusButton.CachedTransform.localPosition.x + focusOnTaskXOffset,
                            TaskDetailsFocusButton.CachedTransform.localPosition.y - focusOnTaskYOffset);
            UISprite refuseButtonSprite = TaskRefuseButton.GetSprite(0);
            // The refuse button is placed from the focus button's new position. It is offset by
            // half the size difference between the two sprites divided by the factor: widths 120
            // and 100 at factor 2 give round(20/4) = 5.
            float refuseBtnXOffset = Mathf.RoundToInt((focusOnTaskButtonSprite.width - refuseButtonSprite.width) /
                                                      (questDescriptionScaleFactor * 2f));
            float refuseBtnYOffset = Mathf.RoundToInt((focusOnTaskButtonSprite.height - refuseButtonSprite.height) /
                                                      (questDescriptionScaleFactor * 2f));
            TaskRefuseButton.ScaleContents(questDescriptionScaleFactor, questDescriptionScaleFactor);
            buttonLabel = TaskRefuseButton.GetLabel(0);
            buttonLabel.fontSize = Mathf.RoundToInt(buttonLabel.fontSize * questDescriptionScaleFactor);
            UI.RepositionXY(TaskRefuseButton, TaskDetailsFocusButton.CachedTransform.localPosition.x + refuseBtnXOffset,
                            TaskDetailsFocusButton.CachedTransform.localPosition.y - refuseBtnYOffset);
            //Modify info message panel
            float messageScaleFactor = questDescriptionScaleFactor;
            // The old widths are the current widths divided by the factor, taken before the
            // background is widened. The queue label and its background then move by the
            // difference between those two values.
            float oldBgWidth = Mathf.Round(InfoMessageBackground.width / messageScaleFactor);
            float oldQueueBgWidth = Mathf.Round(InfoMessageQueueLabelBackground.width / messageScaleFactor);
            InfoMessageBackground.width = Mathf.RoundToInt(InfoMessageBackground.width * messageScaleFactor);
            // The info background gets taller by the label height as it stands before the label
            // itself is resized.
            InfoMessageBackground.height += InfoMessageLabel.height;
            InfoMessageLabel.fontSize = Mathf.RoundToInt(InfoMessageLabel.fontSize * messageScaleFactor);
            InfoMessageLabel.width = Mathf.RoundToInt(InfoMessageLabel.width * messageScaleFactor);
            InfoMessageQueueLabel.fontSize = Mathf.RoundToInt(InfoMessageQueueLabel.fontSize * messageScaleFactor);
            InfoMessageQueueLabel.width = Mathf.RoundToInt(InfoMessageQueueLabel.width * messageScaleFactor);
            UI.ScaleWidget(InfoMessageQueueLabelBackground, messageScaleFactor, messageScaleFactor);
            // The collider size is scaled directly on both axes, because ScaleContents is not used
            // for this panel.
            Vector2 oldColliderSize = InfoMessageCollisionControl.BoxCollision.size;
            oldColliderSize.x *= messageScaleFactor;
            oldColliderSize.y *= messageScaleFactor;
            InfoMessageCollisionControl.BoxCollision.size = oldColliderSize;
            UI.RepositionX(InfoMessageLabel, -Mathf.Round(InfoMessageLabel.width / messageScaleFactor));
            UI.RepositionX(InfoMessageQueueLabel, InfoMessageQueueLabel.cachedTransform.localPosition.x - oldBgWidth + oldQueueBgWidth);
            UI.RepositionX(InfoMessageQueueLabelBackground, InfoMessageQueueLabelBackground.cachedTransform.localPosition.x - oldBgWidth +
                           oldQueueBgWidth);
        }
        // The belt is refreshed with false after the layout changes, on every device.
        UpdateBelt(false);
        //Save default configs
        defaultFlashbackMessageSkipLabelYPos = FlashbackMessageSkipLabel.cachedTransform.localPosition.y;
        defaultCurrentDayLabelXPos = CurrentDayLabel.cachedTransform.localPosition.x;
        defaultInfoMessageBackgroundHeight = InfoMessageBackground.height;
        // The info message's printed label height is read before HideInfoMessage runs, and the
        // collision control then closes the message on click.
        defaultInfoMessageLabelHeight = InfoMessageLabel.printedSize.y;
        InfoMessageCollisionControl.onClickAction = ()=>HideInfoMessage();
        HideInfoMessage();
        //Setup night message
        UITexture nightMessageButtonTexture = NightMessageButton.GetTexture(0);
        // The night message button icon's size and position are saved after the tablet scaling, as
        // a baseline for later changes.
        defaultNightMessageButtonIconSize = new Vector2(nightMessageButtonTexture.width, nightMessageButtonTexture.height);
        defaultNightMessageButtonIconPos = new Vector2(nightMessageButtonTexture.cachedTransform.localPosition.x,
                                                       nightMessageButtonTexture.cachedTransform.localPosition.y);
        NightMessageLabel.Visible = false;
        NightMessageInteractionTipLabel.Visible = false;
        NightMessageBackground.Visible = false;
        NightMessageIndicator.Visible = false;
        NightMessageButton.Visible = false;
        // The night message collider is turned off together with the hidden widgets, so the hidden
        // indicator takes no clicks.
        NightMessageIndicatorCollision.BoxCollision.enabled = false;
        NightMessageButton.onClickAction = onNightMessageButtonClick;
        NightMessageIndicatorCollision.onClickAction = onNightMessageIndicatorCollisionClick;
        xDefaultNightMessageLabelPosition = NightMessageLabel.cachedTransform.localPosition.x;
        defaultNightMessageLabelWidth = NightMessageLabel.width;
        //Save the initial height of the fish catching area
        defaultFishCatchingAreaHeight = FishCatchingArea.height;
        //Save the initial width of the time indicator's overlay sprite
        defaultTimeIndicatorOverlayWidth = TimeIndicatorOverlay.width;
        //Save the default y position of the arrow sprite in the active task check button
        UISprite arrowSprite = ActiveTaskCheckButton.GetSprite(2);
        yDefaultActiveTaskCheckButtonArrowSpritePos = arrowSprite.cachedTransform.localPosition.y;
        yDefaultQuestButtonVariantsPos = QuestButtons[0].CachedTransform.parent.localPosition.y;
        ActiveTaskTTLLabel.Visible = false;
        LootPickupButton.Visible = false;
        CurrentTargetLabel.text = string.Empty;
        ConstructionModeButton.Visible = false;
        //Recalculate sizes of UI areas
        defaultHealthBarArea = HealthBarArea;
        defaultJoystickMovementArea = JoystickMovementArea;
        defaultThrowablesActiveArea = ThrowablesActiveArea;
        recalculateUIAreas();
        //Remember some important distances
        constructionIndicatorsCircleRadius.x = Mathf.Abs(ConstructionIndicatorsFocalPoint.x - ConstructionIndicatorsCenterPoint.x);
        constructionIndicatorsCircleRadius.y = Mathf.Abs(ConstructionIndicatorsFocalPoint.y - ConstructionIndicatorsCenterPoint.y);
        mobIndicatorsCircleRadius = Mathf.Abs(MobIndicatorsFocalPoint.y - MobIndicatorsCenterPoint.y);
        // The configured distances are stored as squares, for example 30 becomes 900, for
        // comparison with squared lengths.
        sqrConstructionIndicatorMaxDistance = settings.HUDConstructorIndicatorMaxDistance * settings.HUDConstructorIndicatorMaxDistance;
        sqrConstructionIndicatorMinDistance = settings.HUDConstructorIndicatorMinDistance * settings.HUDConstructorIndicatorMinDistance;
        sqrMobIndicatorMaxDistance = settings.HUDMobIndicatorMaxDistance * settings.HUDMobIndicatorMaxDistance;
        sqrMobIndicatorMinDistance = settings.HUDMobIndicatorMinDistance * settings.HUDMobIndicatorMinDistance;
        sqrSphereRadius = settings.QuestSphereRadius * settings.QuestSphereRadius;
        // The maximum crosshair distance is the screen diagonal: at 1920x1080 it is about 2203.
        maxCrosshairDistance = new Vector2(UIRoot.Root.activeWidth, UIRoot.Root.activeHeight).magnitude;
        //Setup other indicators
        AnomalyOutburstWarningIcon.Visible = false;
        MessageLabel.Visible = false;
        AnomalyOutburstLabel.text = string.Empty;
        AnomalyOutburstWarningLabel.text = string.Empty;
        CurrentDayLabel.text = string.Empty;
        ObserverLabel.text = string.Empty;
        OutburstCountdownLabel.Visible = false;
        PlasmaAmountLabel.Visible = false;
        // The pause, craft, campfire fuel and construction header labels are filled from the
        // locale here and then hidden until their menus open.
        PauseLabel.text = locale.Get("UI/Global/Pause");
        PauseLabel.Visible = false;
        CraftHeaderLabel.text = locale.Get("UI/HUD/CraftHeader");
        CraftHeaderLabel.Visible = false;
        CampfireFuelHeaderLabel.text = locale.Get("UI/HUD/CampfireFuelHeader");
        CampfireFuelHeaderLabel.Visible = false;
        ConstructionActionsLabel.text = string.Empty;
        ConstructionActionsLabel.Visible = false;
        ConstructionHeaderLabel.text = locale.Get("UI/Construction/IngredientsHeader");
        ConstructionHeaderLabel.Visible = false;
        //Setup interpolators
        blackoutFadeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.BlackoutEffectFadeCurve, true);
        crosshairPositionInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.CrosshairPositionCurve, true);
        damageMarksInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDDamageMarksFadeCurve, true);
        // Health, satiation, morale and virus share one alpha curve, but each gets its own
        // interpolator, so each icon animates on its own.
        healthIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
        satiationIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
        moraleIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
        virusIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
        healthIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDHealthCriticalChangeCurve, true);
        moraleIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDMoraleCriticalChangeCurve, true);
        satiationIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDSatiationCriticalChangeCurve, true);
        virusIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDMoraleCriticalChangeCurve, true);
        //Bind callbacks
        PauseButton.onCheckAction = onPauseButtonCheck;
        HealthInteractiveArea.OnClickAction = onHealthIconClick;
        SatiationInteractiveArea.OnClickAction = onSatiationIconClick;
        MoraleInteractiveArea.OnClickAction = onMoraleIconClick;
        HealthInteractiveArea.OnPressAction = onHealthInteractiveAreaPress;
        SatiationInteractiveArea.OnPressAction = onSatiationInteractiveAreaPress;
        MoraleInteractiveArea.OnPressAction = onMoraleInteractiveAreaPress;
        // The stamina area gets only a press handler and no click handler.
        StaminaInteractiveArea.OnPressAction = omStaminaInteractiveAreaPress;
        // The virus icon handlers are bound only on the SECONDARY map.
        if(Useful.GetCurrentMapType() == MapTypes.SECONDARY) {
            VirusInteractiveArea.OnClickAction = onVirusIconClick;
            VirusInteractiveArea.OnPressAction = onVirusInteractiveAreaPress;
        }
        //Setup debuffs from the start
        for (int i = 0; i < player.PlayerData.myDebuffsController.DebuffsList.size; i++) {
            onAppliedPlayerDebuff(player.PlayerData.myDebuffsController.DebuffsList[i]);
        }
        //Make the HUD receive callbacks from the player debuffs controller
        player.PlayerData.myDebuffsController.OnAppliedDebuff += onAppliedPlayerDebuff;
        player.PlayerData.myDebuffsController.OnClearedDebuff += onRemovedPlayerDebuff;
        //Subscribe to the screen resolution changed callback
        UICamera.onScreenResize += onScreenResize;
    }
}
