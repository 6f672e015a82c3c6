/*
 * A lazily created singleton holds every shop and indexes their items. AllItemsMap maps item ID to
 * item and ItemShopsMap maps item ID to the owning shop ID. Both are rebuilt in Load, which reads
 * each shop in turn. Duplicate item IDs are logged, and the first occurrence is kept. Reload
 * refreshes an existing instance in place.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ShopsManager : ISerializable
{
	public const int ArmorerShopID = 0;
	public const int CornererShopID = 1;
	public const int GunsmithShopID = 2;
	public const int ScientistShopID = 3;
	public const int BankShopID = 4;

	private static ShopsManager instance = null;
	public static ShopsManager S
	{
		get
		{
			if (instance == null)
				createInstance ();
			return instance;
		}
	}

	public static bool IsInitialized
	{
		get{return instance != null;}
	}

	public static void Reload()
	{
		if (instance != null)
			instance.LoadData ();
		else
			createInstance ();
	}

	private static void createInstance()
	{
		instance = new ShopsManager ();
		instance.LoadData ();
	}

	private byte version;

	public Dictionary<int,ShopData> ShopsMap = new Dictionary<int, ShopData>();
	public Dictionary<int,Item> AllItemsMap = new Dictionary<int, Item>();
	public Dictionary<int,int> ItemShopsMap = new Dictionary<int, int>(); 

	/// <summary>
	/// Returns null for an unknown shop ID.
	/// </summary>
	public ShopData GetShopData(int shopID)
	{
		ShopData shop = null;
		var valueFound = ShopsMap.TryGetValue (shopID, out shop);
		return valueFound ? shop : null;
	}

	public Item GetAnyShopItem(int itemID)
	{
		Item item = null;
		var valueFound = AllItemsMap.TryGetValue (itemID, out item);
		return valueFound ? item : null;
	}
	
	public Item GetAnyShopItem(int itemID, out int shopID)
	{
		Item item = null;
		shopID = -1;
		ItemShopsMap.TryGetValue (itemID, out shopID);
		var valueFound = AllItemsMap.TryGetValue (itemID, out item);
		return valueFound ? item : null;
	}

	/// <summary>
	/// Returns -1 when the item belongs to no shop.
	/// </summary>
	public int GetItemShopDataID(int itemID)
	{
		int shopID = -1;
		var valueFound = ItemShopsMap.TryGetValue (itemID, out shopID);
		return valueFound ? shopID : -1;
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData<ShopsManager>("ShopsData", "Data", this, 0.0);
	}

	#region ISerializable implementation
	
	public void Save (BinaryWriter writer)
	{
		writer.Write (version);

		// Each shop's key is written before its data because ShopData needs its ID at
		// construction.
		writer.Write(ShopsMap.Count);
		foreach (var shop in ShopsMap) 
		{
			writer.Write(shop.Key);
			shop.Value.Save(writer);
		}
	}
	
	public void Load (BinaryReader reader)
	{
		// Maps are cleared before reading so a reload replaces rather than merges.
		ShopsMap.Clear ();
		AllItemsMap.Clear ();
		ItemShopsMap.Clear ();
		
		var loadedVersion = reader.ReadByte ();
		
		int shopsCount = reader.ReadInt32();
		for (int i = 0; i < shopsCount; ++i) 
		{
			var shopID = reader.ReadInt32();
			var shopData = new ShopData(shopID);
			shopData.Load(reader);
			ShopsMap.Add (shopID, shopData);

			for (int j = 0; j < shopData.ItemsList.size; ++j) 
			{
				var item = shopData.ItemsList.buffer[j];
				
				// A repeated item ID, in the same shop or another, is logged and the first item
				// and shop stay recorded.
				if (AllItemsMap.ContainsKey(item.ID))
					Debug.LogError("Invalid shop " + shopID + " data - items with duplicate identifiers were found!!!");
				else
				AllItemsMap.Add(item.ID, item);
				
				if (ItemShopsMap.ContainsKey(item.ID))
					Debug.LogError("Invalid item " + item.ID + " - it is present in multiple shops!!!");
				else
				ItemShopsMap.Add(item.ID, shopData.ShopID);
			}
		}
	}
	
	#endregion

}
