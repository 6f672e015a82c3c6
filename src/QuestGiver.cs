/*
 * Decides which quest an NPC offers and shows it on the HUD while the player stands in the NPC's
 * trigger. The static GetAvailableQuestDescriptor filters the current map's descriptors for one
 * NPC by processed state, conditions and hour window. It either returns the first match or picks a
 * random one and remembers that pick per NPC in player data, so later calls return the same task.
 * OnTriggerEnter calls it, creates or reuses a generated quest that the tasks manager keeps until
 * its reset time, and registers a HUD message, which OnTriggerExit removes. Each instance is in
 * AllQuestGivers from Awake until OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestGiver : CachedMonoBehaviour {
    /// <summary>
    /// Set to true when a notice-board NPC is entered and has nothing to offer; this class only
    /// sets it.
    /// </summary>
    public static bool NoNoticeBoardQuests = false;
    public static HashSet<QuestGiver> AllQuestGivers = new HashSet<QuestGiver>();

    /// <summary>
    /// Shared scratch buffer for random candidates; it is cleared at the start of each call and
    /// before each return that used it, so nothing carries over between calls.
    /// </summary>
    private static BetterList<QuestTaskDescriptor> tempDescriptorsList = new BetterList<QuestTaskDescriptor>();

    /// <summary>
    /// With bSelectRandom false, the first descriptor that passes the filters decides the result.
    /// The result is null when that descriptor is outside its hour window, without looking further.
    /// </summary>
    public static QuestTaskDescriptor GetAvailableQuestDescriptor(int npcID, bool bSelectRandom = true) {
        List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
        tempDescriptorsList.Clear();
        if (descriptors != null) {
            NPCData npc = NPCsManager.S[npcID];
            byte hour = DayController.S.CurrentHour;
            if (npc == null) {
                UnityEngine.Debug.LogError("Global quest giver logic failure - can't get data for NPC " + NPCIdentifiers.S.GetValue(npcID) + "!");
                return null;
            }

            // A notice board offers nothing while the player holds any generated, non-primary
            // quest.
            foreach (QuestTaskData t in GameClient.player.tasksManager.QuestTasks) {
                if (!t.IsPrimaryQuest && t.IsGeneratedQuest && npc.IsNoticeBoard) {
                    return null;
                }
            }

            int mapID = -1;
            // TryGetValue outputs 0 on a miss, which could match a real task ID 0, so the miss is
            // forced back to -1.
            if (!GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.TryGetValue(npcID, out mapID)) {
                mapID = -1;
            }

            for (int i = 0; i < descriptors.Count; i++) {
                QuestTaskDescriptor t = descriptors[i];
                if (t.QuestGiverID == npcID && !GameClient.player.tasksManager.IsQuestProcessed(t.QuestTaskID)
                    && t.AreConditionsMet(GameClient.player, npcID, bSelectRandom)) {
                    // A MinHour or MaxHour of 255 turns that bound off; the upper bound is
                    // exclusive, e.g. MinHour 8, MaxHour 20 accepts hours 8 to 19 but not 20.
                    bool isInHoursInterval = (t.MinHour == 255 || hour >= t.MinHour) && (t.MaxHour == 255 || hour < t.MaxHour);
                    if (bSelectRandom) {
                        // The remembered pick wins over every other candidate; if it is outside
                        // its hours the result is null rather than another task.
                        if (t.QuestTaskID == mapID) {
                            // The memorized task must be used always!
                            tempDescriptorsList.Clear();
                            return isInHoursInterval ? t : null;
                        }

                        if (isInHoursInterval) {
                            tempDescriptorsList.Add(t);
                        }
                    }
                    else {
                        return isInHoursInterval ? t : null;
                    }
                }
            }
        }

        if (tempDescriptorsList.Count > 0) {
            // The int overload excludes the upper bound, so with 3 candidates the index is 0, 1 or
            // 2.
            int index = UnityEngine.Random.Range(0, tempDescriptorsList.Count);
            QuestTaskDescriptor res = tempDescriptorsList[index];
            // Storing the pick makes the next call hit the remembered-task branch for this NPC.
            if (GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.ContainsKey(npcID)) {
                GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps[npcID] = res.QuestTaskID;
            }
            else {
                GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.Add(npcID, res.QuestTaskID);
            }

            tempDescriptorsList.Clear();
            return res;
        }

        return null;
    }

    [HideInInspector]
    [SerializeField]
    public int QuestGiverID = -1;

    private QuestTaskDescriptor currentQuestDescriptor;
    private QuestTaskData currentGeneratedQuest;
    private ThreeDimensionalButton button;
    private bool bHasPlayerInside;
    public float VisibilityDistance = 10f;
    public float ButtonHeightOffset = 1.5f;
    public float ButtonForwardMultiplier = 0.1f;
    public Vector3 ButtonOffset = Vector3.zero;
    public bool IsPlayerInside() { return bHasPlayerInside; }

    private void Awake() {
        AllQuestGivers.Add(this);
    }

    public void OnDestroy() {
        AllQuestGivers.Remove(this);
        freeButton();
    }

    public void OnTriggerEnter(Collider col) {
        // The flag drops duplicate enter events, e.g. from a second collider on layer 11.
        if (!bHasPlayerInside && col.gameObject.layer == 11) {
            bHasPlayerInside = true;

            GeneratedQuestData data = GameClient.player.tasksManager.GetGeneratedQuestData(QuestGiverID);
            // An expired generated quest is dropped so a fresh one is generated below.
            if (data != null && Time.time >= data.ResetTime) {
                GameClient.player.tasksManager.RemoveGeneratedQuestData(QuestGiverID);
                data = null;
            }

            // Runs even when HUD.Instance is null, so a random pick is remembered even if no
            // message is shown.
            currentQuestDescriptor = GetAvailableQuestDescriptor(QuestGiverID);
            if (HUD.Instance != null) {
                if (currentQuestDescriptor != null) {
                    if (currentQuestDescriptor.IsGeneratedQuest) {
                        currentGeneratedQuest = null;
                        if (data == null) {
                            currentGeneratedQuest = currentQuestDescriptor.GenerateTask(GameClient.player, true);
                            GameClient.player.tasksManager.RegisterGeneratedQuestData(QuestGiverID, currentGeneratedQuest);
                        } else {
                            currentGeneratedQuest = data.Quest;
                        }

                        HUD.Instance.RegisterGeneratedQuestMessage(currentGeneratedQuest);
                    } else {
                        HUD.Instance.RegisterSecondaryQuestMessage(currentQuestDescriptor);
                    }
                }
                else {
                    NPCData npcData = NPCsManager.S[QuestGiverID];
                    // NPCsManager.S is indexed again without a null check, unlike in
                    // GetAvailableQuestDescriptor.
                    if (npcData.IsNoticeBoard) {
                        NoNoticeBoardQuests = true;
                    }
                }
            }
        }
    }

    public void OnTriggerExit(Collider col) {
        if (bHasPlayerInside && col.gameObject.layer == 11) {
            bHasPlayerInside = false;
            if (HUD.Instance != null) {
                // A generated quest was registered instead of the descriptor, so it is checked
                // first to remove the matching message.
                if (currentGeneratedQuest != null) {
                    HUD.Instance.RemoveGeneratedQuestMessage(currentGeneratedQuest);
                }
                else if (currentQuestDescriptor != null) {
                    HUD.Instance.RemoveSecondaryQuestMessage(currentQuestDescriptor);
                }
            }

            currentGeneratedQuest = null;
            currentQuestDescriptor = null;
        }
    }

    private void Update() {
    }

    /// <summary>
    /// Returns the button to the HUD and clears the reference so a second call does nothing.
    /// </summary>
    private void freeButton() {
        if (button != null) {
            HUD.Instance.Free3DButton(button);
            button = null;
        }
    }

    /// <summary>
    /// Returns false whenever the player is not ready or any window, controller, menu or death
    /// sequence is active.
    /// </summary>
    private bool canGiveQuest() {
        if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null
                || UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || QTEController.Instance != null
                || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || IngameMenuController.Instance != null
                || !UIWindowsManager.IsStackEmpty || FPSPlayer.IsHorrificDeath) {
            return false;
        }

        return true;
    }

}
