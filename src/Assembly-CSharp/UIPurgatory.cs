/*
 * Runs the screen between playthroughs, where the player spends skill points on skills and on shop
 * entries unlocked by survived days. Awake localizes the static labels and wraps six list views;
 * Start fills those lists, computes the cheapest listed price and looks for an existing
 * withdrawal-only, non-expiring warehouse. PurchaseSkill and PurchaseItem check the point balance,
 * grant the purchase, refill the lists, recompute minPrice and play a flying-icon animation.
 * Leaving goes through onReturnToGameButtonClick, showSpecialWarehouseNotification and
 * returnToGame, which saves and sets gameLoadingTime so that LateUpdate later loads the next
 * scene.
 */
using UnityEngine;

public class UIPurgatory : CachedMonoBehaviour
{
	/// <summary>
	/// Set in Awake and reset to null in OnDestroy.
	/// </summary>
	public static UIPurgatory Instance { get; private set; }
	
	public UISprite Hilight;
	public UILabel HeaderLabel;
	public UILabel PlaythroughPointsLabel;
	public UILabel PointsLabel;
	public UILabel LeftHeaderLabel;
	public UILabel RightHeaderLabel;

	public UILabel PowerSkillsTitleLabel;
	public UILabel SurvivalSkillsTitleLabel;
	public UILabel WeaponSkillsTitleLabel;

	public UILabel ShopItemsTitleLabel;
	public UILabel ShopRecipesTitleLabel;
	public UILabel ShopWeaponsTitleLabel;

	public UILabel NoPowerSkillsLabel;
	public UILabel NoSurvivalSkillsLabel;
	public UILabel NoWeaponSkillsLabel;

	public UILabel NoShopItemsLabel;
	public UILabel NoShopRecipesLabel;
	public UILabel NoShopWeaponsLabel;
	
	public UICustomButton ReturnToGameButton;
	public UIListView PowerSkillsListView;
	public UIListView SurvivalSkillsListView;
	public UIListView WeaponSkillsListView;
	public UIListView ShopItemsListView;
	public UIListView ShopRecipesListView;
	public UIListView ShopWeaponsListView;
	public UIPanel AnimationPanel;
	public GameObject AnimatedShopItemPrefab;
	
	UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator> powerSkillsList;
	UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator> survivalSkillsList;
	UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator> weaponSkillsList;
	UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator> shopItemsList;
	UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator> shopRecipesList;
	UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator> shopWeaponsList;

	/// <summary>
	/// Found in Start or created on the first item grant in givePlayerItem; whether it is non-null
	/// also decides if the warehouse warning is shown on leaving.
	/// </summary>
	ItemsStorage SpecialWarehouse = null;
	/// <summary>
	/// Created on the first purchase animation and reused for every later one.
	/// </summary>
	AnimatedShopItem animatedShopItem = null;
	/// <summary>
	/// Zero while the screen is open, set by returnToGame to the load time, then float.MaxValue
	/// once the load has been requested, so LateUpdate loads the scene only once.
	/// </summary>
	float gameLoadingTime = 0;
	/// <summary>
	/// Realtime before which hotkeys are ignored; each handled key pushes it 0.3 seconds ahead so a
	/// held key does not fire every frame.
	/// </summary>
	float nextHotKeyTime = 0;
	string hilightColor = string.Empty;
	/// <summary>
	/// Scratch buffer reused by fillShopList to collect and sort entries before they are added to a
	/// list.
	/// </summary>
	BetterList<UIPurgatoryShopItemConfigurator> tempItemsList = new BetterList<UIPurgatoryShopItemConfigurator>();
	/// <summary>
	/// Cheapest cost over all six lists, or -1 when every list is empty.
	/// </summary>
	int minPrice = -1;

