/*
 * Holds a shared table that maps IDs to names, read from "AnomalyIDs". S creates and loads it on
 * first use, and IsInitialized checks for it without creating it. Reload clears and rereads an
 * existing table, or creates a new one.
 */
using UnityEngine;

public class AnomalyIdentifiers : IdentifiersBase
{
	public AnomalyIdentifiers()
	{
	}

	public static AnomalyIdentifiers S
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
		instance = new AnomalyIdentifiers();
		instance.LoadData();
	}
	private static AnomalyIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "AnomalyIDs";
	}
}
