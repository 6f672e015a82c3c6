// Drives the game as the host does (host/Host.cs: the same scenes, frame loop and commands). One game runs for the
// whole test run, as in one sitting: each test takes it from where the last one left it, through the game's own flows.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// All state lives in the one host started here; tests run in turn, never in parallel, because they
/// share it.
/// </summary>
public static class Game
{
	/// <summary>
	/// A folder per process, so two runs at once keep their saves apart.
	/// </summary>
	public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	static bool started;

	// Runs host commands (wait N, key K, click PATH, screen) and gives what they print.
	public static string Do(params string[] commands)
	{
		// The host starts at the first command of any kind; its first five frames print nowhere.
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

	/// <summary>
	/// Fails with the screen printed; after the click ten frames pass for its effect.
	/// </summary>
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
		// The first stack of that ID, not necessarily the one just added; null when none is held.
		return GameClient.player.Inventory.GetItemsByID(itemID).FirstOrDefault();
	}

	// How many of the item the inventory holds, in all its stacks.
	public static int Count(int itemID) =>
		GameClient.player.Inventory.GetItemsListAccess().Where(i => i.ID == itemID).Sum(i => i.Amount);

	public static void WaitUntil(Func<bool> done, int frames = 1000)
	{
		// done is checked before every frame, so a condition already true costs no frame; after
		// that many frames the assert fails with the screen.
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < frames, "waited " + frames + " frames:\n" + Screen());
			Do("wait 1");
		}
	}

	// From anywhere back to the main menu, the way the game leaves a game when it ends.
	public static void ToMenu()
	{
		// Starts the host if no command has yet.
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
		// Back first when the mode's button is not on the screen.
		if (Control(mode) == null) Click("Back");
		Click(mode);
		// With the newline, "Forest" does not match a label reading "Forest story2".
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
			// Any box clicked starts the count again: 31 quiet checks in a row are needed.
			settled = 0;
			return false;
		}, 2000);
	}

	// The world's time and the player's moves

	// Frames of the world's own time, unpaced (nothing in the world goes by the wall clock).
	public static void Run(int frames)
	{
		// Engine.RunFrame directly, without host commands or their output.
		for (int i = 0; i < frames; i++) Engine.RunFrame();
	}

	// A key pressed and released, then frames of the world's time.
	public static void Tap(string key, int frames)
	{
		Do("key " + key);
		Run(frames);
	}

	public static void RunUntil(System.Func<bool> done, int frames)
	{
		// Stops at the first frame where done holds; done is asked once more for the verdict.
		for (int i = 0; i < frames && !done(); i++) Engine.RunFrame();
		Assert.True(done(), "not within " + frames + " frames");
	}

	// A key held down for frames of the world's time.
	public static void Hold(string key, int frames)
	{
		Do("press " + key);
		Run(frames);
		Do("release " + key);
		// One frame more so that the release is read.
		Run(1);
	}

	static Transform PlayerTransform => FPSPlayer.Instance.CachedTransform;

	public static float Distance(BetterAI zombie) => Vector3.Distance(zombie.CachedTransform.position, PlayerTransform.position);

	// The player turns to face the point, looking level (the mouse, at the settings' sensitivity).
	public static void TurnTo(Vector3 point)
	{
		float yaw = Quaternion.LookRotation(point - PlayerTransform.position).eulerAngles.y;
		// The pitch is signed (eulerAngles.x 350 becomes -10); moving the view back by it levels
		// it. Both moves are degrees over sensitivity.
		float pitch = Mathf.DeltaAngle(0f, Camera.main.transform.eulerAngles.x), sensitivity = GlobalPlayerData.S.Settings.MouseSensitivity;
		Do(FormattableString.Invariant($"mouse {Mathf.DeltaAngle(PlayerTransform.eulerAngles.y, yaw) / sensitivity} {pitch / sensitivity}"));
		// Two frames for the turn to take effect.
		Run(2);
	}

	// The player walks to the point (its height aside): he turns to it and holds W until he is there, or until what
	// he walks into (a trigger) has happened.
	public static void WalkTo(Vector3 point, Func<bool> happened = null)
	{
		// Height is taken from the player, so the distance and the turn stay level.
		point.y = PlayerTransform.position.y;
		TurnTo(point);
		Do("press W");
		// W is released even when the walk times out, or the next steps would still walk.
		try
		{
			// happened, when given, replaces the arrival test; the budget is 20 frames per unit of
			// distance plus 100, so 10 units give 300.
			RunUntil(() => happened?.Invoke() ?? Vector3.Distance(PlayerTransform.position, point) < 0.3f,
				(int)(Vector3.Distance(PlayerTransform.position, point) * 20f) + 100);
		}
		finally { Do("release W"); }
		Run(1);
	}

	// The player walks east of the tree (whose trigger takes the axe out) toward the monsters' ground, takes the pistol
	// (its empty clip loads at the first press) and walks up to the nearest monster, to within its hearing.
	public static BetterAI Approach()
	{
		WalkTo(new Vector3(25f, 0f, 10f));
		PlayerWeapons weapons = Object.FindObjectOfType<PlayerWeapons>();
		// Alpha4 up to five times, 30 frames each, until the current weapon is the pistol.
		for (int i = 0; i < 5 && weapons.weaponOrder[weapons.currentWeapon].WeaponItem?.WeaponType != WeaponItem.Types.PISTOL; i++)
			Tap("Alpha4", 30);
		Tap("Mouse0", 100);
		BetterAI zombie = Object.FindObjectsOfType<BetterAI>().OrderBy(Distance).First();
		TurnTo(zombie.CachedTransform.position);
		Do("press W");
		// Up to 1000 frames to come within 20 units.
		RunUntil(() => Distance(zombie) < 20f, 1000);
		Do("release W");
		Run(1);
		return zombie;
	}

	// ... and shoots: a monster hears it and comes to attack him. He faces it, the pistol in hand, once it is that near.
	public static BetterAI Lure(float reach = 2f, BetterAI nearest = null)
	{
		nearest ??= Approach();
		BetterAI zombie = null;
		for (int round = 0; round < 6 && zombie == null; round++)
		{
			// The monster's position mirrored through the player's: player at (0,0,0), monster at
			// (10,0,0), the shot goes toward (-10,0,0).
			TurnTo(2f * PlayerTransform.position - nearest.CachedTransform.position); // shots away from the monsters, not to kill them
			Hold("Mouse0", 50);
			// Each round gives a monster 600 frames to attack within reach.
			for (int frame = 0; frame < 600 && zombie == null; frame++)
			{
				Run(1);
				zombie = Object.FindObjectsOfType<BetterAI>().FirstOrDefault(z => z.State == MobState.Attacking && Distance(z) < reach);
			}
			if (zombie != null) break;
			// none came (the monsters wander off, and forget): the player goes nearer to the nearest and shoots again
			nearest = Object.FindObjectsOfType<BetterAI>().OrderBy(Distance).First();
			TurnTo(nearest.CachedTransform.position);
			Do("press W");
			// Up to 400 frames, until within 10 units.
			for (int frame = 0; frame < 400 && Distance(nearest) > 10f; frame++) Run(1);
			Do("release W");
			Run(1);
		}
		Assert.True(zombie != null, "no monster came to " + PlayerTransform.position + ": " + string.Join("; ", Object.FindObjectsOfType<BetterAI>()
			.Select(z => z.CachedTransform.position + " aggression " + z.Agression + " " + z.State)));
		TurnTo(zombie.CachedTransform.position);
		return zombie;
	}

	// The world's finds north-west of the start: the supply crate (grenades, a sleeping bag, antivirus, a silencer, a
	// jacket, a flashlight, a treasure detector, a demolition charge and a mine), and the campsite further west, where
	// stones, a book, a supply pack and a magic box lie on the ground.
	public static readonly Vector3 SupplyCrate = new Vector3(-8f, 0f, 45f), Campsite = new Vector3(-40f, 0f, 12f);

	// The player walks up to the supply crate, which opens as he comes: all it holds comes into the inventory.
	public static void LootSupplyCrate()
	{
		int items = GameClient.player.Inventory.GetItemsListAccess().Count;
		// Stops once the list gains an entry; items that only add to existing stacks would not end
		// the walk.
		WalkTo(SupplyCrate, () => GameClient.player.Inventory.GetItemsListAccess().Count > items);
		Do("wait 10");
	}

	// The anomaly cache south-west of the start, taken with E: the anomaly detector (worn at once) and three bolts.
	public static void TakeTheAnomalyCache()
	{
		// The first pickup whose name begins with AnomalyCache.
		WalkTo(Object.FindObjectsOfType<LootPickup>().First(p => p.name.StartsWith("AnomalyCache")).CachedTransform.position);
		Do("key E", "wait 20");
	}

	// The Forge, faced from 4 m south of it, the view tipped down at the ground below its centre, where a bolt thrown
	// with Mouse1 falls.
	public static Anomalies.RandomAnomaly FaceTheForge()
	{
		Anomalies.RandomAnomaly forge = Object.FindObjectsOfType<Anomalies.RandomAnomaly>().First(a => a.name == "Forge");
		// Minus forward: 4 units south of the Forge.
		WalkTo(forge.CachedTransform.position - Vector3.forward * 4f);
		TurnTo(PlayerTransform.position + Vector3.forward);
		Do("wait 5");
		// The angle down from the camera's height to the ground 4 units ahead, taking the ground
		// at height 0: a camera at 1.6 gives about 21.8°, then divided by sensitivity.
		float down = Mathf.Atan2(Camera.main.transform.position.y, 4f) * Mathf.Rad2Deg / GlobalPlayerData.S.Settings.MouseSensitivity;
		Do(FormattableString.Invariant($"mouse 0 {-down}"), "wait 2");
		return forge;
	}
}
