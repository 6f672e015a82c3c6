/*
 * Per-player record of helper group trigger states keyed by UniqueID, filled by
 * HelperGroup.IsTriggered through RegisterTriggeredGroup and saved with the player.
 * ProcessPlayerDeath drops the states of non-permanent groups. Load pushes stored states back into
 * the live groups found through HelperSystem.S, and removes single-shot groups that already fired
 * so that Tick skips them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helper;
using UnityEngine;
using Object = UnityEngine.Object;

public class HelperState : ISerializable
{
	private byte version;
	
	private Dictionary<int, HelperGroupState> triggeredGroupsMap = new Dictionary<int, HelperGroupState>();
	
	public void RegisterTriggeredGroup(HelperGroup group, float triggerTime, int triggerCounter)
	{
		HelperGroupState state = null;
		if (!triggeredGroupsMap.TryGetValue(group.UniqueID, out state))
		{
			state = new HelperGroupState();
			triggeredGroupsMap.Add(group.UniqueID, state);
		}
		
		state.TriggerTime = triggerTime;
		state.TriggerCounter = triggerCounter;
	}
	
	public void ProcessPlayerDeath()
	{
		// Keys are collected first because removing from a dictionary while enumerating it throws.
		List<int> removeList = new List<int>();
		foreach (var pair in triggeredGroupsMap)
		{
			int groupUniqueID = pair.Key;
			HelperGroup group = HelperSystem.S.GetConditionsGroup(groupUniqueID);
			if (group == null)
			{
				// The state for an unknown ID is logged and kept.
				Debug.LogError("Helper system reset logic failure!");
				continue;
			}
			
			if (!group.IsPermanent)
			{
				removeList.Add(groupUniqueID);
			}
		}
		
		for (int i = 0; i < removeList.Count; i++)
		{
			int key = removeList[i];
			triggeredGroupsMap.Remove(key);
		}
	}
	
	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(version);
		
		writer.Write(triggeredGroupsMap.Count);
		foreach(var pair in triggeredGroupsMap)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}
	
	public void Load(System.IO.BinaryReader reader)
	{
		byte savedVersion = reader.ReadByte();
		
		triggeredGroupsMap.Clear();
		int count = reader.ReadInt32();
		
		for (int i = 0; i < count; i++)
		{
			HelperGroupState state = new HelperGroupState();
			int uniqueID = reader.ReadInt32();
			state.Load(reader);
			
			HelperGroup group = HelperSystem.S.GetConditionsGroup(uniqueID);
			// States whose group is not found are dropped.
			if (group != null)
			{
				group.ApplyState(state);
				// A single-shot group that triggered before is taken out of GroupsList, while the
				// ID map still holds it.
				if (group.IsSingleShot && group.GetTriggerCounter() > 0)
				{
					HelperSystem.S.RemoveGroup(group);
				}
			
				triggeredGroupsMap.Add(uniqueID, state);
			}
		}
	}
}