	public bool Visible
	{
		set
		{
			CachedGameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Orders entries by ascending CostInSkillPoints, used for the recipes list; costs 5, 2, 8 sort
	/// to 2, 5, 8.
	/// </summary>
	static int ShopItemsConfiguratorsComparator(UIPurgatoryShopItemConfigurator data, UIPurgatoryShopItemConfigurator anotherData)
	{
		if (data.ShopData.CostInSkillPoints < anotherData.ShopData.CostInSkillPoints)
			return -1;
		
		if (data.ShopData.CostInSkillPoints > anotherData.ShopData.CostInSkillPoints)
			return 1;
		
		return 0;
	}

	/// <summary>
	/// Ranks non-SET entries as 0 and SET entries as 1, so single items sort before sets; entries
	/// of the same kind compare equal.
	/// </summary>
	static int WeaponsComparator(UIPurgatoryShopItemConfigurator data, UIPurgatoryShopItemConfigurator anotherData)
	{
		int firstValue = (data.ShopData.Type == DayShopData.EntityTypes.SET) ? 1 : 0;
		int secondValue = (anotherData.ShopData.Type == DayShopData.EntityTypes.SET) ? 1 : 0;

		if (firstValue < secondValue)
			return -1;
		
		if (firstValue > secondValue)
			return 1;
		
		return 0;
	}
	
	void Awake()
	{
		Instance = this;

		// Encoded once and used as NGUI colour markup "[color]text[-]" around numbers in the
		// labels.
		this.hilightColor = NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor);

		// resize panel with blinking hilight
		this.Hilight.width = UIRoot.Root.activeWidth;
		this.Hilight.height = UIRoot.Root.activeHeight;

		this.HeaderLabel.text = Locale.Instance.Get("UI/Purgatory/Header");
		this.LeftHeaderLabel.text = Locale.Instance.Get("UI/Purgatory/SkillsHeader");
		this.RightHeaderLabel.text = Locale.Instance.Get("UI/Purgatory/ItemsHeader");
		
		// Survived days and earned points are coloured and passed as the two format arguments of
		// the localized line.
		string daysText = "[" + this.hilightColor + "]" + GameClient.player.PlayerData.LastPlaythroughSurvivedDays + "[-]"; 
		string skillsText = "[" + this.hilightColor + "]" + GameClient.player.PlayerData.LastPlaythroughSkillsPoints + "[-]"; 
		this.PlaythroughPointsLabel.text = string.Format(Locale.Instance.Get("UI/Purgatory/PlaythorughInfo"), daysText, skillsText);
		
		this.PowerSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/PowerSkillsHeader");
		this.SurvivalSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/SurvivalSkillsHeader");
		this.WeaponSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/WeaponSkillsHeader");
		
		this.ShopItemsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/ShopItemsHeader");
		this.ShopRecipesTitleLabel.text = Locale.Instance.Get("UI/Purgatory/ShopRecipesHeader");
		this.ShopWeaponsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/ShopWeaponsHeader");

		this.NoPowerSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoPowerSkills");
		this.NoSurvivalSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoSurvivalSkills");
		this.NoWeaponSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoWeaponSkills");
		this.NoShopItemsLabel.text = Locale.Instance.Get("UI/Purgatory/NoShopItems");
		this.NoShopRecipesLabel.text = Locale.Instance.Get("UI/Purgatory/NoShopRecipes");
		this.NoShopWeaponsLabel.text = Locale.Instance.Get("UI/Purgatory/NoShopWeapons");

		this.powerSkillsList = new UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator>(this.PowerSkillsListView);
		this.survivalSkillsList = new UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator>(this.SurvivalSkillsListView);
		this.weaponSkillsList = new UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator>(this.WeaponSkillsListView);
		this.shopItemsList = new UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator>(this.ShopItemsListView);
		this.shopRecipesList = new UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator>(this.ShopRecipesListView);
		this.shopWeaponsList = new UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator>(this.ShopWeaponsListView);

		// Shown at 100% here and destroyed on the first LateUpdate, because gameLoadingTime is
		// still 0 then.
		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.Percent = 100;

		// Unsubscribed in OnDestroy.
		UICamera.onScreenResize += onScreenResize;
	}
	
	void Start()
	{
		this.ReturnToGameButton.Text = Locale.Instance.Get("UI/Purgatory/ReturnToGame");
		this.ReturnToGameButton.onClickAction = onReturnToGameButtonClick; 

		// Lists must be filled first, because updateMinPrice reads their contents.
		this.updateAllLists();
		this.updateMinPrice();

		// need to find special warehouse
		if (this.SpecialWarehouse == null)
		{
			// Takes the first registered warehouse that is both withdrawal-only and non-expiring.
			for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; ++i)
			{
				ItemsStorage warehouse = WarehouseTrigger.AllWarehouses[i].Warehouse;

				if (warehouse.bWithdrawalOnly && warehouse.bNoExpiration)
				{
					this.SpecialWarehouse = warehouse;
					break;
				}
			}
		}
	}

