using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using static Game;

// The world, combat and environment: moving and fighting, monsters, resources, anomalies, surges,
// day and weather, the world's population, travel, evacuation and scripted events.
public class WorldTests
{
	static Transform PlayerTransform => FPSPlayer.Instance.CachedTransform;

	static WeaponItem WeaponInHand
	{
		get
		{
			PlayerWeapons weapons = Object.FindObjectOfType<PlayerWeapons>();
			// Throws when no PlayerWeapons exists in the scene. The WeaponItem it returns may be
			// null when nothing is in hand.
			return weapons.weaponOrder[weapons.currentWeapon].WeaponItem;
		}
	}

	// The player walks to that point and looks along the direction.
	static void StandAt(Vector3 point, Vector3 direction)
	{
		WalkTo(point);
		// The look point is offset from the position the walk ended at, so the player faces along
		// the direction wherever he stopped.
		TurnTo(PlayerTransform.position + direction);
		Game.Do("wait 5");
	}

	// The day's end report that a day's rollover opens, closed with its button: the next day begins.
	static void RestAfterTheDay()
	{
		// The Rest click is made only once the report is on top and still, because clicks made
		// while a window animates are ignored.
		Game.WaitUntil(() => UIWindowsManager.TopWindow is SurvivalWindow && !UIWindowsManager.IsAnimating);
		Game.Click("Rest");
		Game.WaitUntil(() => UIWindowsManager.IsStackEmpty);
	}

	/// <summary>
	/// A match needs the text at the start of a control's shown value, so a longer text that begins
	/// with it also matches.
	/// </summary>
	static bool Shows(string text) => Game.Screen().Contains("| " + text);

	// The inventory (I) equips the item of that title with its button, and closes.
	static void Equip(string title)
	{
		Game.Do("key I");
		Game.WaitUntil(() => UIWindowsManager.TopWindow is InventoryWindow && !UIWindowsManager.IsAnimating);
		Game.Do("click " + Game.Control(title) + "/ActionButton", "wait 5");
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
		Game.Do("key Escape");
		// Windows can stop the game's time, and the frame counts that follow only mean something
		// once it runs again.
		Game.WaitUntil(() => UIWindowsManager.IsStackEmpty && !UIWindowsManager.IsAnimating && Time.timeScale > 0f);
	}


	[Fact]
	public void The_player_walks_switches_weapons_and_strikes_a_monster()
	{
		Game.NewGame();
		Vector3 start = PlayerTransform.position;
		// 50 frames of W move the player 3 to 5 units.
		Hold("W", 50);
		Assert.InRange(Vector3.Distance(start, PlayerTransform.position), 3f, 5f);
		Vector3 forward = PlayerTransform.forward;
		Game.Do("mouse 45 0", "wait 2"); // 180 degrees at the first settings' sensitivity, 4
		// A dot product below -0.99 means the view is within about 8 degrees of reversed.
		Assert.True(Vector3.Dot(forward, PlayerTransform.forward) < -0.99f);

		Game.Do("key Alpha3", "wait 30");
		Assert.Equal(WeaponItem.Types.AXE, WeaponInHand.WeaponType);
		BetterAI zombie = Lure();
		Game.Do("key Alpha2", "wait 30");
		WeaponItem knife = WeaponInHand;
		Assert.Equal(WeaponItem.Types.MELEE, knife.WeaponType);

		float durability = knife.Durability, hp = zombie.characterDamage.hitPoints;
		TurnTo(zombie.CachedTransform.position);
		Tap("Mouse0", 30);
		// One knife strike takes at least 15 health and wears the knife.
		Assert.True(zombie.characterDamage.hitPoints <= hp - 15f);
		Assert.True(knife.Durability < durability);
	}

