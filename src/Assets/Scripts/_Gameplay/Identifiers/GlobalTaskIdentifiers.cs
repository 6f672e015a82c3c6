/*
 * Holds a shared table that maps IDs to names, stored under "GlobalTaskIDs". S creates and loads
 * it on demand. Reload clears and rereads the existing table, or creates it if absent.
 * IsInitialized leaves it uncreated.
 */
using UnityEngine;

public class GlobalTaskIdentifiers : IdentifiersBase
{
	public GlobalTaskIdentifiers()
	{
	}

	public static GlobalTaskIdentifiers S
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
		instance = new GlobalTaskIdentifiers();
		instance.LoadData();
	}
	private static GlobalTaskIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "GlobalTaskIDs";
	}
}
