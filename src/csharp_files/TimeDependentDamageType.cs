/*
 * Specialises TimeDependentValue for DamageType. Cells parse by enum name through Enum.TryParse,
 * and each value is written as one byte.
 */
using System;
using System.IO;
using Debuffs;

public class TimeDependentDamageType : TimeDependentValue<DamageType>
{
    public override bool TryParse(string val, out DamageType res)
    {
        return Enum.TryParse(val, out res);
    }

    public override void WriteValue(DamageType val, BinaryWriter writer)
    {
        writer.Write((byte)val);
    }

    public override DamageType ReadValue(BinaryReader reader)
    {
        return (DamageType)reader.ReadByte();
    }
}
