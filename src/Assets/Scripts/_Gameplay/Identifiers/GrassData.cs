/*
 * Stores one grass prefab entry. Only PrefabName is serialized. GrassManager fills Prefab lazily
 * and uses CachedObjectsList as this prefab's pool of inactive instances.
 */
using UnityEngine;
using System.IO;

public class GrassData
{
    public GameObject Prefab = null;

    public string PrefabName = string.Empty;
    public BetterList<CachedGrassGameObject> CachedObjectsList = new BetterList<CachedGrassGameObject>();

    public GrassData()
	{
	}

    public void Save(BinaryWriter writer)
    {
        writer.Write(PrefabName);
    }
    public void Load(BinaryReader reader)
    {
        PrefabName = reader.ReadString();
    }
}
