/*
 * Keeps one ContractsBoardLocationData per location listed in the generator settings, held both in
 * an ordered list for browsing and in a map keyed by location id. A cursor, locationIndex, picks
 * the location whose limit, taken count and task slots the indexer and properties expose;
 * SetLocation, SetNextLocation and SetPreviousLocation move it. Task operations are routed by the
 * task's own LocationID rather than by the cursor, and bulk operations fan out to every location.
 * Save writes the cursor and each location's data keyed by id, and Load restores them into the
 * matching instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ContractsBoard : ISerializable
{
	private byte version;

	/// <summary>
	/// Cursor-based members need at least one location, since they index the list directly.
	/// </summary>
	private int locationIndex;

	private List<ContractsBoardLocationData> locationContracts = new List<ContractsBoardLocationData>();

	private Dictionary<int, ContractsBoardLocationData> contractsMap = new Dictionary<int, ContractsBoardLocationData>();

	public Player player;


	public int ContractsLimit
	{
		get
		{
			return this.locationContracts[this.locationIndex].ContractsLimit;
		}
	}

	public TaskData this[int index]
	{
		get
		{
			return this.locationContracts[this.locationIndex][index];
		}
	}

	public int LocationID
	{
		get
		{
			return this.locationContracts[this.locationIndex].LocationID;
		}
	}

	public int TakenTasksCount
	{
		get
		{
			return this.locationContracts[this.locationIndex].TakenTasksCount;
		}
	}

	public ContractsBoard(Player player)
	{
		this.player = player;

		// create instances for all available location ids
		for (int i = 0; i < TasksGeneratorSettingsReal.S.LocationsList.Count; i++)
		{
			// Dictionary.Add throws on a repeated location id, so the settings list must hold
			// distinct ids.
			int locationId = TasksGeneratorSettingsReal.S.LocationsList[i];
			ContractsBoardLocationData locationData = new ContractsBoardLocationData(player, locationId);

			this.locationContracts.Add(locationData);
			this.contractsMap.Add(locationId, locationData);
		}
	}

	public void Reset()
	{
		// Moves the cursor back to the first location and clears both task lists in every
		// location.
		this.locationIndex = 0;

		for (int i = 0; i < this.locationContracts.Count; i++)
		{
			ContractsBoardLocationData lLocationData = this.locationContracts[i];

			lLocationData.Reset();
		}
	}

	public void SetLocation(int locationID)
	{
		// An id that is not found leaves the cursor where it was.
		for (int i = 0; i < this.locationContracts.Count; i++)
		{
			ContractsBoardLocationData lLocationData = this.locationContracts[i];

			if (lLocationData.LocationID == locationID)
			{
				this.locationIndex = i;
				break;
			}
		}
	}

	public void SetNextLocation()
	{
		// Wraps around: with three locations, index 2 advances to 0.
		this.locationIndex++;
		if (this.locationIndex >= this.locationContracts.Count)
		{
			this.locationIndex = 0;
		}
	}

	public void SetPreviousLocation()
	{
		// Wraps backwards: index 0 moves to Count - 1, e.g. 2 for three locations.
		this.locationIndex--;
		if (this.locationIndex < 0)
		{
			this.locationIndex = this.locationContracts.Count - 1;
		}
	}

	public void TakeTask(TaskData task)
	{
		ContractsBoardLocationData lLocationData = null;

		// Looks up by the task's LocationID, not the cursor; an unknown location logs an error and
		// the task is dropped.
		if (!this.contractsMap.TryGetValue(task.LocationID, out lLocationData))
		{
			Debug.LogError("FATAL error - can't take contract " + task + "!");

			return;
		}

		lLocationData.TakeTask(task);
	}

	public void RefreshTasks()
	{
		// Tops up and replaces expired offers in every location, not just the current one.
		foreach (ContractsBoardLocationData locationContract in this.locationContracts)
		{
			locationContract.RefreshTasks();
		}
	}

	public void RegenerateTasks()
	{
		foreach (ContractsBoardLocationData locationContract in this.locationContracts)
		{
			locationContract.RegenerateTasks();
		}
	}

	public void ClearTakenTasks()
	{
		for (int i = 0; i < this.locationContracts.Count; i++)
		{
			ContractsBoardLocationData lLocationData = this.locationContracts[i];

			lLocationData.ClearTakenTasks();
		}
	}

	public void RegisterTakenTask(TaskData task)
	{
		ContractsBoardLocationData lLocationData = null;

		if (!this.contractsMap.TryGetValue(task.LocationID, out lLocationData))
		{
			Debug.LogError("FATAL error - can't register contract " + task + "!");

			return;
		}

		lLocationData.RegisterTakenTask(task);
	}

	public void RemoveTakenTask(TaskData task)
	{
		ContractsBoardLocationData lLocationData = null;

		if (!this.contractsMap.TryGetValue(task.LocationID, out lLocationData))
		{
			Debug.LogError("FATAL error - can't remove taken contract " + task + "!");

			return;
		}

		lLocationData.RemoveTakenTask(task);
	}

	public TaskData GetTaskDataByID(int id, int locationID)
	{
		ContractsBoardLocationData lLocationData = null;

		// Returns null for an unknown location or for a task id not present there.
		this.contractsMap.TryGetValue(locationID, out lLocationData);

		if (lLocationData != null)
		{
			return lLocationData.GetTaskByID(id);
		}

		return null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(this.version);
		writer.Write(this.locationIndex);
		// Each entry is the location id followed by that location's data; Load matches by id, so
		// the dictionary's enumeration order does not matter.
		writer.Write(this.contractsMap.Count);

		foreach (KeyValuePair<int, ContractsBoardLocationData> locationIdWithData in this.contractsMap)
		{
			writer.Write(locationIdWithData.Key);

			locationIdWithData.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte lVersion = reader.ReadByte();

		this.locationIndex = reader.ReadInt32();

		// Out-of-range cursors fall back to 0; the bound uses the settings list, which the
		// constructor mirrored into locationContracts.
		if (this.locationIndex < 0 || this.locationIndex >= TasksGeneratorSettingsReal.S.LocationsList.Count)
		{
			this.locationIndex = 0;
		}

		int lContractsMapCount = reader.ReadInt32();

		for (int i = 0; i < lContractsMapCount; i++)
		{
			int lLocationID = reader.ReadInt32();
			ContractsBoardLocationData lLocationData = null;

			if (this.contractsMap.TryGetValue(lLocationID, out lLocationData))
			{
				lLocationData.Load(reader);
			}
			else
			{
				// Ids no longer in the settings are read into a throwaway instance so the stream
				// stays aligned for the entries that follow.
				lLocationData = new ContractsBoardLocationData(this.player, -1);
				lLocationData.Load(reader);
			}
		}
	}
}
