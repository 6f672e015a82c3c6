/*
 * Spawns an anomaly's reward items, monsters or loot bags once its drop conditions hold. Update
 * waits until the linked RandomAnomaly allows a drop and any cooldown or kill requirement is met,
 * then makes weighted random picks from BonusesList without putting picks back. Each pick goes
 * through ProcessCreation or a direct instantiate, and then RepositionGO places it around the
 * anomaly. After one pass the component marks itself dropped and disables itself.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Anomalies
{
    public class AnomalyBonusesController : CachedMonoBehaviour
    {
        /// <summary>
        /// Set at the end of the drop pass; with enabled set to false, this keeps Update from
        /// dropping a second time.
        /// </summary>
        public bool itemDropped = false; //check that we already dropped
        public List<BonusDescription> BonusesList = new List<BonusDescription>();
        /// <summary>
        /// Maps a random 0..1 value to a distance as a fraction of the anomaly size; the default
        /// flat zero curve puts every bonus at the anomaly centre.
        /// </summary>
        public AnimationCurve BonusesPosition = AnimationCurve.Linear(0f, 0f, 1f, 0f); //how far they are
        /// <summary>
        /// Upper limit on how many entries one drop pass may pick; each pick lowers it by one.
        /// </summary>
        public int BonusesAmount = 1; // how much different spawns allowed
        [HideInInspector]public RandomAnomaly myAnomaly; //anomaly
        
        //just repositions
        public void RepositionGO(GameObject go)
        {
            Transform t = go.transform;
            t.parent = G.S.GetObjectParent(go); //specific parent
            float size = myAnomaly.mySize;
            // Example: if the curve returns 0.5 and mySize is 10, the bonus lands 5 units out, at
            // a random heading.
            float dist = BonusesPosition.Evaluate(UnityEngine.Random.Range(0f, 1f)) * size;
            Vector3 shift = Quaternion.AngleAxis(UnityEngine.Random.Range(-180f, 180f), Vector3.up) * (Vector3.forward * dist);
            // Starts 2 units up so the downward ray can find ground a little above the anomaly's
            // own height.
            Vector3 bonusSpawnPoint = CachedTransform.position + shift + new Vector3(0, 2, 0);

            //setting up correct height
            LayerMask mask = (1 << 9) | (1 << 10) | (1 << 12);
            RaycastHit hit;
            // Only layers 9, 10 and 12 are tested; with no hit, the bonus keeps the raised height.
            if (Physics.Raycast(bonusSpawnPoint, -transform.up, out hit, Mathf.Infinity, mask.value)) 
            {
                bonusSpawnPoint.y = hit.point.y;
            }
            t.position = bonusSpawnPoint;
        }

        //main method
        public GameObject ProcessCreation(string path)
        {
            // Returns null and logs when the resource path does not load, so callers must check
            // the result.
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("Can't spawn item or monster - prefab " + path + " can't be loaded!");
                return null;
            }
            GameObject go = (GameObject) Instantiate(prefab);
            RepositionGO(go);
            return go;
        }

        //this is actually dropping bonuses after conditions are met
        public void Update()
        {
            // Once a drop pass has finished, later frames exit here.
            if (itemDropped)
                return;

            if (!myAnomaly.MayDropItem)
                return;

            // With BonusOnCooldown set, drops wait until the anomaly is on its real cooldown.
            if (myAnomaly.BonusOnCooldown && !myAnomaly.OnRealCooldown)
                return;

            if (myAnomaly.BonusOnKill && !myAnomaly.SomeoneKilled)
                return;

            float chanceMax = 0f;
            //summing up chances of items and monsters
            for (int i = 0; i < BonusesList.Count; i++)
            {
                chanceMax += BonusesList[i].chance;
            }

            // All-zero chances return without setting itemDropped, so the checks run again on the
            // next frame.
            if (chanceMax <= 0f)
            {
                return;
            }

            //choosing a random item and spawning it
            while (BonusesList.Count != 0 && BonusesAmount > 0 && chanceMax > 0.01f)
            {
                float chance = UnityEngine.Random.Range(0f, 1f);
                for (int i = 0; i < BonusesList.Count && chance >= 0f; i++)
                {
                    // Walks the cumulative normalised weights. Example: chances 2 and 6 give
                    // chanceMax 8; a roll of 0.3 leaves 0.05 after the first entry and goes
                    // negative on the second, so the second is picked.
                    chance -= BonusesList[i].chance / chanceMax;
                    if (chance < 0f)
                    {
                        // An id of -1 spawns nothing but still uses up one pick and is removed.
                        if (BonusesList[i].id != -1)
                        {
                            GameObject GO = null;
                            switch (BonusesList[i].type)
                            {
                                case BonusType.ARTIFACT:
                                {
                                    string artifactPrefabPath = ArtifactsDescriptions.S.GetItemPrefabByID(BonusesList[i].id);
                                    if (artifactPrefabPath != string.Empty)
                                    {
                                        GO = ProcessCreation(artifactPrefabPath);
                                        if (GO != null)
                                        {
                                            var artifact = GO.GetComponent<ArtifactPickup>();
                                            artifact.ArtId = BonusesList[i].id;
                                        }
                                    }
                                }
                                break;
                                case BonusType.MONSTER:
                                GO = MonstersDescriptions.S.GenerateMonsterById(BonusesList[i].id);
                                GO = (GameObject)Instantiate(GO);
                                MonstersDescriptions.S.CompleteMonsterSpawn(BonusesList[i].id, GO);
                                RepositionGO(GO);
                                break;
                                case BonusType.DROPLIST:
                                GO = ProcessCreation("Pickups/LootBag");
                                if (GO != null)
                                {
                                    LootPickup pickup = GO.GetComponent<LootPickup>();
                                    // Marks the bag to ignore its time-to-live and gives it the
                                    // entry's drop list id.
                                    pickup.IgnoreTTL = true;
                                    pickup.DropListID = BonusesList[i].id;
                                }
                                break;
                            }
                        }
                        // Drops the picked weight from the total so later rolls are normalised
                        // over the entries left.
                        chanceMax -= BonusesList[i].chance;
                        BonusesList.RemoveAt(i);
                        i--;
                        BonusesAmount--;
                        break;
                    }
                }
            }
            itemDropped = true;
            enabled = false;
        }
    }
}
