/*
 * Holds one item's ID and amount, and writes them to a binary stream as a version byte followed by
 * two 32-bit integers, which Load reads back in that order.
 */
using UnityEngine;
using System.IO;

public class PlayerItemData : ISerializable
{
    private byte version;
    public int ItemID = -1;
    public int Amount = 1;
    
    public PlayerItemData()
    {
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ItemID);
        writer.Write(Amount);
    }

    public void Load(BinaryReader reader)
    {
        var version = reader.ReadByte();
        ItemID = reader.ReadInt32();
        Amount = reader.ReadInt32();
    }
}
