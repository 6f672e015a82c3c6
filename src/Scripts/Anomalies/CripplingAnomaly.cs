/*
 * Every anomaly adds itself to a static list in Awake and leaves it in OnDestroy. Static queries
 * count, filter and locate anomalies from that list, and static hooks for sounds and NPC deaths
 * reach each one. Trigger enter and exit keep a per-anomaly list of victims, which are the player
 * or objects with CharacterDamage, plus a flag for the player being inside. Update applies the
 * DebuffsManager attack to each victim once per DebuffsRefreshPeriod. A sound within the radius
 * resets that timer, so the next Update strikes at once. OnNPCDeath also reports the death to
 * generated RandomAnomaly objects.
 */
using System.Collections.Generic;
using UnityEngine;

/** Anomaly placed as a prefab: its debuffs (DebuffsManager of the object) hit whoever stays inside it. */
public class CripplingAnomaly : CachedMonoBehaviour
{
	private static List<CripplingAnomaly> allAnomalies = new List<CripplingAnomaly>();
	/// <summary>
	/// A single list is reused by every GetAnomaliesByType call, so each call overwrites the result
	/// of the previous one.
	/// </summary>
	private static List<CripplingAnomaly> anomaliesByType = new List<CripplingAnomaly>();

	public static float RadiationFactor;

	public AnomalyTypes AnomalyType;
	public float DebuffsRefreshPeriod = 1f;

	private Debuffs.DebuffsManager debuffsManager;
	private Collider myCollider;
	private List<GameObject> victims = new List<GameObject>();
	private bool bPlayerInside;
	private float nextDebuffsTime;

	public bool IsVisibleByPlayer
	{
		get
		{
			if (!CachedGameObject.activeInHierarchy || FPSPlayer.Instance == null)
				return false;
			Vector3 point = FPSPlayer.Instance.mainCamera.WorldToViewportPoint(CachedTransform.position);
			// True only when the centre is in front of the camera and strictly inside the 0..1
			// viewport square.
			return point.z > 0f && point.x > 0f && point.x < 1f && point.y > 0f && point.y < 1f;
		}
	}

	private float radius
	{
		// The radius is half the bounds width along x. With no collider it is 0, and distances are
		// then measured to the centre.
		get { return myCollider != null ? myCollider.bounds.extents.x : 0f; }
	}

	#region Static methods
	public static List<CripplingAnomaly> GetAnomaliesByType(AnomalyTypes type, bool bMoving)
	{
		anomaliesByType.Clear();
		for (int i = 0; i < allAnomalies.Count; i++)
		{
			CripplingAnomaly anomaly = allAnomalies[i];
			if (anomaly.AnomalyType == type && (anomaly is MovingAnomaly) == bMoving)
				anomaliesByType.Add(anomaly);
		}
		return anomaliesByType;
	}

	public static int GetEnteredAnomaliesCount(AnomalyTypes type, bool bMoving)
	{
		int count = 0;
		for (int i = 0; i < allAnomalies.Count; i++)
		{
			CripplingAnomaly anomaly = allAnomalies[i];
			if (anomaly.bPlayerInside && anomaly.AnomalyType == type && (anomaly is MovingAnomaly) == bMoving)
				count++;
		}
		return count;
	}

	/** Squared distance from position to the border of the nearest anomaly within maxDistance (float.MaxValue if none). */
	public static float GetNearestAnomalySqrDistance(Vector3 position, float maxDistance, bool bActiveOnly, out CripplingAnomaly nearest, bool bIncludeMoving)
	{
		nearest = null;
		float nearestDistance = float.MaxValue;
		for (int i = 0; i < allAnomalies.Count; i++)
		{
			CripplingAnomaly anomaly = allAnomalies[i];
			if ((bActiveOnly && !anomaly.CachedGameObject.activeInHierarchy) || (!bIncludeMoving && anomaly is MovingAnomaly))
				continue;
			// This is the distance to the border, clamped at 0 inside the anomaly: a centre 5 away
			// with radius 2 gives 3, stored as 9.
			float distance = Mathf.Max((anomaly.CachedTransform.position - position).magnitude - anomaly.radius, 0f);
			if (distance <= maxDistance && distance * distance < nearestDistance)
			{
				nearestDistance = distance * distance;
				nearest = anomaly;
			}
		}
		return nearestDistance;
	}

