/*
 * Holds one running global task for a player. Its progress fields come from BaseTaskData, and
 * completion is detected lazily whenever State is read: a completed task then shows a HUD message
 * and tells the player's tasksManager. The description is built once from the locale entry for ID,
 * with the target, count and time limit placeholders filled in, and then cached. Save writes the
 * base fields, a version byte, the IDs, the reward values and an optional rewards chest, and Load
 * must read them back in exactly that order.
 */
using UnityEngine;
using System;
using System.IO;

public class GlobalTaskData:BaseTaskData
{
	public enum Types { REACH_LOCATION, FIND_ITEM, FIND_ITEMS_GROUP, LEARN_FIRE_RECIPES, LEARN_WORKBENCH_RECIPES, LEARN_ANVIL_RECIPES, CRAFT_ITEM, CRAFT_CONSTRUCTION, CRAFT_ITEMS_GROUP, KILL_ANIMALS, BUILD_CAMP, BUILD_FARM, FIND_HIDDEN_RECIPE, FIND_SUBMERGED_OBJECT, FIND_OBJECTS_GROUP, USE_ITEM, SURVIVE_IN_WILDERNESS }

	public int RewardItemAmountOverride;
	public ItemsStorage RewardsChest;
	public Player player;

	public int ID = -1;
	public int RewardItemID = -1;
	byte innerVersion = 1;

	string description = string.Empty;


	public GlobalTaskData(Player player)
	{
		this.player = player;
	}

	public override States State
	{
		get
		{
			// Reading State is what completes the task. Once the task is ACTIVE and CurrentAmount
			// reaches a positive TargetObjectsCount, the state flips to COMPLETED, so the message
			// and OnGlobalTaskCompleted fire only on the first such read. A TargetObjectsCount of
			// 0 never completes here.
			if(state == States.ACTIVE && TargetObjectsCount>0 && CurrentAmount>=TargetObjectsCount)
			{
				state = States.COMPLETED;
				if(HUD.Instance!=null)
				{
					HUD.Instance.ShowMessage(new HUD.MessageData(this), false);
				}
				player.tasksManager.OnGlobalTaskCompleted(this);
			}
			
			return state;
		}
		
		set
		{
			if(state!=value)
			{
				state = value;
			}
		}
	}

	public override string Description
	{
		get
		{
			// The text is built on first read and cached. If the finished text comes out empty, it
			// is rebuilt on the next read.
			if(description.Length==0)
			{
				string fullPath = "GlobalTasks/"+GlobalTaskIdentifiers.S.GetValue(ID);
				string targetID = string.Empty;
				string timeLimitString = string.Empty;

				TimeSpan timeSpan = TimeSpan.FromMinutes(TimeLimit);
				// TimeLimit is in minutes and is shown as hours:minutes without padding, so 65
				// gives "1:5". A negative TimeLimit leaves {TimeLimit} blank.
				timeLimitString = TimeLimit>=0?timeSpan.Hours+":"+timeSpan.Minutes:string.Empty;
				
				switch(Type)
				{
				case TaskTypes.FIND_ITEM:
				case TaskTypes.USE_ITEM:
				case TaskTypes.BLOW_ITEM:
					targetID = Locale.Instance.Get("Items/"+ItemIdentifiers.S.GetValue(TargetID));
					break;
				
				case TaskTypes.KILL_MOB:
					targetID = Locale.Instance.Get("ID/"+MobIdentifiers.S.GetValue(TargetID));
					break;
				case TaskTypes.KILL_MOB_FAMILY:
					if(TargetID>=0)
					{
						MobFamilyTypes type = (MobFamilyTypes)TargetID;
						targetID = Locale.Instance.Get("MobFamilies/"+type);
					}
					break;
				case TaskTypes.KILL_OBJECT:
					if(TargetID>=0)
					{
						EntityController.EntityTypes type = (EntityController.EntityTypes)TargetID;
						targetID = Locale.Instance.Get("InteractiveObjects/"+type);
					}
					break;
				}
			
				description = Locale.Instance.Get(fullPath).Replace("{TargetID}", targetID).Replace("{TargetCount}", TargetObjectsCount.ToString()).Replace("{TimeLimit}", timeLimitString).Replace("\\n", "\n");
			}
			return description;
		}
	}


	public override int GetDifficultyPhase()
	{
		return 1;
	}
	
	public override void Save(BinaryWriter writer)
	{
		base.Save (writer);
		
		writer.Write(innerVersion);
		
		writer.Write(ID);
		
		writer.Write(RewardItemID);
		writer.Write(RewardItemAmountOverride);

		// The item count doubles as a presence flag. Load reads chest data only when the count is
		// above 0, so an empty or missing chest writes just this int.
		writer.Write(RewardsChest!=null?RewardsChest.ItemsCount:0);
		if(RewardsChest!=null && RewardsChest.ItemsCount>0)
			RewardsChest.Save(writer);
	}
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		
		ID = reader.ReadInt32();
		
		RewardItemID = reader.ReadInt32();
		RewardItemAmountOverride = reader.ReadInt32();

		if(version>=1)
		{
			int chestItemsCount = reader.ReadInt32();
			if(chestItemsCount>0)
			{
				RewardsChest = new ItemsStorage();
				RewardsChest.Load(reader);
			}
		}
	}
}
