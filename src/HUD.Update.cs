/*
 * Runs once per frame as the HUD's Unity Update and drives almost every timed or queued piece of
 * the heads-up display. Most of its work follows one pattern: a float field holds a future
 * Time.time, and when the clock reaches it the action runs once and the field is reset to 0, so 0
 * means nothing is pending. Queues filled by other HUD methods (plain messages, popup messages,
 * delayed 3D labels, quest reports, offers) are drained here, mostly one item per frame. After
 * handing off to many per-feature update helpers, it opens at most one modal report window or info
 * box per frame, and only while no window, controller or save-error report is active.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    private void Update()
	{
        // Runs only once a CraftController exists; until then bFirstUpdate stays true and the
        // check repeats every frame. The random craft sound is looped on the special sounds source
        // rather than played once.
        if ( bFirstUpdate && CraftController.Instance != null )
        {
            AudioClip craftSfx = FPSPlayer.Instance.GetRandomCraftSound();
            if ( craftSfx != null )
            {
                SpecialSoundsSource.loop = true;
                SpecialSoundsSource.clip = craftSfx;
                SpecialSoundsSource.Play();
            }
            bFirstUpdate = false;
        }

		// When the hide deadline passes, the label is hidden and the next queued message is
		// allowed one second later. Example: hide time 10.0 and the frame runs at 10.02, so
		// messageShowTime becomes 11.02.
		if( messageHideTime > 0f && Time.time >= messageHideTime )
		{
            MessageLabel.Visible = false;
            messageHideTime = 0f;
			messageShowTime = Time.time + 1f;
		}

		// A queued message is taken only when the label is hidden and a show time has been set, so
		// messages appear strictly one after another with the one-second gap set above. The head
		// of the list is shown and removed, and the show time is cleared until the next hide sets
		// it again.
		if( messagesList.size > 0 && !MessageLabel.Visible && messageShowTime > 0f && Time.time >= messageShowTime )
		{
			processMessage( messagesList.buffer[0] );
			messagesList.RemoveAt( 0 );
			messageShowTime = 0f;
		}

		// Uses the same deadline pattern as the other timers here: a nonzero time that has been
		// reached fires once and is reset to 0 before the action runs.
		if( infoMessageClosureTime != 0f && Time.time >= infoMessageClosureTime )
		{
			infoMessageClosureTime = 0f;
			HideInfoMessage();
		}

		// While the cooldown runs, the fire button stays disabled and its second sprite is drained
		// as a radial fill. It is re-enabled on the first frame at or past the end time.
		if( fireButtonCooldownEndTime > 0f )
		{
			if( Time.time >= fireButtonCooldownEndTime )
			{
				FireButton.IsDisabled = false;
				fireButtonCooldownEndTime = 0f;
			}
			else
			{
				UISprite	restoreSprite	= FireButton.GetSprite(1);
				// The fill is the fraction of the cooldown still left. Example: cooldown 4 s, end
				// time 12, now 11, giving (12 - 11) / 4 = 0.25.
				restoreSprite.fillAmount	= ( fireButtonCooldownEndTime - Time.time ) / fireButtonCooldownTime;
			}
		}

		// The label, texture and overlay of the save indicator all vanish together when their
		// shared deadline passes.
		if( saveIndicatorVanishingTime != 0f && Time.time >= saveIndicatorVanishingTime )
		{
			SaveIndicatorLabel.Visible=false;
			SaveIndicatorTexture.Visible=false;
			SaveIndicatorOverlayTexture.Visible=false;
			saveIndicatorVanishingTime = 0f;
		}

		// Applies a crosshair phase change that was scheduled for later, taking the stored
		// crosshairType as the phase index.
		if( crosshairChangeTime > 0f && Time.time >= crosshairChangeTime )
		{
			Crosshair.Phase		= (int) crosshairType;
			crosshairChangeTime	= 0f;
		}

        // Moves the crosshair linearly from its initial to its target position by the
        // interpolator's value. Example: initial (0,0), target (100,40) and t = 0.5 place it at
        // (50,20).
        if ( crosshairPositionInterpolator.IsActive )
        {
            float t = crosshairPositionInterpolator.GetValue( 0f );
            float x = initialCrosshairPosition.x + ( targetCrosshairPosition.x - initialCrosshairPosition.x ) * t;
            float y = initialCrosshairPosition.y + ( targetCrosshairPosition.y - initialCrosshairPosition.y ) * t;
            UI.RepositionXY( Crosshair, x, y );
        }

        // The scheduled death is held back while a message is on screen, so any pending message is
        // seen first. It then applies damage of 1e+09 to the player, far above ordinary amounts,
        // and clears the schedule.
        if( !MessageLabel.Visible && playerDeathTime > 0f && Time.time >= playerDeathTime )
		{
			FPSPlayer.Instance.ApplyDamage( null, 1e+09f, Debuffs.DamageType.NOTYPE, DeathReason.UNKNOWN, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false, Color.red );
			playerDeathTime = 0f;
		} 

        bool bApplySlotsRefresh = false;

        // update throwables
        ThrowableButtons[ 0 ].Visible = !FPSPlayer.IsObserverMode && ( !globalPlayerData.IsTutorialStoryMode() || player.PlayerData.IsWeaponThrowingAvailable );

        // The store button shows outside the tutorial story mode, or inside it once the tutorial
        // is over or the quest named in settings as unlocking craft has been completed.
        StoreButton.Visible = !globalPlayerData.IsTutorialStoryMode() || player.PlayerData.IsTutorialOver || player.PlayerData.IsQuestTaskCompleted( settings.StoryModeQuestRequiredToUnlockCraft );

        // stop flashback
        if ( currentFlashbackType != FlashbackTypes.NONE && IsFlashBackPlaying() && Input.anyKeyDown )
        {
            // Any key press during a playing flashback ends it early.
            StopFlashback();
        }

        // hide empty throwables slots
        if ( ThrowableButtons[ 0 ].Visible && ThrowableButtons[0].CurrentItem == null )
        {
            // Hides the throwable slot when no item is loaded, even if the visibility rule above
            // allowed it.
            ThrowableButtons[ 0 ].Visible = false;
        }

        // update indicators
        updateBrokenArmorIndicators();

        // stop dialog audio if any
        if ( DialogsSource.isPlaying && UIInfoBox.Instance == null )
        {
            // Dialog audio stops as soon as no info box instance exists, so dialog speech never
            // outlives its box.
            DialogsSource.Stop();
        }

        // update observer mode
        ObserverLabel.Visible = FPSPlayer.IsObserverMode;
        // In observer mode, the label counts down the seconds left until the end time stored in
        // the player data.
        if ( FPSPlayer.IsObserverMode )
        {
            float residualSeconds = player.PlayerData.ObserverModeEndTime - Time.time;
            ObserverLabel.text = DayController.RSecondsToString( residualSeconds );
        }

        // update outburst indicators
        updateAnomalyOutburst();
        outburstRefreshTime = Time.time + 0.1f;
        // The warning shows only while an outburst controller exists, has started and is not yet
        // in an outburst. Once the outburst itself begins, the countdown below takes over.
        if ( !OutburstController.isInstantiated() || !OutburstController.S.IsStarted || OutburstController.S.IsInOutburst )
        {
            AnomalyOutburstWarningLabel.Visible = false;
            AnomalyOutburstWarningIcon.Visible = false;
        }
        else
        {
            string msg = locale.Get( "UI/HUD/TimeTillAnomalyOutburst" );
            // Real seconds until the outburst are turned into game days, then the fraction is
            // split into hours and minutes, each filling a placeholder of the localized template.
            // Example: DayLength 1200 s and 1530 s left give dt 1.275, which makes 1 day, then
            // 0.275 * 24 = 6.6 making 6 hours, then about 0.6 * 60 = 36 minutes. Each step floors.
            float dt = OutburstController.S.SecondsTillOutburst / DayController.S.DayLength;
            int roundedTime = Mathf.FloorToInt( dt );
            string dtMessage = ( roundedTime <= 0 ? string.Empty : " " + roundedTime + " " + locale.Get( "UI/HUD/Days" ) );
            msg = msg.Replace( "{d}", dtMessage );
            dt = ( dt - roundedTime ) * 24f;
            int roundedDays = roundedTime;
            roundedTime = Mathf.FloorToInt( dt );
            // Hours are shown even when 0 if at least one whole day remains, so a count like 1 day
            // 0 hours keeps its hour part. Days and minutes are left out when 0.
            dtMessage = ( roundedTime <= 0 && roundedDays < 1 ? string.Empty : " " + roundedTime + " " + locale.Get( "UI/HUD/Hours" ) );
            msg = msg.Replace( "{h}", dtMessage );
            dt = ( dt - roundedTime ) * 60f;
            roundedTime = Mathf.FloorToInt( dt );
            dtMessage = ( roundedTime <= 0 ? string.Empty : " " + roundedTime + " " + locale.Get( "UI/HUD/Minutes" ) );
            msg = msg.Replace( "{m}", dtMessage );
            AnomalyOutburstWarningLabel.text = msg;
            AnomalyOutburstWarningLabel.Visible = true;
            AnomalyOutburstWarningIcon.Visible = true;
        }

		if( !bApplySlotsRefresh )
		{
			// update timers
			if ( !OutburstController.isInstantiated() || !OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst )
			{
				// The outburst-end countdown shows only while the controller reports an outburst
				// in progress.
				OutburstCountdownLabel.Visible = false;
			}
			else
			{
				OutburstCountdownLabel.Visible = ( OutburstController.S.OutburstSecondsLeft >= 0 );
                // Converts real seconds left into in-game minutes, scaling by 24 * 60 over the
                // length of a day. Example: DayLength 1200 and 50 s left give 50 * 1440 / 1200 =
                // 60 minutes.
                float outburstMinutesLeft = OutburstController.S.OutburstSecondsLeft * 24f * 60f / DayController.S.DayLength;
                OutburstCountdownLabel.text = locale.Get( "UI/HUD/TimeTillAnomalyOutburstEnd" ) + " " + Mathf.FloorToInt( outburstMinutesLeft ) + " " + locale.Get( "UI/HUD/Minutes" );
			}
		}

		if( plasmaAmountLabelVanishingTime > 0f && Time.time >= plasmaAmountLabelVanishingTime )
		{
			PlasmaAmountLabel.Visible 		= false;
			plasmaAmountLabelVanishingTime 	= 0f;
		}

		// Unchecking the active task button closes the task details once their timer runs out.
		if( taskDetailsClosureTime != 0 && Time.time >= taskDetailsClosureTime )
		{
			ActiveTaskCheckButton.IsChecked = false;
			taskDetailsClosureTime			= 0f;
		}

        // The throwables, weapons and quests lists each open or close on their own deadline, set
        // elsewhere, and each deadline is cleared after it fires.
        if ( throwablesListShowTime != 0f && Time.time >= throwablesListShowTime )
        {
            showThrowablesList();
            throwablesListShowTime = 0f;
        }

		if( weaponsListHideTime != 0f && Time.time >= weaponsListHideTime )
		{
			hideWeaponsList();
			weaponsListHideTime= 0f;
		}
		
		if( weaponsListShowTime != 0f && Time.time >= weaponsListShowTime )
		{
			showWeaponsList();
			weaponsListShowTime = 0f;
		}

        if ( questsListShowTime != 0f && Time.time >= questsListShowTime )
        {
            showQuestsList();
            questsListShowTime = 0f;
        }

        if ( nextThrowTime != 0f && Time.time >= nextThrowTime )
        {
            // Makes the throwable button clickable again once the throw cooldown set elsewhere has
            // passed.
            ThrowableButtons[ 0 ].IsClickable = true;
            nextThrowTime = 0f;
        }

        if ( throwingTime != 0f && Time.time >= throwingTime )
        {
            // A scheduled throw uses one unit of the item in the throwable slot, then plays the
            // kick of the first weapon in the player's weapon order. If the slot emptied in the
            // meantime, the timer is only cleared.
            Item throwableItem = ThrowableButtons[0].CurrentItem;
            if ( throwableItem != null )
            {
                player.UseItem( throwableItem, 1 );

                PlayerWeapons weaponScript = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
                weaponScript.weaponOrder[0].WeaponKick();
            }

            throwingTime = 0f;
        }


        // Mirrors the selected weapon's broken state onto its button and the fire button every
        // frame, so durability changes made elsewhere show at once.
        UIWeaponButton selectedWeaponBtn = WeaponButtons[ 0 ];
        if ( selectedWeaponBtn.CurrentWeapon != null )
        {
            selectedWeaponBtn.IsBroken = selectedWeaponBtn.CurrentWeapon.IsBroken;
            FireButton.IsBroken = selectedWeaponBtn.IsBroken;
        }

        // update popup messages list
        
        if ( FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized )
        {
            // When recalculation is requested, every active popup restarts its interpolation from
            // now. Each element is copied out, changed and stored back into the buffer.
            if ( bRecalculatePopupMessagesTimings )
            {
                for ( int i = 0; i < popupMessagesList.size; ++i )
                {
                    PopupMessageData accessedPopupMessageData = popupMessagesList.buffer[ i ];
                    accessedPopupMessageData.factorInterpolator.Start();
                    accessedPopupMessageData.ActivationTime = Time.time;
                    popupMessagesList.buffer[ i ] = accessedPopupMessageData;
                }
                lastPopupMessageTime = Time.time;
            }

            // Walks backwards because finished popups are removed inside the loop, which keeps the
            // indices of entries not yet visited valid.
            for ( int i = popupMessagesList.size - 1; i >= 0; --i )
            {
                PopupMessageData popMsgData = popupMessagesList.buffer[ i ];
                Vector2 labelPos = popMsgData.PopupLabel.CachedTransform.localPosition;
                // Factor 0 keeps the label at the default popup position and 1 puts it on the
                // target transform of its animation type. Values in between interpolate both axes
                // linearly.
                float factor = popMsgData.factorInterpolator.GetValue( 0f );
                
                switch ( popMsgData.AnimationType )
                {
                    case PopupMessageAnimationTypes.FROM_CENTER_TO_CHARACTERISTICS:
                        labelPos.x = defaultPopupLabelPos.x + ( CharacteristicsTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
                        labelPos.y = defaultPopupLabelPos.y + ( CharacteristicsTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
                        break;
                    case PopupMessageAnimationTypes.FROM_CENTER_TO_MENU:
                        labelPos.x = defaultPopupLabelPos.x + ( MenuTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
                        labelPos.y = defaultPopupLabelPos.y + ( MenuTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
                        break;
                    case PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU:
                        labelPos.x = defaultPopupLabelPos.x + ( ConstructionMenuTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
                        labelPos.y = defaultPopupLabelPos.y + ( ConstructionMenuTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
                        break;
                    case PopupMessageAnimationTypes.FROM_CENTER_TO_TOP:
                    case PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY:
                    case PopupMessageAnimationTypes.LEARNED_RECIPE:
                        // These three types move only vertically, toward a fixed local y of 416.
                        // The x value keeps the label's current local position.
                        labelPos.y = defaultPopupLabelPos.y + ( 416f - defaultPopupLabelPos.y ) * factor;
                        break;
                    case PopupMessageAnimationTypes.FROM_CENTER_TO_WEAPON_SELECTOR:
                        labelPos.x = defaultPopupLabelPos.x + ( WeaponSelectorTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
                        labelPos.y = defaultPopupLabelPos.y + ( WeaponSelectorTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
                        break;
                }

                // A finished popup can trigger a follow-up before it is recycled. The inventory
                // type starts the inventory button animation if that button is visible, and the
                // learned-recipe type highlights the recipes button, unless a highlight already
                // exists, and starts its animation.
                if ( !popMsgData.factorInterpolator.IsActive )
                {
                    if ( popMsgData.AnimationType == PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY )
                    {
                        if ( InventoryButton.Visible && !inventoryButtonInterpolator.IsActive )
                        {
                            inventoryButtonInterpolator.Start();
                        }
                    }
                    else if ( popMsgData.AnimationType == PopupMessageAnimationTypes.LEARNED_RECIPE )
                    {
                        if ( UIHilight.Instance == null )
                        {
                            UIHilight.AddToScene( QuestTaskDescriptor.UIHilightedElementTypes.HUD_RECIPES_BUTTON, QuestTaskDescriptor.UIHilightTypes.BOTTOM, -1, 5f );
                        }

                        if ( !recipesButtonInterpolator.IsActive )
                        {
                            recipesButtonInterpolator.Start();
                        }
                    }

                    // Hides the finished label with its background and overlay icons and returns
                    // it to the cache, where other HUD methods can reuse it. The entry is then
                    // dropped from the active list.
                    popMsgData.PopupLabel.Visible = false;
                    popMsgData.PopupLabel.BackgroundIcon.Visible = false;
                    popMsgData.PopupLabel.OverlayIcon.Visible = false;
                    cachedPopupLabelsList.Add( popMsgData.PopupLabel );
                    popupMessagesList.RemoveAt( i );
                }
                else
                {
                    // Labels still animating are moved to the position computed above.
                    popMsgData.PopupLabel.CachedTransform.RepositionXY( labelPos.x, labelPos.y );
                }
            }

            if ( bRecalculatePopupMessagesTimings )
            {
                // The delayed messages are copied out and the list is cleared before they are
                // re-issued, so the list ends up holding only what the replayed ShowPopupMessage
                // calls add back. The final argument true marks these calls as replays.
                List<DelayedPopupMessageData> delayedMsgList = new List<DelayedPopupMessageData>();
                for ( int i = 0; i < delayedPopupMessages.size; ++i )
                {
                    delayedMsgList.Add( delayedPopupMessages[ i ] );
                }
                delayedPopupMessages.Clear();
                for ( int i = 0; i < delayedMsgList.Count; ++i )
                {
                    DelayedPopupMessageData accMsg = delayedMsgList[ i ];
                    ShowPopupMessage( accMsg.animationType, accMsg.message, accMsg.TTL, accMsg.color, accMsg.iconFolder, accMsg.iconName, accMsg.backgroundSpriteName, accMsg.overlaySpriteName, accMsg.AlignType, true );
                }
            }
            else
            {
                // Delayed popups whose time has come are shown only if they are at most 5 s late;
                // later ones are dropped. Either way they leave the list. Example: activation at
                // 20 and the frame at 24 shows it, but a frame at 26 discards it.
                for ( int i = delayedPopupMessages.size - 1; i >= 0; --i )
                {
                    DelayedPopupMessageData accMsg = delayedPopupMessages.buffer[ i ];
                    if ( Time.time >= accMsg.activationTime )
                    {
                        // display a popup message only if it is not too old
                        float sinceActivationTime = Time.time - accMsg.activationTime;
                        if ( sinceActivationTime <= 5f )
                        {
                            ShowPopupMessage( accMsg.animationType, accMsg.message, accMsg.TTL, accMsg.color, accMsg.iconFolder, accMsg.iconName, accMsg.backgroundSpriteName, accMsg.overlaySpriteName, accMsg.AlignType );
                        }

                        delayedPopupMessages.RemoveAt( i );
                    }
                }
            }

            // Clearing the flag inside the initialized-player branch means a requested
            // recalculation waits until the player is ready.
            bRecalculatePopupMessagesTimings = false;
        }

        updateVanishingCraftShortcuts();
		
		// Shows each delayed 3D label once its activation time is reached and removes it,
		// iterating backwards for the same index reason as the popups.
		for( int i = delayed3DLabelsList.size-1; i >= 0; --i )
		{
            Delayed3DLabel acDelayedLabel = delayed3DLabelsList.buffer[ i ];
			if( Time.time >= acDelayedLabel.activationTime )
			{				
                Show3DLabel( acDelayedLabel.hostPosition, acDelayedLabel.hostHeight, acDelayedLabel.text, acDelayedLabel.color, 0f, acDelayedLabel.bTopMost );
				delayed3DLabelsList.RemoveAt( i );
			}
		}

        // update active task progress label
		if( activeTask != null )
		{
			// For learn-recipe tasks the progress label follows whether the task needs progress.
			// Its background hides while the completion icon is showing. Hold-out tasks refresh
			// their progress only while the label is already visible.
			if( activeTask.Type == TaskTypes.LEARN_RECIPE )
			{
                bool bShouldBeVisible = ( activeTask != null && activeTask.IsProgressRequired() );
                ActiveTaskProgressBackground.Visible = ( bShouldBeVisible && !ActiveTaskCompletionIcon.Visible );
                ActiveTaskProgressLabel.Visible = bShouldBeVisible;
				updateTaskProgress();
			}
			else if( ActiveTaskProgressLabel.Visible && activeTask.Type == TaskTypes.HOLD_OUT )
			{
				updateTaskProgress();
			}
		}

        // update save indicator rotation
        if ( SaveIndicatorTexture.Visible )
        {
            // Uses unscaled delta time so the save spinner keeps turning at 100 degrees per real
            // second even while the game is paused with timeScale 0.
            saveIndicatorDegrees -= Time.unscaledDeltaTime * 100f;
            SaveIndicatorTexture.cachedTransform.SetRotationZ( saveIndicatorDegrees );
        }

        updateHUDAnimations();

		// Update the pause label
        bool bShouldPauseLabelBeVisible = ( Time.timeScale == 0f || FPSPlayer.IsObserverMode );
        // The pause text wins when time is stopped; otherwise observer mode shows the resurrection
        // text.
        if ( bShouldPauseLabelBeVisible )
        {
            PauseLabel.text = locale.Get( Time.timeScale == 0f ? "UI/Global/Pause" : "UI/Resurrection" );
        }
        PauseLabel.Visible = bShouldPauseLabelBeVisible;

        // The durability bar shows only for a visible selected weapon. Durability is read on a 0
        // to 1 range, and bar phase 1 marks a broken weapon.
        SelectedWeaponDurabilityProgressBar.Visible = WeaponButtons[ 0 ].Visible && WeaponButtons[ 0 ].CurrentWeapon != null;
        if ( SelectedWeaponDurabilityProgressBar.Visible )
        {
            SelectedWeaponDurabilityProgressBar.SetProgress( WeaponButtons[ 0 ].CurrentWeapon.Durability, 0f, 1f, false );
            SelectedWeaponDurabilityProgressBar.Bar.Phase = WeaponButtons[ 0 ].CurrentWeapon.IsBroken ? 1 : 0;
        }

        updateActiveTask();

        updateArrowIndicators();
        updateAnomalyIndicators();
        updateBeltCooldowns();
        updateClickerNotifications();
        updateCrosshair();
        updateDamageMarks();
        updateFlashback();
        updateRadar();
        updateRadiationShelterNotifications();
        updateConstructionIndicators();
        updateFishingMiniGame();
        updateMobIndicators();
        updateStatus();
        updateTargets();
        updatePickupButton();
        updateInteractionButton();
        refreshCraftIndicator();
        checkRecipes();
        determineNearbyConstruction();
        updateNightMessage();
        updateTreasureDetector();

        // Combines the conditions under which story unlocks and mystery box prizes may open UI: no
        // window animation, no QTE, craft, placement or in-game menu controller, no horrific death
        // and no pending save-error report.
        bool bCanShowPopups = !UIWindowsManager.IsAnimating && QTEController.Instance == null && CraftController.Instance == null && !FPSPlayer.IsHorrificDeath && PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null && !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch;
        // unlocked STORY2 game mode report
        if ( bCanShowPopups && globalPlayerData.IsTutorialStoryMode() &&
                                            !globalPlayerData.IsGameModeUnlocked( GameModes.STORY2 ) &&
                                            player.PlayerData.IsQuestTaskCompleted( settings.StoryModeQuestRequiredToUnlockSTORY2 ) )
        {
            // Unlocks STORY2 once, because the unlock makes the condition false from then on. The
            // global data is saved, the news is shown in an info box and it is written to the
            // player log.
            GlobalPlayerData.S.UnlockGameMode( GameModes.STORY2 );
            string msg = "UI/UnlockedGameModes/STORY2";
            Helper.MessageTypes msgType = Helper.MessageTypes.ADVENTURE;
            GlobalPlayerData.S.SaveData();
            UI.ShowSimpleInfoBox( Locale.Instance.Get( msg ), msgType );
            GameClient.player.PlayerData.RegisterLogEntry( msgType, LogEntry.EntryTypes.HELPER_MESSAGE, msg );
        }
        // show any mystery box prize in history order
        else if ( bCanShowPopups && mysteryBoxReportsList.size > 0 )
        {
            // Prizes are shown oldest first, one per frame, by taking the head of the queue into
            // the report window.
            MysteryBoxReportData mysteryToShow = mysteryBoxReportsList[ 0 ];
            mysteryBoxReportsList.RemoveAt( 0 );
            MagicBoxReportWindow.CurrentItem = shopManager.GetAnyShopItem( mysteryToShow.MysteryBoxID );
            MagicBoxReportWindow.GivenItemsMap = mysteryToShow.GivenItemsMap;
            UIWindowsManager.OpenWindow<MagicBoxReportWindow>();
        }
        // show completions/deliveries in history order
        else if ( completedQuestTasksWhichNeedReporting.size > 0 || questTasksWhichNeedDeliveryStartReporting.size > 0 )
        {
            // Quest reports need stricter quiet than bCanShowPopups: no top window, an empty
            // window stack, and no pending purchase-recovery reports. Until then the queues wait
            // untouched.
            if ( !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty && QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null && !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch && !FPSPlayer.ReportSuccessfulIAPTransactionsRecovery && !FPSPlayer.ReportFailedIAPTransactionsRecovery && !FPSPlayer.IsHorrificDeath )
            {
                // Completed tasks are reported before any delivery-start task. Both queues are
                // served from their heads, oldest first.
                bool bIsCompletedTask = completedQuestTasksWhichNeedReporting.size > 0;
                QuestTaskData questTask = bIsCompletedTask ? completedQuestTasksWhichNeedReporting[ 0 ] : questTasksWhichNeedDeliveryStartReporting[ 0 ];
                QuestTaskDescriptor questDescriptor = QuestTasksSettings.S.GetQuestDescriptor( questTask.ID );

                bool bCanReportQuest = true;

                // there is a delay between a quest task has been completed and the quest iself has completed
                if ( bIsCompletedTask && questTask != null && questTask.DeactivationTime > 0f && Time.realtimeSinceStartup < questTask.DeactivationTime )
                {
                    // While a task's deactivation time lies ahead in real time, its report waits
                    // and the task stays at the head of the queue.
                    bCanReportQuest = false;
                }

                // A completion sound is played only once, while the deactivation time is still 0.
                // On success the deactivation time is set to now plus the clip length, which
                // postpones the report until the sound ends. Example: a 2.5 s clip at real time
                // 100 means the report appears on the first frame at or past 102.5. If the clip
                // fails to load, an error is logged and the report is not delayed.
                if ( bIsCompletedTask && questDescriptor != null && questDescriptor.CompletionSoundPath.Length > 0 && questTask.DeactivationTime == 0f )
                {
                    AudioClip sfx = Resources.Load<AudioClip>( questDescriptor.CompletionSoundPath );
                    if ( sfx != null )
                    {
                        NGUITools.PlaySound( sfx );
                        questTask.DeactivationTime = Time.realtimeSinceStartup + sfx.length;
                        bCanReportQuest = false;
                    }
                    else
                    {
                        Debug.LogError( "Failed to load audio clip " + questDescriptor.CompletionSoundPath + "!" );
                    }
                }

                // Generated quests never use the info box path; they fall through to the contract
                // window branch below.
                if ( bCanReportQuest && bIsCompletedTask && questTask != null && questTask.IsGeneratedQuest )
                {
                    bCanReportQuest = false;
                }

                if ( bCanReportQuest )
                {
                    // A completion with a message logs its description, its delivery text if there
                    // is one, and its conclusion before the info box opens. A completion without a
                    // message logs entries and goes straight to the completion window. A delivery
                    // start without a message shows nothing but is still dequeued.
                    string message = bIsCompletedTask ? UI.GetQuestCompletionMessage( questTask.ID ) : UI.GetQuestDeliveryMessage( questTask.ID );
                    if ( message.Length > 0 )
                    {
                        if ( bIsCompletedTask )
                        {
                            player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
                            string deliveryMessage = UI.GetQuestDeliveryMessage( questTask.ID );
                            if ( deliveryMessage.Length > 0 )
                            {
                                player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE, questTask.ID );
                            }
                            player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION, questTask.ID );
                        }

                        UIInfoBoxSettings boxSettings = new UIInfoBoxSettings();

                        string finalTitle = string.Empty;
                        if ( questTask.Title.Length > 0 )
                        {
                            // The localized title template is filled with the task title, then a
                            // blank line separates it from the body. Literal backslash-n pairs in
                            // the message become real line breaks.
                            finalTitle = string.Format( locale.Get( bIsCompletedTask ? "UI/CompletedQuestMessageTitle" : "UI/QuestDeliveryMessageTitle" ), questTask.Title );
                            if ( finalTitle.Length > 0 )
                            {
                                finalTitle += "\n\n";
                            }
                        }

                        boxSettings.MessageType = Helper.MessageTypes.QUEST;
                        boxSettings.BackgroundType = bIsCompletedTask ? UIInfoBox.BackgroundTypes.QUEST_COMPLETION : UIInfoBox.BackgroundTypes.DEFAULT;
                        boxSettings.Message = finalTitle + message.Replace( "\\n", "\n" );
                        boxSettings.ButtonText = locale.Get( "UI/Global/Ok" );
                        if ( questDescriptor != null && questDescriptor.MessageIconPath.Length > 0 )
                        {
                            // A custom icon is set only when the descriptor names an icon path,
                            // prefixed with a slash.
                            boxSettings.CustomIconPostfix = "/" + questDescriptor.MessageIconPath;
                        }
                        if ( bIsCompletedTask )
                        {
                            // For completions, pressing OK opens the completion window, and quest
                            // dialogs are embedded in the same box.
                            boxSettings.OnButtonClick = () => { showQuestTaskCompletionWindow( questTask ); };

                            embedQuestDialogs( boxSettings, questDescriptor, questTask, false );
                        }
                        UIInfoBox.Show( boxSettings );
                    }
                    else if ( bIsCompletedTask )
                    {
                        player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
                        string deliveryMessage = UI.GetQuestDeliveryMessage( questTask.ID );
                        if ( deliveryMessage.Length > 0 )
                        {
                            player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE, questTask.ID );
                        }
                        showQuestTaskCompletionWindow( questTask );
                    }

                    // The reported task leaves its queue here, so each frame reports at most one
                    // quest task.
                    if ( bIsCompletedTask )
                    {
                        completedQuestTasksWhichNeedReporting.RemoveAt( 0 );
                    }
                    else
                    {
                        questTasksWhichNeedDeliveryStartReporting.RemoveAt( 0 );
                    }
                }
                else if ( questTask.IsGeneratedQuest )
                {
                    // Reached whenever the report was held back and the task is generated. It is
                    // dequeued, passed to the abandoned-task handler, and shown in the contract
                    // window in completion mode.
                    completedQuestTasksWhichNeedReporting.RemoveAt( 0 );
                    OnPlayerAbandonedSecondaryQuestTask( questTask );
                    ContractWindow.Contract = questTask;
                    ContractWindow.Mode = ContractWindow.Modes.COMPLETION;
                    UIWindowsManager.OpenWindow<ContractWindow>();
                }
            }
        }

        // complete optional quests in history order
        for ( int i = 0; i < optionalQuestsWhichNeedCompletion.size; ++i )
        {
            // Every queued optional quest is completed in one frame, in queue order, and the queue
            // is then emptied.
            player.tasksManager.CompleteQuestTask( optionalQuestsWhichNeedCompletion.buffer[ i ] );
        }
        optionalQuestsWhichNeedCompletion.Clear();

        // show task descriptions whose display was aborted
        if ( nonShownQuestTasksList.size > 0 )
        {
            // Retries the oldest postponed task description every frame until
            // showQuestTaskDescription reports success. Only then are its unlocked recipes
            // switched off from further display and the entry removed.
            if ( showQuestTaskDescription( nonShownQuestTasksList[ 0 ] ) )
            {
                nonShownQuestTasksList[ 0 ].ShowUnlockedRecipes = false;
                nonShownQuestTasksList.RemoveAt( 0 );
            }
        }

        // show quest messages with context
        if ( questMessagesList.size > 0 )
        {
            // Like the descriptions above, a quest message stays at the head of the queue until
            // showQuestMessage returns true.
            QuestMessageData qmd = questMessagesList.buffer[ 0 ];
            if ( showQuestMessage( qmd.Message, qmd.bUseInfoBox ) )
            {
                questMessagesList.RemoveAt( 0 );
            }
        }

        // update info message queue indicator
        if ( InfoMessageLabel.Visible )
        {
            // While an info message is visible, a counter and its background show how many more
            // are queued, and both hide when none are.
            int queuedInfoMessagesNumber = getQueuedInfoMessagesCount();
            InfoMessageQueueLabel.Visible = queuedInfoMessagesNumber > 0;
            InfoMessageQueueLabelBackground.Visible = queuedInfoMessagesNumber > 0;
            InfoMessageQueueLabel.text = queuedInfoMessagesNumber.ToString();
        }

        // show relevant special offers if any
        bool bCanShowOffer = ( !FPSPlayer.IsObserverMode &&
                               !AnomalyOutburstWarningLabel.Visible &&
                               ( !globalPlayerData.IsStoryMode() || player.PlayerData.IsTutorialOver || player.PlayerData.IsQuestTaskCompleted( settings.StoryModeQuestRequiredToUnlockIAP ) ) );

        bCanShowOffer = false;

        SpecialOfferData specialOfferData = null;

        int index = 0;

        if ( bCanShowOffer )
        {
            foreach ( KeyValuePair<int, SpecialOfferData> pair in SpecialOffers.S.DataMap )
            {
                if ( !pair.Value.SupportedGameModes.Contains( GlobalPlayerData.S.CurrentGameMode ) ||
                     player.PlayerData.Day < pair.Value.StartDay || player.PlayerData.Day > pair.Value.FinalDay )
                {
                    continue;
                }

                if ( player.PlayerData.WasSpecialOfferReported( pair.Key ) )
                {
                    UICustomButton btn = specialOfferButtons[ index ];
                    IAPContainer iapContainer = IAPData.S[ pair.Value.IAPContainerID ];
                    btn.DynamicIcon = iapContainer.IconName;
                    btn.Text = pair.Value.getTTL();
                    btn.UserData = pair.Value;
                    btn.Visible = true;
                    index++;
                }
                else if ( specialOfferData == null )
                {
                    specialOfferData = pair.Value;
                }
            }
        }

        // Hides every offer button past the last one filled, and re-lays out the group only when
        // at least one is shown.
        for ( int i = index; i < specialOfferButtons.size; ++i )
        {
            specialOfferButtons[ i ].Visible = false;
        }

        if ( index > 0 )
        {
            SpecialOffersGroup.Reposition( true );
        }

        // Opens at most one of the following per frame, in order of priority. A deadline is only
        // consumed when its branch runs, so lower entries wait while a higher one is due.
        if ( !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty &&
             QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null &&
             !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch && !FPSPlayer.IsHorrificDeath )
        {
            if ( specialOfferData != null )
            {
                // Opening the window and registering the report happen in the same frame, so an
                // offer is processed at most once.
                SpecialOfferWindow.OfferData = specialOfferData;
                UIWindowsManager.OpenWindow<SpecialOfferWindow>();
                // regardless of whether the offer has been shown correctly or not, mark it as processed
                player.PlayerData.RegisterSpecialOfferReport( specialOfferData.ID );
            }
            else if ( FPSPlayer.ReportSuccessfulIAPTransactionsRecovery )
            {
                // The recovery flags are cleared only from the message box callbacks, when the
                // box's button is pressed.
                UI.ShowSimpleMessageBox( locale.Get( "UI/IAP/SuccessfullyRestoredTransactions" ), UIMessageBox.BackgroundTypes.DEFAULT, () =>
                {
                    FPSPlayer.ReportSuccessfulIAPTransactionsRecovery = false;
                } );
            }
            else if ( FPSPlayer.ReportFailedIAPTransactionsRecovery )
            {
                UI.ShowSimpleMessageBox( locale.Get( "UI/IAP/FailedToRestoreTransactions" ), UIMessageBox.BackgroundTypes.SUICIDE, () =>
                {
                    FPSPlayer.ReportFailedIAPTransactionsRecovery = false;
                } );
            }
            else if ( globalPlayerData.CurrentGameMode == GameModes.STORY2 && player.PlayerData.STORY2HouseQuestsReportTime > 0f && Time.time >= player.PlayerData.STORY2HouseQuestsReportTime )
            {
                // Each STORY2 report time fires once: the info box is shown, the message is
                // logged, and the time is reset to 0.
                string messageKey = "UI/OptionalQuests/HouseQuestsActivated";
                Helper.MessageTypes messageType = Helper.MessageTypes.LIGHTBULB;
                UI.ShowSimpleInfoBox( locale.Get( messageKey ), messageType, UIInfoBox.BackgroundTypes.QUEST_COMPLETION );
                player.PlayerData.RegisterLogEntry( messageType, LogEntry.EntryTypes.HELPER_MESSAGE, messageKey );

                player.PlayerData.STORY2HouseQuestsReportTime = 0f;
            }
            else if ( globalPlayerData.CurrentGameMode == GameModes.STORY2 && player.PlayerData.STORY2SparksQuestsReportTime > 0f && Time.time >= player.PlayerData.STORY2SparksQuestsReportTime )
            {
                string messageKey = "UI/OptionalQuests/SparksQuestsActivated";
                Helper.MessageTypes messageType = Helper.MessageTypes.LIGHTBULB;
                UI.ShowSimpleInfoBox( locale.Get( messageKey ), messageType, UIInfoBox.BackgroundTypes.QUEST_COMPLETION );
                player.PlayerData.RegisterLogEntry( messageType, LogEntry.EntryTypes.HELPER_MESSAGE, messageKey );

                player.PlayerData.STORY2SparksQuestsReportTime = 0f;
            }
            else if ( beltItemInfoShowTime != 0f && Time.time >= beltItemInfoShowTime )
            {
                // Shows the item details for the pressed belt button if it still holds an item;
                // the timer and the pressed button are cleared either way.
                if ( pressedBeltButton != null && pressedBeltButton.CurrentItem != null )
                {
                    UI.ShowItemInformationWindow( pressedBeltButton.CurrentItem );
                }
                beltItemInfoShowTime = 0f;
                pressedBeltButton = null;
            }
            else if ( timeIndicatorShowTime != 0f && Time.time >= timeIndicatorShowTime )
            {
                // The time indicator and each characteristic have their own info deadline, and
                // each shows a localized message box once when its deadline is reached.
                UI.ShowSimpleMessageBox( locale.Get( "UI/TimeIndicatorInfo" ) );
                timeIndicatorShowTime = 0f;
            }
            else if ( healthCharacteristicInfoShowTime != 0f && Time.time >= healthCharacteristicInfoShowTime )
            {
                UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Health" ) );
                healthCharacteristicInfoShowTime = 0f;
            }
            else if ( satiationCharacteristicInfoShowTime != 0f && Time.time >= satiationCharacteristicInfoShowTime )
            {
                UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Satiation" ) );
                satiationCharacteristicInfoShowTime = 0f;
            }
            else if ( moraleCharacteristicInfoShowTime != 0f && Time.time >= moraleCharacteristicInfoShowTime )
            {
                UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Morale" ) );
                moraleCharacteristicInfoShowTime = 0f;
            }
            else if ( staminaCharacteristicInfoShowTime != 0f && Time.time >= staminaCharacteristicInfoShowTime )
            {
                UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Stamina" ) );
                staminaCharacteristicInfoShowTime = 0f;
            }
            else if ( virusCharacteristicInfoShowTime != 0f && Time.time >= virusCharacteristicInfoShowTime )
            {
                // The radiation text key ends with the current radiation state, so each state
                // reads its own localized text.
                UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Radiation/" + Debuffs.RadiationDamage.curRadationState ) );
                virusCharacteristicInfoShowTime = 0f;
            }
            else
            {
                // When none of the reports above is due, the special store, inventory, pause and
                // store buttons are unchecked.
                SpecialStoreButton.IsChecked = false;
                InventoryButton.IsChecked = false;
                PauseButton.IsChecked = false;
                StoreButton.IsChecked = false;
            }
        }
	}
}