	void LateUpdate()
	{
		UnityEngine.Screen.lockCursor = false;

		// Hotkeys are handled only after the cooldown, while no window animates and input is not
		// blocked.
		if ((UnityEngine.Time.realtimeSinceStartup >= this.nextHotKeyTime) && (UIWindowsManager.IsAnimating == false) && (UI.IsInputBlocked == false))
		{
			HotKeySettingsData HotKeySettings = GlobalPlayerData.S.HotKeySettings;
			bool bMessageBox = (UIWindowsManager.TopWindow != null) && (UIWindowsManager.TopWindow.GetWindowType() == typeof(UIMessageBox));

			// Confirm closes an OK-mode message box; Escape sends a back action to a non-embedded
			// top window that is not a message box.
			if (Input.GetKey(HotKeySettings.Confirm.Code) && bMessageBox && (UIMessageBox.settings.Mode == UIMessageBox.Modes.OK))
			{
				UIWindowsManager.CloseWindow(UIWindowsManager.TopWindow, UIWindow.AnimationTypes.FADE_AND_SCALE, false);
				this.nextHotKeyTime = UnityEngine.Time.realtimeSinceStartup + 0.3f;
			}
			else if (Input.GetKey(HotKeySettings.Escape.Code) && (UIWindowsManager.TopWindow != null) && (UIWindowsManager.TopWindow.IsEmbedded() == false) && (bMessageBox == false))
			{
				UIWindowsManager.TopWindow.OnAndroidBackButtonClick();
				this.nextHotKeyTime = UnityEngine.Time.realtimeSinceStartup + 0.3f;
			}
		}

		// While gameLoadingTime is 0 any loading screen is destroyed, which removes the one from
		// Awake. After returnToGame it is non-zero, so the new loading screen survives until the
		// delay passes.
		if (this.gameLoadingTime == 0 && LoadingScreenController.Instance != null)
		{
			// initial loading of the scene is over, close loading screen
			Object.Destroy(LoadingScreenController.Instance.CachedGameObject);
		}
		else if (this.gameLoadingTime != 0 && UnityEngine.Time.realtimeSinceStartup >= this.gameLoadingTime)
		{
			// player leaves the scene, we show loading screen and load next scene
			this.gameLoadingTime = float.MaxValue;
			// Realtime can never reach float.MaxValue, so this branch runs once.
			GameClient.S.LoadScene(Useful.GetSceneNameToLoad());
		}

		// Rebuilt every frame so the balance reflects purchases at once.
		string pointsText = "[" + this.hilightColor + "]" + GlobalPlayerData.S.SkillPoints.ToString() + "[-]"; 
		this.PointsLabel.text = string.Format(Locale.Instance.Get("UI/Purgatory/CollectedPoints"), pointsText);
	}

	void OnDestroy()
	{
		UICamera.onScreenResize -= onScreenResize;
		Instance = null;
	}

	/// <summary>
	/// Item entries are split into a non-weapon list and a weapon list; SET entries land in one of
	/// those two, and recipes get their own list.
	/// </summary>
	void updateAllLists()
	{
		this.fillSkillsList(Skill.Groups.POWER);
		this.fillSkillsList(Skill.Groups.SURVIVAL);
		this.fillSkillsList(Skill.Groups.WEAPON);
		
		this.fillShopList(DayShopData.EntityTypes.ITEM, false);
		this.fillShopList(DayShopData.EntityTypes.ITEM, true);
		this.fillShopList(DayShopData.EntityTypes.RECIPE, false);
	}

