/*
 * Event handlers and list helpers for the HUD react to inventory, equipment slot, quest, debuff,
 * time-of-day and screen-size events, and to press, release and click input on HUD controls.
 * Throwable and weapon buttons share one layout: index 0 is the current selection, and indices 1
 * and up make up a popup list that the show and hide helpers fill and clear. Press handlers arm
 * timestamps as Time.time plus a settings delay and reset them to 0 on release. Flags such as
 * bThrowablesListIsBeingShown and bWasThrowablesListShown let a release tell a tap apart from a
 * hold that opened a list. Debuff icons come from a fixed pool of buttons keyed by debuff type
 * code, and debuffs that find no free button wait in a FIFO queue.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {

    /// <summary>
    /// Destroys any throwing-hands object and makes the weapon visible again. It then reselects the
    /// stored weapon, unless that index is 0, and makes the weapon, fire and throwable buttons
    /// clickable again.
    /// </summary>
    private void onWeaponsUnblocked() {
        if ( throwingHandsObject != null ) {
            Destroy( throwingHandsObject );
            throwingHandsObject = null;
        }

        WeaponBehavior.HideWeapon = false;
        if ( previouslySelectedWeaponIndex != 0 ) {
            PlayerWeapons pw = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
            // SelectWeapon is a coroutine started on the PlayerWeapons component, so the switch
            // can take several frames after this handler returns.
            pw.StartCoroutine( pw.SelectWeapon( previouslySelectedWeaponIndex ) );
        }

        WeaponButtons[ 0 ].IsClickable = true;
        FireButton.IsClickable = true;
        ThrowableButtons[ 0 ].IsClickable = true;
    }

    private void onItemAddedToPlayerInventory( int itemID, int amount ) {
        // A null result means no blueprint matched this item and amount, and then no message is
        // registered.
        BlueprintData newBlueprintData = bluePrintsManager.FindOptimalBlueprintByComponent( itemID, amount );
        if ( newBlueprintData != null ) {
            RegisterBlueprintMessage( newBlueprintData );
        }
    }

    /// <summary>
    /// Reconciles the throwable buttons with the inventory, then refreshes ammo, belt, selector
    /// phases and any nearby-construction shortcuts. It runs in that order because the selector
    /// phases read the CurrentItem values fixed in the first block.
    /// </summary>
    private void onPlayerInventoryChanged() {
        // ( re-)checking throwables
        bool bFullListRefreshNeeded = true;
        for ( int i = 0; i < ThrowableButtons.Length ; i++ ) {
            UIThrowableButton itemButton = ThrowableButtons[ i ];
            // A depleted stack (Amount 0 or less) is removed from its button so it can no longer
            // be shown or thrown.
            if ( itemButton.CurrentItem != null && itemButton.CurrentItem.Amount <= 0 ) {
                itemButton.CurrentItem = null;
            }
            if ( itemButton.Visible ) {
                itemButton.Refresh();
            }
            // The flag stays true only if every button, visible or not, ended up empty.
            if ( itemButton.CurrentItem != null ) {
                bFullListRefreshNeeded = false;
            }
        }
        // The current item is chosen again when no button holds an item, or when button 0 lost its
        // item even though list buttons still hold some. For example, if the current grenade stack
        // hits 0 while two list buttons still hold items, only the second condition triggers, and
        // the first sorted throwable becomes current.
        if ( bFullListRefreshNeeded || ThrowableButtons[ 0 ].CurrentItem == null ) {
            getAvailableThrowableItems( ref tempThrowableItemsList );
            if ( tempThrowableItemsList.size > 0 ) {
                Item item = tempThrowableItemsList[ 0 ];
                ThrowableButtons[ 0 ].CurrentItem = item;
                player.PlayerData.SelectedThrowableItemID = item.ID;
            } else {
                // -1 is stored as the selected ID when the inventory has no throwables at all.
                player.PlayerData.SelectedThrowableItemID = -1;
            }
        }

        // update ammo counts
        for ( int i = 0; i < WeaponButtons.Length ; i++ ) {
            // Only visible list buttons update their ammo. Hidden ones are refreshed when the list
            // is rebuilt.
            UIWeaponButton button = WeaponButtons[ i ];
            if ( button.Visible ) {
                button.UpdateAmmo();
            }
        }
        FireButton.UpdateAmmo();

        UpdateBelt();
        updateThrowablesSelectorPhase();
        updateWeaponSelectorPhase();

        // Fuel buttons are refreshed only for the fire and construction recipe types listed here.
        // Shortcuts are refreshed for every type except UNDEFINED.
        if ( nearbyConstructionType == RecipeData.Types.CAMPFIRE ||
             nearbyConstructionType == RecipeData.Types.FIREPLACE ||
             nearbyConstructionType == RecipeData.Types.STOVE ||
             nearbyConstructionType == RecipeData.Types.CONSTRUCTION ||
             nearbyConstructionType == RecipeData.Types.CONSTRUCTION_BLOCK_UPGRADE ) {
            updateCampfireFuelButtons();
        }
        if ( nearbyConstructionType != RecipeData.Types.UNDEFINED ) {
            updateNearbyConstructionShortcuts( nearbyConstructionType, true );
        }
    }

    /// <summary>
    /// Slot IDs pick the HUD parts to refresh. Slot 12 matches both the first branch and the
    /// artifact check below, so it updates the inventory texture and the artifact slots. IDs 20
    /// through 26 (seven slots) refresh the belt.
    /// </summary>
    private void onPlayerInventorySlotsChanged( int slotID, Item oldSlotItem, Item newSlotItem ) {
        if ( slotID == 12 ) {
            updateInventoryButtonTexture();
        } else if ( slotID == 3 ||
                    slotID == 6 ||
                    slotID == 7 ) {
            onWeaponsChange();
        } else if ( slotID >= 20 && slotID < 27 ) {
            UpdateBelt();
        }

        if ( slotID == 1 ||
             slotID == 4 ||
             slotID == 12 ) {
            updateArtifactSlots();
        }
    }

    /// <summary>
    /// When checked with an active task, this builds the task description text and syncs keyword
    /// controls under the label's parent. The depth puts those controls just above the label inside
    /// the main panel: a MainPanel depth of 2 and a label depth of 5 give 2000 + 5 + 1 = 2006.
    /// </summary>
    private void onActiveTaskCheckButtonCheck( UICheckButton button ) {
        if ( button.IsChecked && activeTask != null ) {
            int depth = MainPanel.depth * 1000 + TaskDetailsDescriptionLabel.depth + 1;
            TaskDetailsDescriptionLabel.text = activeTask.GetEnhancedDescription( TaskDetailsDescriptionLabel, player.LoadedLocationID, ref offsetsList );
            UI.SynchronizeKeywordCollisions( TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, depth, ref offsetsList, ref keywordControlsList );
        }
        AreTaskDetailsVisible = button.IsChecked;
        // With a duration of 8 and Time.time at 30, the closure time is 38. Unchecking, or a
        // duration of 0, stores 0 instead.
        if ( button.IsChecked && settings.HUDTaskDetailsDisplayDuration != 0 ) {
            taskDetailsClosureTime = Time.time + settings.HUDTaskDetailsDisplayDuration;
        } else {
            taskDetailsClosureTime = 0;
        }
    }

    private void onStoreButtonCheck( UICheckButton button ) {
        // Opening is skipped while bForbidWindowsOpening is set, and also on uncheck.
        if ( button.IsChecked && !bForbidWindowsOpening ) {
            if ( ShopWindow.Instance != null ) {
                // immediately close the previously opened ShopWindow instance in order to recreate it with new parameters
                ShopWindow.Instance.ForceClosure();
            }
            // The favourites tab opens only if the player has at least one favourite recipe.
            // Otherwise the weapons tab opens.
            ShopWindow.RequestedFilter = player.PlayerData.FavouriteRecipeIDs.Count > 0 ? ShopWindow.Filters.FAVOURITES : ShopWindow.Filters.WEAPONS;
            
            UIWindowsManager.OpenWindow< ShopWindow >( UIWindow.AnimationTypes.TOP );
        }
    }
    
    private void onSpecialStoreButtonCheck( UICheckButton button ) {
        if ( button.IsChecked && !bForbidWindowsOpening ) {
            if ( ShopWindow.Instance != null ) {
                // immediately close the previously opened ShopWindow instance in order to recreate it with new parameters
                ShopWindow.Instance.ForceClosure();
            }
            ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_CRYSTALS;
            // SpecialShopMode is set to true here and is not reset in this handler.
            ShopWindow.SpecialShopMode = true;

            UIWindowsManager.OpenWindow< ShopWindow >( UIWindow.AnimationTypes.TOP );
        }
    }

    private void onPauseButtonCheck( UICheckButton button ) {
        if ( button.IsChecked && !bForbidWindowsOpening ) {
            IngameMenuController.AddToScene();
        }
    }

    private void onPlayerInventoryWeaponIndexChanged() {
        onWeaponsChange();
    }

    /// <summary>
    /// Primary quests, and every quest in second-map mode, are queued to be reported. Other
    /// completed quests are queued for completion. Those others also log a description entry and
    /// then a conclusion entry, but only when a reward message exists. In STORY2 mode, specific
    /// quest IDs set report deadlines.
    /// </summary>
    private void onQuestTaskCompletion( QuestTaskData questTask ) {
        if ( questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode() ) {
            completedQuestTasksWhichNeedReporting.Add( questTask );
        } else {
            optionalQuestsWhichNeedCompletion.Add( questTask );

            string rewardMessage = UI.GetQuestCompletionMessage( questTask.ID );
            // An empty reward message skips both the log entries and the popup, though the quest
            // stays queued.
            if ( rewardMessage.Length > 0 ) {
                player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
                player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION, questTask.ID );

                string title = string.Empty;
                if ( questTask.HilightedTitle.Length > 0 ) {
                    title = questTask.HilightedTitle + "\n\n";
                }
                // A highlighted title, if any, goes above the message after a blank line. Literal
                // backslash-n pairs in the message become real line breaks.
                showQuestMessage( title + rewardMessage.Replace( "\\n", "\n" ), false, true );
            }
        }

        if ( globalPlayerData.CurrentGameMode == GameModes.STORY2 ) {
            if ( questTask.ID == settings.STORY2OptionalQuestsHouseRequiredQuest ) {
                // The deadline is relative to now: Time.time 100 with a timeout of 30 gives 130.
                // The two checks are independent, so one quest ID can set both deadlines.
                player.PlayerData.STORY2HouseQuestsReportTime = Time.time + settings.STORY2OptionalQuestsHouseMessageTimeout;
            }
            if ( questTask.ID == settings.STORY2OptionalQuestsSparksRequiredQuest ) {
                player.PlayerData.STORY2SparksQuestsReportTime = Time.time + settings.STORY2OptionalQuestsSparksMessageTimeout;
            }
        }
    }

    private void onQuestTaskDeliveryStart( QuestTaskData questTask ) {
        // Non-primary quests outside second-map mode are never queued for a delivery-start report.
        if ( questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode() ) {
            questTasksWhichNeedDeliveryStartReporting.Add( questTask );
        }
    }

    private void onSlotButtonPress( UICustomButton button, bool bPressed ) {
        if ( bPressed ) {
            // The cast assumes only belt buttons use this handler. Any other button type throws
            // InvalidCastException.
            UIBeltButton uiBeltButton = (UIBeltButton)button;
            // Pressing an empty belt slot arms nothing. Release always clears the timer but leaves
            // pressedBeltButton set.
            if ( uiBeltButton.CurrentItem != null ) {
                pressedBeltButton = uiBeltButton;
                beltItemInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
            }
        } else {
            beltItemInfoShowTime = 0f;
        }
    }

    private void onTimeIndicatorButtonPress( UICustomButton button, bool bPressed ) {
        // This uses the belt info delay, as do the health, satiation, morale, stamina and virus
        // handlers below. One setting controls every hold-to-show tooltip.
        if ( bPressed ) {
            timeIndicatorShowTime = Time.time + settings.HUDBeltInfoShowDelay;
        } else {
            timeIndicatorShowTime = 0f;
        }
    }

    private void onHealthInteractiveAreaPress( bool bPressed ) {
        if ( bPressed ) {
            healthCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
        } else {
            healthCharacteristicInfoShowTime = 0f;
        }
    }
    
    private void onSatiationInteractiveAreaPress( bool bPressed ) {
        if ( bPressed ) {
            satiationCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
        } else {
            satiationCharacteristicInfoShowTime = 0f;
        }
    }

    private void onMoraleInteractiveAreaPress( bool bPressed ) {
        if ( bPressed ) {
            moraleCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
        } else {
            moraleCharacteristicInfoShowTime = 0f;
        }
    }
    
    private void omStaminaInteractiveAreaPress( bool bPressed ) {
        if ( bPressed ) {
            staminaCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
        } else {
            staminaCharacteristicInfoShowTime = 0f;
        }
    }

    private void onVirusInteractiveAreaPress( bool bPressed ) {
        if ( bPressed ) {
            virusCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
        } else {
            virusCharacteristicInfoShowTime = 0f;
        }
    }

    /// <summary>
    /// A press arms the list timer and clears the "was shown" flag for this new press.
    /// </summary>
    private void onCurrentThrowablePress( UICustomButton button, bool bPressed ) {
        if ( bPressed ) {
            bWasThrowablesListShown = false;
            throwablesListShowTime = Time.time + settings.HUDThrowablesListShowDelay;
        } else {
            throwablesListShowTime = 0f;
            // On release, a throw happens only if the list neither is open nor was opened and
            // closed during this press. Otherwise the release just closes the list, so a hold that
            // opened the list never throws.
            if ( !bThrowablesListIsBeingShown && !bWasThrowablesListShown ) {
                ThrowThrowable();
            } else {
                hideThrowablesList();
            }
        }
    }

    private void onCurrentWeaponPress( UICustomButton button, bool bPressed ) {
        if ( bPressed ) {
            weaponsListShowTime = Time.time + settings.HUDWeaponsListShowDelay;
        } else {
            // Releasing with the list closed asks for a reload, but only when a non-melee weapon
            // is equipped. With no weapon, or a melee one, the release does nothing. Releasing
            // with the list open closes it instead.
            weaponsListShowTime = 0f;
            if ( !bWeaponsListIsBeingShown ) {
                WeaponItem weapon = WeaponButtons[ 0 ].CurrentWeapon;
                if ( weapon != null && !WeaponItem.IsMeleeWeapon( weapon.WeaponType ) ) {
                    FPSPlayer.Instance.Reload = true;
                }
            } else {
                hideWeaponsList();
            }
        }
    }

    private void onActiveTaskPress( UICustomButton button, bool bPressed ) {
        if ( bPressed ) {
            bWasQuestsListShown = false;
            // The quest list reuses the throwables list delay. A release only closes the list and
            // never triggers an action of its own.
            questsListShowTime = Time.time + settings.HUDThrowablesListShowDelay;
        } else {
            questsListShowTime = 0f;
            if ( bQuestsListIsBeingShown || bWasQuestsListShown ) {
                hideQuestsList();
            }
        }
    }

    private void onWeaponSelectorButtonClick( UICustomButton button ) {
        if ( bWeaponsListIsBeingShown ) {
            hideWeaponsList();
        } else if ( showWeaponsList() ) {
            button.IsForcedPressedState = true;
        }
    }

    /// <summary>
    /// Syncs the current weapon button and the fire button to the weapon at the selected slot
    /// index. IsBroken is false when no weapon is equipped.
    /// </summary>
    private void onWeaponsChange() {
        UIWeaponButton currentWeaponButton = WeaponButtons[ 0 ];
        currentWeaponButton.CurrentWeapon = player.InventorySlots.GetWeapon( player.InventorySlots.GetWeaponIndex() );
        currentWeaponButton.IsBroken = currentWeaponButton.CurrentWeapon != null && currentWeaponButton.CurrentWeapon.IsBroken;
        currentWeaponButton.UpdateAmmo();

        FireButton.CurrentWeapon = currentWeaponButton.CurrentWeapon;
        FireButton.IsBroken = currentWeaponButton.IsBroken;
        FireButton.UpdateAmmo();

        updateWeaponSelectorPhase();
        // An open list is rebuilt at once so it never offers the weapon that just became current.
        if ( bWeaponsListIsBeingShown ) {
            showWeaponsList();
        }
   }

    private void restoreSelectedThrowable() {
        // Keeps the remembered throwable ID while any item with that ID remains. Otherwise it
        // falls back to the first sorted throwable, or stores -1 when there is none.
        List< Item > remainedThrowableItems = player.Inventory.GetItemsByID( player.PlayerData.SelectedThrowableItemID );
        Item newItem = null;
        if ( remainedThrowableItems == null || remainedThrowableItems.Count == 0 ) {
            getAvailableThrowableItems( ref tempThrowableItemsList );
            if ( tempThrowableItemsList.size > 0 ) {
                newItem = tempThrowableItemsList[ 0 ];
            }
        } else {
            newItem = remainedThrowableItems[ 0 ];
        }

        if ( newItem != null ) {
            ThrowableButtons[ 0 ].CurrentItem = newItem;
            player.PlayerData.SelectedThrowableItemID = newItem.ID;
        } else {
            player.PlayerData.SelectedThrowableItemID = -1;
        }
    }

    /// <summary>
    /// The list is cleared first, so callers can pass the shared temp list and get only the current
    /// inventory. A null item list from the inventory leaves it empty. ignoredItem is compared by
    /// reference, so other stacks with the same ID are still included.
    /// </summary>
    private void getAvailableThrowableItems( ref BetterList< ThrowableItem > sortedThrowablesList, Item ignoredItem = null ) {
        sortedThrowablesList.Clear();
        
        List< Item > throwableItems = player.Inventory.GetItemsByType( Item.Types.THROWABLE );
        if ( throwableItems != null ) {
            for ( int i = 0; i < throwableItems.Count; i++ ) {
                Item item = throwableItems[ i ];
                if ( item == ignoredItem ) {
                    continue;
                }
                sortedThrowablesList.Add( (ThrowableItem)item );
            }
            // Sorting uses ThrowableItemsComparator, so index 0 is the item chosen by default
            // elsewhere in this class.
            sortedThrowablesList.Sort( ThrowableItemsComparator );
        }
    }

    /// <summary>
    /// Gestures are blocked while the list is open, and the current item is left out of the
    /// candidates. Buttons 1 and up take the sorted items in order. With four buttons and two
    /// candidates, buttons 1 and 2 show items and button 3 is hidden.
    /// </summary>
    private void showThrowablesList() {
        FPSGestures.AreGesturesBlocked = true;
        bWasThrowablesListShown = false;
        bThrowablesListIsBeingShown = true;
        Item ignoredItem = ThrowableButtons[ 0 ].CurrentItem;

        getAvailableThrowableItems( ref tempThrowableItemsList, ignoredItem );

        int curSortedItemListIndex = 0;
        for ( int i = 1; i < ThrowableButtons.Length ; i++ ) {
            UIThrowableButton button = ThrowableButtons[ i ];
            Item newItem = curSortedItemListIndex < tempThrowableItemsList.size ? tempThrowableItemsList[ curSortedItemListIndex ] : null;
            button.CurrentItem = newItem;
            button.Refresh();
            button.Visible = !( newItem == null );
            
            curSortedItemListIndex++;
        }
    }

    private void hideThrowablesList() {
        FPSGestures.AreGesturesBlocked = false;
        // Records whether the list was actually open so the next release skips the throw.
        bWasThrowablesListShown = bThrowablesListIsBeingShown;
        bThrowablesListIsBeingShown = false;
        if ( hilightedThrowableButton != null ) {
            hilightedThrowableButton.IsForcedPressedState = false;
            hilightedThrowableButton = null;
        }
        for ( int i = 1; i < ThrowableButtons.Length ; i++ ) {
            ThrowableButtons[ i ].Visible = false;
        }
    }

    /// <summary>
    /// Fills buttons 1 and up with the equipped weapon slots, skipping the current slot index, and
    /// marks them Phase 1 with a bullet overlay. Once the slot index reaches WeaponsCount, it fills
    /// the rest from the sorted unequipped list, marked Phase 0 with no overlay. It returns false
    /// when nothing was listed.
    /// </summary>
    private bool showWeaponsList() {
        bWeaponsListIsBeingShown = true;

        int unequippedWeaponIndex = 0;
        int uiSlotIndex = 1;
        int sortedListWeaponID = 0;
        bool bFishingAllowed = FishingRod.IsFishingAllowed();
        bool noWeaponsEquipped = WeaponButtons[ 0 ].CurrentWeapon == null;

        bool bFillRegular = true;

        /*
         * gathering unequipped weapons
         */
        gatherUnequippedWeapons( ref tempWeaponsList );

        for ( int i = 1; i < WeaponButtons.Length ; i++ ) {
            // adjust weapon index
            if ( unequippedWeaponIndex == player.InventorySlots.GetWeaponIndex() ) {
                unequippedWeaponIndex++;
            }
            WeaponItem unequippedWeapon = player.InventorySlots.GetWeapon( unequippedWeaponIndex );

            // fill the rest of weapons list with unequipped weapons
            if ( unequippedWeaponIndex >= player.InventorySlots.WeaponsCount ) {
                bFillRegular = false;
                if ( sortedListWeaponID < tempWeaponsList.size ) {
                    unequippedWeapon = tempWeaponsList.buffer[ sortedListWeaponID ];
                    sortedListWeaponID++;
                }
            }

            if ( globalPlayerData.IsTutorialStoryMode() && unequippedWeapon != null && unequippedWeapon.IsPremium && !player.PlayerData.IsInventoryAvailable ) {
                i--;
            }
            // skip the fishing rod if there is no fishing hole nearby
            if ( !bFishingAllowed && unequippedWeapon != null && unequippedWeapon.WeaponType == WeaponItem.Types.FISHING_ROD ) {
                unequippedWeapon = null;
            }

            // this unequipped weapon has passed all checks and one could be gathered into the list
            bool bWeaponAdded = unequippedWeapon != null || !noWeaponsEquipped;
            if ( bWeaponAdded ) {
                UIWeaponButton selectableWeaponButton = WeaponButtons[ uiSlotIndex ];
                selectableWeaponButton.Phase = bFillRegular ? 1 : 0;
                selectableWeaponButton.CurrentWeapon = unequippedWeapon;
                selectableWeaponButton.IsBroken = unequippedWeapon != null && unequippedWeapon.IsBroken;
                selectableWeaponButton.UpdateAmmo();
                selectableWeaponButton.Visible = true;

                // The bullet marks entries taken from equipped slots.
                selectableWeaponButton.OverlayText = bFillRegular ? '•'.ToString() : string.Empty;

                selectableWeaponButton.SecondaryOverlayText = unequippedWeapon != null ? unequippedWeapon.Title : string.Empty;
                UILabel lbl = selectableWeaponButton.GetLabel( 2 );
                // Label 2 shows the title in the premium color for premium weapons and in white
                // otherwise, always at half alpha.
                Color color = ( unequippedWeapon != null && unequippedWeapon.IsPremium ) ? uiColors.PremiumItemColor : Color.white;
                color.a = 0.5f;
                lbl.color = color;

                if ( unequippedWeapon == null ) {
                    noWeaponsEquipped = true;
                }
                uiSlotIndex++;
            } else if ( bFillRegular ) {
                i--;
            }

            unequippedWeaponIndex++;
        }

        // Nothing was listed, so this returns before the remaining buttons are hidden and before
        // the auto-close time is set.
        if ( uiSlotIndex == 1 ) { // we have no weapons to select
            return false;
        }
        for ( int i = uiSlotIndex; i < WeaponButtons.Length ; i++ ) {
            UIWeaponButton notUsedSlot = WeaponButtons[ i ];
            notUsedSlot.Visible = false;
        }

        // Sets the time at which the list should close on its own.
        weaponsListHideTime = Time.time + settings.HUDWeaponsListAutoClosureTime;
        return true;
    }

    private void hideWeaponsList() {
        bWeaponsListIsBeingShown = false;
        for ( int i = 1 ; i < WeaponButtons.Length; i++ ) {
            WeaponButtons[ i ].Visible = false;
        }
        // Releases the forced pressed look that onWeaponSelectorButtonClick set on button 0.
        WeaponButtons[ 0 ].IsForcedPressedState = false;
    }

    /// <summary>
    /// If no quests are returned, it exits before blocking gestures or setting the flags, so the
    /// list counts as never shown.
    /// </summary>
    private void showQuestsList() {
        getQuests( ref tempQuestList, activeTask );
        if ( tempQuestList.size == 0 ) {
            return;
        }

        FPSGestures.AreGesturesBlocked = true;
        bWasQuestsListShown = false;
        bQuestsListIsBeingShown = true;

        int maxTextWidth = 0;
        for ( int i = 0; i < QuestButtons.Length ; i++ ) {
            UIQuestButton button = QuestButtons[ i ];
            QuestTaskData questTask = i < tempQuestList.size ? tempQuestList[ i ] : null;
            if ( questTask != null ) {
                button.CurrentQuest = questTask;
                // Each width is read after CurrentQuest is assigned, so it reflects that quest's
                // text.
                int curWidth = button.BackgroundWidth;
                if ( curWidth > maxTextWidth ) {
                    maxTextWidth = curWidth;
                }
            }
            button.Visible = !( questTask == null );
        }

        // Visible buttons form a prefix, because quests fill indices 0 to size-1 in order, so the
        // loop can stop at the first hidden one. Widths of 120, 180 and 150 all become 180.
        for ( int i = 0; i < QuestButtons.Length ; i++ ) {
            UIQuestButton button = QuestButtons[ i ];
            if( !button.Visible ) {
                break;
            }
            button.BackgroundWidth = maxTextWidth;
        }
    }

    private void hideQuestsList() {
        FPSGestures.AreGesturesBlocked = false;
        // As with throwables, this keeps the state of the current press for onActiveTaskPress.
        bWasQuestsListShown = bQuestsListIsBeingShown;
        bQuestsListIsBeingShown = false;
        if ( hilightedQuestButton != null ) {
            hilightedQuestButton.IsForcedPressedState = false;
            hilightedQuestButton = null;
        }

        for ( int i = 0; i < QuestButtons.Length ; i++ ) {
            QuestButtons[ i ].Visible = false;
        }
    }

    /// <summary>
    /// Gathers unequipped weapons with one entry per item ID, keeping the copy with the highest
    /// Durability. With copies at 40 and 90, the 90 copy is kept. On a tie, the first copy seen
    /// stays. Items whose ID IsItemEquipped reports are skipped.
    /// </summary>
    private void gatherUnequippedWeapons( ref BetterList< WeaponItem > weaponsList ) {
        tempWeaponsMap.Clear();
        weaponsList.Clear();

        List< Item > weaponItems = player.Inventory.GetItemsByType( Item.Types.WEAPON );
        if ( weaponItems != null ) {
            for ( int i = 0; i < weaponItems.Count; i++ ) {
                Item item = weaponItems[ i ];
                if ( player.InventorySlots.IsItemEquipped( item.ID ) ) {
                    continue;
                }
                WeaponItem newWeapon = (WeaponItem)item;
                WeaponItem runningWeapon = null;
                if ( tempWeaponsMap.TryGetValue( item.ID, out runningWeapon ) ) {
                    if ( runningWeapon.Durability < newWeapon.Durability ) {
                        tempWeaponsMap[ item.ID ] = newWeapon;
                    }
                } else {
                    tempWeaponsMap.Add( item.ID, newWeapon );
                }
            }

            foreach ( KeyValuePair<int,WeaponItem> kvp in tempWeaponsMap ) {
                weaponsList.Add( kvp.Value );
            }
            // The dictionary's order is not relied on, because the list is sorted with
            // WeaponItemsComparator afterwards.
            weaponsList.Sort( WeaponItemsComparator );
        }
    }

    private void updateThrowablesSelectorPhase() {
        UIThrowableButton itemButton = ThrowableButtons[ 0 ];
        List< Item > remainedThrowableItems = player.Inventory.GetItemsByType( Item.Types.THROWABLE );
        bool bPhase1 = ( itemButton.CurrentItem == null && remainedThrowableItems != null && remainedThrowableItems.Count > 0 ) ||
                       ( itemButton.CurrentItem != null && remainedThrowableItems != null && remainedThrowableItems.Count > 1 );
        // with no current item, any remaining throwable gives a selector;
        // with a current item, there must be something besides it to select
        itemButton.Phase = bPhase1 ? 1 : 0;
    }

    /// <summary>
    /// Walks the same candidate sequence as showWeaponsList without touching any buttons, and stops
    /// at the first entry that would be listed. It also refills the shared tempWeaponsList.
    /// </summary>
    private void updateWeaponSelectorPhase() {
        UIWeaponButton currentWeaponButton = WeaponButtons[ 0 ];
        int unequippedWeaponIndex = 0;
        int sortedListWeaponID = 0;
        bool bFishingAllowed = FishingRod.IsFishingAllowed();
        bool noWeaponsEquipped = currentWeaponButton.CurrentWeapon == null;
        bool bFillRegular = true;
        bool bPhaseWillBeOne = false;

        // gather unequipped weapons list
        gatherUnequippedWeapons( ref tempWeaponsList );
        
        for ( int i = 1; i < WeaponButtons.Length ; i++ ) {
            // adjust weapon index
            if ( unequippedWeaponIndex == player.InventorySlots.GetWeaponIndex() ) {
                unequippedWeaponIndex++;
            }
            WeaponItem unequippedWeapon = player.InventorySlots.GetWeapon( unequippedWeaponIndex );

            // fill the rest of weapons list with unequipped weapons
            if ( unequippedWeaponIndex >= player.InventorySlots.WeaponsCount ) {
                bFillRegular = false;
                if ( sortedListWeaponID < tempWeaponsList.size ) {
                    unequippedWeapon = tempWeaponsList.buffer[ sortedListWeaponID ];
                    sortedListWeaponID++;
                }
            }

            if ( globalPlayerData.IsTutorialStoryMode() && unequippedWeapon != null && unequippedWeapon.IsPremium && !player.PlayerData.IsInventoryAvailable ) {
                i--;
            }
            // skip the fishing rod if there is no fishing hole nearby
            if ( !bFishingAllowed && unequippedWeapon != null && unequippedWeapon.WeaponType == WeaponItem.Types.FISHING_ROD ) {
                unequippedWeapon = null;
            }

            // this unequipped weapon has passed all checks and could be gathered into the list -- selector exists
            if ( unequippedWeapon != null || !noWeaponsEquipped ) {
                bPhaseWillBeOne = true;
                break;
            } else if ( bFillRegular ) {
                i--;
            }

            unequippedWeaponIndex++;
        }

        bPhaseWillBeOne = false; // hardcoded: selector should be always 1-phase, because two-phased selector exposes an extra equipped weapon
        // The flag is false at this point, so the current weapon button is always set to Phase 1.
        currentWeaponButton.Phase = bPhaseWillBeOne ? 0 : 1;
    }

    private void onHealthIconClick() {
        // The amount requested is the shortfall: MaxHealth 100 and HP 65 ask for 35. Full health
        // requests nothing.
        float HPNeeded = player.PlayerData.MaxHealth - player.PlayerData.HP;
        if ( HPNeeded > 0 ) {
            player.UseOptimalItem( Player.OptimalItemTypes.HEALTH_RECOVERY, HPNeeded );
        }
    }
    
    private void onSatiationIconClick() {
        // Satiation is measured against 100, so 70 asks for 30.
        float satiationNeeded = 100f - player.PlayerData.Satiation;
        if ( satiationNeeded > 0 ) {
            player.UseOptimalItem( Player.OptimalItemTypes.SATIATION_RECOVERY, satiationNeeded );
        }
    }

    private void onMoraleIconClick() {
        // Morale also uses a ceiling of 100.
        float moraleNeeded = 100f - player.PlayerData.Morale;
        if ( moraleNeeded > 0 ) {
            player.UseOptimalItem( Player.OptimalItemTypes.MORALE_RECOVERY, moraleNeeded );
        }
    }

    private void onVirusIconClick() {
        // Radiation state gates the request, and the amount requested is the player's current
        // radiation level.
        if ( Debuffs.RadiationDamage.curRadationState > 0 ) {
            player.UseOptimalItem( Player.OptimalItemTypes.VIRUS_RECOVERY, player.PlayerData.RadiationLevel );
        }
    }

    /// <summary>
    /// Hidden and unsupported debuffs are ignored. A type that is already shown only increments its
    /// button's count. A new type takes the first invisible pooled button. If every button is
    /// visible, the debuff is queued.
    /// </summary>
    private void onAppliedPlayerDebuff( Debuffs.BaseDebuff debuff ) {
        if ( debuff.IsHidden || !UIDebuffButton.IsDebuffSupported( debuff ) ) {
            return;
        }
        int debuffTypeCode = debuff.GetTypeCode();
        UIDebuffButton debuffButton = null;
        if ( debuffTypesMap.TryGetValue( debuffTypeCode, out debuffButton ) ) {
            debuffButton.Count++;
        } else {
            UIDebuffButton uiDebuffButton = null;
            for ( int i = 0; i < debuffButtonsList.size; i++ ) {
                UIDebuffButton button = debuffButtonsList.buffer[ i ];
                if ( !button.Visible ) {
                    uiDebuffButton = button;
                    break;
                }
            }
            if ( uiDebuffButton != null ) {
                uiDebuffButton.Debuff = debuff;
                uiDebuffButton.Count = 1;
                uiDebuffButton.Visible = true;
                debuffTypesMap.Add( debuffTypeCode, uiDebuffButton );
                // Repositioning the group reflows the visible buttons after one becomes visible.
                DebuffsGroup.Reposition();
            } else {
                queuedDebuffsList.Add( debuff );
            }
        }
    }

    /// <summary>
    /// If the type has a button, its count is decremented. Otherwise this exact debuff instance,
    /// matched by reference, is removed once from the queue.
    /// </summary>
    private void onRemovedPlayerDebuff( Debuffs.BaseDebuff debuff ) {
        if ( debuff.IsHidden || !UIDebuffButton.IsDebuffSupported( debuff ) ) {
            return;
        }
        int debuffTypeCode = debuff.GetTypeCode();
        bool bDebuffRegistered = removeRegisteredDebuff( debuffTypeCode, true );
        if ( !bDebuffRegistered ) {
            for ( int i = 0; i < queuedDebuffsList.size; i++ ) {
                if ( queuedDebuffsList[ i ] == debuff ) {
                    queuedDebuffsList.RemoveAt( i );
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Decrements the type's count and frees its button only when the count reaches 0. The group is
    /// repositioned either way, and the queue is offered a slot when bUpdateDebuffsList is set.
    /// Returns false when the type has no button.
    /// </summary>
    private bool removeRegisteredDebuff( int debuffTypeCode, bool bUpdateDebuffsList ) {
        UIDebuffButton debuffButton = null;
        if ( debuffTypesMap.TryGetValue( debuffTypeCode, out debuffButton ) ) {
            debuffButton.Count--;
            if ( debuffButton.Count == 0 ) {
                debuffButton.Debuff = null;
                debuffButton.Visible = false;
                debuffTypesMap.Remove( debuffTypeCode );
            }
            DebuffsGroup.Reposition();
            if ( bUpdateDebuffsList ) {
                onDebuffControlBecameAvailable();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The queue is FIFO. A dequeued debuff goes through onAppliedPlayerDebuff again, so it joins
    /// an existing button of its type, or goes back to the end of the queue if no button is free.
    /// </summary>
    private void onDebuffControlBecameAvailable() {
        if ( queuedDebuffsList.size > 0 ) {
            Debuffs.BaseDebuff debuff = queuedDebuffsList[ 0 ];
            queuedDebuffsList.RemoveAt( 0 );
            onAppliedPlayerDebuff( debuff );
        }
    }

    public bool IsPointInJoystickMovementArea( Vector2 pos ) {
        // The screen position is converted to UI coordinates before it is tested against
        // JoystickMovementArea.
        pos = UI.ConvertPositionToUIPosition( pos );
        return UI.IsPointInRect( pos, JoystickMovementArea, Vector2.zero );
    }

    private void OnTimeOfTheDayChanged( TimeOfTheDay timeOfTheDay ) {
        // The interpolator is started only if it is not already running, so repeated changes don't
        // restart it.
        if ( !timeIndicatorInterpolator.IsActive ) {
            timeIndicatorInterpolator.Start();
        }

        string imgName = string.Empty;
        switch ( timeOfTheDay ) {
            case TimeOfTheDay.Day:          imgName = "Clock_day";          break;
            // Evening and morning share the transition image. An unlisted value leaves the name
            // empty and loads just the folder path.
            case TimeOfTheDay.Evening:      imgName = "Clock_transition";   break;
            case TimeOfTheDay.Morning:      imgName = "Clock_transition";   break;
            case TimeOfTheDay.Night:        imgName = "Clock_night";        break;
        }

        UI.LoadDynamicTexture( TimeIndicatorBackground, "/TimeOfDay/" + imgName );
    }

    private void onRadiationControllerActivated() {
        VirusIcon.Visible = true;
        VirusGradeIcon.Visible = true;
        PlayerVirusLabel.Visible = true;
        // Each call subtracts the delta from the background width again.
        CharacteristicsBackground.width -= PrimaryMapCharacteristicsBackgroundWidthDelta;
    }

    private void onScreenResize() {
        BlackoutTexture.width = UIRoot.Root.activeWidth;
        BlackoutTexture.height = UIRoot.Root.activeHeight;
        recalculateUIAreas();
        // Colliders are refreshed last, after the blackout size and UI areas are recalculated.
        UI.ForceUpdateBoxColliders( CachedGameObject );
    }
}
