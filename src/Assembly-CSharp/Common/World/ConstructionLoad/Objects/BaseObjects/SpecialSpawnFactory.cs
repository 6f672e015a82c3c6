#if SERVER
using HighriseServer;
using AI;
#endif
using System.IO;
using UnityEngine;

public class SpecialSpawnFactory
{
    public static void Save(GameObject go, SpecialObjectType type, BinaryWriter writer)
    {
        switch (type)
        {
            case SpecialObjectType.Anvil:
                Anvil.Save(writer, go);
                break;
            case SpecialObjectType.Campfire:
                Campfire.Save(writer, go);
                break;
            case SpecialObjectType.ConstructionBlock:
                ConstructionBlock.Save(writer, go);
                break;
            case SpecialObjectType.DemolitionCharge:
                DemolitionCharge.Save(writer, go);
                break;
            case SpecialObjectType.Fireplace:
                Fireplace.Save(writer, go);
                break;
            case SpecialObjectType.Fumatory:
                Fumatory.Save(writer, go);
                break;
            case SpecialObjectType.HouseSpawnerTrigger:
                HouseSpawnerTrigger.Save(writer, go);
                break;
            case SpecialObjectType.HouseTrapTrigger:
                HouseTrapTrigger.Save(writer, go);
                break;
            case SpecialObjectType.LabBench:
                LabBench.Save(writer, go);
                break;
            case SpecialObjectType.MetalWorkbench:
                MetalWorkbench.Save(writer, go);
                break;
            case SpecialObjectType.Placeholder:
                ConstructionPlaceholderTrigger.Save(writer, go);
                break;
            case SpecialObjectType.PotStill:
                PotStill.Save(writer, go);
                break;
            case SpecialObjectType.Sanctuary:
                Sanctuary.Save(writer, go);
                break;
            case SpecialObjectType.SimpleConstruction:
                SimpleConstruction.Save(writer, go);
                break;                
            case SpecialObjectType.SpawnerConstruct:
                SpawnerConstruct.Save(writer, go);
                break;
            case SpecialObjectType.Stove:
                Stove.Save(writer, go);
                break;
            case SpecialObjectType.Trap:
                TrapTrigger.Save(writer, go);
                break;
            case SpecialObjectType.Turret:
                Turret.Save(writer, go);
                break;
            case SpecialObjectType.Warehouse:
                WarehouseTrigger.Save(writer, go);
                break;
            case SpecialObjectType.Workbench:
                Workbench.Save(writer, go);
                break;
            default:
                {
                    Debug.LogError("Could not save object with unknown type: " + type.ToString());
                    break;
                }
        }
    }

    public static GameObject Load(SpecialObjectType type, BinaryReader reader)
    {
        switch (type)
        {
            case SpecialObjectType.Anvil:
                return Anvil.Load(reader);
            case SpecialObjectType.Campfire:
                return Campfire.Load(reader);
            case SpecialObjectType.ConstructionBlock:
                return ConstructionBlock.Load(reader);
            case SpecialObjectType.DemolitionCharge:
                return DemolitionCharge.Load(reader);
            case SpecialObjectType.Fireplace:
                return Fireplace.Load(reader);
            case SpecialObjectType.Fumatory:
                return Fumatory.Load(reader);
            case SpecialObjectType.HouseSpawnerTrigger:
                return HouseSpawnerTrigger.Load(reader);
            case SpecialObjectType.HouseTrapTrigger:
                return HouseTrapTrigger.Load(reader);
            case SpecialObjectType.LabBench:
                return LabBench.Load(reader);
            case SpecialObjectType.MetalWorkbench:
                return MetalWorkbench.Load(reader);
            case SpecialObjectType.Placeholder:
                return ConstructionPlaceholderTrigger.Load(reader);
            case SpecialObjectType.PotStill:
                return PotStill.Load(reader);
            case SpecialObjectType.Sanctuary:
                return Sanctuary.Load(reader);
            case SpecialObjectType.SimpleConstruction:
                return SimpleConstruction.Load(reader);
            case SpecialObjectType.SpawnerConstruct:
                return SpawnerConstruct.Load(reader);
            case SpecialObjectType.Stove:
                return Stove.Load(reader);
            case SpecialObjectType.Trap:
                return TrapTrigger.Load(reader);
            case SpecialObjectType.Turret:
                return Turret.Load(reader);
            case SpecialObjectType.Warehouse:
                return WarehouseTrigger.Load(reader);
            case SpecialObjectType.Workbench:
                return Workbench.Load(reader);
            default:
                {
                    Debug.LogError("Could not load object with unknown type: " + type.ToString());
                    return null;
                }
        }
    }
}
