using System.Collections.Generic;
using UnityEngine;

/** Marks the passage between two zones of the map; the indicators lead the player through it towards a target in another zone. */
public class ZonesPassageMarker : CachedMonoBehaviour
{
	private static List<ZonesPassageMarker> markers = new List<ZonesPassageMarker>();

	/** Index of the passage: between zone Index and zone Index + 1. */
	public int Index;

	/** The passage of a map that has only one. */
	public static ZonesPassageMarker Instance
	{
		get { return markers.Count > 0 ? markers[0] : null; }
	}

	public static ZonesPassageMarker GetMarkerByIndex(int index)
	{
		for (int i = 0; i < markers.Count; i++)
		{
			if (markers[i].Index == index)
				return markers[i];
		}
		return null;
	}

	private void Awake()
	{
		markers.Add(this);
	}

	private void OnDestroy()
	{
		markers.Remove(this);
	}
}
