/*
 * Rolls armor stats onto an item cloned from its base: artifact slots, durability, durability per
 * taken damage and a list of resistances, each drawn from a two-value range. Ranges of any other
 * length leave the base item's value unchanged. Save and Load use the base template format
 * followed by the three ranges and a counted list of resistance templates.
 */
using System.Collections.Generic;

[System.Serializable]
public class ArmorItemTemplate : ItemTemplate
{
    /// <summary>
    /// Integer range, inclusive at both ends: {1, 2} yields 1 or 2.
    /// </summary>
    public int[] AdditionalArtifactSlotsRange = new int[0];
    public float[] DurabilityRange = new float[0];
    public float[] DurabilityPerTakenDamageRange = new float[0];
    public List<ResistanceTemplate> ResistanceTemplatesList = new List<ResistanceTemplate>();

    public ArmorItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        ArmorItem item = (ArmorItem)generatedItem;
        if (AdditionalArtifactSlotsRange.Length == 2)
        {
            item.AdditionalArtifactSlots = CalculateParameter(AdditionalArtifactSlotsRange);
        }
        if (DurabilityRange.Length == 2)
        {
            item.Durability = CalculateParameter(DurabilityRange);
        }
        if (DurabilityPerTakenDamageRange.Length == 2)
        {
            item.DurabilityPerTakenDamage = CalculateParameter(DurabilityPerTakenDamageRange);
        }
        // A non-empty list replaces every base resistance; an empty one keeps the base item's
        // resistances.
        if (ResistanceTemplatesList.Count > 0)
        {
            item.ResistancesList.Clear();
            for (int i = 0; i < ResistanceTemplatesList.Count; i++)
            {
                ResistanceTemplate temp = ResistanceTemplatesList[i];
                Resistance res = new Resistance(temp.Type, CalculateParameter(temp.PercentRange));
                item.ResistancesList.Add(res);
            }
        }
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writeIntegerArray(writer, AdditionalArtifactSlotsRange);
        writeSingleArray(writer, DurabilityRange);
        writeSingleArray(writer, DurabilityPerTakenDamageRange);
        // The resistance count is a full Int32, unlike the single-byte lengths of the range
        // arrays.
        writer.Write(ResistanceTemplatesList.Count);
        for (int i = 0; i < ResistanceTemplatesList.Count; i++)
        {
            ResistanceTemplate temp = ResistanceTemplatesList[i];
            temp.Save(writer);
        }
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        readIntegerArray(reader, ref AdditionalArtifactSlotsRange);
        readSingleArray(reader, ref DurabilityRange);
        readSingleArray(reader, ref DurabilityPerTakenDamageRange);
        // Cleared first so loading into a used template replaces the list rather than appending to
        // it.
        ResistanceTemplatesList.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            ResistanceTemplate temp = new ResistanceTemplate();
            temp.Load(reader);
            ResistanceTemplatesList.Add(temp);
        }
    }
}
