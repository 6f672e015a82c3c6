/*
 * Serves a lazily loaded, process-wide array of per-day bonus data read from the "Bonuses" data.
 * Index lookups clamp past the end to the last day, and Reload refreshes the data in place.
 */
using System.IO;
using UnityEngine;

public class DayBonusesData : ISerializable
{
    public DayData[] DayBonuses = new DayData[0];

	private static DayBonusesData instance = null;
	public static DayBonusesData S
	{
		get
		{
			if (instance == null) createInstance();
		    return instance;
		}
	}

	public static void Reload()
	{
		// Load assigns a new array, so reloading an existing instance needs no clearing first.
		if (instance != null) instance.LoadData();
		else createInstance();
    }

	private static void createInstance()
	{
		instance = new DayBonusesData();
		instance.LoadData();
	}

	public DayData this[int i]
	{
		get
		{
		    // An empty table or a negative index yields null, so callers must check for null.
		    if (DayBonuses.Length <= 0 || i < 0)
		    {
                return null;
            }
		    if (i < DayBonuses.Length)
		    {
                return DayBonuses[i];
            }
            // Days beyond the table reuse the last entry; with 3 entries, index 5 returns
            // DayBonuses[2].
            return DayBonuses[DayBonuses.Length - 1];
        }
	}

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("Bonuses", "Data", this);
	}

    public void Save(BinaryWriter writer)
    {
        writer.Write(DayBonuses.Length);
        for (int i = 0; i < DayBonuses.Length; i++)
        {
            DayData dayBonus = DayBonuses[i];
            // Each element is saved directly, so every slot must be non-null.
            dayBonus.Save(writer);
        }   
    }

    public void Load(BinaryReader reader)
    {
        int len = reader.ReadInt32();
        DayBonuses = new DayData[len];
        for (int i = 0; i < len; i++)
        {
            DayData dayBonus = new DayData();
            dayBonus.Load(reader);
            DayBonuses[i] = dayBonus;
        }
    }
}
