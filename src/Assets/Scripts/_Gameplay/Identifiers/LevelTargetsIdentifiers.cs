/*
 * Holds the lazily loaded "LevelTargetsIDs" table, like the other identifier singletons, with two
 * differences. An exception during the first load is logged and swallowed, which leaves an empty
 * map. SaveData writes the table back to disk using the base Save layout.
 */
using UnityEngine;
using System.IO;

public class LevelTargetsIdentifiers : IdentifiersBase
{
	public LevelTargetsIdentifiers()
	{
	}

	public static LevelTargetsIdentifiers S
	{
		get
		{
			if (instance == null)
				createInstance();
			return instance;
		}
	}
    
    public void RemoveByID(int id)
    {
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
    public void SaveData()
    {
        // Application.dataPath is the project's Assets folder in the editor, so the target is
        // <Assets>/Resources/Data/LevelTargetsIDs.bytes.
        string fullPath = Path.Combine(Application.dataPath, "Resources/Data/" + getStorageName()+".bytes");
        using (FileStream fileStream = new FileStream(fullPath, FileMode.OpenOrCreate))
        {
            using (BinaryWriter writer = new BinaryWriter(fileStream))
            {
                Save(writer);
                writer.Close();
            }
        }
    }

    private static void createInstance()
	{
		instance = new LevelTargetsIdentifiers();
        try
        {
            instance.LoadData();
        }
        catch
        {
            Debug.LogError("probably file does not exist");
        }
        
        
	}
	private static LevelTargetsIdentifiers instance = null;

    protected override string getStorageName()
    {
		return "LevelTargetsIDs";
	}

    public int AddNewItem(string path)
    {
        return -1;
    }
}
