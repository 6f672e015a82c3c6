/*
 * Passes once the player has picked up the item with ItemID at least TimesPicked times. The count
 * comes from the player's statistics, and both fields are saved as 32-bit integers after a version
 * byte.
 */
using System.IO;

public class ChallengeTaskFoundItemCondition : ChallengeTaskCondition, ISerializable
{
    public int ItemID = -1;
    public int TimesPicked = 1;
    
    private byte version = 0;

    public ChallengeTaskFoundItemCondition() {}

    public override bool IsConditionMet()
    {
        int pickedItemsCount = GameClient.player.PlayerStatistics.GetPickedItemsCount(ItemID);
        return pickedItemsCount >= TimesPicked;
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ItemID);
        writer.Write(TimesPicked);
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        ItemID = reader.ReadInt32();
        TimesPicked = reader.ReadInt32();
    }
}
