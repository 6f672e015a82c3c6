/*
 * Sets stats directly on PlayerData and FPSPlayer, lets game time pass with Skip or with Game.Do
 * waits, and checks the stats, the active debuffs and the HUD labels. Skip removes the roaming
 * monsters and runs frames back to back. UseFromInventory, Answer and CloseWindow wait for windows
 * to stop animating, because clicks made during an animation go unheard. Has<T> reads the debuff
 * list, and DebuffShown reads the HUD's debuff buttons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

// Survival stats and status effects: decay, eating, quick-use, overweight, debuffs, radiation, sleep.
public class StatsTests
{
	static PlayerData Data => GameClient.player.PlayerData;
	/// <summary>
	/// True when any active debuff is of type T, for example Debuffs.BlackoutDebuff.
	/// </summary>
	static bool Has<T>() => Data.myDebuffsController.DebuffsList.ToArray().Any(d => d is T);

	/// <summary>
	/// True when any UIDebuffButton in the scene is visible.
	/// </summary>
	static bool DebuffShown => Object.FindObjectsOfType<UIDebuffButton>().Any(b => b.Visible);

	// Game time in frames of the same loop, not paced by the wall clock (for what the game times by Time.time only). The
	// map's monsters, which roam and would come for the idle player, are taken away: these are the player's own rules.
	static void Skip(float seconds)
	{
		// Each call removes the monsters found at that moment.
		foreach (BetterAI monster in Object.FindObjectsOfType<BetterAI>()) Object.Destroy(monster.gameObject);
		// Runs frames until their FrameTime adds up to at least the given seconds; a FrameTime of
		// 0.02 would make Skip(2) run 100 frames.
		for (float t = 0; t < seconds; t += Engine.FrameTime) Engine.RunFrame();
	}

	static void Start()
	{
		Game.NewGame();
		// Stat changes are checked only once the start's invulnerability is over and the inventory
		// can be used.
		Game.WaitUntil(() => !FPSPlayer.Instance.IsInvulnerable && Data.IsInventoryAvailable);
	}

	// Opens the inventory, selects an item with the given action and clicks the window's Use button.
	static void UseFromInventory(System.Action select)
	{
		Game.Do("key I", "wait 60");
		select();
		// The waits let the window open and the selection register before Use, then let the use
		// take effect.
		Game.Do("wait 40", "click UI Root/InventoryWindow(Clone)/ActionButton", "wait 40");
	}

	/// <summary>
	/// In a new game this slot holds food item 10, as the eating tests count.
	/// </summary>
	static void SelectFirstBeltSlot() => Game.Do("click UI Root/InventoryWindow(Clone)/BeltSlots/SlotButton(Clone)[0]");

	// Clicks the control that shows that text once the windows stand still (the game ignores clicks that close a
	// window while one is animating).
	static void Answer(string text)
	{
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
		Game.Click(text);
	}

	// Esc closes the window on top, once its animation is over.
	static void CloseWindow()
	{
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
		Game.Do("key Escape");
		Game.WaitUntil(() => UIWindowsManager.IsStackEmpty && !UIWindowsManager.IsAnimating);
	}

	[Fact]
	public void Satiation_falls_with_time_morale_from_the_second_day_and_the_HUD_follows()
	{
		Start();
		Skip(65);
		// From a full 100, 65 seconds on day 1 take two or three points of satiation but none of
		// morale.
		Assert.InRange(Data.Satiation, 97, 98);
		Assert.Equal(100, Data.Morale);
		Assert.Equal(Data.Satiation.ToString(), Game.Label("PlayerSatiationLabel"));

		Data.Day = 2;
		Skip(80);
		// From day 2, morale falls as well.
		Assert.InRange(Data.Morale, 97, 98);
		Assert.Equal(Data.Morale.ToString(), Game.Label("PlayerMoraleLabel"));
	}

	[Fact]
	public void A_starving_demoralised_player_loses_health_blacks_out_and_at_no_morale_wakes_up_in_the_insanity_zone()
	{
		Start();
		Data.Day = 2;
		Data.Satiation = 5;
		// Passes the difference so morale ends at 3 whatever it was; from 100 the change is -97.
		Data.ChangeMorale(3 - Data.Morale, DeathReason.DEMORALIZATION);
		Skip(45);
		// Hurt but alive: the health is below 95 and at least 1.
		Assert.InRange(FPSPlayer.Instance.hitPoints, 1, 95);
		Assert.True(Has<Debuffs.BlackoutDebuff>());

		Data.ChangeMorale(50, DeathReason.UNKNOWN);
		Skip(40);
		// With morale raised by 50, the blackout ends within 40 seconds.
		Assert.False(Has<Debuffs.BlackoutDebuff>());

		// with no morale left, insanity seizes him (the morale check's odds: 5 % a check) and he comes to in the map's
		// insanity zone
		Data.ChangeMorale(-Data.Morale, DeathReason.DEMORALIZATION);
		// Sets insanity directly rather than waiting on the check's chance.
		FPSPlayer.Instance.IsInsane = true;
		Game.WaitUntil(() => Game.Label("MessageLabel") == "Insanity overwhelms you!");
		Answer("OK");
		Game.WaitUntil(() => UIWindowsManager.IsStackEmpty);
		// The player comes to within 3 units of that point.
		Assert.True(Vector3.Distance(FPSPlayer.Instance.CachedTransform.position, new Vector3(90f, 1f, -60f)) < 3f);
	}

	[Fact]
	public void Eating_from_the_inventory_raises_satiation_and_uses_up_the_food()
	{
		Start();
		Data.ChangeSatiation(-50, DeathReason.STARVATION);
		UseFromInventory(SelectFirstBeltSlot);
		// 100 less 50 is 50, and the food adds 30, which gives 80; one of the two items is left.
		Assert.Equal(80, Data.Satiation);
		Assert.Equal(1, Game.Count(10));
		CloseWindow();
		Assert.Equal("80", Game.Label("PlayerSatiationLabel"));
	}

	[Fact]
	public void Belt_hotkeys_and_stat_icons_use_the_remedy_that_helps()
	{
		Start();
		Data.ChangeSatiation(-50, DeathReason.STARVATION);
		Data.ChangeMorale(-50, DeathReason.DEMORALIZATION);
		FPSPlayer.Instance.hitPoints = 40;

		Game.Do("key F1", "wait 5");
		// F1 eats from the first belt slot: 50 + 30 = 80.
		Assert.Equal((80f, 1), (Data.Satiation, Game.Count(10)));
		Game.Do("click UI Root/HUD(Clone)/MoraleInteractiveArea", "wait 5");
		// The morale icon uses item 11: 50 + 5 = 55.
		Assert.Equal((55f, 1), (Data.Morale, Game.Count(11)));
		Game.Do("click UI Root/HUD(Clone)/HealthInteractiveArea", "wait 5");
		Assert.Equal(1, Game.Count(13));
		// The health icon uses item 13, which heals over time rather than at once.
		Assert.True(Has<Debuffs.PeriodicHeal>());
	}

	[Fact]
	public void A_remedy_on_cooldown_is_refused_by_the_belt_and_the_inventory()
	{
		Start();
		Data.ChangeSatiation(-80, DeathReason.STARVATION);
		Game.Do("key F1", "wait 10", "key F1", "wait 10");
		// 100 - 80 = 20, and only the first F1 is applied: 20 + 30 = 50, with one item left.
		Assert.Equal((50f, 1), (Data.Satiation, Game.Count(10)));

		UseFromInventory(SelectFirstBeltSlot);
		Assert.Equal("This item can't be used yet.", Game.Label("MessageLabel"));
		// The refused use leaves the item in the inventory.
		Assert.Equal(1, Game.Count(10));
		Answer("OK");
		CloseWindow();

		Skip(2);
		Game.Do("key F1", "wait 10");
		// After 2 seconds the cooldown is over: 50 + 30 = 80, and no item 10 is left.
		Assert.Equal((80f, 0), (Data.Satiation, Game.Count(10)));
	}

	[Fact]
	public void Carrying_too_much_slows_the_player_until_the_load_is_dropped()
	{
		Start();
		// 42 of item 22 push the load to 27.9 against a limit of 20.
		Item stones = Game.Give(22, 42);
		Game.Do("wait 10");
		Assert.True(FPSPlayer.Instance.IsOverweight());
		Assert.True(Data.SlowdownMultiplier < 0.5f, "slowdown " + Data.SlowdownMultiplier);
		Assert.Equal("27.9 / 20", Game.Label("InventoryWeightLabel_Standalone"));
		Assert.Equal("Overweight", Game.Label("PopupLabel(Clone)/Label"));

		// The first debuff button is the overweight one; its window shows a 57 % loss of speed.
		Game.Do("click UI Root/HUD(Clone)/DebuffsGroup/DebuffButton(Clone)[0]", "wait 60");
		Assert.Equal("Movement speed:", Game.Label("ValueLabel"));
		Assert.Equal("-57%[-]", Game.Label("DebuffLabel"));
		Answer("OK");

		// Two stones bring the load under the limit, and the speed comes back in full.
		stones.Amount = 2;
		Game.Do("wait 10");
		Assert.False(FPSPlayer.Instance.IsOverweight());
		Assert.Equal(1, Data.SlowdownMultiplier);
	}

	[Fact]
	public void A_healing_buff_ticks_shows_on_the_HUD_can_be_inspected_and_expires()
	{
		Start();
		FPSPlayer.Instance.hitPoints = 40;
		Game.Do("key F4", "wait 5");
		Skip(3.5f);
		// From 40 health, 3.5 seconds of the buff give between 10 and 20 points.
		Assert.InRange(FPSPlayer.Instance.hitPoints, 50, 60);
		Assert.True(DebuffShown);

		Game.Do("click UI Root/HUD(Clone)/DebuffsGroup/DebuffButton(Clone)[0]", "wait 60");
		Assert.Equal("Healing over time", Game.Label("MessageLabel"));
		Answer("OK");
		Game.Do("wait 60");

		Skip(10);
		// The healing ends at 95, and the buff and its button are gone.
		Assert.Equal(95, FPSPlayer.Instance.hitPoints);
		Assert.False(Has<Debuffs.PeriodicHeal>());
		Assert.False(DebuffShown);
	}

	[Fact]
	public void Sleeping_in_a_bag_skips_hours_restores_the_player_and_must_wait_before_the_next_sleep()
	{
		Start();
		Game.LootSupplyCrate();
		SleepingBagItem bag = (SleepingBagItem)GameClient.player.Inventory.GetItemsByID(31)[0];
		FPSPlayer.Instance.hitPoints = 40;
		Data.ChangeMorale(-50, DeathReason.DEMORALIZATION);
		float minutes = DayController.S.curMinutes, satiation = Data.Satiation;
		// it came into a belt slot
		void SelectTheBag() => Game.Do("click UI Root/InventoryWindow(Clone)/BeltSlots/SlotButton(Clone)[" + (bag.SlotID - InventorySlots.FirstBeltItemSlotID) + "]");

		UseFromInventory(SelectTheBag);
		Assert.Equal("Sleep for 8 hours?", Game.Label("MessageLabel"));
		Answer("Yes");
		Game.Do("wait 60");
		// Sleeping moves the clock on 480 to 490 minutes.
		Assert.InRange(DayController.S.curMinutes - minutes, 480, 490);
		// Health and morale come to 70, from 40 and 50, while satiation drops by 15; the bag wears
		// to 0.9.
		Assert.Equal((70f, 70f, satiation - 15), (FPSPlayer.Instance.hitPoints, Data.Morale, Data.Satiation));
		Assert.Equal(0.9f, bag.Durability, 3);

		UseFromInventory(SelectTheBag);
		// Right after sleeping, another sleep is refused with the time left.
		Assert.StartsWith("You can sleep again in 1", Game.Label("MessageLabel"));
		Answer("OK");
	}

	[Fact]
	public void The_virus_grows_on_the_second_map_the_shelter_halves_it_and_the_virus_icon_cures_it()
	{
		Game.NewGame("Story", "Forest story2");
		Game.WaitUntil(() => !FPSPlayer.Instance.IsInvulnerable);
		Game.LootSupplyCrate(); // its antivirus
		Game.WalkTo(new Vector3(48f, 0f, -30f));
		Game.WalkTo(new Vector3(96f, 0f, -28f)); // before the shelter
		Skip(240);
		// 240 seconds outside the shelter bring the virus to its first state, which slows the
		// player to 0.9.
		Assert.Equal(1, Debuffs.RadiationDamage.curRadationState);
		Assert.Equal(0.9f, Data.SlowdownMultiplier, 3);
		// The label shows 100 less the share of RadiationLevel above 250, taken per 250; at 300 it
		// reads 100 - 20 = 80.
		Assert.Equal((100 - Mathf.RoundToInt((Data.RadiationLevel - 250) / 250 * 100)).ToString(), Game.Label("PlayerVirusLabel"));

		Game.WalkTo(new Vector3(96f, 0f, -20f));
		Assert.True(RadiationShelter.IsPlayerInsideShelter());
		Data.ChangeMorale(-50, DeathReason.DEMORALIZATION);
		float radiation = Data.RadiationLevel;
		Skip(10);
		// Inside the shelter, 10 seconds add only 4 to 6 radiation.
		Assert.InRange(Data.RadiationLevel - radiation, 4, 6);
		// Morale, cut by 50, climbs back about 10 points in those 10 seconds.
		Assert.InRange(Data.Morale, 59, 61);

		Game.Do("wait 5", "click UI Root/HUD(Clone)/VirusInteractiveArea", "wait 10");
		// The virus icon uses the crate's antivirus, item 16: the state goes to 0, the speed comes
		// back and no item 16 is left.
		Assert.Equal((0, 1f, 0), (Debuffs.RadiationDamage.curRadationState, Data.SlowdownMultiplier, Game.Count(16)));
		Assert.Equal("100", Game.Label("PlayerVirusLabel"));
	}
}
