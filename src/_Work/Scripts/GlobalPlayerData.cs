/*
 * Account-wide singleton that holds the game language, the current mode and map, currencies,
 * lifetime spend totals, per-mode GlobalModeData, sets of completed and purchased IDs, and
 * settings. It persists all of this to "global.bin". The S getter builds defaults, then loads
 * through Useful.LoadFile, LoadData and Load, and Load unwraps UsefulServer-encoded bytes into
 * LoadDelegate. SaveData mirrors this through Save and SaveDelegate. On a failed or mismatched
 * load, the singleton is rebuilt and currency balances are recovered from the store. LoadDelegate
 * reads the exact order SaveDelegate writes and gates each later field on the stored version.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using Soomla.Store;

public class GlobalPlayerData : ISerializable {
    /// <summary>
    /// SaveDelegate writes this value. LoadDelegate gates every later field on the stored value, so
    /// a layout change needs a higher number and new checks on the load side.
    /// </summary>
    byte version = 18; //version 18: IsTutorialModeCompleted replaced with WasTutorialModeCompleted + IsCurrentTutorialModeCompleted, added IsCurrentTutorialModeCompleted flag

    #region Main fields
    /// <summary>
    /// Tips are saved as single bytes, so the position of each member is what gets stored on disk.
    /// </summary>
    public enum Tips : int {
        CONSTRUCTION_TIP,
        ITEM_DESTRUCTION_CONFIRMATION,
        PREMIUM_ITEM_PURCHASE_CONFIRMATION
    }

    public Locale.Languages GameLanguage;
    public GameModes CurrentGameMode;
    /// <summary>
    /// Save and Load both walk this dictionary in enumeration order, so the byte layout depends on
    /// both sides holding the same entries built the same way by createInstance.
    /// </summary>
    public Dictionary<GameModes, GlobalModeData> ModesData = new Dictionary<GameModes, GlobalModeData>();
    public int CurrentMapID;
    public Dictionary<int, List<int>> MapToCharacterIDs = new Dictionary<int, List<int>>(); //mapID -> character IDs
    public int AdventurePoints;
    /// <summary>
    /// Starting balance for a new account. A successful load overwrites it, and recovery adds
    /// purchased points on top of it.
    /// </summary>
    public int SkillPoints = 150;
    public int GoldTokens;
    public int Crystals;
    public int DeathsCount;
    public long TotalCrystalsSpent;
    public long TotalGoldTokensSpent;
    public long TotalSkillPointsSpent;

    /// <summary>
    /// -1 is the default for all three checkpoint task IDs until a save supplies a value.
    /// </summary>
    public int Story1ModeCheckpointActiveTaskID = -1;
    public int Story1ModeCurrentDeathsCount;
    public int Story2ModeCheckpointActiveTaskID = -1;
    public int Story2ModeCurrentDeathsCount;
    public int TutorialModeCheckpointActiveTaskID = -1;
    public int TutorialModeCurrentDeathsCount;
    public int MaxSurvivedDaysInStory1Mode;
    public int MaxSurvivedDaysInSurvival1Mode;
    public int MaxSurvivedDaysInStory2Mode;
    public int MaxSurvivedDaysInSurvival2Mode;
    public int MaxSurvivedDaysInTutorialMode;
    public bool HasPlayerRatedGame;
    public bool PlayerSkippedTutorial;
    public bool WasTutorialModeCompleted;
    public bool IsCurrentTutorialModeCompleted;

    /// <summary>
    /// Container ID mapped to the last balance reported by the store. Each entry is overwritten
    /// with the latest balance, not added to it.
    /// </summary>
    public Dictionary<int, int> SynchedIAPContainersMap = new Dictionary<int, int>(); //id -> balance
    /// <summary>
    /// loadCollections adds saved modes into this set without clearing it, so these three modes
    /// stay unlocked after any load.
    /// </summary>
    public HashSet<GameModes> AvailableGameModes = new HashSet<GameModes>() { GameModes.TUTORIAL, GameModes.STORY, GameModes.STORY2 };
    public HashSet<int> CompletedAdventureIDs = new HashSet<int>();
    public HashSet<int> CompletedGlobalTaskIDs = new HashSet<int>();
    public HashSet<int> CompletedStoryQuestIDs = new HashSet<int>();
    public HashSet<int> LearnedSkillIDs = new HashSet<int>();
    public HashSet<int> PurchasedCharacterIDs = new HashSet<int>();
    public HashSet<int> PurchasedMaps = new HashSet<int>();
    public HashSet<Tips> ViewedTipTypes = new HashSet<Tips>();

    public PlayerSettingsData Settings = new PlayerSettingsData();
    public HotKeySettingsData HotKeySettings = new HotKeySettingsData();
    #endregion

    #region Singleton
    private static GlobalPlayerData instance = null;
    public static GlobalPlayerData S {
        get {
            if (instance == null) {
                createInstance();
                // Creation and loading both run inside the first access. LoadData is handed to
                // Useful.LoadFile as the reader callback.
                DeserializationResults loadAttempt = Useful.LoadFile("global.bin", instance.LoadData);
                // onFailedToLoadData replaces the static instance. The getter returns the static
                // field below, so callers receive the rebuilt object.
                if (loadAttempt == DeserializationResults.CRITICAL_FAILURE || loadAttempt == DeserializationResults.VERSIONS_MISMATCH) {
                    instance.onFailedToLoadData(loadAttempt);
                } else if (loadAttempt == DeserializationResults.DATA_NOT_FOUND) {
                    // A missing save is a first run, so any purchases the store still reports are
                    // credited to the fresh instance.
                    instance.recoverPurhasedSkillPointsAndTokens();
                }
                // Any result other than SUCCESS, including a missing file, leaves the settings at
                // their defaults, so quality is set explicitly here.
                if (loadAttempt != DeserializationResults.SUCCESS) {
                    instance.Settings.SetDefaultQuality();
                }
            }
            return instance;
        }
    }

    public static bool IsInitialized {
        get { return instance != null; }
    }

    public static bool DoesSaveExist() {
        return Useful.DoesFileExist("global.bin");
    }

    /// <summary>
    /// Each call replaces the singleton with a new object. Any reference taken earlier keeps
    /// pointing at the old data. One GlobalModeData is created for each of the six modes.
    /// </summary>
    private static void createInstance() {
        instance = new GlobalPlayerData();
        instance.ModesData.Add(GameModes.ADVENTURE, new GlobalModeData());
        instance.ModesData.Add(GameModes.STORY, new GlobalModeData());
        instance.ModesData.Add(GameModes.STORY2, new GlobalModeData());
        instance.ModesData.Add(GameModes.SURVIVAL, new GlobalModeData());
        instance.ModesData.Add(GameModes.SURVIVAL2, new GlobalModeData());
        instance.ModesData.Add(GameModes.TUTORIAL, new GlobalModeData());
        instance.GameLanguage = Locale.GetDeviceLanguage();
        // Only English and French default to the twelve-hour clock.
        instance.Settings.UseTwelveHourFormat = instance.GameLanguage == Locale.Languages.ENGLISH ||
                                                instance.GameLanguage == Locale.Languages.FRENCH;
    }
    #endregion

    public bool IsStoryMode() {
        return IsStoryMode(CurrentGameMode);
    }

    /// <summary>
    /// TUTORIAL counts as a story mode here.
    /// </summary>
    public bool IsStoryMode(GameModes gameMode) {
        return gameMode == GameModes.STORY || gameMode == GameModes.STORY2 || gameMode == GameModes.TUTORIAL;
    }

    /// <summary>
    /// Unlike IsStoryMode, STORY2 is excluded.
    /// </summary>
    public bool IsTutorialStoryMode() {
        return CurrentGameMode == GameModes.STORY || CurrentGameMode == GameModes.TUTORIAL;
    }

    public bool IsSurvivalMode() {
        return IsSurvivalMode(CurrentGameMode);
    }

    public bool IsSurvivalMode(GameModes gameMode) {
        return gameMode == GameModes.SURVIVAL || gameMode == GameModes.SURVIVAL2;
    }

    public bool IsSecondMapMode() {
        return CurrentGameMode == GameModes.STORY2 || CurrentGameMode == GameModes.SURVIVAL2;
    }

    /// <summary>
    /// The cost is subtracted without a balance check, so callers must confirm the balance
    /// beforehand. Each spend is also added to the matching lifetime total. Currency types not
    /// listed change nothing.
    /// </summary>
    public void SpendCurrency(IAPContainer.CurrencyTypes currencyType, int cost) {
        switch (currencyType) {
            case IAPContainer.CurrencyTypes.CRYSTALS: Crystals -= cost; TotalCrystalsSpent += cost; break;
            case IAPContainer.CurrencyTypes.GOLD_TOKENS: GoldTokens -= cost; TotalGoldTokensSpent += cost; break;
            case IAPContainer.CurrencyTypes.SKILL_POINTS: SkillPoints -= cost; TotalSkillPointsSpent += cost; break;
        }
    }

    public bool IsGameModeUnlocked(GameModes gameMode) {
        return AvailableGameModes.Contains(gameMode);
    }

    /// <summary>
    /// Returns true only when the mode was not already unlocked.
    /// </summary>
    public bool UnlockGameMode(GameModes gameMode) {
        if (!AvailableGameModes.Contains(gameMode)) {
            AvailableGameModes.Add(gameMode);
            return true;
        }
        return false;
    }

    public bool IsAdventureCompleted(int mapID) {
        return CompletedAdventureIDs.Contains(mapID);
    }

    public void RegisterCompletedAdventure(int mapID) {
        CompletedAdventureIDs.Add(mapID);
    }


    public bool IsGlobalTaskCompleted(int globalTaskID) {
        return CompletedGlobalTaskIDs.Contains(globalTaskID);
    }

    public void RegisterCompletedGlobalTask(int globalTaskID) {
        if (IsGlobalTaskCompleted(globalTaskID)) {
            return;
        }
        CompletedGlobalTaskIDs.Add(globalTaskID);
    }

    /// <summary>
    /// Counts all task descriptors for the mode, completed or not. A null list counts as zero.
    /// </summary>
    public int GetRegisteredGlobalTasks(GameModes gameMode) {
        List<GlobalTaskDescriptor> globalTasks = GlobalTasksSettings.S.GetDescriptors(gameMode);
        return globalTasks != null ? globalTasks.Count : 0;
    }

    /// <summary>
    /// A completed ID counts only if its descriptor exists and lists this mode. For example,
    /// completed IDs {1, 2, 3}, where 2 has no descriptor and 3 lists only another mode, give 1.
    /// </summary>
    public int GetCompletedGlobalTasksCount(GameModes gameMode) {
        int completedCount = 0;
        foreach (int taskID in CompletedGlobalTaskIDs) {
            GlobalTaskDescriptor globalTaskDescriptor = GlobalTasksSettings.S.GetDescriptor(taskID);
            if (globalTaskDescriptor == null || !globalTaskDescriptor.SupportedGameModesList.Contains(gameMode)) {
                continue;
            }
            completedCount++;
        }
        return completedCount;
    }

    /// <summary>
    /// Looks the mode up on the static instance rather than on this object. It logs an error and
    /// returns null for a mode with no entry.
    /// </summary>
    public GlobalModeData GetModeData(GameModes mode) {
        GlobalModeData globalModeData = null;
        if (!instance.ModesData.TryGetValue(mode, out globalModeData)) {
            Debug.LogError("Global player data logic failure - can't get modes data for mode " + mode);
            return null;
        }
        return globalModeData;
    }

    public void ResetPurchasedForVirtualCurrencyIAPContainers(GameModes mode) {
        // Works on the current game mode's data, and saves immediately after clearing.
        GlobalModeData globalModeData = GetModeData(CurrentGameMode);
        if (globalModeData != null) {
            globalModeData.PurchasedForVirtualCurrencyContainersMap.Clear();
            SaveData();
        }
    }

    public void ClearCompletedGlobalTaskIDs() {
        CompletedGlobalTaskIDs.Clear();
    }

    public bool WasStoryQuestEverCompleted(int questTaskID) {
        return CompletedStoryQuestIDs.Contains(questTaskID);
    }

    public void RegisterCompletedStoryQuest(int questTaskID) {
        CompletedStoryQuestIDs.Add(questTaskID);
    }

    public bool IsSkillLearned(int skillID) {
        return LearnedSkillIDs.Contains(skillID);
    }

    public void RegisterSkill(Skill skill) {
        LearnedSkillIDs.Add(skill.ID);
    }

    public bool IsCharacterPurchased(int characterID) {
        return PurchasedCharacterIDs.Contains(characterID);
    }

    public void RegisterPurchasedCharacter(int characterID) {
        PurchasedCharacterIDs.Add(characterID);
    }

    public bool IsMapPurchased(int mapID) {
        return PurchasedMaps.Contains(mapID);
    }

    public void RegisterPurchasedMap(int mapID) {
        PurchasedMaps.Add(mapID);
    }

    public bool ShouldTipBeShown(Tips tipType) {
        return !ViewedTipTypes.Contains(tipType);
    }

    public void RegisterViewedTip(Tips tipType) {
        ViewedTipTypes.Add(tipType);
        // The save happens right away, so a viewed tip is not shown again even if the session ends
        // before the next save.
        SaveData();
    }

    public void RegisterGlobalIAPContainerPurchase(int containerID, int actualBalance) {
        if (SynchedIAPContainersMap.ContainsKey(containerID)) {
            SynchedIAPContainersMap[containerID] = actualBalance;
        } else {
            SynchedIAPContainersMap.Add(containerID, actualBalance);
        }
    }

    /// <summary>
    /// Counts purchases per container in the current mode's data. The first purchase stores 1, and
    /// each later one adds 1.
    /// </summary>
    public void RegisterIAPContainerPurchasedForVirtualCurrency(int containerID) {
        GlobalModeData globalModeData = GetModeData(CurrentGameMode);
        if (globalModeData == null) {
            return;
        }

        if (globalModeData.PurchasedForVirtualCurrencyContainersMap.ContainsKey(containerID)) {
            globalModeData.PurchasedForVirtualCurrencyContainersMap[containerID]++;
        } else {
            globalModeData.PurchasedForVirtualCurrencyContainersMap.Add(containerID, 1);
        }
    }

    public void SaveData() {
        Useful.SaveFile("global.bin", Save);
    }

    /// <summary>
    /// Always returns true. Failures inside Load are handled there through onFailedToLoadData
    /// rather than reported back to Useful.LoadFile.
    /// </summary>
    private bool LoadData(BinaryReader reader) {
        Load(reader);
        return true;
    }

    #region Serialization
    public void Save(BinaryWriter writer) {
        // The raw field layout comes from SaveDelegate, and UsefulServer wraps it in its encoded
        // form.
        UsefulServer.SaveEncodedData(SaveDelegate, writer);
    }

    public void Load(BinaryReader reader) {
        // A decoding failure is treated like a corrupted file.
        bool loadSuccessful = UsefulServer.LoadEncodedData(LoadDelegate, reader);
        if (!loadSuccessful) {
            onFailedToLoadData(DeserializationResults.CRITICAL_FAILURE);
        }
    }

    /// <summary>
    /// Called while the old instance is still running Load. From here on, the work targets the
    /// newly created static instance.
    /// </summary>
    private void onFailedToLoadData(DeserializationResults result) {
        createInstance();
        // Runs after createInstance, so recovered balances are credited to the fresh defaults held
        // in instance.
        recoverPurhasedSkillPointsAndTokens();
        if (result == DeserializationResults.CRITICAL_FAILURE) {
            FPSPlayer.ReportCorruptedGlobalSave = true;
        } else if (result == DeserializationResults.VERSIONS_MISMATCH) {
            FPSPlayer.ReportSaveVersionsMismatch = true;
        }
        // A failed load marks the client as checked and not genuine.
        GameClient.CouldCheckGenuine = true;
        GameClient.IsGenuine = false;
        Debug.LogError("Could not load global data");
    }

    /// <summary>
    /// Rebuilds currency balances from the store's own records. Each good with a positive balance
    /// is mapped to an IAP container, which must be an ITEM whose shop item is SPECIAL. The amount
    /// added is Amount times balance. For example, a balance of 3 on a 100-crystal container adds
    /// 300 crystals and records 3 for that container. The data is saved only if something was
    /// credited.
    /// </summary>
    private void recoverPurhasedSkillPointsAndTokens() {
        VirtualGood[] goods = GameLauncher.SoomlaStoreAssets.GetGoods();
        int skillPoints = 0;
        int goldTokens = 0;
        int crystals = 0;
        for (int i = 0; i < goods.Length; i++) {
            VirtualGood virtualGood = goods[i];
            int balance = virtualGood.GetBalance();
            // Zero or negative balances have nothing to recover.
            if (balance <= 0) {
                continue;
            }
            int iapIdentifier = IAPIdentifiers.S.FindIDByValue(virtualGood.ItemId);
            IAPContainer iapContainer = IAPData.S[iapIdentifier];
            if (iapContainer == null || iapContainer.Type != IAPContainer.EntityTypes.ITEM) {
                continue;
            }
            Item shopItem = ShopsManager.S.GetAnyShopItem(iapContainer.EntityID);
            if (shopItem == null || shopItem.Type != Item.Types.SPECIAL) {
                continue;
            }

            SpecialItem specialItem = (SpecialItem)shopItem;
            switch (specialItem.SpecialType) {
                case SpecialItem.Types.CRYSTALS:
                    // The local total only decides whether to save at the end. The credit itself
                    // goes to instance, not this.
                    crystals += iapContainer.Amount * balance;
                    instance.Crystals += iapContainer.Amount * balance;
                    instance.RegisterGlobalIAPContainerPurchase(iapIdentifier, balance);
                    break;

                case SpecialItem.Types.GOLD_TOKENS:
                    goldTokens += iapContainer.Amount * balance;
                    instance.GoldTokens += iapContainer.Amount * balance;
                    instance.RegisterGlobalIAPContainerPurchase(iapIdentifier, balance);
                    break;

                case SpecialItem.Types.SKILL_POINTS:
                    skillPoints += iapContainer.Amount * balance;
                    instance.SkillPoints += iapContainer.Amount * balance;
                    instance.RegisterGlobalIAPContainerPurchase(iapIdentifier, balance);
                    break;
            }
        }
        if (crystals > 0 || goldTokens > 0 || skillPoints > 0) {
            instance.SaveData();
        }
    }

    /// <summary>
    /// ADVENTURE always uses character 0. Other modes read their own GlobalModeData, which
    /// createInstance always adds.
    /// </summary>
    public int GetCharID() {
        if (CurrentGameMode == GameModes.ADVENTURE) {
            return 0;
        }
        GlobalModeData globalModeData = GetModeData(CurrentGameMode);
        return globalModeData.CurrentCharacterID;
    }

    /// <summary>
    /// Layout: version, language byte, mode byte, map ID, then the map-to-characters block,
    /// collections, fields, Settings, HotKeySettings. LoadDelegate must read the same order.
    /// </summary>
    private void SaveDelegate(BinaryWriter writer) {
        writer.Write(version);

        // Both enums are written as single bytes, so their values must stay within 0 to 255.
        writer.Write((byte)GameLanguage);
        writer.Write((byte)CurrentGameMode);
        writer.Write(CurrentMapID);

        // Each map is written as its ID, a character count, then the IDs. For example, {4: [0, 2]}
        // is written as 1, 4, 2, 0, 2.
        int mapsCount = MapToCharacterIDs.Count;
        writer.Write(mapsCount);
        foreach (KeyValuePair<int, List<int>> pair in MapToCharacterIDs) {
            writer.Write(pair.Key);
            int charIDsCount = pair.Value.Count;
            writer.Write(charIDsCount);
            for (int i = 0; i < charIDsCount; i++) {
                writer.Write(pair.Value[i]);
            }
        }

        // Collections come before the scalar fields, matching the read order in LoadDelegate.
        saveCollections(writer);
        saveFields(writer);
        Settings.Save(writer);
        HotKeySettings.Save(writer);
    }

    private void saveFields(BinaryWriter writer) {
        writer.Write(Story1ModeCheckpointActiveTaskID);
        writer.Write(Story1ModeCurrentDeathsCount);
        writer.Write(Story2ModeCheckpointActiveTaskID);
        writer.Write(Story2ModeCurrentDeathsCount);
        writer.Write(TutorialModeCheckpointActiveTaskID);
        writer.Write(TutorialModeCurrentDeathsCount);
        writer.Write(AdventurePoints);
        // Extra points are added to the in-memory balance on every save, before it is written, so
        // saving changes SkillPoints itself.
        SkillPoints += DataSynchronizerReal.GetExtraPoints();
        writer.Write(SkillPoints);
        writer.Write(GoldTokens);
        writer.Write(Crystals);
        writer.Write(DeathsCount);
        writer.Write(MaxSurvivedDaysInStory1Mode);
        writer.Write(MaxSurvivedDaysInSurvival1Mode);
        writer.Write(MaxSurvivedDaysInStory2Mode);
        writer.Write(MaxSurvivedDaysInSurvival2Mode);
        writer.Write(MaxSurvivedDaysInTutorialMode);
        writer.Write(TotalCrystalsSpent);
        writer.Write(TotalGoldTokensSpent);
        writer.Write(TotalSkillPointsSpent);
        writer.Write(HasPlayerRatedGame);
        writer.Write(PlayerSkippedTutorial);
        writer.Write(WasTutorialModeCompleted);
        writer.Write(IsCurrentTutorialModeCompleted);
    }

    private void saveCollections(BinaryWriter writer) {
        writer.Write(SynchedIAPContainersMap.Count);
        foreach (KeyValuePair<int, int> kvPair in SynchedIAPContainersMap) {
            writer.Write(kvPair.Key);
            writer.Write(kvPair.Value);
        }

        writer.Write(AvailableGameModes.Count);
        foreach (GameModes gameMode in AvailableGameModes) {
            writer.Write((byte)gameMode);
        }

        writer.Write(CompletedAdventureIDs.Count);
        foreach (int mapID in CompletedAdventureIDs) {
            writer.Write(mapID);
        }

        writer.Write(CompletedGlobalTaskIDs.Count);
        foreach (int taskID in CompletedGlobalTaskIDs) {
            writer.Write(taskID);
        }

        writer.Write(CompletedStoryQuestIDs.Count);
        foreach (int taskID in CompletedStoryQuestIDs) {
            writer.Write(taskID);
        }

        writer.Write(LearnedSkillIDs.Count);
        foreach (int skillID in LearnedSkillIDs) {
            writer.Write(skillID);
        }

        writer.Write(PurchasedCharacterIDs.Count);
        foreach (int charID in PurchasedCharacterIDs) {
            writer.Write(charID);
        }

        writer.Write(PurchasedMaps.Count);
        foreach (int mapID in PurchasedMaps) {
            writer.Write(mapID);
        }

        writer.Write(ViewedTipTypes.Count);
        foreach (Tips tipType in ViewedTipTypes) {
            writer.Write((byte)tipType);
        }

        foreach (KeyValuePair<GameModes, GlobalModeData> kvPair in ModesData) {
            kvPair.Value.Save(writer);
        }
    }

    /// <summary>
    /// Reads the layout written by SaveDelegate. Fields that an older version did not write are
    /// skipped, so they keep their defaults from createInstance.
    /// </summary>
    private void LoadDelegate(BinaryReader reader) {
        byte curVersion = reader.ReadByte();

        // Saves below version 10 keep the device language chosen in createInstance.
        if (curVersion >= 10) {
            GameLanguage = (Locale.Languages)reader.ReadByte();
        }

        CurrentGameMode = (GameModes)reader.ReadByte();
        CurrentMapID = reader.ReadInt32();
        // Saves below version 9 have one more int here, which is read and discarded to keep the
        // stream aligned.
        if (curVersion < 9) {
            reader.ReadInt32(); // just in case
        }

        MapToCharacterIDs.Clear();
        if (curVersion >= 6) {
            int mapsCount = reader.ReadInt32();
            for (int i = 0; i < mapsCount; i++) {
                int mapID = reader.ReadInt32();
                int charIDsCount = reader.ReadInt32();
                List<int> charIDs = new List<int>();
                for (int j = 0; j < charIDsCount; j++) {
                    charIDs.Add(reader.ReadInt32());
                }
                MapToCharacterIDs.Add(mapID, charIDs);
            }
        } else {
            // Saves below version 6 have no per-map block, so the current map is given the single
            // character ID 0.
            List<int> charIDs = new List<int>();
            charIDs.Add(0); //grey baba
            MapToCharacterIDs.Add(CurrentMapID, charIDs);
        }

        loadCollections(reader, curVersion);
        loadFields(reader, curVersion);
        Settings.Load(reader);
        // HotKeySettings was added at version 14. Older saves keep the default hotkeys, and
        // nothing is read past Settings.
        if (curVersion >= 14) {
            HotKeySettings.Load(reader);
        }
    }

    /// <summary>
    /// Must read in saveFields order. Each check matches the version in which that field joined the
    /// layout.
    /// </summary>
    private void loadFields(BinaryReader reader, byte curVersion) {
        Story1ModeCheckpointActiveTaskID = reader.ReadInt32();
        if (curVersion >= 4) {
            Story1ModeCurrentDeathsCount = reader.ReadInt32();
        }

        if (curVersion >= 6) {
            Story2ModeCheckpointActiveTaskID = reader.ReadInt32();
            Story2ModeCurrentDeathsCount = reader.ReadInt32();
        }

        // Tutorial checkpoint and death count arrived at version 15. Older saves keep -1 and 0.
        if (curVersion >= 15) {
            TutorialModeCheckpointActiveTaskID = reader.ReadInt32();
            TutorialModeCurrentDeathsCount = reader.ReadInt32();
        }

        AdventurePoints = reader.ReadInt32();
        SkillPoints = reader.ReadInt32();

        if (curVersion >= 11) {
            GoldTokens = reader.ReadInt32();
        }

        if (curVersion >= 12) {
            Crystals = reader.ReadInt32();
        }

        if (curVersion >= 3) {
            DeathsCount = reader.ReadInt32();
        }

        MaxSurvivedDaysInStory1Mode = reader.ReadInt32();
        MaxSurvivedDaysInSurvival1Mode = reader.ReadInt32();

        if (curVersion >= 6) {
            MaxSurvivedDaysInStory2Mode = reader.ReadInt32();
            MaxSurvivedDaysInSurvival2Mode = reader.ReadInt32();
        }
        if (curVersion >= 15) {
            MaxSurvivedDaysInTutorialMode = reader.ReadInt32();
        }

        if (curVersion >= 13) {
            TotalCrystalsSpent = reader.ReadInt64();
            TotalGoldTokensSpent = reader.ReadInt64();
        }

        if (curVersion >= 1) {
            TotalSkillPointsSpent = reader.ReadInt64();
        }

        HasPlayerRatedGame = reader.ReadBoolean();
        // At version 18 the three flags are written in this order. Older files have only the later
        // flags, and in the same relative order, so the checks keep the reads aligned.
        if (curVersion >= 18) {
            PlayerSkippedTutorial = reader.ReadBoolean();
        }
        if (curVersion >= 16) {
            WasTutorialModeCompleted = reader.ReadBoolean();
        }
        if (curVersion >= 17) {
            IsCurrentTutorialModeCompleted = reader.ReadBoolean();
        }
        // Saves below version 6 end with one extra boolean, which is read and discarded.
        if (curVersion < 6) {
            //used to be IsTutorialCompleted
            reader.ReadBoolean();
        }
    }

    /// <summary>
    /// Reads the collection blocks in saveCollections order. Most sets are cleared and refilled.
    /// Blocks that did not yet exist in older versions leave those sets untouched.
    /// </summary>
    private void loadCollections(BinaryReader reader, byte curVersion) {
        if (curVersion >= 2) {
            SynchedIAPContainersMap.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) {
                int key = reader.ReadInt32();
                int value = reader.ReadInt32();
                // A repeated container ID keeps its first balance. Later duplicates are read and
                // dropped.
                if (!SynchedIAPContainersMap.ContainsKey(key)) {
                    SynchedIAPContainersMap.Add(key, value);
                }
            }
        }
        // Not cleared first, so the saved modes are merged into the three default modes.
        int availableGameModesCount = reader.ReadInt32();
        for (int i = 0; i < availableGameModesCount; i++) {
            GameModes gameMode = (GameModes)reader.ReadByte();
            AvailableGameModes.Add(gameMode);
        }
        CompletedAdventureIDs.Clear();
        int completedAdventuresCount = reader.ReadInt32();
        for (int i = 0; i < completedAdventuresCount; i++) {
            int mapID = reader.ReadInt32();
            CompletedAdventureIDs.Add(mapID);
        }
        CompletedGlobalTaskIDs.Clear();
        int completedTaskCount = reader.ReadInt32();
        for (int i = 0; i < completedTaskCount; i++) {
            int taskID = reader.ReadInt32();
            CompletedGlobalTaskIDs.Add(taskID);
        }
        CompletedStoryQuestIDs.Clear();
        int completedQuestsCount = reader.ReadInt32();
        for (int i = 0; i < completedQuestsCount; i++) {
            int taskID = reader.ReadInt32();
            CompletedStoryQuestIDs.Add(taskID);
        }

        LearnedSkillIDs.Clear();
        int skillSetCount = reader.ReadInt32();
        for (int i = 0; i < skillSetCount; i++) {
            int skillID = reader.ReadInt32();
            LearnedSkillIDs.Add(skillID);
        }

        // Purchased characters (version 7) and purchased maps (version 8) stay empty when loading
        // older saves.
        if (curVersion >= 7) {
            PurchasedCharacterIDs.Clear();
            int purchasedCharCount = reader.ReadInt32();
            for (int i = 0; i < purchasedCharCount; i++) {
                int charID = reader.ReadInt32();
                PurchasedCharacterIDs.Add(charID);
            }
        }

        if (curVersion >= 8) {
            PurchasedMaps.Clear();
            int purchasedMapsCount = reader.ReadInt32();
            for (int i = 0; i < purchasedMapsCount; i++) {
                int mapID = reader.ReadInt32();
                PurchasedMaps.Add(mapID);
            }
        }

        ViewedTipTypes.Clear();
        int tipsCount = reader.ReadInt32();
        for (int i = 0; i < tipsCount; i++) {
            Tips tip = (Tips)reader.ReadByte();
            ViewedTipTypes.Add(tip);
        }

        // From version 15, every mode's block is read in dictionary order. Versions 6 to 14 had no
        // tutorial block, so TUTORIAL keeps its fresh data.
        if (curVersion >= 6) {
            foreach (KeyValuePair<GameModes, GlobalModeData> kvPair in ModesData) {
                if (curVersion < 15 && kvPair.Key == GameModes.TUTORIAL) {
                    continue;
                }
                kvPair.Value.Load(reader);
            }
        } else {
            // Saves below version 6 stored exactly three mode blocks, in the order ADVENTURE,
            // STORY, SURVIVAL.
            instance.ModesData[GameModes.ADVENTURE].Load(reader);
            instance.ModesData[GameModes.STORY].Load(reader);
            instance.ModesData[GameModes.SURVIVAL].Load(reader);
        }
    }
    #endregion
}
