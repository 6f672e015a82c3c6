/*
 * One NPC's record, saved and loaded as a version byte followed by the ID, icon name, radar icon
 * name and notice-board flag, in that order.
 */
using System.IO;

public class NPCData : ISerializable
{
    private byte version;

    public int ID = -1;
    public string IconName = string.Empty;
    public string RadarIconName = string.Empty;
    public bool IsNoticeBoard;

    public string Title
    {
        // The display name comes from the locale under "NPCs/" plus the identifier that
        // NPCIdentifiers gives for the ID.
        get { return Locale.Instance.Get("NPCs/" + NPCIdentifiers.S.GetValue(ID)); }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(ID);
        writer.Write(IconName);
        writer.Write(RadarIconName);
        writer.Write(IsNoticeBoard);
    }

    public void Load(BinaryReader reader)
    {
        byte loadedVersion = reader.ReadByte();
        ID = reader.ReadInt32();
        IconName = reader.ReadString();
        RadarIconName = reader.ReadString();
        IsNoticeBoard = reader.ReadBoolean();
    }
}
