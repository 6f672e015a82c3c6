/*
 * Rolls six timing and sound values for a siren item, each from its own two-value float range, and
 * marks the item as always stacking. A range whose length is not exactly two leaves the matching
 * base value untouched, so a template can set only some of them. Save and Load append the six
 * ranges after the base fields in one fixed order.
 */
using UnityEngine;

[System.Serializable]
public class SirenItemTemplate : ItemTemplate
{
    /// <summary>
    /// Each range is {min, max}; e.g. {2, 5} gives a random float from 2 to 5.
    /// </summary>
    public float[] ActivationDelayRange = new float[0];
    public float[] TTLRange = new float[0];
    public float[] AINotificationPeriodRange = new float[0];
    public float[] SoundRangeRange = new float[0];
    public float[] AgressionPointsRange = new float[0];
    public float[] SoundMemoryTimeRange = new float[0];

    public SirenItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        SirenItem item = (SirenItem)generatedItem;
        item.AlwaysStacks = true;
        // Each value is rolled independently of the others.
        if (ActivationDelayRange.Length == 2)
        {
            item.ActivationDelay = CalculateParameter(ActivationDelayRange);
        }
        if (TTLRange.Length == 2)
        {
            item.TTL = CalculateParameter(TTLRange);
        }
        if (AINotificationPeriodRange.Length == 2)
        {
            item.AINotificationPeriod = CalculateParameter(AINotificationPeriodRange);
        }
        if (SoundRangeRange.Length == 2)
        {
            item.SoundRange = CalculateParameter(SoundRangeRange);
        }
        if (AgressionPointsRange.Length == 2)
        {
            item.AgressionPoints = CalculateParameter(AgressionPointsRange);
        }
        if (SoundMemoryTimeRange.Length == 2)
        {
            item.SoundMemoryTime = CalculateParameter(SoundMemoryTimeRange);
        }
    }

    /// <summary>
    /// The order must match Load exactly, because the ranges carry no names in the stream.
    /// </summary>
    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writeSingleArray(writer, ActivationDelayRange);
        writeSingleArray(writer, TTLRange);
        writeSingleArray(writer, AINotificationPeriodRange);
        writeSingleArray(writer, SoundRangeRange);
        writeSingleArray(writer, AgressionPointsRange);
        writeSingleArray(writer, SoundMemoryTimeRange);
    }

    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        readSingleArray(reader, ref ActivationDelayRange);
        readSingleArray(reader, ref TTLRange);
        readSingleArray(reader, ref AINotificationPeriodRange);
        readSingleArray(reader, ref SoundRangeRange);
        readSingleArray(reader, ref AgressionPointsRange);
        readSingleArray(reader, ref SoundMemoryTimeRange);
    }
}
