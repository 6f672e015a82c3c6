/*
 * A teleporter entrance that moves qualifying objects entering its trigger to a randomly chosen
 * TeleportExit. On Start it rolls whether it exists at all, destroying itself and its exits if the
 * roll fails, and drops destroyed exits from its list. OnTriggerEnter filters by layer mask and
 * quest state. It then moves the player with a matching rotation, or moves other objects by
 * position only. Save and Load write and rebuild the entrance together with all its exits,
 * creating GameObjects, a trigger BoxCollider and a parent through G.S.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Dungeons
{
    public class TeleportEnter : CachedMonoBehaviour
    {
        public bool UseOnce = false;
        public float ExistanceProbability = 80f;
        /// <summary>
        /// Bit mask of the layers the teleporter acts on. A collider whose layer bit is clear is
        /// ignored.
        /// </summary>
        public LayerMask AffectedLayers = 10240;

        /// <summary>
        /// A quest ID below 0 turns that quest filter off.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public int RequiredQuestID = -1;
        [HideInInspector]
        [SerializeField]
        public int RemovalQuestID = -1;

        /// <summary>
        /// Candidate destinations. Null entries left by destroyed exits are pruned in Start and
        /// before each teleport.
        /// </summary>
        public List<TeleportExit> PossibleExists = new List<TeleportExit>();

        /// <summary>
        /// Load reads the quest IDs, the layer mask and the collider shape only for version 1 or
        /// later.
        /// </summary>
        private byte version = 1;

        void Start()
        {
            // Random.Range(0f, 100f) never exceeds 100, so a probability of 100 or more always
            // keeps the teleporter. A probability of 80 removes it about one time in five.
            if (UnityEngine.Random.Range(0f, 100f) > ExistanceProbability)
            {
                Destroy(CachedGameObject);
                for (int i = 0; i < PossibleExists.Count; ++i)
                {
                    Destroy(PossibleExists[i].CachedGameObject);
                }
            }
            else
            {
                for (int i = 0; i < PossibleExists.Count; ++i)
                {
                    if (PossibleExists[i] == null)
                    {
                        PossibleExists.RemoveAt(i);
                        // Steps back so the element shifted into slot i is checked as well.
                        --i;
                    }
                }
                
                if (PossibleExists.Count == 0)
                {
                    Destroy(CachedGameObject);
                }
                else
                {
                    // Once the entrance has survived, setting 110 means a saved and reloaded
                    // entrance always passes the roll again, because Save writes this value.
                    ExistanceProbability = 110f;
                }
            }
        }

        void OnTriggerEnter(Collider col)
        {
            int layer = col.gameObject.layer;
            // The shift binds tighter than &, so this tests the bit for the collider's layer in
            // the mask.
            if ((1 << layer & AffectedLayers.value) == 0)
            {
                return;
            }

            //quest filter
            if (RequiredQuestID >= 0 && !GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID))
            {
                return;
            }
            if (RemovalQuestID >= 0 && GameClient.player.PlayerData.IsQuestTakenOrCompleted(RemovalQuestID))
            {
                return;
            }

            for (int i = 0; i < PossibleExists.Count; ++i)
            {
                if (PossibleExists[i] == null)
                {
                    PossibleExists.RemoveAt(i);
                    --i;
                }
            }
            int validCount = PossibleExists.Count;
            if (validCount > 0)
            {
                // The integer Random.Range excludes its upper bound, so any index from 0 to
                // validCount − 1 can be picked.
                TeleportExit exit = PossibleExists[UnityEngine.Random.Range(0, validCount)];
                if (layer == 11) // player's layer
                {
                    // Applies the rotation from the entrance's forward to the player's forward on
                    // top of the exit's rotation, so the player's angle to the entrance carries
                    // over to the exit.
                    Quaternion rotDelta = Quaternion.FromToRotation(CachedTransform.forward, col.transform.forward) * exit.CachedTransform.rotation;

                    FPSPlayer.Instance.MoveAndRotate(exit.CachedTransform.position + exit.Offset, rotDelta.eulerAngles);
                    GameClient.player.PlayerStatistics.TotalTeleportationsCount++;
                }
                else
                {
                    // Objects other than the player are only moved, so their rotation is left as
                    // it is.
                    col.transform.position = exit.CachedTransform.position + exit.Offset;
                }
                if (UseOnce)
                {
                    Destroy(CachedGameObject);
                }
            }
            else
            {
                // With no exits left, the entrance removes itself.
                Destroy(CachedGameObject);
            }
        }

        /// <summary>
        /// The write order must match Load. The object needs a BoxCollider, whose centre and size
        /// are stored, and each exit writes its own block after the exit count.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(version);

            writer.Write(name);
            UsefulServer.SerializeVector3(writer, CachedTransform.position);
            UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
            writer.Write(CachedGameObject.layer);

            writer.Write(ExistanceProbability);
            writer.Write(UseOnce);

            writer.Write(RequiredQuestID);
            writer.Write(RemovalQuestID);

            writer.Write(AffectedLayers.value); //version 1

            BoxCollider bc = gameObject.GetComponent<BoxCollider>();
            UsefulServer.SerializeVector3(writer, bc.center);
            UsefulServer.SerializeVector3(writer, bc.size);

            int exitsCount = PossibleExists.Count;
            writer.Write(exitsCount);
            for (int i = 0; i < exitsCount; ++i)
            {
                PossibleExists[i].Save(writer);
            }
        }

        public static TeleportEnter Load(BinaryReader reader)
        {
            byte version = reader.ReadByte();

            string name = reader.ReadString();
            GameObject instanceToAttach = new GameObject(name);
            Transform nTransform = instanceToAttach.transform;
            nTransform.position = UsefulServer.DeSerializeVector3(reader);
            nTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
            instanceToAttach.layer = reader.ReadInt32();

            // AddComponent runs Awake now but Start only later, so the loaded ExistanceProbability
            // and exits are in place before Start's roll and pruning.
            TeleportEnter tEnter = instanceToAttach.AddComponent<TeleportEnter>();
            tEnter.ExistanceProbability = reader.ReadSingle();
            tEnter.UseOnce = reader.ReadBoolean();


            // Streams older than version 1 lack the quest IDs, the mask and the collider fields.
            // For them the quest filters stay at -1, the mask keeps its default, and a 2-unit
            // trigger box centred on the object is used.
            if (version >= 1)
            {
                tEnter.RequiredQuestID = reader.ReadInt32();
                tEnter.RemovalQuestID = reader.ReadInt32();
                tEnter.AffectedLayers.value = reader.ReadInt32(); //version 1

                BoxCollider bc = instanceToAttach.AddComponent<BoxCollider>();
                bc.isTrigger = true;
                bc.center = UsefulServer.DeSerializeVector3(reader);
                bc.size = UsefulServer.DeSerializeVector3(reader);
            }
            else
            {
                BoxCollider bc = instanceToAttach.AddComponent<BoxCollider>();
                bc.isTrigger = true;
                bc.center = Vector3.zero;
                bc.size = Vector3.one * 2f;
            }

            tEnter.PossibleExists.Clear();
            int exitsCount = reader.ReadInt32();
            for (int i = 0; i < exitsCount; ++i)
            {
                tEnter.PossibleExists.Add(TeleportExit.Load(reader));
            }

            nTransform.parent = G.S.GetObjectParent(instanceToAttach);

            return tEnter;
        }

        /// <summary>
        /// Removes the entrance together with every exit it lists, and empties the list.
        /// </summary>
        public void DestroyMe()
        {
            for (int i = 0; i < PossibleExists.Count; ++i)
            {
                Destroy(PossibleExists[i].CachedGameObject);
            }
            PossibleExists.Clear();
            Destroy(CachedGameObject);
        }
    }
}
