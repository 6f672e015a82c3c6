/*
 * Holds a lazily built table that maps IDs to names, loaded from "ShopIDs". S fills it on first
 * access. Reload clears and rereads it once it exists, or builds it. IsInitialized has no side
 * effects.
 */
using UnityEngine;

public class ShopIdentifiers : IdentifiersBase
{
	public ShopIdentifiers()
	{
	}

	public static ShopIdentifiers S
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
		instance = new ShopIdentifiers();
		instance.LoadData();
	}
	private static ShopIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "ShopIDs";
	}
}
