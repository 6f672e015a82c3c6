/*
 * Describes one quest as loaded from game data: it decides whether the quest may start for a
 * player, builds the runtime QuestTaskData from itself, and reads and writes itself in a fixed
 * binary order. AreConditionsMet is the gate checked first. GenerateTask then copies the
 * descriptor's fields into a new task, and a callback may fill the task's rewards chest
 * afterwards. Save and Load must stay field-for-field mirrors of each other, since nothing but
 * list and map counts marks where one value ends and the next begins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class QuestTaskDescriptor : ISerializable
{
	// The HUD element that the tutorial points at when the quest starts
	public enum UIHilightedElementTypes
	{
		NONE = 0,
		HUD_FIRE_BUTTON,
		HUD_THROW_BUTTON,
		HUD_FIRST_BELT_SLOT,
		HUD_FIRST_FILLED_BELT_SLOT,
		HUD_TARGET_BELT_SLOT,
		HUD_FIRST_CRAFT_SHORTCUT,
		HUD_FIRST_CAMPFIRE_FUEL_BUTTON,
		HUD_INVENTORY_BUTTON,
		HUD_QUEST_SELECTOR,
		HUD_RECIPES_BUTTON,
		HUD_SETTINGS_BUTTON,
		HUD_TASKS_BUTTON
	}

	// The side of the element where the hilight arrow stands
	public enum UIHilightTypes
	{
		TOP = 0,
		BOTTOM,
		LEFT,
		RIGHT
	}

	// What taking the quest unlocks for the player
	public enum UnlockedActionTypes
	{
		NONE = 0,
		ALLOW_INVENTORY_ACCESS,
		ALLOW_THROWABLE_WEAPONS
	}

	private byte version = 0;

	public int QuestTaskID = -1;
	public int MapID = -1;
	public TaskTypes TaskType = TaskTypes.UNKNOWN;
	public int TargetID = -1;
	public int TargetObjectsCount;

	public long ExperienceReward;
	public long MonetaryReward;
	public int SkillPointsReward;
	public int RewardDropListID = -1;

	public bool IsPrimaryQuest;
	public bool IsFinalPrimaryQuest;
	public bool IsTutorialQuest;
	public bool IsFinalTutorialQuest;
	public bool IsGeneratedQuest;
	// Skipped (completed with the tutorial quest before it) outside the tutorial mode
	public bool IsSkipped;
	public bool IsAutoSwitch;
	public bool ShowCheckpointIndication = true;
	public bool SaveCheckpointData = true;

	public int QuestGiverID = -1;
	public int DialogNPCID = -1;
	// Hours of the day when the quest proceeds (255: any)
	public byte MinHour = byte.MaxValue;
	public byte MaxHour = byte.MaxValue;
	// The quest starts once the player has entered this quest zone
	public int ActivationZoneID = -1;
	public int CompletionZoneID = -1;

	public List<int> RequiredQuestIDsList = new List<int>();
	public List<int> LearnedRecipeIDsList = new List<int>();
	public Dictionary<int, int> ItemsRemovedOnCompletionMap = new Dictionary<int, int>();

	public UnlockedActionTypes UnlockedActionType = UnlockedActionTypes.NONE;
	public UIHilightedElementTypes UIHilightedElementType = UIHilightedElementTypes.NONE;
	public UIHilightTypes UIHilightType = UIHilightTypes.BOTTOM;
	public float UIHilightTimeout;

	public string ActivationSoundPath = string.Empty;
	public string CompletionSoundPath = string.Empty;
	public string MessageIconPath = string.Empty;

	/// <summary>
	/// The localized quest text holds the title before a {TitleEnd} marker, and without the marker
	/// the whole text is the title. For example, "Find water{TitleEnd}Go to the well" gives "Find
	/// water".
	/// </summary>
	public string QuestTitle
	{
		get
		{
			string text = UI.GetQuestTaskText(QuestTaskID);
			int titleEndIndex = text.IndexOf("{TitleEnd}");
			return titleEndIndex != -1 ? text.Substring(0, titleEndIndex) : text;
		}
	}

	// A quest with a giver starts only when its giver (npcID) is asked for it
	public bool AreConditionsMet(Player player, int npcID = -1, bool bSelectRandom = false)
	{
		// The giver must match exactly. A quest with no giver (-1) passes only when called with
		// the default npcID of -1, and a quest that has a giver never passes that default call.
		if (QuestGiverID != npcID)
			return false;

		// In tutorial mode, skipped quests are still offered.
		if (IsSkipped && GlobalPlayerData.S.CurrentGameMode != GameModes.TUTORIAL)
			return false;

		// Generated quests can be offered again after completion, while authored ones are offered
		// only until they are completed.
		if (!IsGeneratedQuest && player.PlayerData.IsQuestTaskCompleted(QuestTaskID))
			return false;

		// A negative zone ID means that no zone entry is required.
		if (ActivationZoneID >= 0 && !QuestZoneTrigger.HasPlayerEnteredZone(ActivationZoneID))
			return false;

		// Every listed prerequisite must already be completed; an empty list imposes no
		// requirement.
		for (int i = 0; i < RequiredQuestIDsList.Count; ++i)
		{
			if (!player.PlayerData.IsQuestTaskCompleted(RequiredQuestIDsList[i]))
				return false;
		}

		return true;
	}

	public QuestTaskData GenerateTask(Player player, bool bGenerateRewards = true)
	{
		QuestTaskData questTask = new QuestTaskData(player);
		questTask.ID = QuestTaskID;
		questTask.Type = TaskType;
		questTask.TargetID = TargetID;
		questTask.TargetObjectsCount = TargetObjectsCount;
		questTask.ExperienceReward = ExperienceReward;
		questTask.MonetaryReward = MonetaryReward;
		questTask.SkillPointsReward = SkillPointsReward;
		questTask.IsPrimaryQuest = IsPrimaryQuest;
		questTask.IsTutorialQuest = IsTutorialQuest;
		questTask.IsGeneratedQuest = IsGeneratedQuest;
		questTask.MinHour = MinHour;
		questTask.MaxHour = MaxHour;
		questTask.CompletionZoneID = CompletionZoneID;

		// The chest is delivered through a callback, so RewardsChest may still be unset when the
		// task is returned. It stays unset when there is no drop list or when bGenerateRewards is
		// false.
		if (RewardDropListID >= 0 && bGenerateRewards)
		{
			player.GenerateChest(RewardDropListID, new Action<ItemsStorage>((chest) => {
				questTask.RewardsChest = chest;
			}));
		}

		return questTask;
	}

	public void Save(BinaryWriter writer)
	{
		// The write order here defines the record format, and Load reads the same sequence. A
		// field that is added or moved must therefore change in both methods.
		writer.Write(version);
		writer.Write(QuestTaskID);
		writer.Write(MapID);
		writer.Write((int)TaskType);
		writer.Write(TargetID);
		writer.Write(TargetObjectsCount);

		writer.Write(ExperienceReward);
		writer.Write(MonetaryReward);
		writer.Write(SkillPointsReward);
		writer.Write(RewardDropListID);

		writer.Write(IsPrimaryQuest);
		writer.Write(IsFinalPrimaryQuest);
		writer.Write(IsTutorialQuest);
		writer.Write(IsFinalTutorialQuest);
		writer.Write(IsGeneratedQuest);
		writer.Write(IsSkipped);
		writer.Write(IsAutoSwitch);
		writer.Write(ShowCheckpointIndication);
		writer.Write(SaveCheckpointData);

		writer.Write(QuestGiverID);
		writer.Write(DialogNPCID);
		writer.Write(MinHour);
		writer.Write(MaxHour);
		writer.Write(ActivationZoneID);
		writer.Write(CompletionZoneID);

		writeList(writer, RequiredQuestIDsList);
		writeList(writer, LearnedRecipeIDsList);
		// The map is written as its count, followed by each key and value as a pair of ints.
		writer.Write(ItemsRemovedOnCompletionMap.Count);
		foreach (var kvp in ItemsRemovedOnCompletionMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}

		// The enums are narrowed to one byte each, so their values must stay below 256; TaskType,
		// by contrast, is written as a full int.
		writer.Write((byte)UnlockedActionType);
		writer.Write((byte)UIHilightedElementType);
		writer.Write((byte)UIHilightType);
		writer.Write(UIHilightTimeout);

		// BinaryWriter writes strings with a length prefix and rejects null, so these paths must
		// stay non-null; they start out as empty strings.
		writer.Write(ActivationSoundPath);
		writer.Write(CompletionSoundPath);
		writer.Write(MessageIconPath);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		QuestTaskID = reader.ReadInt32();
		MapID = reader.ReadInt32();
		TaskType = (TaskTypes)reader.ReadInt32();
		TargetID = reader.ReadInt32();
		TargetObjectsCount = reader.ReadInt32();

		ExperienceReward = reader.ReadInt64();
		MonetaryReward = reader.ReadInt64();
		SkillPointsReward = reader.ReadInt32();
		RewardDropListID = reader.ReadInt32();

		IsPrimaryQuest = reader.ReadBoolean();
		IsFinalPrimaryQuest = reader.ReadBoolean();
		IsTutorialQuest = reader.ReadBoolean();
		IsFinalTutorialQuest = reader.ReadBoolean();
		IsGeneratedQuest = reader.ReadBoolean();
		IsSkipped = reader.ReadBoolean();
		IsAutoSwitch = reader.ReadBoolean();
		ShowCheckpointIndication = reader.ReadBoolean();
		SaveCheckpointData = reader.ReadBoolean();

		QuestGiverID = reader.ReadInt32();
		DialogNPCID = reader.ReadInt32();
		MinHour = reader.ReadByte();
		MaxHour = reader.ReadByte();
		ActivationZoneID = reader.ReadInt32();
		CompletionZoneID = reader.ReadInt32();

		// readList and the map loop clear the existing contents first, so loading into a reused
		// descriptor replaces its lists rather than appending to them.
		readList(reader, RequiredQuestIDsList);
		readList(reader, LearnedRecipeIDsList);
		ItemsRemovedOnCompletionMap.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
		{
			int itemID = reader.ReadInt32();
			// Dictionary.Add throws on a repeated item ID, so the data must list each item only
			// once.
			ItemsRemovedOnCompletionMap.Add(itemID, reader.ReadInt32());
		}

		UnlockedActionType = (UnlockedActionTypes)reader.ReadByte();
		UIHilightedElementType = (UIHilightedElementTypes)reader.ReadByte();
		UIHilightType = (UIHilightTypes)reader.ReadByte();
		UIHilightTimeout = reader.ReadSingle();

		ActivationSoundPath = reader.ReadString();
		CompletionSoundPath = reader.ReadString();
		MessageIconPath = reader.ReadString();
	}

	/// <summary>
	/// Writes the count and then each int in order; readList reverses this.
	/// </summary>
	static void writeList(BinaryWriter writer, List<int> list)
	{
		writer.Write(list.Count);
		for (int i = 0; i < list.Count; ++i)
			writer.Write(list[i]);
	}

	static void readList(BinaryReader reader, List<int> list)
	{
		list.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
			list.Add(reader.ReadInt32());
	}
}
