/*
 * Spawns pickups for a drop list when Die is called. The player object generates the items, and
 * each item gets its own pickup instance, scattered in a horizontal circle around an offset point
 * and dropped onto the first masked surface below it. An instance can be given a lifetime through
 * an added LootRemover, and is then parented under an object chosen by G.S.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class DeathLootSpawner : CachedMonoBehaviour
{
    /// <summary>
    /// Offset in local space, rotated by this object's rotation so the drop centre follows its
    /// facing.
    /// </summary>
    public Vector3 LootDisplace;
    /// <summary>
    /// Lifetime in seconds for spawned pickups; zero or negative adds no LootRemover.
    /// </summary>
    public float LootTTL;
    /// <summary>
    /// Layers the downward ground raycast can hit.
    /// </summary>
    public LayerMask LayersMask = 5632;

    /// <summary>
    /// A negative DropListID drops nothing; radius is the largest horizontal scatter distance.
    /// </summary>
    public void Die(int DropListID, float radius)
    {
        if (DropListID >= 0)
        {
            Vector3 lootPos = CachedTransform.position + CachedTransform.rotation * LootDisplace;
            List<Item> items = GameClient.player.GenerateItemsList(DropListID, -1);
            if (items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    // A missing prefab is logged and that item is skipped.
                    GameObject prefab = ResourcesLoader.LoadGameObject("Pickups/" + item.PrefabName);
                    if (prefab == null)
                    {
                        Debug.LogError("Could not load prefab for item " + item.ID + " with path: " + item.PrefabName);
                        continue;
                    }
                    else
                    {
                        // From here on prefab is the new instance, so the components below are
                        // read from and added to the copy.
                        prefab = Instantiate(prefab) as GameObject;
                        if (item.sourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
                        {
                            ArtifactPickup artpickup = prefab.GetComponent<ArtifactPickup>();
                            artpickup.ArtId = item.ID;
                        }
                        else
                        {
                            PickupObject obj = prefab.GetComponent<PickupObject>();
                            obj.SetItemData(item);
                        }
                        // Example: insideUnitCircle (0.5,-0.2) with radius 2 offsets the pickup by
                        // (1,0,-0.4) on the X/Z plane.
                        Vector2 pos = Random.insideUnitCircle * radius;
                        Vector3 position = lootPos + new Vector3(pos.x, 0, pos.y);
                        RaycastHit hit;
                        // The ray starts at the drop centre's height, so only ground below that
                        // height is found; with no hit the loop moves on without positioning or
                        // parenting this instance.
                        if (Physics.Raycast(position, Vector3.down, out hit, float.PositiveInfinity, LayersMask.value))
                            position.y = hit.point.y;
                        else
                            continue;
                        Transform transf = prefab.transform;
                        transf.position = position;
                        if (LootTTL > 0)
                        {
                            // DeathTime is an absolute realtimeSinceStartup value, e.g. spawned at
                            // 100 s with a TTL of 30 it is 130.
                            LootRemover remover = prefab.AddComponent<LootRemover>();
                            remover.DeathTime = Time.realtimeSinceStartup + LootTTL;
                        }
                        transf.parent = G.S.GetObjectParent(prefab);
                    }
                }
            }
        }
    }
}
