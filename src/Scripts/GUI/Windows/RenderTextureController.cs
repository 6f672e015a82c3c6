using UnityEngine;

// The camera's render texture: keeps the quality that the settings ask for; nothing is drawn here.
public class RenderTextureController : MonoBehaviour
{
	public static RenderTextureController Instance { get; private set; }

	public bool IsRetinaGraphicsQuality;
	public RenderTextureQualities Quality { get; private set; }

	private void Awake()
	{
		Instance = this;
		IsRetinaGraphicsQuality = GlobalPlayerData.S.Settings.IsRetinaGraphicsQuality;
		OnRenderTextureQualityChanged();
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void OnRenderTextureQualityChanged()
	{
		Quality = GlobalPlayerData.S.Settings.RenderTextureQuality;
	}
}
