/*
 * Holds a shared table that maps IDs to names, loaded from "HelperAreasIDs". S builds and loads it
 * the first time it is read. Reload clears and rereads an existing table, or builds one.
 * IsInitialized checks without loading.
 */
using UnityEngine;

public class HelperAreasIdentifiers : IdentifiersBase
{
	public HelperAreasIdentifiers()
	{
	}

	public static HelperAreasIdentifiers S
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
		instance = new HelperAreasIdentifiers();
		instance.LoadData();
	}
	private static HelperAreasIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "HelperAreasIDs";
	}
}
