/*
 * Holds a shared table that maps IDs to names, read from "RecipeIDs". S creates it on first use.
 * Reload clears and reloads an existing table, or creates it if absent. IsInitialized reports
 * without loading.
 */
using UnityEngine;

public class RecipeIdentifiers : IdentifiersBase
{
	public RecipeIdentifiers()
	{
	}

	public static RecipeIdentifiers S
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
		instance = new RecipeIdentifiers();
		instance.LoadData();
	}
	private static RecipeIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "RecipeIDs";
	}
}
