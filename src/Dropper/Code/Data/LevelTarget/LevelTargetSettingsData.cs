/*
 * Describes how tasks of one kind are generated: a time-limit range, a sub-task chance and reward
 * share, candidate completion-time fractions, localization key pools and a weighted list of
 * targets. Save and Load use the same fixed field order, with each list written as a count
 * followed by its elements. Random helpers draw a time limit, a localization key and a completion
 * factor. GetTargetData picks a target by weight, sorting and totalling the list on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class LevelTargetSettingsData : ISerializable
{
  public int MinTimeLimit = 10;
  public int MaxTimeLimit = 30;
  public int SubTaskProbabilityPercent = 50;
  public int SubTaskRewardPercent = 25;
  public int RewardLootGroupID;

  /// <summary>
  /// The default candidates are one half and two thirds; Load clears them before reading the stored
  /// ones.
  /// </summary>
  public List<FractionData> TaskTimeCompletionFractions = new List<FractionData>() { new FractionData(1, 2), new FractionData(2, 3) };
  public List<string> TaskLocalizationKeys = new List<string>();
  public List<string> SpecialTaskLocalizationKeys = new List<string>();
  public List<TaskTargetData> TargetsList = new List<TaskTargetData>();

  float totalWeight;

  bool AreWeightsValid { get; set; }

  /// <summary>
  /// Converts the percentage to a 0..1 factor and clamps values out of range, so 50 gives 0.5 and
  /// 150 gives 1.
  /// </summary>
  public float SubTaskProbabilityFactor { get { return Mathf.Clamp01(SubTaskProbabilityPercent / 100.0f); } }
  /// <summary>
  /// Integer Random.Range excludes its upper bound, hence MaxTimeLimit + 1 so both ends can be
  /// drawn; with 10 and 30, any value from 10 to 30 is possible.
  /// </summary>
  public int RandomTimeLimit { get { return MinTimeLimit == MaxTimeLimit ? MinTimeLimit : UnityEngine.Random.Range(MinTimeLimit, MaxTimeLimit + 1); } }

  byte version { get { return 0; } }

  public void Save(BinaryWriter writer)
  {
    writer.Write(version);
    writer.Write(MinTimeLimit);
    writer.Write(MaxTimeLimit);
    writer.Write(SubTaskProbabilityPercent);
    writer.Write(SubTaskRewardPercent);

    int elementsCount = TaskTimeCompletionFractions.Count;
    writer.Write(elementsCount);

    for (int i = 0; i < elementsCount; i++)
      TaskTimeCompletionFractions[i].Save(writer);

    elementsCount = TaskLocalizationKeys.Count;
    writer.Write(elementsCount);

    for (int i = 0; i < elementsCount; i++)
      writer.Write(TaskLocalizationKeys[i]);

    elementsCount = SpecialTaskLocalizationKeys.Count;
    writer.Write(elementsCount);

    for (int i = 0; i < elementsCount; i++)
      writer.Write(SpecialTaskLocalizationKeys[i]);

    elementsCount = TargetsList.Count;
    writer.Write(elementsCount);

    for (int i = 0; i < elementsCount; i++)
      TargetsList[i].Save(writer);

    // RewardLootGroupID comes last, after the target records, and Load reads it at the same
    // position.
    writer.Write(RewardLootGroupID);
  }

  public void Load(BinaryReader reader)
  {
    // Lists are cleared first so a reload replaces, rather than appends to, the defaults and any
    // previous data.
    TaskTimeCompletionFractions.Clear();
    TaskLocalizationKeys.Clear();
    SpecialTaskLocalizationKeys.Clear();
    TargetsList.Clear();

    byte curFileVersion = reader.ReadByte();
    MinTimeLimit = reader.ReadInt32();
    MaxTimeLimit = reader.ReadInt32();
    SubTaskProbabilityPercent = reader.ReadInt32();
    SubTaskRewardPercent = reader.ReadInt32();

    int elementsCount = reader.ReadInt32();
    for (int i = 0; i < elementsCount; i++)
    {
      // Placeholder values; Load overwrites both ints straight away.
      FractionData taskTimeCompletionFraction = new FractionData(0, 0);
      taskTimeCompletionFraction.Load(reader);

      TaskTimeCompletionFractions.Add(taskTimeCompletionFraction);
    }

    elementsCount = reader.ReadInt32();
    for (int i = 0; i < elementsCount; i++)
    {
      string localizationKey = reader.ReadString();
      TaskLocalizationKeys.Add(localizationKey);
    }

    elementsCount = reader.ReadInt32();
    for (int i = 0; i < elementsCount; i++)
    {
      string localizationKey = reader.ReadString();
      SpecialTaskLocalizationKeys.Add(localizationKey);
    }

    elementsCount = reader.ReadInt32();
    for (int i = 0; i < elementsCount; i++)
    {
      TaskTargetData taskTargetData = new TaskTargetData();
      taskTargetData.Load(reader);

      TargetsList.Add(taskTargetData);
    }

    RewardLootGroupID = reader.ReadInt32();
  }

  public string GetRandomLocalizationKey(TaskTargetData data)
  {
    // Special targets draw from their own key pool. An empty pool yields an empty string rather
    // than indexing.
    List<string> localizationKeys = data.IsSpecial ? SpecialTaskLocalizationKeys : TaskLocalizationKeys;

    if (localizationKeys.Count == 0)
      return String.Empty;

    int randomIndex = UnityEngine.Random.Range(0, localizationKeys.Count);
    return localizationKeys[randomIndex];
  }

  /// <summary>
  /// Picks one stored fraction uniformly and clamps its value into 0..1, so 3/2 gives 1 and a zero
  /// denominator gives 0. With no fractions it returns 0.
  /// </summary>
  public float RandomTaskTimeCompletionFactor
  {
    get
    {
      if (TaskTimeCompletionFractions.Count == 0)
        return 0.0f;

      int randomIndex = UnityEngine.Random.Range(0, TaskTimeCompletionFractions.Count);
      FractionData taskTimeCompletionFraction = TaskTimeCompletionFractions[randomIndex];

      return Mathf.Clamp01(taskTimeCompletionFraction.Value);
    }
  }

  /// <summary>
  /// Weighted pick over TargetsList: weights 2, 3 and 5 total 10 and give sectors ending at 0.2,
  /// 0.5 and 1.0, so a roll of 0.45 returns the weight-3 target. A zero total falls back to a
  /// uniform pick. The list must be non-empty.
  /// </summary>
  public TaskTargetData GetTargetData()
  {
    // The total and the sort order are computed once and cached for the lifetime of this instance.
    if (!AreWeightsValid)
    {
      AreWeightsValid = true;

      calculateTotalWeight();
      TargetsList.Sort(TaskTargetData.WeightComparator);
    }

    if (totalWeight == 0)
    {
      int randomIndex = UnityEngine.Random.Range(0, TargetsList.Count);
      return TargetsList[randomIndex];
    }

    float random = UnityEngine.Random.Range(0.0f, 1.0f);
    float sectorStart = 0;
    float sectorEnd = 0;

    for (int i = 0; i < TargetsList.Count; ++i)
    {
      TaskTargetData taskTargetData = TargetsList[i];
      sectorEnd = sectorStart + 1.0f * (float)taskTargetData.Weight / totalWeight;

      if (random >= sectorStart && random <= sectorEnd)
        return taskTargetData;
      else
        sectorStart = sectorEnd;
    }

    // Covers a roll that lands just past the last sector end through float rounding; it returns
    // the lowest-weight target.
    return TargetsList[0];
  }

  void calculateTotalWeight()
  {
    totalWeight = 0;

    for (int i = 0; i < TargetsList.Count; ++i)
      totalWeight += TargetsList[i].Weight;
  }
}
