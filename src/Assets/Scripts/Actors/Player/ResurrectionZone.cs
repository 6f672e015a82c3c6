/*
 * Tracks live resurrection zones in a static set, added in Awake and removed in OnDestroy, and
 * picks one whose MapZoneIndex matches the player's current map zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResurrectionZone : MonoBehaviour
{
    public int MapZoneIndex = -1;
    public static HashSet<ResurrectionZone> ResurrectionZonesSet = new HashSet<ResurrectionZone>();

    public static ResurrectionZone GetOptimalZone()
    {
        int mapZoneIndex;
        MiniMapWindow.GetCurrentMapData(FPSPlayer.Instance.CachedTransform.position, out mapZoneIndex);
        // A negative lookup result falls back to zone 0; with no match the result is null.
        if (mapZoneIndex < 0)
            mapZoneIndex = 0;
        foreach (var zone in ResurrectionZonesSet)
        {
            if (zone.MapZoneIndex == mapZoneIndex)
                return zone;
        }

        return null;
    }

	private void Awake()
	{
        ResurrectionZonesSet.Add(this);
	}

    private void OnDestroy()
    {
        ResurrectionZonesSet.Remove(this);
    }
}
