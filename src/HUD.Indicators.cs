/*
 * Refreshes the heads-up display. Interpolators animate icon, button and clock sizes, and the
 * health, satiation, morale and virus icons pulse when their values cross configured thresholds.
 * The clock, compass, crosshair, target health bar and broken-armor markers are updated from
 * player and day state. Radar-style indicators point at quest zones, placeholders, constructions
 * and mobs: the arrow and mob updates run at most every 0.1 seconds, and the construction and mob
 * updates pass a running count by reference to their show helpers, then hide every pooled
 * indicator from that count onward. The pickup update caches the nearest pickup objects in fields
 * that the 3D pickup button's click handler later reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {
    /// <summary>
    /// Plays the size animations of the status icons, the inventory and store button textures and
    /// the clock, then starts any queued coroutines.
    /// </summary>
    private void updateHUDAnimations() {
        // Each block reads its interpolator before checking IsActive again. If that read ended the
        // animation, t is forced to 1 so the widget lands exactly on its stored default size
        // rather than on the last partial step. While running, size is default times t, rounded: a
        // 64x48 default at t = 0.5 becomes 32x24.
        if (healthIconSizeInterpolator.IsActive) {
            float t = healthIconSizeInterpolator.GetValue();
            if (!healthIconSizeInterpolator.IsActive) {
                t = 1f;
            }
            HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x * t);
            HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y * t);
        }
        if (moraleIconSizeInterpolator.IsActive) {
            float t = moraleIconSizeInterpolator.GetValue();
            if (!moraleIconSizeInterpolator.IsActive) {
                t = 1f;
            }
            MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x * t);
            MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y * t);
        }
        if (satiationIconSizeInterpolator.IsActive) {
            float t = satiationIconSizeInterpolator.GetValue();
            if (!satiationIconSizeInterpolator.IsActive) {
                t = 1f;
            }
            SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x * t);
            SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y * t);
        }
        if (virusIconSizeInterpolator.IsActive) {
            float t = virusIconSizeInterpolator.GetValue();
            if (!virusIconSizeInterpolator.IsActive) {
                t = 1f;
            }
            VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x * t);
            VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y * t);
        }
        // The texture is fetched from the button on every active frame and scaled against the
        // texture's own stored default size, not the button's.
        if (inventoryButtonInterpolator.IsActive) {
            float t = inventoryButtonInterpolator.GetValue();
            UITexture texture = InventoryButton.GetTexture();
            if (!inventoryButtonInterpolator.IsActive) {
                t = 1f;
            }
            texture.width = Mathf.RoundToInt(defaultInventoryButtonDynamicTextureSize.x * t);
            texture.height = Mathf.RoundToInt(defaultInventoryButtonDynamicTextureSize.y * t);
        }
        // The recipes interpolator drives StoreButton's texture.
        if (recipesButtonInterpolator.IsActive) {
            float t = recipesButtonInterpolator.GetValue();
            UITexture texture = StoreButton.GetTexture();
            if (!recipesButtonInterpolator.IsActive) {
                t = 1f;
            }
            texture.width = Mathf.RoundToInt(defaultRecipesButtonDynamicTextureSize.x * t);
            texture.height = Mathf.RoundToInt(defaultRecipesButtonDynamicTextureSize.y * t);
        }
        // The clock's background and arrow share one t, so they grow and shrink in step.
        if (timeIndicatorInterpolator.IsActive) {
            float t = timeIndicatorInterpolator.GetValue();
            if (!timeIndicatorInterpolator.IsActive) {
                t = 1f;
            }
            TimeIndicatorBackground.width = Mathf.RoundToInt(defaultTimeIndicatorBackgroundTextureSize.x * t);
            TimeIndicatorBackground.height = Mathf.RoundToInt(defaultTimeIndicatorBackgroundTextureSize.y * t);
            TimeIndicatorArrow.width = Mathf.RoundToInt(defaultTimeIndicatorArrowTextureSize.x * t);
            TimeIndicatorArrow.height = Mathf.RoundToInt(defaultTimeIndicatorArrowTextureSize.y * t);
        }
        // The loop drains the queue completely, so each queued coroutine is started exactly once,
        // on this MonoBehaviour.
        while (nonStartedCoroutines.Count > 0) {
            StartCoroutine(nonStartedCoroutines.Dequeue());
        }
    }

    /// <summary>
    /// Sets the clock text, day label, clock arrow rotation and overlay width from DayController.S.
    /// When there is no controller, it resets the arrow and clears both labels.
    /// </summary>
    private void updateAnomalyOutburst() {
        if (DayController.S != null) {
            float currentCurTimeInMinutes = DayController.S.curMinutes;
            float num = 0f;
            // A negative curMinutes clears the clock text, and num stays 0, so the arrow points at
            // the 90-degree start position.
            if (currentCurTimeInMinutes >= 0f) {
                // The value is passed to TimeSpan as seconds. For example, 3725 gives 1h 2m 5s, so
                // num = 2*60 + 5 = 125 and the label receives ConvertDayTime(62, 5). The hours
                // component is left out of num.
                TimeSpan currentCurTime = TimeSpan.FromSeconds(currentCurTimeInMinutes);
                num = currentCurTime.Minutes * 60f + currentCurTime.Seconds;
                AnomalyOutburstLabel.text = UI.ConvertDayTime(currentCurTime.Minutes + currentCurTime.Hours * 60, currentCurTime.Seconds);
            } else {
                AnomalyOutburstLabel.text = string.Empty;
            }
            // The localized template's {x} placeholder is replaced with the player's current day
            // number.
            CurrentDayLabel.text = locale.Get("UI/HUD/TheDay").Replace("{x}", player.PlayerData.Day.ToString());
            // The day label's x position depends on the 12-hour clock setting, and the overlay
            // width below uses the same offset.
            UI.RepositionX(CurrentDayLabel, globalPlayerData.Settings.UseTwelveHourFormat ? TwelveHourFormatCurrentDayLabelXPos : defaultCurrentDayLabelXPos, true);
            // num is scaled into a clamped fraction of a full turn. For example, num = 720 gives
            // 0.5, then 180 degrees, and the arrow gets a Z rotation of 90 - 180 = -90.
            float angle = Mathf.Clamp01(num / 1440f) * 360f;
            Useful.SetRotationZ(TimeIndicatorArrow.cachedTransform, 90f - angle);
            // With the 12-hour format, the overlay widens by the label's shift. It also widens by
            // the label's printed width, so longer day text is still covered.
            float X = globalPlayerData.Settings.UseTwelveHourFormat ? TwelveHourFormatCurrentDayLabelXPos - defaultCurrentDayLabelXPos : 0f;
            TimeIndicatorOverlay.width = Mathf.RoundToInt(defaultTimeIndicatorOverlayWidth + X + CurrentDayLabel.printedSize.x);
        } else {
            Useful.SetRotationZ(TimeIndicatorArrow.cachedTransform, 90f);
            AnomalyOutburstLabel.text = string.Empty;
            CurrentDayLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Rotates the compass sprite against the player's yaw.
    /// </summary>
    private void updateCompass() {
        // With the radar disabled, a new random angle is drawn every call, so the compass jitters.
        // Otherwise the sprite turns opposite to the player's Y rotation.
        float angle = player.PlayerData.DisableRadar ? UnityEngine.Random.Range(0f, 360f) : -FPSPlayer.Instance.CachedTransform.eulerAngles.y;
        Useful.SetRotationZ(Compass.cachedTransform, angle);
    }

    /// <summary>
    /// Fires a pending delayed crosshair animation once its time arrives, then applies the
    /// crosshair interpolator to the scale.
    /// </summary>
    private void updateCrosshair() {
        // A time of 0 means nothing is pending. Resetting it to 0 after firing keeps the animation
        // from repeating every frame.
        if (delayedCrosshairAnimationTime > 0f && Time.time >= delayedCrosshairAnimationTime) {
            AnimateCrosshair(delayedCrosshairAnimationStretchMode);
            delayedCrosshairAnimationTime = 0f;
        }
        if (crosshairInterpolator.IsActive) {
            CrosshairScaleFactor = crosshairInterpolator.GetValue();
        }
    }

    // Points the arrows around the crosshair at the active quest's zone and at the last placed placeholder.
    private void updateArrowIndicators() {
        // Runs at most once every 0.1 seconds, and never without a player instance.
        if (Time.time < nextArrowIndicatorsUpdateTime || FPSPlayer.Instance == null) {
            return;
        }
        nextArrowIndicatorsUpdateTime = Time.time + 0.1f;

        QuestZoneTrigger questZone = null;
        // A completed but undelivered task with a completion zone points at that zone. An active
        // reach-zone task points at its target zone. Tasks that forbid indication show no quest
        // arrow.
        if (activeTask != null && !activeTask.IsIndicationForbidden) {
            if (activeTask.CompletionZoneID >= 0 && activeTask.State == BaseTaskData.States.COMPLETED && !activeTask.IsDelivered) {
                questZone = QuestZoneTrigger.GetZone(activeTask.CompletionZoneID);
            } else if (activeTask.State == BaseTaskData.States.ACTIVE && activeTask.Type == TaskTypes.REACH_ZONE) {
                questZone = QuestZoneTrigger.GetZone(activeTask.TargetID);
            }
        }
        // The arrow is hidden once the player has entered the chosen zone.
        if (questZone != null && QuestZoneTrigger.HasPlayerEnteredZone(questZone.ID)) {
            questZone = null;
        }
        showArrowIndicator(QuestIndicator, questZone != null ? questZone.CachedTransform : null, "Info", "QuestIcon_Radar");

        ConstructionPlaceholderTrigger placeholderTrigger = ConstructionPlaceholderTrigger.LastPlacedPlaceholder;
        // The placeholder arrow shows only when a shop item exists for the placeholder recipe's
        // result, and it uses that item's icon.
        Item item = placeholderTrigger != null ? shopManager.GetAnyShopItem(placeholderTrigger.Placeholder.Recipe.ResultingItemID) : null;
        showArrowIndicator(PlaceholderIndicator, item != null ? placeholderTrigger.CachedTransform : null, "Items", item != null ? item.IconName : null);
    }

    /// <summary>
    /// Hides the indicator when there is no target. Otherwise it loads the icon if needed and
    /// places the arrow around the crosshair, pointing toward the target.
    /// </summary>
    private void showArrowIndicator(UIIndicator indicator, Transform target, string iconFolder, string iconName) {
        indicator.Visible = target != null;
        if (target == null) {
            return;
        }
        // The texture is reloaded only when none is loaded or its name differs from iconName, so
        // an unchanged icon is not reloaded each update.
        if (indicator.DynamicTexture.mainTexture == null || indicator.DynamicTexture.mainTexture.name != iconName) {
            UI.LoadDynamicTexture(indicator.DynamicTexture, "/" + iconFolder + "/" + iconName);
            indicator.DynamicTexture.Visible = true;
        }
        Vector3 position = target.position;
        // A target in another map zone is redirected to a passage marker, so the arrow leads
        // toward the way through.
        clampObjectPosition(ref position);
        // Flattening y to the player's height makes the angle purely horizontal.
        position.y = FPSPlayer.Instance.CachedTransform.position.y;
        float angle = Useful.GetAngleBetweenTwoObjects(FPSPlayer.Instance.CachedTransform, position);
        Useful.SetRotationZ(indicator.ArrowIndicator.cachedTransform, -angle);
        // The arrow sprite turns by -angle while the indicator body is moved around a circle of
        // ArrowIndicatorsRadius at that angle.
        indicator.Rotate(angle, ArrowIndicatorsRadius);
    }

    /// <summary>
    /// Collects nearby constructions of every listed kind into constructionsList, shows an
    /// indicator for each, and hides the leftover pooled indicators.
    /// </summary>
    private void updateConstructionIndicators() {
        int num = 0;
        // With the radar disabled, num stays 0, so the loop at the end hides every construction
        // indicator.
        if (!player.PlayerData.DisableRadar) {
            constructionsList.Clear();
            // Each query receives squared min and max distances and appends its matches to the
            // shared list, which is cleared first so previous results do not pile up.
            Anvil.GetAnvils(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Campfire.GetCampfires(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Fireplace.GetFireplaces(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Fumatory.GetFumatories(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            PotStill.GetPotStills(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Sanctuary.GetSanctuaries(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            SpawnerConstruct.GetSpawnerConstructs(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Stove.GetStoves(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            TrapTrigger.GetTraps(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Turret.GetTurrets(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            WarehouseTrigger.GetWarehouses(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            Workbench.GetWorkbenches(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
            // num is passed by reference to showConstructionIndicator, so it can count the
            // indicators in use.
            for (int i = 0; i < constructionsList.size; i++) {
                showConstructionIndicator(constructionsList.buffer[i], ref num);
            }
        }
        // Every pooled indicator from num onward is unused this update and is hidden.
        for (; num < constructionIndicatorsList.size; num++) {
            constructionIndicatorsList.buffer[num].Visible = false;
        }
    }

    /// <summary>
    /// Moves the fishing slider up and down across the background while fishing is active.
    /// </summary>
    private void updateFishingMiniGame() {
        if (!bFishing) {
            return;
        }
        // When the elapsed time exceeds fishingSliderTime, a new sweep begins and the direction
        // flips, so the slider goes back and forth.
        if (Time.time - fishingSliderStartTime > fishingSliderTime) {
            fishingSliderStartTime = Time.time;
            bReverseFishingSlider = !bReverseFishingSlider;
        }
        float t = (Time.time - fishingSliderStartTime) / fishingSliderTime;
        // num is the slider's top position and y its bottom position inside the background. For a
        // background at y = 0, height 200, and a slider of height 20: top = 100 - 10 = 90, bottom
        // = 90 - 200 + 20 = -90.
        float num = FishCatchingBackground.cachedTransform.localPosition.y + FishCatchingBackground.height / 2 - FishCatchingSlider.height / 2;
        float y = num - (float)FishCatchingBackground.height + (float)FishCatchingSlider.height;
        // The normal direction moves from top to bottom as t goes from 0 to 1, and the reversed
        // direction moves from bottom to top.
        float y2 = bReverseFishingSlider ? y + (num - y) * t : num - (num - y) * t;
        UI.RepositionY(FishCatchingSlider, y2, true);
    }

    /// <summary>
    /// At most every 0.1 seconds, shows indicators for nearby NPCs and for ranged attackers, and
    /// hides unused pooled indicators.
    /// </summary>
    private void updateMobIndicators() {
        if (Time.time >= nextMobIndicatorsUpdateTime) {
            int num = 0;
            if (!player.PlayerData.DisableRadar) {
                nearbyMobsList.Clear();
                // Both AI systems append into the same cleared list, using a squared maximum
                // distance.
                AI.GetNPCSNearPlayer(sqrMobIndicatorMaxDistance, true, ref nearbyMobsList);
                BetterAI.GetNPCSNearPlayer(sqrMobIndicatorMaxDistance, true, ref nearbyMobsList);
                for (int i = 0; i < nearbyMobsList.size; i++) {
                    NearbyMobData nearbyMobData = nearbyMobsList.buffer[i];
                    showMobIndicator(null, nearbyMobData.Trans, nearbyMobData.State, nearbyMobData.SquareDistance, false, ref num);
                }
                // Each ranged entry keeps its own indicator while its fade interpolator runs and
                // the mob still exists. Its alpha is 0.5 minus the value, so a value of 0.2 gives
                // 0.3.
                for (int i = 0; i < rangedMobIndicatorsList.size; i++) {
                    RangedMobData rangedMobData = rangedMobIndicatorsList.buffer[i];
                    if (rangedMobData.Interpolator.IsActive && rangedMobData.Mob != null) {
                        showMobIndicator(rangedMobData.Indicator, rangedMobData.Mob, MobState.Attacking, 0f, true, ref num);
                        rangedMobData.Indicator.alpha = 0.5f - rangedMobData.Interpolator.GetValue();
                        continue;
                    }
                    // When an entry expires, its indicator is hidden and returned to the cache,
                    // and the mob is removed from the map. The index is stepped back so the
                    // element that shifted into slot i is not skipped.
                    rangedMobData.Indicator.Visible = false;
                    rangedMobIndicatorsList.RemoveAt(i);
                    i--;
                    cachedRangedMobIndicatorsList.Add(rangedMobData.Indicator);
                    rangedMobsMap.Remove(rangedMobData.Mob);
                }
            }
            // Pooled indicators from num onward are hidden. With the radar disabled, num is 0, so
            // all of them are hidden.
            for (; num < mobIndicatorsList.size; num++) {
                mobIndicatorsList.buffer[num].Visible = false;
            }
            nextMobIndicatorsUpdateTime = Time.time + 0.1f;
        }
    }

    /// <summary>
    /// Fades whichever damage marks are visible while the damage-marks interpolator runs.
    /// </summary>
    private void updateDamageMarks() {
        if (!damageMarksInterpolator.IsActive) {
            return;
        }
        // Alpha is 0.5 minus the value, so a value of 0.1 gives 0.4.
        float alpha = 0.5f - damageMarksInterpolator.GetValue();
        if (LeftDamageMark.Visible) {
            LeftDamageMark.alpha = alpha;
        }
        if (RightDamageMark.Visible) {
            RightDamageMark.alpha = alpha;
        }
    }

    /// <summary>
    /// In second map mode only, updates the active task's countdown text and shifts the
    /// check-button arrow and quest buttons.
    /// </summary>
    private void updateActiveTask() {
        if (!globalPlayerData.IsSecondMapMode()) {
            return;
        }
        if (ActiveTaskTTLLabel.Visible) {
            // Only generated quests show a countdown. A remaining time of zero or less clears the
            // text.
            float num = activeTask != null && activeTask.IsGeneratedQuest ? activeTask.CompletionTime - Time.time : 0f;
            ActiveTaskTTLLabel.text = num > 0f ? DayController.RSecondsToString(num) : string.Empty;
        }
        // When the progress background is hidden, its height is added to the default y positions,
        // moving the arrow sprite and the quest buttons' parent up by that amount. For example, a
        // default of 100 with a height of 30 gives 130.
        bool num2 = !ActiveTaskProgressBackground.Visible;
        float num3 = num2 ? ActiveTaskProgressBackground.height : 0f;
        UISprite sprite = ActiveTaskCheckButton.GetSprite(2);
        float num4 = yDefaultActiveTaskCheckButtonArrowSpritePos + num3;
        // Repositioning happens only when the arrow's y differs from the target, so an unchanged
        // layout is not touched.
        if (sprite.cachedTransform.localPosition.y != num4) {
            UI.RepositionY(sprite, num4, true);
            Useful.RepositionY(QuestButtons[0].CachedTransform.parent, yDefaultQuestButtonVariantsPos + num3, true);
        }
    }

    /// <summary>
    /// Pulses the health, satiation, morale and virus icons while their condition holds, then runs
    /// each pulse back to full alpha and size once the condition clears.
    /// </summary>
    private void updateStatus() {
        // The health icon switches to phase 1 when any radiation state other than 0 is active.
        HealthIcon.Phase = Debuffs.RadiationDamage.curRadationState == 0 ? 0 : 1;
        // In god mode, a running health pulse is stopped and alpha is restored to 0.5.
        if (FPSPlayer.GodMode) {
            if (healthIconInterpolator.IsActive) {
                HealthIcon.alpha = 0.5f;
                healthIconInterpolator.Stop();
            }
        } else if ((float)hitPoints <= settings.HUDLowPlayerHealthValue && !healthIconInterpolator.IsActive) {
            healthIconInterpolator.Start();
            bReverseHealthInterpolatorMode = HealthIcon.alpha < 0.5f;
        } else if ((float)hitPoints > settings.HUDLowPlayerHealthValue && (healthIconInterpolator.IsActive || HealthIcon.alpha < 0.5f)) {
            bReverseHealthInterpolatorMode = true;
            if (!healthIconInterpolator.IsActive) {
                healthIconInterpolator.Start();
            }
        }
        if (healthIconInterpolator.IsActive) {
            float value = healthIconInterpolator.GetValue();
            if (!bReverseHealthInterpolatorMode) {
                value = 1f - value;
            }
            // Alpha goes from MinIconsAlpha at value 0 up to 0.5 at value 1. Size goes from 0.8 up
            // to just under 1.0 of the default. For example, value 0.5 with MinIconsAlpha 0.1
            // gives alpha 0.3 and size factor 0.9.
            HealthIcon.alpha = MinIconsAlpha + (0.5f - MinIconsAlpha) * value;
            float num = 0.8f + value * 0.19999999f;
            HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x * num);
            HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y * num);
        } else if (!healthIconSizeInterpolator.IsActive) {
            HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x);
            HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y);
            HealthIcon.alpha = 0.5f;
        }
        // Satiation uses the same pulse logic with its own threshold and flags.
        if ((float)player.PlayerData.Satiation <= settings.HUDLowPlayerSatiationValue && !satiationIconInterpolator.IsActive) {
            satiationIconInterpolator.Start();
            bReverseSatiationInterpolatorMode = SatiationIcon.alpha < 0.5f;
        } else if ((float)player.PlayerData.Satiation > settings.HUDLowPlayerSatiationValue && (satiationIconInterpolator.IsActive || SatiationIcon.alpha < 0.5f)) {
            bReverseSatiationInterpolatorMode = true;
            if (!satiationIconInterpolator.IsActive) {
                satiationIconInterpolator.Start();
            }
        }
        if (satiationIconInterpolator.IsActive) {
            float value = satiationIconInterpolator.GetValue();
            if (!bReverseSatiationInterpolatorMode) {
                value = 1f - value;
            }
            SatiationIcon.alpha = MinIconsAlpha + (0.5f - MinIconsAlpha) * value;
            float num2 = 0.8f + value * 0.19999999f;
            SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x * num2);
            SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y * num2);
        } else if (!satiationIconSizeInterpolator.IsActive) {
            SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x);
            SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y);
            SatiationIcon.alpha = 0.5f;
        }
        // At night, the morale threshold switches to the night setting.
        float num3 = DayController.S != null && DayController.S.CurrentDayTime == TimeOfTheDay.Night
            ? settings.HUDNightDangerousMoraleValue
            : settings.HUDLowPlayerMoraleValue;
        if ((float)player.PlayerData.Morale <= num3 && !moraleIconInterpolator.IsActive) {
            moraleIconInterpolator.Start();
            bReverseMoraleInterpolatorMode = MoraleIcon.alpha < 0.5f;
        } else if ((float)player.PlayerData.Morale > num3 && (moraleIconInterpolator.IsActive || MoraleIcon.alpha < 0.5f)) {
            bReverseMoraleInterpolatorMode = true;
            if (!moraleIconInterpolator.IsActive) {
                moraleIconInterpolator.Start();
            }
        }
        if (moraleIconInterpolator.IsActive) {
            float value = moraleIconInterpolator.GetValue();
            if (!bReverseMoraleInterpolatorMode) {
                value = 1f - value;
            }
            MoraleIcon.alpha = MinIconsAlpha + (0.5f - MinIconsAlpha) * value;
            float num4 = 0.8f + value * 0.19999999f;
            MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x * num4);
            MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y * num4);
        } else if (!moraleIconSizeInterpolator.IsActive) {
            MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x);
            MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y);
            MoraleIcon.alpha = 0.5f;
        }
        // The virus icon pulses only while the radiation state equals 4.
        bool flag = Debuffs.RadiationDamage.curRadationState == 4;
        if (flag && !virusIconInterpolator.IsActive) {
            virusIconInterpolator.Start();
            bReverseVirusInterpolatorMode = VirusIcon.alpha < 0.5f;
        } else if (!flag && (virusIconInterpolator.IsActive || VirusIcon.alpha < 0.5f)) {
            bReverseVirusInterpolatorMode = true;
            if (!virusIconInterpolator.IsActive) {
                virusIconInterpolator.Start();
            }
        }
        if (virusIconInterpolator.IsActive) {
            float value = virusIconInterpolator.GetValue();
            if (!bReverseVirusInterpolatorMode) {
                value = 1f - value;
            }
            VirusIcon.alpha = MinIconsAlpha + (0.5f - MinIconsAlpha) * value;
            float num5 = 0.8f + value * 0.19999999f;
            VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x * num5);
            VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y * num5);
        } else if (!virusIconSizeInterpolator.IsActive) {
            VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x);
            VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y);
            VirusIcon.alpha = 0.5f;
        }
    }

    /// <summary>
    /// Picks the nearest live target within range and places its health bar and label over it,
    /// clamped to HealthBarArea.
    /// </summary>
    private void updateTargets() {
        CurrentTarget = null;
        UITargetData uITargetData = null;
        float num = 0f;
        Transform cachedTransform = FPSPlayer.Instance.CachedTransform;
        Vector3 vector = cachedTransform.position;
        // The list is walked backwards so that RemoveAt does not skip the next element.
        for (int i = targetsList.size - 1; i >= 0; i--) {
            UITargetData uITargetData2 = targetsList[i];
            // Targets flagged as real-time expire by realtimeSinceStartup instead of game time, so
            // pausing game time does not keep them alive. Null targets are dropped.
            float num2 = uITargetData2.Target != null && uITargetData2.Target.IsRealTime() ? Time.realtimeSinceStartup : Time.time;
            if (num2 >= uITargetData2.VanishingTime || uITargetData2.Target == null) {
                targetsList.RemoveAt(i);
                continue;
            }
            Vector3 position = uITargetData2.Target.GetPosition();
            // Copying the target's y into the player position makes the distance horizontal only.
            vector.y = position.y;
            float sqrMagnitude = (position - vector).sqrMagnitude;
            // The candidate must be within the squared maximum distance and closer than the
            // current best. The first candidate in range is taken without comparison.
            if (sqrMagnitude <= settings.SqrHUDHealthBarMaxTargetDistance && (uITargetData == null || sqrMagnitude < num)) {
                uITargetData = uITargetData2;
                num = sqrMagnitude;
            }
        }
        if (uITargetData != null) {
            // The bar's text and fill come from the target's own progress callback, with fill in
            // the range 0 to 1.
            ProgressData progressData = uITargetData.Target.ProgressDataCallback();
            TargetHealthBarLabel.text = progressData.ProgressString;
            TargetHealthBar.SetProgress(progressData.ProgressFactor, 0f, 1f);
            Vector3 position2 = uITargetData.Target.GetPosition();
            position2.y += uITargetData.Target.GetHeightOffset();
            Vector2 vector2 = UI.ProjectWorldPoint(FPSPlayer.Instance.mainCamera, position2);
            // The horizontal direction to the target is compared with the player's forward vector.
            // A dot of 0.64 or more keeps targets within roughly 50 degrees either side.
            Vector3 from = new Vector3(position2.x, cachedTransform.position.y, position2.z);
            Vector3 normalized = (from - cachedTransform.position).normalized;
            float num3 = Vector3.Dot(normalized, cachedTransform.forward);
            // The projected point must also have a y below 1536. Passing points are then clamped
            // separately on each axis into HealthBarArea.
            if (num3 >= 0.64f && num3 <= 1f && vector2.y < 1536f) {
                if (vector2.x < HealthBarArea.x) {
                    vector2.x = HealthBarArea.x;
                } else if (vector2.x > HealthBarArea.x + (float)HealthBarArea.width) {
                    vector2.x = HealthBarArea.x + (float)HealthBarArea.width;
                }
                if (vector2.y < HealthBarArea.y) {
                    vector2.y = HealthBarArea.y;
                } else if (vector2.y > HealthBarArea.y + (float)HealthBarArea.height) {
                    vector2.y = HealthBarArea.y + (float)HealthBarArea.height;
                }
                UI.RepositionXY(TargetHealthBar, vector2.x, vector2.y, true);
            } else {
                // A target outside the cone or above that limit is dropped, so CurrentTarget
                // becomes null and the bar is hidden.
                uITargetData = null;
            }
            CurrentTarget = uITargetData;
        }
        TargetHealthBarLabel.Visible = (uITargetData != null);
        TargetHealthBar.Visible = (uITargetData != null);
    }

    /// <summary>
    /// Shows the broken-armor indicator for slots 1, 4 and 10, and on the secondary map shows the
    /// plate indicator for broken armor in slots 40 to 46.
    /// </summary>
    private void updateBrokenArmorIndicators() {
        Item itemForSlot = player.InventorySlots.GetItemForSlot(1);
        Item itemForSlot2 = player.InventorySlots.GetItemForSlot(4);
        Item itemForSlot3 = player.InventorySlots.GetItemForSlot(10);
        bool num = (itemForSlot != null && itemForSlot.IsBroken) || (itemForSlot2 != null && itemForSlot2.IsBroken) || (itemForSlot3 != null && itemForSlot3.IsBroken);
        bool flag = false;
        // Only the first broken ARMOR item in the seven slots is needed, so the loop stops there.
        if (Useful.GetCurrentMapType() == MapTypes.SECONDARY) {
            for (int i = 0; i < 7; i++) {
                Item itemForSlot4 = player.InventorySlots.GetItemForSlot(40 + i);
                if (itemForSlot4 != null && itemForSlot4.Type == Item.Types.ARMOR && itemForSlot4.IsBroken) {
                    flag = true;
                    break;
                }
            }
        }
        // When both indicators show, the plate indicator moves to the second position so they do
        // not overlap.
        if (flag) {
            UI.RepositionY(BrokenArmorPlateIndicator, num ? ySecondArmorIndicatorPos : yFirstArmorIndicatorPos, true);
        }
        BrokenArmorIndicator.Visible = num;
        BrokenArmorPlateIndicator.Visible = flag;
    }

    // In manual loot mode, shows the pickup button while something can be picked up.
    private void updatePickupButton() {
        // Clearing the cached objects first means the click handler sees null whenever
        // CanPickObject is not reached or finds nothing.
        lastNearestPickupObject = null;
        lastNearestThrowableObject = null;
        FPSPlayer instance = FPSPlayer.Instance;
        // The && chain short-circuits, so CanPickObject runs only when there is a player, no craft
        // controller, and auto-loot pickup is off.
        LootPickupButton.Visible = instance != null && CraftController.Instance == null && !globalPlayerData.Settings.AutoLootPickup &&
            instance.CanPickObject(out lastNearestPickupObject, out lastNearestThrowableObject);
    }

    private void updateInteractionButton() {
        // The 3D interaction button is created on first use. It shows the localized interact
        // hotkey, is not clickable, and starts hidden.
        if (interactionButton == null) {
            interactionButton = Register3DButton(ThreeDimensionalButtonTypes.INTERACTION, Vector3.zero, 0f);
            interactionButton.Button.Text = UI.LocalizeHotKey(globalPlayerData.HotKeySettings.Interact.Code);
            interactionButton.Button.IsClickable = false;
            interactionButton.Visible = false;
        }
        FPSPlayer instance = FPSPlayer.Instance;
        if (instance != null && CraftController.Instance == null) {
            PickupObject nearestPickupObject = null;
            Throwable nearestThrowableObject = null;
            // A pickup takes priority over a throwable, and both take priority over constructions
            // and puddles.
            if (instance.CanPickObject(out nearestPickupObject, out nearestThrowableObject)) {
                Vector3 vector = (!(nearestPickupObject != null)) ? nearestThrowableObject.CachedTransform.position : nearestPickupObject.CachedTransform.position;
                interactionButton.Initialize(vector, settings.ManualPickupButtonHeightOffsetStandalone);
                interactionButton.Visible = true;
                // When objects are under the player's feet, the flat indicator button shows only
                // if the target falls outside the viewport. A point is on screen when z > 0 and x
                // and y lie strictly between 0 and 1.
                if (instance.IsPickupObjectsIsUnderPlayerFeet) {
                    Vector3 vector2 = instance.mainCamera.WorldToViewportPoint(vector);
                    IndicatorButton.Visible = !(vector2.z > 0f && vector2.x > 0f && vector2.x < 1f && vector2.y > 0f && vector2.y < 1f);
                    if (IndicatorButton.Visible) {
                        IndicatorButton.Text = UI.LocalizeHotKey(globalPlayerData.HotKeySettings.Interact.Code);
                    }
                }
            } else {
                // A construction in reach shows the 3D button at its position and height offset,
                // and hides the flat indicator.
                IInteractiveEntity nearestInteractiveEntity = null;
                if (instance.CanInteractWithConstruction(out nearestInteractiveEntity) && nearestInteractiveEntity != null) {
                    interactionButton.Initialize(nearestInteractiveEntity.GetPosition(), nearestInteractiveEntity.GetInteractionButtonHeightOffset());
                    interactionButton.Visible = true;
                    IndicatorButton.Visible = false;
                } else if (instance.CanInteractWithPuddle()) {
                    IndicatorButton.Text = UI.LocalizeHotKey(globalPlayerData.HotKeySettings.Interact.Code);
                    IndicatorButton.Visible = true;
                    interactionButton.Visible = false;
                } else {
                    interactionButton.Visible = false;
                    IndicatorButton.Visible = false;
                }
            }
        } else {
            interactionButton.Visible = false;
            IndicatorButton.Visible = false;
        }
    }

    /// <summary>
    /// While the store button is visible, shows the count of new recipes, capped at 99, and hides
    /// the badge at 0.
    /// </summary>
    private void refreshCraftIndicator() {
        if (StoreButton.Visible) {
            int num = recipesManager.GetNewRecipesCount();
            if (num > 99) {
                num = 99;
            }
            // At a count of 0, the label text is left unchanged but hidden.
            if (num > 0) {
                CraftIndicatorLabel.text = num.ToString();
            }
            CraftIndicator.Visible = num > 0;
            CraftIndicatorLabel.Visible = num > 0;
        }
    }

    /// <summary>
    /// Uses the objects cached by updatePickupButton. A pickup object is preferred over a
    /// throwable, and nothing happens if both are null.
    /// </summary>
    private void on3DPickupButtonClick(UICustomButton button) {
        if (lastNearestPickupObject != null) {
            lastNearestPickupObject.TryToPickItem();
        } else if (lastNearestThrowableObject != null) {
            lastNearestThrowableObject.TryToPick();
        }
    }

    /// <summary>
    /// Toggles construction mode in the player data and mirrors it into IsConstructionMode.
    /// </summary>
    private void onConstructionModeButtonClick(UICustomButton button) {
        player.PlayerData.IsConstructionMode = !player.PlayerData.IsConstructionMode;
        // The icon shows the other mode: "survival_mode" while construction mode is on.
        ConstructionModeButton.DynamicIcon = player.PlayerData.IsConstructionMode ? "survival_mode" : "construction_mode";
        IsConstructionMode = player.PlayerData.IsConstructionMode;
    }

    /// <summary>
    /// Replaces a target position in another map zone with a passage marker's position, so
    /// indicators lead through the zone passage.
    /// </summary>
    private void clampObjectPosition(ref Vector3 objectPosition) {
        bool flag = Useful.GetCurrentMapType() == MapTypes.SECONDARY;
        Vector3 position = FPSPlayer.Instance.CachedTransform.position;
        if (flag) {
            // Zone indices come from the minimap data, with -1 when unknown. num is the player's
            // zone and num2 the target's zone.
            int num = -1;
            int num2 = -1;
            MiniMapWindow.GetCurrentMapData(objectPosition, out num2);
            MiniMapWindow.GetCurrentMapData(position, out num);
            if (num != -1 && num != num2) {
                // The marker between the zones is chosen by index. For example, player zone 3 and
                // target zone 1 give index 2, while player zone 1 and target zone 3 give index 1.
                int index = num > num2 ? (num - 1) : num;
                ZonesPassageMarker markerByIndex = ZonesPassageMarker.GetMarkerByIndex(index);
                if (markerByIndex != null) {
                    float sqrMagnitude = (position - markerByIndex.CachedTransform.position).sqrMagnitude;
                    // The marker is used only when the player is more than 20 units from it
                    // (squared 400).
                    if (sqrMagnitude > 400f) {
                        objectPosition = markerByIndex.CachedTransform.position;
                    } else if (Mathf.Abs(num - num2) > 1) {
                        index = ((num <= num2) ? (index + 1) : (index - 1));
                        markerByIndex = ZonesPassageMarker.GetMarkerByIndex(index);
                        sqrMagnitude = (position - markerByIndex.CachedTransform.position).sqrMagnitude;
                        if (sqrMagnitude > 400f) {
                            objectPosition = markerByIndex.CachedTransform.position;
                        }
                    }
                }
            }
        } else if (ZonesPassageMarker.Instance != null) {
            // On other maps, the single marker is used only when the player is at least 10 units
            // from it (squared 100) and the zones are known and different.
            float sqrMagnitude2 = (position - ZonesPassageMarker.Instance.CachedTransform.position).sqrMagnitude;
            if (sqrMagnitude2 >= 100f) {
                int num3 = -1;
                int num4 = -1;
                MiniMapWindow.GetCurrentMapData(position, out num3);
                MiniMapWindow.GetCurrentMapData(objectPosition, out num4);
                if (num3 != -1 && num3 != num4) {
                    objectPosition = ZonesPassageMarker.Instance.CachedTransform.position;
                }
            }
        }
    }

    /// <summary>
    /// Projects a world point seen through the main camera and the render-texture view into UI
    /// coordinates around center, clamped to center plus or minus radius. Returns false when the
    /// point lies outside the view horizontally or vertically. In that case, x and y are not
    /// usable.
    /// </summary>
    public bool GetScreenCordinates(Vector3 trgPos, Vector2 center, Vector2 radius, out float x, out float y) {
        Camera viewPortCamera = G.S.ViewPortCamera;
        MeshRenderer viewRenderedTextureMeshRenderer = G.S.ViewRenderedTextureMeshRenderer;
        Vector3 vector = viewRenderedTextureMeshRenderer.bounds.size;
        Vector3 localScale = viewRenderedTextureMeshRenderer.transform.localScale;
        x = 0f;
        y = 0f;
        // The mesh bounds are multiplied by the transform's local scale before the vertical size
        // is used below.
        vector.y *= localScale.y;
        vector.x *= localScale.x;
        Camera mainCamera = FPSPlayer.Instance.mainCamera;
        Transform mainCamTransform = FPSPlayer.Instance.mainCamTransform;
        Vector3 vector2 = mainCamTransform.InverseTransformPoint(trgPos);
        // num is the half vertical field of view in radians. For a 60-degree FOV, this is 30
        // degrees.
        float num = mainCamera.fieldOfView * ((float)Math.PI / 180f) / 2f;
        // The half angle is narrowed by the share of the textured quad covered by the view
        // camera's orthographic height. When orthographicSize * 2 equals the quad height, num2
        // equals num.
        float num2 = Mathf.Atan(Mathf.Tan(num) * viewPortCamera.orthographicSize * 2f / vector.y);
        // The half horizontal angle comes from the view camera's aspect ratio applied to the
        // vertical tangent.
        float num3 = Mathf.Atan(Mathf.Tan(num2) * viewPortCamera.aspect);
        // The horizontal angle of the point in camera space comes from atan2(x, z). Points beyond
        // the half angle, including those well behind the camera, return false.
        float num4 = Mathf.Atan2(vector2.x, vector2.z);
        float num5 = Mathf.Abs(num4);
        if (num5 > num3) {
            return false;
        }
        // The tangent ratio maps the angle onto -1 to 1. For example, 15 degrees with a 45-degree
        // half angle gives about 0.268. That is then scaled by half the active UI width and added
        // to center.x.
        x = Mathf.Clamp(Mathf.Tan(num4) / Mathf.Tan(num3), -1f, 1f);
        x = center.x + x * (float)UIRoot.Root.activeWidth * 0.5f;
        // The vertical axis repeats the same steps with the y component, the vertical half angle
        // and the active UI height.
        float num6 = Mathf.Atan2(vector2.y, vector2.z);
        float num7 = Mathf.Abs(num6);
        if (num7 > num2) {
            return false;
        }
        y = Mathf.Clamp(Mathf.Tan(num6) / Mathf.Tan(num2), -1f, 1f);
        if (num5 <= num3) {
            y = center.y + y * (float)UIRoot.Root.activeHeight * 0.5f;
        } else {
            return false;
        }
        // The final position is clamped to a rectangle of center plus or minus radius on each
        // axis.
        x = Mathf.Min(Mathf.Max(x, center.x - radius.x), center.x + radius.x);
        y = Mathf.Min(Mathf.Max(y, center.y - radius.y), center.y + radius.y);
        return true;
    }
}
