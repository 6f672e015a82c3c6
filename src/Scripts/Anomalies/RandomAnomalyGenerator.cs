/*
 * Builds an anomaly at runtime by adding controller components to its own GameObject, driven by a
 * list of ids from the PossibleAnomalyProperties catalogue. Each property's Type bit flags pick
 * which Add helpers run. Each helper creates its component on first use and merges the property's
 * data into it. Spawn keeps the object inactive while this happens and activates it at the end, so
 * the new components only receive Unity's Awake and OnEnable once they are fully configured. Save
 * writes the applied ids, the placement box, the position and the RandomAnomaly state. Load
 * rebuilds the object by replaying those ids through Spawn and then restoring the rest.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Anomalies
{
    public class RandomAnomalyGenerator : CachedMonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        public int AnomalyId;
        [System.NonSerialized]
        private RandomAnomalyGeneratorServer MyGenerator;
        [System.NonSerialized]
        public Vector3 Center = Vector3.zero;
        [System.NonSerialized]
        public Vector3 HWD = Vector3.zero;
        [System.NonSerialized]
        private List<int> PropertyIDs = new List<int>();
        [System.NonSerialized]
        private List<int> ArtifactReactionIDs = new List<int>();
        [System.NonSerialized]
        private List<bool> PopupsOnScrewNuts = new List<bool>();
        [System.NonSerialized]
        private List<bool> PopupsOnEntrances = new List<bool>();
        [System.NonSerialized]
        private List<int> GenerationPropertyIDs = new List<int>();
        [System.NonSerialized]
        private bool AlreadyWaken;
        [System.NonSerialized]
        private RandomAnomaly myRandomAnomaly;
        private AnomalyBonusesController myBonuses;
        private AnomalyPrefabsController myPrefabs;
        private AnomalyShadowController myShadows;
        private AnomalyConditionsController myConditions;
        private AnomalyGrowCurveController myGrowth;
        private RadiationEffectController myRadiationEffect;
        private AnomalyPassiveVisualsController myPassiveVisuals;
        private AnomalyEffectsController myEffects;
        private AnomalyMovementController myMovement;
        private AnomalyCollisionController myCollision;
        /// <summary>
        /// ILift and BonusOnKill are collected while the properties are applied and pushed to the
        /// components after the loop. ILift is OR-ed across properties, and for BonusOnKill the
        /// last bonus property wins.
        /// </summary>
        private bool ILift = false;
        private bool BonusOnKill = false;
        /// <summary>
        /// Written first by Save. Load picks the name reader from it: 1 or higher uses
        /// NewStringSaver.
        /// </summary>
        private byte version = 1;
        /// <summary>
        /// Maps a craft circle's typeId to its index in myConditions.CraftCircles, so a later
        /// property with the same type replaces that circle instead of adding another.
        /// </summary>
        private Dictionary<int, int> AlreadyAddedCrafts = new Dictionary<int, int>();

        protected virtual void RandomizePosition()
        {
            // Uniform within the box. With HWD zero, the result is exactly Center.
            CachedTransform.position = Center + new Vector3(UnityEngine.Random.Range(-HWD.x, HWD.x), UnityEngine.Random.Range(-HWD.y, HWD.y), UnityEngine.Random.Range(-HWD.z, HWD.z));
        }

        public virtual void ReCenter()
        {
            // The position is picked before the 3-unit default below is applied, so a zero HWD
            // still places the anomaly exactly at Center.
            RandomizePosition();

            if (myMovement != null)
            {
                if (HWD == Vector3.zero)
                {
                    HWD = new Vector3(3f, 3f, 3f);
                }
                myMovement.Center = Center;
                myMovement.LowBounds = Center - HWD;
                myMovement.HighBounds = Center + HWD;
                myMovement.ReCenter();
            }
        }

        private void Spawn(List<int> inProperties)
        {
            PossibleAnomalyProperties myProperties = PossibleAnomalyProperties.S;
            gameObject.SetActive(false);
            GenerationPropertyIDs.Clear();
            for (int i = 0; i < inProperties.Count; i++)
            {
                int myPropertyId = inProperties[i];
                // Ids index the catalogue directly, so an id outside the list makes the List
                // indexer throw.
                UniversalAnomalyProperty curProp = myProperties.PossibleProperties[myPropertyId];
                if (curProp.Type == AnomalyPropertyType.NONE)
                {
                    // NONE entries are not recorded, so they are not saved either.
                    continue;
                }
                GenerationPropertyIDs.Add(myPropertyId);
                AddProperty(curProp);
            }

            // Makes sure an AnomalyCollisionController exists even when no property carried the
            // COLLIDER flag, because the next line and InitPopups need it.
            AddCollision();
            myCollision.ILift = ILift;

            // Created here when no property had CONDITIONS, so InitPopups always has a target.
            if (myConditions == null)
            {
                myConditions = gameObject.AddComponent<AnomalyConditionsController>();
            }
            myConditions.BonusOnKill = BonusOnKill;
            myConditions.InitPopups(PropertyIDs, PopupsOnScrewNuts);
            myCollision.InitPopups(PropertyIDs, PopupsOnEntrances);


            myRandomAnomaly = gameObject.AddComponent<RandomAnomaly>();
            // Assigns the list reference, so the RandomAnomaly and this generator share the same
            // ArtifactReactionIDs list.
            myRandomAnomaly.ArtifactReactionIDs = ArtifactReactionIDs;
            myRandomAnomaly.AnomalyID = AnomalyId;

            RandomizePosition();

            gameObject.SetActive(true);
        }

        public void AwakeFromList(List<int> inProps)
        {
            Spawn(inProps);
        }

        public void Save(BinaryWriter writer)
        {
            // The field order here must match what Load reads: version, name, ids, Center, HWD,
            // position, then the RandomAnomaly block.
            writer.Write(version);
            NewStringSaver.Save(name, writer);
            int idsCount = GenerationPropertyIDs.Count;
            writer.Write(idsCount);
            for (int i = 0; i < idsCount; i++)
            {
                writer.Write(GenerationPropertyIDs[i]);
            }
            UsefulServer.SerializeVector3(writer, Center);
            UsefulServer.SerializeVector3(writer, HWD);
            UsefulServer.SerializeVector3(writer, CachedTransform.position);
            myRandomAnomaly.Save(writer);
        }

        public static GameObject Load(BinaryReader reader)
        {
            byte version = reader.ReadByte();
            // Spawn re-activates the object at its end, so it is active again by the time Load
            // returns.
            GameObject resultObj = new GameObject(version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader));
            resultObj.SetActive(false);
            resultObj.layer = 22;
            RandomAnomalyGenerator resultGenerator = resultObj.AddComponent<RandomAnomalyGenerator>();
            List<int> props = new List<int>();
            int propsCount = reader.ReadInt32();
            for (int i = 0; i < propsCount; i++)
            {
                props.Add(reader.ReadInt32());
            }
            // Spawn runs while Center and HWD are still zero, so its random position and any
            // movement bounds are worked out around the origin. The next three lines replace them
            // with the loaded values, and the saved position then overrides the random one.
            resultGenerator.AwakeFromList(props);
            resultGenerator.Center = UsefulServer.DeSerializeVector3(reader);
            resultGenerator.HWD = UsefulServer.DeSerializeVector3(reader);
            resultGenerator.ReCenter();
            resultGenerator.CachedTransform.position = UsefulServer.DeSerializeVector3(reader);
            // This must follow AwakeFromList, because that is where myRandomAnomaly is created.
            resultGenerator.myRandomAnomaly.Load(reader);
            resultGenerator.CachedTransform.parent = G.S.GetObjectParent(resultObj);
            return resultObj;
        }

        protected AnomalyPropertyType AddProperty(UniversalAnomalyProperty addMe)
        {
            // An id of -1 adds no popup entries, and repeated ids are skipped, which keeps the
            // three parallel lists aligned.
            if (addMe.PropertyID != -1 && !PropertyIDs.Contains(addMe.PropertyID))
            {
                PropertyIDs.Add(addMe.PropertyID);
                PopupsOnScrewNuts.Add(addMe.PopupOnScrewNut);
                PopupsOnEntrances.Add(addMe.PopupOnEntrance);
            }
            if (addMe.ArtifactsReaction != null)
            {
                int curArtReact;
                for (int i = 0; i < addMe.ArtifactsReaction.Count; i++)
                {
                    curArtReact = addMe.ArtifactsReaction[i];
                    // Negative reaction ids are ignored, and each id is kept only once.
                    if (curArtReact >= 0 && !ArtifactReactionIDs.Contains(curArtReact))
                    {
                        ArtifactReactionIDs.Add(curArtReact);
                    }
                }
            }
            // Flags are tested one by one, so a single property can feed several controllers.
            if ((addMe.Type & AnomalyPropertyType.CONDITIONS) == AnomalyPropertyType.CONDITIONS)
            {
                AddCondition(addMe);
            }
            // DAMAGEMOD, SCALEMOD and GROWCURVE each call AddGrowth, which checks all three flags
            // itself. A property carrying several of them sets the same values again on each call.
            if ((addMe.Type & AnomalyPropertyType.DAMAGEMOD) == AnomalyPropertyType.DAMAGEMOD)
            {
                AddGrowth(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.SCALEMOD) == AnomalyPropertyType.SCALEMOD)
            {
                AddGrowth(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.GROWCURVE) == AnomalyPropertyType.GROWCURVE)
            {
                AddGrowth(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.EFFECTS) == AnomalyPropertyType.EFFECTS)
            {
                AddEffects(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.VISUALS) == AnomalyPropertyType.VISUALS)
            {
                AddPassiveVisuals(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.MOVEMENT) == AnomalyPropertyType.MOVEMENT)
            {
                AddMovement(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.NOISEEFFECT) == AnomalyPropertyType.NOISEEFFECT)
            {
                AddRadiationEffect(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.BONUS) == AnomalyPropertyType.BONUS)
            {
                AddBonus(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.PREFAB) == AnomalyPropertyType.PREFAB)
            {
                AddPrefab(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.SHADOW) == AnomalyPropertyType.SHADOW)
            {
                AddShadow(addMe);
            }
            if ((addMe.Type & AnomalyPropertyType.COLLIDER) == AnomalyPropertyType.COLLIDER)
            {
                AddCollision(addMe);
            }
            return addMe.Type;
        }

        protected void AddCondition(UniversalAnomalyProperty addMe)
        {
            // The weight sums are zeroed only when this method creates the component. Later
            // properties add to them.
            if (myConditions == null)
            {
                myConditions = gameObject.AddComponent<AnomalyConditionsController>();
                myConditions.NutAgressionWeightSum = 0;
                myConditions.InvAgressionWeightSum = 0;
                myConditions.SlotAgressionWeightSum = 0;
            }
            Dictionary<ItemReaction, float> myAggrO;
            myAggrO = AnomalyAggressionDescriptions.S.GetAggressionsByPropID(addMe.PropertyID);
            if (myAggrO != null)
            {
                bool equalNUT = false;
                bool equalSLOT = false;
                bool equalINV = false;
                float toAdd;
                // Each entry is scaled by the property's AgressionWeight and added to the existing
                // per-item value. WEAPON or ANY entries feed the screw-nut table, INVENTORY or ANY
                // feed the inventory table, and SLOT feeds only the slot table. Each category's
                // weight sum grows once per property. Example: weight 2 with WEAPON item 5 at 0.5
                // gives ScrewNutAgression[5] = 1 and a nut sum of 2. A second property of weight 1
                // with ANY item 5 at 1 raises these to 2 and 3, and sets InventoryAgression[5] = 1
                // with an inventory sum of 1.
                foreach (KeyValuePair<ItemReaction, float> keyPair in myAggrO)
                {
                    if (keyPair.Key.type == AnomalyReactionType.WEAPON || keyPair.Key.type == AnomalyReactionType.ANY)
                    {
                        if (!equalNUT)
                        {
                            myConditions.NutAgressionWeightSum += addMe.AgressionWeight;
                            equalNUT = true;
                        }
                        if (!myConditions.ScrewNutAgression.TryGetValue(keyPair.Key.itemID, out toAdd))
                        {
                            myConditions.ScrewNutAgression.Add(keyPair.Key.itemID, keyPair.Value * addMe.AgressionWeight);
                        }
                        else
                        {
                            myConditions.ScrewNutAgression[keyPair.Key.itemID] = toAdd + (keyPair.Value * addMe.AgressionWeight);
                        }
                    }
                    if (keyPair.Key.type == AnomalyReactionType.INVENTORY || keyPair.Key.type == AnomalyReactionType.ANY)
                    {
                        if (!equalINV)
                        {
                            myConditions.InvAgressionWeightSum += addMe.AgressionWeight;
                            equalINV = true;
                        }
                        if (!myConditions.InventoryAgression.TryGetValue(keyPair.Key.itemID, out toAdd))
                        {
                            myConditions.InventoryAgression.Add(keyPair.Key.itemID, keyPair.Value * addMe.AgressionWeight);
                        }
                        else
                        {
                            myConditions.InventoryAgression[keyPair.Key.itemID] = toAdd + (keyPair.Value * addMe.AgressionWeight);
                        }
                    }
                    if (keyPair.Key.type == AnomalyReactionType.SLOT)
                    {
                        if (!equalSLOT)
                        {
                            myConditions.SlotAgressionWeightSum += addMe.AgressionWeight;
                            equalSLOT = true;
                        }
                        if (!myConditions.SlotAgression.TryGetValue(keyPair.Key.itemID, out toAdd))
                        {
                            myConditions.SlotAgression.Add(keyPair.Key.itemID, keyPair.Value * addMe.AgressionWeight);
                        }
                        else
                        {
                            myConditions.SlotAgression[keyPair.Key.itemID] = toAdd + (keyPair.Value * addMe.AgressionWeight);
                        }
                    }
                }
            }
            // The settings below overwrite rather than merge, so the last property that enables
            // each group decides its values.
            if (addMe.IsCooldown)
            {
                myConditions.UseCooldown = true;
                myConditions.CooldownTime = addMe.CooldownTime;
                myConditions.CooldownTillEffects = addMe.CooldownDmgEffectDiff;
                myConditions.BonusOnCooldown = addMe.BonusOnCooldown;
            }
            if (addMe.IsSound)
            {
                myConditions.reactOnSound = true;
                myConditions.SoundAgressionMod = addMe.SoundAgressionMod;
            }
            if (addMe.Entrance)
            {
                myConditions.ApplyOnEnter = addMe.ApplyOnEnter;
            }
            if (addMe.Refresh)
            {
                myConditions.DebuffsRefreshPeriod = addMe.DebuffsRefreshPeriod;
                myConditions.EffectsEndInAnomaly = addMe.EffectsEndInAnomaly;
            }
            if (addMe.UseBuffDebuffLimit)
            {
                myConditions.UseBuffDebuffLimit = true;
                myConditions.WithBuffs = addMe.WithBuffs;
                myConditions.ApplyWith = addMe.ApplyWith;
            }
            if (addMe.UseAgression)
            {
                myConditions.UseAgression = true;
                myConditions.MaxAgression = addMe.MaxAgression;
                myConditions.AgressionLoss = addMe.AgressionLoss;
                myConditions.MinGrowth = addMe.MinGrowth;
            }
            if (addMe.reactOnNut)
            {
                myConditions.reactOnNut = true;
                // Merged per key, and a later property's value replaces an earlier one.
                foreach (KeyValuePair<int, bool> kv in addMe.CooldownOnScrewNut)
                {
                    if (!myConditions.CooldownOnScrewNut.ContainsKey(kv.Key))
                    {
                        myConditions.CooldownOnScrewNut.Add(kv.Key, kv.Value);
                    }
                    else
                    {
                        myConditions.CooldownOnScrewNut[kv.Key] = kv.Value;
                    }
                }
            }
            if (addMe.IsCraftSystem)
            {
                myConditions.IsCraftSystem = true;
                myConditions.CooldownAfterCraft = addMe.CooldownAfterCraft;
                myConditions.DisableAfterCraft = addMe.DisableAfterCraft;
                myConditions.AlreadyCraftedProbability = addMe.AlreadyCraftedProbability;

                for (int i = 0; i < addMe.CraftCircles.Count; i++)
                {
                    int listPos = 0;
                    AnomalyCraftCircle toAdd = addMe.CraftCircles[i].Clone();
                    float stateNeo = 0f;
                    // Averages six uniform draws, which pulls the start state toward the middle of
                    // the range. It is then rounded and clamped to a valid state. Example: draws
                    // averaging 2.6 with states 3 give round(2.6) = 3, which is clamped to 2.
                    for (int j = 0; j < 6; j++)
                    {
                        stateNeo += Random.Range(toAdd.minDistance, toAdd.maxDistance);
                    }
                    stateNeo = stateNeo / 6.0f;
                    toAdd.currentState = Mathf.Clamp(Mathf.RoundToInt(stateNeo), 0, toAdd.states - 1);

                    // A circle type already added replaces the circle at its stored index, so each
                    // type appears at most once.
                    if (!AlreadyAddedCrafts.TryGetValue(toAdd.typeId, out listPos))
                    {
                        myConditions.CraftCircles.Add(toAdd);
                        AlreadyAddedCrafts.Add(toAdd.typeId, myConditions.CraftCircles.Count - 1);
                    }
                    else
                    {
                        myConditions.CraftCircles[listPos] = toAdd;
                    }
                }
            }
            if (addMe.AgressionOnInside)
            {
                myConditions.AgressionOnInside = true;
                myConditions.AgressionPerSecondWhileInside = addMe.AgressionPerSecondWhileInside;
            }
            if (addMe.UseSpontaniousExplosion)
            {
                myConditions.UseSpontaniousExplosion = true;
                myConditions.SpontaniousExplosionGrowth = addMe.SpontaniousExplosionGrowth;
            }
        }

        protected void AddGrowth(UniversalAnomalyProperty addMe)
        {
            if (myGrowth == null)
            {
                myGrowth = gameObject.AddComponent<AnomalyGrowCurveController>();
            }
            // Each flag sets only its own curve, and a later property's curve replaces an earlier
            // one.
            if ((addMe.Type & AnomalyPropertyType.GROWCURVE) == AnomalyPropertyType.GROWCURVE)
            {
                myGrowth.GrowCurve = addMe.GrowCurve;
                myGrowth.TimeMod = addMe.GrowCurveTimeMod;
                myGrowth.GrowPostWrapMode = addMe.GrowCurveWrap;
            }
            if ((addMe.Type & AnomalyPropertyType.SCALEMOD) == AnomalyPropertyType.SCALEMOD)
            {
                myGrowth.ScaleModCurve = addMe.ScaleModCurve;
            }
            if ((addMe.Type & AnomalyPropertyType.DAMAGEMOD) == AnomalyPropertyType.DAMAGEMOD)
            {
                myGrowth.DamageModCurve = addMe.DamageModCurve;
            }
        }

        protected void AddRadiationEffect(UniversalAnomalyProperty addMe)
        {
            // Only makes sure the component exists. The property's data is not read here.
            if (myRadiationEffect == null)
            {
                myRadiationEffect = gameObject.AddComponent<RadiationEffectController>();
            }
        }

        protected void AddPassiveVisuals(UniversalAnomalyProperty addMe)
        {
            if (myPassiveVisuals == null)
            {
                myPassiveVisuals = gameObject.AddComponent<AnomalyPassiveVisualsController>();
            }
            for (int i = 0; i < addMe.Visuals.Count; i++)
            {
                // Each visual is added as its CloneMe() result, and visuals from every property
                // accumulate.
                myPassiveVisuals.allVisuals.Add(addMe.Visuals[i].CloneMe());
            }
        }

        protected void AddEffects(UniversalAnomalyProperty addMe)
        {
            ILift = ILift || addMe.ILift;
            if (myEffects == null)
            {
                myEffects = gameObject.AddComponent<AnomalyEffectsController>();
            }
            // Debuffs from all EFFECTS properties accumulate, and no duplicate check is made.
            myEffects.possibleDebuffs.AddRange(addMe.Effects);
        }

        protected void AddMovement(UniversalAnomalyProperty addMe)
        {
            if (myMovement == null)
            {
                myMovement = gameObject.AddComponent<AnomalyMovementController>();
            }
            myMovement.IsAgressive = addMe.IsAgressive;
            myMovement.RandomMoveMaxSpeed = addMe.RandomMoveMaxSpeed;
            myMovement.RandomMoveMinSpeed = addMe.RandomMoveMinSpeed;
            myMovement.minimumTurnRadius = addMe.minimumTurnRadius;
            myMovement.AgressionDistance = addMe.AgressionDistance;
            myMovement.MaxAgressiveRotationRadius = addMe.MaxAgressiveRotationRadius;
            // Excluded monsters accumulate across properties, while the scalar settings above take
            // the last property's values.
            if (addMe.NotAffectedMonsters != null && addMe.NotAffectedMonsters.Count > 0)
            {
                if (myMovement.NotAffectedMonsters == null)
                {
                    myMovement.NotAffectedMonsters = new List<int>();
                }
                myMovement.NotAffectedMonsters.AddRange(addMe.NotAffectedMonsters);
            }
            // A zero box is replaced by 3 units each way, so the movement bounds are never empty.
            if (HWD == Vector3.zero)
            {
                HWD = new Vector3(3f, 3f, 3f);
            }
            myMovement.Center = Center;
            myMovement.LowBounds = Center - HWD;
            myMovement.HighBounds = Center + HWD;
            myMovement.ReCenter();
        }

        protected void AddCollision(UniversalAnomalyProperty addMe)
        {
            Collider resultCollider = null;

            if (addMe != null)
            {
                // Loads a collider prefab by path and instantiates it. Once parented, the instance
                // keeps its world position, and that position is then reused as its offset from
                // the anomaly.
                Collider baseTypeCollider = Resources.Load<Collider>(addMe.TheColliderPath);
                resultCollider = (Collider)Instantiate(baseTypeCollider);
                Transform resultColliderTransform = resultCollider.transform;
                resultColliderTransform.parent = CachedTransform;
                resultColliderTransform.localPosition = resultColliderTransform.position;
                resultCollider.gameObject.AddComponent<SimpliestCollisionTransfer>();
            }

            // With a null property, this only ensures the collision controller exists. Spawn
            // relies on that.
            if (myCollision == null)
            {
                myCollision = gameObject.AddComponent<AnomalyCollisionController>();
            }
        }

        protected void AddBonus(UniversalAnomalyProperty addMe)
        {
            if (myBonuses == null)
            {
                myBonuses = gameObject.AddComponent<AnomalyBonusesController>();
            }
            // Bonus lists accumulate, while position, amount and BonusOnKill take the last bonus
            // property's values.
            myBonuses.BonusesList.AddRange(addMe.BonusesList);
            myBonuses.BonusesPosition = addMe.BonusesPosition;
            myBonuses.BonusesAmount = addMe.BonusesAmount;
            BonusOnKill = addMe.BonusOnKill;
        }

        protected void AddPrefab(UniversalAnomalyProperty addMe)
        {
            if (myPrefabs == null)
            {
                myPrefabs = gameObject.AddComponent<AnomalyPrefabsController>();
            }
            // Prefab lists accumulate, while position and amount take the last prefab property's
            // values.
            myPrefabs.PrefabsList.AddRange(addMe.PrefabsList);
            myPrefabs.PrefabsPosition = addMe.PrefabsPosition;
            myPrefabs.PrefabsAmount = addMe.PrefabsAmount;
        }

        protected void AddShadow(UniversalAnomalyProperty addMe)
        {
            if (myShadows == null)
            {
                myShadows = gameObject.AddComponent<AnomalyShadowController>();
            }

            // Colour and density are always appended together, keeping the lists parallel as
            // AnomalyShadowController.Start requires.
            myShadows.FillColor.Add(addMe.FillColor);
            myShadows.FillDensity.Add(addMe.FillDensity);
        }

        protected void AddCollision()
        {
            AddCollision(null);
        }

        public GameObject ReAwake()
        {
            // The new object is built inactive and gets a fresh generator carrying over only the
            // parent, pose, AnomalyId, Center and HWD. No properties are applied to it here, so it
            // has no anomaly components until AwakeFromList is called on it.
            GameObject result = new GameObject(name);
            result.SetActive(false);
            Transform resultTransform = result.transform;
            resultTransform.parent = CachedTransform.parent;
            resultTransform.position = CachedTransform.position;
            resultTransform.rotation = CachedTransform.rotation;
            RandomAnomalyGenerator resultGenerator = result.AddComponent<RandomAnomalyGenerator>();
            resultGenerator.AnomalyId = AnomalyId;
            resultGenerator.Center = Center;
            resultGenerator.HWD = HWD;
            result.SetActive(true);
            // Unity defers Destroy until the end of the frame, so this object still exists when
            // the method returns.
            Destroy(gameObject);
            return result;
        }
    }
}
