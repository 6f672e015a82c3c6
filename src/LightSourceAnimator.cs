/*
 * Turns a light and its particle systems on while the player's horizontal distance lies between
 * MinDistance and MaxDistance. While on, the light flickers among IntensityValues every Period
 * seconds. Coming closer than MinDistance can play a sound. In one-shot mode everything stays off
 * during that sound, and the object destroys itself when the sound ends.
 */
using UnityEngine;

public class LightSourceAnimator : CachedMonoBehaviour
{
	public Light LightSource;
	public bool IsOneShot = true;
	public ParticleSystem[] ParticleSystems;
	public AudioSource Source;
	public AudioClip PlayerGotTooCloseSound;
	
	public float MinDistance = 10.0f;
	public float MaxDistance = 100.0f;
	public float Period = 0.5f;
	public float[] IntensityValues = new float[]{1.2f, 0.8f, 0.0f, 0.0f};

	/// <summary>
	/// Starts true, so the first frame changes nothing when the player is already in range.
	/// </summary>
	private bool bVisible = true;
	private Transform playerTransform;
	private float sqrMinDistance;
	private float sqrMaxDistance;
	private float nextIntensityChangeTime;
	private bool bPlayingSound;

	#region UNITY_CALLS
	
	void Awake()
	{
		if (LightSource == null)
		{
			LightSource = light;
			if (LightSource == null)
			{
				LightSource = GetComponentInChildren<Light>();
			}
		}
		
		if (ParticleSystems.Length == 0)
		{
			ParticleSystems = GetComponents<ParticleSystem>();
			if (ParticleSystems.Length == 0)
			{
				ParticleSystems = GetComponentsInChildren<ParticleSystem>();
			}
		}
		
		if (Source == null)
		{
			Source = GetComponent<AudioSource>();
		}

		sqrMinDistance = MinDistance * MinDistance;
		sqrMaxDistance = MaxDistance * MaxDistance;
	}
	
	void Start()
	{
		playerTransform = FPSPlayer.Instance.CachedTransform;
	}
	
	void Update()
	{
		if (IsOneShot && bPlayingSound)
		{
			if (!Source.isPlaying)
			{
				Destroy(CachedGameObject);
				return;
			}	
		}

		Vector3 pos = CachedTransform.position;
		pos.y = playerTransform.position.y;
		float distance = (pos - playerTransform.position).sqrMagnitude;
		bool bOldState = bVisible;
		// With MinDistance 10 and the player 5 units away, 25 is below 100, so the light turns
		// off.
		bVisible = distance >= sqrMinDistance && distance <= sqrMaxDistance;
		if (IsOneShot && bVisible && bPlayingSound && Source.isPlaying)
		{
			bVisible = false;
		}
		
		if (bVisible != bOldState)
		{
			LightSource.enabled = bVisible;
			
			for (int i = 0; i < ParticleSystems.Length; ++i)
			{
				if (bVisible)
				{
					ParticleSystems[i].Play(true);
				}
				else
				{
					ParticleSystems[i].Stop(true);
				}
			}

			// The sound is tried only when the state changes, such as on stepping inside
			// MinDistance.
			if (distance < sqrMinDistance && PlayerGotTooCloseSound != null && 
				Source != null && !Source.isPlaying)
			{
				Source.clip = PlayerGotTooCloseSound;
				Source.Play();
				bPlayingSound = true;
			}
		}

		if (bVisible)
		{
			if (Time.time >= nextIntensityChangeTime && IntensityValues.Length > 0)
			{
				// Integer Random.Range excludes the upper bound, so every index is valid; the
				// default zeros make the light go dark at times.
				int ind = Random.Range(0, IntensityValues.Length);
				LightSource.intensity = IntensityValues[ind];
				nextIntensityChangeTime = Time.time + Period;
			}
		}
	}
	
	#endregion
}
