using System.IO;

// The player's account in a game: level, experience, soft (Gold) and hard (Crystals) currency,
// and the counters that give new items, storages and tasks their server IDs
public class AccountData : ISerializable
{
	private byte version;

	public int Level = 1;
	public long Experience;
	public long Gold;
	public long Crystals;

	private int lastItemServerID;
	private int lastStorageServerID;
	private int lastTaskServerID;

	public int GetNewItemServerID()
	{
		return ++lastItemServerID;
	}

	public int GetNewStorageServerID()
	{
		return ++lastStorageServerID;
	}

	public int GetNewTaskServerID()
	{
		return ++lastTaskServerID;
	}

	public void Reset()
	{
		Level = 1;
		Experience = 0;
		Gold = 0;
		Crystals = 0;
		lastItemServerID = 0;
		lastStorageServerID = 0;
		lastTaskServerID = 0;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Level);
		writer.Write(Experience);
		writer.Write(Gold);
		writer.Write(Crystals);
		writer.Write(lastItemServerID);
		writer.Write(lastStorageServerID);
		writer.Write(lastTaskServerID);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		Level = reader.ReadInt32();
		Experience = reader.ReadInt64();
		Gold = reader.ReadInt64();
		Crystals = reader.ReadInt64();
		lastItemServerID = reader.ReadInt32();
		lastStorageServerID = reader.ReadInt32();
		lastTaskServerID = reader.ReadInt32();
	}
}
