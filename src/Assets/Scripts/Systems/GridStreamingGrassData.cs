/*
 * Stores grass placements for each streaming-grid chunk and round-trips them through a binary
 * stream. Chunks are keyed by one integer code built from their grid coordinates, and each chunk
 * holds a list of entries with a byte ID, a position and a rotation. The container's Save and Load
 * walk the map and hand each entry to that entry's own Save and Load.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class GridStreamingChunkGrassData
	:ISerializable
{
	public byte ID;
	public Vector3 Position = Vector3.zero;
	public Vector3 Rotation = Vector3.zero;

	public GridStreamingChunkGrassData(){}

	public void Save(BinaryWriter writer)
	{
		writer.Write(ID);
		UsefulServer.SerializeVector3(writer, Position);
		UsefulServer.SerializeVector3(writer, Rotation);
	}
	public void Load(BinaryReader reader)
	{
		ID = reader.ReadByte();
		Position = UsefulServer.DeSerializeVector3(reader);
		Rotation = UsefulServer.DeSerializeVector3(reader);
	}
}

public class GridStreamingGrassData
	: ISerializable
{
	public Dictionary<int, List<GridStreamingChunkGrassData>> GrassDataMap = new Dictionary<int, List<GridStreamingChunkGrassData>>();
	
	public GridStreamingGrassData(){}

	private int getChunkCode(int x, int z)
	{
		// Packs the chunk coordinates into one key: x=3, z=7 gives 3007.
		return 1000 * x + z;
	}

	/// <summary>
	/// Sets grassDataList to null when the chunk has no entry, so callers must check for null
	/// rather than expect an empty list.
	/// </summary>
	public void GetGrassData(int x, int z, ref List<GridStreamingChunkGrassData> grassDataList)
	{
		int code = getChunkCode(x, z);
		if(!GrassDataMap.TryGetValue(code, out grassDataList))
			grassDataList = null;
	}

	/// <summary>
	/// Stream layout is the map count, then for each chunk its key, its entry count and its
	/// entries; Load reads fields back in exactly this order.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(GrassDataMap.Count); // map keys size

		foreach (var chunkDataPair in GrassDataMap)
		{
			writer.Write(chunkDataPair.Key); // chunk key
			writer.Write(chunkDataPair.Value.Count); // chunk data list size
			for(int i = 0; i < chunkDataPair.Value.Count; i++)
			{
				chunkDataPair.Value [i].Save (writer);
			}
		}
	}
	public void Load(BinaryReader reader)
	{
		int mapKeysSize = reader.ReadInt32();
		// Clearing first makes Load replace the previous contents rather than merge into them;
		// Dictionary.Add throws if the stream repeats a chunk key.
		GrassDataMap.Clear();
		for(int i = 0; i < mapKeysSize; i++)
		{
			int chunkKey = reader.ReadInt32();
			int chunkDataListSize = reader.ReadInt32();
			List<GridStreamingChunkGrassData> chunkDataList = new List<GridStreamingChunkGrassData>(chunkDataListSize);

			for(int j = 0; j < chunkDataListSize; j++)
			{
				GridStreamingChunkGrassData data = new GridStreamingChunkGrassData();
				data.Load(reader);
				chunkDataList.Add(data);
			}
			GrassDataMap.Add(chunkKey, chunkDataList);
		}
	}
}
