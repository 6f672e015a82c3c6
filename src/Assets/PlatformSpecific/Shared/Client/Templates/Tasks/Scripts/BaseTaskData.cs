/*
 * Holds the shared state of a task: its server id, type, target count, progress, time limit and
 * state, plus binary save and load in a fixed field order. Progress goes through CurrentAmount,
 * which clamps the value and then calls the onCurrentAmountChanged hook and the onProgressChanged
 * callback. Subclasses supply State, Description and the difficulty phase, and may override the
 * title, expiry and time-limit members. A nested parser scans serialized spawn randomizers for a
 * given monster id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract class BaseTaskData : ISerializable
{
	public enum States
	{
		ACTIVE,
		COMPLETED,
		FAILED
	}

	public enum DifficultyTypes
	{
		EASY,
		NORMAL,
		HARD,
		QUEST
	}

	public struct OffsetData
	{
		public Vector2 Size;

		public float XCenter;

		public float YCenter;

		public int MobID;
	}

	public TaskTypes Type = TaskTypes.UNKNOWN;

	public int ServerID = -1;


	public int TargetObjectsCount;


	public int TargetID = -1;

	public int TimeLimit;

	public virtual bool HasTimeLimit
	{
		get
		{
			return false;
		}
	}

	public DateTime ExpirationTime;

	/// <summary>
	/// Backing field for CurrentAmount; Load writes it directly, so loaded values skip clamping and
	/// both change callbacks.
	/// </summary>
	protected int currentAmount;

	protected BaseTaskData.States state;

	/// <summary>
	/// Written as the first byte of Save; Load reads that byte back only into a local.
	/// </summary>
	private byte version;

	public Action onProgressChanged;

	public bool IsFetchTask
	{
		get
		{
			// Only these four types count as fetch tasks; every other type, including UNKNOWN,
			// yields false.
			if (this.Type == TaskTypes.FIND_ITEM || this.Type == TaskTypes.KILL_MOB || this.Type == TaskTypes.KILL_MOB_FAMILY || this.Type == TaskTypes.GATHER_PLASM)
			{
				return true;
			}
			return false;
		}
	}

	public int CurrentAmount
	{
		get
		{
			return this.currentAmount;
		}
		set
		{
			if (this.currentAmount != value)
			{
				// Clamps into 0..TargetObjectsCount, e.g. with a target of 5, assigning 7 stores 5
				// and -2 stores 0; the subclass hook runs before the external callback.
				this.currentAmount = Mathf.Clamp(value, 0, this.TargetObjectsCount);
				this.onCurrentAmountChanged();
				if (this.onProgressChanged != null)
				{
					this.onProgressChanged();
				}
			}
		}
	}

	public virtual bool IsExpired
	{
		get
		{
			// A negative TimeLimit disables expiry; otherwise the task is expired once server time
			// passes ExpirationTime, so a zero limit still expires.
			return this.TimeLimit >= 0 && Shared.ServerTime.S.DateTime > this.ExpirationTime;
		}
	}

	public bool IsDescriptionShown
	{
		get;
		set;
	}

	public float ActivationTime
	{
		get;
		set;
	}

	public float DeactivationTime
	{
		get;
		set;
	}

	public bool ShowUnlockedRecipes
	{
		get;
		set;
	}

	public abstract BaseTaskData.States State
	{
		get;
		set;
	}

	protected BaseTaskData()
	{
	}

	protected virtual bool IsTargetSourcesCollectionAllowed()
	{
		return true;
	}

	protected virtual void onCurrentAmountChanged()
	{
	}

	public abstract int GetDifficultyPhase();

	public virtual string Title
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string HilightedTitle
	{
		get
		{
			return string.Empty;
		}
	}

	public abstract string Description
	{
		get;
	}

	protected virtual bool IsSpecialFetchTaskMessageSupported()
	{
		return true;
	}

	public bool IsProgressRequired()
	{
		// For recipe tasks, progress is required only if the player has already crafted an item
		// from the research recipe linked to the HUD's active quest; with no active quest or no
		// such recipe the answer is false.
		if (this.Type == TaskTypes.LEARN_RECIPE)
		{
			QuestTaskData activeTask = HUD.Instance.ActiveTask;
			if (activeTask != null)
			{
				int recipeID = -1;
				// Takes the first RESEARCH recipe, in map enumeration order, whose linked quest
				// ids include the active quest's id.
				foreach (KeyValuePair<int, RecipeData> recipesMap in RecipesManager.S.RecipesMap)
				{
					if (recipesMap.Value.InteractionType != RecipeData.InteractionTypes.RESEARCH || !recipesMap.Value.LinkedQuestIDs.Contains(activeTask.ID))
					{
						continue;
					}
					recipeID = recipesMap.Key;
					break;
				}
				if (recipeID >= 0)
				{
					// Scans the crafted-item lists under every key; only the first size entries of
					// each buffer are live.
					foreach (KeyValuePair<int, BetterList<CraftedItemData>> craftedItemsMap in GameClient.player.CraftedItemsMap)
					{
						for (int i = 0; i < craftedItemsMap.Value.size; i++)
						{
							if (craftedItemsMap.Value.buffer[i].RecipeID == recipeID)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		// Choice and zone-reach tasks never need progress; every other type does.
		if (this.Type == TaskTypes.CHOICE || this.Type == TaskTypes.REACH_ZONE)
		{
			return false;
		}
		return true;
	}

	public string GetEnhancedDescription(UILabel label, ref BetterList<BaseTaskData.OffsetData> offsetsList)
	{
		// Delegates with -1 as the location id.
		return this.GetEnhancedDescription(label, -1, ref offsetsList);
	}

	public string GetEnhancedDescription(UILabel label, int locationID, ref BetterList<BaseTaskData.OffsetData> offsetsList)
	{
		// Puts the plain Description on the label and returns it, leaving offsetsList empty so
		// callers get no offset markers.
		string description = this.Description;
		offsetsList.Clear();
		label.text = description;
		return description;
	}

	public virtual void Save(BinaryWriter writer)
	{
		// Field order here must match Load exactly; ExpirationTime is stored as its tick count and
		// both enums as Int32.
		writer.Write(this.version);
		writer.Write(this.ServerID);
		writer.Write((int)this.Type);
		writer.Write(this.TimeLimit);
		writer.Write(this.ExpirationTime.Ticks);
		writer.Write(this.TargetObjectsCount);
		writer.Write(this.TargetID);
		writer.Write(this.currentAmount);
		writer.Write((int)this.state);
	}

	public virtual void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		this.ServerID = reader.ReadInt32();
		// Enum values are cast without range checks, so unknown numbers come through as they are.
		this.Type = (TaskTypes)reader.ReadInt32();
		this.TimeLimit = reader.ReadInt32();
		long expirationTicks = reader.ReadInt64();
		this.ExpirationTime = new DateTime(expirationTicks);
		this.TargetObjectsCount = reader.ReadInt32();
		this.TargetID = reader.ReadInt32();
		this.currentAmount = reader.ReadInt32();
		this.state = (BaseTaskData.States)reader.ReadInt32();
	}

	/// <summary>
	/// Reads a serialized list of spawn randomizers and flags whether any of them contains the
	/// monster MobID; MobID must be set before Load is called.
	/// </summary>
	internal class SpawnZoneParser : ISerializable
	{
		public int MobID = -1;

		public bool WasMobFound;

		public SpawnZoneParser()
		{
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();
			int randomizersCount = reader.ReadInt32();
			int i = 0;
			while (i < randomizersCount)
			{
				SpawnRandomizerServer spawnRandomizerServer = new SpawnRandomizerServer();
				spawnRandomizerServer.Load(reader);
				// On the first match it returns at once, so any remaining randomizers are left
				// unread in the stream.
				if (!spawnRandomizerServer.CheckIfContains(ObjectType.MONSTER, this.MobID))
				{
					i++;
				}
				else
				{
					this.WasMobFound = true;
					return;
				}
			}
		}

		public void Save(BinaryWriter writer)
		{
		}
	}
}
