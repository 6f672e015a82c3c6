/*
 * Defines a buildable item that sets up a Fumatory component on a construction. It carries no
 * extra data, so cloning makes a blank instance and saving writes only a version byte after the
 * base data.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class FumatoryItem : Item
{
    private byte innerVersion;

    public FumatoryItem()
		: base()
	{
    }

    public FumatoryItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        FumatoryItem newItem = new FumatoryItem();
        return newItem;
    }
	
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

    public override bool Construct(GameObject construction)
    {
        // Expects a Fumatory component; ManualConstructionItemID is set to -1 before Initialize,
        // as CampfireItem does for its fire components.
        Fumatory fumatory = construction.GetComponent<Fumatory>();
        fumatory.ManualConstructionItemID = -1;
        fumatory.Initialize(this);

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();
    }
}
