/*
 * Awake finds the controllers on a generated anomaly object and gives each one a back-reference to
 * it. Start then connects their callbacks: collision passes nut hits to conditions, and collision
 * exit and the conditions drive the effects. The properties answer for the controllers and return
 * fixed defaults when one is missing, so callers need no null checks. Static members scan a shared
 * list of live anomalies for distance, visibility and artifact reactions, pass heard sounds to
 * every conditions controller, and keep an enter count for each ID. Save and Load carry the
 * aggression, crafting, dropped-item and kill state.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Anomalies
{
	/// <summary>
	/// Hub of a generated anomaly: links the controllers that RandomAnomalyGenerator put on the object
	/// and answers for them what the anomaly is (size, growth, cooldowns, victims).
	/// </summary>
	public class RandomAnomaly : CachedMonoBehaviour
	{
		public static BetterList<RandomAnomaly> AnomaliesList = new BetterList<RandomAnomaly>();
		/// <summary>
		/// The enter count for each anomaly ID never goes below zero; the map is cleared when the
		/// last anomaly is destroyed.
		/// </summary>
		private static Dictionary<int, int> enteredAnomaliesCounts = new Dictionary<int, int>();

		[System.NonSerialized]
		public int AnomalyID = -1;
		[System.NonSerialized]
		public List<int> ArtifactReactionIDs = new List<int>();
		[System.NonSerialized]
		public bool SomeoneKilled;

		private byte version = 0;

		private AnomalyCollisionController collision;
		private AnomalyConditionsController conditions;
		private AnomalyEffectsController effects;
		private AnomalyGrowCurveController growth;
		private AnomalyBonusesController bonuses;

		#region Properties
		public float GrowCurveValue
		{
			get
			{
				// Without growth, an aggression-driven anomaly starts at 0 and any other at 1.
				// With aggression, the value is raised to at least the aggression: growth 0.3 and
				// aggression 0.6 give 0.6.
				float value = growth != null ? growth.GrowCurveValue : (conditions != null && conditions.UseAgression ? 0f : 1f);
				if (conditions != null && conditions.UseAgression)
					value = Mathf.Max(value, conditions.Agression);
				return value;
			}
		}

		public float DamageGrowCoeff { get { return growth != null ? growth.DamageGrowCoeff : 1f; } }
		public float OrigSize { get { return collision != null ? collision.OrigSize : 1f; } }
		public Vector3 OrigScale { get { return collision != null ? collision.OrigScale : Vector3.one; } }
		/// <summary>
		/// A growth size of zero or less falls back to the collision controller's original size.
		/// </summary>
		public float mySize { get { return growth != null && growth.mySize > 0f ? growth.mySize : OrigSize; } }
		public Vector3 MyScale { get { return growth != null ? growth.MyScale : CachedTransform.localScale; } }
		public Collider MyCollider { get { return collision != null ? collision.collision : null; } }

		/** The biggest scale that the growth can give. */
		public float MaxScale
		{
			get
			{
				if (growth == null)
					return 1f;
				// The value starts at 0 and only key values are checked, not the curve between
				// keys, so a curve with only negative keys gives 0.
				float max = 0f;
				Keyframe[] keys = growth.ScaleModCurve.keys;
				for (int i = 0; i < keys.Length; i++)
					max = Mathf.Max(max, keys[i].value);
				return max;
			}
		}

		public bool OnCooldown { get { return conditions != null && conditions.OnCooldown; } }
		public bool OnRealCooldown { get { return conditions != null && conditions.RealCooldown; } }
		public bool StopEffects { get { return conditions != null && conditions.StopEffects; } }
		public float CooldownTime { get { return conditions != null ? conditions.CooldownTime : 0f; } }
		public float LastCooldownTime { get { return conditions != null ? conditions.LastCooldownTime : 0f; } }
		public float DebuffsRefreshPeriod { get { return conditions != null ? conditions.DebuffsRefreshPeriod : 1f; } }
		public bool EffectsEndInAnomaly { get { return conditions != null && conditions.EffectsEndInAnomaly; } }
		public bool BonusOnCooldown { get { return conditions != null && conditions.BonusOnCooldown; } }
		public bool BonusOnKill { get { return conditions != null && conditions.BonusOnKill; } }
		/// <summary>
		/// Without a conditions controller an item may drop, while the other flags read false.
		/// </summary>
		public bool MayDropItem { get { return conditions == null || conditions.MayDropItem; } }
		public bool ItemDropped { get { return bonuses != null && bonuses.itemDropped; } }
		/// <summary>
		/// Unlike the other properties, this one has no fallback and needs a collision controller.
		/// </summary>
		public BetterList<AnomalyVictimData> VictimsList { get { return collision.victimsList; } }
		#endregion

		#region Static methods
		public static void OnAnomalyTrigger(bool bEntered, int anomalyID)
		{
			int count;
			enteredAnomaliesCounts.TryGetValue(anomalyID, out count);
			// A missing ID reads as 0, and an exit never pushes the count below 0: an exit at 0
			// stays at 0.
			enteredAnomaliesCounts[anomalyID] = Mathf.Max(count + (bEntered ? 1 : -1), 0);
		}

		public static int GetEnteredAnomaliesCount(int anomalyID)
		{
			int count;
			enteredAnomaliesCounts.TryGetValue(anomalyID, out count);
			return count;
		}

		/** Squared distance from position to the border of the nearest anomaly within maxDistance (float.MaxValue if none). */
		public static float GetNearestAnomalySqrDistance(Vector3 position, float maxDistance, bool bActiveOnly, out RandomAnomaly nearest)
		{
			nearest = null;
			float nearestDistance = float.MaxValue;
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];
				if (bActiveOnly && !anomaly.CachedGameObject.activeInHierarchy)
					continue;
				// The anomaly is treated as a sphere of diameter mySize: a centre 4 away with size
				// 2 gives 3, returned as 9.
				float distance = Mathf.Max((anomaly.CachedTransform.position - position).magnitude - anomaly.mySize * 0.5f, 0f);
				if (distance <= maxDistance && distance * distance < nearestDistance)
				{
					nearestDistance = distance * distance;
					nearest = anomaly;
				}
			}
			return nearestDistance;
		}

		public static float GetNearestVisibleAnomalySqrDistance(Vector3 position)
		{
			float nearestDistance = float.MaxValue;
			// Needs FPSPlayer.Instance. An anomaly is visible when its centre lies inside the
			// viewport, and the distance is measured to the centre, not the border.
			Camera camera = FPSPlayer.Instance.mainCamera;
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];
				if (!anomaly.CachedGameObject.activeInHierarchy)
					continue;
				Vector3 viewportPoint = camera.WorldToViewportPoint(anomaly.CachedTransform.position);
				if (viewportPoint.z <= 0f || viewportPoint.x <= 0f || viewportPoint.x >= 1f || viewportPoint.y <= 0f || viewportPoint.y >= 1f)
					continue;
				nearestDistance = Mathf.Min(nearestDistance, (anomaly.CachedTransform.position - position).sqrMagnitude);
			}
			return nearestDistance;
		}

		/** How strongly an artifact feels the anomalies that it reacts to (0..1). */
		public static float GetArtifactReactions(ArtifactItem artifact, Vector3 position)
		{
			float reaction = 0f;
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];
				if (!anomaly.ArtifactReactionIDs.Contains(artifact.ID))
					continue;
				float sqrDistance = (anomaly.CachedTransform.position - position).sqrMagnitude;
				// InverseLerp maps squared distances between min and max to 0..1, and 1 minus that
				// gives full feeling at min or closer and none at max or beyond. With min 4, max
				// 104 and sqrDistance 54 the feeling is 0.5; the strongest anomaly wins.
				float feeling = 1f - Mathf.InverseLerp(artifact.AnomalyFeelingMinSqrDistance, artifact.AnomalyFeelingMaxSqrDistance, sqrDistance);
				reaction = Mathf.Max(reaction, feeling);
			}
			return reaction;
		}

		public static void ProcessSounds(HeardSoundData data)
		{
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				AnomalyConditionsController anomalyConditions = AnomaliesList.buffer[i].conditions;
				if (anomalyConditions != null)
					anomalyConditions.HearSound(data);
			}
		}
		#endregion

		public void NutLeftAnomaly(Collider col)
		{
			// Only colliders with a rigidbody are passed on as leaving nuts.
			if (effects != null && col.rigidbody != null)
				effects.NutLeft(col);
		}

		private void Awake()
		{
			collision = GetComponent<AnomalyCollisionController>();
			conditions = GetComponent<AnomalyConditionsController>();
			effects = GetComponent<AnomalyEffectsController>();
			growth = GetComponent<AnomalyGrowCurveController>();
			bonuses = GetComponent<AnomalyBonusesController>();

			// Each back-reference is set in Awake, before any controller's Start runs.
			if (collision != null) collision.myAnomaly = this;
			if (conditions != null) conditions.myAnomaly = this;
			if (effects != null) effects.myAnomaly = this;
			if (growth != null) growth.myAnomaly = this;
			if (bonuses != null) bonuses.myAnomaly = this;
			AnomalyPrefabsController prefabs = GetComponent<AnomalyPrefabsController>();
			if (prefabs != null) prefabs.myAnomaly = this;
			AnomalyPassiveVisualsController visuals = GetComponent<AnomalyPassiveVisualsController>();
			if (visuals != null) visuals.myAnomaly = this;
			AnomalyShadowController shadow = GetComponent<AnomalyShadowController>();
			if (shadow != null) shadow.MyAnomaly = this;
			RadiationEffectController radiation = GetComponent<RadiationEffectController>();
			if (radiation != null) radiation.MyAnomaly = this;
			AnomalyMovementController movement = GetComponent<AnomalyMovementController>();
			if (movement != null) movement.MyAnomaly = this;

			AnomaliesList.Add(this);
		}

		// Wired once every controller has set up its own defaults in its Awake
		private void Start()
		{
			// What enters the anomaly goes to its conditions, and the conditions call its effects
			if (collision != null && conditions != null)
				collision.onScrewNut = conditions.OnScrewNut;
			// Leaving the collision turns off the effects of the one who left.
			if (collision != null && effects != null)
				collision.onAnomalyExit = effects.UnsetEffects;
			if (conditions != null && effects != null)
			{
				// The conditions controller decides when the effects refresh, when they react to a
				// nut and when the area explosion goes off.
				conditions.refreshEffects = effects.RefreshEffects;
				conditions.screwNutEffects = effects.OnScrewNut;
				conditions.aoeActivation = effects.AOEExplosion;
			}
		}

		private void OnDestroy()
		{
			AnomaliesList.Remove(this);
			// The scene is gone: nobody is inside an anomaly anymore
			if (AnomaliesList.size == 0)
				enteredAnomaliesCounts.Clear();
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			// Fields are written in the order Load reads them; without conditions, aggression 0
			// and crafting false are written.
			writer.Write(conditions != null ? conditions._agression : 0f);
			writer.Write(conditions != null && conditions.DoneCrafting);
			writer.Write(ItemDropped);
			writer.Write(SomeoneKilled);
		}

		public void Load(BinaryReader reader)
		{
			// The version byte is read but the layout does not depend on it; every field is read
			// even when a controller is missing, so the stream stays in step.
			byte ver = reader.ReadByte();
			float agression = reader.ReadSingle();
			bool doneCrafting = reader.ReadBoolean();
			bool itemDropped = reader.ReadBoolean();
			SomeoneKilled = reader.ReadBoolean();
			if (conditions != null)
			{
				conditions._agression = agression;
				conditions.DoneCrafting = doneCrafting;
			}
			if (bonuses != null && itemDropped)
			{
				bonuses.itemDropped = true;
				// A dropped item is recorded on the bonuses controller, which is then disabled.
				bonuses.enabled = false;
			}
		}
	}
}
