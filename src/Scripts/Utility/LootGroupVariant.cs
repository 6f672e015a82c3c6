/*
 * One weighted entry of a loot group: which entity it gives, from which source and in what amount
 * range. Save and Load use the same field order.
 */
using System.IO;

public class LootGroupVariant : ISerializable
{
    // Where the variant's entity is described
    public enum SourceTypes
    {
        SHOPS = 0,
        TEMPLATES,
        ARTIFACTS,
        LIMITS,
        XSOLLA
    }

    protected byte version { get { return 0; } }

    public int EntityID = -1;
    public SourceTypes SourceType = SourceTypes.SHOPS;
    public int[] EntityAmountRange = new int[] { 1, 1 };
    /// <summary>
    /// Relative weight used by LootGroup.GetRandomVariant.
    /// </summary>
    public float Weight = 1f;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(EntityID);
        // The source type is stored as one byte, so its values must stay below 256.
        writer.Write((byte)SourceType);
        writer.Write(EntityAmountRange[0]);
        writer.Write(EntityAmountRange[1]);
        writer.Write(Weight);
    }

    public void Load(BinaryReader reader)
    {
        var ver = reader.ReadByte();
        EntityID = reader.ReadInt32();
        SourceType = (SourceTypes)reader.ReadByte();
        EntityAmountRange[0] = reader.ReadInt32();
        EntityAmountRange[1] = reader.ReadInt32();
        Weight = reader.ReadSingle();
    }
}