	/// <summary>
	/// Rebuilds one skill list, optionally keeping its scroll position across a refill after a
	/// purchase, then shows the group's empty label when no skill was added.
	/// </summary>
	void fillSkillsList(Skill.Groups skillGroup, bool bSaveScrollingPosition = false)
	{
		MapTypes currentMapType = Useful.GetCurrentMapType();
		
		UIList<UIPurgatorySkillItem, UIPurgatorySkillItemConfigurator> currentList = null;
		switch (skillGroup)
		{
			case Skill.Groups.POWER: currentList = this.powerSkillsList; break;
			case Skill.Groups.SURVIVAL: currentList = this.survivalSkillsList; break;
			case Skill.Groups.WEAPON: currentList = this.weaponSkillsList; break;
		}

		if (bSaveScrollingPosition)
			currentList.SaveScrollingPosition();
		
		// Kept locked during the clear and refill and unlocked only after the scroll position is
		// restored.
		currentList.IsLocked = true;
		currentList.Clear();

		for (int i = 0; i < PlayerSkills.S.SkillsList.Count; ++i)
		{
			// Filtered out: other groups, already learned skills, skills locked by player level or
			// prerequisite, and skills that do not support the current map type.
			Skill tempSkill = PlayerSkills.S.SkillsList[i];
			if (tempSkill.Group != skillGroup)
				continue;
			
			// add only unlocked skills
			if (GlobalPlayerData.S.IsSkillLearned(tempSkill.ID))
				continue;
			if (tempSkill.IsLockedByPlayerLevel(GameClient.player))
				continue;
			if (tempSkill.IsLockedByPrerequisiteSkill(GameClient.player))
				continue;
			
			if (tempSkill.SupportedMapTypes.Contains(currentMapType) == false)
				continue;
			
			UIPurgatorySkillItemConfigurator configurator = new UIPurgatorySkillItemConfigurator();
			configurator.CurrentSkill = tempSkill;
			// The skill object itself serves as the entry's unique identifier.
			configurator.UniqueID = tempSkill;
			currentList.Add(configurator);
		}
		
		if (bSaveScrollingPosition)
			currentList.RestoreScrollingPosition();

		currentList.IsLocked = false;

		switch (skillGroup)
		{
			case Skill.Groups.POWER: this.NoPowerSkillsLabel.Visible = (currentList.ItemsCount == 0); break;
			case Skill.Groups.SURVIVAL: this.NoSurvivalSkillsLabel.Visible = (currentList.ItemsCount == 0); break;
			case Skill.Groups.WEAPON: this.NoWeaponSkillsLabel.Visible = (currentList.ItemsCount == 0); break;
		}
	}

