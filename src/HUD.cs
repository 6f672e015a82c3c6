/*
 * Runs the HUD's in-world and on-screen feedback. The night-message queue is read from its head:
 * every click handler and removal method acts on index 0, and the register methods append entries.
 * World-space labels, clocks, progress bars and buttons are drawn from per-kind BetterList pools:
 * each get method pops a pooled object or creates one, and the matching free method hides it and
 * pushes it back. Crafting sets QTERecipeID and starts a looping sound, and onCraftingQTEEnd
 * settles the result and clears that ID. The fishing mini-game, crosshair animation, pain overlays
 * and flashbacks each keep their own timing fields, which these methods seed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    /// <summary>
    /// The type of UserData picks the branch: quest, then descriptor, then blueprint, and only if
    /// all three fail is it cast straight to Item. A null UserData leaves all four variables null
    /// and falls through to the construction branch at the end.
    /// </summary>
    private void onNightMessageButtonClick(UICustomButton button)
    {
        QuestTaskData quest = button.UserData as QuestTaskData;
        QuestTaskDescriptor descriptor = quest == null ? button.UserData as QuestTaskDescriptor : null;
        BlueprintData blueprint = quest == null && descriptor == null ? button.UserData as BlueprintData : null;
        Item item = quest == null && descriptor == null && blueprint == null ? (Item)button.UserData : null;
        if (quest != null)
        {
            ContractWindow.Contract = quest;
            ContractWindow.Mode = ContractWindow.Modes.CONFIRMATION;
            UIWindowsManager.OpenWindow<ContractWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
            // The clicked message is taken to be the queue head, so index 0 is dropped and the
            // unread-notification timer is cleared.
            nightObjectMessagesQueue.RemoveAt(0);
            unreadBookNotificationEndTime = 0f;
        }
        else if (descriptor != null)
        {
            QuestTaskData generatedQuest = player.tasksManager.GenerateQuestTask(descriptor);
            player.tasksManager.ProcessCustomQuestTaking(descriptor);
            OnTakeOptionalQuest(generatedQuest);
            nightObjectMessagesQueue.RemoveAt(0);
            unreadBookNotificationEndTime = 0f;
        }
        else if (blueprint != null)
        {
            BlueprintWindow.Blueprint = blueprint;
            UIWindowsManager.OpenWindow<BlueprintWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
            nightObjectMessagesQueue.RemoveAt(0);
            unreadBookNotificationEndTime = 0f;
        }
        else if (item != null)
        {
            if (item.Type == Item.Types.ARTIFACT)
            {
                // If auto-equip succeeds, the item window opens in picked-artifact mode. If it
                // fails, the inventory toggle is checked instead. The queue entry is removed in
                // both cases.
                if (player.AutoEquipArtifact(item.ID, true))
                {
                    ItemInfoWindow.PickedArtifactMode = true;
                    UI.ShowItemInformationWindow(item);
                }
                else
                {
                    InventoryButton.IsChecked = true;
                }
                nightObjectMessagesQueue.RemoveAt(0);
                unreadBookNotificationEndTime = 0f;
            }
            else if (item.Type == Item.Types.BOOK)
            {
                // A book only opens its info window. Its queue entry is not removed here, so it
                // stays at the head.
                UI.ShowItemInformationWindow(item);
            }
        }
        else
        {
            // With no UserData, the recipe id depends on the last night-message mode. OUTBURST
            // uses the sanctuary identifier and any other mode uses the campfire identifier. The
            // result is placed as a construction placeholder.
            int recipeID = oldNightMessageMode == NightMessageModes.OUTBURST ? settings.OutburstMessageSanctuaryIdentifier : settings.NightMessageCampfireIdentifier;
            RecipeData recipe = recipesManager[recipeID];
            Item shopItem = shopManager.GetAnyShopItem(recipe.ResultingItemID);
            player.BuildConstructionPlaceholder(shopItem, recipe, true);
        }
    }

    private void onNightMessageIndicatorCollisionClick()
    {
        OpenMiniMapWindow();
    }

    private void updateTreasureDetector()
    {
        bool bVisible = false;
        if (IsTreasureDetectorAllowed)
        {
            // IsTreasureDetectorAllowed is true inside this block, so this only fires when the
            // indicator was hidden. Zeroing the next blink time makes the first blink happen on
            // this call.
            if (TreasureIndicator.Visible != IsTreasureDetectorAllowed)
            {
                nextTreasureBlinkTime = 0f;
            }
            // The distances are squared so they can be compared with the squared distance
            // GetNearest reports, with no square root.
            float sqrMinDistance = TreasureDetectorMinDistance * TreasureDetectorMinDistance;
            float sqrMaxDistance = TreasureDetectorMaxDistance * TreasureDetectorMaxDistance;
            float sqrDistance = 0f;
            if (Treasure.GetNearest(FPSPlayer.Instance.CachedTransform.position, sqrMaxDistance, out sqrDistance) != null)
            {
                // The factor is linear in squared distance. For example, min 2 and max 10 give
                // bounds 4 and 100, and a squared distance of 52 gives factor 0.5, which is
                // halfway between the min and max blink durations. A treasure nearer than the min
                // distance gives a negative factor, so the duration drops below the min blink
                // duration.
                float factor = (sqrDistance - sqrMinDistance) / (sqrMaxDistance - sqrMinDistance);
                treasureBlinkDuration = TreasureDetectorMinBlinkDuration + factor * (TreasureDetectorMaxBlinkDuration - TreasureDetectorMinBlinkDuration);
                bVisible = true;
            }
            else
            {
                treasureBlinkDuration = 0f;
            }
            if (treasureBlinkDuration > 0f && Time.time >= nextTreasureBlinkTime)
            {
                // Alpha flips between 0.5 and 0. Any other starting alpha becomes 0.5.
                TreasureIndicator.alpha = TreasureIndicator.alpha == 0.5f ? 0f : 0.5f;
                nextTreasureBlinkTime = Time.time + treasureBlinkDuration;
            }
        }
        // The indicator ends up hidden when the detector is not allowed or no treasure lies within
        // the max distance.
        TreasureIndicator.Visible = bVisible;
    }

    public void ShowUsedIngredientsMessages(RecipeData recipe)
    {
    }

    /// <summary>
    /// A positive delay queues a Delayed3DLabel with the absolute due time Time.time + delay and
    /// shows nothing now. Otherwise a pooled label animates at once.
    /// </summary>
    public void Show3DLabel(Vector3 hostPostion, float hostHeight, string text, Color color, float delay = 0f, bool bTopMost = false)
    {
        if (delay > 0f)
        {
            Delayed3DLabel delayedLabel = new Delayed3DLabel(hostPostion, hostHeight, text, color, Time.time + delay, bTopMost);
            delayed3DLabelsList.Add(delayedLabel);
            return;
        }
        ThreeDimensionalLabel label = get3DLabel(bTopMost);
        // Alpha is forced to 0.5 whatever the caller passed. Color is a struct, so the caller's
        // value is unchanged.
        color.a = 0.5f;
        label.Label.text = text;
        label.Label.color = color;
        label.StartAnimation(hostPostion, hostHeight);
        label.Visible = true;
    }

    /// <summary>
    /// No animation is started, so the label stays until the caller hands it back through
    /// FreeStatic3DLabel.
    /// </summary>
    public ThreeDimensionalLabel ShowStatic3DTimeLabel(Vector3 hostPostion, float yOffset, Color color, bool bTopMost = false)
    {
        ThreeDimensionalLabel label = get3DLabel(bTopMost);
        label.Label.color = color;
        label.Initialize(hostPostion, yOffset);
        label.Visible = true;
        return label;
    }

    /// <summary>
    /// The callback is assigned before Initialize and UpdateTime, so the first displayed time
    /// already comes from it. FreeStatic3DClock returns the clock to the pool but does not clear
    /// this callback.
    /// </summary>
    public ThreeDimensionalClock Register3DClock(Vector3 hostPostion, float yOffset, Color color, TimeRequestDelegate callback)
    {
        ThreeDimensionalClock clock = get3DClock();
        clock.TimeRequestCallback = callback;
        clock.TimeLabel.color = color;
        clock.Initialize(hostPostion, yOffset);
        clock.UpdateTime();
        clock.Visible = true;
        return clock;
    }

    /// <summary>
    /// Free this label with Free3DTimeLabel, which also detaches the callback.
    /// </summary>
    public ThreeDimensionalLabel Register3DTimeLabel(Vector3 hostPostion, float yOffset, Color color, TimeRequestDelegate callback, bool bTopMost = false)
    {
        ThreeDimensionalLabel label = get3DLabel(bTopMost);
        label.TimeRequestCallback = callback;
        label.Label.color = color;
        label.Initialize(hostPostion, yOffset);
        label.UpdateTime();
        label.Visible = true;
        return label;
    }

    public ThreeDimensionalProgress Register3DProgress(Vector3 hostPostion, float yOffset, Color color, ProgressDataRequestDelegate callback)
    {
        ThreeDimensionalProgress progress = get3DProgress();
        progress.ProgressRequestCallback = callback;
        progress.ProgressLabel.color = color;
        progress.Initialize(hostPostion, yOffset);
        progress.UpdateProgress();
        progress.Visible = true;
        return progress;
    }

    /// <summary>
    /// Type is stored on the button because Free3DButton uses it to choose the return pool.
    /// </summary>
    public ThreeDimensionalButton Register3DButton(ThreeDimensionalButtonTypes buttonType, Vector3 hostPostion, float yOffset)
    {
        ThreeDimensionalButton button = get3DButton(buttonType);
        button.Type = buttonType;
        button.Initialize(hostPostion, yOffset);
        button.Visible = true;
        return button;
    }

    /// <summary>
    /// The pool is chosen by IsTopMost, which get3DLabel sets on every fetch. A label therefore
    /// goes back to the pool it came from.
    /// </summary>
    public void FreeStatic3DLabel(ThreeDimensionalLabel label)
    {
        label.Visible = false;
        if (label.IsTopMost)
        {
            cachedTopMostThreeDimensionalLabels.Add(label);
        }
        else
        {
            cachedThreeDimensionalLabels.Add(label);
        }
    }

    public void FreeStatic3DClock(ThreeDimensionalClock clock)
    {
        clock.Visible = false;
        cachedThreeDimensionalClocks.Add(clock);
    }

    public void Free3DTimeLabel(ThreeDimensionalLabel label)
    {
        label.Visible = false;
        label.TimeRequestCallback = null;
        if (label.IsTopMost)
        {
            cachedTopMostThreeDimensionalLabels.Add(label);
        }
        else
        {
            cachedThreeDimensionalLabels.Add(label);
        }
    }

    public void Free3DProgress(ThreeDimensionalProgress progress)
    {
        progress.Visible = false;
        progress.ProgressRequestCallback = null;
        cachedThreeDimensionalProgresses.Add(progress);
    }

    /// <summary>
    /// AllowLookAt and the click action are reset so a reused button carries no state from its last
    /// owner. A Type outside the five listed cases is hidden but never pooled.
    /// </summary>
    public void Free3DButton(ThreeDimensionalButton button)
    {
        button.AllowLookAt = true;
        button.Visible = false;
        button.Button.onClickAction = null;
        switch (button.Type)
        {
            case ThreeDimensionalButtonTypes.CRAFT:
                cachedThreeDimensionalCraftButtons.Add(button);
                break;
            case ThreeDimensionalButtonTypes.DEFAULT:
                cachedThreeDimensionalButtons.Add(button);
                break;
            case ThreeDimensionalButtonTypes.INTERACTION:
                cachedThreeDimensionalInteractionButtons.Add(button);
                break;
            case ThreeDimensionalButtonTypes.PICKUP:
                cachedThreeDimensionalPickupButtons.Add(button);
                break;
            case ThreeDimensionalButtonTypes.TOP_MOST:
                cachedTopMostThreeDimensionalButtons.Add(button);
                break;
        }
    }

    private ThreeDimensionalLabel get3DLabel(bool bTopMost)
    {
        ThreeDimensionalLabel label = null;
        // Top-most and normal labels have separate pools because they are parented under different
        // panels.
        BetterList<ThreeDimensionalLabel> cachedLabelsList = bTopMost ? cachedTopMostThreeDimensionalLabels : cachedThreeDimensionalLabels;
        if (cachedLabelsList.size > 0)
        {
            label = cachedLabelsList.Pop();
        }
        else
        {
            if (bTopMost)
            {
                label = UI.AddUIObject<ThreeDimensionalLabel>(TopMostThreeDimensionalLabelsPanel.cachedGameObject, TopMostThreeDimensionalLabelPrefab);
            }
            else
            {
                label = UI.AddUIObject<ThreeDimensionalLabel>(ThreeDimensionalLabelsPanel.cachedGameObject, ThreeDimensionalLabelPrefab);
            }
            bool bIsTablet = false;
            // The phone font size is applied only when a label is created. Pooled labels keep the
            // size they already have.
            if (Useful.IsPhoneResolution(out bIsTablet))
            {
                label.Label.fontSize = 90;
            }
            // The lambda captures the pool picked at creation, so an animated label hides itself
            // and returns to its own pool when its animation ends. This lambda leaves
            // TimeRequestCallback as it is.
            label.OnAnimationEnd = (ThreeDimensionalLabel control) =>
            {
                control.Visible = false;
                cachedLabelsList.Add(control);
            };
        }
        label.IsTopMost = bTopMost;
        return label;
    }

    private ThreeDimensionalProgress get3DProgress()
    {
        ThreeDimensionalProgress progress = null;
        if (cachedThreeDimensionalProgresses.size > 0)
        {
            progress = cachedThreeDimensionalProgresses.Pop();
        }
        else
        {
            progress = UI.AddUIObject<ThreeDimensionalProgress>(ThreeDimensionalLabelsPanel.cachedGameObject, ThreeDimensionalProgressPrefab);
        }
        return progress;
    }

    /// <summary>
    /// One switch picks the pool and a second picks panel and prefab for a new button. Callers must
    /// pass one of the five listed types, because any other value leaves cachedButtons null before
    /// its size is read.
    /// </summary>
    private ThreeDimensionalButton get3DButton(ThreeDimensionalButtonTypes buttonType)
    {
        ThreeDimensionalButton button = null;
        BetterList<ThreeDimensionalButton> cachedButtons = null;
        switch (buttonType)
        {
            case ThreeDimensionalButtonTypes.CRAFT:
                cachedButtons = cachedThreeDimensionalCraftButtons;
                break;
            case ThreeDimensionalButtonTypes.DEFAULT:
                cachedButtons = cachedThreeDimensionalButtons;
                break;
            case ThreeDimensionalButtonTypes.INTERACTION:
                cachedButtons = cachedThreeDimensionalInteractionButtons;
                break;
            case ThreeDimensionalButtonTypes.PICKUP:
                cachedButtons = cachedThreeDimensionalPickupButtons;
                break;
            case ThreeDimensionalButtonTypes.TOP_MOST:
                cachedButtons = cachedTopMostThreeDimensionalButtons;
                break;
        }
        if (cachedButtons.size > 0)
        {
            button = cachedButtons.Pop();
        }
        else
        {
            UIPanel panel = null;
            GameObject prefab = null;
            switch (buttonType)
            {
                case ThreeDimensionalButtonTypes.CRAFT:
                    panel = ThreeDimensionalLabelsPanel;
                    prefab = ThreeDimensionalCraftButtonPrefab;
                    break;
                case ThreeDimensionalButtonTypes.DEFAULT:
                    panel = ThreeDimensionalLabelsPanel;
                    prefab = ThreeDimensionalButtonPrefab;
                    break;
                case ThreeDimensionalButtonTypes.INTERACTION:
                    // INTERACTION and TOP_MOST buttons are created under the top-most panel. The
                    // other types go under the normal labels panel.
                    panel = TopMostThreeDimensionalLabelsPanel;
                    prefab = ThreeDimensionalInteractionButtonPrefab;
                    break;
                case ThreeDimensionalButtonTypes.PICKUP:
                    panel = ThreeDimensionalLabelsPanel;
                    prefab = ThreeDimensionalPickupButtonPrefab;
                    break;
                case ThreeDimensionalButtonTypes.TOP_MOST:
                    panel = TopMostThreeDimensionalLabelsPanel;
                    prefab = ThreeDimensionalTopMostButtonPrefab;
                    break;
            }
            button = UI.AddUIObject<ThreeDimensionalButton>(panel.cachedGameObject, prefab);
        }
        return button;
    }

    private ThreeDimensionalClock get3DClock()
    {
        ThreeDimensionalClock clock = null;
        if (cachedThreeDimensionalClocks.size > 0)
        {
            clock = cachedThreeDimensionalClocks.Pop();
        }
        else
        {
            clock = UI.AddUIObject<ThreeDimensionalClock>(ThreeDimensionalLabelsPanel.cachedGameObject, ThreeDimensionalClockPrefab);
        }
        return clock;
    }

    public void ShowCheckpointSaveIndicator()
    {
    }

    /// <summary>
    /// The craft sound loops on SpecialSoundsSource until CancelQTE, PauseConstruction or a QTE
    /// success stops it.
    /// </summary>
    public void StartCrafting(RecipeData recipe, ConstructionPlaceholder placeholder = null)
    {
        AudioClip craftSound = FPSPlayer.Instance.GetRandomCraftSound();
        if (craftSound != null)
        {
            SpecialSoundsSource.loop = true;
            SpecialSoundsSource.clip = craftSound;
            SpecialSoundsSource.Play();
        }
        // On the QTE path the recipe id is kept in QTERecipeID for onCraftingQTEEnd, and the
        // placeholder argument is not passed on. Non-QTE recipes go straight to CraftController
        // with the placeholder.
        if (recipe.IsQTESupported)
        {
            QTERecipeID = recipe.ID;
            QTEController.LinkedRecipe = recipe;
            QTEController.OnQTEEnd = onCraftingQTEEnd;
            QTEController.AddToScene();
        }
        else
        {
            CraftController.AddToScene(recipe, placeholder);
        }
    }

    public void CancelQTE(int recipeID)
    {
        if (SpecialSoundsSource.isPlaying)
        {
            SpecialSoundsSource.Stop();
        }
        player.CancelItemCraft(recipeID);
    }

    public void PauseConstruction(ConstructionPlaceholder placeholder)
    {
        if (SpecialSoundsSource.isPlaying)
        {
            SpecialSoundsSource.Stop();
        }
        // Shortcut buttons are matched to the placeholder's recipe by reference. Only visible
        // buttons whose progress bar is showing are cleared.
        for (int i = 0; i < craftShortcutButtons.size; i++)
        {
            UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
            if (shortcutButton.Visible && shortcutButton.ProgressBar.Visible && shortcutButton.CurrentRecipe == placeholder.Recipe)
            {
                shortcutButton.SetData(null, null, 0f);
            }
        }
        placeholder.IsCraftPaused = true;
    }

    private void onCraftingQTEEnd(QTEController.QTEResult result)
    {
        switch (result)
        {
            // Cancelling stops the looping sound and cancels the craft through CancelQTE.
            case QTEController.QTEResult.CANCELLED:
                CancelQTE(QTERecipeID);
                break;
            case QTEController.QTEResult.FAILURE:
                // On failure the craft continues through the normal CraftController, but only
                // while the player still has crafted-item entries under this recipe id. The
                // looping sound is left playing.
                if (player.CraftedItemsMap.ContainsKey(QTERecipeID))
                {
                    RecipeData recipe = recipesManager[QTERecipeID];
                    CraftController.AddToScene(recipe, null);
                }
                break;
            case QTEController.QTEResult.SUCCESS:
                if (SpecialSoundsSource.isPlaying)
                {
                    SpecialSoundsSource.Stop();
                }
                foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in player.CraftedItemsMap)
                {
                    for (int i = 0; i < pair.Value.size; i++)
                    {
                        CraftedItemData craftedItem = pair.Value.buffer[i];
                        if (craftedItem.RecipeID == QTERecipeID)
                        {
                            RecipeData recipe = recipesManager[craftedItem.RecipeID];
                            // Success backdates the start time by the full actual craft time, so
                            // every entry with this recipe reads as finished. For example, with
                            // Time.time 100 and an actual craft time of 30, CraftStartTime becomes
                            // 70.
                            craftedItem.CraftStartTime = Time.time - recipe.GetActualCraftTime(craftedItem.CraftSpeeMultiplier);
                        }
                    }
                }
                break;
        }
        // The id is reset to -1 after every outcome, including ones that match no case.
        QTERecipeID = -1;
    }

    public void OnAllWindowsClosure()
    {
        // The flag is raised only while the toggle buttons are unchecked and lowered right after.
        // Any code reading bForbidWindowsOpening during these assignments sees true.
        bForbidWindowsOpening = true;
        SpecialStoreButton.IsChecked = false;
        InventoryButton.IsChecked = false;
        InventoryButton.IsClickable = true;
        PauseButton.IsChecked = false;
        StoreButton.IsChecked = false;
        bForbidWindowsOpening = false;
    }

    public void ShowDamageMarks(CharacterDamage.DamageDirection damageDirection)
    {
        LeftDamageMark.alpha = 1f;
        RightDamageMark.alpha = 1f;
        // UNKNOWN_SIDE lights both marks. LEFT_SIDE and RIGHT_SIDE each light one.
        LeftDamageMark.Visible = damageDirection == CharacterDamage.DamageDirection.LEFT_SIDE || damageDirection == CharacterDamage.DamageDirection.UNKNOWN_SIDE;
        RightDamageMark.Visible = damageDirection == CharacterDamage.DamageDirection.RIGHT_SIDE || damageDirection == CharacterDamage.DamageDirection.UNKNOWN_SIDE;
        damageMarksInterpolator.Duration = settings.HUDDamageMarksFadeDuration;
        damageMarksInterpolator.Start();
    }

    public void StartFishCatchingMiniGame(FishTypes fishType)
    {
        // The area height is restored to its default because failed attempts in a previous game
        // shrank it.
        FishCatchingArea.height = defaultFishCatchingAreaHeight;
        fishingSliderTime = settings.FishingInitialFishingSliderTime;
        string textureName = string.Empty;
        switch (fishType)
        {
            case FishTypes.SMALL:
            case FishTypes.LARGE:
            case FishTypes.POISONOUS:
                textureName = "fish";
                break;
            case FishTypes.WEED:
                textureName = "weed";
                break;
        }
        UI.LoadDynamicTexture(FishCatchingTexture, "/Items/" + textureName);
        // The area is centred at a random Y within the background. For example, a background of
        // 300 and an area of 100 give maxY 50, so areaY falls in [-50, 50] and the area stays
        // inside the background.
        float maxY = (FishCatchingBackground.height - FishCatchingArea.height) * 0.5f;
        float minY = -maxY;
        float areaY = maxY + (minY - maxY) * UnityEngine.Random.Range(0f, 1f);
        UI.RepositionY(FishCatchingArea, areaY, true);
        UI.RepositionY(FishCatchingTexture, areaY, true);
        fishingSliderStartTime = Time.time;
        bReverseFishingSlider = false;
        fishingFailedAttempts = 0;
        IsFishing = true;
        updateFishingMiniGame();
    }

    public void CancelFishingMiniGame()
    {
        IsFishing = false;
    }

    public FishCatchResults AttemptToCatchFish(FishController fish)
    {
        // The slider and the area are vertical intervals, and a catch needs them to overlap. The
        // heights are widget sizes, which RoundToInt below shows are whole numbers.
        float areaTop = FishCatchingArea.cachedTransform.localPosition.y + FishCatchingArea.height / 2;
        float areaBottom = areaTop - FishCatchingArea.height;
        float sliderY = FishCatchingSlider.cachedTransform.localPosition.y;
        bool bCaught = sliderY - FishCatchingSlider.height / 2 <= areaTop && sliderY + FishCatchingSlider.height / 2 >= areaBottom;
        if (bCaught)
        {
            IsFishing = false;
            return FishCatchResults.CAUGHT_FISH;
        }
        fishingFailedAttempts++;
        // The third miss ends the game with FISHING_FAILED.
        if (fishingFailedAttempts >= 3)
        {
            IsFishing = false;
            return FishCatchResults.FISHING_FAILED;
        }
        // Each miss shrinks the area by 30% and rounds: 100 becomes 70, then 49. The slider period
        // is cut by the settings multiplier, and the slider restarts from its start time without
        // reversing.
        FishCatchingArea.height = Mathf.RoundToInt(FishCatchingArea.height - FishCatchingArea.height * 0.3f);
        fishingSliderTime -= fishingSliderTime * settings.FishingSpeedReductionMultiplier;
        fishingSliderStartTime = Time.time;
        bReverseFishingSlider = false;
        updateFishingMiniGame();
        return FishCatchResults.FAILED_ATTEMPT;
    }

    public UIBeltButton GetSlotButton(int index)
    {
        // An index out of range returns null rather than throwing.
        return index >= 0 && index < slotButtons.size ? slotButtons.buffer[index] : null;
    }

    public UIBeltButton GetFirstFilledSlotButton()
    {
        for (int i = 0; i < slotButtons.size; i++)
        {
            UIBeltButton slotButton = slotButtons.buffer[i];
            // Hidden slots and empty slots are skipped. The first visible filled slot in buffer
            // order wins.
            if (slotButton.Visible && slotButton.CurrentItem != null)
            {
                return slotButton;
            }
        }
        return null;
    }

    public UICustomButton GetSpecificSlotButton(int itemID)
    {
        for (int i = 0; i < slotButtons.size; i++)
        {
            UIBeltButton slotButton = slotButtons.buffer[i];
            if (slotButton.Visible && slotButton.CurrentItem != null && slotButton.CurrentItem.ID == itemID)
            {
                return slotButton;
            }
        }
        return null;
    }

    public UICustomButton GetFirstVisbileShortcutButton()
    {
        for (int i = 0; i < craftShortcutButtons.size; i++)
        {
            UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
            if (shortcutButton.Visible)
            {
                return shortcutButton;
            }
        }
        return null;
    }

    public UICustomButton GetFirstVisbileCampfireFuelButton()
    {
        for (int i = 0; i < campfireFuelButtons.size; i++)
        {
            UICustomButton fuelButton = campfireFuelButtons.buffer[i];
            if (fuelButton.Visible)
            {
                return fuelButton;
            }
        }
        return null;
    }

    public void PlayInventoryButtonAnimation()
    {
        if (InventoryButton.Visible && !inventoryButtonInterpolator.IsActive)
        {
            inventoryButtonInterpolator.Start();
        }
    }

    public void RegisterItemMessage(Item item)
    {
        // Items are appended with no duplicate check, unlike blueprints, quests and descriptors,
        // which are compared by reference first.
        nightObjectMessagesQueue.Add(new NightMessageObject(item));
        updateNightMessage();
    }

    public void RegisterBlueprintMessage(BlueprintData blueprint)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            if (nightObjectMessagesQueue[i].blueprint == blueprint)
            {
                return;
            }
        }
        nightObjectMessagesQueue.Add(new NightMessageObject(blueprint));
        updateNightMessage();
    }

    public void RegisterGeneratedQuestMessage(QuestTaskData questTask)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            if (nightObjectMessagesQueue[i].quest == questTask)
            {
                return;
            }
        }
        nightObjectMessagesQueue.Add(new NightMessageObject(questTask));
        updateNightMessage();
    }

    public void RemoveGeneratedQuestMessage(QuestTaskData questTask)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            NightMessageObject message = nightObjectMessagesQueue[i];
            if (message.quest != null && message.quest == questTask)
            {
                // The message is removed only when it sits at the head. A match further down the
                // queue is left in place and the loop stops.
                if (i == 0)
                {
                    unreadBookNotificationEndTime = 0f;
                    nightObjectMessagesQueue.RemoveAt(0);
                }
                break;
            }
        }
    }

    public void RegisterSecondaryQuestMessage(QuestTaskDescriptor descriptor)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            if (nightObjectMessagesQueue[i].secondaryQuestDescriptor == descriptor)
            {
                return;
            }
        }
        nightObjectMessagesQueue.Add(new NightMessageObject(descriptor));
        updateNightMessage();
    }

    public void RemoveSecondaryQuestMessage(QuestTaskDescriptor descriptor)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            NightMessageObject message = nightObjectMessagesQueue[i];
            if (message.secondaryQuestDescriptor != null && message.secondaryQuestDescriptor == descriptor)
            {
                // As with generated quests, only a matching head entry is removed and the unread
                // timer cleared.
                if (i == 0)
                {
                    unreadBookNotificationEndTime = 0f;
                    nightObjectMessagesQueue.RemoveAt(0);
                }
                break;
            }
        }
    }

    public void OnBookOrArtifactMovedToWarehouse(Item item)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            NightMessageObject message = nightObjectMessagesQueue[i];
            if (message.item != null && message.item == item)
            {
                // Only the unread timer is cleared. The item's entry stays in the queue.
                if (i == 0)
                {
                    unreadBookNotificationEndTime = 0f;
                }
                break;
            }
        }
    }

    public void RegisterTarget(IUITarget target, float vanishingTime, bool bForceUpdate = false)
    {
        // CurrentTarget is cleared on every call, whatever the branch.
        CurrentTarget = null;
        UITargetData targetData = null;
        for (int i = 0; i < targetsList.size; i++)
        {
            UITargetData existing = targetsList.buffer[i];
            if (existing.Target == target)
            {
                // A vanishing time of 0 removes the target and refreshes. A positive time with
                // bForceUpdate removes the old entry, and the block below appends fresh data at
                // the end of the list. Otherwise the existing entry keeps its place and only its
                // VanishingTime changes.
                if (vanishingTime == 0f || bForceUpdate)
                {
                    targetsList.RemoveAt(i);
                    if (vanishingTime == 0f)
                    {
                        updateTargets();
                        return;
                    }
                    break;
                }
                targetData = existing;
                break;
            }
        }
        // A non-positive time for an unknown target does nothing. A negative time for a known
        // target changes nothing, because the target is neither removed nor updated.
        if (vanishingTime > 0f)
        {
            if (targetData == null)
            {
                targetData = new UITargetData();
                targetData.Target = target;
                targetsList.Add(targetData);
            }
            targetData.VanishingTime = vanishingTime;
            updateTargets();
        }
    }

    public void AnimateCrosshair(float fStretch, float delay = 0f)
    {
        // Only one delayed animation is kept, so a later delayed call overwrites the earlier one.
        // If an animation is running, its remaining time is added, so the delayed one starts after
        // it ends.
        if (delay > 0f)
        {
            delayedCrosshairAnimationTime = Time.time + delay;
            delayedCrosshairAnimationStretchMode = fStretch;
            if (crosshairInterpolator.IsActive)
            {
                delayedCrosshairAnimationTime += crosshairInterpolator.Duration - crosshairInterpolator.TimePassed;
            }
            return;
        }
        // An immediate call cancels any pending delayed animation.
        if (delayedCrosshairAnimationTime > 0f)
        {
            delayedCrosshairAnimationTime = 0f;
        }
        // Growing past the current scale uses the stretching duration, and shrinking uses the
        // shrinking duration.
        float duration = fStretch > crosshairScaleFactor ? settings.HUDCrosshairStretchingDuration : settings.HUDCrosshairShrinkingDuration;
        if (crosshairInterpolator.IsActive)
        {
            crosshairInterpolator.StartValue = crosshairInterpolator.GetValue(0f);
            // The new start is taken from the running animation's current value. If the new target
            // goes the same way or is almost the same, the time already elapsed is subtracted. For
            // a reversal, the duration is scaled by the fraction elapsed: a 0.3 s duration with
            // 0.1 s of a 0.3 s run elapsed becomes 0.1 s.
            if (fCrosshairStretchAnimation * fStretch > 0.0001f || Mathf.Abs(fCrosshairStretchAnimation - fStretch) < 0.01f)
            {
                duration -= crosshairInterpolator.TimePassed;
            }
            else
            {
                duration *= crosshairInterpolator.TimePassed / crosshairInterpolator.Duration;
            }
            crosshairInterpolator.Stop();
        }
        else
        {
            crosshairInterpolator.StartValue = crosshairScaleFactor;
        }
        crosshairInterpolator.TargetValue = fStretch;
        crosshairInterpolator.Duration = duration;
        // If the target equals the start, nothing starts and fCrosshairStretchAnimation keeps its
        // old value, even if a running animation was just stopped.
        if (crosshairInterpolator.TargetValue == crosshairInterpolator.StartValue)
        {
            return;
        }
        crosshairInterpolator.Start();
        fCrosshairStretchAnimation = fStretch;
    }

    public void ChangeCrosshairPosition(Vector2 pos, float baseDuration = 2f)
    {
        initialCrosshairPosition = new Vector2(Crosshair.cachedTransform.localPosition.x, Crosshair.cachedTransform.localPosition.y);
        targetCrosshairPosition.x = Mathf.Floor(pos.x);
        targetCrosshairPosition.y = Mathf.Floor(pos.y);
        float distance = (targetCrosshairPosition - initialCrosshairPosition).magnitude;
        // The duration grows with distance. With maxCrosshairDistance 200, a 100-unit move and
        // baseDuration 2, the move takes 1 s. The target is floored to whole units.
        float duration = distance * baseDuration / maxCrosshairDistance;
        crosshairPositionInterpolator.Stop();
        // A baseDuration of 0 moves the crosshair at once. Otherwise the interpolator runs from 0
        // to 1 over the computed duration, and the initial and target positions are stored for it.
        if (baseDuration == 0f)
        {
            UI.RepositionXY(Crosshair, pos.x, pos.y, true);
        }
        else
        {
            crosshairPositionInterpolator.StartValue = 0f;
            crosshairPositionInterpolator.TargetValue = 1f;
            crosshairPositionInterpolator.Duration = duration;
            crosshairPositionInterpolator.Start();
        }
    }

    public void SetAttackButtonCooldown(float cooldownTime)
    {
        // The button stays disabled and its cooldown sprite starts full. fireButtonCooldownEndTime
        // is when the cooldown is due to end.
        FireButton.IsDisabled = true;
        fireButtonCooldownTime = cooldownTime;
        fireButtonCooldownEndTime = Time.time + cooldownTime;
        UISprite cooldownSprite = FireButton.GetSprite(1);
        cooldownSprite.fillAmount = 1f;
    }

    public void OnClickerSound(Transform mob, float period)
    {
        UIDebuffButton debuffButton = null;
        // A visible button already bound to this mob is preferred. Failing that, the first hidden
        // button is used. If every button is visible for other mobs, nothing is shown.
        for (int i = 0; i < debuffButtonsList.size; i++)
        {
            UIDebuffButton candidate = debuffButtonsList.buffer[i];
            if (candidate.Visible && candidate.MobController == mob)
            {
                debuffButton = candidate;
                break;
            }
            if (!candidate.Visible && debuffButton == null)
            {
                debuffButton = candidate;
            }
        }
        if (debuffButton != null)
        {
            debuffButton.MobController = mob;
            debuffButton.Count = 1;
            debuffButton.ClickerSoundPeriod = period;
            debuffButton.ClickerSoundStartTime = Time.time;
            debuffButton.Alpha = 1f;
            debuffButton.Visible = true;
            DebuffsGroup.Reposition(true);
            // The button is added to clickerNotificationsList on every call, even when it was
            // already showing for this mob.
            clickerNotificationsList.Add(debuffButton);
        }
    }

    public void WeaponIsOutOfAmmo()
    {
        WeaponItem currentWeapon = WeaponButtons[0].CurrentWeapon;
        WeaponItem nextWeapon = null;
        // Primary slots are scanned in order, skipping the current weapon's slot and empty slots.
        // The first weapon whose behaviour has ammo above 0 is chosen.
        for (int i = 0; i < PrimaryWeaponSlots.Length; i++)
        {
            int slotID = PrimaryWeaponSlots[i];
            if (currentWeapon != null && currentWeapon.SlotID == slotID)
            {
                continue;
            }
            WeaponItem weapon = (WeaponItem)player.InventorySlots.GetItemForSlot(slotID);
            if (weapon == null)
            {
                continue;
            }
            WeaponBehavior weaponBehavior = FPSPlayer.Instance.FindWeapon(weapon);
            Item ammo = weaponBehavior != null ? weaponBehavior.Ammo : null;
            if (ammo != null && ammo.Amount > 0)
            {
                nextWeapon = weapon;
                break;
            }
        }
        if (nextWeapon == null)
        {
            // If no primary weapon has ammo, the item in slot 5 is equipped, even if that is null.
            nextWeapon = (WeaponItem)player.InventorySlots.GetItemForSlot(5);
        }
        player.InventorySlots.SetWeapon(nextWeapon);
    }

    public void OnPlasmaAmountChange(int plasmaAmount)
    {
        PlasmaAmountLabel.text = locale.Get("UI/Plasma", null) + " " + plasmaAmount;
        PlasmaAmountLabel.Visible = true;
        plasmaAmountLabelVanishingTime = Time.time + settings.PlasmaDisplayDuration;
    }

    public void ClearPainEffects()
    {
        // If an OnFaded callback runs during this loop, it returns the pain to painCache but
        // leaves painSet alone, so the set is never changed while it is enumerated. The whole set
        // is cleared afterwards.
        bAllowPainSetRemoval = false;
        foreach (UIPain pain in painSet)
        {
            pain.Remove();
        }
        painSet.Clear();
        bAllowPainSetRemoval = true;
    }

    public void StartPainEffect(Color color, float fadeTime, string maskTextureName = "DefaultMask")
    {
        UIPain pain = null;
        if (painCache.size > 0)
        {
            pain = painCache.Pop();
        }
        else
        {
            pain = UI.AddUIObject<UIPain>(PainPanel.cachedGameObject, PainPrefab);
            // The fade-out callback is attached once, when the overlay is created, so pooled
            // overlays keep it on reuse.
            pain.OnFaded = (UIPain painInstance) =>
            {
                if (bAllowPainSetRemoval)
                {
                    painSet.Remove(painInstance);
                }
                painCache.Add(painInstance);
            };
        }
        pain.FadeIn(color, fadeTime, maskTextureName);
        painSet.Add(pain);
    }

    public bool IsFlashBackPlaying()
    {
        // A start time of -1 marks that no flashback is playing.
        return flashbackStartTime != -1f;
    }

    public bool IsNonDefaultFlashBackPlaying()
    {
        return flashbackStartTime != -1f && currentFlashbackType != FlashbackTypes.DEFAULT;
    }

    public void ShowFlashBack(string name, FlashbackTypes flashbackType, Action onFlashbackFinished = null)
    {
        UITexturesManager.Load(FlashbackTexture, "Flashbacks/" + name, null);
        // Nothing starts unless the texture is visible after loading.
        if (FlashbackTexture.Visible)
        {
            // Non-default flashbacks are timed with realtimeSinceStartup, which ignores
            // Time.timeScale. Default flashbacks use scaled Time.time.
            flashbackStartTime = flashbackType != FlashbackTypes.DEFAULT ? Time.realtimeSinceStartup : Time.time;
            currentFlashbackType = flashbackType;
            this.onFlashbackFinished = onFlashbackFinished;
            currentFlashbackCurve = currentFlashbackType != FlashbackTypes.DEFAULT ? UIAnimationCurves.Instance.ResurrectionCurve : UIAnimationCurves.Instance.FlashbacksCurve;
            if (currentFlashbackType != FlashbackTypes.DEFAULT)
            {
                // TUTORIAL shows no message and moves the skip hint to Y 28. Other non-default
                // types show the observer-mode text at the default position.
                FlashbackMessageLabel.text = currentFlashbackType == FlashbackTypes.TUTORIAL ? string.Empty : locale.Get("Message/ObserverMode", null);
                FlashbackMessageSkipLabel.text = locale.Get("UI/PressAnyKey", null);
                UI.RepositionY(FlashbackMessageSkipLabel, currentFlashbackType == FlashbackTypes.TUTORIAL ? 28f : defaultFlashbackMessageSkipLabelYPos, true);
                FlashbacksMessagePanel.alpha = 1f;
            }
            updateFlashback();
        }
    }

    public void StopFlashback()
    {
        // The flag is set before updateFlashback, so that call sees the stop request straight
        // away.
        bStopFlashback = true;
        updateFlashback();
    }
}
