/*
 * Holds one monster type's tunable stats, most of them as level-dependent values, reads and writes
 * them in a fixed binary order, and copies them onto a spawned monster's components. Save and Load
 * must walk the fields in exactly the same sequence, because the stream carries no field names or
 * tags. Each Init overload resolves every level-dependent value for one level and time byte and
 * writes the results into the AI, NPCAttack and CharacterDamage components. One overload targets
 * AI, the other BetterAI, which also receives explosion and building-aggression values. The
 * per-game-mode maps use the entry for the current mode and fall back to GameModes.NONE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Contains most of the data that monster/boss holds from Monsters.modd.
/// Needed for convenience MonstersDescriptions.S singleton works.
/// [~] USES CONSTANTS. Do not add inline data here.
/// </summary>
public class MonsterDescription : ISerializable
{
    #region DATA
    /// <summary>
    /// Each level-dependent field starts with the default given here until Load overwrites it in
    /// place. Init never reads these as single numbers; it resolves them through GetValue(level,
    /// time).
    /// </summary>
    public LevelDependentFloat ToMeleeRange = new LevelDependentFloat(20f);
    public LevelDependentFloat AttackRange = new LevelDependentFloat(20f);
    public LevelDependentFloat HearingRange = new LevelDependentFloat(30f);
    public LevelDependentFloat HearingMult = new LevelDependentFloat(1f);
    public LevelDependentFloat OnHitAgression = new LevelDependentFloat(20f);
    public LevelDependentFloat Inaccuracy = new LevelDependentFloat(0.6f);
    public LevelDependentFloat RangedInaccuracy = new LevelDependentFloat(0.6f);
    public LevelDependentFloat Damage = new LevelDependentFloat(10f);
    public LevelDependentFloat RangedDamage = new LevelDependentFloat(10f);
    public LevelDependentFloat ExplosionRadius = new LevelDependentFloat(0f);
    public LevelDependentFloat ExplosionDamage = new LevelDependentFloat(0f);
    /// <summary>
    /// MyType and RivalType are declared here but saved and loaded last, after IsInvincible, so the
    /// stream order does not follow the declaration order.
    /// </summary>
    public LevelDependentInt MyType = new LevelDependentInt(0);
    public LevelDependentInt RivalType = new LevelDependentInt(0);
    public LevelDependentFloat MinDamageDelta = new LevelDependentFloat(5f);
    public LevelDependentFloat MaxDamageDelta = new LevelDependentFloat(5f);
    public LevelDependentDamageType damageType = new LevelDependentDamageType(Debuffs.DamageType.PHYSICAL);
    public LevelDependentDamageType rangedDamageType = new LevelDependentDamageType(Debuffs.DamageType.PHYSICAL);
    public LevelDependentFloat HitPoints = new LevelDependentFloat(100f);
    public LevelDependentString SpawnsPrefab = new LevelDependentString(string.Empty);
    public LevelDependentFloat MinSeeingConeAngle = new LevelDependentFloat(20f);
    public LevelDependentFloat MaxSeeingConeAngle = new LevelDependentFloat(180f);
    public LevelDependentFloat BackstabConeAngle = new LevelDependentFloat(20f);
    public LevelDependentFloat BackstabMult = new LevelDependentFloat(3f);
    public LevelDependentFloat MinNoConeDist = new LevelDependentFloat(0f);
    public LevelDependentFloat MaxNoConeDist = new LevelDependentFloat(0f);
    public LevelDependentFloat BuildingsAgression = new LevelDependentFloat(0f);
    public LevelDependentFloat BuildingsRange = new LevelDependentFloat(0f);
    /// <summary>
    /// Both maps are keyed by game mode. Init uses the current mode's entry and otherwise the
    /// GameModes.NONE entry, so loaded data must hold a NONE entry for every mode it leaves out, or
    /// the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<GameModes, int> SkillPointsMap = new Dictionary<GameModes, int>();
    public Dictionary<GameModes, int> DropListsMap = new Dictionary<GameModes, int>();
    /// <summary>
    /// Entries arrive only through AddMod or Load. Init resolves each one to a plain float for the
    /// spawn's level and time.
    /// </summary>
    public Dictionary<Debuffs.DamageType, LevelDependentFloat> DamageMods = new Dictionary<Debuffs.DamageType, LevelDependentFloat>();
    /// <summary>
    /// A capacity of 1 is only the starting size; the list grows as Load adds IDs.
    /// </summary>
    public List<int> LearnedRecipeIDs = new List<int>(1);
    /// <summary>
    /// Serialized as a single byte, so the enum values written must fit in 0–255.
    /// </summary>
    public MobFamilyTypes MobFamilyType;
    public string IconName = string.Empty;
    public string PrefabName = string.Empty; // the exact name of the prefab
    public float Mass = 1f;
    public float StandaloneBuildDamageMultiplier = 1f;
    public float DropRadius;
    public float TTL;
    public bool IsAggressive = true;
    public bool IsProgressBarAllowed;
    public bool IsInvincible;
    #endregion

    #region Get / Set
    /// <summary>
    /// Data stored by damage type may not override existing ones. Provide unique key.
    /// </summary>
    public bool AddMod(Debuffs.DamageType key, LevelDependentFloat val)
    {
        // When the damage type is already a key, the first modifier stays and the call returns
        // false. A second call with the same type therefore changes nothing.
        if (DamageMods.ContainsKey(key)) { return false; }
        DamageMods.Add(key, val);
        return true;
    }
    #endregion


    #region Serialization
    /// <summary>
    /// Writes the 25 level-dependent values first, each through its own Save, then the two mode
    /// maps, the damage modifiers, the recipe IDs and the plain fields, and finally MyType and
    /// RivalType. Load reads in this same order, so adding, removing or reordering a field means
    /// changing both methods together, and data written with the old layout will no longer read
    /// correctly.
    /// </summary>
    public void Save(System.IO.BinaryWriter writer)
    {
        this.ToMeleeRange.Save(writer);
        this.AttackRange.Save(writer);
        this.HearingRange.Save(writer);
        this.HearingMult.Save(writer);
        this.OnHitAgression.Save(writer);
        this.Inaccuracy.Save(writer);
        this.RangedInaccuracy.Save(writer);
        this.Damage.Save(writer);
        this.RangedDamage.Save(writer);
        this.ExplosionRadius.Save(writer);
        this.ExplosionDamage.Save(writer);
        this.MinDamageDelta.Save(writer);
        this.MaxDamageDelta.Save(writer);
        this.damageType.Save(writer);
        this.rangedDamageType.Save(writer);
        this.HitPoints.Save(writer);
        this.SpawnsPrefab.Save(writer);
        this.MinSeeingConeAngle.Save(writer);
        this.MaxSeeingConeAngle.Save(writer);
        this.BackstabConeAngle.Save(writer);
        this.BackstabMult.Save(writer);
        this.MinNoConeDist.Save(writer);
        this.MaxNoConeDist.Save(writer);
        this.BuildingsAgression.Save(writer);
        this.BuildingsRange.Save(writer);
        // Each map is written as an Int32 count followed by pairs of a one-byte key and an Int32
        // value. A map with 2 entries therefore takes 4 + 2 × (1 + 4) = 14 bytes. Because keys are
        // cast to byte, a GameModes value above 255 would be written truncated.
        writer.Write(SkillPointsMap.Count);
        foreach (KeyValuePair<GameModes, int> entry in SkillPointsMap)
        {
            writer.Write((byte)entry.Key);
            writer.Write(entry.Value);
        }
        writer.Write(DropListsMap.Count);
        foreach (KeyValuePair<GameModes, int> entry in DropListsMap)
        {
            writer.Write((byte)entry.Key);
            writer.Write(entry.Value);
        }
        // Damage modifiers are written as an Int32 count, then for each entry a one-byte damage
        // type followed by that modifier's own serialized form.
        int q = DamageMods.Count;
        writer.Write(q);
        foreach (var kvp in DamageMods)
        {
            writer.Write((byte)kvp.Key);
            kvp.Value.Save(writer);
        }
        // Recipe IDs are written as an Int32 count followed by each ID as an Int32, in list order.
        writer.Write(LearnedRecipeIDs.Count);
        for (int i = 0; i < LearnedRecipeIDs.Count; i++)
        {
            writer.Write(LearnedRecipeIDs[i]);
        }
        writer.Write((byte)MobFamilyType);
        // BinaryWriter length-prefixes strings, which is what ReadString in Load expects. A null
        // name would throw here, which is why both fields default to string.Empty.
        writer.Write(IconName);
        writer.Write(PrefabName);
        writer.Write(Mass);
        writer.Write(StandaloneBuildDamageMultiplier);
        writer.Write(DropRadius);
        writer.Write(TTL);
        // The three flags take one byte each, in the order progress bar, aggressive, invincible.
        // This differs from their declaration order, and Load reads them in this same order.
        writer.Write(IsProgressBarAllowed);
        writer.Write(IsAggressive);
        writer.Write(IsInvincible);
        this.MyType.Save(writer);
        this.RivalType.Save(writer);
    }

    /// <summary>
    /// Mirrors Save step for step. The level-dependent fields are overwritten in place through
    /// their own Load, and the collections are rebuilt from their stored counts. A stream written
    /// with a different layout will misread values or hit EndOfStreamException.
    /// </summary>
    public void Load(System.IO.BinaryReader reader)
    {
        this.ToMeleeRange.Load(reader);
        this.AttackRange.Load(reader);
        this.HearingRange.Load(reader);
        this.HearingMult.Load(reader);
        this.OnHitAgression.Load(reader);
        this.Inaccuracy.Load(reader);
        this.RangedInaccuracy.Load(reader);
        this.Damage.Load(reader);
        this.RangedDamage.Load(reader);
        this.ExplosionRadius.Load(reader);
        this.ExplosionDamage.Load(reader);
        this.MinDamageDelta.Load(reader);
        this.MaxDamageDelta.Load(reader);
        this.damageType.Load(reader);
        this.rangedDamageType.Load(reader);
        this.HitPoints.Load(reader);
        this.SpawnsPrefab.Load(reader);
        this.MinSeeingConeAngle.Load(reader);
        this.MaxSeeingConeAngle.Load(reader);
        this.BackstabConeAngle.Load(reader);
        this.BackstabMult.Load(reader);
        this.MinNoConeDist.Load(reader);
        this.MaxNoConeDist.Load(reader);
        this.BuildingsAgression.Load(reader);
        this.BuildingsRange.Load(reader);
        // Clearing first makes Load replace the map instead of extending it. A key that repeats
        // within the stream makes Add throw ArgumentException.
        SkillPointsMap.Clear();
        int sc = reader.ReadInt32();
        for (int i = 0; i < sc; i++)
        {
            GameModes key = (GameModes)reader.ReadByte();
            int val = reader.ReadInt32();
            SkillPointsMap.Add(key, val);
        }
        DropListsMap.Clear();
        int dc = reader.ReadInt32();
        for (int i = 0; i < dc; i++)
        {
            GameModes key = (GameModes)reader.ReadByte();
            int val = reader.ReadInt32();
            DropListsMap.Add(key, val);
        }
        // Each modifier is read into a fresh LevelDependentFloat whose constructor value is then
        // replaced by its Load. Add throws ArgumentException if the damage type is already a key
        // in DamageMods.
        int q = reader.ReadInt32();
        for (int i = 0; i < q; i++)
        {
            Debuffs.DamageType ktype = (Debuffs.DamageType)reader.ReadByte();
            LevelDependentFloat val = new LevelDependentFloat(0);
            val.Load(reader);
            DamageMods.Add(ktype, val);
        }
        // The recipe list is replaced as a whole. Duplicate IDs in the stream are kept as they
        // are, because it is a list.
        LearnedRecipeIDs.Clear();
        int o = reader.ReadInt32();
        for (int i = 0; i < o; i++)
        {
            int id = reader.ReadInt32();
            LearnedRecipeIDs.Add(id);
        }

        // The byte is cast back to the enum without a range check, so any byte value is accepted.
        this.MobFamilyType = (MobFamilyTypes)reader.ReadByte();
        this.IconName = reader.ReadString();
        this.PrefabName = reader.ReadString();
        this.Mass = reader.ReadSingle();
        this.StandaloneBuildDamageMultiplier = reader.ReadSingle();
        this.DropRadius = reader.ReadSingle();
        this.TTL = reader.ReadSingle();
        this.IsProgressBarAllowed = reader.ReadBoolean();
        this.IsAggressive = reader.ReadBoolean();
        this.IsInvincible = reader.ReadBoolean();
        // MyType and RivalType are read last to match their position in Save.
        this.MyType.Load(reader);
        this.RivalType.Load(reader);
    }
    #endregion

    /// <summary>
    /// Sets all collected parameters to the components. For old monster.
    /// </summary>
    /// <param name="time">Time of setup. One of constants TimeOfDay.</param>
    /// <param name="level">Level of setup.</param>
    /// <param name="ai">Reference to monster's AI component.</param>
    /// <param name="npcAttack">Reference to monster's NPC attack component.</param>
    /// <param name="cd">Reference to monster's CharacterDamage component.</param>
    public void Init(byte time, int level, AI ai, NPCAttack npcAttack, CharacterDamage cd)
    {
        // Every level-dependent value is resolved with the same level and time pair, so one call
        // fixes this spawn's stats. This AI overload sets no explosion or building values.
        ai.MyMobType = MyType.GetValue(level, time);
        ai.EnemyType = RivalType.GetValue(level, time);
        ai.toMeleeRange = ToMeleeRange.GetValue(level, time);
        ai.attackRange = AttackRange.GetValue(level, time);
        ai.HearingRange = HearingRange.GetValue(level, time);
        ai.HearingMult = HearingMult.GetValue(level, time);
        ai.OnHitAgresstion = OnHitAgression.GetValue(level, time);
        // Mass, like StandaloneBuildDamageMultiplier and the flags further down, is a plain field
        // and is copied without regard to level or time.
        ai.Mass = Mass;
        ai.MinSeeingCone = MinSeeingConeAngle.GetValue(level, time);
        ai.MaxSeeingCone = MaxSeeingConeAngle.GetValue(level, time);
        ai.MinNoConeRadius = MinNoConeDist.GetValue(level, time);
        ai.MaxNoConeRadius = MaxNoConeDist.GetValue(level, time);
        npcAttack.inaccuracy = Inaccuracy.GetValue(level, time);
        npcAttack.RangedInaccuracy = RangedInaccuracy.GetValue(level, time);
        npcAttack.damage = Damage.GetValue(level, time);
        npcAttack.rangedDamage = RangedDamage.GetValue(level, time);
        npcAttack.minDamageDelta = MinDamageDelta.GetValue(level, time);
        npcAttack.maxDamageDelta = MaxDamageDelta.GetValue(level, time);
        npcAttack.damageType = damageType.GetValue(level, time);
        npcAttack.rangedDamageType = rangedDamageType.GetValue(level, time);
        npcAttack.StandaloneBuildDamageMultiplier = StandaloneBuildDamageMultiplier;
        cd.defaultHitPoints = HitPoints.GetValue(level, time);
        cd.DropsPrefab = SpawnsPrefab.GetValue(level, time);
        cd.BackstabAngle = BackstabConeAngle.GetValue(level, time);
        cd.BackstabMult = BackstabMult.GetValue(level, time);
        cd.MobFamilyType = this.MobFamilyType;
        cd.IsProgressBarAllowed = this.IsProgressBarAllowed;
        cd.IsAggressive = this.IsAggressive;
        cd.IsInvincible = this.IsInvincible;
        cd.DropRadius = this.DropRadius;
        cd.TTL = this.TTL;
        // The current game mode's entry is used when it exists, and the GameModes.NONE entry
        // otherwise. For example, if the map holds only NONE→3, every mode yields 3. If it holds
        // neither key, the indexer throws KeyNotFoundException.
        cd.DropListID = this.DropListsMap[this.DropListsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.NONE];
        cd.skillPoints = this.SkillPointsMap[this.SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.NONE];
        // Clearing first keeps modifiers from an earlier Init on the same component from carrying
        // over. Each modifier is then resolved to a float for this level and time.
        cd.DamageModificators.Clear();
        foreach (var kvp in this.DamageMods)
        {
            cd.DamageModificators.Add(kvp.Key, kvp.Value.GetValue(level, time));
        }
        cd.LearnedRecipeIDs = this.LearnedRecipeIDs;
    }

    /// <summary>
    /// Sets all collected parameters to the components.
    /// </summary>
    /// <param name="time">Time of setup. One of constants TimeOfDay.</param>
    /// <param name="level">Level of setup.</param>
    /// <param name="ai">Reference to monster's BetterAI component.</param>
    /// <param name="npcAttack">Reference to monster's NPC attack component.</param>
    /// <param name="cd">Reference to monster's CharacterDamage component.</param>
    public void Init(byte time, int level, BetterAI ai, NPCAttack npcAttack, CharacterDamage cd)
    {
        // Uses the same sources as the AI overload but writes into BetterAI's vision and
        // aggression groups. Here AttackRange feeds visionRange, and ToMeleeRange is not applied.
        ai.MyMobType = MyType.GetValue(level, time);
        ai.EnemyType = RivalType.GetValue(level, time);
        ai.VisionProperties.visionRange = AttackRange.GetValue(level, time);
        ai.AgressionProperties.HearingRange = HearingRange.GetValue(level, time);
        ai.AgressionProperties.SoundHearingMod = HearingMult.GetValue(level, time);
        ai.AgressionProperties.OnHitAgression = OnHitAgression.GetValue(level, time);
        ai.VisionProperties.MinVisionCone = MinSeeingConeAngle.GetValue(level, time);
        ai.VisionProperties.MaxVisionCone = MaxSeeingConeAngle.GetValue(level, time);
        ai.VisionProperties.MinNoConeRadius = MinNoConeDist.GetValue(level, time);
        ai.VisionProperties.MaxNoConeRadius = MaxNoConeDist.GetValue(level, time);
        // The explosion values default to 0 through the field initializers unless the loaded data
        // sets them.
        ai.Kamikaze.ExplosionRadius = ExplosionRadius.GetValue(level, time);
        ai.Kamikaze.ExplosionDamage = ExplosionDamage.GetValue(level, time);
        ai.AgressionProperties.BuildingsAgression = BuildingsAgression.GetValue(level, time);
        // The range is stored squared. For example, a BuildingsRange of 5 gives a
        // BuildingsSqrRange of 25, and the default 0 gives 0.
        float buildingRange = BuildingsRange.GetValue(level, time);
        ai.AgressionProperties.BuildingsSqrRange = buildingRange * buildingRange;
        npcAttack.inaccuracy = Inaccuracy.GetValue(level, time);
        npcAttack.RangedInaccuracy = RangedInaccuracy.GetValue(level, time);
        npcAttack.damage = Damage.GetValue(level, time);
        npcAttack.rangedDamage = RangedDamage.GetValue(level, time);
        npcAttack.minDamageDelta = MinDamageDelta.GetValue(level, time);
        npcAttack.maxDamageDelta = MaxDamageDelta.GetValue(level, time);
        npcAttack.damageType = damageType.GetValue(level, time);
        npcAttack.rangedDamageType = rangedDamageType.GetValue(level, time);
        npcAttack.StandaloneBuildDamageMultiplier = StandaloneBuildDamageMultiplier;
        cd.defaultHitPoints = HitPoints.GetValue(level, time);
        cd.DropsPrefab = SpawnsPrefab.GetValue(level, time);
        cd.BackstabAngle = BackstabConeAngle.GetValue(level, time);
        cd.BackstabMult = BackstabMult.GetValue(level, time);
        cd.MobFamilyType = this.MobFamilyType;
        cd.IsProgressBarAllowed = this.IsProgressBarAllowed;
        cd.IsAggressive = this.IsAggressive;
        cd.IsInvincible = this.IsInvincible;
        cd.DropRadius = this.DropRadius;
        cd.TTL = this.TTL;
        // Uses the same current-mode-or-NONE lookup as the AI overload, with the same
        // KeyNotFoundException when both keys are missing.
        cd.DropListID = this.DropListsMap[this.DropListsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.NONE];
        cd.skillPoints = this.SkillPointsMap[this.SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.NONE];
        cd.DamageModificators.Clear();
        foreach (var kvp in this.DamageMods)
        {
            cd.DamageModificators.Add(kvp.Key, kvp.Value.GetValue(level, time));
        }
        cd.LearnedRecipeIDs = this.LearnedRecipeIDs;
    }
}