	/// <summary>
	/// Collects shop entries from day 0 through the survived-days record inclusive, stopping at the
	/// first day with no data; a record of 3 scans days 0, 1, 2 and 3.
	/// </summary>
	void fillShopList(DayShopData.EntityTypes entitiesType, bool bAllowWeapons, bool bSaveScrollingPosition = false)
	{
		this.tempItemsList.Clear();

		UIList<UIPurgatoryShopItem, UIPurgatoryShopItemConfigurator> currentList = null;
		switch (entitiesType)
		{
			// For ITEM, bAllowWeapons chooses between the weapons list and the plain items list.
			case DayShopData.EntityTypes.ITEM: currentList = bAllowWeapons ? this.shopWeaponsList : this.shopItemsList; break;
			case DayShopData.EntityTypes.RECIPE: currentList = this.shopRecipesList; break;
		}

		if (bSaveScrollingPosition)
			currentList.SaveScrollingPosition();

		currentList.IsLocked = true;
		currentList.Clear();
		
		for (int day = 0; day <= GameClient.player.PlayerStatistics.SurvivedDaysRecord; ++day)
		{
			DayData data = DayBonusesData.S[day];
			if (data == null)
				break;
			
			for (int i = 0; i < data.ShopItemsList.Count; ++i)
			{
				DayShopData shopData = data.ShopItemsList[i];
				// An entry is kept when its type matches, or when it is a SET and ITEM entries are
				// requested.
				if ((shopData.Type != entitiesType) && ((shopData.Type != DayShopData.EntityTypes.SET) || (entitiesType != DayShopData.EntityTypes.ITEM)))
					continue;

				// skip already purchased items
				if (GameClient.player.PlayerData.PurchasedBonusesHash.Contains(shopData.ID))
					continue;

				// need to know is current item weapon or not
				if (shopData.Type == DayShopData.EntityTypes.ITEM)
				{
					// Lookup falls back from shop items to artifact descriptions.
					Item currentItem = ShopsManager.S.GetAnyShopItem(shopData.EntityID);
					if (currentItem == null)
						currentItem = ArtifactsDescriptions.S.GetItemByID(shopData.EntityID);
					
					// An item goes to the weapons list only when it is a weapon, and to the items
					// list only when it is not.
					if ((currentItem.Type == Item.Types.WEAPON) != bAllowWeapons)
						continue;
				}
				else if (shopData.Type == DayShopData.EntityTypes.SET)
				{
					// we must determine does set contain weapon or not
					bool bSetContainsWeapons = false;

					// A set counts as a weapon set if any of its ITEM parts is a weapon; recipe
					// parts are not checked.
					for (int id = 0; id < shopData.SetItems.Count; ++id)
					{
						DayShopData itemData = shopData.SetItems[id];
						if (itemData.Type == DayShopData.EntityTypes.ITEM)
						{
							Item currentItem = ShopsManager.S.GetAnyShopItem(itemData.EntityID);
							if (currentItem == null)
								currentItem = ArtifactsDescriptions.S.GetItemByID(itemData.EntityID);

							if (currentItem.Type == Item.Types.WEAPON)
							{
								bSetContainsWeapons = true;
								break;
							}
						}
					}

					if (bSetContainsWeapons != bAllowWeapons)
						continue;
				}
				
				UIPurgatoryShopItemConfigurator configurator = new UIPurgatoryShopItemConfigurator();
				configurator.ShopData = shopData;
				configurator.UniqueID = configurator.ShopData;
				this.tempItemsList.Add(configurator);
			}
		}

		// Recipes are sorted by cost and the weapons list puts sets after single items; the plain
		// items list keeps day order.
		if (entitiesType == DayShopData.EntityTypes.RECIPE)
		{
			this.tempItemsList.Sort(ShopItemsConfiguratorsComparator);
		}
		else
		{
			if (bAllowWeapons)
				this.tempItemsList.Sort(WeaponsComparator);
		}
		
		// Only the first size slots of the buffer hold entries, so the loop stops at size.
		for (int itemIndex = 0; itemIndex < this.tempItemsList.size; ++itemIndex)
			currentList.Add(this.tempItemsList.buffer[itemIndex]);
		
		if (bSaveScrollingPosition)
			currentList.RestoreScrollingPosition();

		currentList.IsLocked = false;

		switch (entitiesType)
		{
			case DayShopData.EntityTypes.ITEM: 
				if (bAllowWeapons)
					this.NoShopWeaponsLabel.Visible = (currentList.ItemsCount == 0);
				else
					this.NoShopItemsLabel.Visible = (currentList.ItemsCount == 0);
				break;
			case DayShopData.EntityTypes.RECIPE: 
				this.NoShopRecipesLabel.Visible = (currentList.ItemsCount == 0);
				break;
		}
	}
	
