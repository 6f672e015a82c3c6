using System.IO;
using UnityEngine;

/// <summary>
/// Данные вознаграждения
/// </summary>
public class TaskRewardsData : ISerializable
{
	/// <summary>
	/// Награда опытом
	/// </summary>
	public long			Experience		= 0;

	/// <summary>
	/// Награда деньгами
	/// </summary>
	public long			Money			= 0;

	/// <summary>
	/// Награда в сундуке, если указан
	/// </summary>
	public ItemsStorage Chest;

	private byte version = 0;

	#region Implementation of ISerializable

	/// <summary>
	/// The field order must match Load: version byte, experience, money, chest flag, then the chest
	/// only when present.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		// Сохраним данные в соответсвии с версией
		writer.Write(version);

		writer.Write(Experience);
		writer.Write(Money);
		writer.Write(Chest != null);
		if (Chest != null)
		{
			Chest.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		// Именно такой вариант записи version в файле является обязательным!
		// версия сохраняется в файл, как первый байт
		byte m_version = reader.ReadByte();

		Experience		= reader.ReadInt64();
		Money			= reader.ReadInt64();
		// When the flag is false, Chest keeps whatever it held before Load.
		bool hasChest	= reader.ReadBoolean();
		if (hasChest == true)
		{
			Chest = new ItemsStorage();
			Chest.Load(reader);
		}
	}
	#endregion
}
