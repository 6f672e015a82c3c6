/*
 * Caches prefabs loaded from Resources by path, so each prefab is loaded once. LoadGameObject and
 * LoadComponent share the cache, and ClearAll empties it. Failed loads are not cached, so a
 * missing path is loaded again on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ResourcesLoader
{
    private static Dictionary<string, GameObject> LoadedResources = new Dictionary<string, GameObject>();

    public static GameObject LoadGameObject(string path)
    {
        GameObject go;
        if (!LoadedResources.TryGetValue(path, out go))
        {
            go = Resources.Load<GameObject>(path);
            if (go != null)
            {
                LoadedResources.Add(path, go);
            }
        }

        return go;
    }

    public static T LoadComponent<T>(string path) where T : Component
    {
        T comp;
        GameObject go;
        if (!LoadedResources.TryGetValue(path, out go))
        {
            go = Resources.Load<GameObject>(path);
            if (go != null)
            {
                LoadedResources.Add(path, go);
            }
        }
        // The prefab must exist at path, because go is used here without a null check.
        comp = go.GetComponent<T>();

        return comp;
    }

    public static void ClearAll()
    {
        LoadedResources.Clear();
    }
}
