/*
 * Spawns the configured object the first time something on layer 11 enters the trigger, then
 * destroys the trigger. A static map keyed by the name without its clone suffix keeps one trigger
 * per name. Save writes only that name, and Load instantiates the matching prefab from Resources.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HouseSpawnerTrigger : HouseTriggersBase
{
	[HideInInspector]
	[SerializeField]
	public int SpawnIterationsCount = 100;
	[SerializeField]
	[HideInInspector]
	public float SpawnZoneWidth = 10.0f;
	[SerializeField]
	[HideInInspector]
	public float SpawnZoneDepth = 10.0f;
	[SerializeField]
	[HideInInspector]
	public float SpawnZoneHeight = 2.0f;

	private static Dictionary<string, HouseSpawnerTrigger> TriggersMap = new Dictionary<string, HouseSpawnerTrigger>();
	private bool bLoaded;
	private bool bDisabled;
	private static byte version = 0;

	void Start()
	{
		string tName = getName();

		if (!bLoaded)
		{
			// A scene copy whose name is already registered, such as one already restored by Load,
			// is dropped. bDisabled stops its OnDestroy from removing the other instance's entry.
			if (TriggersMap.ContainsKey(tName))
			{
				bDisabled = true;
				Destroy(CachedGameObject);
				return;
			}

			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.HouseSpawnerTrigger);
			TriggersMap.Add(tName, this);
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
	
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 11)
		{
			spawnObject();
			Destroy(CachedGameObject);
		}
	}

	protected override void onCreatedSpawnStreamingObject(StreamingObject strObj)
	{
		strObj.SpawnIterationsCountOverride = SpawnIterationsCount;
		strObj.ForbidSpawnInHouses = true;
		strObj.WHD = new Vector3(SpawnZoneWidth, SpawnZoneHeight, SpawnZoneDepth);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);

		HouseSpawnerTrigger hst = go.GetComponent<HouseSpawnerTrigger>();
		writer.Write(hst.getName());
	}
	
	public static GameObject Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();

		string hstName = reader.ReadString();

		GameObject prefab = Resources.Load<GameObject>("HouseSpawnerTriggers/" + hstName);
		GameObject go = (GameObject) Instantiate(prefab);
		HouseSpawnerTrigger hst = go.GetComponent<HouseSpawnerTrigger>();
		// The entry is added before Start runs, so Start sees bLoaded and skips registering the
		// special object.
		TriggersMap.Add(hstName, hst);
		hst.bLoaded = true;
		return hst.CachedGameObject;
	}
}
