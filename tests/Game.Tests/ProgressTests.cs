using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Tasks and progression, and death: the story's quests, a quest giver's quest, global and challenge
// tasks, the quest log, experience and levels, skills, night messages; dying and coming back, restarting the story.
// No player's path on the PC reaches a survival or adventure game (see README), so none is tested here.
public class ProgressTests
{
	static Player Player => GameClient.player;
	static TasksManager Tasks => GameClient.player.tasksManager;

	static int Amount(int itemID) => Player.Inventory.GetTotalAmount(itemID);
	/// <summary>
	/// Sorted, so the quests compare as an array whatever order the manager keeps them in.
	/// </summary>
	static int[] QuestIDs() => Tasks.QuestTasks.Select(q => q.ID).OrderBy(id => id).ToArray();
	static bool Shows(string text) => Game.Screen().Contains(text);

	// Clicks the control that shows the text once it shows and no window moves, then waits for the windows to stand still.
	static void Press(string text)
	{
		// Clicks only once no window moves, and waits again for the window that the click opens or
		// closes.
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating && Game.Control(text) != null);
		Game.Click(text);
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
	}

	// The player picks up every pickup of the item that lies in the world.
	static void PickUp(int itemID)
	{
		BetterList<Transform> pickups = PickupObject.GetAllObjectsByID(itemID);
		// A BetterList is walked up to its size.
		for (int i = 0; i < pickups.size; i++)
			pickups[i].GetComponent<PickupObject>().TryToPickItem();
		Game.Do("wait 10");
	}

	// An item comes into the inventory and is handed on as a pickup is (FPSPlayer.OnItemPickup).
	static void Give(int itemID, int amount)
	{
		Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
		item.Amount = amount;
		Player.Inventory.AddItem(item);
		// The pickup hand-on lets tasks count the item as if it had been picked up.
		FPSPlayer.Instance.OnItemPickup(item, amount);
	}

	// A new story, its first quest (the sticks) done and the second one read.
	static void StoryAfterFirstQuest()
	{
		Game.NewGame();
		// Item 21 is the sticks of the first quest.
		PickUp(21);
		Press("OK");
		Game.WaitUntil(() => Shows("Kill the [FFFFFF]Zombie[-]"));
		Press("OK");
	}

	[Fact]
	public void The_story_leads_from_quest_to_quest_to_its_end_and_back_to_the_menu()
	{
		Game.NewGame();
		Assert.Equal(new[] { 1 }, QuestIDs()); // the world's quest activation trigger starts the story

		PickUp(21);
		Assert.Contains("Quest completed: Firewood", Game.Screen());
		Press("OK");
		// The firewood quest gives 50 experience.
		Assert.Equal(50, Player.Account.Experience);
		Assert.Contains(1, GlobalPlayerData.S.CompletedStoryQuestIDs);
		Assert.Equal(1, GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID);

		// the next story quest comes after a delay, on the HUD too
		Game.WaitUntil(() => Shows("Kill the [FFFFFF]Zombie[-] that roams the forest."));
		Assert.Equal(new[] { 2 }, QuestIDs());
		Assert.Equal("0/1", Game.Label("ActiveTaskProgressLabel_Standalone"));
		Assert.Equal(2, GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID);
		Press("OK");

		Tasks.OnMobKilled(1, MobFamilyTypes.ZOMBIE); // what a zombie's death reports (CharacterDamage.Die)
		Game.WaitUntil(() => Shows("Quest completed: The walking dead"));
		Press("OK");
		Assert.True(Player.PlayerData.IsQuestLineCompleted());
		Assert.Contains("The story is over. Thank you for playing! Keep playing?", Game.Screen());
		Press("No");
		Game.WaitUntil(() => Application.loadedLevelName == "start" && UIGameMenu.Instance != null);
	}

	[Fact]
	public void The_fisherman_offers_his_quest_as_the_player_walks_up_taken_with_U_and_done_with_a_caught_fish()
	{
		StoryAfterFirstQuest(); // its sticks make a trap
		// The first walk leads to a waypoint; the second stops as soon as the fisherman's offer
		// shows.
		Game.WalkTo(new Vector3(30f, 0f, -5f));
		Game.WalkTo(new Vector3(60f, 0f, -20f), () => Shows("New quest: A fish for the fisherman"));
		Game.Do("press U");
		// U is held until the quest is taken, with 100 as the limit.
		Game.RunUntil(() => QuestIDs().Length == 2, 100);
		Game.Do("release U");
		Assert.Equal(new[] { 2, 3 }, QuestIDs());

		// a trap, built a little away from him, catches a fish that the player takes walking into it
		Game.WalkTo(new Vector3(48f, 0f, -12f));
		Game.Do("key B");
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating && ShopWindow.Instance != null);
		ShopWindow.Instance.SwitchToMode(ShopWindow.Filters.CONSTRUCTION_YARD);
		Game.Do("wait 5");
		if (Game.Control("OK") != null) Press("OK"); // the construction yard's tip, the first time
		Game.Do("click " + Game.Control("Trap") + "/ActionButton");
		// The construction can be placed with E only once the shop has closed and the game runs
		// again.
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating && Time.timeScale > 0f && FPSPlayer.Instance.CanInteractWithConstruction(out _));
		Game.Do("key E");
		Press("Build");
		// The limit of 2000 gives the trap time to catch one fish.
		Game.WaitUntil(() => TrapTrigger.AllTraps.size == 1 && TrapTrigger.AllTraps[0].TrapInstance.ItemsCount == 1, 2000);
		long gold = Player.Account.Gold;
		int points = Player.PlayerData.PooledSkillPoints;
		Game.Do("press W");
		// Walking into the trap takes the fish, and W is held until quest 3 is no longer in
		// progress.
		Game.WaitUntil(() => !Tasks.IsQuestProcessed(3), 300);
		Game.Do("release W");
		Assert.True(Player.PlayerData.IsQuestTaskCompleted(3));
		// the quest's 40 gold and skill point, and level 2's 50 gold and 2 points that its experience brings
		Assert.Equal((gold + 90, points + 3, 0), (Player.Account.Gold, Player.PlayerData.PooledSkillPoints, Amount(14)));
		Assert.Null(QuestGiver.GetAvailableQuestDescriptor(1, false)); // done once, the fisherman has nothing more
	}

	[Fact]
	public void A_global_task_is_completed_once_with_its_reward()
	{
		Game.NewGame();
		int medkits = Amount(12);
		for (int i = 0; i < 4; i++)
			Tasks.OnMobKilled(1, MobFamilyTypes.ZOMBIE);
		// Four of the five kills count, but no reward comes yet.
		Assert.Equal((4, 0), (Tasks.GlobalTasks.Single().CurrentAmount, Amount(12) - medkits));

		// The fifth kill completes the task, which gives two of item 12.
		Tasks.OnMobKilled(1, MobFamilyTypes.ZOMBIE);
		Game.Do("wait 10");
		Assert.Equal("Achievement: Kill 5 Zombie.", Game.Label("InfoMessageLabel"));
		Assert.Equal(2, Amount(12) - medkits);
		Assert.True(GlobalPlayerData.S.IsGlobalTaskCompleted(1));

		// a single shot: the next game does not offer it again
		Game.NewGame();
		Assert.Empty(Tasks.GlobalTasks);
	}

	[Fact]
	public void A_challenge_comes_after_its_delay_and_pays_out_when_done()
	{
		Game.NewGame();
		Assert.Empty(Tasks.ChallengeTasks);
		Game.WaitUntil(() => Tasks.ChallengeTasks.Count == 1, 400);
		int points = Player.PlayerData.PooledSkillPoints;
		int cooked = Amount(15);

		// Three of item 14 meet the challenge, which gives 2 skill points and one of item 15.
		Give(14, 3);
		Game.Do("wait 5");
		Assert.Empty(Tasks.ChallengeTasks);
		Assert.True(Player.PlayerData.IsChallengeTaskCompleted(1));
		Assert.Equal((points + 2, cooked + 1), (Player.PlayerData.PooledSkillPoints, Amount(15)));
	}

	// One that can't end early ends as the tasks refresh and pays the same; the fish counts with no HUD message showing
	[Fact]
	public void A_challenge_that_cannot_end_early_pays_out_once_its_count_is_reached()
	{
		Game.NewGame();
		// The wait for the HUD message to clear lets the fish count with no message showing.
		Game.WaitUntil(() => Tasks.ChallengeTasks.Count == 1 && !HUD.Instance.MessageLabel.Visible, 400);
		// Forced off, so the challenge can only end as the tasks refresh.
		Tasks.ChallengeTasks[0].CanBeCompletedPrematurely = false;
		int points = Player.PlayerData.PooledSkillPoints;
		Give(14, 3);
		Game.Do("wait 5");
		Assert.Empty(Tasks.ChallengeTasks);
		Assert.Equal(points + 2, Player.PlayerData.PooledSkillPoints);
	}

	[Fact]
	public void The_tasks_window_lists_quests_global_tasks_statistics_and_the_log()
	{
		Game.NewGame();
		// The 60 frames let the window open.
		Game.Do("key Tab", "wait 60");
		Assert.Contains("Story: firewood[-] /  / Gather [FFFFFF]3[-] [FFFFFF]Sticks[-] for a campfire.", Game.Screen());
		Assert.Contains("Progress 0 / 3", Game.Screen());
		Game.Click("Global tasks");
		Assert.Contains("| Kill 5 Zombie.", Game.Screen());
		Game.Click("Statistics");
		Assert.Contains("| Game sessions", Game.Screen());
		Game.Click("Quest tasks");
		Assert.Contains("Progress 0 / 3", Game.Screen());
		Game.Do("key Escape", "wait 60");

		PickUp(21);
		Press("OK");
		// J opens the log, where the done quest shows its result.
		Game.Do("key J", "wait 60");
		Assert.Contains("Firewood[-] Result: /  / Well done! Now you can make a fire.", Game.Screen());
		Game.Do("key Escape", "wait 60");
	}

	[Fact]
	public void Experience_raises_the_level_gives_its_rewards_and_shows_the_new_level()
	{
		Game.NewGame();
		long gold = Player.Account.Gold;
		int points = Player.PlayerData.PooledSkillPoints;
		// 99 is one short of the 100 that level 2 takes.
		Player.PlayerData.AddExperience(99); // what quests, contracts and plasma hand on
		Assert.Equal(1, Player.PlayerData.Level);

		Player.PlayerData.AddExperience(1);
		Game.WaitUntil(() => Shows("LevelUpWindow(Clone)/LevelLabel | Level [FFEB04]2[-]"));
		Assert.Equal((gold + 50, points + 2), (Player.Account.Gold, Player.PlayerData.PooledSkillPoints));
		Press("OK");
	}

	[Fact]
	public void A_level_s_item_rewards_go_to_the_inventory_as_its_window_closes()
	{
		Game.NewGame();
		Player.PlayerData.AddExperience(100);
		Game.WaitUntil(() => Shows("LevelUpWindow(Clone)/LevelLabel | Level [FFEB04]2[-]"));
		Press("OK");
		// 100 + 200 = 300 in all.
		Player.PlayerData.AddExperience(200); // level 3, whose rewards are a drop list's items
		Game.WaitUntil(() => Shows("LevelUpWindow(Clone)/LevelLabel | Level [FFEB04]3[-]"));
		// The items are counted before OK, since the rewards come as the window closes.
		int items = Player.Inventory.GetItemsListAccess().Sum(i => i.Amount);
		Press("OK");
		Assert.True(Player.Inventory.GetItemsListAccess().Sum(i => i.Amount) > items);
	}

	// A helper hint shows on the HUD once its conditions hold (once a profile: helperState.bin keeps it)
	[Fact]
	public void A_helper_hint_shows_when_the_player_is_badly_hurt()
	{
		Game.ToMenu();
		File.Delete(Path.Combine(Game.DataFolder, FPSPlayer.helperStateName)); // a profile that has not seen it yet
		Game.NewGame();
		Assert.False(Shows("You are badly hurt."));
		// 30 hit points is low enough for the hint.
		FPSPlayer.Instance.hitPoints = 30;
		Game.WaitUntil(() => Shows("You are badly hurt."), 200);
	}

	[Fact]
	public void A_skill_is_learned_with_skill_points_and_refused_without_them()
	{
		StoryAfterFirstQuest(); // the skills open with the first quest done
		const string Learn = "click UI Root/StoryModeSkillsWindow(Clone)/WeaponSkillsGroup/SkillItem(Clone)[0]/PurchaseButton";
		Game.Do("key Escape", "wait 60");
		Press("Skills");
		int points = GlobalPlayerData.S.SkillPoints;

		// 4 is one short of the 5 points this skill costs.
		GlobalPlayerData.S.SkillPoints = 4;
		Game.Do(Learn, "wait 60");
		Assert.Contains("Not enough skill points.", Game.Screen());
		Press("OK");
		Assert.False(GlobalPlayerData.S.IsSkillLearned(3));

		GlobalPlayerData.S.SkillPoints = points;
		Game.Do(Learn, "wait 60");
		Assert.True(GlobalPlayerData.S.IsSkillLearned(3));
		Assert.Equal(points - 5, GlobalPlayerData.S.SkillPoints);
		// 1.1 means unarmed hits deal 10 % more.
		Assert.Equal(1.1f, Player.PlayerData.Boosts.UnarmedDamageFactor, 3);
		Assert.Contains("No weapon skills left", Game.Screen());
		Press("OK");
	}

	[Fact]
	public void At_night_the_HUD_proposes_a_campfire_and_U_lays_out_one()
	{
		Game.NewGame();
		DayController.S.SetCurrentTime(22 * 60);
		Game.WaitUntil(() => Shows("Night is coming. Build a campfire!") && Shows("NightMessageInteractionTipLabel | Press"));
		Assert.Empty(ConstructionPlaceholderTrigger.AllPlaceholders);
		Game.Do("key U", "wait 10");
		Assert.Equal(GameSettings.S.NightMessageCampfireIdentifier, ConstructionPlaceholderTrigger.AllPlaceholders.Single().Placeholder.RecipeID);
		Assert.Equal("campfire", Game.Label("CurrentTargetLabel")); // in front of the player, to be built with E
	}

	[Fact]
	public void A_story_player_killed_in_the_death_trap_comes_back_at_the_resurrection_zone_with_half_health_and_worn_items()
	{
		Game.NewGame();
		// The spawn's invulnerability has to wear off before the fall can kill.
		Game.WaitUntil(() => !FPSPlayer.Instance.IsInvulnerable);
		// A weapon in slot 0 shows that wear reaches items not in hand too.
		WeaponItem spare = Player.Inventory.GetItemsListAccess().OfType<WeaponItem>().First(w => w.SlotID == 0); // not in hand
		float durability = spare.Durability;

		Game.WalkTo(new Vector3(48f, 0f, -30f));
		Game.WalkTo(new Vector3(108f, 0f, -30f));
		// The last walk ends at the trap and stops as soon as the player dies.
		Game.WalkTo(new Vector3(108f, 0f, -40f), () => FPSPlayer.Instance.hitPoints <= 0);
		Game.WaitUntil(() => Shows("You fell to your death."));
		Game.WaitUntil(() => FPSPlayer.Instance.hitPoints > 0);
		// The resurrection zone lies at (15, 1, -2).
		Assert.True(Vector3.Distance(FPSPlayer.Instance.CachedTransform.position, new Vector3(15f, 1f, -2f)) < 0.5f);
		Assert.NotNull(Game.Label("PlayerHealthLabel")); // the HUD back
		// Half of 100 for health, morale and satiation.
		Assert.Equal((50f, 50f, 50f), (FPSPlayer.Instance.hitPoints, Player.PlayerData.Morale, Player.PlayerData.Satiation));
		Assert.True(FPSPlayer.Instance.IsInvulnerable);
		Assert.Equal(1, GlobalPlayerData.S.Story1ModeCurrentDeathsCount);
		// Coming back costs each item 0.1 durability.
		Assert.Equal(durability - 0.1f, spare.Durability, 3);
	}

	[Fact]
	public void Armour_takes_its_share_of_a_hit_of_its_kind_and_wears()
	{
		Game.NewGame();
		Game.WaitUntil(() => !FPSPlayer.Instance.IsInvulnerable);
		// Without armour the hit's damage is taken from full health, which is 100.
		FPSPlayer.Instance.ApplyDamage(null, 20, Debuffs.DamageType.PHYSICAL, DeathReason.MONSTER);
		float bare = 100 - FPSPlayer.Instance.hitPoints;

		Game.LootSupplyCrate(); // its jacket, worn as it comes
		ArmorItem jacket = (ArmorItem)Player.InventorySlots.GetItemForSlot(InventorySlots.BodyArmorSlotID);
		Assert.Equal(30, jacket.ID);
		float hp = FPSPlayer.Instance.hitPoints;
		FPSPlayer.Instance.ApplyDamage(null, 20, Debuffs.DamageType.PHYSICAL, DeathReason.MONSTER);
		// With bare 20, the jacket lets 17 through.
		Assert.Equal(bare * 0.85f, hp - FPSPlayer.Instance.hitPoints, 3); // its 15 % against physical harm
		float durability = jacket.Durability;
		Assert.True(durability < 1);

		hp = FPSPlayer.Instance.hitPoints;
		FPSPlayer.Instance.ApplyDamage(null, 20, Debuffs.DamageType.TERMAL, DeathReason.MONSTER); // heat: no resistance, no wear
		Assert.Equal(bare, hp - FPSPlayer.Instance.hitPoints, 3);
		Assert.Equal(durability, jacket.Durability);
	}

	[Fact]
	public void A_story_restart_goes_back_to_the_checkpoint_or_to_a_new_game()
	{
		Game.NewGame();
		Game.WaitUntil(() => Tasks.ChallengeTasks.Count == 1, 400); // its arrival saves the last checkpoint
		// Two sticks that the checkpoint, saved before them, will not hold.
		Give(21, 2);
		Game.Do("key Escape", "wait 60");
		Press("Settings");
		Press("Restart");
		Press("Yes");
		Press("Load checkpoint");
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized);
		Assert.Equal((0, 0), (Amount(21), Tasks.QuestTasks.Single().CurrentAmount));

		Press("OK"); // the quest, told again
		// Day 2, so a return to day 1 shows the game started again from scratch.
		Player.PlayerData.Day = 2;
		Game.Do("key Escape", "wait 60");
		Press("Settings");
		Press("Restart");
		Press("Yes");
		Press("From scratch");
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized);
		Assert.Equal(1, Player.PlayerData.Day);
	}
}
