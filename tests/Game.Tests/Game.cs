// Drives the game as the host does (host/Host.cs: the same scenes, frame loop and commands). One game runs for the
// whole test run, as in one sitting: each test takes it from where the last one left it, through the game's own flows.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	static bool started;

	// Runs host commands (wait N, key K, click PATH, screen) and gives what they print.
	public static string Do(params string[] commands)
	{
		if (!started)
		{
			started = true;
			Host.Start(DataFolder);
			Host.Execute("wait 5", TextWriter.Null);
		}
		StringWriter output = new StringWriter();
		foreach (string command in commands)
			Host.Execute(command, output);
		return output.ToString();
	}

	public static string Screen() => Do("screen");

	// The path of the control whose label shows that text, as `screen` prints it; null if none.
	public static string Control(string text) => Screen().Split('\n').Where(l => l.StartsWith("click ") && l.TrimEnd().EndsWith("| " + text))
		.Select(l => l.Substring(6, l.LastIndexOf(" | ") - 6)).FirstOrDefault();

	public static void Click(string text)
	{
		string path = Control(text);
		Assert.True(path != null, "nothing to click shows \"" + text + "\":\n" + Screen());
		Do("click " + path, "wait 10");
	}

	// The text of the label of that name on the screen; null if none shows.
	public static string Label(string name) =>
		Screen().Split('\n').FirstOrDefault(l => l.Contains("/" + name + " | "))?.Split(" | ")[1].Trim();

	// An item comes into the inventory as a picked up one does (Player.PickUpItem); gives the inventory's first of its kind.
	public static Item Give(int itemID, int amount)
	{
		Item item = ShopsManager.S.GetAnyShopItem(itemID).Clone();
		item.Amount = amount;
		GameClient.player.PickUpItem(item, -1);
		return GameClient.player.Inventory.GetItemsByID(itemID).FirstOrDefault();
	}

	// How many of the item the inventory holds, in all its stacks.
	public static int Count(int itemID) =>
		GameClient.player.Inventory.GetItemsListAccess().Where(i => i.ID == itemID).Sum(i => i.Amount);

	public static void WaitUntil(Func<bool> done, int frames = 1000)
	{
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < frames, "waited " + frames + " frames:\n" + Screen());
			Do("wait 1");
		}
	}

	// From anywhere back to the main menu, the way the game leaves a game when it ends.
	public static void ToMenu()
	{
		Do();
		if (Application.loadedLevelName != "start")
			Useful.ReturnToGameMenu();
		WaitUntil(() => Application.loadedLevelName == "start" && UIGameMenu.Instance != null);
		Do("wait 10");
	}

	// A new game from the main menu: the mode, the map (unless the menu has it chosen already: a click would unchoose
	// it), New game, then yes to what it asks, until the player is in.
	public static void NewGame(string mode = "Story", string map = "Forest")
	{
		ToMenu();
		if (Control(mode) == null) Click("Back");
		Click(mode);
		if (!Screen().Contains("/CurrentModeLabel | " + map + "\n")) Click(map);
		Do("click UI Root/UIGameMenu_PC(Clone)/LeftButton");
		int settled = 0; // frames in play with no window: a quest's box may still come
		WaitUntil(() =>
		{
			string screen = Screen();
			if (screen.Contains("UIMessageBox(Clone)/RightButton")) Do("click UI Root/UIMessageBox(Clone)/RightButton", "wait 20");
			else if (screen.Contains("StoryIntroWindow(Clone)")) Do("click UI Root/StoryIntroWindow(Clone)/CollisionControl", "wait 20");
			else if (screen.Contains("UIInfoBox(Clone)/ActionButton")) Do("click UI Root/UIInfoBox(Clone)/ActionButton", "wait 20");
			else if (FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && UIWindowsManager.IsStackEmpty) return ++settled > 30;
			settled = 0;
			return false;
		}, 2000);
	}
}
