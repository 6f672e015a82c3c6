/*
 * A consumable that applies its own set of debuff effects to the player and then starts a cooldown
 * keyed by the item ID. The effects are deep-copied on clone. Their damage source, with a SUICIDE
 * death reason, is set again after cloning and after loading, so copies and loaded items carry the
 * source.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class RemedyItem : Item
{
	public Debuffs.IndependentDebuffsManager MyEffects = new Debuffs.IndependentDebuffsManager();
	public float CooldownTime = 0;

	public Debuffs.DebuffSource source = Debuffs.DebuffSource.POTION;

	byte innerVersion = 0;

	public RemedyItem() : base()
	{}

	public RemedyItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{
		RemedyItem item = new RemedyItem();
		item.MyEffects 	= MyEffects.Clone();
		item.source		= source;
		item.CooldownTime = CooldownTime;
		item.MyEffects.SetDamageSource(source, DeathReason.SUICIDE, null);
		return item;
	}
	
	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		MyEffects.GetCharacteristics(ref characteristicsList);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}	
	
	public override bool Use() {
		if(FPSPlayer.Instance == null)
			return false;		
		
		// Use fails, applying nothing and starting no cooldown, when the effects report they
		// aren't needed for the player's current debuffs.
		if(!MyEffects.CheckIfIsNeeded(GameClient.player.PlayerData.myDebuffsController))
			return false;

		MyEffects.ApplyDebuffs(GameClient.player.PlayerData);
		GameClient.player.PlayerData.StartItemCooldown(ID,CooldownTime);
		return true;
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		// Layout: version byte, source as Int32, CooldownTime as Single, then the effects' own
		// data.
		writer.Write((int)source);
		writer.Write(CooldownTime);
		MyEffects.SaveToFile(writer);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		source = (Debuffs.DebuffSource)reader.ReadInt32();
		CooldownTime = reader.ReadSingle();
		MyEffects.LoadFromFile(reader);
		MyEffects.SetDamageSource(source, DeathReason.SUICIDE, null);
	}
}
