/*
 * Models one player's gameplay state and carries out what the player does with items: using,
 * buying, selling, crafting, building, storing, expiring, looting and being rewarded. Purchases
 * and crafts go through BuyItem, which consumes ingredients with TakePlayerItems and then either
 * adds the result at once or queues a CraftedItemData in CraftedItemsMap.
 * UpdateCraftedItemsProgress later compares that queue with Time.time and hands each finished
 * entry to the nearest crafting station or to CompleteItemCraft. Constructions take a separate
 * path: the same update polls their placeholder objects before BuildConstruction turns them into
 * real objects. Several methods share the scratch collections tempItemsList, tempIDsList and
 * tempRemovedItemsMap, and many reach the player through GameClient.player as well as through this
 * instance. Special scene objects are persisted by SaveSpecialObjects and LoadSpecialObjects,
 * which must agree on a version byte, an object count and per-object records.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Owns the player's inventory, warehouse, data, statistics, account, task manager and equipment
/// slots. The constructor creates all of them, so none of these fields is null right after
/// construction.
/// </summary>
public class Player
{
	/// <summary>
	/// Selects which buff UseOptimalItem looks for in remedy effects: periodic or DoT heals for
	/// health, morale changes, satiation changes, or radiation damage with a negative source value
	/// for the virus case.
	/// </summary>
	public enum OptimalItemTypes { SATIATION_RECOVERY, MORALE_RECOVERY, HEALTH_RECOVERY, VIRUS_RECOVERY };
	/// <summary>
	/// Chooses what ExchangePlasm converts the collected plasm into; with either choice
	/// CurrentPlasm is reset to zero afterwards.
	/// </summary>
	public enum PlasmExchangeTypes { EXPERIENCE, SOFT_CURRENCY };

	/// <summary>
	/// Base values for server ID ranges. BuildConstructionPlaceholder adds the current placeholder
	/// count to ConstructionPlaceholdersInitialServerID, so with three existing placeholders the
	/// next one gets 100003.
	/// </summary>
	public const int PlacedTrapsInitialServerID = 1000;
	public const int PlacedWarehousesInitialServerID = 10000;
	public const int ConstructionPlaceholdersInitialServerID = 100000;

	/// <summary>
	/// Pairs a scene GameObject with its SpecialObjectType so it can be written to and rebuilt from
	/// a binary save. A record holds a version byte, a type byte, the factory's type-specific
	/// payload, then position and Euler angles as two vectors; Load must read the fields in exactly
	/// that order.
	/// </summary>
	public class SpecialObject
	{
		public GameObject go;
		public SpecialObjectType type;

		/// <summary>
		/// Per-record format version, written first by Save. Load reads it into a local and does
		/// not branch on it, so the byte only keeps the stream aligned.
		/// </summary>
		private byte version = 0;

		/// <summary>
		/// Empty instance that LoadSpecialObjects creates before Load fills go and type from the
		/// stream.
		/// </summary>
		public SpecialObject()
		{
			go = null;
			type = SpecialObjectType.None;
		}

		public SpecialObject(GameObject go, SpecialObjectType type)
		{
			this.go = go;
			this.type = type;
		}

		/// <summary>
		/// Writes one record. For type None only the version and type bytes are written, and Load
		/// also stops after those two bytes, so such a record stays aligned with the rest of the
		/// stream.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write(version);

			writer.Write((byte)type);

			if (type == SpecialObjectType.None)
			{
				Debug.LogError("Used unsupported special object type: none. Save might be corrupted");
				return;
			}

			// The factory payload sits between the type byte and the transform, matching the
			// position of the SpecialSpawnFactory.Load call in Load. go must be non-null from here
			// on, because its transform is read next.
			SpecialSpawnFactory.Save(go, type, writer);

			Transform t = go.transform;

			// Rotation is stored as Euler angles rather than as a quaternion, and Load assigns it
			// back through eulerAngles.
			UsefulServer.SerializeVector3(writer, t.position);
			UsefulServer.SerializeVector3(writer, t.eulerAngles);
		}

		/// <summary>
		/// Rebuilds the object through SpecialSpawnFactory.Load and then restores its transform.
		/// Returns false only for a None type, after consuming the two header bytes.
		/// </summary>
		public bool Load(BinaryReader reader)
		{
			// Read here to advance past the version byte; this local hides the field of the same
			// name.
			byte version = reader.ReadByte();

			type = (SpecialObjectType)reader.ReadByte();

			if (type == SpecialObjectType.None)
			{
				Debug.LogError("Used unsupported special object type: none. Save might be corrupted");
				return false;
			}

			go = SpecialSpawnFactory.Load(type, reader);

			Transform t = go.transform;

			t.position = UsefulServer.DeSerializeVector3(reader);
			t.eulerAngles = UsefulServer.DeSerializeVector3(reader);

			return true;
		}
	}

	/// <summary>
	/// Both storages get int.MaxValue as their weight limit in the constructor. Warehouse receives
	/// artifacts being activated and transmutation results, while the general warehouse transfer
	/// methods take an ItemsStorage argument instead.
	/// </summary>
	public ItemsStorage Inventory;
	public ItemsStorage Warehouse;
	public PlayerData PlayerData;
	public PlayerStats PlayerStatistics;
	public AccountData Account;
	public TasksManager tasksManager;
	public bool IsBuilding = false;

	/// <summary>
	/// Scene objects registered through RegisterSpecialObject. Entries whose GameObject was
	/// destroyed are pruned by FlushSpecialObjects before saving.
	/// </summary>
	public BetterList<SpecialObject> SpecialObjects = new BetterList<SpecialObject>();

	/// <summary>
	/// Header byte that SaveSpecialObjects writes ahead of the object count.
	/// </summary>
	private byte specialObjectsDataVersion = 0;

	/// <summary>
	/// Maps a recipe ID to that recipe's queued timed crafts. BuyItem appends entries,
	/// OnSkippedHours shifts their start times, UpdateCraftedItemsProgress removes finished entries
	/// and drops emptied lists, and CancelItemCraft removes a recipe's whole queue.
	/// </summary>
	public Dictionary<int, BetterList<CraftedItemData>> CraftedItemsMap = new Dictionary<int, BetterList<CraftedItemData>>();

	/// <summary>
	/// Pending extra item spawns keyed by zone and item ID. AddExtraItemSpawn accumulates them and
	/// GetExtraItems removes them when a drop list for that zone is processed. The attribute
	/// excludes the field from .NET serialization.
	/// </summary>
	[NonSerialized]
	public List<ExtraItemSpawn> ExtraItems = new List<ExtraItemSpawn>();

	public InventorySlots InventorySlots;

	/// <summary>
	/// Cleared by RestartGame together with the other per-run state.
	/// </summary>
	public Dictionary<int, Vector3> DroppedStorages = new Dictionary<int, Vector3>();

	/// <summary>
	/// Scratch list reused by MoveItemToWarehouse, WithdrawItemFromWarehouse, AutoEquipArtifact and
	/// the TakePlayerItems calls in ReportCompletedQuestTask. Each user clears it first, so its
	/// contents are only valid until the next of those calls. BuyItem uses its own local list
	/// instead, as its comment explains.
	/// </summary>
	private BetterList<Item> tempItemsList = new BetterList<Item>();

	/// <summary>
	/// Item ID mapped to the total count of IAP items whose popups were deferred;
	/// ShowAgregatedIAPPopupMessages shows these and clears the map.
	/// </summary>
	private Dictionary<int, int> agregatedIAPItemsMap = new Dictionary<int, int>();

	/// <summary>
	/// Scratch map that CancelItemCraft uses to count, per item ID, the ingredient units that were
	/// not recovered.
	/// </summary>
	private Dictionary<int, int> tempRemovedItemsMap = new Dictionary<int, int>();
	
	/// <summary>
	/// Creates every component in dependency order; PlayerData and the task manager receive this
	/// instance.
	/// </summary>
	public Player()
	{
		Account = new AccountData();
		Inventory = new ItemsStorage();
		Warehouse = new ItemsStorage();
		// With an int.MaxValue limit, weight alone does not refuse additions to these two storages
		// unless the limit is changed later.
		Inventory.WeightLimit = int.MaxValue;
		Warehouse.WeightLimit = int.MaxValue;
		PlayerData = new PlayerData(this);
		PlayerStatistics = new PlayerStats();
		tasksManager = new TasksManager(this);
		// InventorySlots must exist before the next line, because binding its RemoveItem method as
		// a delegate needs a live instance.
		InventorySlots = new InventorySlots();
		// Gives the inventory the slot removal method as its callback for equipped items that are
		// removed.
		Inventory.onEquippedItemRemoved = InventorySlots.RemoveItem;
	}

	/// <summary>
	/// OnItemCraftCompleted is raised near the end of CompleteItemCraft with the final item
	/// descriptor, virtual books included. It is not raised for construction recipes, which return
	/// earlier.
	/// </summary>
	public System.Action<Item> OnItemCraftCompleted;
	public System.Action<int> OnItemConstructionCompleted;

	/// <summary>
	/// Re-checks that the skill is neither learned nor locked, applies it to this player, then
	/// moves its cost from SkillPoints to TotalSkillPointsSpent and registers it globally. Example:
	/// a cost of 3 with 5 points leaves 2 points and adds 3 to the spent total. An analytics event
	/// records the skill's short name.
	/// </summary>
	public bool LearnSkill(Skill skill)
	{
		if (GlobalPlayerData.S.IsSkillLearned(skill.ID) || skill.IsLocked(this))
		{
			Debug.LogError("Secondary check has failed - skill is already learned or locked!");

			return false;
		}

		skill.ApplySkill(this);

		GlobalPlayerData.S.SkillPoints -= skill.SkillPointsCost;
		GlobalPlayerData.S.TotalSkillPointsSpent += skill.SkillPointsCost;
		GlobalPlayerData.S.RegisterSkill(skill);

		string shortName = skill.GetShortName();

		UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("Skill purchase", "Name", shortName);

		return true;
	}

	/// <summary>
	/// Consumes amount units of an item once item.Use() accepts it, and updates tasks and
	/// statistics. Sleeping bags are refused while sleep is not possible, with a message showing
	/// the remaining delay in hours and minutes. A sleeping bag loses durability instead of amount,
	/// and loses one unit only when durability reaches zero. VIP items keep their amount. Returns
	/// false when the item refuses to be used.
	/// </summary>
	public bool UseItem(Item item, int amount = 1, bool bShowPopupMessage = true)
	{
		SleepingBagItem sleepingBag = null;

		if (item.Type == Item.Types.SLEEPING_BAG)
		{
			sleepingBag = (SleepingBagItem)item;

			System.TimeSpan sleepDelay = TimeSpan.Zero;

			// The sleep check reads GameClient.player rather than this instance.
			if (!GameClient.player.PlayerData.IsSleepPossible(out sleepDelay))
			{
				UIMessageBox.Show(new UIMessageBoxSettings()
                {
					Mode = UIMessageBox.Modes.OK,
                    Message = string.Format(Locale.Instance.Get("UI/SleepingBagCanNotBeUsedMessage"), sleepDelay.Hours.ToString(), sleepDelay.Minutes.ToString()),
                    LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                });

				return false;
			}
		}

		if (item.Use())
		{
			tasksManager.OnPlayerUsedItem(item);
			// A negative pickup count tells the task manager that the units left the inventory.
			tasksManager.OnItemPickup(item, -amount, false);

			if (item.Type != Item.Types.SLEEPING_BAG && item.Type != Item.Types.VIP)
			{
				item.Amount -= amount;
			}

			if (item.Type == Item.Types.SLEEPING_BAG)
			{
				// Example: durability 30 with 20 per use gives 10 after the first use and -10
				// after the second, which then removes one bag.
				sleepingBag.Durability -= sleepingBag.DurabilityPerUse;

				if (sleepingBag.Durability <= 0)
				{
					sleepingBag.Amount--;
				}
			}

			// Firewood, and any weapon with positive ThermalPower, counts as fuel fed to a
			// campfire. Throwables have their own counter, and everything else counts as a generic
			// used item.
			bool bFiredWood = item.Type == Item.Types.FIREWOOD;

			if (item.Type == Item.Types.WEAPON)
			{
				WeaponItem weapon = (WeaponItem)item;

				if (weapon.ThermalPower > 0)
				{
					bFiredWood = true;
				}
			}

			if (bFiredWood)
			{
				PlayerStatistics.TotalItemsFedToCampfire++;
			}
			else if (item.Type == Item.Types.THROWABLE)
			{
				PlayerStatistics.ThrowableWeaponsUsageCount++;
			}
			else
			{
                PlayerStatistics.TotalUsedItems++;
            }

			// Per-ID usage is recorded on every successful use, whichever counter was incremented
			// above.
			PlayerStatistics.RegisterUsedItem(item.ID);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Removes one unit without touching tasks, slots or statistics.
	/// </summary>
	public void ThrowItem(Item item)
	{
		item.Amount--;
	}

	/// <summary>
	/// Picks one remedy from the inventory that restores the requested resource and uses a single
	/// unit of it. Remedies on cooldown are skipped. A remedy with a DOTDAMAGE debuff is rejected
	/// unless a qualifying buff comes earlier in its effect list, because the scan stops at the
	/// first decisive effect. Expiring remedies win over permanent ones, the soonest to expire
	/// first; among permanent ones the first found is used. Returns whether UseItem succeeded.
	/// </summary>
	public bool UseOptimalItem(OptimalItemTypes type, float neededAmount)
	{
		bool bWasItemUsed = false;

		Item bestOptimalTemporaryItem = null;
		Item bestOptimalPermanentItem = null;

		List<Item> remedyItems = Inventory.GetItemsByType(Item.Types.REMEDY);

		if (remedyItems != null)
		{
			for (int i = 0; i < remedyItems.Count; i++)
			{
				RemedyItem item = (RemedyItem)remedyItems[i];

				bool bCanApplyItem = false;
				// Any non-negative cooldown end time means the remedy is skipped for now.
				float itemCooldownEndTime = PlayerData.GetItemCooldownEndTime(item.ID);

				if (itemCooldownEndTime >= 0)
				{
					continue;
				}
			
				for (int j = 0; j < item.MyEffects.DebuffsList.Count; j++)
				{
					var debuff = item.MyEffects.DebuffsList[j];

					if (!debuff.isBuff)
					{
						if (debuff.type == Debuffs.DebuffType.DOTDAMAGE)
						{
							bCanApplyItem = false;
							break;
						}
					}
					else
					{
						// effectAmount stays 0 when the buff does not match the requested type;
						// the item then stays undecided and the scan moves on to its next effect.
						float effectAmount = 0;

						if (type == OptimalItemTypes.HEALTH_RECOVERY && (debuff.type == Debuffs.DebuffType.PERIODICHEAL || debuff.type == Debuffs.DebuffType.DOTHEAL))
						{
							Debuffs.PeriodicHeal periodicHeal = debuff as Debuffs.PeriodicHeal;

							if (periodicHeal != null)
							{
								effectAmount = periodicHeal.HealAmount;
							}
							else
							{
								Debuffs.DotHeal dotHeal = debuff as Debuffs.DotHeal;

								if (dotHeal != null)
								{
									effectAmount = dotHeal.HealAmount;
								}
							}
						}
						else if (type == OptimalItemTypes.MORALE_RECOVERY && debuff.type == Debuffs.DebuffType.MORALE)
						{
							Debuffs.DotMoraleChange moraleChange = debuff as Debuffs.DotMoraleChange;

							if (moraleChange != null)
							{
								effectAmount = moraleChange.moraleAmount;
							}
						}
						else if (type == OptimalItemTypes.SATIATION_RECOVERY && debuff.type == Debuffs.DebuffType.SATIATION)
						{
							Debuffs.DotSatiationChange dotSatiationChange = debuff as Debuffs.DotSatiationChange;

							if (dotSatiationChange != null)
							{
								effectAmount = dotSatiationChange.satiationAmount;
							}
						}
						else if (type == OptimalItemTypes.VIRUS_RECOVERY && debuff.type == Debuffs.DebuffType.RADIATION)
						{
							Debuffs.RadiationDamage radiationDamage = debuff as Debuffs.RadiationDamage;

							if (radiationDamage != null)
							{
								// Radiation is negated, so only an effect with negative
								// sourceRadiation counts as virus recovery; a positive value gives
								// a negative amount and is ignored.
								effectAmount = -radiationDamage.sourceRadiation;
							}
						}

						if (effectAmount > 0)
						{
							bCanApplyItem = true;
							break;
						}
					}
				}

				// Example: expiring candidates with expiration times 50 and 30 end with the 30 one
				// selected, whatever their order in the inventory.
				if (bCanApplyItem && item.Expires)
				{
					if (bestOptimalTemporaryItem == null || item.ExpirationTime < bestOptimalTemporaryItem.ExpirationTime)
					{
						bestOptimalTemporaryItem = item;

						// continue skips the permanent-item branch, which does not apply to an
						// expiring item anyway.
						continue;
					}
				}

				if (bCanApplyItem && !item.Expires)
				{
					if (bestOptimalPermanentItem == null)
					{
						bestOptimalPermanentItem = item;
					}
				}
			}
		}

		Item optimalItem = bestOptimalTemporaryItem;

		if (optimalItem == null)
		{
			optimalItem = bestOptimalPermanentItem;
		}

		if (optimalItem != null)
		{
			// The slot is read before UseItem, because using the last unit may take the stack out
			// of the inventory and out of its slot.
			int optimalItemSlotID = -1;

			GameClient.player.InventorySlots.IsItemEquipped(optimalItem, out optimalItemSlotID);

			bWasItemUsed = UseItem(optimalItem, 1);

			// When the used stack was slotted and is now empty, the first remaining stack with the
			// same ID is equipped into that same slot.
			if (optimalItemSlotID != -1 && optimalItem.Amount == 0)
			{
				remedyItems = GameClient.player.Inventory.GetItemsByID(optimalItem.ID);

				if (remedyItems != null && remedyItems.Count > 0)
				{
					GameClient.player.AutoEquipItem(remedyItems[0], optimalItemSlotID);
				}
			}
		}

		return bWasItemUsed;
	}

	/// <summary>
	/// Starts activation of an INACTIVE artifact. The price comes from GetOperationPrice in the
	/// in-game currency; the artifact is marked BEING_ACTIVATED with ActivationTime set
	/// ActivationPeriod seconds after server time, and is added to the warehouse. Example: a period
	/// of 3600 makes it ready one hour after the current server time. Returns the warehouse item,
	/// or null on a wrong state or insufficient money.
	/// </summary>
	public Item ActivateArtifact(ArtifactItem artifact)
	{
		if (artifact.State != ArtifactItem.States.INACTIVE)
		{
			Debug.LogError("Can't activate artifact - invalid artifact state " + artifact.State + "!");

			return null;
		}

		Item.CurrencyTypes artifactCurrencyType;
		long artifactPrice = GetOperationPrice(ServiceOperations.ACTIVATE_ARTIFACT, artifact, out artifactCurrencyType);

		if (!PlayerData.CanAffordPrice(artifactCurrencyType, artifactPrice))
		{
			Debug.LogError("Secondary check has failed - not enough money for artifact activation!");

			return null;
		}

		artifact.State = ArtifactItem.States.BEING_ACTIVATED;
		artifact.ActivationTime = Shared.ServerTime.S.DateTime + TimeSpan.FromSeconds(artifact.ActivationPeriod);

		Item newArtifact = null;

		Warehouse.AddItem(artifact, out newArtifact);

		// Money is taken only after the warehouse addition; the affordability check above is what
		// guards this deduction.
		PlayerData.AddMoney(artifactCurrencyType, -artifactPrice);

		// The stored copy switches to the warehouse expiration rate, as MoveItemToWarehouse does
		// for moved items.
		if (newArtifact != null && newArtifact.Expires)
		{
			newArtifact.ChangeExpirationRate(true, Warehouse.ExpirationRateMultiplicator);
		}

		return newArtifact;
	}
	
	/// <summary>
	/// Completes a BEING_ACTIVATED artifact at once, for a price that GetOperationPrice bills in
	/// the real currency. The artifact is marked ACTIVE and added to the inventory. Returns the
	/// inventory item, or null on a wrong state or insufficient money.
	/// </summary>
	public Item SpeedupArtifactActivation(ArtifactItem artifact)
	{
		if (artifact.State != ArtifactItem.States.BEING_ACTIVATED)
		{
			Debug.LogError("Can't speedup artifact activation - invalid artifact state " + artifact.State + "!");

			return null;
		}

		Item.CurrencyTypes speedupCurrencyType;
		long speedupPrice = GetOperationPrice(ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION, artifact, out speedupCurrencyType);

		if (!PlayerData.CanAffordPrice(speedupCurrencyType, speedupPrice))
		{
			Debug.LogError("Secondary check has failed - not enough money for artifact activation!");

			return null;
		}

		artifact.State = ArtifactItem.States.ACTIVE;

		Item newArtifact = null;

		Inventory.AddItem(artifact, out newArtifact);

		PlayerData.AddMoney(speedupCurrencyType, -speedupPrice);

		return newArtifact;
	}

	/// <summary>
	/// Combines two artifacts into a new one for the sum of their base prices, in the in-game
	/// currency. Transmutate computes the result before the affordability check, so it runs even
	/// when the transmutation is then refused. On success each source loses one unit and leaves its
	/// slot, and the result starts activation in the warehouse under a new item server ID.
	/// </summary>
	public ArtifactItem TransmuteArtifact(ArtifactItem firstArtifact, ArtifactItem secondArtifact)
	{
		ArtifactItem resultingArtifact = firstArtifact.Transmutate(secondArtifact);

		Item.CurrencyTypes resultingArtifactCurrencyType;
		long resultingArtifactPrice = GetOperationPrice(ServiceOperations.TRANSMUTE_ARTIFACT, firstArtifact, secondArtifact, out resultingArtifactCurrencyType);

		if (!PlayerData.CanAffordPrice(resultingArtifactCurrencyType, resultingArtifactPrice))
		{
			Debug.LogError("Secondary check has failed - not enough money for artifact transmutation!");

			return null;
		}

		GameClient.player.InventorySlots.RemoveItem(firstArtifact);
		GameClient.player.InventorySlots.RemoveItem(secondArtifact);

		firstArtifact.Amount--;
		secondArtifact.Amount--;

        resultingArtifact.State = ArtifactItem.States.BEING_ACTIVATED;
		resultingArtifact.ActivationTime = Shared.ServerTime.S.DateTime + TimeSpan.FromSeconds(resultingArtifact.ActivationPeriod);
		resultingArtifact.ServerID = Account.GetNewItemServerID();

		Warehouse.AddItem(resultingArtifact, true);

		PlayerData.AddMoney(resultingArtifactCurrencyType, -resultingArtifactPrice);

		if (resultingArtifact.Expires)
		{
			resultingArtifact.ChangeExpirationRate(true, Warehouse.ExpirationRateMultiplicator);
		}

		return resultingArtifact;
	}

	/// <summary>
	/// Decides whether a recipe is offered to the player through a chain of gates, any of which can
	/// refuse it. The gates cover tutorial and story unlocks, the adventure map's fixed item types,
	/// game mode and platform support, activation limits and ingredients, construction mode,
	/// learned and hidden state, and linked quests. ShopWindow.ShowAllRecipes or a learned bonus
	/// recipe skips only the gates that come after that check.
	/// </summary>
	public bool CanPlayerAccessRecipe(RecipeData recipe)
	{
		GameModes gameMode = GlobalPlayerData.S.CurrentGameMode;
		bool bIsTutorialMode = gameMode == GameModes.TUTORIAL;
		
		// In tutorial-story modes, before the tutorial is over or while in TUTORIAL mode, a recipe
		// not unlocked in the tutorial is always refused in TUTORIAL mode, and in STORY mode it is
		// refused until the configured unlock quest task is completed.
		if (GlobalPlayerData.S.IsTutorialStoryMode())
		{
			if (!PlayerData.IsTutorialOver || bIsTutorialMode)
			{
				if (!PlayerData.IsRecipeUnlockedInTutorial(recipe.ID)) // Tutorial recipe can bypass all checks
				{
					if ((gameMode == GameModes.STORY && !PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockRecipes)) || bIsTutorialMode)
					{
						return false;
					}
				}
			}
		}

		// An adventure map with a non-empty FixedRecipeTypesSet allows only recipes whose
		// resulting item type is in that set; a resulting item that cannot be found passes.
		if (gameMode == GameModes.ADVENTURE)
		{
			MapDescription mapDescription = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);

			if (mapDescription != null && mapDescription.FixedRecipeTypesSet.Count > 0)
			{
				Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

				if (resultingItem == null)
				{
					resultingItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
				}

				if (resultingItem != null && !mapDescription.FixedRecipeTypesSet.Contains(resultingItem.Type))
				{
					return false;
				}
			}
		}

		if (!recipe.SupportedGameModes.Contains(gameMode) || !Useful.IsValidPlatform(recipe.PlatformType))
		{
			return false;
		}

		if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION || recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE)
		{
			Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

			if (resultingItem == null)
			{
				resultingItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
			}

			// At most two artifacts may be under activation at once, so with
			// ActivatedArtifactsCount at 2 another artifact activation recipe is refused. BuyItem
			// increments this count and CompleteItemCraft decrements it.
			if (resultingItem != null)
			{
				if (resultingItem.Type == Item.Types.ARTIFACT && recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
				{
					if (PlayerData.ActivatedArtifactsCount >= 2)
					{
						return false;
					}
				}
			}

			// resultingItem may be null here. With a recipe given, the collectible check reads the
			// recipe's ingredient map and does not dereference the item.
			bool bCollectibleIsExtension = false;

			if (!DoesPlayerHaveEnoughCollectiblesForPurchase(resultingItem, recipe, out bCollectibleIsExtension))
			{
				return false;
			}
		}
		else if (recipe.InteractionType == RecipeData.InteractionTypes.CONSTRUCTION_BLOCK)
		{
			if (!PlayerData.IsConstructionMode)
			{
				return false;
			}
		}

		// This early success skips the hidden, learned and linked-quest gates below, but the gates
		// above still apply.
		if (ShopWindow.ShowAllRecipes || (recipe.IsBonusRecipe && PlayerData.IsRecipeLearned(recipe.ID)))
		{
			return true;
		}

		// Example: a hidden recipe passes only when it is a blueprint recipe for the current mode
		// and is learned, so a hidden non-blueprint recipe fails even when learned. A recipe that
		// is not available by default must be learned.
		if (((recipe.IsHidden && (!BlueprintsManager.S.IsBlueprintRecipe(gameMode, recipe.ID) || !PlayerData.IsRecipeLearned(recipe.ID))) || (!recipe.IsAvailableByDefault && !PlayerData.IsRecipeLearned(recipe.ID))))
		{
			return false;
		}

		// The unlocked set is checked inside the loop, so it only matters for recipes with linked
		// quests: if it contains the recipe, the quest checks stop and the recipe is accessible.
		HashSet<int> recipeIDsSet = GameSettings.S.GetUnlockedRecipeIDsSet();

		for (int j = 0; j < recipe.LinkedQuestIDs.Count; j++)
		{
			if (recipeIDsSet != null && recipeIDsSet.Contains(recipe.ID))
			{
				break;
			}

			int linkedTaskID = recipe.LinkedQuestIDs[j];

			// Research recipes need every linked quest task to be active; other recipes also
			// accept a linked task that is already completed.
			if (recipe.InteractionType == RecipeData.InteractionTypes.RESEARCH)
			{
				if (!tasksManager.IsQuestTaskActive(linkedTaskID))
				{
					return false;
				}
			}
			else
			{
				if (!tasksManager.IsQuestTaskActive(linkedTaskID) && !PlayerData.IsQuestTaskCompleted(linkedTaskID))
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Refuses campfire, fireplace and stove recipes when the nearest such station will burn out
	/// before one craft finishes, and shows a message. Example: a fire TTL of 40 against a craft
	/// time of 60 is refused. When no station is found, or for any other recipe type, the recipe
	/// passes; a null recipe fails.
	/// </summary>
	public bool CanRecipeBeCrafted(RecipeData recipe)
	{
		if (recipe == null)
		{
			return false;
		}

		float distance = 0;

		switch (recipe.Type)
		{
			case RecipeData.Types.CAMPFIRE:
			{
				float distanceToCampfire;
				ICampfireConstruction fire = PlayerData.GetClosestCampfire(FPSPlayer.Instance.CachedTransform.position, true, out distanceToCampfire);

				if (fire != null)
				{
					// Craft time is evaluated with multiplier 1, the same value
					// UpdateCraftedItemsProgress uses for placeholders.
					if (fire.TTL < recipe.GetActualCraftTime(1))
					{
						UIMessageBox.Show(new UIMessageBoxSettings()
                        {
							Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Shop/CampfireCraftNotPossible"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                        });

						return false;
					}
				}

				break;
			}

			case RecipeData.Types.FIREPLACE:
			{
				float distanceToFireplace;
				ICampfireConstruction fire = PlayerData.GetClosestFireplace(FPSPlayer.Instance.CachedTransform.position, true, out distanceToFireplace);

				if (fire != null)
				{
					if (fire.TTL < recipe.GetActualCraftTime(1))
					{
						UIMessageBox.Show(new UIMessageBoxSettings()
                        {
							Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Shop/FireplaceCraftNotPossible"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                        });

						return false;
					}
				}

				break;
			}

			case RecipeData.Types.STOVE:
			{
				Stove stove = Stove.GetNearest(FPSPlayer.Instance.CachedTransform.position, true, out distance);

				if (stove != null)
				{
					if (stove.TTL < recipe.GetActualCraftTime(1))
					{
						UIMessageBox.Show(new UIMessageBoxSettings()
                        {
							Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Shop/StoveCraftNotPossible"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                        });

						return false;
					}
				}

				break;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns the remaining time for a recipe, summed over all its running crafts. Constructions
	/// add up the TTL of their in-progress placeholders; other recipes add start time plus actual
	/// craft time minus Time.time for each queued entry. Example: start 100, craft time 30 and now
	/// 110 give 20. craftSpeedMultiplier reports the first queued entry's multiplier, or 1 when
	/// nothing is queued.
	/// </summary>
	public float GetCraftTime(RecipeData recipe, out float craftSpeedMultiplier)
	{
		float timeLeft = 0;

		craftSpeedMultiplier = 1f;

		if (recipe.Type == RecipeData.Types.CONSTRUCTION)
		{
			for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
			{
				ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;

				if (!placeholder.IsConstructionInProgress())
				{
					continue;
				}

				if (placeholder.RecipeID != recipe.ID)
				{
					continue;
				}

				timeLeft += placeholder.TTL;
			}
		}
		else
		{
			BetterList<CraftedItemData> craftingInfo = null;

			// Reads GameClient.player's queue rather than this instance's CraftedItemsMap.
			if (GameClient.player.CraftedItemsMap.TryGetValue(recipe.ID, out craftingInfo))
			{
				for (int i = 0; i < craftingInfo.size; i++)
				{
					CraftedItemData data = craftingInfo[i];

					timeLeft += data.CraftStartTime + recipe.GetActualCraftTime(data.CraftSpeeMultiplier) - Time.time;

					if (i == 0)
					{
						craftSpeedMultiplier = data.CraftSpeeMultiplier;
					}
				}
			}
		}

		return timeLeft;
	}

	/// <summary>
	/// Delivers the contents of an IAP container. Containers bought with virtual currency are
	/// charged, registered, saved and reported to analytics here, except during synchronization,
	/// where the purchase was already recorded; real-money containers are not charged here. ITEM
	/// containers deliver one item ID, and SET containers deliver each ITEM entry and log the
	/// others. A set returns the result of its last delivered ITEM entry, and a set without ITEM
	/// entries returns false.
	/// </summary>
	public bool ProcessIAPItemPurchase(IAPContainer container, bool bAllowAutoWeaponsEquip, bool bShowPopupMessages, bool bAgregatePopupMessages = false, bool bSynchronization = false)
	{
		bool result = false;

		if (!bSynchronization && container.CurrencyType != IAPContainer.CurrencyTypes.REAL_MONEY) // Shouldn't reregister purchase during synchronization
		{
			GlobalPlayerData.S.SpendCurrency(container.CurrencyType, container.CostInVirtualCurrency);
			GlobalPlayerData.S.RegisterIAPContainerPurchasedForVirtualCurrency(container.ID);
			GlobalPlayerData.S.SaveData();

			string iapIdentifier = IAPIdentifiers.S.GetValue(container.ID);
			string customEventName = "";

			// The analytics event name depends on which virtual currency was spent.
			switch (container.CurrencyType)
			{
				case IAPContainer.CurrencyTypes.CRYSTALS:
                    customEventName = "IAP purchase for crystals";
                    break;
				case IAPContainer.CurrencyTypes.GOLD_TOKENS:
					customEventName = "IAP purchase for tokens";
					break;
				case IAPContainer.CurrencyTypes.SKILL_POINTS:
					customEventName = "IAP purchase for points";
					break;
			}

			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(customEventName, "ID", iapIdentifier);
		}

		switch (container.Type)
		{
			case IAPContainer.EntityTypes.ITEM:
			{
				result = ProcessIAPItemPurchase(container.EntityID, container.Amount, bAllowAutoWeaponsEquip, bShowPopupMessages, bAgregatePopupMessages);

				break;
			}

			case IAPContainer.EntityTypes.SET:
			{
			    for (int j = 0; j < container.SetItems.Count; j++)
				{
					IAPContainer setContainer = container.SetItems[j];

					if (setContainer.Type != IAPContainer.EntityTypes.ITEM)
					{
						Debug.LogError("Unsupported IAP set container type " + container.Type + "!");
					}
					else
					{
						result = ProcessIAPItemPurchase(setContainer.EntityID, setContainer.Amount, bAllowAutoWeaponsEquip, bShowPopupMessages, bAgregatePopupMessages);
					}
				}

				break;
			}

			default:
			{
				Debug.LogError("Unsupported IAP container type " + container.Type + "!");

				return false;
			}
		}

		return result;
	}

	/// <summary>
	/// Delivers amount units of one item ID. Special items are applied through AddSpecialItem
	/// without changing statistics, and mystery boxes are opened by calling Use on the shop
	/// descriptor and reported to the HUD. Other items are added one unit at a time; each unit that
	/// fits grants book skill points, may be auto-equipped and updates tasks. Returns true only
	/// when every unit was added.
	/// </summary>
	private bool ProcessIAPItemPurchase(int itemID, int amount, bool bAllowAutoWeaponsEquip, bool bShowPopupMessages, bool bAgregatePopupMessages)
	{
		Item descriptor = ShopsManager.S.GetAnyShopItem(itemID);

		if (descriptor == null)
		{
			descriptor = ArtifactsDescriptions.S.GetItemByID(itemID);
		}

		if (descriptor == null)
		{
			Debug.LogError("Item " + itemID + " can not be purchased, because its identifier is unknown!");

			return false;
		}

		if (descriptor.Type == Item.Types.SPECIAL)
		{
			// Cloned so that setting Amount does not change the shop descriptor.
			descriptor = descriptor.Clone();
			descriptor.Amount = amount;

			AddSpecialItem(descriptor, bShowPopupMessages, false);

			Debug.Log("Successfully purchased special item " + descriptor.Title);

			return true;
		}
		else if (descriptor.Type == Item.Types.OPENABLE_QUEST_ITEM)
		{
			descriptor.Use();

			if (HUD.Instance != null)
            {
                HUD.Instance.ReportMysteryBoxPurchase(descriptor.ID, OpenableQuestItem.LastGivenItemsMap);
            }

            Debug.Log("Successfully purchased mystery box " + descriptor.Title);

            return true;
		}

		int itemsCount = 0;

		if (!bShowPopupMessages)
		{
			// When popups are off, debuff popups are suppressed for the whole loop and enabled
			// again after it.
			FPSPlayer.AreDebuffPopupsBlocked = true;
		}

		for (int i = 0; i < amount; i++)
		{
			// Each iteration clones the previous clone, so every added unit is a separate object
			// and the shop descriptor stays untouched.
			descriptor = descriptor.Clone();
			descriptor.Amount = 1;

			ItemsStorage.AdditionStatus status = GameClient.player.Inventory.AddItem(descriptor, false);

			// Any status other than NOT_ENOUGH_SPACE counts as delivered. Example: with amount 3
			// and the third unit not fitting, two units stay added and the method returns false.
			if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
			{
                if (descriptor.Type == Item.Types.BOOK)
                {
                    BookItem book = (BookItem)descriptor;

                    if (book.SkillPoints > 0)
                    {
                        GameClient.player.PlayerData.AddSkillPoints(book.SkillPoints);
                    }
                }

                // Weapons are auto-equipped only when bAllowAutoWeaponsEquip is set; every other
                // type is offered to AutoEquipItem.
                if (descriptor.Type != Item.Types.WEAPON || bAllowAutoWeaponsEquip)
				{
					GameClient.player.AutoEquipItem(descriptor);
				}
				
				GameClient.player.tasksManager.OnItemPickup(descriptor, 1, false);

				itemsCount++;
			}
		}

		if (!bShowPopupMessages)
		{
			FPSPlayer.AreDebuffPopupsBlocked = false;
		}

		if (bShowPopupMessages && itemsCount > 0)
		{
			// Aggregated counts build up per item ID until ShowAgregatedIAPPopupMessages is
			// called.
			if (bAgregatePopupMessages)
			{
				if (agregatedIAPItemsMap.ContainsKey(descriptor.ID))
				{
					agregatedIAPItemsMap[descriptor.ID] += itemsCount;
				}
				else
				{
					agregatedIAPItemsMap.Add(descriptor.ID, itemsCount);
				}
			}
            else
			{
				UI.ShowPickedItemPopupMessage(descriptor.ID, itemsCount);
			}
		}

		if (itemsCount == amount)
		{
			Debug.Log("Successfully purchased " + descriptor.Title);
		}
		else
		{
			Debug.LogError("Failed to give player purchased items!");
		}

		return itemsCount == amount;
	}
	
	/// <summary>
	/// Takes back what an IAP container delivered. ITEM and SET handling and the returned result
	/// follow ProcessIAPItemPurchase, without any currency refund.
	/// </summary>
	public bool ProcessIAPItemRefund(IAPContainer container)
	{
		bool result = false;
		
		switch (container.Type)
		{
			case IAPContainer.EntityTypes.ITEM:
			{
				result = ProcessIAPItemRefund(container.EntityID, container.Amount);
				
				break;
			}
			
			case IAPContainer.EntityTypes.SET:
			{
			    for (int j = 0; j < container.SetItems.Count; j++)
				{
					IAPContainer setContainer = container.SetItems[j];

					if (setContainer.Type != IAPContainer.EntityTypes.ITEM)
					{
						Debug.LogError("Unsupported IAP set container type " + container.Type + "!");
					}
					else
					{
						result = ProcessIAPItemRefund(setContainer.EntityID, setContainer.Amount);
					}
				}
				
				break;
			}
			
			default:
			{
				Debug.LogError("Unsupported IAP container type " + container.Type + "!");
				
				return false;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Reverses the delivery of one item ID. Crystals, gold tokens and skill points are reduced by
	/// at most the current balance; other special types return false. Ordinary items are removed
	/// one unit per iteration, from the least valuable stack, through ThrowItemAway with bRefund
	/// set, which skips the skill point refund and the thrown-away counter; each removed unit is
	/// shown struck out. Returns true only when all units were found.
	/// </summary>
	private bool ProcessIAPItemRefund(int itemID, int amount)
	{
		Item descriptor = ShopsManager.S.GetAnyShopItem(itemID);
		
		if (descriptor == null)
		{
			descriptor = ArtifactsDescriptions.S.GetItemByID(itemID);
		}
		
		if (descriptor == null)
		{
			Debug.LogError("Item " + itemID + " can not be refunded, because its identifier is unknown!");
			
			return false;
		}
		
		if (descriptor.Type == Item.Types.SPECIAL)
		{
			SpecialItem specialItem = (SpecialItem)descriptor;
			
			bool bSpecialItemRefund = false;

			switch (specialItem.SpecialType)
			{
				case SpecialItem.Types.CRYSTALS:
				{
					// Clamped to the balance, so the balance never goes below zero. Example: 5
					// crystals and a refund of 8 remove 5 and show x -5.
					int itemAmount = -Mathf.Min(GlobalPlayerData.S.Crystals, amount);

					GlobalPlayerData.S.Crystals += itemAmount;

					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/CRYSTALS") + " x " + itemAmount, 1,
							UIColors.Instance.ExpiredItemMessageColor, "Items", "crystal");
					}

					bSpecialItemRefund = true;

					break;
				}
				case SpecialItem.Types.GOLD_TOKENS:
				{
					int itemAmount = -Mathf.Min(GlobalPlayerData.S.GoldTokens, amount);

					GlobalPlayerData.S.GoldTokens += itemAmount;

					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/GOLD_TOKENS") + " x " + itemAmount, 1,
							UIColors.Instance.ExpiredItemMessageColor, "Items", "golden_token");
					}

					bSpecialItemRefund = true;

					break;
				}
				case SpecialItem.Types.SKILL_POINTS:
				{
					int itemAmount = -Mathf.Min(GlobalPlayerData.S.SkillPoints, amount);

					PlayerData.AddSkillPoints(itemAmount, false, true);

					if (HUD.Instance != null) {
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + itemAmount, 1,
							UIColors.Instance.ExpiredItemMessageColor, "Items", "skill_points");
					}

					bSpecialItemRefund = true;

					break;
				}
			}
			
			if (bSpecialItemRefund)
			{
				return true;
			}
		}
		else
		{
			int itemsCount = 0;
			
			for (int i = 0; i < amount; i++)
			{
				List<Item> items = GameClient.player.Inventory.GetItemsByID(itemID);
				
				if (items != null && items.Count > 0)
				{
					// Defaults to the first stack; the scan below replaces it only for armor,
					// weapons and expiring items.
					Item itemToRefund = items[0];
					
					//first will try to remove armors,weapons and expiring items up to amount
					ArmorItem itemArmor = null;
					WeaponItem itemWeapon = null;
					Item itemExpire = null;
					
					for (int j = 0; j < items.Count; j++)
					{
						Item checkItem = items[j];
						// The branch depends on the descriptor type, so every stack with this ID
						// is cast to that same type. Armor and weapons pick the lowest durability;
						// expiring items pick the earliest ExpirationTime.
						if (descriptor.Type == Item.Types.ARMOR)
						{
							ArmorItem arm = (ArmorItem)checkItem;
							if (itemArmor == null || arm.Durability < itemArmor.Durability)
							{
								itemArmor = arm;
								itemToRefund = checkItem;
							}
						}
						else if (descriptor.Type == Item.Types.WEAPON)
						{
							WeaponItem wp = (WeaponItem)checkItem;
							if (itemWeapon == null || wp.Durability < itemWeapon.Durability)
							{
								itemWeapon = wp;
								itemToRefund = checkItem;
							}
						}
						else if (descriptor.Expires)
						{
							if (itemExpire == null || checkItem.ExpirationTime < itemExpire.ExpirationTime)
							{
								itemExpire = checkItem;
								itemToRefund = checkItem;
							}
						}
					}
					
					//removing item from player
					GameClient.player.ThrowItemAway(itemToRefund, 1, true);

					itemsCount++;
					
					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(itemToRefund.Title, 2, 
						                              UIColors.Instance.ExpiredItemMessageColor, "Items", descriptor.IconName, string.Empty, "strikeout");
					}
				}
			}

			if (itemsCount == amount)
			{
				Debug.Log("Successfully refunded " + descriptor.Title);
			}

			return itemsCount == amount;
		}

		return false;
	}

	/// <summary>
	/// Shows one popup per item ID collected while purchases were aggregated, then clears the map
	/// so the counts do not carry into the next batch.
	/// </summary>
	public void ShowAgregatedIAPPopupMessages()
	{
		foreach (KeyValuePair<int, int> keyValuePair in agregatedIAPItemsMap)
        {
            UI.ShowPickedItemPopupMessage(keyValuePair.Key, keyValuePair.Value);
        }

        agregatedIAPItemsMap.Clear();
    }

    /// <summary>
    /// Buys a shop item or crafts a recipe. Direct purchases cost the unit price times quantity;
    /// recipes cost only ingredients and set quantity to recipe.Amount. After the money and
    /// ingredient checks, each iteration takes ingredients and then applies a special item, queues
    /// a timed craft and stops, or adds the item at once. bError is set on any refusal. Returns the
    /// added or special item, or null for queued crafts and failures.
    /// </summary>
    public Item BuyItem(ShopData shop, Item item, RecipeData recipe, int quantity, ref bool bError, bool bConstruction = false)
	{
		bError = false;

		if (recipe != null)
		{
			quantity = recipe.Amount;
		}

		Item newItem = null;

		Item.CurrencyTypes itemCurrencyType = Item.CurrencyTypes.Ingame;

		// Recipes are never priced here, and the out currency stays Ingame for them.
		long itemPrice = recipe != null ? 0 : GetOperationPrice(ServiceOperations.BUY_ITEM, item, out itemCurrencyType);

        if (recipe == null && !PlayerData.CanAffordPrice(itemCurrencyType, itemPrice * quantity))
        {
            Debug.LogError("Secondary check has failed - not enough money for item purchase!");

			bError = true;

			return null;
        }

		bool bCollectibleIsExtension = false;
		// Constructions skip this ingredient check and, in the loop below, ingredient removal.
		// bCollectibleIsExtension comes back true when an installed extension satisfies a shop
		// item's requirement, which also skips removal.
		bool bCanBuyItem = bConstruction || DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bCollectibleIsExtension);

		if (!bCanBuyItem)
		{
			Debug.LogError("Secondary check has failed - player doesn't have enough collectible for item purchase!");

			bError = true;

			return null;
		}

		bool bSpecialItem = false;
		// Only timed recipes get this storage. It receives clones of every removed ingredient, so
		// CancelItemCraft can return them and the recharge logic can read the consumed item.
		ItemsStorage removedItemsStorage = (recipe != null && recipe.BaseCraftTime > 0) ? new ItemsStorage() : null;

		// Untimed items take ingredients and add one item per iteration, so an untimed recipe with
		// Amount 2 consumes its ingredient map twice. A timed recipe breaks out after its first
		// iteration and queues the whole quantity in one entry.
		for (int i = 0; i < quantity; i++)
		{
			// Secondary check for craftable items
			if (!ShopWindow.NoCraftLimits && !bConstruction && (recipe != null || item.ShopInfo != null))
			{
				if (!bCollectibleIsExtension)
				{
					Dictionary<int, int> requiredItemsMap = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
					
					BetterList<Item> tempItemsList = new BetterList<Item>(); // Can't use class member variable because TakePlayerItems() is also called from other code parts
					
					foreach (var ingredient in requiredItemsMap)
					{
						List<Item> ingredientInventoryItems = Inventory.GetItemsByID(ingredient.Key);

						if (ingredientInventoryItems != null)
						{
							// Not clone() because TakePlayerItems() modifies source item collection!
							// NEVER MODIFY CONDITION to ingredientInventoryItems.Count > 0 - it WILL break crafting!!!
							ingredientInventoryItems = new List<Item>(ingredientInventoryItems);
						}

						// An empty or missing list here means the earlier check passed although
						// the items are not actually present.
						if (ingredientInventoryItems == null || ingredientInventoryItems.Count == 0)
						{
							Debug.LogError("Failed to purchase item " + item + " - global logic failure!");

							bError = true;

							return null;
						}

						// Research system requires items, but item should't be removed, because research
						// might fail even if player has the required amount of ingredient items
						if (recipe == null || recipe.InteractionType != RecipeData.InteractionTypes.RESEARCH)
						{
							// TakePlayerItems lowers requiredAmount by what it removed, so a
							// remainder means the inventory held less than the check counted.
							int requiredAmount = ingredient.Value;

							TakePlayerItems(ingredient.Key, recipe != null ? recipe.InteractionType : RecipeData.InteractionTypes.DEFAULT,
								ref tempItemsList, ref requiredAmount, removedItemsStorage);

							if (requiredAmount > 0)
							{
								Debug.LogError("Failed to purchase item " + item + " - global logic failure - collectible items desynchronization!");

								bError = true;
							
								return null;
							}
						}
					}
				}
			}

			if (item.Type == Item.Types.SPECIAL)
			{
				bSpecialItem = true;

				AddSpecialItem(item);

				newItem = item;
			}
			else
			{
				// If recipe has crafting time, item will be stored in construction / campfire queue
				if (recipe != null && recipe.BaseCraftTime > 0)
				{
					// Lists are created on demand per recipe ID, and UpdateCraftedItemsProgress
					// removes them again once they are empty.
					BetterList<CraftedItemData> craftedItems = null;
					
					if (!CraftedItemsMap.TryGetValue(recipe.ID, out craftedItems))
					{
						craftedItems = new BetterList<CraftedItemData>();
						
						CraftedItemsMap.Add(recipe.ID, craftedItems);
					}
					
					float craftSpeedMultiplier = 1;
					int activation = 0;

					// ACTIVATION results start with one activation. RECHARGE results get one more
					// activation than the consumed item had and craft more slowly; example:
					// recharging a battery with 2 activations yields 3 activations and a
					// multiplier of 2. Other removed item types leave activation 0 and multiplier
					// 1. TakePlayerItems does not remove an item with zero activations for
					// RECHARGE, so the consumed count here is nonzero.
					if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
					{
						activation = 1;
					}
					else if (recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE) // Recharge logic
					{
						if (removedItemsStorage != null && removedItemsStorage.ItemsCount > 0)
						{
							Item removedItem = removedItemsStorage[0];

							if (removedItem.Type == Item.Types.ARTIFACT || removedItem.Type == Item.Types.BATTERY ||
									removedItem.Type == Item.Types.RESURRECTION)
							{
								activation = removedItem.ActivationsCount + 1;

								craftSpeedMultiplier = (float)removedItem.ActivationsCount;
							}
						}
					}

					// The start time is Time.time, the clock that UpdateCraftedItemsProgress and
					// GetCraftTime compare against.
					CraftedItemData data = new CraftedItemData(recipe.ID, recipe.ResultingItemID, quantity, activation, Time.time, craftSpeedMultiplier, removedItemsStorage);

                    craftedItems.Add(data);

                    float distance;

                    // Stores the nearest station's position so UpdateCraftedItemsProgress can
                    // later deliver the finished craft to the station closest to that point. When
                    // no station is found, only an error is logged.
                    switch (recipe.Type)
                    {
						case RecipeData.Types.CAMPFIRE:
						{
							ICampfireConstruction fire = PlayerData.GetClosestCampfire(FPSPlayer.Instance.CachedTransform.position, false, out distance);

							if (fire != null)
							{
								data.NearestLinkedEntityPosition = fire.CachedTransform.position;
							}
							else
							{
								Debug.LogError("Fatal campfire crafting logic failure!");
							}

							break;
						}

						case RecipeData.Types.FIREPLACE:
						{
							ICampfireConstruction fire = PlayerData.GetClosestFireplace(FPSPlayer.Instance.CachedTransform.position, false, out distance);

							if (fire != null)
							{
								data.NearestLinkedEntityPosition = fire.CachedTransform.position;
							}
							else
							{
								Debug.LogError("Fatal fireplace crafting logic failure!");
							}

							break;
						}

                        case RecipeData.Types.FUMATORY:
                        {
                            Fumatory fumatory = Fumatory.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);

                            if (fumatory != null)
                            {
                                data.NearestLinkedEntityPosition = fumatory.CachedTransform.position;
                            }
                            else
                            {
                                Debug.LogError("Fatal fumatory crafting logic failure!");
                            }

                            break;
                        }

						case RecipeData.Types.LAB_BENCH:
						{
							LabBench labBench = LabBench.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);

							if (labBench != null)
							{
								data.NearestLinkedEntityPosition = labBench.CachedTransform.position;
							}
							else
							{
								Debug.LogError("Fatal lab bench crafting logic failure!");
							}

							break;
						}

						case RecipeData.Types.POT_STILL:
						{
							PotStill potStill = PotStill.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);

							if (potStill != null)
							{
								data.NearestLinkedEntityPosition = potStill.CachedTransform.position;
							}
							else
							{
								Debug.LogError("Fatal pot still crafting logic failure!");
							}

							break;
						}

						case RecipeData.Types.STOVE:
						{
							Stove stove = Stove.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);

							if (stove != null)
							{
								data.NearestLinkedEntityPosition = stove.CachedTransform.position;
							}
							else
                            {
								Debug.LogError("Fatal stove crafting logic failure!");
                            }

							break;
						}
                    }

					// A blocking craft raises MovementBlocksCount until CompleteItemCraft or
					// CancelItemCraft lowers it, and gets ingredient compensation on completion. A
					// non-blocking craft is compensated right away.
					if (recipe.IsBlockingCraft)
					{
						PlayerData.MovementBlocksCount++;
					}
                    else
                    {
                        CompensateCraft(recipe);
                    }

					// Counts toward the two-artifact limit checked in CanPlayerAccessRecipe;
					// CompleteItemCraft lowers it again.
					if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
					{
						Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

                        if (resultingItem == null)
                        {
                            resultingItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
                        }

                        if (resultingItem != null)
                        {
                            if (resultingItem.Type == Item.Types.ARTIFACT)
                            {
                                PlayerData.ActivatedArtifactsCount++;
                            }
                        }
					}

					break;
				}
				else // If recipe doesn't have crafting time item will be instantly added to the player inventory
				{
					// Untimed results go straight into the inventory with a fresh item server ID,
					// and VIP cards are activated immediately.
					Inventory.AddItem(item, out newItem, false, Account.GetNewItemServerID);

                    if (item.Type == Item.Types.VIP)
                    {
                        VIPItem vipItem = (VIPItem)newItem;

                        vipItem.Activate();
                    }
				}
			}
		}

		// Payment for normal items is handled here. It never gets here if some error occurred during resources gathering for player and crafting
		if (recipe == null)
		{
			// quantity here is still the original argument, because recipe purchases never reach
			// this branch.
			PlayerData.AddMoney(itemCurrencyType, -itemPrice * quantity);
		}

		// Special items can't be equipped and don't appear in player inventory
		if (!bSpecialItem && recipe == null)
		{
			// Equipping and task updates use the purchased descriptor. AutoEquipItem looks the
			// stack up by ID, so the inventory copy is what gets equipped.
			AutoEquipItem(item);
			tasksManager.OnItemPickup(item, item.Amount, false);
		}

		return newItem;
	}

    /// <summary>
    /// Grants replacement items for every ingredient of a recipe and collects their popups into one
    /// aggregated batch.
    /// </summary>
    public void CompensateCraft(RecipeData recipe)
    {
        UI.StartItemsAggregation();

        foreach (var ingredient in recipe.RequiredIngredientsMap)
        {
            CompensateUsedItem(ingredient.Key, ingredient.Value, true);
        }

        UI.FinishItemsAggregationAndShowPopupMessages();
    }

    /// <summary>
    /// Gives usedAmount times the replacement's stack amount as single-unit clones, when the
    /// ingredient has an entry in CraftIngredientsReplacementMap and the replacement is a shop
    /// item. Example: 2 used with a replacement Amount of 3 adds 6 units. Otherwise nothing
    /// happens.
    /// </summary>
    public void CompensateUsedItem(int itemID, int usedAmount, bool bAllowAgregation)
    {
        PlayerItemData replacementData = null;

        if (GameSettings.S.CraftIngredientsReplacementMap.TryGetValue(itemID, out replacementData))
        {
            Item replacement = ShopsManager.S.GetAnyShopItem(replacementData.ItemID);

            if (replacement != null)
            {
                int compensationAmount = usedAmount * replacement.Amount;

                for (int i = 0; i < compensationAmount; i++)
                {
                    Item compensatingItem = replacement.Clone();

                    compensatingItem.Amount = 1;

                    Inventory.AddItem(compensatingItem, true);
                }

                if (bAllowAgregation)
                {
                    UI.RegisterAggregatedItem(replacementData.ItemID, compensationAmount);
                }
                else
                {
                    UI.ShowPickedItemPopupMessage(replacementData.ItemID, compensationAmount);
                }
            }
        }
    }

    /// <summary>
    /// Turns a finished craft into items. Virtual books only grant their skill points. Other
    /// results are added to the given storage or to the inventory, after adjustment for activation,
    /// recharge and craft mastery. Constructions stop after compensation; other recipes then update
    /// statistics, analytics, movement blocking, popups, the completion event and viewed flags. A
    /// non-null alternativeStorage marks a call made during loading, which skips equipping, popups
    /// and the CompleteSomething call.
    /// </summary>
    public void CompleteItemCraft(CraftedItemData craftData, ItemsStorage alternativeStorage = null)
    {
        ItemsStorage storage = alternativeStorage != null ? alternativeStorage : Inventory;

        Item newItem = null;
        Item itemDescriptor = ShopsManager.S.GetAnyShopItem(craftData.ItemID);
		
		if (itemDescriptor == null)
		{
			itemDescriptor = ArtifactsDescriptions.S.GetItemByID(craftData.ItemID);
		}

		bool bVirtual = false;

		// Books are checked on the shop descriptor. A virtual book adds its skill points here and
		// is never placed in a storage.
		if (itemDescriptor.Type == Item.Types.BOOK)
		{
			BookItem book = (BookItem)itemDescriptor;

			bVirtual = book.IsVirtual;

			if (bVirtual && book.SkillPoints > 0)
			{
				PlayerData.AddSkillPoints(book.SkillPoints);

				if (HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + book.SkillPoints, 1,
						UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
				}
			}
		}

		// Campfire and research logic
		RecipeData recipe = RecipesManager.S[craftData.RecipeID];

		if (!bVirtual)
		{
			if (recipe != null)
			{
				// Activation and recharge crafts produce a clone that no longer requires
				// activation and carries the activation count stored when the craft was queued.
				if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION || recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE)
				{
					if (itemDescriptor.Type == Item.Types.ARTIFACT && recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
					{
						PlayerData.ActivatedArtifactsCount--;
					}

					itemDescriptor = itemDescriptor.Clone();

					itemDescriptor.RequiresActivation = false;
					itemDescriptor.ActivationsCount = craftData.Activation;
				}
			}
			
			// A craft mastery factor above 1 lengthens expiration by half of the extra factor and
			// divides weapon or armor wear by the full factor. Example: a factor of 1.4 multiplies
			// expiration delay and duration by 1.2 and divides wear by 1.4.
			if (GameClient.player.PlayerData.Boosts.CraftMasteryFactor > 1)
            {
				itemDescriptor = itemDescriptor.Clone();
            	
				if (itemDescriptor.Expires)
				{
					float expirationBoostRatio = 1 + ((GameClient.player.PlayerData.Boosts.CraftMasteryFactor - 1) * 0.5f);
			
					itemDescriptor.ExpirationDelay *= expirationBoostRatio;
					itemDescriptor.ExpirationDuration *= expirationBoostRatio;
				}
			
				if (itemDescriptor.Type == Item.Types.WEAPON)
				{
					WeaponItem weaponBoostItem = (WeaponItem)itemDescriptor;
				
					weaponBoostItem.DurabilityPerAttack /= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
				}
				else if (itemDescriptor.Type == Item.Types.ARMOR)
				{
				    ArmorItem armorBoostItem = (ArmorItem)itemDescriptor;
				
					armorBoostItem.DurabilityPerTakenDamage /= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
				}
            }

			// Each unit is added separately with a new server ID. newItem ends up holding the last
			// added item, which the VIP activation and auto-equip below use.
			for (int i = 0; i < craftData.Quantity; i++)
			{
				storage.AddItem(itemDescriptor, out newItem, false, Account.GetNewItemServerID);
			}
		}

		// Vip cards will be used immediately upon crafting
        if (itemDescriptor.Type == Item.Types.VIP)
        {
            VIPItem vipItem = (VIPItem)newItem;

            vipItem.Activate();
        }
		
		// During player loading items are generated by loading player inventory data
		if (!bVirtual && alternativeStorage == null)
		{
			AutoEquipItem(newItem);
			tasksManager.OnItemPickup(newItem, craftData.Quantity, false);
		}

		// Blocking crafts receive their ingredient compensation at completion, matching the
		// non-blocking case in BuyItem.
		if (recipe.IsBlockingCraft)
		{
            CompensateCraft(recipe);
		}

		// Constructions has special logic, don't show popup message and skip to block movement and kills notification logic part
		// since he have no control over it.
		if (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION)
		{
		    return;
		}

		if (!bVirtual)
		{
			// Statistics count one craft per completed entry, not one per unit.
			PlayerStatistics.CraftedItemsPerDay++;
			PlayerStatistics.CurrentPlaythroughCraftedItems++;
			PlayerStatistics.TotalCraftedItems++;
		}

		// Only story-type modes send a craft analytics event, with the mode in its name.
		if (GlobalPlayerData.S.IsStoryMode())
		{
			string eventName = String.Empty;

			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY:
				{
					eventName = "Story item craft";

					break;
				}

				case GameModes.STORY2:
				{
					eventName = "Story2 item craft";

					break;
				}

			    case GameModes.TUTORIAL:
				{
					eventName = "Tutorial item craft";

					break;
				}
			}

			string recipeIdentifier = RecipeIdentifiers.S.GetValue(craftData.RecipeID);

			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "ID", recipeIdentifier);
		}

		// Releases the movement block taken when the blocking craft was queued.
		if (recipe != null && recipe.IsBlockingCraft)
		{
			PlayerData.MovementBlocksCount--;
		}

		if (alternativeStorage == null)
		{
			if (bVirtual)
			{
				UI.ShowItemInformationWindow(itemDescriptor);
			}
			else if (itemDescriptor.Title.Length > 0)
			{
				HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, itemDescriptor.Title, 1,
					UIColors.Instance.ItemPickupMessageColor, "Items", itemDescriptor.IconName);
			}
		}

		if (OnItemCraftCompleted != null)
		{
			OnItemCraftCompleted(itemDescriptor);
		}

		if (alternativeStorage == null) // Only occurred during normal player gameplay
		{
			PlayerData.CompleteSomething(CompletionType.Craft, DeathReason.SUICIDE);
		}

		if (recipe != null)
		{
			PlayerData.MarkRecipeAsViewed(recipe.ID);

			foreach (var ingredient in recipe.RequiredIngredientsMap)
			{
				PlayerData.MarkItemAsViewed(ingredient.Key);
			}
		}
	}
	
	/// <summary>
	/// Aborts every queued craft of a recipe. Each consumed ingredient unit comes back with
	/// IngredientsRecoveryProbability percent chance, where 100 or more means always; lost units
	/// are counted per ID and reported. Example: a value of 40 returns a unit when Random.value is
	/// at most 0.4. The whole queue is then removed, and a blocking recipe releases one movement
	/// block.
	/// </summary>
	public void CancelItemCraft(int recipeID)
	{
		BetterList<CraftedItemData> craftedItems = null;

		if (CraftedItemsMap.TryGetValue(recipeID, out craftedItems))
		{
			tempRemovedItemsMap.Clear();

		    RecipeData recipe = RecipesManager.S[recipeID];

		    float recoveryProbability = recipe.IngredientsRecoveryProbability >= 100 ? 1 : (recipe.IngredientsRecoveryProbability / 100f);

            for (int i = 0; i < craftedItems.size; i++)
			{
				CraftedItemData data = craftedItems.buffer[i];

				// Only timed crafts carry a removed-items storage. Research crafts carry an empty
				// one, because BuyItem does not take their ingredients.
				if (data.RemovedItemsStorage != null)
				{
					for (int j = 0; j < data.RemovedItemsStorage.ItemsCount; j++)
					{
						Item item = data.RemovedItemsStorage[j];

						// Units are returned one at a time, so each unit gets its own roll.
						for (int k = 0; k < item.Amount; k++)
						{
                            if (recoveryProbability == 1 || UnityEngine.Random.value <= recoveryProbability)
                            {
							    Item returnedItem = item.Clone();

							    returnedItem.Amount = 1;

							    Inventory.AddItem(returnedItem);
                            }
                            else
                            {
                                if (tempRemovedItemsMap.ContainsKey(item.ID))
                                {
                                    tempRemovedItemsMap[item.ID]++;
                                }
                                else
                                {
                                    tempRemovedItemsMap.Add(item.ID, 1);
                                }
                            }
						}
					}
				}
			}

            if (tempRemovedItemsMap.Count > 0)
            {
                foreach (KeyValuePair<int, int> keyValuePair in tempRemovedItemsMap)
                {
                    Item item = ShopsManager.S.GetAnyShopItem(keyValuePair.Key);

                    if (item == null)
                    {
                        item = ArtifactsDescriptions.S.GetItemByID(keyValuePair.Key);
                    }

                    if (item != null)
                    {
                        HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("UI/LostItem"), (item.Title + " x " + keyValuePair.Value)), 2,
                            UIColors.Instance.ExpiredItemMessageColor);
                    }
                }

                tempRemovedItemsMap.Clear();
            }

			CraftedItemsMap.Remove(recipeID);

			if (recipe.IsBlockingCraft)
			{
				PlayerData.MovementBlocksCount--;
			}
		}
	}

	/**
	 * Almost all available items, required by quest / building / item craft, will be taken from the inventory 
	 */
	public void TakePlayerItems(int itemID, RecipeData.InteractionTypes interactionType, ref BetterList<Item> tempItemsList, ref int requiredAmount, ItemsStorage removedItemsStorage = null)
	{
		// Removes up to requiredAmount units of an item ID from the inventory, preferring stacks
		// that expire soonest and unslotted stacks, and lowers requiredAmount by what it took. The
		// caller supplies the scratch list, which is cleared and refilled here. Example: needing 5
		// with stacks of 3 (expiring sooner) and 4 takes 3 and then 2, leaving 2. Removed units
		// are cloned into removedItemsStorage when one is given. ACTIVATION and RECHARGE set
		// requiredAmount to 0 at the end, so callers never see a shortfall for them.
		List<Item> itemsMap = Inventory.GetItemsByID(itemID);

		if (itemsMap == null || itemsMap.Count == 0)
		{
			return;
		}

        tempItemsList.Clear();

        for (int i = 0; i < itemsMap.Count; i++)
        {
            tempItemsList.Add(itemsMap[i]);
        }

        tempItemsList.Sort(CraftIngredientsComparator);

		int itemUnEquippedSlotID = -1;

		for (int i = 0; i < tempItemsList.size; i++)
		{
			Item item = tempItemsList.buffer[i];

            // ACTIVATION takes only items that require activation and have no activations yet;
            // RECHARGE takes only items that require activation and already have some.
            if ((interactionType == RecipeData.InteractionTypes.ACTIVATION && (!item.RequiresActivation || item.ActivationsCount != 0)) ||
                (interactionType == RecipeData.InteractionTypes.RECHARGE && (!item.RequiresActivation || item.ActivationsCount == 0))) // Recharge logic
			{
				continue;
			}

			int itemRemoveAmount = Mathf.Min(item.Amount, requiredAmount);

			if (removedItemsStorage != null)
			{
				Item itemToAdd = item.Clone();

				itemToAdd.Amount = itemRemoveAmount;

				removedItemsStorage.AddItem(itemToAdd, true);
			}

            // Checked before the amount is reduced. A belt item whose whole slotted stack is
            // consumed leaves its slot, and the slot ID is kept for the refill below.
            if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM && item.Amount - itemRemoveAmount == 0 && item.SlotID > 0)
            {
                itemUnEquippedSlotID = item.SlotID;

                InventorySlots.RemoveItem(item);
            }

			item.Amount -= itemRemoveAmount;

			requiredAmount = requiredAmount - itemRemoveAmount;
			
			if (requiredAmount <= 0)
			{
				break;
			}
		}

		if (interactionType == RecipeData.InteractionTypes.ACTIVATION || interactionType == RecipeData.InteractionTypes.RECHARGE) // Recharge logic
		{
			requiredAmount = 0;
		}

        // To make craftable stacking items, that are stored in the belt slots, stack together in the inventory items list
        if (itemUnEquippedSlotID >= 0)
        {
            // The first remaining stack of the same ID, if there is one, takes the freed belt
            // slot.
            List<Item> items = Inventory.GetItemsByID(itemID);

            if (items != null && items.Count > 0)
            {
                Item existingItem = items[0];

                InventorySlots.InsertItem(existingItem, itemUnEquippedSlotID);
            }
        }
	}

	/// <summary>
	/// Sort order for removing ingredients. When both items expire, the sooner expiration comes
	/// first; otherwise, or on equal times, unslotted stacks (SlotID 0) come before slotted ones.
	/// All other pairs compare equal.
	/// </summary>
	private static int CraftIngredientsComparator(Item item, Item anotherItem)
	{
        bool bBothItemsExpire = item.Expires && anotherItem.Expires;

		if (bBothItemsExpire && item.ExpirationTime < anotherItem.ExpirationTime)
		{
			return -1;	
		}
        
		if (bBothItemsExpire && item.ExpirationTime > anotherItem.ExpirationTime)
		{
			return 1;
		}

        // For stacking items stored in the belt slots
        if (item.SlotID == 0 && anotherItem.SlotID > 0)
        {
            return -1;
        }

        if (item.SlotID > 0 && anotherItem.SlotID == 0)
        {
            return 1;
        }

		return 0;
	}
	
	/// <summary>
	/// Same shape as CraftIngredientsComparator with the expiration order reversed, so the
	/// latest-expiring stacks move to a warehouse first and the soonest-expiring ones stay in the
	/// inventory.
	/// </summary>
	public static int ItemsMovedToWarehouseComparator(Item item, Item anotherItem)
	{
        bool bBothItemsExpire = item.Expires && anotherItem.Expires;

		if (bBothItemsExpire && item.ExpirationTime < anotherItem.ExpirationTime)
		{
			return 1;	
		}
        
		if (bBothItemsExpire && item.ExpirationTime > anotherItem.ExpirationTime)
		{
			return -1;
		}

        // For stacking items stored in the belt slots
        if (item.SlotID == 0 && anotherItem.SlotID > 0)
        {
            return -1;
        }

        if (item.SlotID > 0 && anotherItem.SlotID == 0)
        {
            return 1;
        }

		return 0;
	}
	
	/// <summary>
	/// Withdrawal order: soonest expiration first when both items expire. There is no slot rule, so
	/// all other pairs compare equal.
	/// </summary>
	public static int ItemsWithdrawnFromWarehouseComparator(Item item, Item anotherItem)
	{
        bool bBothItemsExpire = item.Expires && anotherItem.Expires;

		if (bBothItemsExpire && item.ExpirationTime < anotherItem.ExpirationTime)
		{
			return -1;	
		}
        
		if (bBothItemsExpire && item.ExpirationTime > anotherItem.ExpirationTime)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Holds recipe IDs whose queue emptied during an update. They are removed after the
	/// enumeration, because removing a key from a Dictionary while enumerating it throws
	/// InvalidOperationException.
	/// </summary>
	private BetterList<int> tempIDsList = new BetterList<int>();

	/// <summary>
	/// Polls timed crafts and constructions against Time.time. A finished craft leaves its queue
	/// and is handed to the station nearest its recorded position, or completed directly for recipe
	/// types without a station. Then each running, unpaused placeholder whose time is up becomes a
	/// construction. On success it releases a movement block, the placeholder object is destroyed,
	/// and the recipe and its ingredients are marked viewed.
	/// </summary>
	public void UpdateCraftedItemsProgress()
	{
		tempIDsList.Clear();

		float distance = 0;

		foreach (KeyValuePair<int, BetterList<CraftedItemData>> keyValuePair in CraftedItemsMap)
		{
			RecipeData recipe = RecipesManager.S[keyValuePair.Key];

			for (int i = 0; i < keyValuePair.Value.size; i++)
			{
				CraftedItemData data = keyValuePair.Value.buffer[i];

				// Example: an entry started at 100 with an actual craft time of 30 completes on
				// the first update at or after 130.
				float complete = data.CraftStartTime + recipe.GetActualCraftTime(data.CraftSpeeMultiplier);

				if (Time.time >= complete)
				{
					// Removing from the list rather than from the dictionary keeps the enumeration
					// valid. The index steps back so the entry that moved into this position is
					// still checked.
					keyValuePair.Value.RemoveAt(i);

					i--;

					switch (recipe.Type)
					{
						case RecipeData.Types.CAMPFIRE:
						{
							float distanceToCampfire;

							ICampfireConstruction fire = PlayerData.GetClosestCampfire(data.NearestLinkedEntityPosition, false, out distanceToCampfire);

							if (fire != null)
							{
								fire.AddCraftData(data);
							}
							else
							{
								Debug.LogError("Fatal campfire crafting logic failure!");
							}

							break;
						}

						case RecipeData.Types.FIREPLACE:
						{
							float distanceToFireplace;

							ICampfireConstruction fire = PlayerData.GetClosestFireplace(data.NearestLinkedEntityPosition, false, out distanceToFireplace);

							if (fire != null)
							{
								fire.AddCraftData(data);
							}
							else
							{
								Debug.LogError("Fatal fireplace crafting logic failure!");
							}

							break;
						}

                        case RecipeData.Types.FUMATORY:
                        {
                            Fumatory fumatory = Fumatory.GetNearest(data.NearestLinkedEntityPosition, false, out distance);

                            if (fumatory != null)
                            {
                                fumatory.AddCraftData(data);
                            }
                            else
                            {
                                Debug.LogError("Fatal fumatory crafting logic failure!");
                            }

                            break;
                        }

						case RecipeData.Types.LAB_BENCH:
						{
							LabBench labBench = LabBench.GetNearest(data.NearestLinkedEntityPosition, false, out distance);

							if (labBench != null)
							{
								labBench.AddCraftData(data);
							}
							else
							{
								Debug.LogError("Fatal lab bench crafting logic failure!");
							}

							break;
						}

						case RecipeData.Types.POT_STILL:
						{
							PotStill potStill = PotStill.GetNearest(data.NearestLinkedEntityPosition, false, out distance);

							if (potStill != null)
							{
								potStill.AddCraftData(data);
							}
							else
							{
								Debug.LogError("Fatal pot still crafting logic failure!");
							}

							break;
						}

						case RecipeData.Types.STOVE:
						{
							Stove stove = Stove.GetNearest(data.NearestLinkedEntityPosition, false, out distance);

							if (stove != null)
							{
								stove.AddCraftData(data);
							}
							else
							{
								Debug.LogError("Fatal fumatory crafting logic failure!");
							}

							break;
						}

						default:
						{
							CompleteItemCraft(data);

							break;
						}
					}
					
					// Once the list is empty the inner loop ends, so each emptied recipe ID is
					// added only once.
					if (keyValuePair.Value.size == 0)
					{
						tempIDsList.Add(keyValuePair.Key);
					}
				}
			}
		}

		for (int i = 0; i < tempIDsList.size; i++)
		{
			int id = tempIDsList.buffer[i];

			CraftedItemsMap.Remove(id);
		}

		for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
		{
			ConstructionPlaceholderTrigger trigger = ConstructionPlaceholderTrigger.AllPlaceholders[i];
			ConstructionPlaceholder placeholder = trigger.Placeholder;

			if (!placeholder.IsConstructionInProgress() || placeholder.IsCraftPaused)
			{
				continue;
			}

			RecipeData recipe = RecipesManager.S[placeholder.RecipeID];

			// Placeholders always use craft time multiplier 1.
			float complete = placeholder.CraftStartTime + recipe.GetActualCraftTime(1);

			if (Time.time >= complete)
			{
                Item newItem = ShopsManager.S.GetAnyShopItem(placeholder.ItemID);

                // The construction item is looked up in shops only.
                if (BuildConstruction(trigger, newItem, recipe.ID))
				{
					PlayerData.MovementBlocksCount--;

					GameObject.Destroy(trigger.CachedGameObject);

					PlayerData.MarkRecipeAsViewed(recipe.ID);

					foreach (var ingredient in recipe.RequiredIngredientsMap)
					{
						PlayerData.MarkItemAsViewed(ingredient.Key);
					}
				}
			}
		}
	}

	/// <summary>
	/// Charges the repair price, in the item's currency, only when it is affordable, and then
	/// repairs the item.
	/// </summary>
	public bool RepairItem(Item item)
	{
		Item.CurrencyTypes repairCurrencyType;
		long repairPrice = GetOperationPrice(ServiceOperations.REPAIR_ITEM, item, out repairCurrencyType);
		
		if (!PlayerData.CanAffordPrice(repairCurrencyType, repairPrice))
		{
			Debug.LogError("Secondary check has failed - not enough money for item repair!");
			
			return false;
		}
		
		item.Repair();
		
		PlayerData.AddMoney(repairCurrencyType, -repairPrice);
		
		return true;
	}

	/// <summary>
	/// Sells up to the stack's amount at SalePrice each, always paid in the in-game currency.
	/// Example: selling 8 from a stack of 5 sells 5. A slotted stack leaves its slot only when all
	/// of it is sold. Always returns true.
	/// </summary>
	public bool SellItem(Item item, int quantity = 1)
	{
		if (quantity > item.Amount)
		{
			quantity = item.Amount;
		}

		Item.CurrencyTypes sellCurrencyType;
		long sellPrice = GetOperationPrice(ServiceOperations.SELL_ITEM, item, out sellCurrencyType);

		if (item.SlotID > 0 && quantity == item.Amount)
		{
			GameClient.player.InventorySlots.RemoveItem(item);
		}

		item.Amount -= quantity;

		PlayerData.AddMoney(sellCurrencyType, sellPrice * quantity);

		return true;
	}
	
	/// <summary>
	/// Discards up to the stack's amount. A slotted stack leaves its slot only when discarded
	/// whole, and a discarded backpack is replaced in the same slot by the first inventory stack of
	/// the default backpack ID. Outside refunds, the item's skill point cost is returned and the
	/// thrown-away counter grows; tasks see the units leave in every case.
	/// </summary>
	public bool ThrowItemAway(Item item, int quantity = 1, bool bRefund = false)
	{
		if (quantity > item.Amount)
		{
			quantity = item.Amount;
		}
		
		if (item.SlotID > 0 && quantity == item.Amount)
		{
			// Save old slot id
			int oldSlotID = item.SlotID;

			GameClient.player.InventorySlots.RemoveItem(item);

		    if (item.EquipmentType == Item.EquipmentTypes.BACKPACK)
		    {
                List<Item> defaultBackpacks = Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);

                if (defaultBackpacks != null && defaultBackpacks.Count > 0)
                {
                    Item defaultBackpack = defaultBackpacks[0];

                    if (defaultBackpack != null)
                    {
                        GameClient.player.InventorySlots.InsertItem(defaultBackpack, oldSlotID);
                    }
                }
		    }
		}

		if (!bRefund)
		{
			int skillPointsRefundAmount = item.CostInSkillPoints;

			if (skillPointsRefundAmount > 0)
			{
				PlayerData.AddSkillPoints(skillPointsRefundAmount);
			}
		}
		
		item.Amount -= quantity;

		if (!bRefund)
		{
			PlayerStatistics.TotalThrownAwayItems += quantity;
		}

		tasksManager.OnItemPickup(item, -quantity, false);

		return true;
	}
	
	/// <summary>
	/// Spawns the placeholder a player places before construction starts, PlayerSirenSpawnDistance
	/// ahead of the player. Construction blocks are lowered by half the player's collision height
	/// and turned to face the player on a 90 degree grid. Other placeholders search for free ground
	/// and get a temporary physics body. Returns false when the prefab cannot be loaded or the
	/// placeholder data cannot be attached.
	/// </summary>
	public bool BuildConstructionPlaceholder(Item item, RecipeData recipe, bool bPlacedManually)
	{
		// Placeholder prefabs are found by appending Placeholder to the item's prefab name under
		// Resources.
		GameObject prefab = Resources.Load<GameObject>(item.PrefabName + "Placeholder");
		
		if (prefab == null)
		{
			Debug.LogError("Can't spawn placeholder - prefab " + item.PrefabName + "Placeholder can't be loaded!");
			
			return false;
		}

		// Turrets and construction blocks never align to ground. Other items align unless they are
		// placed manually in manual placement mode without
		// AllowManualPlaceholderPlacementModeAlignToGround.
		bool bShouldAlignToGround = item.Type != Item.Types.TURRET && item.Type != Item.Types.CONSTRUCTION_BLOCK &&
				(!bPlacedManually || !ConstructionPlaceholderTrigger.UseManualPlaceholderPlacementMode || ConstructionPlaceholderTrigger.AllowManualPlaceholderPlacementModeAlignToGround);

		GameObject placeholderGo = (GameObject)UnityEngine.Object.Instantiate(prefab);

		Transform t = placeholderGo.transform;
		
		t.parent = G.S.GetObjectParent(placeholderGo);

		Vector3 initialPos = FPSPlayer.Instance.CachedTransform.position + FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerSirenSpawnDistance;
	    
        if (item.Type == Item.Types.CONSTRUCTION_BLOCK)
        {
			initialPos.y -= FPSPlayer.Instance.Collision.height * 0.5f;

            t.position = initialPos;
        }
        else
        {
			// adjustPlaceholderSpawnPosition moves the transform itself while searching, so t
			// already holds the chosen position afterwards.
			Vector3 finalPos = adjustPlaceholderSpawnPosition(t, t.collider, initialPos, bShouldAlignToGround);

			finalPos.y += 10;
        }

		bool bSuccess = BuildConstructionPlaceholder(item, recipe, placeholderGo, bPlacedManually);
		
		if (!bSuccess)
		{
			return false;
		}

        if (item.Type == Item.Types.CONSTRUCTION_BLOCK)
        {
            Vector3 rotation = t.rotation.eulerAngles;

            t.LookAt(FPSPlayer.Instance.CachedTransform.position);

            // Example: a yaw of 130 rounds to 90 and a yaw of 136 rounds to 180, since 130/90 is
            // about 1.44 and 136/90 about 1.51.
            float degY = t.rotation.eulerAngles.y;

            if (degY < 0)
            {
                degY += 360;
            }

            // Snap y to 90 degrees
            degY = 90 * Mathf.Round(degY / 90);
            t.rotation = Quaternion.Euler(rotation.x, degY, rotation.z);
        }

		// Placeholders go on layer 29; construction blocks are moved to layer 31 below.
		placeholderGo.layer = 29;
		
		ConstructionPlaceholderTrigger trigger = placeholderGo.GetComponent<ConstructionPlaceholderTrigger>();
		
		BoxCollider triggerCollider = placeholderGo.GetComponent<BoxCollider>();
		
		if (triggerCollider != null)
		{
			// Only construction block placeholders get a trigger collider; others keep a solid
			// collider for the rigidbody.
			triggerCollider.isTrigger = item.Type == Item.Types.CONSTRUCTION_BLOCK;
		}

        if (item.Type == Item.Types.CONSTRUCTION_BLOCK)
        {
            placeholderGo.layer = 31;
        }
        else
        {
            // The temporary rigidbody can move only vertically and cannot rotate, with heavy
            // angular drag, so the placeholder settles straight down. TempRigidbodyRemovalTime is
            // set one second ahead.
            trigger.TempRigidBody = trigger.CachedGameObject.AddComponent<Rigidbody>();
            trigger.TempRigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            trigger.TempRigidBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
            trigger.TempRigidBody.drag = 1;
            trigger.TempRigidBody.angularDrag = 100;
            trigger.TempRigidBody.freezeRotation = true;

            trigger.TempRigidbodyRemovalTime = Time.time + 1;
        }
        
        return true;
	}
	
	/// <summary>
	/// Attaches placeholder data to an object that has already been spawned. The data's server ID
	/// is ConstructionPlaceholdersInitialServerID plus the current placeholder count; it has no
	/// weight limit and records the recipe. The trigger also gets the placeholder prefab name.
	/// Returns false when there is no FPSPlayer instance.
	/// </summary>
	public bool BuildConstructionPlaceholder(Item item, RecipeData recipe, GameObject go, bool bPlacedManually)
	{
		if (FPSPlayer.Instance == null)
		{
			return false;
		}
		
		ConstructionPlaceholder placeholder = new ConstructionPlaceholder();

		placeholder.ServerID = ConstructionPlaceholdersInitialServerID + ConstructionPlaceholderTrigger.AllPlaceholders.Count;
		placeholder.WeightLimit = int.MaxValue;
		placeholder.RecipeID = recipe.ID;

		ConstructionPlaceholderTrigger trigger = go.GetComponent<ConstructionPlaceholderTrigger>();
		
		trigger.Placeholder = placeholder;
		trigger.PrefabName = item.PrefabName + "Placeholder";
		
		return true;
	}

	/// <summary>
	/// Spawns an upgrade placeholder at a given position and local rotation for a recipe's
	/// resulting shop item. It goes on layer 31 with a trigger collider and is flagged to build
	/// automatically with the recipe ID. Returns false without spawning when the recipe, the shop
	/// item or the prefab is missing.
	/// </summary>
	public bool BuildConstructionUpgradePlaceholder(int recipeID, Vector3 pos, Vector3 localRotation)
	{
		RecipeData recipe = RecipesManager.S[recipeID];

		if (recipe == null)
        {
			Debug.LogError("Can't spawn placeholder - invalid recipe identifier " + recipeID + "!");
			
			return false;
        }

        Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);

		if (item == null)
        {
            Debug.LogError("Can't spawn placeholder - invalid recipe resulting item identifier " + recipe.ResultingItemID + "!");
			
			return false;
        }

		GameObject prefab = Resources.Load<GameObject>(item.PrefabName + "Placeholder");
		
		if (prefab == null)
		{
			Debug.LogError("Can't spawn placeholder - prefab " + item.PrefabName + "Placeholder can't be loaded!");
			
			return false;
		}

		GameObject placeholderGo = (GameObject)UnityEngine.Object.Instantiate(prefab);

		placeholderGo.layer = 31;
		
		Transform t = placeholderGo.transform;
		
		t.parent = G.S.GetObjectParent(placeholderGo);
        t.position = pos;
        t.localRotation = Quaternion.Euler(localRotation);

		BoxCollider triggerCollider = placeholderGo.GetComponent<BoxCollider>();
		
		if (triggerCollider != null)
		{
			triggerCollider.isTrigger = true;
		}
		
		ConstructionPlaceholderTrigger trigger = placeholderGo.GetComponent<ConstructionPlaceholderTrigger>();

		trigger.ManualPlaceholderRecipeID = recipeID;
		trigger.BuildAutomatically = true;
        
        return true;
	}

	// Spawn placeholders for constructions with different positioning logic depending on construction type.
	private Vector3 adjustPlaceholderSpawnPosition(Transform t, Collider collision, Vector3 initialPos, bool bAlignToGround)
	{
        // Searches for free ground in up to 900 attempts. Each attempt snaps the candidate to the
        // navigation graph, raycasts down from twice the player height above it, and moves the
        // candidate when the hit or nearby colliders are unsuitable. The transform is moved and
        // turned to face the player during overlap checks, stays at the last candidate even when
        // attempts run out, and is optionally aligned to ground. The returned position takes its
        // height from the first downward hit on layers 10 and 12.
        Vector3 pos = initialPos;
		
		// Raycast mask covering layers 4, 10, 12, 29, 30 and 31.
		LayerMask mask = (1 << 4) | (1 << 10) | (1 << 12) | (1 << 29) | (1 << 30) | (1 << 31);

        System.Type entityType = typeof(IInteractiveEntity);

        int attempts = 0;
        int attemptsDelay = 0;

        // The first step direction lies within 90 degrees on either side of the player's forward;
        // after a rejected ground hit it is rolled again over a full turn.
        float randomAngle = UnityEngine.Random.Range(0.0f, 180f) - 90f;
        Vector3 randomAngleVector = new Vector3(0f, randomAngle, 0f);
        Quaternion randomRotation = Quaternion.Euler(randomAngleVector);

        int maxAttempts = 900;

        for (; attempts < maxAttempts; attempts++)
        {
            // The A* graph is used when it is active; otherwise the NavMesh is sampled within 10
            // units with area mask 1, and the candidate stays where it is when sampling fails.
            if (AstarPath.active != null)
            {
                pos = AstarPath.active.GetNearest(pos, Pathfinding.NNConstraint.Default).clampedPosition;
            }
            else
            {
                NavMeshHit hit;

                if (NavMesh.SamplePosition(pos, out hit, 10, 1))
                {
                    pos = hit.position;
                }
            }

            pos += (FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height * 2);

            bool bFoundPosition = true;

            RaycastHit rayCastInfo;

            // When the ray hits nothing, bFoundPosition stays true and the current candidate is
            // accepted.
            if (Physics.Raycast(pos, -FPSPlayer.Instance.CachedTransform.up, out rayCastInfo, Mathf.Infinity, mask.value))
            {
                // A hit on layer 4, or on a collider whose name contains building once
                // attemptsDelay has passed, steps one unit in a random direction and postpones the
                // building check for 50 more attempts.
                if (rayCastInfo.collider.gameObject.layer == 4 ||
                    (rayCastInfo.collider.name.ToLower().Contains("building") && attempts >= attemptsDelay))
                {
                    randomAngle = UnityEngine.Random.Range(0.0f, 360f);
                    randomAngleVector = new Vector3(0f, randomAngle, 0f);
                    randomRotation = Quaternion.Euler(randomAngleVector);
                    Vector3 forwardAtAngle = randomRotation * (-FPSPlayer.Instance.CachedTransform.forward);

                    pos += forwardAtAngle;
                    attemptsDelay = attempts + 50;

                    continue;
                }
                else
                {
                    pos.y = rayCastInfo.point.y;
                    t.position = pos;

                    t.LookAt(FPSPlayer.Instance.CachedTransform.position);
                    t.rotation = Quaternion.Euler(0, t.rotation.eulerAngles.y, 0);

                    // Any overlapping collider on layer 31, any building, or any non-trigger
                    // collider whose object or parent has an IInteractiveEntity rejects the spot.
                    // Buildings push the candidate three units, everything else one unit.
                    Collider[] hits = Physics.OverlapSphere(collision.bounds.center, collision.bounds.extents.magnitude);

                    for (int i = 0; i < hits.Length; i++)
                    {
                        Collider hitted = hits[i];

                        bool bBuilding = hitted.name.ToLower().Contains("building");

                        IInteractiveEntity entity = null;

                        if (!bBuilding)
                        {
                            if (hitted.gameObject.layer == 31)
                            {
                                pos += (randomRotation * FPSPlayer.Instance.CachedTransform.forward);
                                bFoundPosition = false;
                                break;
                            }

                            if (hitted.isTrigger)
                            {
                                continue;
                            }

                            entity = (IInteractiveEntity)hitted.gameObject.GetComponent(entityType);

                            if (entity == null && hitted.transform.parent != null)
                            {
                                GameObject hittedParent = hitted.transform.parent.gameObject;

                                entity = (IInteractiveEntity)hittedParent.GetComponent(entityType);
                            }
                        }

                        if (bBuilding || entity != null)
                        {
                            if (bBuilding)
                            {
                                pos += (randomRotation * FPSPlayer.Instance.CachedTransform.forward * 3);
                            }
                            else
                            {
                                pos += (randomRotation * FPSPlayer.Instance.CachedTransform.forward);
                            }

                            bFoundPosition = false;
                            break;
                        }
                    }

                    if (bFoundPosition)
                    {
                        // Standing on a layer 31 collider is rejected too, even when the overlap
                        // test passed.
                        if (rayCastInfo.collider.gameObject.layer == 31)
                        {
                            pos += (randomRotation * FPSPlayer.Instance.CachedTransform.forward);
                            bFoundPosition = false;
                        }
                    }
                }
            }

            if (bFoundPosition)
            {
                break;
            }
        }

        t.position = pos;

		if (bAlignToGround)
		{
        	AlignToGround(t, collision);
		}

        // The final height comes from the first hit returned on layers 10 and 12, cast downward
        // from 10 units above the candidate.
        LayerMask layerMask = (1 << 10) | (1 << 12);

        RaycastHit[] hits2 = Physics.RaycastAll(pos + FPSPlayer.Instance.CachedTransform.up * 10, -FPSPlayer.Instance.CachedTransform.up, Mathf.Infinity, layerMask.value);

        if (hits2.Length > 0)
        {
            pos.y = hits2[0].point.y;
        }
        else
        {
            Debug.LogError("Placeholder placement error - can't find anything beneath calculated placeholder position!");
        }

        Debug.Log("Placed construction placeholder in " + attempts + " attempts.");

        return pos;
	}

	/// <summary>
	/// Tilts t to match the ground under its collider. The four corners of the bounds' underside
	/// are placed on shared helper transforms, and rays are cast down from one unit above each
	/// corner. In strict mode any miss resets t.up to world up and returns false; otherwise a
	/// missing corner copies its partner on the same back or front edge. Returns true when the new
	/// up vector was applied.
	/// </summary>
	public bool AlignToGround(Transform t, Collider collision, bool bStrict = false)
	{
		G.S.PlaceholderBackLeftPoint.rotation = t.rotation;
		G.S.PlaceholderBackLeftPoint.position = new Vector3(collision.bounds.min.x, collision.bounds.min.y, collision.bounds.max.z);

		G.S.PlaceholderBackRightPoint.rotation = t.rotation;
		G.S.PlaceholderBackRightPoint.position = new Vector3(collision.bounds.max.x, collision.bounds.min.y, collision.bounds.max.z);

		G.S.PlaceholderFrontLeftPoint.rotation = t.rotation;
		G.S.PlaceholderFrontLeftPoint.position = collision.bounds.min;

		G.S.PlaceholderFrontRightPoint.rotation = t.rotation;
		G.S.PlaceholderFrontRightPoint.position = new Vector3(collision.bounds.max.x, collision.bounds.min.y, collision.bounds.min.z);

		RaycastHit backLeftHit;
		RaycastHit backRightHit;
		RaycastHit frontLeftHit;
		RaycastHit frontRightHit;

		bool bBackLeftHit = Physics.Raycast(G.S.PlaceholderBackLeftPoint.position + Vector3.up, G.S.PlaceholderBackLeftPoint.TransformDirection(Vector3.down), out backLeftHit);
		bool bBackRightHit = Physics.Raycast(G.S.PlaceholderBackRightPoint.position + Vector3.up, G.S.PlaceholderBackRightPoint.TransformDirection(Vector3.down), out backRightHit);
		bool bFrontLeftHit = Physics.Raycast(G.S.PlaceholderFrontLeftPoint.position + Vector3.up, G.S.PlaceholderFrontLeftPoint.TransformDirection(Vector3.down), out frontLeftHit);
		bool bFrontRightHit = Physics.Raycast(G.S.PlaceholderFrontRightPoint.position + Vector3.up, G.S.PlaceholderFrontRightPoint.TransformDirection(Vector3.down), out frontRightHit);

		if (bStrict)
		{
			if (!bBackLeftHit || !bBackRightHit || !bFrontLeftHit || !bFrontRightHit)
			{
				t.up = Vector3.up;

				return false;
			}
		}

		if (!bBackLeftHit && bBackRightHit)
		{
			backLeftHit = backRightHit;
		}
		else if (!bBackRightHit && bBackLeftHit)
		{
			backRightHit = backLeftHit;
		}

		if (!bFrontLeftHit && bFrontRightHit)
		{
			frontLeftHit = frontRightHit;
		}
		else if (!bFrontRightHit && bFrontLeftHit)
		{
			frontRightHit = frontLeftHit;
		}

		// The summed cross products of consecutive corner points form the area normal of the
		// corner polygon. On flat ground the corner order back-right, back-left, front-left,
		// front-right gives a downward sum, so the negation makes t.up point up.
		t.up = -(Vector3.Cross(backRightHit.point - Vector3.up, backLeftHit.point - Vector3.up) + Vector3.Cross(backLeftHit.point - Vector3.up, frontLeftHit.point - Vector3.up) +
				Vector3.Cross(frontLeftHit.point - Vector3.up, frontRightHit.point - Vector3.up) + Vector3.Cross(frontRightHit.point - Vector3.up, backRightHit.point - Vector3.up)).normalized;

		return true;
	}
	
	/// <summary>
	/// Starts the construction timer on a placeholder. It records the item and Time.time, which
	/// UpdateCraftedItemsProgress compares with the recipe's craft time, and blocks movement until
	/// BuildConstruction succeeds. A bonus recipe is forgotten once used. The HUD, when present,
	/// shows crafting progress, the shortcut button and the used ingredients.
	/// </summary>
	public void StartBuildingConstruction(ConstructionPlaceholder placeholder, Item item, RecipeData recipe)
	{
		placeholder.ItemID = item.ID;
		
		placeholder.CraftStartTime = Time.time;
		
		PlayerData.MovementBlocksCount++;

		if (recipe != null && recipe.IsBonusRecipe)
		{
			GameClient.player.PlayerData.ForgetRecipe(recipe.ID);
		}

		if (HUD.Instance != null)
        {
	        HUD.Instance.StartCrafting(placeholder.Recipe, placeholder);
			HUD.Instance.ShowCraftShortcutButton(recipe, item, 0, false);
			HUD.Instance.ShowUsedIngredientsMessages(recipe);
		}
	}

	/// <summary>
	/// Replaces a finished placeholder with the real construction. The item is added to the
	/// inventory to get a new instance with a server ID, the prefab is spawned at the placeholder's
	/// position and rotation and built through Construct, and then one unit is removed again, so
	/// the item passes through the inventory only briefly. Returns false when the player, the
	/// placeholder object, the prefab or the added item is missing, and the caller then keeps the
	/// placeholder.
	/// </summary>
	private bool BuildConstruction(ConstructionPlaceholderTrigger placeholderTrigger, Item item, int recipeID)
	{
		if (FPSPlayer.Instance == null)
		{
			return false;
		}

		GameObject placeholderGo = placeholderTrigger.CachedGameObject;

		if (placeholderGo == null)
		{
			Debug.LogError("Can't build construction - placeholder / game object desync!");

			return false;
		}
		
		GameObject prefab = Resources.Load<GameObject>(item.PrefabName);

		if (prefab == null)
		{
			Debug.LogError("Can't build construction - prefab " + item.PrefabName + " can't be loaded!");

			return false;
		}

		// If everything went OK already got all the ingredients by now - create item and remove used collectible items & instantiate construction object
		Item newItem = null;

		Inventory.AddItem(item, out newItem, false, Account.GetNewItemServerID);

		if (newItem == null)
		{
			Debug.LogError("Can't build construction - item crafting failed!");
			
			return false;
		}
		
		GameObject constructionGo = (GameObject)UnityEngine.Object.Instantiate(prefab);

		Transform t = constructionGo.transform;

		t.parent = G.S.GetObjectParent(constructionGo);

		t.position = placeholderGo.transform.position;
		t.rotation = Quaternion.Euler(placeholderGo.transform.eulerAngles);
		
		newItem.Construct(constructionGo);
	
		// Post construction logic
		tasksManager.OnPlayerUsedItem(newItem);

		newItem.Amount--;

		// Build statistics and story-mode analytics are updated only after a successful
		// construction.
		PlayerStatistics.ConstructionsBuiltPerDay++;
		PlayerStatistics.CurrentPlaythroughConstructionsBuilt++;
		PlayerStatistics.TotalConstructionsBuilt++;

		if (GlobalPlayerData.S.IsStoryMode())
		{
			string eventName = String.Empty;

			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY:
				{
					eventName = "Story Built construction";
					break;
				}

				case GameModes.STORY2:
				{
					eventName = "Story2 Built construction";
					break;
				}

				case GameModes.TUTORIAL:
				{
					eventName = "Tutorial Built construction";
					break;
				}
			}

			string recipeIdentifier = RecipeIdentifiers.S.GetValue(recipeID);

			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "ID", recipeIdentifier);
		}

		return true;
	}

	// There is a separate status variable because, the warehouse and player inventory will not perform multiple identical operations if user is spamming the button
	public Item MoveItemToWarehouse(ItemsStorage warehouse, Item inventoryItem, out ItemsStorage.AdditionStatus status, int amount = 1)
	{
		// Moves one inventory item into a warehouse through warehouse.MoveItem. When the warehouse
		// has space, the item leaves its slot first; otherwise MoveItem is told not to add
		// directly to a slot. A moved item that expires switches to the warehouse's expiration
		// rate, and tasks see amount units leave. Returns what MoveItem returns.
		bool canAddDirectToSlot = true;

		Item information = null;
		
		PlayerData.MarkItemAsViewed(inventoryItem.ID);

		if (warehouse.IsEnoughSpace(inventoryItem))
		{
			if (HUD.Instance != null)
			{
				if (inventoryItem.Type == Item.Types.ARTIFACT || inventoryItem.Type == Item.Types.BOOK)
				{
					HUD.Instance.OnBookOrArtifactMovedToWarehouse(inventoryItem);
				}
			}

        	InventorySlots.RemoveItem(inventoryItem);
		}
		else
		{
			canAddDirectToSlot = false;
		}

		status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
		information = warehouse.MoveItem(inventoryItem, Inventory, out status, canAddDirectToSlot);
		
		if (information != null && information.Expires)
		{
			information.ChangeExpirationRate(true, warehouse.ExpirationRateMultiplicator);
		}

		if (information != null)
		{
			tasksManager.OnItemPickup(information, -amount, false);
		}

		return information;
	}

	/// <summary>
	/// Moves up to amount units of an item ID from the inventory into a warehouse, latest-expiring
	/// stacks first. Each stack contributes as much as fits. If the warehouse cannot take the
	/// Weight of even one copy, NOT_ENOUGH_SPACE is returned at once and stacks already moved stay
	/// in the warehouse. A partial fit returns ADDED_PARTIALLY. When the inventory has no such
	/// item, the initial ADDED status is returned after logging.
	/// </summary>
	public ItemsStorage.AdditionStatus MoveItemToWarehouse(ItemsStorage warehouse, int itemID, int amount)
	{
		ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.ADDED;
		
		List<Item> itemsMap = Inventory.GetItemsByID(itemID);

		if (itemsMap == null || itemsMap.Count == 0)
		{
			Debug.LogError("MoveItemToWarehouse() logic has failed!");
			
			return status;
		}

        tempItemsList.Clear();

        for (int i = 0; i < itemsMap.Count; i++)
        {
            tempItemsList.Add(itemsMap[i]);
        }

        tempItemsList.Sort(ItemsMovedToWarehouseComparator);

		int itemUnEquippedSlotID = -1;
		int usedAmount = 0;

		for (int i = 0; i < tempItemsList.size; i++)
		{
			Item item = tempItemsList.buffer[i];

			int itemRemoveAmount = Mathf.Min(item.Amount, amount);
			
			PlayerData.MarkItemAsViewed(item.ID);

			//check for enough space in warehouse
			Item itemInfo = item.Clone();

			itemInfo.Amount = itemRemoveAmount;

			// When the copy does not fit, the count is recomputed from free weight. Example: a
			// limit of 50 with 40 used leaves 10, and a Weight of 3 gives 3 units.
			if (!warehouse.IsEnoughSpace(itemInfo))
			{
				int freeSpace = warehouse.WeightLimit - warehouse.CurrentWeight;

				//check item possibility in free space
				if (itemInfo.Weight > freeSpace)
				{
					return ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
				}

				itemRemoveAmount = Mathf.FloorToInt((float)freeSpace / (float)itemInfo.Weight);
				itemInfo.Amount = itemRemoveAmount;
				//item from this type was fitted only partially in warehouse
				status = ItemsStorage.AdditionStatus.ADDED_PARTIALLY;
			}
			
			// Creating a copy of the item & adding it to the warehouse storage, then removing original item
			Item information = null;

			// A clone goes into the warehouse, and the original stack is reduced afterwards.
			warehouse.AddItem(itemInfo, out information, true);

			if (information != null && information.Expires)
			{
				information.ChangeExpirationRate(true, warehouse.ExpirationRateMultiplicator);
			}

            if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM && item.Amount - itemRemoveAmount == 0 && item.SlotID > 0)
            {
                itemUnEquippedSlotID = item.SlotID;

                InventorySlots.RemoveItem(item);
            }

            if (HUD.Instance != null)
            {
                if (item.Type == Item.Types.ARTIFACT || item.Type == Item.Types.BOOK)
                {
                    HUD.Instance.OnBookOrArtifactMovedToWarehouse(item);
                }
            }

			item.Amount -= itemRemoveAmount;

			amount -= itemRemoveAmount;

			usedAmount += itemRemoveAmount;

			// A partial fit ends the loop, just as reaching the requested amount does.
			if (amount <= 0 || status != ItemsStorage.AdditionStatus.ADDED)
			{
				break;
			}
		}

        // To make craftable stacking items, that are stored in the belt slots, stack together in the inventory items list
        if (itemUnEquippedSlotID >= 0)
        {
            List<Item> items = Inventory.GetItemsByID(itemID);

            if (items != null && items.Count > 0)
            {
                Item existingItem = items[0];

                InventorySlots.InsertItem(existingItem, itemUnEquippedSlotID);
            }
        }

		// Tasks receive a single negative pickup for the whole total, with the first sorted stack
		// standing for the item.
		if (tempItemsList.size > 0)
		{
			tasksManager.OnItemPickup(tempItemsList[0], -usedAmount, false);
		}

		return status;
	}

	/// <summary>
	/// Withdraws up to amount units of an item ID from a warehouse into the inventory,
	/// soonest-expiring stacks first, with the same partial-fit rules as moving into a warehouse.
	/// Special items are applied whole through AddSpecialItem regardless of amount. Expiration
	/// returns to the normal rate and each added item is offered to auto-equip. Tasks get one
	/// pickup for the total, flagged only for warehouses that neither allow withdrawal only nor
	/// stop expiration.
	/// </summary>
	public ItemsStorage.AdditionStatus WithdrawItemFromWarehouse(ItemsStorage warehouse, int itemID, int amount = 1)
	{
		ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.ADDED;
		
		List<Item> itemsMap = warehouse.GetItemsByID(itemID);

		if (itemsMap == null || itemsMap.Count == 0)
		{
			Debug.LogError("WithdrawItemFromWarehouse() logic has failed!");
			
			return status;
		}
		
        tempItemsList.Clear();

        for (int i = 0; i < itemsMap.Count; i++)
        {
            tempItemsList.Add(itemsMap[i]);
        }

        tempItemsList.Sort(ItemsWithdrawnFromWarehouseComparator);

		int usedAmount = 0;

		for (int i = 0; i < tempItemsList.size; i++)
		{
			Item item = tempItemsList.buffer[i];

			int itemRemoveAmount = Mathf.Min(item.Amount, amount);
				
			if (item.Type == Item.Types.SPECIAL)
            {
                // The whole special stack is consumed, which can exceed the requested amount.
                itemRemoveAmount = item.Amount;

                AddSpecialItem(tempItemsList[i], true);
            }
			else
			{
				// Creating a copy of the item & adding it to the player inventory, then removing original item
				Item itemInfo = item.Clone();
				
				itemInfo.Amount = itemRemoveAmount;
				
				if (!Inventory.IsEnoughSpace(itemInfo))
				{
					int freeSpace = Inventory.WeightLimit - Inventory.CurrentWeight;
					
					//check item possibility in free space
					if (itemInfo.Weight > freeSpace)
					{
						return ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
					}

					itemRemoveAmount = Mathf.FloorToInt((float)freeSpace / (float)itemInfo.Weight);
					
					itemInfo.Amount = itemRemoveAmount;

					status = ItemsStorage.AdditionStatus.ADDED_PARTIALLY;
				}

				Item information = null;

				Inventory.AddItem(itemInfo, out information);

				if (information != null && information.Expires)
				{
					information.ChangeExpirationRate(false, warehouse.ExpirationRateMultiplicator);
				}

				AutoEquipItem(information);
			}

			item.Amount -= itemRemoveAmount;

			amount -= itemRemoveAmount;

			usedAmount += itemRemoveAmount;

			if (amount <= 0 || status != ItemsStorage.AdditionStatus.ADDED)
			{
				break;
			}
		}

		if (tempItemsList.size > 0)
		{
			tasksManager.OnItemPickup(tempItemsList[0], usedAmount, !warehouse.bWithdrawalOnly && !warehouse.bNoExpiration);
		}

		return status;
	}
	
	/// <summary>
	/// Withdraws one specific warehouse item. A special item is applied and loses one unit; other
	/// items move through Inventory.MoveItem, get the normal expiration rate back and update tasks.
	/// The warehouse item is then offered to auto-equip by its ID. Returns the inventory item, or
	/// the warehouse item for specials.
	/// </summary>
	public Item WithdrawItemFromWarehouse(ItemsStorage warehouse, Item warehouseItem, int amount = 1)
	{
		ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
		
		if (warehouseItem.Type == Item.Types.SPECIAL)
        {
            AddSpecialItem(warehouseItem, true);

			tasksManager.OnItemPickup(warehouseItem, amount, !warehouse.bWithdrawalOnly && !warehouse.bNoExpiration);
			
			warehouseItem.Amount--;
			
			return warehouseItem;
        }
        
		// Moving the item from the warehouse storage to the player inventory
		Item information = Inventory.MoveItem(warehouseItem, warehouse, out status, true);

		if (information != null && information.Expires)
		{
			information.ChangeExpirationRate(false, warehouse.ExpirationRateMultiplicator);
		}
      
		// Informing task manager about pickup, to keep player goals up to date
        if (information != null)
        {
            tasksManager.OnItemPickup(information, amount, !warehouse.bWithdrawalOnly && !warehouse.bNoExpiration);
        }

        AutoEquipItem(warehouseItem);

		return information;
	}

	public void ChangeItemSlot(Item item, int slotID)
	{
		item.SlotID = slotID;
	}

	/// <summary>
	/// Acts only on the first game start. Gives the location's default items and then the map's,
	/// learns every unlocked recipe that is not available by default, and marks every accessible
	/// recipe as viewed. Recipes are learned before the access loop so they count as accessible
	/// there.
	/// </summary>
	public void GivePlayerDefaultItems(int locationID)
	{
		if (PlayerData.IsFirstGameStart)
		{
			LocationData locationData = LocationsManager.S[locationID];

			if (locationData != null)
			{
				for (int i = 0; i < locationData.DefaultPlayerItemsList.Count; i++)
				{
					PlayerItemData pid = locationData.DefaultPlayerItemsList[i];

                    givePlayerDefaultItems(pid);
				}
			}

			MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);

			if (map != null)
			{
				for (int i = 0; i < map.DefaultPlayerItemsList.Count; i++)
				{
				    PlayerItemData pid = map.DefaultPlayerItemsList[i];

                    givePlayerDefaultItems(pid);
				}
			}

			RecipesManager recipesManager = RecipesManager.S;
			HashSet<int> recipeIDsSet = GameSettings.S.GetUnlockedRecipeIDsSet();
		
			if (recipeIDsSet != null)
			{
				foreach (int recipeID in recipeIDsSet)
				{
					RecipeData recipe = recipesManager[recipeID];
				
					if (recipe != null && !recipe.IsAvailableByDefault)
					{
						PlayerData.LearnRecipe(recipeID);
					}
				}
			}
			
			foreach (KeyValuePair<int, RecipeData> keyValuePair in recipesManager.RecipesMap)
			{
				if (CanPlayerAccessRecipe(keyValuePair.Value))
				{
					PlayerData.MarkRecipeAsViewed(keyValuePair.Key);
				}
			}
		}
	}

	/// <summary>
	/// Adds one default item entry, skipping null data, item ID -1 and non-positive amounts. The
	/// descriptor's stack amount is multiplied by the entry's amount; example: a stack of 5 with
	/// amount 2 gives 10. A backpack becomes the default backpack that ThrowItemAway later puts
	/// back into the slot.
	/// </summary>
	private bool givePlayerDefaultItems(PlayerItemData data)
	{
	    if (data == null || data.ItemID == -1 || data.Amount <= 0)
	    {
	        return false;
	    }
        
        Item item = ShopsManager.S.GetAnyShopItem(data.ItemID);

        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(data.ItemID);
        }

        // The item ID must exist in the shops or the artifacts; cloning keeps the catalog
        // descriptor unchanged when its Amount is scaled.
        item = item.Clone();
        item.Amount *= data.Amount;

        addItemToInventory(item, false, true);

        AutoEquipItem(item);

        if (item.Type == Item.Types.BACKPACK)
        {
            PlayerData.DefaultBackpackID = item.ID;
        }

        PlayerData.MarkItemAsViewed(item.ID);
        
        return true;
	}

	/// <summary>
	/// Closes the current day. Updates the overall and per-mode survival records with the finished
	/// day, advances Day, clears daily spawns and day flags, reports the survival to statistics and
	/// completion tracking, resets day statistics and, outside adventure mode, sends an analytics
	/// event. Example: finishing day 4 records 4, sets Day to 5 and sends 4.
	/// </summary>
	public void StartNextDay()
	{
		if (PlayerStatistics.SurvivedDaysRecord < PlayerData.Day)
        {
		    PlayerStatistics.SurvivedDaysRecord = PlayerData.Day;
        }

        switch (GlobalPlayerData.S.CurrentGameMode)
        {
            case GameModes.STORY:
            {
                if (GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode < PlayerData.Day)
                {
                    GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode = PlayerData.Day;
                }

                break;
            }

            case GameModes.STORY2:
            {
                if (GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode < PlayerData.Day)
                {
                    GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode = PlayerData.Day;
                }

                break;
            }

            case GameModes.SURVIVAL:
            {
                if (GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode < PlayerData.Day)
                {
                    GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode = PlayerData.Day;
                }

                break;
            }

            case GameModes.SURVIVAL2:
            {
                if (GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode < PlayerData.Day)
                {
                    GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode = PlayerData.Day;
                }

                break;
            }

            case GameModes.TUTORIAL:
            {
                if (GlobalPlayerData.S.MaxSurvivedDaysInTutorialMode < PlayerData.Day)
                {
                    GlobalPlayerData.S.MaxSurvivedDaysInTutorialMode = PlayerData.Day;
                }

                break;
            }
        }

		// The records are compared before this increment, so they hold the day that just ended.
		PlayerData.Day++;
		PlayerData.DailyItemsSpawns.Clear();
		PlayerData.ReportDaySurvival = false;
		
		PlayerData.DaySurvivalReportLoadedFromGameSave = false;

		Statistics.OnDaySurvived();
		
		PlayerData.CompleteSomething(CompletionType.DaySurvived, DeathReason.SUICIDE);

		PlayerStatistics.ResetDayStatistics();

		if (GlobalPlayerData.S.CurrentGameMode != GameModes.ADVENTURE)
		{
			string eventName = String.Empty;

			string survivedDays = (PlayerData.Day - 1).ToString();

			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY:
				{
					eventName = "Story survived day";

					break;
				}

				case GameModes.STORY2:
				{
					eventName = "Story2 survived day";

					break;
				}

				case GameModes.SURVIVAL:
				{
					eventName = "Survival survived day";

					break;
				}

				case GameModes.SURVIVAL2:
				{
					eventName = "Survival2 survived day";

					break;
				}

			    case GameModes.TUTORIAL:
			    {
			    	eventName = "Tutorial survived day";

			    	break;
			    }
			}

			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "Day", survivedDays);
		}
	}

	/// <summary>
	/// Applies a skip of game hours everywhere time matters: active fires and stoves, spawners,
	/// traps, inventory items, expiring warehouses, placeholders, lights, the treasure detector,
	/// the active security system, entities and the FPS player. Queued crafts move their start time
	/// back instead. The final update then completes crafts that became due and removes expired
	/// items.
	/// </summary>
	public void OnSkippedHours(byte hours)
	{
		float realSeconds = DayController.GHoursToRSeconds(hours);

		foreach (var campfire in Campfire.AllCampfires)
		{
			if (campfire.IsActive)
			{
				campfire.OnTimeSkipped(realSeconds);
			}
		}

		foreach (var fireplace in Fireplace.AllFireplaces)
		{
			if (fireplace.IsActive)
			{
				fireplace.OnTimeSkipped(realSeconds);
			}
		}

		foreach (var stove in Stove.AllStoves)
		{
			if (stove.IsActive)
			{
				stove.OnTimeSkipped(realSeconds);
			}
		}

		foreach (var spawner in SpawnerConstruct.AllSpawnerConstructs)
		{
			spawner.OnTimeSkipped(realSeconds);
		}
		
		foreach (var trap in TrapTrigger.AllTraps)
		{
			trap.OnTimeSkipped(realSeconds);
		}
		
		// CraftedItem Items decrease timer (CraftStartTime correcting) ////////////////////////////////
		foreach (var entry in CraftedItemsMap)
		{
			// Moving the start time back by the skipped seconds makes the elapsed-time check count
			// the skip as progress. Example: with 300 skipped seconds, a craft started at 500
			// counts as started at 200.
			for (int i = 0; i < entry.Value.size; i++)
			{
				entry.Value.buffer[i].CraftStartTime -= realSeconds;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////

		// ExpirationRemains decreasing ////////////////////////////////////////////////////////////////

		// Player Inventory
		for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
		{
			// Storages are walked backwards, so an item that leaves its storage during the call
			// does not shift the items still to be visited.
			Inventory[i].OnTimeSkipped(realSeconds);
		}

		// Warehouse
		for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; i++)
		{
			ItemsStorage tmpWareHouse = WarehouseTrigger.AllWarehouses[i].Warehouse;

			if (tmpWareHouse == null)
			{
				continue;
			}

			if (!tmpWareHouse.bNoExpiration)
			{
				for (int j = tmpWareHouse.ItemsCount - 1; j >= 0; j--)
				{
					tmpWareHouse[j].OnTimeSkipped(realSeconds);
				}
			}
		}

		// Placeholders
		for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
		{
			ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;

			for (int j = placeholder.ItemsCount - 1; j >= 0; j--)
			{
				placeholder[j].OnTimeSkipped(realSeconds);
			}
		}
		////////////////////////////////////////////////////////////////////////////////////////////////
		
		if (Flashlight.Instance != null)
		{
			Flashlight.Instance.OnTimeSkipped(realSeconds);
		}

		if (Torchlight.Instance != null)
		{
			Torchlight.Instance.OnTimeSkipped(realSeconds);
		}
		
		if (TreasureDetector.Instance != null)
		{
			TreasureDetector.Instance.OnTimeSkipped(realSeconds);
		}
		
		if (SecuritySystemTrigger.ActiveSecuritySystem != null)
		{
			SecuritySystemTrigger.ActiveSecuritySystem.OnTimeSkipped(realSeconds);
		}

		foreach (EntityController spawn in EntityController.EntitiesSet)
		{
			spawn.OnTimeSkipped(realSeconds);
		}

		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.OnTimeSkipped(realSeconds);
		}

		// Runs after the shift above, so the skipped time can complete crafts within this same
		// call.
		UpdateCraftedItemsProgress();

		RemoveExpiredItems();
	}

	/// <summary>
	/// Returns the player to a fresh state. Resets account, data, storages, special objects,
	/// crafts, statistics, tasks, extra spawns, slots and dropped storages, and sets the crippling
	/// anomaly radiation factor to zero. Then gives default items for LoadedLocationID and, unless
	/// bLoadScene is false, loads the purgatory scene.
	/// </summary>
	public void RestartGame(bool bLoadScene = true)
	{
		Account.Reset();
		
		PlayerData.Reset();
		
		Inventory.Clear();
		Warehouse.Clear();
		
		SpecialObjects.Clear();

		CraftedItemsMap.Clear();

		PlayerStatistics.Reset();
		
		tasksManager.Reset();

		tasksManager.RefreshQuestsRequest = true;

		ExtraItems.Clear();
		
		InventorySlots.Reset();

		DroppedStorages.Clear();

		CripplingAnomaly.RadiationFactor = 0;
		
		// GivePlayerDefaultItems acts only if PlayerData.IsFirstGameStart is true after the reset
		// above.
		GivePlayerDefaultItems(LoadedLocationID);

		if (bLoadScene)
		{
			GameClient.S.LoadScene("purgatory");
		}
	}

	/// <summary>
	/// Sends the player back to base after clearing debuffs and saving helper data. Refused only
	/// when the first VIP item in the inventory has expired, so a player without VIP items may
	/// evacuate.
	/// </summary>
	public bool EvacuatePlayer(int id = 0)
	{
        List<Item> vipItems = Inventory.GetItems(Item.Types.VIP, 0);

        if (vipItems != null && vipItems.Count > 0)
        {
            VIPItem vip = (VIPItem)vipItems[0];

            if (vip.HasExpired)
            {
                return false;
            }
        }

		PlayerData.myDebuffsController.ClearDebuffs(false);

		FPSPlayer.Instance.SaveHelperData();

		FPSPlayer.Instance.ReturnToBase();

		return true;
	}
	
	/// <summary>
	/// Resurrects the player through FPSPlayer.Arise; returns false when no FPSPlayer exists.
	/// </summary>
	public bool ResurrectPlayer(int id = 0)
	{
		if (FPSPlayer.Instance != null)
		{
		    FPSPlayer.Instance.Arise();

			return true;
		}
		else
		{
			return false;
		}
	}
	
	//id - template id, not server id. Used for GUI button spam disable
	public bool RemoveExpiredItems(int id = 0)
	{
		// Removes one unit of every expired item from the inventory, from warehouses that allow
		// expiration and from placeholders, and shows the losses as one aggregated batch of
		// expiration popups. VIP cards are checked first. Always returns false.
		UI.StartItemsAggregation();

		// Inventory items (two status report slots for VIP cards - if both expired)
		List<Item> vipItems = Inventory.GetItemsByType(Item.Types.VIP);

		if (vipItems != null)
		{
			for (int i = 0; i < vipItems.Count; i++)
			{
				VIPItem vip = (VIPItem)vipItems[i];

				bool bExpired = checkIfItemExpired(vip, true, id);

                if (bExpired)
                {
                    // Steps back after an expiry so that, if the expired card has left vipItems,
                    // the card that moved into this index is still checked.
                    i--;
                }
			}
		}

		for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
		{
			Item item = Inventory[i];

            checkIfItemExpired(item, true, id);
		}

		// Warehouse items
		for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; i++)
		{
			ItemsStorage warehouse = WarehouseTrigger.AllWarehouses[i].Warehouse;

			if (warehouse == null || warehouse.bNoExpiration)
			{
				continue;
			}

			for (int j = warehouse.ItemsCount - 1; j >= 0; j--)
			{
				Item item = warehouse[j];

                checkIfItemExpired(item, false, id);
			}
		}

		for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
		{
			ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;

			for (int j = placeholder.ItemsCount - 1; j >= 0; j--)
			{
				Item item = placeholder[j];

				checkIfItemExpired(item, false, id);
			}
		}

        UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.EXPIRATION);

        return false;
	}

    /// <summary>
    /// Checks one item and removes a single expired unit. An inventory artifact that no longer
    /// needs activation and will expire leaves its slot first. Only VIP cards and expiring items
    /// not awaiting activation can lose a unit. The HUD is warned before the last unit goes.
    /// Returns true when a unit was removed.
    /// </summary>
    private bool checkIfItemExpired(Item item, bool bInventoryItem, int id = 0)
    {
        if (item.Type == Item.Types.ARTIFACT && item.Expires && !item.RequiresActivation && item.WillExpire() && bInventoryItem)
        {
            if (item.SlotID > 0)
            {
                InventorySlots.RemoveItem(item);
            }
        }

        item.CheckIfExpired();

        if (item.Type == Item.Types.VIP || (item.Expires && !item.RequiresActivation))
        {
            if (item.HasExpired)
            {
                if (HUD.Instance != null && item.Expires && item.Amount == 1)
                {
                    HUD.Instance.OnBeforeItemExpiration(item);
                }

                item.Amount--;

                if (HUD.Instance != null && item.Type != Item.Types.VIP)
                {
	                // VIP cards are left out of the aggregated popups. The count is Amount + 1,
	                // the amount before the removal.
	                UI.RegisterAggregatedItem(item.ID, item.Amount + 1);
                }
				
                return true;
            }
        }

        return false;
    }

	public bool HasPlayerBuiltRequiredConstruction(RecipeData recipe, bool bConsiderInactiveConstructions)
	{
		return HasPlayerBuiltRequiredConstruction(recipe.Type, bConsiderInactiveConstructions);
	}

	/// <summary>
	/// Checks that a construction needed by a recipe type exists. Some stations also satisfy other
	/// types: campfire recipes accept fireplaces and stoves, fireplace recipes accept stoves, and
	/// workbench recipes accept metal workbenches. Campfire, fireplace, fumatory and stove checks
	/// count only active constructions unless bConsiderInactiveConstructions is set. Unlisted
	/// types, or ShowAllRecipes, give true.
	/// </summary>
	public bool HasPlayerBuiltRequiredConstruction(RecipeData.Types recipeType, bool bConsiderInactiveConstructions)
	{
		if (ShopWindow.ShowAllRecipes)
		{
			return true;
		}

		bool bFlag = true;

		switch (recipeType)
		{
			case RecipeData.Types.ANVIL:
			{
				bFlag = Anvil.AllAnvils.Count > 0;
				break;
			}
			case RecipeData.Types.CAMPFIRE:
			{
				if (bConsiderInactiveConstructions)
				{
					bFlag = Campfire.AllCampfires.Count > 0 || Fireplace.AllFireplaces.Count > 0 || Stove.AllStoves.Count > 0;
				}
				else
				{
					bFlag = Campfire.IsActiveCampfirePresent || Fireplace.IsActiveFireplacePresent || Stove.IsActiveStovePresent;
				}
					
				break;
			}
			case RecipeData.Types.FIREPLACE:
			{
				if (bConsiderInactiveConstructions)
				{
					bFlag = Fireplace.AllFireplaces.Count > 0 || Stove.AllStoves.Count > 0;
				}
				else
				{
					bFlag = Fireplace.IsActiveFireplacePresent || Stove.IsActiveStovePresent;
				}

				break;
			}
			case RecipeData.Types.FUMATORY:
			{
				bFlag = bConsiderInactiveConstructions ? Fumatory.AllFumatories.Count > 0 : Fumatory.IsActiveFumatoryPresent;
				break;
			}
			case RecipeData.Types.LAB_BENCH:
			{
				bFlag = LabBench.AllLabBenches.Count > 0;
				break;
			}
			case RecipeData.Types.METAL_WORKBENCH:
			{
				bFlag = MetalWorkbench.AllMetalWorkbenches.Count > 0;
				break;
			}
			case RecipeData.Types.POT_STILL:
			{
				bFlag = PotStill.AllPotStills.Count > 0;
				break;
			}
			case RecipeData.Types.STOVE:
			{
				bFlag = bConsiderInactiveConstructions ? Stove.AllStoves.Count > 0 : Stove.IsActiveStovePresent;
				break;
			}
			case RecipeData.Types.WORKBENCH:
			{
				bFlag = Workbench.AllWorkbenches.Count > 0 || MetalWorkbench.AllMetalWorkbenches.Count > 0;
				break;
			}
		}

		return bFlag;
	}

	public bool IsPlayerNearRequiredConstruction(RecipeData recipe)
	{
		return IsPlayerNearRequiredConstruction(recipe.Type);
	}

	/// <summary>
	/// Proximity version of the same check, based on PlayerData flags. Fireplace recipes accept a
	/// nearby stove and workbench recipes a nearby metal workbench, while campfire recipes only
	/// check IsAroundCamp. Unlisted types, or ShowAllRecipes, give true.
	/// </summary>
	public bool IsPlayerNearRequiredConstruction(RecipeData.Types recipeType)
	{
		if (ShopWindow.ShowAllRecipes)
		{
			return true;
		}

		bool bFlag = true;

		switch (recipeType)
		{
			case RecipeData.Types.ANVIL:
			{
				bFlag = GameClient.player.PlayerData.IsNearAnvil;
				break;
			}
			case RecipeData.Types.CAMPFIRE:
			{
				bFlag = GameClient.player.PlayerData.IsAroundCamp;
				break;
			}
			case RecipeData.Types.FIREPLACE:
			{
				bFlag = GameClient.player.PlayerData.IsNearFireplace || GameClient.player.PlayerData.IsNearStove;
				break;
			}
			case RecipeData.Types.FUMATORY:
			{
                bFlag = GameClient.player.PlayerData.IsNearFumatory;
				break;
			}
			case RecipeData.Types.LAB_BENCH:
			{
				bFlag = GameClient.player.PlayerData.IsNearLabBench;
				break;
			}
			case RecipeData.Types.METAL_WORKBENCH:
			{
				bFlag = GameClient.player.PlayerData.IsNearMetalWorkbench;
				break;
			}
			case RecipeData.Types.POT_STILL:
			{
				bFlag = GameClient.player.PlayerData.IsNearPotStill;
				break;
			}
			case RecipeData.Types.STOVE:
			{
				bFlag = GameClient.player.PlayerData.IsNearStove;
				break;
			}
			case RecipeData.Types.WORKBENCH:
			{
				bFlag = GameClient.player.PlayerData.IsNearWorkbench || GameClient.player.PlayerData.IsNearMetalWorkbench;
				break;
			}
		}

		return bFlag;
	}

	/// <summary>
	/// Checks ingredient counts for a recipe or, without a recipe, for a shop item's required
	/// collectibles. For a shop item, an installed extension among its requirements settles the
	/// check at once and sets bCollectibleIsExtension, which makes BuyItem skip removal. Every
	/// requirement must be met by eligible stacks, and a requirement with no inventory list fails.
	/// NoCraftLimits passes everything.
	/// </summary>
	public bool DoesPlayerHaveEnoughCollectiblesForPurchase(Item item, RecipeData recipe, out bool bCollectibleIsExtension)
	{
		bCollectibleIsExtension = false;

		if (ShopWindow.NoCraftLimits)
		{
			return true;
		}
		
		Dictionary<int, int> requiredItemsMap = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
		
		foreach (var ingredient in requiredItemsMap)
		{
			if (recipe == null && PlayerData.IsExtensionInstalled(ingredient.Key))
			{
				bCollectibleIsExtension = true;

				return true;
			}

			List<Item> ingredientInventoryItems = Inventory.GetItemsByID(ingredient.Key);
			
			if (ingredientInventoryItems == null)
			{
				return false;
			}
			
			int existingAmount = 0;
			
			for (int j = 0; j < ingredientInventoryItems.Count; j++)
			{
				Item ingredientInventoryItem = ingredientInventoryItems[j];
				
                // These eligibility rules are the same ones TakePlayerItems applies, so the count
                // matches what removal will find.
                if (recipe != null && ((recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION && (!ingredientInventoryItem.RequiresActivation || ingredientInventoryItem.ActivationsCount != 0)) ||
                        (recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE && (!ingredientInventoryItem.RequiresActivation || ingredientInventoryItem.ActivationsCount == 0))))
				{
					continue;
				}
				
				// Items that still require activation don't count as ingredients for default recipes
				if (recipe != null && recipe.InteractionType == RecipeData.InteractionTypes.DEFAULT && ingredientInventoryItem.RequiresActivation && (
						ingredientInventoryItem.Type == Item.Types.ARTIFACT || ingredientInventoryItem.Type == Item.Types.BATTERY || ingredientInventoryItem.Type == Item.Types.RESURRECTION))
				{
					continue;
				}
				
				// Example: needing 4 with a pending-activation artifact stack of 1 and ordinary
				// stacks of 2 and 3 counts 5 and passes; the pending stack is ignored.
				existingAmount += ingredientInventoryItem.Amount;
				
				if (existingAmount >= ingredient.Value)
				{
					break;
				}
			}
			
			if (existingAmount < ingredient.Value)
			{
				return false;
			}
		}
		
		return true;
	}

	public long GetOperationPrice(ServiceOperations operationType, Item item, out Item.CurrencyTypes currencyType)
	{
		return GetOperationPrice(operationType, item, null, out currencyType);
	}

	/// <summary>
	/// Looks up the price and currency of a service operation; a null item costs 0 in-game.
	/// Activation is billed in-game and speedup in real currency, both at ActivationPrice. Buying
	/// and repairing use the item's own currency, and selling is in-game at SalePrice. Transmuting
	/// and upgrading cost the two base prices in-game and are free without a second item. Unlisted
	/// operations cost 0.
	/// </summary>
	public long GetOperationPrice(ServiceOperations operationType, Item item, Item additionalItem, out Item.CurrencyTypes currencyType)
	{
        if (item == null)
        {
			currencyType = Item.CurrencyTypes.Ingame;

            return 0;
        }

		long operationPrice = 0;

		currencyType = item.CurrencyType;

		switch (operationType)
		{
			case ServiceOperations.ACTIVATE_ARTIFACT:
			case ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION:
			{
				operationPrice = item.ActivationPrice;

				currencyType = (operationType == ServiceOperations.ACTIVATE_ARTIFACT) ? Item.CurrencyTypes.Ingame : Item.CurrencyTypes.Real;

				break;
			}
			
			case ServiceOperations.BUY_ITEM:
			{
				operationPrice = item.PurchasePrice;

				break;
			}
			
			case ServiceOperations.REPAIR_ITEM:
			{
				operationPrice = item.RepairPrice;
				
				break;
			}
		
			case ServiceOperations.SELL_ITEM:
			{
				operationPrice = item.SalePrice;

				currencyType = Item.CurrencyTypes.Ingame;

				break;
			}

			case ServiceOperations.TRANSMUTE_ARTIFACT:
			case ServiceOperations.UPGRADE_ARMOR:
			case ServiceOperations.UPGRADE_WEAPON:
			{
			    if (additionalItem == null)
			    {
			        return 0;
			    }

                operationPrice = item.BasePrice + additionalItem.BasePrice;

                currencyType = Item.CurrencyTypes.Ingame;

                break;
			}
		}

		return operationPrice;
	}

	/// <summary>
	/// A modifier unit is consumed only when the weapon accepts it.
	/// </summary>
	public bool InstallModifier(WeaponItem weapon, WeaponModifierItem modifier)
	{
		if (weapon.InstallModifier(modifier))
		{
			modifier.Amount--;
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The removed modifier goes back into the inventory; returns false when the weapon had no
	/// modifier of that type.
	/// </summary>
	public bool RemovedModifier(WeaponItem weapon, WeaponModifierItem.Types modifierType)
	{
		WeaponModifierItem removedMod = weapon.RemoveModifier(modifierType);
		
		if (removedMod != null)
		{
			Inventory.AddItem(removedMod);
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Offers an inventory item to a slot; artifacts are skipped. Belt items take the requested
	/// slot, or else the first free slot from 20 to 26 unless one of those already holds the same
	/// ID. A backpack replaces the equipped one only with a larger WeightLimit. Armor, anomaly
	/// detectors and plasm collectors fill their slot when it is empty. The stack inserted is the
	/// first inventory stack with the item's ID, not necessarily the object passed in.
	/// </summary>
	public void AutoEquipItem(Item item, int requestedSlotID = -1)
	{
		if (item.EquipmentType == Item.EquipmentTypes.ARTIFACT)
		{
			return;
		}

        if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
        {
            int slotID = -1;
	        
            if (requestedSlotID == -1)
            {
                for (int i = 20; i < 27; i++)
                {
                    Item existingItem = InventorySlots.GetItemForSlot(i);

                    if (existingItem == null && slotID == -1)
                    {
                        slotID = i;
                    }
                    else if (existingItem != null && existingItem.ID == item.ID)
                    {
                        return;
                    }
                }
            }
            else
            {
                // A requested slot skips the scan, including the same-ID check.
                slotID = requestedSlotID;
            }

            if (slotID != -1)
            {
                List<Item> items = Inventory.GetItemsByID(item.ID);

                if (items != null && items.Count > 0)
                {
                    Item existingItem = items[0];

                    InventorySlots.InsertItem(existingItem, slotID);
                }
            }

            return;
        }

        switch (item.Type)
        {
            case Item.Types.BACKPACK:
            {
                int oldSlotID = -1;

                List<Item> items = Inventory.GetItemsByID(item.ID);

                if (items != null && items.Count > 0)
                {
                    BackpackItem backpack = (BackpackItem)items[0];

                    oldSlotID = InventorySlots.GetSlotID(item.EquipmentType);

                    if (oldSlotID > 0)
                    {
                        BackpackItem oldBackpack = (BackpackItem)InventorySlots.GetItemForSlot(oldSlotID);

                        // Example: an equipped backpack with limit 20 is swapped for one with 30
                        // but kept against one with 20. An empty backpack slot accepts any
                        // backpack.
                        if (oldBackpack == null || oldBackpack.WeightLimit < backpack.WeightLimit)
                        {
                            if (oldBackpack != null)
                            {
                                InventorySlots.RemoveItem(oldBackpack);
                            }

                            InventorySlots.InsertItem(backpack, oldSlotID);
                        }
                    }
                }

                break;
            }
            case Item.Types.ARMOR:
            case Item.Types.ANOMALY_DETECTOR:
			case Item.Types.PLASM_COLLECTOR:
            {
                equipItem(item);

                break;
            }
            case Item.Types.WEAPON:
            {
                // A weapon with the flashlight equipment type only triggers weapon
                // synchronization, and only when slot 7 is empty. Otherwise fishing rods are
                // skipped while fishing is not allowed, and a newly slotted weapon other than a
                // stick becomes the active weapon when an FPSPlayer exists.
                if (item.EquipmentType == Item.EquipmentTypes.FLASHLIGHT && InventorySlots.GetItemForSlot(7) == null)
                {
                    if (FPSPlayer.Instance != null)
                    {
                        FPSPlayer.Instance.SynchronizeWeapons();
                    }
                }
                else
                {
                    WeaponItem weapon = (WeaponItem)item;

			        if (weapon.WeaponType == WeaponItem.Types.FISHING_ROD && !FishingRod.IsFishingAllowed())
			        {
				        return;
			        }

                    int slotID = equipItem(item);

                    if (slotID > 0 && weapon.WeaponType != WeaponItem.Types.STICK && InventorySlots.WeaponSlotID != slotID)
                    {
                        if (FPSPlayer.Instance != null)
                        {
                            InventorySlots.SetWeapon(weapon);
                        }
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Puts an artifact that needs no activation into a free artifact slot. Capacity starts at 1,
    /// grows by the extra artifact slots of the equipped helmet, vest and backpack, is capped at 7,
    /// and covers slots from 40 upward. Example: a helmet with 1 and a backpack with 2 give 4
    /// slots, 40 to 43. With bDryRun the answer is computed without inserting anything.
    /// </summary>
    public bool AutoEquipArtifact(int artifactID, bool bDryRun = false)
	{
        // Can equip it in a slot only if it doesn't require activation
        ArtifactItem artifact = ArtifactsDescriptions.S.GetItemByID(artifactID);

        if (artifact != null && artifact.RequiresActivation)
        {
            return false;
        }

        int slotID = -1;
        int maxArtifactsCount = 1; // Default max capacity

        ArmorItem possibleHelmetItem = (ArmorItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
        ArmorItem possibleVestItem = (ArmorItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
        BackpackItem possibleBackpackItem = (BackpackItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);

        if (possibleHelmetItem != null)
        {
            maxArtifactsCount += possibleHelmetItem.AdditionalArtifactSlots;
        }

        if (possibleVestItem != null)
        {
            maxArtifactsCount += possibleVestItem.AdditionalArtifactSlots;
        }

        if (possibleBackpackItem != null)
        {
            maxArtifactsCount += possibleBackpackItem.AdditionalArtifactSlots;
        }

        // tempItemsList starts with every inventory stack of this ID. Stacks already in a scanned
        // slot are removed from it, leaving only unequipped candidates.
        List<Item> items = Inventory.GetItemsByID(artifactID);

        tempItemsList.Clear();

        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                tempItemsList.Add(items[i]);
            }
        }

        int maxSlotsCount = Mathf.Min(maxArtifactsCount, 7);

        for (int i = 40; i < 40 + maxSlotsCount; i++)
        {
            Item existingItem = InventorySlots.GetItemForSlot(i);

            if (existingItem == null && slotID == -1)
            {
                slotID = i;
            }
            else if (existingItem != null && tempItemsList.Count > 0)
            {
                tempItemsList.Remove(existingItem);
            }
        }

        // Succeeds only when there is both a free slot and an unequipped stack.
        if (slotID != -1 && tempItemsList.Count > 0)
        {
            if (!bDryRun)
            {
                Item existingItem = tempItemsList[0];

                InventorySlots.InsertItem(existingItem, slotID);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Puts the first inventory stack of the item's ID into the slot for its equipment type when
    /// that slot is empty. Returns that slot ID whether or not the item was inserted, or -1 when
    /// the inventory has no such stack; AutoEquipItem uses the result to select weapons.
    /// </summary>
    private int equipItem(Item item)
    {
        int oldSlotID = -1;

        List<Item> items = Inventory.GetItemsByID(item.ID);

        if (items != null && items.Count > 0)
        {
            Item newItem = items[0];

            oldSlotID = InventorySlots.GetSlotID(item.EquipmentType);

            if (oldSlotID > 0 && InventorySlots.GetItemForSlot(oldSlotID) == null)
            {
                InventorySlots.InsertItem(newItem, oldSlotID);
            }
        }

        return oldSlotID;
    }

	/// <summary>
	/// Counts an extra spawn for a zone and item pair; a repeated pair increments the existing
	/// Amount instead of adding a new entry.
	/// </summary>
	public void AddExtraItemSpawn(int zoneID, int itemID)
	{
		for (int i = 0; i < ExtraItems.Count; i++)
		{
			ExtraItemSpawn spawn = ExtraItems[i];

			if (spawn.ZoneID == zoneID && spawn.ItemID == itemID)
			{
				spawn.Amount++;

				return;
			}
		}

		ExtraItemSpawn spawnToAdd = new ExtraItemSpawn();

		spawnToAdd.Amount = 1;
		spawnToAdd.ZoneID = zoneID;
		spawnToAdd.ItemID = itemID;

		ExtraItems.Add(spawnToAdd);
	}

	/// <summary>
	/// True when any extra spawn is pending for the zone.
	/// </summary>
	public bool CheckExtraIntems(int zoneID)
	{
		for (int i = 0; i < ExtraItems.Count; i++)
		{
			if (ExtraItems[i].ZoneID == zoneID)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Removes and returns the zone's pending extra spawns, so a second call for the same zone
	/// returns an empty list until more are added.
	/// </summary>
	public List<ExtraItemSpawn> GetExtraItems(int zoneID)
	{
		List<ExtraItemSpawn> res = new List<ExtraItemSpawn>();

		for (int i = 0; i < ExtraItems.Count; i++)
		{
			ExtraItemSpawn spawn = ExtraItems[i];

			if (spawn.ZoneID == zoneID)
			{
				res.Add(spawn);
				
				ExtraItems.RemoveAt(i);

				i--;
			}
		}

		return res;
	}

	/// <summary>
	/// Setting the map also resolves LoadedLocationID from location data; an unknown map sets it to
	/// -1 and logs an error. RestartGame gives default items for that location.
	/// </summary>
	public string CurrentMap
	{
		get
		{
			return _CurrentMap;
		}
		set
		{
			_CurrentMap = value;

			LocationData ld = LocationsManager.S.FindLocationData(value);

			if (ld != null)
			{
				LoadedLocationID = ld.ID;
			}
            else
			{
				LoadedLocationID = -1;
                Debug.LogError("FATAL error - global desync - failed to find location data for map " + value + "!!!");
			}
		}
	}

	private string _CurrentMap = "default";

	public int LoadedLocationID = -1;

	#region TASKS

	public void RevokeTask(TaskData task)
	{
		tasksManager.RevokeTask(task);
	}

	/// <summary>
	/// Only the taken flag and the taken location are cleared.
	/// </summary>
	public void RevokeQuestTask(QuestTaskData questTask)
	{
		questTask.IsTaken = false;
		questTask.TakenLocationID = -1;
	}

	/// <summary>
	/// Takes the contract with the given server ID from the board, scanning slots up to
	/// ContractsLimit and skipping empty ones. The task is added to the manager before the board
	/// marks it taken. Returns false and logs when no slot matches.
	/// </summary>
	public bool TakeTask(int taskServerID)
	{
		bool taskFound = false;

		for (int i = 0; i < tasksManager.contractsBoard.ContractsLimit; i++)
		{
			TaskData data = tasksManager.contractsBoard[i];

			if (data != null && data.ServerID == taskServerID)
			{
				tasksManager.AddTask(data);

				tasksManager.contractsBoard.TakeTask(data);

				taskFound = true;

				break;
			}
		}

		if (!taskFound)
		{
			Debug.LogError("Could not take task with id: " + taskServerID);

			return false;
		}

		return taskFound;
	}

	/// <summary>
	/// Marks a quest task as taken at a location. Tutorial quests also register each of their
	/// unlocked recipe IDs with PlayerData as unlocked in the tutorial.
	/// </summary>
	public void TakeQuestTask(QuestTaskData questTask, int locationID)
	{
		questTask.IsTaken = true;
		questTask.TakenLocationID = locationID;

		if (questTask.IsTutorialQuest)
		{
			for (int i = 0; i < questTask.UnlockedRecipeIDsList.Count; i++)
			{
				PlayerData.RegisterUnlockedRecipeInTutorial(questTask.UnlockedRecipeIDsList[i]);
			}
		}
	}

	public void SetDiedAfterCompletionTaskFlag(TaskData task)
	{
		task.HasPlayerDiedAfterCompletion = true;
	}

	/// <summary>
	/// The flag makes ReportCompletedQuestTask scale the monetary reward by the death penalty
	/// percentage.
	/// </summary>
	public void SetDiedAfterCompletionTaskFlag(QuestTaskData task)
	{
		task.HasPlayerDiedAfterCompletion = true;
	}

	public TaskData GetTaskDataByID(int id, int locationID)
	{
		return tasksManager.contractsBoard.GetTaskDataByID(id, locationID);
	}

	#endregion TASKS

	#region ITEMS

	/// <summary>
	/// Generates a chest from a drop list and gives its contents to the player. The callback
	/// receives null for an empty chest, which ProcessGivingItems ignores; for an unknown drop list
	/// GenerateChest returns before calling it.
	/// </summary>
	public void GiveItemsFromChest(int droplistID, bool bAllowDeactivation = false)
	{
		GenerateChest(droplistID, delegate(ItemsStorage chest)
		{
			ProcessGivingItems(chest, bAllowDeactivation);
		});
	}

	/// <summary>
	/// Gives every item in a chest to the player, taking from index 0 until the chest is empty; the
	/// loop relies on PickUpItem moving each item out of the chest. With bAllowDeactivation,
	/// batteries are handed over as needing activation with one activation. Popups are aggregated.
	/// </summary>
	public void ProcessGivingItems(ItemsStorage chest, bool bAllowDeactivation = false)
	{
		if (chest != null)
		{
            UI.StartItemsAggregation();
            
            while (chest.ItemsCount > 0)
			{
				Item item = chest[0];

                // The amount is captured before pickup, because picking up can change item.Amount.
                int itemAmount = item.Amount;

                if (bAllowDeactivation && item.Type == Item.Types.BATTERY)
                {
                    item.RequiresActivation = true;
                    item.ActivationsCount = 1;
                }

                UI.RegisterAggregatedItem(item.ID, itemAmount);

				PickUpItem(item, chest.ServerID);

				FPSPlayer.Instance.OnItemPickup(item, itemAmount, false);
			}

			UI.FinishItemsAggregationAndShowPopupMessages();
		}
	}


	/// <summary>
	/// Overload without a spawn randomizer; -1 means no zone extras are forced into the result.
	/// </summary>
	public ItemsStorage GenerateChest(int dropListID, System.Action<ItemsStorage> callBack = null)
	{
		return GenerateChest(dropListID, -1, callBack);
	}

	/// <summary>
	/// Fills a new storage from a drop list, without cloning or splitting items, and gives it a new
	/// storage server ID. Returns null for an unknown drop list. The callback, when given, receives
	/// the chest, or null when nothing dropped.
	/// </summary>
	public ItemsStorage GenerateChest(int dropListID, int SpawnRandomizerID, System.Action<ItemsStorage> callBack)
    {
		ItemsStorage chest = new ItemsStorage();
		
		if (!ProcessItems(dropListID, SpawnRandomizerID, delegate(Item item)
		{
			chest.AddItem(item);
		}, true))
		{
			return null;
		}
		
		chest.ServerID = Account.GetNewStorageServerID();
		
		if (callBack != null)
		{
			if (chest.ItemsCount > 0)
			{
				callBack(chest);
			}
			else
			{
				callBack(null);
			}
		}

		return chest;
	}

	/// <summary>
	/// List version of GenerateChest: items are cloned, and non-stacking or expiring items are
	/// split into single units. Returns null for an unknown drop list.
	/// </summary>
	public List<Item> GenerateItemsList(int dropListID, int SpawnRandomizerID)
	{
		List<Item> items = new List<Item>();

		if (!ProcessItems(dropListID, SpawnRandomizerID, delegate(Item item)
		{
			items.Add(item);
		}, false))
		{
			return null;
		}

		return items;
	}

	/// <summary>
	/// Rolls every loot group of a drop list and passes each resulting item to AddItem. For a zone
	/// (SpawnRandomizerID 0 or more), pending extra spawns that a group offers become forced
	/// variants with fixed amounts, placed first and added on top of the rolled count; each extra
	/// is used by the first group that offers it. Series books need their prerequisite and a valid
	/// next part. Crystal and gold token specials are never dropped. Returns false only for an
	/// unknown drop list.
	/// </summary>
	private bool ProcessItems(int dropListID, int SpawnRandomizerID, System.Action<Item> AddItem, bool forChest)
	{
		List<int> dropList = DropListsManager.S.GetDropList(dropListID);

		if (dropList == null)
		{
			Debug.LogError("Wrong droplist id at items generating: " + dropListID);

			return false;
		}

		List<LootGroupVariant> mandatoryResult = new List<LootGroupVariant>();

		// Extras are removed from ExtraItems here, so extras that no group offers are discarded.
		List<ExtraItemSpawn> extraItems = GetExtraItems(SpawnRandomizerID);

		for (int i = 0; i < dropList.Count; i++)
		{
			mandatoryResult.Clear();

			LootGroup group = LootGroupsManager.S.GetLootGroup(dropList[i]);

			if (group == null)
			{
				Debug.LogError("Wrong loot group ID at items generating: " + dropList[i] + " droplist id: " + dropListID);

				continue;
			}

			//adding mandatory items
			if (SpawnRandomizerID >= 0)
			{
				for (int j = 0; j < extraItems.Count; j++)
				{
					ExtraItemSpawn spawn = extraItems[j];

					LootGroupVariant var = group.GetSpecificVariant(spawn.ItemID);

					if (var != null)
					{
						LootGroupVariant newvar = new LootGroupVariant();

						newvar.EntityID = var.EntityID;
						newvar.SourceType = var.SourceType;
						// Both ends of the range equal the pending count, so
						// MakeItemFromLootGroupVariant produces exactly that amount.
						newvar.EntityAmountRange[0] = spawn.Amount;
						newvar.EntityAmountRange[1] = spawn.Amount;

						mandatoryResult.Add(newvar);

						extraItems.RemoveAt(j);

						j--;
					}
				}
			}

			// Integer Random.Range excludes the upper bound, hence the +1. Example: a range of 1
			// to 3 with one forced variant rolls 2 to 4 items, the first of which is the forced
			// one.
			int amount = UnityEngine.Random.Range(group.DropAmountRange[0] + mandatoryResult.Count, group.DropAmountRange[1] + mandatoryResult.Count + 1);
			
			if (amount <= 0)
			{
				continue;
			}

			for (int k = 0; k < amount; k++)
			{
				LootGroupVariant variant;

				if (k < mandatoryResult.Count)
				{
					variant = mandatoryResult[k];
				}
				else
				{
					variant = group.GetRandomVariant();
				}

				if (variant != null)
				{
					Item item = MakeItemFromLootGroupVariant(variant, dropListID);

					if (item != null && item.Type == Item.Types.BOOK)
					{
						BookItem book = (BookItem)item;

						if (book.IsPartOfSeries)
						{
						    int bookPart = GameClient.player.PlayerData.GetNextKnownBookPart(book.ID);

						    // A series book is dropped when its required book has no known part or
						    // the next part index is not valid; otherwise it carries the next part
						    // index.
						    if ((book.RequiredBookID != -1 && GameClient.player.PlayerData.GetLastKnownBookPart(book.RequiredBookID) == -1) ||
						        !BookItem.IsValidSeriesPartIndex(book.ID, bookPart))
						    {
						        item = null;
						    }
						    else
						    {
						        book.CurrentSeriesIndex = bookPart;
						    }
						}
					}

					if (item != null)
					{
						if (item.Type == Item.Types.SPECIAL)
						{
							SpecialItem specialItem = (SpecialItem)item;
							
							if (specialItem != null && (specialItem.SpecialType == SpecialItem.Types.CRYSTALS ||
									specialItem.SpecialType == SpecialItem.Types.GOLD_TOKENS))
							{
								continue;
							}
						}

						// For item lists, a multi-unit item that does not always stack, or that
						// expires, is added as that many single-unit clones.
						if (!forChest)
						{
							if (!item.AlwaysStacks || item.Expires)
							{
								if (item.Amount > 1)
								{
									int itemAmount = item.Amount;
									
									item.Amount = 1;
									
									for (int x = 0; x < itemAmount; x++)
									{
										AddItem(item.Clone());
									}

									continue;
								}
							}
						}
						
						if (!forChest)
						{
							item = item.Clone();
						}
						
						AddItem(item);
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Builds an item from a loot variant. LIMITS variants are first resolved to their real source
	/// through ItemLimitDescriptions, using a new variant so the loot group's own one is untouched,
	/// and their amount is later capped by PlayerData.CheckItemLimit. The item gets a new server ID
	/// and an amount rolled from the inclusive range. Returns null for unknown entities or an
	/// amount of zero or less.
	/// </summary>
	public Item MakeItemFromLootGroupVariant(LootGroupVariant variant, int dropListID)
	{
		Item item = null;
		
		ItemLimitDescription limitsDescriptor = null;

		if (variant.SourceType == LootGroupVariant.SourceTypes.LIMITS)
		{
            limitsDescriptor = ItemLimitDescriptions.S.GetItemLimits(variant.EntityID);

			if (limitsDescriptor == null)
            {
			    Debug.LogError("Used LIMITED item type, but it is not described: " + variant.EntityID);
				
				return null;
			}

            variant = new LootGroupVariant
            {
                EntityAmountRange = variant.EntityAmountRange,
                EntityID = variant.EntityID,
                SourceType = limitsDescriptor.Source,
                Weight = variant.Weight
            };
		}
		
		switch (variant.SourceType)
		{
		    case LootGroupVariant.SourceTypes.ARTIFACTS:
		    {
		    	item = ArtifactsDescriptions.S.GetItemByID(variant.EntityID);
		    	
		    	if (item == null)
		    	{
		    		Debug.LogError("Invalid artifact item " + variant.EntityID + " in loot group " + dropListID + "!!!");
		    		return null;
		    	}
		    	
		    	item = item.Clone();
		    	
		    	// Ensure item won't be removed on crafting
		    	item.sourceType = LootGroupVariant.SourceTypes.ARTIFACTS;
		    	
		    	break;
		    }
		    
		    case LootGroupVariant.SourceTypes.SHOPS:
		    {
		        Item shopItem = ShopsManager.S.GetAnyShopItem(variant.EntityID);

                if (shopItem != null)
                {
                    item = shopItem.Clone();
                    // Loot copies carry no shop info.
                    item.ShopInfo = null;

					// Ensure item won't be removed on crafting
					item.sourceType = LootGroupVariant.SourceTypes.SHOPS;
                }
                else
                {
                    Debug.LogError("Invalid shop item " + variant.EntityID + " in loot group " + dropListID + "!!!");

                    return null;
                }

                break;
		    }
		    
		    case LootGroupVariant.SourceTypes.TEMPLATES:
		    {
                ItemTemplate template = ItemTemplatesManager.S.GetItemTemplate(variant.EntityID);

                if (template != null)
                {
					item = template.GenerateItem(this);
					
					// Ensure item won't be removed on crafting
					item.sourceType = LootGroupVariant.SourceTypes.TEMPLATES;
                }
                else
                {
                    Debug.LogError("Invalid template item " + variant.EntityID + " in loot group " + dropListID + "!!!");

                    return null;
                }

                break;
		    }
		}
		
		item.ServerID = Account.GetNewItemServerID();
		
		// Example: a range of 2 to 4 calls Random.Range(2, 5), giving 2, 3 or 4.
		item.Amount = UnityEngine.Random.Range(variant.EntityAmountRange[0], variant.EntityAmountRange[1] + 1);
		
		if (limitsDescriptor != null)
		{
			item.Amount = GameClient.player.PlayerData.CheckItemLimit(variant.EntityID, item.Amount, limitsDescriptor);
		}
		
		if (item.Amount <= 0)
		{
			return null;
		}

		return item;
	}
	
	/// <summary>
	/// Picks up a chest item, letting the inventory modify the source item, without generating a
	/// new server ID.
	/// </summary>
	public void PickUpItem(Item item, int chestID)
	{
		addItemToInventory(item, true, false);
	}

	/// <summary>
	/// Adds an item according to its type and the flags. Special items are applied and, when
	/// bModifyItem is set, their Amount is set to zero. Other items are added with a new server ID
	/// when bGenerateServerID is set, or directly otherwise.
	/// </summary>
	private void addItemToInventory(Item item, bool bModifyItem, bool bGenerateServerID)
	{
		if (item.Type == Item.Types.SPECIAL)
		{
			AddSpecialItem(item);

			if (bModifyItem)
			{
				item.Amount = 0;
			}
		}
		else if (bGenerateServerID)
		{
			Item newItem = null;

			Inventory.AddItem(item, out newItem, bModifyItem, Account.GetNewItemServerID);
		}
		else
		{
			Inventory.AddItem(item, bModifyItem);
		}
	}
	
	#endregion ITEMS
	
	#region REWARDS

	/// <summary>
	/// Reports a contract to the task manager, removes it from the task list and counts an
	/// achievement.
	/// </summary>
	public void ReportCompletedTask(TaskData task)
	{
		tasksManager.ReportCompletedTask(task);
		
		tasksManager.Tasks.Remove(task);
		
		Statistics.OnAchievement();
	}

	/// <summary>
	/// Pays the rewards of a completed challenge: items as single units with one popup each, and
	/// skill points with a popup. Recipe rewards are not handled. Returns false unless the task is
	/// COMPLETED.
	/// </summary>
	public bool ReportCompletedChallengeTask(ChallengeTaskData challengeTask)
	{
		if (challengeTask.State == BaseTaskData.States.COMPLETED)
		{
			ChallengeTaskDescriptor challengeTaskDescriptor = ChallengeTasksSettings.S.GetDescriptor(challengeTask.ID);

			for (int i = 0; i < challengeTaskDescriptor.RewardsList.Count; i++)
			{
				ChallengeTaskReward challengeReward = challengeTaskDescriptor.RewardsList[i];

				switch (challengeReward.Type)
				{
					case ChallengeTaskReward.RewardTypes.ITEM:
					{
						Item itemDescriptor = ShopsManager.S.GetAnyShopItem(challengeReward.ID);

                        if (itemDescriptor == null)
                        {
                            itemDescriptor = ArtifactsDescriptions.S.GetItemByID(challengeReward.ID);
                        }

                        for (int j = 0; j < challengeReward.Amount; j++)
						{
						    Item rewardItem = itemDescriptor.Clone();

						    rewardItem.Amount = 1;

						    Inventory.AddItem(rewardItem);

                            HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, itemDescriptor.Title, 1,
								UIColors.Instance.ItemPickupMessageColor, "Items", itemDescriptor.IconName);
						}

						break;
					}
					case ChallengeTaskReward.RewardTypes.RECIPE:
					{
						// Unsupported
						break;
					}
					case ChallengeTaskReward.RewardTypes.SKILL_POINTS:
					{
						PlayerData.AddSkillPoints(challengeReward.Amount);

						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + challengeReward.Amount, 1,
							UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");

						break;
					}
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Pays a completed global task: its reward item, with an optional amount override, and every
	/// item of its rewards chest; then reports the achievement and statistics. Returns false unless
	/// the task is COMPLETED.
	/// </summary>
	public bool ReportCompletedGlobalTask(GlobalTaskData globalTask)
	{
		if (globalTask.State == BaseTaskData.States.COMPLETED)
		{
			Item reward = ShopsManager.S.GetAnyShopItem(globalTask.RewardItemID);

            if (reward == null)
            {
                reward = ArtifactsDescriptions.S.GetItemByID(globalTask.RewardItemID);
            }

			reward = reward.Clone();

            int rewardItemAmountOriginal = reward.Amount;

            if (globalTask.RewardItemAmountOverride > 0)
            {
                reward.Amount = globalTask.RewardItemAmountOverride;
            }
            
			HUD hud = HUD.Instance;

            // The popup uses the skill points label and icon for the reward; for a plasma reward
            // it shows the amount that will actually be added.
            int messageAmount = reward.Amount;

			if (reward.Type == Item.Types.SPECIAL)
            {
                SpecialItem specialItem = (SpecialItem)reward;

                if (specialItem.SpecialType == SpecialItem.Types.PLASM)
                {
                    messageAmount = PlayerData.HowManyPlasmaPointsWillBeActuallyAdded(reward.Amount);
                }
            }

            if (hud != null)
            {
                hud.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + messageAmount, 1,
                    UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
            }
            
			addItemToInventory(reward, false, true);

            // The clone's own amount is restored after the addition.
            reward.Amount = rewardItemAmountOriginal;

			if (globalTask.RewardsChest != null)
			{
                UI.StartItemsAggregation();
                
                for (int i = 0; i < globalTask.RewardsChest.ItemsCount; i++)
				{
					Item item = globalTask.RewardsChest[i];

                    // Forced books open the item window; other books and artifacts queue a HUD
                    // item message.
                    if (item.Type == Item.Types.BOOK)
                    {
                        BookItem book = (BookItem)item;

                        if (book.IsForced)
                        {
                            UI.ShowItemInformationWindow(item);
                        }
                        else if (hud != null)
                        {
                            hud.RegisterItemMessage(item);
                        }
                    }
                    else if (item.Type == Item.Types.ARTIFACT)
                    {
                        if (hud != null)
                        {
                            hud.RegisterItemMessage(item);
                        }
                    }

                    addItemToInventory(item, false, true);
					
                    AutoEquipItem(item);
					
                    UI.RegisterAggregatedItem(item.ID, item.Amount);
				}

                UI.FinishItemsAggregationAndShowPopupMessages();
			}
			
			ReportGameCenterAchievement(globalTask.ID);

			Statistics.OnAchievement();
			
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Pays a completed quest: skill points, experience, money reduced by the death penalty if the
	/// player died after completion, and the rewards chest. It then removes the world preview and
	/// takes the items required by generated find quests and by the quest descriptor. Mode-specific
	/// endings follow: adventure completion when no quest on the map depends on this one, and the
	/// story or tutorial finale for the final primary quest. Returns false unless the task is
	/// COMPLETED.
	/// </summary>
	public bool ReportCompletedQuestTask(QuestTaskData questTask)
	{
		if (questTask.State == BaseTaskData.States.COMPLETED)
		{
			long matReward = questTask.MonetaryReward;
			
			if (questTask.HasPlayerDiedAfterCompletion)
			{
				// Integer arithmetic with DeathPenalty as a percentage. Example: 250 with a
				// penalty of 40 gives 100.
				matReward = ((matReward * TasksGeneratorSettingsReal.S.DeathPenalty) / 100);
			}

            HUD hud = HUD.Instance;
			
			if (questTask.SkillPointsReward > 0)
			{
				PlayerData.AddSkillPoints(questTask.SkillPointsReward);

                if (hud != null)
                {
                    hud.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + questTask.SkillPointsReward, 1,
						UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
                }
			}

			PlayerData.AddExperience(questTask.ExperienceReward);
						
			PlayerData.AddMoney(Item.CurrencyTypes.Ingame, matReward);
						
			if (questTask.RewardsChest != null)
			{
                UI.StartItemsAggregation();
                
                for (int i = 0; i < questTask.RewardsChest.ItemsCount; i++)
				{
					Item item = questTask.RewardsChest[i];

					if (item.Type == Item.Types.SPECIAL)
                    {
                        AddSpecialItem(item, true);
                    }
                    else
                    {
                        if (item.Type == Item.Types.BOOK)
                        {
                            BookItem book = (BookItem)item;

                            if (book.IsForced)
                            {
                                UI.ShowItemInformationWindow(item);
                            }
                            else if (hud != null)
                            {
                                hud.RegisterItemMessage(item);
                            }
                        }
                        else if (item.Type == Item.Types.ARTIFACT)
                        {
                            if (hud != null)
                            {
                                hud.RegisterItemMessage(item);
                            }
                        }
                        
						addItemToInventory(item, false, true);
						
                        AutoEquipItem(item);
						
                        UI.RegisterAggregatedItem(item.ID, item.Amount);
                    }
				}

                UI.FinishItemsAggregationAndShowPopupMessages();
			}

			// For those rare cases, when task is completed - but quest preview remains in world, for example after resurrection
			if (UIHilight.Instance != null)
			{
				UIHilight.RemoveFromScene();
			}

			// If task is generated (no item by default) - take needed items from the player inventory
			if (questTask.IsGeneratedQuest && questTask.Type == TaskTypes.FIND_ITEM)
			{
				int amount = questTask.TargetObjectsCount;

				// Uses the shared tempItemsList as scratch space; the quest's target item count is
				// taken from the inventory.
				TakePlayerItems(questTask.TargetID, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref amount);
			}

			QuestTaskDescriptor questTaskDescriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);

			// Remove completion ingredients
			foreach (var removedItem in questTaskDescriptor.ItemsRemovedOnCompletionMap)
			{
			    int amount = removedItem.Value;

				TakePlayerItems(removedItem.Key, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref amount);
			}

			// Campaign logic: story / tutorial mode finalizing logic
			if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
            {
                // On an adventure map, a quest that no other quest of the map requires counts as
                // the last one and completes the adventure: analytics, registration, adventure
                // points, pooled skill points and a completion window that returns to the menu.
                // Adventure quests return here and skip the story logic below.
                List<QuestTaskDescriptor> descriptorsFromCurrentLocation =
                        QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);

                bool bLastQuestMessageTriggered = true;

                if (descriptorsFromCurrentLocation != null)
                {
                    for (int i = 0; i < descriptorsFromCurrentLocation.Count; i++)
                    {
                        QuestTaskDescriptor checkQuestDescriptor = descriptorsFromCurrentLocation[i];

                        if (checkQuestDescriptor.RequiredQuestIDsList.Contains(questTask.ID))
                        {
                            bLastQuestMessageTriggered = false;

                            break;
                        }
                    }
                }

                if (bLastQuestMessageTriggered)
                {
				    string mapIdentifier = MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID);
                    
					UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("Adventure completion", "ID", mapIdentifier);

					GlobalPlayerData.S.RegisterCompletedAdventure(GlobalPlayerData.S.CurrentMapID);

                    MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
                    
                    GlobalPlayerData.S.AdventurePoints += map.AdventurePointsReward;

					GameClient.player.PlayerData.AddPooledSkillPoints();

                    AdventureCompletionWindow.OnClosed = delegate()
                    {
	                    Useful.ReturnToGameMenu();
                    };

                    UIWindowsManager.OpenWindow<AdventureCompletionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
                }
                
                return true;
            }

            bool bIsStoryMode = GlobalPlayerData.S.IsStoryMode();

            // Statistics count main and optional quests in story modes, and generated quests in
            // SURVIVAL2.
            if (bIsStoryMode || (GlobalPlayerData.S.CurrentGameMode == GameModes.SURVIVAL2 && questTask.IsGeneratedQuest))
			{
				if (questTask.IsPrimaryQuest)
				{
					Statistics.OnCompletedMainTask(questTask);
				}
				else
				{
					Statistics.OnCompletedOptionalTask(questTask);
				}

				if (bIsStoryMode)
				{
					if (questTask.IsPrimaryQuest)
					{
						if (questTaskDescriptor.IsFinalPrimaryQuest)
						{
							bool bIsTutorialMode = GlobalPlayerData.S.CurrentGameMode == GameModes.TUTORIAL;

							if (!bIsTutorialMode)
							{
								string eventName = GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2 ? "Story2 mode completed" : "Story mode completed";
								
								UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, (Dictionary<string, object>)null);
							}

                            if (hud != null)
							{
								hud.ShowCheckpointSaveIndicator();
							}
							
							// Helper data, game data and then a checkpoint are saved before any
							// way back to the menu is offered.
							FPSPlayer.Instance.SaveHelperData();
							
							// Force game data synchronization
							GameClient.S.saveData();
							
							// Either game or tutorial mode final quest, regardless of activated game mode
							GameClient.S.SaveCheckpoint(true, true);
							
							// Return to main menu callback
							System.Action returnCallback = delegate()
							{
								UIFade.AddToScene();
	
								LoadingScreenController.ResetSavedIndicatorDegrees = true;
								LoadingScreenController.AddToScene();
								LoadingScreenController.Instance.PanelDepth = 205;

								Application.LoadLevelAsync("start");
							};
							
							// The tutorial finale unlocks story mode, grants the first-completion
							// skill point reward only once, pauses time with a time scale of 0 and
							// passes returnCallback to the flashback.
							if (bIsTutorialMode)
							{
								// Force tutorial completion / recipes unlock
								GlobalPlayerData.S.IsCurrentTutorialModeCompleted = true;
								
								// Usually player has already unlocked story mode, but just to be safe
								GlobalPlayerData.S.UnlockGameMode(GameModes.STORY);

								if (!GlobalPlayerData.S.WasTutorialModeCompleted)
								{
									// Give initial skill points
									GlobalPlayerData.S.SkillPoints += GameSettings.S.TutorialModeFinishingSkillPointsReward;
																
									GlobalPlayerData.S.WasTutorialModeCompleted = true;
								}
								
								GlobalPlayerData.S.SaveData();
								
								// For the flash back pause things
								Time.timeScale = 0;
								
								// Game will be returned to purgatory as soon as this screen fades out
								hud.ShowFlashBack("Tutorial", FlashbackTypes.TUTORIAL, returnCallback);

								return true;
							}
							else
							{
								// In this branch bIsTutorialMode is false, so the box is YES_NO
								// with the story end message, and its left No button runs
								// returnCallback.
								UIMessageBoxSettings mboxSettings = new UIMessageBoxSettings();

								mboxSettings.Mode = (UIMessageBox.Modes)(bIsTutorialMode ? UIMessageBox.Modes.OK : UIMessageBox.Modes.YES_NO);
								mboxSettings.Message = Locale.Instance.Get(bIsTutorialMode ? "UI/TutorialModeEndMessage" : "UI/STORYModeEndMessage");
								mboxSettings.LeftButtonText = Locale.Instance.Get(bIsTutorialMode ? "UI/Global/Ok" : "UI/Global/No");

								if (!bIsTutorialMode)
								{
									mboxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
								}

								mboxSettings.OnLeftButtonClick = returnCallback;

								UIMessageBox.Show(mboxSettings);
							}
						}
					}
				}
			}
			
			return true;
		}

		return false;
	}
	
    /// <summary>
    /// Uploads the high score and reports the achievement of every completed global task that has a
    /// non-empty achievement ID; all of this is skipped when the platform service is unavailable.
    /// </summary>
    public void SynchronizeGameCenterData()
    {
		// No internet connection - abort score / achievements reporting
        if (!GameClient.IsGameCenterAvailable)
        {
            return;
        }
		
		ReportGameCenterHighscore();

	    GlobalPlayerData gpd = GlobalPlayerData.S;

        List<GlobalTaskDescriptor> globalDescriptors = GlobalTasksSettings.S.GetDescriptorsForAllGameModes();

        if (globalDescriptors != null)
        {
            for (int j = 0; j < globalDescriptors.Count; j++)
            {
                GlobalTaskDescriptor globalDescriptor = globalDescriptors[j];

                string achievementID = globalDescriptor.SteamID;
			
                if (achievementID.Length > 0 && gpd.IsGlobalTaskCompleted(globalDescriptor.GlobalTaskID))
                {
                  	reportSteamAchievement(achievementID);
                }
            }
        }
	}
	
	public void ReportGameCenterHighscore()
	{
	    if (!GameClient.IsGameCenterAvailable)
		{
			return;
        }
        
        // The high score is the total of skill points ever collected.
        SteamManager.UploadScore(PlayerStatistics.TotalCollectedSkillPoints);
	}

	/// <summary>
	/// Reports one global task's achievement when the service is available and the descriptor has
	/// an achievement ID.
	/// </summary>
	public void ReportGameCenterAchievement(int globalTaskID)
	{
        GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(globalTaskID);

        string achievementID = descriptor.SteamID;
		
		if (GameClient.IsGameCenterAvailable && achievementID.Length > 0)
		{   
            reportSteamAchievement(achievementID);
		}
	}

    /// <summary>
    /// Sets the achievement through the Steamworks user stats API.
    /// </summary>
    private void reportSteamAchievement(string id)
    {
        bool bAchievementReportSuccess = SteamUserStats.SetAchievement(id);
    }

    /// <summary>
    /// The score and achievement report callbacks only log failures.
    /// </summary>
    private void onGameCenterScoreReport(bool bSuccess)
    {
        if (!bSuccess)
        {
            Debug.LogError("GameCenter score reporting has failed!");
        }
    }

    private void onGameCenterProgressReport(bool bSuccess)
    {
        if (!bSuccess)
        {
            Debug.LogError("GameCenter achievement reporting has failed!");
        }
    }
	
	
	/// <summary>
	/// Adds a clone of the artifact descriptor to the inventory and runs the pickup callback
	/// without a second addition. Returns the inventory item that AddItem produced.
	/// </summary>
	public Item PickupArtifact(int artifactID, System.Action<ItemsStorage.AdditionStatus> soundCallback)
	{
		ArtifactItem itemDescriptor = ArtifactsDescriptions.S.GetItemByID(artifactID);
				
		Item reward = null;
		
		ItemsStorage.AdditionStatus status = Inventory.AddItem(itemDescriptor.Clone(), out reward);
		
		PickupArtifactCallback(itemDescriptor, status, soundCallback, false);

		return reward;
	}

	/// <summary>
	/// On success, notifies the FPS player of one picked-up artifact. With shouldAdd the descriptor
	/// itself is added, and a status that differs from the first one is logged as a
	/// desynchronization. soundCallback is invoked with the original status in every case and must
	/// not be null.
	/// </summary>
	public void PickupArtifactCallback(ArtifactItem itemDescriptor, ItemsStorage.AdditionStatus status, System.Action<ItemsStorage.AdditionStatus> soundCallback, bool shouldAdd)
	{
		if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
			FPSPlayer.Instance.OnItemPickup(itemDescriptor, 1, true);

			if (shouldAdd && itemDescriptor != null)
			{
				ItemsStorage.AdditionStatus newStatus = Inventory.AddItem(itemDescriptor);

				if (newStatus != status)
				{
					Debug.LogError("DeSynchronization between server and client on item pickup");
				}
			}
		}

		soundCallback(status);
	}

	#endregion

	#region TASK BOARD

	/// <summary>
	/// Moves the board to a location when locationID is not negative, refreshes it, passes slots to
	/// refreshingCallback and then calls doneCallback.
	/// </summary>
	public void RefreshContractBoard(int locationID, System.Action<TaskData> refreshingCallback, System.Action doneCallback)
	{
		if (locationID >= 0)
		{
			tasksManager.contractsBoard.SetLocation(locationID);
		}
		
		tasksManager.contractsBoard.RefreshTasks();
							
		DoneRefreshingCallback(refreshingCallback);

		if (doneCallback != null)
		{
			doneCallback();
		}
	}

	/// <summary>
	/// Passes board slots to refreshingCallback up to ContractsLimit. bNoTakenTasks is true when
	/// TakenTasksCount is above zero, and in that case only slot 0 is passed.
	/// </summary>
	public void DoneRefreshingCallback(System.Action<TaskData> refreshingCallback)
	{
		bool bNoTakenTasks = tasksManager.contractsBoard.TakenTasksCount > 0;

		for (int i = 0; i < tasksManager.contractsBoard.ContractsLimit; i++)
		{
			TaskData td = tasksManager.contractsBoard[i];

			if (refreshingCallback != null)
			{
				refreshingCallback(td);
			}

			if (bNoTakenTasks)
			{
				break;
			}
		}
	}

	#endregion
	
	#region PLASM

	/// <summary>
	/// Equipping takes the collector's capacity and multiplier, and unequipping restores the game
	/// defaults; both reset the current plasm to zero.
	/// </summary>
	public void EquipPlasmCollector(PlasmCollectorItem item)
	{
		PlayerData.MaxPlasm = item.MaxPlasm;
		PlayerData.PlasmMultiplier = item.Multiplicator;
		PlayerData.CurrentPlasm = 0;
	}

	public void UnEquipPlasmCollector(PlasmCollectorItem item)
	{
		PlayerData.MaxPlasm = GameSettings.S.DefaultPlasmMax;
		PlayerData.PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;
		PlayerData.CurrentPlasm = 0;
	}

	/// <summary>
	/// Converts plasm into the exchange amount of experience or in-game money that PlayerData
	/// provides, then empties it; an unlisted exchange type still empties it.
	/// </summary>
	public void ExchangePlasm(PlasmExchangeTypes plasmaExchangeType)
	{
		switch (plasmaExchangeType)
		{
			case PlasmExchangeTypes.EXPERIENCE:
			{
				PlayerData.AddExperience(PlayerData.PlasmaToExperienceExchangeValue);
                break;
			}

			case PlasmExchangeTypes.SOFT_CURRENCY:
			{
				PlayerData.AddMoney(Item.CurrencyTypes.Ingame, PlayerData.PlasmaToSoftCurrencyExchangeValue);
                break;
			}
		}

		PlayerData.CurrentPlasm = 0;
	}

	#endregion PLASM

	#region DIE

	/// <summary>
	/// Records a death: optionally resets characteristics, reduces plasma and registers the death
	/// at the location.
	/// </summary>
	public void Die(int locID, DeathDescription desc, bool bResetCharacterisitcs)
	{
        if (bResetCharacterisitcs)
        {
            PlayerData.ResetCharacteristics();
        }

        PlayerData.ReducePlasmaAfterDeath();

        PlayerData.AddDeath(locID, desc);
	}

	#endregion DIE

	#region DEATH DROP

	/// <summary>
	/// Moves the inventory into a dropped storage at the death position and creates a
	/// RECOVER_INVENTORY task with the bag recovery time. Nothing is dropped, and the task is null,
	/// when there is no unslotted non-VIP item; otherwise every inventory item is added to the
	/// storage. The storage's server ID is the dropped inventory index held in the task's
	/// UserIndex.
	/// </summary>
	public DroppedItemsStorage dropInventoryItems(Vector3 position, Vector3 eulerAngles, out TaskData recoverInventoryTask)
	{
	    int backpacksCount = 0;

        // Count non-VIP items
	    for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
	    {
	        Item checkedItem = Inventory[i];

            // backpacksCount counts unslotted items that are not VIP cards.
            if (checkedItem.SlotID == 0 && checkedItem.Type != Item.Types.VIP)
            {
                backpacksCount++;
            }
	    }

        if (backpacksCount == 0)
        {
            recoverInventoryTask = null;

            return null;
        }
		
		recoverInventoryTask = new TaskData(this, LoadedLocationID, TaskTypes.RECOVER_INVENTORY, -1, 0);

		recoverInventoryTask.TimeLimit = GameSettings.S.PlayerBagRecoveryTime;
		recoverInventoryTask.UserIndex = FPSPlayer.Instance.getAvailableDroppedInventoryIndex();

		DroppedItemsStorage dis = new DroppedItemsStorage();

		dis.WeightLimit = int.MaxValue;

		dis.SpawnPosition = position;

		dis.EulerAngles = eulerAngles;

		dis.ServerID = recoverInventoryTask.UserIndex;

		for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
		{
			Item item = Inventory[i];

			dis.AddItem(item);
		}

		tasksManager.AddTask(recoverInventoryTask);
		
		Debug.Log("Player dropped " + dis.ItemsCount + " inventory items");

		return dis;
	}

	#endregion DEATH DROP

	/// <summary>
	/// Writes the version byte, the object count and one record per object. Destroyed objects are
	/// flushed first, because SpecialObject.Save reads the transform of its GameObject.
	/// </summary>
	public void SaveSpecialObjects(BinaryWriter writer)
	{
		FlushSpecialObjects();

		writer.Write(specialObjectsDataVersion);

		int count = SpecialObjects.size;

		writer.Write(count);

		for (int i = 0; i < count; i++)
		{
			SpecialObjects[i].Save(writer);
		}
	}

	/// <summary>
	/// Reads the layout that SaveSpecialObjects writes and appends each successfully loaded object,
	/// without clearing the existing entries. A loaded object is parented into the world when G and
	/// MasterSpawner exist; otherwise it is deactivated.
	/// </summary>
	public void LoadSpecialObjects(BinaryReader reader)
	{
		// The version byte is read only to advance the stream.
		byte version = reader.ReadByte();

		int objectsCount = reader.ReadInt32();
		
		for (int i = 0; i < objectsCount; i++)
		{
			SpecialObject specialObject = new SpecialObject();

			if (specialObject.Load(reader))
			{
				SpecialObjects.Add(specialObject);

				if (G.S != null && MasterSpawner.S != null)
				{
					// Special objects will be parented to proper spawn correctly during world load
					specialObject.go.transform.parent = G.S.GetObjectParent(specialObject.go);
				}
				else
				{
					specialObject.go.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every registered object that is still alive and empties the list.
	/// </summary>
	public void DropSpecialObjects()
	{
		for (int i = 0; i < SpecialObjects.size; i++)
		{
			if (SpecialObjects[i].go != null)
			{
				GameObject.Destroy(SpecialObjects[i].go);
			}
		}

		SpecialObjects.Clear();
	}
	
	#region ADD_SPECIAL_ITEM
	
	// bChangeStatistics - only works for experience and skill points - determines if will change player statistics or not 
	public void AddSpecialItem(Item item, bool bShowPopupMessage = false, bool bChangeStatistics = true)
	{
		// Applies a special item's effect instead of storing it, so the item must be a
		// SpecialItem. Extensions are installed, and currencies, experience and plasm are added
		// using item.Amount. bShowPopupMessage reaches only crystals, gold tokens and skill
		// points.
		SpecialItem specialItem = (SpecialItem)item;

        switch (specialItem.SpecialType)
        {
			case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
			{
				installExtension(specialItem);

				break;
			}

			case SpecialItem.Types.CRYSTALS:
			{
				PlayerData.AddCrystals(item.Amount, bShowPopupMessage);
				
				break;
			}

			case SpecialItem.Types.EXPERIENCE:
			{
				PlayerData.AddExperience(item.Amount);

				break;
			}

			case SpecialItem.Types.GOLD_TOKENS:
			{
				PlayerData.AddGoldTokens(item.Amount, bShowPopupMessage);
				
				break;
			}

			case SpecialItem.Types.HARD_CURRENCY:
			{
				PlayerData.AddMoney(Item.CurrencyTypes.Real, item.Amount);

				break;
			}

			case SpecialItem.Types.PLASM:
			{
				PlayerData.AddPlasm(item.Amount);

				break;
			}

			case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
			{
                installExtension(specialItem);

                break;
			}

			case SpecialItem.Types.SKILL_POINTS:
			{
				PlayerData.AddSkillPoints(item.Amount, false, bChangeStatistics);

                if (HUD.Instance != null && bShowPopupMessage)
                {
                    HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + item.Amount, 1,
                        UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
                }

				break;
			}

			case SpecialItem.Types.SOFT_CURRENCY:
			{
				PlayerData.AddMoney(Item.CurrencyTypes.Ingame, item.Amount);

				break;
			}
        }
	}

    /// <summary>
    /// Registers an extension and applies it to the first matching device in the inventory.
    /// Detector extensions may add interference resistance, add to pelengation distance and extend
    /// the supported anomaly property and monster ID lists without duplicates; collector extensions
    /// raise MaxPlasm. Without a device, only the registration happens.
    /// </summary>
    private void installExtension(SpecialItem specialItem)
    {
        switch (specialItem.SpecialType)
        {
            case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
            {
                PlayerData.RegisterInstalledExtension(specialItem.ID);

                // Applying character modifications
                List<Item> detectorItems = Inventory.GetItemsByType(Item.Types.ANOMALY_DETECTOR);

                if (detectorItems != null && detectorItems.Count > 0)
                {
                    AnomalyDetectorItem detector = (AnomalyDetectorItem)detectorItems[0];

                    if (detector != null)
                    {
                        if (specialItem.DoesAnomalyDetectorResistInterference)
                        {
                            detector.DoesResistInterference = true;
                        }

                        detector.PelengationDistance += specialItem.AnomalyDetectorPelengationDistanceBoost;

                        for (int i = 0; i < specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count; i++)
                        {
                            int anomalyPropertyIdentifier = specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers[i];

                            if (!detector.SupportedAnomalyPropertyIdentifiers.Contains(anomalyPropertyIdentifier))
                            {
                                detector.SupportedAnomalyPropertyIdentifiers.Add(anomalyPropertyIdentifier);
                            }
                        }

                        for (int i = 0; i < specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count; i++)
                        {
                            int monsterIdentifier = specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers[i];

                            if (!detector.SupportedMonsterIdentifiers.Contains(monsterIdentifier))
                            {
                                detector.SupportedMonsterIdentifiers.Add(monsterIdentifier);
                            }
                        }
                    }
                }

                break;
            }

            case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
            {
                PlayerData.RegisterInstalledExtension(specialItem.ID);

                // Applying user modifications
                List<Item> collectorItems = Inventory.GetItemsByType(Item.Types.PLASM_COLLECTOR);

                if (collectorItems != null && collectorItems.Count > 0)
                {
                    PlasmCollectorItem collector = (PlasmCollectorItem)collectorItems[0];

                    if (collector != null)
                    {
                        collector.MaxPlasm += specialItem.PlasmaCollectorLimitBoost;
                    }
                }

                break;
            }
        }
    }

	/// <summary>
	/// None is refused here, matching the None rule in SpecialObject.Save and Load.
	/// </summary>
	public void RegisterSpecialObject(GameObject obj, SpecialObjectType type)
	{
		if (type == SpecialObjectType.None)
		{
			Debug.LogError("Type None is not supported for Special Objects");
			return;
		}

		SpecialObjects.Add(new SpecialObject(obj, type));
	}

	/// <summary>
	/// Unity's overloaded equality makes a destroyed GameObject compare equal to null, so such
	/// entries are removed here, and the index steps back after each removal.
	/// </summary>
	public void FlushSpecialObjects()
	{
		for (int i = 0; i < SpecialObjects.size; i++)
		{
			if (SpecialObjects[i].go == null)
			{
				SpecialObjects.RemoveAt(i);

				i--;
			}
		}
	}

	#endregion ADD_SPECIAL_ITEM
}
