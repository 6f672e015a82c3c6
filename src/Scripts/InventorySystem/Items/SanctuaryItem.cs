/*
 * A placeable resting spot carrying sleep settings, a healing rate, a blocking quest ID and an
 * outburst protection flag. Construct hands the item to the Sanctuary component on the built
 * object. GetCharacteristics lists healing, the sleep effects and any remaining sleep cooldown.
 * Save and Load keep a versioned layout in which data older than version 1 lacks the blocking
 * quest.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class SanctuaryItem : Item
{
	public SleepSettingsData SleepData = new SleepSettingsData();
	public float HPPerSecond = 0.5f;	
	public int BlockingQuestID = -1;
	public bool OffersOutburstProtection = false;

	byte innerVersion = 1;

	public SanctuaryItem(){}
	
	public SanctuaryItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}

	protected override Item cloneItem()
	{
		SanctuaryItem item = new SanctuaryItem();
		// CopySettings writes into its argument, so the clone's SleepData receives this item's
		// values instead of sharing the instance.
		SleepData.CopySettings(item.SleepData);
		item.HPPerSecond = HPPerSecond;
		item.BlockingQuestID = BlockingQuestID;
		item.OffersOutburstProtection = OffersOutburstProtection;
		return item;
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

		ItemCharacteristic characteristic;

		//Healing.
		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Healing");
		// Formatted with two decimals, so the default 0.5 shows as "0.50".
		characteristic.Value = HPPerSecond.ToString("0.00");
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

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
		// Shown negated: a SatiationReduction of 20 appears as "-20".
		characteristic.Value = (-SleepData.SatiationReduction).ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		//Sleeping Time.
		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/SleepTime");
		characteristic.Value = SleepData.SleepingHours.ToString();
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		//Cooldown.
		System.TimeSpan timeLeft = System.TimeSpan.Zero;
		// The cooldown line appears only while sleeping isn't possible; a timeLeft of 1 h 5 min
		// passes 1 and 5 to ConvertTime for an "hours:minutes" value.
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

	public override bool Construct(GameObject construction)
	{
		Sanctuary sanctuary = construction.GetComponent<Sanctuary>();
		// The built object must carry a Sanctuary component; its manual construction ID is set to
		// -1 before Initialize receives this item.
		sanctuary.ManualConstructionItemID = -1;
		sanctuary.Initialize(this);
		return true;
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		SleepData.Save(writer);
		writer.Write(HPPerSecond);
		writer.Write(BlockingQuestID);
		writer.Write(OffersOutburstProtection);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		SleepData.Load(reader);
		HPPerSecond = reader.ReadSingle();

		// BlockingQuestID sits between HPPerSecond and the flag only from version 1; for version 0
		// data it is skipped and the flag is read next.
		if(version >= 1)
		{
			BlockingQuestID = reader.ReadInt32();
		}
		OffersOutburstProtection = reader.ReadBoolean();
	}
}
