/*
 * Holds a lazily built table that maps IDs to names, backed by "CharacterIDs" data. The first call
 * to S loads it. Reload clears and rereads the table once it exists, or builds it otherwise.
 * IsInitialized never triggers loading.
 */
using UnityEngine;

public class CharactersIdentifiers : IdentifiersBase
{
	public CharactersIdentifiers()
	{
	}

	public static CharactersIdentifiers S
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
		instance = new CharactersIdentifiers();
		instance.LoadData();
	}
	private static CharactersIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "CharacterIDs";
	}
}
