using System;
using System.IO;

using UnityEngine;

[Serializable]
public class TaskTargetData : TargetData
{
	/// <summary>
	/// Специальная запись, кол-во нужно будет определить
	/// </summary>
	public bool IsSpecial = false;

	/// <summary>
	/// Минимальное количество. Сградирует только если специальная запись.
	/// По-умолчанию Min = 1
	/// </summary>
	public int MinAmount = 1;

	/// <summary>
	/// Максимальное количество. Сградирует только если специальная запись.
	/// По-умолчанию равно = 10
	/// </summary>
	public int MaxAmount = 10;

	/// <summary>
	/// Сравнение записей по Weight
	/// </summary>
	public static int WeightComparator(TaskTargetData a, TaskTargetData b)
	{
		// Sorts ascending by Weight, and the same reference compares equal. Equal weights return
		// 0, and List.Sort is unstable, so their order is not fixed.
		if (a == b) return 0;
		if (a.Weight < b.Weight) return -1;
		if (a.Weight > b.Weight) return 1;
		return 0;
	}

	#region Save Load

	public override void Save(BinaryWriter writer)
	{
		// Base fields come first, and Load reads them back in the same order.
		base.Save(writer);

		writer.Write(MinAmount);
		writer.Write(MaxAmount);
		writer.Write(IsSpecial);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		MinAmount = reader.ReadInt32();
		MaxAmount = reader.ReadInt32();
		IsSpecial = reader.ReadBoolean();
	}

	#endregion
}
