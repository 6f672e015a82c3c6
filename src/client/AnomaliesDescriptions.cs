/*
 * Keeps a singleton table of anomaly generators keyed by anomaly ID. It is created on first use of
 * S and filled through Useful.LoadUpdatableData with this object as the reader. Reload refills an
 * existing instance in place. Each generator's key is written before its data, so Load reads an
 * ID, then the generator.
 */
using System.IO;
using System.Collections.Generic;
using Anomalies;

// The anomaly generators by anomaly ID
public class AnomaliesDescriptions : ISerializable
{
	private static AnomaliesDescriptions instance = null;
	public static AnomaliesDescriptions S
	{
		get
		{
			if (instance == null)
				createInstance();
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance != null)
			instance.LoadData();
		else
			createInstance();
	}

	private static void createInstance()
	{
		instance = new AnomaliesDescriptions();
		instance.LoadData();
	}

	private byte version;

	public Dictionary<int, RandomAnomalyGeneratorServer> GeneratorsMap = new Dictionary<int, RandomAnomalyGeneratorServer>();

	private bool LoadData()
	{
		return Useful.LoadUpdatableData("Anomalies", "Data", this);
	}

	public RandomAnomalyGeneratorServer GetGeneratorByID(int id)
	{
		RandomAnomalyGeneratorServer generator = null;
		return GeneratorsMap.TryGetValue(id, out generator) ? generator : null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(GeneratorsMap.Count);
		foreach (var kvp in GeneratorsMap)
		{
			writer.Write(kvp.Key);
			kvp.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		// Clears before reading so a reload replaces entries; a repeated ID makes Add throw.
		GeneratorsMap.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			RandomAnomalyGeneratorServer generator = new RandomAnomalyGeneratorServer();
			generator.Load(reader);
			GeneratorsMap.Add(id, generator);
		}
	}
}
