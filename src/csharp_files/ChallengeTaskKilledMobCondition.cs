/*
 * Passes once the player's statistics show at least KillsCount kills of the mob with MobID. Both
 * fields are serialized as 32-bit integers after a version byte.
 */
using System.IO;

public class ChallengeTaskKilledMobCondition : ChallengeTaskCondition, ISerializable
{
    public int MobID = -1;
    public int KillsCount = 1;

    private byte version = 0;

    public ChallengeTaskKilledMobCondition() {}

    public override bool IsConditionMet()
    {
        int mobKills = GameClient.player.PlayerStatistics.GetMobKillsCount(MobID);
        return mobKills >= KillsCount;
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(MobID);
        writer.Write(KillsCount);
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        MobID = reader.ReadInt32();
        KillsCount = reader.ReadInt32();
    }
}
