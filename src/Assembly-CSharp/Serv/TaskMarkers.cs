using UnityEngine;

using System.Collections.Generic;

public class TaskMarkers : MonoBehaviour
{
	/// <summary>
	/// Hacky way to ensure existence of one and only one instance of this.
	/// </summary>
	private static TaskMarkers _Marker = null;
	/// <summary>
	/// Lazily creates the controller from the "TaskMarkers/MarkersController" resource. The new
	/// instance registers itself in Awake, which Unity runs during Instantiate for an active
	/// object, so _Marker is set by the time it is returned. If the prefab has no TaskMarkers, this
	/// returns null.
	/// </summary>
	public static TaskMarkers Marker
	{
		get
		{
			if (_Marker == null)
			{
				Object.Instantiate(Resources.Load<GameObject>("TaskMarkers/MarkersController"));
			}
			return _Marker;
		}
	}

	/// <summary>
	/// Returns current positions of all the spawned backpacks.
	/// </summary>
	public static void GetMiniMapBackpackPositions(ref BetterList<Vector3> positionsList)
	{
		// Cleared first so the caller gets an empty list when there are no backpacks.
		positionsList.Clear();

		var spawnedBackpacks = Marker.Backpacks;
		if (spawnedBackpacks == null)
		{
			return;
		}

		for (int i = 0; i < spawnedBackpacks.Count; ++i)
		{
			var backpack	= spawnedBackpacks[i];
			positionsList.Add(backpack.position);
		}
	}

	public void Initiate()
	{
		// The first instance to wake becomes the shared one; later instances never replace it.
		if(_Marker == null) _Marker = this;
	}

	public void OnDestroy()
	{
		// Only the registered instance clears the slot, so destroying a duplicate leaves the
		// shared one in place.
		if(_Marker == this) _Marker = null;
	}

	public void Awake()
	{
		Initiate();		
	}

	/// <summary>
	/// Max size of the marker in pixels
	/// </summary>
	public float MaxSize	= 40;

	/// <summary>
	/// Min size of the marker in pixels
	/// </summary>
	public float MinSize	= 20;

	/// <summary>
	/// If true, the arrow will hover in front of the players view when the object the arrow is pointing to is in the players view. If false, the arrow will not appear at all when the object is in the players view.
	/// </summary>
	public bool hoverOnScreen = true;

	/// <summary>
	/// The distance in worldspace units above the backpack which the arrow should be drawn.
	/// </summary>
	public float distanceAboveBackpack = 1;
	
	/// <summary>
	/// The distance in worldspace units above the evacuate which the arrow should be drawn.
	/// </summary>
	public float distanceAboveEvacuatePlace = 3;

	/// <summary>
	/// The distance in worldspace units above the campfire which the arrow should be drawn.
	/// </summary>
	public float distanceAboveCampfire = 1;

	/// <summary>
	/// Background textures behind the arrows on the on screen display.
	/// </summary>
	public Texture ArrowBackpack;
	public Texture ArrowEvacuate;
	public Texture ArrowCampfire;
	public Texture ArrowSanctuary;
	public Texture ArrowWarehouse;
	public Texture ArrowWorkbench;
	public Texture ArrowAnvil;
	public Texture ArrowPotStill;
	public Texture ArrowFumatory;
	public Texture ArrowPlaceholder;
	public Texture ArrowTrap;

	/// <summary>
	/// A number between 0 and 0.99 representing how close to the middle of the view the arrows can get before they would not appear at all if hoverOnScreen is set to false
	/// </summary>
	public float blindSpot = 0.5f;
	
	/// <summary>
	/// The angle at which the arrows should hover in front of the players view.
	/// </summary>
	public float hoverAngle = 270;

	/// <summary>
	/// Currently backpacks spawned and waiting for pick up
	/// </summary>
	[HideInInspector]
	public List<Transform> Backpacks;

	float xCenter;
	float yCenter;
	float halfSize;
	float screenSlope;
	float maxSqrDist;
	/// <summary>
	/// These extremes only ever widen in Update and are never reset, so marker sizes are relative
	/// to the nearest and farthest backpack seen so far. Starting at 100 means nothing farther than
	/// 10 units can become the minimum.
	/// </summary>
	float minSqrDist = 100;
	bool TasksDone;
	Camera cam;

