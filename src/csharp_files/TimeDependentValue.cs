/*
 * Holds a value that varies by hour, kept as three parallel lists of start, end and value.
 * ParseXLSCell fills them from a spreadsheet cell, and Save and Load write and read them in
 * binary. Subclasses supply parsing and encoding of T through the three abstract methods. GetValue
 * checks every range and returns the last match, or DefaultValue if none matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

// A value that depends on the hour of the day: DefaultValue, or Value[i] from StartTime[i] till EndTime[i]
// (an hour range may pass midnight, as 22-6)
public abstract class TimeDependentValue<T>
{
    public T DefaultValue = default(T);
    public List<byte> StartTime = new List<byte>();
    public List<byte> EndTime = new List<byte>();
    public List<T> Value = new List<T>();

    public abstract bool TryParse(string val, out T res);
    public abstract void WriteValue(T val, BinaryWriter writer);
    public abstract T ReadValue(BinaryReader reader);

    protected byte version { get { return 0; } }

    public T GetValue(byte time)
    {
        T result = DefaultValue;
        for (int i = 0; i < Value.Count; ++i)
        {
            // A start at or below the end is a same-day half-open range; otherwise the range wraps
            // midnight. For 22-6, hour 23 matches (22 <= 23) and hour 3 matches (3 < 6), but 12
            // doesn't. A range like 5-5 matches nothing.
            bool inRange = StartTime[i] <= EndTime[i] ? StartTime[i] <= time && time < EndTime[i] : StartTime[i] <= time || time < EndTime[i];
            if (inRange)
            {
                // No break, so a later matching range overrides an earlier one.
                result = Value[i];
            }
        }
        return result;
    }

    /*
    * Cell format = start-end: value, start-end: value ...   where start and end are hours of the day
    */
    public bool ParseXLSCell(string cell)
    {
        StartTime.Clear();
        EndTime.Clear();
        Value.Clear();
        if (cell.Trim().Length == 0)
        {
            return true;
        }

        string[] flds = cell.Split(',');
        for (int i = 0; i < flds.Length; ++i)
        {
            string[] stl = flds[i].Trim().Split(':');
            string[] timeRange = stl[0].Trim().Split('-');
            byte start, end;
            T val;
            // Each entry needs one ':' and one '-', hours from 0 to 24, and a value the subclass
            // can parse. For example, "8-20: 3" gives start 8, end 20 and value 3.
            if (stl.Length != 2 || timeRange.Length != 2 || !byte.TryParse(timeRange[0].Trim(), out start) || !byte.TryParse(timeRange[1].Trim(), out end) ||
                start > 24 || end > 24 || !TryParse(stl[1].Trim(), out val))
            {
                Debug.LogError("Wrong time dependent data format: " + flds[i]);
                return false;
            }
            StartTime.Add(start);
            EndTime.Add(end);
            Value.Add(val);
        }
        return true;
    }

    public void Save(BinaryWriter writer)
    {
        // DefaultValue is written even with no ranges, so Load always reads it before the count.
        writer.Write(version);
        WriteValue(DefaultValue, writer);
        writer.Write(Value.Count);
        for (int i = 0; i < Value.Count; ++i)
        {
            writer.Write(StartTime[i]);
            writer.Write(EndTime[i]);
            WriteValue(Value[i], writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        StartTime.Clear();
        EndTime.Clear();
        Value.Clear();
        byte version = reader.ReadByte();
        DefaultValue = ReadValue(reader);
        int valCnt = reader.ReadInt32();
        for (int i = 0; i < valCnt; ++i)
        {
            StartTime.Add(reader.ReadByte());
            EndTime.Add(reader.ReadByte());
            Value.Add(ReadValue(reader));
        }
    }
}
