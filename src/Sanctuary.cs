/*
 * A construction that heals the player while they stand in its trigger and lets them sleep, as
 * long as sleep is possible and no dangerous mob is near. Its settings come from a SanctuaryItem,
 * either through Initialize or, for saved objects, through Load. Load looks up the shop item by
 * ItemID to restore sleep settings and surge protection. AllSanctuaries tracks started instances
 * for distance queries and counts. checkState mirrors "player inside and visible" into
 * PlayerData.IsNearSanctuary.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Sanctuary : Construction {
    public static HashSet<Sanctuary> AllSanctuaries = new HashSet<Sanctuary>();
    private static byte version = 2;

    [NonSerialized]
    [HideInInspector]
    public float HPPerSecond = 0.5f;

    [NonSerialized]
    [HideInInspector]
    public int BlockingQuestID = -1;

    [NonSerialized]
    [HideInInspector]
    public SleepSettingsData SleepData;

    [NonSerialized]
    [HideInInspector]
    public bool OffersSurgeProtection;

    /// <summary>
    /// The two height offsets place the label and the 3D button above the sanctuary.
    /// </summary>
    public float LabelVisibilityDistance = 10f;
    public float ButtonVisibilityDistance = 5f;
    public float LabelHeightOffset = 1.5f;
    public float ButtonHeightOffset = 3f;

    /// <summary>
    /// Distances are horizontal only, because point.y is set to each sanctuary's height. For
    /// example, a player at (0,5,0) and a sanctuary at (3,0,4) give d = 25, which is added for a
    /// range of 0 to 100. Manually placed sanctuaries are skipped.
    /// </summary>
    public static void GetSanctuaries(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList) {
        Vector3 point = FPSPlayer.Instance.CachedTransform.position;
        foreach (Sanctuary s in AllSanctuaries) {
            if (s.IsPlacedManually) continue;

            point.y = s.CachedTransform.position.y;
            float d = (point - s.CachedTransform.position).sqrMagnitude;
            if (d >= minSquareDistance && d <= maxSquareDistance) {
                objectsList.Add(new ConstructionData(s.CachedTransform, d, ConstructionData.ConstructionTypes.SANCTUARY, true));
            }
        }
    }

    public static int GetSanctuariesCount(int itemID) {
        int res = 0;
        foreach (Sanctuary s in AllSanctuaries) {
            if (s.ItemID == itemID) {
                ++res;
            }
        }

        return res;
    }

    private bool bHasPlayerInside;
    public bool IsPlayerInside { get { return bHasPlayerInside; } }
    /// <summary>
    /// Squared once in Awake and compared with squared distances; changing ButtonVisibilityDistance
    /// later has no effect.
    /// </summary>
    private float sqrButtonVisibilityDistance;
    private ThreeDimensionalButton button;
    private ThreeDimensionalClock clock;
    /// <summary>
    /// Load sets this before Start, so loaded sanctuaries skip RegisterSpecialObject; Start then
    /// sets it for all.
    /// </summary>
    private bool IsLoaded;
    private bool bCanBeInteractedWith;

    public override void Initialize(Item item) {
        // The cast throws InvalidCastException if the item is not a SanctuaryItem.
        SanctuaryItem it = (SanctuaryItem)item;
        HPPerSecond = it.HPPerSecond;
        BlockingQuestID = it.BlockingQuestID;
        PrefabName = it.PrefabName;
        ItemID = it.ID;

        OffersSurgeProtection = it.OffersOutburstProtection;

        // A new SleepSettingsData receives the item's settings through CopySettings.
        SleepData = new SleepSettingsData();
        it.SleepData.CopySettings(SleepData);
    }

    /// <summary>
    /// PlayerData.IsNearSanctuary is written only when the combined state changes, not every frame.
    /// </summary>
    private void checkState() {
        bool s = bHasPlayerInside && IsVisibleByPlayer;
        if (bCanBeInteractedWith != s) {
            bCanBeInteractedWith = s;
            GameClient.player.PlayerData.IsNearSanctuary = bCanBeInteractedWith;
        }
    }

    protected override void Awake() {
        base.Awake();
        sqrButtonVisibilityDistance = ButtonVisibilityDistance * ButtonVisibilityDistance;
    }

    protected override void Start() {
        base.Start();

        if (!IsLoaded) {
            GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Sanctuary);
        }

        AllSanctuaries.Add(this);
        IsLoaded = true;
    }

    public void OnTriggerEnter(Collider col) {
        if (!bHasPlayerInside && col.gameObject.layer == 11) {
            bHasPlayerInside = true;
            checkState();
        }
    }

    public void OnTriggerExit(Collider col) {
        if (bHasPlayerInside && col.gameObject.layer == 11) {
            bHasPlayerInside = false;
            checkState();
        }
    }

    public bool CanInteract() {
        // A negative BlockingQuestID means no quest gates the sanctuary.
        if (BlockingQuestID >= 0 && !GameClient.player.PlayerData.IsQuestTaskCompleted(BlockingQuestID)) {
            return false;
        }

        return true;
    }

    public void Interact() {
        on3DButtonClick(null);
    }

    protected override void Update() {
        base.Update();

        if (bHasPlayerInside && HPPerSecond != 0f) {
            PlayerData data = GameClient.player.PlayerData;
            // Only acts when HP is more than 0.5 below MaxHP. For example, with HPPerSecond 0.5
            // and deltaTime 0.02, the amount is Min(missing, -0.01) = -0.01, a negative damage
            // value applied each frame.
            if (data.MaxHP - data.HP > 0.5f) {
                data.ApplyDamage(null, Mathf.Min(data.MaxHP - data.HP, -HPPerSecond * Time.deltaTime), Debuffs.DamageType.NOTYPE, false, DeathReason.UNKNOWN, true, false, 0f, new Color(0f, 0f, 0f, 0f));
            }
        }

        // While a button exists and sleep is not possible, the countdown text is refreshed every
        // frame.
        if (button != null) {
            TimeSpan ts = TimeSpan.Zero;
            bool b = GameClient.player.PlayerData.IsSleepPossible(out ts);
            if (!b) {
                button.Button.Text = string.Format(Locale.Instance.Get("UI/Sanctuary/SleepNotPossible"), UI.ConvertTime(ts.Hours), UI.ConvertTime(ts.Minutes));
            }
        }
    }

    protected override void OnUpdate(float sqrDistanceToPlayer) {
        bool newVisibilityFlag = (IsVisibleByPlayer && sqrDistanceToPlayer <= sqrButtonVisibilityDistance);
        // A blocking quest that is not yet completed hides the button.
        if (BlockingQuestID >= 0 && !GameClient.player.PlayerData.IsQuestTaskCompleted(BlockingQuestID)) {
            newVisibilityFlag = false;
        }

        newVisibilityFlag = false;
        if (newVisibilityFlag && button == null) {
            button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, CachedTransform.position, ButtonHeightOffset);
            button.Button.onClickAction = on3DButtonClick;
        }
        else if (!newVisibilityFlag && button != null) {
            freeButton();
        }

        // Text priority: the remaining wait if sleep is not possible, else the mob warning, else
        // the sleeping hours.
        if (newVisibilityFlag && button != null) {
            TimeSpan ts = TimeSpan.Zero;
            bool b = GameClient.player.PlayerData.IsSleepPossible(out ts);
            if (b) {
                if (BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance)) {
                    button.Button.Text = Locale.Instance.Get("UI/Sanctuary/DangerousMobNearPlayer");
                }
                else {
                    button.Button.Text = string.Format(Locale.Instance.Get("UI/Sanctuary/Sleep"), SleepData.SleepingHours.ToString());
                }
            }
            else {
                button.Button.Text = string.Format(Locale.Instance.Get("UI/Sanctuary/SleepNotPossible"), UI.ConvertTime(ts.Hours), UI.ConvertTime(ts.Minutes));
            }

            // Re-initialized each update so the button follows the current position and offset.
            button.Initialize(CachedTransform.position, ButtonHeightOffset);
        }

        checkState();
    }

    private void OnDestroy() {
        freeClock();
        freeButton();

        // Clears IsNearSanctuary on the way out, but only while a player still exists to write to.
        if (bHasPlayerInside && GameClient.HasPlayer) {
            bHasPlayerInside = false;
            checkState();
        }

        AllSanctuaries.Remove(this);
    }

    private void freeClock() {
        if (clock != null) {
            HUD.Instance.FreeStatic3DClock(clock);
            clock = null;
        }
    }

    private void freeButton() {
        if (button != null) {
            HUD.Instance.Free3DButton(button);
            button = null;
        }
    }

    private void on3DButtonClick(UICustomButton button) {
        TimeSpan ts = TimeSpan.Zero;
        // Checks run in order: the sleep cooldown first, then nearby dangerous mobs; either shows
        // an OK box and stops.
        if (!GameClient.player.PlayerData.IsSleepPossible(out ts)) {
            UIMessageBox.Show(new UIMessageBoxSettings{
                Mode = UIMessageBox.Modes.OK,
                Message = string.Format(Locale.Instance.Get("UI/SleepingBagCanNotBeUsedMessage"), UI.ConvertTime(ts.Hours), UI.ConvertTime(ts.Minutes)),
                LeftButtonText = Locale.Instance.Get("UI/Global/Ok")});
            return;
        }
        else if (BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance)) {
            UIMessageBox.Show(new UIMessageBoxSettings{
                Mode = UIMessageBox.Modes.OK,
                Message = Locale.Instance.Get("UI/CantSleepBecauseMobIsNearbyMessage"),
                LeftButtonText = Locale.Instance.Get("UI/Global/Ok")});
            return;
        }

        if (FPSPlayer.Instance != null && DayController.S != null) {
            // Only after confirmation does the player sleep, the tasks manager learn which item
            // was slept at, and the button get freed.
            UI.ShowSleepConfirmationMessageBox(SleepData, () => {
                FPSPlayer.Instance.Sleep(SleepData);
                GameClient.player.tasksManager.OnPlayerWentToSleep(ItemID);
                freeButton();
            });
        }
    }

    /// <summary>
    /// Version 2 layout: prefab name, ItemID, IsPlacedManually, HPPerSecond, BlockingQuestID. Sleep
    /// settings and surge protection are not written.
    /// </summary>
    public static void Save(BinaryWriter writer, GameObject go) {
        writer.Write(version);

        Sanctuary s = go.GetComponent<Sanctuary>();
        writer.Write(s.PrefabName);
        writer.Write(s.ItemID);
        writer.Write(s.IsPlacedManually);
        writer.Write(s.HPPerSecond);
        writer.Write(s.BlockingQuestID);
    }

    public static GameObject Load(BinaryReader reader) {
        byte ver = reader.ReadByte();
        string fbxName = reader.ReadString();
        // The saved prefab name is both the Resources path and the value stored back in
        // PrefabName.
        Sanctuary prefab = Resources.Load<Sanctuary>(fbxName);

        Sanctuary s = (Sanctuary)Instantiate(prefab);

        s.PrefabName = fbxName;
        s.ItemID = reader.ReadInt32();
        // Older saves lack these fields, so IsPlacedManually keeps the prefab's value and
        // BlockingQuestID stays -1.
        if (ver >= 1) {
            s.IsPlacedManually = reader.ReadBoolean();
        }
        s.HPPerSecond = reader.ReadSingle();
        if (ver >= 2) {
            s.BlockingQuestID = reader.ReadInt32();
        }

        s.ManualConstructionItemID = -1;
        s.IsLoaded = true;

        s.SleepData = new SleepSettingsData();
        // Settings that are not saved are rebuilt from the shop item with the saved ItemID.
        SanctuaryItem is_ = (SanctuaryItem)ShopsManager.S.GetAnyShopItem(s.ItemID);
        is_.SleepData.CopySettings(s.SleepData);
        s.OffersSurgeProtection = is_.OffersOutburstProtection;

        return s.CachedGameObject;
    }
}
