/*
 * Holds one day's rewards, each keyed by game mode: skill points, gold tokens, crystals and a
 * multiplier for skill points from mobs, plus a list of shop entries. The lookups prefer the entry
 * for the player's current game mode and otherwise use the NONE entry. The binary form is four
 * maps in a fixed order, each written as a count followed by pairs of a byte mode key and a value,
 * and then the shop items.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class DayData : ISerializable
{
    public Dictionary<GameModes, int> SkillPointsMap = new Dictionary<GameModes, int>();
    public Dictionary<GameModes, int> GoldTokensMap = new Dictionary<GameModes, int>();
    public Dictionary<GameModes, int> CrystalsMap = new Dictionary<GameModes, int>();
    public Dictionary<GameModes, float> MobSkillPointsMultipliersMap = new Dictionary<GameModes, float>();
    public List<DayShopData> ShopItemsList = new List<DayShopData>();

    public int GetSkillPoints()
    {
        // Falls back to the NONE entry when the current mode has none; if NONE is also missing,
        // the dictionary indexer throws KeyNotFoundException.
        return SkillPointsMap[SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode)
            ? GlobalPlayerData.S.CurrentGameMode
            : GameModes.NONE];
    }

    public int GetGoldTokens()
    {
        return 0;
    }

    public int GetCrystals()
    {
        return 0;
    }

    public float GetMobSkillPointsMultiplier()
    {
        // Uses the same fallback rule as GetSkillPoints, but for a float multiplier; a map with
        // neither key throws.
        return MobSkillPointsMultipliersMap[MobSkillPointsMultipliersMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) 
            ? GlobalPlayerData.S.CurrentGameMode 
            : GameModes.NONE];
    }

    public void Save(BinaryWriter writer)
    {
        #region Save SkillPoints
        // The count goes first so that Load knows how many pairs to read.
        writer.Write(SkillPointsMap.Count);
        var skillPointsEnumerator = SkillPointsMap.GetEnumerator();
        while (skillPointsEnumerator.MoveNext())
        {
            // Mode keys are narrowed to a byte, so GameModes values must fit in 0..255 to survive
            // a round trip.
            writer.Write((byte)skillPointsEnumerator.Current.Key);
            writer.Write((int)skillPointsEnumerator.Current.Value);
        }
        // The enumerator is disposed by hand because a while loop is used in place of foreach.
        skillPointsEnumerator.Dispose();
        #endregion

        #region Save GoldTokens
        writer.Write(GoldTokensMap.Count);
        var goldTokensEnumerator = GoldTokensMap.GetEnumerator();
        while (goldTokensEnumerator.MoveNext())
        {
            writer.Write((byte)goldTokensEnumerator.Current.Key);
            writer.Write((int)goldTokensEnumerator.Current.Value);
        }
        goldTokensEnumerator.Dispose();
        #endregion

        #region Save Crystals
        writer.Write(CrystalsMap.Count);
        var crystalsEnumerator = CrystalsMap.GetEnumerator();
        while (crystalsEnumerator.MoveNext())
        {
            writer.Write((byte)crystalsEnumerator.Current.Key);
            writer.Write((int)crystalsEnumerator.Current.Value);
        }
        crystalsEnumerator.Dispose();
        #endregion

        #region Save MobMultiplier
        writer.Write(MobSkillPointsMultipliersMap.Count);
	    var mobSkillPointsMultiplier = MobSkillPointsMultipliersMap.GetEnumerator();
	    while (mobSkillPointsMultiplier.MoveNext())
	    {
	        writer.Write((byte)mobSkillPointsMultiplier.Current.Key);
            // Written without a cast, so it is stored as a 4-byte float, and Load reads it back
            // with ReadSingle.
            writer.Write(mobSkillPointsMultiplier.Current.Value);
	    }
        mobSkillPointsMultiplier.Dispose();
        #endregion

        #region Save Items
        // Shop items follow the four maps, each written in full by its own Save.
        writer.Write(ShopItemsList.Count);
        for (int i = 0; i < ShopItemsList.Count; i++)
        {
            DayShopData shopItem = ShopItemsList[i];
            shopItem.Save(writer);
        }
        #endregion
    }

    public void Load(BinaryReader reader)
    {
        #region Load SkillPoints
        // Each map is cleared before it is filled, because Dictionary.Add throws on a key that is
        // already present when an instance is loaded again.
        SkillPointsMap.Clear();
        var skillPointsCount = reader.ReadInt32();
        for (var i = 0; i < skillPointsCount; i++)
        {
            var key = (GameModes)reader.ReadByte();
            var value = (int)reader.ReadInt32();
            SkillPointsMap.Add(key, value);
        }
        #endregion

        #region Load GoldTokens
        GoldTokensMap.Clear();
        // The count variable is reused for the gold-token map; the order of sections has to match
        // Save exactly: skill points, gold tokens, crystals, multipliers, then items.
        skillPointsCount = reader.ReadInt32();
        for (var i = 0; i < skillPointsCount; i++)
        {
            var key = (GameModes)reader.ReadByte();
            var value = (int)reader.ReadInt32();
            GoldTokensMap.Add(key, value);
        }
        #endregion

        #region Load Crystals
        CrystalsMap.Clear();
        skillPointsCount = reader.ReadInt32();
        for (var i = 0; i < skillPointsCount; i++)
        {
            var key = (GameModes)reader.ReadByte();
            var value = (int)reader.ReadInt32();
            CrystalsMap.Add(key, value);
        }
        #endregion

        #region Load MobMultiplier
        MobSkillPointsMultipliersMap.Clear();
	    var mobSkillPoitsMultipliersCount = reader.ReadInt32();
	    for (int i = 0; i < mobSkillPoitsMultipliersCount; i++)
	    {
	        var key = (GameModes)reader.ReadByte();
            // This section reads floats, unlike the three integer maps before it.
            var value = reader.ReadSingle();
            MobSkillPointsMultipliersMap.Add(key, value);
	    }
        #endregion

        #region Load Items

        // Shop entries are appended to ShopItemsList as they are read.
        var count = reader.ReadInt32();
        for (var i = 0; i < count; i++)
        {
            var dailyShopData = new DayShopData();
            dailyShopData.Load(reader);
            ShopItemsList.Add(dailyShopData);
        }
        #endregion
    }
}
