/*
 * Unity component that forwards file and stream save and load calls to the LevelTargetSettingsReal
 * it holds, so the settings can sit on a scene object.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class LevelTargetSettings : MonoBehaviour, ISerializable
{
  public LevelTargetSettingsReal MySettings = new LevelTargetSettingsReal();

  public void SaveData(string saveName)
  {
    MySettings.SaveData(saveName);
  }

  public bool LoadData(string loadName)
  {
    return MySettings.LoadData(loadName);
  }

  public void Save(BinaryWriter writer)
  {
    MySettings.Save(writer);
  }

  public void Load(BinaryReader reader)
  {
    MySettings.Load(reader);
  }
}
