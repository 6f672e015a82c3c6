/*
 * Keeps the player's four kinds of tasks (plain, challenge, global and quest) and moves them
 * forward as game events arrive. Challenge, global and quest tasks each have a parallel set of
 * IDs, which refreshes use to avoid generating a task whose ID is already held. Tick is the
 * per-frame driver. It ticks plain tasks, then expires, completes and activates challenge and
 * global tasks from their descriptors, then handles expired quests. It also runs quest refreshes,
 * either on request or when a timer fires. Event handlers such as OnMobKilled or OnItemPickup
 * raise CurrentAmount on matching ACTIVE tasks. Save and Load write and read every section in one
 * fixed order, with timers stored relative to Time.time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Shared;
using UnityEngine;

/// <summary>
/// Handles player's tasks data.
/// </summary> 
public class TasksManager: ISerializable
{
    /// <summary>
    /// Serialization format version.
    /// </summary>
    protected const byte version = 1;

    /// <summary>
    /// Plain tasks. Loaded entries whose IsGenerated is set are also registered as taken on
    /// contractsBoard. Most lookups over this list filter by LocationID, and a negative location
    /// matches every task.
    /// </summary>
    private List<TaskData> tasksList = new List<TaskData>();

    /// <summary>
    /// List of player's challenge tasks including completed and expired challenge tasks.
    /// </summary>
    private List<ChallengeTaskData> challengeTasksList = new List<ChallengeTaskData>();

    /// <summary>
    /// List of player's global tasks including completed and expired global tasks.
    /// </summary>
    private List<GlobalTaskData> globalTasksList = new List<GlobalTaskData>();

    /// <summary>
    /// Set of player's quest tasks.
    /// </summary>
    private HashSet<QuestTaskData> questTasksSet = new HashSet<QuestTaskData>();

    /// <summary>
    /// ID set mirroring challengeTasksList; refreshChallengeTasks checks it so a descriptor never
    /// yields a second task with an ID already held.
    /// </summary>
    private HashSet<int> challengeTaskIDs = new HashSet<int>();
    /// <summary>
    /// ID set mirroring globalTasksList, checked by refreshGlobalTasks before generating a task for
    /// a descriptor.
    /// </summary>
    private HashSet<int> globalTaskIDs = new HashSet<int>();
    /// <summary>
    /// ID set mirroring questTasksSet; refreshQuestTasks skips any descriptor whose quest ID is
    /// still in here, and IsQuestProcessed reads only this set.
    /// </summary>
    private HashSet<int> questTaskIDs = new HashSet<int>();

    /// <summary>
    /// Challenge descriptor ID mapped to the Time.time at which that challenge becomes active.
    /// While an ID sits here, refreshChallengeTasks neither queues it again nor generates it
    /// directly.
    /// </summary>
    private Dictionary<int, float> delayedChallengeTasksMap = new Dictionary<int, float>();

    /// <summary>
    /// Map of generate quests.
    /// </summary>
    private Dictionary<int, GeneratedQuestData> generatedQuestsMap = new Dictionary<int, GeneratedQuestData>();

    /// <summary>
    /// Indicates whether player should return to village or shelter come on next story day.
    /// </summary>
    private bool bPlayerShouldReturnToBase = false;

    /// <summary>
    /// Game time until which no night messages should be shown after zone entering while hostile mobs
    /// are presented nearby.
    /// </summary>
    private float nextNightMessageShowTime = 0f;

    /// <summary>
    /// Number of completed fetch tasks not yet reported, revoked or removed;
    /// ShouldPlayerReturnToBase follows whether it is above zero.
    /// </summary>
    private int completedFetchTasks = 0;
    /// <summary>
    /// Time.time at which a delayed quest refresh fires. 0 means none is pending, which is why the
    /// zone handlers only start a refresh when it is 0.
    /// </summary>
    private float nextQuestTasksRefreshTime = 0f;
    /// <summary>
    /// Scratch list of delayed challenge IDs to drop after the dictionary enumeration ends, because
    /// a Dictionary cannot be changed while a foreach runs over it.
    /// </summary>
    private BetterList<int> tempIDsList = new BetterList<int>();

    /// <summary>
    /// Temporary list of items.
    /// </summary>
    private BetterList<Item> tempItemsList = new BetterList<Item>();

    /// <summary>
    /// Owner of all tasks: passed into every task object created here and queried for location,
    /// inventory and player data.
    /// </summary>
    public Player player;
    public ContractsBoard contractsBoard;

    /// <summary>
    /// Starts true so the first Tick runs a quest refresh. refreshQuestTasks and
    /// ProcessCustomQuestTaking clear it, but only after the refresh guard has been passed.
    /// </summary>
    public bool RefreshQuestsRequest = true;

    /// <summary>
    /// The delegate called when player's challenge tasks are changed.
    /// </summary>
    public System.Action OnChallengeTasksChanged;

    /// <summary>
    /// The delegate called when player's global tasks are changed.
    /// </summary>
    public System.Action OnGlobalTasksChanged;

    /// <summary>
    /// The delegate called when player's quest tasks are changed.
    /// </summary>
    public System.Action OnQuestTasksChanged;

    /// <summary>
    /// The delegate called when player's quest task is completed.
    /// </summary>
    public System.Action<QuestTaskData> OnQuestTaskCompletion;

    /// <summary>
    /// The delegate called when player's quest task is about to start quest delivery.
    /// </summary>
    public System.Action<QuestTaskData> OnQuestTaskDeliveryStart;

    /// <summary>
    /// The contracts board is built here for the same player and kept for the manager's lifetime;
    /// Reset and Load reuse it rather than replacing it.
    /// </summary>
    public TasksManager(Player player)
    {
        this.player = player;
        contractsBoard = new ContractsBoard(player);
    }

    /// <summary>
    /// Gets the list of tasks.
    /// </summary>
    public List<TaskData> Tasks
    {
        // Returns the live list, not a copy. Changes made through it skip the fetch counter and
        // contracts board bookkeeping that AddTask, RemoveTask and RevokeTask perform.
        get { return tasksList; }
    }

    /// <summary>
    /// Gets the list of player's challenge tasks including completed and expired challenge tasks.
    /// </summary>
    public List<ChallengeTaskData> ChallengeTasks
    {
        // Live list; adding or removing through it leaves challengeTaskIDs out of step, and
        // refreshChallengeTasks relies on that set to avoid duplicates.
        get { return challengeTasksList; }
    }

    /// <summary>
    /// Gets the list of player's global tasks including completed and expired global tasks.
    /// </summary>
    public List<GlobalTaskData> GlobalTasks
    {
        // Live list; changes made through it are not mirrored into globalTaskIDs.
        get { return globalTasksList; }
    }

    /// <summary>
    /// Gets the set of player's quest tasks.
    /// </summary>
    public HashSet<QuestTaskData> QuestTasks
    {
        // Live set; changes made through it are not mirrored into questTaskIDs, which controls
        // regeneration and IsQuestProcessed.
        get { return questTasksSet; }
    }

    /// <summary>
    /// Gets a value indicating whether player should return to village or shelter at come story day.
    /// </summary>
    public bool ShouldPlayerReturnToBase
    {
        get { return bPlayerShouldReturnToBase; }
        private set
        {
            // The backing field is written only on a real change of value, and no event is raised
            // either way.
            if (bPlayerShouldReturnToBase != value)
            {
                bPlayerShouldReturnToBase = value;
            }
        }
    }

    /// <summary>
    /// Resets tasks.
    /// </summary>
    public void Reset()
    {
        // Clears every collection, ID set and counter, but raises none of the change events, so
        // listeners must refresh themselves after a reset. RefreshQuestsRequest and
        // nextNightMessageShowTime keep their values.
        tasksList.Clear();
        challengeTasksList.Clear();
        challengeTaskIDs.Clear();
        globalTasksList.Clear();
        globalTaskIDs.Clear();
        questTasksSet.Clear();
        questTaskIDs.Clear();
        delayedChallengeTasksMap.Clear();
        generatedQuestsMap.Clear();
        bPlayerShouldReturnToBase = false;
        completedFetchTasks = 0;
        nextQuestTasksRefreshTime = 0f;

        contractsBoard.Reset();
    }

    #region Serialization

    /// <summary>
    /// Save the tasks data to the specified writer.
    /// </summary>
    /// <param name="writer">Writer.</param>
    public void Save(BinaryWriter writer)
    {
        // The version byte comes first so Load can tell which later sections exist. Every section
        // after it must be written in exactly the order Load reads it.
        writer.Write(version);

        // The contracts board section comes right after the version, so Load restores the board
        // before it clears and re-registers taken tasks.
        contractsBoard.Save(writer);

        writer.Write(completedFetchTasks);
        // Stored as time remaining, not as an absolute Time.time, because Time.time starts over
        // each session. Example: at Time.time 100 with a refresh due at 130 this writes 30. With
        // no refresh pending (0) it writes -100, which Load turns back into 0.
        writer.Write(nextQuestTasksRefreshTime - Time.time);

        writer.Write(delayedChallengeTasksMap.Count);
        foreach (var entry in delayedChallengeTasksMap)
        {
            writer.Write(entry.Key);
            // Same relative encoding: an activation due at 250 and saved at Time.time 200 is
            // written as 50.
            writer.Write(entry.Value - Time.time);
        }

        writer.Write(generatedQuestsMap.Count);
        foreach (var entry in generatedQuestsMap)
        {
            writer.Write(entry.Key);
            // The key is written first, then the data's own fields, matching the read order in
            // Load.
            entry.Value.Save(writer);
        }

        writer.Write(tasksList.Count);
        for (int index = 0; index < tasksList.Count; index++)
        {
            tasksList[index].Save(writer);
        }

        writer.Write(challengeTasksList.Count);
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            challengeTasksList[index].Save(writer);
        }

        writer.Write(globalTasksList.Count);
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            globalTasksList[index].Save(writer);
        }

        // HashSet enumeration order is not defined, so quests may be written in a different order
        // on each save. Load puts them back into a set, so their order carries no meaning.
        writer.Write(questTasksSet.Count);
        foreach (QuestTaskData questTask in questTasksSet)
        {
            questTask.Save(writer);
        }  
    }

    /// <summary>
    /// Loads the tasks data from the specified reader.
    /// </summary>
    /// <param name="reader">Reader.</param>
    public void Load(BinaryReader reader)
    {
        // Cleared before anything is read. The challenge, global and quest collections are each
        // cleared further down, just before their own sections.
        tasksList.Clear();
        // This local shadows the constant. It holds the version of the data being read, and that
        // value gates the generated quests section.
        byte version = reader.ReadByte();

        contractsBoard.Load(reader);

        completedFetchTasks = reader.ReadInt32();
        float questsRefreshDelay = reader.ReadSingle();
        // A non-positive remaining time means no refresh was pending. Example: 30 loaded at
        // Time.time 5 gives 35, while -100 gives 0.
        nextQuestTasksRefreshTime = questsRefreshDelay > 0f ? Time.time + questsRefreshDelay : 0f;
        // The return-to-base flag is not saved; it is rebuilt here from the fetch counter just
        // read.
        ShouldPlayerReturnToBase = completedFetchTasks > 0;

        // Taken tasks are cleared here, then re-registered below for every loaded plain task
        // marked IsGenerated, so the board matches the loaded list.
        contractsBoard.ClearTakenTasks();

        delayedChallengeTasksMap.Clear();
        int delayedChallengeTasksMapCount = reader.ReadInt32();
        for (int tasksMapIndex = 0; tasksMapIndex < delayedChallengeTasksMapCount; tasksMapIndex++)
        {
            int key = reader.ReadInt32();
            // There is no clamp here. A negative stored delay gives a time already past, so that
            // challenge activates on the next refreshChallengeTasks.
            float value = Time.time + reader.ReadSingle();
            delayedChallengeTasksMap.Add(key, value);
        }

        // Data written with version 0 has no generated quests section; in that case the map keeps
        // whatever it held before Load.
        if (version >= 1)
        {
            generatedQuestsMap.Clear();
            int generatedQuestsMapCount = reader.ReadInt32();
            for (int mapIndex = 0; mapIndex < generatedQuestsMapCount; mapIndex++)
            {
                // Each entry is built for the current player before its fields are read.
                // Dictionary.Add throws if the stream holds the same key twice.
                var data = new GeneratedQuestData(player);
                int key = reader.ReadInt32();
                data.Load(reader);
                generatedQuestsMap.Add(key, data);
            }
        }

        int tasksCount = reader.ReadInt32();
        for (int index = 0; index < tasksCount; index++)
        {
            TaskData task = new TaskData(player);
            task.Load(reader);

            tasksList.Add(task);
            if (task.IsGenerated)
            {
                contractsBoard.RegisterTakenTask(task);
            }
        }

        challengeTasksList.Clear();
        challengeTaskIDs.Clear();
        int challengeTasksCount = reader.ReadInt32();
        for (int index = 0; index < challengeTasksCount; index++)
        {
            // Every saved challenge is restored as it was, with no check against settings or
            // completed IDs, unlike global tasks below.
            var task = new ChallengeTaskData(player);
            task.Load(reader);

            challengeTasksList.Add(task);
            challengeTaskIDs.Add(task.ID);
        }

        globalTasksList.Clear();
        globalTaskIDs.Clear();
        int globalTasksCount = reader.ReadInt32();
        for (int taskIndex = 0; taskIndex < globalTasksCount; taskIndex++)
        {
            GlobalTaskData globalTask = new GlobalTaskData(player);
            globalTask.Load(reader);
            // Global tasks are checked again against current settings and GlobalPlayerData. A task
            // whose descriptor is gone or whose ID is already completed is still read, which keeps
            // the stream aligned, but is then dropped.
            GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(globalTask.ID);

            if (descriptor != null && !GlobalPlayerData.S.IsGlobalTaskCompleted(globalTask.ID))
            {
                // Add only incomplete tasks in the list.
                globalTasksList.Add(globalTask);
                globalTaskIDs.Add(globalTask.ID);
            }
        }

        questTasksSet.Clear();
        questTaskIDs.Clear();
        int questTasksCount = reader.ReadInt32();
        for (int taskIndex = 0; taskIndex < questTasksCount; taskIndex++)
        {
            // Quest tasks are restored as saved, including their taken location, so location
            // checks in the event handlers work right after loading.
            var questTask = new QuestTaskData(player);
            questTask.Load(reader);

            questTasksSet.Add(questTask);
            questTaskIDs.Add(questTask.ID);
        }
    }

    #endregion

    /// <summary>
    /// Refresh tasks data.
    /// </summary>
    public void Tick()
    {
        // Plain tasks tick before the challenge and global refreshes and before quest handling, so
        // those steps see the already-ticked state.
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            task.Tick();
        }

        refreshChallengeTasks();
        refreshGlobalTasks();

        bool bShouldRefreshQuestsDelayed = false;
        // A pending delayed refresh fires once Time.time reaches it. Resetting the timer to 0
        // marks it as used, so it cannot fire twice. Example: a refresh set to 130 by a completed
        // primary quest fires on the first Tick at or after 130.
        if (nextQuestTasksRefreshTime > 0f && Time.time >= nextQuestTasksRefreshTime)
        {
            nextQuestTasksRefreshTime = 0f;
            bShouldRefreshQuestsDelayed = true;
        }

        // At most one expired quest changes per Tick, because each branch that changes a quest
        // ends with break. The FAILED branch removes from questTasksSet during the foreach, and
        // continuing the enumeration after that would throw.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsExpired)
            {
                // HOLD_OUT quests succeed by outlasting their timer, so expiry completes them
                // instead of failing them.
                if (questTask.Type == TaskTypes.HOLD_OUT)
                {
                    questTask.State = BaseTaskData.States.COMPLETED;

                    // Delay the next quests refresh.
                    if (questTask.IsPrimaryQuest || GlobalPlayerData.S.IsSecondMapMode())
                    {
                        // This replaces any earlier pending refresh time with one a full
                        // PrimaryQuestsDelay from now.
                        nextQuestTasksRefreshTime = Time.time + GameSettings.S.PrimaryQuestsDelay;
                    }
                    break;
                }
                else
                {
                    // Without a HUD, an expired quest of another type is left untouched and is
                    // checked again on the next Tick.
                    if (HUD.Instance != null)
                    {
                        questTask.State = BaseTaskData.States.FAILED;
                        // Only the set entry is removed here. The ID stays in questTaskIDs unless
                        // AbandonOptionalQuest runs below, and while it stays there
                        // refreshQuestTasks will not generate that quest again.
                        questTasksSet.Remove(questTask);

                        // Show fail message.
                        if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
                        {
                            // In ADVENTURE mode a failed quest ends the run: the message box's
                            // only button returns to the game menu.
                            UIMessageBox.Show(new UIMessageBoxSettings()
                            {
                                Mode = UIMessageBox.Modes.OK,
                                Message = Locale.Instance.Get("UI/Messages/AdventureFail"),
                                LeftButtonText = Locale.Instance.Get("UI/Global/Ok"),
                                OnLeftButtonClick = () =>
                                {
                                    Useful.ReturnToGameMenu();
                                }
                            });
                        }
                        else if (!questTask.IsPrimaryQuest && GlobalPlayerData.S.IsSecondMapMode())
                        {
                            // On the second map, a failed secondary quest is abandoned, which also
                            // drops its giver's entries, before the HUD and a failure message are
                            // shown.
                            AbandonOptionalQuest(questTask);

                            HUD.Instance.OnPlayerAbandonedSecondaryQuestTask(questTask);
                            UI.ShowSimpleMessageBox(
                                string.Format(Locale.Instance.Get("UI/FailedQuest"), questTask.Title),
                                UIMessageBox.BackgroundTypes.DEFAULT);
                        }

                        break;
                    }
                }
            }
        }

        bool bSkipTasksProcessing = false;
        // refreshQuestTasks sets bSkipTasksProcessing when an auto-switch quest already made the
        // HUD process its active task, so the call below would only repeat that work.
        if (RefreshQuestsRequest || bShouldRefreshQuestsDelayed)
        {
            refreshQuestTasks(out bSkipTasksProcessing);
        }

        // The HUD's active task is reprocessed only after a timer-driven refresh, not after one
        // that was merely requested.
        if (bShouldRefreshQuestsDelayed && !bSkipTasksProcessing && HUD.Instance != null)
        {
            HUD.Instance.ProcessActiveTask();
        }
    }

    #region Challenge Tasks

    /// <summary>
    /// Resets challenge tasks.
    /// </summary>
    /// <param name="bResetCompletedTaskIDs">Indicates whether stored data on completed challenge tasks should be reset 
    /// as well.</param>
    public void ResetChallengeTasks(bool bResetCompletedTaskIDs)
    {
        // Listeners are notified even when the list was already empty. Passing true also clears
        // PlayerData's completed challenge map.
        challengeTasksList.Clear();
        challengeTaskIDs.Clear();

        if (bResetCompletedTaskIDs)
        {
            player.PlayerData.ClearCompletedChallengeTasksMap();
        }

        if (OnChallengeTasksChanged != null)
        {
            OnChallengeTasksChanged();
        }
    }

    /// <summary>
    /// Refreshes player's challenge tasks.
    /// </summary>
    /// <remarks>
    /// Remove expired tasks, activate new tasks.
    /// </remarks>
    private void refreshChallengeTasks()
    {
        // Set on any change to the list: completion, expiry or addition. It drives both the change
        // event and the checkpoint save at the end.
        bool bExpiredTasksRemoved = false;
        // Walks backwards because entries can be removed inside the loop, here or through
        // OnChallengeTaskCompleted and CompleteChallengeTask. Removing the current index does not
        // shift any entry still to be visited.
        for (int index = challengeTasksList.Count - 1; index >= 0; index--)
        {
            ChallengeTaskData challengeTask = challengeTasksList[index];
            if (challengeTask.State == BaseTaskData.States.ACTIVE)
            {
                // Tasks that cannot finish early are completed here once their count reaches the
                // target, for example 10 kills of 10. A TargetObjectsCount of 0 skips this check.
                if (!challengeTask.CanBeCompletedPrematurely && challengeTask.TargetObjectsCount > 0 &&
                    challengeTask.CurrentAmount >= challengeTask.TargetObjectsCount)
                {
                    challengeTask.State = BaseTaskData.States.COMPLETED;
                    OnChallengeTaskCompleted(challengeTask);
                    bExpiredTasksRemoved = true;
                }
                else if (challengeTask.IsExpired)
                {
                    // HOLD_OUT challenges succeed on expiry, and continue skips the removal below.
                    // The task leaves the list only if the report inside CompleteChallengeTask
                    // succeeds.
                    if (challengeTask.Type == TaskTypes.HOLD_OUT)
                    {
                        challengeTask.State = BaseTaskData.States.COMPLETED;
                        OnChallengeTaskCompleted(challengeTask);
                        bExpiredTasksRemoved = true;

                        continue;
                    }

                    // The FAILED state is set only when a HUD exists, but the expired task is
                    // removed either way.
                    if (HUD.Instance != null)
                    {
                        challengeTask.State = BaseTaskData.States.FAILED;
                    }

                    // Remove the expired challenge task.
                    challengeTasksList.Remove(challengeTask);
                    challengeTaskIDs.Remove(challengeTask.ID);
                    bExpiredTasksRemoved = true;
                }
            }
        }

        // Process delayed challenge tasks.
        tempIDsList.Clear();
        // At most one delayed challenge is activated per call, because break stops after the first
        // due entry. Several due entries therefore arrive on successive Ticks. The key goes to
        // tempIDsList because the dictionary cannot change during the foreach.
        foreach (var delayedTaskEntry in delayedChallengeTasksMap)
        {
            if (Time.time >= delayedTaskEntry.Value)
            {
                // Add a new challenge task.
                ChallengeTaskDescriptor descriptor = ChallengeTasksSettings.S.GetDescriptor(delayedTaskEntry.Key);
                // The task is generated now, from the descriptor as it is at activation time. It
                // is added without checking ChallengeTasksLimit.
                ChallengeTaskData challengeTask = descriptor.GenerateTask(player);
                challengeTasksList.Add(challengeTask);
                challengeTaskIDs.Add(challengeTask.ID);
                tempIDsList.Add(delayedTaskEntry.Key);
                bExpiredTasksRemoved = true;
                break;
            }
        }

        // Remove challenge tasks from delayed list if they are activated.
        for (int index = 0; index < tempIDsList.size; index++)
        {
            delayedChallengeTasksMap.Remove(tempIDsList[index]);
        }

        // Add new challenge tasks.
        List<ChallengeTaskDescriptor> allDescriptors = ChallengeTasksSettings.S.ChallengeTaskDescriptors;
        // New challenges are added in descriptor order until the list holds ChallengeTasksLimit
        // entries. IDs waiting in delayedChallengeTasksMap do not count toward that limit.
        for (int descriptorIndex = 0; descriptorIndex < allDescriptors.Count; descriptorIndex++)
        {
            if (challengeTasksList.Count >= GameSettings.S.ChallengeTasksLimit)
            {
                break;
            }

            ChallengeTaskDescriptor descriptor = allDescriptors[descriptorIndex];
            // A descriptor is skipped while its ID is either listed or queued as delayed, so each
            // ID is in at most one of the two.
            if (!challengeTaskIDs.Contains(descriptor.ID) &&
                !delayedChallengeTasksMap.ContainsKey(descriptor.ID) &&
                descriptor.AreConditionsMet(player))
            {
                // Example: an ActivationDelay of 60 at Time.time 1000 queues the ID for 1060, and
                // the first refresh at or after 1060 generates the task.
                if (descriptor.ActivationDelay > 0)
                {
                    // Add delayed challenge task.
                    delayedChallengeTasksMap.Add(descriptor.ID, Time.time + descriptor.ActivationDelay);
                }
                else
                {
                    // Add new challenge task.
                    ChallengeTaskData challengeTask = descriptor.GenerateTask(player);
                    challengeTasksList.Add(challengeTask);
                    challengeTaskIDs.Add(challengeTask.ID);
                    bExpiredTasksRemoved = true;
                }
            }
        }

        if (bExpiredTasksRemoved && OnChallengeTasksChanged != null)
        {
            OnChallengeTasksChanged();
        }

        // Any change saves helper data, then player data, then an async checkpoint, in that order.
        // The HUD indicator is shown first when a HUD exists.
        if (bExpiredTasksRemoved)
        {
            if (HUD.Instance != null)
            {
                HUD.Instance.ShowCheckpointSaveIndicator();
            }

            FPSPlayer.Instance.SaveHelperData();
            GameClient.S.saveData();
            GameClient.S.SaveCheckpoint(bUseSaveFolder: true, bAsync: true);
        }
    }

    /// <summary>
    /// Complete player's challenge task.
    /// </summary>
    /// <param name="challengeTask">The challenge task to be completed.</param>
    /// <returns><c>true</c> if the challenge task is completed; otherwise <c>false</c>.</returns>
    public bool CompleteChallengeTask(ChallengeTaskData challengeTask)
    {
        // The list and ID set change only when the player accepts the report. On false the task
        // stays listed and no event fires.
        if (player.ReportCompletedChallengeTask(challengeTask))
        {
            challengeTasksList.Remove(challengeTask);
            challengeTaskIDs.Remove(challengeTask.ID);

            if (OnChallengeTasksChanged != null)
            {
                OnChallengeTasksChanged();
            }

            return true;
        }

        return false;
    }

    #endregion

    #region Global Tasks

    /// <summary>
    /// Resets global tasks.
    /// </summary>
    /// <param name="bResetCompletedTaskIDs">Indicates whether stored data on completed global tasks should be reset 
    /// as well.</param>
    public void ResetGlobalTasks(bool bResetCompletedTaskIDs)
    {
        // Always fires OnGlobalTasksChanged. Passing true also clears completed global IDs in
        // GlobalPlayerData, which Load consults when filtering saved global tasks.
        globalTasksList.Clear();
        globalTaskIDs.Clear();

        if (bResetCompletedTaskIDs)
        {
            GlobalPlayerData.S.ClearCompletedGlobalTaskIDs();
        }

        if (OnGlobalTasksChanged != null)
        {
            OnGlobalTasksChanged();
        }
    }

    /// <summary>
    /// Refreshes player's global tasks.
    /// </summary>
    /// <remarks>
    /// Remove expired tasks, activate new tasks.
    /// </remarks>
    private void refreshGlobalTasks()
    {
        bool bExpiredTasksRemoved = false;
        // Walks backwards so removals are safe. Unlike challenges, an expired global task is
        // always removed; it gets FAILED state and a HUD message only when a HUD exists, and there
        // is no HOLD_OUT case.
        for (int index = globalTasksList.Count - 1; index >= 0; index--)
        {
            GlobalTaskData globalTask = globalTasksList[index];
            if (globalTask.State == BaseTaskData.States.ACTIVE && globalTask.IsExpired)
            {
                if (HUD.Instance != null)
                {
                    globalTask.State = BaseTaskData.States.FAILED;
                    HUD.Instance.ShowMessage(new HUD.MessageData(globalTask, 0f, false));
                }

                // Remove the expired global task.
                globalTasksList.Remove(globalTask);
                globalTaskIDs.Remove(globalTask.ID);
                bExpiredTasksRemoved = true;
            }
        }

        // Descriptors are fetched per game mode. A null list means only the expiry pass above
        // runs.
        List<GlobalTaskDescriptor> allDescriptors = GlobalTasksSettings.S.GetDescriptors(
            GlobalPlayerData.S.CurrentGameMode);
        if (allDescriptors != null)
        {
            for (int descriptorIndex = 0; descriptorIndex < allDescriptors.Count; descriptorIndex++)
            {
                // Adding stops once the list holds GlobalTasksLimit entries.
                if (globalTasksList.Count >= GameSettings.S.GlobalTasksLimit)
                {
                    break;
                }

                GlobalTaskDescriptor descriptor = allDescriptors[descriptorIndex];
                // The check uses descriptor.GlobalTaskID while the set holds the generated task's
                // ID, so duplicates are caught only when those two values are equal.
                if (!globalTaskIDs.Contains(descriptor.GlobalTaskID) && descriptor.AreConditionsMet(player))
                {
                    GlobalTaskData globalTask = descriptor.GenerateTask(player, true);
                    // Expiry is measured in server time, TimeLimit minutes from now, not in
                    // Time.time.
                    globalTask.ExpirationTime = ServerTime.S.DateTime.AddMinutes(globalTask.TimeLimit);
                    globalTasksList.Add(globalTask);
                    globalTaskIDs.Add(globalTask.ID);
                    // Additions set the same flag as expiries, so one event covers both.
                    bExpiredTasksRemoved = true;
                }
            }
        }
        
        if (bExpiredTasksRemoved && OnGlobalTasksChanged != null)
        {
            OnGlobalTasksChanged();
        }
    }

    /// <summary>
    /// Complete player's global task.
    /// </summary>
    /// <param name="globalTask">The global task to be completed.</param>
    /// <returns><c>true</c> if the global task is completed; otherwise <c>false</c>.</returns>
    public bool CompleteGlobalTask(GlobalTaskData globalTask)
    {
        // Unlike CompleteChallengeTask, this leaves the task in globalTasksList and globalTaskIDs;
        // after a successful report only the change event fires.
        if (player.ReportCompletedGlobalTask(globalTask))
        {
            if (OnGlobalTasksChanged != null)
            {
                OnGlobalTasksChanged();
            }

            return true;
        }

        return false;
    }

    #endregion

    #region Quest Tasks

    /// <summary>
    /// Determines whether quest task with the given ID is currently active.
    /// </summary>
    /// <param name="questTaskID">The quest task ID.</param>
    /// <returns><c>true</c> if quest task is active; otherwise <c>false</c>.</returns>
    public bool IsQuestTaskActive(int questTaskID)
    {
        // All conditions must hold: the quest is taken, has the ID, is ACTIVE and was taken in the
        // currently loaded location. A quest taken elsewhere reports false.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.ID == questTaskID && questTask.State == BaseTaskData.States.ACTIVE &&
                questTask.TakenLocationID == player.LoadedLocationID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resets quest tasks.
    /// </summary>
    public void ResetQuestTasks()
    {
        // This also wipes completed quest IDs in PlayerData, then refreshes at once, so
        // descriptors whose conditions now hold are generated immediately. The refresh's out flag
        // is not used here.
        questTasksSet.Clear();
        questTaskIDs.Clear();
        player.PlayerData.ClearCompletedQuestTaskIDs();

        bool bSkipTasksProcessing;
        refreshQuestTasks(out bSkipTasksProcessing);
    }

    /// <summary>
    /// Abandons optional quest.
    /// </summary>
    /// <param name="questTask">The quest task.</param>
    public void AbandonOptionalQuest(QuestTaskData questTask)
    {
        // HashSet.Remove returns false without error for a missing entry, so callers that already
        // removed the quest, as Tick does, can still call this.
        questTasksSet.Remove(questTask);
        questTaskIDs.Remove(questTask.ID);

        var descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
        // A negative QuestGiverID means there is no giver, so no giver-keyed data is touched.
        if (descriptor != null && descriptor.QuestGiverID >= 0)
        {
            // The giver's entry in STORY2AvailableNPCQuestsMaps is removed if present. For a
            // generated quest, the giver's GeneratedQuestData is removed as well.
            bool bIsOptionalQuest = player.PlayerData.STORY2AvailableNPCQuestsMaps.ContainsKey(descriptor.QuestGiverID);
            if (bIsOptionalQuest)
            {
                player.PlayerData.STORY2AvailableNPCQuestsMaps.Remove(descriptor.QuestGiverID);
            }

            if (descriptor.IsGeneratedQuest)
            {
                RemoveGeneratedQuestData(descriptor.QuestGiverID);
            }
        }
    }

    /// <summary>
    /// Refreshes player's quest tasks.
    /// </summary>
    private void refreshQuestTasks(out bool bForbidTasksProcessing)
    {
        bForbidTasksProcessing = false;
        GameModes gameMode = GlobalPlayerData.S.CurrentGameMode;
        // && binds tighter than ||. This returns when the mode is neither ADVENTURE nor SURVIVAL2
        // and quests are not allowed, or whenever MasterSpawner is not ready. On that early return
        // RefreshQuestsRequest stays set, so Tick tries again next frame.
        if (gameMode != GameModes.ADVENTURE && gameMode != GameModes.SURVIVAL2 &&
            !player.PlayerData.AreQuestTasksAllowed || !MasterSpawner.IsReady)
        {
            return;
        }

        bool bQuestTasksChanged = false;
        bool bPrimaryQuestStarted = false;
        bool bShowCheckpointIndication = true;
        bool bSaveCheckpointData = true;
        // Descriptors are fetched per map. A null list adds nothing, but the request flag below is
        // still cleared.
        List<QuestTaskDescriptor> allDescriptors = QuestTasksSettings.S.GetDescriptors(
            GlobalPlayerData.S.CurrentMapID);
        if (allDescriptors != null)
        {
            foreach (var descriptor in allDescriptors)
            {
                // The loop runs over descriptors, not over questTasksSet, so adding quests inside
                // it does not disturb the enumeration. questTaskIDs keeps a descriptor from
                // producing a second quest while its ID is held.
                if (!questTaskIDs.Contains(descriptor.QuestTaskID) && descriptor.AreConditionsMet(player))
                {
                    var questTask = GenerateQuestTask(descriptor);
                    bQuestTasksChanged = true;

                    // Every new quest counts as primary in STORY2 mode. When several primary
                    // quests start in one pass, the checkpoint flags of the last one win.
                    if (questTask.IsPrimaryQuest ||
                        GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2)
                    {
                        bPrimaryQuestStarted = true;
                        bShowCheckpointIndication = descriptor.ShowCheckpointIndication;
                        bSaveCheckpointData = descriptor.SaveCheckpointData;
                    }

                    // An auto-switch quest makes the HUD process its active task immediately; the
                    // out flag tells Tick not to do it a second time.
                    if (descriptor.IsAutoSwitch && HUD.Instance != null)
                    {
                        HUD.Instance.ProcessActiveTask();
                        HUD.Instance.OnTakeOptionalQuest(questTask);
                        bForbidTasksProcessing = true;
                    }
                }
            }
        }

        RefreshQuestsRequest = false;

        if (bQuestTasksChanged && OnQuestTasksChanged != null)
        {
            OnQuestTasksChanged();
        }

        // A checkpoint is saved only when a primary quest started and its descriptor asks for
        // saving. The spawn density update runs for any primary start.
        if (bPrimaryQuestStarted)
        {
            if (bSaveCheckpointData)
            {
                if (bShowCheckpointIndication && HUD.Instance != null)
                {
                    HUD.Instance.ShowCheckpointSaveIndicator();
                }

                FPSPlayer.Instance.SaveHelperData();
                GameClient.S.saveData();
                GameClient.S.SaveCheckpoint(bUseSaveFolder: true, bAsync: true);
            }

            // Update zombie spawn density.
            MasterSpawner.S.UpdateSpawnersQuest();
        }

        // OutburstController is told after every refresh that passes the guard, whether or not any
        // quest was added.
        if (OutburstController.S != null)
        {
            OutburstController.S.QuestTaken();
        }
    }

    /// <summary>
    /// Generate and register a new quest task for a specified quest descriptor.
    /// </summary>
    /// <param name="descriptor">The quest descriptor.</param>
    /// <returns>The quest task.</returns>
    public QuestTaskData GenerateQuestTask(QuestTaskDescriptor descriptor)
    {
        // Generation and registration are separate steps, so a caller holding an already built
        // task can call RegisterQuestTask directly.
        QuestTaskData questTask = descriptor.GenerateTask(player);
        return RegisterQuestTask(descriptor, questTask);
    }

    /// <summary>
    /// Registers a new quest for a specified quest descriptor to keep track of it.
    /// </summary>
    /// <param name="descriptor">The quest task descriptor.</param>
    /// <param name="questTask">The quest task to register.</param>
    /// <returns>The quest task.</returns>
    public QuestTaskData RegisterQuestTask(QuestTaskDescriptor descriptor, QuestTaskData questTask)
    {
        // The quest is tracked and taken at the loaded location before any progress is seeded, so
        // its TakenLocationID matches the location checks in the event handlers.
        questTasksSet.Add(questTask);
        questTaskIDs.Add(questTask.ID);
        player.TakeQuestTask(questTask, player.LoadedLocationID);

        // Recipes granted by the descriptor are learned first, so a LEARN_RECIPE quest handled
        // below can find them already known.
        for (int index = 0; index < descriptor.LearnedRecipeIDsList.Count; index++)
        {
            player.PlayerData.LearnRecipe(descriptor.LearnedRecipeIDsList[index]);
        }

        switch (descriptor.UnlockedActionType)
        {
            // Each unlock sets its PlayerData flag even without a HUD; the HUD is told only when
            // one exists.
            case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
                player.PlayerData.IsInventoryAvailable = true;
                if (HUD.Instance != null)
                {
                    HUD.Instance.OnFunctionalityUnlock(descriptor.UnlockedActionType);
                }

                break;

            case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
                player.PlayerData.IsWeaponThrowingAvailable = true;
                if (HUD.Instance != null)
                {
                    HUD.Instance.OnFunctionalityUnlock(descriptor.UnlockedActionType);
                }

                break;
        }

        // A UI highlight is placed only when the descriptor names an element type other than NONE.
        if (descriptor.UIHilightedElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
        {
            UIHilight.AddToScene(descriptor.UIHilightedElementType, descriptor.UIHilightType, descriptor.TargetID,
                descriptor.UIHilightTimeout);
        }

        // Progress is seeded from the current world state, so a quest can start partly or fully
        // done.
        switch (questTask.Type)
        {
            case TaskTypes.FIND_ITEM:
                // FIND_ITEM starts at the inventory total: holding 4 toward a target of 5 starts
                // the quest at 4.
                questTask.CurrentAmount = player.Inventory.GetTotalAmount(questTask.TargetID);
                break;

            case TaskTypes.LEARN_RECIPE:
                // The direct cast needs TargetID to name a BookItem; an item of another type would
                // throw InvalidCastException. A null result leaves the quest as generated.
                var reciptItem = (BookItem)ShopsManager.S.GetAnyShopItem(questTask.TargetID);
                if (reciptItem != null)
                {
                    // The quest completes at once only when every linked recipe is known. An empty
                    // LinkedRecipeIDs list counts as all learned.
                    bool bRecipesLearned = true;
                    for (int index = 0; index < reciptItem.LinkedRecipeIDs.Count; index++)
                    {
                        if (!player.PlayerData.IsRecipeLearned(reciptItem.LinkedRecipeIDs[index]))
                        {
                            bRecipesLearned = false;
                            break;
                        }
                    }

                    if (bRecipesLearned)
                    {
                        questTask.State = BaseTaskData.States.COMPLETED;
                    }
                }
                break;

            case TaskTypes.USE_ITEM:
                Item item = ShopsManager.S.GetAnyShopItem(questTask.TargetID);
                int itemsCount = 0;
                if (item != null)
                {
                    // Counts constructions already placed with this item ID, using each type's own
                    // counter. Types not listed here leave the count at 0.
                    switch (item.Type)
                    {
                        case Item.Types.ANVIL:
                            itemsCount = Anvil.GetAnvilsCount(item.ID);
                            break;
                        
                        case Item.Types.CAMPFIRE:
                            itemsCount = Campfire.GetCampfiresCount(item.ID, true);
                            break;

                        case Item.Types.FIREPLACE:
                            itemsCount = Fireplace.GetFireplacesCount(item.ID, true);
                            break;

                        case Item.Types.FUMATORY:
                            itemsCount = Fumatory.GetFumatoriesCount(item.ID, true);
                            break;
                        
                        case Item.Types.LAB_BENCH:
                            itemsCount = LabBench.GetLabBenchesCount(item.ID);
                            break;
                        
                        case Item.Types.METAL_WORKBENCH:
                            itemsCount = MetalWorkbench.GetMetalWorkbenchesCount(item.ID);
                            break;

                        case Item.Types.POT_STILL:
                            itemsCount = PotStill.GetPotStillsCount(item.ID);
                            break;

                        case Item.Types.SANCTUARY:
                            itemsCount = Sanctuary.GetSanctuariesCount(item.ID);
                            break;

                        case Item.Types.SIMPLE_CONSTRUCTION:
                            itemsCount = SimpleConstruction.GetSimpleConstructionsCount(item.ID);
                            break;

                        case Item.Types.SPAWN_CONSTRUCT:
                            itemsCount = SpawnerConstruct.GetSpawnerConstructsCount(item.ID);
                            break;
                        
                        case Item.Types.STOVE:
                            itemsCount = Stove.GetStovesCount(item.ID, true);
                            break;

                        case Item.Types.TRAP:
                            itemsCount = TrapTrigger.GetTrapsCount(item.ID);
                            break;

                        case Item.Types.TURRET:
                            itemsCount = Turret.GetTurretsCount(item.ID);
                            break;

                        case Item.Types.WAREHOUSE:
                            itemsCount = WarehouseTrigger.GetWarehouseCount(item.ID);
                            break;

                        case Item.Types.WORKBENCH:
                            itemsCount = Workbench.GetWorkbenchesCount(item.ID);
                            break;
                    }
                }

                questTask.CurrentAmount = itemsCount;
                break;
        }

        return questTask;
    }

    /// <summary>
    /// Processes custom quest taking.
    /// </summary>
    /// <param name="descriptor">The descriptor of the quest that has been taken.</param>
    public void ProcessCustomQuestTaking(QuestTaskDescriptor descriptor)
    {
        // Runs the after-take steps of refreshQuestTasks for a quest taken another way. It clears
        // the pending request, notifies listeners, optionally saves a checkpoint, updates spawners
        // and outbursts, and finally reprocesses the HUD's active task.
        RefreshQuestsRequest = false;

        if (OnQuestTasksChanged != null)
        {
            OnQuestTasksChanged();
        }

        if (descriptor.SaveCheckpointData)
        {
            if (descriptor.ShowCheckpointIndication && HUD.Instance != null)
            {
                HUD.Instance.ShowCheckpointSaveIndicator();
            }

            FPSPlayer.Instance.SaveHelperData();
            GameClient.S.saveData();
            GameClient.S.SaveCheckpoint(bUseSaveFolder: true, bAsync: true);
        }

        // Update zombie spawn density.
        MasterSpawner.S.UpdateSpawnersQuest();

        if (OutburstController.S != null)
        {
            OutburstController.S.QuestTaken();
        }

        // Update active task on HUD.
        if (HUD.Instance != null)
        {
            HUD.Instance.ProcessActiveTask();
        }
    }

    /// <summary>
    /// Completes player's quest task.
    /// </summary>
    /// <param name="questTask">The quest task to be completed.</param>
    /// <returns><c>true</c> if the quest task is completed; otherwise <c>false</c>.</returns>
    public bool CompleteQuestTask(QuestTaskData questTask)
    {
        // On a successful report the quest leaves both the set and the ID set before listeners
        // run, so they see it gone.
        if (player.ReportCompletedQuestTask(questTask))
        {
            questTasksSet.Remove(questTask);
            questTaskIDs.Remove(questTask.ID);

            if (OnQuestTasksChanged != null)
            {
                OnQuestTasksChanged();
            }

            // Primary quests, and every quest on the second map, wait PrimaryQuestsDelay before
            // the next refresh; others refresh at once. Example: a delay of 5 at Time.time 200
            // makes Tick refresh at 205.
            if (questTask.IsPrimaryQuest || GlobalPlayerData.S.IsSecondMapMode())
            {
                nextQuestTasksRefreshTime = Time.time + GameSettings.S.PrimaryQuestsDelay;
            }
            else
            {
                bool bSkipTasksProcessing;
                refreshQuestTasks(out bSkipTasksProcessing);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines whether a specified quest task is processed.
    /// </summary>
    /// <param name="questTaskID">The quest task ID.</param>
    /// <returns><c>true</c> if the quest task is processed; otherwise <c>false</c>.</returns>
    public bool IsQuestProcessed(int questTaskID)
    {
        // Reads only the ID set; location and state are not considered.
        return questTaskIDs.Contains(questTaskID);
    }

    /// <summary>
    /// Removes quest from tasks manager with consideration that quest will be restored with medal expenditure.
    /// </summary>
    /// <param name="questTask">The quest.</param>
    public void ForcedQuestTaskRemoval(QuestTaskData questTask)
    {
        // Fires no event, changes no PlayerData and does no giver cleanup, unlike
        // AbandonOptionalQuest. Freeing the ID lets a later refresh generate this quest again.
        questTasksSet.Remove(questTask);
        questTaskIDs.Remove(questTask.ID);
    }

    #endregion Quest Tasks

    #region Generated Quest

    /// <summary>
    /// Gets the generated quest data registered for a specified NPC.
    /// </summary>
    /// <param name="questGiverID">The NPC identifier.</param>
    /// <returns>The generated quest data.</returns>
    public GeneratedQuestData GetGeneratedQuestData(int questGiverID)
    {
        GeneratedQuestData data;
        // Returns null when no entry exists for that giver.
        return generatedQuestsMap.TryGetValue(questGiverID, out data) ? data : null;
    }

    /// <summary>
    /// Registers the generated quest data for a specified NPC.
    /// </summary>
    /// <param name="questGiverID">The NPC identifier.</param>
    /// <param name="generatedQuest">The generated quest.</param>
    public void RegisterGeneratedQuestData(int questGiverID, QuestTaskData generatedQuest)
    {
        var data = new GeneratedQuestData(player);
        data.Quest = generatedQuest;
        // ResetTime is a Time.time value. NoticeBoardRefreshTime is in game hours and is converted
        // to real seconds, and OnSkippedHours later moves this time earlier.
        data.ResetTime = Time.time + DayController.GHoursToRSeconds(GameSettings.S.NoticeBoardRefreshTime);
        // Dictionary.Add throws ArgumentException if the giver already has an entry, so any old
        // entry must be removed first.
        generatedQuestsMap.Add(questGiverID, data);
    }

    /// <summary>
    /// Removes the generated quest data for a specified NPC.
    /// </summary>
    /// <param name="questGiverID">The NPC identifier.</param>
    public void RemoveGeneratedQuestData(int questGiverID)
    {
        if (generatedQuestsMap.ContainsKey(questGiverID))
        {
            generatedQuestsMap.Remove(questGiverID);
        }
    }

    #endregion

    /// <summary>
    /// Adds specified task to the list of tasks.
    /// </summary>
    /// <param name="task">Task.</param>
    public void AddTask(TaskData task)
    {
        // Expiry is set from server time, TimeLimit minutes ahead, and the task is bound to this
        // manager's player before being listed.
        task.ExpirationTime = ServerTime.S.DateTime.AddMinutes(task.TimeLimit);
        task.player = player;

        tasksList.Add(task);

        if (HUD.Instance != null)
        {
            // The HUD shows the new task before its inventory progress is counted below.
            HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
        }

        // Items already held count toward the task: every stack with the target ID is added, so
        // stacks of 2 and 3 add 5. The sum is added to the existing CurrentAmount, not assigned.
        List<Item> itemList = player.Inventory.GetItemsByID(task.TargetID);
        if (itemList != null)
        {
            for (int index = 0; index < itemList.Count; index++)
            {
                Item item = itemList[index];
                task.CurrentAmount += item.Amount;
            }
        }

        checkTaskCompletion(task);
    }

    /// <summary>
    /// Removes specified task from the list of tasks.
    /// </summary>
    /// <param name="task">Task.</param>
    public void RemoveTask(TaskData task)
    {
        // A completed fetch task counts in completedFetchTasks until it is reported, so removing
        // one undoes its count. When the count reaches 0 the return-to-base flag drops.
        if (task.State == BaseTaskData.States.COMPLETED && task.IsFetchTask)
        {
            completedFetchTasks--;
            if (completedFetchTasks <= 0)
            {
                ShouldPlayerReturnToBase = false;
            }
        }

        // Unlike RevokeTask, this leaves the contracts board entry in place.
        tasksList.Remove(task);
    }

    /// <summary>
    /// Checks whether the list of tasks contains any task.
    /// </summary>
    /// <param name="task">Task.</param>
    /// <returns>True, if the list of tasks contains specified task.</returns>
    public bool ContainsTask(TaskData task)
    {
        // Compares by reference unless TaskData overrides Equals.
        return tasksList.Contains(task);
    }

    /// <summary>
    /// Calculates the tasks count based on the specified data.
    /// </summary>
    public int CountTasksByState(BaseTaskData.States state, int locationID)
    {
        int quantity = 0;

        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            // A negative locationID matches tasks of every location; otherwise only tasks whose
            // LocationID equals it are counted.
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.State == state)
                {
                    quantity++;
                }
            }
        }

        return quantity;
    }

    /// <summary>
    /// Gets the tasks based on the specified data.
    /// </summary>
    public void GetTasks(TaskTypes type, int locationID, ref List<TaskData> list)
    {
        // The caller's list is cleared and refilled, so one list can be reused across calls.
        // Location matching follows the same rule as CountTasksByState.
        list.Clear();

        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.Type == type)
                {
                    list.Add(task);
                }
            }
        }
    }

    /// <summary>
    /// Gets the tasks based on the specified data.
    /// </summary>
    public void GetTasks(TaskTypes type, BaseTaskData.States state, int locationID, ref List<TaskData> list)
    {
        // Same as the overload above, but the task must also be in the given state.
        list.Clear();

        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.Type == type && task.State == state)
                {
                    list.Add(task);
                }
            }
        }
    }

    /// <summary>
    /// Calculates the tasks count based on the specified data.
    /// </summary>
    public int GetTasksCount(int locationID)
    {
        int quantity = 0;

        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            // Counts all tasks at the location, or all tasks when locationID is negative.
            if (task.LocationID == locationID || locationID < 0)
            {
                quantity++;
            }
        }

        return quantity;
    }

    /// <summary>
    /// Calculates the tasks count based on the specified data.
    /// </summary>
    public int GetTasksCount(TaskTypes type, int locationID)
    {
        int quantity = 0;

        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            if (task.LocationID == locationID || locationID < 0)
            {
                // Counts tasks of one type, using the same location rule.
                if (task.Type == type)
                {
                    quantity++;
                }
            }
        }

        return quantity;
    }

    /// <summary>
    /// Calculates the tasks count based on the specified data.
    /// </summary>
    public int GetTasksCount(TaskTypes type, int locationID, BaseTaskData.States state)
    {
        int quantity = 0;

        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            if (task.LocationID == locationID || locationID < 0)
            {
                // Counts tasks matching both type and state, using the same location rule.
                if (task.Type == type && task.State == state)
                {
                    quantity++;
                }
            }
        }

        return quantity;
    }

    /// <summary>
    /// Gives items from the specified chest to the player.
    /// </summary>
    public void GiveItems(ItemsStorage chest)
    {
        if (chest != null)
        {
            // Each pass takes the first item, and the loop ends only when ItemsCount reaches 0, so
            // Inventory.AddItem must take the item out of the chest.
            while (chest.ItemsCount > 0)
            {
                player.Inventory.AddItem(chest[0]);
            }
        }
    }

    /// <summary>
    /// Removes task from the tasks list, if it is completed, and give rewards, if idicated.
    /// </summary>
    public void ReportCompletedTask(TaskData task)
    {
        // Active tasks are ignored. A failed task falls through to the board removal at the end
        // with no rewards; a completed one is marked reported and handled first.
        if (task.State == BaseTaskData.States.ACTIVE)
        {
            return;
        }

        if (task.State == BaseTaskData.States.COMPLETED)
        {
            task.IsReported = true;

            if (HUD.Instance != null)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
            }

            // FIND_ITEM hands in the target count from inventory stacks in list order. Example: a
            // target of 5 with stacks of 3 and 4 takes all 3 from the first and 2 from the second,
            // leaving 0 and 2.
            if (task.Type == TaskTypes.FIND_ITEM)
            {
                List<Item> itemList = player.Inventory.GetItemsByID(task.TargetID);
                if (itemList != null)
                {
                    int itemsToRemove = task.TargetObjectsCount;
                    for (int index = 0; index < itemList.Count; index++)
                    {
                        Item item = itemList[index];

                        int removableCount = Math.Min(itemsToRemove, item.Amount);
                        item.Amount -= removableCount;
                        itemsToRemove -= removableCount;
                        if (itemsToRemove <= 0)
                        {
                            break;
                        }
                    }
                }
            }

            // Only fetch tasks pay rewards here and lower the fetch counter, reversing the
            // increment made in OnTaskCompleted.
            if (task.IsFetchTask)
            {
                completedFetchTasks--;
                if (completedFetchTasks <= 0)
                {
                    ShouldPlayerReturnToBase = false;
                }

                player.PlayerData.AddExperience(task.RewardsData.Experience);
                player.PlayerData.AddMoney(Item.CurrencyTypes.Ingame, task.RewardsData.Money);

                if (task.RewardsData.Chest != null)
                {
                    // Chest contents move into the inventory one item at a time through GiveItems.
                    GiveItems(task.RewardsData.Chest);
                }
            }
        }

        // Only the board's taken entry is removed; the task stays in tasksList.
        contractsBoard.RemoveTakenTask(task);
    }

    /// <summary>
    /// Removes player's current task.
    /// </summary>
    public void RevokeTask(TaskData task)
    {
        // Applies the same counter rule as RemoveTask, then takes the task off the contracts board
        // and out of tasksList with no rewards.
        if (task.State == BaseTaskData.States.COMPLETED && task.IsFetchTask)
        {
            completedFetchTasks--;
            if (completedFetchTasks <= 0)
            {
                ShouldPlayerReturnToBase = false;
            }
        }

        contractsBoard.RemoveTakenTask(task);
        tasksList.Remove(task);
    }

    /// <summary>
    /// Checks whether player's inventory contains items for any task in the list.
    /// </summary>
    public bool CheckIfOnTask(Item item)
    {
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            // A negative loaded location matches every task, as in the counting methods; only
            // ACTIVE FIND_ITEM tasks for this item ID count.
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.FIND_ITEM &&
                    task.TargetID == item.ID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks whether there is any task to kill specified mob type.
    /// </summary>
    public bool CheckIfOnTask(int mobID)
    {
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                // Same location rule; only ACTIVE KILL_MOB tasks targeting this mob ID count.
                if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.KILL_MOB &&
                    task.TargetID == mobID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Called when player has picked or dropped an item.
    /// </summary>
    /// <param name="item">The picked up or dropped item.</param>
    /// <param name="amount">The amount of picked item. If negative item was dropped.</param>
    public void OnItemPickup(Item item, int amount, bool bFromPlayerWarehouse = false)
    {
        // Tasks.
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            // Among plain tasks, only the first task at the current location that consumes the
            // pickup receives it; break stops there. Every challenge task receives it.
            if ((task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0) &&
                processItemPickup(task, item, amount))
            {
                break;
            }
        }

        // Challenge tasks.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            processItemPickup(task, item, amount);
        }

        // Global tasks.
        if (amount > 0 && !bFromPlayerWarehouse)
        {
            // Global tasks count only real gains. Drops (negative amounts) and items taken from
            // the player's own warehouse are ignored.
            for (int index = 0; index < globalTasksList.Count; index++)
            {
                var task = globalTasksList[index];
                processItemPickup(task, item, amount);
            }
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                // A completed but undelivered hand-in quest, one with a completion zone, keeps
                // tracking drops, so dropping quest items lowers its count before delivery.
                // Example: 3 of 3 collected, then dropping 1, sets CurrentAmount to 2.
                bool bProcessCompletedTask = amount < 0 && questTask.CompletionZoneID >= 0 &&
                    questTask.State == BaseTaskData.States.COMPLETED && !questTask.IsDelivered;
                processItemPickup(questTask, item, amount, bProcessCompletedTask);
            }
        }
    }

    /// <summary>
    /// Processes the pickup of the specified item by specific task.
    /// </summary>
    private bool processItemPickup(BaseTaskData task, Item item, int amount, bool bProcessCompletedTask = false)
    {
        // && binds tighter than ||, so the task matches when ACTIVE, or when COMPLETED and the
        // caller allowed completed tasks. Returning true tells callers the pickup was consumed.
        if (task.Type == TaskTypes.FIND_ITEM && task.TargetID == item.ID && 
            (task.State == BaseTaskData.States.ACTIVE || bProcessCompletedTask && 
            task.State == BaseTaskData.States.COMPLETED))
        {
            task.CurrentAmount += amount;
            // Drops change the count silently. A message appears only for gains, and only while
            // the task is not completed.
            if (amount > 0 && task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
            }

            if (amount > 0)
            {
                checkTaskCompletion(task);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when the adrenaline surge event ends.
    /// </summary>
    public void OnSurgeEnd()
    {
        foreach (var questTask in questTasksSet)
        {
            // Only taken quests at the current location marked CompleteTaskAfterSurge react.
            // REACH_ZONE quests complete directly; the others have their count set to the target.
            if (questTask.CompleteTaskAfterSurge && questTask.IsTaken &&
                questTask.TakenLocationID == player.LoadedLocationID)
            {
                if (questTask.Type == TaskTypes.REACH_ZONE)
                {
                    questTask.State = BaseTaskData.States.COMPLETED;
                }
                else
                {
                    questTask.CurrentAmount = questTask.TargetObjectsCount;
                }
            }
        }
    }

    /// <summary>
    /// Called when a player picks plasma.
    /// </summary>
    public void onPlasmPickup(int amount)
    {
        // Zero or negative amounts are ignored, so losing plasma never lowers progress.
        if (amount <= 0)
        {
            return;
        }

        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            // Every active GATHER_PLASM global task gets the full amount; there is no break.
            if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.GATHER_PLASM)
            {
                task.CurrentAmount += amount;

                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));

                checkTaskCompletion(task);
            }
        }
    }

    /// <summary>
    /// Called when the day is changed.
    /// </summary>
    public void OnDayChanged()
    {
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            // Each day adds 1 to SURVIVE tasks. Among plain tasks, only the first matching task at
            // the current location advances.
            if ((task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0) && processDayChange(task))
            {
                break;
            }
        }

        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            processDayChange(task);
        }

        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processDayChange(task);
        }

        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processDayChange(questTask);
            }
        }

        // Save quest task progress.
        if (HUD.Instance != null)
        {
            HUD.Instance.ShowCheckpointSaveIndicator();
        }

        // A checkpoint is saved on every day change, even when no task advanced.
        FPSPlayer.Instance.SaveHelperData();
        GameClient.S.saveData();
        GameClient.S.SaveCheckpoint(bUseSaveFolder: true, bAsync: true);
    }

    /// <summary>
    /// Called when an arbitrary amount of hours is skipped.
    /// </summary>
    /// <param name="hours">The amount of skipped hours.</param>
    public void OnSkippedHours(byte hours)
    {
        // Skipped game hours are converted to real seconds so they can be subtracted from
        // deadlines measured in Time.time.
        float rSeconds = DayController.GHoursToRSeconds(hours);

        // Quests.
        foreach (var questTask in questTasksSet)
        {
            // A CompletionTime of 0 or below means no pending deadline and is left alone. A
            // deadline pushed to 0 or below is set to Time.time, so it stays positive and is due
            // now. Example: 500 minus 600 gives -100, which becomes the current Time.time.
            if (questTask.CompletionTime > 0)
            {
                questTask.CompletionTime -= rSeconds;
                if (questTask.CompletionTime <= 0)
                {
                    questTask.CompletionTime = Time.time;
                }
            }
        }

        // Challenges.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            // Challenge deadlines follow the same shift-and-clamp rule as quests.
            if (task.CompletionTime > 0)
            {
                task.CompletionTime -= rSeconds;
                if (task.CompletionTime <= 0)
                {
                    task.CompletionTime = Time.time;
                }
            }
        }

        // Quests refresh timer.
        foreach (var entry in generatedQuestsMap)
        {
            var data = entry.Value;
            // Notice board reset times are shifted with no clamp, so a long skip can leave them in
            // the past.
            data.ResetTime -= rSeconds;
        }

        // Construction protection timers.
        for (int index = 0; index < ConstructionPlaceholderTrigger.AllPlaceholders.Count; index++)
        {
            var placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[index].Placeholder;
            // Only constructions that are actively crafting are moved. Moving CraftStartTime back
            // by the skipped seconds makes their elapsed craft time include the skip.
            if (!placeholder.IsConstructionInProgress() || placeholder.IsCraftPaused)
            {
                continue;
            }

            placeholder.CraftStartTime -= rSeconds;
        }
    }

    /// <summary>
    /// Called when a mob is killed and reports its ID and Family Type.
    /// </summary>
    public void OnMobKilled(int mobID, MobFamilyTypes mobFamilyType)
    {
        // The popup comes first; its colour depends on whether any task currently targets this mob
        // or its family.
        string monsterName = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(mobID));
        int mobFamily = (int)mobFamilyType;
        Color color = isMobAQuestTarget(mobID, mobFamily) ? UIColors.Instance.KilledQuestMobColor :
            UIColors.Instance.KilledMobColor;
        MonsterDescription monsterDescription = MonstersDescriptions.S.GetMonsterByID(mobID);
        // An empty IconName is passed on as null.
        string iconName = (monsterDescription != null && monsterDescription.IconName.Length > 0) ?
            monsterDescription.IconName : null;
        HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("UI/KilledMob"), monsterName), 1f, color,
            "Mobs", iconName, string.Empty, "strikeout");

        // Tasks.
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            // Among plain tasks, only the first matching task at the current location advances.
            // Challenge tasks advance without a HUD message (false); global and quest tasks show
            // one.
            if ((task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0) &&
                processMobKill(task, mobID, mobFamily, true))
            {
                break;
            }
        }

        // Challenge tasks.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            processMobKill(task, mobID, mobFamily, false);
        }

        // Global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processMobKill(task, mobID, mobFamily, true);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processMobKill(questTask, mobID, mobFamily, true);
            }
        }

        // The kill is counted in player data after every task list has been processed.
        player.PlayerData.CompleteSomething(CompletionType.MonsterKilled);
    }

    /// <summary>
    /// Determines whether the mob is a quest target.
    /// </summary>
    private bool isMobAQuestTarget(int mobID, int mobFamilyType)
    {
        // Tasks.
        for (int index = 0; index < tasksList.Count; index++)
        {
            // Applies the same filters as the loops in OnMobKilled, so the popup colour matches
            // whether some task will advance.
            TaskData task = tasksList[index];
            if ((task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0) &&
                ShouldMobBeProcessed(task, mobID, mobFamilyType))
            {
                return true;
            }
        }

        // Challenge tasks.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            if (ShouldMobBeProcessed(challengeTasksList[index], mobID, mobFamilyType))
            {
                return true;
            }
        }

        // Global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            if (ShouldMobBeProcessed(globalTasksList[index], mobID, mobFamilyType))
            {
                return true;
            }
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID &&
                    ShouldMobBeProcessed(questTask, mobID, mobFamilyType))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether the mob should be processed by the given task.
    /// </summary>
    private bool ShouldMobBeProcessed(BaseTaskData task, int mobID, int mobFamilyType)
    {
        // KILL_MOB compares TargetID with the mob ID; KILL_MOB_FAMILY compares it with the family
        // enum's integer value. Only ACTIVE tasks match.
        return task.State == BaseTaskData.States.ACTIVE &&
            ((task.Type == TaskTypes.KILL_MOB && task.TargetID == mobID) || (task.Type == TaskTypes.KILL_MOB_FAMILY &&
            task.TargetID == mobFamilyType));
    }

    /// <summary>
    /// Processes the kill of the specified mob by specific task.
    /// </summary>
    private bool processMobKill(BaseTaskData task, int mobID, int mobFamilyType, bool bShowMessage)
    {
        if (ShouldMobBeProcessed(task, mobID, mobFamilyType))
        {
            // State is read after the increment, so the HUD message appears only if the task is
            // not reported completed at that point.
            task.CurrentAmount++;

            if (task.State != BaseTaskData.States.COMPLETED && bShowMessage)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
            }

            checkTaskCompletion(task);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Processes the day change by the specific task.
    /// </summary>
    private bool processDayChange(BaseTaskData task)
    {
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.SURVIVE)
        {
            task.CurrentAmount++;

            if (task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
            }

            checkTaskCompletion(task);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called after destruction of certain quest interactive entity.
    /// </summary>
    public void OnDestroyedInteractiveObject(EntityController.EntityTypes entityType)
    {
        // Both the localisation key and the icon name are built from the enum value's name.
        string name = Locale.Instance.Get("InteractiveObjects/" + entityType);
        Color color = isInteractiveEntityAQuestTarget(entityType) ?
            UIColors.Instance.KilledQuestInteractiveObjectColor : UIColors.Instance.KilledInteractiveObjectColor;
        string type = entityType.ToString().ToLower();
        // The icon name is the enum name lowercased with its first letter capitalised; a name
        // ABC_DEF, for example, gives Abc_def.
        string iconName = type[0].ToString().ToUpper() + type.Substring(1, type.Length - 1);
        HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("UI/DestroyedInteractiveObject"), name), 0.5f,
            color, "InteractiveObjects", iconName, string.Empty, "strikeout");

        // Challenge tasks.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            // Plain tasks are not checked for destroyed objects; only challenge, global and quest
            // tasks are.
            var task = challengeTasksList[index];
            processInteractiveObjectDestruction(task, entityType);
        }

        // Global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processInteractiveObjectDestruction(task, entityType);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processInteractiveObjectDestruction(questTask, entityType);
            }
        }
    }

    /// <summary>
    /// Determines whether the interactive entity is the quest target.
    /// </summary>
    private bool isInteractiveEntityAQuestTarget(EntityController.EntityTypes entityType)
    {
        // Challenge tasks.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            if (ShouldInteractiveEntityBeProcessed(challengeTasksList[index], entityType))
            {
                return true;
            }
        }

        // Global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            if (ShouldInteractiveEntityBeProcessed(globalTasksList[index], entityType))
            {
                return true;
            }
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID &&
                    ShouldInteractiveEntityBeProcessed(questTask, entityType))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether the interactive entity should be processed by the given task.
    /// </summary>
    private bool ShouldInteractiveEntityBeProcessed(BaseTaskData task, EntityController.EntityTypes entityType)
    {
        // KILL_OBJECT tasks store the entity type's integer value as their TargetID.
        return task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.KILL_OBJECT &&
            task.TargetID == (int)entityType;
    }

    /// <summary>
    /// Processes the interactive object destruction by the specific task.
    /// </summary>
    private bool processInteractiveObjectDestruction(BaseTaskData task, EntityController.EntityTypes entityType)
    {
        if (ShouldInteractiveEntityBeProcessed(task, entityType))
        {
            task.CurrentAmount++;

            if (task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
            }

            checkTaskCompletion(task);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when quest zone entered.
    /// </summary>
    public void OnQuestZoneEntered(int zoneID)
    {
        // Entering a quest activation zone asks for a refresh on the next Tick by setting the
        // timer to now. If a delayed refresh is already pending, it keeps its later time.
        if (QuestTasksSettings.S.IsQuestActivationZone(zoneID) && nextQuestTasksRefreshTime == 0f)
        {
            nextQuestTasksRefreshTime = Time.time;
        }

        // Clearing the throttle lets OnQuestZoneStay show the sleep message again immediately.
        nextNightMessageShowTime = 0f;
        // Nearby dangerous mobs and the current hour are sampled once and shared by every quest in
        // the loop.
        bool bNightMobsFound = BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance);
        byte currentHour = DayController.S.CurrentHour;

        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                // A value of 255 in MinHour or MaxHour means no bound, and MaxHour is exclusive.
                // Example: MinHour 6 with MaxHour 22 allows hours 6 through 21.
                bool bShouldProceedByTime = (questTask.MinHour == 255 || currentHour >= questTask.MinHour) &&
                    (questTask.MaxHour == 255 || currentHour < questTask.MaxHour);

                if (questTask.State == BaseTaskData.States.ACTIVE && questTask.Type == TaskTypes.REACH_ZONE &&
                    questTask.TargetID == zoneID)
                {
                    if (bShouldProceedByTime)
                    {
                        // Quests with CheckForZombies complete only when no dangerous mob is near.
                        // Otherwise they stay ACTIVE, and a later enter or stay tries again.
                        if (!questTask.CheckForZombies || !bNightMobsFound)
                        {
                            questTask.State = BaseTaskData.States.COMPLETED;
                        }
                    }

                    if (!bShouldProceedByTime)
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                    }
                }

                // A completed quest with a completion zone is delivered by entering that zone,
                // under the same hour and mob rules.
                if (questTask.CompletionZoneID >= 0 && questTask.CompletionZoneID == zoneID &&
                    questTask.State == BaseTaskData.States.COMPLETED)
                {
                    if (bShouldProceedByTime)
                    {
                        if (!questTask.CheckForZombies || !bNightMobsFound)
                        {
                            questTask.IsDelivered = true;
                            continue;
                        }
                    }

                    if (!bShouldProceedByTime)
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when quest zone exited.
    /// </summary>
    public void OnQuestZoneExit(int zoneID)
    {
        // Resets the message throttle so the next zone can show its message immediately.
        nextNightMessageShowTime = 0f;
    }

    /// <summary>
    /// Called while player stays in quest zone.
    /// </summary>
    public void OnQuestZoneStay(int zoneID)
    {
        // Repeats the checks of OnQuestZoneEntered on each call while the player is inside, so a
        // quest blocked by the hour or by nearby mobs completes once those clear.
        if (QuestTasksSettings.S.IsQuestActivationZone(zoneID) && nextQuestTasksRefreshTime == 0f)
        {
            nextQuestTasksRefreshTime = Time.time;
        }

        bool bNightMobsFound = BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance);
        byte currentHour = DayController.S.CurrentHour;

        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                bool bShouldProceedByTime = (questTask.MinHour == 255 || currentHour >= questTask.MinHour) &&
                    (questTask.MaxHour == 255 || currentHour < questTask.MaxHour);

                if (questTask.State == BaseTaskData.States.ACTIVE && questTask.Type == TaskTypes.REACH_ZONE &&
                    questTask.TargetID == zoneID)
                {
                    if (bShouldProceedByTime)
                    {
                        if (!questTask.CheckForZombies || !bNightMobsFound)
                        {
                            questTask.State = BaseTaskData.States.COMPLETED;
                        }
                    }

                    // The message repeats at most once every 1.9 seconds, just under its 2 second
                    // display time.
                    if (!bShouldProceedByTime && Time.time >= nextNightMessageShowTime)
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                        nextNightMessageShowTime = Time.time + 1.9f;
                    }
                }

                if (questTask.CompletionZoneID >= 0 && questTask.CompletionZoneID == zoneID &&
                    questTask.State == BaseTaskData.States.COMPLETED)
                {
                    if (bShouldProceedByTime)
                    {
                        if (!questTask.CheckForZombies || !bNightMobsFound)
                        {
                            questTask.IsDelivered = true;
                            continue;
                        }
                    }

                    // The delivery branch shares the same throttle, so both branches together show
                    // at most one message per 1.9 seconds.
                    if (!bShouldProceedByTime && Time.time >= nextNightMessageShowTime)
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                        nextNightMessageShowTime = Time.time + 1.9f;
                    }
                }
            }
        }
    }

    /// <summary>
    ///  Called when player learns a recipe.
    /// </summary>
    /// <param name="recipeID">The recipe ID.</param>
    public void OnPlayerLearnedRecipe(int recipeID)
    {
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID &&
                questTask.State == BaseTaskData.States.ACTIVE && questTask.Type == TaskTypes.LEARN_RECIPE)
            {
                // Applies the same all-linked-recipes rule as RegisterQuestTask; the cast likewise
                // needs TargetID to name a BookItem.
                var reciptItem = (BookItem)ShopsManager.S.GetAnyShopItem(questTask.TargetID);
                if (reciptItem != null)
                {
                    bool bRecipesLearned = true;
                    for (int index = 0; index < reciptItem.LinkedRecipeIDs.Count; index++)
                    {
                        if (!player.PlayerData.IsRecipeLearned(reciptItem.LinkedRecipeIDs[index]))
                        {
                            bRecipesLearned = false;
                            break;
                        }
                    }

                    if (bRecipesLearned)
                    {
                        questTask.State = BaseTaskData.States.COMPLETED;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when player opens a door.
    /// </summary>
    public void OnPlayerOpenedGenericDoor()
    {
        // Global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processGenericDoorOpening(task);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processGenericDoorOpening(questTask);
            }
        }
    }

    /// <summary>
    /// Processes the door openning by specific task.
    /// </summary>
    private bool processGenericDoorOpening(BaseTaskData task)
    {
        // Every opened generic door adds 1 to each active OPEN_DOOR task; no target ID is compared
        // and no HUD message is shown.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.OPEN_DOOR)
        {
            task.CurrentAmount++;
            checkTaskCompletion(task);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when player opens a lootbox.
    /// </summary>
    public void OnPlayerOpenedLootBox(WarehouseTrigger.Types type)
    {
        int typeValue = (int)type;

        // Global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processLootBoxOpening(task, typeValue);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processLootBoxOpening(questTask, typeValue);
            }
        }
    }

    /// <summary>
    /// Processes the opening of a lootbox by the specific task.
    /// </summary>
    private bool processLootBoxOpening(BaseTaskData task, int type)
    {
        // The lootbox type's integer value must equal TargetID; no HUD message is shown.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.OPEN_LOOTBOX && task.TargetID == type)
        {
            task.CurrentAmount++;
            checkTaskCompletion(task);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called after player uses an item.
    /// </summary>
    public void OnPlayerUsedItem(Item itemData)
    {
        // Handle the task-specific tasks.
        for (int index = 0; index < Tasks.Count; index++)
        {
            TaskData task = Tasks[index];

            // A FORBID_ITEMS_USAGE sub-task fails when an item of the forbidden type is used. For
            // weapons the melee flag must also match: if melee use is forbidden, using a ranged
            // weapon skips the task.
            SubTaskData subTask = task.GetSubTask(SubTaskData.Types.FORBID_ITEMS_USAGE, BaseTaskData.States.ACTIVE);
            if (subTask != null && subTask.ForbiddenItemUsageType == itemData.Type)
            {
                if (itemData.Type == Item.Types.WEAPON)
                {
                    // Items of type WEAPON must be WeaponItem instances for this cast.
                    var weapon = (WeaponItem)itemData;

                    bool bIsMeleeWeapon = WeaponItem.IsMeleeWeapon(weapon.WeaponType);
                    if (bIsMeleeWeapon != subTask.IsMeleeWeaponUsageForbidden)
                    {
                        continue;
                    }
                }

                subTask.State = BaseTaskData.States.FAILED;
            }
        }

        // Handle the general challenges.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            processItemUsage(task, itemData);
        }

        // Handle the general global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processItemUsage(task, itemData);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processItemUsage(questTask, itemData);
            }
        }
    }

    /// <summary>
    /// Processes the usage of the specified item by the specific task.
    /// </summary>
    private bool processItemUsage(BaseTaskData task, Item item)
    {
        // USE_ITEM tasks count each use of the item whose ID equals TargetID.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.USE_ITEM && task.TargetID == item.ID)
        {
            task.CurrentAmount++;

            if (task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));
            }

            checkTaskCompletion(task);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when an item was blown-up.
    /// </summary>
    public void OnPlayerBlownItem(int itemID)
    {
        // Handle the general challenges.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            processItemBlowUp(task, itemID);
        }

        // Handle the general global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processItemBlowUp(task, itemID);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processItemBlowUp(questTask, itemID);
            }
        }
    }

    /// <summary>
    /// Processes the blow up of the specified item by the specific task.
    /// </summary>
    private bool processItemBlowUp(BaseTaskData task, int itemID)
    {
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.BLOW_ITEM && task.TargetID == itemID)
        {
            task.CurrentAmount++;

            // The HUD message appears on every counted blow-up, including the one that completes
            // the task.
            HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));

            checkTaskCompletion(task);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called after item is used to sleep in it.
    /// </summary>
    /// <param name="itemID">The sleeping item identifier.</param>
    public void OnPlayerWentToSleep(int itemID)
    {
        // Handle the general challenges.
        for (int index = 0; index < challengeTasksList.Count; index++)
        {
            var task = challengeTasksList[index];
            processPlayerWentToSleep(task, itemID);
        }

        // Handle the general global tasks.
        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processPlayerWentToSleep(task, itemID);
        }

        // Quest tasks.
        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processPlayerWentToSleep(questTask, itemID);
            }
        }
    }

    /// <summary>
    /// Processes the sleep in the item by the specific task.
    /// </summary>
    private bool processPlayerWentToSleep(BaseTaskData task, int itemID)
    {
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.SLEEP && task.TargetID == itemID)
        {
            task.CurrentAmount++;
            // As with blow-ups, the message appears on each counted sleep whatever the state.
            HUD.Instance.ShowMessage(new HUD.MessageData(task, 0f, false));

            checkTaskCompletion(task);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called after player attacks with a specified weapon.
    /// </summary>
    public void OnPlayerAttacked(WeaponItem weaponData)
    {
        // Handle the task-specific tasks.
        for (int index = 0; index < Tasks.Count; index++)
        {
            TaskData task = Tasks[index];

            SubTaskData subTask = task.GetSubTask(SubTaskData.Types.FORBID_ITEMS_USAGE, BaseTaskData.States.ACTIVE);
            // Mirrors the weapon branch of OnPlayerUsedItem for attacks: the sub-task fails only
            // when the weapon's melee flag equals the forbidden one.
            if (subTask != null && subTask.ForbiddenItemUsageType == weaponData.Type)
            {
                bool bIsMeleeWeapon = WeaponItem.IsMeleeWeapon(weaponData.WeaponType);
                if (bIsMeleeWeapon == subTask.IsMeleeWeaponUsageForbidden)
                {
                    subTask.State = BaseTaskData.States.FAILED;
                }
            }
        }
    }

    /// <summary>
    /// Called after player injures bot.
    /// </summary>
    public void OnPlayerInjuredBot()
    {
        for (int index = 0; index < Tasks.Count; index++)
        {
            TaskData task = Tasks[index];

            // Any injury fails the active NO_DIRECT_DAMAGE sub-task of every plain task, whatever
            // its location.
            var subTask = task.GetSubTask(SubTaskData.Types.NO_DIRECT_DAMAGE, BaseTaskData.States.ACTIVE);
            if (subTask != null)
            {
                subTask.State = BaseTaskData.States.FAILED;
            }
        }
    }

    /// <summary>
    /// Called after bot injures player.
    /// </summary>
    public void OnBotInjuredPlayer()
    {
        for (int index = 0; index < Tasks.Count; index++)
        {
            TaskData task = Tasks[index];

            // Likewise fails the active NO_DAMAGE_FROM_BOTS sub-task of every plain task.
            var subTask = task.GetSubTask(SubTaskData.Types.NO_DAMAGE_FROM_BOTS, BaseTaskData.States.ACTIVE);
            if (subTask != null)
            {
                subTask.State = BaseTaskData.States.FAILED;
            }
        }
    }

    /// <summary>
    /// Called when player completed or failed a task.
    /// </summary>
    /// <param name="task">The task.</param>
    public void OnTaskCompleted(TaskData task)
    {
        // Fetch tasks raise the counter that ReportCompletedTask, RemoveTask and RevokeTask later
        // lower. The flag turns on while the counter is positive.
        if (task.IsFetchTask)
        {
            completedFetchTasks++;
        }

        if (completedFetchTasks > 0)
        {
            ShouldPlayerReturnToBase = true;
        }

        player.PlayerData.CompleteSomething(CompletionType.Achievement);
        // The file cleanup is shared with OnTaskFailed.
        onTaskFinished(task);
    }

    /// <summary>
    /// Called when task has failed (e.g. quest).
    /// </summary>
    /// <param name="task">The task.</param>
    public void OnTaskFailed(TaskData task)
    {
        onTaskFinished(task);
    }

    /// <summary>
    /// Processes task finish by finished or failed to perform specific actions.
    /// </summary>
    private void onTaskFinished(TaskData task)
    {
        switch (task.Type)
        {
            case TaskTypes.RECOVER_INVENTORY:

                // Remove temp inventory.
                string newPath = NativePlugin.GetDocumentsDirectory() + FPSPlayer.GetDroppedInventoryFileName(
                    task.UserIndex);
                if (Useful.IsFileExists(newPath))
                {
                    File.Delete(newPath);
                }

                break;
        }
    }

    /// <summary>
    /// Called when player completes a challenge.
    /// </summary>
    /// <param name="challengeTask">The challenge task.</param>
    public void OnChallengeTaskCompleted(ChallengeTaskData challengeTask)
    {
        // The completion is registered in PlayerData before CompleteChallengeTask, so it stays
        // recorded even when the report returns false and the task stays listed.
        player.PlayerData.RegisterCompletedChallengeTask(challengeTask.ID);
        CompleteChallengeTask(challengeTask);
    }

    /// <summary>
    /// Called when player completes a global task.
    /// </summary>
    /// <param name="globalTask">The global task.</param>
    public void OnGlobalTaskCompleted(GlobalTaskData globalTask)
    {
        // Registered in GlobalPlayerData first; Load later drops saved global tasks whose IDs are
        // found completed there.
        GlobalPlayerData.S.RegisterCompletedGlobalTask(globalTask.ID);
        CompleteGlobalTask(globalTask);
    }

    /// <summary>
    /// Called when player completes a quest task.
    /// </summary>
    /// <param name="questTask">The quest task.</param>
    public void OnQuestTaskCompleted(QuestTaskData questTask)
    {
        // Remove quest items that are to be hand-in.
        if (questTask.CompletionZoneID >= 0 && questTask.Type == TaskTypes.FIND_ITEM)
        {
            // Hand-in quests with a completion zone take their items from the player at this
            // point. TargetObjectsCount is passed by ref, so the callee may change the quest's
            // field.
            player.TakePlayerItems(questTask.TargetID, RecipeData.InteractionTypes.DEFAULT,
                ref tempItemsList, ref questTask.TargetObjectsCount);
        }

        // Generated quests are not recorded as completed in PlayerData or as completed story
        // quests.
        if (!questTask.IsGeneratedQuest)
        {
            player.PlayerData.RegisterCompletedQuestTask(questTask.ID, questTask.IsTutorialQuest);

            GlobalPlayerData.S.RegisterCompletedStoryQuest(questTask.ID);
        }

        // Chooses which global task type this completion counts toward: generated quests count as
        // contracts, non-primary quests as secondary, the rest as primary.
        TaskTypes relevantTaskType = TaskTypes.PRIMARY_QUEST_COMPLETION;
        if (questTask.IsGeneratedQuest)
        {
            relevantTaskType = TaskTypes.CONTRACT_COMPLETION;
        }
        else if (!questTask.IsPrimaryQuest)
        {
            relevantTaskType = TaskTypes.SECONDARY_QUEST_COMPLETION;
        }

        for (int index = 0; index < globalTasksList.Count; index++)
        {
            var task = globalTasksList[index];
            processQuestCompletion(task, relevantTaskType, questTask.ID);
        }

        if (OnQuestTaskCompletion != null)
        {
            OnQuestTaskCompletion(questTask);
        }
    }

    /// <summary>
    /// Processes the quest completion by the specific task.
    /// </summary>
    private bool processQuestCompletion(BaseTaskData task, TaskTypes taskType, int targetID)
    {
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == taskType)
        {
            // A TargetID of -1 matches any quest of the chosen kind; otherwise the quest ID must
            // match.
            if (task.TargetID == -1 || task.TargetID == targetID)
            {
                task.CurrentAmount++;
                checkTaskCompletion(task);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called when player starts quest delivery.
    /// </summary>
    /// <param name="questTask">The quest task.</param>
    public void OnQuestTaskDeliveryStarted(QuestTaskData questTask)
    {
        // Only forwards the quest to listeners; no state changes here.
        if (OnQuestTaskDeliveryStart != null)
        {
            OnQuestTaskDeliveryStart(questTask);
        }
    }

    /// <summary>
    /// Called when player character dies.
    /// </summary>
    public void OnPlayerDeath()
    {
        // Flag completed tasks of the current location.
        for (int index = 0; index < tasksList.Count; index++)
        {
            TaskData task = tasksList[index];
            if (task.State == BaseTaskData.States.COMPLETED)
            {
                // Plain tasks use GameClient's current location, with -1 matching any location.
                // Quest tasks use the player's loaded location and are flagged whatever their
                // state.
                if (task.LocationID == GameClient.S.CurrentLocationID || task.LocationID == -1)
                {
                    player.SetDiedAfterCompletionTaskFlag(task);
                }
            }
        }

        foreach (var questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                player.SetDiedAfterCompletionTaskFlag(questTask);
            }
        }
    }

    /// <summary>
    /// Checks the tasks completion.
    /// </summary>
    private bool checkTaskCompletion(BaseTaskData task)
    {
        // Only reads State, returning true when it is COMPLETED and false for any other state; it
        // changes no state itself.
        if (task.State == BaseTaskData.States.COMPLETED)
        {
            return true;
        }

        return false;
    }
}
