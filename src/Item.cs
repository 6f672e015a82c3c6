/*
 * Defines the abstract base for game items: identity and type codes, prices derived from BasePrice
 * and wear, stacking rules, a time-based expiration and durability model, tooltip characteristics
 * built from localized text, and binary persistence. Expiration state lives in ExpirationTime,
 * bActivated and HasExpired. Activate sets the deadline from Time.time, and durability, damage,
 * sale, repair and skill-point values are derived from how much time is left. Subclasses supply
 * cloneItem and GetCharacteristics, and Clone copies base state onto the fresh subclass instance.
 * Save and Load handle fields in one fixed order, led by a version byte that Load uses to accept
 * or skip fields of older streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// This class represents any game item (e.g. armor,anomaly detectors, weapons and so on...)
/// </summary>
[Serializable]
public abstract class Item : ISerializable
{
    public enum CurrencyTypes { Ingame, Real };
    /// <summary>
    /// Values are spaced apart so TypeKey (value plus TypeIndex) can number variants inside each
    /// gap. For example, ARMOR is 50 and ARTIFACT is 100, so armor variants 0 to 49 give keys 50 to
    /// 99. Keys stay distinct only while TypeIndex is smaller than the gap to the next value: 50
    /// after AMMO, 200 after WEAPON and 20 after VIP (1880 to 1900).
    /// </summary>
    public enum Types
    {
		AMMO = 0,
		ARMOR = 0 + 50,
		ARTIFACT = ARMOR + 50,
		DRINK = ARTIFACT + 100,
        FLASHLIGHT_BATTERY = DRINK + 100,
        FOOD = FLASHLIGHT_BATTERY + 100,
        HEALTH_KIT = FOOD + 100,
        WEAPON = HEALTH_KIT + 100,
        SIREN = WEAPON + 200,
        EXPLOSIVE = SIREN + 100,
        REMEDY = EXPLOSIVE + 100,
		ANOMALY_DETECTOR = REMEDY + 100,
		COLLECTIBLE = ANOMALY_DETECTOR + 100,
		WEAPON_MODIFIER = COLLECTIBLE + 100,
		BLUEPRINT = WEAPON_MODIFIER + 100,
		QUEST = BLUEPRINT + 100,
		PLASM_COLLECTOR = QUEST + 100,
		SPECIAL = PLASM_COLLECTOR + 100,
		VIP = SPECIAL + 180,
		BOOK = VIP + 20,
		CAMPFIRE = BOOK + 100,
		WAREHOUSE = CAMPFIRE + 100,
		FIREWOOD = WAREHOUSE + 100,
		SANCTUARY = FIREWOOD + 100,
		THROWABLE = SANCTUARY + 100,
        TRAP = THROWABLE + 100,
        BACKPACK = TRAP + 100,
        SLEEPING_BAG = BACKPACK + 100,
        ANVIL = SLEEPING_BAG + 100,
        FIREPLACE = ANVIL + 100,
        FUMATORY = FIREPLACE + 100,
        WORKBENCH = FUMATORY + 100,
        POT_STILL = WORKBENCH + 100,
        DEMOLITION_CHARGE = POT_STILL + 100,
        SPAWN_CONSTRUCT = DEMOLITION_CHARGE + 100,
        PACKED = SPAWN_CONSTRUCT + 100,
		STOVE = PACKED + 100,
		TURRET = STOVE + 100,
        SIMPLE_CONSTRUCTION = TURRET + 100,
        METAL_WORKBENCH = SIMPLE_CONSTRUCTION + 100,
        OPENABLE_QUEST_ITEM = METAL_WORKBENCH + 100,
        RESURRECTION = OPENABLE_QUEST_ITEM + 100,
        CONSTRUCTION_BLOCK = RESURRECTION + 100,
        BATTERY = CONSTRUCTION_BLOCK + 100,
        LAB_BENCH = BATTERY + 100,
        UNKNOWN = 999999
    }

    /// <summary>
    /// Save stores this as a single byte, so values must fit in 0 to 255; OTHER (32) is the default
    /// for new items.
    /// </summary>
    public enum EquipmentTypes
    {
        ANOMALY_DETECTOR = 0,
        ARTIFACT,
        BELT_ITEM,
        HEAVY_WEAPON,
        HELMET,
        KNIFE,
        LIGHT_WEAPON,
        VEST,
		FLASHLIGHT,
        PLASMA_COLLECTOR,
        FARMING_TOOLS,
        BOOTS,
        BACKPACK,
        OTHER = 32
    }

    /// <summary>
    /// Leaves Type at UNKNOWN; subclass parameterless constructors and cloneItem rely on this, with
    /// Clone or Load filling the fields afterwards.
    /// </summary>
    public Item()
    {
		TypeIndex = 0;
    }

    public Item(Types type, int typeIndex = 0)
    {
        Type = type;
		TypeIndex = typeIndex;
    }

    public int ID = -1;
    public int ServerID = -1;
	public Types Type = Types.UNKNOWN;
	public int TypeIndex;
    /// <summary>
    /// Looked up lazily from the locale under "Items/" plus the identifier ItemIdentifiers gives
    /// for ID, and cached in title. An empty result is not treated as cached, so the lookup repeats
    /// on every read until it yields text.
    /// </summary>
    public virtual string Title
	{
		get
		{ 
			if (title.Length == 0)
			{
				title =  Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(ID), string.Empty);
			}
			return title;
        }
	}

	/// <summary>
	/// Built by getInformationString on first read. Null marks not yet built, so even an empty
	/// string is cached once; Clone does not copy the cache, so a clone builds its own.
	/// </summary>
	public string Information
    {
        get
        {
            if (informationString == null)
            {
                informationString = getInformationString();
            }
            return informationString;
        }
    }

    public string IconName = string.Empty;
    public EquipmentTypes EquipmentType = EquipmentTypes.OTHER;
    public int Weight;                         // Item weight

    /// <summary>
    /// Returns text only while a shop window exists. Ingredients come from the recipe open in
    /// ItemInfoWindow, or else from ShopInfo when its collectibles map is non-empty; with neither
    /// it returns an empty string.
    /// </summary>
    public string RequiredCharacteristics
	{
		get
		{ 
			if (ShopWindow.Instance != null)
			{
                string important = "[" + NGUIText.EncodeColor(Color.red) + "]";           
                Dictionary<int, int> requiredIngredients = null;
                if (ItemInfoWindow.CurrentItemRecipe != null)
                {
                    requiredIngredients = ItemInfoWindow.CurrentItemRecipe.RequiredIngredientsMap;
                }
                else if (ShopInfo != null && ShopInfo.RequiredCollectiblesMap.Count > 0)
                {
                    requiredIngredients = ShopInfo.RequiredCollectiblesMap;
                }
                if (requiredIngredients != null)
                {
                    string result = string.Empty;
                    RecipeData recipeData = ItemInfoWindow.CurrentItemRecipe;
                    // Recipe types other than CONSTRUCTION and NONE prefix a localized type label,
                    // wrapped in the type's color unless that color is white; [-] closes an NGUI
                    // color tag.
                    if (recipeData != null && recipeData.Type != RecipeData.Types.CONSTRUCTION && recipeData.Type != RecipeData.Types.NONE)
                    {
                        Color recipeColor = RecipeData.GetColor(recipeData.Type);
                        if (recipeColor != Color.white)
                        {
                            result += "[" + NGUIText.EncodeColor(recipeColor) + "]";
                        }
                        result += Locale.Instance.Get("UI/Constructions/" + recipeData.Type);
                        if (recipeColor != Color.white)
                        {
                            result += "[-]";
                        }
                    }
                    // Each ingredient is resolved first among shop items, then among artifacts,
                    // and unresolved IDs are skipped. Its title is written with a lowercase first
                    // letter, with " xN" when more than one is needed, and in red when the
                    // player's inventory holds fewer. Example: an ingredient titled Iron needing 2
                    // with 1 held adds the red tag, "iron x2" and [-].
                    foreach (var ingredient in requiredIngredients)
                    {
                        Item item = ShopsManager.S.GetAnyShopItem(ingredient.Key);
                        if (item == null)
                        {
                            item = ArtifactsDescriptions.S.GetItemByID(ingredient.Key);
                        }
                        if (item != null)
                        {
                            if (result.Length > 0)
                            {
                                result += ", ";
                            }
                            bool bEnough = GameClient.player.Inventory.GetTotalAmount(ingredient.Key, true) >= ingredient.Value;
                            if (!bEnough)
                            {
                                result += important;
                            }
                            result += (item.Title.Length > 0) ? item.Title.Substring(0, 1).ToLower() + item.Title.Substring(1, item.Title.Length - 1) : item.Title;
                            if (ingredient.Value > 1)
                            {
                                result += " x" + ingredient.Value;
                            }
                            if (!bEnough)
                            {
                                result += "[-]";
                            }
                        }
                    }
                    // The localized label is added only when at least one piece of text was
                    // produced.
                    return (result.Length > 0) ? Locale.Instance.Get("UI/Characteristics/RequiredCollectibles") + " " + result : string.Empty;
                }
                else
                {
                    return string.Empty;
                }
            }
			return string.Empty;
		}
    }

    public bool IsStackable = false;
	/// <summary>
	/// Decided by type alone: true for the seven types listed, whatever IsStackable holds.
	/// </summary>
	public bool CanStack
	{
		get { return Type == Types.AMMO || Type == Types.EXPLOSIVE || Type == Types.HEALTH_KIT || Type == Types.REMEDY || Type == Types.SIREN || Type == Types.COLLECTIBLE || Type == Types.PACKED; } 
	}
	public bool AlwaysStacks;

    /// <summary>
    /// Example: ARTIFACT (100) with TypeIndex 2 gives 102.
    /// </summary>
    public int TypeKey
    {
        get { return (int)Type + TypeIndex; }
    }

    /// <summary>
    /// Invoked with the item, the old amount and the new amount.
    /// </summary>
    public System.Action<Item, int, int> OnAmountChange;
    private int amount;
    /// <summary>
    /// The setter fires OnAmountChange only when the value actually changes; Load assigns Amount,
    /// so handlers attached to the loading item run then as well.
    /// </summary>
    public int Amount
    {
        get { return amount; }
        set
        {
            if (amount != value)
            {
                int oldValue = amount;
                amount = value;
                if (OnAmountChange != null)
                {
                    OnAmountChange(this, oldValue, value);
                }
            }
        }
    }

    public CurrencyTypes CurrencyType = CurrencyTypes.Ingame;
    public long BasePrice = 1;
    public long RealPrice;
    /// <summary>
    /// In-game purchases cost twice BasePrice (50 gives 100); real-currency purchases use RealPrice
    /// unchanged.
    /// </summary>
    public long PurchasePrice
    {
        get
        {
            long bonus = 0;
			switch (CurrencyType)
			{
				case CurrencyTypes.Ingame:
                bonus = BasePrice * 2;
					break;
				case CurrencyTypes.Real:
				bonus = RealPrice;
					break;
				default:
					break;
			}
            return bonus;
        }
    }

    /// <summary>
    /// A fifth of BasePrice scaled by remaining condition, rounded, never below 1. Example:
    /// BasePrice 100 with DamageFactor 0.25 gives 0.75 × 100 × 0.2 = 15; BasePrice 2 undamaged
    /// gives 0.4, raised to 1.
    /// </summary>
    public long SalePrice
    {
        get
        {
            return (long)Math.Round(Math.Max(1.0, (double)(1 - DamageFactor) * BasePrice * 0.2f));
        }
    }

    /// <summary>
    /// Ranges from 5% of BasePrice when undamaged to all of it at full damage. Example: BasePrice
    /// 200 with DamageFactor 0.5 gives (0.475 + 0.05) × 200 = 105.
    /// </summary>
    public long RepairPrice
    {
        get
        {
            return (long)Math.Round((double)(DamageFactor * 0.95f + 0.05f) * BasePrice);
        }
    }

	public virtual long ActivationPrice
	{
		get { return 0; }
	}

    public int BaseCost;
    /// <summary>
    /// Zero when BaseCost is not positive; otherwise BaseCost times a factor, rounded, at least 1.
    /// Expiring artifacts needing activation use factor 1. Other expiring artifacts before their
    /// deadline use the remaining share of the total expiration time, doubled once ActivationsCount
    /// is positive, so the result can exceed BaseCost. An artifact never activated keeps
    /// ExpirationTime -1 and falls to the last case: 1 while not activated, else current
    /// durability. Example: BaseCost 10 with 40 of 100 seconds left gives 4, or 8 when doubled.
    /// </summary>
    public virtual int CostInSkillPoints
	{
		get 
		{
			if (BaseCost > 0)
			{
                float cost = 0;
                if (Type == Types.ARTIFACT && Expires && RequiresActivation)
                {
                    cost = 1.0f;
                }
                else if (Type == Types.ARTIFACT && Expires && Time.time < ExpirationTime)
				{
					cost = (ExpirationTime - Time.time)/getTotalExpirationTime();
					if (ActivationsCount > 0)
					{
						cost *= 2;
					}
				}
				else
				{
					cost = (Expires && !bActivated) ? 1.0f : CurrentDurabilityFactor;
				}
				return Mathf.Max(Mathf.RoundToInt(BaseCost * cost), 1);
			}
			return 0;
		}
	}

    public bool IsSellable = true;
    public bool IsPremium;

    public List<int> Properties = new List<int>();
    public int Grade = 1;
    public int SlotID;

    public string PrefabName = string.Empty;

    public ShopInfo ShopInfo;
    /// <summary>
    /// Absolute deadline on Time.time's clock; -1 until Activate sets it, and again after
    /// ResetActivation.
    /// </summary>
    public float ExpirationTime = -1.0f;

    /// <summary>
    /// Excluded from serialization and hidden in the Unity inspector; Clone does not copy it
    /// either.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;

    /// <summary>
    /// Written first by Save; Load branches on the stored value to read streams from older
    /// versions.
    /// </summary>
    private byte version = 6;
    private string informationString = null;
	protected string title = string.Empty;

    public virtual bool Use()
    {
        return false;
    }

    public virtual bool Construct(GameObject construction)
    {
        return false;
    }

    public virtual void Equip()
    {
    }

    public virtual void UnEquip()
    {
    }

    public virtual bool Repair()
    {
        return false;
    }

    /// <summary>
    /// Runs only once until ResetActivation: the deadline becomes now plus delay and duration,
    /// AlwaysStacks is cleared, and the item counts as activated.
    /// </summary>
    public virtual void Activate()
    {
        if (!bActivated)
        {
            ExpirationTime = Time.time + getTotalExpirationTime();
            AlwaysStacks = false;
            bActivated = true;
        }
    }

	/// <summary>
	/// Returns the item to the not-activated state so Activate can start a new expiration period.
	/// </summary>
	protected void ResetActivation()
    {        
        HasExpired = false;
        bActivated = false;
        ExpirationTime = -1.0f;
	}

    /// <summary>
    /// Rescales only the time still left. Example: 100 seconds left with multiplier 0.5 becomes 150
    /// when slowing down, or about 66.7 when speeding up. Items already expired keep their
    /// deadline.
    /// </summary>
    public void ChangeExpirationRate(bool bSlowdownExpiration, float multiplier)
    {
        if (!bActivated)
        {
            Debug.LogError("Items expiration logic failure - expiration rate can't be changed for non-activated items!");
            return;
        }

        // First check if it has already expired and skip the rest as well if it did
        CheckIfExpired();
        if (HasExpired)
        {
            return;
        }

        // Get left time till expiration and convert it to increased/decreased value
        float left = ExpirationTime - Time.time;
        if (bSlowdownExpiration)
        {
            ExpirationTime = Time.time + left * (1 + multiplier);
        }
        else
        {
            ExpirationTime = Time.time + left / (1 + multiplier);
        }
    }

    /// <summary>
    /// Compares the current time with ExpirationTime only, without checking activation; with the
    /// default of -1 it returns true.
    /// </summary>
    public bool WillExpire()
    {
        return Time.time >= ExpirationTime;
    }

    /// <summary>
    /// HasExpired latches: once set it stays true until ResetActivation, and items that are not
    /// activated are never marked.
    /// </summary>
    public virtual void CheckIfExpired()
    {
        if (!HasExpired && bActivated)
        {
            HasExpired = Time.time >= ExpirationTime;
        }
    }

    /// <summary>
    /// Delay plus duration, scaled on the secondary map. Example: delay 60, duration 240 and
    /// multiplier 2 give 600 seconds.
    /// </summary>
    private float getTotalExpirationTime()
    {
        float resultTime = ExpirationDelay + ExpirationDuration;
        if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
        {
            resultTime *= GameSettings.S.SecondMapExpirationMultiplier;
        }
        return resultTime;
    }

    /// <summary>
    /// Moves the deadline earlier by the skipped amount, so remaining time shrinks as if that time
    /// had passed; applies to every expiring item, activated or not.
    /// </summary>
    public void OnTimeSkipped(float skippedRealTime)
    {
        if (Expires)
        {
            // The time was changed - correct the expiration time
            ExpirationTime -= skippedRealTime;
        }
    }

    /// <summary>
    /// Gates the expiration model: durability, damage, the expiration characteristics and the saved
    /// expiration block all depend on it.
    /// </summary>
    public bool Expires = false;
    public bool RequiresActivation = false;
    public int ActivationsCount = 0;
    public float ExpirationDelay = 0.0f;
    public float ExpirationDuration = 0.0f;
    /// <summary>
    /// Durability at or below this fraction counts as broken in IsBroken.
    /// </summary>
    public float DurabilityThreshold = 0.5f;
    public bool HasExpired = false;

    /// <summary>
    /// Only activated expiring items can be broken; all others report false.
    /// </summary>
    public virtual bool IsBroken
    {
        get
        {
            return Expires && bActivated ? CurrentDurabilityFactor <= DurabilityThreshold : false;
        }
    }

    /// <summary>
    /// Complement of durability for activated expiring items, otherwise 0; feeds SalePrice and
    /// RepairPrice.
    /// </summary>
    public virtual float DamageFactor
    {
        get
        {
            return Expires && bActivated ? 1 - CurrentDurabilityFactor : 0;
        }
    }

    /// <summary>
    /// Returns 1 for items that never expire and 0 once the deadline has passed. Otherwise it
    /// returns time left over the map-scaled duration, capped at 1, so the delay part of the period
    /// keeps full durability. Example: delay 60 and duration 240, activated 180 seconds ago, leaves
    /// 120 seconds and gives 0.5. Activation is not checked here; DamageFactor and IsBroken check
    /// it themselves.
    /// </summary>
    public virtual float CurrentDurabilityFactor
    {
        get
        {
            if (!Expires)
            {
                return 1;
            }

            if (Time.time >= ExpirationTime)
            {
                return 0;
            }
            else
            {
                float expirationDuration = ExpirationDuration;
                if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
                {
                    expirationDuration *= GameSettings.S.SecondMapExpirationMultiplier;
                }
                float timeLeft = ExpirationTime - Time.time;
                if (timeLeft >= expirationDuration)
                {
                    return 1;
                }
                return timeLeft / expirationDuration;
            }                        
        }
    }

    /// <summary>
    /// Seconds from now to the deadline, formatted by DayController; the value is not clamped at
    /// zero.
    /// </summary>
    public virtual string TimeBeforeExpiration
    {
        get
        {
            return DayController.RSecondsToString(ExpirationTime - Time.time);
        }
    }

    /// <summary>
    /// By default, durability cannot be lowered and LowerDurability does nothing.
    /// </summary>
    public virtual bool CanLowerDurability()
    {
        return false;
    }

    public virtual void LowerDurability(float cost)
    {
    }

    public override string ToString()
    {
		return PrefabName + "(Type: " + Type + ", Type index: " + TypeIndex + ")";
    }

    /// <summary>
    /// Set by Activate, cleared by ResetActivation, copied by Clone, and saved only for expiring
    /// items.
    /// </summary>
    private bool bActivated = false;

    /// <summary>
    /// Get's item's characteristics specific to the given item
    /// </summary>
    /// <param name="characteristicsList"></param>
    /// <param name="anotherItem"></param> Another item indicates items that show up on top to highlight the changes made by equiping called item
    public abstract void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null);
    /// <summary>
    /// Shows Weight divided by 1000 with two decimals (1250 gives 1.25). When anotherItem is given,
    /// Value shows that item's weight and OldValue this one's, for comparison.
    /// </summary>
    protected void AddWeightCharacterisitc(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        ItemCharacteristic characteristic = new ItemCharacteristic();
        characteristic.Title = Locale.Instance.Get("UI/Characteristics/Weight");
        string weight = (Weight / 1000.0f).ToString("0.00");
        string anotherWeight = (anotherItem != null) ? (anotherItem.Weight / 1000.0f).ToString("0.00") : string.Empty;
        characteristic.Value = (anotherItem != null) ? anotherWeight : weight;
        characteristic.OldValue = (anotherItem != null) ? weight : string.Empty;
        characteristicsList.Add(characteristic);
    }

    /// <summary>
    /// Uses the same ingredient source as RequiredCharacteristics but without colors or a recipe
    /// label. It adds the entry even when no ingredient resolves, leaving the title as the label
    /// and a space.
    /// </summary>
    protected void AddRequiredCollectiblesCharacterisitc(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        if (ShopWindow.Instance != null)
        {
            Dictionary<int, int> requiredIngredients = null;
            if (ItemInfoWindow.CurrentItemRecipe != null)
            {
                requiredIngredients = ItemInfoWindow.CurrentItemRecipe.RequiredIngredientsMap;
            }
            else if (ShopInfo != null && ShopInfo.RequiredCollectiblesMap.Count > 0)
            {
                requiredIngredients = ShopInfo.RequiredCollectiblesMap;
            }
            if (requiredIngredients != null)
            {
                ItemCharacteristic characteristic = new ItemCharacteristic();
                string result = string.Empty;
                foreach (var ingredient in requiredIngredients)
                {
                    Item item = ShopsManager.S.GetAnyShopItem(ingredient.Key);
                    if (item == null)
                    {
                        item = ArtifactsDescriptions.S.GetItemByID(ingredient.Key);
                    }
                    if (item != null)
                    {
                        if (result.Length > 0)
                        {
                            result += ", ";
                        }
                        result += (item.Title.Length > 0) ? item.Title.Substring(0, 1).ToLower() + item.Title.Substring(1, item.Title.Length - 1) : item.Title;
                        if (ingredient.Value > 1)
                        {
                            result += " x" + ingredient.Value;
                        }
                    }
                }
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/RequiredCollectibles") + " " + result;
                characteristic.Value = string.Empty;
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
        }
    }

    protected void AddExpirationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        if (InventoryWindow.IsStackSelected)
        {
            return; // we don't add characteristics for collapsed items stack
        }
        // Activated items show the time left, labelled according to whether ActivationsCount is
        // positive; items not yet activated show the full delay-plus-duration period.
        if (Expires)
        {
            if (bActivated)
            {
                ItemCharacteristic characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get((ActivationsCount > 0) ? "UI/Characterisitcs/TimeTillDecharge" : "UI/Characteristics/TimeBeforeExpiration");
                characteristic.Value = TimeBeforeExpiration;
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
            else
            {
                ItemCharacteristic characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/ExpirationTime");
                characteristic.Value = DayController.RSecondsToString(getTotalExpirationTime());
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
        }
    }
    
    protected void AddDescriptionCharacteristic(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        // Every check below reads anotherItem when one is given, otherwise this item.
        Item targetItem = (anotherItem != null) ? anotherItem : this;
        string itemDescriptionKey = "UI/Descriptions/" + ItemIdentifiers.S.GetValue(targetItem.ID);
        // The description entry appears only when the locale holds a key for the item's
        // identifier.
        if (Locale.Instance.ContainsKey(itemDescriptionKey))
        {
            ItemCharacteristic characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get(itemDescriptionKey);
            characteristicsList.Add(characteristic);
        }
        // A note about conversion to skill points is added for non-premium, sellable items worth
        // points that are armor, artifacts, weapons or expiring.
        if (!targetItem.IsPremium && targetItem.IsSellable && targetItem.CostInSkillPoints > 0)
        {
            if (targetItem.Type == Types.ARMOR ||
                targetItem.Type == Types.ARTIFACT ||
                targetItem.Type == Types.WEAPON ||
                targetItem.Expires)
            {                
                ItemCharacteristic characteristic = new ItemCharacteristic();
                characteristic.Title = Locale.Instance.Get("UI/Characteristics/ConvertedToPointsItemDescription");
                characteristic.Value = string.Empty;
                characteristic.OldValue = string.Empty;
                characteristicsList.Add(characteristic);
            }
        }
    }

    protected virtual string getInformationString(bool bAddPrefix = true)
    {
        return string.Empty;
    }

    /// <summary>
    /// cloneItem supplies a blank instance of the concrete type, and the base fields are copied
    /// onto it. ServerID, SlotID, OnAmountChange, sourceType and the cached title and information
    /// text are not copied.
    /// </summary>
    public Item Clone()
    {
        Item item = cloneItem();
        item.ID = ID;
        item.IconName = IconName;
        item.EquipmentType = EquipmentType;
        item.Weight = Weight;
        item.BaseCost = BaseCost;
        item.IsSellable = IsSellable;
        item.IsStackable = IsStackable;
        item.CurrencyType = CurrencyType;
        item.BasePrice = BasePrice;
        item.RealPrice = RealPrice;
        item.Type = Type;
        item.TypeIndex = TypeIndex;
        item.Amount = Amount;
        item.AlwaysStacks = AlwaysStacks;

        item.PrefabName = PrefabName;
        // ShopInfo is cloned rather than shared.
        item.ShopInfo = (ShopInfo != null) ? ShopInfo.Clone() : null;
        item.Grade = Grade;

        // Clearing and refilling gives the clone its own list holding the same values.
        item.Properties.Clear();
        item.Properties.AddRange(Properties);

        item.IsPremium = IsPremium;
        item.Expires = Expires;
        item.RequiresActivation = RequiresActivation;
        item.ActivationsCount = ActivationsCount;
        item.ExpirationDelay = ExpirationDelay;
        item.ExpirationDuration = ExpirationDuration;
        item.DurabilityThreshold = DurabilityThreshold;
        item.ExpirationTime = ExpirationTime;
        item.HasExpired = HasExpired;
        item.bActivated = bActivated;

        return item;
    }

    protected abstract Item cloneItem();

    /// <summary>
    /// This method serializes current item
    /// </summary>
    /// <param name="writer">The stream to be used for the serialization</param>
    public virtual void Save(BinaryWriter writer)
    {
        // Field order here must match Load exactly; the subclasses shown append their own data
        // after this base block.
        writer.Write(version);

		writer.Write(ID);

        writer.Write(ServerID);
      
        // Serialize the icon name variable
        writer.Write(IconName);

        // Serialize the equipment type
        writer.Write((byte)EquipmentType);

        writer.Write(Weight);
        writer.Write(BaseCost);
        writer.Write(IsSellable);
        writer.Write(IsStackable);
        writer.Write((byte)CurrencyType);
        writer.Write(BasePrice);
        writer.Write(RealPrice);
        // SlotID is stored in one byte, so only values 0 to 255 survive the round trip.
        writer.Write((byte)SlotID);
        writer.Write(Amount);
        writer.Write(PrefabName);
        writer.Write(AlwaysStacks);

        // A presence flag precedes ShopInfo so that Load knows whether to read it.
        bool bHasShopInfo = ShopInfo != null;
        writer.Write(bHasShopInfo);
        if (bHasShopInfo)
        {
            ShopInfo.Save(writer);
        }
        writer.Write(Grade);

        // Properties are written with a count prefix, which Load reads first.
        int nPropertiesCount = Properties.Count;
        writer.Write(nPropertiesCount);
        for (int i = 0; i < nPropertiesCount; ++i)
        {
            writer.Write(Properties[i]);
        }

        writer.Write(IsPremium);
        writer.Write(Expires);
        // The expiration block is written only for expiring items; Load reads it under the same
        // test.
        if (Expires)
        {
            // The general properties
            writer.Write(ExpirationDelay);
            writer.Write(ExpirationDuration);
            writer.Write(DurabilityThreshold);
            writer.Write(bActivated);
            writer.Write(HasExpired);

            // Save the time left
            if (bActivated && !HasExpired)
            {
                // Time.time restarts with each session, so the remaining time is stored rather
                // than the absolute deadline.
                float left = ExpirationTime - Time.time;
                writer.Write(left);
            }
        }

        // Fields added in versions 4 and 6 go last, where Load reads them behind its version
        // checks.
        writer.Write(RequiresActivation);
        writer.Write(ActivationsCount);
    }

    /// <summary>
    /// This method deserializes current item
    /// </summary>
    /// <param name="reader">The stream to be used for the deserialization</param>
    public virtual void Load(BinaryReader reader)
    {
        // This is the version the stream was written with, and each optional field below is read
        // only if that version wrote it.
        byte innerVersion = reader.ReadByte();

        ID = reader.ReadInt32();

        ServerID = reader.ReadInt32();

        // Deserialize the icon name variable
        IconName = reader.ReadString();

        // Deserialize the equipment type
        EquipmentType = (EquipmentTypes)reader.ReadByte();

        Weight = reader.ReadInt32();
        if (innerVersion >= 2)
        {
            BaseCost = reader.ReadInt32();
        }
        // Streams before version 3 carry one extra boolean here; it is read and dropped to keep
        // the reader aligned.
        if (innerVersion < 3)
        {
            bool bIsReal = reader.ReadBoolean();
        }
        IsSellable = reader.ReadBoolean();
        IsStackable = reader.ReadBoolean();
        CurrencyType = (CurrencyTypes)reader.ReadByte();
        BasePrice = reader.ReadInt64();
        RealPrice = reader.ReadInt64();
        SlotID = reader.ReadByte();
        Amount = reader.ReadInt32();
        PrefabName = reader.ReadString();
        AlwaysStacks = reader.ReadBoolean();
        bool bHasShopInfo = reader.ReadBoolean();
        // When the flag is false, ShopInfo keeps whatever it held before.
        if (bHasShopInfo)
        {
            ShopInfo = new ShopInfo();
            ShopInfo.Load(reader);
        }
        Grade = reader.ReadInt32();

        int nPropertiesCount = reader.ReadInt32();
        // Cleared first, so loading into an existing item replaces its properties.
        Properties.Clear();
        for (int i = 0; i < nPropertiesCount; ++i)
        {
            int property = reader.ReadInt32();
            Properties.Add(property);
        }

        if (innerVersion >= 1)
        {
            IsPremium = reader.ReadBoolean();
        }
        Expires = reader.ReadBoolean();
        if (Expires)
        {
            // Load the general properties
            ExpirationDelay = reader.ReadSingle();
            ExpirationDuration = reader.ReadSingle();
            DurabilityThreshold = reader.ReadSingle();
            bActivated = reader.ReadBoolean();
            HasExpired = reader.ReadBoolean();

            // Rebuilds the deadline relative to the current Time.time; otherwise ExpirationTime
            // keeps its previous value.
            if (bActivated && !HasExpired)
            {
                float left = reader.ReadSingle();
                ExpirationTime = Time.time + left;
            }
        }

        if (innerVersion >= 4)
        {
            RequiresActivation = reader.ReadBoolean();
        }
        if (innerVersion >= 6)
        {
            ActivationsCount = reader.ReadInt32();
        }
        // Version 5 streams end with one more boolean, read and dropped.
        if (innerVersion == 5)
        {
            bool bHasExpired2 = reader.ReadBoolean();
        }
    }
}
