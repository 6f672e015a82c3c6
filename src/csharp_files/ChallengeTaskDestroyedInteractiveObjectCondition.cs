/*
 * Passes once the player's lifetime statistic for the chosen kind of interactive object reaches
 * CasualtiesCount. Bushes, grass, mushrooms, rocks and trees each map to their own counter.
 * EntityType is stored as one byte, followed by the count as a 32-bit integer.
 */
using UnityEngine;
using System.IO;

public class ChallengeTaskDestroyedInteractiveObjectCondition : ChallengeTaskCondition, ISerializable
{
    public EntityController.EntityTypes EntityType = EntityController.EntityTypes.BUSH;
    public int CasualtiesCount = 1;

    private byte version = 0;

    public ChallengeTaskDestroyedInteractiveObjectCondition() {}

    public override bool IsConditionMet()
    {
        int destroyedObjectsCount = 0;
        switch (EntityType)
        {
            case EntityController.EntityTypes.BUSH:
                destroyedObjectsCount = GameClient.player.PlayerStatistics.TotalDestroyedBushes;
                break;
            case EntityController.EntityTypes.GRASS:
                destroyedObjectsCount = GameClient.player.PlayerStatistics.TotalGrassPicked;
                break;
            case EntityController.EntityTypes.MUSHROOM:
                destroyedObjectsCount = GameClient.player.PlayerStatistics.TotalDestroyedMushrooms;
                break;
            case EntityController.EntityTypes.ROCK:
                destroyedObjectsCount = GameClient.player.PlayerStatistics.TotalCrushedRocks;
                break;
            case EntityController.EntityTypes.TREE:
                destroyedObjectsCount = GameClient.player.PlayerStatistics.TotalChoppedTrees;
                break;
            // Any other entity type logs an error and leaves the count at 0, so the condition then
            // passes only if CasualtiesCount is 0 or less.
            default:
                Debug.LogError("Unknown entity type " + EntityType + "!");
                break;
        }
        return destroyedObjectsCount >= CasualtiesCount;
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)EntityType);
        writer.Write(CasualtiesCount);
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        EntityType = (EntityController.EntityTypes)reader.ReadByte();
        CasualtiesCount = reader.ReadInt32();
    }
}
