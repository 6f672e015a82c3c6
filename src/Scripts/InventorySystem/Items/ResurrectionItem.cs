/*
 * An item with no fields of its own whose characteristics are weight, expiration, an optional
 * activation line and the description; saving adds only a version byte.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class ResurrectionItem : Item
{
	byte innerVersion = 0;

	public ResurrectionItem(){}
	
	public ResurrectionItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}
	
	protected override Item cloneItem()
	{
		ResurrectionItem item = new ResurrectionItem();
		return item;
	}	
	
	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

		// Items that still need activation get a title-only entry with no value, placed before the
		// description.
		if(RequiresActivation)
		{
			ItemCharacteristic simpleItemCharacteristic = new ItemCharacteristic();
			simpleItemCharacteristic.Title = Locale.Instance.Get("UI/RequiresActivation");
			characteristicsList.Add(simpleItemCharacteristic);
		}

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
		
		byte version = reader.ReadByte();
	}
}
