/*
 * Describes a thrown weapon item that stores damage, splash and prefab data and shows them as
 * characteristics. On Use it spawns the named prefab in front of the player and aims it. Use picks
 * a target by raycasting from the main camera; when auto-aim is on, it may lock onto a hit object
 * on layer 13 or onto the nearest NPC. It then copies its damage values into the spawned
 * Throwable. Save and Load stream the stats after the base item, with Priority gated by the
 * version byte.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class ThrowableItem : Item
{
    public string ThrowablePrefabName = string.Empty;

    public float MinDamage;

    public float MaxDamage = 10f;

    public float ExplosionRadius;

    public float ExplosionDamage;

    public int Priority;

    /// <summary>
    /// Set to 1 so every save includes Priority; Load reads Priority only when the stored byte is
    /// at least 1.
    /// </summary>
    private byte innerVersion = (byte)1;

    public ThrowableItem()
    {
    }

    public ThrowableItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        ThrowableItem throwableItem = new ThrowableItem();
        throwableItem.MinDamage = this.MinDamage;
        throwableItem.MaxDamage = this.MaxDamage;
        throwableItem.ExplosionRadius = this.ExplosionRadius;
        throwableItem.ExplosionDamage = this.ExplosionDamage;
        throwableItem.Priority = this.Priority;
        throwableItem.ThrowablePrefabName = this.ThrowablePrefabName;
        return throwableItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        this.AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        this.AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
        // A positive ExplosionDamage switches the row to splash damage. Otherwise the row shows
        // the direct range, so MinDamage 5 and MaxDamage 10 give "5-10".
        itemCharacteristic.Title = Locale.Instance.Get((this.ExplosionDamage <= 0f) ? "UI/Characteristics/Damage" : "UI/Characteristics/SplashDamage", null);
        itemCharacteristic.Value = ((this.ExplosionDamage <= 0f) ? (this.MinDamage.ToString("0") + "-" + this.MaxDamage.ToString("0")) : this.ExplosionDamage.ToString("0"));
        itemCharacteristic.OldValue = string.Empty;
        characteristicsList.Add(itemCharacteristic);
        if (this.ExplosionDamage > 0f)
        {
            ItemCharacteristic itemCharacteristic2 = new ItemCharacteristic();
            itemCharacteristic2.Title = Locale.Instance.Get("UI/Characteristics/SplashRadius", null);
            itemCharacteristic2.Value = this.ExplosionRadius.ToString("0");
            itemCharacteristic2.OldValue = string.Empty;
            characteristicsList.Add(itemCharacteristic2);
        }
        this.AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Use()
    {
        // Without a player instance nothing is spawned and the use fails.
        if (FPSPlayer.Instance == null)
        {
            return false;
        }
        GameObject gameObject = Resources.Load<GameObject>("Throwables/" + this.ThrowablePrefabName);
        if (gameObject == null)
        {
            Debug.LogError("Failed to load prefab Throwables/" + this.ThrowablePrefabName + "!");
            return false;
        }
        // If the prefab lacks a Throwable component, component is null and the following lines
        // throw.
        GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
        Throwable component = gameObject2.GetComponent<Throwable>();
        float y = FPSPlayer.Instance.CachedTransform.eulerAngles.y;
        // ThrowOffset is rotated by the player's yaw only, so the spawn point follows the facing
        // direction without tilting with camera pitch.
        component.CachedTransform.position = FPSPlayer.Instance.CachedTransform.position + Quaternion.Euler(0f, y, 0f) * component.ThrowOffset;
        Transform mainCamTransform = FPSPlayer.Instance.mainCamTransform;
        RaycastHit raycastHit;
        // The ray starts at the camera, reaches up to 100 units and tests against the throwable's
        // CollisionMask.
        if (Physics.Raycast(mainCamTransform.position, mainCamTransform.forward, out raycastHit, 100f, component.CollisionMask.value))
        {
            component.TargetPosition = raycastHit.point;
            if (PlayerWeapons.ThrowableAutoAim && raycastHit.collider.gameObject.layer == 13)
            {
                component.TargetTransform = raycastHit.collider.transform;
            }
            else
            {
                // 0.0174532924 converts degrees to radians. num2 is the squared distance to the
                // hit times tan squared, i.e. the squared radius of the aim cone at the hit point.
                // For a 10 degree angle and a hit 20 units away, tan is about 0.176, the radius
                // about 3.5 and num2 about 12.4.
                float num = Mathf.Tan(component.AutoAimAngle * 0.0174532924f);
                float num2 = (raycastHit.point - mainCamTransform.position).sqrMagnitude * num * num;
                if (PlayerWeapons.ThrowableAutoAim)
                {
                    BetterAI closestNPC = BetterAI.GetClosestNPC(raycastHit.point, num2);
                    if (closestNPC != null)
                    {
                        component.TargetTransform = closestNPC.CachedTransform;
                    }
                    else
                    {
                        component.TargetPosition = raycastHit.point;
                    }
                }
                else
                {
                    component.TargetPosition = raycastHit.point;
                }
            }
            // ShouldCheck is true only when the ray hit something.
            component.ShouldCheck = true;
        }
        else
        {
            // On a miss the target is a fixed point 50 units ahead of the camera.
            component.TargetPosition = mainCamTransform.position + mainCamTransform.forward * 50f;
            component.ShouldCheck = false;
        }
        component.MinDamage = this.MinDamage;
        component.MaxDamage = this.MaxDamage;
        component.ExplosionRadius = this.ExplosionRadius;
        component.ExplosionDamage = this.ExplosionDamage;
        if (FPSPlayer.Instance.ThrowableWeaponSound != null)
        {
            AudioSource.PlayClipAtPoint(FPSPlayer.Instance.ThrowableWeaponSound, FPSPlayer.Instance.CachedTransform.position, 0.9f);
        }
        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.innerVersion);
        writer.Write(this.MinDamage);
        writer.Write(this.MaxDamage);
        writer.Write(this.ExplosionRadius);
        writer.Write(this.ExplosionDamage);
        writer.Write(this.Priority);
        writer.Write(this.ThrowablePrefabName);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        byte b = reader.ReadByte();
        this.MinDamage = reader.ReadSingle();
        this.MaxDamage = reader.ReadSingle();
        this.ExplosionRadius = reader.ReadSingle();
        this.ExplosionDamage = reader.ReadSingle();
        if (b >= 1)
        {
            this.Priority = reader.ReadInt32();
        }
        this.ThrowablePrefabName = reader.ReadString();
    }
}
