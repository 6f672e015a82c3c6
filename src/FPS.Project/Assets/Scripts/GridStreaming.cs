/*
 * Streams a level's terrain, split into a width × height grid of chunks, around the player. Each
 * frame, Update calls Process, which maps the player position through bounds and scaleFactor to
 * the rectangle of chunks within visibilityRadius. When that rectangle changes, Process queues
 * activations, deactivations, loads and unloads in the nested ChunkManager, and switches
 * registered grid objects on or off by comparing two alternating hashtables. Otherwise
 * ChunkManager drains its queues one step at a time, at most every 0.1 s: it instantiates chunk
 * prefabs from Resources, builds collider meshes in batches, creates decals and reference-counts
 * shared meshes. A second rectangle, built from the grass distance setting, shows or hides each
 * chunk's pooled grass. Start builds Data and the ChunkManager that the other methods rely on,
 * after Awake has registered the singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;


[ExecuteInEditMode]
public class GridStreaming : CachedMonoBehaviour
{
    /// <summary>
    /// Singleton backing field. Awake sets it, the S getter may find it in the scene, and Reset
    /// clears it.
    /// </summary>
    private static GridStreaming _S;

    /// <summary>
    /// Builds the resource root "Location/&lt;sceneName&gt;/" passed to ChunkManager, which appends
    /// "Prefabs/chunk_XX_YY" for each chunk.
    /// </summary>
    public string sceneName = string.Empty;
    /// <summary>
    /// Radius in world units around the player whose chunks are kept active. Awake overwrites it
    /// with the VisibilityDistance setting.
    /// </summary>
    public float visibilityRadius = 100;
    /// <summary>
    /// Number of chunk columns along world x. Data is indexed x + z * width, so this must match the
    /// grid the cell data was built for.
    /// </summary>
    public int width = 64;
    /// <summary>
    /// Number of chunk rows along world z; the chunk array and Data have width * height entries.
    /// </summary>
    public int height = 48;
    public bool showGrid = false;
    /// <summary>
    /// When false, RegisterDecals returns at once, so decals are neither registered as grid objects
    /// nor queued for creation.
    /// </summary>
    public bool useDecal = true;

    /// <summary>
    /// Caps the number of index entries, not triangles, copied into each collider mesh that
    /// GenerateCollider builds. A smaller value spreads collider building over more Process calls.
    /// </summary>
    public static int MaxDynamicColliderTriangles = 1356;

    // Bounds fo the grid
    [HideInInspector]
    [SerializeField]
    public Bounds bounds;

    /// <summary>
    /// One cell per chunk, each listing the GameObjects whose bounds overlap it. Start replaces any
    /// serialized content with empty cells.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<GridData> Data = new List<GridData>();

    /// <summary>
    /// Multiplies a world offset from bounds.min into chunk coordinates: x is used for world x and
    /// y for world z. For example, with bounds.min.x = -320 and scaleFactor.x = 0.1, world x = 15
    /// gives floor(335 * 0.1) = column 33.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Vector2 scaleFactor;

    private Transform playerTransform;

    /// <summary>
    /// Two sets of grid objects in range, used alternately. After each rectangle change, one holds
    /// the previous set and the other is refilled, so only the difference is toggled.
    /// </summary>
    private Hashtable gameObjectsOne;
    private Hashtable gameObjectsTwo;
    /// <summary>
    /// Selects which hashtable holds the previous set; it flips on every rectangle change.
    /// </summary>
    private bool isOne = true;

    /// <summary>
    /// Created in Start. Every method that touches chunks needs it, so they must not run before
    /// Start.
    /// </summary>
    private ChunkManager chunkManager;

    /// <summary>
    /// Active chunk rectangle from the last rectangle change, inclusive. -1 means none yet, which
    /// makes the next Process scan the whole grid.
    /// </summary>
    private int xMinActiveChunkLast = -1;
    private int xMaxActiveChunkLast = -1;
    private int zMinActiveChunkLast = -1;
    private int zMaxActiveChunkLast = -1;

    /// <summary>
    /// Grass rectangle last applied. deactivateGrass resets it to -1, so the next Process that
    /// draws grass rescans the whole grid.
    /// </summary>
    private int xGrassMinActiveChunkLast = -1;
    private int xGrassMaxActiveChunkLast = -1;
    private int zGrassMinActiveChunkLast = -1;
    private int zGrassMaxActiveChunkLast = -1;

    /// <summary>
    /// Reused buffer that collects the chunks whose grass should show, so that all deactivations
    /// run before any activation.
    /// </summary>
    private BetterList<Chunk> tempChunksList = new BetterList<Chunk>();

    /// <summary>
    /// Returns the registered instance. It searches the scene only while neverLoaded is true, so
    /// after one search a null result stays null until Reset.
    /// </summary>
    public static GridStreaming S
    {
        get
        {
            if (_S == null && neverLoaded)
            {
                _S = FindObjectOfType<GridStreaming>();
                neverLoaded = false;
            }
            return _S;
        }
    }

    /// <summary>
    /// True once Awake has run or the S getter has found an instance, and until Reset clears it.
    /// </summary>
    public static bool IsInitialied { get { return _S != null; } }

    // cause it may be deactivated
    public bool IsGrassVisible { set { if (!value) deactivateGrass(); } }
    //==============================================================================
    // delegates
    //==============================================================================
    public void OnGrassVisibilityDistanceChanged(int newRadius)
    {
        // Only a radius of zero acts here, by hiding all grass at once. Any other radius is picked
        // up by Process, which recomputes the grass rectangle every frame from the settings.
        if (newRadius == 0)
            deactivateGrass();
    }


    /// <summary>
    /// Returns every chunk's grass objects to the pool. OnDeactivation does nothing on chunks whose
    /// grass is not shown, so calling it on the whole grid is harmless.
    /// </summary>
    private void deactivateGrass()
    {
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                Chunk chunk = chunkManager.chunks[i, j];
                chunk.OnDeactivation();
            }
        }

        // With -1 stored, the next Process that draws grass no longer matches the old rectangle
        // and reactivates grass over the whole grid.
        xGrassMinActiveChunkLast = -1;
        xGrassMaxActiveChunkLast = -1;
        zGrassMinActiveChunkLast = -1;
        zGrassMaxActiveChunkLast = -1;
    }

    /// <summary>
    /// Sets castShadows on every MeshRenderer, including those on inactive children, of chunks that
    /// are currently loaded. Unloaded chunks are skipped; when they load later, LoadChunk decides
    /// from the ShowStaticObjectsShadows setting and only ever turns shadows off.
    /// </summary>
    public bool AreShadowsEnabled
    {
        set
        {
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Chunk chunk = chunkManager.GetChunk(i, j);
                    if (chunk.gameObject == null)
                        continue;

                    MeshRenderer[] findedMeshRenderers = chunk.gameObject.GetComponentsInChildren<MeshRenderer>(true);
                    foreach (MeshRenderer findedMeshRenderer in findedMeshRenderers)
                        if (findedMeshRenderer != null)
                            findedMeshRenderer.castShadows = value;
                }
            }
        }
    }

    /// <summary>
    /// Sets up the per-chunk data and the ChunkManager, places the player from a saved position or
    /// a random spawn zone, and then loads and activates the chunks around the player
    /// synchronously.
    /// </summary>
    void Start()
    {
        playerTransform = FPSPlayer.Instance.CachedTransform;
        MasterSpawner.S.StartMe();

        // create data
        Data = new List<GridData>();
        // One cell per chunk, for example 64 * 48 = 3072 cells with the default size.
        for (int i = 0; i < width * height; i++)
        {
            Data.Add(new GridData());
            Data[i].ObjectsList = new List<GameObject>();
        }

        // create mirror
        this.gameObjectsOne = new Hashtable();
        this.gameObjectsTwo = new Hashtable();

        // create manager
        this.chunkManager = new ChunkManager(this, width, height, this.transform, "Location/" + this.sceneName + "/");


        // Index of the spawn zone used on an earlier visit to this level, or -1. It is passed to
        // GetRandomPlayerSpawnZone.
        int cachedSpawnZoneIndex = -1;
        // check that we load the level by first
        if (!GameClient.player.PlayerData.PlayerSpawnZoneIndexes.TryGetValue(Application.loadedLevelName, out cachedSpawnZoneIndex))
        {
            // first time
            GameClient.player.PlayerData.PlayerSpawnZoneIndexes.Add(Application.loadedLevelName, -1);
        }
        int randomIndex = 0;
        PlayerSpawnZoneServer zone = null;
        // With a saved position, zone stays null, so the chunks are loaded around the teleported
        // player position further down.
        if (GameClient.player.PlayerData.HasSavedPosition)
        {
            // custom position
            FPSPlayer.Instance.TeleportToPosition(GameClient.player.PlayerData.SavedPosition);

            // restore rotation
            var fpsMouseLook = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent;
            fpsMouseLook.rotationX = GameClient.player.PlayerData.SavedRotation.x;
            fpsMouseLook.rotationY = GameClient.player.PlayerData.SavedRotation.y;
        }
        else
        {
            // take random zone
            zone = MasterSpawner.S.GetRandomPlayerSpawnZone(out randomIndex, cachedSpawnZoneIndex);
            // Marks the position as saved once a zone has been picked for this spawn.
            GameClient.player.PlayerData.HasSavedPosition = true;
        }
        // zone is null when the saved position was used, or when the spawner returned no zone.
        if (zone != null)
        {
            // store index
            GameClient.player.PlayerData.PlayerSpawnZoneIndexes[Application.loadedLevelName] = randomIndex;

            // Loads and activates the zone's chunks and builds all their colliders before the
            // player is spawned into the zone.
            LoadChunksNearPoint(zone.position);
            MasterSpawner.S.SpawnPlayer(zone);
            FPSPlayer.Instance.LastKnownPosition = playerTransform.position;
        }
        else
        {
            // loda near current position
            // most often when position was restored
            LoadChunksNearPoint(playerTransform.position);
        }
    }

    /// <summary>
    /// Synchronously loads and activates every chunk within visibilityRadius of pos. For example,
    /// pos.x = 50, radius 100, bounds.min.x = -320 and scale 0.1 give columns 27 to 47. The
    /// last-rectangle fields are not updated, so the first Process still rebuilds the queues.
    /// </summary>
    public void LoadChunksNearPoint(Vector3 pos)
    {
        int xMin = Mathf.FloorToInt(((pos.x - visibilityRadius) - bounds.min.x) * scaleFactor.x);
        if (xMin < 0)
        {
            xMin = 0;
        }

        int xMax = Mathf.FloorToInt(((pos.x + visibilityRadius) - bounds.min.x) * scaleFactor.x);
        if (xMax >= width)
        {
            xMax = width - 1;
        }

        int zMin = Mathf.FloorToInt(((pos.z - visibilityRadius) - bounds.min.z) * scaleFactor.y);
        if (zMin < 0)
        {
            zMin = 0;
        }

        int zMax = Mathf.FloorToInt(((pos.z + visibilityRadius) - bounds.min.z) * scaleFactor.y);
        if (zMax >= height)
        {
            zMax = height - 1;
        }

        // Loading comes first because it queues the meshes named COLLIDER. CreateAllCollider then
        // builds all of them before activation, instead of one batch per Process call.
        chunkManager.LoadChunk(xMin, zMin, xMax, zMax);
        chunkManager.CreateAllCollider();
        chunkManager.SetActiveChunk(xMin, zMin, xMax, zMax, true);
    }

    /// <summary>
    /// Returns the chunk containing pos, clamped to the grid edges, so a point outside bounds maps
    /// to the nearest border chunk.
    /// </summary>
    public void GetPosition(Vector3 pos, out int x, out int z)
    {
        x = Mathf.FloorToInt((pos.x - bounds.min.x) * scaleFactor.x);
        z = Mathf.FloorToInt((pos.z - bounds.min.z) * scaleFactor.y);

        if (x < 0)
        {
            x = 0;
        }
        if (z < 0)
        {
            z = 0;
        }
        if (x >= width)
        {
            x = width - 1;
        }
        if (z >= height)
        {
            z = height - 1;
        }
    }

    /// <summary>
    /// Immediately unloads every chunk waiting in the unload queue, instead of one per Process
    /// call.
    /// </summary>
    public void ForceUnusedChunksUnload()
    {
        chunkManager.ForceUnusedChunksUnload();
    }

    /// <summary>
    /// Runs before Start. It registers the singleton and stops S from searching the scene.
    /// </summary>
    void Awake()
    {
        _S = this;
        neverLoaded = false;
        visibilityRadius = GlobalPlayerData.S.Settings.VisibilityDistance;
    }

    /// <summary>
    /// Process runs every frame; ChunkManager throttles its own queued work.
    /// </summary>
    void Update()
    {
        Process();
    }

    /// <summary>
    /// True while no instance has been looked up or registered. It gates the single
    /// FindObjectOfType in S.
    /// </summary>
    static private bool neverLoaded = true;

    // сбрасываем объект, что бы не был рссылки на уже загруженный уровень и 
    // повторно не востребован объект который уже удалился
    public static void Reset()
    {
        // With neverLoaded true again, the next S access searches the scene afresh.
        neverLoaded = true;
        _S = null;
    }

    /// <summary>
    /// Clears the static references held by this class and the grass manager.
    /// </summary>
    void OnDestroy()
    {
        Reset();
        GrassManager.S.Reset();
    }

    /// <summary>
    /// Registers the decal as a grid object, so it is toggled with the chunks it overlaps, then
    /// queues its creation against the meshes around its chunk.
    /// </summary>
    public void RegisterDecals(DynamicDecal decal)
    {
        if (!useDecal)
            return;

        RegisterGridObject(decal.gameObject, decal.bounds);
        // вычисляем чанк, в котором находится декаль и создаем ее
        int x;
        int z;
        Vector3 pos = decal.gameObject.transform.position;
        // The chunk is chosen from the decal's transform position, not from its bounds.
        GetPosition(pos, out x, out z);
        chunkManager.LazyCreateDecal(new Decal(x, z, decal));
    }

    /// <summary>
    /// Adds gameObject to every cell its bounds overlap. For example, bounds x from 10 to 40 with
    /// bounds.min.x = 0 and scale 0.05 give columns 0 to 2. Objects lying wholly outside the grid
    /// register nowhere, because one end is clamped while the other stays past it, leaving the loop
    /// empty.
    /// </summary>
    public void RegisterGridObject(GameObject gameObject, Bounds bounds)
    {
        int xMin = Mathf.FloorToInt((bounds.min - this.bounds.min).x * scaleFactor.x);
        if (xMin < 0)
        {
            xMin = 0;
        }

        int xMax = Mathf.FloorToInt((bounds.max - this.bounds.min).x * scaleFactor.x);
        if (xMax >= width)
        {
            xMax = width - 1;
        }

        int zMin = Mathf.FloorToInt((bounds.min - this.bounds.min).z * scaleFactor.y);
        if (zMin < 0)
        {
            zMin = 0;
        }
        int zMax = Mathf.FloorToInt((bounds.max - this.bounds.min).z * scaleFactor.y);
        if (zMax >= height)
        {
            zMax = height - 1;
        }

        // Registering the same object twice adds it twice to each cell; ObjectsInGrid removes the
        // duplicates when it collects them.
        for (int x = xMin; x <= xMax; x++)
        {
            for (int z = zMin; z <= zMax; z++)
            {
                // Same x + z * width layout that Start used to fill Data.
                GridData data = Data[x + (z * width)];
                {
                    if (data.ObjectsList == null)
                    {
                        data.ObjectsList = new List<GameObject>();
                    }
                    data.ObjectsList.Add(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Collects each object registered in the inclusive chunk rectangle once, keyed by the object,
    /// so an object spanning several cells is counted a single time.
    /// </summary>
    void ObjectsInGrid(int xMinChunk, int zMinChunk, int xMaxChunk, int zMaxChunk, Hashtable objects)
    {
        for (int x = xMinChunk; x <= xMaxChunk; ++x)
        {
            for (int z = zMinChunk; z <= zMaxChunk; ++z)
            {
                GridData data = Data[x + (z * width)];
                for (int i = 0; i < data.ObjectsList.Count; i++)
                {
                    GameObject gameObject = data.ObjectsList[i];
                    if (!objects.ContainsKey(gameObject))
                    {
                        objects.Add(gameObject, gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each frame it recomputes the active chunk rectangle. If the rectangle changed, it rebuilds
    /// the chunk queues and toggles grid objects. Otherwise it lets ChunkManager perform one queued
    /// step. Afterwards it updates grass visibility from the grass distance setting.
    /// </summary>
    void Process()
    {
        Vector3 pos = playerTransform.position;
        Vector3 min = bounds.min;
        int xMin = Mathf.FloorToInt((pos.x - visibilityRadius - min.x) * scaleFactor.x);
        if (xMin < 0)
        {
            xMin = 0;
        }
        int xMax = Mathf.FloorToInt((pos.x + visibilityRadius - min.x) * scaleFactor.x);
        if (xMax >= width)
        {
            xMax = width - 1;
        }
        int zMin = Mathf.FloorToInt((pos.z - visibilityRadius - min.z) * scaleFactor.y);
        if (zMin < 0)
        {
            zMin = 0;
        }
        int zMax = Mathf.FloorToInt((pos.z + visibilityRadius - min.z) * scaleFactor.y);
        if (zMax >= height)
        {
            zMax = height - 1;
        }

        Chunk chunk;
        bool lineUseX;
        int i;
        int j;
        // On a frame where the rectangle changes, the queues are rebuilt and no queued work is
        // executed.
        if (xMin != this.xMinActiveChunkLast || xMax != this.xMaxActiveChunkLast || zMin != this.zMinActiveChunkLast || zMax != this.zMaxActiveChunkLast)
        {
            // The load rectangle is the active one grown by one chunk on each side, so
            // neighbouring chunks are preloaded but kept inactive.
            int minLoadX = xMin - 1;
            if (minLoadX < 0)
            {
                minLoadX = 0;
            }

            int maxLoadX = xMax + 1;
            if (maxLoadX >= width)
            {
                maxLoadX = width - 1;
            }

            int minLoadZ = zMin - 1;
            if (minLoadZ < 0)
            {
                minLoadZ = 0;
            }

            int maxLoadZ = zMax + 1;
            if (maxLoadZ >= height)
            {
                maxLoadZ = height - 1;
            }

            // Upper bounds here are exclusive. On the first run the whole grid is scanned.
            int minUnloadX = 0;
            int maxUnloadX = width;
            int minUnloadZ = 0;
            int maxUnloadZ = height;

            // Later runs scan only the union of the new load rectangle and the previous active
            // rectangle grown by one, so chunks that have just left range are still visited. For
            // example, previous columns 10 to 14 and new columns 11 to 15 give a scan of columns 9
            // to 16.
            if (xMinActiveChunkLast != -1)
            {
                minUnloadX = minLoadX;
                if (xMinActiveChunkLast - 1 < minUnloadX)
                {
                    minUnloadX = xMinActiveChunkLast - 1;
                }

                if (minUnloadX < 0)
                {
                    minUnloadX = 0;
                }

                maxUnloadX = maxLoadX + 1;
                if (xMaxActiveChunkLast + 2 > maxUnloadX)
                {
                    maxUnloadX = xMaxActiveChunkLast + 2;
                }

                if (maxUnloadX > width)
                {
                    maxUnloadX = width;
                }

                minUnloadZ = minLoadZ;
                if (zMinActiveChunkLast - 1 < minUnloadZ)
                {
                    minUnloadZ = zMinActiveChunkLast - 1;
                }
                if (minUnloadZ < 0)
                {
                    minUnloadZ = 0;
                }

                maxUnloadZ = maxLoadZ + 1;
                if (zMaxActiveChunkLast + 2 > maxUnloadZ)
                {
                    maxUnloadZ = zMaxActiveChunkLast + 2;
                }
                if (maxUnloadZ > height)
                {
                    maxUnloadZ = height;
                }
            }

            // Pending activate, deactivate, load and unload work is dropped and rebuilt from the
            // current state. The collider and decal queues are kept.
            chunkManager.Clear();
            for (i = minUnloadX; i < maxUnloadX; i++)
            {
                lineUseX = i >= xMin && i <= xMax;
                for (j = minUnloadZ; j < maxUnloadZ; j++)
                {
                    chunk = chunkManager.chunks[i, j];

                    // Only chunks whose state changes are queued, because LazySetActiveChunk skips
                    // chunks already in the requested state.
                    if (lineUseX && j >= zMin && j <= zMax)
                    {
                        chunkManager.LazySetActiveChunk(chunk, true);
                    }
                    else
                    {
                        chunkManager.LazySetActiveChunk(chunk, false);
                        // Chunks inside the load rectangle stay loaded but inactive. Those beyond
                        // it are queued for unloading if they are loaded.
                        if (i >= minLoadX && i <= maxLoadX && j >= minLoadZ && j <= maxLoadZ)
                        {
                            chunkManager.LazyLoadChunk(chunk);
                        }
                        else
                        {
                            chunkManager.LazyUnloadChunk(chunk);
                        }
                    }
                }
            }

            int playerChunkX;
            int playerChunkZ;
            // The player's own chunk is the centre point for the distance sorting below.
            GetPosition(pos, out playerChunkX, out playerChunkZ);

            chunkManager.playerX = playerChunkX;
            chunkManager.playerZ = playerChunkZ;

            // Activations and loads are ordered nearest to the player first; deactivations and
            // unloads farthest first.
            chunkManager.Sort();

            Hashtable temp1;
            Hashtable temp2;
            // temp2 receives the set from the previous rectangle, and temp1 is cleared and
            // refilled for the current one.
            if (this.isOne)
            {
                temp1 = this.gameObjectsTwo;
                temp2 = this.gameObjectsOne;
            }
            else
            {
                temp1 = this.gameObjectsOne;
                temp2 = this.gameObjectsTwo;
            }

            isOne = !isOne;
            temp1.Clear();
            ObjectsInGrid(xMin, zMin, xMax, zMax, temp1);

            // нужно для того что бы не активировались объекты, которые были деактивированны через триггеры
            HashSet<GameObject> triggerableObjects = MasterSpawner.S.AllTriggerableObjects;

            // Objects new to the range are switched on unless the spawner lists them as
            // triggerable. Objects that were in both sets are not touched.
            foreach (GameObject activate in temp1.Values)
            {
                if (!temp2.ContainsKey(activate))
                {
                    if (!triggerableObjects.Contains(activate))
                        activate.SetActive(true);
                }
            }
            // Objects that have left the range are switched off, triggerable ones included.
            foreach (GameObject deactivate in temp2.Values)
            {
                if (!temp1.ContainsKey(deactivate))
                {
                    deactivate.SetActive(false);
                }
            }

            this.xMinActiveChunkLast = xMin;
            this.xMaxActiveChunkLast = xMax;
            this.zMinActiveChunkLast = zMin;
            this.zMaxActiveChunkLast = zMax;
        }
        else
        {
            // The rectangle is unchanged, so queued chunk work advances by at most one step.
            chunkManager.Process();
        }

        // Returning here leaves any grass already shown as it is. Hiding it is done by
        // deactivateGrass, through IsGrassVisible or OnGrassVisibilityDistanceChanged.
        PlayerSettingsData settings = GlobalPlayerData.S.Settings;
        if (settings.IsGrassVisible == false || settings.GrassVisibilityDistance <= 0)
            return;

        float grassVisibilityDistance = settings.GrassVisibilityDistance;
        // Same world-to-chunk mapping as above, but with the grass distance and without a preload
        // ring.
        xMin = Mathf.FloorToInt((pos.x - grassVisibilityDistance - min.x) * scaleFactor.x);
        if (xMin < 0)
        {
            xMin = 0;
        }
        xMax = Mathf.FloorToInt((pos.x + grassVisibilityDistance - min.x) * scaleFactor.x);
        if (xMax >= width)
        {
            xMax = width - 1;
        }
        zMin = Mathf.FloorToInt((pos.z - grassVisibilityDistance - min.z) * scaleFactor.y);
        if (zMin < 0)
        {
            zMin = 0;
        }
        zMax = Mathf.FloorToInt((pos.z + grassVisibilityDistance - min.z) * scaleFactor.y);
        if (zMax >= height)
        {
            zMax = height - 1;
        }


        if (xMin != this.xGrassMinActiveChunkLast || xMax != this.xGrassMaxActiveChunkLast || zMin != this.zGrassMinActiveChunkLast || zMax != this.zGrassMaxActiveChunkLast)
        {
            int minUnloadX = 0;
            int maxUnloadX = width;
            int minUnloadZ = 0;
            int maxUnloadZ = height;

            // After the first run, only the union of the new and the previous grass rectangles is
            // scanned, with exclusive upper bounds.
            if (xGrassMinActiveChunkLast != -1)
            {
                minUnloadX = xMin;
                if (xGrassMinActiveChunkLast < minUnloadX)
                {
                    minUnloadX = xGrassMinActiveChunkLast;
                }

                if (minUnloadX < 0)
                {
                    minUnloadX = 0;
                }

                maxUnloadX = xMax + 1;
                if (xGrassMaxActiveChunkLast + 1 > maxUnloadX)
                {
                    maxUnloadX = xGrassMaxActiveChunkLast + 1;
                }

                if (maxUnloadX > width)
                {
                    maxUnloadX = width;
                }

                minUnloadZ = zMin;
                if (zGrassMinActiveChunkLast < minUnloadZ)
                {
                    minUnloadZ = zGrassMinActiveChunkLast;
                }
                if (minUnloadZ < 0)
                {
                    minUnloadZ = 0;
                }

                maxUnloadZ = zMax + 1;
                if (zGrassMaxActiveChunkLast + 1 > maxUnloadZ)
                {
                    maxUnloadZ = zGrassMaxActiveChunkLast + 1;
                }
                if (maxUnloadZ > height)
                {
                    maxUnloadZ = height;
                }
            }

            // Chunks outside the rectangle return their grass to the pool during the scan.
            // Activation is deferred to the loop below, so the objects they hand back are
            // available before new grass is taken from the pool.
            for (i = minUnloadX; i < maxUnloadX; i++)
            {
                lineUseX = i >= xMin && i <= xMax;
                for (j = minUnloadZ; j < maxUnloadZ; j++)
                {
                    chunk = chunkManager.chunks[i, j];

                    if (lineUseX && j >= zMin && j <= zMax)
                    {
                        tempChunksList.Add(chunk);
                    }
                    else
                    {
                        chunk.OnDeactivation();
                    }
                }
            }

            for (int k = 0; k < tempChunksList.size; k++)
            {
                tempChunksList[k].OnActivation();
            }

            tempChunksList.Clear();

            xGrassMinActiveChunkLast = xMin;
            xGrassMaxActiveChunkLast = xMax;
            zGrassMinActiveChunkLast = zMin;
            zGrassMaxActiveChunkLast = zMax;
        }
    }

    /// <summary>
    /// Sets value on the object and, recursively, on every descendant, in both directions.
    /// ChunkManager.SetActive recurses only when activating.
    /// </summary>
    public void SetActive(GameObject gameObject, bool value)
    {
        gameObject.SetActive(value);

        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            SetActive(gameObject.transform.GetChild(i).gameObject, value);
        }
    }

    // for grass so far
    public struct GrassObjectData
    {
        /// <summary>
        /// Pairs a grass GameObject with a byte ID.
        /// </summary>
        public GameObject Go;
        public byte ID;

        public GrassObjectData(GameObject go, byte id)
        {
            Go = go;
            ID = id;
        }
    }

    /// <summary>
    /// Chunk represents spawn zone in terrain.
    /// It defines block with prefab and its active state.
    /// </summary>
    public class Chunk
    {
        /// <summary>
        /// Grid coordinates of this chunk, also used for distance sorting and neighbour lookups.
        /// </summary>
        public int x;
        public int z;

        /// <summary>
        /// Resources path of the chunk prefab, with two-digit indices such as chunk_03_12.
        /// </summary>
        public string prefabName;
        /// <summary>
        /// Null until the chunk is loaded, and stays null if the prefab could not be found.
        /// </summary>
        public GameObject gameObject;
        /// <summary>
        /// Placement records for this chunk's grass. It may be null when the grid has no grass for
        /// the chunk.
        /// </summary>
        public List<GridStreamingChunkGrassData> GrassDataList;
        /// <summary>
        /// Pooled grass objects currently shown for this chunk. It is created only when
        /// GrassDataList is non-null.
        /// </summary>
        public List<CachedGrassGameObject> GrassObjectsList;

        public bool isActive;
        public bool isLoad;
        public bool isCollider;
        /// <summary>
        /// True while MasterSpawner has loaded this chunk, as set and cleared by
        /// ChunkManager.ProcessChange.
        /// </summary>
        public bool isSpawned;
        /// <summary>
        /// In the grid interior the count runs from 0 to 9. An edge chunk has at most 6 cells
        /// inside the grid and a corner chunk 4, so they never reach the 9 that ProcessChange
        /// requires.
        /// </summary>
        public int ActivatedNeighbours;  // number of activated neighbours - including itself

        /// <summary>
        /// Meshes this chunk registered with the manager's reference counts; they are released when
        /// the chunk unloads.
        /// </summary>
        public BetterList<Mesh> MeshesList = new BetterList<Mesh>();
        /// <summary>
        /// Whether the grass is currently shown. It makes OnActivation and OnDeactivation do
        /// nothing when repeated.
        /// </summary>
        private bool bActivated;

        public Chunk(int x, int z, string prefabName)
        {
            this.x = x;
            this.z = z;
            this.prefabName = prefabName;
        }

        /// <summary>
        /// Takes one pooled grass object per placement record, applies the stored position and the
        /// Euler-angle rotation, shows it and remembers it for OnDeactivation.
        /// </summary>
        public void OnActivation()
        {
            if (bActivated) return;

            if (GrassDataList != null)
            {
                for (int i = 0; i < GrassDataList.Count; i++)
                {
                    GridStreamingChunkGrassData gridGrassData = GrassDataList[i];
                    CachedGrassGameObject cachedGrassGameObject = ChunkManager.grassManager.GetCachedGameObject(gridGrassData.ID);
                    cachedGrassGameObject.Trans.position = gridGrassData.Position;
                    cachedGrassGameObject.Trans.rotation = Quaternion.Euler(gridGrassData.Rotation);
                    cachedGrassGameObject.Go.SetActive(true);
                    GrassObjectsList.Add(cachedGrassGameObject);
                }
            }

            bActivated = true;
        }

        /// <summary>
        /// Hands every shown grass object back to the pool and empties the list, so the next
        /// OnActivation starts from an empty list.
        /// </summary>
        public void OnDeactivation()
        {
            if (!bActivated) return;

            if (GrassDataList != null)
            {
                for (int i = 0; i < GrassObjectsList.Count; i++)
                {
                    CachedGrassGameObject go = GrassObjectsList[i];
                    ChunkManager.grassManager.CacheGameObject(go);
                }
                GrassObjectsList.Clear();
            }

            bActivated = false;
        }
    }

    /// <summary>
    /// Decal class.
    /// </summary>
    public class Decal
    {
        /// <summary>
        /// Chunk containing the decal's position. LazyCreateDecal searches the 3 × 3 chunks around
        /// it.
        /// </summary>
        public int x;
        public int z;

        public DynamicDecal dynamicDecal;
        /// <summary>
        /// Set once CreateDecal has built the decal, so it is created only once.
        /// </summary>
        public bool isCreate;

        public Decal(int x, int z, DynamicDecal dynamicDecal)
        {
            this.x = x;
            this.z = z;
            this.dynamicDecal = dynamicDecal;
        }
    }

    /// <summary>
    /// Dynamic collider class.
    /// It groups triangles from meshes together by specific triangle count.
    /// </summary>
    public class DynamicMeshCollider
    {
        public Mesh mesh;
        public Transform parentTransform;

        /// <summary>
        /// Copies of the source mesh's index and vertex arrays, taken once in the constructor.
        /// </summary>
        private int[] triangles;
        private Vector3[] vertices;
        /// <summary>
        /// Number of index entries already turned into colliders. Each batch resumes from here.
        /// </summary>
        private int processedTriangle;

        //=====================================================
        // Helpers
        //=====================================================
        public DynamicMeshCollider(Mesh mesh, Transform parentTransform)
        {
            this.mesh = mesh;
            this.parentTransform = parentTransform;

            triangles = mesh.triangles;
            vertices = mesh.vertices;
        }


        /// <summary>
        /// Builds one collider object from the next batch of up to MaxDynamicColliderTriangles
        /// index entries, and returns true once every entry is used. Each index gets its own
        /// vertex, so the local indices are simply 0 to count - 1. For example, 3000 indices with a
        /// cap of 1356 take three calls, of 1356, 1356 and 288 entries.
        /// </summary>
        public bool GenerateCollider()
        {
            int countLeft = triangles.Length - processedTriangle;
            int count = countLeft > GridStreaming.MaxDynamicColliderTriangles ? GridStreaming.MaxDynamicColliderTriangles : (triangles.Length - processedTriangle);
            // An empty or finished mesh reports completion without creating an object.
            if (count <= 0)
                return true;
            int[] localTriangles = new int[count];
            Vector3[] localVertices = new Vector3[count];

            for (int i = 0; i < count; i++)
            {
                localVertices[i] = vertices[triangles[processedTriangle + i]];
                localTriangles[i] = i;
            }

            Mesh localMesh = new Mesh();
            localMesh.vertices = localVertices;
            localMesh.subMeshCount = 1;
            localMesh.SetIndices(localTriangles, MeshTopology.Triangles, 0);
            localMesh.name = "CollisionMesh";

            GameObject localGameObject = new GameObject("MeshCollider");
            // The collider is attached to the parent of the source mesh's transform, beside the
            // COLLIDER object.
            localGameObject.transform.parent = parentTransform.transform.parent;
            localGameObject.layer = 10;
            localGameObject.isStatic = true;
            MeshCollider meshCollider = localGameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = localMesh;

            processedTriangle += count;

            if (processedTriangle >= triangles.Length)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// ChunkManager class.
    /// It represents stage spawn.
    /// It creates Grid and manages all chunks states - active, load.
    /// </summary>
    public class ChunkManager
    {
        private GridStreaming gridStreaming;

        private Transform parentTransform;
        public int width;
        public int height;
        public int playerX;
        public int playerZ;
        public Chunk[,] chunks;

        /// <summary>
        /// Set by the constructor and used by Chunk to take grass objects from the pool and return
        /// them.
        /// </summary>
        public static GrassManager grassManager = null;


        // time to Process() - shows its executed not more frequent than 1 time per 0.1 second
        float lastTimeProcess = 0;

        /// <summary>
        /// Pending chunk work. Process takes items from the head, so after Sort the order of each
        /// list decides which chunk is handled first.
        /// </summary>
        private BetterList<Chunk> doActivateList = new BetterList<Chunk>();
        private BetterList<Chunk> doLoadList = new BetterList<Chunk>();
        private BetterList<Chunk> doDeactivateList = new BetterList<Chunk>();
        private BetterList<Chunk> doUnloadList = new BetterList<Chunk>();
        /// <summary>
        /// Colliders still being built. Process finishes them before any other queued work.
        /// </summary>
        private BetterList<DynamicMeshCollider> doCreateColliderList = new BetterList<DynamicMeshCollider>();
        private BetterList<Decal> doCreateDecalList = new BetterList<Decal>();
        /// <summary>
        /// Reference count per shared mesh across all loaded chunks. The asset is unloaded only
        /// when the count reaches zero.
        /// </summary>
        private Dictionary<Mesh, int> meshesMap = new Dictionary<Mesh, int>();

        //=====================================================
        // Constructor
        //=====================================================

        public ChunkManager(GridStreaming gridStreaming, int width, int height, Transform parentTransform, string gridDataPath)
        {
            this.gridStreaming = gridStreaming;
            this.width = width;
            this.height = height;
            this.parentTransform = parentTransform;

            // Every Chunk is created up front with its prefab path and grass data; no prefab is
            // loaded yet. For example, i = 3 and j = 12 give ".../Prefabs/chunk_03_12".
            string gridPrefabsPath = gridDataPath + "Prefabs/";

            chunks = new Chunk[width, height];
            grassManager = GrassManager.S;
            GridStreamingGrassData grassGridData = grassManager.LoadGridGrassData(gridDataPath);

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    string chunkPath = gridPrefabsPath + "chunk_" + i.ToString("00") + "_" + j.ToString("00");

                    Chunk chunk = new Chunk(i, j, chunkPath);

                    if (grassGridData != null)
                    {
                        // Fills GrassDataList by reference and may leave it null when the chunk
                        // has no grass.
                        grassGridData.GetGrassData(i, j, ref chunk.GrassDataList);
                        if (chunk.GrassDataList != null)
                        {
                            chunk.GrassObjectsList = new List<CachedGrassGameObject>(chunk.GrassDataList.Count);
                        }
                    }
                    chunks[i, j] = chunk;
                }
            }
        }

        /// <summary>
        /// Orders chunks by Euclidean distance, in chunk units, from the player's chunk, nearest
        /// first.
        /// </summary>
        private int SortByDistanceMinComparer(Chunk c1, Chunk c2)
        {
            var c1L = Mathf.Sqrt(
                (playerX - c1.x) * (playerX - c1.x) +
                 (playerZ - c1.z) * (playerZ - c1.z)
                 );

            var c2L = Mathf.Sqrt(
                (playerX - c2.x) * (playerX - c2.x) +
                (playerZ - c2.z) * (playerZ - c2.z)
                );

            return c1L.CompareTo(c2L);
        }

        /// <summary>
        /// Same distance as above, but farthest first.
        /// </summary>
        int SortByDistanceMaxComparer(Chunk c1, Chunk c2)
        {
            var c1L = Mathf.Sqrt(
                (playerX - c1.x) * (playerX - c1.x) +
                 (playerZ - c1.z) * (playerZ - c1.z)
                 );

            var c2L = Mathf.Sqrt(
                (playerX - c2.x) * (playerX - c2.x) +
                (playerZ - c2.z) * (playerZ - c2.z)
                );
            return c2L.CompareTo(c1L);
        }

        /// <summary>
        /// Builds the decal mesh once and removes the decal from the creation queue.
        /// </summary>
        public void CreateDecal(Decal decal)
        {
            if (!decal.isCreate)
            {
                decal.dynamicDecal.CreateDecal();
                decal.isCreate = true;
                doCreateDecalList.Remove(decal);
            }
        }

        /// <summary>
        /// Collects the mesh objects in the decal's chunk and its up to eight neighbours that are
        /// on the decal's affected layers and intersect its bounds. Chunks not loaded contribute
        /// nothing. The decal is then queued, and Process creates it later.
        /// </summary>
        public void LazyCreateDecal(Decal decal)
        {
            decal.dynamicDecal.CalculateBounds();
            List<GameObject> affectedObjects = new List<GameObject>();

            // определяем в какой чанк попала декаль и создаем для этих чанков и соседних декали
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    int x = decal.x + i;
                    int z = decal.z + j;
                    if (x < 0 || x >= width || z < 0 || z >= height)
                        continue;

                    if (chunks[x, z].gameObject == null)
                        continue;

                    MeshRenderer[] meshRenderers = chunks[x, z].gameObject.GetComponentsInChildren<MeshRenderer>(true);
                    foreach (MeshRenderer meshRenderer in meshRenderers)
                    {
                        GameObject go = meshRenderer.gameObject;

                        // Tests whether bit (1 << layer) is set in the decal's layer mask before
                        // testing the bounds.
                        if (((1 << go.layer) & decal.dynamicDecal.affectedLayers.value) > 0 && decal.dynamicDecal.bounds.Intersects(meshRenderer.bounds))
                            affectedObjects.Add(go);
                    }
                }
            }

            decal.dynamicDecal.SetAffectedObjects(affectedObjects);
            doCreateDecalList.Add(decal);
        }

        /// <summary>
        /// Builds every queued collider in full within this call. Process, by contrast, builds one
        /// batch per call.
        /// </summary>
        public void CreateAllCollider()
        {
            while (doCreateColliderList.size > 0)
            {
                while (!doCreateColliderList[0].GenerateCollider()) { }
                doCreateColliderList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Instantiates the prefab if the chunk is not loaded: it registers each mesh, turns
        /// shadows off when the setting says so, and queues colliders for meshes on objects named
        /// COLLIDER. isActive is reset to false, so visibility is decided later by SetActiveChunk.
        /// </summary>
        public void LoadChunk(Chunk chunk, bool bRemoveFromList = true)
        {
            if (!chunk.isLoad)
            {
                GameObject prefab = Resources.Load<GameObject>(chunk.prefabName);
                if (prefab != null)
                {
                    chunk.gameObject = (GameObject)Object.Instantiate(prefab);
                    chunk.gameObject.transform.parent = parentTransform;
                    chunk.gameObject.isStatic = true;
                    chunk.gameObject.layer = 10;

                    // mesh register
                    MeshFilter[] meshFilters = chunk.gameObject.GetComponentsInChildren<MeshFilter>(true);
                    for (int i = 0; i < meshFilters.Length; i++)
                    {
                        MeshFilter meshFilter = meshFilters[i];

                        if (!GlobalPlayerData.S.Settings.ShowStaticObjectsShadows)
                        {
                            Renderer renderer = meshFilter.renderer;
                            if (renderer != null)
                            {
                                renderer.castShadows = false;
                            }
                        }

                        Mesh mesh = meshFilter.sharedMesh;
                        chunk.MeshesList.Add(mesh);
                        registerLoadedMesh(mesh);
                        if (meshFilters[i].gameObject.name.Contains("COLLIDER"))
                        {
                            doCreateColliderList.Add(new DynamicMeshCollider(mesh, meshFilter.transform));
                        }
                    }
                    chunk.gameObject.SetActive(true);
                }
                chunk.isActive = false;
                doDeactivateList.Remove(chunk);
            }
            // The chunk counts as loaded even when its prefab is missing, so that prefab is not
            // looked up again.
            chunk.isLoad = true;
            if (bRemoveFromList)
            {
                doLoadList.Remove(chunk);
            }

            // count loading process
            if (LoadingScreenController.Instance != null)
                LoadingScreenController.Instance.Percent++;
        }

        // получение чанка по координатам
        public Chunk GetChunk(int x, int z)
        {
            return this.chunks[x, z];
        }

        public void LoadChunk(int x, int z)
        {
            LoadChunk(this.chunks[x, z], true);
        }

        /// <summary>
        /// Loads every chunk in the inclusive rectangle at once.
        /// </summary>
        public void LoadChunk(int xMin, int zMin, int xMax, int zMax)
        {
            for (int x = xMin; x <= xMax; ++x)
            {
                for (int z = zMin; z <= zMax; ++z)
                {
                    LoadChunk(x, z);
                }
            }
        }

        /// <summary>
        /// Releases the chunk's mesh references, destroys its instance if loaded, and clears its
        /// loaded and active flags and its pending deactivation.
        /// </summary>
        public void UnloadChunk(Chunk chunk, bool bRemoveFromList = true)
        {
            for (int i = 0; i < chunk.MeshesList.size; i++)
            {
                unloadMesh(chunk.MeshesList.buffer[i]);
            }
            chunk.MeshesList.Clear();
            if (chunk.isLoad)
            {
                Object.Destroy(chunk.gameObject);
            }
            chunk.isLoad = false;
            if (bRemoveFromList)
            {
                doUnloadList.Remove(chunk);
            }
            chunk.isActive = false;
            doDeactivateList.Remove(chunk);
        }


        public void UnloadChunk(int x, int z)
        {
            UnloadChunk(this.chunks[x, z], true);
        }

        /// <summary>
        /// Adjusts ActivatedNeighbours for the chunk and its up to eight neighbours. A chunk that
        /// reaches 9 while activating has itself and all neighbours active, and MasterSpawner loads
        /// it. For example, activating the 3 × 3 block around (5,5) spawns (5,5). Dropping below 9
        /// unloads a spawned chunk, but only if that chunk itself is inactive.
        /// </summary>
        public void ProcessChange(Chunk chunk, bool add)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int z = -1; z <= 1; z++)
                {
                    int xx = chunk.x + x;
                    int zz = chunk.z + z;
                    if (xx < 0 || xx >= width || zz < 0 || zz >= height)
                        continue;

                    Chunk neighbour = this.chunks[xx, zz];

                    if (add)
                    {
                        neighbour.ActivatedNeighbours++;
                    }
                    else
                    {
                        neighbour.ActivatedNeighbours--;
                    }

                    if (add && neighbour.ActivatedNeighbours >= 9 && !neighbour.isSpawned) // 9 means self + 8 neighbours
                    {
                        neighbour.isSpawned = true;
                        MasterSpawner.S.LoadChunk(xx, zz);
                    }
                    else if (!add && neighbour.ActivatedNeighbours < 9 && !neighbour.isActive && neighbour.isSpawned)
                    {
                        neighbour.isSpawned = false;
                        MasterSpawner.S.UnloadChunk(xx, zz);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the chunk at once if it must show and is not loaded. The two flags let Process
        /// remove the chunk from its queue by index itself.
        /// </summary>
        public void SetActiveChunk(Chunk chunk, bool value, bool bRemoveActivated = true, bool bRemoveDeactivated = true)
        {
            if (!chunk.isLoad && value)
            {
                // force to load immediately
                LoadChunk(chunk);
            }
            if (chunk.gameObject != null)
            {
                SetActive(chunk.gameObject, value);
            }
            chunk.isActive = value;
            if (bRemoveActivated)
            {
                doActivateList.Remove(chunk);
            }
            if (bRemoveDeactivated)
            {
                doDeactivateList.Remove(chunk);
            }

            // Counts change on every call, whatever the previous state, so calls for one chunk
            // must alternate between true and false. The lazy path queues only real changes.
            ProcessChange(chunk, value);
        }

        public void SetActiveChunk(int x, int z, bool value)
        {
            SetActiveChunk(this.chunks[x, z], value);
        }

        public void SetActiveChunk(int xMin, int zMin, int xMax, int zMax, bool value)
        {
            for (int x = xMin; x <= xMax; ++x)
            {
                for (int z = zMin; z <= zMax; ++z)
                {
                    SetActiveChunk(x, z, value);
                }
            }
        }

        /// <summary>
        /// Already loaded chunks are skipped. A chunk queued for loading is taken out of the unload
        /// queue.
        /// </summary>
        public void LazyLoadChunk(Chunk chunk)
        {
            if (chunk.isLoad) return;

            doLoadList.Add(chunk);
            doUnloadList.Remove(chunk);
        }

        public void LazyLoadChunk(int x, int z)
        {
            LazyLoadChunk(this.chunks[x, z]);
        }

        /// <summary>
        /// Chunks not loaded are skipped. A chunk queued for unloading is taken out of the load
        /// queue.
        /// </summary>
        public void LazyUnloadChunk(Chunk chunk)
        {
            if (!chunk.isLoad)
            {
                return;
            }
            doUnloadList.Add(chunk);
            doLoadList.Remove(chunk);
        }

        public void LazyUnloadChunk(int x, int z)
        {
            LazyUnloadChunk(chunks[x, z]);
        }

        /// <summary>
        /// Queues only a real change of state and removes the opposite request, so a chunk never
        /// waits in both queues.
        /// </summary>
        public void LazySetActiveChunk(Chunk chunk, bool value)
        {
            if (value)
            {
                if (chunk.isActive)
                {
                    return;
                }
                doActivateList.Add(chunk);
                doDeactivateList.Remove(chunk);
            }
            else
            {
                if (!chunk.isActive)
                {
                    return;
                }
                doDeactivateList.Add(chunk);
                doActivateList.Remove(chunk);
            }
        }

        public void LazySetActiveChunk(int x, int z, bool value)
        {
            LazySetActiveChunk(chunks[x, z], value);
        }

        public void LazySetActiveChunk(int xMin, int zMin, int xMax, int zMax, bool value)
        {
            for (int i = xMin; i <= xMax; i++)
            {
                for (int j = zMin; j <= zMax; j++)
                {
                    LazySetActiveChunk(i, j, value);
                }
            }
        }

        /// <summary>
        /// Empties the four chunk queues before GridStreaming rebuilds them. Colliders and decals
        /// are kept.
        /// </summary>
        public void Clear()
        {
            doActivateList.Clear();
            doDeactivateList.Clear();
            doLoadList.Clear();
            doUnloadList.Clear();
        }

        /// <summary>
        /// Must follow setting playerX and playerZ, because both comparers measure from them.
        /// </summary>
        public void Sort()
        {
            doActivateList.Sort(SortByDistanceMinComparer);
            doDeactivateList.Sort(SortByDistanceMaxComparer);
            doLoadList.Sort(SortByDistanceMinComparer);
            doUnloadList.Sort(SortByDistanceMaxComparer);
        }

        //=====================================================
        // Main loop
        //=====================================================

        public void Process()
        {
            // Runs at most once per 0.1 s of real time and does one unit of work per call, in
            // priority order: collider batch, activation, decal, deactivation, load, unload.
            if (Time.realtimeSinceStartup - lastTimeProcess < .1f)
                return;
            lastTimeProcess = Time.realtimeSinceStartup;

            // While colliders are pending, nothing else advances. A mesh needing several batches
            // blocks the other queues for several calls.
            if (doCreateColliderList.size > 0)
            {
                if (doCreateColliderList[0].GenerateCollider())
                {
                    doCreateColliderList.RemoveAt(0);
                }
                return;
            }

            Chunk chunk;

            if (doActivateList.size > 0)
            {
                chunk = doActivateList[0];

                // A chunk not yet loaded is only loaded on this call. It stays at the head of the
                // queue and is activated on the next call.
                if (!chunk.isLoad)
                {
                    LoadChunk(chunk, true);
                    return;
                }
                // bRemoveActivated is false because RemoveAt(0) below removes the head by index.
                SetActiveChunk(chunk, true, false, true);
                doActivateList.RemoveAt(0);
                doUnloadList.Remove(chunk);
                doDeactivateList.Remove(chunk);

                return;
            }

            // Decals are created only after all pending activations, so the meshes they were
            // matched against are loaded.
            if (doCreateDecalList.size > 0)
            {
                Decal decal = doCreateDecalList[0];
                CreateDecal(decal);

                return;
            }

            if (doDeactivateList.size > 0)
            {
                chunk = doDeactivateList[0];
                // bRemoveDeactivated is false because the head is removed by index on the next
                // line.
                SetActiveChunk(chunk, false, true, false);
                doDeactivateList.RemoveAt(0);

                return;
            }

            if (doLoadList.size > 0)
            {
                chunk = doLoadList[0];
                // Passing false leaves the removal to RemoveAt(0), avoiding a search of the list.
                LoadChunk(chunk, false);
                doLoadList.RemoveAt(0);

                return;
            }

            if (doUnloadList.size > 0)
            {
                chunk = doUnloadList[0];
                UnloadChunk(chunk, false);
                doUnloadList.RemoveAt(0);

                return;
            }
        }

        /// <summary>
        /// Unloads every queued chunk at once, then empties the queue.
        /// </summary>
        public void ForceUnusedChunksUnload()
        {
            for (int i = 0; i < doUnloadList.size; i++)
            {
                UnloadChunk(doUnloadList[i], false);
            }
            doUnloadList.Clear();
        }

        /// <summary>
        /// Deactivating switches off only the top object, which hides its children. Activating also
        /// switches on every descendant, including ones that were switched off individually.
        /// </summary>
        public void SetActive(GameObject gameObject, bool value)
        {
            gameObject.SetActive(value);

            if (value)
            {
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    SetActive(gameObject.transform.GetChild(i).gameObject, value);
                }
            }
        }

        /// <summary>
        /// Counts one more chunk using this mesh; null meshes are ignored.
        /// </summary>
        private void registerLoadedMesh(Mesh mesh)
        {
            if (mesh == null)
                return;

            if (meshesMap.ContainsKey(mesh))
                meshesMap[mesh]++;
            else
                meshesMap.Add(mesh, 1);
        }

        /// <summary>
        /// Drops one reference. At zero it removes the entry and unloads the asset through
        /// Resources.UnloadAsset. For example, a mesh used by two chunks stays loaded after the
        /// first unload and is released after the second.
        /// </summary>
        private void unloadMesh(Mesh mesh)
        {
            if (mesh == null)
                return;

            int meshCount = 0;
            if (meshesMap.TryGetValue(mesh, out meshCount))
            {
                meshCount--;

                if (meshCount > 0)
                    meshesMap[mesh] = meshCount;
                else
                {
                    meshesMap.Remove(mesh);

                    // mark as deleted
                    Resources.UnloadAsset(mesh);
                }
            }
            else
            {
                // An unregistered mesh only logs a warning; nothing is unloaded.
                Debug.LogWarning("Grid failure - failed to remove mesh " + mesh +
                                 " reference, because it was not registered!");
            }
        }
    }
}
