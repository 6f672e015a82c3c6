/*
 * Holds a shared table that maps IDs to names, backed by "NPCIDs". The first call to S loads it.
 * Reload empties and rereads the table if it exists, or creates it. IsInitialized leaves it
 * unloaded.
 */
using UnityEngine;

public class NPCIdentifiers : IdentifiersBase
{
	public NPCIdentifiers()
	{
	}

	public static NPCIdentifiers S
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
		instance = new NPCIdentifiers();
		instance.LoadData();
	}
	private static NPCIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "NPCIDs";
	}
}
