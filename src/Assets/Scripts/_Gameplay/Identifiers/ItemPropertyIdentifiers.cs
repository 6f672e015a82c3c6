/*
 * Holds a single lazily built table that maps IDs to names, backed by "ItemPropertyIDs". The first
 * use of S loads it. Reload clears and refills an existing table, or builds it. IsInitialized does
 * not trigger creation.
 */
using UnityEngine;

public class ItemPropertyIdentifiers : IdentifiersBase
{
	public ItemPropertyIdentifiers()
	{
	}

	public static ItemPropertyIdentifiers S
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
		instance = new ItemPropertyIdentifiers();
		instance.LoadData();
	}
	private static ItemPropertyIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "ItemPropertyIDs";
	}
}
