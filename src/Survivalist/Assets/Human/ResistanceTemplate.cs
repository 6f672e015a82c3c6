/*
 * Holds a damage type and a two-value integer range, and writes them to a binary stream as a
 * version byte, the type as one byte, then both range values as four-byte ints. Load reads the
 * fields back in that same order.
 */
using System.IO;

public class ResistanceTemplate : ISerializable
{
    public Debuffs.DamageType Type = Debuffs.DamageType.NOTYPE;
    public int[] PercentRange = new int[2];

    private byte version = 0;

    #region Stream

    /// <summary>
    /// Save data
    /// </summary>
    /// <param name="writer">Writer</param>
    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        // The enum is stored in one byte and Load casts that byte back, so both methods must keep
        // this width and position.
        writer.Write((byte)Type);
        writer.Write(PercentRange[0]);
        writer.Write(PercentRange[1]);
    }

    /// <summary>
    /// Load data
    /// </summary>
    /// <param name="reader">Binary reader</param>
    public void Load(BinaryReader reader)
    {
        byte subVersion = reader.ReadByte();

        Type = (Debuffs.DamageType)reader.ReadByte();
        PercentRange[0] = reader.ReadInt32();
        PercentRange[1] = reader.ReadInt32();
    }

    #endregion
}
