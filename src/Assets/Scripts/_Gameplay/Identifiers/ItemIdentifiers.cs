/*
 * Holds a shared table that maps IDs to names, stored under "ItemIDs". S loads it on first access.
 * Reload clears and rereads the table once it exists, or creates it. IsInitialized reports without
 * loading.
 */
using UnityEngine;

public class ItemIdentifiers : IdentifiersBase
{
	public ItemIdentifiers()
	{
	}

	public static ItemIdentifiers S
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
		instance = new ItemIdentifiers();
		instance.LoadData();
	}
	private static ItemIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "ItemIDs";
	}
}
