/*
 * Holds a drop list ID and, on Use, asks the player to hand out that list's items; Save and Load
 * put a version byte and the ID after the base item data.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class PackedItem : Item
{
	public int DroplistID = -1;

	byte innerVersion = 0;


	public PackedItem(){}
	
	public PackedItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{
		return new PackedItem(){DroplistID = DroplistID};
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Use()
	{
		if(FPSPlayer.Instance == null)
			return false;

		// Only a non-negative ID gives items and reports success; -1, the default, makes Use
		// return false.
		if(DroplistID >= 0)
		{
			GameClient.player.GiveItemsFromChest(DroplistID, false);
			return true;
		}
		return false;
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(DroplistID);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		DroplistID = reader.ReadInt32();
	}
}
