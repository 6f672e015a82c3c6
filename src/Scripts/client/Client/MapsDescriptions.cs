/*
 * Holds the map descriptions keyed by ID in a lazily created singleton, filled through
 * Useful.LoadUpdatableData with this object as the reader. Reload refills an existing instance in
 * place, so references taken from S stay the same object. Lookups return null for an unknown ID or
 * a mode with no map.
 */
using System.IO;
using System.Collections.Generic;

public class MapsDescriptions : ISerializable
{
    private byte version;

    public Dictionary<int, MapDescription> Descriptions = new Dictionary<int, MapDescription>();

    static MapsDescriptions _S = null;
    public static MapsDescriptions S
    {
        get
        {
            if (_S == null)
            {
                _S = new MapsDescriptions();
                _S.LoadData();
            }

            return _S;
        }
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Maps", "Data", this);
    }

    public static void Reload()
    {
        if (_S == null)
            _S = new MapsDescriptions();

        _S.LoadData();
    }

    public MapDescription GetMapByID(int id)
    {
        MapDescription res;
        return Descriptions.TryGetValue(id, out res) ? res : null;
    }

    // The map of the mode with the lowest ID
    public MapDescription GetFirstMapByMode(GameModes mode)
    {
        MapDescription res = null;
        foreach (var pair in Descriptions)
        {
            // Keeps the lowest key among matching maps. With maps 7 and 3 of the mode, 7 is taken
            // first, then replaced by 3 since 3 < 7. res.ID matches its key because Load adds each
            // entry under desc.ID.
            if (pair.Value.Mode == mode && (res == null || pair.Key < res.ID))
                res = pair.Value;
        }
        return res;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        // The count comes first so Load knows how many descriptions to read. No key is written,
        // since Load takes each key from the loaded description's ID.
        writer.Write(Descriptions.Count);
        foreach (var pair in Descriptions)
            pair.Value.Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVersion = reader.ReadByte();
        // Clears first so a reload replaces the old maps; a repeated ID in the data makes Add
        // throw.
        Descriptions.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            MapDescription desc = new MapDescription();
            desc.Load(reader);
            Descriptions.Add(desc.ID, desc);
        }
    }
}
