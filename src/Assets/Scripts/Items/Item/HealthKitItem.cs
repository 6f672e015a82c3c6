/*
 * Defines a healing item. Use heals the player by HealAmount when at least one point of health is
 * missing. Its characteristics show the heal amount, optionally compared with another kit.
 * HealAmount is cloned and saved after the base data and a version byte.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class HealthKitItem : Item
{
    public float HealAmount;

    private byte innerVersion;

    public HealthKitItem()
		: base()
	{
    }

    public HealthKitItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        HealthKitItem newItem = new HealthKitItem();
        newItem.HealAmount = HealAmount;
        return newItem;
    }
	
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

	    // anotherItem must be a HealthKitItem when given, or the cast throws.
	    HealthKitItem anotherHealthKit = anotherItem != null ? (HealthKitItem) anotherItem : null;
	    ItemCharacteristic healAmount;
	    {
	        healAmount = new ItemCharacteristic();
            healAmount.Title = Locale.Instance.Get("UI/Characteristics/Healing");
	        
            // With a comparison item, Value is the other kit's heal and OldValue this kit's. Both
            // are rounded to whole numbers, e.g. 25.6 shows as "26".
            if (anotherHealthKit != null)
	        {
                healAmount.Value = anotherHealthKit.HealAmount.ToString("0");
	            healAmount.OldValue = HealAmount.ToString("0");
	        }
            else
	        {
                healAmount.Value = HealAmount.ToString("0");
	            healAmount.OldValue = string.Empty;
	        }

	        characteristicsList.Add(healAmount);
	    }

	    AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}
	
	public override bool Use()
	{
		if (FPSPlayer.Instance == null)
		{
			return false;
		}
		
		// Missing health is measured against the player data's MaxHealth; e.g. 100 max and 99.5
		// current gives 0.5, which refuses the heal and returns false.
		float hpDif = GameClient.player.PlayerData.MaxHealth - FPSPlayer.Instance.hitPoints;
		if (hpDif >= 1.0f)
		{
			// True is returned only after healing.
			FPSPlayer.Instance.HealPlayer(HealAmount);
			return true;
		}
		return false;
	}

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(HealAmount);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        // HealAmount follows the version byte, as Save writes it.
        HealAmount = reader.ReadSingle();
    }
}
