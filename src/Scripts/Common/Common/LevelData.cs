/*
 * Holds the experience threshold and rewards for one level and streams them in a fixed order that
 * Load must read back identically.
 */
using System.IO;

public class LevelData : ISerializable
{
    private byte version;
    /// <summary>
    /// Defaults to -1 and is written last in the stream.
    /// </summary>
    public int ItemRewardsDropListID = -1;
    public long NeededExperience;
    public int SkillPoints;
    public long ExperienceReward;
    public long SoftCurrencyReward;
    public long HardCurrencyReward;

    public LevelData()
    {

    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(NeededExperience);
        writer.Write(SkillPoints);
        writer.Write(ExperienceReward);
        writer.Write(SoftCurrencyReward);
        writer.Write(HardCurrencyReward);
        writer.Write(ItemRewardsDropListID);
    }

    public void Load(BinaryReader reader)
    {
        // The version byte is read so the later fields line up, but it does not change what is
        // read.
        byte loadedVer = reader.ReadByte();
        NeededExperience = reader.ReadInt64();
        SkillPoints = reader.ReadInt32();
        ExperienceReward = reader.ReadInt64();
        SoftCurrencyReward = reader.ReadInt64();
        HardCurrencyReward = reader.ReadInt64();
        ItemRewardsDropListID = reader.ReadInt32();
    }
}
