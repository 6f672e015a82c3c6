/*
 * Holds the variants of one loot group and a two-value drop amount range. It picks a variant
 * either by weight or by entity ID. Save and Load write the group's header, then let each variant
 * write its own fields.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LootGroup : ISerializable
{
    byte version;

    public int[] DropAmountRange = new int[] { 1, 1 };
    public List<LootGroupVariant> VariantsList = new List<LootGroupVariant>();

    // A variant picked at random by weight
    public LootGroupVariant GetRandomVariant()
    {
        float totalWeight = 0f;
        for (int i = 0; i < VariantsList.Count; ++i)
            totalWeight += VariantsList[i].Weight;

        // Weighted pick: with weights 1 and 3 the total is 4. A choice of 2.5 drops to 1.5 after
        // the first variant and to -1.5 after the second, so the second is returned.
        float choice = Random.Range(0f, totalWeight);
        for (int i = 0; i < VariantsList.Count; ++i)
        {
            choice -= VariantsList[i].Weight;
            if (choice < 0f)
                return VariantsList[i];
        }
        // Reached when the roll equals the total or all weights are zero; an empty list gives
        // null.
        return VariantsList.Count > 0 ? VariantsList[VariantsList.Count - 1] : null;
    }

    public LootGroupVariant GetSpecificVariant(int entityID)
    {
        for (int i = 0; i < VariantsList.Count; ++i)
        {
            if (VariantsList[i].EntityID == entityID)
                return VariantsList[i];
        }
        return null;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(DropAmountRange[0]);
        writer.Write(DropAmountRange[1]);
        writer.Write(VariantsList.Count);
        for (int i = 0; i < VariantsList.Count; ++i)
            VariantsList[i].Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        var ver = reader.ReadByte();
        // Writes into the existing array, so DropAmountRange must still have two elements.
        DropAmountRange[0] = reader.ReadInt32();
        DropAmountRange[1] = reader.ReadInt32();
        VariantsList.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            var variant = new LootGroupVariant();
            variant.Load(reader);
            VariantsList.Add(variant);
        }
    }
}
