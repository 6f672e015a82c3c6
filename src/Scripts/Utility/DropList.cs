/*
 * Loot tables read from binary data. DropListsManager maps ids to DropList objects, and each
 * DropList is a list of DropListVariant entries that pair a loot group id with its own drop
 * chance. Save and Load write and read the same field order, and each object starts with a version
 * byte.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DropListVariant : ISerializable
{
    public int GroupID = -1;
    public float Probability;

    protected byte version { get { return 0; } }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(GroupID);
        writer.Write(Probability);
    }

    public void Load(BinaryReader reader)
    {
        // The version byte is read so that the fields after it stay aligned.
        var ver = reader.ReadByte();

        GroupID = reader.ReadInt32();
        Probability = reader.ReadSingle();
    }
}

public class DropList : ISerializable
{
    byte version;

    public List<DropListVariant> VariantsList = new List<DropListVariant>();

    /// <summary>
    /// Rolls each variant on its own, so any number of group ids can come back, including none.
    /// Example: chances 1.0 and 0.5 give the first group every time and the second about half the
    /// time.
    /// </summary>
    public List<int> GenerateDropList()
    {
        List<int> res = new List<int>();

        for (int i = 0; i < VariantsList.Count; ++i)
        {
            var curVariant = VariantsList[i];
            if (curVariant.Probability >= Random.Range(0f, 1f))
            {
                res.Add(curVariant.GroupID);
            }
        }

        return res;
    }

    public DropListVariant GetSpecificVariant(int id)
    {
        for (int i = 0; i < VariantsList.Count; ++i)
        {
            var curVariant = VariantsList[i];
            if (curVariant.GroupID == id)
                return curVariant;
        }
        return null;
    }

    /// <summary>
    /// True when any variant's loot group holds itemID, as reported by LootGroupsManager.
    /// </summary>
    public bool CheckIfContains(int itemID)
    {
        for (int i = 0; i < VariantsList.Count; ++i)
        {
            if (LootGroupsManager.S.CheckIfContains(VariantsList[i].GroupID, itemID))
                return true;
        }
        return false;
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);

        // Layout: version byte, Int32 count, then each variant as a version byte, Int32 GroupID
        // and Single Probability.
        writer.Write(VariantsList.Count);
        for (int i = 0; i < VariantsList.Count; ++i)
        {
            VariantsList[i].Save(writer);
        }
    }

    public virtual void Load(BinaryReader reader)
    {
        var ver = reader.ReadByte();

        // Existing variants are dropped first, so loading replaces rather than appends.
        VariantsList.Clear();

        for (int Count = reader.ReadInt32(), i = 0; i < Count; i++)
        {
            var newDropListVariant = new DropListVariant();
            newDropListVariant.Load(reader);
            VariantsList.Add(newDropListVariant);
        }
    }
}

public class DropListsManager : ISerializable
{
    byte version;

    private static DropListsManager _S = null;
    /// <summary>
    /// Created and loaded on first access; later calls reuse the same instance.
    /// </summary>
    public static DropListsManager S
    {
        get
        {
            if (_S == null)
            {
                _S = new DropListsManager();
                _S.LoadData();
            }

            return _S;
        }
    }

    /// <summary>
    /// Reloads data into the existing instance, creating one if needed.
    /// </summary>
    public static void Reload()
    {
        if (_S == null)
            _S = new DropListsManager();

        _S.LoadData();
    }

    public Dictionary<int, DropList> DropListsMap = new Dictionary<int, DropList>();

    /// <summary>
    /// Null for an unknown id; otherwise a freshly rolled list that may be empty.
    /// </summary>
    public List<int> GetDropList(int id)
    {
        DropList curDropList;
        if (DropListsMap.TryGetValue(id, out curDropList))
        {
            return curDropList.GenerateDropList();
        }

        return null;
    }

    bool LoadData()
    {
        return Useful.LoadUpdatableData<DropListsManager>("DropLists", "Data", this);
    }

    public bool CheckIfContains(int id, int itemID)
    {
        if (DropListsMap.ContainsKey(id))
        {
            return DropListsMap[id].CheckIfContains(itemID);
        }

        return false;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        // Layout: version byte, Int32 count, then for each entry the Int32 key followed by that
        // DropList's own data.
        writer.Write(DropListsMap.Count);
        foreach (var pair in DropListsMap)
        {
            writer.Write(pair.Key);
            pair.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        DropListsMap.Clear();

        var ver = reader.ReadByte();

        for (int DropListsCount = reader.ReadInt32(), a = 0; a < DropListsCount; a++)
        {
            int Key = reader.ReadInt32();
            DropList newDropList = new DropList();
            newDropList.Load(reader);
            // Dictionary.Add throws on a repeated key, so the data must not hold duplicate ids.
            DropListsMap.Add(Key, newDropList);
        }
    }
}