	/// <summary>
	/// Returns false after an OK message when points are short, or when any grant returns null; in
	/// both cases no points are deducted. On success it deducts the cost, records the purchase,
	/// refreshes the lists and animates.
	/// </summary>
	public bool PurchaseItem(UIPurgatoryShopItem control, DayShopData data)
	{
		if (GlobalPlayerData.S.SkillPoints < data.CostInSkillPoints)
		{
			UIMessageBox.Show(new UIMessageBoxSettings {
				Mode = UIMessageBox.Modes.OK,
				Message = Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"),
				LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
			});
			
			return false;
		}

		// Set only for a single ITEM; for a SET it stays false, so the refill below targets the
		// plain items list.
		bool bWeapon = false;
		string textureName = string.Empty;
		
		switch (data.Type)
		{
			case DayShopData.EntityTypes.ITEM:
			{
				Item item = this.givePlayerItem(data);
				if (item == null)
					return false;

				bWeapon = (item.Type == Item.Types.WEAPON);
				textureName = item.IconName;
				break;
			}
			case DayShopData.EntityTypes.RECIPE:
			{
				Item item = this.givePlayerRecipe(data);
				if (item == null)
					return false;

				textureName = item.IconName;
				break;
			}
			case DayShopData.EntityTypes.SET:
			{
				for (int i = 0; i < data.SetItems.Count; ++i)
				{
					DayShopData dataPart = data.SetItems[i];

					switch (dataPart.Type)
					{
						case DayShopData.EntityTypes.ITEM:
						{
							if (this.givePlayerItem(dataPart) == null)
								return false;

							break;
						}
						case DayShopData.EntityTypes.RECIPE:
						{
							if (this.givePlayerRecipe(dataPart) == null)
								return false;
							
							break;
						}
					}
				}
				
				textureName = data.SetIconName;

				break;
			}
		}
		
		GlobalPlayerData.S.SkillPoints -= data.CostInSkillPoints;
		// TotalSkillPointsSpent accumulates across purchases, while SkillPoints is the spendable
		// balance.
		GlobalPlayerData.S.TotalSkillPointsSpent += data.CostInSkillPoints;

		// The analytics event carries the key looked up for this entry's ID.
		string purchasedIDKey = DayBonusIdentifiers.S.GetValue(data.ID);
		UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("Purgatory purchase", "ID", purchasedIDKey);
		
		// Recording the ID makes fillShopList skip this entry from now on; returnToGame clears the
		// set.
		GameClient.player.PlayerData.PurchasedBonusesHash.Add(data.ID);
		
		// Refills the list the entry came from with its scroll position kept, then recomputes
		// minPrice and rebuilds all lists.
		this.fillShopList((data.Type == DayShopData.EntityTypes.SET) ? DayShopData.EntityTypes.ITEM : data.Type, bWeapon, true);
		this.updateMinPrice();
		this.updateAllLists();

		Vector2 pos = Vector2.zero;

		// Adds the local positions of AnimationStartPoint and each parent up to, but not
		// including, this object, ignoring rotation and scale. A point at (10, 5) under a parent
		// at (100, -20) that sits directly below this object gives (110, -15). The control must
		// sit below this object.
		for (Transform current = control.AnimationStartPoint; current != this.CachedTransform; current = current.parent)
		{
			pos.x += current.localPosition.x;
			pos.y += current.localPosition.y;
		}
		
		this.startPurchaseAnimation(pos, 0, textureName, data.CostInSkillPoints, false);
		
		return true;
	}
	
	/// <summary>
	/// Works like PurchaseItem for skills: an OK message when points are short, otherwise
	/// LearnSkill, a list refresh with scroll kept, and an animation that takes its icon from the
	/// skills folder.
	/// </summary>
	public void PurchaseSkill(UIPurgatorySkillItem control, Skill skill)
	{
		if (GlobalPlayerData.S.SkillPoints < skill.SkillPointsCost)
		{
			UIMessageBox.Show(new UIMessageBoxSettings {
				Mode = UIMessageBox.Modes.OK,
				Message = Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"),
				LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
			});
			
			return;
		}

		GameClient.player.LearnSkill(skill);

		this.fillSkillsList(skill.Group, true);
		this.updateMinPrice();
		this.updateAllLists();

		Vector2 pos = Vector2.zero;
		
		for (Transform current = control.AnimationStartPoint; current != this.CachedTransform; current = current.parent)
		{
			pos.x += current.localPosition.x;
			pos.y += current.localPosition.y;
		}
		
		this.startPurchaseAnimation(pos, 0, skill.IconName, skill.SkillPointsCost, true);
	}
	
	/// <summary>
	/// Resolves the item, creates and saves the special warehouse if none exists, then stores
	/// data.Amount single-unit copies there. Returns the last copy, or the looked-up item when
	/// Amount is 0 or less, or null when the lookup fails.
	/// </summary>
	Item givePlayerItem(DayShopData data)
	{
		Item item = ShopsManager.S.GetAnyShopItem(data.EntityID);
		if (item == null)
			item = ArtifactsDescriptions.S.GetItemByID(data.EntityID);

		if (item == null)
			return null;

		// create purgatory warehouse item
		if (this.SpecialWarehouse == null)
		{
			string prefabName = "Warehouses/SpecialWarehouse";
			WarehouseTrigger warehouseTrigger = (WarehouseTrigger)Resources.Load<WarehouseTrigger>(prefabName);
			SpecialWarehouse = new ItemsStorage();
			SpecialWarehouse.ServerID = 10000 + WarehouseTrigger.AllWarehouses.size;
			SpecialWarehouse.ExpirationRateMultiplicator = 0;
			SpecialWarehouse.WeightLimit = -1;
			SpecialWarehouse.bNoExpiration = true;
			SpecialWarehouse.bWithdrawalOnly = true;

			// manually save purgatory warehouse
			warehouseTrigger.Warehouse = SpecialWarehouse;
			warehouseTrigger.PrefabName = prefabName;
			warehouseTrigger.ItemID = -1;
			warehouseTrigger.ForceSave();
		}

		// Each unit is a separate clone with Amount 1, so Amount 3 adds three single-unit entries,
		// each marked as viewed.
		for (int itemIndex = 0; itemIndex < data.Amount; ++itemIndex)
		{
			item = item.Clone();
			item.Amount = 1;
			SpecialWarehouse.AddItem(item);
			GameClient.player.PlayerData.MarkItemAsViewed(item.ID);
		}

		return item;
	}
	
