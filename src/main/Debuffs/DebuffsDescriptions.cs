/*
 * Holds template effects keyed by integer ID, loaded lazily into one shared instance and handed
 * out as clones. Save writes a version byte and a count, then each key followed by its effect in
 * BaseDebuff's typed format, and Load reads the same layout back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Debuffs;

public class DebuffsDescriptions : ISerializable
{
    public Dictionary<int, BaseDebuff> Descriptions = new Dictionary<int,BaseDebuff>();
    /// <summary>
    /// Created and filled on first access to S; Reload reuses it and loads again.
    /// </summary>
    private static DebuffsDescriptions _S = null;
    public static DebuffsDescriptions S
    {
        get
        {
            if (_S == null)
            {
                _S = new DebuffsDescriptions();
                _S.LoadData();
            }
            return _S;
        }
    }
    /// <summary>
    /// Must stay a byte, since Save writes it with Write(byte) and Load reads it with ReadByte.
    /// </summary>
    private byte version { get { return 0; } }
    public static void Reload()
    {
        if (_S == null)
        {
            _S = new DebuffsDescriptions();
        }
        _S.LoadData();
    }

    /// <summary>
    /// Returns false and keeps the existing template when the key is already taken.
    /// </summary>
    public bool AddDescription(int key, BaseDebuff val)
    {
        if (Descriptions.ContainsKey(key))
        {
            return false;
        }
        Descriptions.Add(key, val);
        return true;
    }

    public BaseDebuff GetDebuffByID(int id)
    {
        if (Descriptions.ContainsKey(id))
        {
            // A clone is returned so callers can change it without touching the template. A
            // missing ID logs an error and returns null, which ApplyDebuff rejects with WTF.
            return Descriptions[id].Clone();
        }
        Debug.LogError("Debuff with id " + id.ToString() + " not found");
        return null;
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Debuffs", "Data", this);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        int count = Descriptions.Count;
        writer.Write(count);
        foreach(KeyValuePair<int, BaseDebuff> pair in Descriptions)
        {
            writer.Write(pair.Key);
            BaseDebuff.SaveDebuffToFile(pair.Value,writer);
        }
    }
    public void Load(BinaryReader reader)
    {
        // Cleared first, so a load replaces all templates; a key repeated in the stream makes
        // Dictionary.Add throw.
        Descriptions.Clear();
        byte lversion = reader.ReadByte();
        int tCount = reader.ReadInt32();
        for (int i = 0; i < tCount; i++)
        {
            int key = reader.ReadInt32();
            BaseDebuff d = BaseDebuff.LoadDebuffFromFile(reader);
            Descriptions.Add(key, d);
        }
    } 
}
