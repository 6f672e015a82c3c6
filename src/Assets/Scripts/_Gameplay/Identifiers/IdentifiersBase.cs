/*
 * Provides the base for the ID-name tables. It holds a Dictionary from int ID to string. Load
 * fills it from a version byte, an entry count and that many key/string pairs, and Save writes the
 * same layout. LoadData passes this object to Useful.LoadUpdatableData under the name a subclass
 * returns from getStorageName. ReloadData clears first because Load only adds, and Dictionary.Add
 * throws on a key that is already present.
 */
using System.Collections.Generic;

using UnityEngine;

using System;
using System.IO;

public class IdentifiersBase : ISerializable
{
	public IdentifiersBase()
	{
	}

    protected virtual string getStorageName()
    {
        return string.Empty;
    }

    public void ReloadData()
    {
        IdentifiersMap.Clear();
        LoadData();
    }

    #region Main API
    /// <summary>
    /// An unknown ID yields an empty string, not null.
    /// </summary>
    public string GetValue(int ID)
    {
        string res = string.Empty;
        return IdentifiersMap.TryGetValue(ID, out res) ? res : string.Empty;
    }
    /// <summary>
    /// Returns the first match in dictionary enumeration order, or -1. A null value throws, since
    /// Equals is called on it.
    /// </summary>
    public int FindIDByValue(string value)
    {
        foreach (KeyValuePair<int, string> kv in IdentifiersMap)
        {
            if (value.Equals(kv.Value))
                return kv.Key;
        }
        return -1;
    }

    /// <summary>
    /// An empty map throws here, because Range(0, 0) returns 0 and list[0] is out of range.
    /// </summary>
    public int GetRandomID()
    {
        List<int> list = new List<int>(IdentifiersMap.Keys);
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
    #endregion

    protected bool LoadData()
    {
        string storageName = getStorageName();
        return Useful.LoadUpdatableData(storageName, "Data", this);
    }

#region ISerializable Members

    private byte version;
    public Dictionary<int, string> IdentifiersMap = new Dictionary<int, string>();

    public void Save(BinaryWriter writer)
	{
        writer.Write(version);
        writer.Write(IdentifiersMap.Count);
        foreach (KeyValuePair<int, string> kv in IdentifiersMap)
        {
            writer.Write(kv.Key);
            writer.Write(kv.Value);
        }
    }
	public void Load(BinaryReader reader)
	{
        byte loadedVersion = reader.ReadByte();
        int n = reader.ReadInt32();
		for(int i = 0; i < n; ++i)
		{
			int key = reader.ReadInt32();
            string value = reader.ReadString();
			IdentifiersMap.Add(key, value);
		}
	}
	#endregion
}
