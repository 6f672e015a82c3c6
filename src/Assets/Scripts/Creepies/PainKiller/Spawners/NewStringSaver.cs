using System.Collections.Generic;
using System.IO;

// Strings of the scene data as BinaryWriter writes them. Between StartOperations and EndOperations the strings
// read are shared, so that the many spawners naming the same prefab hold one string.
public static class NewStringSaver
{
	private static Dictionary<string, string> loadedStrings;

	public static void StartOperations()
	{
		loadedStrings = new Dictionary<string, string>();
	}

	public static void EndOperations()
	{
		loadedStrings = null;
	}

	public static void Save(string value, BinaryWriter writer)
	{
		writer.Write(value);
	}

	public static string Load(BinaryReader reader)
	{
		return Share(reader.ReadString());
	}

	// The equal string read before in these operations, else this one (ObsoleteStringSaver's too).
	public static string Share(string value)
	{
		if (loadedStrings == null)
			return value;

		string shared;
		if (loadedStrings.TryGetValue(value, out shared))
			return shared;
		loadedStrings.Add(value, value);
		return value;
	}
}
