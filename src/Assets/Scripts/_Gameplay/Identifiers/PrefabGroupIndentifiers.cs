/*
 * Holds a lazily created table that maps IDs to names, read from "PrefabGroupIDs". S loads it on
 * first access. Reload clears and rereads it once created, or creates it. IsInitialized checks for
 * it without triggering a load.
 */
using UnityEngine;

public class PrefabGroupIndentifiers : IdentifiersBase
{
	public PrefabGroupIndentifiers()
	{
	}

	public static PrefabGroupIndentifiers S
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
		instance = new PrefabGroupIndentifiers();
		instance.LoadData();
	}
	private static PrefabGroupIndentifiers instance = null;

    protected override string getStorageName()
    {
		return "PrefabGroupIDs";
	}
}
