// The host: does Unity's part for the game, and no more. It sets the data folder, builds the scenes that the game
// loads (for each, the root objects it must hold), runs the frame loop and delivers the commands it is given:
// wait N, key K, press K, release K, mouse DX DY, click PATH, screen, quit (see README.md). Program.cs reads them
// from standard input; the tests give them the same way.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Hosting;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Host
{
	// Points Application.persistentDataPath at the data folder and loads the first scene.
	public static void Start(string dataFolder)
	{
		Engine.DataPath = Path.GetFullPath(dataFolder);
		Engine.SceneBuilder = BuildScene;
		Engine.LoadScene("start");
	}

	static void BuildScene(string scene)
	{
		if (scene != "start")
			Add("GameClient", null, typeof(GameClient));
		Add("UI Root", null, typeof(UIRoot), typeof(Camera), typeof(UICamera));
		if (scene == "start" || scene == "purgatory")
			Add("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
		if (scene == "start")
			Add("GameLauncher", null, typeof(GameLauncher));
		else if (scene == "purgatory")
			Object.Instantiate(Resources.Load<GameObject>("Scene/UIPurgatory")).name = "UIPurgatory";
		else
		{
			// a map's scene: the world, the player (with the main camera), the ground, the sun
			Add("G", null, typeof(G));
			Add("DayController", null, typeof(DayController));
			GameObject player = Add("Player", null, typeof(FPSPlayer), typeof(FPSRigidBodyWalker), typeof(Ironsights), typeof(CapsuleCollider),
				typeof(Rigidbody), typeof(AudioSource));
			player.layer = 11;
			player.tag = "Player";
			Transform camera = Add("Main Camera", player.transform, typeof(Camera), typeof(AudioListener), typeof(CameraKick), typeof(SmoothMouseLook),
				typeof(SSAOEnabler)).transform;
			camera.tag = "MainCamera";
			Add("Displace Camera", camera, typeof(Camera));
			Add("Plane", Add("ViewPort Camera", camera, typeof(Camera)).transform, typeof(MeshRenderer));
			Add("Weapons", camera, typeof(PlayerWeapons));
			FPSPlayer fpsPlayer = player.GetComponent<FPSPlayer>();
			fpsPlayer.weaponCameraObj = Add("Weapon Camera", camera, typeof(Camera));
			fpsPlayer.levelLoadFadeObj = Resources.Load<GameObject>("Scene/LevelLoadFade");
			fpsPlayer.HorrorPlaceholder = Add("Horror Placeholder", player.transform).transform;
			fpsPlayer.TargetRayOrigins = new[] { camera };
			// the anomaly detector's beep, as near as the nearest anomaly is (the clips are blank)
			AnomalyDetector detector = Add("AnomalyDetector", player.transform, typeof(AudioSource), typeof(AnomalyDetector)).GetComponent<AnomalyDetector>();
			detector.FarAnomalyClip = Resources.Load<AudioClip>("Sounds/AnomalyDetectorFar");
			detector.NearbyAnomalyClip = Resources.Load<AudioClip>("Sounds/AnomalyDetectorNear");
			Add("MasterSpawner", null, typeof(MasterSpawner)).GetComponent<MasterSpawner>().MyPath = MasterSpawner.CurrentMapDescrition.SpawnerDataFile;
			Object.Instantiate(Resources.Load<GameObject>("Scene/Outburst")).name = "Outburst"; // the surges (the first on the second night)
			if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
			{
				// the secondary map's virus: it grows each second, and each grade past a threshold slows the player more
				Debuffs.RadiationController virus = Add("RadiationController", null, typeof(Debuffs.RadiationController)).GetComponent<Debuffs.RadiationController>();
				virus.RadiationPerSecond = AnimationCurve.Linear(0f, 1f, 24f, 1f);
				virus.RadiationChangePlaces.AddRange(new[] { 250f, 500f, 750f });
				foreach (float slowdown in new[] { 1f, 0.9f, 0.8f, 0.7f })
					virus.RadiationDebuffs.Add(new Debuffs.AllDebuffParameters { SlowMultiplicator = slowdown, MinDamage = 0f, MaxDamage = 0f });
			}
			// the world's grid, as baked for an empty world: one cell holding nothing
			Grid grid = Add("World", null, typeof(Grid), typeof(DecalsController)).GetComponent<Grid>();
			grid.Width = grid.Height = 1;
			grid.Data.Add(new GridData { ObjectsList = new List<GameObject>() });
			Add("Sun", null, typeof(Light), typeof(ShadowsEnabler));
			BoxCollider ground = Add("Ground", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
			ground.gameObject.layer = 10;
			ground.center = new Vector3(0f, -0.5f, 0f);
			ground.size = new Vector3(2000f, 1f, 2000f);
		}
	}

	// Runs one command; what it prints goes to output.
	public static void Execute(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "wait":
				// frames in real time, as the game also times some things by the clock (its interface's animations)
				Stopwatch clock = Stopwatch.StartNew();
				for (int i = 1; i <= int.Parse(arg) && !Engine.QuitRequested; i++)
				{
					Engine.RunFrame();
					Thread.Sleep(Math.Max(0, (int)(i * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds)));
				}
				return;
			case "key":
				Engine.TapKey(Enum.Parse<KeyCode>(arg, true));
				return;
			case "press":
				Engine.PressKey(Enum.Parse<KeyCode>(arg, true));
				return;
			case "release":
				Engine.ReleaseKey(Enum.Parse<KeyCode>(arg, true));
				return;
			case "mouse":
				string[] move = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Engine.MoveMouse(float.Parse(move[0], CultureInfo.InvariantCulture), float.Parse(move[1], CultureInfo.InvariantCulture));
				return;
			case "click":
				GameObject target = Find(arg);
				if (target == null) output.WriteLine("no object " + arg);
				else
					try { if (!UICamera.Click(target)) output.WriteLine("the click falls on nothing: no player's click reaches " + arg); }
					catch (Exception e) { Debug.LogException(e); }
				return;
			case "screen":
				foreach (GameObject root in Engine.RootObjects)
					foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
						if (label.enabled && label.text.Length > 0)
						{
							Transform button = label.transform;
							while (button != null && button.GetComponent<IEventsListener>() == null) button = button.parent;
							string how = button == null ? "      " : button.GetComponent<UIControl>()?.IsDisabled == true ? "off   " : "click ";
							output.WriteLine(how + PathOf(button ?? label.transform) + " | " + label.text.Replace("\n", " / "));
						}
				return;
			case "quit":
				Engine.QuitRequested = true;
				return;
			case "":
				return;
			default:
				output.WriteLine("unknown command " + line);
				return;
		}
	}

	static GameObject Add(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go;
	}

	// The object at a path of names from a root object, separated by '/'; name[i] is the i-th child of that name.
	static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		Transform t = Engine.RootObjects.FirstOrDefault(go => go.name == names[0])?.transform;
		foreach (string name in names.Skip(1))
		{
			int bracket = name.EndsWith("]") ? name.LastIndexOf('[') : -1;
			string bare = bracket < 0 ? name : name.Substring(0, bracket);
			int index = bracket < 0 ? 0 : int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2));
			t = t == null ? null : Children(t).Where(c => c.name == bare).ElementAtOrDefault(index);
		}
		return t?.gameObject;
	}

	static string PathOf(Transform t)
	{
		if (t.parent == null) return t.name;
		Transform[] namesakes = Children(t.parent).Where(c => c.name == t.name).ToArray();
		return PathOf(t.parent) + "/" + t.name + (namesakes.Length > 1 ? "[" + Array.IndexOf(namesakes, t) + "]" : "");
	}

	static Transform[] Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
}
