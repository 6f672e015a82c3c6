/*
 * Message triggers that run only after being built by Load. Any other instance destroys itself in
 * Start. When a layer-11 collider enters and the quest and active conditions pass, the message
 * shows at once if no UI or gameplay state blocks it. Otherwise it is deferred, and OnTriggerStay
 * shows it once those blockers clear. A single-shot trigger deactivates after showing. Save and
 * Load persist both the pending and the active flags.
 */
using System.IO;
using UnityEngine;

public class MessageTrigger : CachedMonoBehaviour 
{
    public bool IsSingleShot = true;
    public bool IsBlocking;
    public int LinkedQuestID = -1; // show only when quest is active
    public string LocalizationKey = string.Empty;
    public Helper.MessageTypes BlockingMessageType = Helper.MessageTypes.QUEST;
    public float InfoMessageDuration = 4.0f;

    /// <summary>
    /// Set when a message was due but blocked. OnTriggerStay clears it just before showing the
    /// message, so the message appears only once.
    /// </summary>
    bool bShowMessage;
    /// <summary>
    /// Cleared after a single-shot message is shown, which makes areConditionsMet fail from then
    /// on.
    /// </summary>
    bool bActive = true;
    /// <summary>
    /// Only Load sets this, and Start destroys any trigger without it.
    /// </summary>
    bool isLoaded;
    // in order to remain consistent we should always bump this whenever something changes
    byte version = 1;

    void Start()
    {
        if (!isLoaded)
        {
            Destroy(CachedGameObject);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (isLoaded && col.gameObject.layer == 11 && areConditionsMet())
        {
            if (canMessageBeShown())
            {
                showMessage();
            }
            else
            {
                bShowMessage = true;
            }
        }
    }

    void OnTriggerStay(Collider col)
    {
        if (isLoaded && bShowMessage && col.gameObject.layer == 11 && canMessageBeShown())
        {
            bShowMessage = false;
            showMessage();
        }
    }

    bool areConditionsMet()
    {
        if (!bActive)
        {
            return false;
        }
        // A quest ID of -1 skips the quest check. Any other value requires a matching ID among the
        // player's quest tasks.
        if (LinkedQuestID >= 0)
        {
            bool res = false;
            foreach (var qtd in GameClient.player.tasksManager.QuestTasks)
            {
                if (qtd.ID == LinkedQuestID)
                {
                    res = true;
                    break;
                }
            }
            if (!res)
            {
                return false;
            }
        }
        return true;
    }

    bool canMessageBeShown()
    {
        // Every clause must hold: no window is open or animating, and the window stack is empty.
        // No QTE, crafting, placement or in-game menu is active, and the death state is not set.
        // The HUD exists and shows no info message. The player is initialized and not in battle
        // mode.
        return !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty 
            && QTEController.Instance == null && !FPSPlayer.IsHorrificDeath && CraftController.Instance == null 
            && PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null 
            && HUD.Instance != null && !HUD.Instance.IsInfoMessageBeingShown() && FPSPlayer.Instance != null 
            && FPSPlayer.Instance.IsInitialized && !FPSPlayer.Instance.IsInBattleMode;
    }

    void showMessage()
    {
        // A blocking message opens an info box of BlockingMessageType. A non-blocking one shows as
        // a HUD message for InfoMessageDuration seconds.
        if (IsBlocking)
            UI.ShowSimpleInfoBox(Locale.Instance.Get(LocalizationKey), BlockingMessageType);
        else
        {
            HUD.Instance.ShowInfoMessage(Locale.Instance.Get(LocalizationKey), InfoMessageDuration);
        }
        // A trigger that is not single-shot stays active and shows again on each later entry.
        if (IsSingleShot)
        {
            bActive = false;
        }
    }

    /// <summary>
    /// The field order must match Load. Version 1 changed only the format of the name and the
    /// localization key.
    /// </summary>
    public void Save(BinaryWriter writer) {
        writer.Write(version);
        NewStringSaver.Save(name, writer); // V1
        UsefulServer.SerializeVector3(writer, CachedTransform.position); // V0
        UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);

        // The object needs a BoxCollider, because its center and size are written without a check.
        BoxCollider bc = gameObject.GetComponent<BoxCollider>(); // V0
        UsefulServer.SerializeVector3(writer, bc.center);
        UsefulServer.SerializeVector3(writer, bc.size);
        // The bool order here matches the indices 0 to 4 that Load reads back.
        UsefulServer.SerializeBoolsToByte(writer, new bool[] {
            IsSingleShot, IsBlocking, bShowMessage, bActive, bc.isTrigger // V0
        });
        writer.Write(LinkedQuestID);// V0
        NewStringSaver.Save(LocalizationKey, writer); // V1
        writer.Write((byte)BlockingMessageType);// V0
        writer.Write(InfoMessageDuration);// V0
    }

    public static MessageTrigger Load(BinaryReader reader) {
        byte versionNumber = reader.ReadByte();
        // The name is read first and becomes the new GameObject's name. Data older than version 1
        // uses the obsolete string format.
        GameObject go = new GameObject((versionNumber >= 1) ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader)); // V1
        var transform = go.transform;
        transform.position = UsefulServer.DeSerializeVector3(reader);
        transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
        BoxCollider bc = go.AddComponent<BoxCollider>();
        bc.center = UsefulServer.DeSerializeVector3(reader);
        bc.size = UsefulServer.DeSerializeVector3(reader);
        MessageTrigger mt = go.AddComponent<MessageTrigger>();
        var bas = UsefulServer.DeSerializeBoolsToByte(reader);
        mt.IsSingleShot = bas[0];
        mt.IsBlocking = bas[1];
        mt.bShowMessage = bas[2];
        mt.bActive = bas[3];
        bc.isTrigger = bas[4];
        mt.LinkedQuestID = reader.ReadInt32();
        mt.LocalizationKey = (versionNumber >= 1) ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader); // V1
        mt.BlockingMessageType = (Helper.MessageTypes)reader.ReadByte();
        mt.InfoMessageDuration = reader.ReadSingle();
        // This is set before Start runs on the new component, so the loaded trigger is not
        // destroyed.
        mt.isLoaded = true;
        SpawnRandomizerServer.LockedTransforms.Add(transform);
        return mt;
    }
}
