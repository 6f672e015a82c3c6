/*
 * A placeable item whose Construct step finds the PotStill component on the built object, resets
 * its manual construction ID and initializes it from this item; otherwise it only adds a version
 * byte when saved.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class PotStillItem : Item
{
	byte innerVersion;

	public PotStillItem(){}
	
	public PotStillItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{

		PotStillItem item = new PotStillItem();
		return item;
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		PotStill ps = construction.GetComponent<PotStill>();
		// Construct requires the object to carry a PotStill component; the ID is set to -1 before
		// Initialize receives this item.
		ps.ManualConstructionItemID = -1;
		ps.Initialize(this);
		return true;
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
