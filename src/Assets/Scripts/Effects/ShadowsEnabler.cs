using UnityEngine;

// On the scene's sun: gives it to DayController and keeps whether it casts shadows, as the settings say; nothing is drawn here.
public class ShadowsEnabler : MonoBehaviour
{
	public static Light DirectionalLight { get; private set; }
	public static bool AreShadowsEnabled { get; private set; }

	private void Awake()
	{
		DirectionalLight = GetComponent<Light>();
		ReconfigureShadows();
	}

	private void OnDestroy()
	{
		DirectionalLight = null;
	}

	public static void ReconfigureShadows()
	{
		AreShadowsEnabled = GlobalPlayerData.S.Settings.AllowShadows;
	}
}
