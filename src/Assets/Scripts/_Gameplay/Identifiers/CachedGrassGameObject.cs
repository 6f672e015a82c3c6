/*
 * Pairs a pooled grass instance with its cached transform and its ID, which is its GrassManager
 * prefab index.
 */
using UnityEngine;

public class CachedGrassGameObject
{
    public GameObject Go = null;
    public Transform Trans = null;

    public byte ID = byte.MaxValue;

    public CachedGrassGameObject(byte id, GameObject go)
    {
        ID  = id;
        Go  = go;
        Trans = go.transform;
    }
}
