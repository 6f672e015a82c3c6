/*
 * Defines randomized world spawns and their saved state. SpawnRandomizer is a scene component
 * whose settings InitSpawner copies into a SpawnRandomizerServer, converting attached spawners
 * recursively. On Awake a prefabbed spawner spawns at once through MasterSpawner, and any other
 * spawner destroys its GameObject. StreamingObject is one spawn entry with its candidate
 * positions, rotations and optional grid cells, saved in a versioned binary layout. An entry that
 * is not yet spawned keeps only its box and count, and gets fresh random positions each time it is
 * loaded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class SpawnObjectData
{
	public GameObject AmbigousObject;

	public int Amount;

	public bool RandomizeXAngle;

	public bool RandomizeYAngle = true;

	public bool RandomizeZAngle;

	public int SpawnProbability = 100;
}

public class SpawnRandomizer : BaseSpawnZone
{
	public int ID = -1;

	public int SelectedZone = -1;

	public int RequiredQuestTaskID = -1;

	public int RemovalQuestID = -1;
	
	public int MinLevel = 1;

	public int MaxLevel = 1000;

	// Таймспан для каждой зоны (если пусто, то не проверять)

	public int TimeFrom;

	public int TimeTo = 24;

	public float AppearDelayMinMinutes = -1;

	public float AppearDelayMaxMinutes = -1;
	
	public float RemovalDelayMinMinutes = -1;

	public float RemovalDelayMaxMinutes = -1;
	
	public SpawnZoneType SpawnType;

	public bool DestroyOffTime;

    public bool CheckAngle = true;

    public float MaxDotValue = 0.7f;

    public float MinDisappearDistance = 20f; // На сколько надо удалиться, чтоб появился новый экземпляр???

	public bool RotateYAxis = true;

    public bool AllowSceneObjectsAnglesRandomization = true;

    public bool AllowPrefabsAnglesRandomization = true;

	// Спавнер, его которому буду присоединяться
	public bool IsPrefabbedSpawner;

	public bool IsAttached;

	public bool IsInWave;

	public SpawnAttachementType AttachementType;

	// Остальные спавнеры, которые могут быть присоединены к данному спавнеру
	// (могут спавниться отдельно!!)

	public List<SpawnRandomizer> AttachedSpawners = new List<SpawnRandomizer>();

	// Сделано для того, чтобы экземпляры респауна не сохранялись и создавались при загрузке каждый раз,
	// а после выхода из игры и захода обратно не появлялось ещё раз такое же количество

	public bool NoSave;

	// Снять все предыдущие экземпляры

	public bool SpawnOffChunks;

	public bool IsAroundPlayer;

	public bool JustSpawnItThere;

    public bool ForbidSpawnInHouses;

	public float StartAgression;

	protected override BaseSpawnZoneServer NewSelf()
	{
		return new SpawnRandomizerServer();
	}

	/// <summary>
	/// Not copied: IsPrefabbedSpawner, IsAttached, IsInWave and the two angle-randomization flags.
	/// </summary>
	public override BaseSpawnZoneServer InitSpawner()
	{
		SpawnRandomizerServer newSelf = (SpawnRandomizerServer)base.InitSpawner();
		newSelf.SelectedZone = SelectedZone;
		newSelf.RequiredQuestTaskID = RequiredQuestTaskID;
		newSelf.RemovalQuestID = RemovalQuestID;
		newSelf.MinLevel = MinLevel;
		newSelf.MaxLevel = MaxLevel;
		newSelf.TimeFrom = TimeFrom;
		newSelf.TimeTo = TimeTo;
		newSelf.SpawnType = SpawnType;
		newSelf.DestroyOffTime = DestroyOffTime;
		newSelf.MinDisappearDistance = MinDisappearDistance;
        newSelf.CheckAngle = CheckAngle;
        newSelf.MaxDotValue = MaxDotValue;
		newSelf.AttachementType = AttachementType;
		newSelf.NoSave = NoSave;
		newSelf.RotateYAxis = RotateYAxis;
		newSelf.SpawnOffChunks = SpawnOffChunks;
		newSelf.IsAroundPlayer = IsAroundPlayer;
		newSelf.JustSpawnItThere = JustSpawnItThere;
        newSelf.ForbidSpawnInHouses = ForbidSpawnInHouses;
		newSelf.StartAgression = StartAgression;
		newSelf.AppearDelayMinMinutes = AppearDelayMinMinutes;
		newSelf.AppearDelayMaxMinutes = AppearDelayMaxMinutes;
		newSelf.RemovalDelayMinMinutes = RemovalDelayMinMinutes;
		newSelf.RemovalDelayMaxMinutes = RemovalDelayMaxMinutes;

		newSelf.ID = ID;

		// Rebuilt from scratch so the server list holds exactly one converted copy per current
		// attached spawner.
		newSelf.AttachedSpawners.Clear();

		for (int i = 0; i < AttachedSpawners.Count; i++)
		{
			newSelf.AttachedSpawners.Add((SpawnRandomizerServer)AttachedSpawners[i].InitSpawner());
		}

		return newSelf;
	}

	protected override void Awake()
	{
		if (IsPrefabbedSpawner)
		{
			SpawnRandomizerServer spawner = (SpawnRandomizerServer)InitSpawner();
			MasterSpawner.S.SpawnSpecificSpawner(spawner, true, 20, 1, true);
			// The spawner stays registered for later runs only if this first attempt produced
			// nothing or its type is Periodic.
			if (!spawner.SomethingSpawned || spawner.SpawnType == SpawnZoneType.Periodic)
			{
				MasterSpawner.S.ObjectSpawners.Add(spawner);
			}
		}
		else
		{
			Destroy(CachedGameObject); // или переданных не прикреплённых к зоне спавна
		}
	}
}

public class MapPosition
{
	public ObjectType type;
	public Vector3 Pos;
}

/// <summary>
/// Either a placed object, with IsSpawned set and one position taken from myObj, or a box given by
/// Center and WHD from which positions are generated; Xs and Zs hold the grid cells matching
/// Positions when streaming.
/// </summary>
public class StreamingObject
{
	public bool IsSpawned;

	public ObjectType type;

	public int id;

	public List<Vector3> Positions = new List<Vector3>();

	public List<Vector3> Rotations = new List<Vector3>();

	public List<int> Xs = new List<int>();

	public List<int> Zs = new List<int>();

	public string prefab;

	public string Name;

	//Item Spawner vars ================================

	public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;

	public int DayToDestroy = -1;

	public int TimeToDestroy = -1;

	public int? ZoneID;

	public LayerMask LayersMask;

	public float CollisionModifier;

	public float MinDisappearSqrDist = 10;

    public bool CheckAngle = true;

    public float MaxDotValue = 0.7f;

	public GameObject myObj;

	public bool ShouldDestroy;

	public Vector3 Center = Vector3.zero;

	public Vector3 WHD = Vector3.zero;

	public float MaxHeight;

	public float HeightMargin;

	public int RemovalQuestID = -1;

	public bool RotateYAxis = true;

	public bool IgnoreGrid;

	public bool NoSave;

	public bool JustSpawnItThere;

    public bool ForbidSpawnInHouses;

	public int SpawnerID = -1;

	public int Amount = 1;

	public SpecialObjectType SpecObjType;

	public float StartAgression;

	/// <summary>
	/// Absolute Time.time values, -1 when unset; Save stores them relative to the current time.
	/// </summary>
	public float AppearTime = -1;

	public float RemovalTime = -1;

	public int SpawnIterationsCountOverride = -1;

	/// <summary>
	/// First byte of every save; Load gates newer fields on it, so adding a field needs a bump here
	/// and a matching check in Load.
	/// </summary>
	private byte version = 8;

	public HeardSoundData? SoungAgressionData;

	public void Save(BinaryWriter writer, bool isStreaming)
	{
		writer.Write(version);

		// This flag order is the bit order Load unpacks into boolsPack[0] to [7].
		UsefulServer.SerializeBoolsToByte
		(
			writer,
			IsSpawned,
			isStreaming,
			NoSave,
			IgnoreGrid,
			ShouldDestroy,
			ZoneID != null,
			RotateYAxis,
			JustSpawnItThere
		);

        writer.Write(ForbidSpawnInHouses);

		writer.Write(SpawnIterationsCountOverride != -1);
		if (SpawnIterationsCountOverride != -1)
		{
			writer.Write(SpawnIterationsCountOverride);
		}

		if (!JustSpawnItThere)
		{
			if (IsSpawned)
			{
				if (isStreaming)
				{
					// Only the first grid cell is written, matching the single saved position.
					writer.Write(Xs[0]);
					writer.Write(Zs[0]);
				}

				// Spawned entries save myObj's live transform, so myObj must be set whenever
				// IsSpawned is true.
				UsefulServer.SerializeVector3(writer, myObj.transform.position);
				UsefulServer.SerializeVector3(writer, myObj.transform.eulerAngles);
			}
			else
			{
				// Unspawned entries save only how many positions to regenerate; the count is
				// written as a byte, so it must stay at most 255 to round-trip.
				writer.Write((byte)Positions.Count);
				writer.Write(MaxHeight);
				writer.Write(HeightMargin);

				writer.Write(LayersMask.value);
				writer.Write(CollisionModifier);
			}

			UsefulServer.SerializeVector3(writer, Center);
			UsefulServer.SerializeVector3(writer, WHD);
		}

		writer.Write((byte) type);
		writer.Write(id);

		NewStringSaver.Save(prefab, writer);
		NewStringSaver.Save(Name, writer);

		writer.Write((byte) sourceType);

		writer.Write((byte) SpecObjType);
		if (SpecObjType != SpecialObjectType.None)
		{
			SpecialSpawnFactory.Save(myObj, SpecObjType, writer);
		}

		if (ZoneID != null)
		{
			writer.Write(ZoneID.Value);
		}

		if (ShouldDestroy)
		{
			writer.Write(DayToDestroy);
			writer.Write(TimeToDestroy);
		}

		writer.Write(MinDisappearSqrDist);
		writer.Write(CheckAngle);
		writer.Write(MaxDotValue);
		writer.Write(RemovalQuestID);
		writer.Write(SpawnerID);

		writer.Write(Amount);
		writer.Write(StartAgression);

        writer.Write(SoungAgressionData != null);
        if (SoungAgressionData!=null)
        {
            SoungAgressionData.Value.Save(writer);
        }

		// Saved as seconds relative to now: AppearTime 130 at Time.time 100 saves 30, and loading
		// at Time.time 5 restores 35. An unset -1 saves as a negative value and is not shifted
		// back.
		writer.Write(AppearTime - Time.time);
		writer.Write(RemovalTime - Time.time);
	}

	/// <summary>
	/// Fields missing from older saves are skipped: version 1 adds SpawnerID, 2 the new string
	/// format, 3 Amount, 4 StartAgression, 5 the timers, 6 the house flag and iteration override, 7
	/// aggression data and 8 CheckAngle.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();

		// Cleared so repeated loads into the same object don't accumulate entries.
		Xs.Clear();
		Zs.Clear();

		Positions.Clear();
		Rotations.Clear();

		bool hasStreamInfo, hasZoneID;
		var boolsPack = UsefulServer.DeSerializeBoolsToByte(reader);
		IsSpawned = boolsPack[0];
		hasStreamInfo = boolsPack[1];
		NoSave = boolsPack[2];
		IgnoreGrid = boolsPack[3];
		ShouldDestroy = boolsPack[4];
		hasZoneID = boolsPack[5];
		RotateYAxis = boolsPack[6];
		JustSpawnItThere = boolsPack[7];

		if (version >= 6)
		{
			ForbidSpawnInHouses = reader.ReadBoolean();
			bool hasSpecIterationsCountValue = reader.ReadBoolean();
			if (hasSpecIterationsCountValue)
			{
				SpawnIterationsCountOverride = reader.ReadInt32();
			}
		}

		byte iterations = 0;

		if (!JustSpawnItThere)
		{
			if (IsSpawned)
			{
				if (hasStreamInfo)
				{
					Xs.Add(reader.ReadInt32());
					Zs.Add(reader.ReadInt32());
				}

				Positions.Add(UsefulServer.DeSerializeVector3(reader));
				Rotations.Add(UsefulServer.DeSerializeVector3(reader));
			}
			else
			{
				iterations = reader.ReadByte();
				MaxHeight = reader.ReadSingle();
				HeightMargin = reader.ReadSingle();

				LayersMask.value = reader.ReadInt32();
				CollisionModifier = reader.ReadSingle();
			}

			Center = UsefulServer.DeSerializeVector3(reader);
			WHD = UsefulServer.DeSerializeVector3(reader);
		}

		type = (ObjectType) reader.ReadByte();
		id = reader.ReadInt32();

		prefab = version >= 2 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
		Name = version >= 2 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);

		sourceType = (LootGroupVariant.SourceTypes)reader.ReadByte();

		SpecObjType = (SpecialObjectType)reader.ReadByte();

		if (SpecObjType != SpecialObjectType.None)
		{
			myObj = SpecialSpawnFactory.Load(SpecObjType, reader);
		}

		if (hasZoneID)
		{
			ZoneID = reader.ReadInt32();
		}

		if (ShouldDestroy)
		{
			DayToDestroy = reader.ReadInt32();
			TimeToDestroy = reader.ReadInt32();
		}

		MinDisappearSqrDist = reader.ReadSingle();
		if (version >= 8)
			CheckAngle = reader.ReadBoolean();
		MaxDotValue = reader.ReadSingle();

		RemovalQuestID = reader.ReadInt32();

		if (version >= 1)
		{
			SpawnerID = reader.ReadInt32();
		}

		// Must come after type, prefab, Center and WHD are read, since position generation uses
		// them; for PREFAB types the prefab's ShadowCaster size, if any, enables grid snapping.
		if (!IsSpawned)
		{
			int shadowSize = -1;

			if (type == ObjectType.PREFAB)
			{
				ShadowCaster shadowCaster = ResourcesLoader.LoadComponent<ShadowCaster>(prefab);

				if (shadowCaster != null)
				{
					shadowSize = shadowCaster.ShadowSize;
				}
			}

			GeneratePositions(iterations, shadowSize, hasStreamInfo);
		}
		else if (JustSpawnItThere)
		{
			// A spawned JustSpawnItThere entry saved no position, so a zero position and rotation
			// keep both lists non-empty.
			Positions.Add(Vector3.zero);
			Rotations.Add(Vector3.zero);
		}

		if (version >= 3)
		{
			Amount = reader.ReadInt32();
		}
		else
		{
			Amount = 1;
		}

		if (version >= 4)
		{
			StartAgression = reader.ReadSingle();
		}

        if (version >= 7)
        {
            bool hasAgressionData = reader.ReadBoolean();
            if (hasAgressionData)
            {
                var agressionData = new HeardSoundData();
                agressionData.Load(reader);
                SoungAgressionData = agressionData;
            }
        }

		if (version >= 5)
		{
			AppearTime = reader.ReadSingle();
			RemovalTime = reader.ReadSingle();
			if (AppearTime > 0)
				AppearTime += Time.time;
			if (RemovalTime > 0)
				RemovalTime += Time.time;
		}
	}

	/// <summary>
	/// Appends rather than replaces: X and Z are uniform within Center ± WHD/2, and Y is Center.y +
	/// WHD.y/2. For example, Center (10,0,10) and WHD (4,2,4) give X and Z in 8..12 and Y of 1.
	/// </summary>
	public void GeneratePositions(int iterations, int shadowSize, bool isStreaming)
	{
		// A stored override wins over the passed count.
		if (SpawnIterationsCountOverride != -1)
		{
			iterations = SpawnIterationsCountOverride;
		}

		// Ignores the count and adds one zero entry, with grid cell (0,0) when streaming.
		if (JustSpawnItThere)
		{
			Positions.Add(Vector3.zero);
			Rotations.Add(Vector3.zero);

			if (isStreaming)
			{
				Xs.Add(0);
				Zs.Add(0);
			}
		}
		else
		{
			for (int i = 0; i < iterations; i++)
			{
				Vector3 position =
					new Vector3(
						Random.Range(-1f, 1f)*WHD.x/2f,
						WHD.y/2f,
						Random.Range(-1f, 1f)*WHD.z/2f)
					+ Center;

				// With shadows active and a positive shadow size, X and Z snap down to whole
				// units, plus half a unit for odd sizes: x 3.7 becomes 3 for size 2 and 3.5 for
				// size 3.
				if (shadowSize > 0 && ShadowsController.S != null)
				{
					position.x = Mathf.Floor(position.x*1f)/1f;
					position.z = Mathf.Floor(position.z*1f)/1f;

					if (shadowSize%2 != 0)
					{
						position.x += 0.5f;
						position.z += 0.5f;
					}
				}

				Vector3 rotation = Vector3.zero;

				if (RotateYAxis)
				{
					// Only these four types get a random yaw; others keep zero rotation even with
					// RotateYAxis set.
					if (type == ObjectType.ARTIFACT || type == ObjectType.PREFAB || type == ObjectType.DROPLIST || type == ObjectType.ITEM)
					{
						rotation.y = Random.Range(-180f, 180f);
					}
				}

				Rotations.Add(rotation);

				Positions.Add(position);

				if (isStreaming)
				{
					int x, z;
					GridStreaming.S.GetPosition(position, out x, out z);

					Xs.Add(x);
					Zs.Add(z);
				}
			}
		}
	}

	public void DestroySelf()
	{
		if (myObj != null)
		{
			Object.Destroy(myObj);
		}
	}
}

public class StreamingDelayedObject
{
	public StreamingObject obj;
	public bool ToDestroy;
	public Vector3 position = Vector3.zero;
}
