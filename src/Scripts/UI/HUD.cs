using UnityEngine;

using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using Rand = UnityEngine.Random;

#if UNITY_EDITOR || UNITY_STANDALONE
using VersionInfo = ProjectVersionStandalone;
#else
using VersionInfo = ProjectVersion;
#endif

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {
	#region Construction indicators section
    private void showConstructionIndicator(ConstructionData data, ref int index) {
		float screenX = 0f;
		float screenY = 0f;

		bool bVisible = GetScreenCordinates(data.Trans.position + Vector3.up, ConstructionIndicatorsCenterPoint, constructionIndicatorsCircleRadius, out screenX, out screenY);
		if (!bVisible) {
			return;
		}

		UISprite constructionIndicator = null;
		if (index < constructionIndicatorsList.size) {
			constructionIndicator = constructionIndicatorsList.buffer[index];
			constructionIndicator.Visible = true;
		} else {
			constructionIndicator = UI.AddUIObject<UISprite>(ConstructionIndicatorsPanel.cachedGameObject, ConstructionIndicatorPrefab);
			constructionIndicatorsList.Add(constructionIndicator);
		}

		float size = 1f - Mathf.Abs((data.SquareDistanceToPlayer - sqrConstructionIndicatorMinDistance) / (sqrConstructionIndicatorMaxDistance - sqrConstructionIndicatorMinDistance));
		size = Mathf.Clamp01(Mathf.Min(size + 0.1f, 1f));
		constructionIndicator.width = Mathf.RoundToInt(DefaultConstructionIndicatorWidth * size);
		constructionIndicator.height = Mathf.RoundToInt(DefaultConstructionIndicatorHeight * size);

		Color color = data.IsActive ? data.GetArrowColor() : Color.white;
		color.a = data.IsActive ? 1f : .5f;
		constructionIndicator.Phase = (int)data.Type;
		constructionIndicator.color = color;

		Useful.RepositionXY(constructionIndicator.cachedTransform, screenX, screenY);

		index++;
	}
    #endregion

	#region Ranged mobs indicators section
    public void ShowRangedMobIndicator(Transform mob) {
		if (rangedMobsMap.Contains(mob)) {
			return;
		}

		UISprite mobIndicator = getRangedMobIndicator();
		mobIndicator.alpha = 1f;
		
		int curMobIndicatorsIndex = 0;
		showMobIndicator(mobIndicator, mob, MobState.Attacking, 0f, true, ref curMobIndicatorsIndex);

		rangedMobIndicatorsList.Add(new RangedMobData(mobIndicator, mob));
		rangedMobsMap.Add(mob);
	}

	private void showMobIndicator(UISprite mobIndicator, Transform mob, MobState mobState, float squareDistance, bool bRangedIndicator, ref int index) {
		float angle = Useful.GetAngleBetweenTwoObjects(FPSPlayer.Instance.CachedTransform, mob.position);
		float fov = FPSPlayer.Instance.mainCamera.fieldOfView;
		bool bInFov = angle >= -fov && angle <= fov;

		if (bInFov && !bRangedIndicator) {
			return;
		}

		if (!bRangedIndicator) {
			if (mobState == MobState.Defensive || mobState == MobState.Undefined) {
				return;
			}

			if (index < mobIndicatorsList.size) {
				mobIndicator = mobIndicatorsList.buffer[index];
				mobIndicator.Visible = true;
			} else {
				mobIndicator = UI.AddUIObject<UISprite>(MobIndicatorsPanel.cachedGameObject, MobIndicatorPrefab);
				mobIndicatorsList.Add(mobIndicator);
			}
		}

		float radiusDelta = 0f;
		if (bRangedIndicator) {
			mobIndicator.Phase = bInFov ? 1 : 0;

			Color rangedMobColor = bInFov ? Color.white : uiColors.AttackingMobStateIndicatorColor;
			rangedMobColor.a = .5f;
			mobIndicator.color = rangedMobColor;

			radiusDelta = bInFov ? VisibleRangedMobsRadiusDelta : InvisibleRangedMobsRadiusDelta;
		} else {
			Color mobStateColor = Color.white;
			switch (mobState) {
				case MobState.Angry:
					mobStateColor = uiColors.AngryMobStateIndicatorColor;
					break;

				case MobState.Attacking:
					mobStateColor = uiColors.AttackingMobStateIndicatorColor;
					break;

				case MobState.LookingForPlayer:
					mobStateColor = uiColors.SearchingForPlayerMobStateIndicatorColor;
					break;
			}

			mobStateColor.a = .5f - (squareDistance - sqrMobIndicatorMinDistance) / (sqrMobIndicatorMaxDistance - sqrMobIndicatorMinDistance);
			mobIndicator.color = mobStateColor;
		}
		
		float originalAngle = 180f - angle;
		if (!bRangedIndicator) {
			// Check the closest world mob indicators.
			int mobIndicatorsCount = mobIndicatorsList.size;
			for (int i = 0; i < mobIndicatorsCount; i++) {
				UISprite otherMobIndicator = mobIndicatorsList[i];
				if (!otherMobIndicator.Visible || (UISprite)otherMobIndicator == mobIndicator) {
					continue;
				}

				float angleDiff = Mathf.Abs(Mathf.DeltaAngle(otherMobIndicator.OriginalAngle, originalAngle));
				if (angleDiff <= MaxMobIndicatorsAngleDelta) {
					mobIndicator.Visible = false;
					return;
				}
			}
		}

		mobIndicator.OriginalAngle = originalAngle;

		float posXDelta = (mobIndicatorsCircleRadius + radiusDelta) * Mathf.Sin(originalAngle * Mathf.Deg2Rad);
		float posYDelta = (mobIndicatorsCircleRadius + radiusDelta) * Mathf.Cos(originalAngle * Mathf.Deg2Rad);
		float screenX = MobIndicatorsCenterPoint.x + posXDelta;
		float screenY = MobIndicatorsCenterPoint.y - posYDelta;
		UI.RepositionXY(mobIndicator, screenX, screenY);

		Useful.SetRotationZ(mobIndicator.cachedTransform, originalAngle + 180f);

		if (!bRangedIndicator) {
			index++;
		}
	}

	private UISprite getRangedMobIndicator() {
		UISprite mobIndicator = null;

		// Try to get it from the cache first.
		int cacheSize = cachedRangedMobIndicatorsList.size;
		if (cacheSize > 0) {
			mobIndicator = cachedRangedMobIndicatorsList.Pop();
			mobIndicator.Visible = true;
		} else {
			mobIndicator = UI.AddUIObject<UISprite>(MobIndicatorsPanel.cachedGameObject, RangedMobIndicatorPrefab);
		}

		return mobIndicator;
	}

	private void updateAnomalyIndicators() {
		tempArtifactIndicatorsSet.Clear();
		foreach (KeyValuePair<Item, UIArtifactIndicatorButton> pair in artifactIndicatorsMap) {
			tempArtifactIndicatorsSet.Add(pair.Value);
		}

		for (int i = 40; i < 47; i++) {
            Item item = player.InventorySlots.GetItemForSlot(i);
            if (item == null || item.Type != Item.Types.ARTIFACT) {
                continue;
            }

			ArtifactItem artifact = (ArtifactItem)item;
			if (artifact.CurrentReactionState > 0f) {
				UIArtifactIndicatorButton indicator = indicateAnomaly(artifact);
				if (indicator != null) {
					tempArtifactIndicatorsSet.Remove(indicator);
				}
			}
		}

		foreach (UIArtifactIndicatorButton indicator in tempArtifactIndicatorsSet) {
			stopAnomalyIndication(indicator.Artifact);
		}
	}
	#endregion

	#region Notifications section
    private void updateClickerNotifications() {
		bool bUpdate = false;
		for (int i = 0; i < clickerNotificationsList.size; i++) {
			UIDebuffButton notification = clickerNotificationsList.buffer[i];

			float elapsedTime = Time.time - notification.ClickerSoundStartTime;
			if (elapsedTime >= notification.ClickerSoundPeriod) {
				notification.MobController = null;
				notification.Alpha = 1f;
				notification.Visible = false;
				DebuffsGroup.Reposition();

				bUpdate = true;

				clickerNotificationsList.RemoveAt(i);
				i--;
			} else {
				notification.Alpha = 1f - elapsedTime / notification.ClickerSoundPeriod;
			}
		}
		if (bUpdate) {
			onDebuffControlBecameAvailable();
		}
	}

	private void updateEnemyAlertNotifications() {
		bool bFightState = (AI.MobStatesCounter[(int)MobState.Attacking] + BetterAI.MobStatesCounter[(int)MobState.Attacking]) > 0;
		bool bSearchState = !bFightState && (AI.MobStatesCounter[(int)MobState.LookingForPlayer] + BetterAI.MobStatesCounter[(int)MobState.LookingForPlayer]) > 0;

		if (bFightState || bSearchState) {
			if (enemyAlertNotificator == null) {
				for (int i = 0; i < debuffButtonsList.size; i++) {
					UIDebuffButton notification = debuffButtonsList.buffer[i];
					if (!notification.Visible) {
						enemyAlertNotificator = notification;
						enemyAlertNotificator.Count = 1;
						enemyAlertNotificator.SetCustomTexture("MonsterAlertIndicator");
						enemyAlertNotificator.Visible = true;

						DebuffsGroup.Reposition();

						break;
					}
				}
			}

			if (enemyAlertNotificator != null) {
				enemyAlertNotificator.Alpha = bFightState ? 1f : .5f;
			}
		} else if (enemyAlertNotificator != null) {
			enemyAlertNotificator.Alpha = 1f;
			enemyAlertNotificator.Visible = false;
			enemyAlertNotificator = null;

			onDebuffControlBecameAvailable();

			DebuffsGroup.Reposition();
		}
	}

	private void showRadarObject(Transform playerTransform, UIRadarObject.Types type, Vector3 position, string data, Color color, bool bAllowCulling = true) {
		clampObjectPosition(ref position);
		position.y = playerTransform.position.y;

		float angle = Useful.GetAngleBetweenTwoObjects(playerTransform, position);
		showRadarObject(angle, type, data, color, bAllowCulling);
	}

	private void showRadarObject(float angle, UIRadarObject.Types type, string data, Color color, bool bAllowCulling = true) {
		if (angle < -90f || angle > 90f) {
			if (bAllowCulling) {
				if (angle < -90f) {
					radarWestCulledObjectCount++;
				} else {
					radarEastCulledObjectCount++;
				}
			}
			return;
		}

		color.a = .5f;

		if (curRadarObjectsIndex >= radarObjectsList.size) {
			radarObjectsList.Add(UI.AddUIObject<UIRadarObject>(RadarObjects, RadarObjectPrefab));
		}

		UIRadarObject radarObject = radarObjectsList[curRadarObjectsIndex];
		radarObject.SetData(type, data, color);

		float radarLengthDelta = (RadarBackground.width - 20f) * .5f * (angle / 90f);
		int posX = Mathf.RoundToInt(RadarBackground.cachedTransform.localPosition.x + radarLengthDelta);

		Useful.RepositionX(radarObject.CachedTransform, posX);

		curRadarObjectsIndex++;
	}

	private void showRadarArrow(bool bWest) {
		Color color = Color.white;
		color.a = .5f;

		if (curRadarObjectsIndex >= radarObjectsList.size) {
			radarObjectsList.Add(UI.AddUIObject<UIRadarObject>(RadarObjects, RadarObjectPrefab));
		}

		UIRadarObject radarObject = radarObjectsList[curRadarObjectsIndex];
		radarObject.SetData(UIRadarObject.Types.SPRITE, "YellowArrowIndicator", color);

		float radarLengthDelta = (RadarBackground.width - 16f) * .5f;
		if (bWest) {
			radarLengthDelta = -radarLengthDelta;
		}
		int posX = Mathf.RoundToInt(RadarBackground.cachedTransform.localPosition.x + radarLengthDelta);

		Useful.RepositionX(radarObject.CachedTransform, posX);

		curRadarObjectsIndex++;
	}

	private void updateRadar() {
		if (Time.time < nextRadarObjectsUpdateTime || FPSPlayer.Instance == null) {
			return;
		}

		Transform playerTransform = FPSPlayer.Instance.mainCamTransform;
		
		curRadarObjectsIndex = 0;
		radarWestCulledObjectCount = 0;
		radarEastCulledObjectCount = 0;

		// North.
		showRadarObject(Mathf.DeltaAngle(0f, playerTransform.eulerAngles.y), UIRadarObject.Types.TEXT, "N", Color.white, false);
		// South.
		showRadarObject(Mathf.DeltaAngle(180f, playerTransform.eulerAngles.y), UIRadarObject.Types.TEXT, "S", Color.white, false);

        int houseQuestGiverID = settings.HouseQuestGiverIdentifier;
		int noticeBoardID = -1;
		NPCsManager npcsManager = NPCsManager.S;
		foreach (KeyValuePair<int, NPCData> pair in npcsManager.NPCsMap) {
			if (pair.Value.IsNoticeBoard) {
				noticeBoardID = pair.Key;
				break;
			}
		}

		// Add indicators for quest getters.
		foreach (QuestGiver questGiver in QuestGiver.AllQuestGivers) {
            if (questGiver.QuestGiverID == houseQuestGiverID && !player.PlayerData.IsQuestTaskCompleted(settings.STORY2OptionalQuestsHouseRequiredQuest)) {
                continue;
            }
            if (questGiver.QuestGiverID == noticeBoardID || questGiver.IsPlayerInside() || QuestGiver.GetAvailableQuestDescriptor(questGiver.QuestGiverID) == null) {
				continue;
			}
			NPCData npcData = npcsManager[questGiver.QuestGiverID];
			if (npcData != null && npcData.RadarIconName.Length > 0) {
				showRadarObject(playerTransform, UIRadarObject.Types.SPRITE, questGiver.CachedTransform.position, npcData.RadarIconName, Color.white);
			}
		}

		// Add an indicator for active quest target position.
		if (activeTask != null && !activeTask.IsIndicationForbidden) {
			if (activeTask.CompletionZoneID >= 0 && activeTask.State == BaseTaskData.States.COMPLETED && !activeTask.IsDelivered) {
				QuestZoneTrigger zone = QuestZoneTrigger.GetZone(activeTask.CompletionZoneID);
				if (zone != null && !QuestZoneTrigger.HasPlayerEnteredZone(zone.ID)) {
					showRadarObject(playerTransform, UIRadarObject.Types.TEXTURE, zone.CachedTransform.position, "/Info/QuestIcon_Radar", Color.white);
				}
			} else if (activeTask.State == BaseTaskData.States.ACTIVE) {
				if (activeTask.Type == TaskTypes.REACH_ZONE) {
					QuestZoneTrigger zone = QuestZoneTrigger.GetZone(activeTask.TargetID);
					if (zone != null && !QuestZoneTrigger.HasPlayerEnteredZone(zone.ID)) {
						showRadarObject(playerTransform, UIRadarObject.Types.TEXTURE, zone.CachedTransform.position, "/Info/QuestIcon_Radar", Color.white);
					}
				} else if (activeTask.Type == TaskTypes.BLOW_ITEM || activeTask.Type == TaskTypes.SLEEP || activeTask.Type == TaskTypes.USE_ITEM) {
					int itemType = activeTask.TargetID;

                    Item shopItem = shopManager.GetAnyShopItem(itemType);
                    Item item = shopItem ?? artifactsDescriptions.GetItemByID(itemType);
                    if (activeTask.Type == TaskTypes.SLEEP && shopItem != null && shopItem.Type == Item.Types.SANCTUARY) {
						foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries) {
							if (sanctuary.ItemID == itemType) {
								showRadarObject(playerTransform, UIRadarObject.Types.TEXTURE, sanctuary.CachedTransform.position, "/Items/" + item.IconName, Color.white);
								break;
							}
						}
					} else if (shopItem != null && shopItem.Type == Item.Types.SIMPLE_CONSTRUCTION) {
						foreach (var construction in SimpleConstruction.AllSimpleConstructions) {
							if (construction.ActivationTime <= 0f || construction.IsActivated || construction.HasPlayerInside || construction.ItemID != itemType) {
							    continue;
							}
							showRadarObject(playerTransform, UIRadarObject.Types.TEXTURE, construction.CachedTransform.position, "/Items/" + item.IconName, Color.white);
                            break;
						}
					} else {
						for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++) {
							ConstructionPlaceholderTrigger placeholderTrigger = ConstructionPlaceholderTrigger.AllPlaceholders[i];
							RecipeData recipe = recipesManager[placeholderTrigger.Placeholder.RecipeID];
							if (recipe.ResultingItemID != itemType || placeholderTrigger.ShouldLabelBeVisible()) {
								continue;
							}
							
							showRadarObject(playerTransform, UIRadarObject.Types.TEXTURE, placeholderTrigger.CachedTransform.position, "/Items/" + item.IconName, Color.white);
							break;
						}
					}
				}
			}
		}

		if (radarWestCulledObjectCount > 0) {
			showRadarArrow(true);
		}
		if (radarEastCulledObjectCount > 0) {
			showRadarArrow(false);
		}

		for (int i = curRadarObjectsIndex; i < radarObjectsList.size; i++) {
			radarObjectsList[i].Hide();
		}

		nextRadarObjectsUpdateTime = Time.time;
	}

	private void updateRadiationShelterNotifications() {
		bool bIndicateRadiationStatus = player.PlayerData.RadiationModificator != 1f;
		if (bIndicateRadiationStatus) {
			if (radiationShelterNotificator == null) {
				for (int i = 0; i < debuffButtonsList.size; i++) {
					UIDebuffButton notification = debuffButtonsList.buffer[i];
					if (!notification.Visible) {
						radiationShelterNotificator = notification;
						radiationShelterNotificator.Count = 1;
						radiationShelterNotificator.SetCustomBuffTexture("virusProtection");
						radiationShelterNotificator.Visible = true;

						DebuffsGroup.Reposition();

						break;
					}
				}
			}
		} else if (radiationShelterNotificator != null) {
			radiationShelterNotificator.Visible = false;
			radiationShelterNotificator = null;

			onDebuffControlBecameAvailable();

			DebuffsGroup.Reposition();
		}
	}
    #endregion

	#region Entity interact shortcuts section
    
	private void checkRecipes() {
		if ((nextRecipesCheckTime > 0f && Time.time < nextRecipesCheckTime) || QTEController.Instance != null ||
            CraftController.Instance != null || PlaceholderPlacementController.Instance != null) {
			return;
		}

		float delay = 0f;
		bool bFound = false;
		foreach (int recipeID in player.PlayerData.FavouriteRecipeIDs) {
			bFound = checkRecipe(recipesManager[recipeID]);
			if (bFound) {
				delay = 5f;
				break;
			}
		}

		if (!bFound) {
			foreach (var pair in recipesManager.RecipesMap) {
				bFound = checkRecipe(pair.Value);
				if (bFound) {
					delay = 5f;
					break;
				}
			}
		}

		if (!player.PlayerData.IsConstructionMode) {
			nextRecipesCheckTime = Time.time + delay;
		}
	}

	private bool checkRecipe(RecipeData recipe) {
		// Do not check that recipe if it can't be accessed yet.
		if (!player.CanPlayerAccessRecipe(recipe) && !player.PlayerData.IsRecipeBeingFavourite(recipe.ID)) {
			return false;
		}

		// Do not show puddle icons in construction mode.
		if (player.PlayerData.IsConstructionMode && recipe.InteractionType != RecipeData.InteractionTypes.CONSTRUCTION_BLOCK) {
			return false;
		}

		// Don't show any shortcuts prior to a certain tutorial morsel.
		if (!player.PlayerData.IsTutorialOver && globalPlayerData.IsTutorialStoryMode() && recipe.ID != settings.RecipeShortcutAlwaysShownInTutorial) {
			int minTutorialStoryQuestID = -1;
			if (!settings.TutorialQuestsNeededToUnblockShortcutsMap.TryGetValue(recipe.ID, out minTutorialStoryQuestID) || !player.PlayerData.IsQuestActive(minTutorialStoryQuestID)) {
				return false;
			}
		}

		// Do not check that recipes, which result in unavailable items.
        Item item = shopManager.GetAnyShopItem(recipe.ResultingItemID);
        if (item == null) {
            item = artifactsDescriptions.GetItemByID(recipe.ResultingItemID);
		}
        if (item == null || (item.ShopInfo != null && item.ShopInfo.RequiredLevel > player.PlayerData.Level)) {
            return false;
        }

		bool bHasEnoughResources = false;
		bool bAllowedForCrafting = recipe.InteractionType == RecipeData.InteractionTypes.CONSTRUCTION_BLOCK || (player.IsPlayerNearRequiredConstruction(recipe) &&
			player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bHasEnoughResources));
		bool bWasReported = player.PlayerData.WasAvailableRecipeReported(recipe.ID);

		bool bAllowOtherCrafts = true;
		
		bAllowOtherCrafts = false;

		if (!bWasReported && bAllowedForCrafting && ((nearbyConstructionType == RecipeData.Types.UNDEFINED && (bAllowOtherCrafts || recipe.Type == nearbyConstructionType)) ||
            (bAllowOtherCrafts && recipe.Type == nearbyConstructionType))) {
			// Check if a shortcut for such item already exists, do not show another one in that case.
			for (int i = 0; i < craftShortcutButtons.size; i++) {
				UICraftShortcutButton shortcut = craftShortcutButtons.buffer[i];
				if (shortcut.Visible && shortcut.SpecialType == UICraftShortcutButton.SpecialTypes.NONE &&
					shortcut.CurrentRecipe.ResultingItemID == recipe.ResultingItemID && shortcut.CurrentRecipe.InteractionType != RecipeData.InteractionTypes.ACTIVATION && shortcut.CurrentRecipe.InteractionType != RecipeData.InteractionTypes.RECHARGE) {
					return false;
				}
			}

            ShowCraftShortcutButton(recipe, item, 8f, false);

			if (recipe.InteractionType != RecipeData.InteractionTypes.ACTIVATION && recipe.InteractionType != RecipeData.InteractionTypes.CONSTRUCTION_BLOCK && recipe.InteractionType != RecipeData.InteractionTypes.RECHARGE) {
				player.PlayerData.RegisterAvailableRecipeReport(recipe.ID);
			}
			
			return true;
		} else if (bWasReported && !bAllowedForCrafting) {
			player.PlayerData.RemoveAvailableRecipeReport(recipe.ID);
		}

		return false;
	}

	private void showEntitiesBeingCrafted() {
		foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in player.CraftedItemsMap) {
			for (int i = 0; i < pair.Value.size; i++) {
				CraftedItemData data = pair.Value.buffer[i];
				if (!ShowCraftShortcutButton(data.RecipeID, data.ItemID, 0f)) {
					return;
				}
			}
		}

		for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++) {
			ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
			if (placeholder.IsConstructionInProgress() && !placeholder.IsCraftPaused) {
				if (!ShowCraftShortcutButton(placeholder.RecipeID, placeholder.ItemID, 0f)) {
					return;
				}
			}
		}
	}

	private void showConstructionShortcuts(RecipeData.Types constructionType) {
		BetterList<RecipeData> recipes = null;
		if (!recipesManager.TypeRecipesMap.TryGetValue(constructionType, out recipes)) {
			return;
		}

		bool bIsBlockingCraft = !RecipeData.IsBlockingCraftType(constructionType);
		float squareDistance = 0f;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < recipes.size; i++) {
			RecipeData recipe = recipes.buffer[i];

            if (!player.CanPlayerAccessRecipe(recipe) && !player.PlayerData.IsRecipeBeingFavourite(recipe.ID)) {
                continue;
            }

			bool bHasEnoughResources = false;
			if (!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, recipe, out bHasEnoughResources)) {
				BetterList<CraftedItemData> craftedItems = null;
				if (!bIsBlockingCraft || !player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItems)) {
					continue;
				}

				// Perform an additional check for the fireplace and campfires to prohibit building them on the
				// same position by clicking the shortcut button.
				if (craftedItems != null) {
					bool bHasCreation = false;
					for (int j = 0; j < craftedItems.size; j++) {
						CraftedItemData item = craftedItems.buffer[j];
						switch (recipe.Type) {
							case RecipeData.Types.CAMPFIRE:
								ICampfireConstruction campfire = player.PlayerData.GetClosestCampfire(playerPosition, false, out squareDistance);
								if (campfire != null && campfire.CachedTransform.position == item.NearestLinkedEntityPosition) {
									bHasCreation = true;
								}
								break;

							case RecipeData.Types.FIREPLACE:
								ICampfireConstruction fireplace = player.PlayerData.GetClosestFireplace(playerPosition, false, out squareDistance);
								if (fireplace != null && fireplace.CachedTransform.position == item.NearestLinkedEntityPosition) {
									bHasCreation = true;
								}
								break;

							case RecipeData.Types.FUMATORY:
								Fumatory fumatory = Fumatory.GetNearest(playerPosition, false, out squareDistance);
								if (fumatory != null && fumatory.CachedTransform.position == item.NearestLinkedEntityPosition) {
									bHasCreation = true;
								}
								break;

							case RecipeData.Types.LAB_BENCH:
								LabBench labBench = LabBench.GetNearest(playerPosition, false, out squareDistance);
								if (labBench != null && labBench.CachedTransform.position == item.NearestLinkedEntityPosition) {
									bHasCreation = true;
								}
								break;

							case RecipeData.Types.POT_STILL:
								PotStill potStill = PotStill.GetNearest(playerPosition, false, out squareDistance);
								if (potStill != null && potStill.CachedTransform.position == item.NearestLinkedEntityPosition) {
									bHasCreation = true;
								}
								break;

							case RecipeData.Types.STOVE:
								Stove stove = Stove.GetNearest(playerPosition, false, out squareDistance);
								if (stove != null && stove.CachedTransform.position == item.NearestLinkedEntityPosition) {
									bHasCreation = true;
								}
								break;
						}
					}

					if (!bHasCreation) {
						continue;
					}
				}
			}

			if (!ShowCraftShortcutButton(recipe.ID, recipe.ResultingItemID, 0f, true)) {
				return;
			}
		}
	}

	// Shows the shortcuts of the construction the player stands at (or takes them down when he leaves it).
	private void updateNearbyConstructionShortcuts(RecipeData.Types constructionType, bool bShow) {
		if (bBlockNearbyConstructionShortcutsUpdate) {
			return;
		}

		for (int i = 0; i < craftShortcutButtons.size; i++) {
			UICraftShortcutButton button = craftShortcutButtons.buffer[i];
			if (button.Visible && !button.ProgressBar.Visible && (button.SpecialType != UICraftShortcutButton.SpecialTypes.NONE || button.VanishingTime == 0f)) {
				button.SetData(null, null, 0f);
			}
		}

		CraftHeaderLabel.Visible = bShow;
		if (!bShow) {
			return;
		}
		updateCraftHeaderText();

		switch (constructionType) {
			case RecipeData.Types.CONSTRUCTION:
				if (nearestPlaceholderTrigger != null) {
					showSpecialCraftShortcut(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON, nearestPlaceholderTrigger.Placeholder.Recipe.GetActualCraftTime(1f), null);
					if (nearestPlaceholderTrigger.ManualPlaceholderRecipeID == -1) {
						showSpecialCraftShortcut(UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON, 0f, null);
					}
				}
				break;

			case RecipeData.Types.PUDDLE:
				Dictionary<int, int> exchangeMap = FPSPlayer.Instance.PuddleZoneType == WaterFreeZoneTrigger.ZoneTypes.ACID ? settings.AcidPuddleExchangeMap : settings.WaterPuddleExhchangeMap;
				foreach (KeyValuePair<int, int> pair in exchangeMap) {
					List<Item> items = player.Inventory.GetItemsByID(pair.Key);
					if (items != null && items.Count > 0) {
						showSpecialCraftShortcut(UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT, 0f, items[0]);
					}
				}
				break;

			case RecipeData.Types.CONSTRUCTION_BLOCK_UPGRADE:
				if (nearestUpgradableConstructionBlock != null) {
					RecipeData upgradeRecipe = recipesManager[nearestUpgradableConstructionBlock.UpgradeRecipeID];
					bool bIsExtension;
					bFenceCanBeUpgraded = player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, upgradeRecipe, out bIsExtension);
					showSpecialCraftShortcut(UICraftShortcutButton.SpecialTypes.UPGRADE_BUTTON, upgradeRecipe.GetActualCraftTime(1f), null);
				}
				break;

			default:
				HashSet<RecipeData.Types> recipeTypes = new HashSet<RecipeData.Types>();
				RecipeData.GetCompatibleRecipeTypes(constructionType, ref recipeTypes);
				foreach (RecipeData.Types recipeType in recipeTypes) {
					showConstructionShortcuts(recipeType);
				}
				break;
		}

		CraftShortcutsGroup.Reposition();
	}

	private void showSpecialCraftShortcut(UICraftShortcutButton.SpecialTypes specialType, float craftTime, Item item) {
		for (int i = 0; i < craftShortcutButtons.size; i++) {
			if (!craftShortcutButtons.buffer[i].Visible) {
				craftShortcutButtons.buffer[i].SetCustomData(specialType, craftTime, item);
				return;
			}
		}
	}

	// Fills the fuel buttons: the ingredients of the nearest placeholder, or the fuel a campfire, fireplace or stove burns.
	private void updateCampfireFuelButtons() {
		int index = 0;
		ConstructionPlaceholderTrigger placeholderTrigger = nearbyConstructionType == RecipeData.Types.CONSTRUCTION ? ConstructionPlaceholderTrigger.NearestPlaceholder : null;

		if (placeholderTrigger != null) {
			ConstructionPlaceholder placeholder = placeholderTrigger.Placeholder;
			bConstructionCanBeBuilt = true;
			foreach (KeyValuePair<int, int> pair in placeholder.Recipe.RequiredIngredientsMap) {
				Item item = shopManager.GetAnyShopItem(pair.Key) ?? artifactsDescriptions.GetItemByID(pair.Key);
				if (item == null) {
					bConstructionCanBeBuilt = false;
					continue;
				}
				int addedAmount = placeholder.GetTotalAmount(pair.Key);
				int inventoryAmount = player.Inventory.GetTotalAmount(pair.Key);
				bool bAdded = addedAmount >= pair.Value;
				CampfireFuelButtonStates state = bAdded ? CampfireFuelButtonStates.INGREDIENTS_ADDED :
					(inventoryAmount > 0 ? CampfireFuelButtonStates.INGREDIENTS_CAN_BE_ADDED : CampfireFuelButtonStates.NO_INGREDIENTS);
				RecipeData optimalRecipe = null;
				if (!bAdded && inventoryAmount == 0) {
					// Let the player craft a missing ingredient right away.
					recipesManager.FindRecipes(item.ID, null, ref recipesList);
					optimalRecipe = recipesManager.SelectOptimalRecipe(ref recipesList);
				}
				showCampfireFuelButton(ref index, (int)state, !bAdded, item.IconName,
					(bAdded ? encodedAllIngredientsAddedColor : encodedInsufficientAmountColor) + addedAmount + " / " + pair.Value + "[-]", string.Empty, new IngredientData(item.ID, optimalRecipe));
				if (addedAmount + inventoryAmount < pair.Value) {
					bConstructionCanBeBuilt = false;
				}
			}
		} else if (nearbyConstructionType == RecipeData.Types.CAMPFIRE || nearbyConstructionType == RecipeData.Types.FIREPLACE || nearbyConstructionType == RecipeData.Types.STOVE) {
			campfireIngredientsMap.Clear();
			for (int i = 0; i < CampfireFuelTypesOrder.Length; i++) {
				List<Item> items = player.Inventory.GetItemsByType(CampfireFuelTypesOrder[i]);
				for (int j = 0; items != null && j < items.Count; j++) {
					Item item = items[j];
					float thermalPower = item.Type == Item.Types.FIREWOOD ? ((FirewoodItem)item).ThermalPower : (item.Type == Item.Types.WEAPON ? ((WeaponItem)item).ThermalPower : 0f);
					if (thermalPower > 0f) {
						int amount = 0;
						campfireIngredientsMap.TryGetValue(item.ID, out amount);
						campfireIngredientsMap[item.ID] = amount + item.Amount;
					}
				}
			}
			foreach (KeyValuePair<int, int> pair in campfireIngredientsMap) {
				Item item = shopManager.GetAnyShopItem(pair.Key) ?? artifactsDescriptions.GetItemByID(pair.Key);
				float realThermalPower = item.Type == Item.Types.FIREWOOD ? ((FirewoodItem)item).RealThermalPower : ((WeaponItem)item).RealThermalPower;
				showCampfireFuelButton(ref index, (int)CampfireFuelButtonStates.DEFAULT, true, item.IconName, "+" + DayController.GHoursToString(realThermalPower), "1 / " + pair.Value, pair.Key);
			}
		}

		for (int i = index; i < campfireFuelButtons.size; i++) {
			campfireFuelButtons.buffer[i].Visible = false;
		}
		ConstructionHeaderLabel.Visible = placeholderTrigger != null;
		CampfireFuelHeaderLabel.Visible = placeholderTrigger == null && index > 0;
		CampfireFuelGroup.Reposition();
	}

	private void showCampfireFuelButton(ref int index, int phase, bool bClickable, string iconName, string text, string overlayText, object userData) {
		if (index >= campfireFuelButtons.size) {
			return;
		}
		UICustomButton button = campfireFuelButtons.buffer[index++];
		button.Phase = phase;
		button.IsClickable = bClickable;
		button.DynamicIcon = iconName;
		button.Text = text;
		button.OverlayText = overlayText;
		button.UserData = userData;
		button.Visible = true;
	}

	public bool ShowCraftShortcutButton(int recipeID, int itemID, float visibilityTime, bool bPreventVanishing = false) {
		RecipeData recipe = recipesManager[recipeID];
		Item item = shopManager.GetAnyShopItem(itemID);
		if (item == null) {
			item = artifactsDescriptions.GetItemByID(itemID);
		}
		
		return ShowCraftShortcutButton(recipe, item, visibilityTime, bPreventVanishing);
	}

	public bool ShowCraftShortcutButton(RecipeData recipe, Item item, float visibilityTime = 0f, bool bPreventVanishing = false) {
        if (ConstructionHeaderLabel.Visible) {
            return false;
        }

		int founfInactiveButtonIdx = -1;
		int visibleButtonsAmount = 0;
		for (int i = 0; i < craftShortcutButtons.size; i++) {
			UICraftShortcutButton button = craftShortcutButtons.buffer[i];
			if (button.Visible) {
				visibleButtonsAmount++;
				if (button.SpecialType == UICraftShortcutButton.SpecialTypes.NONE &&
					button.CurrentRecipe.InteractionType == recipe.InteractionType && (button.CurrentRecipe.ID == recipe.ID || button.CurrentItem.ID == item.ID)) {
					return true;
				}
			} else if (founfInactiveButtonIdx == -1) {
				founfInactiveButtonIdx = i;
			}
		}

		if (founfInactiveButtonIdx != -1) {
			int maxShortcutsAmount = settings.HUDDesiredCraftShortcutsLimit;
			maxShortcutsAmount = 1;

			// Too many shortcuts are visible, so overwrite the oldest craft button (the one with the smallest vanishing time).
			if (visibleButtonsAmount >= maxShortcutsAmount) {
                UICraftShortcutButton oldestButton = null;
				for (int i = 0; i < craftShortcutButtons.size; i++) {
					UICraftShortcutButton button = craftShortcutButtons.buffer[i];
					if (button.ProgressBar.Visible) {
						continue;
					}

					if (button.Visible && button.SpecialType != UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT) {
						if (oldestButton == null || oldestButton.VanishingTime != 0f && button.VanishingTime != 0f && button.VanishingTime < oldestButton.VanishingTime) {
							oldestButton = button;
						}
					}
				}

				if (oldestButton != null) {
					StartVanishingCraftShortcutAnimation(oldestButton);

					oldestButton.SetData(null, null, 0f);
				}
			}

			UICraftShortcutButton targetButton = craftShortcutButtons.buffer[founfInactiveButtonIdx];
			targetButton.SetData(recipe, item, visibilityTime);

			if (bPreventVanishing) {
				targetButton.IsVanishingAllowed = false;
			}
		}

		return founfInactiveButtonIdx != -1;
	}

	public void HideCraftShortcutButton(UICraftShortcutButton shortcutButton) {
		int visibleButtonCount = 0;
		for (int i = 0; i < craftShortcutButtons.size; i++) {
			UICraftShortcutButton craftShortcutButton = craftShortcutButtons.buffer[i];
			if (craftShortcutButton == shortcutButton) {
				// Temporarily reparent the shortcut button in order to reposition the group correctly.
				craftShortcutButton.CachedTransform.parent = CraftShortcutsGroup.CachedTransform.parent;
				CraftShortcutsGroup.Reposition();
				craftShortcutButton.CachedTransform.parent = CraftShortcutsGroup.CachedTransform;
			} else if (craftShortcutButton.Visible) {
				visibleButtonCount++;
			}
		}
	}

	private void updateCraftHeaderText() {
		string header = string.Empty;
		if (nearbyConstructionType == RecipeData.Types.PUDDLE) {
			switch (FPSPlayer.Instance.PuddleZoneType) {
				case WaterFreeZoneTrigger.ZoneTypes.ACID:
					header = "UI/HUD/CollectAcid";
					break;

				case WaterFreeZoneTrigger.ZoneTypes.WATER:
					header = "UI/HUD/GatherWater";
					break;
			}
		} else {
			header = "UI/HUD/CraftHeader";
		}

		CraftHeaderLabel.text = locale.Get(header);
	}

	public void StartVanishingCraftShortcutAnimation(UICraftShortcutButton shortcutButton) {
		if (player.PlayerData.IsConstructionMode) {
			return;
		}

		// Find a free slot from our inactive buttons array.
		UICraftShortcutButton shortcutAnimationButton = null;
		for (int i = 0; i < animatedCraftShortcutButtons.size; i++) {
			UICraftShortcutButton button = animatedCraftShortcutButtons.buffer[i];
			if (!button.Visible) {
				shortcutAnimationButton = button;
				break;
			}
		}

		// If there is no empty button available, we need to create a new one on the scene.
		if (shortcutAnimationButton == null) {
			shortcutAnimationButton = UI.AddUIObject<UICraftShortcutButton>(RecipesTarget.parent.gameObject, CraftShortcutPrefab);
			shortcutAnimationButton.IsClickable = false;
			shortcutAnimationButton.Interpolator = new CustomInterpolator(settings.HUDCraftShortcutVanishingAnimationTime, 0f, 1f, true);
			animatedCraftShortcutButtons.Add(shortcutAnimationButton);
		}

		shortcutAnimationButton.SetData(shortcutButton.CurrentRecipe, shortcutButton.CurrentItem, 0f);
		UI.RepositionXY(shortcutAnimationButton, shortcutButton.CachedTransform.localPosition.x, shortcutButton.CachedTransform.localPosition.y);

		// Calculate the start and the end points.
		Transform transformParent = shortcutButton.CachedTransform.parent;
		shortcutAnimationButton.AnimationStartPosition.x = shortcutButton.CachedTransform.localPosition.x + transformParent.localPosition.x;
		shortcutAnimationButton.AnimationStartPosition.y = shortcutButton.CachedTransform.localPosition.y + transformParent.localPosition.y;
		float yDelta = Mathf.Sqrt((shortcutAnimationButton.AnimationStartPosition.y - RecipesTarget.localPosition.y) * (shortcutAnimationButton.AnimationStartPosition.y - RecipesTarget.localPosition.y));
		float realLength = new Vector2(shortcutAnimationButton.AnimationStartPosition.x - RecipesTarget.localPosition.x, 
			shortcutAnimationButton.AnimationStartPosition.y - RecipesTarget.localPosition.y).magnitude;

		// In our case we move buttons strictly upwards, that's why we use a simple length ratio as a factor for the animation time.
		shortcutAnimationButton.Interpolator.Duration = settings.HUDCraftShortcutVanishingAnimationTime * (realLength / yDelta);
		shortcutAnimationButton.Interpolator.Start();

		// Show the button.
		shortcutAnimationButton.Visible = true;

		updateVanishingCraftShortcuts(shortcutAnimationButton);
	}
    #endregion
}
