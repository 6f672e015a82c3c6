/*
 * Map icon markers. Each icon adds itself on Start to a static set and, when it has a quest, to a
 * per-quest list, and removes itself on destroy. When a collider on layer 11 enters, the icon's
 * name is recorded as visited on the player's data. Save writes a version byte and then the
 * fields. Load reads the same fields back, branching on that version, builds a new GameObject with
 * the component attached, and returns it. Load assigns the fields before Start runs, so the
 * registries see the loaded LinkedQuestID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MapIconObject : CachedMonoBehaviour {
    /// <summary>
    /// Save stores these as a single byte, so reordering or inserting values changes how existing
    /// saved icons are read back.
    /// </summary>
    public enum MapIconTypes : int {
        HOUSE, RABBIT, RAT, ROCK, TREE, WAYPOINT, HOUSE_WAYPOINT, NPC, QUEST_GIVER, WATER
    }

    public MapIconTypes IconType;
    public Vector2 ScaleVector = Vector2.one;
    public int LinkedQuestID = -1;
    /// <summary>
    /// Written and read only when IconType is QUEST_GIVER.
    /// </summary>
    public int LinkedQuestGiverID = -1; // QUEST_GIVER only

    // in order to remain consistent we should always bump this whenever something changes
    const byte version = 4;

    /// <summary>
    /// Holds every icon that has started and not yet been destroyed.
    /// </summary>
    public static HashSet<MapIconObject> MapIconObjects = new HashSet<MapIconObject>();
    /// <summary>
    /// Maps a quest ID to the icons linked to it. OnDestroy removes a list once it is empty, so a
    /// key exists only while at least one icon for that quest is alive.
    /// </summary>
    public static Dictionary<int, BetterList<MapIconObject>> QuestObjectsMap = new Dictionary<int, BetterList<MapIconObject>>();
    /// <summary>
    /// Returns false for a quest with no registered icons. Otherwise it returns true as soon as any
    /// linked icon is a HOUSE_WAYPOINT.
    /// </summary>
    public static bool DoesQuestHaveAWaypoint (int questID) {
        BetterList<MapIconObject> list = null;
        if (QuestObjectsMap.TryGetValue(questID, out list)) {
            for (int i = 0; i < list.size; ++i) {
                if (list[i].IconType == MapIconTypes.HOUSE_WAYPOINT) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Every declared icon type has a case. Only a value outside the enum, such as a cast from an
    /// unexpected loaded byte, falls through and returns the empty string.
    /// </summary>
    public string GetIconName () {
        string iconName = string.Empty;
        switch (IconType) {
            case MapIconTypes.HOUSE: {
                    iconName = "mapHouseIcon";
                    break;
                }
            case MapIconTypes.HOUSE_WAYPOINT: {
                    iconName = "sphere";
                    break;
                }
            case MapIconTypes.NPC: {
                    iconName = "npcIcon";
                    break;
                }
            case MapIconTypes.QUEST_GIVER: {
                    iconName = "mapLightbulbIcon";
                    break;
                }
            case MapIconTypes.RABBIT: {
                    iconName = "mapRabbitIcon";
                    break;
                }
            case MapIconTypes.RAT: {
                    iconName = "mapRatIcon";
                    break;
                }
            case MapIconTypes.ROCK: {
                    iconName = "mapRockIcon";
                    break;
                }
            case MapIconTypes.TREE: {
                    iconName = "mapTreeIcon";
                    break;
                }
            case MapIconTypes.WATER: {
                    iconName = "mapWater";
                    break;
                }
            case MapIconTypes.WAYPOINT: {
                    iconName = "waypoint";
                    break;
                }
        }
        return iconName;
    }

    void Start() {
        MapIconObjects.Add(this);
        // A negative ID means the icon is not linked to a quest and is kept only in
        // MapIconObjects.
        if (LinkedQuestID >= 0) {
            BetterList<MapIconObject> list = null;
            if (!QuestObjectsMap.TryGetValue(LinkedQuestID, out list)) {
                list = new BetterList<MapIconObject>();
                QuestObjectsMap.Add(LinkedQuestID, list);
            }
            list.Add(this);
        }
    }

    void OnDestroy() {
        MapIconObjects.Remove(this);
        if (LinkedQuestID >= 0) {
            BetterList<MapIconObject> list = null;
            if (QuestObjectsMap.TryGetValue(LinkedQuestID, out list)) {
                list.Remove(this);
                // Removing the empty list keeps QuestObjectsMap holding only quests that still
                // have live icons.
                if (list.size == 0) {
                    QuestObjectsMap.Remove(LinkedQuestID);
                }
            }
        }
    }

    void OnTriggerEnter(Collider col) {
        // Quest-giver icons are never marked as visited.
        if (IconType != MapIconTypes.QUEST_GIVER) {
            if (col.gameObject.layer == 11) {
                if (!GameClient.player.PlayerData.VisitedMapObjectNames.Contains(name)) {
                    // A name is recorded only once, and only if the icon has no quest (-1) or its
                    // quest is currently active.
                    if (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)) {
                        GameClient.player.PlayerData.VisitedMapObjectNames.Add(name);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The field order here must match Load exactly. Each later version adds fields, and Load reads
    /// them only when the stored version is high enough.
    /// </summary>
    public void Save(BinaryWriter writer) {
        writer.Write(version);
        NewStringSaver.Save(name, writer); // V3
        UsefulServer.SerializeVector3(writer, CachedTransform.position);
        UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);

        BoxCollider c = GetComponent<BoxCollider>();
        // This flag comes before the collider size and center so Load knows whether those two
        // vectors follow.
        writer.Write(c != null);
        if (c != null) {
            UsefulServer.SerializeVector3(writer, c.size);
            UsefulServer.SerializeVector3(writer, c.center);
        }

        writer.Write((byte)IconType);
        UsefulServer.SerializeVector2(writer, ScaleVector);
        writer.Write(LinkedQuestID);
        if (IconType == MapIconTypes.QUEST_GIVER) {
            writer.Write(LinkedQuestGiverID);
        }
    }

    public static MapIconObject Load(BinaryReader reader) {
        // With version 0 the name uses the obsolete string format and there is no collider flag,
        // LinkedQuestID or ScaleVector. Scale needs version 4 or later.
        byte versionNumber = reader.ReadByte();
        var go = new GameObject();
        var transform = go.transform;
        // V3
        transform.name = (versionNumber >= 3) ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
        transform.position = UsefulServer.DeSerializeVector3(reader);
        transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);

        // V2
        if (versionNumber >= 2) {
            bool hasCollider = reader.ReadBoolean();
            if (hasCollider) {
                var bc = go.AddComponent<BoxCollider>();
                bc.size = UsefulServer.DeSerializeVector3(reader);
                bc.center = UsefulServer.DeSerializeVector3(reader);
                // Loaded colliders are always triggers, so OnTriggerEnter fires for the player.
                bc.isTrigger = true;
                go.layer = 2;
            }
        }

        MapIconObject mio = go.AddComponent<MapIconObject>();
        mio.IconType = (MapIconTypes)reader.ReadByte();
        if (versionNumber >= 4) {
            mio.ScaleVector = UsefulServer.DeSerializeVector2(reader);
        }
        if (versionNumber >= 1) { // newest added properties
            // Data older than version 1 leaves LinkedQuestID at its default of -1, so the icon
            // counts as unlinked.
            mio.LinkedQuestID = reader.ReadInt32();
        }
        if (mio.IconType == MapIconTypes.QUEST_GIVER) {
            mio.LinkedQuestGiverID = reader.ReadInt32();
        }

        transform.parent = G.S.GetObjectParent(go);

        // The loaded transform is added to SpawnRandomizerServer.LockedTransforms.
        SpawnRandomizerServer.LockedTransforms.Add(transform);

        return mio;
    }
}
