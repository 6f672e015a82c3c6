/*
 * Registers a shadow at this object's position with the ShadowsController singleton while enabled,
 * and removes it on disable. An OnEnable that arrives before Start is deferred and replayed from
 * Start.
 */
using UnityEngine;

public class ShadowCaster : CachedMonoBehaviour {
	public int ShadowSize = 1;
	public float ColorMult = 0.6f;
	private ShadowsController.ShadowData shadowData;
	private bool hasStarted;
	private bool delayedStart = false;

	void OnEnable(){
		if (!hasStarted){
			delayedStart = true;
			return;
		}
		if (ShadowsController.S != null){
			bool showError;
			shadowData = ShadowsController.S.AddObject(CachedTransform.position,ShadowSize,ColorMult, out showError);
		}
	}
	
	void OnDisable(){
		// While delayedStart is still set nothing was registered, so there is nothing to remove.
		if (!hasStarted || delayedStart)
			return;
		if (ShadowsController.S != null && shadowData != null){
			ShadowsController.S.RemoveObject(shadowData);
		}
		shadowData = null;
	}
	
	
	void Start () {
		hasStarted = true;
		if (delayedStart){
			OnEnable();
			delayedStart = false;
		}
	}
}
