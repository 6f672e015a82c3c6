/*
 * Base for trigger volumes that call virtual activation and deactivation hooks when a collider on
 * a chosen layer enters and later leaves. Each entry has a percentage chance to activate, and the
 * trigger can be limited to one activation. Save writes the settings, transform and collider shape
 * to a binary stream. Load reads the same sequence back, rebuilds the collider as a trigger, adds
 * a gravity-free Rigidbody and parents the object under a shared "Triggers" object, which Start
 * also does for triggers placed in the scene. Subclasses override the hooks to act on the entering
 * collider.
 */
using System;
using System.IO;
using UnityEngine;

namespace Triggers
{
    public class BaseTrigger : CachedMonoBehaviour, ISerializable
    {
        public float Probability = 30f;
        public bool TriggerOnce = true;
        /// <summary>
        /// 2048 is 1 &lt;&lt; 11, so by default only layer 11 can activate the trigger.
        /// </summary>
        public LayerMask ActivateOnLayers = 2048;
        /// <summary>
        /// wasActivated ties each deactivation to an earlier activation. canActivate blocks new
        /// activations until a matching exit, and it stays false after that exit when TriggerOnce
        /// is set.
        /// </summary>
        private bool wasActivated;
        private bool canActivate = true;

        /// <summary>
        /// Holds the version byte read by Load; Save writes the version property, which is 0.
        /// </summary>
        protected byte CurVersion;

        public virtual void OnTriggerActivation(Collider col)
        {
        }

        public virtual void OnTriggerDeactivation(Collider col)
        {
        }

        public void OnTriggerEnter(Collider col)
        {
            int num = 1 << col.gameObject.layer;
            // The layer test needs that layer's bit to be set in the mask. The roll compares a
            // value between 0 and 100 with Probability, so the default of 30 fires on roughly
            // three entries in ten, and 0 never fires. A failed roll does not block later entries.
            if (canActivate && (num & ActivateOnLayers.value) == num && UnityEngine.Random.Range(0f, 100f) < Probability)
            {
                canActivate = false;
                wasActivated = true;
                OnTriggerActivation(col);
            }
        }

        public void OnTriggerExit(Collider col)
        {
            int num = 1 << col.gameObject.layer;
            if (wasActivated && (num & ActivateOnLayers.value) == num)
            {
                OnTriggerDeactivation(col);
                canActivate = !TriggerOnce;
                wasActivated = false;
            }
        }

        public virtual void Start()
        {
            GameObject gameObject = GameObject.Find("Triggers");
            if (gameObject == null)
            {
                gameObject = new GameObject();
                gameObject.name = "Triggers";
            }
            // Finds the shared "Triggers" object by name, or creates it, and reparents this
            // trigger under it; Load repeats the same step for triggers rebuilt from saved data.
            CachedTransform.parent = gameObject.transform;
        }

        protected byte version
        {
            get
            {
                return 0;
            }
        }

