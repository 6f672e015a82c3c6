/*
 * Holds the gradients and curves for dark night sky, fog and ambient light, loaded lazily from
 * Resources for each map type.
 */
using UnityEngine;

public class DarkNightSettings : MonoBehaviour 
{
    private static DarkNightSettings firstMapInstance = null;
    private static DarkNightSettings secondMapInstance;

    public static DarkNightSettings Instance
    {
        get
        {
            // Each map type caches its own asset, so switching maps returns the matching one; any
            // map type other than PRIMARY uses "DarkNight 2".
            var isFirstMap = Useful.GetCurrentMapType() == MapTypes.PRIMARY;
            if (isFirstMap && firstMapInstance == null)
            {
                firstMapInstance = Resources.Load<DarkNightSettings>("DarkNight");
            } else if (!isFirstMap && secondMapInstance == null)
            {
                secondMapInstance = Resources.Load<DarkNightSettings>("DarkNight 2");
            }
            return isFirstMap ? firstMapInstance : secondMapInstance;
        }
    }

    public Gradient SkyboxGradient = new Gradient();
    public Gradient FogColor = new Gradient();
    public Gradient AmbientLightColor = new Gradient();
    /// <summary>
    /// Defaults are flat curves: fog height 0, falloff 0.1 and density 5 at every point.
    /// </summary>
    public AnimationCurve FogHeight = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
    public AnimationCurve FogFalloff = AnimationCurve.Linear(0.0f, 0.1f, 1.0f, 0.1f);
    public AnimationCurve FogDensity = AnimationCurve.Linear(0.0f, 5f, 1.0f, 5f);
}
