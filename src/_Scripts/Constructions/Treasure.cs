/*
 * Marks a treasure spot. When a layer 11 collider touches its trigger and, if ConsiderDetector is
 * set, the HUD allows the treasure detector, it runs a one-off spawner at its position with the
 * configured box and zone. It shows a popup if anything spawned and destroys itself either way. A
 * static set of live treasures supports nearest-within-range lookups.
 */
using System.Collections.Generic;

using UnityEngine;

public class Treasure : CachedMonoBehaviour
{
    public bool DoNotSavePrefab;

    /// <summary>
    /// Below zero, nothing is spawned.
    /// </summary>
    [HideInInspector, SerializeField]
    public int SpawnZoneID = -1;

    public bool ConsiderDetector = true;

    public float SpawnerWidth = 1f;

    public float SpawnerDepth = 1f;

    public float SpawnerHeight = 2f;

    public float SpawnerSpawnHeight = 5f;

    public Vector3 SpawnerOffset = Vector3.zero;

    public static HashSet<Treasure> AllTreasures = new HashSet<Treasure>();

    /// <summary>
    /// Nearest treasure by horizontal distance within maxSquareDistance; null and MaxValue when
    /// none is in range.
    /// </summary>
    public static Treasure GetNearest(Vector3 position, float maxSquareDistance, out float nearestTreasureSqrDistance)
    {
        Treasure resultTreasure = null;
        nearestTreasureSqrDistance = float.MaxValue;
        foreach (Treasure treasure in AllTreasures)
        {
            position.y = treasure.CachedTransform.position.y;
            float sqrDistanceToTreasure = (treasure.CachedTransform.position - position).sqrMagnitude;
            if (sqrDistanceToTreasure <= nearestTreasureSqrDistance && sqrDistanceToTreasure <= maxSquareDistance)
            {
                resultTreasure = treasure;
                nearestTreasureSqrDistance = sqrDistanceToTreasure;
            }
        }

        return resultTreasure;
    }

    private void Awake()
    {
        AllTreasures.Add(this);
    }

    public void OnDestroy()
    {
        AllTreasures.Remove(this);
    }

    /// <summary>
    /// Builds a single-use spawner with level bounds 0 to 1000 and hours 0 to 24, and returns true
    /// only when at least one object spawned.
    /// </summary>
    private bool SpawnSomething()
    {
        if (SpawnZoneID >= 0)
        {
            SpawnRandomizerServer sr = new SpawnRandomizerServer();
            sr.SelectedZone = SpawnZoneID;
            sr.SpawnType = SpawnZoneType.Once;
            sr.name = CachedTransform.name;
            sr.MinLevel = 0;
            sr.MaxLevel = 1000;
            sr.TimeFrom = 0;
            sr.TimeTo = 24;
            sr.MaxDotValue = 1f;
            sr.MinDisappearDistance = 0f;
            sr.position = CachedTransform.position + SpawnerOffset;
            sr.Width = SpawnerWidth;
            sr.Depth = SpawnerDepth;
            sr.Height = SpawnerHeight;
            sr.MaxHeightIsOffset = true;
            sr.MaxHeight = SpawnerSpawnHeight;
            sr.ConsiderCollision = true;
            sr.HeightMargin = 0.1f;
            sr.DestroyOffTime = false;
            sr.IsPrefabbedSpawner = false;
            sr.NoSave = DoNotSavePrefab;
            sr.JustSpawnItThere = false;
            sr.IsAroundPlayer = false;
            sr.RemovalQuestID = -1;
            sr.RequiredQuestTaskID = -1;
            sr.RotateYAxis = true;
            sr.SomethingSpawned = false;

            int spawnedCount = MasterSpawner.S.SpawnSpecificSpawner(sr, true, DayController.S.CurrentHour, GameClient.player.PlayerData.Day, false);
            if (spawnedCount > 0)
            {
                return true;
            }
        }
        return false;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 11)
        {
            if (!ConsiderDetector || HUD.IsTreasureDetectorAllowed)
            {
                if (SpawnSomething())
                {
                    HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/FoundTreasure"), 2f, Color.green, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
                }
                // Destroyed even when nothing spawned, so each treasure tries once.
                Destroy(CachedGameObject);
            }
        }
    }

    /// <summary>
    /// Re-runs the enter logic, so a treasure blocked by the detector check fires once the check
    /// passes while still touching.
    /// </summary>
    private void OnTriggerStay(Collider col)
    {
        OnTriggerEnter(col);
    }
}