	/// <summary>
	/// Learns the recipe first, then returns its resulting item for the icon; a null return still
	/// leaves the recipe learned.
	/// </summary>
	Item givePlayerRecipe(DayShopData data)
	{
		GameClient.player.PlayerData.LearnRecipe(data.EntityID);

		RecipeData recipe = RecipesManager.S[data.EntityID];
		Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
		if (item == null)
			item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);

		return item;
	}

	/// <summary>
	/// Stops any running animation, loads the icon from the skills or items folder unless the name
	/// is empty, places the item at pos and starts it using half the screen height in logical
	/// units. A screen 1080 pixels high with a LogicalMultiplier of 2 gives 270.
	/// </summary>
	void startPurchaseAnimation(Vector2 pos, float yOffset, string iconName, int cost, bool bSkill)
	{
		if (this.animatedShopItem == null)
		{
			this.animatedShopItem = UI.AddUIObject<AnimatedShopItem>(this.AnimationPanel.cachedGameObject, this.AnimatedShopItemPrefab);
		}
		
		this.animatedShopItem.StopAnimation();

		if (iconName.Length > 0)
		{
			string iconFolder = bSkill ? "/Skills/" : "/Items/";
			UI.LoadDynamicTexture(this.animatedShopItem.DynamicTexture, iconFolder + iconName);
		}
		
		Useful.RepositionXY(this.animatedShopItem.CachedTransform, pos.x, pos.y, true);
		
		float currentSceenHeight = UnityEngine.Screen.height / 2f / UIRoot.LogicalMultiplier;
		
		this.animatedShopItem.SetVirtualCurrencyCost(IAPContainer.CurrencyTypes.SKILL_POINTS, cost);
		this.animatedShopItem.StartAnimation(pos.y, currentSceenHeight, yOffset);
	}

	/// <summary>
	/// Scans all six lists for the smallest cost; costs 4, 2 and 7 give 2, and empty lists leave
	/// -1.
	/// </summary>
	void updateMinPrice()
	{
		this.minPrice = -1;

		for (int i = 0; i < this.powerSkillsList.ItemsCount; ++i)
		{
			UIPurgatorySkillItemConfigurator configurator = this.powerSkillsList[i];
			if ((this.minPrice == -1) || (configurator.CurrentSkill.SkillPointsCost < this.minPrice))
				this.minPrice = configurator.CurrentSkill.SkillPointsCost;
		}

		for (int i = 0; i < this.survivalSkillsList.ItemsCount; ++i)
		{
			UIPurgatorySkillItemConfigurator configurator = this.survivalSkillsList[i];
			if ((this.minPrice == -1) || (configurator.CurrentSkill.SkillPointsCost < this.minPrice))
				this.minPrice = configurator.CurrentSkill.SkillPointsCost;
		}

		for (int i = 0; i < this.weaponSkillsList.ItemsCount; ++i)
		{
			UIPurgatorySkillItemConfigurator configurator = this.weaponSkillsList[i];
			if ((this.minPrice == -1) || (configurator.CurrentSkill.SkillPointsCost < this.minPrice))
				this.minPrice = configurator.CurrentSkill.SkillPointsCost;
		}

		for (int i = 0; i < this.shopItemsList.ItemsCount; ++i)
		{
			UIPurgatoryShopItemConfigurator configurator = this.shopItemsList[i];
			if ((this.minPrice == -1) || (configurator.ShopData.CostInSkillPoints < this.minPrice))
				this.minPrice = configurator.ShopData.CostInSkillPoints;
		}

		for (int i = 0; i < this.shopRecipesList.ItemsCount; ++i)
		{
			UIPurgatoryShopItemConfigurator configurator = this.shopRecipesList[i];
			if ((this.minPrice == -1) || (configurator.ShopData.CostInSkillPoints < this.minPrice))
				this.minPrice = configurator.ShopData.CostInSkillPoints;
		}

		for (int i = 0; i < this.shopWeaponsList.ItemsCount; ++i)
		{
			UIPurgatoryShopItemConfigurator configurator = this.shopWeaponsList[i];
			if ((this.minPrice == -1) || (configurator.ShopData.CostInSkillPoints < this.minPrice))
				this.minPrice = configurator.ShopData.CostInSkillPoints;
		}
	}

	void onSpendPointsButtonClick(UICustomButton button)
	{
		UIWindowsManager.OpenWindow<SkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	void onReturnToGameButtonClick(UICustomButton button)
	{
		// If something listed is still affordable, for example minPrice 3 with 5 points, the
		// player is asked to confirm leaving; Stay just closes the box. With minPrice -1 or too
		// few points the flow goes straight on.
		if ((this.minPrice != -1) && (this.minPrice <= GlobalPlayerData.S.SkillPoints))
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.YES_NO;
			settings.Message = Locale.Instance.Get("UI/Purgatory/NextPlaythroughConfirmation");
			settings.LeftButtonText = Locale.Instance.Get("UI/Purgatory/Stay");
			settings.RightButtonText = Locale.Instance.Get("UI/Purgatory/StartNextPlaythrough");
			settings.OnRightButtonClick = () => {
				showSpecialWarehouseNotification();
			};

			UIMessageBox.Show(settings);
		}
		else
		{
			this.showSpecialWarehouseNotification();
		}
	}

	/// <summary>
	/// Keeps the highlight full-screen and refreshes the box colliders after a resolution change.
	/// </summary>
	void onScreenResize()
	{
		// resize panel with blinking hilight
		this.Hilight.width = UIRoot.Root.activeWidth;
		this.Hilight.height = UIRoot.Root.activeHeight;

		UI.ForceUpdateBoxColliders(this.CachedGameObject);
	}

	/// <summary>
	/// When a special warehouse exists, a warning must be acknowledged before returnToGame runs;
	/// otherwise it runs at once.
	/// </summary>
	void showSpecialWarehouseNotification()
	{
		if (this.SpecialWarehouse != null)
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.OK;
			settings.Message = Locale.Instance.Get("UI/Purgatory/SpecialWarehouseWarning");
			settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
			settings.OnLeftButtonClick = () => {
				this.returnToGame();
			};
			
			UIMessageBox.Show(settings);
		}
		else
		{
			this.returnToGame();
		}
	}

	void returnToGame()
	{
		// show loading screen and load new scene
		UIFade.AddToScene();

		// Both flags are cleared before saving, so the saved data leaves purgatory with an empty
		// purchase set.
		GameClient.player.PlayerData.IsInPurgatory = false;
		GameClient.player.PlayerData.PurchasedBonusesHash.Clear();
		GameClient.S.saveData();

		LoadingScreenController.ResetSavedIndicatorDegrees = true;
		LoadingScreenController.AddToScene();
		// The new loading screen is drawn at depth 205.
		LoadingScreenController.Instance.PanelDepth = 205;
		
		// A 0.1 second delay lets LateUpdate start the scene load on a later frame.
		this.gameLoadingTime = UnityEngine.Time.realtimeSinceStartup + 0.1f;
	}
}

/// <summary>
/// Holds one shop entry and hands it to its row control after the base update.
/// </summary>
public class UIPurgatoryShopItemConfigurator : UIListItemConfigurator<UIPurgatoryShopItem>
{
	public DayShopData ShopData;
	
	public override void UpdateData(UIPurgatoryShopItem control, bool bForced)
	{
		base.UpdateData(control, bForced);
		
		control.Data = ShopData;
	}
}

/// <summary>
/// Holds one skill and hands it to its row control after the base update.
/// </summary>
public class UIPurgatorySkillItemConfigurator : UIListItemConfigurator<UIPurgatorySkillItem>
{
	public Skill CurrentSkill;
	
	public override void UpdateData(UIPurgatorySkillItem control, bool bForced)
	{
		base.UpdateData(control, bForced);
		
		control.CurrentSkill = CurrentSkill;
	}
}
