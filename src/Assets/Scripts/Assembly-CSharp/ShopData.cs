/*
 * A single shop's item list, serialized as a version byte, a count, and per item its type, type
 * index and own data. Load recreates each item through ItemsFactory from the type and index before
 * letting the item read its data.
 */
using System;
using UnityEngine;
using System.IO;

public class ShopData : ISerializable
{
	private byte version;

	public int ShopID{get;private set;}

	public BetterList<Item> ItemsList = new BetterList<Item> ();

	public ShopData(int shopID)
	{
		ShopID = shopID;
	}

	#region ISerializable implementation
	
	public void Save (BinaryWriter writer)
	{
		writer.Write (version);

		writer.Write (ItemsList.size);
		for (int i = 0; i < ItemsList.size; ++i) 
		{
			var item = ItemsList[i];
			// Type and index precede the item's data because Load needs them to construct the
			// right Item subclass before calling item.Load.
			writer.Write((int)item.Type);
			writer.Write(item.TypeIndex);
			item.Save(writer);
		}
	}
	
	public void Load (BinaryReader reader)
	{
		var loadedVersion = reader.ReadByte ();
		
		int itemsCount = reader.ReadInt32 ();
		for (int i = 0; i < itemsCount; ++i) 
		{
			var itemType = (Item.Types)reader.ReadInt32();
			var typeIndex = reader.ReadInt32();
			var item = ItemsFactory.CreateItem(itemType, typeIndex);

			item.Load(reader);

			// Items of these types are marked as always stacking after loading, overriding
			// whatever their data set.
			if (itemType == Item.Types.AMMO ||
				itemType == Item.Types.COLLECTIBLE ||
				itemType == Item.Types.EXPLOSIVE ||
				itemType == Item.Types.FIREWOOD ||
				itemType == Item.Types.OPENABLE_QUEST_ITEM ||
				itemType == Item.Types.QUEST ||
				itemType == Item.Types.SIREN ||
				itemType == Item.Types.THROWABLE)
				item.AlwaysStacks = true;

			ItemsList.Add(item);
		}
	}
	
	#endregion
}
