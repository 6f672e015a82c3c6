/*
 * Keeps a static lookup from an ID to the set of visibility trigger objects that share it. A
 * trigger registers in Start only if it is embedded or was created by Load; any other instance
 * destroys itself. OnDestroy removes it again and drops sets that become empty. Save and Load keep
 * name, transform, ID and the embedded flag as versioned binary.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ObjectVisibilityTrigger : CachedMonoBehaviour
{
	public bool IsEmbedded;
	private bool IsLoaded = false;

	public int ID = -1;

	public float GizmoWidth = 4;
	public float GizmoDepth = 4;
	public float GizmoHeight = 2;

	private static Dictionary<int, HashSet<ObjectVisibilityTrigger>> triggersMap = new Dictionary<int, HashSet<ObjectVisibilityTrigger>>();
	public static HashSet<ObjectVisibilityTrigger> GetTriggersByID(int id)
	{
		HashSet<ObjectVisibilityTrigger> v = null;
		// Returns null, not an empty set, when no trigger is registered under the ID.
		return triggersMap.TryGetValue(id, out v) ? v : null;
	}

	private readonly byte version = 2;

	public bool IsVisibleByPlayer
	{
		get
		{
			var point = Camera.main.WorldToViewportPoint(CachedTransform.position);
			// True when the point is in front of the camera and strictly inside the screen
			// horizontally; the vertical position is not checked.
			return point.z > 0 && point.x > 0 && point.x < 1;
		}
	}

	private void Start()
	{
		if (IsEmbedded)
		{
			IsLoaded = true;
		}

		// Instances that are not embedded and were not built by Load are removed at start.
		if (!IsLoaded)
		{
			Destroy(CachedGameObject);
		}
		else if(ID < 0)
		{
			Debug . LogError ( "Object visibility trigger " + name + " has no ID, so it will not be processed!" );
		}
		else
		{
			HashSet<ObjectVisibilityTrigger> triggersSet = null;
			if(!triggersMap.TryGetValue(ID, out triggersSet))
			{
				triggersSet = new HashSet<ObjectVisibilityTrigger>();
				triggersMap.Add(ID, triggersSet);
			}
			triggersSet.Add(this);
		}
	}

	void OnDestroy()
	{
		// Mirrors the registration rules in Start, so only loaded triggers with a valid ID are
		// looked up for removal.
		if (IsLoaded && ID >= 0)
		{
			HashSet<ObjectVisibilityTrigger> triggersSet = null;
			if (triggersMap.TryGetValue(ID, out triggersSet))
			{
				triggersSet.Remove(this);
				if (triggersSet.Count == 0)
				{
					triggersMap.Remove(ID);
				}
			}
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);

		NewStringSaver.Save(name, writer);

		UsefulServer.SerializeVector3(writer, CachedTransform.position);
		UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
		writer.Write(ID);
		writer.Write(IsEmbedded);
	}

	public static ObjectVisibilityTrigger Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Version 2 and later use the newer string format for the name.
		string name = loadedVersion >= 2 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);

		GameObject go = new GameObject(name);
		go.layer = 2;
		Transform transform = go.transform;
		transform.position = UsefulServer.DeSerializeVector3(reader);
		transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		ObjectVisibilityTrigger objectVisibilityTrigger = go.AddComponent<ObjectVisibilityTrigger>();
		objectVisibilityTrigger.ID = reader.ReadInt32();

		// Version 0 data has no embedded flag, so it stays false.
		if (loadedVersion >= 1)
		{
			objectVisibilityTrigger.IsEmbedded = reader.ReadBoolean();
		}

		// Marks the trigger as loaded before its Start runs, so it registers instead of destroying
		// itself.
		objectVisibilityTrigger.IsLoaded = true;

		//lock transform choosing again
		SpawnRandomizerServer.LockedTransforms.Add(transform);

		transform.parent = G.S.GetObjectParent(go);

		return objectVisibilityTrigger;
	}
}
