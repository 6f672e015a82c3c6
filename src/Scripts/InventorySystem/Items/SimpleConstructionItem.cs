/*
 * A placeable item with an activation time and a linked quest ID that passes itself to the
 * SimpleConstruction component of the built object; only the description is shown as a
 * characteristic.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class SimpleConstructionItem : Item
{
	public float ActivationTime = 0;

	public int LinkedQuestID = -1;

	byte innerVersion = 1;

	public SimpleConstructionItem() {}
	
	public SimpleConstructionItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{

		SimpleConstructionItem item = new SimpleConstructionItem();
		item.ActivationTime = ActivationTime;
		item.LinkedQuestID = LinkedQuestID;
		return item;
    }
	
	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		SimpleConstruction sc = construction.GetComponent<SimpleConstruction>();
		sc.ManualConstructionItemID = -1;
		sc.Initialize(this);
		return true;
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		// LinkedQuestID is written before ActivationTime, and Load expects that order.
		writer.Write(LinkedQuestID);
		writer.Write(ActivationTime);
	}

	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		// Version 0 data held only ActivationTime, so LinkedQuestID is read only from version 1 on
		// and otherwise keeps its current value.
		if(version >= 1)
			LinkedQuestID = reader.ReadInt32();

	    ActivationTime = reader.ReadSingle();
    }
}
