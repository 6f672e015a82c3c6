/*
 * Part of the HUD class that turns game events and HUD button presses into on-screen feedback and
 * player actions. processMessage sends each queued message to a formatter chosen by the runtime
 * type of its source, and these write into MessageLabel and set messageHideTime. Button handlers
 * open windows, use belt items, craft from shortcuts, fill or cancel construction placeholders,
 * add campfire fuel and trigger mob push-offs. Several methods share scratch collections
 * (tempRequirementsMap, tempItemsList, tempThrowableItemsList) and the nearest-construction
 * fields, so these must be read right after they are filled. Artifact indicators and the throwable
 * button are pools of HUD buttons that are reused rather than created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
#region VARIABLES

		#region TEMP
				/// <summary>
				/// Moves each visible animated craft shortcut along a straight line from its
				/// AnimationStartPosition toward RecipesTarget, using the interpolator value t as
				/// the fraction travelled; with a filter, only that one button is moved. Example:
				/// start (0,0), target (100,40), t = 0.5 gives (50,20).
				/// </summary>
				private void updateVanishingCraftShortcuts(UICraftShortcutButton filter = null)
				{
						UICraftShortcutButton button = null;
						for (int i = 0; i < animatedCraftShortcutButtons.size; i++)
						{
								button = animatedCraftShortcutButtons.buffer[i];
								if (!button.Visible)
								{
										continue;
								}
					   		if (filter != null && filter != button)
					  	  	{
						    		continue;						  
					  	  	}
								Vector2 currentPosition = (Vector2) button.CachedTransform.localPosition;
								float t = button.Interpolator.GetValue();
								
								currentPosition.x = button.AnimationStartPosition.x + (RecipesTarget.localPosition.x - button.AnimationStartPosition.x) * t;
								currentPosition.y = button.AnimationStartPosition.y + (RecipesTarget.localPosition.y - button.AnimationStartPosition.y) * t;								
								
								UI.RepositionXY(button, currentPosition.x, currentPosition.y, true);
								// When a button's interpolator has finished, the button is hidden
								// and the recipes button animation starts, unless it is already
								// running, so that several buttons arriving together start it only
								// once.
								if (!button.Interpolator.IsActive)
								{
									button.Visible = false;
									if (!recipesButtonInterpolator.IsActive)
									{
										recipesButtonInterpolator.Start();
									}
								}
						}
				}
		#endregion

#endregion

		#region PERFORMING
				/// <summary>
				/// Chooses a formatter by the runtime type of MessageSource; the order of the type
				/// checks matters if these task types inherit from one another. Any source that is
				/// not one of the listed task types is treated as a string, either already
				/// localized or a locale key.
				/// </summary>
				private void processMessage(MessageData messageData)
				{
						if (messageData.MessageSource is TaskData)
						{
								processTaskMessage((TaskData) messageData.MessageSource);
						}
						else if (messageData.MessageSource is SubTaskData)
						{
								processSubTaskMessage((SubTaskData) messageData.MessageSource);
						}
						else if (messageData.MessageSource is GlobalTaskData)
						{
								GlobalTaskData globalTask = (GlobalTaskData) messageData.MessageSource;
								// Global, quest and challenge task messages never show
								// MessageLabel: each of these branches sets the hide time to now
								// and returns before the label is made visible.
								if (globalTask.State == BaseTaskData.States.ACTIVE)
								{
										messageHideTime = Time.time;
										return;
								}
								processGlobalTaskMessage(globalTask);
								messageHideTime = Time.time;
								return;
						}
						else if (messageData.MessageSource is QuestTaskData)
						{
								QuestTaskData questTask = (QuestTaskData) messageData.MessageSource;
								messageHideTime = Time.time;
								return;
						}
						else if (messageData.MessageSource is ChallengeTaskData)
						{
								messageHideTime = Time.time;
								return;
						}
						else 
						{
								MessageLabel.text = messageData.bAlreadyLocalized ? (string) messageData.MessageSource : locale.Get((string) messageData.MessageSource);
						}
						MessageLabel.Visible = true;
						// A MessageDuration of 0 means the default MessageTTL is used; otherwise
						// the message lasts for the given duration from now.
						messageHideTime = Time.time + (messageData.MessageDuration == 0? MessageTTL : messageData.MessageDuration);
				}		
		 		
				/// <summary>
				/// Fills MessageLabel for regular tasks. Lost-bag recovery tasks get a countdown,
				/// success or failure text; other tasks get failure, reported, completed or a
				/// progress/title line, checked in that order.
				/// </summary>
				private void processTaskMessage(TaskData task)
				{
						if (task.Type == TaskTypes.RECOVER_INVENTORY)
						{
								switch (task.State)
								{
								case BaseTaskData.States.ACTIVE:
							  		// Remaining time is split into whole minutes and leftover
							  		// seconds. Example: 125 s left gives minutes = 2 and seconds =
							  		// 5, so the text holds "2 …minutes 5 …seconds" with a space
							  		// between.
							  		TimeSpan span = task.ExpirationTime - Shared.ServerTime.S.DateTime;
							  		int minutes = (int) span.TotalMinutes;
							  		int seconds = (int) span.TotalSeconds - minutes * 60;
							  		string totalSeconds = string.Empty;
							   		if (minutes > 0)
							   		{
							     			totalSeconds += minutes + " " + locale.Get("UI/LostBagExpirationMessageMinutes");
							   		}
							   		if (seconds > 0)
							   		{
							     			if (totalSeconds.Length > 0)
							   			{
							       				totalSeconds += " ";
							     			}
							     			totalSeconds += seconds + " " + locale.Get("UI/LostBagExpirationMessageSeconds");
							  	 	}
							   		// If the time has run out (both parts zero or negative), the
							   		// label text is left unchanged.
							   		if (totalSeconds.Length > 0)
							   		{
							     			MessageLabel.text = locale.Get("UI/LostBagExpirationMessage").Replace("{x}", totalSeconds);
							  		}
										break;
								case BaseTaskData.States.COMPLETED: 								
										MessageLabel.text = locale.Get("UI/LostBagSuccessfulRecoveryMessage");								
										break;
								case BaseTaskData.States.FAILED: 								
										MessageLabel.text = locale.Get("UI/LostBagRecoveryFailedMessage");								
										break;
								}
						}
						else
						{
								if (task.State == BaseTaskData.States.FAILED)
								{
										string failMessage = locale.Get("UI/TaskFailed");
										if (task.IsExpired)
										{
												failMessage += " " + locale.Get("UI/TaksExpired");
										}								
										MessageLabel.text = failMessage + " " + locale.Get("UI/Tasls/ReturnToBase");
								}
								else if (task.IsReported)
								{						
										MessageLabel.text = locale.Get("UI/TaskReported");
								}
								else if (task.State == BaseTaskData.States.COMPLETED)
								{						
										MessageLabel.text = locale.Get("UI/TaskCompleted");
								}
								else
								{
										// FIND_ITEM targets are looked up as items under the
										// "Items/" locale prefix; every other type is looked up as
										// a mob under "ID/".
										string itemType = task.Type == TaskTypes.FIND_ITEM? ItemIdentifiers.S.GetValue(task.TargetID) : MobIdentifiers.S.GetValue(task.TargetID);
										string itemName = locale.Get((task.Type == TaskTypes.FIND_ITEM? "Items/" : "ID/") + itemType);
										// Once progress has started, the status template takes
										// current amount, target count and name; before that, the
										// title template takes only target count and name.
										if (task.CurrentAmount > 0)
										{	
												string statusMessageTemplate = locale.Get((task.Type == TaskTypes.FIND_ITEM? "UI/FindItemTaskStatus" : "UI/KillMobTaskStatus"));
												MessageLabel.text = string.Format(statusMessageTemplate, task.CurrentAmount.ToString(), task.TargetObjectsCount.ToString(), itemName);
										}
										else
										{
												string titleMessageTemplate = locale.Get((task.Type == TaskTypes.FIND_ITEM? "UI/FindItemTask" : "UI/KillMobTask"));							
												MessageLabel.text = string.Format(titleMessageTemplate, task.TargetObjectsCount.ToString(), itemName);
										}
								}
						}
				}
				
				/// <summary>
				/// Only failed subtasks produce text; for any other state the label keeps its
				/// previous text.
				/// </summary>
				private void processSubTaskMessage(SubTaskData subTask)
				{
						if (subTask.State == BaseTaskData.States.FAILED)
						{
								MessageLabel.text = string.Format(locale.Get("UI/SubTaskFailure"), subTask.Description);
						}
				}
				
				/// <summary>
				/// Only completed or failed global tasks produce a message, and it goes through
				/// showQuestMessage instead of MessageLabel; other states leave description empty
				/// and nothing is shown.
				/// </summary>
				private void processGlobalTaskMessage(GlobalTaskData globalTask)
				{
						string description = string.Empty;
						switch (globalTask.State)
						{
						case BaseTaskData.States.COMPLETED: 
								description = string.Format(locale.Get("UI/CompletedGlobalTask"), globalTask.Description);
								break;
						case BaseTaskData.States.FAILED: 
								description = string.Format(locale.Get("UI/ExpiredGlobalTask"), globalTask.Description);
								break;
						}
						if (description.Length > 0)
						{
								showQuestMessage(description, false);
						}
						
				}
		
				/// <summary>
				/// Writes quest task progress into MessageLabel, but only for ACTIVE tasks of the
				/// five listed types; any other state or type leaves the label unchanged.
				/// </summary>
				private void processQuestTaskMessage(QuestTaskData questTask)
				{
						BaseTaskData.States state = questTask.State;
						switch (state)
						{
						case BaseTaskData.States.ACTIVE:
								TaskTypes type = questTask.Type;
								switch (type)
								{
								case TaskTypes.FIND_ITEM:
										string itemName = locale.Get("Items/" + ItemIdentifiers.S.GetValue(questTask.TargetID));
										MessageLabel.text = string.Format(locale.Get("UI/QuestFindItemTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), itemName);
										break;
								case TaskTypes.KILL_MOB:
										string mobName = locale.Get("ID/" + MobIdentifiers.S.GetValue(questTask.TargetID));
										MessageLabel.text = string.Format(locale.Get("UI/QuestKillMobTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), mobName);
										break;
								case TaskTypes.KILL_OBJECT:
										// TargetID is cast to the EntityTypes enum so that the
										// enum member's name forms the locale key.
										string interactiveObjectName = locale.Get("InteractiveObjects/" + (EntityController.EntityTypes) questTask.TargetID);
										MessageLabel.text = string.Format(locale.Get("UI/QuestDestroyInteractiveObjectStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), interactiveObjectName);
										break;
								case TaskTypes.SURVIVE:
										MessageLabel.text = string.Format(locale.Get("UI/QuestSurvivalTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString());
										break;
								case TaskTypes.USE_ITEM:
										string itemToUseName = locale.Get("Items/" + ItemIdentifiers.S.GetValue(questTask.TargetID));
										MessageLabel.text = string.Format(locale.Get("UI/QuestUseItemTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), itemToUseName);
										break;
								}
								break;
						}
				}
#endregion

#region EVENTS

		#region BUTTONS

				#region WINDOWS

						/// <summary>
						/// The inventory button stays unclickable until UIWindowsManager reports
						/// that window animations have ended, which stops a second press from
						/// starting an open and a close at the same time. The window opens only
						/// when checked and not yet open, and closes only when unchecked and open.
						/// </summary>
						private void onInventoryButtonCheck(UICheckButton button)
						{						
								if (bForbidWindowsOpening)
								{
										return;
								}
								InventoryButton.IsClickable = false;
								UIWindowsManager.OnAnimationsEnd = onInventoryWindowAnimationEnd;
								InventoryWindow window = UIWindowsManager.GetOpenedWindow<InventoryWindow>();							
								if (window == null && button.IsChecked)
								{								
										UIWindowsManager.OpenWindow<InventoryWindow>(UIWindow.AnimationTypes.TOP);
								}
								else if (window != null && !button.IsChecked)
								{
										UIWindowsManager.CloseWindow(window, UIWindow.AnimationTypes.TOP);
								}
						}

						/// <summary>
						/// Restores clickability and clears the shared OnAnimationsEnd hook so that
						/// later window animations do not call back into the inventory handler.
						/// </summary>
						private void onInventoryWindowAnimationEnd()
						{
								InventoryButton.IsClickable = true;
								UIWindowsManager.OnAnimationsEnd = null;
						}

						/// <summary>
						/// The minimap opens only when the current location is in the locations map
						/// and either a grid or a streamed grid exists to draw from.
						/// </summary>
						public void OpenMiniMapWindow()
						{
								LocationData location = null;
								if (LocationsManager.S.LocationsMap.TryGetValue(GameClient.S.CurrentLocationID, out location))
								{
										if (Grid.grid != null || GridStreaming.S != null)
										{	
												MiniMapWindow.Location = location;
												UIWindowsManager.OpenWindow<MiniMapWindow>(UIWindow.AnimationTypes.FADE);
										}
								}								
						}

						public void OpenLogWindow()
						{
								GlobalTasksWindow.RequestedFilter = GlobalTasksWindow.Filters.LOG;
								UIWindowsManager.OpenWindow<GlobalTasksWindow>(UIWindow.AnimationTypes.TOP);
						}

						/// <summary>
						/// Survival mode shows global tasks; any other mode shows quest tasks.
						/// </summary>
						public void OpenTasksWindow()
						{
								GlobalTasksWindow.RequestedFilter = globalPlayerData.IsSurvivalMode() ? GlobalTasksWindow.Filters.GLOBAL_TASKS : GlobalTasksWindow.Filters.QUEST_TASKS;
								UIWindowsManager.OpenWindow<GlobalTasksWindow>(UIWindow.AnimationTypes.TOP);
						}

				#endregion

				#region QUESTS
						private void onArtifactIndicatorButtonClick(UICustomButton button)
						{
								UIArtifactIndicatorButton indicatorButton = (UIArtifactIndicatorButton) button;								
								if (indicatorButton.Artifact != null)
								{
										ItemInfoWindow.CurrentItem = indicatorButton.Artifact;
										UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
								}
						}
						
						/// <summary>
						/// For items that expire, the stack with the earliest ExpirationTime among
						/// items of the same ID is used first. Example: two stacks expiring at 50
						/// and 30 means the one at 30 is used.
						/// </summary>
						private void onSlotButtonClick(UICustomButton button)
						{
								UIBeltButton slotButton = (UIBeltButton) button;								
								Item itemToUse = slotButton.CurrentItem;
								if (itemToUse == null)
								{
										return;
								}								
								if (itemToUse.Expires)
								{
										List<Item> itemsOfSameKind = player.Inventory.GetItemsByID(itemToUse.ID);
										if (itemsOfSameKind != null )
										{
							  				for (int i = 0;  i < itemsOfSameKind.Count;  i++)
							  				{
							    						Item item = itemsOfSameKind[i];
							    						if (item.ExpirationTime < itemToUse.ExpirationTime)
							    						{
							      							itemToUse = item;
							    						}
							  				}
								  	}
								}
								player.UseItem(itemToUse);
						
								// When the used stack is emptied, another stack of the same ID is
								// equipped into the same belt slot, found by the button's index in
								// slotButtons; if the button is not found, index 0 is used.
								if (itemToUse.Amount == 0)
								{
										List<Item> itemsOfSameKind = player.Inventory.GetItemsByID(itemToUse.ID);
										if (itemsOfSameKind != null && itemsOfSameKind.Count > 0)
										{
							  				int slotIndex = 0;
							  				for (int i = 0;  i < slotButtons.size;  i++)
							  				{
							   						UIBeltButton beltButton = slotButtons.buffer[i];
													if (beltButton == slotButton)
													{
															slotIndex = i;
															break;
													}
							  				}
										
											player.AutoEquipItem(itemsOfSameKind[0], InventorySlots.FirstBeltItemSlotID + slotIndex);																		
										}
								}
						}

						private void onTaskDetailsQuestLogButtonClick(UICustomButton button)
						{
								if (activeTask == null)
								{
										return;
								}
								OpenLogWindow();
						}

						private void onTaskDetailsFocusButtonClick(UICustomButton button)
						{
								if (activeTask != null)
								{
										// The active task check button is unchecked only when
										// UI.ProcessQuestTaskFocus reports that the focus was
										// handled.
										if (UI.ProcessQuestTaskFocus(activeTask))
										{
												ActiveTaskCheckButton.IsChecked = false;
										}
								}
						}

						/// <summary>
						/// Asks for confirmation first; the quest is abandoned only from the
						/// right-hand (Yes) button, and the callback reads activeTask when it is
						/// clicked, not when the box is shown.
						/// </summary>
						private void onTaskRefuseButtonClick(UICustomButton button)
						{
				   				if (activeTask != null)
					   			{
									string message = locale.Get("UI/Messages/OptionalQuestRefusalConfirmation");
								UIMessageBoxSettings bs = new UIMessageBoxSettings();
								bs.Mode = UIMessageBox.Modes.YES_NO;
								bs.Message = message;
								bs.LeftButtonText = locale.Get("UI/Global/No");
								bs.RightButtonText = locale.Get("UI/Global/Yes");
								bs.OnRightButtonClick = () =>
								{
									player.tasksManager.AbandonOptionalQuest(activeTask);
									OnPlayerAbandonedSecondaryQuestTask(activeTask);
								};
								UIMessageBox.Show(bs);
							}
						}
				#endregion
				
				#region CONSTRUCTION
				/// <summary>
				/// Returns true when the placeholder got all it needed or the recipe is a bonus
				/// recipe; otherwise it shows a shortage box and returns false. tempRequirementsMap
				/// is cleared first because it is shared scratch space that collects the shortages.
				/// </summary>
				public bool BuildPlaceholder(ConstructionPlaceholderTrigger trigger)
				{
						bool bResult = false;
						bool bNotEnoughIngredients = false;
						tempRequirementsMap.Clear();
						// Bonus recipes skip ingredient collection: the nearest placeholder
						// reference is cleared and construction starts right away with a shop item
						// for the result.
						if (trigger.Placeholder.Recipe.IsBonusRecipe)
						{
								ConstructionPlaceholderTrigger.NearestPlaceholder = null;
								Item item = shopManager.GetAnyShopItem(trigger.Placeholder.Recipe.ResultingItemID);
								player.StartBuildingConstruction(trigger.Placeholder, item, trigger.Placeholder.Recipe);
						}
						else
						{
								foreach (KeyValuePair<int, int> pair in trigger.Placeholder.Recipe.RequiredIngredientsMap)
								{
										int totalRequiredAmount = trigger.Placeholder.GetTotalAmount(pair.Key);
										// The amount still needed is the recipe requirement minus
										// what the placeholder already holds; ingredients already
										// satisfied are skipped.
										int amount = pair.Value - totalRequiredAmount;
										if (amount <= 0)
										{
												continue;
										}
										// amount is passed by reference and the code treats its
										// value afterwards as the part that could not be taken.
										// Example: 5 required, 2 already placed, so 3 are needed;
										// if 1 is left over, usedIngredientsAmount = 5 - 2 - 1 =
										// 2.
										player.TakePlayerItems(pair.Key, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref amount);
										int usedIngredientsAmount = pair.Value - totalRequiredAmount - amount;
										// The ingredient template comes from the shop, or from the
										// artifact descriptions when the shop has no such item.
										Item item = shopManager.GetAnyShopItem(pair.Key);
										if (item == null)
										{
												item = artifactsDescriptions.GetItemByID(pair.Key);
										}
										if (ShopWindow.NoCraftLimits)
										{
												usedIngredientsAmount = amount;
										}
										// Ingredients are added to the placeholder as single-unit
										// clones, one per unit taken.
										for (int i = 0; i < usedIngredientsAmount;  i++)
										{
												Item itemForPlaceholder = item.Clone() as Item;
												itemForPlaceholder.Amount = 1;
												trigger.Placeholder.AddItem(itemForPlaceholder);
										}
										// A positive leftover is recorded as a shortage for the
										// message box and makes the method return false.
										if (amount > 0)
										{
												tempRequirementsMap.Add(pair.Key, amount);
												bNotEnoughIngredients = true;
										}
								}
						}
						// The campfire fuel buttons are refreshed whether or not the build
						// succeeded, because inventory and placeholder contents may have changed.
						updateCampfireFuelButtons();
						if (bNotEnoughIngredients)
						{
								UI.ShowNotEnoughIngredientsMessageBox(tempRequirementsMap, trigger.Placeholder.Recipe.ResultingItemID);
						}
						else
						{
								bResult = true;
						}
						return bResult;
				}
				
				
				#region ACTIVATION/RECHARGING
				
				/// <summary>
				/// Speed-up price in gold tokens: the base cost is chosen by item type (artifact
				/// activation or recharge, battery, otherwise box unlocking), then scaled by the
				/// remaining craft time of all crafted entries for the recipe divided by one craft
				/// duration at the first entry's speed multiplier. Example: cost 10, 30 s
				/// remaining, 60 s craft time gives 0.5, so 5; the result is clamped to 1..cost,
				/// and 1 is returned when nothing is being crafted.
				/// </summary>
				private int calculateActivationOrRechargeCompletionCost(RecipeData recipe, Item item)
				{
								int cost = 0;
								if (item.Type == Item.Types.ARTIFACT)
								{
										cost = recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION ? GameSettings.S.ArtifactActivationSpeedupCostInGoldTokens : GameSettings.S.ArtifactRechargeSpeedupCostInGoldTokens;
								}
								else if (item.Type == Item.Types.BATTERY)
								{
										cost = GameSettings.S.BatteryRechargeSpeedupCostInGoldTokens;
								}
								else 
								{
										cost = GameSettings.S.BoxUnlockingSpeedupCostInGoldTokens;
								}
								
								BetterList<CraftedItemData> craftedItemsList = null;
								if (!player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItemsList) || craftedItemsList.size == 0)
								{
										return 1;
								}
								float speedMultiplier = 1;
								float totalTime = 0;
								for (int i = 0; i < craftedItemsList.size; i++)
								{
										CraftedItemData craftedItemData = craftedItemsList.buffer[i];
										totalTime = totalTime + craftedItemData.CraftStartTime + recipe.GetActualCraftTime(craftedItemData.CraftSpeeMultiplier) - Time.time;
										if (i == 0)
										{
											speedMultiplier = craftedItemData.CraftSpeeMultiplier;
										}
								}
								float percentageDone = totalTime/recipe.GetActualCraftTime(speedMultiplier);
								return Mathf.Clamp(Mathf.RoundToInt(cost * percentageDone), 1, cost);
				}
				
				/// <summary>
				/// Finishes every crafted entry of the recipe at once by moving its start time back
				/// by one full craft duration, so that start plus craft time equals now. Returns
				/// false when nothing is crafting for the recipe.
				/// </summary>
				private bool completeActivationOrRecharge(RecipeData recipe)
				{
						BetterList<CraftedItemData> craftedItemsList = null;
						if (!player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItemsList) || craftedItemsList.size == 0)
						{
								return false;
						}
						for (int j = 0; j < craftedItemsList.size; j++)
						{
								CraftedItemData craftedItemData = craftedItemsList[j];
								craftedItemData.CraftStartTime = Time.time - recipe.GetActualCraftTime(craftedItemData.CraftSpeeMultiplier);
						}
						return true;
				}
				
				/// <summary>
				/// With too few tokens, the special purchase shop opens and false is returned; when
				/// the shop closes, the message box settings are updated so that its left button
				/// closes it only if the player can now afford the cost. With enough tokens, tokens
				/// are deducted only when completion actually found entries to finish.
				/// </summary>
				private bool completeActivationOrRechargeWithGoldTokens(int cost, RecipeData recipe, UIMessageBoxSettings settings)
				{
						if (GlobalPlayerData.S.GoldTokens < cost)
						{
								ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
								ShopWindow.SpecialShopMode = true;
								ShopWindow.OnClosed = () =>
								{									
										settings.CloseWindowOnLeftButtonClick = GlobalPlayerData.S.GoldTokens >= cost;
								};
								UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
								return false;
						}
						if (completeActivationOrRecharge(recipe))
						{
					   			GlobalPlayerData.S.GoldTokens = GlobalPlayerData.S.GoldTokens - cost;
						}
					 	return true;
				}
				#endregion
				
				/// <summary>
				/// Only placeholders with a ManualPlaceholderRecipeID of -1 are cancelled from this
				/// shortcut.
				/// </summary>
				public void CancelNearestPlaceholderConstructionBuilding()
				{
						if (nearestPlaceholderTrigger.ManualPlaceholderRecipeID == -1)
						{
								CancelConstructionBulding(nearestPlaceholderTrigger);
						}
						
				}
				
				/// <summary>
				/// Every reference to the trigger (nearest placeholder, static nearest, the
				/// player's current interactive entity) is cleared before its GameObject is
				/// destroyed, so nothing keeps pointing at a destroyed object.
				/// </summary>
				public void CancelConstructionBulding(ConstructionPlaceholderTrigger placeholderTrigger)
				{
						if (placeholderTrigger == null)
						{
								return;
						}
						if (placeholderTrigger == nearestPlaceholderTrigger)
						{
								nearestPlaceholderTrigger = null;
						}						
						if (placeholderTrigger == ConstructionPlaceholderTrigger.NearestPlaceholder)
						{
								ConstructionPlaceholderTrigger.NearestPlaceholder = null;
						}
						IInteractiveEntity lastInteractiveObject = null;
						FPSPlayer.Instance.CanInteractWithConstruction(out lastInteractiveObject);
						if (placeholderTrigger == lastInteractiveObject)
						{
				  				FPSPlayer.Instance.ResetCurrentInteractiveEntity();
						}
						
						// Returns the placeholder's items to the inventory one at a time, always
						// taking the first, until the placeholder reports none left.
						while (placeholderTrigger.Placeholder.ItemsCount > 0)
						{
								player.Inventory.AddItem(placeholderTrigger.Placeholder[0], true);
						}
						Destroy(placeholderTrigger.CachedGameObject);
				}
				#endregion

				/// <summary>
				/// Handles a press on a craft shortcut according to its SpecialType: build or
				/// cancel the nearest placeholder, craft or place a recipe, exchange an item in a
				/// puddle zone, or upgrade a nearby construction block.
				/// </summary>
				private void onCraftShortcutButtonClick(UICustomButton button)
				{
						UICraftShortcutButton shortcutButton = (UICraftShortcutButton) button;
						switch (shortcutButton.SpecialType)
						{
						case UICraftShortcutButton.SpecialTypes.BUILD_BUTTON:
							  	BuildPlaceholder(nearestPlaceholderTrigger);
				  			break;
						case UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON:
							  	CancelNearestPlaceholderConstructionBuilding();
								break;
						case UICraftShortcutButton.SpecialTypes.NONE:
							  	RecipeData itemRecipe = shortcutButton.CurrentRecipe;
							  	Item item = shortcutButton.CurrentItem;
							 	player.PlayerData.MarkRecipeAsViewed(itemRecipe.ID);
							 
					   		  	// Construction recipes are placed as placeholders instead of
					   		  	// crafted; a non-construction recipe already in CraftedItemsMap
					   		  	// counts as still crafting.
					   		  	bool bIsItemCraftable = itemRecipe.Type != RecipeData.Types.CONSTRUCTION;
						   		bool bInsufficientBonusItems = false;	 
						   
						   		bool bIsCrafting = ((itemRecipe.Type != RecipeData.Types.CONSTRUCTION) && player.CraftedItemsMap.ContainsKey(itemRecipe.ID));
						  	  	// If any condition blocks crafting (not enough collectibles for a
						  	  	// shop item, already crafting, recipe not craftable, or not near
						  	  	// the required construction), the store button is checked instead
						  	  	// and the handler returns.
						  	  	if ( ( item.ShopInfo != null && bIsItemCraftable && !player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, itemRecipe, out bInsufficientBonusItems)) || bIsCrafting || !player.CanRecipeBeCrafted(itemRecipe) || !player.IsPlayerNearRequiredConstruction(itemRecipe))
						    		{
						        		StoreButton.IsChecked = true;
						        		return;
						    		}
							  	if (bIsItemCraftable)
							   	{
						                 StartItemCrafting(itemRecipe, item);							         
						   		}
						    		else if (!bIsItemCraftable)
						  	  	{
						       			// After a placeholder is placed, the shortcut button's
						       			// data is cleared.
						       			if (player.BuildConstructionPlaceholder(item, itemRecipe, true))
						       			{
						           			shortcutButton.SetData(null, null, 0);
						       			}
						   		}   						
				  			break;
				  		case UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT:
								Dictionary<int, int> exchangeMap = null;
						 	  	// The exchange table is chosen by the player's puddle zone type,
						 	  	// acid or water; any other zone type leaves the map null.
						 	  	switch (FPSPlayer.Instance.PuddleZoneType)
							   	{
						       			case WaterFreeZoneTrigger.ZoneTypes.ACID:
						           			exchangeMap = settings.AcidPuddleExchangeMap;
						       			break;
						      	  		case WaterFreeZoneTrigger.ZoneTypes.WATER:
						           			exchangeMap = settings.WaterPuddleExhchangeMap;				       
						       			break;
						    		}
						    		int itemIDToGet = -1;
						   		if (exchangeMap.TryGetValue(shortcutButton.CurrentItem.ID, out itemIDToGet))
						  	  	{
						       			Item itemToGet = shopManager.GetAnyShopItem(itemIDToGet);
						       			if (itemToGet != null)
						       			{
						           				string sourceItemIconName = shortcutButton.CurrentItem.IconName;
						           				string sourceItemTitle = shortcutButton.CurrentItem.Title;
					               				int amountTaken = 1;
					               				// One unit of the source item is taken; amountTaken
					               				// reaching 0 means the whole unit was taken, and
					               				// only then is one unit of the exchanged item given,
					               				// announced with two popups and auto-equipped.
					               				player.TakePlayerItems(shortcutButton.CurrentItem.ID, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref amountTaken);
							       				if (amountTaken == 0)
							       				{
										  			itemToGet = itemToGet.Clone() as Item;
										   			itemToGet.Amount = 1;
										  			ShowPopupMessage(sourceItemTitle + " -1", 1, uiColors.ExpiredItemMessageColor, "Items", sourceItemIconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
										   			ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, itemToGet.Title, 1, uiColors.ItemPickupMessageColor, "Items", itemToGet.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
										   			player.Inventory.AddItem(itemToGet);
										   			player.AutoEquipItem(itemToGet);
								   		}
								}
						    }						    
				  		break;
				  		case UICraftShortcutButton.SpecialTypes.UPGRADE_BUTTON:
								// Upgrading places an upgrade placeholder at the old block's
								// position and rotation, then removes the old block by letting its
								// FarmingController vanish or by destroying it, and finally
								// recomputes the nearby construction.
								if (bFenceCanBeUpgraded)
						    		{
						        		Transform objectTransform = nearestUpgradableConstructionBlock.CachedTransform;
						        		player.BuildConstructionUpgradePlaceholder(nearestUpgradableConstructionBlock.UpgradeRecipeID, objectTransform.position, objectTransform.localRotation.eulerAngles);
						        		FarmingController farmingController = nearestUpgradableConstructionBlock.GetComponent<FarmingController>();
						        		if (farmingController != null)
						        		{
						            			farmingController.StartVanishing();
						        		}
						        		else
						        		{
						            			Destroy(nearestUpgradableConstructionBlock.CachedGameObject);
						       			}
						       			nearestUpgradableConstructionBlock = null;
						       			determineNearbyConstruction();
						    		}
						   		else
						   		{
					       				// When the block cannot be upgraded, the box lists every
					       				// ingredient of the upgrade recipe, not only the missing
					       				// ones.
					       				RecipeData questionableRecipe = recipesManager[nearestUpgradableConstructionBlock.UpgradeRecipeID];
						       			UI.ShowNotEnoughIngredientsMessageBox(questionableRecipe.RequiredIngredientsMap, questionableRecipe.ResultingItemID, questionableRecipe);
						    		}
				  		break;
						}
				}
		
		
				/// <summary>
				/// Buys one unit of the recipe's item through the player's purchase path. Nearby
				/// construction shortcut updates are blocked during the purchase and refreshed once
				/// afterwards, and only if a nearby construction type is set.
				/// </summary>
				public void StartItemCrafting(RecipeData recipe, Item item)
				{
						bool bNotEnoughIngredients = false;
						int questitemID = shopManager.GetItemShopDataID(item.ID);
						ShopData shopData = shopManager.GetShopData(questitemID);
						bBlockNearbyConstructionShortcutsUpdate = true;
						player.BuyItem(shopData, item, recipe, 1, ref bNotEnoughIngredients);
						bBlockNearbyConstructionShortcutsUpdate = false;
						if (!bNotEnoughIngredients)
						{
								// Only recipes marked as blocking start the visible crafting
								// process here; used-ingredient messages are shown for every
								// successful purchase.
								if (recipe.IsBlockingCraft)
								{ 
						    			StartCrafting(recipe, null);					  
								}
						
								ShowUsedIngredientsMessages(recipe);						 
					  		if (nearbyConstructionType != RecipeData.Types.NONE)
						  	{
						     		updateNearbyConstructionShortcuts(nearbyConstructionType, true);
						  	}
						}
				}
				
				/// <summary>
				/// The button's UserData holds an IngredientData when a placeholder is nearby and a
				/// plain item ID otherwise, so the cast chosen depends on that branch.
				/// </summary>
				private void onCampfireFuelButtonClick(UICustomButton button)
				{
						if (ConstructionPlaceholderTrigger.NearestPlaceholder != null)
						{
								HUD.IngredientData iData = ((HUD.IngredientData) button.UserData);
						  		List<Item> items = player.Inventory.GetItemsByID(iData.ItemID);
						  		if (items != null && items.Count > 0)
						  		{
						       			// One unit of the first inventory stack is cloned into the
						       			// placeholder and taken from that stack.
						       			Item itemToAdd = items[0].Clone() as Item;
						       			itemToAdd.Amount = 1;
						       			ConstructionPlaceholderTrigger.NearestPlaceholder.Placeholder.AddItem(itemToAdd);
						       			items[0].Amount--;
						       			updateCampfireFuelButtons();
						  		}
						  		else if (iData.Recipe != null)
						   		{
								    	Item itemToShow = shopManager.GetAnyShopItem(iData.ItemID);
								    	if (itemToShow == null)
								    	{
								        		itemToShow = artifactsDescriptions.GetItemByID(iData.ItemID);
								    	}
										bool bIngredientsAvailable = false;
								    	bool bRecipeCrafted = player.HasPlayerBuiltRequiredConstruction(iData.Recipe, false);
							   			bool bCanCraftHere = bRecipeCrafted && player.IsPlayerNearRequiredConstruction(iData.Recipe);
								    	bool bHasCollectibles = player.DoesPlayerHaveEnoughCollectiblesForPurchase(itemToShow, iData.Recipe, out bIngredientsAvailable);
									// The item info window opens with the ingredient's recipe only
									// when the required construction is built, the player is near
									// it and has enough collectibles; otherwise a shortage box is
									// shown.
									if (!bRecipeCrafted || !bCanCraftHere || !bHasCollectibles)
									{									
											UI.ShowNotEnoughIngredientsMessageBox(iData.Recipe.RequiredIngredientsMap, iData.ItemID, iData.Recipe);
										return;	
									}
							    			ItemInfoWindow.ForceRecipe = true;
								    	ItemInfoWindow.CurrentItemRecipe = iData.Recipe;
							    	
							    		UI.ShowItemInformationWindow(itemToShow);
						  		}
						  		else
						  		{
							    		Item itemToShow = shopManager.GetAnyShopItem(iData.ItemID);
							    		if (itemToShow == null)
							    		{
							        		itemToShow = artifactsDescriptions.GetItemByID(iData.ItemID);                      
							    		}
							   			ItemInfoWindow.ForceRecipe = true;
										ItemInfoWindow.CurrentItemRecipe = null;
										UI.ShowItemInformationWindow(itemToShow);                   	
						  		}
						}
						else
						{
								int itemID = (int) button.UserData;
						  		List<Item> items = player.Inventory.GetItemsByID(itemID);
						  		if (items != null && items.Count > 0)
						  		{
						      			Item itemToUse = items[0];
						      			// Without a placeholder, fuel is used directly; if the
						      			// first stack has a positive SlotID, the first later stack
						      			// with SlotID 0 is used instead, when there is one.
						      			if (itemToUse.SlotID > 0)
						     			{
						          				for (int i = 1; i < items.Count; i++)
						          				{
						             					Item item = items[i];
						             					if (item.SlotID == 0)
						             					{
						                 					itemToUse = item;
						                 					break;
						             					}
						           			}
						      			}
										player.UseItem(itemToUse);
						  		}
						  		updateCampfireFuelButtons();
						}
				}

		
				private void onSpecialOfferButtonClick(UICustomButton button)
				{
						SpecialOfferData data = (SpecialOfferData) button.UserData;
						if (data != null)
						{
								SpecialOfferWindow.OfferData = data;					
								UIWindowsManager.OpenWindow<SpecialOfferWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
						}
				}
				
				/// <summary>
				/// Every registered push-off callback runs, then the map is cleared and the button
				/// is hidden, so each callback fires at most once per registration.
				/// </summary>
				private void onPushOffButtonClick(UICustomButton button)
				{
						foreach (Action kickCallback in pushOffCallbacksMap.Values)
						{
								kickCallback();
						}
						pushOffCallbacksMap.Clear();
						PushOffButton.Visible = false;
				}
		#endregion

#endregion
			
#region PUBLIC
			
		/// <summary>
		/// Keeps pushOffCallbacksMap keyed by mob transform: a mob is added when a push-off becomes
		/// possible and removed when it no longer is.
		/// </summary>
		public void OnMobKickStateChange(Transform mob, bool bKickIsPossible, Action kickCallback)
		{
			if (bKickIsPossible)
			{
				//add mob and callback
				pushOffCallbacksMap.Add(mob, kickCallback);				
			}
			else
			{
				//remove from map
				pushOffCallbacksMap.Remove(mob);
			}
		}

		#region QUESTS
				/// <summary>
				/// Reuses the indicator already mapped to the artifact, or else takes the first
				/// hidden button from the pool, shows it and relays out the group. Returns null
				/// when every indicator is in use; a found button is reconfigured on every call.
				/// </summary>
				private UIArtifactIndicatorButton indicateAnomaly(ArtifactItem artifact)
				{
						UIArtifactIndicatorButton button = null;
				  		if (!artifactIndicatorsMap.TryGetValue(artifact, out button))
						{
								for (int i = 0; i < artifactIndicators.size; i++)
						  		{								
										button = artifactIndicators.buffer[i];
										if (!button.Visible)
										{
												break;
										}
										button = null;
								}
								if (button != null)
								{
										button.Visible = true;
										ArtifactIndicatorsGroup.Reposition(true);
										artifactIndicatorsMap.Add(artifact, button);
								}
						}
						if (button != null)
						{
								button.Configure(artifact);
						}
						return button;
				}
			
				/// <summary>
				/// Hides and unmaps the artifact's indicator and relays out the group; unknown
				/// artifacts are ignored.
				/// </summary>
				private void stopAnomalyIndication(Item artifactItem)
				{
						UIArtifactIndicatorButton button = null;
				  		if (artifactIndicatorsMap.TryGetValue(artifactItem, out button))
						{
								button.StopAnimation();
								button.Visible = false;				
								ArtifactIndicatorsGroup.Reposition(true);
								artifactIndicatorsMap.Remove(artifactItem);
						}
				}
		#endregion
				
		#region THROWING
				/// <summary>
				/// Refuses while on cooldown or with no throwable selected. If the weapon is not
				/// already hidden, the current weapon index is saved and weapon 0 is selected, with
				/// the throwing hands spawned once that switch completes (or at once if weapon 0 is
				/// already active).
				/// </summary>
				public bool ThrowThrowable()
				{										
						if (Time.time < nextThrowTime)
						{
								return false;
						}
						Item item = ThrowableButtons[0].CurrentItem;
						if (item == null)
						{
								return false;
						}
						// Play throwing animation
						PlayerWeapons weaponControl = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
						if (!WeaponBehavior.HideWeapon)
						{
								previouslySelectedWeaponIndex = weaponControl.currentWeapon;
								WeaponBehavior.HideWeapon = true;
								if (previouslySelectedWeaponIndex != 0)
								{
								  		weaponControl.StartCoroutine(weaponControl.SelectWeapon(0, false, processItemThrowing));
								}						
								else
								{
								  		processItemThrowing();
								}						
						}
						ThrowableButtons[0].IsClickable = false;
						WeaponButtons[0].IsClickable = false;
						// Weapons are blocked for 1.5 s, and the next throw is allowed after that
						// same interval; the related buttons stay unclickable until
						// onWeaponsUnblocked runs.
						float timeLimit = 1.5f;
						FireButton.IsClickable = false;
						FPSPlayer.Instance.BlockWeapons(timeLimit, onWeaponsUnblocked);
						nextThrowTime = Time.time + timeLimit;			
						throwingTime =  Time.time + 1.333333f;; // hand throwing animation length
						return true;
				}
				
				/// <summary>
				/// Loads the throwing hands prefab from Resources and parents an instance under the
				/// weapon controller with a zero local position, identity rotation and unit scale;
				/// if the prefab is missing, only an error is logged.
				/// </summary>
				private void processItemThrowing()
				{		
						PlayerWeapons weaponControl = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
						GameObject throwingHandsPrefab = Resources.Load("Weapons/ThrowingHands") as GameObject;
						if (throwingHandsPrefab == null)
						{
								Debug.LogError("Special weapon prefab Weapons/Throwing can't be loaded!");
					   			
						}
						else
						{
								throwingHandsObject = Instantiate(throwingHandsPrefab) as GameObject;
								Transform handsTransform = throwingHandsObject.transform;
								handsTransform.parent = weaponControl.transform;						
								handsTransform.localPosition = Vector3.zero;
								handsTransform.localRotation = Quaternion.identity;
								handsTransform.localScale = Vector3.one;
						}
				}
				
				/// <summary>
				/// Selects the throwable after the current one in the available list, wrapping to
				/// the start. Nothing changes if the current item is not in the list or is the only
				/// entry; a new choice is also saved as SelectedThrowableItemID.
				/// </summary>
				public void SelectNextThrowableWeapon()
				{				  		
						Item currentThrowable = ThrowableButtons[0].CurrentItem;
						getAvailableThrowableItems(ref tempThrowableItemsList);
						for (int i = 0; i < tempThrowableItemsList.Count; i++)
						{
								ThrowableItem throwable = tempThrowableItemsList[i];
								if (throwable == currentThrowable)
								{
										int nextIndex = i + 1;
										if (nextIndex >= tempThrowableItemsList.Count)
										{
												nextIndex = 0;
										}
										throwable = tempThrowableItemsList[nextIndex];					  							
										if (throwable != currentThrowable)
										{
												ThrowableButtons[0].CurrentItem = throwable;
												player.PlayerData.SelectedThrowableItemID = throwable.ID;
										}
										break;
								}
						}		
				}
		#endregion
#endregion
}
