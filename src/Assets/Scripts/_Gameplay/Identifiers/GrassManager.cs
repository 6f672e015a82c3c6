/*
 * Owns the grass prefab table and pools the grass instances made from it, as a lazily created
 * singleton. The table loads through ISerializable.Load as a count followed by one GrassData per
 * entry. The ID carried by each CachedGrassGameObject is an index into that array.
 * GetCachedGameObject pops a pooled instance or instantiates the prefab under a shared "Grass"
 * parent. CacheGameObject deactivates an instance and pushes it back, and Reset empties the pools.
 * LoadGridGrassData separately parses per-grid streaming data from a Resources asset.
 */
using UnityEngine;
using System;
using System.IO;

public class GrassManager : ISerializable
{
	public GrassManager()
	{
	}

	public static GrassManager S
	{
		get
		{
			if (instance == null)
				createInstance();
			return instance;
		}
	}
    
    public static bool IsInitialized
    {
        get { return (instance != null); }
    }

	/// <summary>
	/// No clear step is needed here, because Load allocates a new GrassPrefabsData array. That also
	/// drops every pooled instance and loaded prefab reference.
	/// </summary>
	public static void Reload()
	{
		if (IsInitialized)
			instance.LoadData();
		else
			createInstance();
	}

	private static void createInstance()
	{
		instance = new GrassManager();
		instance.LoadData();
	}
	private static GrassManager instance = null;

    public GrassData[] GrassPrefabsData;
    public const string GrassDataFileName = "grassData";

    Transform GrassTransform = null;


    GridStreamingGrassData currentStreamingGrassData;

    #region Load save data
    /// <summary>
    /// The path is joined to GrassDataFileName with no separator, so "Grids/A/" becomes
    /// "Grids/A/grassData". Returns null, with an error log, when the asset is missing or parsing
    /// throws.
    /// </summary>
    public GridStreamingGrassData LoadGridGrassData(string gridDataPath)
    {
        string dataPath = gridDataPath + GrassDataFileName;
        TextAsset asset = (TextAsset)Resources.Load(dataPath);
        if (asset == null)
        {
            Debug.LogError("Can't load data - asset at path " + dataPath + " doesn't exist!");
            return null;
        }
        GridStreamingGrassData data = null;
        try
        {
            using (MemoryStream memoryStream = new MemoryStream(asset.bytes))
            {
                using (BinaryReader reader = new BinaryReader(memoryStream))
                {
                    data = new GridStreamingGrassData();
                    data.Load(reader);
                    reader.Close();
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError("Failed to load data from asset at path " + dataPath + "! Exception:\n" + e);
            data = null;
        }
        return data;
    }
    
    bool loadGridGrassData(BinaryReader reader)
    {
        currentStreamingGrassData.Load(reader);
        return true;
    }
    #endregion

    /// <summary>
    /// Hides the instance and pushes it onto the pool of the prefab its ID indexes. The ID must be
    /// a valid index into GrassPrefabsData.
    /// </summary>
    public void CacheGameObject(CachedGrassGameObject cgo)
    {
        cgo.Go.SetActive(false);
        GrassData data = GrassPrefabsData[cgo.ID];
        data.CachedObjectsList.Add(cgo);
    }

    /// <summary>
    /// Creates the shared parent on first use, or again after Reset. Loads the prefab from
    /// Resources/Grass on its first request. Then it returns a pooled instance if there is one. A
    /// pooled instance comes back still inactive, because CacheGameObject deactivated it.
    /// </summary>
    public CachedGrassGameObject GetCachedGameObject(byte ID)
    {
        if (GrassTransform == null)
            GrassTransform = new GameObject("Grass").transform;
        GrassData data = GrassPrefabsData[ID];
        if (data.Prefab == null)
        {
            data.Prefab = Resources.Load<GameObject>("Grass/" + data.PrefabName);
            if (data.Prefab == null)
            {
                Debug.LogError("FATAL error - can't load grass prefab " + data.PrefabName + "!");
            }
        }
        if (data.CachedObjectsList.size > 0)
            return data.CachedObjectsList.Pop();
        GameObject prefab = (GameObject)MonoBehaviour.Instantiate(data.Prefab);
        prefab.transform.parent = GrassTransform;
        return new CachedGrassGameObject(ID, prefab);
    }

    /// <summary>
    /// Clears the pools without destroying their objects and forgets the parent, so the next
    /// request creates a new "Grass" object.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < GrassPrefabsData.Length; ++i)
        {
            GrassData data = GrassPrefabsData[i];
            data.CachedObjectsList.Clear();
        }
        GrassTransform = null;
    }

    /// <summary>
    /// Searches linearly by name and returns the array index that GetCachedGameObject takes as its
    /// ID. An unknown name logs an error and returns -1.
    /// </summary>
    public int FindID(string prefabName)
    {
        for (int i = 0; i < GrassPrefabsData.Length; ++i)
        {
            GrassData data = GrassPrefabsData[i];
            if (data.PrefabName == prefabName)
                return i;
        }
        Debug.LogError("FATAL error - non-registered grass prefab " + prefabName + "!");
        return -1;
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Grass", "Data", this);
    }

    #region ISerializable Members

    public void Save(BinaryWriter writer)
	{
		writer.Write(GrassPrefabsData.Length);
		for(int i = 0; i < GrassPrefabsData.Length; ++i)
		{
			GrassPrefabsData[i].Save(writer);
		}
	}
	public void Load(BinaryReader reader)
	{
		int sz = reader.ReadInt32();
		GrassPrefabsData = new GrassData[sz];
		for(int i = 0; i < sz; ++i)
		{
			GrassData data = new GrassData();
			data.Load(reader);
            GrassPrefabsData[i] = data;
		}
	}
	#endregion
}
