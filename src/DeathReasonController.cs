using UnityEngine;

// Tells why the player died, over the screen, for the last moments before the death window.
public class DeathReasonController : CachedMonoBehaviour
{
	public UILabel ReasonLabel;

	public static DeathReasonController Instance
	{
		get;
		private set;
	}

	public static void AddToScene()
	{
		// Parented under the first UICamera, so at least one must exist.
		Instance = UI.AddUIObject<DeathReasonController>(UICamera.list[0].CachedGameObject, "UI/Global/DeathReasonController");
	}

	public static void RemoveFromScene()
	{
		// Does nothing when no controller is shown.
		if (Instance == null)
			return;

		Destroy(Instance.CachedGameObject);
		Instance = null;
	}

	private void Start()
	{
		// Reads LastDeathReason, so Die must set it before AddToScene. The locale key is the enum
		// name.
		ReasonLabel.text = Locale.Instance.Get("UI/DeathReasons/" + FPSPlayer.Instance.LastDeathReason);
	}
}
