using System.IO;
using System.Collections.Generic;

// A setting whose value may differ by character and by map; Init picks the value for the game being played
public class CharMapFloat : ISerializable
{
	private byte version;

	public float DefaultValue;
	// Values by (character ID, map ID); -1 stands for any character or any map
	public Dictionary<KeyValuePair<int, int>, float> Values = new Dictionary<KeyValuePair<int, int>, float>();

	public float CurValue;

	public void Init(int charID, int mapID)
	{
		if (!Values.TryGetValue(new KeyValuePair<int, int>(charID, mapID), out CurValue) &&
		    !Values.TryGetValue(new KeyValuePair<int, int>(charID, -1), out CurValue) &&
		    !Values.TryGetValue(new KeyValuePair<int, int>(-1, mapID), out CurValue))
		{
			CurValue = DefaultValue;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(DefaultValue);
		writer.Write(Values.Count);
		foreach (var kvp in Values)
		{
			writer.Write(kvp.Key.Key);
			writer.Write(kvp.Key.Value);
			writer.Write(kvp.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		DefaultValue = reader.ReadSingle();
		CurValue = DefaultValue;
		Values.Clear();
		for (int count = reader.ReadInt32(), i = 0; i < count; i++)
		{
			int charID = reader.ReadInt32();
			int mapID = reader.ReadInt32();
			Values.Add(new KeyValuePair<int, int>(charID, mapID), reader.ReadSingle());
		}
	}
}
