/*
 * Generates explosive items that always stack, rolling seven values from two-value float ranges:
 * activation delay, explosion damage, damage delay, blast force and three blast sound values. Each
 * range is checked on its own, so a range whose length is not two leaves only that base value in
 * place. Save and Load append the ranges after the base template fields in declaration order.
 */
using UnityEngine;

public class ExplosiveItemTemplate : ItemTemplate
{
    /// <summary>
    /// Each range is {min, max} for a float roll; e.g. {0.5, 1.5} can give 1.2.
    /// </summary>
    public float[] ActivationDelayRange = new float[0];
    public float[] ExplosionDamageRange = new float[0];
    public float[] DamageDelayRange = new float[0];
    public float[] BlastForceRange = new float[0];
    public float[] BlastSoundRangeRange = new float[0];
    public float[] BlastSoundAgressionPointsRange = new float[0];
    public float[] BlastSoundMemoryTimeRange = new float[0];

    public ExplosiveItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        ExplosiveItem item = (ExplosiveItem)generatedItem;
        item.AlwaysStacks = true;
        // The ranges are empty by default, so a fresh template changes none of these values until
        // ranges are set or loaded.
        if (ActivationDelayRange.Length == 2)
        {
            item.ActivationDelay = CalculateParameter(ActivationDelayRange);
        }
        if (ExplosionDamageRange.Length == 2)
        {
            item.ExplosionDamage = CalculateParameter(ExplosionDamageRange);
        }
        if (DamageDelayRange.Length == 2)
        {
            item.DamageDelay = CalculateParameter(DamageDelayRange);
        }
        if (BlastForceRange.Length == 2)
        {
            item.BlastForce = CalculateParameter(BlastForceRange);
        }
        if (BlastSoundRangeRange.Length == 2)
        {
            item.BlastSoundRange = CalculateParameter(BlastSoundRangeRange);
        }
        if (BlastSoundAgressionPointsRange.Length == 2)
        {
            item.BlastSoundAgressionPoints = CalculateParameter(BlastSoundAgressionPointsRange);
        }
        if (BlastSoundMemoryTimeRange.Length == 2)
        {
            item.BlastSoundMemoryTime = CalculateParameter(BlastSoundMemoryTimeRange);
        }
    }

    /// <summary>
    /// Each array is written as a one-byte length followed by Singles; Load must use the same
    /// order.
    /// </summary>
    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writeSingleArray(writer, ActivationDelayRange);
        writeSingleArray(writer, ExplosionDamageRange);
        writeSingleArray(writer, DamageDelayRange);
        writeSingleArray(writer, BlastForceRange);
        writeSingleArray(writer, BlastSoundRangeRange);
        writeSingleArray(writer, BlastSoundAgressionPointsRange);
        writeSingleArray(writer, BlastSoundMemoryTimeRange);
    }

    /// <summary>
    /// Replaces each array with a new one of the stored length.
    /// </summary>
    public override void Load(System.IO.BinaryReader reader)
    {
        base.Load(reader);
        readSingleArray(reader, ref ActivationDelayRange);
        readSingleArray(reader, ref ExplosionDamageRange);
        readSingleArray(reader, ref DamageDelayRange);
        readSingleArray(reader, ref BlastForceRange);
        readSingleArray(reader, ref BlastSoundRangeRange);
        readSingleArray(reader, ref BlastSoundAgressionPointsRange);
        readSingleArray(reader, ref BlastSoundMemoryTimeRange);
    }
}
