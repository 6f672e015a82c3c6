/*
 * Holds one scene-wide instance that, on first wake, does the shared setup: it creates empty group
 * objects used to sort spawned objects, finds the two child cameras and the view-port plane under
 * the main camera, and creates four placeholder points under itself. It also owns the plane's
 * material and swaps between four view-port shaders, chosen by whether displacement is allowed and
 * whether observer mode is active or requested. The static S accessor and Awake share the isAwoken
 * flag, so setup runs once per instance. OnDestroy clears both, so a later instance can set up
 * again.
 */
using UnityEngine;

public class G : MonoBehaviour
{
	private static G _S;

	[System.NonSerialized]
	[HideInInspector]
	public Transform AnomaliesGroup;

	[System.NonSerialized]
	[HideInInspector]
	public Transform EnemiesGroup;
	
	[System.NonSerialized]
	[HideInInspector]
	public Transform PickupObjectsGroup;
	
	[System.NonSerialized]
	[HideInInspector]
	public Transform InteractiveObjectsGroup;
	
	[System.NonSerialized]
	[HideInInspector]
	public Transform DefaultGroup;

	[System.NonSerialized]
	[HideInInspector]
	public Transform PlaceholderFrontLeftPoint;
	
	[System.NonSerialized]
	[HideInInspector]
	public Transform PlaceholderFrontRightPoint;
	
	[System.NonSerialized]
	[HideInInspector]
	public Transform PlaceholderBackLeftPoint;
	
	[System.NonSerialized]
	[HideInInspector]
	public Transform PlaceholderBackRightPoint;
	
	public MeshRenderer ViewRenderedTextureMeshRenderer;
	
	public float ObjectActiveRange;

	public Camera ViewPortCamera;
	public Camera DisplaceCamera;
	private Material viewPortPlaneMaterial;

	public Texture[] CachedTextues = new Texture[] { };

	private bool bAllowDisplacement = false;
	private bool bAllowColorCorrection = true;

	private static Shader colorCorrectionShader;
	private static Shader colorCorrectionInObserverModeShader;
	private static Shader colorCorrectionNoDisplaceShader;
	private static Shader colorCorrectionNoDisplaceInObserverModeShader;

	private static bool isAwoken;

	/// <summary>
	/// When nothing is cached, it looks the component up in the scene and runs Awake itself, so
	/// callers that reach S before Unity wakes the object still get initialized fields; the
	/// engine's own later Awake call then returns early on isAwoken.
	/// </summary>
	public static G S
	{
		get
		{
			if (_S == null)
			{
				_S = FindObjectOfType<G>();
				if (_S != null)
				{
					_S.Awake();
				}
			}
			return _S;
		}
	}

	/// <summary>
	/// Write-only. The shader is swapped only on a real change, and only when the plane material
	/// was copied in Awake.
	/// </summary>
	public bool IsDisplacementAllowed
	{
		set
		{
			if (bAllowDisplacement != value)
			{
				bAllowDisplacement = value;
				if (bAllowColorCorrection)
				{
					ViewRenderedTextureMeshRenderer.sharedMaterial.shader = getViewPortShader();
				}
			}
		}
	}

	private void SetUpStuff()
	{
		AnomaliesGroup = new GameObject("Anomalies").transform;
		EnemiesGroup = new GameObject("Enemies").transform;
		PickupObjectsGroup = new GameObject("PickupObjects").transform;
		InteractiveObjectsGroup = new GameObject("InteractiveObjects").transform;
		DefaultGroup = new GameObject("Default").transform;
	}
	
