/*
 * Marks a teleport destination whose Offset is added to its position to give the arrival point,
 * and writes and rebuilds itself as part of TeleportEnter's saved data. Start overwrites
 * ExistanceProbability with 110 before rolling, and Random.Range(0f, 100f) never exceeds 100, so
 * the roll never destroys an exit. As a result, Save writes 110 for any exit that has already
 * started.
 */
using UnityEngine;
using System.IO;

namespace Dungeons
{
    public class TeleportExit : CachedMonoBehaviour
    {
        private byte version = 0;
        public Vector3 Offset = Vector3.zero;

        public float ExistanceProbability = 80f;

        void Start()
        {
            ExistanceProbability = 110f;
            if (UnityEngine.Random.Range(0f, 100f) > ExistanceProbability)
            {
                Destroy(CachedGameObject);
            }
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(version);
            
            writer.Write(name);
            UsefulServer.SerializeVector3(writer, CachedTransform.position);
            UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
            UsefulServer.SerializeVector3(writer, Offset);

            writer.Write(ExistanceProbability);
        }

        /// <summary>
        /// Reads in the order Save writes: version, name, position, Euler angles, Offset and
        /// ExistanceProbability. It creates a new GameObject under the saved name and parents it
        /// through G.S.GetObjectParent.
        /// </summary>
        public static TeleportExit Load(BinaryReader reader)
        {
            byte version = reader.ReadByte();

            string name = reader.ReadString();
            GameObject instanceToAttach = new GameObject(name);
            Transform nTransform = instanceToAttach.transform;
            nTransform.position = UsefulServer.DeSerializeVector3(reader);
            nTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);

            TeleportExit tExit = instanceToAttach.AddComponent<TeleportExit>();
            tExit.Offset = UsefulServer.DeSerializeVector3(reader);
            tExit.ExistanceProbability = reader.ReadSingle();

            nTransform.parent = G.S.GetObjectParent(instanceToAttach);
            return tExit;
        }
    }
}
