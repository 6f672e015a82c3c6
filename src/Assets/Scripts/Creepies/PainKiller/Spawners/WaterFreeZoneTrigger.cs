/*
 * Every zone sits in allZones from Awake to OnDestroy, and the zones the player is inside sit in
 * enteredZones, kept by the trigger events. IsPlayerInWaterFreeZone answers from the latest
 * entered zone, and GetNearestPuddleSqrDistance searches the zones of one type on the horizontal
 * plane. Save writes the name, transform, box collider and type in the order Load reads them back
 * into a new trigger GameObject.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/** Zone where water on the ground is a puddle (of water or acid) rather than water to wade or fish in. */
public class WaterFreeZoneTrigger : CachedMonoBehaviour
{
	public enum ZoneTypes
	{
		WATER,
		ACID
	}

	private static List<WaterFreeZoneTrigger> allZones = new List<WaterFreeZoneTrigger>();
	private static List<WaterFreeZoneTrigger> enteredZones = new List<WaterFreeZoneTrigger>();

	public ZoneTypes ZoneType = ZoneTypes.WATER;

	private byte version = 0;

	public static bool IsPlayerInWaterFreeZone(out ZoneTypes zoneType)
	{
		// The most recently entered zone not yet left decides the type; with none entered the
		// result is false and zoneType is WATER.
		zoneType = enteredZones.Count > 0 ? enteredZones[enteredZones.Count - 1].ZoneType : ZoneTypes.WATER;
		return enteredZones.Count > 0;
	}

	public static float GetNearestPuddleSqrDistance(Vector3 fromPosition, ZoneTypes zoneType)
	{
		float distance = float.MaxValue;
		for (int i = 0; i < allZones.Count; i++)
		{
			WaterFreeZoneTrigger zone = allZones[i];
			if (zone.ZoneType != zoneType)
				continue;
			Vector3 position = zone.CachedTransform.position;
			// Only horizontal distance counts: fromPosition, a copy, takes each zone's height, so
			// from (0,5,0) to a zone at (3,0,4) gives 25; with no zone of that type the result
			// stays float.MaxValue.
			fromPosition.y = position.y;
			distance = Mathf.Min(distance, (fromPosition - position).sqrMagnitude);
		}
		return distance;
	}

	private void Awake()
	{
		allZones.Add(this);
	}

	private void OnDestroy()
	{
		allZones.Remove(this);
		enteredZones.Remove(this);
	}

	private void OnTriggerEnter(Collider col)
	{
		// Colliders on layer 11 or tagged Player count; the Contains check keeps each zone in the
		// list at most once.
		if ((col.gameObject.layer == 11 || col.gameObject.tag == "Player") && !enteredZones.Contains(this))
			enteredZones.Add(this);
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == 11 || col.gameObject.tag == "Player")
			enteredZones.Remove(this);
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
		writer.Write((byte)ZoneType);
	}

	public static WaterFreeZoneTrigger Load(BinaryReader reader)
	{
		byte versionNumber = reader.ReadByte();
		GameObject go = new GameObject(NewStringSaver.Load(reader));
		Transform transform = go.transform;
		transform.position = UsefulServer.DeSerializeVector3(reader);
		transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		BoxCollider bc = go.AddComponent<BoxCollider>();
		bc.center = UsefulServer.DeSerializeVector3(reader);
		bc.size = UsefulServer.DeSerializeVector3(reader);
		// Marked as a trigger, so the zone's OnTriggerEnter and OnTriggerExit fire.
		bc.isTrigger = true;
		WaterFreeZoneTrigger zone = go.AddComponent<WaterFreeZoneTrigger>();
		zone.ZoneType = (ZoneTypes)reader.ReadByte();
		SpawnRandomizerServer.LockedTransforms.Add(transform);
		return zone;
	}
}
