/*
 * Groups the dispersion, item-target, mob-target and forbidden-item settings into one record that
 * is written to or read from binary data. SaveData writes into the project's
 * Resources/Data/LevelTargets folder. LoadData hands this object to Useful.LoadUpdatableData under
 * a remembered name. Load rebuilds each section in the same order Save writes them.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class LevelTargetSettingsReal : ISerializable
{
  public TasksDispersionSettingsData TasksDispersionSettings = new TasksDispersionSettingsData();
  public LevelTargetSettingsData ItemTargetsSettings = new LevelTargetSettingsData();
  public LevelTargetSettingsData MobTargetsSettings = new LevelTargetSettingsData();
  public ForbiddenItemSettings ForbiddenItemsSettings = new ForbiddenItemSettings();

  [NonSerialized]
  string loadName = string.Empty;

  byte version { get { return 0; } }

  public void SaveData(string saveName)
  {
    string fullPath = System.IO.Path.Combine(Application.dataPath, "Resources/Data/LevelTargets/" + saveName + ".bytes");

    using (FileStream fs = new FileStream(fullPath, FileMode.OpenOrCreate))
    {
      using (BinaryWriter writer = new BinaryWriter(fs))
      {
        Save(writer);
        writer.Close();
      }
    }
  }

  /// <summary>
  /// Remembers the name so the parameterless overload can reload the same data later.
  /// </summary>
  public bool LoadData(string name)
  {
    loadName = name;
    return LoadData();
  }

  public bool LoadData()
  {
    return Useful.LoadUpdatableData("LevelTargets/" + loadName, "Data", this);
  }

  public void Save(BinaryWriter writer)
  {
    writer.Write(version);

    TasksDispersionSettings.Save(writer);
    ItemTargetsSettings.Save(writer);
    MobTargetsSettings.Save(writer);
    ForbiddenItemsSettings.Save(writer);
  }

  public void Load(BinaryReader reader)
  {
    byte curFileVersion = reader.ReadByte();

    // Each section is replaced with a fresh instance before loading. This matters for
    // ForbiddenItemSettings, whose Load appends, and it also drops any cached weight totals.
    TasksDispersionSettings = new TasksDispersionSettingsData();
    TasksDispersionSettings.Load(reader);

    ItemTargetsSettings = new LevelTargetSettingsData();
    ItemTargetsSettings.Load(reader);

    MobTargetsSettings = new LevelTargetSettingsData();
    MobTargetsSettings.Load(reader);

    ForbiddenItemsSettings = new ForbiddenItemSettings();
    ForbiddenItemsSettings.Load(reader);
  }

  /// <summary>
  /// Maps a task type to its settings. Any type other than FIND_ITEM or KILL_MOB returns null, so
  /// callers must check.
  /// </summary>
  public LevelTargetSettingsData GetTaskSettings(TaskTypes taskType)
  {
    LevelTargetSettingsData levelTargetSettings = null;

    switch (taskType)
    {
      case TaskTypes.FIND_ITEM:
        levelTargetSettings = ItemTargetsSettings;
        break;
      case TaskTypes.KILL_MOB:
        levelTargetSettings = MobTargetsSettings;
        break;
    }

    return levelTargetSettings;
  }
}
