/*
 * A scene component that keeps no data of its own: every member forwards to the shared
 * TasksGeneratorSettingsReal.S singleton, so loading, saving or querying through it acts on the
 * same instance the generator reads.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class TasksGeneratorSettings : MonoBehaviour, ISerializable
{
	public TasksGeneratorSettingsReal MySettings { get { return TasksGeneratorSettingsReal.S; } }

	public bool LoadData()
	{
		return MySettings.LoadData();
	}

	public void SaveData()
	{
		MySettings.SaveData();
	}

	public void Save(BinaryWriter writer)
	{
		MySettings.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		MySettings.Load(reader);
	}

	public LevelTargetSettingsReal GetSettings(int playerLevel)
	{
		return MySettings.GetSettings(playerLevel);
	}
}
