/*
 * Holds the x–z extent of a list of renderers, with optional per-axis zone limits. Grid.Rebuild
 * calls RecalculateBounds on each entry. ZoneMin and ZoneMax take each override axis that is
 * non-zero and fall back to the computed extent otherwise.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class GridMiniMapData
{
    public MeshRenderer[] MeshRenderers;
    
    public Vector3 min;
    public Vector3 max;

    public Vector3 zoneMinOverride;
    public Vector3 zoneMaxOverride;

    /// <summary>
    /// An override of exactly 0 counts as unset, so a zone edge cannot sit at 0 on any axis; an
    /// override of (5,0,0) with min (-10,0,-20) gives (5,0,-20).
    /// </summary>
    public Vector3 ZoneMin
    {
        get
        {
            return new Vector3()
            {
                x = zoneMinOverride.x != 0f ? zoneMinOverride.x : min.x,
                y = zoneMinOverride.y != 0f ? zoneMinOverride.y : min.y,
                z = zoneMinOverride.z != 0f ? zoneMinOverride.z : min.z,
            };
        }
    }

    public Vector3 ZoneMax
    {
        get
        {
            return new Vector3()
                {
                   x = zoneMaxOverride.x != 0f ? zoneMaxOverride.x : max.x,
                   y = zoneMaxOverride.y != 0f ? zoneMaxOverride.y : max.y,
                   z = zoneMaxOverride.z != 0f ? zoneMaxOverride.z : max.z,
                };
        }
    }

    public bool UseAutomaticBoundsCalculation = true;

    public Color GizmoColor = Color.yellow;
    public Color ZoneGizmoColor = Color.red;

    public bool ShowGizmos = true;

    /// <summary>
    /// Starts from zero, so the extent always includes the origin; y stays 0, null renderers are
    /// skipped, and with automatic calculation off min and max are left as set.
    /// </summary>
    public void RecalculateBounds()
    {
        if (UseAutomaticBoundsCalculation)
        {
            min = Vector3.zero;
            max = Vector3.zero;

            for (int i = 0; i < MeshRenderers.Length; i++)
            {
                if (MeshRenderers[i] == null)
                    continue;

                Bounds bounds = MeshRenderers[i].bounds;

                if (bounds.min.x < min.x)
                    min.x = bounds.min.x;
                if (bounds.max.x > max.x)
                    max.x = bounds.max.x;
                if (bounds.min.z < min.z)
                    min.z = bounds.min.z;
                if (bounds.max.z > max.z)
                    max.z = bounds.max.z;
            }
        }
    }
}
