/*
 * Holds a shared table that maps IDs to names, read from storage named "ChallengerTaskIDs". S
 * creates and loads it on first use. Reload clears and refills an existing table, or creates it.
 * IsInitialized checks for it without loading.
 */
using UnityEngine;

public class ChallengeTaskIdentifiers : IdentifiersBase
{
	public ChallengeTaskIdentifiers()
	{
	}

	public static ChallengeTaskIdentifiers S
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
		instance = new ChallengeTaskIdentifiers();
		instance.LoadData();
	}
	private static ChallengeTaskIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "ChallengerTaskIDs";
	}
}
