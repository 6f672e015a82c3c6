/*
 * Builds the anomaly's passive visuals once and then updates them every frame. The first Update
 * collects the EffectAttractor-tagged objects lying within mySize of the anomaly. It clones each
 * visual once per such attractor when the visual uses attractors, or once on the anomaly itself
 * otherwise. Later Updates drive the clones from the growth value and scale, or deactivate them
 * while StopEffects is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Anomalies
{
	public class AnomalyPassiveVisualsController : CachedMonoBehaviour
	{
		public RandomAnomaly myAnomaly;
		public List<AnomalyVisualData> allVisuals = new List<AnomalyVisualData>();

		private List<AnomalyVisualData> allRealVisuals;

		private bool isInitiated;

		public void Start()
		{
		}
		
		public void Update()
		{
			// Attractors are gathered only on this first pass, so mySize at that moment decides
			// which ones are used.
			if(!isInitiated)
			{
				List<Transform> attractors = new List<Transform>();
				
				GameObject[] GOattractors = GameObject.FindGameObjectsWithTag("EffectAttractor");
				Vector3 myPosition = CachedTransform.position;

				float sqrMaxRadius = myAnomaly.mySize;
				sqrMaxRadius *= sqrMaxRadius;
				allRealVisuals = new List<AnomalyVisualData>();

				for(int i=0; i<GOattractors.Length; i++)
				{
					Transform attractor = GOattractors[i].transform;
					if((attractor.position - myPosition).sqrMagnitude < sqrMaxRadius)
						attractors.Add(attractor);
				}

				for(int i=0; i<allVisuals.Count; i++)
				{
					AnomalyVisualData vis = allVisuals[i];
					if(vis.UseAttractors)
					{
						for(int k=0; k<attractors.Count; k++)
						{
							AnomalyVisualData aVis = vis.CloneMe();
							aVis.Instantiate(attractors[k]);
							allRealVisuals.Add(aVis);
						}
					}
					else
					{
						
						AnomalyVisualData aVis = vis.CloneMe();
						aVis.Instantiate(CachedTransform);
						allRealVisuals.Add(aVis);
					}
				}

				isInitiated = true;
			}
			else
			{
				for(int i=0; i<allRealVisuals.Count; i++)
				{
					AnomalyVisualData vis = allRealVisuals[i];
					if(!myAnomaly.StopEffects)
					{
						if(vis.UseAttractors)
						{
							// Attractor-bound visuals use unit scale; only visuals on the anomaly
							// itself follow its scale and height.
							vis.Apply(myAnomaly.GrowCurveValue, Vector3.one);
						}
						else
						{
							vis.Apply(myAnomaly.GrowCurveValue, myAnomaly.MyScale);
							vis.Reposition(myAnomaly.MyScale.y);
						}
					}
					else
					{
						vis.SetInactive();
					}
				}
			}
		}
	}
}
