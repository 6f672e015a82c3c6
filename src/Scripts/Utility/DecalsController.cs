/*
 * Collects Decal components through AddDecal. RegisterDecal then switches each one to mesh mode
 * and finds the objects its bounds touch through the Grid on the same GameObject. It registers the
 * decal with the grid and moves it under a new "Decals" object parented to the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecalsController : MonoBehaviour
{
    private Grid grid;
    private List<Decal> decals = new List<Decal>();

    public void AddDecal(GameObject decalGameObject)
    {
        if (grid == null) grid = GetComponent<Grid>();
        Decal decal = decalGameObject.GetComponent<Decal>();
        decals.Add(decal);
    }

    public void RegisterDecal()
    {
        if (grid == null) grid = GetComponent<Grid>();
        List<MeshRenderer> _renderers = new List<MeshRenderer>();

        Transform decalsRoot = new GameObject("Decals").transform;
        decalsRoot.transform.parent = grid.gameObject.transform;

        foreach (Decal decal in decals)
        {
            decal.decalMode = DecalMode.Mesh;
            decal.CalculateBounds();
            GetAffectedObjects(decal);
            grid.RegisterDecal(decal);
            decal.transform.parent = decalsRoot;
        }

        grid.BuildGridMeshRendereres(_renderers.ToArray());
    }

    /// <summary>
    /// Fills decal.affectedObjects from the grid's bounds query. An object must be on one of the
    /// affected layers (-1 skips the mask), must not be another decal unless that is allowed, and
    /// must have an enabled renderer unless inactive ones are allowed. Its renderer bounds must
    /// also intersect the decal bounds.
    /// </summary>
    void GetAffectedObjects(Decal decal)
    {
        int affectedLayers = (int)decal.affectedLayers;

        // Stays null, not empty, when no layers are set or the grid finds nothing.
        decal.affectedObjects = null;

        if (affectedLayers == 0) return;

        Bounds projectionBounds = decal.bounds;
        Hashtable hash = grid.GetObjectsInBounds(projectionBounds);
        if (hash.Count == 0)
        {
            return;
        }

        List<GameObject> _affectedObjects = new List<GameObject>();
        foreach (GameObject obj in hash.Values)
        {
            MeshRenderer[] mra = obj.GetComponents<MeshRenderer>();
            int mc = mra.Length;

            if (mc == 0) continue;

            for (int i = 0; i < mc; i++)
            {
                if (affectedLayers != -1)
                {
                    int bitmask = 1 << obj.layer;
                    if ((bitmask & affectedLayers) == 0) continue;
                }

                if (!decal.affectOtherDecals && obj.GetComponent<Decal>() != null) continue;
                if (!decal.affectInactiveRenderers && mra[i].enabled == false) continue;

                Bounds objectBounds = mra[i].bounds;

                if (projectionBounds.Intersects(objectBounds))
                {
                    _affectedObjects.Add(obj);
                }
            }
        }

        decal.affectedObjects = _affectedObjects.ToArray();
    }
}
