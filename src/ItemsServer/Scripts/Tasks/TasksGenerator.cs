/*
 * Builds a randomly rolled contract task for a player from the per-level settings held by the
 * TasksGeneratorSettingsReal singleton. GenerateTask follows a chain of lookups: level settings,
 * then a dispersion roll that picks task type and difficulty, then per-type settings, then target
 * data. It returns null with a logged error as soon as any link is missing. It then fills in
 * amounts, expiry, level, rewards and IDs, and calls generateSubTasks to add optional extra
 * conditions. The subtask type list is one static list that each call shuffles in place, so its
 * order is state shared between calls.
 */
using System;
using UnityEngine;

public static class TasksGenerator
{
	private static BetterList<SubTaskData.Types> subTaskTypesList = buildSubTaskTypesList();

	private static BetterList<SubTaskData.Types> buildSubTaskTypesList()
	{
		return new BetterList<SubTaskData.Types>
		{
			SubTaskData.Types.FAST_COMPLETION,
			SubTaskData.Types.FORBID_ITEMS_USAGE,
			SubTaskData.Types.NO_DAMAGE_FROM_BOTS,
			SubTaskData.Types.NO_DIRECT_DAMAGE,
		};
	}


	public static int GetContractsLimit(Player player)
	{
		LevelTargetSettingsReal settings = TasksGeneratorSettingsReal.S.GetSettings(player.PlayerData.Level);

		// Returns 0 when the player's level has no settings entry; GetSettings maps level 1 to the
		// first entry.
		return settings != null ? settings.TasksDispersionSettings.ContractsLimit : 0;
	}


	public static TaskData GenerateTask(Player player, int locationID)
	{
		int playerLevel = player.PlayerData.Level;

		TasksGeneratorSettingsReal tasksGeneratorSettings = TasksGeneratorSettingsReal.S;
		LevelTargetSettingsReal levelSettings = tasksGeneratorSettings.GetSettings(playerLevel);

		if (levelSettings == null)
		{
			Debug.LogError("Failed to generate task for player level " + playerLevel +
					" - invalid task generator settings for level " + playerLevel + "!");
			return null;
		}

		TasksDispersionData tasksDispersionData = levelSettings.TasksDispersionSettings.GetDispersionData();

		if (tasksDispersionData == null)
		{
			Debug.LogError("Failed to generate task for player level " + playerLevel +
					" - invalid task dispersion settings for level" + playerLevel + "!");
			return null;
		}

		LevelTargetSettingsData taskSettings = levelSettings.GetTaskSettings(tasksDispersionData.TaskType);

		if (taskSettings == null)
		{
			Debug.LogError("Failed to generate task for player level " + playerLevel +
					" - invalid task settings for task type " + tasksDispersionData.TaskType);
			return null;
		}

		TaskTargetData targetData = taskSettings.GetTargetData();

		if (targetData == null)
		{
			Debug.LogError("Failed to generate task for player level " + playerLevel +
					" - failed to get target data for task type " + tasksDispersionData.TaskType);
			return null;
		}

		TaskData task = new TaskData(null, locationID, tasksDispersionData.TaskType, targetData.TargetID,
				UnityEngine.Random.Range(targetData.MinAmount, targetData.MaxAmount));
		task.IsGenerated = true;
		// The +1 makes the TTL maximum reachable, because integer Random.Range excludes its upper
		// bound. With 30 and 120, the expiry lands 30 to 120 minutes after server time.
		task.ContractBoardExpirationDate = Shared.ServerTime.S.DateTime.AddMinutes(
				UnityEngine.Random.Range(tasksGeneratorSettings.MinGeneratedTaskTTL,
						tasksGeneratorSettings.MaxGeneratedTaskTTL + 1));

		// Difficulty always equals the numeric value of DifficultyType. A level 10 player rolling
		// a value of 2 gets a level 12 task with difficulty 2.
		task.Level = player.PlayerData.Level + (int)tasksDispersionData.DifficultyType;
		task.Difficulty = task.Level - player.PlayerData.Level;

		task.TimeLimit = taskSettings.RandomTimeLimit;

		task.LocalizationKey = taskSettings.GetRandomLocalizationKey(targetData);

		generateSubTasks(player, levelSettings, taskSettings, task);

		if (taskSettings.RewardLootGroupID != -1)
		{
			// The chest is stored through a callback, so RewardsData.Chest is set only when
			// GenerateChest invokes it.
			player.GenerateChest(taskSettings.RewardLootGroupID, delegate(ItemsStorage chest) {
				task.RewardsData.Chest = chest;
			});
		}

		task.SubTaskRewardPercent = taskSettings.SubTaskRewardPercent;

		task.BaseExperienceReward = task.Level * tasksGeneratorSettings.ExperienceRewardMultiplier;
		// With the default values, a level 12 task gives 100 + 12^2 * 50 = 7300 gold and 12 * 3 =
		// 36 experience. Math.Pow is truncated to int before the multiply.
		task.BaseGoldReward = tasksGeneratorSettings.BaseGoldReward +
				(int)Math.Pow(task.Level, tasksGeneratorSettings.GoldRewardLevelPower) *
				tasksGeneratorSettings.GoldRewardLevelMultiplier;

		if (task.Type == TaskTypes.KILL_MOB && targetData.IsSpecial)
		{
			task.IsSpecialFetchTask = true;
		}

		task.ServerID = player.Account.GetNewTaskServerID();

		return task;
	}


	private static void generateSubTasks(Player player, LevelTargetSettingsReal levelSettings,
			LevelTargetSettingsData taskSettings, TaskData task)
	{
		float probability = taskSettings.SubTaskProbabilityFactor;

		// A factor of 0 yields no subtasks. A factor of 1 or more skips every roll below, so every
		// type is tried.
		if (probability == 0)
		{
			return;
		}

		// Shuffling first means the early-stop roll favours no fixed subtask type.
		subTaskTypesList.Shuffle();

		for (int i = 0; i < subTaskTypesList.size; ++i)
		{
			if (probability < 1 && UnityEngine.Random.value > probability)
			{
				// subtask not generated, however, as probability doesn't change, the next ones won't be generated either
				break;
			}

			SubTaskData subTask = new SubTaskData();
			subTask.ServerID = player.Account.GetNewTaskServerID();
			subTask.Type = subTaskTypesList[i];

			switch (subTask.Type)
			{
			case SubTaskData.Types.FAST_COMPLETION:

				float factor = taskSettings.RandomTaskTimeCompletionFactor;

				if (factor == 0)
				{
					// continue skips the Add at the end of the loop, so this type is dropped but
					// later types still get their roll.
					continue;
				}

				// For example, a TimeLimit of 60 and a factor of 0.5 give 30 minutes.
				subTask.FastTaskCompletionMinutes = Mathf.RoundToInt(task.TimeLimit * factor);

				break;

			case SubTaskData.Types.FORBID_ITEMS_USAGE:

				ForbiddenItemData forbiddenItemData = levelSettings.ForbiddenItemsSettings.GetData();

				if (forbiddenItemData == null || forbiddenItemData.ItemType == Item.Types.UNKNOWN)
				{
					continue;
				}

				subTask.ForbiddenItemUsageType = forbiddenItemData.ItemType;
				subTask.IsMeleeWeaponUsageForbidden = forbiddenItemData.IsMeleeWeapon;

				break;
			}

			// The two damage types have no case and are added with only their type and ID set.
			task.SubTasks.Add(subTask);
		}
	}
}
