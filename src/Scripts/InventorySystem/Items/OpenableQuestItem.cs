/*
 * Turns a quest-linked box into loot. Use first checks that the box may be opened. It then
 * requests up to two drop lists and, inside each chest callback, clones every generated item into
 * the special-item store or the inventory. Amounts actually given are summed per ID in the shared
 * static LastGivenItemsMap, which Use empties at its start, so afterwards it holds only this box's
 * result. Save and Load keep a versioned layout in which older data lacks the box type or the
 * second drop list.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class OpenableQuestItem : Item
{
	public enum MagicBoxTypes
	{
		NORMAL=0,
		GOOD,
		BEST
	}

	public MagicBoxTypes BoxType;
	static System.Action<ItemsStorage> onChestGenerated;
	/// <summary>
	/// -1 means no linked quest; any other value must be a quest the player has taken or completed
	/// before the box opens.
	/// </summary>
	public int LinkedQuestID = -1;
	/// <summary>
	/// Negative values mean no drop list; when both lists are negative nothing is given, yet Use
	/// still returns true.
	/// </summary>
	public int FirstDropListID = -1;
	public int SecondDropListID = -1;

	byte innerVersion = 2;

	/// <summary>
	/// This map is filled in while getting loot (used) and cleared when the loot is empty.
	/// This way on post quest screen we know what to show.
	/// </summary>
	public static Dictionary<int,int> LastGivenItemsMap = new Dictionary<int, int>();

	public OpenableQuestItem(){}
	
	public OpenableQuestItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}
	
	protected override Item cloneItem()
	{
		return new OpenableQuestItem(){ BoxType = BoxType, LinkedQuestID = LinkedQuestID, FirstDropListID = FirstDropListID, SecondDropListID = SecondDropListID};
	}

	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public bool CanBeUsed()
	{
		return !RequiresActivation && (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestTakenOrCompleted(LinkedQuestID));
	}

	public override bool Use()
	{
		//Clear
		LastGivenItemsMap.Clear();
		
		// The map is cleared before this check, so a refused use also leaves it empty.
		if(FPSPlayer.Instance == null || !CanBeUsed())
			return false;

		//Get loot
		if(FirstDropListID >=0 || SecondDropListID >= 0)
		{
			// Both drop lists are requested between StartItemsAggregation and the finish call,
			// whose PICKUP popups then group everything registered in between.
			UI.StartItemsAggregation();
			if(FirstDropListID >= 0)
			{
				givePlayerLoot(FirstDropListID);
			}
			
			if(SecondDropListID >= 0)
			{
				givePlayerLoot(SecondDropListID);
			}
			UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
		}
		return true;
	}

	void givePlayerLoot(int dropListID)
	{
		GameClient.player.GenerateChest(dropListID, (ItemsStorage chest) => {
			bool wasPause = false;
			HUD hud = HUD.Instance;
			FPSPlayer player = FPSPlayer.Instance;
			ItemsStorage playerStorage = GameClient.player.Inventory;
			// wasPause belongs to one chest callback: the first forced book in this chest opens at
			// once and later ones are deferred to the book window closing.
			for(int i=0; i < chest.ItemsCount; ++i)
			{
				Item item = chest[i];
				// The amount is read from the generated item before cloning, and that number is
				// what gets added and recorded.
				int amount = item.Amount;
				
				item = item.Clone();
				
				if(item.Type == Item.Types.SPECIAL)
				{
					//Give special item - stored separately. This is aggregated - no popup
					GameClient.player.AddSpecialItem(item, true, true);
					if(!LastGivenItemsMap.ContainsKey(item.ID))
					{
						// Amounts accumulate per ID: an ID given first as 2 and then as 3 ends at
						// 5 in the map.
						LastGivenItemsMap.Add(item.ID, amount);
					}
					else
					{
						LastGivenItemsMap[item.ID] += amount;
					}
					continue;
				}
				
				ItemsStorage.AdditionStatus status = playerStorage.AddClonedItem(item, amount);
				// Items that don't fit are skipped and are neither recorded nor announced.
				if(status == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
					continue;

				if(!LastGivenItemsMap.ContainsKey(item.ID))
				{
					LastGivenItemsMap.Add(item.ID, amount);
				}
				else
				{
					LastGivenItemsMap[item.ID] += amount;
				}

				UI.RegisterAggregatedItem(item.ID, amount);
				player.OnItemPickup(item, amount, false);
				
				if(item.Type == Item.Types.BOOK)
				{
					BookItem book = (BookItem)item;
					//Books
					if(book.IsForced)
					{
						if(wasPause)
							BookWindow.OnClosed = () => UI.ShowItemInformationWindow(item);
						else
							UI.ShowItemInformationWindow(item);
						wasPause = true;
					}
					else if(hud != null)
						hud.RegisterItemMessage(item);
				}
				else if(item.Type == Item.Types.ARTIFACT)
				{	
					if(hud != null)
						hud.RegisterItemMessage(item);
				}
			}
		});
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)BoxType);
		writer.Write(LinkedQuestID);
		writer.Write(FirstDropListID);
		writer.Write(SecondDropListID);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		// Fields are read in Save's order; data written before version 1 has no box type byte, so
		// BoxType keeps its current value.
		if(version >= 1)
			BoxType = (MagicBoxTypes)reader.ReadByte();

		LinkedQuestID = reader.ReadInt32();
		FirstDropListID = reader.ReadInt32();

		// Version 2 added the second drop list; older data leaves SecondDropListID unchanged.
		if(version >= 2)
		{
			SecondDropListID = reader.ReadInt32();
		}

	}
}
