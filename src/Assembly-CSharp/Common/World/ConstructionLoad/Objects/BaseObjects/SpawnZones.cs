using System.Collections.Generic;
#if SERVER
using HighriseServer;
#endif
using System.IO;
using UnityEngine;
public class SpawnZonePosition : ISerializable
{
    private byte version { get { return 0; } }

    public ObjectType type;
    public int id;
    public float probability;

    public string prefab = string.Empty;
    public int amount;
    public bool IgnoreGrid;
    public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)type);
        writer.Write(id);
        writer.Write(probability);
        writer.Write(prefab);
        writer.Write(amount);
        writer.Write((byte)sourceType);
        writer.Write(IgnoreGrid);
    }

    public void Load(BinaryReader reader)
    {
#if SERVER
        byte version = reader.ReadByte();
#else
        reader.ReadByte();
#endif
        type = (ObjectType)reader.ReadByte();
        id = reader.ReadInt32();
        probability = reader.ReadSingle();
        prefab = reader.ReadString();
        amount = reader.ReadInt32();
        sourceType = (LootGroupVariant.SourceTypes)reader.ReadByte();
        IgnoreGrid = reader.ReadBoolean();
    }

    public SpawnZonePosition Clone()
    {
        return new SpawnZonePosition()
        {
            type = this.type,
            id = this.id,
            probability = this.probability,
            prefab = this.prefab,
            amount = this.amount,
            sourceType = this.sourceType,
            IgnoreGrid = this.IgnoreGrid
        };
    }
}

public class SpawnZone : ISerializable
{
    private byte version { get { return 0; } }
    [System.NonSerialized]
    protected float SumWeight;
    public bool IsStatic;

    public List<SpawnZonePosition> Positions = new List<SpawnZonePosition>();

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(IsStatic);
        int count = Positions.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            Positions[i].Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        Positions.Clear();
        byte version = reader.ReadByte();
        IsStatic = reader.ReadBoolean();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            SpawnZonePosition pos = new SpawnZonePosition();
            pos.Load(reader);
            Positions.Add(pos);
        }
    }

    public SpawnZone Clone()
    {
        SpawnZone zone = new SpawnZone();
        for (int i = 0; i < Positions.Count; i++)
            zone.Positions.Add(Positions[i].Clone());
        zone.IsStatic = IsStatic; 
        return zone;
    }

    public bool CheckIfContains(int targetID, ObjectType type)
    {
        if (IsStatic)
            return false;
        for (int i = 0; i < Positions.Count; i++)
        {
            SpawnZonePosition pos = Positions[i];
            if (type == ObjectType.MOBGROUP)
            {
                if (pos.type == type && targetID == pos.id)
                    return true;
                else if (pos.type == ObjectType.MOBGROUP)
                    if (MobGroupsDescriptions.S.CheckIfContains(pos.id, targetID))
                        return true;
            }
            if (type == ObjectType.ITEM && pos.type == ObjectType.DROPLIST)
                if (DropListsManager.S.CheckIfContains(pos.id, targetID))
                    return true;
        }
        return false;
    }

    public List<SpawnZonePosition> GenerateAsList(int myid)
    {
        List<SpawnZonePosition> result = new List<SpawnZonePosition>();

        for (int i = 0; i < Positions.Count; i++)
        {
            SpawnZonePosition pos = Positions[i];

            if (pos.type == ObjectType.MOBGROUP)
            {
                SpawnZonePosition position = MobGroupsDescriptions.S.GenerateAsSpawnZonePosition(pos.id);
                if (position == null)
                {
                    Debug.LogError("Invalid mob group ID " + pos.id + " in spawn zone position with prefab " + pos.prefab);
                    continue;
                }
                position.probability = pos.probability;
                pos = position;
            }

            if (pos.type == ObjectType.PREFABGROUP)
            {
                SpawnZonePosition position = PrefabGroupsDescriptions.S.GenerateAsSpawnZonePosition(pos.id);
                if (position == null)
                {
                    Debug.LogError("Invalid prefab group ID " + pos.id + " in spawn zone position with prefab " + pos.prefab);
                    continue;
                }
                position.probability = pos.probability;
                pos = position;
            }

            float random = UnityEngine.Random.Range(0f, 1f);
            if ((myid >= 0 && GameClient.HasPlayer && GameClient.player.CheckExtraIntems(myid)) || random <= pos.probability / 100f)
                for (int j = 0; j < pos.amount; j++)
                {
                    if (pos.type == ObjectType.DROPLIST)
                    {
                        List<Item> item = GameClient.player.GenerateItemsList(pos.id, myid);
                        if (item != null)
                        {
                            for (int k = 0; k < item.Count; k++)
                            {
                                Item it = item[k];
                                SpawnZonePosition zpos = new SpawnZonePosition();
                                zpos.type = it.Type == Item.Types.ARTIFACT ? ObjectType.ARTIFACT : ObjectType.ITEM;
                                zpos.id = it.ID;
                                zpos.sourceType = it.sourceType;
                                zpos.amount = it.Amount;
                                result.Add(zpos);
                            }
                        }
                    }
                    else if (pos.type == ObjectType.SPAWNZONE)
                    {
                        List<SpawnZonePosition> nested = SpawnZonesDescriptions.S.GenerateAsList(pos.id, myid);
                        if (nested != null)
                            result.AddRange(nested);
                    }
                    else
                        result.Add(pos.Clone());
                }
        }
        return result;
    }
}

public class SpawnZonesDescriptions : ISerializable
{
    private byte version { get { return 0; } }

    private static SpawnZonesDescriptions _S = null;
    public static SpawnZonesDescriptions S
    {
        get
        {
            if (_S == null)
            {
                _S = new SpawnZonesDescriptions();
                _S.LoadData();
            }
            return _S;
        }
    }

    public Dictionary<int, SpawnZone> Descriptions = new Dictionary<int, SpawnZone>();

    public bool AddDescription(int id, SpawnZone desc)
    {
        if (!Descriptions.ContainsKey(id))
        {
            Descriptions.Add(id, desc);
            return true;
        }
        return false;
    }


    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("SpawnZones", "Data", this);
    }

    public static void Reload()
    {
        if (_S == null)
            _S = new SpawnZonesDescriptions();

        _S.Descriptions.Clear();
        _S.LoadData();
    }

    public SpawnZone GetGroupByID(int id)
    {
        return Descriptions[id];
    }

    public void Save(BinaryWriter writer)
    {
        int count = Descriptions.Count;
        writer.Write(count);
        foreach (var data in Descriptions)
        {
            writer.Write(data.Key);
            data.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int key = reader.ReadInt32();
            SpawnZone value = new SpawnZone();
            value.Load(reader);
            Descriptions.Add(key, value);
        }
    }

    public bool CheckIfContains(int id, ObjectType type, int targetID)
    {
        if (!Descriptions.ContainsKey(id))
            return false;
        return Descriptions[id].CheckIfContains(targetID, type);
    }

    public List<SpawnZonePosition> GenerateAsList(int id, int myid)
    {
        if (!Descriptions.ContainsKey(id))
            return null;
        return Descriptions[id].GenerateAsList(myid);
    }
}
