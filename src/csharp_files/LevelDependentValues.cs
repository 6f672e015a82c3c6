/*
 * Values that vary with a level and are scaled by a time-dependent multiplier. They are parsed
 * from spreadsheet cell text and stored in a binary form. The generic base keeps a default plus
 * parallel lists of inclusive level ranges and values. GetValue picks the value for a level and
 * combines it with Multiplicator's value for a time byte through the subclass's Multiply.
 * Subclasses supply parsing, multiplication and value I/O for float, damage type, int and string.
 * Only the float version really multiplies; the others return the level value unchanged. Each
 * subclass constructor creates Multiplicator, which GetValue, Save and Load dereference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Debuffs;
using System.IO;

public abstract class LevelDependentValue<T1, T2> where T2 : TimeDependentValue<T1>, new()
{
    public T1 DefaultValue = default(T1);
    /// <summary>
    /// StartLevel, EndLevel and Value are parallel: index i in each describes one range, so they
    /// must always grow and shrink together.
    /// </summary>
    public List<int>  StartLevel = new List<int>();
    public List<int>  EndLevel = new List<int>();
    public List<T1>   Value = new List<T1>();
    public T2 Multiplicator;

    protected LevelDependentValue() {}

    public abstract bool TryParse(string val, out T1 res);
    public abstract T1 Multiply(T1 a, T1 b);
    public abstract void WriteValue(T1 val, BinaryWriter writer);
    public abstract T1 ReadValue(BinaryReader reader);

    /// <summary>
    /// Always 0. It is written as the first byte by Save and read back by Load.
    /// </summary>
    protected byte version { get { return 0; } }
    /*
    * Value format for cell use = value1, start-end: value2, start-end: value3 ... (Time dependent part)
    *   where value is type field value, start - min level at which value2 will be assigned, end - max level
    */
    public T1 GetValue(int level, byte time)
    {
        T1 result = DefaultValue;
        for (int i = 0; i < Value.Count; ++i)
        {
            // Ranges are checked in order and the last match wins. Example: a default of 1 with
            // ranges 1-5:2 and 3-10:4 gives 2 at level 2, 4 at level 4 and 1 at level 11.
            if (StartLevel[i] <= level && level <= EndLevel[i])
            {
                result = Value[i];
            }
        }

        // Even the default passes through Multiply, so for floats a multiplier of 2 turns 2.5 into
        // 5.
        result = Multiply(result, Multiplicator.GetValue(time));
        return result;
    }

    public bool ParseXLSCell(string cell)
    {
        // Example: "10, 1-5: 20, 6-10: 30 (x)" splits into "10, 1-5: 20, 6-10: 30 " and "x)". Only
        // the text before the first ')' in the second piece goes to Multiplicator, and any further
        // '(' pieces are ignored.
        string[] flds = cell.Split('(');
        int len = flds.Length;
        if (len < 1)
        {
            Debug.LogError("Cell does not contain any data. " + cell);
        }

        string mainVal = flds[0];
        if (len > 1)
        {
            string timeDependentPart = string.Empty;

            int index = flds[1].IndexOf(')');
            if (index < 0)
            {
                Debug.LogError("Wrong time description. You forgot )");
                return false;
            }
            else
            {
                timeDependentPart = flds[1].Substring(0, index).Trim();
            }

            if (!Multiplicator.ParseXLSCell(timeDependentPart))
            {
                Debug.LogError("Parsing time dependent part failed. String: " + timeDependentPart);
                return false;
            }
        }

        // Parsing level dependent part
        string[] mainFlds = mainVal.Split(',');
        len = mainFlds.Length;
        // TryParse writes DefaultValue directly, so a failed parse still overwrites it with the
        // out value.
        if (!TryParse(mainFlds[0].Trim(), out DefaultValue))
        {
            Debug.LogError("Cell does not contain default value or it is wrong on level data. " + cell);
            return false;
        }
        for (int i = 1; i < len; ++i)
        {
            string[] stl = mainFlds[i].Trim().Split(':');
            // Each remaining field must have the form start-end: value. A missing or extra ':' or
            // '-' fails the whole cell.
            string[] levelRange = stl[0].Trim().Split('-');
            if (levelRange.Length != 2 || stl.Length != 2)
            {
                Debug.LogError("Wrong level dependent data format: " + mainFlds[i]);
                return false;
            }
            int start;
            // Negative levels are rejected. A start greater than the end is accepted, but such a
            // range never matches in GetValue.
            if (!int.TryParse(levelRange[0].Trim(), out start) || start < 0)
            {
                Debug.LogError("Wrong start level value: " + levelRange[0]);
                return false;
            }
            int end;
            if (!int.TryParse(levelRange[1].Trim(), out end) || end < 0)
            {
                Debug.LogError("Wrong end level value: " + levelRange[1]);
                return false;
            }
            T1 val;
            if (!TryParse(stl[1].Trim(), out val))
            {
                Debug.LogError("Wrong field value at level data: " + stl[1]);
                return false;
            }
            // A range is appended only after all three of its parts parse, which keeps the lists
            // parallel. New ranges are added after any already present.
            StartLevel.Add(start);
            EndLevel.Add(end);
            Value.Add(val);
        }

        return true;
    }

    public void Save(BinaryWriter writer)
    {
        // The layout is: version, multiplier data, default, range count as a 32-bit integer, then
        // start, end and value for each range. Load must read in exactly this order.
        writer.Write(version);

        Multiplicator.Save(writer);

        WriteValue(DefaultValue, writer);
        int valCnt = Value.Count;
        writer.Write(valCnt);
        for (int i = 0; i < Value.Count; ++i)
        {
            writer.Write(StartLevel[i]);
            writer.Write(EndLevel[i]);
            WriteValue(Value[i], writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        // Clears the lists first, so loading replaces the ranges rather than appending to them.
        StartLevel.Clear();
        EndLevel.Clear();
        Value.Clear();
        byte version = reader.ReadByte();
        Multiplicator.Load(reader);

        DefaultValue = ReadValue(reader);
        int valCnt = reader.ReadInt32();
        for (int i = 0; i < valCnt; ++i)
        {
            int start = reader.ReadInt32();
            int end = reader.ReadInt32();
            var val = ReadValue(reader);
            StartLevel.Add(start);
            EndLevel.Add(end);
            Value.Add(val);
        }
    }
}

public class LevelDependentFloat : LevelDependentValue<float, TimeDependentFloat>
{
    public LevelDependentFloat(float val)
    {
        DefaultValue = val;
        Multiplicator = new TimeDependentFloat(1.0f);
    }

    public override bool TryParse(string val, out float res)
    {
        // Invariant culture keeps '.' as the decimal point whatever the system locale.
        return float.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out res);
    }

    public override float Multiply(float a, float b)
    {
        return a * b;
    }

    public override void WriteValue(float val, BinaryWriter writer)
    {
        writer.Write(val);
    }

    public override float ReadValue(BinaryReader reader)
    {
        return reader.ReadSingle();
    }
}

