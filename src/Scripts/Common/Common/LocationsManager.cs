using System.Collections.Generic;
using System.IO;

// Contains map of locations so we can disallow characters (with lvl beyond limit) to connect particular game rooms
// Required LvL data is saved in DB (see LevelLimit col in locations table)
// Data is located alongside with other data (zones, spawn etc)
public class LocationsManager : ISerializable
{
    private byte version;
    /// <summary>
    /// Filled together in Load. Names are stored lowercased, so FindLocationData matches regardless
    /// of case.
    /// </summary>
    public Dictionary<int, LocationData> LocationsMap       = new Dictionary<int, LocationData>();
	// Moved from server code, to be used in game dev code
  	public Dictionary<string, LocationData> LocationNamesMap = new Dictionary<string, LocationData>();

    public LocationsManager()
    {

    }

    private static LocationsManager instance = null;
    public static LocationsManager S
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
    
    /// <summary>
    /// Unlike S, this does not trigger loading.
    /// </summary>
    public static bool IsInitialized
    {
        get { return instance != null; }
    }

    private static void createInstance()
    {
        instance = new LocationsManager();
        instance.LoadData();
    }

    public LocationData this[int locationID]
    {
        get
        {
            LocationData locationData = null;
            return LocationsMap.TryGetValue(locationID, out locationData) ? locationData : null;
        }
    }

    public LocationData FindLocationData(string locationSceneName)
    {
        // A null name throws here.
        locationSceneName = locationSceneName.ToLower();

        LocationData locationData = null;
        return LocationNamesMap.TryGetValue(locationSceneName, out locationData) ? locationData : null;
    }


    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Locations", "Data", this, 0);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(LocationsMap.Count);

        // Written in dictionary order. Load rebuilds both maps by ID and name, so order doesn't
        // matter.
        foreach(KeyValuePair<int, LocationData> data in LocationsMap)
        {
            data.Value.Save(writer);
        }
    }

    //WARNING! You need to sync this part up with the server's one - <see cref="ServerLocationData.cs"/> Load method
    public void Load(BinaryReader reader)
    {
        byte loadedVer = reader.ReadByte();

        LocationsMap.Clear();
        LocationNamesMap.Clear();

        int Count = reader.ReadInt32();

        for (int i = 0; i < Count; i ++)
        {
            LocationData locData = new LocationData();
            locData.Load(reader);
            LocationsMap.Add(locData.ID, locData);
            // Dictionary.Add throws on a duplicate ID, or on scene names equal after lowercasing,
            // which aborts the load.
            LocationNamesMap.Add(locData.SceneName.ToLower(), locData);
        }
    }

}
