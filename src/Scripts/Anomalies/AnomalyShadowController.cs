/*
 * Registers one shadow fill per colour/density pair with the shared ShadowsController while the
 * component is enabled, and removes those fills when it is disabled. Start works out the footprint
 * once from the anomaly's collider bounds and then calls OnEnable itself. It has to, because Unity
 * runs the first OnEnable before Start, when no size is known yet. The data list also acts as the
 * "registered" flag: when it is non-null, the controller holds these entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Anomalies
{
    [System.Serializable]
    public class AnomalyShadowController : CachedMonoBehaviour
    {
        public RandomAnomaly MyAnomaly;

        public List<Color> FillColor = new List<Color>();
        public List<float> FillDensity = new List<float>();

        private bool isInitialized;
        private int xSize;
        private int zSize;
        private List<ShadowsController.ShadowAnomalyData> data;

        private void Start()
        {
            if (MyAnomaly == null) { return; }
            // Both lists must be non-empty and the same length, because OnEnable reads FillColor
            // at each FillDensity index. If either check fails, the component never initializes
            // and never registers a fill.
            if (FillColor.Count == 0 || FillDensity.Count != FillColor.Count) { return; }
            if (ShadowsController.S == null) { return; }

            float s2mSizeMod = MyAnomaly.MaxScale;
            float weaponScale = MyAnomaly.MyScale.x;
            Collider myCollider = MyAnomaly.MyCollider;

            // Sphere colliders use the full bounds, and other colliders use half. Example: bounds
            // x 4, MaxScale 2, MyScale.x 1 gives xSize 8 for a sphere and 4 for anything else.
            if (myCollider.GetType() == typeof(SphereCollider))
            {
                xSize = Mathf.RoundToInt(myCollider.bounds.size.x * s2mSizeMod / weaponScale);
                zSize = Mathf.RoundToInt(myCollider.bounds.size.z * s2mSizeMod / weaponScale);
            }
            else
            {
                xSize = Mathf.RoundToInt(myCollider.bounds.size.x * s2mSizeMod / (weaponScale * 2));
                zSize = Mathf.RoundToInt(myCollider.bounds.size.z * s2mSizeMod / (weaponScale * 2));
            }

            isInitialized = true;
            // The Unity-driven OnEnable already returned early because isInitialized was false, so
            // this call does the first registration.
            OnEnable();
        }

        void OnEnable()
        {
            if (!isInitialized) { return; }
            // Stops a second set of fills from being added while the current set is still
            // registered.
            if (data != null) { return; }

            data = new List<ShadowsController.ShadowAnomalyData>();
            for (int i = 0; i < FillDensity.Count; i++)
            {
                data.Add(ShadowsController.S.AddAnomaly(CachedTransform.position, xSize, zSize, FillColor[i], FillDensity[i]));
            }
        }

        void OnDisable()
        {
            if (data == null) { return; }
            if (ShadowsController.S == null) { return; }
            for (int i = 0; i < data.Count; i++)
            {
                ShadowsController.S.RemoveAnomaly(data[i]);
            }
            // Clearing the list lets the next OnEnable register a fresh set.
            data = null;
        }
    }
}
