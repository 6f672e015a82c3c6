/*
 * Holds a lazily created table that maps IDs to names, backed by "MapIDs". The first access
 * through S loads it. Reload clears and refills an existing table, or builds it. IsInitialized
 * avoids loading.
 */
using UnityEngine;

public class MapIdentifiers : IdentifiersBase
{
	public MapIdentifiers()
	{
	}

	public static MapIdentifiers S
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

	public static void Reload()
	{
		if (IsInitialized)
			instance.ReloadData();
		else
			createInstance();
	}

	private static void createInstance()
	{
		instance = new MapIdentifiers();
		instance.LoadData();
	}
	private static MapIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "MapIDs";
	}
}
