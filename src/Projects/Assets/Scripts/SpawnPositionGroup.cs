/*
 * Defines weighted prefab groups loaded from updatable data and picks one entry at random as a
 * spawn zone position. PrefabGroupsDescriptions is a lazily loaded singleton mapping IDs to
 * groups. Each group sums its entry weights on first use and then does a cumulative weighted pick.
 * All three types write a count-prefixed binary layout, and Load must read it in the same order.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class PrefabGroupPosition : ISerializable {
	public string prefab;
	public int amount;
	public float weight;
	public PrefabGroupPosition() { }

	private byte version { get { return 0; } }
	public void Save(BinaryWriter writer) {
		writer.Write(version);
		writer.Write(prefab);
		writer.Write(amount);
		writer.Write(weight);
	}

	public void Load(BinaryReader reader) {
		// The version byte is read but no field depends on it yet.
		byte currentVersion = reader.ReadByte();
		prefab = reader.ReadString();
		amount = reader.ReadInt32();
		weight = reader.ReadSingle();
	}
}

public class PrefabGroup : ISerializable {
	public List<PrefabGroupPosition> GroupPositions = new List<PrefabGroupPosition>();
	private float sumWeight;
	private bool IsInitialized;
	public PrefabGroup() { }

	private byte version { get { return 0; } }
	public void Save(BinaryWriter writer) {
		writer.Write(version);

		int itemsCount = GroupPositions.Count;
		writer.Write(itemsCount);
		for (int i = 0; i < itemsCount; i++) {
			GroupPositions[i].Save(writer);
		}
	}

	public void Load(BinaryReader reader) {
		// Clears existing entries first, so loading replaces the group's contents instead of
		// adding to them.
		GroupPositions.Clear();
		byte currentVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++) {
			PrefabGroupPosition newPrefabGroupPosition = new PrefabGroupPosition();
			newPrefabGroupPosition.Load(reader);
			GroupPositions.Add(newPrefabGroupPosition);
		}
	}

	public SpawnZonePosition GenerateAsSpawnZonePosition() {
		// The total weight is computed once and cached, so entries added or changed after the
		// first call do not change it.
		if(!IsInitialized) {
			IsInitialized = true;
			sumWeight = 0;
			for(int i = 0; i < GroupPositions.Count; i++) {
				sumWeight += GroupPositions[i].weight;
			}
		}

		float randNumber = UnityEngine.Random.Range(0,1f);
		PrefabGroupPosition prefabGroupPosition;
		SpawnZonePosition result = new SpawnZonePosition();
		result.type = ObjectType.PREFAB;


		// Cumulative pick: with weights 1 and 3 the total is 4, and a roll of 0.5 drops to 0.25
		// after the first entry and to -0.5 after the second, so the second entry is chosen.
		for(int i = 0; i < GroupPositions.Count; i++) {
			prefabGroupPosition = GroupPositions[i];
			randNumber -= (prefabGroupPosition.weight / sumWeight);
			if (randNumber <= 0) {
				result.amount = prefabGroupPosition.amount;
				result.prefab = prefabGroupPosition.prefab;
                return result;
			}
		}

		// Reached when rounding leaves the roll just above zero after every entry; the last entry
		// is used, so the group needs at least one entry.
		prefabGroupPosition = GroupPositions[GroupPositions.Count - 1];
		result.amount = prefabGroupPosition.amount;
		result.prefab = prefabGroupPosition.prefab;
		result.IgnoreGrid = false;
		return result;
	}
}

public class PrefabGroupsDescriptions : ISerializable {
	public Dictionary<int, PrefabGroup> Descriptions = new Dictionary<int, PrefabGroup>();

	public PrefabGroupsDescriptions() { }

	private static PrefabGroupsDescriptions _S = null;
	public static PrefabGroupsDescriptions S {
		get {
			// Created and filled on first access.
			if (_S == null) {
				_S = new PrefabGroupsDescriptions();
				_S.LoadData();
			}
			return _S;
		}
	}

	

	public bool AddDescription(int id, PrefabGroup desc) {
		if (!Descriptions.ContainsKey(id)) {
			Descriptions.Add(id, desc);
			return true;
		}
		return false;
	}

	private byte version { get { return 0; } }

	protected bool LoadData() {
		return Useful.LoadUpdatableData("PrefabGroups", "Data", this, 0d);
	}

	public static void Reload() {
		if (_S == null) {
			_S = new PrefabGroupsDescriptions();
		}
		// Clears the dictionary before reloading, because Load adds entries with Add and would
		// throw on IDs already present.
		_S.Descriptions.Clear();
		_S.LoadData();
	}

	public PrefabGroup GetPrefabByID(int id) {
		// Throws KeyNotFoundException for an unknown ID, unlike GenerateAsSpawnZonePosition, which
		// returns null.
		return Descriptions[id];
	}


	public void Save(BinaryWriter writer) {
		// Writes the count, then each ID followed by its group; Load reads entries back in this
		// same pairing.
		int itemsCount = Descriptions.Count;
		writer.Write(itemsCount);
		foreach(KeyValuePair<int, PrefabGroup> kvPair in Descriptions) {
			writer.Write(kvPair.Key);
			kvPair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader) {
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++) {
			int id = reader.ReadInt32();
			PrefabGroup newPrefabGroup = new PrefabGroup();
			newPrefabGroup.Load(reader);
			Descriptions.Add(id, newPrefabGroup);
		}
	}

	public SpawnZonePosition GenerateAsSpawnZonePosition(int id) {
		// An unknown ID gives null, so callers must handle a missing group.
		if (!Descriptions.ContainsKey(id)) {
			return null;
		}

		return Descriptions[id].GenerateAsSpawnZonePosition();
	}
}
