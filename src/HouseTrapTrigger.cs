/*
 * A one-shot trap. When something on layer 11 enters, it spawns a door under DoorPlaceholder and
 * the configured spawn object, then removes itself once that door is gone. A static map keyed by
 * the name without its clone suffix keeps one trap per name. Save records the name, whether the
 * trap fired and whether the door still exists. Load rebuilds the trap from its Resources prefab
 * and restores that state.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HouseTrapTrigger : HouseTriggersBase
{
	public Transform DoorPlaceholder;

	private GameObject Door;
	
	private bool bLoaded;
	private bool bDisabled;
	private bool bTriggered;
	
	private static Dictionary<string, HouseTrapTrigger> TriggersMap = new Dictionary<string, HouseTrapTrigger>();
	private static byte version = 0;

	void Start()
	{
		string tName = getName();
		
		if (TriggersMap.ContainsKey(tName))
		{
			bDisabled = true;
			Destroy(CachedGameObject);
			return;
		}

		// Unlike the spawner trigger, loaded traps also register here, which is why Load adds
		// nothing to the map.
		TriggersMap.Add(tName, this);
		
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.HouseTrapTrigger);
			bLoaded = true;
		}
	}

	void OnDestroy()
	{
		if (!bDisabled)
		{
			TriggersMap.Remove(getName());
		}
	}

	void Update()
	{
		// Unity reports a destroyed door as null, so a trap loaded as triggered without a door is
		// removed on its first Update.
		if (bTriggered && Door == null)
		{
			Destroy(CachedGameObject);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (!bTriggered && col.gameObject.layer == 11)
		{
			spawnDoor(true);
			spawnObject();
			
			bTriggered = true;
		}
	}

	protected override void onCreatedSpawnStreamingObject(StreamingObject strObj)
	{
		BoxCollider col = GetComponent<BoxCollider>();
		if (col != null)
		{
			// The spawn zone dimensions copy the trap's box collider size.
			strObj.WHD = new Vector3(col.size.x, col.size.y, col.size.z);
		}
	}

	private void spawnDoor(bool bAllowSound)
	{
		if (DoorPlaceholder == null)
		{
			Debug.LogError("House trap trigger " + getName() + " can't spawn door, because Door Placeholder reference is not set!");
			return;
		}

		GameObject prefab = Resources.Load<GameObject>("Interactive Objects/EventInteractiveDoor");
		if (prefab != null)
		{
			Door = (GameObject) Instantiate(prefab);
			Transform doorTransform = Door.transform;

			doorTransform.parent = DoorPlaceholder;
			doorTransform.localPosition = Vector3.zero;
			doorTransform.localRotation = Quaternion.identity;
			doorTransform.localScale = Vector3.one;

			if (bAllowSound && UISounds.Instance.HouseTrapDoorSound != null)
			{
				NGUITools.PlaySound(UISounds.Instance.HouseTrapDoorSound);
			}
		}
	}
	
	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);

		HouseTrapTrigger htt = go.GetComponent<HouseTrapTrigger>();
		writer.Write(htt.getName());
		writer.Write(htt.bTriggered);
		writer.Write(htt.Door != null);
	}
	
	public static GameObject Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();

		string httName = reader.ReadString();

		GameObject prefab = Resources.Load<GameObject>("HouseTrapTriggers/" + httName);
		GameObject go = (GameObject) Instantiate(prefab);
		HouseTrapTrigger htt = go.GetComponent<HouseTrapTrigger>();

		htt.bTriggered = reader.ReadBoolean();
		bool doorExists = reader.ReadBoolean();

		// A restored door is spawned silently, and only when no game menu instance exists.
		if (doorExists && UIGameMenu.Instance == null)
		{
			htt.spawnDoor(false);
		}

		htt.bLoaded = true;

		return htt.CachedGameObject;
	}
}
