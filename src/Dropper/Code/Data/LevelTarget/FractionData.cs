/*
 * A serialisable integer fraction, written as numerator then denominator and exposed as a float
 * value.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class FractionData : ISerializable
{
  public int Numerator = 1;
  public int Denumerator = 1;

  public FractionData(int Numerator, int Denumerator)
  {
    this.Numerator = Numerator;
    this.Denumerator = Denumerator;
  }

  /// <summary>
  /// A zero denominator yields 0 instead of dividing; for example 2/3 gives about 0.667.
  /// </summary>
  public float Value { get { return Denumerator != 0 ? 1.0f * Numerator / (float)Denumerator : 0.0f; } }

  public void Save(BinaryWriter writer)
  {
    writer.Write(Numerator);
    writer.Write(Denumerator);
  }

  public void Load(BinaryReader reader)
  {
    Numerator = reader.ReadInt32();
    Denumerator = reader.ReadInt32();
  }
}
