/*
 * Stores a map's bounds and zone bounds as vectors, streamed after a version byte; Center, Width
 * and Height use only the x and z axes.
 */
using System.IO;
using UnityEngine;

public class MapData : ISerializable
{
    private byte version = 1;
    public Vector3 Min;
    public Vector3 Max;
    public Vector3 ZoneMin;
    public Vector3 ZoneMax;

    public MapData()
    {

    }

    public MapData(Vector3 min, Vector3 max, Vector3 zoneMin, Vector3 zoneMax)
    {
        Min = min;
        Max = max;
        ZoneMin = zoneMin;
        ZoneMax = zoneMax;
    }

    public Vector3 Center
    {
        get
        {
            // Midpoint in x and z with y fixed at 0: Min (0, _, 10) and Max (100, _, 30) give (50,
            // 0, 20).
            return new Vector3(Min.x + (Max.x - Min.x) * 0.5f, 0, Min.z + (Max.z - Min.z) * 0.5f);
        }
    }

    //minimal map width
    public float Width
    {
        get
        {
            return System.Math.Abs(Max.x - Min.x);
        }
    }

    //minimal map height
    public float Height
    {
        get
        {
            return System.Math.Abs(Max.z - Min.z);
        }
    }

    public void Save(BinaryWriter writer)
    {
        // Always writes the current version, which is 1, so both zone vectors follow.
        writer.Write(version);

        UsefulServer.SerializeVector3(writer, Min);
        UsefulServer.SerializeVector3(writer, Max);
        UsefulServer.SerializeVector3(writer, ZoneMin);
        UsefulServer.SerializeVector3(writer, ZoneMax);
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVer = reader.ReadByte();

        Min = UsefulServer.DeSerializeVector3(reader);
	    Max = UsefulServer.DeSerializeVector3(reader);
	    // Version 0 streams have no zone bounds, and the zone fields keep their current values.
	    if (loadedVer >= 1)
	    {
            ZoneMin = UsefulServer.DeSerializeVector3(reader);
		    ZoneMax = UsefulServer.DeSerializeVector3(reader);
	    }
    }
}
