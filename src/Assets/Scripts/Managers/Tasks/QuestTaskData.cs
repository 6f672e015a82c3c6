/*
 * Tracks one quest for a player: its rewards, flags, time window, linked locations and an optional
 * completion zone where a finished quest must be delivered. Completion is detected when State is
 * read or set. onTaskCompletion then either starts delivery through the player's tasksManager or,
 * when the quest is delivered or needs no zone, shows a HUD message and reports it completed. The
 * title, highlighted title and description are built together from localized text on first use and
 * then cached. Save and Load use a version byte, so older saves load with defaults for the fields
 * they lack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class QuestTaskData:BaseTaskData
{
	public ItemsStorage RewardsChest;
	public long ExperienceReward;
	public long MonetaryReward;
	public int SkillPointsReward;
	public bool IsPrimaryQuest;
	public bool IsTutorialQuest;
	public bool IsGeneratedQuest;
	public bool IsIndicationForbidden;
	public bool IsProgressHidden;
	public bool HasPlayerDiedAfterCompletion;
	public bool CompleteTaskAfterSurge;
	public bool CheckForZombies;
	public bool IsTaken;
	public float Duration;
	public float CompletionTime;

	bool bDelivered;

	public Player player;

	public int ID = -1;
	public bool CanAbandon = true;
	public int TakenLocationID = -1;
	public int CompletionZoneID = -1;
	/// <summary>
	/// Saved and loaded only for generated quests, where it selects an alternate localized text.
	/// </summary>
	public int LocalizationExtensionIndex = -1;
	public byte MinHour = byte.MaxValue;
	public byte MaxHour = byte.MaxValue;
	public List<int> UnlockedRecipeIDsList = new List<int>(1);
	public HashSet<int> LinkedLocations = new HashSet<int>();
	byte innerVersion = 6;

	string title = string.Empty;
	string hilightedTitle = string.Empty;
	string description = string.Empty;


    public QuestTaskData(Player player)
	{
		this.player = player;
	}

	public override States State
	{
		get
		{
			// Completion is checked on every read. Because isQuestCompleted requires ACTIVE, the
			// switch to COMPLETED and the completion call happen once per activation.
			if(isQuestCompleted())
			{
				state = States.COMPLETED;
				onTaskCompletion();
			}
			
			return state;
		}
		
		set
		{
			if(state!=value)
			{
				state = value;

				// REACH_ZONE quests never complete through the getter, so the setter is where they
				// finish, after telling listeners to update.
				if(state == States.COMPLETED)
				{
					if(Type==TaskTypes.REACH_ZONE && onProgressChanged!=null)
						onProgressChanged(); //to update quest line marker

					onTaskCompletion();
				}
			}
		}
	}

	public override bool IsExpired
	{
		get
		{
			// A CompletionTime of 0 means no deadline; otherwise it is compared against Time.time
			// in seconds.
			return CompletionTime!=0 && Time.time > CompletionTime;
		}
	}
	public override string Title
	{
		get
		{
			// Title, HilightedTitle and Description share one build, triggered while description
			// is empty, so all three are filled in the same pass.
			if(description.Length==0)
				buildDescription();

			return title;
		}
	}

	public override string HilightedTitle
	{
		get
		{
			if(description.Length==0)
				buildDescription();

			return hilightedTitle;
		}
	}

	public override string Description
	{
		get
		{
			if(description.Length==0)
				buildDescription();
			
			return description;
		}
	}
	public bool IsDelivered
	{
		get
		{
			return bDelivered;
		}
		set
		{
			// Any change runs onTaskCompletion. Setting it true reports the quest completed;
			// setting it false on a quest with a completion zone starts delivery again.
			if(bDelivered!=value)
			{
				bDelivered = value;
				onTaskCompletion();
			}
		}
	}

	public bool IsFocusButtonRequired(out bool bShowRefuseButton)
	{
		// The refuse flag is set before any early return, so callers always receive it.
		bShowRefuseButton = !IsPrimaryQuest && CanAbandon;

		// A waypoint takes priority over IsIndicationForbidden. The remaining checks try the
		// completion zone, recipe, spawn marker, constructed object and placeholder in turn.
		if(MapIconObject.DoesQuestHaveAWaypoint(ID))
			return true;

		if(IsIndicationForbidden)
			return false;

		//if quest has a completion trigger and has been completed, but not delivered, point user to the trigger
		if(CompletionZoneID>=0 && State==States.COMPLETED && !IsDelivered)
		{
			return QuestZoneTrigger.GetZone(CompletionZoneID) != null;
		}
		//if it is a zone trigger, picking up the task is already a trigger, so no marker required
		else if(Type == TaskTypes.REACH_ZONE)
		{
			QuestZoneTrigger triggerBox = QuestZoneTrigger.GetZone(TargetID);
			
			if(IsIndicationForbidden || triggerBox==null)
				return false;
			
			return true;

		}
		else if (Type == TaskTypes.FIND_ITEM || Type == TaskTypes.BLOW_ITEM || Type==TaskTypes.LEARN_RECIPE || Type==TaskTypes.SLEEP || Type==TaskTypes.USE_ITEM)
		{
			// A known recipe for the target is enough to give the player something to point at.
			RecipesManager recipesManager = RecipesManager.S;
			RecipeData recipe = recipesManager.FindRecipe(TargetID);

			if(recipe!=null)
				return true;

			//may be we are pointing player to the spawn marker
			if(Type == TaskTypes.FIND_ITEM)
			{
				if(SpawnRandomizerServer.MarkeredItems.size>0)
					return true;
			}
			//may be we are pointing player to the constructed object or placeholder
			else if(Type==TaskTypes.BLOW_ITEM || Type==TaskTypes.USE_ITEM || Type==TaskTypes.SLEEP)
			{
				int itemID = TargetID;
				Item item = ShopsManager.S.GetAnyShopItem(itemID);

				if(item==null)
				{
					item = ArtifactsDescriptions.S.GetItemByID(itemID);
				}

				//look for a constructed item
				if(Type==TaskTypes.SLEEP && item!=null && item.Type == Item.Types.SANCTUARY)
				{
					foreach(Sanctuary sanctuary in Sanctuary.AllSanctuaries)
					{
						if(sanctuary.ItemID == itemID)
							return true;
					}
				}
				//look for a constructed item
				else if(item!=null && item.Type == Item.Types.SIMPLE_CONSTRUCTION)
				{
					foreach(SimpleConstruction construction in SimpleConstruction.AllSimpleConstructions)
					{
						// Only constructions that have an activation time and are not yet
						// activated count as something left to use.
						if(construction.ActivationTime>0 && !construction.IsActivated && construction.ItemID == itemID)
						{
							return true;
						}
					}
				}

				//look for a placeholder for quest item
				for(int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
				{
					ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;

					recipe = recipesManager[placeholder.RecipeID];
					if(recipe.ResultingItemID == itemID)
						return true;
				}
			}
		}
		
		return false;
	}

	protected override bool IsSpecialFetchTaskMessageSupported()
	{
		return false;
	}

	protected override void onCurrentAmountChanged()
	{
		// Reverts a finished but undelivered quest to ACTIVE when its amount drops below the
		// target; for example, with a target of 5, the count falling from 5 to 4. The field is set
		// directly, so no completion or delivery call runs.
		if(CompletionZoneID>=0 && !bDelivered && state==States.COMPLETED && currentAmount<TargetObjectsCount)
		{
			state = States.ACTIVE;
		}
	}
	
	void buildDescription()
	{
		LocationData linkedLocation = null;
		// Only the first entry is used. HashSet gives no ordering guarantee, so with several
		// linked locations, which one appears is not fixed.
		foreach(int locationID in LinkedLocations)
		{
			linkedLocation = LocationsManager.S[locationID];
			break;
		}

		string fullPath = UI.GetQuestTaskText(ID, IsGeneratedQuest ? LocalizationExtensionIndex : -1);
		
		string targetID = string.Empty;
		
		string keyWordColor = NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor);
		
		// Keywords are wrapped in NGUI color tags, in the form [color]text[-].
		string currentLocationTitle = linkedLocation != null? "[" + keyWordColor + "]" + linkedLocation.Title + "[-]":string.Empty;

		string targetCount = "[" + keyWordColor + "]"+ TargetObjectsCount + "[-]";

		string generatedDuration = string.Empty;
		if(IsGeneratedQuest)
		{
			// Duration is in real seconds, converted to game hours and rounded; a value of 0 or
			// less shows ∞.
			string strDuration = Duration>0?Mathf.RoundToInt(DayController.RSecondsToGHours(Duration)).ToString():'∞'.ToString();
			generatedDuration = "[" + keyWordColor + "]"+ strDuration + "[-]";
		}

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

		case TaskTypes.REACH_ZONE:
			targetID = Locale.Instance.Get("QuestZones/"+QuestZoneIdentifiers.S.GetValue(TargetID));
			break;
		}

		//extra coloring is required for standard colors, 
		//colors for this task are injected to the loc before calling Locale.Get, so there is no need to repeat that for them
		if(targetID.Length>0)
			targetID = "[" + keyWordColor + "]"+ targetID + "[-]";

		description = 	fullPath.Replace("{Experience}", ExperienceReward.ToString()).
						Replace("{Gold}", MonetaryReward.ToString()).
						Replace("{LocationID}", currentLocationTitle).
						Replace("{TargetCount}", targetCount).
						Replace("{TargetID}", targetID).
						Replace("{TimeLimit}", generatedDuration).
						Replace("\\n", "\n");

		UI.InjectHotKeysData(ref description);

		// The text before {TitleEnd} becomes the title, and the description becomes the colored
		// title, a blank line and the rest. Without the marker, title and hilightedTitle stay
		// empty and the whole text is the description.
		int index = description.IndexOf("{TitleEnd}");
		if(index!=-1)
		{
			title = description.Substring(0, index);
			hilightedTitle = title.Length>0 ? "[" + NGUIText.EncodeColor(UIColors.Instance.QuestTitleColor) + "]" + title + "[-]" : string.Empty;
			int descriptionIndex = index + "{TitleEnd}".Length;
			description = hilightedTitle+"\n\n"+description.Substring(descriptionIndex, description.Length - descriptionIndex);
		}
	}
	
	public override int GetDifficultyPhase()
	{
		return 3;
	}
		
	public bool IsCurrentLocationTask
	{
		get
		{
			// True when the quest has no linked locations, no location is loaded, or the loaded
			// location is among the linked ones.
			return LinkedLocations.Count==0 || player.LoadedLocationID<0 || LinkedLocations.Contains(player.LoadedLocationID);
		}
	}

	bool isQuestCompleted()
	{
		if(state!=States.ACTIVE)
			return false;
		
		// REACH_ZONE is excluded here; those quests complete only by assigning State.
		if(Type!=TaskTypes.REACH_ZONE && TargetObjectsCount>0 && CurrentAmount>=TargetObjectsCount)
		{
			return true;
		}
		
		return false;
	}

	void onTaskCompletion ()
	{
		if(CompletionZoneID>=0 && !IsDelivered)
		{
			player.tasksManager.OnQuestTaskDeliveryStarted(this);
		}
		else
		{
			if(HUD.Instance!=null)
			{
				HUD.Instance.ShowMessage(new HUD.MessageData(this), false);
			}
			
			player.tasksManager.OnQuestTaskCompleted(this);
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save (writer);
		
		writer.Write(innerVersion);
		writer.Write(ID);
		
		writer.Write(ExperienceReward);
		writer.Write(MonetaryReward);
		writer.Write(SkillPointsReward);
		writer.Write(IsPrimaryQuest);
		writer.Write(IsTutorialQuest);
		writer.Write(IsGeneratedQuest);
		writer.Write(CanAbandon);
		writer.Write(IsIndicationForbidden);
		writer.Write(IsProgressHidden);
		writer.Write(HasPlayerDiedAfterCompletion);
		writer.Write(CompleteTaskAfterSurge);
		writer.Write(CheckForZombies);
		writer.Write(IsTaken);
		writer.Write(bDelivered);
		writer.Write(TakenLocationID);
		writer.Write(CompletionZoneID);
        if(IsGeneratedQuest)
            writer.Write(LocalizationExtensionIndex);

		writer.Write(MinHour);
		writer.Write(MaxHour);

		writer.Write(Duration);

		// The deadline is saved as seconds remaining, because Time.time counts from app start. For
		// example, CompletionTime 500 at Time.time 200 writes 300, and loading at Time.time 10
		// restores 310.
		bool bCompletionTimeGiven = CompletionTime>0;
		writer.Write(bCompletionTimeGiven);
		if(bCompletionTimeGiven)
			writer.Write(CompletionTime-Time.time);

		writer.Write(RewardsChest!=null?RewardsChest.ItemsCount:0);
		if(RewardsChest!=null && RewardsChest.ItemsCount>0)
			RewardsChest.Save(writer);
		
		writer.Write(UnlockedRecipeIDsList.Count);
		for(int i=0; i<UnlockedRecipeIDsList.Count;i++)
		{
			writer.Write(UnlockedRecipeIDsList[i]);
		}
		
		writer.Write(LinkedLocations.Count);
		foreach(int loc in LinkedLocations)
		{
			writer.Write(loc);
		}
	}
	
	
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();
		
		ID = reader.ReadInt32();
		
		ExperienceReward = reader.ReadInt64();
		MonetaryReward = reader.ReadInt64();
		SkillPointsReward = reader.ReadInt32();
		IsPrimaryQuest = reader.ReadBoolean();
		IsTutorialQuest = reader.ReadBoolean();
		// Fields added in later versions are read only when the saved version has them. Older
		// saves keep the field defaults; for example, CanAbandon stays true below version 6.
		if(version>=3)
            IsGeneratedQuest = reader.ReadBoolean();
		if(version>=6)
			CanAbandon = reader.ReadBoolean();
		IsIndicationForbidden = reader.ReadBoolean();
		IsProgressHidden = reader.ReadBoolean();
		HasPlayerDiedAfterCompletion = reader.ReadBoolean();
		CompleteTaskAfterSurge = reader.ReadBoolean();
		if(version>=2)
			CheckForZombies = reader.ReadBoolean();
		IsTaken = reader.ReadBoolean();
		if(version>=1)
			bDelivered = reader.ReadBoolean();

		TakenLocationID = reader.ReadInt32();
		if(version>=1)
			CompletionZoneID = reader.ReadInt32();

		// Mirrors Save, which writes this index only for generated quests.
		if(IsGeneratedQuest && version>=4)
			LocalizationExtensionIndex = reader.ReadInt32();

		if(version>=5)
		{
			MinHour = reader.ReadByte();
			MaxHour = reader.ReadByte();
		}

		if(version>=3)
			Duration = reader.ReadSingle();

		bool bCompletionTimeGiven = reader.ReadBoolean();
		if(bCompletionTimeGiven)
			CompletionTime = reader.ReadSingle() + Time.time;
		
		int chestItemsCount = reader.ReadInt32();
		if(chestItemsCount>0)
		{
			RewardsChest = new ItemsStorage();
			RewardsChest.Load(reader);
		}
		
		UnlockedRecipeIDsList.Clear();
		int unlockedRecipeIDsCount = reader.ReadInt32();
		for(int i=0; i<unlockedRecipeIDsCount; ++i)
		{
			int recipeID = reader.ReadInt32();
			UnlockedRecipeIDsList.Add(recipeID);
		}
		
		LinkedLocations.Clear();
		int linkedLocationCount = reader.ReadInt32();
		for(int i=0; i<linkedLocationCount; ++i)
		{
			int locID = reader.ReadInt32();
			LinkedLocations.Add(locID);
		}
	}
}
