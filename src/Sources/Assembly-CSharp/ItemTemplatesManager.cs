using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Centralized management and access to all item templates
/// </summary>
public class ItemTemplatesManager : ISerializable
{
	public Dictionary<int, ItemTemplate> TemplatesMap = new Dictionary<int, ItemTemplate>();

	byte version = 0;

	private static ItemTemplatesManager instance = null;

	/// <summary>
	/// Created and loaded on first access.
	/// </summary>
	public static ItemTemplatesManager S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}
			return instance;
		}
	}

	/// <summary>
	/// Call this function whenever the item templates file is updated to
	/// reflect runtime changes
	/// </summary>
	public static void Reload()
	{
		// Reloads into the existing instance, so held references to S stay current. Load clears
		// TemplatesMap first.
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	private static void createInstance()
	{
		instance = new ItemTemplatesManager();
		instance.LoadData();
	}

	/// <summary>
	/// Find the item template that is associated with the id
	/// </summary>
	/// <param name="id"></param>
	/// <returns>null if no matching id</returns>
	public ItemTemplate GetItemTemplate(int id)
	{
		ItemTemplate itemTemplate = null;
		return TemplatesMap.TryGetValue(id, out itemTemplate) ? itemTemplate : null;
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData( "ItemTemplates", "Data", this );
	}


	#region Saving/Loading
	/// <summary>
	/// Type and type index precede each template so Load can build the right subclass before
	/// reading its data.
	/// </summary>
	public void Save (BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(TemplatesMap.Count);

		foreach (var kvp in TemplatesMap)
		{
			ItemTemplate template = kvp.Value;

			writer.Write(kvp.Key);

			// Handle saving the subclass info
			writer.Write((int)template.Type);
			writer.Write(template.TypeIndex);

			template.Save(writer);
		}
	}

	public void Load (BinaryReader reader)
	{
		TemplatesMap.Clear();
		byte version = reader.ReadByte();

		int templateCount = reader.ReadInt32();

		Item.Types previousType = Item.Types.UNKNOWN;
		for (int i = 0; i < templateCount; i++)
		{
			int key = reader.ReadInt32();
			Item.Types subclass = (Item.Types)reader.ReadInt32();
			int subClassIndex = reader.ReadInt32();

			ItemTemplate template = ItemTemplatesFactory.CreateItemTemplate(subclass, subClassIndex);
			// An unknown type stops loading, because the remaining entries cannot be located.
			// Templates read so far are kept, and the log names the type read just before the
			// failure.
			if (template == null)
			{
				Debug.LogError("Previously loaded item template type: " + previousType);
				break;
			}

			template.Load(reader);
			
			// Dictionary.Add throws on a duplicate key.
			TemplatesMap.Add(key, template);
			
			previousType = subclass;
		}
	}

	
	#endregion
}
