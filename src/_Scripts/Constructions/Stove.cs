/*
 * Runs a fuel-burning stove. It counts down a remaining burn time, dims its particles and light
 * near the end, removes them when the fuel runs out and rebuilds them from the prefab when fed
 * again. A static set of live stoves backs the nearest, range and count queries. Trigger events
 * and a per-frame check keep the player's near-stove flag and camp list in step with whether the
 * player is inside and can see the stove. Crafted results queued on the stove go to the player
 * while they are inside, and Save and Load write and read the fields in one order after a version
 * byte.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class Stove : Construction, ICampfireConstruction
{
    public GameObject Effect;

    public Light LightSource;

    public float VisibilityDistance = 10f;

    public float LabelHeightOffset = 1.5f;

    public float LootLabelHeightOffset = 1.8f;

    public float TTL
    {
        get
        {
            return curLifetime;
        }
    }

    public float Efficiency
    {
        get
        {
            return LifeRegenMod;
        }
    }

    /// <summary>
    /// Set from the item in Initialize, or read in Load, as seconds after conversion from game
    /// hours.
    /// </summary>
    [NonSerialized, HideInInspector]
    public float MaxLifetime = 120f;

    /// <summary>
    /// Multiplier applied to fuel in Feed; Efficiency exposes it.
    /// </summary>
    [NonSerialized, HideInInspector]
    public float LifeRegenMod = 0.4f;

    /// <summary>
    /// Set and cleared only by trigger events for layer 11 colliders and by OnDestroy; checkState
    /// combines it with visibility.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public bool HasPlayerInside;

    /// <summary>
    /// Crafted results waiting for pickup; giveLootToPlayer empties it after handing them over.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public BetterList<CraftedItemData> CraftedItemsList = new BetterList<CraftedItemData>();

    [NonSerialized]
    [HideInInspector]
    public int ItemsStorageLimit = 3;

    /// <summary>
    /// Remaining seconds at or below which the fade look is used; zero or less turns fading off.
    /// </summary>
    public float MinFadeTime = 15f;

    public Color FadeEffectColor = Color.white;

    public Color FadeLightColor = Color.white;

    public int FadeEffectMaxParticles = 10;

    public float FadeEffectLifetime = 0.5f;

    public float FadeEffectSize = 1f;

    public float FadeLightIntensity = 0.5f;

    /// <summary>
    /// Filled from the direct children of Effect; the fade parameters are written to each entry.
    /// </summary>
    private List<ParticleSystem> effectPrimaryParticleSystems = new List<ParticleSystem>(2);

    /// <summary>
    /// Last state pushed to the player's data by checkState, so updates are sent only when it
    /// flips.
    /// </summary>
    private bool bCanBeInteractedWith;

    /// <summary>
    /// Cleared when the lifetime runs out or the stove is placed manually; Feed sets it again.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public bool IsActive = true;

    private Color originalEffectColor = Color.white;

    private Color originalLightColor = Color.white;

    /// <summary>
    /// Start or Load adds each stove and OnDestroy removes it; as a set it ignores a second add.
    /// </summary>
    public static HashSet<Stove> AllStoves = new HashSet<Stove>();

    /// <summary>
    /// Written first by Save; Load reads fields added later only when the saved byte is high
    /// enough.
    /// </summary>
    private static byte version = 2;

    /// <summary>
    /// Absolute Time.time at which the fire runs out.
    /// </summary>
    private float endTime;

    /// <summary>
    /// Remaining seconds derived from endTime, so it counts down with no per-frame work and goes
    /// negative once the time passes. Setting it to 30 at Time.time 100 gives endTime 130, and
    /// reading it at 110 returns 20.
    /// </summary>
    private float curLifetime
    {
        get
        {
            return endTime - Time.time;
        }
        set
        {
            endTime = Time.time + value;
        }
    }

    /// <summary>
    /// Picks the stove nearest by horizontal distance, optionally only among those the player can
    /// see. It returns null, with MaxValue as the distance, when none qualify, and the &lt;= test
    /// lets a later stove win a tie.
    /// </summary>
    public static Stove GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestStoveSqrDistance)
    {
        Stove resultStove = null;
        nearestStoveSqrDistance = float.MaxValue;
        foreach (Stove stove in AllStoves)
        {
            if (bCheckPlayerVisibility && !stove.IsVisibleByPlayer)
            {
                continue;
            }

            // Matching heights drops the vertical offset; position is a value copy, so the
            // caller's vector is unchanged.
            position.y = stove.CachedTransform.position.y;
            float sqrDistanceToStove = (stove.CachedTransform.position - position).sqrMagnitude;
            if (sqrDistanceToStove <= nearestStoveSqrDistance)
            {
                resultStove = stove;
                nearestStoveSqrDistance = sqrDistanceToStove;
            }
        }

        return resultStove;
    }

    /// <summary>
    /// Appends each stove not placed manually whose squared horizontal distance from the player
    /// lies in the inclusive range, along with its active state.
    /// </summary>
    public static void GetStoves(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
    {
        Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
        foreach (Stove s in AllStoves)
        {
            if (s.IsPlacedManually)
                continue;

            playerPos.y = s.CachedTransform.position.y;

            float sqrDistance = (playerPos - s.CachedTransform.position).sqrMagnitude;
            if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
            {
                objectsList.Add(new ConstructionData(s.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.STOVE, s.IsActive));
            }
        }
    }

    /// <summary>
    /// Counts stoves built from the given item, skipping inactive ones unless bConsiderInactive is
    /// set.
    /// </summary>
    public static int GetStovesCount(int itemID, bool bConsiderInactive)
    {
        int count = 0;
        foreach (Stove s in AllStoves)
        {
            if (!bConsiderInactive && !s.IsActive)
            {
                continue;
            }

            if (s.ItemID == itemID)
            {
                count++;
            }
        }
        return count;
    }

    public static bool IsActiveStovePresent
    {
        get
        {
            foreach (Stove s in AllStoves)
            {
                if (s.IsActive)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The item must be a CampfireItem or the cast throws. Lifetime in game hours becomes real
    /// seconds scaled by the player's craft mastery factor, and the stove starts fully fuelled.
    /// </summary>
    public override void Initialize(Item item)
    {
        var fireItem = (CampfireItem)item;
        MaxLifetime = DayController.GHoursToRSeconds(fireItem.MaxLifetime) * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
        LifeRegenMod = fireItem.LifeRegenMod;
        curLifetime = MaxLifetime;
        PrefabName = fireItem.PrefabName;
        ItemID = fireItem.ID;
    }

    public override RecipeData.Types GetConstructionType()
    {
        return RecipeData.Types.STOVE;
    }

    public override float GetTTL()
    {
        return curLifetime;
    }

    /// <summary>
    /// The stove counts as usable only when the player is inside its trigger and can see it; on a
    /// change the near-stove flag and camp list are updated once.
    /// </summary>
    private void checkState()
    {
        bool bResult = HasPlayerInside && IsVisibleByPlayer;
        if (bCanBeInteractedWith != bResult)
        {
            bCanBeInteractedWith = bResult;
            GameClient.player.PlayerData.IsNearStove = bCanBeInteractedWith;
            if (bCanBeInteractedWith)
            {
                GameClient.player.PlayerData.AddCamp(this);
            }
            else
            {
                GameClient.player.PlayerData.RemoveCamp(this);
            }
        }
    }

    /// <summary>
    /// A manually placed stove starts cold and inactive, so Start removes its effect and light
    /// until it is fed.
    /// </summary>
    protected override void OnPlacedManually()
    {
        curLifetime = 0f;
        IsActive = false;
    }

    /// <summary>
    /// Captures light settings (and, via extartParticleSystems, particle settings) before any
    /// fading so Update can restore them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        extartParticleSystems();
        if (LightSource != null)
        {
            originalLightIntensity = LightSource.intensity;
            originalLightColor = LightSource.color;
        }
    }

    /// <summary>
    /// Stoves created by Load already have IsLoaded set and are in AllStoves, so only new stoves
    /// are registered here.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
        if (!IsLoaded)
        {
            GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Stove);
            AllStoves.Add(this);
        }

        // Stoves loaded with no time left, or placed manually, drop their effect and light.
        if (!IsActive)
        {
            deactivate();
        }

        IsLoaded = true;
    }

    /// <summary>
    /// Queued crafted items are handed over as soon as the player steps in; the HasPlayerInside
    /// test ignores a repeated enter.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        if (!HasPlayerInside && col.gameObject.layer == 11)
        {
            HasPlayerInside = true;
            checkState();

            if (CraftedItemsList.size > 0)
            {
                giveLootToPlayer();
            }
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (HasPlayerInside && col.gameObject.layer == 11)
        {
            HasPlayerInside = false;
            checkState();
        }
    }

    /// <summary>
    /// The added time is amount times LifeRegenMod, so feeding 100 with a modifier of 0.4 adds 40
    /// seconds.
    /// </summary>
    public void Feed(float amount)
    {
        // When the fire is out, any negative lifetime is reset to zero first so only the new fuel
        // counts.
        if (curLifetime <= 0f)
        {
            curLifetime = 0f;
            IsActive = true;
            // The light and effect are taken from a temporary prefab instance and moved under this
            // stove; the light keeps its local position from the prefab while the effect is
            // centred.
            GameObject fireObj = Resources.Load<GameObject>(PrefabName);
            GameObject fire = (GameObject)GameObject.Instantiate(fireObj);//take what we need and destroy the object

            Stove st = fire.GetComponent<Stove>();

            LightSource = st.LightSource;
            Transform lightTr = LightSource.transform;
            Vector3 prevLocalPos = lightTr.localPosition;
            lightTr.parent = CachedTransform;
            lightTr.localScale = Vector3.one;
            lightTr.localPosition = prevLocalPos;
            lightTr.localRotation = Quaternion.identity;

            Effect = st.Effect;
            Transform TR = Effect.transform;
            TR.parent = CachedTransform;
            TR.localScale = Vector3.one;
            TR.localPosition = Vector3.zero;
            TR.localRotation = Quaternion.identity;
            // Rebuilds the particle list and stored originals from the new effect so fading
            // applies to it.
            extartParticleSystems();

            // The light and effect no longer belong to this instance, so destroying it leaves them
            // under the stove.
            GameObject.Destroy(fire); //get rid of the help object
        }

        curLifetime += amount * LifeRegenMod;
    }

    /// <summary>
    /// Zero remaining time makes Update deactivate the stove on its next frame; Feed can relight
    /// it.
    /// </summary>
    public void Extinguish()
    {
        curLifetime = 0f; //It can become active again
    }

    /// <summary>
    /// Skipped time burns fuel and is clamped at zero: 20 seconds left with 50 skipped leaves 0.
    /// </summary>
    public void OnTimeSkipped(float seconds)
    {
        float timeLeft = curLifetime - seconds;
        if (timeLeft < 0f)
        {
            timeLeft = 0f;
        }

        curLifetime = timeLeft;
    }

    protected override void Update()
    {
        base.Update();

        if (IsActive)
        {
            // Running out turns the stove off once; IsActive stays false until Feed.
            if (curLifetime <= 0f)
            {
                IsActive = false;
                deactivate();
            }
            else
            {
                // With MinFadeTime 15, 14 seconds left switches to the fade look, and feeding
                // above 15 restores the originals; values are written only when the faded state
                // changes.
                bool bNewFaded = MinFadeTime > 0f && curLifetime <= MinFadeTime;

                if (bNewFaded != bFaded)
                {
                    bFaded = bNewFaded;

                    for (int i = 0; i < effectPrimaryParticleSystems.Count; i++)
                    {
                        ParticleSystem ps = effectPrimaryParticleSystems[i];
                        ps.maxParticles = bFaded ? FadeEffectMaxParticles : originalEffectMaxParticles;
                        ps.startColor = bFaded ? FadeEffectColor : originalEffectColor;
                        ps.startLifetime = bFaded ? FadeEffectLifetime : originalEffectLifetime;
                        ps.startSize = bFaded ? FadeEffectSize : originalEffectSize;
                    }

                    if (LightSource != null)
                    {
                        LightSource.intensity = bFaded ? FadeLightIntensity : originalLightIntensity;
                        LightSource.color = bFaded ? FadeLightColor : originalLightColor;
                    }
                }
            }
        }

        // Queued items are also delivered every frame while the player stays inside.
        if (HasPlayerInside && CraftedItemsList.size > 0)
        {
            giveLootToPlayer();
        }
    }

    private ThreeDimensionalClock clock;

    private ThreeDimensionalLabel lootLabel;

    private bool bFaded;

    private int originalEffectMaxParticles;

    private float originalEffectLifetime;

    private float originalEffectSize;


    private float originalLightIntensity;

    /// <summary>
    /// Square of VisibilityDistance, set in Start, so distances compare without a square root: 10
    /// gives 100.
    /// </summary>
    private float sqrVisibilityDistance;

    /// <summary>
    /// Set for stoves from Load and after Start has run.
    /// </summary>
    private bool IsLoaded;

    /// <summary>
    /// The loot label appears only while the stove is in range and holds crafted items, and is
    /// freed when it leaves range. Positions refresh on each call, and checkState runs every time.
    /// </summary>
    protected override void OnUpdate(float sqrDistanceToPlayer)
    {
        bool bIsInRange = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
        if (bIsInRange && lootLabel == null && CraftedItemsList.size > 0)
        {
            lootLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, LootLabelHeightOffset, UIColors.Instance.CampFireLabelColor);
        }
        else if (!bIsInRange && lootLabel != null)
        {
            freeLootLabel();
        }

        if (bIsInRange && clock != null)
        {
            clock.Initialize(CachedTransform.position, LabelHeightOffset);
        }

        if (bIsInRange && lootLabel != null)
        {
            lootLabel.Initialize(CachedTransform.position, LootLabelHeightOffset);
        }

        // Once the queue empties, the label stays until out of range but its text becomes empty.
        if (lootLabel != null)
        {
            updateLootLabelText();
        }

        checkState();
    }

    /// <summary>
    /// Clears the player's near-stove state while a player still exists, then drops the stove from
    /// the registry and returns its labels to the HUD.
    /// </summary>
    public void OnDestroy()
    {
        if (HasPlayerInside && GameClient.HasPlayer)
        {
            HasPlayerInside = false;
            checkState();
        }

        AllStoves.Remove(this);

        freeClock();
        freeLootLabel();
    }

    /// <summary>
    /// A crafted result is delivered at once if the player is already inside.
    /// </summary>
    public void AddCraftData(CraftedItemData craftData)
    {
        CraftedItemsList.Add(craftData);
        if (HasPlayerInside)
        {
            giveLootToPlayer();
        }
    }

    private float timeCallback()
    {
        return curLifetime;
    }

    /// <summary>
    /// Only direct children of Effect are searched, and the originals come from the first particle
    /// system found; with no Effect the list stays empty.
    /// </summary>
    private void extartParticleSystems()
    {
        effectPrimaryParticleSystems.Clear();
        if (Effect != null)
        {
            Transform effectTransform = Effect.transform;
            for (int i = 0; i < effectTransform.childCount; i++)
            {
                Transform obj = effectTransform.GetChild(i);
                ParticleSystem ps = obj.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    if (effectPrimaryParticleSystems.Count == 0)
                    {
                        originalEffectMaxParticles = ps.maxParticles;
                        originalEffectLifetime = ps.startLifetime;
                        originalEffectSize = ps.startSize;
                        originalEffectColor = ps.startColor;
                    }

                    effectPrimaryParticleSystems.Add(ps);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the effect and light objects and nulls the references so later checks skip them;
    /// Feed rebuilds them.
    /// </summary>
    private void deactivate()
    {
        if (Effect != null)
        {
            Destroy(Effect);
            Effect = null;
            effectPrimaryParticleSystems.Clear();
        }

        if (LightSource != null)
        {
            Destroy(LightSource.gameObject);
            LightSource = null;
        }
    }

    /// <summary>
    /// Completes each queued craft for the player, then empties the queue so nothing is given
    /// twice.
    /// </summary>
    private void giveLootToPlayer()
    {
        if (CraftedItemsList.size > 0)
        {
            for (int i = 0; i < CraftedItemsList.size; i++)
            {
                CraftedItemData craftData = CraftedItemsList.buffer[i];
                GameClient.player.CompleteItemCraft(craftData, null);
            }

            CraftedItemsList.Clear();
        }
    }

    /// <summary>
    /// Sums the quantities of all queued items into the localized label, so entries of 2 and 3 show
    /// 5; a total of zero leaves the text empty.
    /// </summary>
    private void updateLootLabelText()
    {
        string newLabelText = string.Empty;
        if (CraftedItemsList.size > 0)
        {
            int totalCount = 0;
            for (int i = 0; i < CraftedItemsList.size; i++)
            {
                totalCount += CraftedItemsList.buffer[i].Quantity;
            }

            if (totalCount > 0)
            {
                newLabelText = string.Format(Locale.Instance.Get("Campfire/CraftedItems"), totalCount.ToString());
            }
        }

        lootLabel.Label.text = newLabelText;
    }

    private void freeClock()
    {
        if (clock != null)
        {
            HUD.Instance.FreeStatic3DClock(clock);
            clock = null;
        }
    }

    private void freeLootLabel()
    {
        if (lootLabel != null)
        {
            HUD.Instance.FreeStatic3DLabel(lootLabel);
            lootLabel = null;
        }
    }

    ////Save\Load

    public static void Save(BinaryWriter writer, GameObject go)
    {
        // The field order here must match Load; lifetime is stored as remaining seconds, not as an
        // end time.
        writer.Write(version);
        Stove stove = go.GetComponent<Stove>();

        writer.Write(stove.PrefabName);

        writer.Write(stove.MaxLifetime);
        writer.Write(stove.LifeRegenMod);
        writer.Write(stove.curLifetime);
        writer.Write(stove.VisibilityDistance);
        writer.Write(stove.ItemID);
        writer.Write(stove.IsPlacedManually);

        writer.Write(stove.CraftedItemsList.size);
        for (int i = 0; i < stove.CraftedItemsList.size; i++)
        {
            CraftedItemData craftData = stove.CraftedItemsList.buffer[i];
            craftData.Save(writer);
        }
    }

    public static GameObject Load(BinaryReader reader)
    {
        // A version 0 record has no placement flag, and one older than 2 has no queued crafts.
        byte br_version = reader.ReadByte();
        string prefabName = reader.ReadString();

        GameObject prefabObj = Resources.Load<GameObject>(prefabName);
        GameObject fireObj = (GameObject)GameObject.Instantiate(prefabObj);
        Stove stove = fireObj.GetComponent<Stove>();
        stove.PrefabName = prefabName;

        //Construction
        stove.MaxLifetime = reader.ReadSingle();
        stove.LifeRegenMod = reader.ReadSingle();
        // The saved remaining seconds become a new end time relative to the current Time.time.
        stove.curLifetime = reader.ReadSingle();
        stove.VisibilityDistance = reader.ReadSingle();

        stove.ItemID = reader.ReadInt32();

        if (br_version >= 1)
        {
            stove.IsPlacedManually = reader.ReadBoolean();
        }

        if (br_version >= 2)
        {
            stove.CraftedItemsList.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                CraftedItemData craftData = new CraftedItemData();
                craftData.Load(reader);
                stove.CraftedItemsList.Add(craftData);
            }
        }

        // Registering here, with IsLoaded set below, keeps Start from registering the stove again.
        AllStoves.Add(stove);

        //CampFire
        stove.IsActive = stove.curLifetime > 0f;

        // IsActive comes from the loaded time above, so a stove saved with no fuel is stripped of
        // its effect and light when Start runs.
        stove.ManualConstructionItemID = -1;
        stove.IsLoaded = true;

        return stove.CachedGameObject;
    }

    /// <summary>
    /// Explicit implementation exposes the cached transform through ICampfireConstruction.
    /// </summary>
    Transform ICampfireConstruction.CachedTransform
    {
        get
        {
            return CachedTransform;
        }
    }
}