        public virtual void Save(BinaryWriter writer)
        {
            Collider collider = base.collider;
            if (collider == null)
            {
                // A false flag tells Load that this entry is unusable. Nothing else is written for
                // it.
                writer.Write(false);
                Debug.LogError("Could not save base trigger " + base.name + " because it has no collider");
                return;
            }
            if (collider.GetType() == typeof(MeshCollider))
            {
                writer.Write(false);
                Debug.LogError("Mesh colliders are not supprted for triggers at " + base.name);
                return;
            }
            // After the flag, the record holds the version, name, probability, one-shot flag,
            // layer mask, position, Euler rotation, then a shape tag and its data. Load reads the
            // fields in exactly this order, so both methods must change together.
            writer.Write(true);
            writer.Write(version);
            writer.Write(base.name);
            writer.Write(Probability);
            writer.Write(TriggerOnce);
            writer.Write(ActivateOnLayers.value);

            UsefulServer.SerializeVector3(writer, CachedTransform.position);
            UsefulServer.SerializeVector3(writer, CachedTransform.rotation.eulerAngles);

            Type type = collider.GetType();
            if (type == typeof(BoxCollider))
            {
                // The tag byte decides which shape fields follow when Load reads them back.
                writer.Write((byte)1);
                BoxCollider boxCollider = (BoxCollider)collider;
                UsefulServer.SerializeVector3(writer, boxCollider.center);
                UsefulServer.SerializeVector3(writer, boxCollider.size);
            }
            else if (type == typeof(SphereCollider))
            {
                writer.Write((byte)2);
                SphereCollider sphereCollider = (SphereCollider)collider;
                UsefulServer.SerializeVector3(writer, sphereCollider.center);
                writer.Write(sphereCollider.radius);
            }
            else if (type == typeof(CapsuleCollider))
            {
                writer.Write((byte)3);
                CapsuleCollider capsuleCollider = (CapsuleCollider)collider;
                // Capsule direction goes before the center, matching Load's read order.
                writer.Write(capsuleCollider.direction);
                UsefulServer.SerializeVector3(writer, capsuleCollider.center);
                writer.Write(capsuleCollider.height);
                writer.Write(capsuleCollider.radius);
            }
            else
            {
                Debug.LogError("Unknown collider type used at " + base.name);
            }
        }

        public virtual void Load(BinaryReader reader)
        {
            bool flag = reader.ReadBoolean();
            if (!flag)
            {
                Debug.LogError("Using broken trigger description.");
                return;
            }
            CurVersion = reader.ReadByte();
            base.name = reader.ReadString();
            Probability = reader.ReadSingle();
            TriggerOnce = reader.ReadBoolean();
            ActivateOnLayers = reader.ReadInt32();
            CachedTransform.position = UsefulServer.DeSerializeVector3(reader);
            CachedTransform.rotation = Quaternion.Euler(UsefulServer.DeSerializeVector3(reader));
            byte b = reader.ReadByte();
            switch ((ColliderType)b)
            {
                case ColliderType.Box:
                    {
                        BoxCollider boxCollider = CachedGameObject.AddComponent<BoxCollider>();
                        boxCollider.center = UsefulServer.DeSerializeVector3(reader);
                        boxCollider.size = UsefulServer.DeSerializeVector3(reader);
                        // Rebuilt colliders are marked as triggers, so OnTriggerEnter and
                        // OnTriggerExit fire instead of physical contact.
                        boxCollider.isTrigger = true;
                        break;
                    }
                case ColliderType.Sphere:
                    {
                        SphereCollider sphereCollider = CachedGameObject.AddComponent<SphereCollider>();
                        sphereCollider.center = UsefulServer.DeSerializeVector3(reader);
                        sphereCollider.radius = reader.ReadSingle();
                        sphereCollider.isTrigger = true;
                        break;
                    }
                case ColliderType.Capsule:
                    {
                        CapsuleCollider capsuleCollider = CachedGameObject.AddComponent<CapsuleCollider>();
                        capsuleCollider.direction = reader.ReadInt32();
                        capsuleCollider.center = UsefulServer.DeSerializeVector3(reader);
                        capsuleCollider.height = reader.ReadSingle();
                        capsuleCollider.radius = reader.ReadSingle();
                        capsuleCollider.isTrigger = true;
                        break;
                    }
                default:
                    Debug.LogError("Unknown collider used at" + base.name);
                    UnityEngine.Object.Destroy(CachedGameObject);
                    break;
            }
            // Unity raises trigger events only when a Rigidbody is involved. Gravity is turned off
            // so the trigger does not fall from its loaded position.
            Rigidbody rigidbody = CachedGameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            GameObject gameObject = GameObject.Find("Triggers");
            if (gameObject == null)
            {
                gameObject = new GameObject();
                gameObject.name = "Triggers";
            }
            CachedTransform.parent = gameObject.transform;
        }
    }
}