	public float evacZoneUpdateTime = 2f;
	private float nextEvacUpd;
	[HideInInspector] public Vector3? EvacZone;

	public float RadarDistance = 100.0f;
	public bool ShowBackpack;
	public bool ShowPlayer = true;
	public bool ShowEvac = true;
	public bool ShowAnomalies = true;
	public bool ShowMonsters = true;
	public bool ShowDisabledMonsters;
	public bool ShowPickups;
	public bool ShowDisabledPickups;

	List<Transform> FreeHealthBars = new List<Transform>();
	public Shader MainTextureShader;

	public void Start()
	{
		cam = Camera.main;
		EvacZone = null;
	}

	private BetterList<Vector2> positionsList = new BetterList<Vector2>();

	public List<RadarItem> GetRadarPoints()
	{
		// Backpack and pickup dots are switched off on every call, whatever the inspector says.
		ShowBackpack = ShowPickups = false;

		List<RadarItem> list = new List<RadarItem>();


		AnomalyDetectorItem	anomalyDetector	= (AnomalyDetectorItem)GameClient.player.InventorySlots.GetItemForSlot(InventorySlots.AnomaliesDetectorSlotID);

		// An empty list is returned if no detector is equipped, or if the radar is disabled and
		// the detector does not resist interference.
		if (anomalyDetector == null || (GameClient.player.PlayerData.DisableRadar && !anomalyDetector.DoesResistInterference))
		{
			return list;
		}

		// The range comes from the equipped detector and overwrites the inspector value.
		RadarDistance		= anomalyDetector.PelengationDistance;

		float				distSqr	= RadarDistance*RadarDistance;
		// Offsets are divided by twice the range. With a range of 100, a point 100 units to the
		// right lands at x 0.5 + 0.5 = 1, and a point 100 units ahead lands at y 0.5 * 2 + 0.1 =
		// 1.1.
		float				totalDist	= RadarDistance*2;

		// The player sits at y 0.1. Points up to vidLen behind in radar space are still shown,
		// which is 20 units at range 100.
		float				vidLen	= 0.1f;
		Vector2				center	= new Vector2(0.5f, vidLen);

		Vector3				forward		= FPSPlayer.Instance.CachedTransform.forward;
		// Flattened so the radar turns with yaw only. The rotation then maps the facing direction
		// to +Z, which the radar draws as up.
		forward.y = 0.0f;
		Quaternion			rotation	= Quaternion.FromToRotation(forward, Vector3.forward);

		Vector3				playerPos	= FPSPlayer.Instance.CachedTransform.position;

		// Add current player as an item
		if (ShowPlayer)
		{
			list.Add(new RadarItem(Vector2.zero + center, RadarPoint.Player));
		}

		// Add evac zone as an item
		Vector3				pos;
		if (ShowEvac)
		{
			// The zone cached by Update is preferred; otherwise the nearest zone is looked up.
			Vector3?	evacPosition	= EvacZone ?? PlayerEvacuationZone.GetClosestToPlayer();

			if (evacPosition != null)
			{
				pos = evacPosition.Value - playerPos;
				pos.y = 0.0f;

				if (pos.sqrMagnitude <= distSqr)
				{
					pos = rotation * pos / totalDist;
					if (pos.z >= -vidLen)
					{
						list.Add(new RadarItem(new Vector2(pos.x, pos.z*2) + center, RadarPoint.EvacZone));
					}
				}
			}
		}

		// Add backpacks as an item
		if (ShowBackpack && Backpacks != null)
		{
			for (int i = 0; i < Backpacks.Count; ++i)
			{
				var backpack	= Backpacks[i];
				if (backpack == null)
				{
					continue;
				}

				pos			= backpack.position - playerPos;
				pos.y	= 0.0f;

				if (pos.sqrMagnitude <= distSqr)
				{
					pos = rotation * pos / totalDist;
					if (pos.z >= -vidLen)
					{
						list.Add(new RadarItem(new Vector2(pos.x, pos.z*2) + center, RadarPoint.Tasks));
					}
				}
			}
		}

		// Add enemies as an item
		if (ShowMonsters)
		{
			// Both finders fill the same list, and their points are read as already scaled and
			// rotated, with y tested like pos.z above.
			AI.GetCloseNPCS				(playerPos, distSqr, totalDist, rotation, anomalyDetector.SupportedMonsterIdentifiers,	ShowDisabledMonsters, ref positionsList);
			BetterAI.GetCloseNPCS		(playerPos, distSqr, totalDist, rotation, anomalyDetector.SupportedMonsterIdentifiers,	ShowDisabledMonsters, ref positionsList);
			for (int i = 0; i < positionsList.size; ++i)
			{
				var enemy = positionsList.buffer[i];

				if (enemy.y >= -vidLen)
				{
					list.Add(new RadarItem(new Vector2(enemy.x, enemy.y*2) + center, RadarPoint.Enemy));
				}
			}
		}

		// Add pickups
		if (ShowPickups)
		{
			// positionsList is shared with the monster pass above.
			PickupObject.GetRadarPickups	(distSqr, totalDist, rotation, ShowDisabledPickups,											ref positionsList);
			for (int i = 0; i < positionsList.size; ++i)
			{
				var pickup = positionsList.buffer[i];

				if (pickup.y >= -vidLen)
				{
					list.Add(new RadarItem(new Vector2(pickup.x, pickup.y*2) + center, RadarPoint.Pickup));
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Calculate the angle between two points with the origin at the bottom left corner of the screen
	/// </summary>
	/// <param name="x1">The x position of the first point</param>
	/// <param name="y1">The y position of the first point</param>
	/// <param name="x2">The x position of the second point</param>
	/// <param name="y2">The y position of the second point</param>
	float CalculateAngle(float x1, float y1, float x2,float y2)
	{
		float dx = x2 - x1;
		float dy = y2 - y1;
		// A dx of zero gives an infinite ratio, which Atan maps to ±90°. Adding 180 for negative
		// dx picks the left half, so results run from -90 to 270. For example, dx -1 and dy 0 give
		// 180.
		float theta = Mathf.Atan(dy/dx);//in radians
		float deg = (theta* 180) / 3.1415927f; //in degrees due north of x=0
		//adjust angle for western hemisphere
		if (dx < 0) deg += 180;
		
		return deg;
	}

	/// <summary>
	/// Calculate the position of the marker on the edge of the screen when the target is off screen towards the (x2,y2) position
	/// </summary>
	/// <param name="x2">The x position of the target</param>
	/// <param name="y2">The y position of the target</param>
	/// <returns>The position of the on screen marker</returns>
	Vector2 ProjectToEdge(float x2,float y2)
	{
		//From the midpoint, get the slope of the target, and a derivative slope that will always find a corner
		float dx = x2 - Screen.width/2;
		float dy = y2 - Screen.height/2;
		float slope = dy/dx;
		Vector2 arrowPos = Vector2.zero;
		float derivSlope;
		//Projects to the top or bottom of the screen
		if (slope > screenSlope || slope < -screenSlope)
		{
			// Scales the offset to stop halfSize short of the edge, keeping the whole marker on
			// screen. The sign flip for negative dy keeps x moving towards dx. For example,
			// yCenter 540, halfSize 20, dy -1040 and dx 200 give derivSlope 0.5 and x 960 + 100.
			derivSlope = (yCenter - halfSize) / dy;
			//On the top
			if (dy < 0)
			{
				arrowPos.y = halfSize;
				derivSlope *= -1;
			}
			//On the bottom
			else
				arrowPos.y = Screen.height - halfSize;
			
			arrowPos.x = xCenter + dx * derivSlope;
		}
		//Projects to the side of either the left or right of the screen
		else
		{
			derivSlope = (xCenter - halfSize)/dx;
			//On the left
			if (dx < 0)
			{
				arrowPos.x = halfSize;
				derivSlope *= -1;
			}
			//On the right
			else
				arrowPos.x = Screen.width - halfSize;
			
			arrowPos.y = yCenter + dy * derivSlope;
		}

		return arrowPos;
	}

	public void Update()
	{
		// Uses real time, so the refresh every evacZoneUpdateTime seconds ignores Time.timeScale.
		if(EvacZone == null || Time.realtimeSinceStartup >= nextEvacUpd)
		{
			// TasksDone latches. Once no active tasks remain here, or the player must return, the
			// evac zone keeps being refreshed.
			if (TasksDone || GameClient.player.tasksManager.ShouldPlayerReturnToBase || GameClient.player.tasksManager.CountTasksByState(BaseTaskData.States.ACTIVE, GameClient.S.CurrentLocationID) == 0)
			{
				EvacZone = PlayerEvacuationZone.GetClosestToPlayer();
				nextEvacUpd = Time.realtimeSinceStartup + evacZoneUpdateTime;

				TasksDone = true;
			}
		}

		for(int backpack = 0; backpack < Backpacks.Count; backpack++)
		{
			// Squared distances from the camera avoid square roots.
			float sqrDist = (Backpacks[backpack].position - cam.transform.position).sqrMagnitude;

			maxSqrDist = sqrDist > maxSqrDist ? sqrDist : maxSqrDist;
			minSqrDist = sqrDist < minSqrDist ? sqrDist : minSqrDist;
		}
	}
	
	public void OnRenderObject()
	{
		// OnRenderObject runs once per camera; markers are drawn only for the viewport camera.
		if(Camera.current != G.S.ViewPortCamera)
			return;

		//Get the screen parameters
		xCenter = Screen.width / 2;
		yCenter = Screen.height / 2;
		screenSlope = (float)Screen.height / (float)Screen.width;
		
		for(int backpack = 0; backpack < Backpacks.Count; backpack++)
		{
			// Maps linearly from the nearest backpack (MaxSize) to the farthest (MinSize). With
			// min 100, max 900, current 500 and sizes 40/20: 400 * 20 / 800 + 20 = 30, so halfSize
			// is 15. The 0.01 margin avoids dividing by a near-zero range when all distances
			// match.
			if(maxSqrDist > minSqrDist + 0.01f)
				halfSize = (((maxSqrDist - (Backpacks[backpack].position - cam.transform.position).sqrMagnitude) * (MaxSize - MinSize) / (maxSqrDist - minSqrDist)) + MinSize) / 2;
			else
				halfSize = MaxSize / 2;

			MakeEverything(Backpacks[backpack].position, ArrowBackpack, distanceAboveBackpack);
		}

		if(EvacZone != null && ArrowEvacuate != null)
		{
			// The evac arrow is always drawn at full size.
			halfSize = MaxSize / 2;
			MakeEverything(EvacZone.Value, ArrowEvacuate, distanceAboveEvacuatePlace);
		}
	}

	/// <summary>
	/// Draws one marker. If the target is off screen or behind, the marker is clamped to the screen
	/// edge and rotated towards it; otherwise it hovers beside the target when hoverOnScreen is
	/// set. Reads halfSize, so the caller sets that first.
	/// </summary>
	public void MakeEverything(Vector3 position, Texture texture, float distanceAbove)       
	{
		//Calculate radians
		float angle				= hoverAngle - 180;
		// Degrees to radians. The default hoverAngle of 270 gives 90°, which makes upVector the
		// camera's up vector.
		float radians			= 0.017453292f * angle;
		float doubleHalfSize	= 2 * halfSize;

		//The upward vector from the target
		Vector3 upVector		= cam.transform.right * Mathf.Cos(radians) + cam.transform.up * Mathf.Sin(radians);
		Vector3 targetPosition	= position + upVector * distanceAbove;
		
		//Given the target position in world space, convert this to the position in viewport space
		Vector3 pos = cam.WorldToViewportPoint(targetPosition);
		//If the target is behind you on the z axis, the pos.x and y will not be mirrored, so fix that issue
		if (pos.z < 0)
		{
			// Points behind the camera project mirrored, so negating them puts the edge arrow on
			// the side where the target really is.
			pos.x *= -1;
			pos.y *= -1;
		}

		// A target in front always passes. A target behind must lie outside the central blindSpot
		// band on both axes; a blindSpot of 0.5 excludes 0.25 to 0.75. A pos.z of exactly 0 draws
		// nothing.
		if ((pos.z > 0 || (pos.z < 0 && (pos.x > 0.5f + blindSpot/2 || pos.x < 0.5 - blindSpot/2) && (pos.y < 0.5f - blindSpot/2 || pos.y > 0.5f + blindSpot/2))))			
		{
			float screenX = pos.x * Screen.width;
			// GUI y grows downward, so viewport y is flipped.
			float screenY = Screen.height - pos.y * Screen.height;
			
			if (pos.z < 0 || screenY < 0 || screenY > Screen.height || screenX < 0 || screenX > Screen.width)
			{
				//Calculate the angle from the center of the screen to the target.
				float angleToRotate = CalculateAngle(Screen.width/2,Screen.height/2,screenX, screenY);
				
				//Find a position on the edge of the screen
				Vector2 arrowPos = ProjectToEdge(screenX, screenY);
				
				//Final draw
				GUIUtility.RotateAroundPivot(angleToRotate, arrowPos);
				Graphics.DrawTexture(new Rect(arrowPos.x - halfSize, arrowPos.y - halfSize, doubleHalfSize, doubleHalfSize), texture);
				GUIUtility.RotateAroundPivot(-angleToRotate, arrowPos);
			}
			else if (hoverOnScreen)
			{
				float sinA = Mathf.Sin(radians) * doubleHalfSize;
				float cosA = Mathf.Cos(radians) * doubleHalfSize;

				GUIUtility.RotateAroundPivot((-(angle-180)), new Vector2(screenX + cosA, screenY - sinA));
				
				Graphics.DrawTexture(new Rect(screenX - cosA - halfSize, screenY - sinA - halfSize, doubleHalfSize, doubleHalfSize), texture, mat: null);
				GUIUtility.RotateAroundPivot((angle-180), new Vector2(screenX + cosA, screenY - sinA));				
			}
		}
	}

	#region Evac Sphere

	private Dictionary<int, Transform> Circles = new Dictionary<int, Transform>();
	private List<Color> Colors = new List<Color>();

	private Material MainMaterial;

	private void HideCircles()
	{
		if(CirclesHidden == false)
		{
			foreach(KeyValuePair<int, Transform> circle in Circles)
				circle.Value.gameObject.SetActive(false);

			CirclesHidden = true;
		}
	}

	private bool CirclesHidden = false;

	/// <summary>
	/// Stacks one polygon per circle in front of the viewport camera: 12 units ahead, 3 down and 3
	/// left, each 0.01 further out. Each is scaled by (i+1)/count, e.g. 0.25, 0.5, 0.75 and 1 for
	/// four circles. Null or empty input returns false without hiding circles already shown.
	/// </summary>
	private bool DrawCirles(List<Anomalies.AnomalyCraftCircle> circles)
	{
		if(circles == null || circles.Count == 0)
			return false;

		Vector3 scale = Vector3.zero;
		Vector3 scale_step = Vector3.one / (float)circles.Count;

		Transform cam = Camera.main.transform.FindChild("ViewPort Camera");

		Vector3 pos = cam.position + cam.forward * 12f - cam.up * 3f - cam.right * 3f;
		Quaternion startRot = cam.rotation;
		Vector3 pos_step = cam.forward * 0.01f;

		for(int i = 0; i < circles.Count; i++)
		{
			scale += scale_step;
			Anomalies.AnomalyCraftCircle circle = circles[i];
			// Polygons are cached by side count, so two circles with the same states share one
			// object and the later one wins.
			Transform anglesCircle = CreateNAngles(circle.states, 3);
			
			// The rotation shows the current state as a fraction of a full turn.
			Quaternion rot = Quaternion.AngleAxis(circle.currentState * 360 / circle.states, new Vector3(0, 0, 1));
		
			anglesCircle.position = pos;
			anglesCircle.rotation = startRot * rot;
			anglesCircle.localScale = scale;

			if(CirclesHidden == true)
				anglesCircle.gameObject.SetActive(true);

			pos += pos_step;
		}

		CirclesHidden = false;
		
		return true;
	}

	//Crete circle texture
	private void SetTexture(int sx, int sy, Texture2D tex)
	{
		// Draws a black border and diagonal 3 pixels wide, blue where i < j and green elsewhere.
		int b = 3;

		for(int i = 0; i < sx; i++)
		{
			for(int j = 0; j < sy; j++)
			{
				if(Mathf.Abs(i - j) < b || i < b || j < b || i > sx - b || j > sy - b)
					tex.SetPixel(i, j, Color.black);
				else if(i < j)
					tex.SetPixel(i, j, Color.blue);
				else
					tex.SetPixel(i, j, Color.green);
			}
		}

		tex.SetPixel(0, 0, Color.white);
		tex.filterMode = FilterMode.Trilinear;
		tex.Apply();
	}

	//Crete circle
	private Transform CreateNAngles(int n, float size)
	{
		// The material, the texture and the grey in Colors[0] are created once, before any mesh
		// reads Colors[0].
		if(MainMaterial == null)
		{
			Texture2D tex = new Texture2D(100, 100);
			Colors.Add(Color.grey);

			SetTexture(100, 100, tex);

			MainMaterial = new Material(Shader.Find("Unlit/Texture"));
			MainMaterial.mainTexture = tex;
		}
		
		Transform reference;
		List<Vector3> verticies = new List<Vector3>();

		if(!Circles.TryGetValue(n, out reference))
		{
			
			GameObject gos = new GameObject();
			gos.layer = 21;
			MeshFilter mf = gos.AddComponent<MeshFilter>();
			
			Mesh m = new Mesh();
			List<Color> colors = new List<Color>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector3> normals = new List<Vector3>();
			List<int> triangles = new List<int>();

			verticies.Add(Vector3.zero);
			colors.Add(Colors[0]);
			uvs.Add(new Vector2(0, 0));
			normals.Add(new Vector3(0, 0, -1));
			
			// The first rim point is turned by half a step, so the polygon straddles the top and
			// an edge lies flat there.
			Vector3 firstAngle = new Vector3(0,size/2,0);
			firstAngle = Quaternion.AngleAxis((float)180/n, new Vector3(0,0,-1)) * firstAngle;
			Quaternion step = Quaternion.AngleAxis((float)(360 / n), new Vector3(0, 0, -1));

			//cikl
			for(int i = 0; i <= n; i++)
			{
				verticies.Add(firstAngle);
				colors.Add(Colors[0]);
				
				if(i % 2 == 0)
					uvs.Add(new Vector2(1, 1));
				else
					uvs.Add(new Vector2(0, 1));
				
				normals.Add(new Vector3(0, 0, -1));
				if(i > 1)
				{
					triangles.Add(0);
					triangles.Add(i - 1);
					triangles.Add(i);
				}

				firstAngle = step * firstAngle;
				}
			
			// Copies of rim points n and 1 carry their own UVs, so the closing wedge (0, n+2, n+3)
			// is textured apart from its neighbours.
			verticies.Add(verticies[n]);
			colors.Add(Colors[0]);
			uvs.Add(new Vector2(1, 1));
			normals.Add(new Vector3(0, 0, -1));
			
			verticies.Add(verticies[1]);
			colors.Add(Colors[0]);
			uvs.Add(new Vector2(1, 0));
			normals.Add(new Vector3(0, 0, -1));


			triangles.Add(0);
			triangles.Add(n + 2);
			triangles.Add(n + 3);

			
			m = mf.mesh;
			m.vertices = verticies.ToArray();
			m.triangles = triangles.ToArray();
			m.colors = colors.ToArray();
			m.uv = uvs.ToArray();
			m.normals = normals.ToArray();

			m.name = n.ToString() + " angles";

			mf.mesh = m;
					
			MeshRenderer mr = gos.AddComponent<MeshRenderer>();
			mr.material = MainMaterial;

			SphereCollider sc = gos.AddComponent<SphereCollider>();
			sc.radius = size / 2;
			sc.isTrigger = true;

			Rigidbody rb = gos.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.isKinematic = false;
			gos.name = n.ToString() + " angled circle";
			
			reference = gos.transform;

			Circles.Add(n, reference);
		}

		return reference;
	}

	#endregion

	#region Health Bar

	public GameObject healthBar;
	public Material HealthBarMaterial;

	/// <summary>
	/// Reuses the most recently freed bar when one exists. Otherwise the template material and mesh
	/// are built once, and a new copy of the template is returned.
	/// </summary>
	public Transform GetHealthbar()
	{
		Transform reference;

		if(FreeHealthBars.Count > 0)
		{
			int last = FreeHealthBars.Count - 1;

			reference = FreeHealthBars[last];
			FreeHealthBars.RemoveAt(last);

			reference.gameObject.SetActive(true);

		}
		else
		{
			if(healthBar == null)
			{
				if(HealthBarMaterial == null)
				{
					int size = 500;
					int width = 125;

					// size2 is 250² = 62500 and rad is about 54375, so the red ring lies between
					// radius ~233 and 250 around (250, 250). The texture keeps only the first 125
					// rows of that ring, and alpha fades from 1 to 0 across its width.
					float size2 = (size * size/4);
					float rad = size2 * .87f;

					Texture2D texture = new Texture2D(size, width);

					for (int i = 0; i < size; i++)
					{
						float x = i - size/2;
						x *= x;

						for (int j = 0; j < width; j++)
						{
							float y = j - size/2;
							y = y*y + x;

							Color pix;

							if (y >= rad && y <= size2)
							{
								pix = Color.red;
								pix.a = 1 - ((float)i / size);
							}
							else
								pix = new Color(0, 0, 0, 0);

							// Rows are written with width - j - 1, flipping the image vertically.
							texture.SetPixel(i, width - j - 1, pix);
						}
					}

					texture.filterMode = FilterMode.Point;
					texture.wrapMode = TextureWrapMode.Clamp;
					
					texture.Apply();

					// MainTextureShader is used when set; otherwise the cutout shader is used.
					if(MainTextureShader != null)
						HealthBarMaterial = new Material(MainTextureShader);
					else
						HealthBarMaterial = new Material(Shader.Find("Unlit/Transparent Cutout"));

					HealthBarMaterial.mainTexture = texture;
					HealthBarMaterial.name = "Health Bar Material";
				}

				healthBar = new GameObject();
				MeshFilter mf = healthBar.AddComponent<MeshFilter>();
				
				Mesh m = new Mesh();
				Vector3[] verticies = new Vector3[4];
				Color[] colors = new Color[4];
				Vector2[] uvs = new Vector2[4];
				Vector3[] normals = new Vector3[4];
				int[] triangles = new int[6];

				// A 1 × 0.25 quad, matching the 4:1 texture. u runs from 1 on the left to 0 on the
				// right, mirroring the texture.
				verticies[0] = new Vector3(-0.5f, -0.125f);
				uvs[0] = new Vector3(1, 0);

				verticies[1] = new Vector3(0.5f, -0.125f);
				uvs[1] = new Vector3(0, 0);

				verticies[2] = new Vector3(0.5f, 0.125f);
				uvs[2] = new Vector3(0, 1);

				verticies[3] = new Vector3(-0.5f, 0.125f);
				uvs[3] = new Vector3(1, 1);

				for(int i = 0; i < 4; i++)
				{
					colors[i] = Color.gray;
					normals[i] = new Vector3(0, 0, -1);
				}

				triangles[0] = 0;
				triangles[1] = 1;
				triangles[2] = 2;

				triangles[3] = 2;
				triangles[4] = 3;
				triangles[5] = 0;

				m = mf.mesh;
				m.vertices = verticies;
				m.triangles = triangles;
				m.colors = colors;
				m.uv = uvs;
				m.normals = normals;

				m.name = "Health bar";

				mf.mesh = m;
				healthBar.name = "Health bar";

				MeshRenderer mr = healthBar.AddComponent<MeshRenderer>();
				mr.material = HealthBarMaterial;
			}

			reference = ((GameObject)Instantiate(healthBar)).transform;
		}

		return reference;
	}

	/// <summary>
	/// Deactivates the bar and pools it, ignoring null. A bar freed twice is pooled twice and can
	/// be handed out twice.
	/// </summary>
	public void FreeHealthBar(Transform trans)
	{
		if(trans != null)
		{
			trans.gameObject.SetActive(false);
			FreeHealthBars.Add(trans);
		}
	}

	#endregion
}
