/*
 * Maps offer IDs to SpecialOfferData records, as a lazily created singleton loaded through
 * Useful.LoadUpdatableData from "SpecialOffers". Load reads a version byte, a count, and then
 * key/record pairs. Save writes the same layout. DataMap is cleared at the start of Load, so
 * Reload can call LoadData directly on a live instance without duplicate-key errors.
 */
using System.IO;
using System.Collections.Generic;

public class SpecialOffers : ISerializable
{
    public SpecialOffers()
    {
    }

    public static SpecialOffers S
    {
        get
        {
            if (instance == null)
                createInstance();
            return instance;
        }
    }
    public static void Reload()
    {
        if (instance != null)
            instance.LoadData();
        else
            createInstance();
    }
    private static void createInstance()
    {
        instance = new SpecialOffers();
        instance.LoadData();
    }
    private static SpecialOffers instance = null;

    private byte version;
    public Dictionary<int, SpecialOfferData> DataMap = new Dictionary<int, SpecialOfferData>();

    #region Search

    /// <summary>
    /// Returns null for an unknown offer ID instead of throwing, as the dictionary indexer would.
    /// </summary>
    public SpecialOfferData this[int offerID]
    {
        get
        {
            SpecialOfferData res = null;
            return DataMap.TryGetValue(offerID, out res) ? res : null;
        }
    }

    #endregion

    #region ISerializable imlementation

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("SpecialOffers", "Data", this);
    }

    #region ISerializable Members

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(DataMap.Count);
        foreach (KeyValuePair<int, SpecialOfferData> data in DataMap)
        {
            writer.Write(data.Key);
            data.Value.Save(writer);
        }
    }
    /// <summary>
    /// The version byte is read to keep the stream aligned, but it does not change how the records
    /// are parsed.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        byte loadedVerion = reader.ReadByte();
        int n = reader.ReadInt32();
        DataMap.Clear();
        for (int i = 0; i < n; ++i)
        {
            int key = reader.ReadInt32();
            SpecialOfferData data = new SpecialOfferData();
            data.Load(reader);
            DataMap.Add(key, data);
        }
    }
    #endregion

    #endregion
}
