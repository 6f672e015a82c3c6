/*
 * Keeps one scene component that owns a map's spawners, spawn zones and triggers, reads and writes
 * them in a versioned binary layout, and runs spawning as the game hour changes. On a fresh
 * offline game, StartMe loads the map's spawner data file, resolves the listed spawners with a
 * stored random seed and spawns everything once. A saved game instead goes through LoadScene,
 * which restores the saved state and then reloads the data file in "small" mode to add spawners
 * that are new and drop ones that were removed. After that, Update spawns and cleans up on each
 * hour change, retries spawning in streamed chunks and drops finished wave controllers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dungeons;
using UnityEngine;
using Random = UnityEngine.Random;

public class MasterSpawner : CachedMonoBehaviour, ISerializable
{

	public static bool RefreshQuests;
	public static bool IsReady = false;
	
	/// <summary>
	/// Looked up once from the player's current map ID and cached; OnDestroy clears the cache so a
	/// new scene looks it up again. Stays null, and is looked up again on the next access, when the
	/// map has no description.
	/// </summary>
	public static MapDescription CurrentMapDescrition
	{
		get
		{
			if (_CurrentMapDescrition == null)
			{
				var mapId = GlobalPlayerData.S.CurrentMapID;
				_CurrentMapDescrition = MapsDescriptions.S.GetMapByID (mapId);
			}
			return _CurrentMapDescrition;
		}
	}
	private static MapDescription _CurrentMapDescrition;

	[SerializeField, HideInInspector]
	public string MyPath = string.Empty;
	[SerializeField, HideInInspector]
	public int MapID;
	[SerializeField, HideInInspector]
	public int CurrentID;
	/// <summary>
	/// Passed with the visibility distance to SpawnRandomizerServer.SetSpawnLimit before spawning
	/// and again every frame in Update.
	/// </summary>
	[SerializeField, HideInInspector]
	public int SpawnLimit = 50;
	/// <summary>
	/// DescribedTypes, Restrictions and Weights are parallel lists: Save writes one triple per
	/// DescribedTypes entry and indexes the other two by that same position, so all three must stay
	/// the same length.
	/// </summary>
	[SerializeField, HideInInspector]
	public List<int> DescribedTypes = new List<int>();
	[SerializeField, HideInInspector]
	public List<int> Restrictions = new List<int>();
	[SerializeField, HideInInspector]
	public List<float> Weights = new List<float>();
	[SerializeField, HideInInspector]
	public bool UseNewSpawnConcept;
	[SerializeField, HideInInspector]
	public float CollisionModifier = 1f;
	[NonSerialized]
	public HashSet<GameObject> AllTriggerableObjects = new HashSet<GameObject>();
	[NonSerialized]
	public List<ListedSpawnRandomizerServer> ListedObjectSpawners = new List<ListedSpawnRandomizerServer>();
	[NonSerialized]
	public List<SpawnRandomizerServer> ObjectSpawners = new List<SpawnRandomizerServer>();
	/// <summary>
	/// IDs of the spawners recorded in the save; LoadScene compares them with the IDs in the
	/// current data file to find spawners that were added or removed.
	/// </summary>
	[NonSerialized]
	public List<int> SpawnersIDs = new List<int>();
	
	[NonSerialized]
	private List<PlayerSpawnZoneServer> PlayerSpawners = new List<PlayerSpawnZoneServer>();
	[NonSerialized]
	private List<InsanitySpawnZoneServer> InsanitySpawners = new List<InsanitySpawnZoneServer>();
	[NonSerialized]
	private List<QuestZoneTrigger> QuestTriggers = new List<QuestZoneTrigger>();
	[NonSerialized]
	private List<MapIconObject> MapIcons = new List<MapIconObject>();
	[NonSerialized]
	private List<MessageTrigger> MessageTriggers = new List<MessageTrigger>();
	[NonSerialized]
	private List<WaterFreeZoneTrigger> WaterFreeZoneTriggers = new List<WaterFreeZoneTrigger>();
	[NonSerialized]
	private List<TeleportEnter> Teleports = new List<TeleportEnter>();
	[NonSerialized]
	private List<SpecialObject> SpecialObjects = new List<SpecialObject>();
	[NonSerialized]
	private List<QuestSystemActivationTrigger> QuestActivationTriggers = new List<QuestSystemActivationTrigger>();
	[NonSerialized]
	private List<HelperAreaTrigger> HelperAreaTriggers = new List<HelperAreaTrigger>();
	[NonSerialized]
	private List<ObjectVisibilityTrigger> ObjectVisibilityTriggers = new List<ObjectVisibilityTrigger>();
	[NonSerialized]
	private List<WavesController> WavesControllers = new List<WavesController>();
	
	//ONLY ON SMALL LOADS
	[NonSerialized]
	private List<int> SmallSpawnersIDs = new List<int>();
	/// <summary>
	/// Filled only while DoSmallLoad is set, so a reload of the data file can be compared with the
	/// saved lists without overwriting them; LoadScene empties them when it finishes.
	/// </summary>
	[NonSerialized]
	private List<ListedSpawnRandomizerServer> SmallListedSpawners = new List<ListedSpawnRandomizerServer>();
	[NonSerialized]
	private List<SpawnRandomizerServer> SmallObjectSpawners = new List<SpawnRandomizerServer>();
	
	/// <summary>
	/// Read by Load to choose between the main lists and the Small lists; LoadScene sets it only
	/// around its own LoadData call and then clears it.
	/// </summary>
	[NonSerialized]
	private bool DoSmallLoad;
	
	private static MasterSpawner _S;
	public static bool isInstantiated()
	{
		return _S != null;
	}

	private static bool IsStreaming
	{
		get
		{
			return (GridStreaming.S != null);
		}
	}
	/// <summary>
	/// Falls back to a scene search when no instance is registered, and clears IsReady when it
	/// does, because only StartMe sets it back to true.
	/// </summary>
	public static MasterSpawner S
	{
		get
		{
			if (_S == null)
			{
				IsReady = false;
				_S = FindObjectOfType<MasterSpawner>();
			}
			return _S;
		}
	}
	byte LastHour;
	/// <summary>
	/// Grid cells whose spawning is still pending; created only by StartMe when streaming is
	/// active, filled by LoadChunk and drained in Update.
	/// </summary>
	private BetterList<TwoInts> SpawnStuffHere;
	public LayerMask LayersMask = 13824;
	private GlobalPlayerData globalPlayerData;

	/// <summary>
	/// Registers this component as the singleton so S does not need to search the scene.
	/// </summary>
	void Awake()
	{
		IsReady = false;
		_S = this;
		globalPlayerData = GlobalPlayerData.S;
	}
	
	void OnDestroy()
	{
		IsReady = false;
		_S = null;
		_CurrentMapDescrition = null;
	}

	private byte sceneVersion;
	
	/// <summary>
	/// Written as the first byte of every save, and Load reads it back to pick which sections
	/// exist; raise it together with any new gated read in Load.
	/// </summary>
	private byte version
	{
		get{return 9;}
	}
	
	/// <summary>
	/// Callers set DoSmallLoad first, as LoadScene and StartMe do, because Load uses it to choose
	/// which lists get filled. The saver operations are opened before the read and closed after it.
	/// </summary>
	public bool LoadData()
	{
		NewStringSaver.StartOperations();
		ObsoleteStringSaver.StartOperations();
		var answer = Useful.LoadUpdatableData("SpawnZones/" + MyPath, "Data", this);
		NewStringSaver.EndOperations();
		ObsoleteStringSaver.EndOperations();
		return answer;
	}

	/// <summary>
	/// Linear search that compares references for an entry equal to obj.
	/// </summary>
	private bool ListedSpawnersContains(ListedSpawnRandomizer[] lspawnList, SpawnRandomizer obj)
	{
		for (int i = 0; i < lspawnList.Length; i++)
		{
			if (lspawnList[i] == obj)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The section order written here must match the read order in Load exactly, since there are no
	/// markers or lengths other than the per-section counts.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		byte answerVersion = 2; // Lowest version I need
		writer.Write(version); // 1 byte
		int co = ObjectSpawners.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		
		{
			var Spawner = ObjectSpawners[i];
			if (Spawner.SpawnType != SpawnZoneType.Once || Spawner.DestroyOffTime)
			{
				answerVersion = (byte) Mathf.Max((int) answerVersion, ObjectSpawners[i].MaxLevel + 1);
			}
			// Prefabbed spawners store only this flag; Load reads the flag and creates no spawner
			// for them.
			writer.Write(Spawner.IsPrefabbedSpawner);
			if (!Spawner.IsPrefabbedSpawner)
			{
				Spawner.Save(writer); //5~ bytes
			}
		}
		co = ListedObjectSpawners.Count;
		writer.Write(co);
		for (int i = 0; i < co; i++)
		{
			var Spawner = ListedObjectSpawners[i];
			if (Spawner.SpawnType != SpawnZoneType.Once || Spawner.DestroyOffTime)
			{
				answerVersion = (byte) Mathf.Max((int) answerVersion, Spawner.MaxLevel + 1);
			}
			Spawner.Save(writer); //5~ bytes
		}
		co = SpawnersIDs.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			writer.Write(SpawnersIDs[i]); // 4 bytes
		}
		
		co = PlayerSpawners.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			PlayerSpawners[i].Save(writer);
		}

		co = InsanitySpawners.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			InsanitySpawners[i].Save(writer);
		}
		co = QuestTriggers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			QuestTriggers[i].Save(writer);
		}
		co = MapIcons.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			MapIcons[i].Save(writer);
		}
		co = MessageTriggers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			MessageTriggers[i].Save(writer);
		}
	
		co = WaterFreeZoneTriggers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			WaterFreeZoneTriggers[i].Save(writer);
		}
		// Null entries are removed before the count is written, so the count matches the number of
		// Save calls that follow.
		for (int i = 0; i < Teleports.Count; i++)
		{
			if (Teleports[i] ==null)
			{
				Teleports.RemoveAt(i);
				i--;
			}
		}
		co = Teleports.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			Teleports[i].Save(writer);
		}
		co = HelperAreaTriggers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			HelperAreaTriggers[i].Save(writer);
		}
		co = ObjectVisibilityTriggers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			ObjectVisibilityTriggers[i].Save(writer);
		}
		
		// Restrictions and Weights are read by the same index, so each must hold at least as many
		// entries as DescribedTypes.
		co = DescribedTypes.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			writer.Write(DescribedTypes[i]); // 4 bytes
			writer.Write(Restrictions[i]); // 4 bytes
			writer.Write(Weights[i]); // 4 bytes
		}
		co = SpecialObjects.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			SpecialObjects[i].Save(writer);
		}
		// Same pruning as for Teleports, so the count written equals the entries saved.
		for (int i = 0; i < QuestActivationTriggers.Count; i++)
		{
			if (QuestActivationTriggers[i] ==null)
			{
				QuestActivationTriggers.RemoveAt(i);
				i--;
			}
		}
		co = QuestActivationTriggers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			QuestActivationTriggers[i].Save(writer);
		}
		co = WavesControllers.Count;
		writer.Write(co); // 4 bytes
		for (int i = 0; i < co; i++)
		{
			WavesControllers[i].Save(writer);
		}
	}
	/// <summary>
	/// Sections are gated by the version byte read first. For example, a version 5 save has no
	/// listed spawners or IDs after the object spawners, reads water-free triggers and teleports,
	/// and then reads the listed spawners in the older position before the described types.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		var oldVersion = reader.ReadByte();
		
		// Static flag set before any section is read, so it is already in place when special
		// objects are loaded further down.
		SpecialObject.IsVersioningSupported = oldVersion >= 8;
		
		// On a small load the global spawner registry and the main list are kept, and only the
		// Small list is refilled.
		if (!DoSmallLoad)
		{
			SpawnRandomizerServer.ClearAll();
			ObjectSpawners.Clear();
		}
		else
		{
			SmallObjectSpawners.Clear();
		}
		
		int co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
			bool IsPrefabbedSpawner = false;
			IsPrefabbedSpawner = reader.ReadBoolean();
			// A prefabbed entry is only a flag in the stream, so nothing is created for it.
			if (!IsPrefabbedSpawner)
			{
				var s = new SpawnRandomizerServer();
				s.Load(reader);
				if (!DoSmallLoad)
				{
					ObjectSpawners.Add(s);
				}
				else
				{
					SmallObjectSpawners.Add(s);
				}
			}
		}
		if (!DoSmallLoad)
		{
			ListedObjectSpawners.Clear();
			SpawnersIDs.Clear();
		}
		else
		{
			SmallListedSpawners.Clear();
			SmallSpawnersIDs.Clear();
		}
		if (oldVersion >= 6)
		{
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				var s = new ListedSpawnRandomizerServer();
				s.Load(reader);
				if (!DoSmallLoad)
				{
					ListedObjectSpawners.Add(s);
				}
				else
				{
					SmallListedSpawners.Add(s);
				}
			}
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				if (!DoSmallLoad)
				{
					SpawnersIDs.Add(reader.ReadInt32());
				}
				else
				{
					SmallSpawnersIDs.Add(reader.ReadInt32());
				}
			}
		}
		
		// Cleared and refilled on small loads as well, so a scene load ends up with the data
		// file's zones; zones whose CheckSpawn returns false are not kept.
		PlayerSpawners.Clear();
		co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
			var o = new PlayerSpawnZoneServer();
			o.Load(reader);
			if (o.CheckSpawn())
			{
				PlayerSpawners.Add(o);
			}
		}

		// A small load needs only the spawner sections and player zones, so it stops here and
		// leaves the rest of the stream unread.
		if (DoSmallLoad)
		{
			return;
		}
		
		InsanitySpawners.Clear();
		co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
			var o = new InsanitySpawnZoneServer();
			o.Load(reader);
			InsanitySpawners.Add(o);
		}
		QuestTriggers.Clear();
		co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
			QuestTriggers.Add (QuestZoneTrigger.Load(reader));
		}
		MapIcons.Clear();
		co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
   			MapIcons.Add (MapIconObject.Load(reader)); 
		}
		MessageTriggers.Clear();
		co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
			MessageTriggers.Add (MessageTrigger.Load(reader));
		}
		if (oldVersion >= 5)
		{
			WaterFreeZoneTriggers.Clear();
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				WaterFreeZoneTriggers.Add (WaterFreeZoneTrigger.Load(reader));
			}
		}
		// Saves older than version 3 hold an interaction trigger section; its entries are read
		// only to move the reader past them and are not kept.
		if (oldVersion < 3)
		{
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				ObjectInteractionTrigger.Load(reader);
			}
		}
		Teleports.Clear();

		co = reader.ReadInt32();
		for (int i = 0; i < co; i++)
		{
			Teleports.Add(TeleportEnter.Load(reader));
		}
		
		// Both lists are cleared even when the save is older than version 7, so they end up empty
		// rather than holding stale entries.
		HelperAreaTriggers.Clear();
		ObjectVisibilityTriggers.Clear();
		if (oldVersion >= 7)
		{
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				HelperAreaTriggers.Add (HelperAreaTrigger.Load(reader));
			}
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				ObjectVisibilityTriggers.Add (ObjectVisibilityTrigger.Load(reader));
			}
		}
		
		if (oldVersion >= 1)
		{
			// Before version 6 the listed spawners were stored here instead of after the object
			// spawners.
			if (oldVersion < 6)
			{
				co = reader.ReadInt32();
				for (int i = 0; i < co; i++)
				{
					var s = new ListedSpawnRandomizerServer();
					s.Load(reader);
					ListedObjectSpawners.Add(s);
				}
			}

			DescribedTypes.Clear();
			Restrictions.Clear();
			Weights.Clear();
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				DescribedTypes.Add(reader.ReadInt32());
				Restrictions.Add(reader.ReadInt32());
				Weights.Add(reader.ReadSingle());
			}
		}
		
		// Cleared but not refilled: each special object read below is instantiated under its
		// parent right away, and only repeatable ones are registered with SpawnRandomizerServer by
		// prefab.
		SpecialObjects.Clear();
		
		if (oldVersion >= 2)
		{
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				var s = new SpecialObject();
				s.Load(reader);
				var gObj = ResourcesLoader.LoadGameObject(s.prefab);
				gObj = (GameObject) Instantiate(gObj, s.pos, Quaternion.Euler(s.rot));
				gObj.transform.parent = G.S.GetObjectParent(gObj);
				if (!s.oneTime)
				{
					SpawnRandomizerServer.RegisterPrefabObject(gObj, s.prefab);
				}
			}
		}
		
		QuestActivationTriggers.Clear();
		
		if (oldVersion >= 4)
		{
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				QuestActivationTriggers.Add (QuestSystemActivationTrigger.Load(reader));
			}
		}
		
		WavesControllers.Clear();
		if (oldVersion >=9)
		{
			co = reader.ReadInt32();
			for (int i = 0; i < co; i++)
			{
				var s = new WavesController();
				s.Load(reader);
				WavesControllers.Add(s);
			}
		}
		
	}
	
	/// <summary>
	/// Layout: scene version byte, the full Save block, a flag for whether an outburst controller
	/// existed plus its data, then the spawner runtime state. LoadScene reads the same order.
	/// </summary>
	public void SaveScene(BinaryWriter writer)
	{
		writer.Write(sceneVersion);
		Save(writer);
		var hadOutburstController = OutburstController.S != null;
		writer.Write(hadOutburstController);
		if (hadOutburstController)
		{
			OutburstController.S.Save(writer);
		}
		SpawnRandomizerServer.SaveScene(writer,IsStreaming);
	}
	
	public void LoadScene(BinaryReader reader)
	{
		if (globalPlayerData == null)
		{
			globalPlayerData = GlobalPlayerData.S;
		}
		// The scene version byte is read only to move the reader to the Save block.
		var readVersion = reader.ReadByte();
		Load(reader);
		var hasController = reader.ReadBoolean();
		// The search is reset so that S reflects the controller in the current scene before the
		// saved flag is checked against it.
		OutburstController.ResetSearch();
		if (hasController && OutburstController.S != null)
		{
			OutburstController.S.Load(reader);
		} else if (hasController && OutburstController.S == null)
		{
			Debug.LogError("Scene was saved with outburst controller, but is trying to load without it");
		}
		SpawnRandomizerServer.LoadScene(reader,IsStreaming);
		// An empty ID list means the save was made before spawner IDs were stored (version below
		// 6), so the scene is rebuilt from the data file instead of reconciled.
		if (SpawnersIDs.Count == 0)
		{
			Debug.Log ("Scene rerolled, because of spawner system renewal");
			RerollSpawn();
			return ;
		}
		MyPath = CurrentMapDescrition.SpawnerDataFile;
		// Reads the current data file into the Small lists only, so the saved spawners stay in
		// place for the comparison below.
		DoSmallLoad = true;
		LoadData();
		DoSmallLoad = false;
		
		SpawnRandomizerServer.RecheckObjects(SmallSpawnersIDs);
		
		// Drops every saved ID that the data file no longer has, together with its spawner, which
		// may be in either list. For example, saved IDs {1,2,3} against data IDs {2,3,4} removes 1
		// here; i is decremented so the next ID is not skipped.
		for (int i = 0; i < SpawnersIDs.Count; i++)
		{
			var id = SpawnersIDs[i];
			if (!SmallSpawnersIDs.Contains(id))
			{
				SpawnersIDs.RemoveAt(i);
				i--;
				var foundNotListed = false;
				for (int j = 0; j < ObjectSpawners.Count; j++)
				{
					if (ObjectSpawners[j].ID == id)
					{
						ObjectSpawners.RemoveAt(j);
						foundNotListed = true;
						break;
					}
				}
				if (!foundNotListed)
				{
					for (int j = 0; j < ListedObjectSpawners.Count; j++)
					{
						if (ListedObjectSpawners[j].ID == id)
						{
							ListedObjectSpawners.RemoveAt(j);
							foundNotListed = true;
							break;
						}
					}
				}
				
			}
		}
		
		// The limit is set before the new spawners below call SpawnOnline.
		SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
		
		// Adds data-file IDs missing from the save (4 in the example above). Plain spawners are
		// spawned at once, using their new last index, while listed ones are only collected for
		// SetUpSpawners below.
		for (int i = 0; i < SmallSpawnersIDs.Count; i++)
		{
			var id = SmallSpawnersIDs[i];
			if (!SpawnersIDs.Contains(id))
			{
				SpawnersIDs.Add(id);
				var foundNotListed = false;
				for (int j = 0; j < SmallObjectSpawners.Count; j++)
				{
					var point = SmallObjectSpawners[j];
					if ( point.ID == id)
					{
						ObjectSpawners.Add(point);
						point.SpawnOnline(LayersMask,CollisionModifier,ObjectSpawners.Count - 1,true,IsStreaming,
							DayController.S.CurrentHour,
							GameClient.player.PlayerData.Day,false, UseNewSpawnConcept);
						foundNotListed = true;
						break;
					}
				}
				if (!foundNotListed)
				{
					for (int j = 0; j < SmallListedSpawners.Count; j++)
					{
						var point = SmallListedSpawners[j];
						if ( point.ID == id)
						{
							ListedObjectSpawners.Add(point);
							foundNotListed = true;
							break;
						}
					}
				}
				
			}
		}
		// SetUpSpawners receives every listed spawner still held here; each spawner it returns is
		// appended and spawned. ListedObjectSpawners is then emptied, so listed entries stay only
		// as what they produced.
		var currentList = ListedSpawnRandomizerServer.SetUpSpawners(ListedObjectSpawners,DescribedTypes,Restrictions,Weights);
		for (int i = 0; i < currentList.Count; i++)
		{
			var curPoint = currentList[i];
			ObjectSpawners.Add(curPoint);
			curPoint.SpawnOnline(LayersMask,CollisionModifier,ObjectSpawners.Count - 1,true,IsStreaming,
				DayController.S.CurrentHour,
				GameClient.player.PlayerData.Day,false, UseNewSpawnConcept);
		}
		
		SmallSpawnersIDs.Clear();
		SmallObjectSpawners.Clear();
		SmallListedSpawners.Clear();
		ListedObjectSpawners.Clear();
	}
	
	/// <summary>
	/// The index passed to SpawnOnline is the spawner's current position. Once-type spawners that
	/// produced something are removed, and i is decremented so the next spawner is not skipped.
	/// </summary>
	public void Spawn(bool isInitial, byte hour, int curDay, bool questSpawn)
	{
		for (int i = 0; i < ObjectSpawners.Count; i++)
		{
			var CurPoint = ObjectSpawners[i];
			CurPoint.SpawnOnline(LayersMask,CollisionModifier,i,isInitial,IsStreaming,hour,curDay, questSpawn, UseNewSpawnConcept);
			if (CurPoint.SomethingSpawned && CurPoint.SpawnType == SpawnZoneType.Once)
			{
				ObjectSpawners.RemoveAt(i);
				i--;
			}
		}
		
		if (questSpawn)
		{
			SpawnRandomizerServer.SetUpMarkers();
		}
	}

	/// <summary>
	/// Spawns one spawner outside the list, passing -1 as its index, and returns the value
	/// SpawnOnline returns.
	/// </summary>
	public int SpawnSpecificSpawner(SpawnRandomizerServer srs, bool isInitial, byte hour, int curDay, bool questSpawn)
	{
		return srs.SpawnOnline(LayersMask, CollisionModifier, -1, isInitial, IsStreaming, hour, curDay, questSpawn, UseNewSpawnConcept);
	}
	

	private bool isStarted = false;
	/// <summary>
	/// Runs once until ResetDestuctive clears isStarted. When streaming is active and the map has
	/// no description it returns early, leaving isStarted true and IsReady false.
	/// </summary>
	public void StartMe()
	{
		if (isStarted)
		{
			return;
		}
		isStarted = true;
		LastHour = DayController.S.CurrentHour;
		if (GridStreaming.S != null)
		{
			if (CurrentMapDescrition == null)
			{
				var mapId = GlobalPlayerData.S.CurrentMapID;
				Debug.LogError("Map id " + mapId + " is not described");
				return;
			}
			MyPath = CurrentMapDescrition.SpawnerDataFile;
		}
		
		if (GameClient.S.IsOfflineMode())
		{

			// Only a game with no saved data is loaded and spawned here; with saved data the state
			// is expected to come from LoadScene. HasSavedData is set so later starts skip this
			// block.
			if(!GameClient.player.PlayerData.HasSavedData)
			{
				DoSmallLoad = false;
				LoadData();
				InitListedSpawners();
				if (globalPlayerData == null)
				{
					globalPlayerData = GlobalPlayerData.S;
				}
				SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
				Spawn(true, LastHour,GameClient.player.PlayerData.Day,false);
				GameClient.player.PlayerData.HasSavedData = true;
			}

		}
		else
		{
			Debug.LogError("Stuff you are trying to use is not yet implemented. Maybe you should disable server support? Or ask someone to fix stuff :)");
		}
			
		if (IsStreaming)
		{
			SpawnStuffHere = new BetterList<TwoInts>();
		}
		
		IsReady = true;
	}

	/// <summary>
	/// Quest spawning uses the live hour and day, then removes spawned objects with the quest flag
	/// set.
	/// </summary>
	public void UpdateSpawnersQuest()
	{
		var curDay = GameClient.player.PlayerData.Day;
		var curHour = DayController.S.CurrentHour;

		Spawn(false,curHour,curDay,true);
		
		SpawnRandomizerServer.RemoveStuff(curDay,curHour,true);
	}

	/// <summary>
	/// globalPlayerData is assigned in Awake and is used on every frame before StartMe runs.
	/// </summary>
	public void Update()
	{
		SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
		if (!isStarted)
		{
			StartMe();
		}
		// The static flag can be raised from anywhere and is handled once, on the next frame.
		if (RefreshQuests)
		{
			UpdateSpawnersQuest();
			RefreshQuests = false;
		}
		
		SpawnRandomizerServer.ProcessDelayedActions();
		var curHour = DayController.S.CurrentHour;
		// Comparing with LastHour makes each new hour run exactly one removal and spawn pass,
		// however many frames it lasts.
		if (curHour != LastHour)
		{		
			var curDay = GameClient.player.PlayerData.Day;
			SpawnRandomizerServer.RemoveStuff(curDay,curHour,false);
			Spawn(false,curHour,curDay,false);
			LastHour = curHour;
		}
		
		ResourcesLoader.ClearAll();
		
		if (IsStreaming)
		{
			// A cell stays queued while SpawnAt keeps returning true and leaves the queue the
			// first time it returns false; i is decremented after removal.
			for (int i = 0; i < SpawnStuffHere.size;i++)
			{
				var twoInt = SpawnStuffHere[i];
				if (!SpawnRandomizerServer.SpawnAt(twoInt.x,twoInt.z))
				{
					SpawnStuffHere.RemoveAt(i);
					i--;
				}
			}
		}
		
		// Finished wave controllers are removed; PassKillToWave reaches only the ones still in the
		// list.
		for (int i = 0; i < WavesControllers.Count; i++)
		{
			if (WavesControllers[i].IsComplete())
			{
				WavesControllers.RemoveAt(i);
				i--;
			}
		}
	}
	
	/// <summary>
	/// Steps one hour at a time from LastHour, wrapping at 24, and counts a new day when the hour
	/// reaches StartTime. For example, LastHour 4, StartTime 6 and amount 3 spawn at hours 5, 6 and
	/// 7, and the day goes up at 6. Removal runs once at the end with the final hour and day.
	/// </summary>
	public void SkipHours(byte amount)
	{
		var curHour = LastHour;
		var curDay = GameClient.player.PlayerData.Day;
		
		for (int i = 0; i < amount; i++)
		{
			curHour++;
			if (curHour >= 24)
			{
				curHour -= 24;
			}
			
			if (curHour == DayController.S.StartTime)
			{
				curDay++;
			}
			
			Spawn(false,curHour,curDay, false);
		}
		
		ResourcesLoader.ClearAll();
		SpawnRandomizerServer.SkipHours(amount);
		SpawnRandomizerServer.RemoveStuff(curDay,curHour,false);
		// Setting LastHour means Update runs no extra pass for this hour unless DayController
		// reports a different one.
		LastHour = curHour;
	}

	/// <summary>
	/// Loads the chunk's spawner state and queues the cell when SpawnAt returns true, so Update
	/// keeps retrying it.
	/// </summary>
	public void LoadChunk(int x, int z)
	{
		SpawnRandomizerServer.LoadChunk(x,z);
		if (SpawnRandomizerServer.SpawnAt(x,z))
		{
			SpawnStuffHere.Add(new TwoInts(x,z));
		}
	}
	
	public void UnloadChunk(int x, int z)
	{
		SpawnRandomizerServer.UnloadChunk(x,z);
	}
	
	/// <summary>
	/// randomIndex stays -1 when there are no zones.
	/// </summary>
	public PlayerSpawnZoneServer SpawnPlayerInRandomZone(out int randomIndex, int previousIndex = -1)
	{
		randomIndex = -1;
		if (PlayerSpawners.Count == 0)
		{
			Debug.LogError("Can't spawn player, because no spawn zones are present!");
			return null;
		}
		
		var Zone = GetRandomPlayerSpawnZone(out randomIndex, previousIndex);
		Zone.Spawn(CollisionModifier, LayersMask);
		return Zone;
	}

	public void SpawnPlayer(PlayerSpawnZoneServer spawnZone)
	{
		spawnZone.Spawn(CollisionModifier, LayersMask);
	}
	
	/// <summary>
	/// Draws again until the index differs from previousIndex, unless there is at most one zone.
	/// With 3 zones and previousIndex 1 only 0 or 2 can come back; with 1 zone, 0 comes back even
	/// when it matches.
	/// </summary>
	public PlayerSpawnZoneServer GetRandomPlayerSpawnZone(out int randomIndex, int previousIndex = -1)
	{
		randomIndex = 0;
		if (PlayerSpawners.Count == 0)
		{
			return null;
		}
		
		while (true)
		{
			randomIndex = Random.Range(0, PlayerSpawners.Count);
			if (randomIndex != previousIndex || PlayerSpawners.Count <= 1)
			{
				break;
			}
		}
		
		return PlayerSpawners[randomIndex];
	}
	/// <summary>
	/// Chunks around each chosen zone are loaded before Spawn is tried. Up to five more zones are
	/// tried after the first, six attempts in total, then chunks are loaded around the player's new
	/// position.
	/// </summary>
	public bool WarpInsanePlayer(int playerZoneIndex)
	{
		var Zone = FindOptimalSpawnZone(playerZoneIndex);
		if (Zone == null)
		{
			return false;	
		}
		
		if (GridStreaming.S != null)
		{
			GridStreaming.S.LoadChunksNearPoint(Zone.position);
		}
		var attempts = 5;
		var spawned = Zone.Spawn(CollisionModifier, LayersMask);
		while (!spawned && attempts > 0)
		{
			Zone = FindOptimalSpawnZone(playerZoneIndex);
			if (GridStreaming.S != null)
			{
				GridStreaming.S.LoadChunksNearPoint(Zone.position);
			}
			attempts--;
			spawned = Zone.Spawn(CollisionModifier, LayersMask);
		}

		if (!spawned)
		{
			return false;
		}
		
		if (GridStreaming.S != null)
		{
			GridStreaming.S.LoadChunksNearPoint(FPSPlayer.Instance.CachedTransform.position);
		}

		return true;
	}
	
	/// <summary>
	/// Spawn distances grow with the day count. For example, Day 7 with a scaling step of 3 gives 2
	/// tiers; with factor 0.5 the modifier is 2, so a 10 to 20 band becomes 20 to 40.
	/// </summary>
	public InsanitySpawnZoneServer FindOptimalSpawnZone(int playerZoneIndex)
	{
		if (InsanitySpawners.Count == 0)
		{
			Debug.LogError("Can't find optimal insanity zone, because no insanity spawn zones are present!");

			return null;
		}

		// A negative player zone index is treated as zone 0.
		if (playerZoneIndex < 0)
		{
			playerZoneIndex = 0;
		}
		
		var tiersOfScaling = Mathf.Floor((float)GameClient.player.PlayerData.Day / (float)GameSettings.S.InsanitySpawnZonesDistanceScalingStep);
		var distanceModifier = 1f + GameSettings.S.InsanitySpawnZonesDistanceScalingFactor * tiersOfScaling;
		
		var minDistance = GameSettings.S.InsanitySpawnZonesMinDistance * distanceModifier;
		var maxDistance = GameSettings.S.InsanitySpawnZonesMaxDistance * distanceModifier;
		
		// Squared distances are compared so no square root is needed.
		var minDistanceSqr = minDistance*minDistance;
		var maxDistanceSqr = maxDistance*maxDistance;

		var minPotentialDistanceSqr = Single.MaxValue;

		var minDistanceZoneIndex = -1;
		
		var playerPosition = FPSPlayer.Instance.CachedTransform.position;
		
		var matchingZoneIndices = new List<int>();
		
		for (int i = 0; i < InsanitySpawners.Count; i++)
		{
			var spawnZone = InsanitySpawners[i];
			
			// Zones with MapZoneIndex -1 match any player zone; others must equal the player's
			// zone.
			if (spawnZone.MapZoneIndex != -1 && spawnZone.MapZoneIndex != playerZoneIndex)
			{
				continue;
			}
			
			var zonePosition = spawnZone.position;
			
			var distanceSqr = (zonePosition - playerPosition).sqrMagnitude;
			
			if (distanceSqr >= minDistanceSqr && distanceSqr <= maxDistanceSqr)
			{
				matchingZoneIndices.Add(i);
			}

			if (distanceSqr < minPotentialDistanceSqr)
			{
				minPotentialDistanceSqr = distanceSqr;
				minDistanceZoneIndex = i;
			}
		}
		
		// Picks at random among zones inside the band; if none are inside, falls back to the
		// closest eligible zone, and returns null only when no zone passes the map zone filter.
		if (matchingZoneIndices.Count > 0)
		{
			var matchingZoneIndex = matchingZoneIndices[Random.Range(0, matchingZoneIndices.Count)];
			return InsanitySpawners[matchingZoneIndex];	
		}
		
		if (minDistanceZoneIndex < 0)
		{
			return null;
		}
		
		return InsanitySpawners[minDistanceZoneIndex];
	}
	
	/// <summary>
	/// Tears down the runtime spawn state and destroys the trigger objects. Clearing isStarted
	/// makes the next Update run StartMe again.
	/// </summary>
	public void ResetDestuctive()
	{
		SpawnRandomizerServer.CompleteSpawnDestruction();
		AllTriggerableObjects.Clear();
		ObjectSpawners.Clear();
		PlayerSpawners.Clear();
		InsanitySpawners.Clear();
		// Quest triggers get ForceRemove before their object is destroyed; the other trigger lists
		// are only destroyed.
		for (int i = 0; i < QuestTriggers.Count; i++)
		{
			QuestTriggers[i].ForceRemove();
			Destroy(QuestTriggers[i].CachedGameObject);
		}
		QuestTriggers.Clear();
		for (int i = 0; i < QuestActivationTriggers.Count; i++)
		{
			Destroy(QuestActivationTriggers[i].CachedGameObject);
		}
		QuestActivationTriggers.Clear ();
		for (int i = 0; i < MapIcons.Count; i++)
		{
			Destroy(MapIcons[i].CachedGameObject);
		}
		MapIcons.Clear ();
		for (int i = 0; i < MessageTriggers.Count; i++)
		{
			Destroy(MessageTriggers[i].CachedGameObject);
		}
		MessageTriggers.Clear ();
		for (int i = 0; i < WaterFreeZoneTriggers.Count; i++)
		{
			Destroy(WaterFreeZoneTriggers[i].CachedGameObject);
		}
		WaterFreeZoneTriggers.Clear ();
		for (int i = 0; i < Teleports.Count; i++)
		{
			Teleports[i].DestroyMe();
		}
		Teleports.Clear();

		for (int i = 0; i < HelperAreaTriggers.Count; i++)
		{
			Destroy(HelperAreaTriggers[i].CachedGameObject);
		}
		HelperAreaTriggers.Clear();
		
		for (int i = 0; i < ObjectVisibilityTriggers.Count; i++)
		{
			Destroy(ObjectVisibilityTriggers[i].CachedGameObject);
		}
		ObjectVisibilityTriggers.Clear();
		
		WavesControllers.Clear();
		
		isStarted = false;
		IsReady = false;
		System.GC.Collect();
	}
	/// <summary>
	/// Tears down the same state as ResetDestuctive, then reloads the data file and spawns as a
	/// fresh game would, at LastHour, and marks the player data as saved.
	/// </summary>
	public void RerollSpawn()
	{
		SpawnRandomizerServer.CompleteSpawnDestruction();
		AllTriggerableObjects.Clear();
		ObjectSpawners.Clear();
		ListedObjectSpawners.Clear();
		PlayerSpawners.Clear();
		InsanitySpawners.Clear();
		for (int i = 0; i < QuestTriggers.Count; i++)
		{
			Destroy(QuestTriggers[i].CachedGameObject);
		}
		QuestTriggers.Clear();
		for (int i = 0; i < QuestActivationTriggers.Count; i++)
		{
			Destroy(QuestActivationTriggers[i].CachedGameObject);
		}
		QuestTriggers.Clear ();
		for (int i = 0; i < MapIcons.Count; i++)
		{
			Destroy(MapIcons[i].CachedGameObject);
		}
		MapIcons.Clear ();
		for (int i = 0; i < MessageTriggers.Count; i++)
		{
			Destroy(MessageTriggers[i].CachedGameObject);
		}
		MessageTriggers.Clear ();
		for (int i = 0; i < WaterFreeZoneTriggers.Count; i++)
		{
			Destroy(WaterFreeZoneTriggers[i].CachedGameObject);
		}
		WaterFreeZoneTriggers.Clear ();
		for (int i = 0; i < Teleports.Count; i++)
		{
			Teleports[i].DestroyMe();
		}
		Teleports.Clear();

		System.GC.Collect();
		
		var curHour = DayController.S.CurrentHour;
		var curDay = GameClient.player.PlayerData.Day;

		DoSmallLoad = false;
		LoadData();
		
		InitListedSpawners();
		
		if (globalPlayerData == null)
		{
			globalPlayerData = GlobalPlayerData.S;
		}
		SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
		Spawn(true,LastHour,GameClient.player.PlayerData.Day,false);
		GameClient.player.PlayerData.HasSavedData = true;
	}
	
	
	/// <summary>
	/// The first run stores the current seed and keeps using the random stream. Later runs seed
	/// with the stored value so SetUpSpawners chooses the same listed spawners every time, then put
	/// back the seed that was in use.
	/// </summary>
	private void InitListedSpawners()
	{
		var curSeed = UnityEngine.Random.seed;
		if (GameClient.player.PlayerData.HasSavedListSpawnersSeed)
		{
			UnityEngine.Random.seed = GameClient.player.PlayerData.ListSpawnersSeed;
		}
		else
		{
			GameClient.player.PlayerData.ListSpawnersSeed = curSeed;
		}

		var currentList = ListedSpawnRandomizerServer.SetUpSpawners(ListedObjectSpawners,DescribedTypes,Restrictions,Weights);
		ObjectSpawners.AddRange(currentList);
		if (GameClient.player.PlayerData.HasSavedListSpawnersSeed)
		{
			UnityEngine.Random.seed = curSeed;
		}
		else
		{
			GameClient.player.PlayerData.HasSavedListSpawnersSeed =  true;
		}
	}

	/// <summary>
	/// Every active wave controller is told about the same kill.
	/// </summary>
	public void PassKillToWave()
	{
		for (int i = 0; i < WavesControllers.Count; i++)
		{
			WavesControllers[i].KillOne();
		}
	}
}
