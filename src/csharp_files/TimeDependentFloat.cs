/*
 * Wraps a float that parses from text in the invariant culture and is written to binary files as a
 * four-byte single.
 */
using System.Globalization;
using System.IO;

public class TimeDependentFloat : TimeDependentValue<float>
{
    public TimeDependentFloat() : this(1.0f) {}

    public TimeDependentFloat(float val)
    {
        DefaultValue = val;
    }

    public override bool TryParse(string val, out float res)
    {
        // Invariant culture: the decimal point is always ".", whatever the machine's locale, and
        // group commas such as "1,000.5" are accepted.
        return float.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out res);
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
