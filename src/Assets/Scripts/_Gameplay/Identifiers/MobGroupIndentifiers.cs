/*
 * Holds a shared table that maps IDs to names, loaded from "MobGroupIDs". S builds it on first
 * access. Reload clears and rereads the existing table, or creates it if absent. IsInitialized
 * reports without loading.
 */
using UnityEngine;

public class MobGroupIndentifiers : IdentifiersBase
{
	public MobGroupIndentifiers()
	{
	}

	public static MobGroupIndentifiers S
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
		instance = new MobGroupIndentifiers();
		instance.LoadData();
	}
	private static MobGroupIndentifiers instance = null;

    protected override string getStorageName()
    {
		return "MobGroupIDs";
	}
}
