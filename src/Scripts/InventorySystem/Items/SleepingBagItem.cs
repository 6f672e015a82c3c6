/*
 * A sleeping item with durability. Use shows a sleep confirmation box whose callback makes the
 * player sleep with this bag's settings. Durability starts at 1, is set back to 1 by Repair and
 * drops through LowerDurability; it drives IsBroken, DamageFactor and the displayed wear value.
 * GetCharacteristics shows the same sleep lines as the sanctuary plus durability. Save and Load
 * add a version byte, the sleep settings and both durability values after the base data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SleepingBagItem : Item
{
	public float Durability = 1f;
	public float DurabilityPerUse = 0.1f;
	public SleepSettingsData SleepData = new SleepSettingsData();

	byte innerVersion = 0;

	public SleepingBagItem(){}
	
	public SleepingBagItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	#region Override methods
	protected override Item cloneItem()
	{
		SleepingBagItem item = new SleepingBagItem();
		SleepData.CopySettings(item.SleepData);
		item.Durability = this.Durability;
		item.DurabilityPerUse = this.DurabilityPerUse;
		return item;
	}

	public override bool IsBroken {
		get {
			if(base.IsBroken)
				return true;
			// The bag counts as broken at or below the threshold setting read as a percentage, so
			// a setting of 10 breaks it at Durability 0.1.
			return Durability <= GameSettings.S.ArmorDurabilityThreshold/100f;
		}
	}

	public override float DamageFactor {
		get {
			//Damage factor is 1, if this is no damage!
			if(base.DamageFactor == 1f)
				return 1f;

			// Otherwise the factor is the lost durability: Durability 0.3 gives 0.7.
			return 1f - Durability;
		}

	}

	public override bool CanLowerDurability()
	{
		return true;
	}
	
	public override void LowerDurability(float cost)
	{
		// Each call subtracts cost, and reaching zero removes one unit from Amount: 0.15 minus 0.1
		// leaves 0.05, and a further 0.1 gives -0.05 and decrements Amount.
		Durability -= cost;
		
		if(Durability <= 0)
		{
			Amount--;
		}
	}
	
	public override bool Repair ()
	{
		Durability = 1f;
		return true;
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		ItemCharacteristic characteristic;

		//HP Recovery.
		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/SleepHealing");
		characteristic.Value = SleepData.HitPointsRecovery.ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		//Morale Recovery.
		if(Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
		{
			characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/SleepMorale");
			characteristic.Value = SleepData.MoraleRecovery.ToString();
			characteristic.OldValue = string.Empty;
			characteristicsList.Add(characteristic);
		}

		//Satiation Reduction.
		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/SleepSatiation");
		characteristic.Value = (-SleepData.SatiationReduction).ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		//Sleeping Time.
		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/SleepTime");
		characteristic.Value = SleepData.SleepingHours.ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		//Durability.
		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Durability");
		// Shows the worn share as a percent: Durability 0.75 gives 25.
		characteristic.Value = Mathf.RoundToInt((1f - Durability)*100f).ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		//Cooldown.
		System.TimeSpan timeLeft = System.TimeSpan.Zero;
		if(!GameClient.player.PlayerData.IsSleepPossible(out timeLeft))
		{
			characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/SleepingBagCooldown");
			characteristic.Value = UI.ConvertTime(timeLeft.Hours) + ":" + UI.ConvertTime(timeLeft.Minutes);
			characteristic.OldValue = string.Empty;
			characteristicsList.Add(characteristic);
		}

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Use()
	{
		if(FPSPlayer.Instance == null || DayController.S == null)
			return false;

		// Use returns true once the box is shown; sleeping happens later in the confirm callback,
		// with this bag's SleepData.
		UI.ShowSleepConfirmationMessageBox(SleepData, 
		                                    () => {
												FPSPlayer.Instance.Sleep(SleepData);
											});

		return true;
	}
	
	public override void Save (BinaryWriter writer)
	{
		base.Save (writer);
		
		// Layout after the base data: version byte, SleepData, Durability, DurabilityPerUse; Load
		// reads them in the same order.
		writer.Write(innerVersion);
		SleepData.Save(writer);
		writer.Write(Durability);
		writer.Write(DurabilityPerUse);
	}
	
	public override void Load (BinaryReader reader)
	{
		base.Load (reader);
		
		byte version = reader.ReadByte();
		SleepData.Load(reader);
		Durability = reader.ReadSingle();
		DurabilityPerUse = reader.ReadSingle();
	}

	#endregion Override methods
}
