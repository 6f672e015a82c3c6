/*
 * Holds one game mode's progress: the selected character, a purchase count per container bought
 * with virtual currency, and two sets of recipe IDs. Save writes a version byte, the character ID,
 * a count-prefixed list of key/value pairs, then two count-prefixed ID lists. Load reads them back
 * in the same order and skips blocks that older versions did not write.
 */
using System.Collections.Generic;
using System.IO;
using System;

public class GlobalModeData: ISerializable {
    /// <summary>
    /// Save always writes this value. Load compares the stored value against the thresholds below,
    /// so any change to the layout needs a higher number and a matching check in Load.
    /// </summary>
    byte version = 2; //version 2: added CurrentCharacterID

    public int CurrentCharacterID;
    public Dictionary<int, int> PurchasedForVirtualCurrencyContainersMap = new Dictionary<int, int>();
    public HashSet<int> LearnedRecipesIDs = new HashSet<int>();
    public HashSet<int> FavouriteRecipeIDs = new HashSet<int>();

    public void Save(BinaryWriter writer) {
        writer.Write(version);

        writer.Write(CurrentCharacterID);

        // Each map entry is two ints after the count. For example, {5:2, 9:1} is written as 2, 5,
        // 2, 9, 1.
        writer.Write(PurchasedForVirtualCurrencyContainersMap.Count);
        foreach (KeyValuePair<int, int> kvPair in PurchasedForVirtualCurrencyContainersMap) {
            writer.Write(kvPair.Key);
            writer.Write(kvPair.Value);
        }

        writer.Write(LearnedRecipesIDs.Count);
        foreach (int recipeID in LearnedRecipesIDs) {
            writer.Write(recipeID);
        }

        writer.Write(FavouriteRecipeIDs.Count);
        foreach (int recipeID in FavouriteRecipeIDs) {
            writer.Write(recipeID);
        }
    }

    public void Load(BinaryReader reader) {
        byte curVersion = reader.ReadByte();

        // Data saved at versions below 2 has no character ID, so the field keeps the value it had
        // before Load.
        if (curVersion >= 2) {
            CurrentCharacterID = reader.ReadInt32();
        }

        // Version 0 data has no purchase map, so this block is skipped and the map is neither
        // cleared nor read.
        if (curVersion >= 1) {
            PurchasedForVirtualCurrencyContainersMap.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) {
                int key = reader.ReadInt32();
                int value = reader.ReadInt32();
                // If a key repeats in the stream, the first value is kept and later ones are read
                // and dropped, so the reader stays aligned.
                if (!PurchasedForVirtualCurrencyContainersMap.ContainsKey(key)) {
                    PurchasedForVirtualCurrencyContainersMap.Add(key, value);
                }
            }
        }

        // Both recipe sets are cleared before filling, so Load replaces their contents. A repeated
        // ID in the stream adds only once.
        LearnedRecipesIDs.Clear();
        int learnedRecipesCount = reader.ReadInt32();
        for (int i = 0; i < learnedRecipesCount; i++) {
            int recipeID = reader.ReadInt32();
            LearnedRecipesIDs.Add(recipeID);
        }

        FavouriteRecipeIDs.Clear();
        int favouriteRecipesCount = reader.ReadInt32();
        for (int i = 0; i < favouriteRecipesCount; i++) {
            int recipeID = reader.ReadInt32();
            FavouriteRecipeIDs.Add(recipeID);
        }
    }
}
