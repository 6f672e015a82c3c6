/*
 * Holds a lazily loaded table that maps IDs to names, stored under "MobTypeIDs". S creates it on
 * demand. Reload clears and rereads an existing table, or builds one. IsInitialized checks
 * existence without side effects.
 */
using UnityEngine;

public class MobTypeIdentifiers : IdentifiersBase
{
	public MobTypeIdentifiers()
	{
	}

	public static MobTypeIdentifiers S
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
		instance = new MobTypeIdentifiers();
		instance.LoadData();
	}
	private static MobTypeIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "MobTypeIDs";
	}
}
