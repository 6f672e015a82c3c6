/*
 * Describes one playable map: its scene, spawner data, time and difficulty settings, unlock
 * requirements, starting items, craftable recipe types and spawn limits. IsLocked checks the
 * requirements against the player's progress in GlobalPlayerData.S. Save and Load write and read
 * every field in one fixed order, using writeList/readList and writeMap/readMap for the int
 * collections.
 */
using System.IO;
using System.Collections.Generic;

public class MapDescription : ISerializable
{
    private byte version;

    public int ID = -1;
    public GameModes Mode;
    public MapTypes MapType;
    public string SceneName = string.Empty;
    public string SpawnerDataFile = string.Empty;
    public int DayTime = 10;
    public int Difficulty;
    public float MoraleDecreaseSpeedFactor;
    public float SatiationDecreaseSpeedFactor;

    // Unlock requirements (the menu lists them)
    public int CostInSkillPoints;
    /// <summary>
    /// This and the four MinXXX day counts below are compared only for ADVENTURE maps, and any
    /// single shortfall locks the map.
    /// </summary>
    public int RequiredAdventurePoints;
    public int MinStory1ModeSurvivedDays;
    public int MinSurvival1ModeSurvivedDays;
    public int MinStory2ModeSurvivedDays;
    public int MinSurvival2ModeSurvivedDays;
    /// <summary>
    /// Adventure IDs that must all be among the player's completed adventures; checked only for
    /// ADVENTURE maps.
    /// </summary>
    public List<int> RequiredAdventuresList = new List<int>();
    /// <summary>
    /// Story quest IDs that must each have been completed at least once; also checked only for
    /// ADVENTURE maps.
    /// </summary>
    public List<int> RequiredStoryModeQuestsList = new List<int>();

    public int AdventurePointsReward;
    public List<PlayerItemData> DefaultPlayerItemsList = new List<PlayerItemData>();
    // When not empty, only items of these types can be crafted on the map
    public HashSet<Item.Types> FixedRecipeTypesSet = new HashSet<Item.Types>();
    // Most objects of an ID (or prefab) that the map's spawners may place
    public Dictionary<int, int> ItemLimitations = new Dictionary<int, int>();
    public Dictionary<int, int> MonsterLimitations = new Dictionary<int, int>();
    public Dictionary<string, int> PrefabLimitations = new Dictionary<string, int>();

    // Locked while a requirement that UIGameMenu lists is not met
    public bool IsLocked()
    {
        GlobalPlayerData gpd = GlobalPlayerData.S;

        // An adventure map needs the ADVENTURE mode itself to be available, and a map in any
        // survival mode (as IsSurvivalMode tells) needs SURVIVAL. Maps in other modes skip this
        // check.
        if ((Mode == GameModes.ADVENTURE || gpd.IsSurvivalMode(Mode)) && !gpd.AvailableGameModes.Contains(Mode == GameModes.ADVENTURE ? Mode : GameModes.SURVIVAL))
            return true;

        // A map with a skill-point cost stays locked until it is bought; a cost of 0 needs no
        // purchase.
        if (CostInSkillPoints > 0 && !gpd.IsMapPurchased(ID))
            return true;

        // Non-adventure maps that passed the checks above are unlocked.
        if (Mode != GameModes.ADVENTURE)
            return false;

        // A requirement left at 0 passes whenever the player's value is not negative. For example,
        // MinStory1ModeSurvivedDays of 5 with a best of 4 days keeps the map locked.
        if (gpd.MaxSurvivedDaysInStory1Mode < MinStory1ModeSurvivedDays || gpd.MaxSurvivedDaysInSurvival1Mode < MinSurvival1ModeSurvivedDays ||
            gpd.MaxSurvivedDaysInStory2Mode < MinStory2ModeSurvivedDays || gpd.MaxSurvivedDaysInSurvival2Mode < MinSurvival2ModeSurvivedDays ||
            gpd.AdventurePoints < RequiredAdventurePoints)
            return true;

        for (int i = 0; i < RequiredAdventuresList.Count; ++i)
        {
            if (!gpd.CompletedAdventureIDs.Contains(RequiredAdventuresList[i]))
                return true;
        }

        for (int i = 0; i < RequiredStoryModeQuestsList.Count; ++i)
        {
            if (!gpd.WasStoryQuestEverCompleted(RequiredStoryModeQuestsList[i]))
                return true;
        }

        return false;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ID);
        // Mode and MapType are stored as single bytes, so their values must stay below 256.
        writer.Write((byte)Mode);
        writer.Write((byte)MapType);
        writer.Write(SceneName);
        writer.Write(SpawnerDataFile);
        writer.Write(DayTime);
        writer.Write(Difficulty);
        writer.Write(MoraleDecreaseSpeedFactor);
        writer.Write(SatiationDecreaseSpeedFactor);

