/*
 * Holds the spawn settings shared by house triggers and the routine that turns them into a delayed
 * spawn. spawnObject loads SpawnPrefab from Resources and places an instance at the trigger. It
 * registers that instance with SpawnRandomizerServer and copies these settings onto the returned
 * StreamingObject. The subclass can then adjust it through onCreatedSpawnStreamingObject, and last
 * it is queued with DelayItemSpawn.
 */
using UnityEngine;

public abstract class HouseTriggersBase : CachedMonoBehaviour
{
	[SerializeField]
	[HideInInspector]
	public float SpawnAgression = 0.0f;
	[HideInInspector]
	[SerializeField]
	public bool HasSoundAggression;
	[HideInInspector]
	[SerializeField]
	public string SpawnPrefab = string.Empty;
	[SerializeField]
	[HideInInspector]
	public float SpawnDistance = 5.0f;
	[HideInInspector]
	[SerializeField]
	public bool CheckAngle = true;
	[HideInInspector]
	[SerializeField]
	public float SpawnMaxCos = 0.7f;
	[HideInInspector]
	[SerializeField]
	public float SpawnMinDist = 25.0f;
	[HideInInspector]
	[SerializeField]
	public float SpawnMaxHeightOffset = 20.0f;
	[SerializeField]
	[HideInInspector]
	public float SoundAggressionHearingRange = 100.0f;
	[HideInInspector]
	[SerializeField]
	public float SoundAggressionMemoryTime = 20.0f;
	[HideInInspector]
	[SerializeField]
	public float SoundAggressionPoints = 100.0f;

	/// <summary>
	/// Strips the "(Clone)" suffix Unity adds to instances so an instance and its prefab share a
	/// key: "TrapA(Clone)" becomes "TrapA".
	/// </summary>
	protected string getName()
	{
		string name = CachedTransform.name;
		if (name.EndsWith("(Clone)"))
		{
			name = name.Substring(0, name.Length - "(Clone)".Length);
		}
		return name;
	}

	protected virtual void onCreatedSpawnStreamingObject(StreamingObject strObj)
	{
		
	}
	
	protected virtual void spawnObject()
	{
		if (SpawnPrefab.Length == 0)
		{
			Debug.LogError("House trigger " + getName() + " can't spawn spawn zone, because spawn prefab is not set!");
			return;
		}

		GameObject prefab = Resources.Load<GameObject>(SpawnPrefab);
		// A path that loads nothing is skipped without a log message.
		if (prefab != null)
		{
			prefab = (GameObject) Instantiate(prefab);
			Transform zombieTransform = prefab.transform;

			zombieTransform.position = CachedTransform.position;
			zombieTransform.parent = G.S.GetObjectParent(prefab);

			StreamingObject strObj = SpawnRandomizerServer.RegisterPrefabObject(prefab, SpawnPrefab);

			strObj.MaxHeight = SpawnMaxHeightOffset;
			// Stored squared, so the default 25 becomes 625.
			strObj.MinDisappearSqrDist = SpawnMinDist * SpawnMinDist;
			strObj.CheckAngle = CheckAngle;
			strObj.MaxDotValue = SpawnMaxCos;
			strObj.StartAgression = SpawnAgression;
			if (HasSoundAggression && FPSPlayer.Instance != null)
			{
				// The sound data records the player's position at the moment of spawning.
				strObj.SoungAgressionData = new HeardSoundData(SoundAggressionHearingRange, FPSPlayer.Instance.CachedTransform.position, SoundAggressionMemoryTime, SoundAggressionPoints);
			}

			onCreatedSpawnStreamingObject(strObj);

			SpawnRandomizerServer.DelayItemSpawn(strObj);
		}
	}
}
