/*
 * Passes this mist's settings to the shared day controller when it starts. On destroy it sends
 * only the speed fields to EndMist. Both calls are skipped when no day controller exists.
 */
using UnityEngine;

public class MistEvent : MonoBehaviour
{
    public float FogHeight = 10;
    public float FogHeightSpeed = 1;
    /// <summary>
    /// In C# a leading zero does not make a literal octal, so 02 is just 2.
    /// </summary>
    public float FogFalloff = 02;
    public float FogFalloffSpeed = 1;
    public float FogDensity = 02;
    public float FogDensitySpeed = 1;
    public Color SkyboxColor = Color.grey;
    public Color FogColor = Color.cyan;
    public float ColorSpeed = 1;
    public float LowendFogDensity = 2;
    public float LowendFogDensitySpeed = 1;
    public float LowendFogDistance = 2;
    public float LowendFogDistanceSpeed = 1;
    public Color LowendFogColor = Color.cyan;
    public Color LowendSkyboxColor = Color.grey;

    void Start()
    {
        if (DayController.S != null)
        {
            DayController.S.StartMist(this);
        }
    }

    void OnDestroy()
    {
        if (DayController.S != null)
        {
            DayController.S.EndMist(FogHeightSpeed, FogFalloffSpeed, FogDensitySpeed, ColorSpeed, LowendFogDistanceSpeed, LowendFogDensitySpeed);
        }
    }
}
