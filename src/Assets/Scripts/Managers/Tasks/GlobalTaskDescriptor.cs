/*
 * Describes a global task template loaded from data: its target, limits, rewards, platform
 * achievement IDs and the gates a player must pass before the task is offered. AreConditionsMet
 * checks those gates against a player, and GenerateTask turns the template into a fresh
 * GlobalTaskData. Save and Load write and read every field in one fixed binary order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class GlobalTaskDescriptor: ISerializable
{
	public int TargetObjectsCount = 0;
	public int DefaultValue = 0;
	public int TimeLimit = 0;
	public int RewardItemAmountOverride;

	public bool IsSingleShot;

	public List<GameModes> SupportedGameModesList = new List<GameModes>(3);

	public int GlobalTaskID = -1;
	public TaskTypes TaskType = TaskTypes.UNKNOWN;

	public string GameCenterID = string.Empty;
	public string GooglePlayGamesID = string.Empty;
	public string SteamID = string.Empty;

	public int TargetID = -1;

	public int RewardItemID = -1;
	public int RewardDropListID = -1;

	public int RequiredDay = -1;
	/// <summary>
	/// Holds the [min, max] player level. The range is enforced only when max is above 0.
	/// </summary>
	public int[] RequiredLevelsRange = new int[2];

	public List<int> RequiredGlobalTaskIDsList = new List<int>(1);

	public List<ActionCondition> Conditions = new List<ActionCondition>(3);
	

	public GlobalTaskDescriptor()
	{

	}

	public bool AreConditionsMet(Player player)
	{
		// Each check returns false on its first failure; for example, a range of [5,10] rejects
		// levels 4 and 11. Empty condition and prerequisite lists pass.
		if(RequiredLevelsRange[1]>0)
		{
			if(player.PlayerData.Level<RequiredLevelsRange[0] || player.PlayerData.Level>RequiredLevelsRange[1])
				return false;
		}

		if(IsSingleShot && GlobalPlayerData.S.IsGlobalTaskCompleted(GlobalTaskID))
			return false;

		// The day gate reads GameClient.player, not the player argument.
		if(GameClient.player.PlayerData.Day<RequiredDay)
			return false;

		for(int i=0; i<Conditions.Count; ++i)
		{
			if(!Conditions[i].IsConditionMet())
				return false;
		}

		if(RequiredGlobalTaskIDsList.Count>0)
		{
			for(int i=0; i<RequiredGlobalTaskIDsList.Count; ++i)
			{
				// Every listed prerequisite task must already be completed.
				if(!GlobalPlayerData.S.IsGlobalTaskCompleted(RequiredGlobalTaskIDsList[i]))
					return false;
			}

			return true;
		}

		return true;
	}
	public GlobalTaskData GenerateTask(Player player, bool bGenerateRewards = true)
	{
		GlobalTaskData globalTask = new GlobalTaskData(player);
		globalTask.ID = GlobalTaskID;
		globalTask.Type = TaskType;
		globalTask.TargetID =  TargetID;
		globalTask.TargetObjectsCount = TargetObjectsCount;
		globalTask.TimeLimit = TimeLimit;
		globalTask.RewardItemID = RewardItemID;
		globalTask.RewardItemAmountOverride = RewardItemAmountOverride;
		globalTask.CurrentAmount = DefaultValue;

		// SURVIVE tasks start counting from the days already lived. On day 5, CurrentAmount
		// becomes 4, overriding DefaultValue.
		if(TaskType==TaskTypes.SURVIVE)
			globalTask.CurrentAmount = GameClient.player.PlayerData.Day-1;

		// The chest arrives through a callback, so RewardsChest is set only once GenerateChest
		// invokes it. With bGenerateRewards false or no drop list, the task has no chest.
		if(RewardDropListID>=0 && bGenerateRewards)
		{
			player.GenerateChest(RewardDropListID, new Action<ItemsStorage>((chest)=>{
				globalTask.RewardsChest = chest;
			}));
		}

		return globalTask;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(SupportedGameModesList.Count);
		for(int i=0; i<SupportedGameModesList.Count; i++)
		{
			writer.Write((byte)SupportedGameModesList[i]);
		}

		writer.Write(GlobalTaskID);
		writer.Write((int)TaskType);
		
		writer.Write(GameCenterID);
		writer.Write(GooglePlayGamesID);
		writer.Write(SteamID);
		
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);
		writer.Write(DefaultValue);
		writer.Write(TimeLimit);
		writer.Write(IsSingleShot);
		

		writer.Write(RewardItemID);
		writer.Write(RewardItemAmountOverride);
		writer.Write(RewardDropListID);

		writer.Write(RequiredDay);
		writer.Write(RequiredLevelsRange[0]);
		writer.Write(RequiredLevelsRange[1]);

		writer.Write(RequiredGlobalTaskIDsList.Count);
		for (int i=0; i<RequiredGlobalTaskIDsList.Count; ++i)
		{
			writer.Write(RequiredGlobalTaskIDsList[i]);
		}

		writer.Write(Conditions.Count);
		for (int i = 0; i < Conditions.Count; i++)
		{
			ActionCondition conditin = Conditions[i];
			// Each condition is written after its type byte so that Load can build the matching
			// subclass through ActionConditionsFactory before reading its data.
			writer.Write((byte)conditin.Type);
			conditin.Save(writer);
		}
	}
	public void Load(BinaryReader reader)
	{
		int supportedGameModesCound = reader.ReadInt32();
		for(int i=0; i<supportedGameModesCound; ++i)
		{
			// Game modes are stored as single bytes, matching the cast in Save.
			GameModes gameMode = (GameModes)reader.ReadByte();
			SupportedGameModesList.Add(gameMode);
		}

		GlobalTaskID = reader.ReadInt32();
		TaskType = (TaskTypes)reader.ReadInt32();
		
		GameCenterID = reader.ReadString();
		GooglePlayGamesID = reader.ReadString();
		SteamID = reader.ReadString();
		
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();
		DefaultValue = reader.ReadInt32();
		TimeLimit = reader.ReadInt32();
		IsSingleShot = reader.ReadBoolean();

		RewardItemID = reader.ReadInt32();
		RewardItemAmountOverride = reader.ReadInt32();
		RewardDropListID = reader.ReadInt32();

		RequiredDay = reader.ReadInt32();
		RequiredLevelsRange[0] = reader.ReadInt32();
		RequiredLevelsRange[1] = reader.ReadInt32();
	
		RequiredGlobalTaskIDsList.Clear();
		int requiredGlobalTaskIDsListCount = reader.ReadInt32();
		for(int i=0; i<requiredGlobalTaskIDsListCount; ++i)
		{
			int taskID = reader.ReadInt32();
			RequiredGlobalTaskIDsList.Add(taskID);
		}

		Conditions.Clear();
		int conditionsCount = reader.ReadInt32();
		for(int i=0; i< conditionsCount;++i)
		{
			ActionCondition.Types type = (ActionCondition.Types)reader.ReadByte();
			ActionCondition condition = ActionConditionsFactory.CreateCondition(type);
			condition.Load(reader);
			Conditions.Add(condition);
		}
	}
}
