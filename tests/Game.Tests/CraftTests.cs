using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CraftTests
{
	static Player Player => GameClient.player;
	/// <summary>
	/// Only animations are waited on: a window that has finished opening counts as settled.
	/// </summary>
	static void Settle() => Game.WaitUntil(() => !UIWindowsManager.IsAnimating);

	// A story game past the quest that unlocks craft
	static void Start()
	{
		Game.NewGame();
		Player.PlayerData.RegisterCompletedQuestTask(GameSettings.S.StoryModeQuestRequiredToUnlockCraft, true);
	}

	// Escape closes the top window, once the last one has settled
	static void Escape()
	{
		Settle();
		Game.Do("key Escape", "wait 1");
		Settle();
	}

	// E at what the player faces, once he faces it and the game runs (the interactions are read at its fixed steps)
	static void Interact()
	{
		Game.WaitUntil(() => Time.timeScale > 0f && FPSPlayer.Instance.CanInteractWithConstruction(out _));
		Game.Do("key E", "wait 1");
		Settle();
	}

	// B opens the shop, switched to that filter's mode
	static void Shop(ShopWindow.Filters filter)
	{
		Game.Do("key B", "wait 1");
		Settle();
		ShopWindow.Instance.SwitchToMode(filter);
		// Five frames for the switched list before its rows are looked up.
		Game.Do("wait 5");
	}

	// Places a construction from the construction yard in front of the player and builds it there (E, Build)
	internal static void Build(string title)
	{
		Shop(ShopWindow.Filters.CONSTRUCTION_YARD);
		if (Game.Control("OK") != null) Game.Click("OK"); // the construction yard's tip, the first time
		Settle();
		ClickRow(title);
		Settle();
		Interact();
		Game.Click("Build");
		// Done only once the bar has come and gone and no placeholder is left: the construction
		// then stands.
		Game.WaitUntil(() => CraftController.Instance != null);
		Game.WaitUntil(() => CraftController.Instance == null && ConstructionPlaceholderTrigger.AllPlaceholders.Count == 0);
	}

	static Campfire BuildCampfire()
	{
		Game.Give(21, 3); // the stones: a new game's two
		Build("Campfire");
		// Waits for the built campfire to register; Single then needs it to be the only one.
		Game.WaitUntil(() => Campfire.AllCampfires.Count == 1);
		return Campfire.AllCampfires.Single();
	}

	// The action button of the shop row that shows that title
	static void ClickRow(string title)
	{
		string row = Game.Control(title);
		// The message is the screen, so a missing row shows what was there instead.
		Assert.True(row != null, Game.Screen());
		Game.Do("click " + row + "/ActionButton", "wait 1");
	}

	// B opens the recipes; Craft takes the ingredients and blocks the player under a progress bar until the
	// item is made
	[Fact]
	public void A_recipe_crafted_from_the_shop_turns_its_ingredients_into_the_item()
	{
		Start();
		Game.Give(21, 2);
		// Counted, not assumed: the rod comes on top of those the inventory already holds.
		int rods = Game.Count(5);
		Shop(ShopWindow.Filters.WEAPONS);
		ClickRow("Fishing rod");
		Game.WaitUntil(() => CraftController.Instance != null);
		// The sticks go when crafting starts, not when the item comes.
		Assert.Equal(0, Game.Count(21));
		// A running craft blocks the player's movement; the block is lifted once the item comes.
		Assert.True(Player.PlayerData.MovementBlocksCount > 0);
		Assert.Contains("Fishing rod", Game.Screen());

		Game.WaitUntil(() => CraftController.Instance == null);
		Assert.Equal(rods + 1, Game.Count(5));
		Assert.Equal(0, Player.PlayerData.MovementBlocksCount);
	}

	// Without the ingredients the recipe shows what it needs and nothing is crafted
	[Fact]
	public void A_recipe_without_its_ingredients_is_refused()
	{
		Start();
		Shop(ShopWindow.Filters.WEAPONS);
		ClickRow("Fishing rod");
		Settle();
		Assert.Contains("Ingredients for Fishing rod", Game.Screen());
		Assert.Contains("Sticks x 2", Game.Screen());
		// Refused means nothing enters the crafting map and the player is not blocked.
		Assert.Empty(Player.CraftedItemsMap);
		Assert.Equal(0, Player.PlayerData.MovementBlocksCount);
		Game.Click("OK");
	}

	// Cancelling gives back what the recipe's recovery chance gives back (the knife's all, the rod's nothing)
	[Fact]
	public void A_cancelled_craft_returns_the_ingredients_that_its_recipe_recovers()
	{
		Start();
		Game.Give(21, 3);
		int stones = Game.Count(22);
		Shop(ShopWindow.Filters.WEAPONS);
		ClickRow("Knife");
		Game.WaitUntil(() => QTEController.Instance != null);
		// The knife took one of the three sticks.
		Assert.Equal(2, Game.Count(21));
		Game.Click("Cancel craft");
		// Cancelling ends the QTE at once and gives back the knife's stick; the stones stay as
		// they were.
		Assert.Null(QTEController.Instance);
		Assert.Equal(3, Game.Count(21));
		Assert.Equal(stones, Game.Count(22));

		int rods = Game.Count(5);
		Shop(ShopWindow.Filters.WEAPONS);
		ClickRow("Fishing rod");
		Game.WaitUntil(() => CraftController.Instance != null);
		// C cancels the bar within five frames.
		Game.Do("key C", "wait 5");
		Assert.Null(CraftController.Instance);
		// Of the three sticks, the knife's came back and the rod's two did not: one is left.
		Assert.Equal(1, Game.Count(21));
		Assert.Equal(rods, Game.Count(5));
		Assert.Empty(Player.CraftedItemsMap);
		Assert.Equal(0, Player.PlayerData.MovementBlocksCount);
	}

	// A QTE recipe crafts under the QTE, which asks at random for clicks on its button or for swipes (a knife is
	// crafted until it asks for swipes). Its button takes no click while hidden; a swipe the way it asks, made with the
	// left button held, wins it and the knife comes; a missed QTE hands the craft to the progress bar, which finishes it.
	[Fact]
	public void A_QTE_is_won_by_a_swipe_the_way_it_asks_and_a_missed_one_leaves_the_craft_to_the_progress_bar()
	{
		Start();
		bool swiped = false;
		// The QTE's kind is random, so up to ten knives are crafted until one asks for a swipe;
		// each round brings its own stick and stone.
		for (int round = 0; round < 10 && !swiped; round++)
		{
			Game.Give(21, 1);
			Game.Give(22, 1);
			int knives = Game.Count(1);
			Shop(ShopWindow.Filters.WEAPONS);
			ClickRow("Knife");
			Game.WaitUntil(() => QTEController.Instance != null);
			QTEController qte = QTEController.Instance;
			Assert.Contains("Crafting Knife", Game.Screen());
			// The button is still hidden here, so the click must hit nothing.
			Assert.Contains("the click falls on nothing", Game.Do("click UI Root/QTEController(Clone)/ActionButton"));
			// Whichever comes first: the QTE ending, its button showing, or its swipe label.
			Game.WaitUntil(() => QTEController.Instance == null || qte.ActionButton.Visible || qte.Label.Visible);
			if (QTEController.Instance != null && qte.Label.Visible)
			{
				// 15 mouse units the way the label says; any other label is taken as a swipe down.
				string move = qte.Label.text switch { "Swipe left" => "-15 0", "Swipe right" => "15 0", "Swipe up" => "0 15", _ => "0 -15" };
				// The swipe counts only with the left button held through the move.
				Game.Do("press Mouse0", "wait 1", "mouse " + move, "wait 1", "release Mouse0", "wait 1");
				// A won QTE finishes the craft without the progress bar.
				Assert.Null(CraftController.Instance);
				swiped = true;
			}
			else
			{
				Game.Do("wait 10"); // the key asked for stays for its time before it counts as missed
				// A missed QTE hands over to the progress bar.
				Game.WaitUntil(() => CraftController.Instance != null);
			}
			// Either way exactly one knife comes and the QTE is gone.
			Game.WaitUntil(() => Game.Count(1) == knives + 1);
			Assert.Null(QTEController.Instance);
			Game.WaitUntil(() => CraftController.Instance == null);
			Assert.Equal(0, Player.PlayerData.MovementBlocksCount);
		}
		// Fails only if all ten rounds asked for clicks.
		Assert.True(swiped);
	}

	// The construction yard places a campfire; E at it and Build put the materials in and build it under the
	// progress bar, which C pauses and E resumes; the campfire stands where it was placed and stays in the save
	[Fact]
	public void A_placed_construction_is_built_from_its_materials_and_kept_in_the_save()
	{
		Start();
		Game.Give(21, 3);
		int stones = Game.Count(22);
		Shop(ShopWindow.Filters.CONSTRUCTION_YARD);
		ClickRow("Campfire");
		Settle();
		ConstructionPlaceholderTrigger placeholder = ConstructionPlaceholderTrigger.AllPlaceholders.Single();
		Vector3 place = placeholder.CachedTransform.position;
		// The placeholder stands 2 to 4 units from the player, in front of him, so that E reaches
		// it.
		Assert.InRange((place - FPSPlayer.Instance.CachedTransform.position).magnitude, 2f, 4f);

		Interact();
		// E at the placeholder shows its ingredients and the Build button.
		Assert.Contains("Ingredients", Game.Screen());
		Game.Click("Build");
		Game.WaitUntil(() => CraftController.Instance != null);
		Assert.Equal(0, Game.Count(21));
		// Building took all three sticks and two stones.
		Assert.Equal(stones - 2, Game.Count(22));
		Assert.Contains("CraftedItemLabel | Campfire", Game.Screen());
		Game.Do("key C", "wait 5");
		Assert.Null(CraftController.Instance);
		// For a construction C pauses the craft: the placeholder stays and the craft resumes from
		// there.
		Assert.True(placeholder.Placeholder.IsCraftPaused);
		Assert.Equal(0, Player.PlayerData.MovementBlocksCount);

		Interact();
		// E at the paused placeholder resumes it; the placeholder goes once the campfire stands.
		Game.WaitUntil(() => Campfire.AllCampfires.Count > 0 && CraftController.Instance == null);
		Assert.Empty(ConstructionPlaceholderTrigger.AllPlaceholders);
		// Assert.Equal goes by Equals, exact in each component, not by the approximate ==: the
		// campfire stands at the placeholder's very position.
		Assert.Equal(place, Campfire.AllCampfires.Single().CachedTransform.position);
		Assert.Equal(0, Player.PlayerData.MovementBlocksCount);

		// Saved, then loaded again through the menu's Continue, as a player would.
		GameClient.S.saveData();
		Game.ToMenu();
		Game.Click("Continue");
		Game.Do("click UI Root/UIGameMenu_PC(Clone)/RightButton");
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized);
		Assert.Equal(place, Campfire.AllCampfires.Single().CachedTransform.position);
		// A positive TTL means the fire still burns after loading.
		Assert.True(Campfire.AllCampfires.Single().TTL > 0);
	}

	// By a burning campfire the player is in camp (morale rises); E opens it: raw fish cooks there while the
	// game runs and comes to the player, a stick feeds the fire, rain shortens it, and a fire too low to cook refuses
	[Fact]
	public void A_campfire_cooks_keeps_burning_on_fuel_and_refuses_to_cook_when_too_low()
	{
		Start();
		Campfire fire = BuildCampfire();
		Player.PlayerData.Morale = 50;
		// Fifty frames by the burning fire raise the morale from 50.
		Game.Do("wait 50");
		Assert.True(Player.PlayerData.IsAroundCamp);
		Assert.True(Player.PlayerData.Morale > 50);

		Game.Give(14, 1);
		int cooked = Game.Count(15);
		Interact();
		Game.Click("Cooked fish");
		// Cooking takes the fish at once but runs without the crafting bar; the cooked fish comes
		// only while the game runs, after the window closes.
		Assert.Equal(0, Game.Count(14));
		Assert.Null(CraftController.Instance);
		Escape();
		Game.WaitUntil(() => Game.Count(15) == cooked + 1);

		Game.Give(21, 1);
		float ttl = fire.TTL;
		Interact();
		// One stick adds half a game hour of burning times the fire's efficiency, checked to one
		// decimal place.
		Game.Do("click " + Game.Control("+00:15"), "wait 1");
		Assert.Equal(0, Game.Count(21));
		Assert.Equal(DayController.GHoursToRSeconds(0.5f) * fire.Efficiency, fire.TTL - ttl, 1);
		Escape();

		ttl = fire.TTL;
		FPSPlayer.Instance.StartRain(60f, 1f, 1f);
		// Rain divides the time left by the fire's rain multiplier at once.
		Assert.Equal(ttl / fire.RainMultiplier, fire.TTL, 1);

		// Skipped to 5 seconds of fire left: too low to cook.
		fire.OnTimeSkipped(fire.TTL - 5f);
		Game.Give(14, 1);
		Interact();
		Game.Click("Cooked fish");
		Assert.Contains("You need a burning campfire.", Game.Screen());
		// The raw fish stays and nothing is crafted.
		Assert.Equal(1, Game.Count(14));
		Assert.Empty(Player.CraftedItemsMap);
	}

	// A station's recipe needs the station: refused before the anvil is built, crafted at it after (E, the
	// recipe)
	[Fact]
	public void A_workstation_crafts_its_recipes_once_built_and_near()
	{
		Start();
		Game.Give(21, 1);
		Game.WalkTo(Game.Campsite); // four stones lie there: six with a new game's two, for the anvil's four and the axe's one
		Assert.Equal(6, Game.Count(22));
		int axes = Game.Count(2), sticks = Game.Count(21); // with those that the way past the sticks may give
		Shop(ShopWindow.Filters.ANVIL);
		ClickRow("Axe");
		Settle();
		Assert.Contains("Can't craft", Game.Screen());
		Assert.Contains("Requires: [B2B2CC]Anvil", Game.Screen());
		Assert.Empty(Player.CraftedItemsMap);
		Game.Click("OK");
		Escape();

		Build("Anvil");
		// E reaches the anvil's recipes only once the player counts as near it.
		Game.WaitUntil(() => Anvil.AllAnvils.Count == 1 && Player.PlayerData.IsNearAnvil);
		Interact();
		Game.Click("Axe");
		Game.WaitUntil(() => CraftController.Instance != null);
		Game.WaitUntil(() => CraftController.Instance == null);
		Assert.Equal(axes + 1, Game.Count(2));
		// The axe took one stick.
		Assert.Equal(sticks - 1, Game.Count(21));
	}

	// On the second story's map the lab bench, built from the campsite's stones and a new game's empty bottle,
	// researches the stone that the Forge leaves into notes (the stone stays), activates the stone, found inactive, and
	// recharges the spent battery that lies west of the campsite; the woken stone, installed, halves the heat's harm
	[Fact]
	public void A_lab_bench_researches_activates_an_artifact_and_recharges_a_battery()
	{
		Game.NewGame("Story", "Forest story2");
		Game.TakeTheAnomalyCache();
		Game.FaceTheForge();
		// Two bolts thrown with Mouse1 onto the ground before the Forge, 100 world frames each.
		Game.Tap("Mouse1", 100);
		Game.Tap("Mouse1", 100);
		// Walks only until the stone is picked up, not to its very point.
		Game.WalkTo(UnityEngine.Object.FindObjectsOfType<ArtifactPickup>().First(p => p.ArtId == 73).CachedTransform.position, () => Game.Count(73) == 1);
		Game.WalkTo(Game.Campsite);
		Game.WalkTo(new Vector3(-55f, 0f, 30f), () => Game.Count(101) == 1);
		// Both start inactive; the bench is to change that.
		Assert.True(Player.Inventory.GetItemsByID(73).Single().RequiresActivation && Player.Inventory.GetItemsByID(101).Single().RequiresActivation);

		Build("Lab bench");
		Game.WaitUntil(() => LabBench.AllLabBenches.Count == 1 && Player.PlayerData.IsNearLabBench);
		Interact();
		Game.Click("Forge stone notes");
		Assert.Equal(1, Game.Count(73));
		Game.Click("Activation recipe");
		Game.Click("Recharge recipe");
		// The notes leave the stone; activation and recharge take the stone and the battery while
		// they run.
		Assert.Equal((0, 0), (Game.Count(73), Game.Count(101)));
		Escape();
		// With the window closed the game runs and the three crafts finish: the notes come, the
		// stone and the battery come back.
		Game.WaitUntil(() => Game.Count(102) == 1 && Game.Count(73) == 1 && Game.Count(101) == 1);
		Item stone = Player.Inventory.GetItemsByID(73).Single(), battery = Player.Inventory.GetItemsByID(101).Single();
		Assert.Equal((false, 1), (stone.RequiresActivation, stone.ActivationsCount));
		Assert.Equal((false, 2), (battery.RequiresActivation, battery.ActivationsCount));

		Game.Do("key I");
		Game.WaitUntil(() => UIWindowsManager.TopWindow is InventoryWindow && !UIWindowsManager.IsAnimating);
		// The stone's action button installs it in the first artifact slot.
		Game.Do("click " + Game.Control("Forge stone") + "/ActionButton", "wait 5");
		Escape();
		Assert.Equal(stone, Player.InventorySlots.GetItemForSlot(InventorySlots.FirstArtifactSlotID));
		Assert.Equal(0.5f, Player.PlayerData.DamageModificators[Debuffs.DamageType.TERMAL]);
	}

	// A built trap catches what its drop list gives (a fish) in its own time; walking into it collects the catch
	[Fact]
	public void A_trap_catches_in_time_and_gives_its_catch_to_the_player_walking_in()
	{
		Start();
		Game.Give(21, 3);
		int fish = Game.Count(14);
		Build("Trap");
		Game.WaitUntil(() => TrapTrigger.AllTraps.size == 1);
		Trap trap = TrapTrigger.AllTraps[0].TrapInstance;
		Assert.Equal(0, trap.ItemsCount);
		// A catch can take up to 500 frames; the fish stays in the trap until collected.
		Game.WaitUntil(() => trap.ItemsCount == 1, 500);
		Assert.Equal(fish, Game.Count(14));

		// The trap stands in front of the player, where Build placed it, so walking forward enters
		// it.
		Game.Do("press W");
		Game.WaitUntil(() => Game.Count(14) == fish + 1, 300);
		Game.Do("release W");
		Assert.Equal(0, trap.ItemsCount);
	}

	// The player turns to the puddle, walks into it and looks down at the water; E offers to fill the empty
	// bottle of a new game: it becomes water
	[Fact]
	public void A_puddle_fills_an_empty_bottle()
	{
		Game.NewGame("Story", "Forest story2");
		int bottles = Game.Count(23), water = Game.Count(11);
		Transform player = FPSPlayer.Instance.CachedTransform;
		// At the player's height, so the turn below is level.
		Vector3 puddle = new Vector3(-12f, player.position.y, -12f);
		// Shortest signed turn, in -180..180: from yaw 350 to 10 it is +20, not -340.
		float turn = Mathf.DeltaAngle(player.eulerAngles.y, Quaternion.LookRotation(puddle - player.position).eulerAngles.y);
		float sensitivity = GlobalPlayerData.S.Settings.MouseSensitivity;
		// The mouse moves by degrees over sensitivity: a 20° turn at sensitivity 2 is 10 units.
		Game.Do(FormattableString.Invariant($"mouse {turn / sensitivity} 0"), "wait 1", "press W");
		Game.WaitUntil(() => Vector3.Distance(player.position, puddle) < 0.5f, 500);
		// Then the view tips 60° down, to the water.
		Game.Do("release W", FormattableString.Invariant($"mouse 0 {-60f / sensitivity}"));
		// E is pressed only once the player is in the puddle and can interact with it.
		Game.WaitUntil(() => FPSPlayer.Instance.IsInPuddle && FPSPlayer.Instance.CanInteractWithPuddle());
		Game.Do("key E", "wait 1");
		Settle();
		Assert.Contains("Gather water", Game.Screen());
		Game.Click("Empty bottle");
		Assert.Equal(bottles - 1, Game.Count(23));
		Assert.Equal(water + 1, Game.Count(11));
	}

	// A turret is placed by hand (Confirm), built, and shoots the monster that comes in range
	[Fact]
	public void A_turret_is_placed_by_hand_and_shoots_a_monster_in_range()
	{
		Start();
		Game.Give(4, 10);
		Shop(ShopWindow.Filters.CONSTRUCTION_YARD);
		ClickRow("Turret");
		Settle();
		Assert.NotNull(PlaceholderPlacementController.Instance);
		// Confirm is clicked only once the placeholder's position is valid.
		Game.WaitUntil(() => ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid);
		Game.Click("Confirm");
		// Confirming ends the manual placement.
		Assert.Null(PlaceholderPlacementController.Instance);
		Interact();
		Game.Click("Build");
		// The turret appearing marks the build done; no wait on the bar is needed.
		Game.WaitUntil(() => Turret.AllTurrets.Count == 1);
		// the player draws a monster from its ground and leads it back to the turret
		Vector3 turret = Turret.AllTurrets.Single().CachedTransform.position;
		Game.Lure();
		Game.WalkTo(turret, () => Vector3.Distance(FPSPlayer.Instance.CachedTransform.position, turret) < 5f);
		// it shoots the monster nearest to it
		CharacterDamage[] zombies = UnityEngine.Object.FindObjectsOfType<BetterAI>().Select(z => z.characterDamage).ToArray();
		// Hit points summed over every monster, so a hit on any counts.
		float hp = zombies.Sum(z => z.hitPoints);
		// RunUntil runs world frames directly, not host waits.
		Game.RunUntil(() => zombies.Sum(z => z.hitPoints) < hp, 500);
	}
}
