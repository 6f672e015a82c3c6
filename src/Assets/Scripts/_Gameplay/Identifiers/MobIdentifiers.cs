/*
 * Holds a single table that maps IDs to names, read from "MobIDs". It is created and loaded on
 * first use of S. Reload clears and refills it when present, or creates it. IsInitialized never
 * loads.
 */
using UnityEngine;

public class MobIdentifiers : IdentifiersBase
{
	public MobIdentifiers()
	{
	}

	public static MobIdentifiers S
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
		instance = new MobIdentifiers();
		instance.LoadData();
	}
	private static MobIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "MobIDs";
	}
}
