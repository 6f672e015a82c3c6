/*
 * Specialises TimeDependentValue for integers: cells parse with int.TryParse, and values are
 * written as four-byte Int32.
 */
using System.IO;

public class TimeDependentInt : TimeDependentValue<int>
{
    public override bool TryParse(string val, out int res)
    {
        return int.TryParse(val, out res);
    }

    public override void WriteValue(int val, BinaryWriter writer)
    {
        writer.Write(val);
    }

    public override int ReadValue(BinaryReader reader)
    {
        return reader.ReadInt32();
    }
}
