/*
 * Holds a lazily created table that maps IDs to names, read from "IAPIDs". S loads it on first
 * use. Reload clears and refills it if present, or creates it. IsInitialized never creates it.
 */
using UnityEngine;

public class IAPIdentifiers : IdentifiersBase
{
	public IAPIdentifiers()
	{
	}

	public static IAPIdentifiers S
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
		instance = new IAPIdentifiers();
		instance.LoadData();
	}
	private static IAPIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "IAPIDs";
	}
}
