using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Базовая информация по заданиям на локации. Дает информацию о том, какие задания можно брать на этой лаборатории и с какими вероятностями
/// </summary>
[Serializable]
public class TasksDispersionSettingsData : ISerializable
{
	/// <summary>
	/// Список вариантов заданий для взятия на лабе
	/// </summary>
	public List<TasksDispersionData> DispersionVariantsList = new List<TasksDispersionData>();

	/// <summary>
	/// Кол-во заданий, которые игрок может одновременно взять на лаборатории
	/// </summary>
	public int ContractsLimit = 3;

	/// <summary>
	/// Верны ли Weight'ы данных
	/// </summary>
	private bool AreWeightsValid
	{
		// Starts false. The first pick computes the total and sorts by weight, and that result is
		// cached, so later changes to the list or its weights are not reflected.
		get;
		set;
	}

	private float totalWeight = 0.0f;

	/// <summary>
	/// Функция которая возвращает задание в соответствии с распределением
	/// </summary>
	public TasksDispersionData GetDispersionData()
	{
		if(!AreWeightsValid)
		{
			AreWeightsValid = true;
			calculateTotalWeight();
			DispersionVariantsList.Sort(TasksDispersionData.WeightComparator);
		}

		// сумма весов - 0, веса не указаны или другая ошибка.
		if(totalWeight == 0.0f)
		{
			// рандомим индекс - это даст возможность давать случайный счет, если не указали веса.
			int index = UnityEngine.Random.Range(0, DispersionVariantsList.Count);
			return DispersionVariantsList[index];
		}

		// Each variant owns a band of [0, 1] sized by its share of the total. Weights 1 and 3 give
		// a total of 4 and bands 0–0.25 and 0.25–1, so a roll of 0.6 picks the second.
		float random = UnityEngine.Random.Range(0.0f, 1.0f);

		float startWeight = 0.0f;
		float endWeight = 0.0f;

		for(int i = 0; i < DispersionVariantsList.Count; i++)
		{
			TasksDispersionData value = DispersionVariantsList[i];
			endWeight = startWeight + value.Weight / totalWeight;

			if(random >= startWeight && random <= endWeight)
			{
				return value;
			}
			else
			{
				startWeight = endWeight;
			}
		}

		// если к этому моменту мы не определились, значит вернем нулевой вариант диспершна.
		return DispersionVariantsList[0];
	}

	/// <summary>
	/// Подсчет общего веса
	/// </summary>
	private void calculateTotalWeight()
	{
		totalWeight	 = 0;
		for(int i = 0; i < DispersionVariantsList.Count; i++)
		{
			totalWeight += DispersionVariantsList[i].Weight;
		}
	}

	#region Save Load

	private byte version = 0;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ContractsLimit);
		
		// The count comes before the items. Load clears the list and reads exactly that many.
		writer.Write(DispersionVariantsList.Count);

		for(int i = 0; i < DispersionVariantsList.Count; i++)
		{
			DispersionVariantsList[i].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte m_version = reader.ReadByte();

		ContractsLimit = reader.ReadInt32();

		int count = reader.ReadInt32();
		DispersionVariantsList.Clear();
		for(int i = 0; i < count; i++)
		{
			TasksDispersionData data = new TasksDispersionData();
			data.Load(reader);
			DispersionVariantsList.Add(data);
		}
	}

	#endregion
}
