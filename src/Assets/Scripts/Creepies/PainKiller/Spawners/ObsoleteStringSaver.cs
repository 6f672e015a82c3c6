using System.Collections.Generic;
using System.IO;

// Strings of scene data written before NewStringSaver: an Int32 count of characters, then the characters in UTF-8.
// Between StartOperations and EndOperations the strings read are shared, as with NewStringSaver.
public static class ObsoleteStringSaver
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

	public static string Load(BinaryReader reader)
	{
		string value = new string(reader.ReadChars(reader.ReadInt32()));
		if (loadedStrings == null)
			return value;

		string shared;
		if (loadedStrings.TryGetValue(value, out shared))
			return shared;
		loadedStrings.Add(value, value);
		return value;
	}
}
