using System.IO;

// Strings of scene data written before NewStringSaver: an Int32 count of characters, then the characters in UTF-8.
// Between StartOperations and EndOperations the strings read are shared with NewStringSaver's.
public static class ObsoleteStringSaver
{
	public static void StartOperations()
	{
		NewStringSaver.StartOperations();
	}

	public static void EndOperations()
	{
		NewStringSaver.EndOperations();
	}

	public static string Load(BinaryReader reader)
	{
		return NewStringSaver.Share(new string(reader.ReadChars(reader.ReadInt32())));
	}
}
