/*
 * An equippable collector carrying a plasm cap and a multiplier. Equipping and unequipping first
 * let the base item handle the change, then register or remove this collector with the player.
 * Only the cap appears among its shown characteristics.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class PlasmCollectorItem : Item
{
	public int MaxPlasm = 1000000;
	public float Multiplicator = 1.5f;

	byte innerVersion = 0;


	public PlasmCollectorItem() {}
	
	public PlasmCollectorItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{
		return new PlasmCollectorItem(){ MaxPlasm = MaxPlasm, Multiplicator = Multiplicator };
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		ItemCharacteristic characteristic;

		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/MaxPlasm");
		// MaxPlasm is an int passed through FloorToInt, so the default 1000000 displays as
		// "1000000".
		characteristic.Value = Mathf.FloorToInt(MaxPlasm).ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Equip ()
	{
		base.Equip ();
		GameClient.player.EquipPlasmCollector(this);
	}

	public override void UnEquip ()
	{
		base.UnEquip ();
		GameClient.player.UnEquipPlasmCollector(this);
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		// Layout after the base data: version byte, MaxPlasm as Int32, Multiplicator as Single;
		// Load reads them in that order.
		writer.Write(MaxPlasm);
		writer.Write(Multiplicator);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		MaxPlasm = reader.ReadInt32();
		Multiplicator = reader.ReadSingle();
	}
}
