/*
 * Tracks player statistics at three scopes: per-day counters, current-playthrough counters and
 * lifetime totals, plus six maps from an ID to how often it was seen. Register methods add to a
 * map entry, and some of them also raise fixed counters. Getters return 0 for unknown IDs.
 * ResetDayStatistics clears the day scope, and Reset clears the day and playthrough scopes. Save
 * writes the layout for version 6, and Load reads it while checking the stored version byte to
 * skip fields that older streams lack. PrintStatistics logs the map contents.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class PlayerStats : ISerializable
{
    #region variables

    /// <summary>
    /// Per-day counters, zeroed by ResetDayStatistics. Within this class only KilledMobsPerDay is
    /// raised, by RegisterKilledMob; the other fields are public and change only from outside.
    /// </summary>
    public int CollectedSkillPointsPerDay;
    public int ConstructionsBuiltPerDay;
    public int CraftedItemsPerDay;
    public int DestroyedInteractiveBushesPerDay;
    public int DestroyedInteractiveGrassPerDay;
    public int DestroyedInteractiveMushroomsPerDay;
    public int DestroyedInteractiveStonesPerDay;
    public int DestroyedInteractiveTreesPerDay;
    public int KilledMobsPerDay;
    public float TravelledDistancePerDay;

    /// <summary>
    /// Playthrough counters, zeroed by Reset but not by ResetDayStatistics.
    /// CurrentPlaythroughKilledMobs is the only one raised here.
    /// </summary>
    public int CurrentPlaythroughSkillsPoints;
    public int CurrentPlaythroughConstructionsBuilt;
    public int CurrentPlaythroughCraftedItems;
    public int CurrentPlaythroughDestroyedInteractiveBushes;
    public int CurrentPlaythroughDestroyedInteractiveGrass;
    public int CurrentPlaythroughDestroyedInteractiveMushrooms;
    public int CurrentPlaythroughDestroyedInteractiveStones;
    public int CurrentPlaythroughDestroyedInteractiveTrees;
    public int CurrentPlaythroughKilledMobs;
    public float CurrentPlaythroughTravelledDistance;

    /// <summary>
    /// Lifetime totals. No method in this class zeroes them. RegisterKilledMob, RegisterBrokenArmor
    /// and RegisterBrokenWeapons raise TotalMobsKilled, TotalBrokenArmorsCount and
    /// TotalBrokenWeaponsCount.
    /// </summary>
    public int GameSessionsCount;
    public int InteractiveObjectHitsCount;
    public int SurvivedDaysRecord;
    public int ThrowableWeaponsUsageCount;
    public int TotalBrokenArmorsCount;
    public int TotalBrokenWeaponsCount;
    public int TotalChoppedTrees;
    public int TotalCollectedSkillPoints;
    public int TotalConstructionsBuilt;
    public int TotalCraftedItems;
    public int TotalCrushedRocks;
    public int TotalDeathsCount;
    public int TotalDestroyedBushes;
    public int TotalDestroyedMushrooms;
    public int TotalFoundItems;
    public int TotalGrassPicked;
    public int TotalHeadshotsCount;
    public int TotalInsanitySeizuresCount;
    public int TotalViralInfectionsCount;
    public int TotalItemsFedToCampfire;
    public int TotalMobsKilled;
    public int TotalSleepHours;
    public int TotalThrownAwayItems;
    public int TotalUsedItems;
    public int TotalCompletedMainTasks;
    public int TotalCompletedOptionalTasks;
    public int TotalAchievements;
    public int TotalBackstabsCount;
    public int TotalCaughtFishCount;
    public int TotalTeleportationsCount;

    /// <summary>
    /// A long, so Save writes it as eight bytes and Load reads it with ReadInt64.
    /// </summary>
    public long TotalPickedItemsWeight;

    public float MaxInflictedDamage;
    public float MaxTakenDamage;
    public float TotalGameTime;
    public float TotalInflictedDamage;
    public float TotalSustainedDamage;
    public float TravelledDistance;

    /// <summary>
    /// Each map goes from an ID to a count. No method here removes entries, so once a WasAny check
    /// turns true it stays true for this instance.
    /// </summary>
    private Dictionary<int, int> KilledMobsMap = new Dictionary<int, int>();
    private Dictionary<int, int> PickedItemsMap = new Dictionary<int, int>();
    private Dictionary<int, int> PickedWeaponsMap = new Dictionary<int, int>();
    private Dictionary<int, int> BrokenArmorMap = new Dictionary<int, int>();
    private Dictionary<int, int> BrokenWeaponsMap = new Dictionary<int, int>();
    private Dictionary<int, int> UsedItemsMap = new Dictionary<int, int>();

    /// <summary>
    /// Written as the first byte by Save. Load compares the stored byte against thresholds 1 to 6,
    /// so a new field needs a higher value here and a matching gated read in Load.
    /// </summary>
    private byte version = 6;
    #endregion

    #region Methods

    #region Public

    /// <summary>
    /// Reset day-based values
    /// </summary>
    public void ResetDayStatistics()
    {
        CollectedSkillPointsPerDay = 0;
        ConstructionsBuiltPerDay = 0;
        CraftedItemsPerDay = 0;
        DestroyedInteractiveBushesPerDay = 0;
        DestroyedInteractiveGrassPerDay = 0;
        DestroyedInteractiveMushroomsPerDay = 0;
        DestroyedInteractiveStonesPerDay = 0;
        DestroyedInteractiveTreesPerDay = 0;
        KilledMobsPerDay = 0;
        TravelledDistancePerDay = 0;
    }

    /// <summary>
    /// Reset current game based values
    /// </summary>
    public void Reset()
    {
        // Calling ResetDayStatistics first means one Reset clears both scopes. Lifetime totals and
        // the maps are left untouched.
        ResetDayStatistics();

        CurrentPlaythroughSkillsPoints = 0;
        CurrentPlaythroughConstructionsBuilt = 0;
        CurrentPlaythroughCraftedItems = 0;
        CurrentPlaythroughDestroyedInteractiveBushes = 0;
        CurrentPlaythroughDestroyedInteractiveGrass = 0;
        CurrentPlaythroughDestroyedInteractiveMushrooms = 0;
        CurrentPlaythroughDestroyedInteractiveStones = 0;
        CurrentPlaythroughDestroyedInteractiveTrees = 0;
        CurrentPlaythroughKilledMobs = 0;
        CurrentPlaythroughTravelledDistance = 0;
    }

    /// <summary>
    /// TryGetValue gives the stored count, or 0 for an ID that was never registered. For example,
    /// two RegisterKilledMob(7) calls make GetMobKillsCount(7) return 2, while GetMobKillsCount(8)
    /// returns 0.
    /// </summary>
    public int GetMobKillsCount(int ID)
    {
        int count = 0;
        return KilledMobsMap.TryGetValue(ID, out count) ? count : 0;
    }

    public int GetPickedItemsCount(int ID)
    {
        int count = 0;
        return PickedItemsMap.TryGetValue(ID, out count) ? count : 0;
    }

    public int GetPickedWeaponsCount(int ID)
    {
        int count = 0;
        return PickedWeaponsMap.TryGetValue(ID, out count) ? count : 0;
    }

    public int GetBrokenArmorCount(int ID)
    {
        int count = 0;
        return BrokenArmorMap.TryGetValue(ID, out count) ? count : 0;
    }

    public int GetBrokenWeaponsCount(int ID)
    {
        int count = 0;
        return BrokenWeaponsMap.TryGetValue(ID, out count) ? count : 0;
    }

    public int GetUsedItemsCount(int ID)
    {
        int count = 0;
        return UsedItemsMap.TryGetValue(ID, out count) ? count : 0;
    }

    /// <summary>
    /// True as soon as at least one ID has been registered or loaded.
    /// </summary>
    public bool WasAnyMobKilled()
    {
        return KilledMobsMap.Count > 0;
    }

    public bool WasAnyItemPicked()
    {
        return PickedItemsMap.Count > 0;
    }

    public bool WasAnyWeaponPicked()
    {
        return PickedWeaponsMap.Count > 0;
    }

    public bool WasAnyArmorBroken()
    {
        return BrokenArmorMap.Count > 0;
    }

    public bool WasAnyWeaponBroken()
    {
        return BrokenWeaponsMap.Count > 0;
    }

    public bool WasAnyItemUsed()
    {
        return UsedItemsMap.Count > 0;
    }

    /// <summary>
    /// Negative IDs return before anything changes, so neither the map nor the three kill counters
    /// move. The first kill of an ID adds it with 1, and each later kill increments it. Two calls
    /// with ID 7 give map[7] = 2 and raise each counter by 2.
    /// </summary>
    public void RegisterKilledMob(int ID)
    {
        if (ID < 0)
            return;

        if (KilledMobsMap.ContainsKey(ID))
            ++KilledMobsMap[ID];
        else
            KilledMobsMap.Add(ID, 1);

        ++KilledMobsPerDay;
        ++CurrentPlaythroughKilledMobs;
        ++TotalMobsKilled;
    }

    /// <summary>
    /// Updates only the map; no total or per-day counter changes here.
    /// </summary>
    public void RegisterPickedItem(int ID)
    {
        if (ID < 0)
            return;

        if (PickedItemsMap.ContainsKey(ID))
            ++PickedItemsMap[ID];
        else
            PickedItemsMap.Add(ID, 1);
    }

    public void RegisterPickedWeapon(int ID)
    {
        if (ID < 0)
            return;

        if (PickedWeaponsMap.ContainsKey(ID))
            ++PickedWeaponsMap[ID];
        else
            PickedWeaponsMap.Add(ID, 1);
    }

    /// <summary>
    /// Besides the per-ID count, this also raises the lifetime TotalBrokenArmorsCount. A negative
    /// ID changes neither.
    /// </summary>
    public void RegisterBrokenArmor(int ID)
    {
        if (ID < 0)
            return;

        if (BrokenArmorMap.ContainsKey(ID))
            ++BrokenArmorMap[ID];
        else
            BrokenArmorMap.Add(ID, 1);

        ++TotalBrokenArmorsCount;
    }

    public void RegisterBrokenWeapons(int ID)
    {
        if (ID < 0)
            return;

        if (BrokenWeaponsMap.ContainsKey(ID))
            ++BrokenWeaponsMap[ID];
        else
            BrokenWeaponsMap.Add(ID, 1);

        ++TotalBrokenWeaponsCount;
    }

    /// <summary>
    /// Updates only the map; TotalUsedItems is not changed here.
    /// </summary>
    public void RegisterUsedItem(int ID)
    {
        if (ID < 0)
            return;

        if (UsedItemsMap.ContainsKey(ID))
            ++UsedItemsMap[ID];
        else
            UsedItemsMap.Add(ID, 1);
    }
    #endregion

    #region Stream

    /// <summary>
    /// Save data
    /// </summary>
    /// <param name="writer">Binary writer</param>
    public void Save(BinaryWriter writer)
    {
        // The layout is: the version byte, all six map counts, then each map's key/value int pairs
        // in the same map order, then the scalar fields. Because every count comes before any
        // pair, Load must read all counts first. For example, killed mobs {3: 2} with the other
        // maps empty gives 6, then 1,0,0,0,0,0, then 3,2.
        writer.Write(version);

        writer.Write(KilledMobsMap.Count);
        writer.Write(PickedItemsMap.Count);
        writer.Write(PickedWeaponsMap.Count);
        writer.Write(BrokenArmorMap.Count);
        writer.Write(BrokenWeaponsMap.Count);
        writer.Write(UsedItemsMap.Count);

        foreach (KeyValuePair<int, int> pair in KilledMobsMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        foreach (KeyValuePair<int, int> pair in PickedItemsMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        foreach (KeyValuePair<int, int> pair in PickedWeaponsMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        foreach (KeyValuePair<int, int> pair in BrokenArmorMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        foreach (KeyValuePair<int, int> pair in BrokenWeaponsMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        foreach (KeyValuePair<int, int> pair in UsedItemsMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        // The scalar block order must match Load line for line. Ints take four bytes and floats
        // take four bytes as singles.
        writer.Write(CollectedSkillPointsPerDay);
        writer.Write(ConstructionsBuiltPerDay);
        writer.Write(CraftedItemsPerDay);
        writer.Write(DestroyedInteractiveBushesPerDay);
        writer.Write(DestroyedInteractiveGrassPerDay);
        writer.Write(DestroyedInteractiveMushroomsPerDay);
        writer.Write(DestroyedInteractiveStonesPerDay);
        writer.Write(DestroyedInteractiveTreesPerDay);
        writer.Write(KilledMobsPerDay);
        writer.Write(TravelledDistancePerDay);

        writer.Write(CurrentPlaythroughSkillsPoints);
        writer.Write(CurrentPlaythroughConstructionsBuilt);
        writer.Write(CurrentPlaythroughCraftedItems);
        writer.Write(CurrentPlaythroughDestroyedInteractiveBushes);
        writer.Write(CurrentPlaythroughDestroyedInteractiveGrass);
        writer.Write(CurrentPlaythroughDestroyedInteractiveMushrooms);
        writer.Write(CurrentPlaythroughDestroyedInteractiveStones);
        writer.Write(CurrentPlaythroughDestroyedInteractiveTrees);
        writer.Write(CurrentPlaythroughKilledMobs);
        writer.Write(CurrentPlaythroughTravelledDistance);

        writer.Write(GameSessionsCount);
        writer.Write(InteractiveObjectHitsCount);
        writer.Write(SurvivedDaysRecord);
        writer.Write(ThrowableWeaponsUsageCount);
        writer.Write(TotalBrokenArmorsCount);
        writer.Write(TotalBrokenWeaponsCount);
        writer.Write(TotalChoppedTrees);
        writer.Write(TotalCollectedSkillPoints);
        writer.Write(TotalConstructionsBuilt);
        writer.Write(TotalCraftedItems);
        writer.Write(TotalCrushedRocks);
        writer.Write(TotalDeathsCount);
        writer.Write(TotalDestroyedBushes);
        writer.Write(TotalDestroyedMushrooms);
        writer.Write(TotalFoundItems);
        writer.Write(TotalGrassPicked);
        writer.Write(TotalHeadshotsCount);
        writer.Write(TotalInsanitySeizuresCount);
        // Sits in the middle of the int block. Load reads it only when the stored version is 5 or
        // more, because older streams have no slot here.
        writer.Write(TotalViralInfectionsCount);
        writer.Write(TotalItemsFedToCampfire);
        writer.Write(TotalMobsKilled);
        writer.Write(TotalSleepHours);
        writer.Write(TotalThrownAwayItems);
        writer.Write(TotalUsedItems);
        // Written between TotalUsedItems and the float block, which differs from the declaration
        // order; Load follows this write order.
        writer.Write(TotalPickedItemsWeight);

        writer.Write(MaxInflictedDamage);
        writer.Write(MaxTakenDamage);
        writer.Write(TotalGameTime);
        writer.Write(TotalInflictedDamage);
        writer.Write(TotalSustainedDamage);
        writer.Write(TravelledDistance);

        // These are written after the float block. Load reads the first three always and gates
        // TotalBackstabsCount, TotalCaughtFishCount and TotalTeleportationsCount on versions 2, 3
        // and 6.
        writer.Write(TotalCompletedMainTasks);
        writer.Write(TotalCompletedOptionalTasks);
        writer.Write(TotalAchievements);
        writer.Write(TotalBackstabsCount);
        writer.Write(TotalCaughtFishCount);
        writer.Write(TotalTeleportationsCount);
    }

    /// <summary>
    /// Load data
    /// </summary>
    /// <param name="reader">Binary reader</param>
    public void Load(BinaryReader reader)
    {
        // The stored version decides which optional fields exist in the rest of the stream.
        byte subVersion = reader.ReadByte();

        int killedMobsMapCount = reader.ReadInt32();
        int pickedItemsMapCount = reader.ReadInt32();
        int pickedWeaponsMapCount = reader.ReadInt32();
        int brokenArmorMapCount = reader.ReadInt32();
        int brokenWeaponsMapCount = reader.ReadInt32();
        // Streams before version 4 have no used-items count. It becomes 0 so that map's loop reads
        // nothing.
        int usedItemsMapCount = subVersion >= 4 ? reader.ReadInt32() : 0;

        // Pairs are added into the existing maps without clearing them, so Load expects empty
        // maps. Dictionary.Add throws ArgumentException if a key is already present.
        for (int i = 0; i < killedMobsMapCount; ++i)
        {
            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            // Both ints are always read, which keeps the stream aligned, but only keys above zero
            // are kept.
            if (key > 0)
                KilledMobsMap.Add(key, value);
        }

        for (int i = 0; i < pickedItemsMapCount; ++i)
        {
            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            if (key > 0)
                PickedItemsMap.Add(key, value);
        }

        for (int i = 0; i < pickedWeaponsMapCount; ++i)
        {
            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            if (key > 0)
                PickedWeaponsMap.Add(key, value);
        }

        for (int i = 0; i < brokenArmorMapCount; ++i)
        {
            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            if (key > 0)
                BrokenArmorMap.Add(key, value);
        }

        for (int i = 0; i < brokenWeaponsMapCount; ++i)
        {
            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            if (key > 0)
                BrokenWeaponsMap.Add(key, value);
        }

        for (int i = 0; i < usedItemsMapCount; ++i)
        {
            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            if (key > 0)
                UsedItemsMap.Add(key, value);
        }

        // From here on, the read order mirrors Save's scalar block exactly. Any mismatch shifts
        // every later field.
        CollectedSkillPointsPerDay = reader.ReadInt32();
        ConstructionsBuiltPerDay = reader.ReadInt32();
        CraftedItemsPerDay = reader.ReadInt32();
        DestroyedInteractiveBushesPerDay = reader.ReadInt32();
        DestroyedInteractiveGrassPerDay = reader.ReadInt32();
        DestroyedInteractiveMushroomsPerDay = reader.ReadInt32();
        DestroyedInteractiveStonesPerDay = reader.ReadInt32();
        DestroyedInteractiveTreesPerDay = reader.ReadInt32();
        KilledMobsPerDay = reader.ReadInt32();
        TravelledDistancePerDay = reader.ReadSingle();

        CurrentPlaythroughSkillsPoints = reader.ReadInt32();
        CurrentPlaythroughConstructionsBuilt = reader.ReadInt32();
        CurrentPlaythroughCraftedItems = reader.ReadInt32();
        CurrentPlaythroughDestroyedInteractiveBushes = reader.ReadInt32();
        CurrentPlaythroughDestroyedInteractiveGrass = reader.ReadInt32();
        CurrentPlaythroughDestroyedInteractiveMushrooms = reader.ReadInt32();
        CurrentPlaythroughDestroyedInteractiveStones = reader.ReadInt32();
        CurrentPlaythroughDestroyedInteractiveTrees = reader.ReadInt32();
        CurrentPlaythroughKilledMobs = reader.ReadInt32();
        CurrentPlaythroughTravelledDistance = reader.ReadSingle();

        GameSessionsCount = reader.ReadInt32();
        InteractiveObjectHitsCount = reader.ReadInt32();
        SurvivedDaysRecord = reader.ReadInt32();
        ThrowableWeaponsUsageCount = reader.ReadInt32();
        TotalBrokenArmorsCount = reader.ReadInt32();
        TotalBrokenWeaponsCount = reader.ReadInt32();
        TotalChoppedTrees = reader.ReadInt32();
        TotalCollectedSkillPoints = reader.ReadInt32();
        TotalConstructionsBuilt = reader.ReadInt32();
        TotalCraftedItems = reader.ReadInt32();
        TotalCrushedRocks = reader.ReadInt32();
        TotalDeathsCount = reader.ReadInt32();
        TotalDestroyedBushes = reader.ReadInt32();
        TotalDestroyedMushrooms = reader.ReadInt32();
        TotalFoundItems = reader.ReadInt32();
        TotalGrassPicked = reader.ReadInt32();
        TotalHeadshotsCount = reader.ReadInt32();
        TotalInsanitySeizuresCount = reader.ReadInt32();

        // Absent before version 5. The field then keeps its current value, which is 0 on a fresh
        // instance.
        if (subVersion >= 5)
            TotalViralInfectionsCount = reader.ReadInt32();

        TotalItemsFedToCampfire = reader.ReadInt32();
        TotalMobsKilled = reader.ReadInt32();
        TotalSleepHours = reader.ReadInt32();
        TotalThrownAwayItems = reader.ReadInt32();
        TotalUsedItems = reader.ReadInt32();
        TotalPickedItemsWeight = reader.ReadInt64();

        // Streams before version 1 hold an extra eight-byte value after the weight. It is read and
        // discarded so the float block lines up.
        if (subVersion < 1)
            reader.ReadInt64();

        MaxInflictedDamage = reader.ReadSingle();
        MaxTakenDamage = reader.ReadSingle();
        TotalGameTime = reader.ReadSingle();
        TotalInflictedDamage = reader.ReadSingle();
        TotalSustainedDamage = reader.ReadSingle();
        TravelledDistance = reader.ReadSingle();

        TotalCompletedMainTasks = reader.ReadInt32();
        TotalCompletedOptionalTasks = reader.ReadInt32();
        TotalAchievements = reader.ReadInt32();

        // Each gated field keeps its current value when the stored version predates it.
        if (subVersion >= 2)
            TotalBackstabsCount = reader.ReadInt32();

        if (subVersion >= 3)
            TotalCaughtFishCount = reader.ReadInt32();

        if (subVersion >= 6)
            TotalTeleportationsCount = reader.ReadInt32();
    }

    #endregion

    #region Debug

    /// <summary>
    /// Builds one log string with a section for each non-empty map, in the order Save uses. Entries
    /// are numbered from 1 in dictionary enumeration order. Mob names come from
    /// MobIdentifiers.S.GetValue and all other names from ItemIdentifiers.S.GetValue. For example,
    /// killed mobs {5: 3} adds "Killed mobs:" and then "1. &lt;name&gt; x3".
    /// </summary>
    public void PrintStatistics()
    {
        string stats = string.Empty;

        if (WasAnyMobKilled())
        {
            stats = stats + "Killed mobs:\n";

            int i = 1;
            foreach (KeyValuePair<int, int> pair in KilledMobsMap)
            {
                stats = stats + i + ". " + MobIdentifiers.S.GetValue(pair.Key) + " x" + pair.Value + "\n";
                ++i;
            }
        }

        if (WasAnyItemPicked())
        {
            stats = stats + "Picked items:\n";

            int i = 1;
            foreach (KeyValuePair<int, int> pair in PickedItemsMap)
            {
                stats = stats + i + ". " + ItemIdentifiers.S.GetValue(pair.Key) + " x" + pair.Value + "\n";
                ++i;
            }
        }

        if (WasAnyWeaponPicked())
        {
            stats = stats + "Picked weapons:\n";

            int i = 1;
            foreach (KeyValuePair<int, int> pair in PickedWeaponsMap)
            {
                stats = stats + i + ". " + ItemIdentifiers.S.GetValue(pair.Key) + " x" + pair.Value + "\n";
                ++i;
            }
        }

        if (WasAnyArmorBroken())
        {
            stats = stats + "Broken armor:\n";

            int i = 1;
            foreach (KeyValuePair<int, int> pair in BrokenArmorMap)
            {
                stats = stats + i + ". " + ItemIdentifiers.S.GetValue(pair.Key) + " x" + pair.Value + "\n";
                ++i;
            }
        }

        if (WasAnyWeaponBroken())
        {
            stats = stats + "Broken weapons:\n";

            int i = 1;
            foreach (KeyValuePair<int, int> pair in BrokenWeaponsMap)
            {
                stats = stats + i + ". " + ItemIdentifiers.S.GetValue(pair.Key) + " x" + pair.Value + "\n";
                ++i;
            }
        }

        if (WasAnyItemUsed())
        {
            stats = stats + "Used items:\n";

            int i = 1;
            foreach (KeyValuePair<int, int> pair in UsedItemsMap)
            {
                stats = stats + i + ". " + ItemIdentifiers.S.GetValue(pair.Key) + " x" + pair.Value + "\n";
                ++i;
            }
        }

        // With every map empty no section is added, so the log shows "* No data" instead of a
        // blank line.
        if (stats.Length == 0)
            stats = "* No data";

        Debug.Log(stats);
    }

    #endregion

    #endregion
}