	// Within its hearing, a monster hears a shot and comes where it heard it; finding the player there, it
	// attacks, and each blow of its attack lowers the player's health
	[Fact]
	public void A_monster_hears_a_shot_comes_for_the_player_and_its_blows_hurt()
	{
		Game.NewGame();
		RunUntil(() => !FPSPlayer.Instance.IsInvulnerable, 500);
		BetterAI zombie = Approach();
		Assert.Equal(WeaponItem.Types.PISTOL, WeaponInHand.WeaponType);
		float agression = zombie.Agression;
		Tap("Mouse0", 5);
		Assert.True(zombie.Agression > agression);
		// The monster's target must be within 1 unit of where the player fired.
		Assert.True(Vector3.Distance(zombie.AgressionProperties.GetTargetPosition().Value, PlayerTransform.position) < 1f);
		Lure(2f, zombie); // enough shots make it come looking where it heard them
		for (int blow = 0; blow < 2; blow++)
		{
			float hp = FPSPlayer.Instance.hitPoints;
			// Waits up to 200 frames for each blow.
			RunUntil(() => FPSPlayer.Instance.hitPoints < hp, 200);
			Assert.InRange(hp - FPSPlayer.Instance.hitPoints, 5f, 15f); // a blow: the monster's damage, 10 +- 3
		}
	}

	[Fact]
	public void Killing_a_monster_gives_skill_points_and_counts_the_kill()
	{
		Game.NewGame();
		PlayerData data = GameClient.player.PlayerData;
		int points = data.PooledSkillPoints, kills = GameClient.player.PlayerStatistics.GetMobKillsCount(1);
		BetterAI zombie = Lure();
		Game.Do("key Alpha2", "wait 30");
		// Strikes at most 20 times and stops as soon as the monster is dead. It turns to the
		// monster each time because the monster moves.
		for (int i = 0; i < 20 && zombie.characterDamage.hitPoints > 0f; i++)
		{
			TurnTo(zombie.CachedTransform.position);
			Tap("Mouse0", 40);
		}

		Assert.True(zombie.characterDamage.hitPoints <= 0f);
		// a point and a count for each kill (the other monster may fall to the same blows)
		int killed = GameClient.player.PlayerStatistics.GetMobKillsCount(1) - kills;
		Assert.InRange(killed, 1, 2);
		Assert.Equal(points + killed, data.PooledSkillPoints);
		Game.Do("wait 5");
		// Five frames after the kill, the monster's object is inactive.
		Assert.False(zombie.CachedGameObject.activeSelf);
	}

	[Fact]
	public void A_thrown_grenade_blows_up_at_the_monster()
	{
		Game.NewGame("Story", "Forest story2");
		LootSupplyCrate(); // its two grenades
		BetterAI zombie = Lure(8f);
		float hp = zombie.characterDamage.hitPoints;
		Tap("Mouse1", 1);
		// The grenade count falling from 2 to 1 shows that the throw happened. The hit must follow
		// within 150 more frames.
		RunUntil(() => GameClient.player.Inventory.GetTotalAmount(6) == 1, 150);
		RunUntil(() => zombie.characterDamage.hitPoints < hp, 150);
	}

	// The supply crate's demolition charge is set from the construction yard and goes off after its countdown, also in a
	// game continued from a save taken while it counted down, far enough from the player who walked away; its mine, set from the belt, blows up before him and hurts him
	[Fact]
	public void A_found_demolition_charge_counts_down_and_goes_off_and_a_set_mine_blows_up()
	{
		Game.NewGame("Story", "Forest story2");
		LootSupplyCrate();
		RunUntil(() => !FPSPlayer.Instance.IsInvulnerable, 500);
		Game.Do("key B", "wait 1");
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
		ShopWindow.Instance.SwitchToMode(ShopWindow.Filters.CONSTRUCTION_YARD);
		Game.Do("wait 5", "click " + Game.Control("Demolition charge") + "/ActionButton", "wait 1");
		// E only builds once the player can interact with the placed construction and the game's
		// time runs.
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating && Time.timeScale > 0f && FPSPlayer.Instance.CanInteractWithConstruction(out _));
		Game.Do("key E", "wait 1");
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
		Game.Click("Build");
		DemolitionCharge charge = null;
		Game.WaitUntil(() => (charge = Object.FindObjectOfType<DemolitionCharge>()) != null, 300);
		// Building uses up the crate's item 82.
		Assert.Equal(0, GameClient.player.Inventory.GetTotalAmount(82));