public class LevelDependentDamageType : LevelDependentValue<Debuffs.DamageType, TimeDependentDamageType>
{
    public LevelDependentDamageType(Debuffs.DamageType val)
    {
        DefaultValue = val;
        Multiplicator = new TimeDependentDamageType();
    }

    public override bool TryParse(string val, out Debuffs.DamageType res)
    {
        try
        {
            // Enum.Parse here is case-sensitive and also accepts numeric strings.
            res = (Debuffs.DamageType)Enum.Parse(typeof(Debuffs.DamageType), val);
        }
        catch (ArgumentException)
        {
            // A name that is not a member falls back to NOTYPE and fails the parse.
            res = DamageType.NOTYPE;
            return false;
        }

        return true;
    }

    public override void WriteValue(Debuffs.DamageType val, BinaryWriter writer)
    {
        // Stored as one byte, so only members whose values fit in a byte round-trip unchanged.
        writer.Write((byte)val);
    }

    public override Debuffs.DamageType ReadValue(BinaryReader reader)
    {
        return (Debuffs.DamageType)reader.ReadByte();
    }

    public override Debuffs.DamageType Multiply(Debuffs.DamageType a, Debuffs.DamageType b)
    {
        // The time multiplier is ignored, so the time-dependent part never changes a damage type.
        return a;
    }
}

public class LevelDependentInt : LevelDependentValue<int, TimeDependentInt>
{
    /// <summary>
    /// Optional name table. When it is set, TryParse accepts names instead of numbers.
    /// </summary>
    public List<string>   StrsToIDs;
    public List<int>      IDsThemselves;

    public LevelDependentInt(int val)
    {
        DefaultValue = val;
        Multiplicator = new TimeDependentInt();
    }

    /*
    * Identifiers suppose substituting all string constants to whatever you need. For example, Mobs settings can contain
    *   numeric IDs, and LevelDependentInt containes List with strings representing Mobs names. So, by adding list
    *   of strings or identifiers, we can substitute names to their assigned values, so we can get ors from TryParse method
    *   them instead of names in LevelDependent classes.
    * Substituting can be 1:1 - then only identifiers should be specified. If you specify not only identifiers but also
    *   IDs, function will do following: search for IDs by strings equality match; after finding one, it will take id on position id in 
    *   IDs and assign it to res.
    */
    public override bool TryParse(string val, out int res)
    {
        if (StrsToIDs == null)
        {
            return int.TryParse(val, out res);
        }
        else
        {
            // Example: StrsToIDs {"Wolf", "Bear"} maps "Bear" to index 1. With IDsThemselves {10,
            // 20} the result becomes 20; without it, it stays 1. An unknown name, or an index past
            // the end of IDsThemselves, fails.
            res = StrsToIDs.IndexOf(val);
            if (res < 0) return false;
            if (IDsThemselves != null)
            {
                if (IDsThemselves.Count > res)
                {
                    res = IDsThemselves[res];
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }

    public override void WriteValue(int val, BinaryWriter writer)
    {
        writer.Write(val);
    }

    public override int ReadValue(BinaryReader reader)
    {
        return reader.ReadInt32();
    }

    public override int Multiply(int a, int b)
    {
        // Integer values ignore the time multiplier and return the level value as is.
        return a;
    }
}

public class LevelDependentString : LevelDependentValue<string, TimeDependentString>
{
    /// <summary>
    /// Optional validator. Empty strings pass without it being called.
    /// </summary>
    public StringChecker Checker;

    public LevelDependentString(string val)
    {
        DefaultValue = val;
        Multiplicator = new TimeDependentString();
    }

    public override bool TryParse(string val, out string res)
    {
        // The trimmed text is returned even when the check fails.
        res = val.Trim();
        return Checker == null || res == string.Empty || Checker(res);
    }

    public override void WriteValue(string val, BinaryWriter writer)
    {
        // BinaryWriter writes a length prefix that ReadString reads back.
        writer.Write(val);
    }

    public override string ReadValue(BinaryReader reader)
    {
        return reader.ReadString();
    }

    public override string Multiply(string a, string b)
    {
        // Strings ignore the time multiplier and return the level value unchanged.
        return a;
    }
}
