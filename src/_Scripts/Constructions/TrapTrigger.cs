/*
 * Wraps a Trap data object in a placed construction. A static list of triggers backs range queries
 * and per-item counts. A distance-limited 3D label shows durability and whether the trap holds
 * items, and a layer 11 collider entering or staying in the trigger moves every caught item into
 * the player's inventory. Time skips go to the Trap, and the construction is destroyed when the
 * Trap reports false. Save writes a version byte, the prefab name, the placement flag and the
 * Trap's data, which Load reads back in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class TrapTrigger : Construction
{
    public float VisibilityDistance = 10f;

    public float LabelHeightOffset = 1.5f;

    [NonSerialized]
    [HideInInspector]
    public Trap TrapInstance;

    private ThreeDimensionalLabel label;

    private float sqrVisibilityDistance;

    /// <summary>
    /// Awake adds every trigger, new or loaded, and OnDestroy removes it.
    /// </summary>
    public static BetterList<TrapTrigger> AllTraps = new BetterList<TrapTrigger>();

    private static byte version = 1;

    /// <summary>
    /// Same inclusive horizontal range test as for stoves; manually placed traps are skipped and
    /// the rest are reported as active.
    /// </summary>
    public static void GetTraps(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
    {
        Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;

        for (int i=0; i<AllTraps.size; i++)
        {
            var t = AllTraps[i];

            if (t.IsPlacedManually)
                continue;

            playerPos.y = t.CachedTransform.position.y;

            float sqrDistance = (playerPos - t.CachedTransform.position).sqrMagnitude;
            if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
            {
                objectsList.Add(new ConstructionData(t.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.TRAP, true));
            }
        }
    }

    /// <summary>
    /// Counts by the Trap's item ID, so every listed trigger needs a TrapInstance.
    /// </summary>
    public static int GetTrapsCount(int itemID)
    {
        int count = 0;
        for (int i = 0; i < AllTraps.size; i++)
        {
            TrapTrigger trapTrigger = AllTraps[i];
            if (trapTrigger.TrapInstance.ItemID == itemID)
            {
                count++;
            }
        }
        return count;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 11)
        {
            if (TrapInstance != null && TrapInstance.ItemsCount > 0)
            {
                //Trap Active - drop its items
                giveLootToPlayer();
            }
        }
    }

    /// <summary>
    /// Repeats the pickup each physics step while the collider stays, so items caught later are
    /// collected without leaving and re-entering.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.layer == 11)
        {
            if (TrapInstance != null && TrapInstance.ItemsCount > 0)
            {
                //Trap Active - drop its items
                giveLootToPlayer();
            }
        }
    }

    void OnTriggerExit(Collider col)
    {

    }

    /// <summary>
    /// ServerID is 1000 plus the triggers listed at this point, giving 1003 with three listed; the
    /// weight limit is the int maximum.
    /// </summary>
    public override void Initialize(Item item)
    {
        PrefabName = item.PrefabName;

        TrapInstance = new Trap(item.ID);
        ItemID = item.ID;
        TrapInstance.ServerID = 1000 + AllTraps.size;
        TrapInstance.WeightLimit = int.MaxValue;
    }

    protected override void Awake()
    {
        base.Awake();
        sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
        AllTraps.Add(this);
    }

    /// <summary>
    /// Set by Load so Start does not register a loaded trap as a special object.
    /// </summary>
    private bool bLoaded;

    protected override void Start()
    {
        base.Start();
        if (!bLoaded)
        {
            GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Trap);
            bLoaded = true;
        }
    }

    private void OnDestroy()
    {
        AllTraps.Remove(this);
        freeLabel();
    }

    /// <summary>
    /// The label shows while the trap is visible and within VisibilityDistance and is freed
    /// otherwise; its text is rebuilt on each call.
    /// </summary>
    protected override void OnUpdate(float sqrDistanceToPlayer)
    {
        bool bIsInRange = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
        if (bIsInRange && label == null)
        {
            label = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LabelHeightOffset, UIColors.Instance.Trap3DLabelColor);
        }
        else if (!bIsInRange && label != null)
        {
            freeLabel();
        }

        if (bIsInRange && label != null)
        {
            label.Initialize(CachedTransform.position, LabelHeightOffset);

            string info = Locale.Instance.Get("UI/Trap/Durability") + " " + TrapInstance.Durability + "%\n";
            string trapStatus = string.Empty;
            if (TrapInstance.ItemsCount > 0)
            {
                // NGUI colour tags: the bracketed colour code starts green text and [-] ends it.
                trapStatus = "[" + NGUIText.EncodeColor(Color.green) + "]" + Locale.Instance.Get("UI/Trap/HasItems") + "[-]";
            }
            else
            {
                trapStatus = Locale.Instance.Get("UI/Trap/NoItems");
            }
            label.Label.text = info + trapStatus;
        }

    }

    public void Extinguish()
    {
        GameObject.Destroy(CachedGameObject);
    }

    /// <summary>
    /// A false result from the Trap removes the whole construction.
    /// </summary>
    public void OnTimeSkipped(float seconds)
    {
        if (TrapInstance != null)
        {
            bool bDestroy = !TrapInstance.OnTimeSkipped(seconds);
            if (bDestroy)
            {
                GameObject.Destroy(CachedGameObject);
            }
        }
    }

    /// <summary>
    /// The aggregation calls gather all pickups into one batch of popup messages; the loop always
    /// reads index 0 and ends only once the trap's item count reaches zero.
    /// </summary>
    private void giveLootToPlayer()
    {
        UI.StartItemsAggregation();
        while (TrapInstance.ItemsCount > 0)
        {
            Item trapCaughtItem = TrapInstance[0];
            int amount = trapCaughtItem.Amount;
            UI.RegisterAggregatedItem(trapCaughtItem.ID, amount);
            GameClient.player.Inventory.AddItem(trapCaughtItem, true);
            FPSPlayer.Instance.OnItemPickup(trapCaughtItem, amount, false);
        }
        UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
    }

    private void freeLabel()
    {
        if (label != null)
        {
            HUD.Instance.FreeStatic3DLabel(label);
            label = null;
        }
    }

    //save - load
    public static void Save(BinaryWriter writer, GameObject go)
    {
        // Field order must match Load.
        writer.Write(version);

        TrapTrigger trap = go.GetComponent<TrapTrigger>();

        writer.Write(trap.PrefabName);
        writer.Write(trap.IsPlacedManually);
        trap.TrapInstance.Save(writer);
    }

    public static GameObject Load(BinaryReader reader)
    {
        // Version 0 records have no placement flag.
        byte br_version = reader.ReadByte();
        string prefabName = reader.ReadString();

        TrapTrigger prefab = Resources.Load<TrapTrigger>(prefabName);
        TrapTrigger trap = ((GameObject)GameObject.Instantiate(prefab.gameObject)).GetComponent<TrapTrigger>();

        if (br_version >= 1)
        {
            trap.IsPlacedManually = reader.ReadBoolean();
        }

        trap.PrefabName = prefabName;
        trap.TrapInstance = new Trap();
        trap.TrapInstance.Load(reader);
        // ItemID is restored from the Trap data rather than saved separately.
        trap.ItemID = trap.TrapInstance.ItemID;
        trap.ManualConstructionItemID = -1;
        trap.bLoaded = true;

        return trap.CachedGameObject;
    }
}
