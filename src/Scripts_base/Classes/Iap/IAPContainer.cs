/*
 * Describes one purchasable entry: either a single item or recipe identified by EntityID and
 * Amount, or a set built from nested containers. It is priced in real money or an in-game currency
 * and limited to certain game modes. IconName, Title and TotalWeight are worked out on first read
 * from the shop, falling back to the artifact descriptions, and cached in private fields. Save and
 * Load use the same field order, skipping the cost for real-money entries and recursing into child
 * containers for sets.
 */
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// IAP.
/// </summary>
public class IAPContainer : ISerializable
{
	public enum CurrencyTypes
	{
		REAL_MONEY,
		SKILL_POINTS,
		GOLD_TOKENS,
		CRYSTALS
	}
	
	public enum EntityTypes
	{
		ITEM,
		RECIPE,
		SET
	}
	
	public int ID = -1;
	public CurrencyTypes CurrencyType = default(CurrencyTypes);
	public int CostInVirtualCurrency = default(int);
	public bool IsSpecialOffer = default(bool);
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();
	public EntityTypes Type = default(EntityTypes);
	public int EntityID = default(int);
	public int Amount = default(int);
	public List<IAPContainer> SetItems = new List<IAPContainer>();
	
	private string iconName = string.Empty;
	private string title = string.Empty;
	private int totalWeight = -1;
	
	public string IconName
	{
		get
		{
			// An empty result, for a recipe or a missing item, is not cached, so the lookup
			// repeats on every read.
			if (iconName.Length == 0)
			{
				switch (Type)
				{
					case IAPContainer.EntityTypes.ITEM:
						Item item = ShopsManager.S.GetAnyShopItem(EntityID);
						if (item == null)
						{
							item = ArtifactsDescriptions.S.GetItemByID(EntityID);
						}
						iconName = item != null ? item.IconName : string.Empty;
						break;
					
					case IAPContainer.EntityTypes.SET:
						iconName = SetIconName;
						break;
				}
			}
			return iconName;
		}
	}
	
	public string SetIconName = string.Empty;
	
	
	public string Title
	{
		get
		{
			if (title.Length == 0)
			{
				switch (Type)
				{
					case IAPContainer.EntityTypes.ITEM:
						Item item = ShopsManager.S.GetAnyShopItem(EntityID);
						if (item == null)
						{
							item = ArtifactsDescriptions.S.GetItemByID(EntityID);
						}
						if (item == null)
						{
							// A missing item caches "?", so later reads do not retry; recipes fall
							// through and return an empty title.
							title = "?";
						}
						else
						{
							if (item.Type == Item.Types.SPECIAL)
							{
								// Special items show their quantity: an Amount of 5 yields the
								// item title followed by " x5".
								title = item.Title + " x" + Amount;
							}
							else
							{
								title = item.Title;
							}
						}
						break;
					
					case IAPContainer.EntityTypes.SET:
						// Set titles come from localization under "IAP/" plus the identifier
						// string registered for this container ID.
						title = Locale.Instance.Get("IAP/" + IAPIdentifiers.S.GetValue(ID));
						break;
				}
			}
			return title;
		}
	}
	
	public int TotalWeight
	{
		get
		{
			// -1 marks the weight as not yet computed; recipes and missing items end at 0, which
			// stays cached.
			if (totalWeight == -1)
			{
				totalWeight = 0;
				switch (Type)
				{
					case IAPContainer.EntityTypes.ITEM:
						totalWeight = getItemWeight(EntityID, Amount);
						break;
						
					case IAPContainer.EntityTypes.SET:
						for (int i = 0; i < SetItems.Count; i++)
						{
							IAPContainer container = SetItems[i];
							// Each child contributes its own EntityID and Amount, whatever that
							// child's own Type is.
							totalWeight += getItemWeight(container.EntityID, container.Amount);
						}
						break;
				}
			}
			return totalWeight;
		}
	}
	
	private int getItemWeight(int itemID, int amount)
	{
		int partialWeight = 0;
		Item item = ShopsManager.S.GetAnyShopItem(itemID);
		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(itemID);
		}
		
		if (item != null)
		{
			// Special items weigh nothing; others weigh Weight times amount, e.g. weight 3 and
			// amount 4 give 12.
			if (item.Type != Item.Types.SPECIAL)
			{
				partialWeight = item.Weight * amount;
			}
		}
		
		return partialWeight;
	}
	
	#region ISerializable implementation
	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(ID);
		writer.Write((byte)CurrencyType);
		// The cost is in the stream only for virtual currencies, and Load applies the same test,
		// so the two must stay in step.
		if (CurrencyType != CurrencyTypes.REAL_MONEY)
		{
			writer.Write(CostInVirtualCurrency);
		}
		writer.Write(IsSpecialOffer);
		writer.Write((byte)Type);
		
		writer.Write(SupportedGameModes.Count);
		foreach(GameModes mode in SupportedGameModes)
		{
			writer.Write((byte)mode);
		}
		
		if (Type == EntityTypes.SET)
		{
			writer.Write(SetIconName);
			writer.Write(SetItems.Count);
			for (int i = 0; i < SetItems.Count; i++)
			{
				IAPContainer container = SetItems[i];
				// Children are written recursively with the full container layout.
				container.Save(writer);
			}
		}
		else
		{
			writer.Write(EntityID);
			writer.Write(Amount);
		}
	}
	
	public void Load(BinaryReader reader)
	{
		ID = reader.ReadInt32();
		CurrencyType = (CurrencyTypes) reader.ReadByte();
		// For real-money entries, CostInVirtualCurrency keeps whatever value it already had.
		if (CurrencyType != CurrencyTypes.REAL_MONEY)
		{
			CostInVirtualCurrency = reader.ReadInt32();
		}
		IsSpecialOffer = reader.ReadBoolean();
		Type = (EntityTypes) reader.ReadByte();
		
		SupportedGameModes.Clear();
		int supportedGameModesCount = reader.ReadInt32();
		for (int i = 0; i < supportedGameModesCount; i++)
		{
			GameModes mode = (GameModes)reader.ReadByte();
			SupportedGameModes.Add(mode);
		}
		if (Type == EntityTypes.SET)
		{
			SetIconName = reader.ReadString();
			SetItems.Clear();
			int setItemsCount = reader.ReadInt32();
			for (int i = 0; i < setItemsCount; i++)
			{
				IAPContainer container = new IAPContainer();
				container.Load(reader);
				SetItems.Add(container);
			}
		}
		else
		{
			EntityID = reader.ReadInt32();
			Amount = reader.ReadInt32();
		}
	}
	#endregion	
}
