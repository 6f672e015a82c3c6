/*
 * A placed lure. Use spawns a SirenPickup prefab in front of the player, snaps the point to the
 * pathfinding graph or navmesh, drops it to the ground and activates it with this item's delay.
 * The remaining settings reach the pickup through SetItemData and are otherwise only cloned and
 * saved. GetCharacteristics shows delay and lifetime, comparing them with another siren when one
 * is given.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class SirenItem : Item
{
	public float ActivationDelay;	//How much time should pass for this item to start the enemy-attraction behaviour
	public float TTL;				//Time to live
	public float AINotificationPeriod;
	public float SoundRange;	//beyond Siren is not distinguishable from other noise, if this is more than AI sense range then it has no difference
	public float AgressionPoints;
	public float SoundMemoryTime;

	byte innerVersion = 0;

	public SirenItem(){}
	
	public SirenItem(Item.Types type, int typeIndex = 0): base (type, typeIndex)
	{}
	
	protected override Item cloneItem()
	{
		return new SirenItem(){ActivationDelay = this.ActivationDelay, TTL = this.TTL, 
			AINotificationPeriod = this.AINotificationPeriod, SoundRange = this.SoundRange, AgressionPoints = this.AgressionPoints, SoundMemoryTime = this.SoundMemoryTime};
	}
	
	public override void GetCharacteristics (ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

		// anotherItem must be a SirenItem when given, or this cast throws.
		SirenItem another = anotherItem != null? (SirenItem)anotherItem : null;

		ItemCharacteristic itemCharacteristic = new ItemCharacteristic();
		itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/ActivationDelay");
		// With a comparison item, its values become Value and this item's become OldValue; the "0"
		// format rounds to whole units, so 2.6 shows as "3".
		if(another != null)
		{
			itemCharacteristic.Value = another.ActivationDelay.ToString("0");
			itemCharacteristic.OldValue = ActivationDelay.ToString("0");
		}
		else
		{
			itemCharacteristic.Value = ActivationDelay.ToString("0");
			itemCharacteristic.OldValue = string.Empty;
		}
		characteristicsList.Add(itemCharacteristic);

		itemCharacteristic = new ItemCharacteristic();
		itemCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/TTL");
		if(another != null)
		{
			itemCharacteristic.Value = another.TTL.ToString("0");
			itemCharacteristic.OldValue = TTL.ToString("0");
		}
		else
		{
			itemCharacteristic.Value = TTL.ToString("0");
			itemCharacteristic.OldValue = string.Empty;
		}
		characteristicsList.Add(itemCharacteristic);

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}
	
	public override bool Use ()
	{
		if(FPSPlayer.Instance == null)
			return false;

		// The prefab is looked up by PrefabName under the Resources path "Pickups/"; a missing
		// prefab logs an error and Use returns false.
		GameObject prefabObject = Resources.Load<GameObject>("Pickups/" + PrefabName);
		if(prefabObject == null)
		{
			Debug.LogError("Can't spawn siren pickup item - prefab " + PrefabName + " can't be loaded!");
			return false;
		}

		//Spawn in front of player
		Vector3 spawnPosition = FPSPlayer.Instance.CachedTransform.position +
			FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerSirenSpawnDistance;

		//Nearest graph position in any graph - not for path-finding perfomance so much, but helps to fix positions so they are in geometry
		if(AstarPath.active != null)
		{
			// Without an active A* pathfinder, the navmesh is sampled within 10 units on area mask
			// 1 instead, and the point is left unchanged when no sample is found.
			spawnPosition = AstarPath.active.GetNearest(spawnPosition, Pathfinding.NNConstraint.Default).clampedPosition;
		}
		else
		{
			NavMeshHit hit = new NavMeshHit();

			if(NavMesh.SamplePosition(spawnPosition, out hit, 10f, 1))
			{
				spawnPosition = hit.position;
			}
		}


		// The point is raised by twice the collider height along the player's up, for example 4
		// units for a height of 2, so the downward ray starts above the ground.
		spawnPosition = spawnPosition + FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height*2;

		RaycastHit groundHit;
		// Fixed mask for the ground raycast; if the ray hits nothing the raised height is kept.
		LayerMask groundLayer = 5120;
		//Align Y on the ground
		if(Physics.Raycast(spawnPosition, -FPSPlayer.Instance.CachedTransform.up, out groundHit, float.PositiveInfinity, groundLayer.value))
		{
			spawnPosition.y = groundHit.point.y;
		}

		GameObject gameObject = (GameObject)GameObject.Instantiate(prefabObject);
		
		SirenPickup pickup = gameObject.GetComponent<SirenPickup>();
		// The pickup receives this item's settings, is placed, parented and turned to face the
		// player, and is then started with ActivationDelay.
		pickup.SetItemData(this);

		pickup.CachedTransform.position = spawnPosition;
		pickup.CachedTransform.parent = G.S.GetObjectParent(gameObject);
		pickup.CachedTransform.LookAt(FPSPlayer.Instance.CachedTransform);

		pickup.Activate(this.ActivationDelay);

		return true;
	}
	
	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ActivationDelay);
		writer.Write(TTL);
		writer.Write(AINotificationPeriod);
		writer.Write(SoundRange);
		writer.Write(AgressionPoints);
		writer.Write(SoundMemoryTime);
	}
	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();
		ActivationDelay = reader.ReadSingle();
		TTL = reader.ReadSingle();
		AINotificationPeriod = reader.ReadSingle();
		SoundRange = reader.ReadSingle();
		AgressionPoints = reader.ReadSingle();
		SoundMemoryTime = reader.ReadSingle();
	}
}
