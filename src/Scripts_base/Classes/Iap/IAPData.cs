/*
 * Lazily created singleton that loads a map of IAP containers keyed by ID through
 * Useful.LoadUpdatableData and exposes them through an indexer. The stream holds a version byte, a
 * count, and then pairs of ID and container.
 */
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// IAP.
/// </summary>
public class IAPData : ISerializable
{
	private static IAPData instance = null;
	private byte version;

	public static IAPData S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}
			return instance;
		}
	}
	
	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}
	
	private static void createInstance()
	{
		instance = new IAPData();
		instance.LoadData();
	}
	
	public Dictionary<int, IAPContainer> ContainersMap = new Dictionary<int, IAPContainer>();
	
	public IAPContainer this[int containerID]
	{
		get
		{
			IAPContainer container = null;
			// Unknown IDs return null rather than throwing.
			return (ContainersMap.TryGetValue(containerID, out container)) ? container : null;
		}
	}
	
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData("IAP", "Data", this, 0d);
	}
	
	#region ISerializable implementation
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);

		writer.Write(ContainersMap.Count);
		foreach(var pair in ContainersMap)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}
		
	public void Load(BinaryReader reader)
	{
		byte savedVersion = reader.ReadByte();
		
		int count = reader.ReadInt32();
		ContainersMap.Clear();
		for (int i = 0; i < count; i++)
		{
			int ID = reader.ReadInt32();
			IAPContainer IAPContainer = new IAPContainer();
			IAPContainer.Load(reader);
			
			// Dictionary.Add throws on a repeated ID, so IDs in the data must be unique.
			ContainersMap.Add(ID, IAPContainer);
		}
	}
	#endregion
}
