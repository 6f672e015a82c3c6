/*
 * Passes once the local player's data reports the quest task with QuestTaskID as completed. The ID
 * is serialized as a 32-bit integer after a version byte.
 */
using System.IO;

public class ChallengeTaskCompletedQuestTaskCondition : ChallengeTaskCondition, ISerializable
{
    public int QuestTaskID = -1;

    private byte version = 0;

    public ChallengeTaskCompletedQuestTaskCondition() {}

    public override bool IsConditionMet()
    {
        return GameClient.player.PlayerData.IsQuestTaskCompleted(QuestTaskID);
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(QuestTaskID);
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        QuestTaskID = reader.ReadInt32();
    }
}
