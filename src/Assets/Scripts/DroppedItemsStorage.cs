/*
 * Adds a spawn position, rotation angles, prefab name and item id to the inherited item storage,
 * and writes them after the base storage data.
 */
using UnityEngine;

/// <summary>
/// This class was created to make DropItemSaveableComponent saving backward compatible. Don't add new saved fields to DroppedItemsStorage
/// </summary>
public class DroppedItemsStorage : ItemsStorage
{
	public Vector3 SpawnPosition = Vector3.zero;

	public Vector3 EulerAngles = Vector3.zero;
	public string PrefabName = string.Empty;
	public int ItemID = -1;

	/// <summary>
	/// Always 0; written after the base data as a marker for this class's own fields.
	/// </summary>
	byte innerVersion = 0;

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		// The version byte sits between the base data and the fields of this class, so Load must
		// read it at the same point.
		writer.Write(innerVersion);

		writer.Write(SpawnPosition.x);
		writer.Write(SpawnPosition.y);
		writer.Write(SpawnPosition.z);

		writer.Write(EulerAngles.x);
		writer.Write(EulerAngles.y);
		writer.Write(EulerAngles.z);

		writer.Write(PrefabName);
		writer.Write(ItemID);
	}

	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		// Read to keep the stream aligned; its value is not used.
		byte version = reader.ReadByte();

		SpawnPosition.x = reader.ReadSingle();
		SpawnPosition.y = reader.ReadSingle();
		SpawnPosition.z = reader.ReadSingle();

		EulerAngles.x = reader.ReadSingle();
		EulerAngles.y = reader.ReadSingle();
		EulerAngles.z = reader.ReadSingle();
		
		// Reads the length-prefixed string that BinaryWriter.Write(string) produced in Save.
		PrefabName = reader.ReadString();
		ItemID = reader.ReadInt32();
	}
}