	void Awake()
	{
		if (isAwoken)
		{
			return;
		}
		
		SetUpStuff();
		
		_S = this;
		isAwoken = true;

		// Camera.main must have children with exactly these names; if one is missing, reading
		// .camera on the null result throws and the rest of setup does not run.
		var cameraRightLeg = Camera.main.transform.FindChild("Displace Camera");
		DisplaceCamera = cameraRightLeg.camera;

		var cameraLeftLeg = Camera.main.transform.FindChild("ViewPort Camera");
		ViewPortCamera = cameraLeftLeg.camera;

		var planeJunk = cameraLeftLeg.GetChild(0);
		ViewRenderedTextureMeshRenderer = planeJunk.GetComponent<MeshRenderer>();

		// The shaders and the property ID are static, so they are looked up once and reused by any
		// later instance.
		if (colorCorrectionShader == null)
		{
			colorCorrectionShader = Shader.Find("Custom/ViewPortWithColorCorrection");
		}

		if (colorCorrectionInObserverModeShader == null)
		{
			colorCorrectionInObserverModeShader = Shader.Find("Custom/ViewPortWithColorCorrectionInObserverMode");
		}

		if (colorCorrectionNoDisplaceShader == null)
		{
			colorCorrectionNoDisplaceShader = Shader.Find("Custom/ViewPortWithColorCorrectionNoDisplace");
		}

		if (colorCorrectionNoDisplaceInObserverModeShader == null)
		{
			colorCorrectionNoDisplaceInObserverModeShader = Shader.Find("Custom/ViewPortWithColorCorrectionNoDisplaceInObserverMode");
		}

		if (grayscaleFactorPropertyID == -1)
		{
			grayscaleFactorPropertyID = Shader.PropertyToID("_GrayscaleFactor");
		}

		bAllowColorCorrection = !Useful.IsObsoleteIPad();
		if (bAllowColorCorrection)
		{
			// Copying the shared material keeps later shader swaps and SetFloat calls off the
			// asset used elsewhere. viewPortPlaneMaterial is set only on this path, which is why
			// its users check bAllowColorCorrection first.
			ViewRenderedTextureMeshRenderer.sharedMaterial = new Material(ViewRenderedTextureMeshRenderer.sharedMaterial);
			viewPortPlaneMaterial = ViewRenderedTextureMeshRenderer.sharedMaterial;
			ViewRenderedTextureMeshRenderer.sharedMaterial.shader = getViewPortShader();
		}

		var parent = transform;
		GameObject obj = new GameObject("PlaceholderFrontLeftPoint");
		PlaceholderFrontLeftPoint = obj.transform;
		PlaceholderFrontLeftPoint.parent = parent;

		obj = new GameObject("PlaceholderFrontRightPoint");
		PlaceholderFrontRightPoint = obj.transform;
		PlaceholderFrontRightPoint.parent = parent;

		obj = new GameObject("PlaceholderBackLeftPoint");
		PlaceholderBackLeftPoint = obj.transform;
		PlaceholderBackLeftPoint.parent = parent;

		obj = new GameObject("PlaceholderBackRightPoint");
		PlaceholderBackRightPoint = obj.transform;
		PlaceholderBackRightPoint.parent = parent;
	}
	
	private static int grayscaleFactorPropertyID = -1;

	public void SetObserverModeFactor(float factor)
	{
		if (bAllowColorCorrection)
		{
			// The factor is clamped to 0..1, so 1.5 is written as 1 and -0.2 as 0.
			viewPortPlaneMaterial.SetFloat(grayscaleFactorPropertyID, Mathf.Clamp01(factor));
		}
	}

	public void OnObserverModeChanged()
	{
		if (bAllowColorCorrection)
		{
			ViewRenderedTextureMeshRenderer.sharedMaterial.shader = getViewPortShader();
		}
	}

	/// <summary>
	/// Observer mode counts as on even while it is only requested; for example, requested with
	/// displacement off picks the no-displace observer shader.
	/// </summary>
	private Shader getViewPortShader()
	{
		if (FPSPlayer.IsObserverMode || FPSPlayer.ObserverModeRequested)
		{
			return bAllowDisplacement ? colorCorrectionInObserverModeShader : colorCorrectionNoDisplaceInObserverModeShader;
		}
		else
		{
			return bAllowDisplacement ? colorCorrectionShader : colorCorrectionNoDisplaceShader;
		}
	}
	
	void OnDestroy()
	{
		_S = null;
		isAwoken = false;
	}
	
	public void receivedMemoryWarning()
	{
		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.OnReceivedMemoryWarning();
		}
	}
	
	/// <summary>
	/// The parent is chosen only by layer number; any layer not listed falls back to DefaultGroup.
	/// </summary>
	public Transform GetObjectParent(GameObject go)
	{
		switch(go.layer)
		{
		case 9:
			return PickupObjectsGroup;
		
		case 19:
		case 29:
		case 30:
			return InteractiveObjectsGroup;
		
		case 13:
			return EnemiesGroup;
		
		case 22:
			return AnomaliesGroup;
		
		default:
			return DefaultGroup;
		}
	}
}
