/*
 * Plain record of one challenge reward: its kind, an amount and an ID. It is serialized as a
 * version byte, a type byte and two 32-bit integers, and nothing here interprets the values.
 */
using System.IO;

public class ChallengeTaskReward
{
    public RewardTypes Type;
    public int         Amount;
    public int         ID;

    private byte version = 0;

    public enum RewardTypes
    {
        ITEM,
        RECIPE,
        SKILL_POINTS,
    }

    public ChallengeTaskReward() {}

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write((byte)Type);
        writer.Write(Amount);
        writer.Write(ID);
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();

        Type = (RewardTypes)reader.ReadByte();
        Amount = reader.ReadInt32();
        ID = reader.ReadInt32();
    }
}
