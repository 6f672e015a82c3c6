/*
 * Stores the base stats of one character kind plus parallel lists of damage types and damage
 * modifiers, and reads and writes them in a fixed binary order. ID is not part of the stream; the
 * owning collection supplies it.
 */
using System.IO;
using System.Collections.Generic;

public class CharacterDescription : ISerializable
{
    public int ID = -1;
    public float Strength = 10.0f;
    public float Vitality = 10.0f;
    public float Stamina = 10.0f;
    public float MaxHealth = 10.0f;

    /// <summary>
    /// DamageTypes and DamageMods are parallel lists: entry i of one pairs with entry i of the
    /// other, so they must always have the same length.
    /// </summary>
    public List<Debuffs.DamageType> DamageTypes = new List<Debuffs.DamageType>();
    public List<float> DamageMods = new List<float>();
    public int CostInSkillPoints = 0;

    public void Save(BinaryWriter writer)
    {
        writer.Write(CostInSkillPoints);
        writer.Write(Strength);
        writer.Write(Vitality);
        writer.Write(Stamina);
        writer.Write(MaxHealth);
        int count = DamageTypes.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            // Each damage type is narrowed to a single byte, so its enum values must fit in 0..255
            // to survive a round trip.
            writer.Write((byte)DamageTypes[i]);
            writer.Write(DamageMods[i]);
        }
    }

    public void Load(BinaryReader reader)
    {
        CostInSkillPoints = reader.ReadInt32();
        Strength = reader.ReadSingle();
        Vitality = reader.ReadSingle();
        Stamina = reader.ReadSingle();
        MaxHealth = reader.ReadSingle();
        // Entries are appended to the existing lists rather than replacing them, so Load expects a
        // fresh instance with empty lists.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            DamageTypes.Add((Debuffs.DamageType)reader.ReadByte());
            DamageMods.Add(reader.ReadSingle());
        }
    }
}
