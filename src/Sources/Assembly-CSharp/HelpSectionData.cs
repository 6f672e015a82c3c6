/*
 * Holds one help page section's title and description localization keys and texture name, and
 * writes or reads them as a version byte followed by three strings.
 */
using System.IO;

/// <summary>
/// This class represents the sections in the help page.
/// </summary>
public class HelpSectionData : ISerializable
{
	private byte version = 0;

	public string TitleLocalizationKey = string.Empty;
	public string DescriptionLocalizationKey = string.Empty;
	public string TextureName = string.Empty;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(TitleLocalizationKey);
		writer.Write(DescriptionLocalizationKey);
		writer.Write(TextureName);
	}

	public void Load (BinaryReader reader)
	{
		// The read order must match Save: version byte first, then title, description and texture.
		byte version = reader.ReadByte();

		TitleLocalizationKey = reader.ReadString();
		DescriptionLocalizationKey = reader.ReadString();
		TextureName = reader.ReadString();
	}
}
