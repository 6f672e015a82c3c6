/*
 * Keeps a list of forbidden-item entries and stores it as a version byte, a count and each entry's
 * own record. It also picks one entry at random, with a chance proportional to its Weight. The
 * first pick computes the weight total and sorts the list once, and later picks reuse both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class ForbiddenItemSettings : ISerializable
{
  public List<ForbiddenItemData> ForbiddenItemsList = new List<ForbiddenItemData>();

  float totalWeight;

  bool AreWeightsValid { get; set; }

  byte version { get { return 0; } }

  public void Save(BinaryWriter writer)
  {
    writer.Write(version);

    int elementsCount = ForbiddenItemsList.Count;
    writer.Write(elementsCount);

    for (int i = 0; i < elementsCount; ++i)
      ForbiddenItemsList[i].Save(writer);
  }

  /// <summary>
  /// Appends to the existing list rather than replacing it, so loading into a non-empty instance
  /// keeps the old entries.
  /// </summary>
  public void Load(BinaryReader reader)
  {
    byte addedVerion = reader.ReadByte();

    int elementsCount = reader.ReadInt32();
    for (int i = 0; i < elementsCount; ++i)
    {
      ForbiddenItemData forbiddenItemData = new ForbiddenItemData();
      forbiddenItemData.Load(reader);

      ForbiddenItemsList.Add(forbiddenItemData);
    }
  }

  /// <summary>
  /// Weights 1 and 3 give a total of 4; after sorting, the first entry covers [0, 0.25] and the
  /// second (0.25, 1], so a roll of 0.6 returns the weight-3 entry. If every weight is zero, each
  /// entry is equally likely. The list must not be empty.
  /// </summary>
  public ForbiddenItemData GetData()
  {
    // AreWeightsValid is private and only set here, so entries added after the first call keep the
    // earlier total and order.
    if (!AreWeightsValid)
    {
      AreWeightsValid = true;

      calculateTotalWeight();
      ForbiddenItemsList.Sort(ForbiddenItemData.WeightComparator);
    }

    if (totalWeight == 0)
    {
      int randomIndex = UnityEngine.Random.Range(0, ForbiddenItemsList.Count);
      return ForbiddenItemsList[randomIndex];
    }

    float random = UnityEngine.Random.Range(0.0f, 1.0f);
    float sectorStart = 0;
    float sectorEnd = 0;

    for (int i = 0; i < ForbiddenItemsList.Count; ++i)
    {
      ForbiddenItemData forbiddenItemData = ForbiddenItemsList[i];
      sectorEnd = sectorStart + 1.0f * (float)forbiddenItemData.Weight / totalWeight;

      if (random >= sectorStart && random <= sectorEnd)
        return forbiddenItemData;
      else
        sectorStart = sectorEnd;
    }

    // Reached only if float rounding leaves the roll past the last sector end; it returns the
    // lowest-weight entry.
    return ForbiddenItemsList[0];
  }

  void calculateTotalWeight()
  {
    totalWeight = 0;

    for (int i = 0; i < ForbiddenItemsList.Count; ++i)
      totalWeight += ForbiddenItemsList[i].Weight;
  }
}
