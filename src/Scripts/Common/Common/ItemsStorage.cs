/*
 * Keeps a weight-limited collection of items and mirrors the stored items in lookup maps by ID,
 * server ID, type and type key, plus a reference-counted list of item properties with a bit mask.
 * Items enter through AddItem, which caps the amount by weight and either stacks it onto an
 * existing entry or registers a new or cloned one. AddItem also wires the item's amount-change
 * callback to onItemAmountChange, which recomputes CurrentWeight and calls RemoveItem once the
 * amount drops to zero or below. Save and Load stream the settings and items in one fixed order.
 * onChange is held back while bReportChanges is false, as during Load, Merge, on the target of
 * Clone, or between Lock and Unlock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ItemsStorage : ISerializable
{
    /// <summary>
    /// Result of an add: the whole amount went in, only the part that fits the weight limit went
    /// in, or nothing went in because not even one unit fits.
    /// </summary>
    public enum AdditionStatus
    {
        ADDED = 0,
        ADDED_PARTIALLY = 1,
        NOT_ENOUGH_SPACE = 2
    }
    public const int STORAGE_INVENTORY  = -1;
    public const int STORAGE_WAREHOUSE  = -2;
    public int CurrentWeight            { get; private set; }
    /// <summary>
    /// Maximum total of Weight × Amount over stored items; -1 means unlimited, and each space check
    /// in this class tests for it before comparing.
    /// </summary>
    public int WeightLimit              = 64000;
    public float ExpirationRateMultiplicator = 1f;
    public int ServerID;
    public bool bFoodOnly               = false;
    public bool bNoExpiration           = false; //may be used for inventory but not for warehouse
    public bool bWithdrawalOnly         = false; //may be used for inventory but not for warehouse
    public bool bStoveWarehouse         = false;
 
    public System.Action    onChange;
    public System.Action<int, int> onItemAdded;
    public System.Action<Item> onEquippedItemRemoved;
    /// <summary>
    /// Supplies a fresh ServerID for the copy made by AddItem; passing a generator forces the added
    /// item to be cloned.
    /// </summary>
    public delegate int NumberGeneratingDelegate();

    /// <summary>
    /// Rebuilt by RefreshProperties; Properties and PropertiesAmount are parallel lists where
    /// PropertiesAmount[i] counts the registered items that carry Properties[i].
    /// </summary>
    public long             PropertiesMask              = 0;
    public List<int>        Properties                  = new List<int>();
    public List<int>        PropertiesAmount            = new List<int>();

    /// <summary>
    /// Written by Save; Load reads the stove flag only when the stored version is 1 or more.
    /// </summary>
    protected byte version = 1;
    private bool bReportChanges = true;
    /// <summary>
    /// Master list of stored entries; the maps below index the same objects and stay in step only
    /// through registerItem, RemoveItem and Clear.
    /// </summary>
    protected List<Item> itemsList = new List<Item>(128);
    private Dictionary<Item.Types, List<Item>>  typesMap        = new Dictionary<Item.Types, List<Item>>();
    private Dictionary<int, List<Item>>         typedItemsMap   = new Dictionary<int, List<Item>>();
    private Dictionary<int, List<Item>>         itemIDsItemsMap = new Dictionary<int, List<Item>>();
    /// <summary>
    /// Holds the first item registered with a given ServerID; later items with the same ServerID
    /// are not added.
    /// </summary>
    private Dictionary<int, Item>               serverIDsItemsMap = new Dictionary<int, Item>();
	
    public ItemsStorage()
    {

    }

    public int ItemsCount
    {
        get { return itemsList.Count; }
    }

    public Item this[int i]
    {
        get { return itemsList[i]; }
    }

    public int GetItemIndex(Item item)
    {
        return itemsList.IndexOf(item);
    }


    /// <summary>
    /// Returns the live list, not a copy; adding or removing through it bypasses the lookup maps,
    /// property counts and weight.
    /// </summary>
    public List<Item> GetItemsListAccess()
    {
        return itemsList;
    }

    /// <summary>
    /// Writes exactly what Load reads, in order: version, limits and flags, item count, then each
    /// item's type, type index and own data, and ServerID last.
    /// </summary>
    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(WeightLimit);
        writer.Write(CurrentWeight);
        writer.Write(bFoodOnly);
        writer.Write(bNoExpiration);
        writer.Write(bWithdrawalOnly);
        writer.Write(bStoveWarehouse);
        writer.Write(ExpirationRateMultiplicator);

        writer.Write(itemsList.Count);
        for (int i = 0; i < itemsList.Count; i ++)
        {
            Item item = itemsList[i];
            writer.Write((int)item.Type);
            writer.Write(item.TypeIndex);
            item.Save(writer);
        }

        writer.Write(ServerID);
    }

    public virtual void Load(BinaryReader reader)
    {
        // Notifications are turned off before Clear so that Clear does not raise onChange
        // mid-load; a single report follows at the end.
        bReportChanges = false;

        Clear();

        byte loadedVer = reader.ReadByte();
        WeightLimit = reader.ReadInt32();
        // CurrentWeight comes from the stream, not from the loaded items; a negative stored value
        // is clamped to 0.
        CurrentWeight = reader.ReadInt32();
        if (CurrentWeight < 0)
            CurrentWeight = 0;
        bFoodOnly = reader.ReadBoolean();
        bNoExpiration = reader.ReadBoolean();
        bWithdrawalOnly = reader.ReadBoolean();
        // Streams written at version 0 lack the stove flag, which then keeps its current value.
        if (loadedVer >= 1)
        {
            bStoveWarehouse = reader.ReadBoolean();
        }
        ExpirationRateMultiplicator = reader.ReadSingle();

        int itemsCount = reader.ReadInt32();
        Item.Types previousItemType = Item.Types.UNKNOWN;
	    for (int i = 0; i < itemsCount; i ++)
        {
            // Type and type index come before the item data so the factory can create the right
            // item before it reads its own fields.
            Item.Types itemType = (Item.Types)reader.ReadInt32();
            int itemTypeIndex = reader.ReadInt32();

            Item item = ItemsFactory.CreateItem(itemType, itemTypeIndex);
            // An unknown type stops reading items at that point; the log shows the type of the
            // item read just before it, or UNKNOWN for the first item.
            if (item == null)
            {
                Debug.LogError("Previously loaded item type: " + previousItemType);
                break;
            }

            item.Load(reader);
            // Ties later amount changes of the item to this storage's weight and removal handling.
            item.OnAmountChange = this.onItemAmountChange;

            registerItem(item);

            previousItemType = itemType;
        }

        ServerID = reader.ReadInt32();

        bReportChanges = true;

        reportChanges();
    }

    public void Clear()
    {
        CurrentWeight = 0;
        itemsList.Clear();
        itemIDsItemsMap.Clear();
        serverIDsItemsMap.Clear();
        typesMap.Clear();
        typedItemsMap.Clear();

        reportChanges();
    }

    public void RefreshProperties()
    {
        // Rebuilds the mask from scratch: Properties [2, 5] give (1 << 2) + (1 << 5) = 4 + 32 =
        // 36. registerItem never adds a duplicate, so adding bits matches OR; C# uses only the low
        // six bits of a long shift count, so a value of 64 sets bit 0.
        PropertiesMask = 0;
        for (int i = 0; i < Properties.Count; i++)
        {
            long propMask = 1L << Properties[i];
            PropertiesMask += propMask;
        }
    }

    public bool WillItemStack(Item item)
    {
        // Checks only AlwaysStacks and whether that ID is stored; AddItem additionally requires
        // the item not to expire and to have no activation state before it stacks.
        return item.AlwaysStacks && itemIDsItemsMap.ContainsKey(item.ID);
    }

    public bool IsEnoughSpace(Item item)
    {
        if (WeightLimit == -1)  //-1 => unlimited weight
            return true;

        // Checks the full amount: with limit 64000, current 63000 and 5 units of weight 300, 63000
        // + 1500 exceeds the limit, so the result is false even though 3 units would fit.
        int totalItemWeight = item.Amount * item.Weight;
        return ((CurrentWeight + totalItemWeight) <= WeightLimit);
    }

    /// <summary>
    /// Lock and Unlock bracket a batch of changes so onChange fires once, at Unlock.
    /// </summary>
    public void Lock()
    {
        bReportChanges = false;
    }

    public void Unlock()
    {
        bReportChanges = true;
        reportChanges();
    }

    /// <summary>
    /// Adds amount units without changing item's own amount; a clone is stored only when amount
    /// differs from item.Amount, otherwise item itself becomes the entry.
    /// </summary>
    public AdditionStatus AddClonedItem(Item item, int amount)
    {
        Item existingItem = null;
        return AddItem(item, amount, out existingItem, false);
    }

    public AdditionStatus AddItem(Item item, bool bModifyItem = true)
    {
        Item existingItem = null;
        return AddItem(item, item.Amount, out existingItem, bModifyItem);
    }

    public AdditionStatus AddItem(Item item, out Item existingItem,
                                  bool bModifyItem = true, NumberGeneratingDelegate newIdGen = null)
    {
        return AddItem(item, item.Amount, out existingItem, bModifyItem, newIdGen);
    }

    /// <summary>
    /// Core add path. Example: limit 64000, current 63000, weight 300, amount 5: one unit fits but
    /// 1500 does not, so amount becomes (64000 - 63000) / 300 = 3, the result is ADDED_PARTIALLY,
    /// and with bModifyItem the source item keeps 2.
    /// </summary>
    private AdditionStatus AddItem(Item item, int amount, out Item existingItem, 
                                  bool bModifyItem = true, NumberGeneratingDelegate newIdGen = null)
    {
        existingItem = null;
        // Fails before anything is taken from item when not even one unit fits.
        if ((WeightLimit != -1) && ((CurrentWeight + item.Weight) > WeightLimit))
        {
            Debug.Log("Can't add item " + item + " to the inventory, because there is no enough space");
            return AdditionStatus.NOT_ENOUGH_SPACE;
        }

        AdditionStatus status = AdditionStatus.ADDED;
        int totalItemWeight = amount * item.Weight;
        if ((WeightLimit != -1) && ((CurrentWeight + totalItemWeight) > WeightLimit))
        {
            status = AdditionStatus.ADDED_PARTIALLY;
            // Integer division rounds down to the units that fit; with zero weight both checks
            // compare the same sums, so this line is never reached and never divides by zero.
            amount = (WeightLimit - CurrentWeight) / item.Weight;
            Debug.Log("Item " + item + " was added to inventory partially (added: " + amount + ", left: " + (item.Amount - amount) + ")");
        }

        // A copy is stored when only part of item goes in or a new ServerID is needed; otherwise
        // item itself becomes the stored entry.
        bool cloneItem = (item.Amount != amount) || newIdGen != null;
        if (bModifyItem)
            item.Amount -= amount;

        List<Item> itemsList = null;
        // Stacks onto the first stored entry with the same ID only for AlwaysStacks items that do
        // not expire, need no activation and have no activations; any other item becomes a
        // separate entry.
        if (item.AlwaysStacks && itemIDsItemsMap.TryGetValue(item.ID, out itemsList) &&   
            !item.Expires && !item.RequiresActivation && item.ActivationsCount == 0)
        {
            existingItem = itemsList[0];
            existingItem.Amount += amount;
        }
        else
        {
            if (cloneItem)
            {
                existingItem = item.Clone();
                if (newIdGen != null)
                    existingItem.ServerID = newIdGen();
            }
            else
            {
                existingItem = item;
            }

            // The amount is zeroed, the handler attached and the item registered before the real
            // amount is set, so onItemAmountChange, which sums weights over itemsList, finds the
            // item already listed.
            existingItem.Amount = 0;
            existingItem.OnAmountChange = this.onItemAmountChange;
            registerItem(existingItem);
            existingItem.Amount = amount;

            // Expiring items that need no explicit activation are activated on entry unless the
            // storage sets bNoExpiration.
            if (!bNoExpiration && existingItem.Expires && !item.RequiresActivation)
                existingItem.Activate();
        }

	    // Reports the amount actually added, which after a partial add is less than requested.
	    if (onItemAdded != null)
		    onItemAdded(existingItem.ID, amount);

        return status;
    }

    /// <summary>
    /// For AlwaysStacks items the first entry with that ID is removed, whatever object was passed;
    /// other items are matched by reference. An unknown ID is ignored silently, and CurrentWeight
    /// is not changed here because onItemAmountChange recomputes it before calling this method.
    /// </summary>
    public void RemoveItem(Item item)
    {
        int itemAmount = 0;
        List<Item> idItems = null;
        if (itemIDsItemsMap.TryGetValue(item.ID, out idItems))
        {
            Item existingItem = null;
            if (item.AlwaysStacks)
                existingItem = idItems[0];
            else
            {
                int itemsCount = idItems.Count;
                for (int i = 0; i < itemsCount; i ++)
                {
                    Item sameItem = idItems[i];
                    if (sameItem == item)
                    {
                        existingItem = sameItem;
                        break;
                    }
                }

                if (existingItem == null)
                {
                    Debug.LogError("Can't remove item " + item + " from item storage, because it is not registered!");
                    return;
                }
            }

            // SlotID above 0 marks an equipped item; onEquippedItemRemoved must be assigned
            // whenever such an item can be removed, since it is invoked without a null check.
            if (existingItem.SlotID > 0)
            {
                onEquippedItemRemoved(existingItem);
            }

            // Decrements each property's count; a count that reaches 0 removes the property from
            // both parallel lists and rebuilds the mask.
            List<int> itemProperties = existingItem.Properties;
            int propertiesCount = itemProperties.Count;
            for (int i = 0; i < propertiesCount; i ++)
            {
                int propIndex = Properties.IndexOf(itemProperties[i]);
                if (propIndex >= 0)
                {
                    PropertiesAmount[propIndex]--;
                    if (PropertiesAmount[propIndex] <= 0)
                    {
                        Properties.RemoveAt(propIndex);
                        PropertiesAmount.RemoveAt(propIndex);
                        RefreshProperties();
                    }
                }
            }

            itemsList.Remove(existingItem);
            idItems.Remove(existingItem);
            if (idItems.Count == 0)
                itemIDsItemsMap.Remove(existingItem.ID);

            if (serverIDsItemsMap.ContainsKey(item.ServerID))
                serverIDsItemsMap.Remove(item.ServerID);

            List<Item> itemsOfType = null;
            if (typesMap.TryGetValue(existingItem.Type, out itemsOfType))
            {
                itemsOfType.Remove(existingItem);
                if (itemsOfType.Count == 0)
                    typesMap.Remove(existingItem.Type);
            }
            else
                Debug.LogError("Inventory types map desycnhronisation detected! Item " + item + " is not registered!");

            List<Item> typedItems = null;
            if (typedItemsMap.TryGetValue(existingItem.TypeKey, out typedItems))
            {
                typedItems.Remove(existingItem);
                if (typedItems.Count == 0)
                    typedItemsMap.Remove(existingItem.TypeKey);
            }
            else
                Debug.LogError("Inventory typed items map desycnhronisation detected! Item " + item + " is not registered!");
        
            reportChanges();
        }
    }

    /// <summary>
    /// Returns the stored list itself, which RemoveItem edits, or null when no entry has that ID.
    /// </summary>
    public List<Item> GetItemsByID(int id)
    {
        List<Item> experienceItemsList = null;
        itemIDsItemsMap.TryGetValue(id, out experienceItemsList);
        return experienceItemsList;
    }

    public Item GetItemByServerID(int serverID)
    {
        Item item = null;
        return serverIDsItemsMap.TryGetValue(serverID, out item) ? item : null;
    }

    /// <summary>
    /// Looks up the key (int)type + typeIndex, so it finds only items whose TypeKey equals that
    /// sum; returns null when there are none.
    /// </summary>
    public List<Item> GetItems(Item.Types type, int typeIndex = 0)
    {
        List<Item> typeItemsList = null;
        typedItemsMap.TryGetValue((int)type + typeIndex, out typeItemsList);
        return typeItemsList;
    }

    public List<Item> GetItemsByType(Item.Types type)
    {
        List<Item> typeItemsList = null;
        typesMap.TryGetValue(type, out typeItemsList);
        return typeItemsList;
    }

    /// <summary>
    /// Clears itemsList, then fills it with the items of each type; typeIndexesList, when given,
    /// must be parallel to typesList, and without it every lookup uses type index 0.
    /// </summary>
    public void GetItems(ref BetterList<Item> itemsList, List<Item.Types> typesList, List<int> typeIndexesList = null)
    {
        itemsList.Clear();

        int typesCount = typesList.Count;
        for (int i = 0; i < typesCount; i ++)
        {
            List<Item> typeItemsList = null;
            int typeIndex = typeIndexesList == null ? 0 : typeIndexesList[i];
            typedItemsMap.TryGetValue((int)typesList[i] + typeIndex, out typeItemsList);
            if (typeItemsList != null)
            {
                int count = typeItemsList.Count;
                for (int j = 0; j < count; j ++)
                    itemsList.Add(typeItemsList[j]);
            }
        }
    }

    /// <summary>
    /// Skips artifact, battery and resurrection entries that require activation, and also equipped
    /// entries when bConsiderEquipped is false. Example: entries of 3 and 2 where the 2 is equipped
    /// give 5, or 3 without equipped.
    /// </summary>
    public int GetTotalAmount(int itemID, bool bConsiderEquipped = true)
    {
        int amount = 0;
        List<Item> itemsList = GetItemsByID(itemID);
        if (itemsList != null)
        {
            int itemsCount = itemsList.Count;
            for (int i = 0; i < itemsCount; i ++)
            {
                Item item = itemsList[i];
                if (item.RequiresActivation && 
                   (item.Type == Item.Types.ARTIFACT ||
                    item.Type == Item.Types.BATTERY  ||
                    item.Type == Item.Types.RESURRECTION))
                    continue;

                if (!bConsiderEquipped && item.SlotID > 0)
                    continue;

                amount += item.Amount;
            }
        }

        return amount;
    }

    /// <summary>
    /// Clones each item into clonedInventory with the originals untouched; the target's weight
    /// limit and stacking apply, and the target reports once at the end.
    /// </summary>
    public void Clone(ItemsStorage clonedInventory)
    {
        clonedInventory.bReportChanges = false;
        int itemsCount = this.itemsList.Count;
        for (int i = 0; i < itemsCount; i ++)
            clonedInventory.AddItem(this.itemsList[i].Clone(), false);
        clonedInventory.bReportChanges = true;
        clonedInventory.reportChanges();
    }

    /// <summary>
    /// Adds with bModifyItem, so the added amount is taken from item itself, and clears its slot
    /// first unless bResetSlotID is false; returns the entry that now holds the item.
    /// </summary>
    public Item MoveItem(Item item, ItemsStorage source, out AdditionStatus status, bool bResetSlotID = true)
    {
        if (item.Type == Item.Types.ARTIFACT && ((ArtifactItem)item).IsActive)
        {
        }

        if (bResetSlotID)
            item.SlotID = 0;
	    Item existingItem = null;
        status = AddItem(item, out existingItem);
        return existingItem;
    }


    /// <summary>
    /// Returns NOT_ENOUGH_SPACE if nothing went in, ADDED_PARTIALLY if any item went in only
    /// partly, and otherwise ADDED when at least one item went in whole.
    /// </summary>
    public AdditionStatus Merge(ItemsStorage source)
    {
	    bReportChanges = false;
	    source.bReportChanges = false;

        AdditionStatus returnStatus = AdditionStatus.NOT_ENOUGH_SPACE;
        for (int i = 0; i < source.itemsList.Count; i ++)
        {
            AdditionStatus status = AddItem(source.itemsList[i]);
            if (status == AdditionStatus.ADDED_PARTIALLY)
                returnStatus = status;
            if (status == AdditionStatus.ADDED)    
            {
                if (returnStatus != AdditionStatus.ADDED_PARTIALLY)
                    returnStatus = status;
                // After a full add the same index is read again, because the emptied item is
                // expected to have left source's list; partial or failed adds leave the item in
                // place, so the index moves on.
                i --;
            }
            else if (WeightLimit != -1 && CurrentWeight >= WeightLimit)
                break;
        }

        bReportChanges = true;
        source.bReportChanges = true;
        // Neither side reports when nothing was added.
        if (returnStatus != AdditionStatus.NOT_ENOUGH_SPACE)
        {
		    reportChanges();
            source.reportChanges();
        }
        return returnStatus;
    }

    /// <summary>
    /// Spawns one pickup per stored entry at point, whatever its Amount, from the Resources prefab
    /// Pickups/ plus PrefabName, skips entries whose prefab is missing, then empties the storage.
    /// </summary>
    public void DropSingleItems(Vector3 point)
    {
	    int itemsCount = itemsList.Count;
	    for (int i = 0; i < itemsCount; i ++)
	    {
		    Item item = itemsList[i];
            GameObject itemPrefab = Resources.Load<GameObject>("Pickups/" + item.PrefabName);
            if (itemPrefab == null)
            {
                Debug.LogError("Can't spawn item - prefab " + item.PrefabName + " can't be loaded!");
                continue;
            }

            UnityEngine.GameObject pickupObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(itemPrefab);

            pickupObj.transform.parent = G.S.GetObjectParent(pickupObj);
            pickupObj.transform.position = point;
	    }

        Clear();

	    reportChanges();
    }

    //item must not be registered in any of storages
    public void registerItem(Item item)
    {
        // Adds the item to the list and to each map, creating the per-key list on first use;
        // CurrentWeight is left to onItemAmountChange or, in Load, to the stored value.
        itemsList.Add(item);

        List<Item> existingIdItems = null, existingTypeItems = null, existingIndexedItems = null;
        if (!itemIDsItemsMap.TryGetValue(item.ID, out existingIdItems))
        {
            existingIdItems = new List<Item>();
            itemIDsItemsMap.Add(item.ID, existingIdItems);
        }

        if (!serverIDsItemsMap.ContainsKey(item.ServerID))
            serverIDsItemsMap.Add(item.ServerID, item);

        if (!typesMap.TryGetValue(item.Type, out existingTypeItems))
        {
            existingTypeItems = new List<Item>();
            typesMap.Add(item.Type, existingTypeItems);
        }

        if (!typedItemsMap.TryGetValue(item.TypeKey, out existingIndexedItems))
        {
            existingIndexedItems = new List<Item>();
            typedItemsMap.Add(item.TypeKey, existingIndexedItems);
        }

        existingIdItems.Add(item);
        existingTypeItems.Add(item);
        existingIndexedItems.Add(item);

        // A property already listed gets its count raised; a new property starts at count 1 and
        // the mask is rebuilt.
        List<int> itemProperties = item.Properties;
        int propertiesCount = itemProperties.Count;
        for (int i = 0; i < propertiesCount; i ++)
        {
            int propIndex = Properties.IndexOf(itemProperties[i]);
            if (propIndex >= 0)
            {
                PropertiesAmount[propIndex]++;
            }
            else
            {
                Properties.Add(itemProperties[i]);
                PropertiesAmount.Add(1);
                RefreshProperties();
            }
        }
    }

    private void reportChanges()
    {
        if (bReportChanges && (this.onChange != null))
            this.onChange();
    }

    /// <summary>
    /// Recomputes CurrentWeight, then removes the item once its amount is 0 or less, otherwise
    /// raises onChange; RemoveItem also reports.
    /// </summary>
    protected virtual void onItemAmountChange(Item item, int oldAmount, int newAmount)
    {
        RecalculateWeight((newAmount - oldAmount) * item.Weight);
        if (newAmount <= 0)
            RemoveItem(item);
        else
            reportChanges();
    }

    /// <summary>
    /// Rebuilds CurrentWeight as the sum of Weight × Amount over itemsList, for example 10 × 3 + 5
    /// × 4 = 50.
    /// </summary>
    protected virtual void RecalculateWeight(int difference)
    {
        int weight = 0;
        int itemsCount = this.itemsList.Count;
        for (int i = 0 ; i < itemsCount; i ++)
            weight += this.itemsList[i].Weight * this.itemsList[i].Amount;

        this.CurrentWeight = weight;
    }
}