        writer.Write(CostInSkillPoints);
        writer.Write(RequiredAdventurePoints);
        writer.Write(MinStory1ModeSurvivedDays);
        writer.Write(MinSurvival1ModeSurvivedDays);
        writer.Write(MinStory2ModeSurvivedDays);
        writer.Write(MinSurvival2ModeSurvivedDays);
        writeList(writer, RequiredAdventuresList);
        writeList(writer, RequiredStoryModeQuestsList);

        writer.Write(AdventurePointsReward);
        writer.Write(DefaultPlayerItemsList.Count);
        for (int i = 0; i < DefaultPlayerItemsList.Count; ++i)
            DefaultPlayerItemsList[i].Save(writer);

        writer.Write(FixedRecipeTypesSet.Count);
        // Recipe types are written as ints, unlike Mode and MapType, which take one byte each.
        foreach (Item.Types type in FixedRecipeTypesSet)
            writer.Write((int)type);

        writeMap(writer, ItemLimitations);
        writeMap(writer, MonsterLimitations);
        writer.Write(PrefabLimitations.Count);
        foreach (var kvp in PrefabLimitations)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value);
        }
    }

    public void Load(BinaryReader reader)
    {
        // Fields are read in exactly the order Save writes them, so any change to one method must
        // be made in the other.
        byte loadedVersion = reader.ReadByte();
        ID = reader.ReadInt32();
        Mode = (GameModes)reader.ReadByte();
        MapType = (MapTypes)reader.ReadByte();
        SceneName = reader.ReadString();
        SpawnerDataFile = reader.ReadString();
        DayTime = reader.ReadInt32();
        Difficulty = reader.ReadInt32();
        MoraleDecreaseSpeedFactor = reader.ReadSingle();
        SatiationDecreaseSpeedFactor = reader.ReadSingle();

        CostInSkillPoints = reader.ReadInt32();
        RequiredAdventurePoints = reader.ReadInt32();
        MinStory1ModeSurvivedDays = reader.ReadInt32();
        MinSurvival1ModeSurvivedDays = reader.ReadInt32();
        MinStory2ModeSurvivedDays = reader.ReadInt32();
        MinSurvival2ModeSurvivedDays = reader.ReadInt32();
        readList(reader, RequiredAdventuresList);
        readList(reader, RequiredStoryModeQuestsList);

        AdventurePointsReward = reader.ReadInt32();
        // Each collection is cleared before reading, so loading into a used instance replaces its
        // data.
        DefaultPlayerItemsList.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            PlayerItemData item = new PlayerItemData();
            item.Load(reader);
            DefaultPlayerItemsList.Add(item);
        }

        FixedRecipeTypesSet.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
            FixedRecipeTypesSet.Add((Item.Types)reader.ReadInt32());

        readMap(reader, ItemLimitations);
        readMap(reader, MonsterLimitations);
        PrefabLimitations.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            string prefab = reader.ReadString();
            // Dictionary.Add throws if the stream holds the same prefab name twice.
            PrefabLimitations.Add(prefab, reader.ReadInt32());
        }
    }

    /// <summary>
    /// Layout: the count, then each value as an int. readList reads it back after clearing the
    /// list.
    /// </summary>
    static void writeList(BinaryWriter writer, List<int> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; ++i)
            writer.Write(list[i]);
    }

    static void readList(BinaryReader reader, List<int> list)
    {
        list.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
            list.Add(reader.ReadInt32());
    }

    static void writeMap(BinaryWriter writer, Dictionary<int, int> map)
    {
        writer.Write(map.Count);
        foreach (var kvp in map)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value);
        }
    }

    /// <summary>
    /// Reads count pairs of key and value after clearing the map; a repeated key makes
    /// Dictionary.Add throw.
    /// </summary>
    static void readMap(BinaryReader reader, Dictionary<int, int> map)
    {
        map.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            int key = reader.ReadInt32();
            map.Add(key, reader.ReadInt32());
        }
    }
}
