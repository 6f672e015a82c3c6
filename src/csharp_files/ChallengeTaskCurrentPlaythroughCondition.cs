/*
 * Passes while the player's current playthrough number lies in PlaythroughsRange, inclusive at
 * both ends. The array is serialized with a one-byte length.
 */
using System.IO;

public class ChallengeTaskCurrentPlaythroughCondition : ChallengeTaskCondition, ISerializable
{
    public int[]  PlaythroughsRange = new int[2];

    private byte version = 0;

    public ChallengeTaskCurrentPlaythroughCondition() {}

    public override bool IsConditionMet()
    {
        // The playthrough is the death count plus one. A player with no deaths is on playthrough
        // 1, and a range of {2, 2} matches only after exactly one death.
        int currentPlaythrough = GameClient.player.PlayerStatistics.TotalDeathsCount + 1;
        return  currentPlaythrough >= PlaythroughsRange[0] &&
                currentPlaythrough <= PlaythroughsRange[1];
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)PlaythroughsRange.Length);
        for (int i = 0; i < PlaythroughsRange.Length; ++i)
        {
            writer.Write(PlaythroughsRange[i]);
        }
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        byte count = reader.ReadByte();
        // As with the day range, IsConditionMet reads two entries, so stored data needs at least
        // two.
        PlaythroughsRange = new int[count];
        for (int i = 0; i < count; ++i)
        {
            PlaythroughsRange[i] = reader.ReadInt32();
        }
    }
}
