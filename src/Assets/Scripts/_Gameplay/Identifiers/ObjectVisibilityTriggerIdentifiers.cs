/*
 * Holds a single table that maps IDs to names, loaded from storage named
 * "ObjectVisibilityTriggerIDs". It is built and filled the first time S is read. Reload clears and
 * refills an existing table, or builds it otherwise. IsInitialized only reports whether it exists.
 */
using UnityEngine;

public class ObjectVisibilityTriggerIdentifiers : IdentifiersBase
{
	public ObjectVisibilityTriggerIdentifiers()
	{
	}

	public static ObjectVisibilityTriggerIdentifiers S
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
		instance = new ObjectVisibilityTriggerIdentifiers();
		instance.LoadData();
	}
	private static ObjectVisibilityTriggerIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "ObjectVisibilityTriggerIDs";
	}
}
