/*
 * Passes while the player's day counter lies in DaysRange, inclusive at both ends. For example,
 * {3, 5} matches days 3, 4 and 5.
 */
using System.IO;

public class ChallengeTaskCurrentDayCondition : ChallengeTaskCondition, ISerializable
{
    public int[]  DaysRange = new int[2];

    private byte version = 0;

    public ChallengeTaskCurrentDayCondition() {}

    public override bool IsConditionMet()
    {
        int currentDay = GameClient.player.PlayerData.Day;
        return  currentDay >= DaysRange[0] &&
                currentDay <= DaysRange[1];
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)DaysRange.Length);
        for (int i = 0; i < DaysRange.Length; ++i)
        {
            writer.Write(DaysRange[i]);
        }
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        byte count = reader.ReadByte();
        // Load sizes the array from the stream, but IsConditionMet reads indices 0 and 1, so
        // stored data needs at least two entries.
        DaysRange = new int[count];
        for (int i = 0; i < count; ++i)
        {
            DaysRange[i] = reader.ReadInt32();
        }
    }
}
