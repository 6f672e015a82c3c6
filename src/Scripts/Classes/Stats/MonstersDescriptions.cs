/*
 * Keeps one shared table of monster descriptions keyed by integer ID, filled by loading the
 * Monsters data on first access to S. It also turns IDs into prefabs and finishes configuring
 * spawned monsters. Descriptions are serialized as a count followed by ID and description pairs,
 * each description writing its own part. GenerateMonsterById caches loaded prefabs per ID, and
 * CompleteMonsterSpawn then sets up an instance's CharacterDamage and, when asked, its BetterAI
 * aggression.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton, used to access data of all monsters, stored in Monsters.modd .
/// [~] USES CONSTANTS. Do not add inline data here.
/// </summary>
public class MonstersDescriptions : ISerializable
{
    private static MonstersDescriptions _S = null;
    /// <summary>
    /// This cache is static and Reload does not clear it, so an ID whose prefab is already cached
    /// keeps that prefab after a reload.
    /// </summary>
    private static Dictionary<int, GameObject> loadedMobResources = new Dictionary<int, GameObject>();
    public Dictionary<int, MonsterDescription> Descriptions = new Dictionary<int, MonsterDescription>();

    #region Get / Set
    public static MonstersDescriptions S
    {
        get
        {
            // The instance is created and loaded on first access. The LoadData result is not
            // checked, so S returns the instance even when loading reports false.
            if (_S == null) 
            { 
                _S = new MonstersDescriptions();
                _S.LoadData();
            }
            return _S; 
        }
    }

    /// <summary>
    /// Data stored by IDs may not override existing ones. 
    /// </summary>
    public bool AddDescription(int id, MonsterDescription desc)
    {
        if (!Descriptions.ContainsKey(id))
        {
            Descriptions.Add(id, desc);
            return true;
        }
        return false;
    }
    #endregion

    #region Load / Save
    /// <summary>
    /// Loads data from Monsters.modd.
    /// </summary>
    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Monsters", "Data", this, 0d);
    }

    public static void Reload()
    {
        if (_S == null) { _S = new MonstersDescriptions(); }
        // The table is cleared before loading because Load adds entries, and Dictionary.Add throws
        // on an ID that is already present.
        _S.Descriptions.Clear();
        _S.LoadData();
    }

    public void Save(System.IO.BinaryWriter writer)
    {
        int q = Descriptions.Count;
        writer.Write(q);
        foreach (var kvp in Descriptions)
        {
            writer.Write(kvp.Key);
            kvp.Value.Save(writer);
        }
    }

    public void Load(System.IO.BinaryReader reader)
    {
        // The read layout is an Int32 count, then for each entry an Int32 ID followed by one
        // description.
        int q = reader.ReadInt32();
        for (int i = 0; i < q; i++)
        {
            int key = reader.ReadInt32();
            MonsterDescription val = new MonsterDescription();
            val.Load(reader);
            Descriptions.Add(key, val);
        }
    }
    #endregion


    #region Get
    /// <summary>
    /// Get the data about monster by its ID.
    /// </summary>
    public MonsterDescription GetMonsterByID(int id)
    {
        MonsterDescription m;
        if (Descriptions.TryGetValue(id, out m)) { return m; }
        // An unknown ID logs an error and returns null instead of throwing.
        Debug.LogError("Unknown mob id: " + id.ToString() + " at ");
        return null;
    }

    public GameObject GenerateMonsterById(int id)
    {
        GameObject result;
        if (!loadedMobResources.TryGetValue(id, out result))
        {
            MonsterDescription md = GetMonsterByID(id);
            // Unknown IDs are not cached, so each later call repeats the lookup and logs again.
            if (md == null) { Debug.LogError("Could not spawn monster with nonexistent ID: " + id); return null; }
            result = ResourcesLoader.LoadGameObject("Monsters/" + md.PrefabName);
            loadedMobResources.Add(id, result);
        }
        return result;
    }

    public void CompleteMonsterSpawn(int id, GameObject go, float agression = 0f, HeardSoundData? soundAgressionData = null)
    {
        CharacterDamage cd = go.GetComponent<CharacterDamage>();
        // The ID is set before cd.Init() so that Init runs with this spawn's ID.
        cd.ID = id;
        cd.Init();
        // Aggression is added only when agression is positive, with the player's position as its
        // source. Sound data passed with zero aggression is ignored.
        if (agression > 0f)
        {
            BetterAI ai = go.GetComponent<BetterAI>();
            ai.AgressionProperties.JustAddAgression(agression, FPSPlayer.Instance.CachedTransform.position);
            if (soundAgressionData.HasValue)
            {
                ai.AgressionProperties.HearSound(soundAgressionData.Value);
            }
        }
    }
    #endregion
}
