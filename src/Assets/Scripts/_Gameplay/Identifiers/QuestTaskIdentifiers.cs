/*
 * Holds a shared table that maps IDs to names, stored under "QuestTaskIDs". S builds and loads it
 * on first use. Reload clears and refills the existing table, or creates it. IsInitialized never
 * creates it.
 */
using UnityEngine;

public class QuestTaskIdentifiers : IdentifiersBase
{
	public QuestTaskIdentifiers()
	{
	}

	public static QuestTaskIdentifiers S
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
		instance = new QuestTaskIdentifiers();
		instance.LoadData();
	}
	private static QuestTaskIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "QuestTaskIDs";
	}
}
