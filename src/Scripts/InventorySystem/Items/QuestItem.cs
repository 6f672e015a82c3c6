/*
 * A data-less item type: a clone is a new empty instance, weight, expiration and description form
 * its characteristics, and Save and Load add only a version byte after the base item data.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class QuestItem : Item
{
	byte innerVersion;

	public QuestItem(){}
	
	public QuestItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{

		QuestItem item = new QuestItem();
		return item;
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		// Reading the byte keeps the reader aligned with Save's layout.
		byte version = reader.ReadByte();
	}
}
