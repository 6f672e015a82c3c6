/*
 * Holds a single shared table that maps IDs to names, stored under "AnomalyPropertyIDs". It is
 * built and loaded lazily by S. IsInitialized reports whether it exists without triggering a load.
 * Reload either clears and refills it or builds it for the first time.
 */
using UnityEngine;

public class AnomalyPropertiesIndentirifers : IdentifiersBase
{
	public AnomalyPropertiesIndentirifers()
	{
	}

	public static AnomalyPropertiesIndentirifers S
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
		instance = new AnomalyPropertiesIndentirifers();
		instance.LoadData();
	}
	private static AnomalyPropertiesIndentirifers instance = null;

    protected override string getStorageName()
    {
		return "AnomalyPropertyIDs";
	}
}
