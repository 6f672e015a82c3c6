/*
 * Holds a lazily loaded table that maps IDs to names, backed by "DropListIDs". The first use of S
 * builds it. Reload clears and refills an existing table, or builds it. IsInitialized does not
 * cause a load.
 */
using UnityEngine;

public class DropListIdentifiers : IdentifiersBase
{
	public DropListIdentifiers()
	{
	}

	public static DropListIdentifiers S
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
		instance = new DropListIdentifiers();
		instance.LoadData();
	}
	private static DropListIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "DropListIDs";
	}
}
