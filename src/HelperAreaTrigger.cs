/*
 * Marks box-shaped areas by integer ID and tracks whether an object on layer 11 is currently
 * inside each one. Only instances built by Load survive; any placed directly in a scene destroy
 * themselves in Start. Save and Load use one field order: version byte, name, position, Euler
 * angles, box center, box size, ID.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HelperAreaTrigger : CachedMonoBehaviour
{
	public int ID = -1;
	
	private bool IsLoaded;
	private byte version = 1;
	
	/// <summary>
	/// Maps each ID to inside-or-not. Leaving sets the entry back to false, and an unknown ID reads
	/// as false.
	/// </summary>
	private static Dictionary<int, bool> areasMap = new Dictionary<int, bool>();

	public static bool HasPlayerEnteredArea(int ID)
	{
		bool bEntered = false;
		return areasMap.TryGetValue(ID, out bEntered) && bEntered;
	}

	void Start()
	{
		if (!IsLoaded)
		{
			Destroy(CachedGameObject);
			return;
		}

		if (ID >= 0)
		{
			// Dictionary.Add throws if two loaded triggers share an ID.
			areasMap.Add(ID, false);
		}
		else
		{
			Debug.LogError("Helper " + name + " has no ID, so it will not be processed!");
		}
	}

	void OnDestroy()
	{
		if (IsLoaded && ID >= 0)
		{
			areasMap.Remove(ID);
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (ID >= 0 && col.gameObject.layer == 11)
		{
			areasMap[ID] = true;
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if (ID >= 0 && col.gameObject.layer == 11)
		{
			areasMap[ID] = false;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		NewStringSaver.Save(name, writer);
		
		UsefulServer.SerializeVector3(writer, CachedTransform.position);
		UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);

		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		UsefulServer.SerializeVector3(writer, bc.center);
		UsefulServer.SerializeVector3(writer, bc.size);

		writer.Write(ID);
	}
	
	public static HelperAreaTrigger Load(BinaryReader reader)
	{
		byte ver = reader.ReadByte();

		// Streams written before version 1 keep the name in the older string format.
		string goName = ver >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
		
		GameObject go = new GameObject(goName);
		go.layer = 2;

		Transform t = go.transform;
		t.position = UsefulServer.DeSerializeVector3(reader);
		t.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		
		BoxCollider bc = go.AddComponent<BoxCollider>();
		bc.center = UsefulServer.DeSerializeVector3(reader);
		bc.size = UsefulServer.DeSerializeVector3(reader);
		bc.isTrigger = true;
		
		HelperAreaTrigger hat = go.AddComponent<HelperAreaTrigger>();
		hat.ID = reader.ReadInt32();
		hat.IsLoaded = true;
		SpawnRandomizerServer.LockedTransforms.Add(t);
		t.parent = G.S.GetObjectParent(go);
		return hat;
	}	
}
