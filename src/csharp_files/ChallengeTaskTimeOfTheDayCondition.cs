/*
 * Passes while DayController's current hour lies in HoursRange, inclusive at both ends. Ranges do
 * not wrap, so {22, 2} never matches.
 */
using System.IO;

public class ChallengeTaskTimeOfTheDayCondition : ChallengeTaskCondition, ISerializable
{
    public int[]  HoursRange = new int[2];

    private byte version = 0;

    public ChallengeTaskTimeOfTheDayCondition() {}

    public override bool IsConditionMet()
    {
        int currentHour = DayController.S.CurrentHour;
        return  currentHour >= HoursRange[0] &&
                currentHour <= HoursRange[1];
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)HoursRange.Length);
        for (int i = 0; i < HoursRange.Length; ++i)
        {
            writer.Write(HoursRange[i]);
        }
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        byte count = reader.ReadByte();
        // The array takes its length from the stream, yet IsConditionMet reads indices 0 and 1, so
        // stored data needs at least two entries.
        HoursRange = new int[count];
        for (int i = 0; i < count; ++i)
        {
            HoursRange[i] = reader.ReadInt32();
        }
    }
}
