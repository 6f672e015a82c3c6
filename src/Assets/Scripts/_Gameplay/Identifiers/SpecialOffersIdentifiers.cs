/*
 * Holds a single table that maps IDs to names, backed by "SpecialOffersIDs". It is created and
 * loaded when S is first read. Reload clears and rereads it if present, or builds it.
 * IsInitialized only reports whether it exists.
 */
using UnityEngine;

public class SpecialOffersIdentifiers : IdentifiersBase
{
	public SpecialOffersIdentifiers()
	{
	}

	public static SpecialOffersIdentifiers S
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
		instance = new SpecialOffersIdentifiers();
		instance.LoadData();
	}
	private static SpecialOffersIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "SpecialOffersIDs";
	}
}
