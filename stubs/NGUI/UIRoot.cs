// Stands in for NGUI: UIRoot, the root of the interface, laid out on a virtual screen of fixed height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	// The virtual screen's height (the game's UI.LogicalHeight); its width follows the screen's shape.
	const int VirtualHeight = 768;

	// The game's additions: the root in use, screen pixels per virtual unit and its inverse,
	// and the texture quality folder ("HQ" when the screen is at least as tall as the virtual one).
	public static UIRoot Root { get; private set; }

	public static float LogicalMultiplier => (float)Screen.height / VirtualHeight;

	public static float InvertedLogicalMultiplier => 1f / LogicalMultiplier;

	public static bool IsHighQuality => Screen.height >= VirtualHeight;

	public static string Quality => IsHighQuality ? "HQ" : "LQ";

	public int activeHeight => VirtualHeight;

	public int activeWidth => Mathf.RoundToInt((float)VirtualHeight * Screen.width / Screen.height);

	// Screen pixels per virtual pixel.
	public float pixelSizeAdjustment => LogicalMultiplier;

	void Awake()
	{
		Root = this;
	}

	void OnDestroy()
	{
		if (Root == this) Root = null;
	}
}
