/*
 * Holds a single table that maps IDs to names, loaded from "DayBonusIDs". It is created on first
 * use of S. Reload clears and reloads an existing table, or creates it. IsInitialized reports
 * existence without creating anything.
 */
using UnityEngine;

public class DayBonusIdentifiers : IdentifiersBase
{
	public DayBonusIdentifiers()
	{
	}

	public static DayBonusIdentifiers S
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
		instance = new DayBonusIdentifiers();
		instance.LoadData();
	}
	private static DayBonusIdentifiers instance = null;

    protected override string getStorageName()
    {
        return "DayBonusIDs";
	}
}
