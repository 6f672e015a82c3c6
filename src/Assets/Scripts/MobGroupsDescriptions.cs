/*
 * Holds weighted monster groups loaded from data and picks one monster entry from a group at
 * random. MobGroupsDescriptions is a lazily loaded singleton that maps group ids to MobGroups, and
 * each MobGroup holds entries of monster ID, amount and weight. A pick either writes the amount
 * plus the full monster description to a stream, or returns the ID and amount as a
 * SpawnZonePosition. Save and Load share one layout: group count, then for each group its key, a
 * version byte, an entry count and each entry's version, ID, amount and weight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MobGroupPosition : ISerializable {

    public int ID;
    public int amount;
    public float weight;//вероятность, с которой данный моб встречается именно в этом спавне >= 0

    private byte version {
        get { return 0; }
    }

    public void Save(BinaryWriter writer) {
        writer.Write(version);       
        writer.Write(ID);
        writer.Write(amount);
        writer.Write(weight);
    }

    public void Load(BinaryReader reader) {
        byte ver = reader.ReadByte();
        ID = reader.ReadInt32();
        amount = reader.ReadInt32();
        weight = reader.ReadSingle();
    }

    /// <summary>
    /// The output is the amount followed by whatever MonsterDescription.Save writes for the monster
    /// looked up by ID, and a reader must consume both in that order.
    /// </summary>
    public void GenerateAsStream(BinaryWriter writer) {
        writer.Write(amount);
        MonsterDescription MonsterDescr = MonstersDescriptions.S.GetMonsterByID(ID); 
        MonsterDescr.Save(writer);
    }
}

public class MobGroup : ISerializable { 
    public List<MobGroupPosition> GroupPositions = new List<MobGroupPosition>();
    /// <summary>
    /// Sum of all weights, computed on the first pick and then cached, so entries added or
    /// reweighted afterwards are not counted.
    /// </summary>
    float sumWeight = 0;
    bool IsInitialized = false;

    private byte version {
        get { return 0; }
    }

    public void Save(BinaryWriter writer) {
        writer.Write(version);
        int cnt = GroupPositions.Count;
        writer.Write(cnt);
        for (int i = 0; i < cnt; ++i)
            GroupPositions[i].Save(writer);
    }

    public void Load(BinaryReader reader) {
        GroupPositions.Clear();
        byte ver = reader.ReadByte();
        int posCount = reader.ReadInt32();
        for (int i = 0; i < posCount; ++i) {
            MobGroupPosition Pos = new MobGroupPosition();
            Pos.Load(reader);
            GroupPositions.Add(Pos);
        }

    }

    public void GenerateAsStream(BinaryWriter writer) {
        if (!IsInitialized) {
            IsInitialized = true;
            sumWeight = 0;
            for (int i = 0; i < GroupPositions.Count; ++i)
                sumWeight += GroupPositions[i].weight;
        }
        // Walks the entries, subtracting each normalized weight until rand reaches zero. For
        // example, weights 1 and 3 normalize to 0.25 and 0.75, and rand 0.6 becomes 0.35 and then
        // -0.4, so the second entry is picked. The last entry is the fallback when float rounding
        // leaves rand just above zero.
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
        for (int i = 0; i < GroupPositions.Count; ++i) {
            MobGroupPosition Pos = GroupPositions[i];
            rand = rand - Pos.weight / sumWeight;
            if (rand <= 0) {
                Pos.GenerateAsStream(writer);
                return;
            }
        }
        GroupPositions[GroupPositions.Count - 1].GenerateAsStream(writer);
    }

    /// <summary>
    /// Uses the same weighted pick as GenerateAsStream but returns the chosen ID and amount as a
    /// monster spawn position.
    /// </summary>
    public SpawnZonePosition GenerateAsSpawnZonePosition() {
        if (!IsInitialized) {
            IsInitialized = true;
            sumWeight = 0;
            for (int i = 0; i < GroupPositions.Count; ++i)
                sumWeight += GroupPositions[i].weight;
        }
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
        MobGroupPosition Pos;
        SpawnZonePosition p = new SpawnZonePosition{ type = ObjectType.MONSTER };      
        for (int i = 0; i < GroupPositions.Count; ++i) {
            Pos = GroupPositions[i];
            rand = rand - Pos.weight / sumWeight;
            if (rand <= 0) {
                p.amount = Pos.amount;
                p.id = Pos.ID;
                return p;
            }
        }
        Pos = GroupPositions[GroupPositions.Count - 1];
        p.amount = Pos.amount;
        p.id = Pos.ID;
        return p;
    }

    public bool CheckIfContains(int mobId) {
        for (int i = 0; i < GroupPositions.Count; ++i) {
            if (GroupPositions[i].ID == mobId)
                return true;
        }
        return false;
    }
}
     
public class MobGroupsDescriptions : ISerializable {
   
    public Dictionary<int, MobGroup> Descriptions = new Dictionary<int, MobGroup>();

    //singleton
    static private MobGroupsDescriptions _S = null;
    /// <summary>
    /// Created on first access and filled by LoadData before it is returned.
    /// </summary>
    static public MobGroupsDescriptions S {
        get {
            if (_S == null) {
                _S = new MobGroupsDescriptions();
                _S.LoadData();
            }
            return _S;
        }
    }
    /// <summary>
    /// Returns false and keeps the existing group when the id is already taken.
    /// </summary>
    public bool AddDescription(int id, MobGroup desc) {
        if (!Descriptions.ContainsKey(id)) {
            Descriptions.Add(id, desc);
            return true;
        }
        return false;
    }

    private byte version {
        get { return 0; }
    }

    protected bool LoadData() {
        return Useful.LoadUpdatableData("MobGroups", "Data", this, 0);
    }
    
    /// <summary>
    /// Creates the instance directly rather than through S, so the data is loaded only once, after
    /// the clear.
    /// </summary>
    public static void Reload() {
        if (_S == null)
            _S = new MobGroupsDescriptions();
        _S.Descriptions.Clear();
        _S.LoadData();
    }

    /// <summary>
    /// Indexes the dictionary directly, so an unknown id throws KeyNotFoundException, unlike the
    /// checked lookups below.
    /// </summary>
    public MobGroup GetMonsterByID(int id) {
        return Descriptions[id];
    }

    public void Save(BinaryWriter writer) {
        int cnt = Descriptions.Count;
        writer.Write(cnt);
        foreach (var pair in Descriptions) {
            writer.Write(pair.Key);
            pair.Value.Save(writer);
        }
    }

    /// <summary>
    /// Adds to the existing entries, and a repeated key throws, which is why Reload clears first.
    /// </summary>
    public void Load(BinaryReader reader) {
        int cnt = reader.ReadInt32();
        for (int i = 0; i < cnt; ++i) {
            int key = reader.ReadInt32();
            MobGroup value = new MobGroup();
            value.Load(reader);
            Descriptions.Add(key, value);
        }
    }

    /// <summary>
    /// The leading bool tells the reader whether a monster record follows.
    /// </summary>
    public void GenerateAsStream(BinaryWriter writer, int id) {
        if (Descriptions.ContainsKey(id)) {
            writer.Write(true);
            Descriptions[id].GenerateAsStream(writer);
        } else
            writer.Write(false);
    }

    public bool CheckIfContains(int id, int mobId) {
        if (Descriptions.ContainsKey(id))
            return Descriptions[id].CheckIfContains(mobId);
        return false;
    }

    public SpawnZonePosition GenerateAsSpawnZonePosition(int id) {
        if (!Descriptions.ContainsKey(id))
            return null;
        return Descriptions[id].GenerateAsSpawnZonePosition();
    }
}
