/*
 * Holds the gradients and curves that tint fog, ambient light and skybox during an outburst. It
 * applies them through DayController when OutburstController calls SetFog with the outburst's
 * progress from 0 to 1. It picks the low-end or high-end set according to
 * DayController.S.UsingLowendDevice. Awake records the current render settings and the skybox
 * _Tint colour, and registers the instance as S.
 */
using UnityEngine;

public class OutburstFogModifier : MonoBehaviour 
{
    private static OutburstFogModifier _S = null;
    public static OutburstFogModifier S
    {
        get { return _S; }
    }

    private Color defaultFogColor = Color.white;
    private Color defaultAmbColor = Color.white;
    private Color defaultSkyboxColor = Color.white;
    public Gradient SkyboxGradient = new Gradient();
    public Gradient AmbientGradient = new Gradient();
    public Gradient FogGradient = new Gradient();

    /// <summary>
    /// Every curve and gradient here is evaluated at the progress value. The curves default to flat
    /// lines; for example, fog density stays at 5 throughout.
    /// </summary>
    public AnimationCurve FogHeight = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public AnimationCurve FogFalloff = AnimationCurve.Linear(0f, 0.1f, 1f, 0.1f);
    public AnimationCurve FogDensity = AnimationCurve.Linear(0f, 5f, 1f, 5f);

    public Gradient LowendSkyboxGradient = new Gradient();
    public Gradient LowendAmbientGradient = new Gradient();
    public Gradient LowendFogGradient = new Gradient();
    public AnimationCurve LowendFogDistanceMult = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public AnimationCurve LowendFogDensity = AnimationCurve.Linear(0f, 5f, 1f, 5f);

    private float prevFog = 1f;

    private int shaderPropID = -1;

    public void Awake()
    {
        defaultFogColor = RenderSettings.fogColor;
        defaultAmbColor = RenderSettings.ambientLight;
        shaderPropID = Shader.PropertyToID("_Tint");
        defaultSkyboxColor = RenderSettings.skybox.GetColor(shaderPropID);
        // Only the first instance becomes S, and a later instance does not replace it.
        if (_S == null)
        {
            _S = this;
        }
    }

    /// <summary>
    /// Passes five low-end values or six high-end values. The argument order must match
    /// DayController's SetLowendColors and SetHighendColors.
    /// </summary>
    public void SetFog(float time)
    {
        if (DayController.S.UsingLowendDevice)
        {
            DayController.S.SetLowendColors(LowendFogGradient.Evaluate(time), LowendFogDensity.Evaluate(time), LowendFogDistanceMult.Evaluate(time), LowendSkyboxGradient.Evaluate(time), LowendAmbientGradient.Evaluate(time));
        }
        else
        {
            DayController.S.SetHighendColors(FogGradient.Evaluate(time), FogFalloff.Evaluate(time), FogDensity.Evaluate(time), FogHeight.Evaluate(time), SkyboxGradient.Evaluate(time), AmbientGradient.Evaluate(time));
        }
    }

    public void OnDestroy()
    {
        _S = null;
    }
}
