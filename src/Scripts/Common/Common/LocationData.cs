/*
 * Describes one location: its scene, map texture, spawn zones file, required level, map marker
 * position and default player items, streamed in a fixed field order. Title is looked up in the
 * locale under "Locations/" plus SceneName on first use and then cached.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

//Data to be stored in Data/Locations/Data gz
public class LocationData : ISerializable
{
    public int ID;
    /// <summary>
    /// Also forms the locale key that Title looks up.
    /// </summary>
    public string SceneName                                 = string.Empty;
    public string MapTextureName                            = string.Empty;
    public string SpawnZonesFileName                        = string.Empty;
    public int RequiredLevel;
    public int UIMapXPosPercent;
    public int UIMapYPosPercent;
    public bool IsDebugLocation;

    public List<PlayerItemData> DefaultPlayerItemsList      = new List<PlayerItemData>(2);

    //Cached values 
    private string title                                    = string.Empty;

    private byte version;

    public LocationData()
    {

    }

    public string Title
    {
        get
        {
            // An empty translation is never cached, because the empty string marks the unloaded
            // state, so the lookup repeats on each access.
            if (title.Length == 0)
                title = Locale.Instance.Get("Locations/" + SceneName, string.Empty);
            return title;
        }
    }


    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(ID);
        writer.Write(SceneName);
        writer.Write(MapTextureName);
        writer.Write(SpawnZonesFileName);
        writer.Write(RequiredLevel);
        writer.Write(UIMapXPosPercent);
        writer.Write(UIMapYPosPercent);
        writer.Write(IsDebugLocation);
        
        writer.Write(DefaultPlayerItemsList.Count);
        for (int i = 0; i < DefaultPlayerItemsList.Count; i ++)
            DefaultPlayerItemsList[i].Save(writer);
    }

    /// <summary>
    /// Load appends to DefaultPlayerItemsList without clearing it, so it is meant for a fresh
    /// instance.
    /// </summary>
    public void Load(BinaryReader reader)
    {
	    byte loadedVer = reader.ReadByte();
        ID = reader.ReadInt32();
        SceneName = reader.ReadString();
        MapTextureName = reader.ReadString();
        SpawnZonesFileName = reader.ReadString();
        RequiredLevel = reader.ReadInt32();
        UIMapXPosPercent = reader.ReadInt32();
        UIMapYPosPercent = reader.ReadInt32();
        IsDebugLocation = reader.ReadBoolean();

        int itemsCount = reader.ReadInt32();
        for (int i = 0; i < itemsCount; i ++)
        {
            PlayerItemData itemData = new PlayerItemData();
            itemData.Load(reader);
            DefaultPlayerItemsList.Add(itemData);
        }
    }
}
