/*
 * Holds morale and satiation. Save writes a version byte and then both floats, and Load reads them
 * back in that order.
 */
using System.IO;

public class MoraleAndSatiation : ISerializable
{
	private byte version;

	public float Morale;
	public float Satiation;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Morale);
		writer.Write(Satiation);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Morale = reader.ReadSingle();
		Satiation = reader.ReadSingle();
	}
}
