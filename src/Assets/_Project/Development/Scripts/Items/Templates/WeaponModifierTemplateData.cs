/*
 * Names where one weapon modifier comes from: the source kind, the modifier type and the ID to
 * look up. It is stored as two bytes followed by a 32-bit integer.
 */
using UnityEngine;
using System.IO;
public class WeaponModifierTemplateData : ISerializable
{
	/// <summary>
	/// These values are saved as byte casts, so reordering them changes how saved data is read
	/// back.
	/// </summary>
	public enum TemplateSourceTypes
	{
		SHOPS,
		TEMPLATES
	}
	public TemplateSourceTypes SourceType;

	public WeaponModifierItem.Types ModifierType;

	public int ModifierID;

	public void Save(BinaryWriter writer)
	{
		writer.Write((byte)SourceType);
		writer.Write((byte)ModifierType);
		writer.Write(ModifierID);
	}

	public void Load(BinaryReader reader)
	{
		SourceType = (TemplateSourceTypes)reader.ReadByte();
		ModifierType = (WeaponModifierItem.Types)reader.ReadByte();
		ModifierID = reader.ReadInt32();
	}
}
