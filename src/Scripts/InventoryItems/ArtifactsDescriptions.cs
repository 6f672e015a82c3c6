/*
 * Loads every artifact description on the first use of S, or again on Reload, and indexes them by
 * artifact ID. Each saved entry starts with the artifact's TypeIndex. Load passes it to
 * ItemsFactory to create the item before that item reads its own fields. The map key is then taken
 * from the loaded item's ID, not stored separately.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ArtifactsDescriptions : ISerializable
{
    private static ArtifactsDescriptions instance = null;
    public static ArtifactsDescriptions S
    {
        get
        {
            if (instance == null)
                createInstance();
            return instance;
        }
    }

    public static void Reload()
    {
        if (instance != null)
            instance.LoadData();
        else
            createInstance();
    }

    private static void createInstance()
    {
        instance = new ArtifactsDescriptions();
        instance.LoadData();
    }

    private byte version;

    public Dictionary<int, ArtifactItem> ArtifactsMap = new Dictionary<int, ArtifactItem>();

    private bool LoadData()
    {
        return Useful.LoadUpdatableData("Artifacts", "Data", this);
    }

    public ArtifactItem GetItemByID(int id)
    {
        ArtifactItem artifact = null;
        // Returns null for an unknown ID, while GetItemPrefabByID returns an empty string in that
        // case.
        return ArtifactsMap.TryGetValue(id, out artifact) ? artifact : null;
    }

    public string GetItemPrefabByID(int id)
    {
        ArtifactItem artifact = null;
        return ArtifactsMap.TryGetValue(id, out artifact) ? artifact.PrefabName : string.Empty;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ArtifactsMap.Count);
        foreach (var kvp in ArtifactsMap)
        {
            writer.Write(kvp.Value.TypeIndex);
            kvp.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVersion = reader.ReadByte();
        // The map is cleared first, so a Reload replaces the old entries instead of adding to
        // them.
        ArtifactsMap.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            int typeIndex = reader.ReadInt32();
            ArtifactItem artifact = (ArtifactItem)ItemsFactory.CreateItem(Item.Types.ARTIFACT, typeIndex);
            artifact.Load(reader);
            // Dictionary.Add throws if two loaded artifacts share an ID.
            ArtifactsMap.Add(artifact.ID, artifact);
        }
    }
}
