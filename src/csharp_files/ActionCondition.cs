/*
 * Time-based conditions read the server clock from Shared.ServerTime.S and report whether the
 * current moment falls inside configured ranges. A factory maps the Types enum to the date,
 * day-of-week or time class and records the chosen type on the new instance. Date and time
 * conditions hold lists of ActionConditionTicks. Each entry is a pair of packed integer bounds,
 * and a condition passes when any range contains the current packed value. Every class serializes
 * through BinaryWriter and BinaryReader with a leading version byte. List and array lengths are
 * written as a single byte, so a list above 255 entries does not fit on disk.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public abstract class ActionCondition : ISerializable
{
    /// <summary>
    /// Kept in step with the concrete class by the enum-based factory.
    /// </summary>
    public  Types                   Type = Types.DATE;

    protected ActionCondition() {}

    public abstract bool IsConditionMet();
    public abstract void Save(BinaryWriter writer);
    public abstract void Load(BinaryReader reader);

    public enum Types
    {
        DAY_OF_THE_WEEK = 0,
        DATE,
        TIME,
    }
}

public class ActionConditionTicks : ISerializable
{
    /// <summary>
    /// Inclusive lower and upper bounds, in the packed units produced by the owning condition's
    /// ToTicks. A bound of 0 leaves that side open.
    /// </summary>
    public int[]                 Ticks = new int[2];

    private byte version = 0;

    public ActionConditionTicks() { }

    public bool IsInRange(int ticks)
    {
        // Example: Ticks {100, 0} accepts any value from 100 upward, and {0, 0} accepts every
        // value.
        return (Ticks[0] == 0 || ticks >= Ticks[0]) && (Ticks[1] == 0 || ticks <= Ticks[1]);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(Ticks[0]);
        writer.Write(Ticks[1]);
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        Ticks[0] = reader.ReadInt32();
        Ticks[1] = reader.ReadInt32();
    }
}

public static class ActionConditionsFactory
{
    /// <summary>
    /// Builds the requested subclass without setting Type, so Type keeps its DATE default whatever
    /// T is.
    /// </summary>
    public static T CreateCondition<T>() where T : ActionCondition, new()
    {
        return new T();
    }

    public static ActionCondition CreateCondition(ActionCondition.Types type)
    {
        ActionCondition condition = null;
        switch (type)
        {
            case ActionCondition.Types.DATE:
                condition = new ActionDateCondition();
                break;
            case ActionCondition.Types.DAY_OF_THE_WEEK:
                condition = new ActionDayOfTheWeekCondition();
                break;
            case ActionCondition.Types.TIME:
                condition = new ActionTimeCondition();
                break;
            // An unknown type only logs an error, and the method returns null, so callers must
            // check the result.
            default:
                Debug.LogError("Failed to create condition of type " + type + " - type is unknown!");
                break;
        }

        if (condition != null)
        {
            condition.Type = type;
        }
        return condition;
    }
}

public class ActionDateCondition : ActionCondition, ISerializable
{
    public  List<ActionConditionTicks>                 DatesRanges = new List<ActionConditionTicks>(2);

    private byte version = 0;

    public ActionDateCondition() {}

    public override bool IsConditionMet()
    {
        DateTime dateTime = Shared.ServerTime.S.DateTime;
        int ticks = ToTicks(dateTime.Day, dateTime.Month); 
        // An empty range list makes the condition fail, unlike the day-of-week check, where an
        // empty list passes.
        for (int i = 0; i < DatesRanges.Count; ++i)
        {
            if (DatesRanges[i].IsInRange(ticks)) return true;
        }
        return false;
    }

    /// <summary>
    /// Example: 5 March packs to 3 * 32 + 5 = 101. Day never exceeds 31, so later dates always give
    /// larger values, and {33, 93} covers 1 January to 29 February.
    /// </summary>
    public static int ToTicks(int Day, int Month)
    {
        return Month * 32 + Day;
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)DatesRanges.Count);
        for (int i = 0; i < DatesRanges.Count; ++i)
        {
            DatesRanges[i].Save(writer);
        }
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        byte count = reader.ReadByte();
        DatesRanges.Clear();
        for (int i = 0; i < count; ++i)
        {
            ActionConditionTicks condition = new ActionConditionTicks();
            DatesRanges.Add(condition);
            condition.Load(reader);
        }
    }
}

public class ActionDayOfTheWeekCondition : ActionCondition, ISerializable
{
    public  byte[]                  DaysOfTheWeek = new byte[0];

    private byte version = 0;

    public ActionDayOfTheWeekCondition() {}

    public override bool IsConditionMet()
    {
        // An empty array means no day restriction, so the condition passes on every day.
        if (DaysOfTheWeek.Length == 0) return true;

        byte day = (byte)Shared.ServerTime.S.DateTime.DayOfWeek;
        // DayOfWeek counts Sunday as 0. Remapping it to 7 makes the stored values run from 1 for
        // Monday to 7 for Sunday.
        if (day == 0) day = 7;
        for (int i = 0; i < DaysOfTheWeek.Length; ++i)
        {
            if (DaysOfTheWeek[i] == day) return true;
        }
        return false;
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)DaysOfTheWeek.Length);
        for (int i = 0; i < DaysOfTheWeek.Length; ++i)
        {
            writer.Write(DaysOfTheWeek[i]);
        }
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        byte count = reader.ReadByte();
        DaysOfTheWeek = new byte[count];
        for (int i = 0; i < count; ++i)
        {
            DaysOfTheWeek[i] = reader.ReadByte();
        }
    }
}

public class ActionTimeCondition : ActionCondition, ISerializable
{
    public  List<ActionConditionTicks>                TimeRanges = new List<ActionConditionTicks>(2);

    private byte version = 0;

    public ActionTimeCondition() {}

    public override bool IsConditionMet()
    {
        DateTime dateTime = Shared.ServerTime.S.DateTime;
        // As with dates, an empty TimeRanges list means the condition never passes.
        int ticks = ToTicks(dateTime.Hour, dateTime.Minute); 
        for (int i = 0; i < TimeRanges.Count; ++i)
        {
            if (TimeRanges[i].IsInRange(ticks)) return true;
        }
        return false;
    }

    /// <summary>
    /// Example: 13:30 packs to 13 * 61 + 30 = 823. Minutes stay below 61, so the packing preserves
    /// time order.
    /// </summary>
    public static int ToTicks(int Hours, int Minutes)
    {
        return Hours * 61 + Minutes;
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write((byte)TimeRanges.Count);
        for (int i = 0; i < TimeRanges.Count; ++i)
        {
            TimeRanges[i].Save(writer);
        }
    }

    public override void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        byte count = reader.ReadByte();
        for (int i = 0; i < count; ++i)
        {
            ActionConditionTicks condition = new ActionConditionTicks();
            TimeRanges.Add(condition);
            condition.Load(reader);
        }
    }
}
