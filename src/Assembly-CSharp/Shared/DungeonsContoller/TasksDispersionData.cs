using System;
using System.IO;

/// <summary>
/// Данные для распределения вариантов заданий на лабе
/// </summary>
[Serializable]
public class TasksDispersionData : ISerializable
{
	/// <summary>
	/// Вес записи на лаборатории. Больше вес, выше вероятность получить данный вид задания.
	/// Если все веса нулевые или не указаны, будет произведена попытка получить случайный диспершн
	/// </summary>
	public int Weight;

	#region Task Setting params

	/// <summary>
	/// Тип задания
	/// </summary>
	public TaskTypes TaskType = TaskTypes.KILL_MOB;

	/// <summary>
	/// Уровень сложности задания
	/// </summary>
	public DifficultyTypes DifficultyType = DifficultyTypes.EASY;

	#endregion

	/// <summary>
	/// Sorts ascending by Weight; the settings use it to order variants before weighted picking.
	/// </summary>
	public static int WeightComparator(TasksDispersionData a, TasksDispersionData b)
	{
		if (a == b) return 0;
		if (a.Weight < b.Weight) return -1;
		if (a.Weight > b.Weight) return 1;
		return 0;
	}

	#region Save Load

	private byte version = 0;

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(version);

		// Writes the type as int32, the difficulty as one byte, then the weight. Load must read
		// the same widths in the same order.
		writer.Write((int) TaskType);
		writer.Write((byte)DifficultyType);
		writer.Write(Weight);
	}

	public virtual void Load(BinaryReader reader)
	{
		byte m_version = reader.ReadByte();

		TaskType		= (TaskTypes)reader.ReadInt32();
		DifficultyType	= (DifficultyTypes)reader.ReadByte();
		Weight			= reader.ReadInt32();
	}

	#endregion

	/// <summary>
	/// Starts at 1, so a zero value is not a named difficulty.
	/// </summary>
	public enum DifficultyTypes
	{
		EASY = 1,
		NORMAL,
		HARD
	}
}
