/*
 * Defines a throwable explosive whose Use spawns a live pickup in front of the player. Use loads
 * the pickup prefab from Resources by PrefabName and picks a drop point ahead of the player. It
 * snaps that point to the pathfinding graph or NavMesh and drops it onto the ground with a
 * downward raycast. Then it hands this item's data to the spawned ExplosivePickup and activates
 * it. The blast and sound settings are cloned and saved after the base data and a version byte.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class ExplosiveItem : Item
{
	public float ActivationDelay;
	public float ExplosionDamage;
	public float DamageDelay;
	
	public float BlastForce;

    public float BlastSoundRange;
    public float BlastSoundAgressionPoints;
    public float BlastSoundMemoryTime;

    private byte innerVersion;

    public ExplosiveItem()
		: base()
	{
    }

    public ExplosiveItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
    {
    }

    override protected Item cloneItem()
    {
        return new ExplosiveItem()
        {
            ActivationDelay = this.ActivationDelay,
            ExplosionDamage = this.ExplosionDamage,
            DamageDelay = this.DamageDelay,
            BlastForce = this.BlastForce,
            BlastSoundRange = this.BlastSoundRange,
            BlastSoundAgressionPoints = this.BlastSoundAgressionPoints,
            BlastSoundMemoryTime = this.BlastSoundMemoryTime
        };
    }
	
	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}
	
	/// <summary>
	/// Returns false without spawning anything when there is no player or the prefab cannot be
	/// loaded.
	/// </summary>
	public override bool Use()
	{
		if (FPSPlayer.Instance == null)
		{
			return false;
		}
		
		// The prefab must sit under a Resources folder at Pickups/ followed by the item's
		// PrefabName.
		GameObject pickupPrefab = Resources.Load<GameObject>("Pickups/" + PrefabName);
		if (pickupPrefab == null)
		{
			Debug.LogError("Can't spawn explosive pickup item - prefab " + PrefabName + " can't be loaded!");
			return false;
		}
		
		// Starts PlayerExplosivesSpawnDistance units along the player's facing direction.
		Vector3 dropPos = FPSPlayer.Instance.CachedTransform.position +
			FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerExplosivesSpawnDistance;

        // An active A* graph takes priority; its clamped nearest position keeps the point on the
        // graph.
        if (AstarPath.active != null)
        {
            dropPos = AstarPath.active.GetNearest(dropPos, Pathfinding.NNConstraint.Default).clampedPosition;
        }
        else
        {
            NavMeshHit navMeshHit = new NavMeshHit();
            // The NavMesh search reaches at most 10 units; if nothing is found the point stays
            // unchanged.
            if (NavMesh.SamplePosition(dropPos, out navMeshHit, 10.0f, 1))
            {
                dropPos = navMeshHit.position;
            }
        }

        // Lifting the point by twice the player's collider height makes the ray below start above
        // the ground near the snapped spot.
        dropPos += FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height * 2;

        RaycastHit hit;
        LayerMask layerMask = (1 << 10) | (1 << 12);
        // The ray hits only the layers in the mask; on a miss, y keeps the lifted height.
        if (Physics.Raycast(dropPos, -FPSPlayer.Instance.CachedTransform.up, out hit, float.PositiveInfinity, layerMask.value))
        {
            dropPos.y = hit.point.y;
        }

		GameObject instGameObject = (GameObject)GameObject.Instantiate(pickupPrefab);
		ExplosivePickup pickupComponent = instGameObject.GetComponent<ExplosivePickup>();
		// Item data is set before positioning and activation so the pickup starts with this item's
		// values.
		pickupComponent.SetItemData(this);
		pickupComponent.CachedTransform.position = dropPos;
		pickupComponent.CachedTransform.parent = G.S.GetObjectParent(instGameObject);
		pickupComponent.CachedTransform.LookAt(FPSPlayer.Instance.CachedTransform);
		
		pickupComponent.Activate();
		
		return true;
	}

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(ActivationDelay);
        writer.Write(ExplosionDamage);
        writer.Write(DamageDelay);
        writer.Write(BlastForce);
        writer.Write(BlastSoundRange);
        writer.Write(BlastSoundAgressionPoints);
        writer.Write(BlastSoundMemoryTime);
    }
    
    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // The byte is read for stream alignment only.
        byte version = reader.ReadByte();

        ActivationDelay = reader.ReadSingle();
        ExplosionDamage = reader.ReadSingle();
        DamageDelay = reader.ReadSingle();
        BlastForce = reader.ReadSingle();
        BlastSoundRange = reader.ReadSingle();
        BlastSoundAgressionPoints = reader.ReadSingle();
        BlastSoundMemoryTime = reader.ReadSingle();
    }
}
