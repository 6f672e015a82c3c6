/*
 * Base type and factory for the predicates that gate challenge tasks. Each subclass checks one
 * piece of player or world state in IsConditionMet and serializes its own fields. The factory
 * turns a Types value read from data into the matching subclass and stamps that value on it, so
 * the descriptor can write it back ahead of the condition's own bytes.
 */
using UnityEngine;
using System.IO;

public abstract class ChallengeTaskCondition : ISerializable
{
    /// <summary>
    /// Written as one byte before each condition by ChallengeTaskDescriptor.Save. The enum's
    /// numeric values must stay fixed for stored data to load into the same classes.
    /// </summary>
    public Types Type;

    protected ChallengeTaskCondition() {}

    public abstract bool IsConditionMet();

    public abstract void Save(BinaryWriter writer);
    public abstract void Load(BinaryReader reader);

    public enum Types
    {
        COMPLETED_QUEST_TASK = 0,
        CURRENT_DAY,
        CURRENT_PLAYTHROUGH,
        DESTROYED_INTERACTIVE_OBJECTS,
        FOUND_ITEM,
        KILLED_MOB,
        TIME_OF_THE_DAY,
    }
}

public static class ChallengeTaskConditionsFactory
{
    public static ChallengeTaskCondition CreateCondition(ChallengeTaskCondition.Types type)
    {
        ChallengeTaskCondition condition = null;
        switch (type)
        {
            case ChallengeTaskCondition.Types.COMPLETED_QUEST_TASK:
                condition = new ChallengeTaskCompletedQuestTaskCondition();
                break;
            case ChallengeTaskCondition.Types.CURRENT_DAY:
                condition = new ChallengeTaskCurrentDayCondition();
                break;
            case ChallengeTaskCondition.Types.CURRENT_PLAYTHROUGH:
                condition = new ChallengeTaskCurrentPlaythroughCondition();
                break;
            case ChallengeTaskCondition.Types.DESTROYED_INTERACTIVE_OBJECTS:
                condition = new ChallengeTaskDestroyedInteractiveObjectCondition();
                break;
            case ChallengeTaskCondition.Types.FOUND_ITEM:
                condition = new ChallengeTaskFoundItemCondition();
                break;
            case ChallengeTaskCondition.Types.KILLED_MOB:
                condition = new ChallengeTaskKilledMobCondition();
                break;
            case ChallengeTaskCondition.Types.TIME_OF_THE_DAY:
                condition = new ChallengeTaskTimeOfTheDayCondition();
                break;
            // An unknown value only logs an error, and the method returns null.
            default:
                Debug.LogError("Failed to create condition of type " + type + " - type is unknown!");
                break;
        }

        if (condition != null)
        {
            condition.Type = type;
        }
        return condition;
    }
}
