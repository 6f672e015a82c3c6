/*
 * Holds a lazily created table that maps IDs to names, loaded from "BlueprintIDs". The first
 * access through S loads it. Reload rereads it after clearing, or creates it if it was never
 * touched. IsInitialized does not create it.
 */
using UnityEngine;

public class BlueprintIdentifiers : IdentifiersBase
{
	public BlueprintIdentifiers()
	{
	}

	public static BlueprintIdentifiers S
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
		instance = new BlueprintIdentifiers();
		instance.LoadData();
	}
	private static BlueprintIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "BlueprintIDs";
	}
}
