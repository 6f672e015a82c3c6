/*
 * Holds per-item limits keyed by an int ID, each giving a source type and daily and overall
 * limits, both -1 unless set. ItemLimitDescriptions.S loads the table lazily on first access
 * through Useful.LoadUpdatableData, and Reload refreshes it in place. Save writes a count followed
 * by ID and description pairs; Load clears and rebuilds the dictionary.
 */
using System.Collections.Generic;
using System.IO;

public class ItemLimitDescription : ISerializable
{
    public LootGroupVariant.SourceTypes Source = LootGroupVariant.SourceTypes.SHOPS;
    public int DailyLimit = -1;
    public int OverallLimit = -1;

    public ItemLimitDescription ()
    {

    }

    public void Save(BinaryWriter writer)
    {
        writer.Write((byte)Source);
        writer.Write(DailyLimit);
        writer.Write(OverallLimit);
    }

    public void Load(BinaryReader reader)
    {
        Source = (LootGroupVariant.SourceTypes)reader.ReadByte();
        DailyLimit = reader.ReadInt32();
        OverallLimit = reader.ReadInt32();
    }
}

public class ItemLimitDescriptions : ISerializable
{
    private static ItemLimitDescriptions _S = null;
    public static ItemLimitDescriptions S
    {
        // Returns the instance whatever LoadData reports.
        get
        {
            if (_S == null)
            {
                _S = new ItemLimitDescriptions();
                _S.LoadData();
            }
            return _S;
        }
    }

    public Dictionary<int, ItemLimitDescription> Descriptions = new Dictionary<int, ItemLimitDescription>();

    public ItemLimitDescriptions ()
    {

    }

    /// <summary>
    /// Dictionary.Add throws on an ID already present, so this method either returns true or
    /// throws.
    /// </summary>
    public bool AddDescription (int id, ItemLimitDescription desc)
    {
        Descriptions.Add(id, desc);
        return true;
    }

    public static void Reload ()
    {
        if (_S == null)
        {
            _S = new ItemLimitDescriptions();
        }
        _S.LoadData();
    }

    /// <summary>
    /// Returns null for an ID with no entry.
    /// </summary>
    public ItemLimitDescription GetItemLimits (int id)
    {
        ItemLimitDescription tmp;
        if (Descriptions.TryGetValue(id, out tmp))
        {
            return tmp;
        }
        return null;
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("ItemLimits", "Data", this);
    }

    public void Save (BinaryWriter writer)
    {
        int count = Descriptions.Count;
        writer.Write(count);
        foreach (KeyValuePair<int, ItemLimitDescription> kvp in Descriptions)
        {
            writer.Write(kvp.Key);
            kvp.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        Descriptions.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int id = reader.ReadInt32();
            ItemLimitDescription desc = new ItemLimitDescription();
            desc.Load(reader);
            // A repeated ID in the stream makes Add throw.
            Descriptions.Add(id, desc);
        }
    }
}