	/** A dead NPC stops being anybody's victim; the generated anomalies that held it have killed someone. */
	public static void OnNPCDeath(GameObject npc)
	{
		for (int i = 0; i < allAnomalies.Count; i++)
			allAnomalies[i].victims.Remove(npc);

		for (int i = 0; i < Anomalies.RandomAnomaly.AnomaliesList.size; i++)
		{
			Anomalies.RandomAnomaly anomaly = Anomalies.RandomAnomaly.AnomaliesList.buffer[i];
			BetterList<Anomalies.AnomalyVictimData> anomalyVictims = anomaly.VictimsList;
			for (int j = 0; j < anomalyVictims.size; j++)
			{
				if (anomalyVictims.buffer[j].VictimObject == npc)
					anomaly.SomeoneKilled = true;
			}
			Anomalies.AnomalyMovementController movement = anomaly.GetComponent<Anomalies.AnomalyMovementController>();
			if (movement != null)
				movement.EnemyDied(npc);
		}
	}

	/** A sound made inside an anomaly (a thrown nut, a shot) discharges it at once. */
	public static void ProcessSounds(HeardSoundData data)
	{
		for (int i = 0; i < allAnomalies.Count; i++)
		{
			CripplingAnomaly anomaly = allAnomalies[i];
			// With the time set to 0, the next Update applies debuffs at once if the anomaly has
			// any victims.
			if (anomaly.CachedGameObject.activeInHierarchy && (anomaly.CachedTransform.position - data.SoundPosition).magnitude <= anomaly.radius)
				anomaly.nextDebuffsTime = 0f;
		}
	}

	public static void ResetCounters()
	{
		for (int i = 0; i < allAnomalies.Count; i++)
			allAnomalies[i].bPlayerInside = false;
	}
	#endregion

	protected virtual void Awake()
	{
		debuffsManager = GetComponent<Debuffs.DebuffsManager>();
		myCollider = GetComponent<Collider>();
		// A child collider is used when the object has none of its own.
		if (myCollider == null)
			myCollider = GetComponentInChildren<Collider>();
		allAnomalies.Add(this);
	}

	protected virtual void OnDestroy()
	{
		allAnomalies.Remove(this);
	}

	private void OnDisable()
	{
		// A disabled anomaly forgets its victims and stops counting the player as inside.
		victims.Clear();
		bPlayerInside = false;
	}

	private void OnTriggerEnter(Collider col)
	{
		GameObject go = col.gameObject;
		// Layer 11 or the Player tag counts as the player; any other object needs CharacterDamage
		// to become a victim. The Contains check keeps a second collider of the same object from
		// adding it twice.
		bool bPlayer = go.layer == 11 || go.tag == "Player";
		if ((bPlayer || go.GetComponent<CharacterDamage>() != null) && !victims.Contains(go))
		{
			victims.Add(go);
			bPlayerInside |= bPlayer;
		}
	}

	private void OnTriggerExit(Collider col)
	{
		GameObject go = col.gameObject;
		// The player flag is cleared only when a victim was actually removed.
		if (victims.Remove(go) && (go.layer == 11 || go.tag == "Player"))
			bPlayerInside = false;
	}

	protected virtual void Update()
	{
		if (debuffsManager == null || victims.Count == 0 || Time.time < nextDebuffsTime)
			return;
		nextDebuffsTime = Time.time + DebuffsRefreshPeriod;
		// The loop runs backward, so RemoveAt on destroyed victims skips no entry.
		for (int i = victims.Count - 1; i >= 0; i--)
		{
			GameObject victim = victims[i];
			if (victim == null)
			{
				victims.RemoveAt(i);
			}
			else if (victim.layer == 11 || victim.tag == "Player")
			{
				// The player is attacked through GameClient.player's data, not through the
				// player's GameObject.
				debuffsManager.ProcessAttack(GameClient.player.PlayerData);
			}
			else
			{
				debuffsManager.ProcessAttack(victim.GetComponent<CharacterDamage>());
			}
		}
	}
}
