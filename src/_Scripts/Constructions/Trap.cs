/*
 * Runs a placed trap over time. Tick measures the game time since the previous tick, and
 * OnTimeSkipped spends it on two countdowns, one for catch attempts and one for wear. Settings
 * come lazily from the shop item of ItemID. Save and Load append the trap's state after the base
 * storage, and Load restarts the tick clock.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/** Storage of a placed trap: catches what its drop list gives while its hit points last. */
public class Trap : ItemsStorage
{
	public int ItemID = -1;

	private TrapItem description;
	private float hp;
	private float dropTimer;
	private float wearTimer;
	private float lastTickTime;
	private byte innerVersion = 0;

	public Trap()
	{
	}

	public Trap(int itemID)
	{
		ItemID = itemID;
		hp = Description.HP;
		dropTimer = Description.DropDelay;
		wearTimer = Description.HPReductionPeriod;
		lastTickTime = Time.time;
	}

	private TrapItem Description
	{
		get
		{
			if (description == null)
			{
				description = (TrapItem)ShopsManager.S.GetAnyShopItem(ItemID);
			}
			return description;
		}
	}

	/** Hit points left, in percent. */
	public int Durability
	{
		// Rounds up, so any hit points left show as at least 1; an HP setting of zero gives 0.
		get { return Description.HP > 0f ? Mathf.CeilToInt(hp / Description.HP * 100f) : 0; }
	}

	/** Lets the time since the last tick pass; false when the trap has worn out. */
	public bool Tick()
	{
		float elapsed = Time.time - lastTickTime;
		lastTickTime = Time.time;
		return OnTimeSkipped(elapsed);
	}

	public bool OnTimeSkipped(float seconds)
	{
		TrapItem d = Description;
		if (d.DropDelay > 0f)
		{
			// Each full DropDelay in the elapsed time makes one attempt, and the remainder carries
			// over. With DropDelay 5, a timer of 2 and 12 seconds skipped, the timer drops to -10.
			// Attempts then run at -10, -5 and 0, leaving 5.
			for (dropTimer -= seconds; dropTimer <= 0f; dropTimer += d.DropDelay)
			{
				tryToCatch(d);
			}
		}
		if (d.HPReductionPeriod > 0f)
		{
			for (wearTimer -= seconds; wearTimer <= 0f; wearTimer += d.HPReductionPeriod)
			{
				// Wear is multiplied by HPReductionMultiplicatorWhenFull while the storage holds
				// ItemsLimit items or more.
				hp -= d.HPReductionAmount * (ItemsCount >= d.ItemsLimit ? d.HPReductionMultiplicatorWhenFull : 1f);
			}
		}
		return hp > 0f;
	}

	private void tryToCatch(TrapItem d)
	{
		// Random.Range(0, 100) yields 0..99, so a DropProbability of 30 passes on 30 of 100
		// values.
		if (ItemsCount >= d.ItemsLimit || d.DropListID < 0 || Random.Range(0, 100) >= d.DropProbability)
		{
			return;
		}
		List<Item> caught = GameClient.player.GenerateItemsList(d.DropListID, -1);
		if (caught != null && caught.Count > 0)
		{
			AddItem(caught[Random.Range(0, caught.Count)]);
		}
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ItemID);
		writer.Write(hp);
		writer.Write(dropTimer);
		writer.Write(wearTimer);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		ItemID = reader.ReadInt32();
		hp = reader.ReadSingle();
		dropTimer = reader.ReadSingle();
		wearTimer = reader.ReadSingle();
		lastTickTime = Time.time;
	}
}
