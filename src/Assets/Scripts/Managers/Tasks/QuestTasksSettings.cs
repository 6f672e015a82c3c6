/*
 * Holds every quest descriptor from the QuestTasks data in a lazily created singleton, and indexes
 * the descriptors by quest ID, by map ID and by activation zone. Load rebuilds the list and all
 * three indexes together, so they always describe the same set, and Reload reruns loading on the
 * existing instance. The tutorial queries scan the whole list and ask MapsDescriptions for each
 * quest's map mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class QuestTasksSettings : ISerializable
{
	byte version = 0;

	List<QuestTaskDescriptor> QuestTaskDescriptors = new List<QuestTaskDescriptor>();

	Dictionary<int, QuestTaskDescriptor> descriptorsMap = new Dictionary<int, QuestTaskDescriptor>();
	Dictionary<int, List<QuestTaskDescriptor>> mapDescriptorsMap = new Dictionary<int, List<QuestTaskDescriptor>>();
	HashSet<int> activationZoneIDs = new HashSet<int>();

	private static QuestTasksSettings instance = null;
	/// <summary>
	/// The first access creates the instance and loads its data.
	/// </summary>
	public static QuestTasksSettings S { get { if(instance==null) {createInstance();} return instance;}}

	public static void Reload()
	{
		if(instance!=null)
			instance.LoadData();
		else
			createInstance();
	}

	static void createInstance()
	{
		instance = new QuestTasksSettings();
		instance.LoadData();
	}

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("QuestTasks", "Data", this);
	}

	public QuestTaskDescriptor GetQuestDescriptor(int questTaskID)
	{
		QuestTaskDescriptor descriptor = null;
		// Returns null for an unknown quest ID.
		return descriptorsMap.TryGetValue(questTaskID, out descriptor) ? descriptor : null;
	}

	// The quests of a map, or null
	public List<QuestTaskDescriptor> GetDescriptors(int mapID)
	{
		List<QuestTaskDescriptor> descriptors = null;
		return mapDescriptorsMap.TryGetValue(mapID, out descriptors) ? descriptors : null;
	}

	public bool IsQuestActivationZone(int zoneID)
	{
		return activationZoneIDs.Contains(zoneID);
	}

	public int GetTutorialQuestsCount(GameModes gameMode)
	{
		int count = 0;
		for (int i = 0; i < QuestTaskDescriptors.Count; ++i)
		{
			if (isTutorialQuestOfMode(QuestTaskDescriptors[i], gameMode))
				++count;
		}
		return count;
	}

	// The tutorial quest of the mode that follows (requires) the given one
	public QuestTaskDescriptor GetNextTutorialQuestDescriptor(GameModes gameMode, int questTaskID)
	{
		for (int i = 0; i < QuestTaskDescriptors.Count; ++i)
		{
			QuestTaskDescriptor descriptor = QuestTaskDescriptors[i];
			// Tutorial quests chain through RequiredQuestIDsList. The first quest in list order
			// that requires the given ID is returned.
			if (isTutorialQuestOfMode(descriptor, gameMode) && descriptor.RequiredQuestIDsList.Contains(questTaskID))
				return descriptor;
		}
		return null;
	}

	bool isTutorialQuestOfMode(QuestTaskDescriptor descriptor, GameModes gameMode)
	{
		MapDescription map = MapsDescriptions.S.GetMapByID(descriptor.MapID);
		// A quest whose map is unknown counts as a tutorial of no mode.
		return descriptor.IsTutorialQuest && map != null && map.Mode == gameMode;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);

		writer.Write(QuestTaskDescriptors.Count);
		for(int i=0; i<QuestTaskDescriptors.Count; ++i)
		{
			QuestTaskDescriptors[i].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		int count = reader.ReadInt32();
		// All four collections are cleared before reading, so a reload leaves no stale entries.
		QuestTaskDescriptors.Clear();
		descriptorsMap.Clear();
		mapDescriptorsMap.Clear();
		activationZoneIDs.Clear();
		for(int i=0; i<count; ++i)
		{
			QuestTaskDescriptor descriptor = new QuestTaskDescriptor();
			descriptor.Load(reader);
			QuestTaskDescriptors.Add(descriptor);
			// Add throws on a duplicate quest ID, which aborts the rest of the load.
			descriptorsMap.Add(descriptor.QuestTaskID, descriptor);

			List<QuestTaskDescriptor> descriptors = null;
			if(!mapDescriptorsMap.TryGetValue(descriptor.MapID, out descriptors))
			{
				descriptors = new List<QuestTaskDescriptor>();
				mapDescriptorsMap.Add(descriptor.MapID, descriptors);
			}
			descriptors.Add(descriptor);

			// Only zones that actually activate some quest enter the set that
			// IsQuestActivationZone checks.
			if (descriptor.ActivationZoneID >= 0)
				activationZoneIDs.Add(descriptor.ActivationZoneID);
		}
	}
}
