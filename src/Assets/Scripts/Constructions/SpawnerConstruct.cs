/*
 * Runs a timed construct that keeps spawning from a configured spawn zone around itself until its
 * lifetime runs out, then destroys itself. Lifetime lives in an absolute end time behind the
 * curLifetime property, so remaining seconds fall automatically. Initialize derives TTL and spawn
 * settings from the item, and Start schedules a randomized first spawn. Update then destroys on
 * expiry or calls ProcessSpawn, which lazily builds a SpawnRandomizerServer. OnTimeSkipped
 * fast-forwards both clocks, and Save and Load persist the lifetime as remaining seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SpawnerConstruct : Construction
{
	public static HashSet<SpawnerConstruct> AllSpawnerConstructs = new HashSet<SpawnerConstruct> ();

	public float LabelVisibilityDistance = 10f;
	public float LabelHeightOffset = 1.5f;

	public float Width = 10f;
	public float Depth = 10f;

	[System.NonSerialized]
	[HideInInspector]
	public float TTL = 120f;
	[System.NonSerialized]
	[HideInInspector]
	public float HPPerSecond = 0.5f; //number of HP, that the campfire loses in one second
	[System.NonSerialized]
	[HideInInspector]
	public int SpawnZoneID = -1;
	[System.NonSerialized]
	[HideInInspector]
	public float SpawnIterationDelay = 30f;

	/// <summary>
	/// Squared in Awake so it can be compared with squared distances without a square root.
	/// </summary>
	private float sqrLabelVisibilityDistance;
	//current lifetime
	private float endTime;
	private ThreeDimensionalClock clock;

	private bool IsLoaded;

	private static byte version = 1;

	/// <summary>
	/// Reading gives seconds left; writing sets the end time, so setting 60 at Time.time 10 stores
	/// 70.
	/// </summary>
	private float curLifetime
	{
		get
		{
			return endTime - Time.time;
		}
		set
		{
			endTime = Time.time + value;
		}
	}

	private float NextSpawnTime;
	private SpawnRandomizerServer MySpawner;

	/// <summary>
	/// Collects constructs that were not placed manually and whose squared distance lies in range.
	/// The player's y is replaced by the construct's y, so only horizontal distance counts: 3 m
	/// east and 4 m north gives 25.
	/// </summary>
	public static void GetSpawnerConstructs (float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
		foreach (var sc in AllSpawnerConstructs) 
		{
			if (sc.IsPlacedManually)
				continue;
			playerPos.y = sc.CachedTransform.position.y; //init the best player height
			float sdist = (playerPos - sc.CachedTransform.position).sqrMagnitude;
			if (sdist >= minSquareDistance && sdist <= maxSquareDistance)
			{
				objectsList.Add (new ConstructionData (sc.CachedTransform, sdist, ConstructionData.ConstructionTypes.SPAWNER_CONSTRUCT, true));
			}
		}
	}

	public static int GetSpawnerConstructsCount (int itemID)
	{
		int count = 0;
		foreach (var sc in AllSpawnerConstructs) 
		{
			if (sc.ItemID == itemID)
			{
				count ++;
			}
		}
		return count;
	}

	public override void Initialize (Item item)
	{
		SpawnConstructItem docitem = (SpawnConstructItem)item;
		// TTL in real seconds, converted from game hours and scaled by the craft mastery factor.
		TTL = DayController.GHoursToRSeconds(docitem.TTL) * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
		PrefabName = docitem.PrefabName;
		ItemID = docitem.ID;
		SpawnZoneID = docitem.SpawnZoneID;
		SpawnIterationDelay = docitem.SpawnIterationDelay;
		curLifetime = TTL;
	}

	public override float GetTTL ()
	{
		return curLifetime;
	}

	protected override void Awake ()
	{
		base.Awake ();
		sqrLabelVisibilityDistance = LabelVisibilityDistance * LabelVisibilityDistance;
	}

	protected override void Start ()
	{
		base.Start ();
		// Loaded constructs keep their restored lifetime and skip special-object registration.
		if (!IsLoaded)
		{
			curLifetime = TTL;
			GameClient.player.RegisterSpecialObject (CachedGameObject, SpecialObjectType.SpawnerConstruct);
		}
		AllSpawnerConstructs.Add (this);
		IsLoaded = true;
		// The first spawn falls at a random point within one delay, which spreads out constructs
		// started together.
		NextSpawnTime = Time.time + Random.Range (0f, SpawnIterationDelay);
	}

	private float timeCallback ()
	{
		return curLifetime;
	}

	public void Extinguish ()
	{
		curLifetime = 0f;
	}

	public void OnTimeSkipped (float seconds)
	{
		// Lifetime is reduced by the skipped span and clamped at 0. Each spawn deadline inside the
		// span triggers ProcessSpawn: next spawn in 10 s, delay 30, skip 75 gives spawns at 10, 40
		// and 70, so three calls.
		float clife = curLifetime - seconds;
		if (clife < 0f)
		{
			clife = 0f;
		}
		curLifetime = clife;
		float ctime = NextSpawnTime - Time.time;
		while (ctime <= seconds)
		{
			ProcessSpawn ();
			ctime += SpawnIterationDelay;
		}
	}

	private void ProcessSpawn ()
	{
		// Rescheduled first, so the next attempt is set even when the zone checks below fail.
		NextSpawnTime = Time.time + SpawnIterationDelay;
		if (SpawnZoneID >= 0)
		{
			// Built once, on the first spawn, covering the construct's footprint and all hours.
			if (MySpawner == null)
			{
				if (!SpawnZonesDescriptions.S.Descriptions.ContainsKey (SpawnZoneID))
				{
					// An unknown zone ID is logged and the construct removes itself.
					Debug.LogError ("Unknown spawn zone ID used: " + SpawnZoneID + " in construct: " + gameObject.name);
					Destroy (gameObject);
					return;
				}

				MySpawner = new SpawnRandomizerServer ();
				MySpawner.SelectedZone = SpawnZoneID;
				MySpawner.SpawnType = SpawnZoneType.Once;
				MySpawner.name = CachedTransform.name;
				MySpawner.MinLevel = 0;
				MySpawner.MaxLevel = 1000;
				MySpawner.TimeFrom = 0;
				MySpawner.TimeTo = 24;
				MySpawner.MaxDotValue = 1f;
				MySpawner.MinDisappearDistance = 0f;
				MySpawner.position = CachedTransform.position;
				MySpawner.Width = Width;
				MySpawner.Depth = Depth;
				MySpawner.Height = 5f;
				MySpawner.MaxHeightIsOffset = true;
				MySpawner.MaxHeight = 10f;
				MySpawner.ConsiderCollision = true;
				MySpawner.HeightMargin = 0.1f;
				MySpawner.DestroyOffTime = false;
				MySpawner.IsPrefabbedSpawner = false;
				MySpawner.NoSave = false;
				MySpawner.JustSpawnItThere = false;
				MySpawner.IsAroundPlayer = false;
				MySpawner.RemovalQuestID = -1;
				MySpawner.RequiredQuestTaskID = -1;
				MySpawner.RotateYAxis = true;
			}
			// Cleared before every SpawnOnline call.
			MySpawner.SomethingSpawned = false;
			MySpawner.SpawnOnline (MasterSpawner.S.LayersMask, 1f, -1, true, GridStreaming.S != null, DayController.S.CurrentHour, GameClient.player.PlayerData.Day, false, MasterSpawner.S.UseNewSpawnConcept);
		} 
		else
		{
			Debug.LogError ("Sspawn zone ID is not set in construct: " + gameObject.name);
			Destroy (gameObject);
			return;
		}
	}

	protected override void Update ()
	{
		base.Update ();
		// Expiry is checked before spawning, so an expired construct never spawns on that frame.
		if (curLifetime <= 0f)
		{
			Destroy (gameObject);
			return;
		}
		if (Time.time > NextSpawnTime)
		{
			ProcessSpawn ();
		}
	}

	protected override void OnUpdate (float sqrDistanceToPlayer)
	{
		bool isVisible = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrLabelVisibilityDistance;
		isVisible = false; //hack until have no more time for visuals
		if (isVisible && clock == null)
		{
			clock = HUD.Instance.Register3DClock (CachedTransform.position, LabelHeightOffset, UIColors.Instance.CampFireLabelColor, timeCallback);
		}
		else if (!isVisible && clock != null)
		{
			freeLabel ();
		}
		if (isVisible && clock != null)
		{
			clock.Initialize (CachedTransform.position, LabelHeightOffset);
		}
	}

	private void OnDestroy ()
	{
		freeLabel ();
		AllSpawnerConstructs.Remove (this);
	}

	private void freeLabel ()
	{
		if (clock != null)
		{
			HUD.Instance.FreeStatic3DClock (clock);
			clock = null;
		}
	}

	/// <summary>
	/// Record: version, prefab name, item ID, manual flag, TTL, HPPerSecond, remaining lifetime in
	/// seconds.
	/// </summary>
	public static void Save (BinaryWriter writer, GameObject go)
	{
		writer.Write (version);

		SpawnerConstruct sc = go.GetComponent<SpawnerConstruct> ();
		writer.Write (sc.PrefabName);
		writer.Write (sc.ItemID);
		writer.Write (sc.IsPlacedManually);
		writer.Write (sc.TTL);
		writer.Write (sc.HPPerSecond);
		writer.Write (sc.curLifetime);
	}

	/// <summary>
	/// Initialize from the shop item sets the zone, delay, TTL and lifetime. The saved TTL,
	/// HPPerSecond and lifetime are then read and overwrite those values.
	/// </summary>
	public static GameObject Load (BinaryReader reader)
	{
		byte versionLocal = reader.ReadByte ();
		string prefabName = reader.ReadString ();
		SpawnerConstruct go = Resources.Load<SpawnerConstruct> (prefabName);
		go = (SpawnerConstruct)Instantiate (go);
		go.PrefabName = prefabName;
		go.ItemID = reader.ReadInt32 ();
		if (versionLocal >= 1)
		{
			go.IsPlacedManually = reader.ReadBoolean ();
		}
		Item item;
		item = ShopsManager.S.GetAnyShopItem (go.ItemID);
		go.Initialize ((SpawnConstructItem)item);
		go.TTL = reader.ReadSingle ();
		go.HPPerSecond = reader.ReadSingle ();
		// Remaining seconds are re-anchored to the current Time.time through the property.
		go.curLifetime = reader.ReadSingle ();
		go.ManualConstructionItemID = -1;
		// Prevents Start from resetting the lifetime or registering again.
		go.IsLoaded = true;
		return go.CachedGameObject;
	}
}
