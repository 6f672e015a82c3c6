/*
 * Holds a single lazily loaded table that maps IDs to names, backed by "QuestZoneIDs". The first
 * access through S loads it. Reload clears and rereads it when present, or builds it.
 * IsInitialized does not load.
 */
using UnityEngine;

public class QuestZoneIdentifiers : IdentifiersBase
{
	public QuestZoneIdentifiers()
	{
	}

	public static QuestZoneIdentifiers S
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
		instance = new QuestZoneIdentifiers();
		instance.LoadData();
	}
	private static QuestZoneIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "QuestZoneIDs";
	}
}
