/*
 * Holds a list of levels for each stat name, loaded through Useful.LoadUpdatableData on the first
 * use of S. It maps a stat value to a level index, or to a 0–1 position within the stat's
 * threshold range. Reload loads again into the existing instance, and Load clears the map first,
 * so the new data replaces the old. Save and Load share one layout: version, stat count, then for
 * each stat its name, level count and four fields per level.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

// The levels of every artifact stat: the stat value that reaches a level, and what the level gives
public class AllArtifactsStats : ISerializable
{
    public class StatLevel
    {
        public float Threshold;   // stat value from which the level holds
        public float Amount;      // multiplier applied to the artifact's effect
        public long Price;        // added to the artifact's price
        public float ATime;       // added to the artifact's activation period
    }

    private static AllArtifactsStats instance = null;
    public static AllArtifactsStats S
    {
        get
        {
            if (instance == null)
                createInstance();
            return instance;
        }
    }

    public static void Reload()
    {
        if (instance != null)
            instance.LoadData();
        else
            createInstance();
    }

    private static void createInstance()
    {
        instance = new AllArtifactsStats();
        instance.LoadData();
    }

    private byte version;

    // Levels by stat (see SingleSkillDescription.Stat), in increasing thresholds
    public Dictionary<string, List<StatLevel>> StatsMap = new Dictionary<string, List<StatLevel>>();

    private bool LoadData()
    {
        return Useful.LoadUpdatableData("ArtifactStats", "Data", this);
    }

    /// <summary>
    /// Returns null both for an unknown stat and for one with no levels, so callers may index
    /// levels[0] on any non-null result.
    /// </summary>
    public List<StatLevel> GetLevels(string stat)
    {
        List<StatLevel> levels = null;
        return StatsMap.TryGetValue(stat, out levels) && levels.Count > 0 ? levels : null;
    }

    /// <summary>
    /// Gives the index of the last level whose threshold is at most value, stepping up while the
    /// next threshold is still reached. Values below the first threshold give 0. With thresholds 0,
    /// 10 and 25, value 12 gives 1, value 25 gives 2 and value -5 gives 0.
    /// </summary>
    public static int GetLevelIndex(List<StatLevel> levels, float value)
    {
        int index = 0;
        while (index + 1 < levels.Count && levels[index + 1].Threshold <= value)
            ++index;
        return index;
    }

    public TransmutationData TransmutationDataFromAmounts(string stat, float current, float next)
    {
        TransmutationData data = new TransmutationData();
        List<StatLevel> levels = GetLevels(stat);
        if (levels == null)
            return data;

        float min = levels[0].Threshold;
        float range = levels[levels.Count - 1].Threshold - min;
        data.CurLevel = GetLevelIndex(levels, current);
        data.NextLevel = GetLevelIndex(levels, next);
        // Gives the value's position between the first and last thresholds, clamped to 0–1. With
        // thresholds 0 and 25, a value of 12 gives 0.48. With a single level the range is 0 and
        // the position is 1.
        data.Current = range > 0f ? Mathf.Clamp01((current - min) / range) : 1f;
        data.Next = range > 0f ? Mathf.Clamp01((next - min) / range) : 1f;
        return data;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(StatsMap.Count);
        foreach (var kvp in StatsMap)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value.Count);
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                StatLevel level = kvp.Value[i];
                writer.Write(level.Threshold);
                writer.Write(level.Amount);
                writer.Write(level.Price);
                writer.Write(level.ATime);
            }
        }
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVersion = reader.ReadByte();
        StatsMap.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            string stat = reader.ReadString();
            List<StatLevel> levels = new List<StatLevel>();
            for (int levelsCount = reader.ReadInt32(), j = 0; j < levelsCount; j++)
            {
                StatLevel level = new StatLevel();
                level.Threshold = reader.ReadSingle();
                level.Amount = reader.ReadSingle();
                level.Price = reader.ReadInt64();
                level.ATime = reader.ReadSingle();
                levels.Add(level);
            }
            StatsMap.Add(stat, levels);
        }
    }
}
