/*
 * A weighted target identifier with a versioned binary form. Its comparator orders targets by
 * ascending Weight for sorting before weighted picks.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class TargetData : ISerializable
{
  public int TargetID = -1;
  public int Weight;

  protected byte curFileVersion;

  public TargetData() { }

  public static int WeightComparator(TargetData a, TargetData b)
  {
    if (a != b)
    {
      if (a.Weight < b.Weight)
        return -1;
      else if (a.Weight > b.Weight)
        return 1;
    }

    return 0;
  }

  protected byte version { get { return 0; } }

  public virtual void Save(BinaryWriter writer)
  {
    writer.Write(version);
    writer.Write(TargetID);
    writer.Write(Weight);
  }

  public virtual void Load(BinaryReader reader)
  {
    // The version read from the data is kept in a protected field so that derived Load overrides
    // can branch on it.
    curFileVersion = reader.ReadByte();

    TargetID = reader.ReadInt32();
    Weight = reader.ReadInt32();
  }
}
