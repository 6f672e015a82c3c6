/*
 * Drives the menus through Game.Do command strings such as "key", "click" and "wait", then checks
 * live objects, files on disk or the text from Game.Screen. Press waits for a control showing the
 * given text and clicks it through Act, which lets frames pass until UIWindowsManager reports no
 * window animating. SavedProfile reads global.bin into a fresh GlobalPlayerData, so a test can
 * compare what is on disk with the live GlobalPlayerData.S. SaveFile gives the save path for the
 * live profile's current mode and map. The hot key tests change the shared live profile and end
 * with default keys again, one through a finally block and one through the Reset keys button.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Menu, persistence and options: saves and checkpoints, the pause menu, settings, hot keys, help.
public class MenuTests
{
	const string Menu = "UI Root/UIGameMenu_PC(Clone)/";
	/// <summary>
	/// Prefix of the hot keys window opened from the main menu's settings; the pause menu's copy
	/// sits under a wrapper and is written out in full below.
	/// </summary>
	const string HotKeys = "UI Root/MenuHotKeysWindow(Clone)/";
	const string HotKeyRow = "HotKeysListView/HotKey(Clone)"; // rows in the order of HotKeySettingsData.ConfigurableKeysList

	// Runs the commands, then frames until no window animates (a window takes a second to open or close).
	static void Act(params string[] commands)
	{
		Game.Do(commands);
		// A few frames first, so a window opened by the commands has started animating before the
		// check; otherwise IsAnimating could still read false and the wait would end at once.
		Game.Do("wait 5");
		Game.WaitUntil(() => !UIWindowsManager.IsAnimating);
	}

	static void Press(string text)
	{
		// Game.Control gives what a "click" command takes; the wait keeps the click from being
		// built from a control that has not appeared yet.
		Game.WaitUntil(() => Game.Control(text) != null);
		Act("click " + Game.Control(text));
	}

	// A new game, once its interface takes the player's keys.
	static void NewGame()
	{
		Game.NewGame();
		Game.WaitUntil(() => LoadingScreenController.Instance == null && HUD.Instance.InventoryButton.Visible && HUD.Instance.InventoryButton.IsClickable);
	}

	// The profile as global.bin holds it (read the way GlobalPlayerData reads it at launch).
	static GlobalPlayerData SavedProfile()
	{
		GlobalPlayerData saved = new GlobalPlayerData();
		// The fresh profile gets an empty GlobalModeData for each mode the live one has, so both
		// ModesData hold the same keys before Load fills them.
		foreach (GameModes mode in GlobalPlayerData.S.ModesData.Keys) saved.ModesData.Add(mode, new GlobalModeData());
		// Any result but SUCCESS fails the test; the lambda returns true once Load has read the
		// file.
		Assert.Equal(DeserializationResults.SUCCESS, Useful.LoadFile("global.bin", reader => { saved.Load(reader); return true; }));
		return saved;
	}

	/// <summary>
	/// The flag picks the checkpoint file or the plain save, both in Game.DataFolder.
	/// </summary>
	static string SaveFile(bool checkpoint) => Path.Combine(Game.DataFolder, Useful.GetGameSaveName(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID, checkpoint));

	[Fact]
	public void The_day_change_saves_the_game_and_its_checkpoint()
	{
		NewGame();
		// With no save left, the wait below can only be met by files that this day change writes.
		Useful.RemoveGameSave(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID);
		// One minute before StartTime's hour, counted in minutes, so the new day begins about a
		// minute later.
		DayController.S.SetCurrentTime(DayController.S.StartTime * 60 - 1);
		Game.WaitUntil(() => GameClient.player.PlayerData.ReportDaySurvival && File.Exists(SaveFile(true)), 200);
		// A few more frames so both files are fully written before they are compared.
		Game.Do("wait 5");

		// Equal bytes: the checkpoint holds the same data as the save.
		Assert.Equal(File.ReadAllBytes(SaveFile(false)), File.ReadAllBytes(SaveFile(true)));
	}

	[Fact]
	public void Escape_pauses_the_game_and_the_pause_menu_returns_to_the_main_menu_with_the_game_saved()
	{
		NewGame();
		Useful.RemoveGameSave(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID);
		Act("key Escape");
		Assert.NotNull(IngameMenuController.Instance);
		Assert.Equal(0f, Time.timeScale);
		Act("wait 15", "key Escape"); // the game takes Escape again after 0.3 s
		Assert.Null(IngameMenuController.Instance);
		Assert.Equal(1f, Time.timeScale);

		Act("wait 15", "key Escape");
		Press("Return to menu");
		// The message box's right button, the answer that leads back to the main menu.
		Act("click UI Root/UIMessageBox(Clone)/RightButton");
		Game.WaitUntil(() => Application.loadedLevelName == "start" && UIGameMenu.Instance != null);
		// The save was removed at the start, so this file is the one written on leaving.
		Assert.True(File.Exists(SaveFile(false)));
		Game.Do("wait 10");
		// Continue shows only once the menu has had a few frames after loading.
		Assert.NotNull(Game.Control("Continue"));
	}

	[Fact]
	public void A_setting_changed_in_the_main_menu_is_saved_on_leaving_the_settings()
	{
		Game.ToMenu();
		// The menu can come back on a submenu with no Settings entry; Back leads to the page that
		// has one.
		if (Game.Control("Settings") == null) Press("Back");
		Press("Settings");
		bool vSync = GlobalPlayerData.S.Settings.VSyncCount > 0;
		Press("VSync");
		// Toggling alone leaves global.bin as it was.
		Assert.Equal(vSync, SavedProfile().Settings.VSyncCount > 0);
		Press("Back");
		// Leaving the settings writes the profile and applies the value to QualitySettings.
		Assert.Equal(!vSync, SavedProfile().Settings.VSyncCount > 0);
		Assert.Equal(!vSync, QualitySettings.vSyncCount > 0);
	}

	[Fact]
	public void A_key_rebound_in_the_pause_menu_opens_its_window()
	{
		NewGame();
		try
		{
			Act("key Escape");
			Press("Controls");
			// Row 17 is the inventory key; clicking it waits for a key, and K becomes the binding.
			Act("click UI Root/HotKeysWindowWrapper_PC(Clone)/HotKeysWindowPlaceholder/MenuHotKeysWindow(Clone)/" + HotKeyRow + "[17]", "key K");
			Act("click UI Root/HotKeysWindowWrapper_PC(Clone)/CloseButton");
			// The inventory row now shows K in its highlight colour.
			Assert.Contains("| Inventory ([FFEB04]K[-])", Game.Screen());
			Act("key Escape");
			Assert.True(UIWindowsManager.IsStackEmpty);

			Act("key I");
			Assert.Null(UIWindowsManager.GetOpenedWindow<InventoryWindow>());
			Act("key K");
			Assert.NotNull(UIWindowsManager.GetOpenedWindow<InventoryWindow>());
			Act("click UI Root/InventoryWindow(Clone)/CloseButton");
		}
		finally
		{
			// Runs even when an assertion fails, so later tests get the default keys back.
			GlobalPlayerData.S.HotKeySettings = new HotKeySettingsData();
		}
	}

	[Fact]
	public void Rebinding_a_taken_key_swaps_the_two_Escape_cancels_and_reset_restores_the_defaults()
	{
		Game.ToMenu();
		if (Game.Control("Settings") == null) Press("Back");
		Press("Settings");
		Press("Controls");
		HotKeySettingsData keys = GlobalPlayerData.S.HotKeySettings;

		// B already belonged to the craft window, so the two keys swap: inventory takes B and
		// craft takes the inventory's old I.
		Act("click " + HotKeys + HotKeyRow + "[17]", "key B");
		Assert.Equal(KeyCode.B, keys.OpenInventoryWindow.Code);
		Assert.Equal(KeyCode.I, keys.OpenCraftWindow.Code);

		Act("click " + HotKeys + HotKeyRow + "[18]", "wait 5", "key Escape");
		Assert.False(UI.IsInputBlocked);
		Assert.Equal(KeyCode.I, keys.OpenCraftWindow.Code);
		Assert.NotNull(UIWindowsManager.GetOpenedWindow<MenuHotKeysWindow>());

		Press("Reset keys");
		// Read from the profile again rather than through keys.
		Assert.Equal(KeyCode.I, GlobalPlayerData.S.HotKeySettings.OpenInventoryWindow.Code);
		Assert.Equal(KeyCode.B, GlobalPlayerData.S.HotKeySettings.OpenCraftWindow.Code);
		Press("Back");
	}

	[Fact]
	public void Help_opens_from_the_settings_and_shows_a_section()
	{
		Game.ToMenu();
		if (Game.Control("Settings") == null) Press("Back");
		Press("Settings");
		Press("Help");
		Press("Craft");
		// The expected text holds the default craft key B, so it holds only while the hot keys are
		// at their defaults.
		Assert.Contains("HelpWindow(Clone)/SectionDescriptionLabel | Open the craft window (B)", Game.Screen());
		Act("click UI Root/HelpWindow(Clone)/CloseButton");
		Assert.Null(UIWindowsManager.GetOpenedWindow<HelpWindow>());
		Press("Back");
	}
}
