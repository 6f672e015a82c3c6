/*
 * Keeps the NPC records by ID in one shared instance, which is filled on first use of S by handing
 * itself to Useful.LoadUpdatableData; Reload refills the instance if it already exists. Save
 * writes a version byte, the count and then each record, and Load reads that layout back.
 */
using System.IO;
using System.Collections.Generic;

public class NPCsManager : ISerializable
{
    private static NPCsManager instance = null;
    public static NPCsManager S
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
        instance = new NPCsManager();
        instance.LoadData();
    }

    private byte version;

    public Dictionary<int, NPCData> NPCsMap = new Dictionary<int, NPCData>();

    /// <summary>
    /// An unknown ID gives null, not an exception.
    /// </summary>
    public NPCData this[int npcID]
    {
        get
        {
            NPCData npc = null;
            return NPCsMap.TryGetValue(npcID, out npc) ? npc : null;
        }
    }

    private bool LoadData()
    {
        return Useful.LoadUpdatableData("NPCs", "Data", this);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(NPCsMap.Count);
        foreach (var kvp in NPCsMap)
            kvp.Value.Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVersion = reader.ReadByte();
        // The map is cleared first so that a reload replaces the old records rather than adding to
        // them.
        NPCsMap.Clear();
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            NPCData npc = new NPCData();
            npc.Load(reader);
            // Dictionary.Add throws on a repeated ID, so the stored records must have distinct
            // IDs.
            NPCsMap.Add(npc.ID, npc);
        }
    }
}
