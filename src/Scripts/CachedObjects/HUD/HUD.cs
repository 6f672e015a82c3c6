/*
 * Drives the in-game HUD: the flashback overlay, a blinking blackout overlay, the consumable belt,
 * the status labels, the weight readout, gamepad shortcuts and feature unlocks. Flashbacks run off
 * shared state: flashbackStartTime is -1 while idle, and updateFlashback advances and finishes the
 * current one on each call. The blackout runs as a coroutine gated by the bBlackout flag, so
 * StartBlackout and StopBlackout talk to DoBlackout only through that flag and blackoutRoutine.
 * Belt button i always maps to inventory slot 20 + i, and UpdateBelt ends by calling
 * updateBeltCooldowns so the cooldown overlays match the items just assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {
    #region Flashbacks
    /// <summary>
    /// Elapsed time uses Time.time for DEFAULT flashbacks and realtimeSinceStartup for other types,
    /// so non-default flashbacks keep advancing while timeScale is 0. The end is the time of the
    /// curve's last key; an empty curve gives 0, so the flashback finishes as soon as any time has
    /// passed.
    /// </summary>
    private void updateFlashback() {
        if(flashbackStartTime != -1) {
            float currentTime = currentFlashbackType == FlashbackTypes.DEFAULT ? Time.time : Time.realtimeSinceStartup;
            float elapsedTime = currentTime - flashbackStartTime;

            float maxTime = currentFlashbackCurve.length > 0 ? currentFlashbackCurve[currentFlashbackCurve.length -1].time : 0.0f;
            if(elapsedTime > maxTime || bStopFlashback) {
                // The type and skip flag are captured before the fields are reset below, because
                // the sound choice, the player notification and the skipped argument depend on
                // them.
                bool       bIsNonDefaultType = currentFlashbackType != FlashbackTypes.DEFAULT;
                bool       bSkipped = bStopFlashback;
                FlashbackTypes finishedFlashbackType = currentFlashbackType;

                flashbackStartTime = -1;
                FlashbacksPanel.alpha = 0;
                FlashbacksMessagePanel.alpha = 0;
                currentFlashbackType  = FlashbackTypes.DEFAULT;
                bStopFlashback = false;

                UITexturesManager.Unload(FlashbackTexture);

                AudioClip soundToPlay = null;
                // Only DEFAULT and RESURRECTION play a sound; any other type finishes silently.
                switch(finishedFlashbackType) {
                case FlashbackTypes.DEFAULT:
                    soundToPlay = UISounds.Instance.PlayerPanicSound;
                break;
                case FlashbackTypes.RESURRECTION:
                    soundToPlay = UISounds.Instance.PlayerResurrectionSound;
                break;
                }
                if(soundToPlay != null) {
                    NGUITools.PlaySound(soundToPlay);
                }

                // Every finished flashback, skipped or not, applies a morale-change debuff built
                // with -2 and a duration of 4.99.
                Debuffs.DotMoraleChange moraleDotDebuff = new Debuffs.DotMoraleChange(-2, 0, null);
                moraleDotDebuff.Duration = 4.99f;
                player.PlayerData.myDebuffsController.ApplyDebuff(moraleDotDebuff);

                if(bIsNonDefaultType) {
                    FPSPlayer.Instance.OnFinishedNonDefaultFlashback(bSkipped);
                }

                // The callback is copied and cleared before it runs, so it fires at most once and
                // can register a new callback, for example by chaining another flashback, without
                // that one being wiped.
                if(onFlashbackFinished != null) {
                    System.Action action = onFlashbackFinished;
                    onFlashbackFinished = null;
                    action();
                }
            } else {
                // While running, the panel alpha is the curve sampled at the elapsed time.
                FlashbacksPanel.alpha = currentFlashbackCurve.Evaluate(elapsedTime);
            }
        }
    }
    #endregion

    #region Blackout
    /// <summary>
    /// Start blackout effect
    /// </summary>
    /// <param name="maxAlpha">Maximum value of the alpha during the effect</param>
    /// <param name="fadeLength">Alpha fading length</param>
    /// <param name="delayBetweenBlinks">Alpha delay between blinks during the effect</param>
    /// <param name="blackoutType">Blackout type, which defines the texture color and mask</param>
    public void StartBlackout(float maxAlpha, float fadeLength, float delayBetweenBlinks, BlackoutTypes blackoutType) {
        // VIRUS gives a green tint with the "DefaultMask" texture; every other type gives black
        // with no mask.
        Color backoutColor = blackoutType == BlackoutTypes.VIRUS ? Color.green : Color.black;
        string blackoutTextureName = blackoutType == BlackoutTypes.VIRUS ? "DefaultMask" : null;

        StartBlackout(maxAlpha, fadeLength, delayBetweenBlinks, backoutColor, blackoutTextureName);
    }

    /// <summary>
    /// An empty or null mask name unloads any texture left from a previous blackout. StartCoroutine
    /// cannot run on an inactive GameObject, so when the HUD is inactive the routine is queued in
    /// nonStartedCoroutines instead.
    /// </summary>
    public void StartBlackout(float maxAlpha, float fadeLength, float delayBetweenBlinks, Color color, string maskTextureName = null) {
        bBlackout = true;
        BlackoutTexture.color = color;

        if(maskTextureName != null && maskTextureName.Length > 0) {
            UI.LoadDynamicTexture(BlackoutTexture, "/HUD/" + maskTextureName);       
        } else {
            UITexturesManager.Unload(BlackoutTexture);
        }
        blackoutRoutine = DoBlackout(maxAlpha, fadeLength, delayBetweenBlinks);
        if(CachedGameObject.activeInHierarchy) {
            StartCoroutine(blackoutRoutine);
        } else {
            nonStartedCoroutines.Enqueue(blackoutRoutine);
        }
    }

    /// <summary>
    /// Clearing bBlackout is enough for DoBlackout to leave its loops at the next check. Without
    /// bForce the coroutine may still be inside its WaitForSeconds, after which it exits and zeroes
    /// the alpha. With bForce it is stopped at once and the interpolator is halted too.
    /// </summary>
    public void StopBlackout(bool bForce = false) {
        bBlackout = false;
        BlackoutPanel.alpha = 0;
        if(bForce && blackoutRoutine != null) {
            StopCoroutine(blackoutRoutine);
            blackoutRoutine = null;
            blackoutFadeInterpolator.Stop();
        }
    }

    /// <summary>
    /// Each blink fades in to maxAlpha, holds for delayBetweenBlinks, then fades out, and repeats
    /// while bBlackout is set. Every duration is scaled by the player's BlackoutSpeedFactor.
    /// Duration is reassigned each frame, so a change to the factor takes effect mid-fade. Example:
    /// maxAlpha 0.8 and GetValue 0.25 give alpha 0.2 while fading in and 0.6 while fading out.
    /// </summary>
    private IEnumerator DoBlackout(float maxAlpha, float fadeLength, float delayBetweenBlinks) {
        BlackoutPanel.alpha = 0.0f;

        PlayerData pd = player.PlayerData;
        while(bBlackout) {
            blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
            blackoutFadeInterpolator.Start();
            while(bBlackout && blackoutFadeInterpolator.IsActive) {
                BlackoutPanel.alpha = maxAlpha * blackoutFadeInterpolator.GetValue();
                blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
                yield return 0;
            }

            yield return new WaitForSeconds(delayBetweenBlinks * pd.BlackoutSpeedFactor);

            blackoutFadeInterpolator.Start();
            while(bBlackout && blackoutFadeInterpolator.IsActive) {
                float factor = 1 - blackoutFadeInterpolator.GetValue();
                BlackoutPanel.alpha = maxAlpha * factor;
                blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
                yield return 0;
            }
            // The alpha is reset at the end of every blink, including when the blackout is stopped
            // mid-fade.
            BlackoutPanel.alpha = 0.0f;
        }
    }
    #endregion

    #region Determining Player Death
    /// <summary>
    /// Stores an absolute game time instead of acting now; for example, delay 2 at Time.time 10
    /// stores 12.
    /// </summary>
    public void KillPlayer(float delay) {
        playerDeathTime = Time.time + delay;
    }
    #endregion

    #region On Item Expiration
    /// <summary>
    /// Looks for the belt slot holding this exact item and swaps in the first other inventory item
    /// with the same ID. If no such item exists, the slot is left as is. Only the first matching
    /// slot is handled.
    /// </summary>
    public void OnBeforeItemExpiration(Item item) {
        for(int i = 0; i < slotButtons.size; ++i) {
            int      slotIndex   = 20 + i;
            Item bufferedItem = player.InventorySlots.GetItemForSlot(slotIndex);
            if(bufferedItem == item) {
                List<Item> sameItems = player.Inventory.GetItemsByID(bufferedItem.ID);
                Item sameItemToPutIn = null;
                if(sameItems != null && sameItems.Count > 0) {
                    for(int j = 0; j < sameItems.Count; ++j) {
                        Item sameItem = sameItems[j];
                        if(sameItem == item)
                            continue;
                        sameItemToPutIn = sameItem;
                        break;
                    }
                }
                if(sameItemToPutIn != null) {
                    player.InventorySlots.RemoveItem(bufferedItem);
                    player.InventorySlots.InsertItem(sameItemToPutIn, slotIndex, true);
                }
                break;
            }
        }
    }
    #endregion

    #region On Window Visibility Change
    /// <summary>
    /// Rewrites the button captions from the current hotkey settings, then rebuilds the belt so its
    /// per-slot hotkey overlays also pick up the new keys.
    /// </summary>
    public void RefreshHotKeys() {
        InventoryButton.Text = UI.LocalizeHotKey(globalPlayerData.HotKeySettings.OpenInventoryWindow.Code);
        StoreButton.Text     = UI.LocalizeHotKey(globalPlayerData.HotKeySettings.OpenCraftWindow.Code);
        if(interactionButton != null) {
            interactionButton.Button.Text = UI.LocalizeHotKey(globalPlayerData.HotKeySettings.Interact.Code);
        }
        NightMessageInteractionTipLabel.text = string.Format(Locale.Instance.Get("UI/KeyboardInteractionTip", null), UI.LocalizeHotKey(globalPlayerData.HotKeySettings.InteractWithNightMessage.Code));
        UpdateBelt();
    }

    /// <summary>
    /// For an expiring slot item, the button shows the same-ID item that expires soonest, skipping
    /// items whose ExpirationTime is -1. For example, if the slot item expires at 50 and another
    /// copy at 30, the copy at 30 is shown.
    /// </summary>
    public void UpdateBelt(bool bForceVisibility = false) {
        for(int i = 0; i < slotButtons.size; ++i) {
            UIBeltButton beltBtn = slotButtons.buffer[i];
            Item slotItem = player.InventorySlots.GetItemForSlot(20 + i);
            if(slotItem != null && slotItem.Expires) {

                List<Item> sameItems = player.Inventory.GetItemsByID(slotItem.ID);
                if(sameItems != null) {
                    for(int j = 0; j < sameItems.Count; ++j) {
                        Item  sameItem = sameItems[j];
                        if(sameItem.ExpirationTime != -1f && sameItem.ExpirationTime < slotItem.ExpirationTime) {
                            slotItem = sameItem;
                        }
                    }
                }
            }
            // A button is visible when forced; otherwise it must be outside construction mode and
            // either outside tutorial story mode or have the inventory available.
            beltBtn.Visible     = bForceVisibility || (!player.PlayerData.IsConstructionMode && ((!globalPlayerData.IsTutorialStoryMode()) || player.PlayerData.IsInventoryAvailable));
            beltBtn.IsClickable = slotItem != null;
            if(beltBtn.Visible) {
                bool isItemBroken = slotItem != null && slotItem.IsBroken;
                beltBtn.Phase       = slotItem != null ? (int)UIBeltButton.Phases.Item : (int)UIBeltButton.Phases.Slot;
                beltBtn.DynamicIcon = slotItem != null ? slotItem.IconName : null;
                beltBtn.CurrentItem = slotItem;

                UITexture iconTex = beltBtn.GetTexture((int)UIBeltButton.Phases.Item);
                Color  itemColor = isItemBroken ? uiColors.BrokenItemColor : Color.white;
                itemColor.a = 0.7f;
                iconTex.color = itemColor;
                // The count is the total amount of that ID in the inventory, not just the stack in
                // the slot.
                beltBtn.Text        = slotItem != null ? "x" + player.Inventory.GetTotalAmount(slotItem.ID, true) : string.Empty;
                beltBtn.ProgressBar.Visible = slotItem != null && slotItem.Expires;
                beltBtn.OverlayText = slotItem != null ? UI.LocalizeHotKey(FPSPlayer.Instance.GetSlotInteractionHotKey(i)) : string.Empty;
                
                if(beltBtn.ProgressBar.Visible) {
                    // Broken items use the Level2 bar phase and intact ones Level1. The bar shows
                    // CurrentDurabilityFactor.
                    beltBtn.ProgressBar.Bar.Phase = isItemBroken ? (int)UIProgressBar.Bar.BarPhases.Level2 : (int)UIProgressBar.Bar.BarPhases.Level1;
                    beltBtn.ProgressBar.SetProgress(slotItem.CurrentDurabilityFactor);
                }
            }
        }
        updateBeltCooldowns();
    }

    /// <summary>
    /// Cooldowns are refreshed first so the end times read below are current. Only remedy items can
    /// be disabled; other items and empty slots are always re-enabled.
    /// </summary>
    private void updateBeltCooldowns() {
        player.PlayerData.UpdateCooldowns();

        for(int i = 0; i < slotButtons.size; ++i) {
            UIBeltButton beltBtn = slotButtons.buffer[i];
            if(beltBtn.Visible) {
                if(beltBtn.CurrentItem != null) {
                    RemedyItem currentRemedyItem = beltBtn.CurrentItem.Type == Item.Types.REMEDY ? (RemedyItem)beltBtn.CurrentItem : null;

                    UITexture iconTex = beltBtn.GetTexture((int)UIBeltButton.Phases.Item);
                    Color  itemColor = currentRemedyItem != null && currentRemedyItem.IsBroken ? uiColors.BrokenItemColor : Color.white;
                    itemColor.a = 0.7f;
                    iconTex.color = itemColor;
                    
                    if(currentRemedyItem != null) {
                        float cooldownEndTime = player.PlayerData.GetItemCooldownEndTime(currentRemedyItem.ID);
                        // A negative end time means no active cooldown. The fill is the fraction
                        // remaining: end 15, now 12 and CooldownTime 6 give 0.5.
                        beltBtn.IsDisabled = cooldownEndTime >= 0;
                        if(beltBtn.IsDisabled) {
                            UISprite cooldownSprite = beltBtn.GetSprite((int)UIBeltButton.SpritePhases.Cooldown);
                            cooldownSprite.fillAmount = (cooldownEndTime - Time.time) / currentRemedyItem.CooldownTime;
                        }
                    } else {
                        beltBtn.IsDisabled = false;
                    }
                } else {
                    beltBtn.IsDisabled = false;
                }
            }
        }
    }
    #endregion

    #region Update HUD Status
    /// <summary>
    /// Invulnerability shows ∞ instead of a number. The critical threshold is checked before the
    /// low one, so a value under both gets the critical color. In god mode the color is always
    /// normal.
    /// </summary>
    public void UpdateHealth() {
        hitPoints = Mathf.RoundToInt(FPSPlayer.Instance.hitPoints);
        PlayerHealthLabel.text = FPSPlayer.Instance.IsInvulnerable ? '∞'.ToString() : hitPoints.ToString();
        Color playerHealthLabelColor = PlayerHealthLabel.color;
        if(!FPSPlayer.GodMode && hitPoints <= settings.HUDCriticalPlayerHealthValue) {
            playerHealthLabelColor = uiColors.CrititcalPlayerHealthColor;
        } else if(!FPSPlayer.GodMode && hitPoints <= settings.HUDLowPlayerHealthValue) {
            playerHealthLabelColor = uiColors.LowPlayerHealthColor;
        } else {
            playerHealthLabelColor = uiColors.NormalPlayerHealthColor;
        }
        playerHealthLabelColor.a = 0.5f;
        PlayerHealthLabel.color = playerHealthLabelColor;
    }

    /// <summary>
    /// With ascending RadiationChangePlaces, the loop finds the band containing the clamped
    /// radiation, and the label shows how much of that band is left. Example: places 10 and 30 with
    /// max 50 and radiation 20 give the band 10 to 30, percent 0.5 and label 50. Radiation 5 falls
    /// below the first place and uses 0 to 10. An empty list gives 0 for both bounds, so the label
    /// shows 100.
    /// </summary>
    public void UpdateVirusPercent() {
        Debuffs.RadiationController rc = Debuffs.RadiationController.Contoroller;
        float radiation = rc.CurrentRadiation;
        if(radiation > rc.MaxRadiation) {
            radiation = rc.MaxRadiation;
        }

        float minMin = 0;
        float minMax = 0;

        for(int i = 0; i < rc.RadiationChangePlaces.Count; ++i) {
            float place = rc.RadiationChangePlaces[i];
            if(radiation > place) {
                minMin = place;
                minMax = i + 1 < rc.RadiationChangePlaces.Count ? rc.RadiationChangePlaces[i + 1] : rc.MaxRadiation;
            } else
            if(i == 0 && radiation < place) {
                minMin = 0;
                minMax = place;
                break;
            }
        }

        float percent = (minMin == 0 && minMax == 0) ? 0 : (radiation - minMin) / (minMax - minMin);

        PlayerVirusLabel.text = Mathf.RoundToInt(100.0f - (percent * 100.0f)).ToString();
    }

    public void UpdateVirusGrade(int grade) {
        VirusGradeIcon.Phase = grade;
    }

    /// <summary>
    /// Critical is checked before low; above both thresholds the label stays white. The label alpha
    /// is always 0.5.
    /// </summary>
    public void UpdateMorale(int percent) {
        PlayerMoraleLabel.text  = percent.ToString();
        PlayerMoraleLabel.Alias = null;
        Color playerMoraleLabelColor = Color.white;
        if(percent <= settings.HUDCriticalPlayerMoraleValue) {
            playerMoraleLabelColor = uiColors.CriticalPlayerMoraleColor;
        } else if(percent <= settings.HUDLowPlayerMoraleValue) {
            playerMoraleLabelColor = uiColors.LowPlayerMoraleColor;
        }
        playerMoraleLabelColor.a = 0.5f;
        PlayerMoraleLabel.color = playerMoraleLabelColor;
    }

    /// <summary>
    /// Same threshold coloring as morale, using the satiation settings and colors.
    /// </summary>
    public void UpdateSatiation(int percent) {
        PlayerSatiationLabel.text  = percent.ToString();
        PlayerSatiationLabel.Alias = null;
        Color playerSatiationLabelColor = Color.white;
        if(percent <= settings.HUDCriticalPlayerSatiationValue) {
            playerSatiationLabelColor = uiColors.CriticalPlayerSatiationColor;
        } else if(percent <= settings.HUDLowPlayerSatiationValue) {
            playerSatiationLabelColor = uiColors.LowPlayerSatiationColor;
        }
        playerSatiationLabelColor.a = 0.5f;
        PlayerSatiationLabel.color = playerSatiationLabelColor;
    }

    public void UpdateStamina(int percent) {
        // The raw percent is kept in staminaPercent as well as shown.
        staminaPercent          = percent;
        PlayerStaminaLabel.text = percent.ToString();
    }

    #region Animate Icon Status
    /// <summary>
    /// Starts only when the animation is idle, so repeated calls never restart it midway.
    /// </summary>
    public void PlayCriticalHealthChangeAnimation() {
        if(!healthIconSizeInterpolator.IsActive) {
            healthIconSizeInterpolator.Start();
        }
    }

    public void PlayCriticalMoraleChangeAnimation() {
        if(!moraleIconSizeInterpolator.IsActive) {
            moraleIconSizeInterpolator.Start();
        }
    }

    public void PlayCriticalSatiationChangeAnimation() {
        if(!satiationIconSizeInterpolator.IsActive) {
            satiationIconSizeInterpolator.Start();
        }
    }

    public void PlayCriticalVirusChangeAnimation() {
        if(!virusIconSizeInterpolator.IsActive) {
            virusIconSizeInterpolator.Start();
        }
    }
    #endregion
    #endregion

    #region Update HUD Inventory
    /// <summary>
    /// CurrentWeight is divided by 1000 and shown with one decimal against StrengthValue; 12340
    /// with strength 20 reads "12.3 / 20".
    /// </summary>
    public void UpdateWeight(bool isRed) {
        InventoryWeightLabel.text = (player.Inventory.CurrentWeight / 1000f).ToString("0.0") + " / " + player.PlayerData.StrengthValue.ToString("0");

        Color textureColor = isRed ? Color.red : Color.white;
        textureColor.a = 0.5f;
        InventoryButton.GetTexture((int)UICheckButton.Phases.Normal).color = textureColor;
    }
    #endregion

    #region Non-Touch Screen Devices Support
    /// <summary>
    /// Uses only the first visible shortcut whose progress bar is hidden, and plays the sound only
    /// when it is assigned.
    /// </summary>
    public void UseCurrentShortcut() {
        for(int i = 0; i < craftShortcutButtons.size; ++i) {
            UICraftShortcutButton btn = craftShortcutButtons[i];
            if(btn.Visible && !btn.ProgressBar.Visible) {
                onCraftShortcutButtonClick(btn);
                if(UISounds.Instance.UsedCraftShorcutSound != null) {
                    NGUITools.PlaySound(UISounds.Instance.UsedCraftShorcutSound);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Returns true only when the slot was triggered; out-of-range indices and hidden, disabled or
    /// empty slots return false.
    /// </summary>
    public bool UseBeltSlot(int index) {
        if(index < 0 || index >= slotButtons.size) {
            return false;
        }

        UIBeltButton btn = slotButtons.buffer[index];
        if(btn.Visible && !btn.IsDisabled && btn.CurrentItem != null) {
            onSlotButtonClick(btn);
            if(UISounds.Instance.UsedConsumableSound != null) {
                NGUITools.PlaySound(UISounds.Instance.UsedConsumableSound);
            }
            return true;
        }
        return false;
    }
    #endregion

    #region On Functionality Unlocking
    public void OnFunctionalityUnlock(QuestTaskDescriptor.UnlockedActionTypes unlockedActionType) {
        switch(unlockedActionType) {
        case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS: {
            InventoryButton.Visible = true;
            InventoryWeightLabel.Visible = true;
            UpdateBelt();
        } break;
        case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS: {
            // Show throwable items buttons panel and select the appropriate item.
            getAvailableThrowableItems(ref tempThrowableItemsList);
            if(tempThrowableItemsList.size > 0) {
                Item firstThrowableItem = tempThrowableItemsList[0];
                ThrowableButtons[0].CurrentItem = firstThrowableItem;
                player.PlayerData.SelectedThrowableItemID = firstThrowableItem.ID;
            } else {
                player.PlayerData.SelectedThrowableItemID = -1;
            }
            ThrowableButtons[0].Visible = true;
            updateThrowablesSelectorPhase();
        } break;
        }
    }
    #endregion

    #region ISupportGamePad
    /// <summary>
    /// Gamepad input is accepted only when no window is on top and no window transition is
    /// animating.
    /// </summary>
    public bool IsActive() {
        return (!UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null);
    }
    #endregion
}
