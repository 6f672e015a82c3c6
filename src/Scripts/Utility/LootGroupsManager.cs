/*
 * Lazily creates one shared instance that loads the loot groups through Useful.LoadUpdatableData
 * and looks them up by group ID. Reload loads again into the same instance, and Load clears the
 * map first, so the new data replaces the old.
 */
using System.Collections.Generic;
using System.IO;

public class LootGroupsManager : ISerializable
{
    byte version;

    private static LootGroupsManager _S = null;
    public static LootGroupsManager S
    {
        get
        {
            if (_S == null)
            {
                _S = new LootGroupsManager();
                _S.LoadData();
            }

            return _S;
        }
    }

    public static void Reload()
    {
        if (_S == null)
            _S = new LootGroupsManager();

        _S.LoadData();
    }

    public Dictionary<int, LootGroup> LootGroupsMap = new Dictionary<int, LootGroup>();

    bool LoadData()
    {
        return Useful.LoadUpdatableData("LootGroups", "Data", this);
    }

    public LootGroup GetLootGroup(int id)
    {
        LootGroup group;
        return LootGroupsMap.TryGetValue(id, out group) ? group : null;
    }

    public bool CheckIfContains(int id, int itemID)
    {
        LootGroup group = GetLootGroup(id);
        // False both for an unknown group and for a group with no variant of that entity ID.
        return group != null && group.GetSpecificVariant(itemID) != null;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(LootGroupsMap.Count);
        foreach (var pair in LootGroupsMap)
        {
            // Each group is written after its key, and Load reads them back in that order.
            // Dictionary.Add throws on a repeated key.
            writer.Write(pair.Key);
            pair.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        LootGroupsMap.Clear();

        var ver = reader.ReadByte();

        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            int key = reader.ReadInt32();
            LootGroup group = new LootGroup();
            group.Load(reader);
            LootGroupsMap.Add(key, group);
        }
    }
}
