/*
 * Holds the tunable task-generator values and the per-level target settings as a lazily loaded
 * singleton. Save and Load write and read a flat binary record in one fixed field order, so the
 * two must change together. The per-level settings list itself is not written; Load rebuilds it
 * from the stored target identifiers. GetSettings maps a 1-based player level onto that list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class TasksGeneratorSettingsReal : ISerializable
{
	private static TasksGeneratorSettingsReal instance = null;
	/// <summary>
	/// First access creates the instance and loads it. Reload instead reuses an existing instance
	/// and loads again into it.
	/// </summary>
	public static TasksGeneratorSettingsReal S
	{
		get
		{
			if (instance == null)
			{
				instance = new TasksGeneratorSettingsReal();
				instance.LoadData();
			}

			return instance;
		}
	}

	/// <summary>
	/// Always written as 0; Load reads the byte but does not branch on it.
	/// </summary>
	private byte version { get { return 0; } }


	// common settings data
	[HideInInspector]
	public int MinTaskLevelModifier;			// this is negative number (or zero)
	[HideInInspector]
	public int BaseGoldReward = 100;
	[HideInInspector]
	public int GoldRewardLevelPower = 2;
	[HideInInspector]
	public int GoldRewardLevelMultiplier = 50;
	[HideInInspector]
	public int ExperienceRewardMultiplier = 3;

	[HideInInspector]
	public int MaxTaskLevelModifier = 5;		// this is positive number (or zero)
	/// <summary>
	/// The generator adds 1 to the maximum, so both TTL bounds can be rolled.
	/// </summary>
	[HideInInspector]
	public int MinGeneratedTaskTTL = 30;	// minutes
	[HideInInspector]
	public int MaxGeneratedTaskTTL = 120;	// minutes

	[HideInInspector]
	public int DeathPenalty = 50;				// percents of reward

	/// <summary>
	/// Entry i is one level's target identifier, and it feeds LevelTargetSettingsList[i], which
	/// serves player level i + 1.
	/// </summary>
	[HideInInspector]
	public List<int> LevelTargets = new List<int>();				// target types per level

	[HideInInspector]
	public List<int> LocationsList = new List<int>();			// locations to send to players

	[HideInInspector]
	public List<LevelTargetSettingsReal> LevelTargetSettingsList = new List<LevelTargetSettingsReal>();	// per-level target settings


	public static void Reload()
	{
		if (instance == null)
		{
			instance = new TasksGeneratorSettingsReal();
		}

		instance.LoadData();
	}

	public bool LoadData()
	{
		return Useful.LoadUpdatableData("TaskGeneratorSet", "Data", this);
	}

	public void SaveData()
	{
		string path = Path.Combine(Application.dataPath, "Resources/Data/TaskGeneratorSet.bytes");

		using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate))
		{
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				Save(writer);

				writer.Close();
			}
		}
	}

	public void Save(BinaryWriter writer)
	{
		// The version byte must stay first, and every write below must match Load field for field.
		writer.Write(version);

		writer.Write(BaseGoldReward);
		writer.Write(GoldRewardLevelPower);
		writer.Write(GoldRewardLevelMultiplier);
		writer.Write(ExperienceRewardMultiplier);

		writer.Write(MinTaskLevelModifier);
		writer.Write(MaxTaskLevelModifier);
		writer.Write(MinGeneratedTaskTTL);
		writer.Write(MaxGeneratedTaskTTL);

		writer.Write(DeathPenalty);

		int count = LocationsList.Count;
		writer.Write(count);
		for (int i = 0; i < count; ++i)
		{
			writer.Write(LocationsList[i]);
		}

		// Only the identifiers are written; the per-level settings objects they refer to are
		// loaded separately in Load.
		count = LevelTargets.Count;
		writer.Write(count);
		for (int i = 0; i < count; ++i)
		{
			writer.Write(LevelTargets[i]);
		}
	}

	public void Load(BinaryReader reader)
	{
		// Clearing first makes a repeated load replace the lists instead of appending to them.
		LocationsList.Clear();
		LevelTargets.Clear();

		LevelTargetSettingsList.Clear();

		byte version = reader.ReadByte();

		BaseGoldReward = reader.ReadInt32();
		GoldRewardLevelPower = reader.ReadInt32();
		GoldRewardLevelMultiplier = reader.ReadInt32();
		ExperienceRewardMultiplier = reader.ReadInt32();

		MinTaskLevelModifier = reader.ReadInt32();
		MaxTaskLevelModifier = reader.ReadInt32();
		MinGeneratedTaskTTL = reader.ReadInt32();
		MaxGeneratedTaskTTL = reader.ReadInt32();

		DeathPenalty = reader.ReadInt32();

		int count = reader.ReadInt32();

		for (int i = 0; i < count; ++i)
		{
			int location = reader.ReadInt32();
			LocationsList.Add(location);
		}

		count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			int target = reader.ReadInt32();
			LevelTargets.Add(target);

			LevelTargetSettingsReal levelSettings = new LevelTargetSettingsReal();
			// The stored identifier is resolved through LevelTargetsIdentifiers into the value
			// handed to that level settings object's own LoadData.
			levelSettings.LoadData(LevelTargetsIdentifiers.S.GetValue(target));
			LevelTargetSettingsList.Add(levelSettings);
		}
	}

	public LevelTargetSettingsReal GetSettings(int playerLevel)
	{
		// Levels are 1-based: level 1 reads index 0. Level 0, a negative level, or any level past
		// the list's count returns null.
		playerLevel--;

		if (playerLevel < 0 || playerLevel >= LevelTargetSettingsList.Count)
		{
			return null;
		}

		return LevelTargetSettingsList[playerLevel];
	}
}
