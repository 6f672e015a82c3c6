/// <summary>
/// Contains methods for the creation of game items.
/// </summary>
public static class ItemsFactory
{
    /// <summary>
    /// Creates new item of the specified type.
    /// </summary>
    /// <typeparam name="T">The type of the item that should be created.</typeparam>
    /// <returns>The created item.</returns>
    public static T CreateItem<T>() where T : Item, new()
    {
        // T's parameterless constructor runs, so for classes such as LabBenchItem, Type stays
        // UNKNOWN and TypeIndex stays 0 until they are set or loaded.
        return new T();
    }

    /// <summary>
    /// Creates new item of the specified type.
    /// </summary>
    /// <param name="type">The type of the item that should be created.</param>
    /// <returns>The created item.</returns>
    public static Item CreateItem(Item.Types type, int typeIndex = 0)
    {
        // Every named Types member except UNKNOWN has a case. The requested type and index are
        // passed to the constructor, so the item's Type and TypeKey match the request.
        Item result = null;
        // Cases are ordered alphabetically rather than by enum value; the order has no effect on
        // the result.
        switch (type)
        {
		case Item.Types.AMMO:
			result = new AmmoItem(type, typeIndex);
			break;
		case Item.Types.ANOMALY_DETECTOR:
			result = new AnomalyDetectorItem(type, typeIndex);
			break;
        case Item.Types.ANVIL:
            result = new AnvilItem(type, typeIndex);
            break;
		case Item.Types.ARMOR:
			result = new ArmorItem(type, typeIndex);
			break;
		case Item.Types.ARTIFACT:
			result = new ArtifactItem(type, typeIndex);
			break;
		case Item.Types.BACKPACK:
			result = new BackpackItem(type, typeIndex);
			break;
        case Item.Types.BATTERY:
            result = new BatteryItem(type, typeIndex);
            break;
		case Item.Types.BLUEPRINT:
			result = new BlueprintItem(type, typeIndex);
			break;
		case Item.Types.BOOK:
			result = new BookItem(type, typeIndex);
			break;
		case Item.Types.CAMPFIRE:
			result = new CampfireItem(type, typeIndex);
			break;
		case Item.Types.COLLECTIBLE:
			result = new CollectibleItem(type, typeIndex);
			break;
		case Item.Types.CONSTRUCTION_BLOCK:
			result = new ConstructionBlockItem(type, typeIndex);
            break;
		case Item.Types.DEMOLITION_CHARGE:
			result = new DemolitionChargeItem(type, typeIndex);
			break;
		case Item.Types.DRINK:
			result = new DrinkItem(type, typeIndex);
			break;
		case Item.Types.EXPLOSIVE:
			result = new ExplosiveItem(type, typeIndex);
			break;
		// CAMPFIRE, FIREPLACE and STOVE all build a CampfireItem and are told apart only by the
		// Type passed in.
		case Item.Types.FIREPLACE:
			result = new CampfireItem(type, typeIndex);
			break;
		case Item.Types.FIREWOOD:
			result = new FirewoodItem(type, typeIndex);
			break;
		case Item.Types.FLASHLIGHT_BATTERY:
			result = new FlashlightBatteryItem(type, typeIndex);
			break;
		case Item.Types.FOOD:
			result = new FoodItem(type, typeIndex);
			break;
		case Item.Types.FUMATORY:
			result = new FumatoryItem(type, typeIndex);
			break;
		case Item.Types.HEALTH_KIT:
			result = new HealthKitItem(type, typeIndex);
			break;
        case Item.Types.LAB_BENCH:
            result = new LabBenchItem(type, typeIndex);
            break;
        case Item.Types.METAL_WORKBENCH:
            result = new MetalWorkbenchItem(type, typeIndex);
            break;
		case Item.Types.OPENABLE_QUEST_ITEM:
			result = new OpenableQuestItem(type, typeIndex);
			break;
		case Item.Types.PACKED:
			result = new PackedItem(type, typeIndex);
			break;
		case Item.Types.PLASM_COLLECTOR:
			result = new PlasmCollectorItem(type, typeIndex);
			break;
		case Item.Types.POT_STILL:
			result = new PotStillItem(type, typeIndex);
			break;
		case Item.Types.QUEST:
			result = new QuestItem(type, typeIndex);
			break;
		case Item.Types.REMEDY:
			result = new RemedyItem(type, typeIndex);
			break;
		case Item.Types.RESURRECTION:
			result = new ResurrectionItem(type, typeIndex);
			break;
		case Item.Types.SANCTUARY:
			result = new SanctuaryItem(type, typeIndex);
			break;
		case Item.Types.SIMPLE_CONSTRUCTION:
			result = new SimpleConstructionItem(type, typeIndex);
			break;
		case Item.Types.SIREN:
			result = new SirenItem(type, typeIndex);
			break;
		case Item.Types.SLEEPING_BAG:
			result = new SleepingBagItem(type, typeIndex);
			break;
        case Item.Types.SPAWN_CONSTRUCT:
            result = new SpawnConstructItem(type, typeIndex);
            break;
        case Item.Types.SPECIAL:
            result = new SpecialItem(type, typeIndex);
            break;
		case Item.Types.STOVE:
			result = new CampfireItem(type, typeIndex);
			break;
		case Item.Types.THROWABLE:
			result = new ThrowableItem(type, typeIndex);	
			break;
		case Item.Types.TRAP:
			result = new TrapItem(type, typeIndex);
			break;
		case Item.Types.TURRET:
			result = new TurretItem(type, typeIndex);
			break;
		case Item.Types.VIP:
			result = new VIPItem(type, typeIndex);
			break;
		case Item.Types.WAREHOUSE:
			result = new WarehouseItem(type, typeIndex);
			break;
		case Item.Types.WEAPON:
			result = new WeaponItem(type, typeIndex);
			break;
		case Item.Types.WEAPON_MODIFIER:
			result = new WeaponModifierItem(type, typeIndex);
			break;
		case Item.Types.WORKBENCH:
			result = new WorkbenchItem(type, typeIndex);
			break;
        // Reached for UNKNOWN, or for any integer cast to Types that names no member, such as a
        // TypeKey like 53. An error is logged and null is returned, so callers must check the
        // result.
        default:
            UnityEngine.Debug.LogError("Failed to create item of type " + type + " - type is unknown!");
            break;
        }
        return result;
    }    
}
