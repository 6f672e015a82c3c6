/*
 * Holds the contracts offered at one location as two lists: tasks the player has taken, and
 * generated offers that fill the remaining slots up to ContractsLimit. The indexer presents them
 * as one sequence, taken tasks first. Generation, refresh and removal recompute the limit from
 * TasksGenerator and top up the offers. Only the generated offers are saved, while taken tasks
 * arrive through RegisterTakenTask or TakeTask.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ContractsBoardLocationData : ISerializable
{
	private byte version;

	public int LocationID;

	public Player player;

	/// <summary>
	/// Set from TasksGenerator during generation and Load; until then it is 0, so the indexer
	/// returns null for any index.
	/// </summary>
	public int ContractsLimit
	{
		get;
		private set;
	}

    private BetterList<TaskData> takenTasksList = new BetterList<TaskData>();

    private BetterList<TaskData> generatedTasksList = new BetterList<TaskData>();

	public TaskData this[int index]
	{
		get
		{
			// With limit 5, two taken and three generated: index 1 gives taken[1], index 3 gives
			// generated[1], and index 5 or -1 gives null.
			if (index < 0 || index >= this.ContractsLimit || index >= this.takenTasksList.size + this.generatedTasksList.size)
			{
				return null;
			}

            // if index is larger than taken tasks count then return res from generated list
			return index < this.takenTasksList.size ? this.takenTasksList.buffer[index] : this.generatedTasksList.buffer[index - this.takenTasksList.size];
		}
	}

	public int TakenTasksCount
	{
		get
		{
			return this.takenTasksList.size;
		}
	}

	public ContractsBoardLocationData(Player player, int locationID)
	{
		this.LocationID = locationID;
		this.player = player;
	}

	public void Reset()
	{
        this.takenTasksList.Clear();
        this.generatedTasksList.Clear();
	}

	public TaskData GetTaskByID(int id)
	{
		// Taken tasks are searched first, so a match there wins over one in the generated list.
		for (int i = 0; i < this.takenTasksList.size; i++)
		{
			TaskData buffer = this.takenTasksList[i];

			if (buffer.ServerID == id)
			{
				return buffer;
			}
		}

		for (int j = 0; j < this.generatedTasksList.size; j++)
		{
			TaskData buffer = this.generatedTasksList[j];

			if (buffer.ServerID == id)
			{
				return buffer;
			}
		}

		return null;
	}

	private void generateTasks()
	{
		this.ContractsLimit = TasksGenerator.GetContractsLimit(player);

		// Adds offers until taken plus generated reaches the limit, e.g. limit 5 with two taken
		// yields three offers; a list already over the limit is not trimmed.
		while (this.generatedTasksList.size < this.ContractsLimit - this.takenTasksList.size)
		{
			TaskData lTaskData = TasksGenerator.GenerateTask(player, this.LocationID);

			this.generatedTasksList.Add(lTaskData);
		}
	}

	public void TakeTask(TaskData task)
	{
        // Moves the task from offers to taken without refilling, so the slot count stays the same
        // until the next generation.
        this.takenTasksList.Add(task);
        this.generatedTasksList.Remove(task);
	}

	public void RefreshTasks()
	{
		this.generateTasks();

		for (int i = 0; i < this.generatedTasksList.size; i++)
		{
			TaskData buffer = this.generatedTasksList.buffer[i];

			// Each offer past its board expiration date is replaced in place by a new one, so slot
			// positions are kept.
			if (Shared.ServerTime.S.DateTime > buffer.ContractBoardExpirationDate)
			{
				this.generatedTasksList.buffer[i] = TasksGenerator.GenerateTask(player, this.LocationID);
			}
		}
	}

	public void RegenerateTasks()
	{
        this.generatedTasksList.Clear();

		this.generateTasks();
	}

	public void ClearTakenTasks()
	{
        this.takenTasksList.Clear();
	}

	public void RegisterTakenTask(TaskData task)
	{
        this.takenTasksList.Add(task);
	}

	public void RemoveTakenTask(TaskData task)
	{
        this.takenTasksList.Remove(task);

		// Removing a taken task frees a slot, so generation tops the offers back up.
		this.generateTasks();
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(this.version);

        // Only the generated offers are written; taken tasks are not part of this data.
        writer.Write(this.generatedTasksList.size);

        for (int i = 0; i < this.generatedTasksList.size; i++)
        {
            TaskData task = this.generatedTasksList[i];
            task.Save(writer);
        }
	}

	public void Load(BinaryReader reader)
	{
		byte lVersion = reader.ReadByte();
        int lGeneratedTasksListCount = reader.ReadInt32();

        this.generatedTasksList.Clear();
		this.ContractsLimit = TasksGenerator.GetContractsLimit(this.player);

        // Every saved task is read to keep the stream aligned, but only those that fit under the
        // limit minus the taken tasks are kept.
        for (int i = 0; i < lGeneratedTasksListCount; i++)
        {
            TaskData task = new TaskData(null);
            task.Load(reader);

            if (this.generatedTasksList.size < this.ContractsLimit - this.takenTasksList.size)
            {
                this.generatedTasksList.Add(task);
            }
        }
	}
}
