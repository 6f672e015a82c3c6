using System.IO;
using UnityEngine;

// A prefab that the scene data places on the map; MasterSpawner instantiates it when it loads.
public class SpecialObject
{
	// Scene data older than MasterSpawner version 8 wrote no version byte here.
	public static bool IsVersioningSupported = true;

	public string prefab = string.Empty;
	public Vector3 pos;
	public Vector3 rot;
	public bool oneTime;

	private byte version = 1;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		NewStringSaver.Save(prefab, writer);
		UsefulServer.SerializeVector3(writer, pos);
		UsefulServer.SerializeVector3(writer, rot);
		writer.Write(oneTime);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = IsVersioningSupported ? reader.ReadByte() : (byte)0;
		prefab = loadedVersion >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
		pos = UsefulServer.DeSerializeVector3(reader);
		rot = UsefulServer.DeSerializeVector3(reader);
		oneTime = reader.ReadBoolean();
	}
}
