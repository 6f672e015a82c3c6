/*
 * Holds the camera effects' switches as properties: Awake sets Instance and runs each Configure
 * method once, and any of them can be called again to reread the GlobalPlayerData settings after
 * they change. Edge detection, lens flares and sun shafts all follow AllowEffects, while the SSAO
 * intensity and the lens flare threshold change only through their setters.
 */
using UnityEngine;

// The main camera's image effects (SSAO, edge detection, lens flares, sun shafts, anti-aliasing): each keeps
// what the settings and the day ask of it; nothing is drawn here.
public class SSAOEnabler : MonoBehaviour
{
	public static SSAOEnabler Instance { get; private set; }

	public bool IsSSAOEnabled { get; private set; }
	public bool IsEdgeDetectionEnabled { get; private set; }
	public bool IsLensFlareEnabled { get; private set; }
	public bool IsSunShaftsEnabled { get; private set; }
	public AATypes AAType { get; private set; }
	public float SSAOOcclusionIntensity { get; private set; }
	public float LensFlareThreshold { get; private set; }

	private void Awake()
	{
		Instance = this;
		ConfigureSSAO();
		ConfigureEdgeDetectionEffect();
		ConfigureLensFlareEffect();
		ConfigureSunShaftsEffect();
		ConfigureAA();
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void ConfigureSSAO()
	{
		IsSSAOEnabled = GlobalPlayerData.S.Settings.AllowSSAO;
	}

	public void ConfigureEdgeDetectionEffect()
	{
		IsEdgeDetectionEnabled = GlobalPlayerData.S.Settings.AllowEffects;
	}

	public void ConfigureLensFlareEffect()
	{
		IsLensFlareEnabled = GlobalPlayerData.S.Settings.AllowEffects;
	}

	public void ConfigureSunShaftsEffect()
	{
		IsSunShaftsEnabled = GlobalPlayerData.S.Settings.AllowEffects;
	}

	public void ConfigureAA()
	{
		AAType = GlobalPlayerData.S.Settings.AntiAliasingType;
	}

	/// <summary>
	/// Stays 0 until called; unlike the switches, it reads no setting.
	/// </summary>
	public void SetSESSAOOcclusionIntensity(float intensity)
	{
		SSAOOcclusionIntensity = intensity;
	}

	public void SetLensFlareThreshold(float threshold)
	{
		LensFlareThreshold = threshold;
	}
}
