/*
 * Provides a lazily created registry of map data lists grouped by map type, filled from the
 * "MapsData" data file on first access to S or on Reload. GetData by map ID first resolves the
 * map's type through MapsDescriptions and then looks up that type's list. Save and Load stream the
 * entry count, then for each type a one-byte key and its maps; unlike the other data files, no
 * version byte comes first.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MapDataManager : ISerializable
{
    private Dictionary<MapTypes, List<MapData>> dataMap = new Dictionary<MapTypes, List<MapData>>();

    public MapDataManager()
    {

    }

    private static MapDataManager instance = null;
    public static MapDataManager S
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
    
    public static bool IsInitialized
    {
        get { return instance != null; }
    }

    private static void createInstance()
    {
        instance = new MapDataManager();
        instance.LoadData();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the type is already registered, so each type
    /// can be registered only once.
    /// </summary>
    public List<MapData> RegisterData(MapTypes mapType)
    {
        List<MapData> maps = new List<MapData>();
        dataMap.Add(mapType, maps);
        return maps;
    }

    /// <summary>
    /// Returns null for a type that has no registered list.
    /// </summary>
    public List<MapData> GetData(MapTypes mapType)
    {
        List<MapData> maps = null;
        return dataMap.TryGetValue(mapType, out maps) ? maps : null;
    }

    public List<MapData> GetData(int mapID)
    {
        MapDescription mapDescr = MapsDescriptions.S.GetMapByID(mapID);
        return mapDescr != null ? GetData(mapDescr.MapType) : null;
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("MapsData", "Data", this, 0);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(dataMap.Count);
        foreach (KeyValuePair<MapTypes, List<MapData>> pair in dataMap)
        {
            // The key is stored as one byte, so map type values must lie in 0 to 255.
            writer.Write((byte)pair.Key);
            writer.Write(pair.Value.Count);
            for (int i = 0; i < pair.Value.Count; i ++)
                pair.Value[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        // The map is cleared first so a reload replaces the entries; a type repeated in the stream
        // makes Add throw.
        dataMap.Clear();

        int maxMapDataType = reader.ReadInt32();
        for (int i = 0; i < maxMapDataType; i ++)
        {
            MapTypes mapType = (MapTypes)reader.ReadByte();
            int mapsCount = reader.ReadInt32();
            List<MapData> maps = new List<MapData>(mapsCount);
            dataMap.Add(mapType, maps);
            for (int j = 0; j < mapsCount; j ++)
            {
                MapData map = new MapData();
                map.Load(reader);
                maps.Add(map);
            }
        }
    }
}
