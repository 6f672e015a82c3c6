/*
 * An automated turret construction that targets the closest NPC within TargetRange, turns toward
 * it on the horizontal plane, and fires at FireRate with magazine reloads until Ammo runs out. The
 * static AllTurrets set is filled in Start and emptied in OnDestroy, and serves distance queries
 * and per-item counts. Save and Load write and read the prefab name, item ID and manual-placement
 * flag behind a version byte. Load sets IsLoaded so Start does not register the object a second
 * time. ProcessAttack uses an auto-aimed projectile, a straight projectile or direct damage, in
 * that order of preference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Turret : Construction
{
    /// <summary>
    /// Shots per second; the gap between shots is 1 / FireRate, so 0.5 gives 2 seconds.
    /// </summary>
    public float FireRate = 0.5f;
    public float MinDamage = 1f;
    public float MaxDamage = 10f;
    /// <summary>
    /// A value of 0 or less turns off reload pauses.
    /// </summary>
    public int MagazineSize = 5;
    /// <summary>
    /// Total shots left; Update does nothing once this reaches 0.
    /// </summary>
    public int Ammo = 100;
    public float ReloadTime = 10f;
    /// <summary>
    /// Seconds between target searches; the chosen target is kept in between.
    /// </summary>
    public float EnemyRecheckPeriod = 10f;
    /// <summary>
    /// Compared against the horizontal distance to the target, while TargetRange limits the search
    /// itself.
    /// </summary>
    public float AttackRange = 20f;
    public float TargetRange = 30f;
    public float ExplosionRadius = 2f;
    public float ExplosionDamage = 2f;
    [NonSerialized]
    [HideInInspector]
    public int ItemID = -1;
    public Vector3 ProjectileOffset = Vector3.zero;
    public float RotationSpeed = 10f;
    public SelfDestroyer ShootParticles;
    // Not very convenient, but much easier to implement
    public AttackProjectile Projectile;
    public Throwable AutoAimedProjectile;
    public float LabelVisibilityDistance = 10f;
    public float LabelHeightOffset = 1.5f;

    /// <summary>
    /// Computed once in Awake from LabelVisibilityDistance.
    /// </summary>
    private float sqrLabelVisibilityDistance;
    private int currentMagazine;
    private float nextShotTime;
    private float nextTargetTime;
    private Transform target;

    /// <summary>
    /// True for turrets restored by Load or already registered, which stops Start from registering
    /// them again.
    /// </summary>
    private bool IsLoaded;

    static public HashSet<Turret> AllTurrets = new HashSet<Turret>();
    /*
        Static methods
    */
    public static void GetTurrets(float minSquareDistance,
                                     float maxSquareDistance,
                                     ref BetterList<ConstructionData> objectsList)
    {
        // Appends turrets that were not placed manually and whose horizontal squared distance to
        // the player lies within the inclusive range. The player's Y is replaced with each
        // turret's Y, so height is ignored, and the list is not cleared first.
        var currentPosition = FPSPlayer.Instance.CachedTransform.position;
        foreach (var turret in AllTurrets)
        {
            if (turret.IsPlacedManually)
                continue;

            currentPosition.y = turret.CachedTransform.position.y;
            var offset = currentPosition - turret.CachedTransform.position;
            var sqrDistance = offset.sqrMagnitude;
            if (sqrDistance >= minSquareDistance &&
                sqrDistance <= maxSquareDistance)
            {
                objectsList.Add(new ConstructionData(turret.CachedTransform,
                                                     sqrDistance,
                                                     ConstructionData.ConstructionTypes.TURRET,
                                                     true));
            }
        }
    }

    public static int GetTurretsCount(int itemID)
    {
        var count = 0;
        foreach (var turret in AllTurrets)
        {
            if (turret.ItemID == itemID)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Written first by Save; Load reads IsPlacedManually only when the stored version is 1 or
    /// higher.
    /// </summary>
    static byte version = 1;

    // Save/Load static

    public static void Save(BinaryWriter writer, GameObject go)
    {
        // The write order must match the read order in Load.
        writer.Write(version);
        var turret = go.GetComponent<Turret>();
        writer.Write(turret.PrefabName);
        writer.Write(turret.ItemID);
        writer.Write(turret.IsPlacedManually);
    }

    public static GameObject Load(BinaryReader reader)
    {
        var loadedVersion = reader.ReadByte();
        var prefabName = reader.ReadString();
        // The prefab name is used as a Resources path.
        GameObject turretPrefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        GameObject turretObj = Instantiate(turretPrefab) as GameObject;
        var turret = turretObj.GetComponent<Turret>();
        turret.PrefabName = prefabName;
        turret.ItemID = reader.ReadInt32();
        if (loadedVersion >= 1)
        {
            turret.IsPlacedManually = reader.ReadBoolean();
        }
        turret.ManualConstructionItemID = -1;
        turret.IsLoaded = true;
        return turret.CachedGameObject;
    }


    // Instance

    public override void Initialize(Item item)
    {
        // Records the prefab and item ID of the placing item so Save and GetTurretsCount can
        // identify the turret.
        this.PrefabName = item.PrefabName;
        ItemID = item.ID;
    }

    protected override void Awake()
    {
        base.Awake();
        sqrLabelVisibilityDistance = LabelVisibilityDistance * LabelVisibilityDistance;
    }

    protected override void Start()
    {
        base.Start();
        if (!IsLoaded)
        {
            GameClient.player.RegisterSpecialObject(CachedGameObject,SpecialObjectType.Turret);
            IsLoaded = true;
        }
        AllTurrets.Add(this);
        currentMagazine = MagazineSize;
        // Setting the timers one second in the past lets the first Update search and fire
        // immediately.
        nextShotTime = Time.time - 1f;
        nextTargetTime = Time.time - 1f;
    }

    protected override void Update()
    {
        base.Update();
        if (Ammo <= 0)
            return;

        if (Time.time > nextTargetTime)
        {
            var ai = BetterAI.GetClosestNPC(CachedTransform.position, TargetRange * TargetRange);
            if (ai == null)
            {
                target = null;
            }
            else
            {
                target = ai.CachedTransform;
            }
            nextTargetTime = Time.time + EnemyRecheckPeriod;
        }

        if (target != null)
        {
            // Y is zeroed so the turret only yaws and the range check is horizontal.
            var direction = target.position - CachedTransform.position;
            direction.y = 0f;
            // Each frame it covers a RotationSpeed * deltaTime fraction of the remaining angle,
            // and it may fire before it is fully aligned.
            CachedTransform.rotation = Quaternion.Slerp(CachedTransform.rotation, Quaternion.LookRotation(direction), RotationSpeed * Time.deltaTime);
            if (Time.time > nextShotTime && direction.sqrMagnitude < AttackRange * AttackRange)
            {
                ProcessAttack();
                currentMagazine--;
                Ammo--;
                // Example: FireRate 0.5, MagazineSize 5 and ReloadTime 10 give shots 2 seconds
                // apart, with 12 seconds before the shot after the fifth.
                nextShotTime = Time.time + 1f / FireRate;
                if (MagazineSize > 0 && currentMagazine <= 0)
                {
                    nextShotTime += ReloadTime;
                    currentMagazine = MagazineSize;
                }
            }
        }
    }

    void ProcessAttack()
    {
        if (ShootParticles != null)
        {
            var spawned = (SelfDestroyer)Instantiate(ShootParticles);
            var t = spawned.transform;
            // Dividing by the turret's scale cancels the scaling applied once the particles are
            // parented. Example: scale 2 and a Y offset of 4 give a local Y of 2, which is 4 units
            // in world space.
            var offset = ProjectileOffset + t.position;
            // Have to do this thanks to the scaling of the building
            var scale = CachedTransform.localScale;
            offset.x = offset.x / scale.x;
            offset.y = offset.y / scale.y;
            offset.z = offset.z / scale.z;
            // End
            t.parent = CachedTransform;
            t.localPosition = offset;
        }
        if (AutoAimedProjectile != null)
        {
            var projectile = (Throwable)Instantiate(AutoAimedProjectile);
            // The auto-aimed projectile follows the target transform and carries its own damage
            // values. The straight projectile gets a fixed direction at fire time, and
            // RangedAttackCallback applies its damage.
            projectile.CachedTransform.position = CachedTransform.position + ProjectileOffset;
            projectile.TargetTransform = target;
            projectile.ShouldCheck = true;
            projectile.MinDamage = this.MinDamage;
            projectile.MaxDamage = this.MaxDamage;
            projectile.ExplosionRadius = ExplosionRadius;
            projectile.ExplosionDamage = ExplosionDamage;
        }
        else if (Projectile != null)
        {
            var projectile = (AttackProjectile)Instantiate(Projectile);
            projectile.Callback = RangedAttackCallback;
            projectile.Source = gameObject;
            projectile.CachedTransform.position = CachedTransform.position + ProjectileOffset;
            projectile.Inaccuracy = Quaternion.identity;
            projectile.Direction = target.position - CachedTransform.position;
        }
        else
        {
            // Without any projectile prefab, damage is applied to the target instantly.
            var cd = target.GetComponent<CharacterDamage>();
            if (cd != null)
            {
                cd.ApplyDamage(CachedTransform, UnityEngine.Random.Range(MinDamage, MaxDamage), Debuffs.DamageType.PHYSICAL, false, DeathReason.UNKNOWN);
            }
        }
    }

    /// <summary>
    /// Ignores hits on the shooter and damages only objects on the NetworkMonster layer, with a
    /// random float between MinDamage and MaxDamage.
    /// </summary>
    void RangedAttackCallback(Collider col, GameObject owner)
    {
        var go = col.gameObject;
        if (go == owner)
            return;

        if (go.layer == (int)Layer.NetworkMonster)
        {
            var cd = go.GetComponent<CharacterDamage>();
            if (cd != null)
            {
                cd.ApplyDamage(CachedTransform, UnityEngine.Random.Range(MinDamage, MaxDamage), Debuffs.DamageType.PHYSICAL, false, DeathReason.UNKNOWN);
            }
        }
    }

    void OnDestroy()
    {
        AllTurrets.Remove(this);
    }
}
