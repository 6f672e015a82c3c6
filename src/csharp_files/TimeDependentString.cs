/*
 * Specialises TimeDependentValue for strings: any cell text parses, trimmed, and values are stored
 * length-prefixed.
 */
using System.IO;

public class TimeDependentString : TimeDependentValue<string>
{
    public TimeDependentString()
    {
        // Empty, not null, because Save writes DefaultValue and BinaryWriter.Write throws on a
        // null string.
        DefaultValue = string.Empty;
    }

    public override bool TryParse(string val, out string res)
    {
        res = val.Trim();
        return true;
    }

    public override void WriteValue(string val, BinaryWriter writer)
    {
        writer.Write(val);
    }

    public override string ReadValue(BinaryReader reader)
    {
        return reader.ReadString();
    }
}
