/*
 * Pairs a damage type with an integer percent and serializes them as a version byte, a one-byte
 * type and a four-byte int. Load reads them back in the same order. The parameterless constructor
 * leaves Type at NOTYPE and Percent at 0 until Load or a caller sets them.
 */
using UnityEngine;
using System.IO;

public class Resistance: ISerializable 
{
    public Debuffs.DamageType Type = Debuffs.DamageType.NOTYPE;
    public int Percent;

    private byte version = 0;

    public Resistance()
    { }

    public Resistance(Debuffs.DamageType type, int percent)
    {
        Type = type;
        Percent = percent;
    }

    #region Stream

    /// <summary>
    /// Save data
    /// </summary>
    /// <param name="writer">Writer</param>
    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        // The enum is narrowed to one byte, and Load casts that byte back, so both methods must
        // agree on this width.
        writer.Write((byte)Type);
        writer.Write(Percent);
    }

    /// <summary>
    /// Load data
    /// </summary>
    /// <param name="reader">Binary reader</param>
    public void Load(BinaryReader reader)
    {
        byte subVersion = reader.ReadByte();

        Type = (Debuffs.DamageType)reader.ReadByte();
        Percent = reader.ReadInt32();
    }

    #endregion
}
