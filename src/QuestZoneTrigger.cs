/*
 * Quest trigger volumes that are registered by integer ID in a static map, so quest code can ask
 * whether the player is inside a given zone or fetch the zone. Enter, stay and exit events on
 * layer 11 are forwarded to the tasks manager with the zone ID. As with other loaded triggers,
 * only objects built by Load survive Start. Save and Load add the ID and ScaleVector after the
 * transform and collider data.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class QuestZoneTrigger : CachedMonoBehaviour {
    public bool IsLoaded;

    public int ID = -1;
    public Vector2 ScaleVector = Vector2.one;
    /// <summary>
    /// Events are ignored until Start has run, so none reach the tasks manager before registration.
    /// </summary>
    [System.NonSerialized]
    private bool HasStarted;
    [System.NonSerialized]
    private bool HasEntered;

    private static Dictionary<int, QuestZoneTrigger> zonesMap = new Dictionary<int, QuestZoneTrigger>();
    /// <summary>
    /// Returns false for unknown or removed IDs as well as for a registered zone the player is not
    /// in.
    /// </summary>
    public static bool HasPlayerEnteredZone(int id) {
        QuestZoneTrigger zone = null;
        return zonesMap.TryGetValue(id, out zone) && zone.HasEntered;
    }

    public static QuestZoneTrigger GetZone(int id) {
        QuestZoneTrigger zone = null;
        return zonesMap.TryGetValue(id, out zone) ? zone : null;
    }

    private void Start() {
        if (!IsLoaded) {
            Destroy(CachedGameObject);
            return;
        }

        // A second zone with an ID already in the map is not registered, but HasStarted is still
        // set, so its events are still forwarded under that ID.
        if (ID >= 0) {
            if (!zonesMap.ContainsKey(ID)) {
                zonesMap.Add(ID, this);
                HasEntered = false;
            } else {
                Debug.LogError("Quest zone trigger " + name + " IS INCORRECT - another quest zone with the same ID was already registered!");
            }
        } else {
            Debug.LogError("Quest zone trigger " + name + " has no ID, so it will not be processed!");
        }

        HasStarted = true;
    }

    /// <summary>
    /// Takes the ID out of the map while the object stays alive; HasPlayerEnteredZone then returns
    /// false for it.
    /// </summary>
    public void ForceRemove() {
        if (IsLoaded && ID >= 0) {
            zonesMap.Remove(ID);
        }
    }

    private void OnDestroy() {
        if (IsLoaded && ID >= 0) {
            zonesMap.Remove(ID);
        }
    }

    private void OnTriggerEnter(Collider col) {
        if (HasStarted && ID >= 0 && col.gameObject.layer == 11) {
            HasEntered = true;
            GameClient.player.tasksManager.OnQuestZoneEntered(ID);
        }
    }

    private void OnTriggerExit(Collider col) {
        if (HasStarted && ID >= 0 && col.gameObject.layer == 11) {
            HasEntered = false;
            GameClient.player.tasksManager.OnQuestZoneExit(ID);
        }
    }

    private void OnTriggerStay(Collider col) {
        // Requires HasEntered, so stay calls only follow an enter seen by this instance.
        if (HasStarted && HasEntered && ID >= 0 && col.gameObject.layer == 11) {
            GameClient.player.tasksManager.OnQuestZoneStay(ID);
        }
    }

    private byte version = 1;

    public void Save(BinaryWriter writer) {
        writer.Write(version);

        NewStringSaver.Save(CachedTransform.name, writer);
        UsefulServer.SerializeVector3(writer, CachedTransform.position);
        UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
        UsefulServer.SerializeVector3(writer, CachedTransform.localScale);

        BoxCollider col = CachedGameObject.GetComponent<BoxCollider>();
        UsefulServer.SerializeVector3(writer, col.center);
        UsefulServer.SerializeVector3(writer, col.size);

        // ID and ScaleVector follow the collider data; Load reads them in the same order.
        writer.Write(ID);
        writer.Write(ScaleVector.x);
        writer.Write(ScaleVector.y);
    }

    public static QuestZoneTrigger Load(BinaryReader reader) {
        byte ver = reader.ReadByte();

        GameObject res = new GameObject();
        // The object is put on layer 2.
        res.layer = 2;
        Transform tr = res.transform;
        tr.name = (ver >= 1) ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
        tr.position = UsefulServer.DeSerializeVector3(reader);
        tr.eulerAngles = UsefulServer.DeSerializeVector3(reader);
        tr.localScale = UsefulServer.DeSerializeVector3(reader);

        BoxCollider col = res.AddComponent<BoxCollider>();
        col.isTrigger = true;
        col.center = UsefulServer.DeSerializeVector3(reader);
        col.size = UsefulServer.DeSerializeVector3(reader);

        QuestZoneTrigger t = res.AddComponent<QuestZoneTrigger>();
        t.ID = reader.ReadInt32();
        t.ScaleVector.x = reader.ReadSingle();
        t.ScaleVector.y = reader.ReadSingle();

        // Set before the first frame, so Start keeps and registers this zone.
        t.IsLoaded = true;

        tr.parent = G.S.GetObjectParent(res);
        SpawnRandomizerServer.LockedTransforms.Add(tr);
        return t;
    }
}
