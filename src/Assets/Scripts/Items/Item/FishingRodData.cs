/*
 * Holds fishing rod tuning: chances for a bite, a poisonous fish, a large fish and weeds, plus a
 * bite delay range. It clones field by field and writes a version byte followed by the values.
 * Load reads WeedProbability only from data whose version is 1 or more.
 */
using UnityEngine;
using System.IO;

public class FishingRodData : ISerializable
{
    public int FishBiteProbability;

    public int PoisonousFishProbability;

    public int LargeFishProbability;

    public int WeedProbability;

    public float MinBiteDelay;

    public float MaxBiteDelay;

    /// <summary>
    /// Save writes this first; Load stores the read byte in a local of the same name, so this field
    /// stays 1.
    /// </summary>
    private byte version = 1;

    public FishingRodData()
    {
    }

    public FishingRodData Clone()
    {
        // version is not copied; the new instance gets 1 from its initializer.
        return new FishingRodData()
        {
            FishBiteProbability = this.FishBiteProbability,
            PoisonousFishProbability = this.PoisonousFishProbability,
            LargeFishProbability = this.LargeFishProbability,
            WeedProbability = this.WeedProbability,
            MinBiteDelay = this.MinBiteDelay,
            MaxBiteDelay = this.MaxBiteDelay
        };
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(FishBiteProbability);
        writer.Write(PoisonousFishProbability);
        writer.Write(LargeFishProbability);
        writer.Write(WeedProbability);
        writer.Write(MinBiteDelay);
        writer.Write(MaxBiteDelay);
    }

    public virtual void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();

        FishBiteProbability = reader.ReadInt32();
        PoisonousFishProbability = reader.ReadInt32();
        LargeFishProbability = reader.ReadInt32();
        // Older data without the weed chance leaves WeedProbability at its current value, 0 on a
        // new instance, and the delays are read next.
        if (version >= 1)
        {
            WeedProbability = reader.ReadInt32();
        }
        MinBiteDelay = reader.ReadSingle();
        MaxBiteDelay = reader.ReadSingle();
    }
}
