/*
 * Deactivates and destroys its game object once TTL seconds have passed since Start.
 */
using UnityEngine;

public class SelfDestroyer : MonoBehaviour {

	private float destrTime;
	public float TTL = 1f;

	void Start () {
		destrTime = Time.time + TTL;
	}
	
	void Update () {
		if (Time.time >= destrTime){
			GameObject go = gameObject;
			go.SetActive(false);
			Destroy(gameObject);
		}
	}
}
