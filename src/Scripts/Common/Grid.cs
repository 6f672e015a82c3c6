/*
 * Splits the level's x–z extent into a Width by Height array of chunks, records which GameObjects
 * overlap each chunk, and switches objects on or off as the player's surrounding window of chunks
 * changes. Rebuild computes the extent and registers child renderers, while RegisterDecal and
 * RegisterRandomAnomaly add objects later. Update waits one frame plus 0.1 seconds, calls Enable
 * once and then calls Process every frame. Process swaps two hashtables, so one holds the current
 * visible set and the other the previous one. Start places the player from saved data or through
 * MasterSpawner.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Grid : CachedMonoBehaviour
{
	private static Grid _grid = null;
	/// <summary>
	/// Awake sets the instance and OnDestroy clears it; the lookup covers access outside that span.
	/// </summary>
	public static Grid grid
	{
		get
		{
			if (_grid == null)
			{
				_grid = FindObjectOfType<Grid>();
			}

			return _grid;
		}
	}
	
	public float VisibilityRadius = 100f;
	
	public MapTypes MapType;
	
	/// <summary>
	/// Chunk counts along x and z; Data holds Width * Height entries indexed x + z * Width.
	/// </summary>
	public int Width = 64;
	public int Height = 64;
	
	/// <summary>
	/// World-space extent mapped onto the chunks; only x and z are used in the mapping.
	/// </summary>
	public Vector3 min;
	public Vector3 max;
	
	public Color GizmoColor = Color.cyan;
	public bool UseAutomaticBoundsCalculation = true;
	
    public GridMiniMapData[] MapData = new GridMiniMapData[1];
    [HideInInspector()]
    [SerializeField()]
    public List<GridData> Data = new List<GridData>();
	
	/// <summary>
	/// Alternating visible sets; Process swaps their roles each time the chunk window changes.
	/// </summary>
	private Hashtable gameObjectsOne;
	private Hashtable gameObjectsTwo;
	
	private float xFactor, zFactor;
	
	private int xMinChunkLast = -1, xMaxChunkLast = -1, zMinChunkLast = -1, zMaxChunkLast = -1;
	
	private bool isOne = true;
	private bool bFirstUpdate = true;
	
	private float enableTime;
	
	private bool bEnabled;
	
	private void Start()
	{
		MasterSpawner.S.StartMe();

		gameObjectsOne = new Hashtable();
		gameObjectsTwo = new Hashtable();

		int lastSavedZoneSpawnIndex = -1;
		// Adds an entry of -1 for this level the first time it is seen.
		if (!GameClient.player.PlayerData.PlayerSpawnZoneIndexes.TryGetValue(Application.loadedLevelName, out lastSavedZoneSpawnIndex))
			GameClient.player.PlayerData.PlayerSpawnZoneIndexes.Add(Application.loadedLevelName, -1);

		if (GameClient.player.PlayerData.HasSavedPosition)
		{
			FPSPlayer.Instance.TeleportToPosition(GameClient.player.PlayerData.SavedPosition);
			SmoothMouseLook look = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent;
			look.rotationX = GameClient.player.PlayerData.SavedRotation.x;
			look.rotationY = GameClient.player.PlayerData.SavedRotation.y;
		}
		else
		{
			int zoneIndex;
			// Passes the previous zone index in, then stores the chosen zone for this level and
			// marks the position as saved.
			MasterSpawner.S.SpawnPlayerInRandomZone(out zoneIndex, lastSavedZoneSpawnIndex);
			GameClient.player.PlayerData.PlayerSpawnZoneIndexes[Application.loadedLevelName] = zoneIndex;

			GameClient.player.PlayerData.HasSavedPosition = true;
		}

		FPSPlayer.Instance.LastKnownPosition = FPSPlayer.Instance.CachedTransform.position;
	}

    private void Awake()
    {
        _grid = this;
    }

    private void OnDestroy()
    {
        _grid = null;
    }

    public void Rebuild()
	{
		// Replaces all chunk data, so objects added through RegisterDecal or RegisterRandomAnomaly
		// are dropped and must be registered again.
		Data = new List<GridData>();
		
		for (int i = 0; i < (Width * Height); i++)
			Data.Add(new GridData());
		
		MeshRenderer[] meshRendereres = GetComponentsInChildren<MeshRenderer>();
		
		if (UseAutomaticBoundsCalculation)
		{
			// min and max start at zero, so the computed extent always includes the world origin
			// in x and z.
			min = Vector3.zero;
			max = Vector3.zero;
			
			for (int i = 0; i < meshRendereres.Length; i++)
			{
				Bounds bounds = meshRendereres[i].bounds;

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
		
        for (int i = 0; i < MapData.Length; i++)
        {
            GridMiniMapData mapData = MapData[i];
            mapData.RecalculateBounds();
        }

        BuildGridMeshRendereres(meshRendereres);
	}
	
	public void BuildGridMeshRendereres(MeshRenderer[] meshRendereres)
	{
		// Maps world x to a chunk index in 0..Width-1: with Width 64 and an extent from -100 to
		// 100, xFactor is 63 / 200 = 0.315, so x = -50 gives round(15.75) = 16.
		xFactor = (Width-1) / (max - min).x;
		zFactor = (Height-1) / (max - min).z;
		
		for (int i = 0; i < meshRendereres.Length; i++)
		{
			MeshRenderer meshRenderer = meshRendereres[i];
			GameObject gameObject = meshRenderer.gameObject;
			
			MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
			
			// Missing mesh data is only logged; the object is still registered by its renderer
			// bounds.
			if (meshFilter == null)
				Debug.LogError("MeshFilter == null, object.name = " + gameObject.name);
			else if (meshFilter.sharedMesh == null)
				Debug.LogError("meshFilter.sharedMesh == null, object.name = " + gameObject.name);
			
			registerGridObject(gameObject, meshRenderer.bounds, xFactor, zFactor);
		}
	}
	
	public void RegisterDecal(Decal decal)
	{
		xFactor = (Width-1) / (max - min).x;
		zFactor = (Height-1) / (max - min).z;
		
		registerGridObject(decal.gameObject, decal.bounds, xFactor, zFactor);
	}
	
	public void RegisterRandomAnomaly(GameObject anomaly, Bounds bounds)
	{
		xFactor = (Width - 1) / (max - min).x;
		zFactor = (Height - 1) / (max - min).z;

		registerGridObject(anomaly, bounds, xFactor, zFactor);
	}

	void registerGridObject(GameObject go, Bounds bounds, float xFactor, float zFactor)
	{
		// Objects reaching outside min..max in x or z are not registered, which also keeps the
		// rounded chunk indices below inside 0..Width-1 and 0..Height-1.
		if (bounds.min.x < min.x ||
		   bounds.max.x > max.x ||
		   bounds.min.z < min.z ||
		   bounds.max.z > max.z)
		{
			return;
		}
		
		int xMinChunk = Mathf.RoundToInt(((bounds.min - min) * xFactor).x);
		int xMaxChunk = Mathf.RoundToInt(((bounds.max - min) * xFactor).x);
		int zMinChunk = Mathf.RoundToInt(((bounds.min - min) * zFactor).z);
		int zMaxChunk = Mathf.RoundToInt(((bounds.max - min) * zFactor).z);
		
		for (int x = xMinChunk; x <= xMaxChunk; x++)
		{
			for (int z = zMinChunk; z <= zMaxChunk; z++)
			{
				GridData chunk = Data[x + (z * Width)];
				if (chunk.ObjectsList == null)
					chunk.ObjectsList = new List<GameObject>();
				chunk.ObjectsList.Add(go);
			}
		}
	}
	
	void CreateDecal(GameObject gameObject)
	{
		Decal decal = gameObject.GetComponent<Decal>();
		if (!decal.isCreate)
		{
			decal.CalculateDecal();
			decal.isCreate  = true;
		}
	}
	
	/// <summary>
	/// Each object is added at most once even when it spans several chunks; the object is both key
	/// and value.
	/// </summary>
	void ObjectsInGrid(int xMinChunk, int zMinChunk, int xMaxChunk, int zMaxChunk, Hashtable objects)
	{
		for (int x = xMinChunk; x <= xMaxChunk; x++)
		{
			for (int z = zMinChunk; z <= zMaxChunk; z++)
			{
				GridData chunk = Data[x + (z * Width)];
				for (int i = 0; i < chunk.ObjectsList.Count; i++)
				{
					GameObject go = chunk.ObjectsList[i];
					if (!objects.ContainsKey(go))
						objects.Add(go, go);
				}
			}
		}
	}

	public Hashtable GetObjectsInBounds(Bounds bounds)
	{
		Hashtable result = new Hashtable();

		float xFactor = (Width - 1) / (max - min).x;
		float zFactor = (Height - 1) / (max - min).z;

		// The window reaches twice the bounds size out from the centre on each side, so a box 2
		// units wide covers 4 units either way before clamping.
		int xMinChunk = Mathf.RoundToInt((bounds.center.x - bounds.size.x * 2f - min.x) * xFactor);
		if (xMinChunk < 0)
			xMinChunk = 0;
		
		int xMaxChunk = Mathf.RoundToInt((bounds.center.x + bounds.size.x * 2f - min.x) * xFactor);
		if (xMaxChunk >= Width)
			xMaxChunk = Width - 1;
		
		int zMinChunk = Mathf.RoundToInt((bounds.center.z - bounds.size.z * 2f - min.z) * zFactor);
		if (zMinChunk < 0)
			zMinChunk = 0;
		
		int zMaxChunk = Mathf.RoundToInt((bounds.center.z + bounds.size.z * 2f - min.z) * zFactor);
		if (zMaxChunk >= Height)
			zMaxChunk = Height - 1;

		ObjectsInGrid(xMinChunk, zMinChunk, xMaxChunk, zMaxChunk, result);

		return result;
	}
	
	void Process()
	{
		float xFactor = (Width - 1) / (max - min).x;
		float zFactor = (Height - 1) / (max - min).z;
		
		// The window is the player's position ± VisibilityRadius in x and z, clamped to valid
		// chunk indices.
		int xMinChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position - new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * xFactor)).x);
		if (xMinChunk < 0)
			xMinChunk = 0;
		
		int xMaxChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position + new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * xFactor)).x);
		if (xMaxChunk >= Width)
			xMaxChunk = Width - 1;
		
		int zMinChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position - new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * zFactor)).z);
		if (zMinChunk < 0)
			zMinChunk = 0;
		
		int zMaxChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position + new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * zFactor)).z);
		if (zMaxChunk >= Height)
			zMaxChunk = Height - 1;
		
		// An unchanged window cannot have gained or lost objects, so the swap is skipped.
		if (xMinChunk == xMinChunkLast && xMaxChunk == xMaxChunkLast && zMinChunk == zMinChunkLast && zMaxChunk == zMaxChunkLast)
			return;
		
		Hashtable objectsOne, objectsTwo;
		
		// objectsTwo becomes the previous visible set and objectsOne, after clearing, the new one;
		// flipping isOne alternates the tables on the next change.
		if (isOne)
		{
			objectsOne = gameObjectsTwo;
			objectsTwo = gameObjectsOne;
		}
		else
		{
			objectsOne = gameObjectsOne;
			objectsTwo = gameObjectsTwo;
		}
		
		isOne = !isOne;
		
		objectsOne.Clear();
		
		ObjectsInGrid(xMinChunk, zMinChunk, xMaxChunk, zMaxChunk, objectsOne);

		foreach (GameObject go in objectsOne.Values)
		{
			// Objects in MasterSpawner.S.AllTriggerableObjects are not activated here, and objects
			// under a parent named Decals get their mesh built when they first appear.
			if (!objectsTwo.ContainsKey(go) && !MasterSpawner.S.AllTriggerableObjects.Contains(go))
			{
				go.SetActive(true);
				if (go.transform.parent.name == "Decals")
				{
					CreateDecal(go);                  
				}
			}
		}

		foreach (GameObject go in objectsTwo.Values)
		{
			// Anything visible last time but absent now is deactivated.
			if (!objectsOne.ContainsKey(go))
			{
			    go.SetActive(false);
			}
		}
		
		xMinChunkLast = xMinChunk;
		xMaxChunkLast = xMaxChunk;
		zMinChunkLast = zMinChunk;
		zMaxChunkLast = zMaxChunk;
	}

	void Enable()
	{
        // Runs DecalsController.RegisterDecal on the World object before the chunk lists are read.
        var decalsController = GameObject.Find("World").GetComponent<DecalsController>();
        if(decalsController != null)
        {
            decalsController.RegisterDecal();
        }

		// Enable Level
		ObjectsInGrid(0, 0, Width - 1, Height - 1, gameObjectsOne);
		
		// The first Process treats every registered object as already visible, so decals near the
		// player are built here instead.
		Hashtable objects = new Hashtable();
		
		// Enable inner objects
		
		float xFactor = (Width - 1) / (max - min).x;
		float zFactor = (Height - 1) / (max - min).z;
		
		int xMinChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position - new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * xFactor)).x);
		if (xMinChunk < 0)
			xMinChunk = 0;
		
		int xMaxChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position + new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * xFactor)).x);
		if (xMaxChunk >= Width)
			xMaxChunk = Width - 1;
		
		int zMinChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position - new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * zFactor)).z);
		if (zMinChunk < 0)
			zMinChunk = 0;
		
		int zMaxChunk = Mathf.RoundToInt((((FPSPlayer.Instance.CachedTransform.position + new Vector3(VisibilityRadius, 0, VisibilityRadius) - min) * zFactor)).z);
		if (zMaxChunk >= Height)
			zMaxChunk = Height - 1;
		
		ObjectsInGrid(xMinChunk, zMinChunk, xMaxChunk, zMaxChunk, objects);

		foreach (GameObject go in objects.Values)
        {
                if (go.transform.parent.name == "Decals")
                {
                    CreateDecal(go);
                }
		}
		bEnabled = true;
	}

    void Update()
	{
		if (bFirstUpdate)
		{
			bFirstUpdate = false;
            // Enable runs on the first Update at or after this time, and Process takes over after
            // that.
            enableTime = Time.time + 0.1f;

			return;
		}
		
		if (bEnabled)
		{
			Process();
		}
		else
		{
			if (Time.time >= enableTime)
			{
				enableTime = 0;
				Enable();
			}
		}
	}
}

[System.Serializable]
public class GridData
{
	public List<GameObject> ObjectsList;
}
