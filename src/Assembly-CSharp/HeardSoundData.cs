/*
 * Value type for a heard sound: hearing range, position, when it was heard, how long it is
 * remembered, aggression points and an activation flag. The constructor stamps SoundTime with the
 * current Time.time. Save and Load persist only the range, memory time, aggression and flag, after
 * a version byte. SoundPosition and SoundTime are not part of that binary form.
 */
using UnityEngine;
using System.IO;

public struct HeardSoundData: ISerializable {

    public float SoundHearingRange;
    public Vector3 SoundPosition;
    public float SoundTime;
    public float SoundMemoryTime;
    public float AggresionPoints;
    public bool CanActivate;

    public HeardSoundData(float SoundHearingRange, Vector3 SoundPosition, float SoundMemoryTime, float AggresionPoints, bool CanActivate=false ) {
        this.SoundHearingRange = (float)SoundHearingRange;
        this.SoundPosition = SoundPosition;
        this.SoundMemoryTime = SoundMemoryTime;
        this.AggresionPoints = AggresionPoints;
        this.CanActivate = CanActivate;
        // The timestamp is taken at construction, so Clone gives the copy the current time rather
        // than the source's SoundTime.
        this.SoundTime = Time.time;
    }
    private byte version {
        get {return 0;}
    }

    public void Save(BinaryWriter writer) {
        writer.Write(version);

        writer.Write(SoundHearingRange);
        writer.Write(SoundMemoryTime);
        writer.Write(AggresionPoints);
        writer.Write(CanActivate);
    }

    public void Load(BinaryReader reader) {
        // The version byte is read only to advance the stream; the layout does not depend on it.
        byte curVersion = reader.ReadByte();

        SoundHearingRange = reader.ReadSingle();
        SoundMemoryTime = reader.ReadSingle();
        AggresionPoints = reader.ReadSingle();
        CanActivate = reader.ReadBoolean();
    }

    /// <summary>
    /// Copies the fields through the constructor, so the result has the same range, position,
    /// memory time, aggression and flag, but a fresh SoundTime.
    /// </summary>
    public HeardSoundData Clone() {
        return new HeardSoundData(SoundHearingRange, SoundPosition, SoundMemoryTime, AggresionPoints, CanActivate);
    }
}
