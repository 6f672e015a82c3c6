/*
 * Shop requirements: a level, a camp fire flag and a map from collectible ID to required count.
 * Clone makes a deep copy, and the binary form is a version byte, the level, the flag, the entry
 * count and then key/value pairs.
 */
using System.Collections.Generic;
using System.IO;

public class ShopInfo : ISerializable
{
	public int RequiredLevel;
	public bool RequiredCampFire;
	public Dictionary<int,int> RequiredCollectiblesMap = new Dictionary<int, int>();
	
	byte version;
	
	public ShopInfo(){}

	public ShopInfo Clone()
	{
		ShopInfo result = new ShopInfo();
		result.RequiredLevel = RequiredLevel;
		result.RequiredCampFire = RequiredCampFire;
		foreach(KeyValuePair<int,int> pair in RequiredCollectiblesMap)
		{
			result.RequiredCollectiblesMap.Add(pair.Key, pair.Value);
		}
		return result;
	}
	
	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RequiredLevel);
		writer.Write(RequiredCampFire);
		writer.Write(RequiredCollectiblesMap.Count);
		foreach(KeyValuePair<int,int> pair in RequiredCollectiblesMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}
	
	public virtual void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		RequiredLevel = reader.ReadInt32();

		RequiredCampFire = reader.ReadBoolean();

		// The map is cleared first so loading into a used instance doesn't merge old entries; a
		// repeated key in the data makes Dictionary.Add throw.
		RequiredCollectiblesMap.Clear();
		int countCol = reader.ReadInt32();
		for(int i=0; i < countCol; ++i)
		{
			int key = reader.ReadInt32();
			int value = reader.ReadInt32();
			RequiredCollectiblesMap.Add(key,value);
		}
	}
}
