/*
 * A one-shot trigger that switches on quest tasks for the player the first time something on layer
 * 11 enters it, then destroys itself. Only instances built by Load survive. Awake also destroys
 * the trigger in survival mode or when quests are already allowed. Save and Load write and read
 * the name, transform and box collider in a fixed order behind a version byte.
 */
using System.IO;
using UnityEngine;

public class QuestSystemActivationTrigger : CachedMonoBehaviour {
    public bool IsLoaded;

    private void Awake() {
        if (GlobalPlayerData.S.IsSurvivalMode() || GameClient.player.PlayerData.AreQuestTasksAllowed) {
            Destroy(CachedGameObject);
        }
    }

    /// <summary>
    /// Load sets IsLoaded after AddComponent has already run Awake, but before Start, so the check
    /// is done here; scene-placed copies are removed.
    /// </summary>
    private void Start() {
        if (!IsLoaded) {
            Destroy(CachedGameObject);
        }
    }

    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.layer == 11) {
            GameClient.player.PlayerData.AreQuestTasksAllowed = true;

            // The refresh request is raised first so the Tick that follows right away handles it.
            GameClient.player.tasksManager.RefreshQuestsRequest = true;
            GameClient.player.tasksManager.Tick();

            if (HUD.Instance != null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized) {
                HUD.Instance.ProcessActiveTask(true);
            }

            Destroy(CachedGameObject);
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
    }

    public static QuestSystemActivationTrigger Load(BinaryReader reader) {
        byte ver = reader.ReadByte();

        GameObject res = new GameObject();
        Transform tr = res.transform;
        // Data with version 0 used the older string format for the name.
        tr.name = (ver >= 1) ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
        // Reads must mirror Save's order: name, position, rotation, scale, collider center,
        // collider size.
        tr.position = UsefulServer.DeSerializeVector3(reader);
        tr.eulerAngles = UsefulServer.DeSerializeVector3(reader);
        tr.localScale = UsefulServer.DeSerializeVector3(reader);

        BoxCollider col = res.AddComponent<BoxCollider>();
        col.isTrigger = true;
        col.center = UsefulServer.DeSerializeVector3(reader);
        col.size = UsefulServer.DeSerializeVector3(reader);

        QuestSystemActivationTrigger t = res.AddComponent<QuestSystemActivationTrigger>();

        tr.parent = G.S.GetObjectParent(res);
        // The transform is added to SpawnRandomizerServer.LockedTransforms.
        SpawnRandomizerServer.LockedTransforms.Add(tr);
        t.IsLoaded = true;
        return t;
    }
}