		Vector3 away = PlayerTransform.position - charge.CachedTransform.position;
		// The vector is flattened so that the 12 units are walked along the ground.
		away.y = 0f;
		WalkTo(PlayerTransform.position + away.normalized * 12f);
		// Ten units are still left on the countdown after the walk.
		Assert.Contains(Game.Screen().Split('\n'), l => l.Contains("/ThreeDimensionalLabel(Clone)") && l.TrimEnd().EndsWith("| 10")); // its countdown

		// saved while it counts down, it counts on in the continued game
		GameClient.S.saveData();
		Game.ToMenu();
		Game.Click("Continue");
		Game.Do("click UI Root/UIGameMenu_PC(Clone)/RightButton");
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized);
		Assert.NotNull(charge = Object.FindObjectOfType<DemolitionCharge>());
		int blown = 0;
		// OnDetonation is static, so its handler would outlive the test if it were not removed
		// below.
		System.Action<int> count = id => blown++;
		DemolitionCharge.OnDetonation += count;
		// A destroyed Unity object compares equal to null, so this waits for the charge to be
		// destroyed.
		RunUntil(() => charge == null, 1000);
		DemolitionCharge.OnDetonation -= count;
		Assert.Equal(1, blown);
		// At 12 units away the blast leaves the player at full health.
		Assert.Equal(100f, FPSPlayer.Instance.hitPoints);

		Game.Do("key F7", "wait 5"); // the mine, on the belt
		Assert.Equal(0, GameClient.player.Inventory.GetTotalAmount(83));
		Assert.NotEmpty(Object.FindObjectsOfType<MineExplosion>());
		// The mine's explosion objects are gone once it has gone off. It must hurt the player
		// without killing him.
		RunUntil(() => Object.FindObjectsOfType<MineExplosion>().Length == 0, 500);
		Game.Do("wait 5");
		Assert.InRange(FPSPlayer.Instance.hitPoints, 1f, 99f);
	}

	// The supply crate's flashlight, equipped in the knife's place and taken out, lights and spends its battery
	// (its durability) while in hand, and no more once put away
	[Fact]
	public void A_found_flashlight_taken_out_spends_its_battery_until_put_away()
	{
		Game.NewGame();
		LootSupplyCrate();
		Equip("Flashlight");
		Game.Do("key Alpha2", "wait 30");
		Assert.Equal(WeaponItem.Types.FLASHLIGHT, WeaponInHand.WeaponType);
		Assert.NotNull(Flashlight.Instance);
		WeaponItem flashlight = WeaponInHand;
		float battery = flashlight.Durability;
		// 500 frames with the light in hand must lower its durability.
		Run(500);
		Assert.True(flashlight.Durability < battery);

		Game.Do("key Alpha3", "wait 30");
		// Switching weapons removes the light, and its durability must then stay fixed.
		Assert.Null(Flashlight.Instance);
		battery = flashlight.Durability;
		Run(500);
		Assert.Equal(battery, flashlight.Durability);
	}

	// The supply crate's treasure detector, in hand, shows the HUD's treasure indicator near a treasure; walking
	// onto the treasure finds it: a stash comes out there, opened with E
	[Fact]
	public void A_treasure_detector_in_hand_finds_a_treasure()
	{
		Game.NewGame();
		LootSupplyCrate();
		Equip("Treasure detector");
		Game.Do("key Alpha3", "wait 30");
		Assert.True(HUD.IsTreasureDetectorAllowed);
		Game.Do("wait 10");
		Assert.True(HUD.Instance.TreasureIndicator.Visible);

		WalkTo(Object.FindObjectOfType<Treasure>().CachedTransform.position);
		Game.Do("wait 10");
		// Stepping onto the treasure removes its object.
		Assert.Null(Object.FindObjectOfType<Treasure>());
		RunUntil(() => Shows("You found a treasure!"), 1500); // after the crate's popups
		// Amounts are summed, so the check counts items rather than stacks.
		int items = GameClient.player.Inventory.GetItemsListAccess().Sum(i => i.Amount);
		Game.Do("key E", "wait 10");
		Assert.True(GameClient.player.Inventory.GetItemsListAccess().Sum(i => i.Amount) > items);
	}

	[Fact]
	public void Walking_up_to_a_tree_takes_the_axe_chopping_fells_it_for_wood_and_a_bush_is_harvested()
	{
		Game.NewGame();
		// The knife is taken out first, so the axe checked below can only come from walking up to
		// the tree.
		Game.Do("key Alpha2", "wait 30");
		TreeController tree = Object.FindObjectOfType<TreeController>();
		StandAt(tree.CachedTransform.position - Vector3.forward * 1.5f, Vector3.forward);
		Game.Do("wait 20");
		Assert.Equal(WeaponItem.Types.AXE, WeaponInHand.WeaponType);

		int sticks = GameClient.player.Inventory.GetTotalAmount(21), trees = GameClient.player.PlayerStatistics.TotalChoppedTrees;
		Tap("Mouse0", 60);
		Assert.True(tree.HP < tree.MaxHP);
		Assert.Contains(Object.FindObjectsOfType<ThreeDimensionalProgress>(), p => p.Visible && p.ProgressLabel.text != ""); // its progress bar
		Assert.True(GameClient.player.Inventory.GetTotalAmount(21) > sticks);
		// Up to 10 more blows, stopping once the tree's HP is gone.
		for (int i = 0; i < 10 && tree.HP > 0f; i++)
			Tap("Mouse0", 60);
		Game.WaitUntil(() => !tree.CachedGameObject.activeSelf, 100);
		Assert.Equal(trees + 1, GameClient.player.PlayerStatistics.TotalChoppedTrees);
		// The firewood must lie within 10 units of the felled tree.
		Assert.Contains(Object.FindObjectsOfType<FirewoodPickup>(), p => Vector3.Distance(p.CachedTransform.position, tree.CachedTransform.position) < 10f);

		// the bush at the farmstead: a blow gives its sticks and harvests it
		FarmingController bush = Object.FindObjectsOfType<FarmingController>().Single(f => f.Type == EntityController.EntityTypes.BUSH);
		WalkTo(new Vector3(48f, 0f, -12f));
		StandAt(bush.CachedTransform.position - Vector3.right * 2f, Vector3.right);
		sticks = GameClient.player.Inventory.GetTotalAmount(21);
		Tap("Mouse0", 60);
		Assert.True(GameClient.player.Inventory.GetTotalAmount(21) > sticks);
		// the sticks may complete the first quest: its box and the new level's window hold the game's time until closed
		RunUntil(() => bush.IsDisposed || !UIWindowsManager.IsStackEmpty, 100);
		while (!UIWindowsManager.IsStackEmpty)
		{
			// Each window is answered only once it is still and its OK control exists.
			Game.WaitUntil(() => !UIWindowsManager.IsAnimating && Game.Control("OK") != null);
			Game.Click("OK");
			Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
		}
		RunUntil(() => bush.IsDisposed, 100);
	}

	[Fact]
	public void A_fishing_rod_cast_into_the_pond_catches_a_fish()
	{
		Game.NewGame("Story", "Forest story2");
		Game.Do("key Alpha3", "wait 30");
		StandAt(new Vector3(-25f, 0f, 14.5f), Vector3.forward); // before the pond
		// The player already stands facing the pond when the rod goes into the tools slot. On dry
		// land it is not taken out (see the last test).
		GameClient.player.InventorySlots.InsertItem(GameClient.player.Inventory.GetItemsByID(5)[0], InventorySlots.FarmingToolsSlotID);
		Game.Do("wait 5", "key Alpha3", "wait 30");
		Assert.Equal(WeaponItem.Types.FISHING_ROD, WeaponInHand.WeaponType);

		int fish = GameClient.player.Inventory.GetTotalAmount(14);
		// Casts at most 10 times and stops at the first fish caught.
		for (int cast = 0; cast < 10 && GameClient.player.Inventory.GetTotalAmount(14) == fish; cast++)
		{
			Game.Do("key Mouse0");
			// Waits up to 500 frames for the bite indicator.
			for (int i = 0; i < 50 && !HUD.Instance.FishCatchingBackground.Visible; i++) Run(10);
			Tap("Mouse0", 5); // hooks the biting fish, or reels in to cast again
		}
		Assert.Equal(fish + 1, GameClient.player.Inventory.GetTotalAmount(14));
	}

	[Fact]
	public void The_day_ends_with_a_report_and_its_skill_points_and_the_next_day_begins()
	{
		Game.NewGame();
		int points = GlobalPlayerData.S.SkillPoints;
		DayController.S.SkipHours(23);
		// 23 hours on, the clock reads 9: the last hour before the day ends.
		Assert.Equal(9, DayController.S.CurrentHour);
		Run(1300); // the last hour of the day
		Assert.IsType<SurvivalWindow>(UIWindowsManager.TopWindow);
		Assert.True(GlobalPlayerData.S.SkillPoints > points);
		RestAfterTheDay();
		Assert.Equal(2, GameClient.player.PlayerData.Day);
		Game.Do("wait 20");
		Assert.True(Shows("Day 2"), Game.Screen());
	}

	[Fact]
	public void Time_of_day_goes_round_and_the_afternoon_rain_comes_and_goes()
	{
		Game.NewGame();
		Assert.Equal(TimeOfTheDay.Day, DayController.S.CurrentDayTime);
		DayController.S.SkipHours(5);
		// Five hours on, the rain is on while RainEffectEndTime lies ahead of Time.time.
		RunUntil(() => GameClient.player.PlayerData.RainEffectEndTime > Time.time, 600);
		Assert.NotNull(Object.FindObjectOfType<RainController>());
		DayController.S.SkipHours(3);
		Game.Do("wait 5");
		// Three hours later the rain is over.
		Assert.Null(Object.FindObjectOfType<RainEvent>());
		DayController.S.SkipHours(2);
		Game.Do("wait 5");
		// Two more hours bring the evening.
		Assert.Equal(TimeOfTheDay.Evening, DayController.S.CurrentDayTime);
	}

	[Fact]
	public void A_surge_is_announced_offers_a_sanctuary_and_hurts_and_demoralizes_in_the_shelter_until_it_ends()
	{
		Game.NewGame();
		DayController.S.SkipHours(34); // to the second evening
		RestAfterTheDay();
		Assert.True(Shows("A surge is coming. Build a sanctuary!"));
		Assert.Contains(Game.Screen().Split('\n'), l => l.Contains("| Surge in "));
		// U lays out the sanctuary in front of the player, to be built there from its materials
		Game.Do("press U");
		// U is held until exactly one placeholder exists, then released.
		RunUntil(() => ConstructionPlaceholderTrigger.AllPlaceholders.Count == 1, 100);
		Game.Do("release U");
		Assert.Equal(GameSettings.S.OutburstMessageSanctuaryIdentifier, ConstructionPlaceholderTrigger.AllPlaceholders.Single().Placeholder.RecipeID);

		// the player waits it out in the shelter, where it harms him half as much
		WalkTo(new Vector3(48f, 0f, -30f));
		WalkTo(new Vector3(108f, 0f, -30f));
		WalkTo(new Vector3(108f, 0f, -20f));
		OutburstController surge = OutburstController.S;
		// Inside the shelter the surge's damage is halved.
		Assert.Equal(0.5f, surge.DamageMod);
		float hp = FPSPlayer.Instance.hitPoints, morale = GameClient.player.PlayerData.Morale;
		// Waits up to 3000 frames for the surge to begin, then 500 more frames inside it.
		for (int i = 0; i < 30 && !surge.IsInOutburst; i++) Run(100);
		Run(500);
		Assert.True(surge.IsInOutburst);
		Assert.True(FPSPlayer.Instance.hitPoints < hp);
		Assert.True(GameClient.player.PlayerData.Morale < morale);
		// Waits up to 3000 frames for the surge to end, and the player has to survive it.
		for (int i = 0; i < 30 && surge.IsInOutburst; i++) Run(100);
		Assert.False(surge.IsInOutburst);
		Assert.True(FPSPlayer.Instance.hitPoints > 0f);
	}

	[Fact]
	public void The_map_opens_with_M_walking_clears_its_fog_and_discovers_a_mark_and_a_map_loader_loads_the_forest()
	{
		Game.NewGame();
		int discovered = MiniMapWindow.GetFOWDiscoveryPercent();
		WalkTo(new Vector3(0f, 0f, -150f)); // round the evacuation zone
		for (int i = 0; i < 4; i++)
			StandAt(new Vector3(150f, 0f, -150f + 80f * i), Vector3.forward);
		Assert.True(MiniMapWindow.GetFOWDiscoveryPercent() > discovered);

		// the map (M) shows the farmstead's mark once the player has walked into it
		bool FarmsteadOnTheMap()
		{
			Game.Do("key M");
			Game.WaitUntil(() => UIWindowsManager.TopWindow is MiniMapWindow && !UIWindowsManager.IsAnimating);
			bool shown = Shows("Farmstead");
			Game.Do("key Escape");
			Game.WaitUntil(() => UIWindowsManager.IsStackEmpty);
			return shown;
		}
		// Before the visit, the map shows no farmstead.
		Assert.False(FarmsteadOnTheMap());

		// the cave's entrance takes the player to its far exit
		int teleports = GameClient.player.PlayerStatistics.TotalTeleportationsCount;
		// The walk stops at the first teleport, and the player must then be within 2 units of the
		// exit.
		WalkTo(new Vector3(25f, 0f, -10f), () => GameClient.player.PlayerStatistics.TotalTeleportationsCount > teleports);
		Assert.True(Vector3.Distance(PlayerTransform.position, new Vector3(-60f, 1f, -60f)) < 2f);
		Assert.Equal(teleports + 1, GameClient.player.PlayerStatistics.TotalTeleportationsCount);

		// the farmstead's mark is discovered walking by it; the map loader south of it loads the forest anew
		WalkTo(new Vector3(84f, 0f, -20f));
		Assert.Contains("Farmstead", GameClient.player.PlayerData.VisitedMapObjectNames);
		Assert.True(FarmsteadOnTheMap());
		WalkTo(new Vector3(84f, 0f, -30f));
		WalkTo(new Vector3(48f, 0f, -30f));
		WalkTo(new Vector3(48f, 0f, -50f));
		MasterSpawner world = MasterSpawner.S;
		WalkTo(new Vector3(60f, 0f, -60f), () => LoadingScreenController.Instance != null);
		Game.WaitUntil(() => LoadingScreenController.Instance == null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized, 3000);
		Assert.Equal("forest", Application.loadedLevelName);
		// The spawner held from before compares equal to null once its scene is unloaded, while
		// the new one exists.
		Assert.True(world == null && MasterSpawner.S != null);
		Assert.Contains("Farmstead", GameClient.player.PlayerData.VisitedMapObjectNames);

		// and in the saved game, continued
		GameClient.S.saveData();
		Game.ToMenu();
		Game.Click("Continue");
		Game.Do("click UI Root/UIGameMenu_PC(Clone)/RightButton");
		// The continued game opens the quest's box first, and it has to be closed before the map
		// can open.
		Game.WaitUntil(() => UIWindowsManager.TopWindow is UIInfoBox && !UIWindowsManager.IsAnimating);
		Game.Click("OK"); // the quest's box
		Game.WaitUntil(() => UIWindowsManager.IsStackEmpty);
		Assert.True(FarmsteadOnTheMap());
	}

	[Fact]
	public void Monsters_far_from_the_player_are_switched_off_and_come_back_as_the_player_returns()
	{
		Game.NewGame();
		BetterAI[] zombies = Object.FindObjectsOfType<BetterAI>();
		Assert.NotEmpty(zombies);
		Vector3 home = PlayerTransform.position;
		// 200 units away on both axes is far enough to switch off every monster.
		StandAt(new Vector3(-200f, 0f, -200f), Vector3.forward);
		Game.Do("wait 20");
		Assert.All(zombies, z => Assert.False(z.CachedGameObject.activeSelf));
		StandAt(home, Vector3.forward);
		Game.Do("wait 20");
		Assert.All(zombies, z => Assert.True(z.CachedGameObject.activeSelf));
		// Coming back must not register a monster in BotsMap[-1] a second time.
		Assert.All(zombies, z => Assert.Single(CharacterDamage.BotsMap[-1], b => b.gameObject == z.CachedGameObject)); // listed once
	}

	[Fact]
	public void Entering_the_evacuation_zone_and_agreeing_takes_the_player_to_the_purgatory()
	{
		Game.NewGame();
		// The walk stops as soon as the prompt pauses the game's time.
		WalkTo(new Vector3(40f, 0f, -40f), () => Time.timeScale == 0f);
		Game.WaitUntil(() => Shows("Evacuate from here?") && !UIWindowsManager.IsAnimating);
		Game.Click("Yes");
		Game.WaitUntil(() => Application.loadedLevelName == "purgatory", 600);
	}

	[Fact]
	public void A_story_message_shows_once_where_the_player_comes_upon_it_and_the_farmstead_s_traps_go_off()
	{
		Game.NewGame();
		// Earlier messages have to be gone so that the message checked below is the story's own.
		RunUntil(() => !HUD.Instance.IsInfoMessageBeingShown(), 1000);
		StandAt(new Vector3(-40f, 0f, 0f), Vector3.forward);
		Game.WaitUntil(() => Shows("Someone camped here once. The ashes are cold."), 100);
		StandAt(new Vector3(-60f, 0f, 0f), Vector3.forward);
		RunUntil(() => !HUD.Instance.IsInfoMessageBeingShown(), 400);
		StandAt(new Vector3(-40f, 0f, 0f), Vector3.forward);
		Game.Do("wait 20");
		// Coming back to the same spot does not show the message again.
		Assert.False(Shows("Someone camped here once. The ashes are cold."));

		// the farmstead's traps: a house trap shuts its door and brings a monster as the player steps away, so does a house
		// spawner, an alarm goes off, and a monster trigger wakes its monster
		WalkTo(new Vector3(48f, 0f, -34f));
		WalkTo(new Vector3(60f, 0f, -34f));
		WalkTo(new Vector3(60f, 0f, -40f)); // the house trap
		Assert.Contains(Object.FindObjectsOfType<FarmingController>(), f => f.Type == EntityController.EntityTypes.DOOR);
		WalkTo(new Vector3(72f, 0f, -35f));
		WalkTo(new Vector3(72f, 0f, -40f)); // the house spawner
		WalkTo(new Vector3(84f, 0f, -35f));
		WalkTo(new Vector3(84f, 0f, -40f)); // the alarm
		Assert.NotNull(SecuritySystemTrigger.ActiveSecuritySystem);
		WalkTo(new Vector3(96f, 0f, -35f));
		WalkTo(new Vector3(96f, 0f, -40f)); // the monster trigger
		// Three monsters must end up in the area with x > 50 and z < -25.
		RunUntil(() => Object.FindObjectsOfType<BetterAI>().Count(z => z.CachedTransform.position.x > 50f && z.CachedTransform.position.z < -25f) == 3, 100);
	}

	[Fact]
	public void An_anomaly_burns_the_player_inside_it_and_stops_once_the_player_is_out()
	{
		Game.NewGame();
		RunUntil(() => !FPSPlayer.Instance.IsInvulnerable, 500);
		Vector3 anomaly = Object.FindObjectOfType<Anomalies.RandomAnomaly>().CachedTransform.position;
		StandAt(anomaly, Vector3.forward);
		RunUntil(() => FPSPlayer.Instance.hitPoints < 100f, 200);
		StandAt(anomaly + Vector3.right * 10f, Vector3.forward);
		Run(150); // the last burn runs its course
		float hp = FPSPlayer.Instance.hitPoints;
		Run(150);
		Assert.Equal(hp, FPSPlayer.Instance.hitPoints);
	}

	// The Burner leaves a flame stone; walking over it picks it up, the HUD's message (U) installs it in the
	// artifact slot, where it halves the heat's harm and its indicator shows the Burner near; the detector from the
	// cache beeps there
	[Fact]
	public void The_Burner_leaves_an_artifact_that_the_player_picks_up_and_wears()
	{
		Game.NewGame();
		TakeTheAnomalyCache();
		// The cache puts item 72 in the detector slot.
		Assert.Equal(72, GameClient.player.InventorySlots.GetItemForSlot(InventorySlots.AnomaliesDetectorSlotID).ID);
		AudioSource beep = FPSPlayer.Instance.GetComponentInChildren<AnomalyDetector>().GetComponent<AudioSource>();
		Assert.Null(beep.clip); // no anomaly near

		// The walk stops once the stone, item 70, is picked up.
		WalkTo(Object.FindObjectOfType<ArtifactPickup>().CachedTransform.position, () => Game.Count(70) == 1);
		Game.WaitUntil(() => Game.Label("NightMessageLabel")?.EndsWith("flame stone") == true, 100);
		// The detector's clip switches as soon as an anomaly is near.
		Assert.Equal("AnomalyDetectorNear", beep.clip.name);
		Game.Do("key U", "wait 60");
		Game.Click("Install artifact");
		Game.WaitUntil(() => UIWindowsManager.IsStackEmpty);
		Assert.Equal(70, GameClient.player.InventorySlots.GetItemForSlot(InventorySlots.FirstArtifactSlotID).ID);
		// The worn stone halves thermal damage.
		Assert.Equal(0.5f, GameClient.player.PlayerData.DamageModificators[Debuffs.DamageType.TERMAL]);
		Assert.Contains(Object.FindObjectsOfType<UIArtifactIndicatorButton>(), b => b.Visible && b.Artifact?.ID == 70);
	}

	// Bolts from the cache, thrown into the Forge, turn its craft circle to its mark, and the Forge leaves its
	// bonus, its stone (throwing is open on the second story's map)
	[Fact]
	public void Bolts_thrown_into_the_Forge_complete_its_circle_and_it_leaves_its_stone()
	{
		Game.NewGame("Story", "Forest story2");
		TakeTheAnomalyCache();
		Anomalies.RandomAnomaly forge = FaceTheForge();
		Anomalies.AnomalyCraftCircle circle = forge.GetComponent<Anomalies.AnomalyConditionsController>().CraftCircles[0];
		Vector3 center = forge.CachedTransform.position;

		// Each throw takes one bolt and moves the circle one state on.
		Assert.Equal((3, 2), (Game.Count(71), circle.currentState));
		Tap("Mouse1", 100);
		Assert.Equal((2, 1), (Game.Count(71), circle.currentState));
		Assert.DoesNotContain(Object.FindObjectsOfType<ArtifactPickup>(), p => Vector3.Distance(p.CachedTransform.position, center) < 3f);
		Tap("Mouse1", 100);
		Assert.Equal((1, 0), (Game.Count(71), circle.currentState));
		// The stone, item 73, appears only when the circle reaches 0, within 3 units of the Forge.
		Assert.Contains(Object.FindObjectsOfType<ArtifactPickup>(), p => p.ArtId == 73 && Vector3.Distance(p.CachedTransform.position, center) < 3f);
	}

	[Fact]
	public void The_first_story_keeps_throwing_locked_until_a_quest_allows_it()
	{
		Game.NewGame();
		LootSupplyCrate(); // its two grenades
		Tap("Mouse1", 100);
		// With throwing locked, the right click throws nothing and both grenades remain.
		Assert.Equal(2, GameClient.player.Inventory.GetTotalAmount(6));

		GameClient.player.PlayerData.IsWeaponThrowingAvailable = true; // as the quest that unlocks throwing does
		Tap("Mouse1", 100);
		Assert.Equal(1, GameClient.player.Inventory.GetTotalAmount(6));
	}

	[Fact]
	public void The_fishing_rod_stays_away_on_dry_land()
	{
		Game.NewGame("Story", "Forest story2");
		Game.Do("key Alpha3", "wait 30");
		StandAt(new Vector3(-25f, 0f, 14.5f), -Vector3.forward); // the pond behind
		GameClient.player.InventorySlots.InsertItem(GameClient.player.Inventory.GetItemsByID(5)[0], InventorySlots.FarmingToolsSlotID);
		Game.Do("wait 5", "key Alpha3", "wait 30");
		// The null-conditional is needed because the hand may hold nothing.
		Assert.NotEqual(WeaponItem.Types.FISHING_ROD, WeaponInHand?.WeaponType);
	}
}
