/*
 * Records where, why and when a player died, and writes or reads it as binary in a fixed order:
 * version byte, position, reason byte, tick count.
 */
using UnityEngine;
using System;
using System.IO;

public class DeathDescription : ISerializable
{
    public DateTime DTime;
    public Vector3 Position = Vector3.zero;
    public DeathReason Reason = DeathReason.UNKNOWN;
    
    public DeathDescription ()
    {
    }

    protected byte version
    {
        get
        {
            return 0;
        }
    }

    public void Save (BinaryWriter writer)
    {
        writer.Write (version);
        UsefulServer.SerializeVector3 (writer, Position);
        // The reason is stored as a single byte, and Load casts it back the same way.
        writer.Write ((byte)Reason);
        writer.Write (DTime.Ticks);
    }

    public void Load (BinaryReader reader)
    {
        // Read only to keep the stream aligned; the version value is not checked.
        byte ver = reader.ReadByte ();
       
        Position = UsefulServer.DeSerializeVector3 (reader);
        
        Reason = (DeathReason)reader.ReadByte();

        // Rebuilding from ticks restores the time but leaves its DateTimeKind unspecified.
        DTime = new DateTime(reader.ReadInt64 ());
    }


}
