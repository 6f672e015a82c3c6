/*
 * Static definition of one challenge task loaded from data: its task type and target, how many
 * times, the time limit, the gating conditions and the rewards. AreConditionsMet decides whether a
 * player is eligible. GenerateTask copies the task fields into a fresh ChallengeTaskData with an
 * absolute deadline. Save and Load define the binary layout, writing each condition's type byte
 * ahead of its payload so Load can rebuild the right subclass through the factory.
 */
using UnityEngine;
using System.Collections.Generic;
using Shared;
using System.IO;
using System.Linq;

public class ChallengeTaskDescriptor : ISerializable
{
    public int ID = -1;
    public TaskTypes TaskType = TaskTypes.UNKNOWN;
    public int TargetID = -1;
    public int TargetObjectsCount;
    public float TargetSkillPointsModifier = 1.0f;
    public float ActivationDelay;
    public float TimeLimit;
    public bool IsSingleShot;
    public bool CanBeCompletedPrematurely;
    public List<ChallengeTaskCondition> Conditions = new List<ChallengeTaskCondition>(3);
    public List<ChallengeTaskReward> RewardsList = new List<ChallengeTaskReward>(3);

    private byte version = 0;

    public bool AreConditionsMet(Player player)
    {
        // A single-shot task that is already completed is never offered again. Otherwise every
        // condition must pass, and an empty list passes.
        if (IsSingleShot && player.PlayerData.IsChallengeTaskCompleted(ID)) return false;

        for (int i = 0; i < Conditions.Count; i++)
        {
            if (!Conditions[i].IsConditionMet()) return false;
        }
        return true;
    }

    public ChallengeTaskData GenerateTask(Player player)
    {
        // CompletionTime is absolute: a TimeLimit of 60 at Time.time 100 gives 160, and a limit of
        // 0 or less gives 0, meaning no deadline.
        return new ChallengeTaskData(player)
        {
            ID = ID,
            Type = TaskType,
            TargetID = TargetID,
            TargetObjectsCount = TargetObjectsCount,
            TargetSkillPointsModifier = TargetSkillPointsModifier,
            CanBeCompletedPrematurely = CanBeCompletedPrematurely,
            CompletionTime = TimeLimit > 0.0f ? Time.time + TimeLimit : 0.0f
        };
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ID);
        writer.Write((int)TaskType);
        writer.Write(TargetID);
        writer.Write(TargetObjectsCount);
        writer.Write(TargetSkillPointsModifier);
        writer.Write(ActivationDelay);
        writer.Write(TimeLimit);
        writer.Write(IsSingleShot);
        writer.Write(CanBeCompletedPrematurely);
        // List counts here are 32-bit integers, unlike the one-byte counts inside the conditions.
        writer.Write(Conditions.Count);
        for (int i = 0; i < Conditions.Count; ++i)
        {
            var condition = Conditions[i];
            // The type byte must come first because Load reads it to choose which class to create.
            writer.Write((byte)condition.Type);
            condition.Save(writer);
        }
        writer.Write(RewardsList.Count);
        for (int i = 0; i < RewardsList.Count; ++i)
        {
            RewardsList[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        ID = reader.ReadInt32();
        TaskType = (TaskTypes)reader.ReadInt32();
        TargetID = reader.ReadInt32();
        TargetObjectsCount = reader.ReadInt32();
        TargetSkillPointsModifier = reader.ReadSingle();
        ActivationDelay = reader.ReadSingle();
        TimeLimit = reader.ReadSingle();
        IsSingleShot = reader.ReadBoolean();
        CanBeCompletedPrematurely = reader.ReadBoolean();
        Conditions.Clear();
        int conditionsCnt = reader.ReadInt32();
        for (int i = 0; i < conditionsCnt; ++i)
        {
            ChallengeTaskCondition.Types conditionT = (ChallengeTaskCondition.Types)reader.ReadByte();
            // The factory returns null for an unknown type byte, so the stream must contain only
            // known condition types.
            ChallengeTaskCondition condition = ChallengeTaskConditionsFactory.CreateCondition(conditionT);
            condition.Load(reader);
            Conditions.Add(condition);
        }
        RewardsList.Clear();
        int rewardsCnt = reader.ReadInt32();
        for (int i = 0; i < rewardsCnt; ++i)
        {
            ChallengeTaskReward reward = new ChallengeTaskReward();
            reward.Load(reader);
            RewardsList.Add(reward);
        }
    }
}
