using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Holds the player of the current game (GlobalPlayerData's mode and map) across scenes, loads and saves that game,
/// and loads the scenes that the game moves to.
/// GameLauncher makes the one that lives across scenes. Every other scene holds a copy of its own as its first object:
/// its Awake readies the scene's player before the other objects wake, its Start loads the saved scene before they start.
/// </summary>
public class GameClient : MonoBehaviour
{
	#region Static members
	public static GameClient S { get; private set; }

	public static Player player { get; private set; }

	public static bool HasPlayer
	{
		get { return player != null; }
	}

	/// <summary>
	/// Whether the game could check that it is genuine (IsGenuine tells then): not checked, unless the game's code finds out.
	/// </summary>
	public static bool CouldCheckGenuine;
	public static bool IsGenuine;

	/// <summary>
	/// Signed in to the platform's game service (Steam on PC), which takes scores and achievements: nothing signs in.
	/// </summary>
	public static bool IsGameCenterAvailable;
	#endregion

	/// <summary>
	/// Save layout: this version, then AccountData, PlayerData, Inventory, Warehouse, PlayerStats, TasksManager, the crafts
	/// in progress, and the scene (a bool; if set: its name, DayController, the player's special objects, MasterSpawner's scene).
	/// </summary>
	private const byte version = 0;

	// the scene part of the save, as the save holds it
	private byte[] sceneData;
	// the game as saveData wrote it last
	private byte[] savedGame;
	private Task checkpointWriting = Task.CompletedTask;
	private bool bKeepPlayer;
	private bool bSceneStarting;
	private bool bGiveDefaultItems;
	private float nextSaveTime;

	#region Public members
	/// <summary>
	/// The location of the loaded scene, -1 if it is none.
	/// </summary>
	public int CurrentLocationID
	{
		get
		{
			LocationData location = LocationsManager.S.FindLocationData(Application.loadedLevelName);
			return location != null ? location.ID : -1;
		}
	}

	public bool IsAtBase
	{
		get { return BaseModeController.Instance != null; }
	}

	/// <summary>
	/// The hour of the day at which the scene started.
	/// </summary>
	public byte SceneStartTime { get; private set; }

	// No server: the game is played offline.
	public bool IsOfflineMode()
	{
		return true;
	}

	/// <summary>
	/// Drops the game in hand and readies the player of the current mode and map: its save if there is one, otherwise a new one.
	/// </summary>
	public void CompleteReset(Action onComplete)
	{
		bKeepPlayer = false;
		readyPlayer();
		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// Loads the scene with the player in hand (it is not read again from the save), behind a loading screen.
	/// </summary>
	public void LoadScene(string sceneName, bool bAsync = true)
	{
		bKeepPlayer = true;
		if (LoadingScreenController.Instance == null)
		{
			UIFade.AddToScene();
			LoadingScreenController.ResetSavedIndicatorDegrees = true;
			LoadingScreenController.AddToScene();
			LoadingScreenController.Instance.PanelDepth = 205;
		}

		if (bAsync)
			Application.LoadLevelAsync(sceneName);
		else
			Application.LoadLevel(sceneName);
	}

	public void saveData()
	{
		savedGame = serializeGame();
		Useful.SaveFile(Useful.GetGameSaveName(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID), writer => writer.Write(savedGame));
	}

	/// <summary>
	/// Writes the game's checkpoint: the game as saveData last wrote it to the save folder, or (without bUseSaveFolder)
	/// as it is now; with bAsync, on a worker thread, after the checkpoints asked for before.
	/// </summary>
	public void SaveCheckpoint(bool bUseSaveFolder, bool bAsync)
	{
		registerCheckpointTask();
		byte[] data = bUseSaveFolder && savedGame != null ? savedGame : serializeGame();
		string fileName = Useful.GetGameSaveName(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID, true);
		Action write = () => Useful.SaveFile(fileName, writer => writer.Write(data));
		if (bAsync)
			checkpointWriting = checkpointWriting.ContinueWith(previous => write());
		else
			write();
	}
	#endregion

	#region Unity methods
	void Awake()
	{
		if (S == null)
			S = this;
		else
			S.onSceneAwake();
	}

	void Start()
	{
		if (S != this)
			S.onSceneStart();
	}

	void Update()
	{
		FPSPlayer fpsPlayer = FPSPlayer.Instance;
		if (S != this || fpsPlayer == null)
			return;

		// a new game's default items, once the scene's player started (equipping the fishing rod looks through its camera);
		// its weapons then take them up, as they do when they start with them
		if (bGiveDefaultItems)
		{
			bGiveDefaultItems = false;
			player.GivePlayerDefaultItems(CurrentLocationID);
			fpsPlayer.SynchronizeWeapons();
		}
		if (!fpsPlayer.IsInitialized)
			return;

		// the scene's first frame ran: its loading is over, the loading screen goes
		if (bSceneStarting && LoadingScreenController.Instance != null)
			Destroy(LoadingScreenController.Instance.CachedGameObject);
		bSceneStarting = false;

		player.tasksManager.Tick();
		player.RemoveExpiredItems();

		if (Time.time >= nextSaveTime && !fpsPlayer.IsDead)
		{
			nextSaveTime = Time.time + GameSettings.S.GameSaveInterval;
			saveData();
		}
	}
	#endregion

	#region Private methods
	// A new scene's objects are about to wake: unless LoadScene kept the player, it is read again from the save
	// (a new game's player, given its default items once the scene started, if there is none).
	private void onSceneAwake()
	{
		bGiveDefaultItems = !bKeepPlayer && !readyPlayer();
		bKeepPlayer = false;
	}

	// The scene's objects woke and are about to start (the spawner and the world streaming).
	private void onSceneStart()
	{
		loadScene();
		bSceneStarting = true;
		SceneStartTime = DayController.S != null ? DayController.S.CurrentHour : (byte)0;
		nextSaveTime = Time.time + GameSettings.S.GameSaveInterval;
	}

	/// <summary>
	/// Makes the player of the current game from its save; a corrupted save is replaced by its checkpoint.
	/// </summary>
	/// <returns><c>false</c> if no save could be read: the player is a new one.</returns>
	private bool readyPlayer()
	{
		GameModes mode = GlobalPlayerData.S.CurrentGameMode;
		int mapID = GlobalPlayerData.S.CurrentMapID;

		DeserializationResults result = loadGame(mode, mapID);
		if (result == DeserializationResults.CRITICAL_FAILURE)
		{
			FPSPlayer.ReportCorruptedSave = true;
			if (Useful.RestoreSaveFromCheckpoint(mode, mapID, true))
			{
				result = loadGame(mode, mapID);
				FPSPlayer.ReportCorruptedSaveCheckpointRecovery = result == DeserializationResults.SUCCESS;
			}
		}
		else if (result == DeserializationResults.VERSIONS_MISMATCH)
		{
			FPSPlayer.ReportSaveVersionsMismatch = true;
		}

		if (result == DeserializationResults.CRITICAL_FAILURE)
		{
			player = new Player();
			sceneData = null;
		}
		return result == DeserializationResults.SUCCESS;
	}

	private DeserializationResults loadGame(GameModes mode, int mapID)
	{
		player = new Player();
		sceneData = null;
		savedGame = null;
		return Useful.LoadFile(Useful.GetGameSaveName(mode, mapID), readGame);
	}

	private bool readGame(BinaryReader reader)
	{
		if (reader.ReadByte() > version)
			return false;

		player.Account.Load(reader);
		player.PlayerData.Load(reader);
		player.Inventory.Load(reader);
		player.Warehouse.Load(reader);
		player.PlayerStatistics.Load(reader);
		player.tasksManager.Load(reader);

		int craftsCount = reader.ReadInt32();
		for (int i = 0; i < craftsCount; i++)
		{
			int recipeID = reader.ReadInt32();
			int count = reader.ReadInt32();
			BetterList<CraftedItemData> craftedItems = new BetterList<CraftedItemData>();
			for (int j = 0; j < count; j++)
			{
				CraftedItemData craftedItem = new CraftedItemData();
				craftedItem.Load(reader);
				craftedItems.Add(craftedItem);
			}
			player.CraftedItemsMap.Add(recipeID, craftedItems);
		}

		// the equipment: the saved items keep their slots
		foreach (Item item in player.Inventory.GetItemsListAccess())
		{
			if (item.SlotID > 0)
				player.InventorySlots.InsertItem(item, item.SlotID, false);
		}

		sceneData = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
		return true;
	}

	// The saved scene is loaded if it is this one and the player's data says that this location was saved;
	// otherwise the spawner makes the location anew.
	private void loadScene()
	{
		if (MasterSpawner.S == null)
			return;

		BinaryReader reader = sceneData != null ? new BinaryReader(new MemoryStream(sceneData)) : null;
		if (reader != null && reader.ReadBoolean() && reader.ReadString() == Application.loadedLevelName && player.PlayerData.HasSavedData)
		{
			DayController.Load(reader);
			player.LoadSpecialObjects(reader);
			MasterSpawner.S.LoadScene(reader);
		}
		else
		{
			player.PlayerData.HasSavedData = false;
		}
	}

	// The story's primary quest at this checkpoint (between two, the last one): the revival choice offers to go back to it.
	private void registerCheckpointTask()
	{
		foreach (QuestTaskData quest in player.tasksManager.QuestTasks)
		{
			if (!quest.IsPrimaryQuest)
				continue;
			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY: GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = quest.ID; break;
				case GameModes.STORY2: GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = quest.ID; break;
				case GameModes.TUTORIAL: GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID = quest.ID; break;
			}
		}
	}

	// The player's health goes into the save; without a game scene (purgatory) the scene part is kept as the save holds it.
	private byte[] serializeGame()
	{
		if (FPSPlayer.Instance != null)
			player.PlayerData.SavedHitPoints = FPSPlayer.Instance.hitPoints;
		if (MasterSpawner.S != null && DayController.S != null)
			sceneData = serialize(writeScene);
		return serialize(writeGame);
	}

	private void writeGame(BinaryWriter writer)
	{
		writer.Write(version);

		player.Account.Save(writer);
		player.PlayerData.Save(writer);
		player.Inventory.Save(writer);
		player.Warehouse.Save(writer);
		player.PlayerStatistics.Save(writer);
		player.tasksManager.Save(writer);

		writer.Write(player.CraftedItemsMap.Count);
		foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in player.CraftedItemsMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.size);
			for (int i = 0; i < pair.Value.size; i++)
				pair.Value[i].Save(writer);
		}

		if (sceneData != null)
			writer.Write(sceneData);
		else
			writer.Write(false);
	}

	private void writeScene(BinaryWriter writer)
	{
		writer.Write(true);
		writer.Write(Application.loadedLevelName);
		DayController.Save(writer);
		player.SaveSpecialObjects(writer);
		MasterSpawner.S.SaveScene(writer);
	}

	private static byte[] serialize(Action<BinaryWriter> write)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		write(writer);
		writer.Flush();
		return stream.ToArray();
	}
	#endregion
}
