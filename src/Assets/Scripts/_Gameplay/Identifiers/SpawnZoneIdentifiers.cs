/*
 * Holds a shared table that maps IDs to names, stored under "SpawnZoneIDs". The first use of S
 * loads it. Reload clears and refills an existing table, or creates one. IsInitialized checks
 * without triggering creation.
 */
using UnityEngine;

public class SpawnZoneIdentifiers : IdentifiersBase
{
	public SpawnZoneIdentifiers()
	{
	}

	public static SpawnZoneIdentifiers S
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
		instance = new SpawnZoneIdentifiers();
		instance.LoadData();
	}
	private static SpawnZoneIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "SpawnZoneIDs";
	}
}
