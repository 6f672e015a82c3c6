/*
 * Adds the EdgeDetectEffectNormals component by name while effects are allowed and steps it over
 * three Update calls: create it and set triangle depth-normals mode, disable it, then enable it,
 * after which update stays at 3. Instance points at the live component between Awake and
 * OnDestroy.
 */
using UnityEngine;

public class WeaponEdgeDetectEnabler : MonoBehaviour
{
    public static WeaponEdgeDetectEnabler Instance { get; private set; }

    private int update = 0;
    private MonoBehaviour edgeDetectComponent;
    /// <summary>
    /// Applies a settings change: an existing effect follows AllowEffects, and with none yet,
    /// update 0 lets Update create it.
    /// </summary>
    public void ConfigureEdgeDetectionEffect()
    {
        if (edgeDetectComponent != null)
            edgeDetectComponent.enabled = GlobalPlayerData.S.Settings.AllowEffects;
        else
            if (GlobalPlayerData.S.Settings.AllowEffects)
                update = 0;
    }

    private void Awake()
    {
        Instance = this;
    }
    private void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        if (GlobalPlayerData.S.Settings.AllowEffects)
        {
            if  (update == 0)
            {
                edgeDetectComponent = (MonoBehaviour)gameObject.AddComponent("EdgeDetectEffectNormals");
                edgeDetectComponent.SendMessage("SetTriangleDepthNormalsMode");
                update++;
            }
            else
                if (update == 1)
                {
                    edgeDetectComponent.enabled = false;
                    update++;
                }
                else
                    if (update == 2)
                    {
                        edgeDetectComponent.enabled = true;
                        update++;
                    }
        }
    }
}
