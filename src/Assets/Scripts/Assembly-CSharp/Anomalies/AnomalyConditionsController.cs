/*
 * Decides when an anomaly acts on its victims, using a cooldown timer, an aggression level and an
 * optional nut-driven crafting state. Aggression rises from heard sounds and shots, screw nuts,
 * victims standing inside, and player item properties matched through bit masks; it decays every
 * frame and is capped at MaxAgression. Awake fills the effect delegates with no-op methods and
 * settles the crafting state, and Start normalises the weight tables and builds the masks. Update
 * either advances an active cooldown or applies effects to each victim. The serializable craft
 * types below define which nut ids move each craft circle's state.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

namespace Anomalies
{
    public class AnomalyConditionsController : CachedMonoBehaviour
    {
        [HideInInspector]public RandomAnomaly myAnomaly;

        //cooldownstuff
        public bool UseCooldown = false;
        public float CooldownTime = 5f;
        public float CooldownTillEffects = 1f;
        public bool BonusOnCooldown;
        public bool BonusOnKill;
        [HideInInspector]public float LastCooldownTime;
        /// <summary>
        /// A negative value means no timer is running; RealCooldown and OnCooldown test for a value
        /// of zero or more.
        /// </summary>
        protected float CooldownTimeLeft = -2f;
        /// <summary>
        /// Lets ProcessCooldown do its one-time work on the first frame of each cooldown; the
        /// non-cooldown branch of Update sets it back to true.
        /// </summary>
        private bool FirstCooldown = true; 

        //ressound/gunsound agression
        public bool reactOnSound = false;
        public float SoundAgressionMod = 1f;
        protected AgressionLevelSList soundListener;

        //shots sound agression
        public bool reactOnShots = false;
        public float ShotAgressionMod = 1f;

        //nut sound agression
        public bool reactOnNut = false;
        public bool slowNut = false;
        public bool throwNut = false;
        /// <summary>
        /// Per nut id, whether hitting the anomaly with that nut starts the cooldown.
        /// </summary>
        public Dictionary<int, bool> CooldownOnScrewNut = new Dictionary<int, bool>();
        /// <summary>
        /// Per nut id aggression weights; Start divides them by NutAgressionWeightSum.
        /// </summary>
        public Dictionary<int, float> ScrewNutAgression = new Dictionary<int, float>();
        public float NutAgressionWeightSum = 0f;

        // inventory agression
        public Dictionary<int, float> SlotAgression = new Dictionary<int, float>();
        public Dictionary<int, float> InventoryAgression = new Dictionary<int, float>();
        public float SlotAgressionWeightSum = 0f;
        public float InvAgressionWeightSum = 0f;
        /// <summary>
        /// Bit n is set when property id n has a weight in SlotAgression; built in Start and ANDed
        /// with the player's slot property mask.
        /// </summary>
        long SlotAgressionMask = 0;
        long InventoryAgressionMask = 0;
        




        //inside agression
        public float MaxAgression = 20f;
        public float AgressionLoss = 1f;
        public float MinGrowth = 0.2f;
        public float _agression = 0f;
        public bool UseAgression = false;
        private bool PopUpAgression = true;
        private bool PopUpEffects = true;
        private int max_agressionId = -1;
        private float NextEffectPopup = -50f;
        public float NextPopupOffset = 30f;
        public float AgressionPerSecondWhileInside = 5f;

        //spontainious explodsion constants
        public float SpontaniousExplosionGrowth = 0.8f;
        public bool AgressionOnInside = false;
        public bool UseSpontaniousExplosion = false;

        //craft stuff
        public bool IsCraftSystem = false;
        public bool DoneCrafting = false;
        public bool DisableAfterCraft = false;
        public bool CooldownAfterCraft = false;
        public List<AnomalyCraftCircle> CraftCircles = new List<AnomalyCraftCircle>();
        /// <summary>
        /// Percent chance, 0 to 100, that a crafting anomaly starts already crafted.
        /// </summary>
        public float AlreadyCraftedProbability = 10f;

        //debuffs/buffs stuff
        public bool ApplyOnEnter = false;
        /// <summary>
        /// Effects stop when the victim enters the anomaly.
        /// </summary>
        public bool EffectsEndInAnomaly = false;//stops when enter anomaly
        public bool UseBuffDebuffLimit = false;//only apply with those debuffs\buffs
        public float DebuffsRefreshPeriod = 1f;//how often do we apply effects
        public List<Debuffs.DebuffType> ApplyWith = new List<Debuffs.DebuffType>();//what debuff requirements
        public List<bool> WithBuffs = new List<bool>();//what are this requirements

        //effect methods
        [HideInInspector]public EffectsRefresher refreshEffects;
        [HideInInspector]public ScrewNutEffects screwNutEffects;
        [HideInInspector]public AOEActivation aoeActivation;
        



        //effects
        protected BetterList<Rigidbody> Nuts = new BetterList<Rigidbody>();
        protected BetterList<Vector3> OriginalVel = new BetterList<Vector3>();
        protected string PopupOnNutText = string.Empty;

        protected void EmptyRefresher(AnomalyVictimData a, float b) { }
        protected bool EmptyScrewNutEffects(Transform trans, int id) { return false; }
        protected void EmptyAOEActivation() { }
        /// <summary>
        /// The three delegates start as no-op methods, so invoking them never hits a null delegate
        /// before real ones are assigned.
        /// </summary>
        public void Awake()
        {
            refreshEffects = new EffectsRefresher(EmptyRefresher);
            aoeActivation = new AOEActivation(EmptyAOEActivation);
            screwNutEffects = new ScrewNutEffects(EmptyScrewNutEffects);
            float doCraft = UnityEngine.Random.Range(0f, 1f);
            // Example: AlreadyCraftedProbability 10 means a roll of 0.1 or less marks it crafted.
            // An anomaly without the craft system is always marked done, which makes MayDropItem
            // true.
            if (!IsCraftSystem || doCraft <= AlreadyCraftedProbability / 100f)//already crafted
            {
                DoneCrafting = true;
                IsCraftSystem = false;
            }
        }

        //initializers for agression-based stuff (sound, nuts and inventory)
        public void Start()
        {
            if (reactOnSound || reactOnShots)
            {
                // The listener exists only when sound or shot reactions are on; HearSound and
                // HearShots check it for null.
                soundListener = new AgressionLevelSList(CachedTransform, mySqrSize);
            }

            // Divides each weight by the sum so the table adds up to 1. Example: weights 2 and 6
            // with sum 8 become 0.25 and 0.75. The table is left unchanged when the sum is zero.
            if (NutAgressionWeightSum != 0f)
            {
                List<int> keys = new List<int>(ScrewNutAgression.Keys);
                foreach (int key in keys)
                {
                    ScrewNutAgression[key] = ScrewNutAgression[key] / NutAgressionWeightSum;
                }
            }
            if (InvAgressionWeightSum != 0f)
            {
                List<int> keys = new List<int>(InventoryAgression.Keys);

                InventoryAgressionMask = 0;
                foreach (int key in keys)
                {
                    InventoryAgression[key] = InventoryAgression[key] / InvAgressionWeightSum;
                    // Each key sets its own bit, so keys must be bit positions from 0 to 63;
                    // adding equals OR-ing here because dictionary keys are unique.
                    long imask = 1L << key;
                    InventoryAgressionMask += imask;
                }
            }
            if (SlotAgressionWeightSum != 0f)
            {
                List<int> keys = new List<int>(SlotAgression.Keys);
                SlotAgressionMask = 0;
                foreach (int key in keys)
                {
                    SlotAgression[key] = SlotAgression[key] / SlotAgressionWeightSum;
                    long imask = 1L << key;
                    SlotAgressionMask += imask;
                }
            }
        }



        //debuff and buff requirements helper
        public bool CheckDebuffs(AnomalyVictimData victim)
        {
            if (!UseBuffDebuffLimit)
            {
                return true;
            }
            // Whether effects may apply is decided by the victim's debuff controller, checked
            // against the parallel ApplyWith and WithBuffs lists.
            return victim.VictimController.CheckIfHasOne(ApplyWith, WithBuffs);
        }

        //public updaters
        public void ProcessCooldown()
        {
            // Runs once per cooldown. Each current victim gets a refresh with distance 100, far
            // past the 0-to-1 range used while the anomaly is active, and the tracked nuts are
            // dropped only while the timer itself is running.
            if (FirstCooldown)
            {
                //if first coldown entry - remove immediate effects
                BetterList<AnomalyVictimData> vict = myAnomaly.VictimsList;
                for (int i = 0; i < vict.size; i++)
                {
                    AnomalyVictimData victim = vict[i];
                    refreshEffects(victim, 100f);
                }
                FirstCooldown = false;
                if (RealCooldown)
                {
                    //zero-ing nuts
                    Nuts.Clear();
                    OriginalVel.Clear();
                }
            }
        }
        public void ProcessPlayerAgression()
        {
            // Only properties that both the player has and this anomaly weights survive the AND.
            // The loop then reads bits from lowest to highest. Example: 0b101 adds
            // SlotAgression[0] and SlotAgression[2]. Each call adds the full weights, not scaled
            // by frame time.
            long maskone = GameClient.player.InventorySlots.PropertiesMask & SlotAgressionMask;
            int pow = 0;

            while (maskone != 0)
            {
                if (maskone % 2 == 1)
                {
                    _agression += SlotAgression[pow];
                }
                maskone /= 2;
                pow++;
            }
            maskone = GameClient.player.Inventory.PropertiesMask & InventoryAgressionMask;
            pow = 0;
            while (maskone != 0)
            {
                if (maskone % 2 == 1)
                {
                    _agression += InventoryAgression[pow];
                }
                maskone /= 2;
                pow++;
            }
        }
        public void Update()
        {
            //deleting self if crafted
            if (IsCraftSystem && DoneCrafting && DisableAfterCraft)

            {
                // Crafted anomalies set to disable themselves are destroyed once the reward has
                // dropped.
                if (myAnomaly.ItemDropped)
                {
                    Destroy(gameObject);
                }
            }

            if (IsCraftSystem && UseCooldown && DoneCrafting && CooldownAfterCraft)
            {
                //activate cooldown
                if (myAnomaly.ItemDropped)
                {
                    // Starts a single post-craft cooldown; clearing IsCraftSystem keeps this from
                    // firing again.
                    CooldownTimeLeft = CooldownTime;
                    _agression = 0f;
                    // once for lifetime
                    IsCraftSystem = false;
                }
            }

            if (AgressionOnInside)
            {
                //if there is any other useful conditions
                _agression += myAnomaly.VictimsList.size * AgressionPerSecondWhileInside * Time.deltaTime;
                _agression = Mathf.Min(_agression, MaxAgression);
            }
            if (reactOnSound || reactOnShots)
            {
                // Keeps the listener's range equal to the current squared size, which can change
                // as the anomaly grows.
                soundListener.maxMagnitude = mySqrSize;
            }

            //updating cooldown time
            if (OnCooldown)
            {
                ProcessCooldown();
                if (CooldownTimeLeft >= 0f)
                {
                    // While the timer runs, aggression is held at 0. LastCooldownTime is stamped
                    // on the frame the timer drops below zero.
                    CooldownTimeLeft -= Time.deltaTime;
                    if (CooldownTimeLeft < 0f)
                    {
                        LastCooldownTime = Time.time;
                    }
                    _agression = 0f;
                }

                //still updating agression
                if (UseAgression)
                {
                    BetterList<AnomalyVictimData> vict = myAnomaly.VictimsList;
                    for (int i = 0; i < vict.size; i++)
                    {
                        if (vict[i].IsPlayer)
                        {
                            ProcessPlayerAgression();
                            break;
                        }
                    }
                }
                
            }
            else
            {
                // Arms ProcessCooldown for the next cooldown.
                FirstCooldown = true;

                //we can do spells
                BetterList<AnomalyVictimData> vict = myAnomaly.VictimsList;
                bool hasDamaged = false;
                for (int i = 0; i < vict.size; i++)
                {
                    AnomalyVictimData victim = vict[i];

                    //someone has teleported, doing some common sense
                    if (victim == null || victim.VictimTransform == null || !CheckDebuffs(victim))
                    {
                        // Entries without a live transform are removed, and i is stepped back so
                        // the shifted next entry is not skipped. Victims that fail only the debuff
                        // check stay in the list.
                        if (victim == null || victim.VictimTransform == null)
                        {
                            vict.RemoveAt(i);
                            i--;
                        }
                        continue;
                    }

                    if (victim.IsPlayer && UseAgression)
                    {
                        ProcessPlayerAgression();
                    }

                    //damage or buff as needed
                    if (Time.time >= victim.NextDebuffTime ||
                        (ApplyOnEnter && !victim.AppliedOnce))
                    {
                        // Horizontal distance minus half the victim's wider footprint, scaled so 0
                        // is the centre and 1 is the edge (mySize is treated as a diameter).
                        // Example: 3 units away, 1 unit wide, size 10 gives 2.5, and 2 * 2.5 / 10
                        // = 0.5.
                        Vector3 dist = victim.VictimTransform.position - CachedTransform.position;
                        dist.y = 0f;
                        Vector3 sizeVictim = victim.VictimTransform.collider.bounds.size;
                        float my_dist = dist.magnitude - Mathf.Max(sizeVictim.x, sizeVictim.z) / 2;
                        my_dist = 2 * my_dist / myAnomaly.mySize;

                        victim.AppliedOnce = true;

                        refreshEffects(victim, my_dist);
                        victim.NextDebuffTime = Time.time + DebuffsRefreshPeriod;
                        hasDamaged = true;
                    }

                    //cooldown activation
                    if (hasDamaged && UseCooldown)
                    {
                        // OnCooldown was already read for this frame, so every later victim in the
                        // list is still processed; each damaged victim only restarts the timer.
                        CooldownTimeLeft = CooldownTime;
                        _agression = 0f;
                    }
                }
                
                //anomaly will detonate itself from time to time
                if (UseSpontaniousExplosion && !OnCooldown && myAnomaly.GrowCurveValue >= SpontaniousExplosionGrowth)
                {
                    aoeActivation();
                    //trigger cooldown
                    if (UseCooldown)
                    {
                        CooldownTimeLeft = CooldownTime;
                    }
                    _agression = 0f;
                }
            }

            //correct storms' velocity
            for (int i = 0; i < Nuts.size; i++)
            {
                Rigidbody rb = Nuts[i];
                if (rb != null && rb.velocity.sqrMagnitude  > 0.05f)
                {
                    // Scales each tracked nut's stored velocity by its distance from the centre
                    // relative to the size. Example: a nut 5 units out in a size 10 anomaly moves
                    // at half its original velocity. Nuts that are gone or nearly stopped are
                    // removed from both parallel lists.
                    rb.velocity = OriginalVel[i] * (rb.transform.position - CachedTransform.position).magnitude / myAnomaly.mySize;
                }
                else
                {
                    Nuts.RemoveAt(i);
                    OriginalVel.RemoveAt(i);
                    i--;
                    continue;
                }
            }

            //updating agression
            if (UseAgression)
            {
                // Decays aggression over time and clamps it to the range 0 to MaxAgression.
                _agression -= AgressionLoss * Time.deltaTime;
                _agression = Mathf.Max(_agression, 0f);
                _agression = Mathf.Min(_agression, MaxAgression);
            }
        }

        //sound agression
        public void HearSound(HeardSoundData data)
        {
            if (reactOnSound && soundListener != null)
            {
                // The listener's response is scaled by SoundAgressionMod and capped; HearShots
                // works the same way with ShotAgressionMod.
                _agression += soundListener.HearSound(data, 1f, false) * SoundAgressionMod;
                _agression = Mathf.Min(_agression, MaxAgression);
            }
        }

        //shots agression
        public void HearShots(HeardSoundData data)
        {
            if (reactOnShots && soundListener != null)
            {
                _agression += soundListener.HearSound(data, 1f, false) * ShotAgressionMod;
                _agression = Mathf.Min(_agression, MaxAgression);
            }
        }

        /// <summary>
        /// Joins the localised property names for the ids flagged in the parallel popups list, one
        /// per line; popups must be at least as long as Ids.
        /// </summary>
        public void InitPopups(List<int> Ids, List<bool> popups)
        {
            PopupOnNutText = string.Empty;
            for (int i = 0; i < Ids.Count; i++)
            {
                if (popups[i])
                {
                    if (PopupOnNutText.Length > 0) PopupOnNutText += "\n";
                    PopupOnNutText += Locale.Instance.Get("UI/Anomalies/Properties/" + AnomalyPropertiesIndentirifers.S.IdentifiersMap[Ids[i]]);
                }
            }
        }

        //on effect causer
        public void OnScrewNut(Collider col, int id)
        {
            // Nuts are ignored while the remaining cooldown is at least CooldownTillEffects.
            // Example: CooldownTime 5 and CooldownTillEffects 1 block nuts for the first 4
            // seconds.
            if (!reactOnNut || StopEffects)
            {
                return;
            }
            screwNutEffects(col.transform, id);
            //nut agression
            float agr = 0f;
            if (ScrewNutAgression != null && ScrewNutAgression.TryGetValue(id, out agr))
            {
                _agression += agr;
                _agression = Mathf.Min(_agression, MaxAgression);
                // Only the earliest time of the next nut popup is pushed forward here.
                if (PopUpEffects && PopupOnNutText != string.Empty && Time.time > NextEffectPopup)
                {
                    NextEffectPopup = Time.time + NextPopupOffset;
                }                
            }

            //nut cooldown activation
            bool enable_cooldown = false;
            if (UseCooldown && CooldownOnScrewNut != null && CooldownOnScrewNut.TryGetValue(id, out enable_cooldown) && enable_cooldown)
            {
                CooldownTimeLeft = CooldownTime;
            }

            //nut crafting
            if (IsCraftSystem && !DoneCrafting)
            {
                // Crafting counts as done only if every circle ends at state 0. A circle that this
                // nut id does not affect must already be at 0.
                DoneCrafting = true;
                foreach (var circ in CraftCircles)
                {
                    int idx = 0;
                    if (!circ.ItemIdsToAmounts.TryGetValue(id, out idx))
                    {
                        DoneCrafting = DoneCrafting && (circ.currentState == 0);
                        continue;
                    }

                    circ.currentState -= idx;
                    // Negative states wrap around by adding states. Example: states 3, current 2,
                    // amount 4 gives -2, then 1. With lockOnReach set, the state clamps to 0
                    // instead.
                    while (circ.currentState < 0 && circ.states > 0)
                    {
                        if (circ.lockOnReach)
                        {
                            circ.currentState = 0;
                        }
                        else
                        {
                            circ.currentState += circ.states;
                        }
                    }
                    DoneCrafting = DoneCrafting && (circ.currentState == 0);
                }
            }
        }

        public bool MayDropItem
        {
            get
            {
                return DoneCrafting;
            }
        }


        //properties
        public float Agression
        {
            get
            {
                if (UseAgression)
                {
                    // Aggression as a 0..1 fraction of MaxAgression; 0 when aggression is not
                    // used.
                    return Mathf.Clamp01(_agression / MaxAgression);
                }
                return 0f;
            }
        }
        public bool StopEffects
        {
            get
            {
                return UseCooldown && CooldownTimeLeft >= CooldownTillEffects;
            }
        }
        public bool RealCooldown
        {
            get
            {
                return UseCooldown && CooldownTimeLeft >= 0;
            }
        }
        public bool OnCooldown
        {
            get
            {
                // && binds tighter than ||, so this is a running timer, or low growth while
                // aggression is used.
                return UseCooldown && CooldownTimeLeft >= 0 || UseAgression && myAnomaly.GrowCurveValue < MinGrowth;
            }
        }
        protected float mySqrSize
        {
            get
            {
                float mySize = myAnomaly.mySize;
                return mySize * mySize;
            }
        }
    }

    #region Serializable stuff: AnomalyCraftType
    public class AnomalyCraftType : ISerializable
    {
        public string name = String.Empty;
        /// <summary>
        /// Nut id mapped to how many steps it moves a circle's state.
        /// </summary>
        public Dictionary<int, int> ItemIdsToAmounts = new Dictionary<int, int>();

        protected byte version
        {
            get { return 0; }
        }

        /// <summary>
        /// Writes a version byte, the name, the entry count, then key and value pairs; Load reads
        /// the same order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(version);
            writer.Write(name);

            //items save
            int psz = ItemIdsToAmounts.Count;
            writer.Write(psz);
            foreach (var kp in ItemIdsToAmounts)
            {
                writer.Write(kp.Key);
                writer.Write(kp.Value);
            }
        }

        public void Load(BinaryReader reader)
        {
            byte ver = reader.ReadByte();
            ItemIdsToAmounts.Clear();
            name = reader.ReadString();

            //load items
            int psz = reader.ReadInt32();
            for (int i = 0; i < psz; i++)
            {
                int k = reader.ReadInt32();
                int v = reader.ReadInt32();
                ItemIdsToAmounts.Add(k, v);
            }
        }

        /// <summary>
        /// Adds the id, or overwrites its amount if it is already present.
        /// </summary>
        public void SetItem(int id, int amount)
        {
            if (ItemIdsToAmounts.ContainsKey(id))
            {
                ItemIdsToAmounts[id] = amount;
            }
            else
            {
                ItemIdsToAmounts.Add(id, amount);
            }
        }
    }
    #endregion Serializable stuff: AnomalyCraftType

    #region Serializable stuff: AnomalyCraftCircle
    public class AnomalyCraftCircle : ISerializable
    {
        public int typeId = 0;
        public int states = 2;
        public float minDistance = 0f;
        public float maxDistance = 10f;
        public bool lockOnReach = false;

        /// <summary>
        /// Runtime progress; not part of the saved format, so Load leaves it unchanged.
        /// </summary>
        public int currentState = 0;

        private Dictionary<int, int> _ItemIdsToAmounts = null;
        public Dictionary<int, int> ItemIdsToAmounts
        {
            get
            {
                // On first use, takes the amounts dictionary of the shared craft type with this
                // typeId; circles of the same type share that dictionary.
                if (_ItemIdsToAmounts == null)
                {
                    _ItemIdsToAmounts = AnomalyCraftSystemProperties.S.Descriptions[typeId].ItemIdsToAmounts;
                }
                return _ItemIdsToAmounts;
            }
        }

        protected byte version
        {
            get { return 0; }
        }
        /// <summary>
        /// Copies the settings and current state but not the cached dictionary, which the clone
        /// looks up again on first use.
        /// </summary>
        public AnomalyCraftCircle Clone()
        {
            AnomalyCraftCircle nn = new AnomalyCraftCircle();
            nn.typeId = typeId;
            nn.states = states;
            nn.currentState = currentState;
            nn.minDistance = minDistance;
            nn.maxDistance = maxDistance;
            nn.lockOnReach = lockOnReach;
            return nn;
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(version);
            writer.Write(typeId);
            writer.Write(states);
            writer.Write(minDistance);
            writer.Write(maxDistance);
            writer.Write(lockOnReach);
        }

        public void Load(BinaryReader reader)
        {
            byte ver = reader.ReadByte();
            typeId = reader.ReadInt32();
            states = reader.ReadInt32();
            minDistance = reader.ReadSingle();
            maxDistance = reader.ReadSingle();
            lockOnReach = reader.ReadBoolean();
        }
    }
    #endregion Serializable stuff: AnomalyCraftCircle

    #region Serializable stuff: AnomalyCraftSystemProperties
    public class AnomalyCraftSystemProperties : ISerializable
    {
        public Dictionary<int, AnomalyCraftType> Descriptions = new Dictionary<int, AnomalyCraftType>();
        private static AnomalyCraftSystemProperties _S = null;
        public static AnomalyCraftSystemProperties S
        {
            // Created and loaded on first access.
            get
            {
                if (_S == null)
                {
                    _S = new AnomalyCraftSystemProperties();
                    _S.LoadData();
                }
                return _S;
            }
        }

        protected byte version
        {
            get { return 0; }
        }
        protected bool LoadData()
        {
            return Useful.LoadUpdatableData("AnomalyCraftProperties", "Data", this);
        }

        /// <summary>
        /// Reloads into the existing instance, creating it first if needed.
        /// </summary>
        public static void Reload()
        {
            if (_S == null)
            {
                _S = new AnomalyCraftSystemProperties();
            }
            _S.LoadData();
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(version);
            int psz = Descriptions.Count;
            writer.Write(psz);
            foreach (var kp in Descriptions)
            {
                writer.Write(kp.Key);
                kp.Value.Save(writer);
            }
        }

        /// <summary>
        /// Clears existing entries first, then reads a version byte, a count, and for each entry
        /// its key followed by an AnomalyCraftType record.
        /// </summary>
        public void Load(BinaryReader reader)
        {
            Descriptions.Clear();
            byte ver = reader.ReadByte();
            int psz = reader.ReadInt32();
            for (int i = 0; i < psz; i++)
            {
                int k = reader.ReadInt32();

                AnomalyCraftType d = new AnomalyCraftType();
                d.Load(reader);
                Descriptions.Add(k, d);
            }
        }
    }
    #endregion Serializable stuff: AnomalyCraftSystemProperties
}
