/*
 * Plays the inventory's flows through the host's commands, each test from a new story game: keys
 * open windows, taps click controls by the paths that the screen dump prints, and the asserts read
 * the player's inventory, slots, settings and storages straight from the game. Act and Tap make
 * every step wait until the windows are still, so the next tap finds what the last one opened.
 * Drop and Bag put pickups at the player's feet, where the pickup triggers fire at once. The
 * storage tests also save, return to the menu and continue, then check what the loaded game holds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Inventory and items: the inventory window, throwing away, storages, pickups, loot, locks, packed items,
// books and blueprints, item info.
public class InventoryTests
{
	/// <summary>
	/// The inventory window's root as the screen dump names it; its controls are reached by adding
	/// their relative path.
	/// </summary>
	const string Inventory = "UI Root/InventoryWindow(Clone)/";

	static Player Player => GameClient.player;

	// Runs the commands, then frames until no window animates (a window takes a second to open or close) and, with no
	// window left, the game's time runs again (an open window pauses it, and E is read at the fixed steps).
	static void Act(params string[] commands)
	{
		Game.Do(commands);
		Game.Do("wait 5");
		// A window still opening or closing fails this until its animation ends; with none open,
		// it also waits for time to run again.
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating && (!UIWindowsManager.IsStackEmpty || Time.timeScale > 0f));
	}

	/// <summary>
	/// A click that waits like any other step, so the next tap finds the window it opened.
	/// </summary>
	static void Tap(string path) => Act("click " + path);

	// The list's button that shows the item's title.
	static string ItemButton(string title)
	{
		string path = Game.Control(title);
		// The screen dump in the message shows what was there instead of the item.
		Assert.True(path != null, "no item " + title + " shows:\n" + Game.Screen());
		return path;
	}

	// A new story game, once its interface takes the player's keys.
	static void NewGame()
	{
		Game.NewGame();
		Game.WaitUntil(() => LoadingScreenController.Instance == null && HUD.Instance.InventoryButton.Visible && HUD.Instance.InventoryButton.IsClickable);
	}

	static int Amount(int itemID) => Player.Inventory.GetTotalAmount(itemID, true);

	// The player walks to the point of the map and faces the other one (the map's storages and the locked door stand east
	// of the start).
	static void GoTo(float x, float z, float faceX, float faceZ)
	{
		// WalkTo levels the point to the player's height, so the zero heights here do not matter;
		// TurnTo then turns him level.
		Game.WalkTo(new Vector3(x, 0f, z));
		Game.TurnTo(new Vector3(faceX, 0f, faceZ));
		Game.Do("wait 5");
	}

	// A loot bag of that drop list, and an item lying on the ground, at the player's feet, as the spawners leave them.
	static void Bag(int dropListID)
	{
		// Half a metre below the player's position is at his feet, inside his pickup reach; the
		// drop list is set on the bag once it exists.
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Pickups/LootBag"), FPSPlayer.Instance.CachedTransform.position - Vector3.up * 0.4f, Quaternion.identity);
		go.GetComponent<LootPickup>().DropListID = dropListID;
	}

	static PickupObject Drop(int itemID, int amount)
	{
		Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
		item.Amount = amount;
		// The pickup's prefab is chosen by the item's PrefabName under Pickups, then given the
		// item it carries.
		GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Pickups/" + item.PrefabName), FPSPlayer.Instance.CachedTransform.position - Vector3.up * 0.4f, Quaternion.identity);
		go.GetComponent<PickupObject>().SetItemData(item);
		// Returned so a test can check that the pickup was disposed once taken.
		return go.GetComponent<PickupObject>();
	}

	[Fact]
	public void The_inventory_equips_an_item_into_its_slot_and_unequips_it()
	{
		NewGame();
		Act("key I");
		// A new game's farming tools slot holds item 2, the axe.
		Assert.Equal(2, Player.InventorySlots.GetItemForSlot(InventorySlots.FarmingToolsSlotID).ID);

		Tap(ItemButton("Fishing rod") + "/ActionButton");
		Assert.Equal(5, Player.InventorySlots.GetItemForSlot(InventorySlots.FarmingToolsSlotID).ID);
		// The axe the rod replaced is back in the list.
		Assert.NotNull(Game.Control("Axe"));

		Tap(ItemButton("Axe") + "/ActionButton");
		Assert.Equal(2, Player.InventorySlots.GetItemForSlot(InventorySlots.FarmingToolsSlotID).ID);
		Tap(Inventory + "CloseButton");
		Assert.True(UIWindowsManager.IsStackEmpty);
	}

	[Fact]
	public void A_firearm_takes_a_modifier_in_its_info_window_and_gives_it_back()
	{
		NewGame();
		Game.LootSupplyCrate(); // its silencer
		Act("key I");
		// The first weapon slot holds the pistol; ActionButton then opens its info window.
		Tap(Inventory + "WeaponsSlotsGroup/SlotButton(Clone)[0]");
		Tap(Inventory + "ActionButton");
		WeaponItem pistol = (WeaponItem)Player.InventorySlots.GetItemForSlot(InventorySlots.LightWeaponSlotID);
		// The first modifier in the list is the crate's silencer; tapping it fits it on the pistol
		// and takes it out of the inventory.
		Tap("UI Root/WeaponInfoWindow(Clone)/ModifiersListView/InventoryButton(Clone)/ActionButton");
		Assert.Equal(68, pistol.GetModifier(WeaponModifierItem.Types.SILENCER).ID);
		Assert.Equal(0, Amount(68));
		// Tapping the fitted modifier takes it off and puts it back in the inventory.
		Tap("UI Root/WeaponInfoWindow(Clone)/ModifiersListView/InventoryButton(Clone)[0]/ActionButton");
		Assert.Null(pistol.GetModifier(WeaponModifierItem.Types.SILENCER));
		Assert.Equal(1, Amount(68));
		Tap("UI Root/WeaponInfoWindow(Clone)/CloseButton");
		Tap(Inventory + "CloseButton");
	}

	[Fact]
	public void Throwing_away_asks_how_many_and_for_confirmation_and_an_equipped_item_leaves_its_slot()
	{
		NewGame();
		Act("key I");
		Tap(ItemButton("Pistol ammo"));
		Tap(Inventory + "ThrowAwayButton");
		// The selector's OK keeps its preset amount; before the confirmation nothing has left yet
		// (16 rounds).
		Tap("UI Root/AmountSelectorWindow(Clone)/OkButton");
		Assert.Equal(16, Amount(4));
		Tap("UI Root/UIMessageBox(Clone)/RightButton");
		Assert.Equal(0, Amount(4));

		// the equipped pistol, from its slot: the same question, then another as it is equipped
		Tap(Inventory + "WeaponsSlotsGroup/SlotButton(Clone)[0]");
		Tap(Inventory + "ThrowAwayButton");
		Tap("UI Root/UIMessageBox(Clone)/RightButton");
		Assert.Contains("This item is equipped. Throw it away anyway?", Game.Screen());
		// Item 3, the pistol, stays in its slot until the second confirmation.
		Assert.Equal(3, Player.InventorySlots.GetItemForSlot(InventorySlots.LightWeaponSlotID).ID);
		Tap("UI Root/UIMessageBox(Clone)/RightButton");
		Assert.Null(Player.InventorySlots.GetItemForSlot(InventorySlots.LightWeaponSlotID));
		Assert.Equal(0, Amount(3));
	}

	[Fact]
	public void Item_info_shows_an_item_marks_its_recipe_as_a_favourite_and_crafts_it()
	{
		NewGame();
		Act("key I");
		Tap(ItemButton("Pistol ammo") + "/InfoButton");
		Assert.Contains("ItemInfoWindow(Clone)/ItemTitleLabel | Pistol ammo", Game.Screen());
		Tap("UI Root/ItemInfoWindow(Clone)/CloseButton");
		Tap(Inventory + "CloseButton");

		Player.PlayerData.RegisterCompletedQuestTask(GameSettings.S.StoryModeQuestRequiredToUnlockCraft, true);
		Act("key B");
		Tap(ItemButton("Fishing rod"));
		// The fishing rod's recipe, by its resulting item 5; only the first size entries of each
		// list's buffer are recipes.
		RecipeData recipe = RecipesManager.S.TypeRecipesMap.Values.SelectMany(l => l.buffer.Take(l.size)).First(r => r.ResultingItemID == 5);
		Assert.False(Player.PlayerData.IsRecipeBeingFavourite(recipe.ID));
		Tap("UI Root/ItemInfoWindow(Clone)/FavouritesButton");
		Assert.True(Player.PlayerData.IsRecipeBeingFavourite(recipe.ID));

		// craft from here: without its sticks the window names what is missing
		Tap("UI Root/ItemInfoWindow(Clone)/CraftItemButton");
		Assert.Contains("IngredientsWindow(Clone)/RequiredIngredientsGroup/RequiredIngredientInfo(Clone) | Sticks x 2", Game.Screen());
		Tap("UI Root/IngredientsWindow(Clone)/ActionButton");
		Tap("UI Root/ItemInfoWindow(Clone)/CloseButton");

		// and with them, crafting begins and takes them
		Game.Give(21, 2);
		Tap(ItemButton("Fishing rod"));
		Tap("UI Root/ItemInfoWindow(Clone)/CraftItemButton");
		// The map holds the recipe while its craft runs.
		Assert.True(Player.CraftedItemsMap.ContainsKey(recipe.ID));
		Assert.Equal(0, Amount(21));
		// C cancels the craft begun here.
		Act("key C");
	}

	[Fact]
	public void A_built_chest_takes_items_up_to_its_weight_limit_gives_them_back_and_keeps_them_in_the_save()
	{
		NewGame();
		Player.PlayerData.RegisterCompletedQuestTask(GameSettings.S.StoryModeQuestRequiredToUnlockCraft, true);
		// Reading the book with U teaches the chest's recipe.
		Game.WalkTo(Game.Campsite); // its book teaches the chest, its stones build it with the sticks
		Game.Do("wait 10");
		Act("key U");
		Tap("UI Root/BookWindow(Clone)/ActionButton");
		Game.Give(21, 4);
		Game.WalkTo(Game.Campsite + Vector3.right * 12f); // clear of the campsite's things
		CraftTests.Build("Chest");
		// Single fails if no chest, or more than one, stands among the storages.
		WarehouseTrigger chest = WarehouseTrigger.AllWarehouses.ToArray().Single(w => w.ItemID == 60);
		Act("key E");
		Assert.Same(chest.Warehouse, InventoryWindow.CurrentWarehouse);

		Tap(ItemButton("Fishing rod") + "/ActionButton");
		Tap(ItemButton("Pistol ammo") + "/ActionButton");
		// OK moves the preset amount, all 16 rounds.
		Tap("UI Root/AmountSelectorWindow(Clone)/OkButton");
		Assert.Equal(0, Amount(4));
		Assert.Equal(16, chest.Warehouse.GetTotalAmount(4, true));
		Assert.Equal(1, chest.Warehouse.GetTotalAmount(5, true));

		// The storage's first entry is the rod, tapped back into the inventory.
		Tap(Inventory + "WarehouseListView/InventoryButton(Clone)[0]/ActionButton");
		Assert.Equal(1, Amount(5));
		Assert.Equal(0, chest.Warehouse.GetTotalAmount(5, true));

		// 30 kg of stones more than it holds
		Game.Give(22, 60);
		Tap(Inventory + "WarehouseMoveAllToWarehouseButton");
		Assert.Contains("Not enough space in the storage.", Game.Screen());
		// Move-all stops at the limit: the chest ends within 500 of 30000 and stones stay with the
		// player.
		Assert.InRange(chest.Warehouse.CurrentWeight, 29500, 30000);
		Assert.True(Amount(22) > 0);
		Tap("UI Root/UIMessageBox(Clone)/LeftButton");
		Tap(Inventory + "CloseButton");

		GameClient.S.saveData();
		Game.ToMenu();
		Game.Click("Continue");
		Game.Do("click UI Root/UIGameMenu_PC(Clone)/RightButton");
		// Waits until the loaded scene has its storages again before reading the chest.
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && WarehouseTrigger.AllWarehouses.size > 0);
		Assert.Equal(16, WarehouseTrigger.AllWarehouses.ToArray().Single(w => w.ItemID == 60).Warehouse.GetTotalAmount(4, true));
	}

	[Fact]
	public void A_take_only_storage_gives_its_items_takes_none_and_stays_emptied_in_the_save()
	{
		NewGame();
		GoTo(82.5f, -12f, 85f, -12f); // before the supply crate
		Act("key E");
		// The storage that E opened, found by the window's current warehouse.
		WarehouseTrigger crate = WarehouseTrigger.AllWarehouses.ToArray().Single(w => w.Warehouse == InventoryWindow.CurrentWarehouse);
		Assert.Equal(90, crate.ItemID);
		Assert.True(crate.Warehouse.ItemsCount > 0);

		Tap(ItemButton("Fishing rod") + "/ActionButton");
		Assert.Contains("You can only take items from here.", Game.Screen());
		Tap("UI Root/UIMessageBox(Clone)/LeftButton");
		// Refused: the rod is still the player's only one.
		Assert.Equal(1, Amount(5));
		int items = Player.Inventory.GetItemsListAccess().Sum(i => i.Amount);
		Tap(Inventory + "WarehouseMoveAllToInventoryButton");
		Assert.Equal(0, crate.Warehouse.ItemsCount);
		Assert.True(Player.Inventory.GetItemsListAccess().Sum(i => i.Amount) > items);
		Tap(Inventory + "CloseButton");
		Assert.True(UIWindowsManager.IsStackEmpty);

		// the continued game has it once, as it was left, beside the safe
		GameClient.S.saveData();
		Game.ToMenu();
		Game.Click("Continue");
		Game.Do("click UI Root/UIGameMenu_PC(Clone)/RightButton");
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && WarehouseTrigger.AllWarehouses.size > 0);
		Game.Do("wait 5");
		// Exactly two storages after the load, the safe (61) and the crate (90), so the crate was
		// not doubled.
		Assert.Equal(new[] { 61, 90 }, WarehouseTrigger.AllWarehouses.ToArray().Select(w => w.ItemID).OrderBy(id => id));
		Assert.Equal(0, WarehouseTrigger.AllWarehouses.ToArray().Single(w => w.ItemID == 90).Warehouse.ItemsCount);
	}

	[Fact]
	public void Items_on_the_ground_are_picked_up_by_walking_over_them_or_with_E()
	{
		NewGame();
		PickupObject sticks = Drop(21, 2);
		Game.Do("wait 10");
		// Dropped at his feet and picked up at once while auto pickup is on.
		Assert.Equal(2, Amount(21));
		Assert.True(sticks.IsDisposed);

		GlobalPlayerData.S.Settings.AutoLootPickup = false;
		// The finally restores the setting for the tests that follow in the same game.
		try
		{
			sticks = Drop(21, 1);
			Game.Do("wait 10");
			// With auto pickup off, the new stick waits on the ground until E.
			Assert.Equal(2, Amount(21));
			Act("key E");
			Assert.Equal(3, Amount(21));
			Assert.True(sticks.IsDisposed);
		}
		finally { GlobalPlayerData.S.Settings.AutoLootPickup = true; }
	}

	[Fact]
	public void A_loot_bag_opens_a_window_to_take_items_one_by_one_or_all_or_gives_everything_at_once()
	{
		NewGame();
		GlobalPlayerData.S.Settings.AutomaticLootPickup = false;
		try
		{
			Bag(4);
			int ammo = Amount(4), remedies = Amount(13) + Amount(12);
			Act("key E");
			ItemsStorage chest = ChestWindow.Chest;
			// Drop list 4 gives two entries, ammo and a remedy (12 or 13).
			Assert.Equal(2, chest.ItemsCount);
			Tap("UI Root/ChestWindow(Clone)/ItemsListView/GiftIcon(Clone)[0]");
			Assert.Equal(1, chest.ItemsCount);
			// ActionButton takes what is left and closes the window.
			Tap("UI Root/ChestWindow(Clone)/ActionButton");
			Assert.Null(UIWindowsManager.GetOpenedWindow<ChestWindow>());
			Assert.True(Amount(4) > ammo && Amount(13) + Amount(12) > remedies);
		}
		finally { GlobalPlayerData.S.Settings.AutomaticLootPickup = true; }

		Game.Do("wait 110");
		Bag(4);
		int before = Player.Inventory.GetItemsListAccess().Sum(i => i.Amount);
		// With the setting back on, E gives the bag's items with no window.
		Act("key E");
		Assert.True(UIWindowsManager.IsStackEmpty);
		Assert.True(Player.Inventory.GetItemsListAccess().Sum(i => i.Amount) > before);
	}

	[Fact]
	public void A_locked_door_opens_with_its_key_and_the_note_behind_it_tells_the_safe_s_code()
	{
		NewGame();
		GoTo(60f, -12f, 60f, -5f);
		GoTo(60f, -5f, 62f, -5f); // before the locked door, round its key
		Act("key E");
		Assert.Contains("Required: key.", Game.Screen());
		Tap("UI Root/UIMessageBox(Clone)/LeftButton");
		GoTo(55f, -5f, 62f, -5f); // the key lies on the way to the door
		// Item 63, the key, was picked up on the way.
		Assert.Equal(1, Amount(63));
		GoTo(60f, -5f, 62f, -5f);
		Act("key E");
		Assert.Equal((0, 1), (Amount(63), Amount(62))); // the key used up, the note found behind the door
		// No interaction trigger is left in the scene.
		Assert.Empty(Object.FindObjectsOfType<ObjectInteractionTrigger>());

		GoTo(72.5f, -5f, 75f, -5f); // before the safe
		Act("key E");
		Assert.Equal("2 4 6 8", Game.Label("CodeLabel")); // the note's code
		foreach (int digit in new[] { 1, 3, 5, 7 })
			Tap("UI Root/CodeLockWindow(Clone)/Buttons" + (digit - 1));
		// The wrong code leaves the lock window open.
		Assert.NotNull(UIWindowsManager.GetOpenedWindow<CodeLockWindow>());
		Game.Do("wait 60");
		foreach (int digit in new[] { 2, 4, 6, 8 })
			Tap("UI Root/CodeLockWindow(Clone)/Buttons" + (digit - 1));
		// The right code opens the safe as a storage in the inventory window.
		WarehouseTrigger safe = WarehouseTrigger.AllWarehouses.ToArray().Single(w => w.Warehouse == InventoryWindow.CurrentWarehouse);
		Assert.Equal(61, safe.ItemID);
		Assert.True(safe.Warehouse.ItemsCount > 0);
		Tap(Inventory + "WarehouseMoveAllToInventoryButton");
		Assert.Equal(0, safe.Warehouse.ItemsCount);
		Tap(Inventory + "CloseButton");
	}

	[Fact]
	public void A_supply_pack_and_a_magic_box_open_into_items()
	{
		NewGame();
		Game.WalkTo(Game.Campsite); // a supply pack and a magic box lie there
		// The pack (65) and the box (66) are picked up by walking over them.
		Assert.Equal((1, 1), (Amount(65), Amount(66)));
		int before = Player.Inventory.GetItemsListAccess().Sum(i => i.Amount);
		Act("key I");
		Tap(ItemButton("Supply pack"));
		Tap(Inventory + "ActionButton");
		Assert.Equal(0, Amount(65));
		Tap(ItemButton("Magic box"));
		// The box's action reads Open.
		Assert.Contains(Inventory + "ActionButton | Open", Game.Screen());
		Tap(Inventory + "ActionButton");
		Assert.Equal(0, Amount(66));
		Assert.True(Player.Inventory.GetItemsListAccess().Sum(i => i.Amount) > before);
		Tap(Inventory + "CloseButton");
	}

	[Fact]
	public void A_found_book_gives_a_skill_point_and_teaches_its_recipe_when_read()
	{
		NewGame();
		int points = Player.PlayerData.PooledSkillPoints;
		Game.WalkTo(Game.Campsite); // a book lies there
		Game.Do("wait 10");
		Assert.Equal(1, Amount(64));
		// The point comes at pickup, while the recipe waits for the book to be read.
		Assert.Equal(points + 1, Player.PlayerData.PooledSkillPoints);
		Assert.False(Player.PlayerData.IsRecipeLearned(60));

		Act("key U");
		Assert.Contains("BookWindow(Clone)/ContentsLabel | Boards, nails and a lid", Game.Screen());
		Assert.True(Player.PlayerData.IsRecipeLearned(60));
		Tap("UI Root/BookWindow(Clone)/ActionButton");
	}

	[Fact]
	public void Collecting_a_blueprints_components_offers_it_and_assembling_uses_them_up()
	{
		NewGame();
		Drop(67, 1);
		Game.Do("wait 10");
		// A single component offers nothing to read yet.
		Assert.False(HUD.Instance.CanInteractWithNightMessage());
		Drop(67, 1);
		Game.Do("wait 10");
		// With both components, U opens the blueprint.
		Act("key U");
		Assert.Contains("BlueprintWindow(Clone)/HeaderLabel | Blueprint: chest", Game.Screen());
		Tap("UI Root/BlueprintWindow(Clone)/AssembleButton");
		Assert.True(Player.PlayerData.IsBlueprintAssembled(1));
		Assert.True(Player.PlayerData.IsRecipeLearned(60));
		Assert.Equal(0, Amount(67));
		// The new game's stones are gone too.
		Assert.Equal(0, Amount(22));
	}
}
