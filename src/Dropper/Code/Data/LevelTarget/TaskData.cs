/*
 * Extends BaseTaskData with a player task's location, difficulty, base rewards, localization key
 * and sub-tasks. Reading State can promote an active task to COMPLETED once the collected amount
 * reaches the target count. That path and the setter both complete active sub-tasks and notify the
 * player's tasks manager. Tick fails expired tasks and otherwise ticks each sub-task. Save and
 * Load extend the base record with a fixed field order, and some fields appear only for certain
 * task types or for generated tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TaskData : BaseTaskData
{
  public int LocationID = -1;
  public int UserIndex;
  public int Level;
  public int Difficulty;
  public int SubTaskRewardPercent;
  public int BaseExperienceReward;
  public int BaseGoldReward;
  public bool WasPlayerNotified;
  public bool IsSpecialFetchTask;
  public bool HasPlayerDiedAfterCompletion;

  public List<SubTaskData> SubTasks = new List<SubTaskData>();
  public string LocalizationKey = string.Empty;
  public TaskRewardsData RewardsData = new TaskRewardsData();

  string description = string.Empty;
  byte innerVersion;
  /// <summary>
  /// State changes reach tasksManager through this; both constructors set it.
  /// </summary>
  public Player player;

  public TaskData(Player player)
  {
    this.player = player;
  }

  public TaskData(Player player, int locationID, TaskTypes type, int targetID = -1, int targetObjectsCount = 0)
  {
    this.player = player;

    LocationID = locationID;
    Type = type;
    TargetID = targetID;
    TargetObjectsCount = targetObjectsCount;
  }

  public bool IsReported { get; set; }  // if was report info about task already 

  public bool IsGenerated { get; set; }
  public DateTime ContractBoardExpirationDate { get; set; }

  public override States State
  {
    get
    {
      // Completion is detected lazily on read: a task with a positive target count whose amount
      // has reached it, such as 5 of 5 kills, switches to COMPLETED here. Because state is set
      // before notifying, later reads skip this block.
      if (state == BaseTaskData.States.ACTIVE && TargetObjectsCount > 0 && CurrentAmount >= TargetObjectsCount)
      {
        state = States.COMPLETED;
        completeSubTasks();

        if (HUD.Instance != null)
          HUD.Instance.ShowMessage(new HUD.MessageData(this, 0, false), false);

        player.tasksManager.OnTaskCompleted(this);
      }

      return state;
    }

    set
    {
      // Setting the same state again does nothing, so completion and failure handlers run once per
      // transition.
      if (state != value)
      {
        state = value;

        if (HUD.Instance != null)
          HUD.Instance.ShowMessage(new HUD.MessageData(this, 0, false), false);

        if (state == BaseTaskData.States.COMPLETED)
        {
          completeSubTasks();
          player.tasksManager.OnTaskCompleted(this);
        }
        else if (state == BaseTaskData.States.FAILED)
          player.tasksManager.OnTaskFailed(this);
      }
    }
  }

  public override bool HasTimeLimit { get { return true; } }

  public int CompletedSubTasksCount
  {
    get
    {
      int res = 0;

      for (int i = 0; i < SubTasks.Count; ++i)
      {
        SubTaskData subTask = SubTasks[i];
        if (subTask.State == States.COMPLETED)
          res++;
      }

      return res;
    }
  }

  protected override bool IsTargetSourcesCollectionAllowed()
  {
    return !IsSpecialFetchTask;
  }

  public override string Description
  {
    get
    {
      // Built once and cached. Recovery tasks use their own key with a 1-based number; other tasks
      // fill placeholders in the text for LocalizationKey. A task with neither leaves the cache
      // empty.
      if (description.Length == 0)
      {
        if (Type == TaskTypes.RECOVER_INVENTORY)
        {
          description = Locale.Instance.Get("Task/InventoryRecovery").Replace("{RecoveryTaskNumber}", (this.UserIndex + 1).ToString());
        }
        else if (LocalizationKey.Length > 0)
        {
          LocationData locationData = LocationsManager.S[LocationID];
          string hilightColor = NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor);
          string difficultyString = Locale.Instance.Get("Task/Difficulty/" + Difficulty);

          string targetName = string.Empty;
          string timeValue = string.Empty;

          // TimeLimit is taken as minutes and shown as hours:minutes, so 90 gives "1:30".
          // TimeSpan.Hours excludes whole days, so 1500 gives "1:00".
          var time = TimeSpan.FromMinutes(TimeLimit);
          timeValue = time.Hours + ":" + time.Minutes.ToString("00");

          switch (Type)
          {
            case TaskTypes.FIND_ITEM:
              targetName = Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(TargetID));
              break;
            case TaskTypes.KILL_MOB:
              targetName = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(TargetID));
              break;
          }

          // Names are wrapped in NGUI colour tags. A type without a case leaves the target name
          // empty and unwrapped.
          if (targetName.Length > 0)
            targetName = "[" + hilightColor + "]" + targetName + "[-]";

          string targetCount = "[" + hilightColor + "]" + TargetObjectsCount + "[-]";
          string locationName = "[" + hilightColor + "]" + locationData.Title + "[-]";

          // Literal "\n" sequences in the localized text become real line breaks.
          description = Locale.Instance.Get(LocalizationKey)
                                       .Replace("{Difficulty}", difficultyString)
                                       .Replace("{Experience}", BaseExperienceReward.ToString())
                                       .Replace("{Gold}", BaseGoldReward.ToString())
                                       .Replace("{LocationID}", locationName)
                                       .Replace("{TargetID}", targetName)
                                       .Replace("{TargetCount}", targetCount)
                                       .Replace("{TimeLimit}", timeValue)
                                            .Replace("\\n", "\n");
        }
      }

      return description;
    }
  }

  /// <summary>
  /// Difficulty 1 maps to EASY, 3 to HARD, and any other value, including 2, to NORMAL.
  /// </summary>
  public override int GetDifficultyPhase()
  {
    DifficultyTypes result = DifficultyTypes.NORMAL;

    if (Difficulty == 1)
      result = DifficultyTypes.EASY;
    else if (Difficulty == 3)
      result = DifficultyTypes.HARD;

    return (int)result;
  }

  /// <summary>
  /// Returns the first sub-task matching both the type and the state, or null.
  /// </summary>
  public SubTaskData GetSubTask(SubTaskData.Types subTaskType, States state)
  {
    for (int i = 0; i < SubTasks.Count; ++i)
    {
      SubTaskData subTask = SubTasks[i];

      if (subTask.Type == subTaskType && subTask.State == state)
        return subTask;
    }

    return null;
  }

  /// <summary>
  /// Each completed sub-task adds SubTaskRewardPercent of the base: gold 200 at 25 percent with 2
  /// completed gives 200 + 200*25*2/100 = 300. Products are taken in long and divided with integer
  /// truncation. Dying after completion then scales money, but not experience, by the DeathPenalty
  /// percentage.
  /// </summary>
  public void RefreshRewards()
  {
    RewardsData.Money = BaseGoldReward + (long)BaseGoldReward * (long)SubTaskRewardPercent * CompletedSubTasksCount / 100L;
    RewardsData.Experience = BaseExperienceReward + (long)BaseExperienceReward * (long)SubTaskRewardPercent * CompletedSubTasksCount / 100L;

    if (HasPlayerDiedAfterCompletion)
      RewardsData.Money = RewardsData.Money * TasksGeneratorSettingsReal.S.DeathPenalty / 100L;
  }

  /// <summary>
  /// Reading State here may first complete the task. An expired active task fails, which also skips
  /// the sub-task checks.
  /// </summary>
  public void Tick()
  {
    if (State == BaseTaskData.States.ACTIVE)
    {
      if (IsExpired)
        State = BaseTaskData.States.FAILED;
      else
      {
        for (int i = 0; i < SubTasks.Count; ++i)
        {
          SubTaskData subTask = SubTasks[i];
          subTask.Tick(this);
        }
      }
    }
  }

  /// <summary>
  /// Only sub-tasks still ACTIVE become COMPLETED; failed ones stay failed, which affects
  /// CompletedSubTasksCount and the rewards.
  /// </summary>
  void completeSubTasks()
  {
    for (int i = 0; i < SubTasks.Count; ++i)
    {
      SubTaskData subTask = SubTasks[i];

      if (subTask.State == States.ACTIVE)
        subTask.State = BaseTaskData.States.COMPLETED;
    }
  }

  public override void Save(BinaryWriter writer)
  {
    base.Save(writer);

    writer.Write(innerVersion);
    writer.Write(IsGenerated);
    writer.Write(Level);
    writer.Write(Difficulty);
    writer.Write(LocalizationKey);

    // The expiration date is written as ticks only for generated tasks, and Load reads it under
    // the same flag.
    if (IsGenerated)
      writer.Write(ContractBoardExpirationDate.Ticks);

    writer.Write(LocationID);
    writer.Write(UserIndex);

    // A type-dependent flag follows. Load relies on base.Load having restored Type first, so it
    // takes the same branch.
    if (Type == TaskTypes.FIND_ITEM)
      writer.Write(IsSpecialFetchTask);
    else if (Type == TaskTypes.RECOVER_INVENTORY)
      writer.Write(WasPlayerNotified);

    writer.Write(HasPlayerDiedAfterCompletion);
    writer.Write(SubTaskRewardPercent);
    writer.Write(BaseExperienceReward);
    writer.Write(BaseGoldReward);

    int subTasksCount = SubTasks.Count;
    writer.Write(subTasksCount);

    for (int i = 0; i < subTasksCount; ++i)
      SubTasks[i].Save(writer);

    RewardsData.Save(writer);
  }

  public override void Load(BinaryReader reader)
  {
    base.Load(reader);

    byte curVersion = reader.ReadByte();
    IsGenerated = reader.ReadBoolean();
    Level = reader.ReadInt32();
    Difficulty = reader.ReadInt32();
    LocalizationKey = reader.ReadString();

    if (IsGenerated)
    {
      long ticks = reader.ReadInt64();
      ContractBoardExpirationDate = new DateTime(ticks);
    }

    LocationID = reader.ReadInt32();
    UserIndex = reader.ReadInt32();

    if (Type == TaskTypes.FIND_ITEM)
      IsSpecialFetchTask = reader.ReadBoolean();
    else if (Type == TaskTypes.RECOVER_INVENTORY)
      WasPlayerNotified = reader.ReadBoolean();

    HasPlayerDiedAfterCompletion = reader.ReadBoolean();
    SubTaskRewardPercent = reader.ReadInt32();
    BaseExperienceReward = reader.ReadInt32();
    BaseGoldReward = reader.ReadInt32();

    // Loaded sub-tasks are appended to the existing list.
    int subTasksCount = reader.ReadInt32();
    for (int i = 0; i < subTasksCount; ++i)
    {
      SubTaskData subTask = new SubTaskData();
      subTask.Load(reader);

      SubTasks.Add(subTask);
    }

    RewardsData.Load(reader);
  }
}
