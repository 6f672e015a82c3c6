/*
 * Provides lazily created level data: the first access to S, or Reload when nothing exists yet,
 * builds the instance and fills LevelsData from the "Levelup" data file. Reload refills an
 * existing instance, and Load replaces the whole array with as many entries as the stream's count.
 */
using System.IO;

public class LevelupData : ISerializable
{
    private byte version;
    public LevelData[] LevelsData = new LevelData[0];

    public LevelupData()
    {

    }

    private static LevelupData instance = null;
    public static LevelupData S
    {
        get
        {
            if (instance == null)
                createInstance();
            return instance;
        }
    }

    public static void Reload()
    {
        if (instance != null)
            instance.LoadData();
        else
            createInstance();
    }
    
    private static void createInstance()
    {
        instance = new LevelupData();
        instance.LoadData();
    }

    public LevelData this[int i]
    {
        // Out-of-range indexes give null instead of throwing: with 3 levels, this[3] and this[-1]
        // both return null.
        get { return (i >= 0 && i < LevelsData.Length) ? LevelsData[i] : null; }
    }


    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Levelup", "Data", this, 0);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(LevelsData.Length);
        for (int i = 0; i < LevelsData.Length; i ++)
        {
            LevelData levelData = LevelsData[i];
            levelData.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVer = reader.ReadByte();

        int Count = reader.ReadInt32();
        LevelsData = new LevelData[Count];
        for (int i = 0; i < Count; i ++)
        {
            LevelData levelData = new LevelData();
            levelData.Load(reader);
            LevelsData[i] = levelData;
        }
    }

}
