/*
 * Starts games from the main menu and checks the HUD's labels, the items a location hands out, and
 * that a continued save comes back with its day, health, inventory and clock.
 */
using System.Linq;
using Xunit;

// The start: from the main menu into a running game, and a saved game continued.
public class StartTests
{
	/// <summary>
	/// Takes the first screen line holding "/name | " and returns the trimmed text after the first
	/// " | ". For example, "UI Root/HUD(Clone)/CurrentDayLabel | Day 1" gives "Day 1". First throws
	/// when no line matches.
	/// </summary>
	static string Label(string screen, string name) =>
		screen.Split('\n').First(l => l.Contains("/" + name + " | ")).Split(" | ")[1].Trim();

	[Fact]
	public void A_new_game_starts_from_the_main_menu_and_its_day_goes_on()
	{
		Game.ToMenu();
		Assert.NotNull(Game.Control("Story"));
		Game.NewGame();
		Game.WaitUntil(() => !FPSPlayer.Instance.IsInvulnerable);

		string hud = Game.Screen();
		Assert.Equal("100", Label(hud, "PlayerHealthLabel"));
		Assert.Equal("100", Label(hud, "PlayerSatiationLabel"));
		Assert.Equal("100", Label(hud, "PlayerMoraleLabel"));
		Assert.Equal("Day 1", Label(hud, "CurrentDayLabel"));
		string time = Label(hud, "AnomalyOutburstLabel");
		Game.Do("wait 200");
		// A changed label after 200 frames shows that the game's clock runs.
		Assert.NotEqual(time, Label(Game.Screen(), "AnomalyOutburstLabel"));
	}

	// on the second map too, where equipping the fishing rod looks through the player's camera
	[Fact]
	public void A_new_game_starts_with_every_default_item_of_its_location()
	{
		Game.NewGame("Story", "Forest story2");
		// Each default item of the loaded location must be in the inventory at least once; the
		// message names the missing ID.
		foreach (PlayerItemData item in LocationsManager.S[GameClient.player.LoadedLocationID].DefaultPlayerItemsList)
			Assert.True(GameClient.player.Inventory.GetTotalAmount(item.ItemID) > 0, "no item " + item.ItemID);
	}

	[Fact]
	public void A_saved_game_continues_with_its_day_time_health_and_inventory()
	{
		Game.NewGame();
		Game.WaitUntil(() => !FPSPlayer.Instance.IsInvulnerable);
		FPSPlayer.Instance.ApplyDamage(null, 30, Debuffs.DamageType.PHYSICAL, DeathReason.MONSTER);
		float health = FPSPlayer.Instance.hitPoints;
		Assert.True(health < 100f);
		GameClient.player.PlayerData.Day = 3;
		// Removing the first item makes the saved inventory differ from a new game's.
		GameClient.player.Inventory.RemoveItem(GameClient.player.Inventory[0]);
		string[] inventory = GameClient.player.Inventory.GetItemsListAccess().Select(i => i.ID + "x" + i.Amount).ToArray();
		float minutes = DayController.S.curMinutes;
		// Writes the save right away, so it holds the damage, the day and the inventory snapshot
		// taken above.
		GameClient.S.saveData();

		Game.ToMenu();
		Game.Click("Continue");
		// The menu's right button confirms continuing the saved game.
		Game.Do("click UI Root/UIGameMenu_PC(Clone)/RightButton");
		Game.WaitUntil(() => FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized);

		Assert.Equal(3, GameClient.player.PlayerData.Day);
		// Health may differ by up to one point either way after loading.
		Assert.InRange(FPSPlayer.Instance.hitPoints, health - 1f, health + 1f);
		Assert.Equal(inventory, GameClient.player.Inventory.GetItemsListAccess().Select(i => i.ID + "x" + i.Amount).ToArray());
		// The clock may have run up to 5 minutes between the save and this check.
		Assert.InRange(DayController.S.curMinutes, minutes, minutes + 5);
	}
}
