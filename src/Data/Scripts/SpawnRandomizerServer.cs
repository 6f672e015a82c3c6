/*
 * Decides when and where a configured spawn zone places items, artifacts, monsters, prefabs and
 * anomalies in the world, and keeps one shared static registry of everything it has placed. An
 * instance holds a zone's rules (quest gates, day and hour window, delays, height and collision
 * options) and serializes them together with nested alternative spawners; SpawnOnline picks one of
 * those spawners and DoSpawnOnline turns its generated list into StreamingObject records. Each
 * record is placed at once, queued in ObjectsToStream until SpawnAt is called for its grid chunk,
 * or parked in DelayedActions while the player could see the spot. ProcessDelayedActions,
 * RemoveStuff, SkipHours and UnloadChunk then move records between those lists and destroy them,
 * while per-id counters enforce map limits and SpawnLimit caps chunk spawns. SaveScene and
 * LoadScene persist the registry, and ClearAll or CompleteSpawnDestruction reset it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Anomalies;

public class SpawnRandomizerServer : BaseSpawnZoneServer
{
	/// <summary>
	/// A value of -1 disables the gate. With a quest ID, Periodic spawners wait until that quest is
	/// taken or completed and then drop the requirement, while other spawn types spawn only during
	/// quest-triggered calls.
	/// </summary>
	public int RequiredQuestTaskID = -1;
	/// <summary>
	/// When this quest is taken or completed, DoSpawnOnline creates nothing but still reports
	/// SomethingSpawned; the ID is also copied to every record so the quest pass of RemoveStuff can
	/// remove it.
	/// </summary>
	public int RemovalQuestID = -1;
	/// <summary>
	/// Key into SpawnZonesDescriptions that produces the list of things to spawn; -1 means none,
	/// and an unknown key is logged on save and load.
	/// </summary>
	public int SelectedZone = -1;
	public SpawnZoneType SpawnType = SpawnZoneType.Random;
	/// <summary>
	/// Compared against the current day passed to DoSpawnOnline; a negative value disables that
	/// bound. For timed respawns, Daily spawners use MinLevel as the exact day and Periodic ones
	/// use MinLevel..MaxLevel inclusive.
	/// </summary>
	public int MinLevel = 0;
	public int MaxLevel = 1000;
	/// <summary>
	/// Hour window runs from TimeFrom inclusive to TimeTo exclusive and wraps past midnight when
	/// TimeFrom &gt; TimeTo, e.g. 22 and 4 allow hours 22, 23 and 0 to 3; the defaults 0 and 24
	/// allow every hour, and TimeTo also becomes each record's destruction hour.
	/// </summary>
	public int TimeFrom = 0;
	public int TimeTo = 24;
	/// <summary>
	/// DoSpawnOnline only ever sets this to true, as soon as the generated list has an entry or the
	/// removal quest is done; SpawnOnline overwrites it with the chosen attached spawner's value.
	/// </summary>
	public bool SomethingSpawned = false;
	/// <summary>
	/// Copied to each record as ShouldDestroy, which lets RemoveStuff remove it once its
	/// destruction day and hour have passed.
	/// </summary>
	public bool DestroyOffTime = false;
	public float StartAgression = 0f;
	public HeardSoundData? SoungAgressionData = null;
	/// <summary>
	/// Random appear and removal delays in game minutes; a pair is used only when its maximum is
	/// above zero, and each bound is divided by 60 and converted to real seconds through
	/// DayController.
	/// </summary>
	public float AppearDelayMinMinutes = -1f,
		AppearDelayMaxMinutes = -1f,
		RemovalDelayMinMinutes = -1f,
		RemovalDelayMaxMinutes = -1f;
	/// <summary>
	/// Squared onto each record as MinDisappearSqrDist for CheckIfVisibleByPlayer: anything closer
	/// counts as seen, so its spawning or removal is deferred.
	/// </summary>
	public float MinDisappearDistance = 20.0f;
	public bool CheckAngle = true;
	/// <summary>
	/// Dot product threshold between the flat direction to the object and the player's forward; 0.7
	/// treats roughly 45 degrees either side of the view as seen when CheckAngle is set.
	/// </summary>
	public float MaxDotValue = 0.7f;
	public bool IsPrefabbedSpawner = false;
	/// <summary>
	/// Records from a NoSave spawner are never added to SpawnedObjects, so SaveScene does not write
	/// them and the removal passes over that list do not see them.
	/// </summary>
	public bool NoSave = false;
	public bool RotateYAxis = true;
	/// <summary>
	/// Together with the newConcept argument of SpawnOnline, this bypasses the chunk streaming path
	/// and places objects immediately.
	/// </summary>
	public bool SpawnOffChunks = false;
	/// <summary>
	/// Chooses which attached spawner runs: Close or Far pick by horizontal distance to the player,
	/// Rand picks uniformly, and any other value keeps this spawner.
	/// </summary>
	public SpawnAttachementType AttachementType = SpawnAttachementType.Rand;
	/// <summary>
	/// Adds the player's position to this spawner's position to get the zone center, and lets
	/// streaming spawns ignore which chunk a position lies in.
	/// </summary>
	public bool IsAroundPlayer = false;
	/// <summary>
	/// Skips repositioning and visibility deferral; CompleteSpawn instantiates the template at its
	/// own stored transform instead of the generated position.
	/// </summary>
	public bool JustSpawnItThere = false;
	/// <summary>
	/// Makes RepositionIteration reject spots where a ray against layer mask 1024 hits a collider
	/// whose name contains "building".
	/// </summary>
	public bool ForbidSpawnInHouses = false;

	/// <summary>
	/// Alternatives that SpawnOnline may run instead of this one; they are saved and loaded nested
	/// inside this spawner's data.
	/// </summary>
	public List<SpawnRandomizerServer> AttachedSpawners = new List<SpawnRandomizerServer>();

	/// <summary>
	/// Seed and flag for static zones: not serialized by Unity, but written by Save and read by
	/// Load whenever the selected zone is static, so a static zone replays the same random results.
	/// </summary>
	[System.NonSerialized]
	protected int StaticSeed = 0;
	[System.NonSerialized]
	protected bool IsSetStatic = false;
	[System.NonSerialized]
	protected int LastHour = -1;


	/// <summary>
	/// Copied to each record as SpawnerID; RecheckObjects removes records whose spawner ID is no
	/// longer in the list it is given.
	/// </summary>
	public int ID = -1;


	/// <summary>
	/// Transforms of objects this class keeps hidden or pending (delayed appearance, deferred spawn
	/// or destruction); entries are added and removed as records change state.
	/// </summary>
	public static HashSet<Transform> LockedTransforms = new HashSet<Transform>();
	/// <summary>
	/// Pickups marking the target of the current FIND_ITEM quest, filled by SetUpMarkers and
	/// cleared on scene load and destruction.
	/// </summary>
	public static BetterList<Transform> MarkeredItems = new BetterList<Transform>();
	/// <summary>
	/// Records that found no loaded chunk to spawn in; SpawnAt places them when their grid cell is
	/// loaded, and they are saved with the scene.
	/// </summary>
	private static BetterList<StreamingObject> ObjectsToStream = new BetterList<StreamingObject>();
	/// <summary>
	/// Records whose object exists in the world and must be saved; timed and day-based removal walk
	/// this list.
	/// </summary>
	private static BetterList<StreamingObject> SpawnedObjects = new BetterList<StreamingObject>();
	/// <summary>
	/// Records waiting for the player to look away: ToDestroy false means the object appears later,
	/// true means it is destroyed later.
	/// </summary>
	private static BetterList<StreamingDelayedObject> DelayedActions = new BetterList<StreamingDelayedObject>();
	/// <summary>
	/// Grid cells currently loaded, added by LoadChunk; the streaming spawn path only places
	/// non-forced objects whose cell is in this list.
	/// </summary>
	private static BetterList<TwoInts> ActiveChunks = new BetterList<TwoInts>();
	/// <summary>
	/// Live counts per item or artifact ID, monster ID and prefab path, checked against the map's
	/// limitations and decremented by RemoveCountedItem.
	/// </summary>
	private static Dictionary<int, int> ItemsCounts = new Dictionary<int, int>();
	private static Dictionary<int, int> MonstersCounts = new Dictionary<int, int>();
	private static Dictionary<string, int> PrefabsCounts = new Dictionary<string, int>();
	/// <summary>
	/// Remaining budget of chunk spawns; set by SetSpawnLimit and reduced by one for each
	/// non-initial, non-forced streaming spawn and each SpawnAt success.
	/// </summary>
	private static int SpawnLimit = 0;

	/// <summary>
	/// Format version written after the base data; Load gates later fields on it, so a new field
	/// needs a higher number here and a matching version check in Load.
	/// </summary>
	private byte version = 8;
	private static byte sceneVersion = 0;

	/// <summary>
	/// Scales the budget up with view distance measured in units of 80, never down: distance 160
	/// with limit 10 gives lvl 2 and a budget of 20, while distance 40 keeps 10.
	/// </summary>
	public static void SetSpawnLimit(int globalVisibilityDistance, int limit)
	{
		SpawnLimit = limit;
		float lvl = globalVisibilityDistance / 80f;
		if (lvl > 1f)
		{
			SpawnLimit = Mathf.RoundToInt(limit * lvl);
		}
	}

	/// <summary>
	/// Copies the spawner settings onto another spawner after the base fields; the target must be a
	/// SpawnRandomizerServer or the cast throws. The target's attached list ends up holding the
	/// same child spawner objects, not copies, so later changes to a child affect both.
	/// </summary>
	public override void CopyData(BaseSpawnZoneServer target)
	{
		base.CopyData(target);
		SpawnRandomizerServer sprndServTarget = (SpawnRandomizerServer)target; 
		sprndServTarget.SelectedZone = this.SelectedZone;
		sprndServTarget.RequiredQuestTaskID = this.RequiredQuestTaskID;
		sprndServTarget.RemovalQuestID = this.RemovalQuestID;
		sprndServTarget.MinLevel = this.MinLevel;
		sprndServTarget.MaxLevel = this.MaxLevel;
		sprndServTarget.TimeFrom = this.TimeFrom;
		sprndServTarget.TimeTo = this.TimeTo;
		sprndServTarget.SpawnType = this.SpawnType;
		sprndServTarget.DestroyOffTime = this.DestroyOffTime;
		sprndServTarget.MinDisappearDistance = this.MinDisappearDistance;
		sprndServTarget.CheckAngle = this.CheckAngle;
		sprndServTarget.MaxDotValue = this.MaxDotValue;
		sprndServTarget.AttachementType = this.AttachementType;
		sprndServTarget.NoSave = this.NoSave;
		sprndServTarget.RotateYAxis = this.RotateYAxis;
		sprndServTarget.SpawnOffChunks = this.SpawnOffChunks;
		sprndServTarget.IsAroundPlayer = this.IsAroundPlayer;
		sprndServTarget.JustSpawnItThere = this.JustSpawnItThere;
		sprndServTarget.ForbidSpawnInHouses = this.ForbidSpawnInHouses;
		sprndServTarget.ID = this.ID;
		sprndServTarget.AppearDelayMinMinutes = this.AppearDelayMinMinutes;
		sprndServTarget.AppearDelayMaxMinutes = this.AppearDelayMaxMinutes;
		sprndServTarget.RemovalDelayMinMinutes = this.RemovalDelayMinMinutes;
		sprndServTarget.RemovalDelayMaxMinutes = this.RemovalDelayMaxMinutes;

		sprndServTarget.AttachedSpawners.Clear();
		for (int i = 0; i < this.AttachedSpawners.Count; i++)
		{
			sprndServTarget.AttachedSpawners.Add(this.AttachedSpawners[i]);
		}
	}

	/// <summary>
	/// Clearing IsSetStatic makes this save draw a fresh static seed when the zone is static.
	/// </summary>
	public void Save(BinaryWriter writer, bool Reset)
	{
		if (Reset)
		{
			IsSetStatic = false;
		}
		Save(writer);
	}

	/// <summary>
	/// Forces the next Save to draw a new static seed.
	/// </summary>
	public void Reset()
	{
		IsSetStatic = false;
	}

	/// <summary>
	/// Writes the fields in the exact order Load reads them, so any change to one method needs the
	/// same change in the other.
	/// </summary>
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(version);

        if (SelectedZone != -1 && !SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone))
        {
            Debug.LogError("Spawn zone id " + SelectedZone + " is unknown at " + this.name);
        }

		writer.Write(SelectedZone);
		writer.Write(RequiredQuestTaskID);
		writer.Write(RemovalQuestID);
		writer.Write((byte)SpawnType);
		writer.Write(MinLevel);
		writer.Write(MaxLevel);
		// The static flag comes from the zone description, not a field, and is false for -1 or an
		// unknown zone; it decides whether the seed pair is written.
		bool isStaic = SelectedZone == -1 || !SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone) ? false : SpawnZonesDescriptions.S.Descriptions[SelectedZone].IsStatic;
		// Eight flags packed into one byte in this order; Load unpacks them by index, so the order
		// must match.
		UsefulServer.SerializeBoolsToByte(writer, isStaic, DestroyOffTime, IsPrefabbedSpawner, NoSave,
			RotateYAxis, SpawnOffChunks, IsAroundPlayer, JustSpawnItThere);
		writer.Write(ForbidSpawnInHouses);
		if (isStaic)
		{
			// A seed is drawn once and then reused on every later save. The new seed is derived
			// from the previous one by reseeding Random with it first, which also changes the
			// global Random state seen by later callers.
			if (!IsSetStatic)
			{
				IsSetStatic = true;
				if(StaticSeed != 0)
				{
					UnityEngine.Random.seed = StaticSeed;
				}
				StaticSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			}
			writer.Write(IsSetStatic);
			writer.Write(StaticSeed);
		}
		writer.Write(TimeFrom);
		writer.Write(TimeTo);
		writer.Write(MinDisappearDistance);
		writer.Write(CheckAngle);
		writer.Write(MaxDotValue);
		writer.Write((byte)AttachementType);
		// Each child writes its own complete record, base data and version included, and Load
		// rebuilds them recursively.
		int childs = AttachedSpawners.Count;
		writer.Write(childs);
		for (int i = 0; i < childs; i++)
		{
			AttachedSpawners[i].Save(writer);
		}
		writer.Write(ID);
		writer.Write(StartAgression);
		// A presence flag comes first so Load knows whether a sound payload follows.
		writer.Write(SoungAgressionData != null);
		if (SoungAgressionData != null)
		{
			SoungAgressionData.Value.Save(writer);
		}

		writer.Write(AppearDelayMinMinutes);
		writer.Write(AppearDelayMaxMinutes);
		writer.Write(RemovalDelayMinMinutes);
		writer.Write(RemovalDelayMaxMinutes);
	}

	/// <summary>
	/// Reads a record written by Save of any version up to the current one; fields newer than the
	/// stored version keep their current values.
	/// </summary>
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		// Version of the stored data; this local shadows the field that Save writes.
		byte version = reader.ReadByte();

		SelectedZone = reader.ReadInt32();
        if (SelectedZone != -1 && !SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone))
        {
            Debug.LogError("Spawn zone id " + SelectedZone + " is unknown at " + this.name);
        }

		RequiredQuestTaskID = reader.ReadInt32();
		RemovalQuestID = reader.ReadInt32();
		SpawnType = (SpawnZoneType)reader.ReadByte();
		MinLevel = reader.ReadInt32();
		MaxLevel = reader.ReadInt32();
		bool isStatic;
		bool[] bools = UsefulServer.DeSerializeBoolsToByte(reader);
		// The stored static flag is used, not the current zone description, because only it tells
		// whether Save wrote the seed pair.
		isStatic = bools[0];
		DestroyOffTime = bools[1];
		IsPrefabbedSpawner = bools[2];
		NoSave = bools[3];
		RotateYAxis = bools[4];
		SpawnOffChunks = bools[5];
		IsAroundPlayer = bools[6];
		JustSpawnItThere = bools[7];
		if (version >= 6)
		{
			ForbidSpawnInHouses = reader.ReadBoolean();
		}
		if (isStatic)
		{
			IsSetStatic = reader.ReadBoolean();
			StaticSeed = reader.ReadInt32();
		}
		TimeFrom = reader.ReadInt32();
		TimeTo = reader.ReadInt32();
		MinDisappearDistance = reader.ReadSingle();
		if (version >= 8)
		{
			CheckAngle = reader.ReadBoolean();
		}
		MaxDotValue = reader.ReadSingle();

		// Existing children are discarded and fresh ones are created from the stream.
		AttachedSpawners.Clear();
        AttachementType = (SpawnAttachementType)reader.ReadByte();
		int childs = reader.ReadInt32();
		for (int i = 0; i < childs; i++)
		{
			SpawnRandomizerServer newChild = new SpawnRandomizerServer();
			newChild.Load(reader);
			AttachedSpawners.Add(newChild);
		}

		if (version >= 3)
		{
			ID = reader.ReadInt32();
		}

		if (version >= 4)
		{
			StartAgression = reader.ReadSingle();
		}

		if (version >= 7)
		{
			bool hasValue = reader.ReadBoolean();
			if (hasValue)
			{
				HeardSoundData soundData = new HeardSoundData();
				soundData.Load(reader);
				SoungAgressionData = soundData;
			}
		}

        if (version >= 5)
        {
            AppearDelayMinMinutes = reader.ReadSingle();
            AppearDelayMaxMinutes = reader.ReadSingle();
            RemovalDelayMinMinutes = reader.ReadSingle();
            RemovalDelayMaxMinutes = reader.ReadSingle();
        }
	}

	/// <summary>
	/// Commits pending appearances and prunes dead, destroyed and expired records first, so only
	/// live objects are written. Anomalies append their generator state right after their record,
	/// which LoadScene reads back at the same point.
	/// </summary>
	public static void SaveScene(BinaryWriter writer, bool isStreaming)
	{
		FlushDelayedActions();
		ClearSpawnedObjects();

		writer.Write(sceneVersion);
		int count = SpawnedObjects.size;
		writer.Write(count);

		for (int i = 0; i < count; i++)
		{
			StreamingObject curObj = SpawnedObjects[i];
			curObj.Save(writer, isStreaming);
            if (curObj.type == ObjectType.ANOMALY)
            {
                curObj.myObj.GetComponent<RandomAnomalyGenerator>().Save(writer);
            }
		}

		count = ObjectsToStream.size;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			ObjectsToStream[i].Save(writer, isStreaming);
		}
	}

	/// <summary>
	/// Rebuilds the registry from SaveScene data: each spawned record gets its template loaded, is
	/// instantiated at its first saved position and rotation, and is shown or kept hidden by its
	/// appear time, while queued records are only counted. Records whose object cannot be created
	/// are logged and dropped.
	/// </summary>
	public static void LoadScene(BinaryReader reader, bool isStreaming)
	{
		ClearAll();
		ObjectsToStream.Clear();

		byte version = reader.ReadByte();

		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			StreamingObject newObj = new StreamingObject();
			newObj.Load(reader);
            // Anomalies store generator state that must be read from the stream right here, in the
            // order SaveScene wrote it; every other type reloads its template by type and id.
            if (newObj.myObj == null && newObj.type != ObjectType.ANOMALY)
            {
                CreateObjectOnline(newObj);
            }
            else if (newObj.type == ObjectType.ANOMALY)
            {
                newObj.myObj = RandomAnomalyGenerator.Load(reader);
            }

			if (newObj.myObj != null)
			{
				CompleteSpawn(newObj, newObj.Positions[0], Quaternion.Euler(newObj.Rotations[0]));
				// Objects whose appear time has passed are shown and the timer set to -1; others
				// stay inactive and locked until ProcessDelayedActions or SkipHours releases them.
				if (Time.time >= newObj.AppearTime)
				{
					newObj.myObj.SetActive(true);
					newObj.AppearTime = -1;
				}
				else
				{
					newObj.myObj.SetActive(false);
					LockedTransforms.Add(newObj.myObj.transform);
				}
				if (!newObj.NoSave)
				{
					JustCountItem(newObj);
					SpawnedObjects.Add(newObj);
				}
			}
			else
			{
				Debug.LogError("Could not spawn object after loading at " + newObj.Name);
			}
		}

		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			StreamingObject newObj = new StreamingObject();
			newObj.Load(reader);
			JustCountItem(newObj);
			ObjectsToStream.Add(newObj);
		}
		MarkeredItems.Clear();
	}

	/// <summary>
	/// Empties every static list and counter without destroying any GameObject;
	/// CompleteSpawnDestruction is the variant that destroys them.
	/// </summary>
	public static void ClearAll()
	{
		SpawnedObjects.Clear();
		DelayedActions.Clear();
		ActiveChunks.Clear();
		LockedTransforms.Clear();
		MarkeredItems.Clear();
		ObjectsToStream.Clear();
		ItemsCounts.Clear();
		MonstersCounts.Clear();
		PrefabsCounts.Clear();
	}

	public bool CheckIfContains(ObjectType type, int targetID)
	{
		return SpawnZonesDescriptions.S.CheckIfContains(SelectedZone, type, targetID);
	}

	/// <summary>
	/// Adopts an object already in the scene into the registry as spawned, with its current
	/// transform as the only position. SpawnerID -1 keeps RecheckObjects from removing it, and the
	/// object is counted without any limit check.
	/// </summary>
	public static StreamingObject RegisterIDObject(GameObject obj, int id, ObjectType type, LootGroupVariant.SourceTypes sourceType)
	{
		Transform tr = obj.transform;
		StreamingObject newObj = new StreamingObject();
		newObj.IsSpawned = true;
		newObj.myObj = obj;
		newObj.Name = obj.name;
		newObj.id = id;
		newObj.sourceType = sourceType;
		newObj.type = type;
		newObj.Positions.Add(tr.position);
		newObj.Rotations.Add(tr.eulerAngles);
		newObj.ShouldDestroy = false;
		newObj.NoSave = false;
		newObj.SpawnerID = -1;

		// The grid cell is recorded only when streaming exists, leaving Xs and Zs empty otherwise.
		if (GridStreaming.S != null)
		{
			int x, z;
			GridStreaming.S.GetPosition(tr.position, out x, out z);
			newObj.Xs.Add(x);
			newObj.Zs.Add(z);
		}

		JustCountItem(newObj);
		SpawnedObjects.Add(newObj);
		return newObj;
	}

	/// <summary>
	/// Same as RegisterIDObject for a prefab path, counted in PrefabsCounts under that path.
	/// </summary>
	public static StreamingObject RegisterPrefabObject(GameObject obj, string prefab)
	{
		Transform tr = obj.transform;
		StreamingObject newObj = new StreamingObject();
		newObj.IsSpawned = true;
		newObj.myObj = obj;
		newObj.Name = obj.name;
		newObj.prefab = prefab;
		newObj.type = ObjectType.PREFAB;
		newObj.Positions.Add(tr.position);
		newObj.Rotations.Add(tr.eulerAngles);
		newObj.ShouldDestroy = false;
		newObj.NoSave = false;
		newObj.SpawnerID = -1;

		if (GridStreaming.S != null)
		{
			int x, z;
			GridStreaming.S.GetPosition(tr.position, out x, out z);
			newObj.Xs.Add(x);
			newObj.Zs.Add(z);
		}

		JustCountItem(newObj);
		SpawnedObjects.Add(newObj);
		return newObj;
	}

	/// <summary>
	/// Turns a candidate position into a resting height: a downward ray finds the ground, the
	/// object's collider gives the offset from pivot to bottom, and four more rays around the
	/// footprint check the spot. Returns false when nothing is hit, the result exceeds MaxHeight,
	/// the spot is inside a building while that is forbidden, or the object has no collider.
	/// </summary>
	private static bool RepositionIteration(ref Vector3 pos, StreamingObject sobj)
	{
		// The object is moved to the origin before its colliders are read, so the bounds-based
		// fallback below yields an offset from the pivot rather than a world position.
		sobj.myObj.transform.position = Vector3.zero;
		bool result = false; ;
		RaycastHit rHit = new RaycastHit();
		rHit.point = Vector3.zero;
		if (Physics.Raycast(pos,
			-Vector3.up,
			out rHit,
			float.PositiveInfinity,
			sobj.LayersMask.value))
		{
			pos.y = rHit.point.y;

			Transform objTr = sobj.myObj.transform;

			CapsuleCollider vCollider = sobj.myObj.GetComponent<CapsuleCollider>();
			Vector3 capC = Vector3.zero;
			float capY = 0f;
			float capZ = 0f;
			if (vCollider != null)
			{
				capC = vCollider.center;
				// Capsule half extent is the larger of the scaled radius and half the scaled
				// height, so a wide capsule still clears the ground.
				capY = Mathf.Max(vCollider.radius * Mathf.Max(objTr.localScale.x, objTr.localScale.z), vCollider.height * objTr.localScale.y / 2f); 
				capZ = capY;
			}
			else
			{
				BoxCollider bcollider = sobj.myObj.GetComponent<BoxCollider>();
				if (bcollider != null)
				{
					capC = bcollider.center;
					capY = bcollider.size.y * objTr.localScale.y / 2f;
					capZ =  bcollider.size.z * objTr.localScale.z / 2f;
				}
				else
				{
					SphereCollider sCollider = sobj.myObj.GetComponent<SphereCollider>();
					if (sCollider != null)
					{
						capC = sCollider.center;
						capY = sCollider.radius *  Mathf.Max(objTr.localScale.x, Mathf.Max(objTr.localScale.y, objTr.localScale.z));
						capZ = capY;
					}
					else
					{
						// With no capsule, box or sphere, the generic collider's bounds minimum
						// becomes the center offset and the half height stays 0; z is set to y so
						// the tipped case below uses it too.
						Collider collider = sobj.myObj.collider;
						if (collider != null)
						{
							capC = collider.bounds.min;
							capC.z = capC.y;
						}
					}
				}
			}

			float capCy;
			// An object tipped more than 45 degrees around X rests on its Z extent, so the Z half
			// size and Z center are used instead.
			if (objTr.eulerAngles.x > 45f)
			{
				capY = capZ;
				capCy = capC.z * objTr.localScale.z;
			}
			else
			{
				capCy = capC.y * objTr.localScale.y;
			}

			// Lifts the pivot so the collider bottom sits on the ground plus HeightMargin. For a
			// box of height 2 with center y 1 at scale 1, capY 1 minus capCy 1 leaves the pivot on
			// the ground; a capsule of height 2 centered at 0 raises it by 1.
			pos.y += capY - capCy + sobj.HeightMargin;
			if (pos.y <= sobj.MaxHeight)
			{
				result = true;
				if (sobj.ForbidSpawnInHouses)
				{
					// The probe starts 0.1 above the spot; the upward ray is cast only when the
					// downward one hits nothing on that layer mask, which catches spots under a
					// roof.
					Vector3 checker = pos + Vector3.up * 0.1f;
					if (Physics.Raycast(checker, Vector3.down, out rHit, float.PositiveInfinity, 1024))
					{
						if (rHit.collider.name.ToLower().Contains("building"))
						{
							result = false;
						}
					}
					else if (Physics.Raycast(checker, Vector3.up, out rHit, float.PositiveInfinity, 1024))
					{
						if (rHit.collider.name.ToLower().Contains("building"))
						{
							result = false;
						}
					}
				}
			}
		}

		if (result)
		{
			// Second check: four points at the zone top (Center.y plus half its height), offset by
			// half the collider bounds scaled by CollisionModifier; with bounds width 2 and
			// modifier 1.5 the probes sit 1.5 to the left, right, front and back.
			Vector3[] bounds = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
			float height = sobj.Center.y + sobj.WHD.y * 0.5f;

			Collider coll = sobj.myObj.collider;
			if (coll == null)
			{
				return false;
			}

			for (int i = 0; i < bounds.Length; i++)
			{
				bounds[i] = pos;
				bounds[i].y = height;
			}
			float halfX = coll.bounds.size.x * sobj.CollisionModifier * 0.5f;
			float halfZ = coll.bounds.size.z * sobj.CollisionModifier * 0.5f;
			bounds[0].x -= halfX;
			bounds[1].x += halfX;
			bounds[2].z += halfZ;
			bounds[3].z -= halfZ;

			for (int i = 0; i < bounds.Length; i++)
			{
				Vector3 origin = bounds[i];
				// Every probe must hit ground whose resting height stays within MaxHeight; one
				// miss or one too-high probe rejects the spot.
				if (Physics.Raycast(origin,
					-Vector3.up,
					out rHit,
					float.PositiveInfinity,
					sobj.LayersMask.value))
				{
					float objectheight = rHit.point.y + coll.bounds.size.y / 2f + sobj.HeightMargin;
					if (objectheight > sobj.MaxHeight)
					{
						result = false;
						break;
					}
				}
				else
				{
					result = false;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Finalizes a record at a position: anomalies are returned unchanged, special objects are
	/// moved in place, and everything else is instantiated from the template held in myObj, which
	/// is then replaced by the new instance and configured for its type.
	/// </summary>
	private static GameObject CompleteSpawn(StreamingObject obj, Vector3 position, Quaternion rotation)
	{
		obj.IsSpawned = true;
        if (obj.type == ObjectType.ANOMALY)
        {
            return obj.myObj;
        }
		else if (obj.SpecObjType != SpecialObjectType.None)
		{
			Transform tr = obj.myObj.transform;
			tr.position = position;
			tr.rotation = rotation;
		}
		else
		{
			GameObject complete;
			// JustSpawnItThere keeps the template's own position and rotation, ignoring the
			// arguments.
			if (obj.JustSpawnItThere)
			{
				complete = (GameObject)Instantiate(obj.myObj);
			}
			else
			{
				complete = (GameObject)Instantiate(obj.myObj, position, rotation);
			}

			 complete.transform.parent = G.S.GetObjectParent(complete);
			obj.myObj = complete;
			switch (obj.type)
			{
				case ObjectType.ARTIFACT:
					ArtifactPickup aPickup = complete.GetComponent<ArtifactPickup>();
					aPickup.ArtId = obj.id;
					break;
				case ObjectType.DROPLIST:
					LootPickup plPickup = complete.GetComponent<LootPickup>();
					plPickup.DropListID = obj.id;
					plPickup.IgnoreTTL = true;
                    plPickup.SpawnZoneID = obj.ZoneID;
					break;
				case ObjectType.MONSTER:
                    MonstersDescriptions.S.CompleteMonsterSpawn(obj.id, obj.myObj, obj.StartAgression, obj.SoungAgressionData);
					break;
				// Shop items are cloned and detached from their shop, template items are generated
				// for the local player, and Amount is applied only when an item was built.
				// Artifact-sourced items configure an ArtifactPickup instead of a PickupObject.
				case ObjectType.ITEM:
					{
						Item item = null;
						switch (obj.sourceType)
						{
							case LootGroupVariant.SourceTypes.SHOPS:
								Item shItem = ShopsManager.S.GetAnyShopItem(obj.id);
								item = shItem.Clone(); 
								item.ShopInfo = null;
								break;
							case LootGroupVariant.SourceTypes.TEMPLATES:
								ItemTemplate template = ItemTemplatesManager.S.GetItemTemplate(obj.id);
								item = template.GenerateItem(GameClient.player);
								break;
						}
						if (item != null)
						{
							item.Amount = obj.Amount;
						}
						if (obj.sourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
						{
							ArtifactPickup artPickup = complete.GetComponent<ArtifactPickup>();
							artPickup.ArtId = obj.id;
						}
						else
						{
							PickupObject pickup = complete.GetComponent<PickupObject>();
							pickup.SetItemData(item);
						}
						break;
					}
			}
		}
		return obj.myObj;
	}

	/// <summary>
	/// Loads or generates the template for a record's type, stores it in myObj and returns it, or
	/// returns null on failure. Anomalies are generated as real, inactive, parented objects; group
	/// and spawn-zone types are only logged, since they must already be expanded into simple
	/// entries.
	/// </summary>
	private static GameObject CreateObjectOnline(StreamingObject obj)
	{
		GameObject purePref = null;
		switch (obj.type)
		{
			case ObjectType.PREFAB:
				purePref = ResourcesLoader.LoadGameObject(obj.prefab);
				if (purePref == null)
				{
					Debug.LogError("Could not load prefab: " + obj.prefab);
					return null;
				}
				break;
            case ObjectType.ANOMALY:
                RandomAnomalyGeneratorServer gen = AnomaliesDescriptions.S.GetGeneratorByID(obj.id);
                purePref = gen.GenerateAndSpawn(obj.Name);
                if (purePref == null)
                {
                    Debug.LogError("Could not create anomaly " + obj.id);
                    return null;
                }
                purePref.SetActive(false);
                purePref.transform.parent = G.S.GetObjectParent(purePref);
                break;
			case ObjectType.ARTIFACT:
				string prefab = ArtifactsDescriptions.S.GetItemPrefabByID(obj.id);
				purePref = ResourcesLoader.LoadGameObject(prefab);
				if (purePref == null)
				{
					Debug.LogError("Could not create artifact with ID " + obj.id + " at " + prefab);
					return null;
				}
				break;
			case ObjectType.DROPLIST:
				purePref = ResourcesLoader.LoadGameObject("Pickups/LootBag");
				break;
			case ObjectType.MONSTER:
				purePref = MonstersDescriptions.S.GenerateMonsterById(obj.id);
				break;
			// For template items an item is generated here only to learn its prefab name;
			// CompleteSpawn generates the item that is actually attached.
			case ObjectType.ITEM:
				string itPrefabName = string.Empty;
				switch (obj.sourceType)
				{
					case LootGroupVariant.SourceTypes.ARTIFACTS:
						itPrefabName = ArtifactsDescriptions.S.GetItemPrefabByID(obj.id);
						break;
					case LootGroupVariant.SourceTypes.SHOPS:
						Item shItem = ShopsManager.S.GetAnyShopItem(obj.id);
						itPrefabName = ("Pickups/" + shItem.PrefabName);
						break;
					case LootGroupVariant.SourceTypes.TEMPLATES:
						ItemTemplate template = ItemTemplatesManager.S.GetItemTemplate(obj.id);
						Item titem = template.GenerateItem(GameClient.player);
						itPrefabName = (titem.PrefabName);
						break;
				}
				purePref = ResourcesLoader.LoadGameObject(itPrefabName);
				if (purePref == null)
				{
					Debug.LogError("Could not create item with ID " + obj.id + " from prefab " + itPrefabName);
					return null;
				}
				break;
			case ObjectType.MOBGROUP:
				Debug.LogError("trying to spawn a group of monsters. You should tranlate it to simple monsters");
				break;
			case ObjectType.SPAWNZONE:
				Debug.LogError("You are trying to spawn a spawnzone. It should be automaticaly translated to separate objects");
				break;
			case ObjectType.PREFABGROUP:
				Debug.LogError("trying to spawn a group of prefabs. You should tranlate it to simple prefabs");
				break;
		}
		// Group types reach here with purePref still null, so myObj becomes null.
		obj.myObj = purePref;
		return purePref;
	}

	/// <summary>
	/// Counts a record without checking limits, for records that already exist (registered or
	/// loaded); types other than items, artifacts, monsters and prefabs are not counted.
	/// </summary>
	private static void JustCountItem(StreamingObject strObj)
	{
		switch (strObj.type)
		{
			case ObjectType.ITEM:
			case ObjectType.ARTIFACT:
				if (ItemsCounts.ContainsKey(strObj.id))
				{
					ItemsCounts[strObj.id]++;
				}
				else
				{
					ItemsCounts.Add(strObj.id, 1);
				}
				break;
			case ObjectType.MONSTER:
				if (MonstersCounts.ContainsKey(strObj.id))
				{
					MonstersCounts[strObj.id]++;
				}
				else
				{
					MonstersCounts.Add(strObj.id, 1);
				}
				break;
			case ObjectType.PREFAB:
				if (PrefabsCounts.ContainsKey(strObj.prefab))
				{
					PrefabsCounts[strObj.prefab]++;
				}
				else
				{
					PrefabsCounts.Add(strObj.prefab, 1);
				}
				break;
		}
	}

	/// <summary>
	/// Accepts a new record and reserves a slot in its counter only when its ID or prefab has a
	/// limit on the current map: with limit 3 and count 2 it accepts and makes the count 3, and the
	/// next one is refused. IDs without a limit are accepted and not counted here.
	/// </summary>
	private bool CheckSpawnLimitations(StreamingObject strObj, MapDescription curMapDescription)
	{
		switch (strObj.type)
		{
			case ObjectType.ITEM:
			case ObjectType.ARTIFACT:
				{
					int limit;
					if (curMapDescription.ItemLimitations.TryGetValue(strObj.id, out limit))
					{
						int count;
                        if (ItemsCounts.TryGetValue(strObj.id, out count))
						{
							if (count < limit)
							{
								ItemsCounts[strObj.id]++;
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							ItemsCounts.Add(strObj.id, 1);
							return true;
						}
					}
					else
					{
						return true;
					}
				}
			case ObjectType.MONSTER:
				{
					int limit;
					if (curMapDescription.MonsterLimitations.TryGetValue(strObj.id, out limit))
					{
						int count;
                        if (MonstersCounts.TryGetValue(strObj.id, out count))
						{
							if (count < limit)
							{
								MonstersCounts[strObj.id]++;
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							MonstersCounts.Add(strObj.id, 1);
							return true;
						}
					}
					else
					{
						return true;
					}
				}
			case ObjectType.PREFAB:
				{
					int limit;
					if (curMapDescription.PrefabLimitations.TryGetValue(strObj.prefab, out limit))
					{
						int count;
                        if (PrefabsCounts.TryGetValue(strObj.prefab, out count))
						{
							if (count < limit)
							{
								PrefabsCounts[strObj.prefab]++;
								return true;
							}
							else
							{
								return false;
							}
						}
						else
						{
							PrefabsCounts.Add(strObj.prefab, 1);
							return true;
						}
					}
					else
					{
						return true;
					}
				}
			default:
				return true;
		}
	}

	/// <summary>
	/// Releases one counted slot without a floor, so each record must be released once. Every
	/// monster record removed through here also calls MasterSpawner.S.PassKillToWave, whatever the
	/// reason for its removal.
	/// </summary>
	private static void RemoveCountedItem(StreamingObject obj)
	{
		switch (obj.type)
		{
			case ObjectType.ITEM:
			case ObjectType.ARTIFACT:
				if (ItemsCounts.ContainsKey(obj.id))
				{
					ItemsCounts[obj.id]--;
				}
				break;
			case ObjectType.MONSTER:
				if (MonstersCounts.ContainsKey(obj.id))
				{
					MonstersCounts[obj.id]--;
				}
				MasterSpawner.S.PassKillToWave();
				break;
			case ObjectType.PREFAB:
				if (PrefabsCounts.ContainsKey(obj.prefab))
				{
					PrefabsCounts[obj.prefab]--;
				}
				break;
		}
	}

	/// <summary>
	/// Picks which spawner runs, copies this spawner's timing, level, visibility and quest settings
	/// onto a chosen child (overwriting the child's own values for good), then delegates to
	/// DoSpawnOnline.
	/// </summary>
	public int SpawnOnline(LayerMask LayersMask, float CollisionModifier, int zoneID, bool IsInitial, bool isStreaming, byte hour, int curDay, bool questSpawn, bool newConcept)
	{
		SpawnRandomizerServer target = this;

		if (AttachedSpawners != null && AttachedSpawners.Count > 0)
		{
			int targetId = -1;
			// Close and Far start from this spawner's own squared horizontal distance, so a child
			// wins only by beating it: with this spawner 10 away and children at 5 and 20, Close
			// picks 5 and Far picks 20. If no child beats it, targetId stays -1 and this spawner
			// runs.
			if (AttachementType == SpawnAttachementType.Close || AttachementType == SpawnAttachementType.Far)
			{
				Vector2 playerPos = new Vector2(FPSPlayer.Instance.CachedTransform.position.x, FPSPlayer.Instance.CachedTransform.position.z);
				float maxDist = Vector2.SqrMagnitude(playerPos - new Vector2(this.position.x, this.position.z));
				for (int i = 0; i < AttachedSpawners.Count; i++)
				{
					float curDist = Vector2.SqrMagnitude(playerPos - new Vector2(AttachedSpawners[i].position.x, AttachedSpawners[i].position.z));
					if ((AttachementType == SpawnAttachementType.Close && curDist < maxDist) ||
						(AttachementType == SpawnAttachementType.Far && curDist > maxDist))
					{
						maxDist = curDist;
						targetId = i;
					}
				}
			}
			else if (AttachementType == SpawnAttachementType.Rand)
			{
				targetId = UnityEngine.Random.Range(0, AttachedSpawners.Count);
			}
			if (targetId >= 0)
			{
				target = AttachedSpawners[targetId];
				target.TimeFrom = this.TimeFrom;
				target.TimeTo = this.TimeTo;
				target.DestroyOffTime = this.DestroyOffTime;
				target.MinLevel = this.MinLevel;
				target.MaxLevel = this.MaxLevel;
				target.SpawnType = this.SpawnType;
				target.MinDisappearDistance = this.MinDisappearDistance;
				target.CheckAngle = this.CheckAngle;
				target.MaxDotValue = this.MaxDotValue;
				target.RequiredQuestTaskID = this.RequiredQuestTaskID;
				target.RemovalQuestID = this.RemovalQuestID;
				target.IsAroundPlayer = this.IsAroundPlayer;
			}
		}

		int ret = target.DoSpawnOnline(LayersMask, CollisionModifier, zoneID, IsInitial, isStreaming, hour, curDay, questSpawn, newConcept);
		// Mirrors the child's flag so callers can read the result on this spawner.
		SomethingSpawned = target.SomethingSpawned;
		return ret;
	}

	/// <summary>
	/// Applies quest and time gates, then turns each generated entry into a StreamingObject record
	/// and places it through the streaming chunks or directly. Returns the number of generated
	/// entries, which includes entries refused by limits or left without a valid position, or 0
	/// when a gate stops it.
	/// </summary>
	private int DoSpawnOnline(LayerMask LayersMask, float CollisionModifier, int zoneID, bool IsInitial, bool isStreaming, byte hour, int curDay, bool questSpawn, bool newConcept)
	{
		if (RequiredQuestTaskID >= 0)
		{
			// Periodic spawners clear the requirement for good once the quest is taken. Other
			// types spawn only on quest-triggered calls; those count as initial and, because the
			// requirement stays set, skip the day and hour window below.
			if (SpawnType == SpawnZoneType.Periodic)
			{
				if (GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestTaskID))
				{
					RequiredQuestTaskID = -1;
				}
				else
				{
					return 0;
				}
			}
			else
			{
				if (questSpawn && GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestTaskID))
				{
					IsInitial = true;
				}
				else
				{
					return 0;
				}
			}
		}

		// A spawner whose removal quest is done reports that something spawned without spawning
		// anything, so callers treat it as handled.
		if (RemovalQuestID >= 0)
		{
			if (GameClient.player.PlayerData.IsQuestTakenOrCompleted(RemovalQuestID))
			{
				SomethingSpawned = true;
				return 0;
			}
		}

		isStreaming = isStreaming && GridStreaming.S != null;

		if (RequiredQuestTaskID < 0)
		{
			// Initial calls spawn only inside the day range and hour window. Later calls spawn
			// only at the exact hour TimeFrom, and then only for a Daily spawner on day MinLevel
			// or a Periodic one between MinLevel and MaxLevel; e.g. Daily, MinLevel 3, TimeFrom 6
			// spawns at day 3 hour 6 but not at day 4.
			bool skip = false;
			if (!IsInitial ||
				(MinLevel >= 0 && curDay < MinLevel ||
				MaxLevel >= 0 && curDay > MaxLevel ||
				TimeFrom <= TimeTo && (hour < TimeFrom || hour >= TimeTo) ||
				TimeFrom > TimeTo && hour < TimeFrom && hour >= TimeTo))
			{
				skip = IsInitial ||
					TimeFrom != hour ||
					(SpawnType != SpawnZoneType.Daily || MinLevel != curDay) && (SpawnType != SpawnZoneType.Periodic || MinLevel > curDay || MaxLevel < curDay);
			}

			if (skip)
			{
				return 0;
			}
		}


		// For a static zone with a drawn seed, the global seed is swapped to StaticSeed for the
		// whole loop, so generation and position picks repeat each time; the caller's seed is
		// restored at the end.
		bool setSeed = false;
		int curSeed = 0;
		if (SpawnZonesDescriptions.S.Descriptions.ContainsKey(SelectedZone) && SpawnZonesDescriptions.S.Descriptions[SelectedZone].IsStatic && this.IsSetStatic)
		{
			setSeed = true;
			curSeed = UnityEngine.Random.seed;
			UnityEngine.Random.seed = this.StaticSeed;
		}


		List<SpawnZonePosition> generated = SpawnZonesDescriptions.S.GenerateAsList(SelectedZone, zoneID);
		if (generated == null)
		{
			Debug.LogError("Unknown spawn zone id used: " + SelectedZone + " Name:" + this.name);
			return 0;
		}
		int toSpawn = (generated != null) ? generated.Count : 0;

		Transform pTr = FPSPlayer.Instance.CachedTransform;
		for (int i = 0; i < toSpawn; i++)
		{
			this.SomethingSpawned = true;
			SpawnZonePosition curObject = generated[i];
			StreamingObject strObj = new StreamingObject();
			strObj.type = curObject.type;
			strObj.sourceType = curObject.sourceType;
			strObj.Name = this.name;
			strObj.Center = this.position;
			// Around-player spawners treat their own position as an offset from the player.
			if (IsAroundPlayer)
			{
				strObj.Center +=  FPSPlayer.Instance.CachedTransform.position;
			}
			strObj.WHD = new Vector3(Width, Height, Depth);
			strObj.MaxHeight = MaxHeight;
			if(MaxHeightIsOffset)
			{
				strObj.MaxHeight += this.position.y;
			}
			strObj.HeightMargin = HeightMargin;
			strObj.LayersMask = LayersMask;
			strObj.CollisionModifier = CollisionModifier;
			strObj.id = curObject.id;
			strObj.prefab = curObject.prefab;
			strObj.IgnoreGrid = curObject.IgnoreGrid;

			strObj.ZoneID = zoneID;
			strObj.ShouldDestroy = DestroyOffTime;
			strObj.TimeToDestroy = TimeTo;
			strObj.DayToDestroy = GameClient.player.PlayerData.Day;
			// For later spawns the destruction day moves one ahead when the window runs across the
			// day start: with StartTime 6 and a window from 20 to 8, the object spawned at 20 is
			// removed at 8 the next day.
			if (!IsInitial)
			{
				if (TimeFrom < DayController.S.StartTime &&
					(TimeTo >= DayController.S.StartTime || TimeTo < TimeFrom) ||
					TimeFrom > DayController.S.StartTime &&
					TimeTo < TimeFrom &&
					TimeTo >= DayController.S.StartTime)
				{
					strObj.DayToDestroy++;
				}
			}
			strObj.CheckAngle = this.CheckAngle;
			strObj.MaxDotValue = this.MaxDotValue;
			strObj.MinDisappearSqrDist = this.MinDisappearDistance * MinDisappearDistance;
			strObj.RemovalQuestID = this.RemovalQuestID;
			strObj.NoSave = NoSave;
			strObj.RotateYAxis = RotateYAxis;
			strObj.JustSpawnItThere = JustSpawnItThere;
			strObj.ForbidSpawnInHouses = ForbidSpawnInHouses;
			strObj.SpawnerID = ID;
			strObj.StartAgression = StartAgression;
			strObj.SoungAgressionData = SoungAgressionData;
            // Delays apply only when their maximum is above zero; a set AppearTime is also added
            // onto the removal time.
            if (AppearDelayMaxMinutes > 0)
            {
                strObj.AppearTime = Time.time + UnityEngine.Random.Range(DayController.GHoursToRSeconds(AppearDelayMinMinutes / 60f), DayController.GHoursToRSeconds(AppearDelayMaxMinutes / 60f));
            }

            if (RemovalDelayMaxMinutes > 0)
            {
                strObj.RemovalTime = Time.time + UnityEngine.Random.Range(DayController.GHoursToRSeconds(RemovalDelayMinMinutes / 60f), DayController.GHoursToRSeconds(RemovalDelayMaxMinutes / 60f));
                if (strObj.AppearTime > 0)
                {
                    strObj.RemovalTime += strObj.AppearTime;
                }
            }

			// Limits are checked and a slot reserved before any placement is tried.
			bool cancel = !CheckSpawnLimitations(strObj, MasterSpawner.CurrentMapDescrition);
			if (cancel)
			{
				continue;
			}


			int sprite = -1;
			if (strObj.type == ObjectType.PREFAB)
			{
				// For prefabs the ShadowCaster size is passed to GeneratePositions; other types
				// pass -1.
				ShadowCaster caster = ResourcesLoader.LoadComponent<ShadowCaster>(strObj.prefab);
				if(caster != null)
					sprite = caster.ShadowSize;
			}

			strObj.GeneratePositions(SpawnIterationsCount, sprite, isStreaming);
			// Forced spawns skip the reposition check, the chunk match and the SpawnLimit budget.
			bool forceSpawn = this.JustSpawnItThere || strObj.IgnoreGrid || !this.ConsiderCollision;
			if (isStreaming)
			{
				// Streaming path: each generated position is tried against the loaded chunk that
				// contains its grid cell, stopping at the first success.
				if ((!newConcept || !SpawnOffChunks))
				{
					bool created = false;
					for (int j = 0; j < strObj.Positions.Count && !created && (SpawnLimit > 0 || forceSpawn); j++)
					{
						int curX = strObj.Xs[j];
						int curZ = strObj.Zs[j];

						// When forced and no chunk is loaded, k 0 still runs once with curChunk
						// null; the IsAroundPlayer or forceSpawn test short-circuits before
						// curChunk is read.
						for (int k = 0; (k < ActiveChunks.size && SpawnLimit > 0 || forceSpawn && k == 0) && !created; k++)
						{
							TwoInts curChunk = null;
							if (k < ActiveChunks.size)
							{
								curChunk = ActiveChunks[k];
							}
							if (IsAroundPlayer || forceSpawn || curX == curChunk.x && curZ == curChunk.z)
							{
								GameObject spawned = TryInstantiateStreamingOjbect(strObj, strObj.Positions[j], strObj.Rotations[j], !forceSpawn);
								if (spawned != null)
								{
									if (!IsInitial && !forceSpawn)
									{
										SpawnLimit--;
									}
									spawned.transform.parent = G.S.GetObjectParent(spawned);
                                    Vector3 realPos = spawned.transform.position;
									// Unlike the direct path below, this visibility deferral also
									// applies to initial spawns. The chunk cell is stored in Xs[0]
									// and Zs[0] so UnloadChunk can commit the deferred record.
									if (!strObj.IgnoreGrid && !JustSpawnItThere && CheckIfVisibleByPlayer(realPos, pTr, strObj.MinDisappearSqrDist, strObj.CheckAngle, strObj.MaxDotValue))
									{
										StreamingDelayedObject delObj = new StreamingDelayedObject();
										strObj.myObj.SetActive(false);
										delObj.position = realPos;
										delObj.obj = strObj;
										delObj.ToDestroy = false;
										strObj.Xs[0] = curX;
										strObj.Zs[0] = curZ;
										DelayedActions.Add(delObj);
                                        LockedTransforms.Add(spawned.transform);
									}
									else
									{
										if (strObj.IgnoreGrid)
										{
                                            LockedTransforms.Add(strObj.myObj.transform);
										}
                                        if (Time.time >= strObj.AppearTime)
                                        {
                                            spawned.SetActive(true);
                                            strObj.AppearTime = -1;
                                        }
                                        else
                                        {
                                            spawned.SetActive(false);
                                            LockedTransforms.Add(spawned.transform);
                                        }


										strObj.IsSpawned = true;
										if (!NoSave)
										{
											SpawnedObjects.Add(strObj);
										}
									}
									created = true;
								}
							}
						}
					}
					// Entries with no successful position wait in ObjectsToStream for SpawnAt;
					// continue skips the direct path.
					if (!created)
					{
						ObjectsToStream.Add(strObj);
					}

					continue;
				}
			}

			// Direct path: positions are tried in order. A rejected position nulls myObj, so
			// TryInstantiateStreamingOjbect reloads the template before the next attempt.
			CreateObjectOnline(strObj);
			GameObject clone = null;
			for (int j = 0; clone == null && j < strObj.Positions.Count; j++)
			{
				clone = TryInstantiateStreamingOjbect(strObj, strObj.Positions[j], strObj.Rotations[j], !forceSpawn);
			}

			if (clone != null)
			{
				Vector3 realPos = strObj.myObj.transform.position;
				// Initial spawns appear even in the player's view; later ones are deferred while
				// visible.
				if (IsInitial == false && CheckIfVisibleByPlayer(realPos, pTr, strObj.MinDisappearSqrDist, strObj.CheckAngle, strObj.MaxDotValue))
				{
					StreamingDelayedObject delObj = new StreamingDelayedObject();
					strObj.myObj.SetActive(false);
					delObj.position = realPos;
					delObj.obj = strObj;
					delObj.ToDestroy = false;
					DelayedActions.Add(delObj);
                    LockedTransforms.Add(strObj.myObj.transform);
				}
				else
				{
					strObj.IsSpawned = true;
					if (!NoSave)
					{
						SpawnedObjects.Add(strObj);
					}
                    if (Time.time >= strObj.AppearTime)
                    {
                        strObj.AppearTime = -1;
                        if (strObj.IgnoreGrid)
                        {
                            LockedTransforms.Add(strObj.myObj.transform);
                        }
                        strObj.myObj.SetActive(true);
                    }
                    else
                    {
                        LockedTransforms.Add(strObj.myObj.transform);
                        strObj.myObj.SetActive(false);
                    }
				}
			}
		}
		if (setSeed)
		{
			UnityEngine.Random.seed = curSeed;
		}
		return toSpawn;
	}

	/// <summary>
	/// Looks for the first taken primary quest tied to the loaded location; only a FIND_ITEM quest
	/// with indication allowed replaces MarkeredItems, otherwise the list is left as it was.
	/// </summary>
	public static void SetUpMarkers()
	{
		QuestTaskData qTask = null;
		foreach (var curTask in GameClient.player.tasksManager.QuestTasks)
		{
			if (curTask.IsTaken && curTask.IsPrimaryQuest && curTask.TakenLocationID == GameClient.player.LoadedLocationID)
			{
				qTask = curTask;
				break;
			}
		}
		if(qTask != null && qTask.Type == TaskTypes.FIND_ITEM && !qTask.IsIndicationForbidden)
		{
			MarkeredItems = PickupObject.GetAllObjectsByID(qTask.TargetID);
		}
	}

	/// <summary>
	/// Hides an existing record's object and moves the record from SpawnedObjects to
	/// DelayedActions, so ProcessDelayedActions shows it again once the player no longer sees its
	/// current position.
	/// </summary>
	public static void DelayItemSpawn(StreamingObject sobj)
	{
		StreamingDelayedObject sdo = new StreamingDelayedObject();
		sobj.myObj.SetActive(false);
		LockedTransforms.Add(sobj.myObj.transform);
		sdo.position = sobj.myObj.transform.position;
		sdo.obj = sobj;
		sdo.ToDestroy = false;
		if (SpawnedObjects.Contains(sobj))
		{
			SpawnedObjects.Remove(sobj);
		}
		DelayedActions.Add(sdo);
	}

	/// <summary>
	/// Returns true, meaning act later, when the horizontal distance is under the minimum, when it
	/// is 100 units or more (squared 10000), or when angle checking is on and the dot product with
	/// the player's forward reaches maxDot.
	/// </summary>
	private static bool CheckIfVisibleByPlayer(Vector3 position, Transform player, float minSqrDist, bool bCheckAngle, float maxDot)
	{
		Vector3 delta = position - player.position;
		delta.y = 0f;
		float sqrMag = delta.sqrMagnitude;
		return sqrMag < minSqrDist || sqrMag >= 10000f || bCheckAngle && Vector3.Dot(delta.normalized, player.forward) >= maxDot;
	}

	/// <summary>
	/// Moves appear and removal timers of spawned records earlier by the skipped game hours
	/// converted to real seconds, then shows or destroys records whose time has come. Delayed and
	/// queued records are not touched.
	/// </summary>
	public static void SkipHours(float hours)
	{
		float seconds = DayController.GHoursToRSeconds(hours);
		for (int i = 0; i < SpawnedObjects.Count; i++)
		{
			StreamingObject obj = SpawnedObjects[i];
			if (obj.AppearTime > 0)
			{
				obj.AppearTime -= seconds;
				if (Time.time >= obj.AppearTime)
				{
					obj.AppearTime = -1;
					// IgnoreGrid objects stay locked and hidden here.
					if (obj.myObj != null && !obj.IgnoreGrid)
					{
						LockedTransforms.Remove(obj.myObj.transform);
						obj.myObj.SetActive(true);
					}
				}
			}
			if (obj.RemovalTime > 0)
			{
				obj.RemovalTime -= seconds;
				if (Time.time >= obj.RemovalTime)
				{
					if (obj.myObj != null)
					{
						LockedTransforms.Remove(obj.myObj.transform);
						Destroy(obj.myObj);
					}
					RemoveCountedItem(obj);
					SpawnedObjects.RemoveAt(i);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Runs either a quest pass (isQuest) over records with a removal quest or a time pass over
	/// those without one, across spawned, delayed and queued records. Records removed by quest, by
	/// their removal timer or after their destruction day and hour are uncounted; objects still in
	/// view wait until ProcessDelayedActions sees the player look away.
	/// </summary>
	public static void RemoveStuff(int day, int time, bool isQuest = false)
	{
		Transform player = FPSPlayer.Instance.CachedTransform;
		int startTime = DayController.S.StartTime;
		for (int i = 0; i < SpawnedObjects.size; i++)
		{
			StreamingObject obj = SpawnedObjects[i];
			if ((isQuest && obj.RemovalQuestID < 0) || (!isQuest && obj.RemovalQuestID >= 0))
			{
				continue;
			}
			bool removeFromQuest = false;
			if (isQuest)
			{
				removeFromQuest = GameClient.player.PlayerData.IsQuestTakenOrCompleted(obj.RemovalQuestID);
			}
			bool timeRemove = obj.RemovalTime >= 0 && Time.time >= obj.RemovalTime;
            if (timeRemove)
            {
                if (obj.myObj != null)
                {
                    LockedTransforms.Remove(obj.myObj.transform);
                    Destroy(obj.myObj);
                }
                RemoveCountedItem(obj);
                SpawnedObjects.RemoveAt(i);
                i--;
            }
			else if (obj.myObj == null || (isQuest && removeFromQuest) || (!isQuest && obj.ShouldDestroy
				&& (obj.DayToDestroy < day ||obj.DayToDestroy == day && (obj.TimeToDestroy <= time)
					&& (obj.TimeToDestroy >= startTime || time <= startTime))))
			{
				RemoveCountedItem(obj);
				SpawnedObjects.RemoveAt(i);
				i--;
				// Objects that are missing, inactive, JustSpawnItThere, quest-removed or out of
				// view are destroyed at once; the rest become ToDestroy delayed records and are
				// destroyed once unseen.
				if (obj.myObj == null || obj.JustSpawnItThere || isQuest || !obj.myObj.activeSelf 
					|| !CheckIfVisibleByPlayer(obj.myObj.transform.position, player, obj.MinDisappearSqrDist, obj.CheckAngle, obj.MaxDotValue))
				{
					if (obj.myObj != null)
					{
						Destroy(obj.myObj);
					}
				}
				else
				{
					StreamingDelayedObject delayed = new StreamingDelayedObject();
					delayed.obj = obj;
					delayed.position = obj.myObj.transform.position;
					delayed.ToDestroy = true;
					DelayedActions.Add(delayed);

					LockedTransforms.Add(obj.myObj.transform);
				}
			}
		}
		// Delayed records: pending appearances whose quest or destruction time has come are
		// destroyed, as are any records past their removal timer.
		for (int i = 0; i < DelayedActions.size; i++)
		{
			StreamingDelayedObject delayedObj = DelayedActions[i];
			if ((isQuest && delayedObj.obj.RemovalQuestID < 0) || (!isQuest && delayedObj.obj.RemovalQuestID >= 0))
			{
				continue;
			}
			bool removeFromQuest = false;
			if (isQuest)
			{
				removeFromQuest = GameClient.player.PlayerData.IsQuestTakenOrCompleted(delayedObj.obj.RemovalQuestID);
			}
			bool timeRemove = delayedObj.obj.RemovalTime > 0 && Time.time >= delayedObj.obj.RemovalTime;
			if (timeRemove || !delayedObj.ToDestroy && 
				(
				isQuest && removeFromQuest ||
				!isQuest && delayedObj.obj.ShouldDestroy && 
				(delayedObj.obj.DayToDestroy < day || delayedObj.obj.DayToDestroy == day && (delayedObj.obj.TimeToDestroy <= time))))
			{
				if (delayedObj.obj.myObj != null)
				{
					LockedTransforms.Remove(delayedObj.obj.myObj.transform);
					Destroy(delayedObj.obj.myObj);
				}
				RemoveCountedItem(delayedObj.obj);
				DelayedActions.RemoveAt(i);
				i--;
			}
		}

		// Queued records are removed by the same rules, without the StartTime hour adjustment.
		for (int i = 0; i < ObjectsToStream.size; i++)
		{
			StreamingObject obj = ObjectsToStream[i];
			if ((isQuest && obj.RemovalQuestID < 0) || (!isQuest && obj.RemovalQuestID >= 0))
			{
				continue;
			}
			bool removeFromQuest = false;
			if (isQuest)
			{
				removeFromQuest = GameClient.player.PlayerData.IsQuestTakenOrCompleted(obj.RemovalQuestID);
			}
			bool timeRemove = obj.RemovalTime > 0 && Time.time >= obj.RemovalTime;
			if (timeRemove || (isQuest && removeFromQuest || (!isQuest && obj.ShouldDestroy &&
				(obj.DayToDestroy < day || obj.DayToDestroy == day && (obj.TimeToDestroy <= time)))))
			{
				if (obj.myObj != null)
				{
					Destroy(obj.myObj);
					LockedTransforms.Remove(obj.myObj.transform);
				}

				RemoveCountedItem(obj);
				ObjectsToStream.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Advances timers and deferred work. Spawned records drop when their object is gone, are
	/// destroyed when their removal time passes, and are unlocked when their appear time passes;
	/// delayed records are destroyed by timer, finish destruction or appear once the player no
	/// longer sees their stored position, and move to SpawnedObjects when they appear.
	/// </summary>
	public static void ProcessDelayedActions()
	{
		for (int i = 0; i < SpawnedObjects.Count; i++)
		{
			StreamingObject obj = SpawnedObjects[i];
			if (obj.myObj == null)
			{
				RemoveCountedItem(obj);
				SpawnedObjects.RemoveAt(i);
				i--;
			}
			else if (obj.RemovalTime >= 0 && Time.time >= obj.RemovalTime)
            {
                obj.RemovalTime = -1;
                RemoveCountedItem(obj);
				SpawnedObjects.RemoveAt(i);
				LockedTransforms.Remove(obj.myObj.transform);
				Destroy(obj.myObj);
                i--;
            }
            else if (obj.AppearTime >= 0 && Time.time >= obj.AppearTime)
            {
                obj.AppearTime = -1;
                if (!obj.IgnoreGrid)
                {
                    LockedTransforms.Remove(obj.myObj.transform);
                }
            }
		}

		Transform player = FPSPlayer.Instance.CachedTransform;

		for (int i = 0; i < DelayedActions.size; i++)
		{
			StreamingDelayedObject obj = DelayedActions[i];
			bool timeRemove = obj.obj.RemovalTime > 0 && Time.time >= obj.obj.RemovalTime;
			if (timeRemove)
			{
				if (obj.obj.myObj != null)
				{
					LockedTransforms.Remove(obj.obj.myObj.transform);
					Destroy(obj.obj.myObj);
				}
				else
				{
					// When the object is already gone, null entries are purged from
					// LockedTransforms instead.
					while (LockedTransforms.Contains(null))
					{
						LockedTransforms.Remove(null);
					}
				}
				DelayedActions.RemoveAt(i);
				i--;
			}
			else if(obj.ToDestroy)
			{
				if (obj.obj.myObj == null || !obj.obj.myObj.activeSelf || 
					!CheckIfVisibleByPlayer(obj.position, player, obj.obj.MinDisappearSqrDist, obj.obj.CheckAngle, obj.obj.MaxDotValue))
				{
					if (obj.obj.myObj != null)
					{
						LockedTransforms.Remove(obj.obj.myObj.transform);
						Destroy(obj.obj.myObj);
					}
					DelayedActions.RemoveAt(i);
					i--;
				}
				
			}
			else if (obj.obj.myObj == null)
			{
				while (LockedTransforms.Contains(null))
				{
					LockedTransforms.Remove(null);
				}
				DelayedActions.RemoveAt(i);
				i--;
			}
			else if (!CheckIfVisibleByPlayer(obj.position, player, obj.obj.MinDisappearSqrDist, obj.obj.CheckAngle, obj.obj.MaxDotValue))
			{
                if (Time.time >= obj.obj.AppearTime)
                {
                    obj.obj.AppearTime = -1;
                    obj.obj.myObj.SetActive(true);
                    LockedTransforms.Remove(obj.obj.myObj.transform);
                }
                obj.obj.IsSpawned = true;
				if (!obj.obj.NoSave)
				{
					SpawnedObjects.Add(obj.obj);
				}
				DelayedActions.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Places a record at one candidate position and returns the placed object, or null with myObj
	/// cleared when the spot is rejected. Anomalies are fitted into the zone box, FlyingSaucer
	/// prefabs are placed without checks and locked, and everything else goes through
	/// RepositionIteration unless checkPosition is false or JustSpawnItThere is set.
	/// </summary>
	public static GameObject TryInstantiateStreamingOjbect(StreamingObject obj, Vector3 pos, Vector3 rot, bool checkPosition = true)
	{
		if (obj.myObj == null)
		{
			CreateObjectOnline(obj);
		}
		if (obj.myObj != null)
		{
            if (obj.type == ObjectType.ANOMALY)
            {
                RandomAnomalyGenerator radGen = obj.myObj.GetComponent<RandomAnomalyGenerator>();
                CripplingAnomaly crAn = obj.myObj.GetComponent<CripplingAnomaly>();
                if (radGen == null)
                {
                    // Without a generator the anomaly must carry a CripplingAnomaly that is a
                    // MovingAnomaly; its bounds are Center plus or minus half of WHD, so WHD
                    // (10,2,10) gives 5, 1 and 5 to each side.
                    MovingAnomaly anomaly = (MovingAnomaly)crAn;
                    anomaly.Center = obj.Center;
                    Vector3 HWD = obj.WHD / 2f;
                    anomaly.LowBounds = anomaly.Center - HWD;
                    anomaly.HighBounds = anomaly.Center + HWD;
                    anomaly.ReCenter();
                    anomaly.RandomizePosition();
                    obj.myObj.SetActive(true);
                }
                else
                {
                    radGen.Center = obj.Center;
                    radGen.HWD = obj.WHD / 2f;
                    radGen.CachedTransform.position = obj.Center;
                    radGen.ReCenter();
                    obj.myObj.SetActive(true);
                }
            }
			else if (obj.type == ObjectType.PREFAB && obj.myObj.GetComponent<FlyingSaucer>() != null)
			{
				Quaternion rt = Quaternion.Euler(rot);
				if (obj.myObj != null)
				{
					rt = rt * obj.myObj.transform.rotation;
				}
				CompleteSpawn(obj, pos, rt);
				obj.myObj.SetActive(true);
				LockedTransforms.Add(obj.myObj.transform);
			}
			else
			{
				bool shouldBeSpawned;
				if (checkPosition && !obj.JustSpawnItThere)
				{
					shouldBeSpawned = RepositionIteration(ref pos, obj);
				}
				else
				{
					shouldBeSpawned = true;
				}
				if (shouldBeSpawned)
				{
					// The generated rotation is applied on top of the template's own rotation, so
					// a template tilted in its prefab keeps that tilt.
					Quaternion rt = Quaternion.Euler(rot);
					if (obj.myObj != null)
					{
						rt = rt * obj.myObj.transform.rotation;
					}

					CompleteSpawn(obj, pos, rt);
					// RespawnableObject instances take their defaults and are activated only if
					// not disposed.
					RespawnableObject respO = obj.myObj.GetComponent<RespawnableObject>();
					if (respO != null)
					{
						respO.OverrideDefaults();
						if (!respO.IsDisposed)
						{
							respO.CachedGameObject.SetActive(true);
						}
					}
					else
					{
						obj.myObj.SetActive(true);
					}
				}
				else
				{
					obj.myObj = null;
				}
			}
		}
		return obj.myObj;
	}

	/// <summary>
	/// Marks a cell as loaded; the same cell may be added more than once, and UnloadChunk removes
	/// every copy.
	/// </summary>
	public static void LoadChunk(int x, int z)
	{
		ActiveChunks.Add(new TwoInts(x, z));
	}

	/// <summary>
	/// Commits every delayed record whose first cell is this one to SpawnedObjects, unlocking it if
	/// its appear time has passed, then forgets the cell.
	/// </summary>
	public static void UnloadChunk(int x, int z)
	{
		for (int i = 0; i < DelayedActions.size; i++)
		{
			StreamingDelayedObject delayed = DelayedActions[i];
			if (delayed.obj.Xs[0] == x && delayed.obj.Zs[0] == z)
			{
                if (Time.time >= delayed.obj.AppearTime)
                {
                    delayed.obj.AppearTime = -1;
                    LockedTransforms.Remove(delayed.obj.myObj.transform);
                }
                delayed.obj.IsSpawned = true;
				if (!delayed.obj.NoSave)
				{
					SpawnedObjects.Add(delayed.obj);
				}
				DelayedActions.RemoveAt(i);
				i--;
			}
		}
		for (int i = 0; i < ActiveChunks.size; i++)
		{
			TwoInts chunk = ActiveChunks[i];
			if (chunk.x == x && chunk.z == z)
			{
				ActiveChunks.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Drops records whose object is gone, whose removal time has passed (unlocked but not
	/// destroyed here) or whose CharacterDamage hit points are 0 or less, so SaveScene does not
	/// write them.
	/// </summary>
	private static void ClearSpawnedObjects()
	{
		for (int i = 0; i < SpawnedObjects.size; i++)
		{
			StreamingObject obj = SpawnedObjects[i];
			if (obj.myObj == null)
			{
				SpawnedObjects.RemoveAt(i);
				i--;
			}
            else if (obj.RemovalTime > 0 && Time.time >= obj.RemovalTime)
            {
                SpawnedObjects.RemoveAt(i);
                LockedTransforms.Remove(obj.myObj.transform); 
                i--;
            }
			else
			{
				CharacterDamage dmg = SpawnedObjects[i].myObj.GetComponent<CharacterDamage>();
				if (dmg != null && dmg.hitPoints <= 0f)
				{
					SpawnedObjects.RemoveAt(i);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Commits every delayed record with a live object to SpawnedObjects and empties the list, so a
	/// save captures them; records whose object is gone are discarded.
	/// </summary>
	private static void FlushDelayedActions()
	{
		for (int i = 0; i < DelayedActions.size; i++)
		{
			StreamingDelayedObject obj = DelayedActions[i];
			if (obj.obj != null && obj.obj.myObj != null)
			{
                if (Time.time >= obj.obj.AppearTime)
                {
                    obj.obj.AppearTime = -1;
                    LockedTransforms.Remove(obj.obj.myObj.transform);
                }
				obj.obj.IsSpawned = true;
				if (!obj.obj.NoSave)
				{
					SpawnedObjects.Add(obj.obj);
				}
			}
		}
		DelayedActions.Clear();
	}

	/// <summary>
	/// Spawns at most one queued record with a position in cell (x, z) while SpawnLimit lasts, and
	/// returns whether one was placed. Rejected positions are removed from all four parallel lists,
	/// and a record left with no positions is dropped and uncounted.
	/// </summary>
	public static bool SpawnAt(int x, int z)
	{
		for (int t = 0; t < ObjectsToStream.size && SpawnLimit > 0; t++)
		{
			StreamingObject obj = ObjectsToStream[t];
			for (int p = 0; p < obj.Positions.Count && SpawnLimit > 0; p++)
			{
				if (x == obj.Xs[p] && z == obj.Zs[p])
				{
					GameObject spawned = TryInstantiateStreamingOjbect(obj, obj.Positions[p], obj.Rotations[p]);
					if (spawned != null)
					{
						SpawnLimit--;
						obj.Positions.Clear();
                        if (Time.time >= obj.AppearTime)
                        {
                            obj.AppearTime = -1;
                            spawned.SetActive(true);
                        }
                        else
                        {
                            spawned.SetActive(false);
                            LockedTransforms.Add(spawned.transform);
                        }
                        obj.IsSpawned = true;
						ObjectsToStream.RemoveAt(t);
						if (!obj.NoSave)
						{
							SpawnedObjects.Add(obj);
						}
						t--;

						return true;
					}
					else
					{
						obj.Positions.RemoveAt(p);
						obj.Rotations.RemoveAt(p);
						obj.Xs.RemoveAt(p);
						obj.Zs.RemoveAt(p);
						p--;
					}
				}
			}
			if (obj.Positions.Count == 0)
			{
				RemoveCountedItem(obj);
				ObjectsToStream.RemoveAt(t);
				t--;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes queued and spawned records that came from a spawner whose ID is not in spawnerIDs;
	/// registered objects with SpawnerID -1 are kept, and delayed records are not checked.
	/// </summary>
	public static void RecheckObjects(List<int> spawnerIDs)
	{
		if (ObjectsToStream != null)
		{
			for (int i = 0; i < ObjectsToStream.Count; i++)
			{
				StreamingObject obj = ObjectsToStream[i];
				if (obj.SpawnerID >= 0 && !spawnerIDs.Contains(obj.SpawnerID))
				{
					if (obj.myObj != null)
					{
						Destroy(obj.myObj);
					}
					RemoveCountedItem(obj);
					ObjectsToStream.RemoveAt(i);
					i--;
				}
			}
		}
		for (int i = 0; i < SpawnedObjects.Count; i++)
		{
			StreamingObject obj = SpawnedObjects[i];
			if (obj.SpawnerID >= 0 && !spawnerIDs.Contains(obj.SpawnerID))
			{
				if (obj.myObj != null)
				{
					Destroy(obj.myObj);
				}
				RemoveCountedItem(obj);
				SpawnedObjects.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Like ClearAll, but each record in the spawned, delayed and queued lists destroys itself
	/// first.
	/// </summary>
	public static void CompleteSpawnDestruction()
	{
		MarkeredItems.Clear();
		LockedTransforms.Clear();
		ActiveChunks.Clear();
		MonstersCounts.Clear();
		ItemsCounts.Clear();
		PrefabsCounts.Clear();
		for (int i = 0; i < SpawnedObjects.size; i++)
		{
			SpawnedObjects[i].DestroySelf();
		}
		SpawnedObjects.Clear();
		for (int i = 0; i < DelayedActions.size; i++)
		{
			StreamingDelayedObject sdo = DelayedActions[i];
			if (sdo.obj != null)
			{
				sdo.obj.DestroySelf();
			}
		}
		DelayedActions.Clear();
		for (int i = 0; i < ObjectsToStream.size; i++)
		{
			ObjectsToStream[i].DestroySelf();
		}
		ObjectsToStream.Clear();
	}
}
