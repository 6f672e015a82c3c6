/*
 * Plays a random hit sound and passes a HeardSoundData to AI.OnHeardSound the first time it
 * touches each object on layer 10, but only while no other such object is in contact. It destroys
 * its own game object TTL seconds after Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrewNut : CachedMonoBehaviour {
	
	public GameObject EffectPrefab;
	public AudioClip[] HitSounds;
	/// <summary>
	/// Set on the first Update, so contacts reported before the object has updated once, such as at
	/// spawn, are ignored.
	/// </summary>
	private bool bInitialized;
	private float liquidationTime = 0;
	public float RPM = 10;
	public float TTL = 10;
	public float CooldownTime = 5;
	public Vector3 Dir = Vector3.zero;
	public float HitSoundRange = 5f;
	public float HitSoundAggressionPoints = 10f;
	public float HitSoundMemoryTime = 7f;
	/// <summary>
	/// This set is never cleared, which limits each object to one sound per instance.
	/// </summary>
	private HashSet<GameObject> eneteredGameobjectsSet =new HashSet<GameObject>();
	private AudioSource audioSource;
	private GameObject enteredGameObject;
	[SerializeField]
	[HideInInspector]
	public int PropertyID= -1;

	void Awake(){
		liquidationTime = Time.time + TTL;
		audioSource = GetComponent<AudioSource>();
	}

	void Update () {
		bInitialized = true;
		if (liquidationTime > 0 && Time.time >= liquidationTime){
			liquidationTime = 0;
			Destroy(CachedGameObject);
		}
	}
	
	private void OnCollisionEnter(Collision collision){
		var gameObject = collision.gameObject;
		if (!bInitialized || (gameObject.layer != 10) || (enteredGameObject != null) || eneteredGameobjectsSet.Contains(gameObject))
			return;
		enteredGameObject = gameObject;
		eneteredGameobjectsSet.Add(gameObject);
		playHitSound();
	}
	private void OnCollisionExit(Collision collision){
		if (enteredGameObject != null && enteredGameObject == collision.gameObject)
			enteredGameObject = null;
	}

	private void playHitSound(){
		if (HitSounds.Length == 0 || audioSource == null)
			return;
		// The int overload of Random.Range excludes its upper bound, giving 0 to Length-1; an
		// empty slot falls back to the first clip.
		var hitSound = HitSounds[Random.Range(0,HitSounds.Length)];
		if (hitSound == null)
			hitSound = HitSounds[0];
		if (hitSound != null)
			audioSource.PlayOneShot(hitSound);
		// Scaled by the player's noise boost, e.g. 10 points with a factor of 0.5 gives 5.
		var defaultAggrPoints = HitSoundAggressionPoints * GameClient.player.PlayerData.Boosts.MovementNoiseFactor;
		AI.OnHeardSound(new HeardSoundData(HitSoundRange,CachedTransform.position,HitSoundMemoryTime,defaultAggrPoints,false));
	}
	
}
