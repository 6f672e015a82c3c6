/*
 * Holds a shared table that maps IDs to names, read from "LootGroupIDs". S creates and loads it on
 * first use. Reload clears and rereads it when present, or creates it. IsInitialized checks
 * without creating.
 */
using UnityEngine;

public class LootGroupIdentifiers : IdentifiersBase
{
	public LootGroupIdentifiers()
	{
	}

	public static LootGroupIdentifiers S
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
		instance = new LootGroupIdentifiers();
		instance.LoadData();
	}
	private static LootGroupIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "LootGroupIDs";
	}
}
