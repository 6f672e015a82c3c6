/*
 * Lazily loaded singleton holding every global task descriptor, indexed both by task ID and by
 * game mode. The first read of S creates the instance and loads the data, while Reload refreshes
 * an existing instance in place. Load clears and rebuilds all three collections from the binary
 * stream, so the list and both maps describe the same descriptors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class GlobalTasksSettings: ISerializable
{
	byte version = 0;

	List<GlobalTaskDescriptor> GlobalTaskDescriptors = new List<GlobalTaskDescriptor>(50);

	Dictionary<int, GlobalTaskDescriptor> descriptorsMap = new Dictionary<int, GlobalTaskDescriptor>();
	Dictionary<GameModes, List<GlobalTaskDescriptor>> gameModesDescriptorsMap = new Dictionary<GameModes, List<GlobalTaskDescriptor>>();
	
	
	private static GlobalTasksSettings instance = null;
	public static GlobalTasksSettings S { get { if(instance==null) {createInstance();} return instance;}}
	public static bool IsInitialized{ get{return instance!=null;} }
	
	public static void Reload()
	{
		if(instance!=null)
			instance.LoadData();
		else
		{
			createInstance();
		}
	}
	static void createInstance()
	{
		instance = new GlobalTasksSettings();
		instance.LoadData();
	}
	
	protected bool LoadData()
	{
		// The data is loaded through Useful.LoadUpdatableData under the "GlobalTasks" name, with
		// this instance as the target.
		return Useful.LoadUpdatableData("GlobalTasks", "Data", this, 0d);
	}
	
	public List<GlobalTaskDescriptor> GetDescriptorsForAllGameModes()
	{
		return GlobalTaskDescriptors;
	}
	public List<GlobalTaskDescriptor> GetDescriptors(GameModes gameMode)
	{	
		List<GlobalTaskDescriptor> descriptors = null;
		// Returns the shared list itself, not a copy, or null when no descriptor supports the
		// mode.
		if(gameModesDescriptorsMap.TryGetValue(gameMode, out descriptors))
			return descriptors;
		else
			return null;
	}
	public GlobalTaskDescriptor GetDescriptor(int id)
	{
		GlobalTaskDescriptor descriptor = null;
		if(descriptorsMap.TryGetValue(id, out descriptor))
			return descriptor;
		else
			return null;
	}
	
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		writer.Write(GlobalTaskDescriptors.Count);
		for(int i=0; i<GlobalTaskDescriptors.Count; ++i)
		{
			GlobalTaskDescriptor record = GlobalTaskDescriptors[i];
			record.Save(writer);
		}
	}
	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		
		int taskDescriptorsCount = reader.ReadInt32();
		GlobalTaskDescriptors.Clear();
		descriptorsMap.Clear();
		gameModesDescriptorsMap.Clear();
		for(int i=0; i<taskDescriptorsCount; ++i)
		{
			GlobalTaskDescriptor descriptor = new GlobalTaskDescriptor();
			descriptor.Load(reader);
			GlobalTaskDescriptors.Add(descriptor);
			// Dictionary.Add throws on a repeated GlobalTaskID, which stops the load partway.
			descriptorsMap.Add(descriptor.GlobalTaskID, descriptor);

			// A descriptor that supports several modes is added to each mode's list.
			for(int j =0; j < descriptor.SupportedGameModesList.Count;++j)
			{
				GameModes gameMode = descriptor.SupportedGameModesList[j];
				List<GlobalTaskDescriptor> descriptors = null;
				if(!gameModesDescriptorsMap.TryGetValue(gameMode, out descriptors))
				{
					descriptors = new List<GlobalTaskDescriptor>();
					gameModesDescriptorsMap.Add(gameMode, descriptors);
				}
				descriptors.Add(descriptor);
			}
		}
	}
}
