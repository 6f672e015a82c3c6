/*
 * Static helpers that write Unity values such as rectangles, curves, colours and vectors to a
 * BinaryWriter and read them back from a BinaryReader. They also pack flags into a byte, shuffle a
 * list in place, parse hex colours and wrap save and load callbacks. Each DeSerialize method must
 * read fields in the same order and width as its Serialize partner, because the stream carries no
 * field names.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class UsefulServer
{
    /// <summary>
    /// Version bytes written ahead of curve and rect data; both are 0.
    /// </summary>
    private static byte curCurveVersion
    {
        get
        {
            return 0;
        }
    }

    private static byte curRectVersion
    {
        get
        {
            return 0;
        }
    }

    public static void SerializeRect(BinaryWriter writer, Rect rect)
    {
        writer.Write(curRectVersion);
        writer.Write(rect.xMin);
        writer.Write(rect.yMin);
        writer.Write(rect.width);
        writer.Write(rect.height);
    }

    public static Rect DeSerializeRect(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float width = reader.ReadSingle();
        float height = reader.ReadSingle();
        return new Rect(x, y, width, height);
    }

    public static void SerializeCurve(BinaryWriter writer, AnimationCurve curve)
    {
        writer.Write(curCurveVersion);
        Keyframe[] keys = curve.keys;
        int num = keys.Length;
        writer.Write(num);
        for (int i = 0; i < num; i++)
        {
            Keyframe keyframe = keys[i];
            writer.Write(keyframe.inTangent);
            writer.Write(keyframe.outTangent);
            writer.Write(keyframe.time);
            writer.Write(keyframe.value);
        }
        writer.Write((byte)curve.preWrapMode);
        writer.Write((byte)curve.postWrapMode);
    }

    public static AnimationCurve DeSerializeCurve(BinaryReader reader)
    {
        byte num = reader.ReadByte();
        // With no keys, the two wrap-mode bytes are still read, so the stream stays aligned for
        // the next value.
        int num2 = reader.ReadInt32();
        if (num2 == 0)
        {
            return new AnimationCurve
            {
                preWrapMode = (WrapMode)reader.ReadByte(),
                postWrapMode = (WrapMode)reader.ReadByte()
            };
        }
        Keyframe[] array = new Keyframe[num2];
        for (int i = 0; i < num2; i++)
        {
            float inTangent = reader.ReadSingle();
            float outTangent = reader.ReadSingle();
            float time = reader.ReadSingle();
            float value = reader.ReadSingle();
            // Fields arrive as in-tangent, out-tangent, time and value, in SerializeCurve's order,
            // and are reordered for the Keyframe constructor.
            array[i] = new Keyframe(time, value, inTangent, outTangent);
        }
        return new AnimationCurve(array)
        {
            preWrapMode = (WrapMode)reader.ReadByte(),
            postWrapMode = (WrapMode)reader.ReadByte()
        };
    }

    public static void SerializeColor(BinaryWriter writer, Color col)
    {
        writer.Write(col.r);
        writer.Write(col.g);
        writer.Write(col.b);
        writer.Write(col.a);
    }

    public static Color DeSerializeColor(BinaryReader reader)
    {
        return new Color
        {
            r = reader.ReadSingle(),
            g = reader.ReadSingle(),
            b = reader.ReadSingle(),
            a = reader.ReadSingle()
        };
    }

    public static void SerializeVector2(BinaryWriter writer, Vector2 vec)
    {
        writer.Write(vec.x);
        writer.Write(vec.y);
    }

    public static Vector3 DeSerializeVector2(BinaryReader reader)
    {
        return new Vector2
        {
            x = reader.ReadSingle(),
            y = reader.ReadSingle()
        };
    }

    public static void SerializeVector3(BinaryWriter writer, Vector3 vec)
    {
        writer.Write(vec.x);
        writer.Write(vec.y);
        writer.Write(vec.z);
    }

    public static Vector3 DeSerializeVector3(BinaryReader reader)
    {
        return new Vector3
        {
            x = reader.ReadSingle(),
            y = reader.ReadSingle(),
            z = reader.ReadSingle()
        };
    }

    public static void SerializeBoolsToByte(BinaryWriter writer, params bool[] bools)
    {
        byte b = 0;
        // Packs up to eight flags into one byte, with bools[0] in the lowest bit: {true, false,
        // true} becomes 5 (binary 101). Entries past index 7 are ignored, and missing ones count
        // as false.
        for (int i = 7; i >= 0; i--)
        {
            b = (byte)(b * 2);
            if (i < bools.Length && bools[i])
            {
                b = (byte)(b + 1);
            }
        }
        writer.Write(b);
    }

    public static bool[] DeSerializeBoolsToByte(BinaryReader reader)
    {
        byte b = reader.ReadByte();
        bool[] array = new bool[8];
        // Unpacks the lowest bit first, so the 5 from the packing example gives true, false, true
        // followed by five false entries. The result always has eight elements.
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = b % 2 == 1;
            b = (byte)(b / 2);
        }
        return array;
    }

    public static void Shuffle<T>(this BetterList<T> list)
    {
        // Fisher-Yates shuffle: it walks down from the last used slot and swaps each with a random
        // slot at or below it. Only the first size entries of buffer are touched, and lists of
        // size 0 or 1 stay unchanged.
        int i = list.size;
        while (i > 1)
        {
            i--;
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list.buffer[j];
            list.buffer[j] = list.buffer[i];
            list.buffer[i] = tmp;
        }
    }

    public static bool TryParseColor(string val, out Color col)
    {
        col = default(Color);
        // Expects "#RRGGBBAA". Characters after the ninth are ignored, and any pair that is not
        // hex fails the whole parse. For "#FF000080", r is 1, g and b are 0, and a is 128/255,
        // about 0.502.
        if (val.Length < 9 || val[0] != '#')
        {
            return false;
        }
        byte red;
        byte green;
        byte blue;
        byte alpha;
        if (byte.TryParse(val.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out red) && byte.TryParse(val.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out green) && byte.TryParse(val.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out blue) && byte.TryParse(val.Substring(7, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out alpha))
        {
            col.r = red / 255f;
            col.g = green / 255f;
            col.b = blue / 255f;
            col.a = alpha / 255f;
            return true;
        }
        return false;
    }

    public static bool SaveEncodedData(Action<BinaryWriter> saveAction, BinaryWriter writer)
    {
        // Invokes the callback directly on the given writer and always reports success; any
        // exception from the callback propagates to the caller.
        saveAction(writer);
        return true;
    }

    public static bool LoadEncodedData(Action<BinaryReader> loadAction, BinaryReader reader)
    {
        loadAction(reader);
        return true;
    }
}
