/*
 * Holds a shared table that maps IDs to names, read from "DebuffIDs". S loads it on first access.
 * Reload empties and rereads it when present, or creates it. IsInitialized checks for it without
 * side effects.
 */
using UnityEngine;

public class DebuffIdentifiers : IdentifiersBase
{
	public DebuffIdentifiers()
	{
	}

	public static DebuffIdentifiers S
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
		instance = new DebuffIdentifiers();
		instance.LoadData();
	}
	private static DebuffIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "DebuffIDs";
	}
}
