/*
 * Runs a ghost apparition as a one-way state machine. DEFAULT waits until the player stands
 * between MinDistance and MaxDistance horizontally and the ghost is on screen. APPEARED then shows
 * the Ghost object with its effect, sound and animation. VANISHING swaps in the vanishing effect,
 * and GONE takes no further updates. While appeared, Update calls updateShaderParameters every
 * frame; it fades the renderers along two shared curves and can itself switch the state to
 * VANISHING. Each live instance sits in a static set, so other code can ask for the distance to
 * the nearest ghost.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostController : CachedMonoBehaviour
{
	public AudioSource Source;
	public ParticleSystem AppearanceEffect;
	public AudioClip AppearanceSound;
	public ParticleSystem VanishingEffect;
	public AudioClip VanishingSound;
	public GameObject Ghost;

	public string AppearanceStateName = "Appearance";
	public float MinDistance = 10.0f;
	public float MaxDistance = 100.0f;
	public bool LookAt;
	
	private States State = States.DEFAULT;
	private Animator ghostAnimator;
	private Transform ghostTransform;
	private Transform playerTransform;
	private Camera mainCamera;
	private SkinnedMeshRenderer[] meshRenderers;
	private MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
	private float sqrMinDistance;
	private float sqrMaxDistance;

	/// <summary>
	/// Time a forced fade-out began because the player came closer than MinDistance; -1 means no
	/// forced fade is running.
	/// </summary>
	private float forcedVanishingStartTime = -1;
	private bool bVisible = true;

	private static HashSet<GhostController> ghostsSet = new HashSet<GhostController>();
	private static int shaderCapMultiplierPropertyID = -1;
	private static int shaderCapAdditionPropertyID = -1;

	public static float GetNearestGhostSqrDistance(Vector3 fromPosition, bool bOnlyVisible)
	{
		float distance = float.MaxValue;

		foreach (GhostController gc in ghostsSet)
		{
			if (bOnlyVisible && !gc.IsVisibleByPlayer()) continue;
			
			Transform t = gc.CachedTransform;
			// Copying each ghost's height into fromPosition drops the vertical axis, so a ghost at
			// (3, 9, 4) seen from the origin gives 25.
			fromPosition.y = t.position.y;
			float sqrDist = (fromPosition - t.position).sqrMagnitude;
			if (sqrDist < distance)
			{
				distance = sqrDist;
			}
		}

		return distance;
	}

	#region UNITY_CALLS
	
	void Awake()
	{
		if (Source == null)
		{
			Source = GetComponent<AudioSource>();
		}

		if (Ghost != null)
		{
			ghostAnimator = Ghost.GetComponent<Animator>();
			meshRenderers = Ghost.GetComponentsInChildren<SkinnedMeshRenderer>();
			ghostTransform = Ghost.transform;
			Ghost.gameObject.SetActive(false);
		}

		shaderCapMultiplierPropertyID = Shader.PropertyToID("_CapMultiplier");
		shaderCapAdditionPropertyID = Shader.PropertyToID("_CapAddition");

		// Squared once here so per-frame checks compare with sqrMagnitude; changing MinDistance or
		// MaxDistance after Awake has no effect.
		sqrMinDistance = MinDistance * MinDistance;
		sqrMaxDistance = MaxDistance * MaxDistance;

		ghostsSet.Add(this);
	}
	
	void Start()
	{
		playerTransform = FPSPlayer.Instance.CachedTransform;
		mainCamera = FPSPlayer.Instance.mainCamera;
	}
	void Update()
	{
		// GONE has no case, so a ghost that has finished vanishing does nothing more.
		switch (State)
		{
			case States.APPEARED:
				updateShaderParameters();
				if (!Source.isPlaying && !isEffectPlaying(AppearanceEffect) && !isGhostAnimationBeingPlayed())
				{
					setState(States.VANISHING);
				}
				else if (!isGhostVisible(true) && forcedVanishingStartTime == -1.0f)
				{
					// isGhostVisible(true) only tests MinDistance, so this branch starts a forced
					// fade, once, when the player comes closer than that; updateShaderParameters
					// plays the fade and then switches to VANISHING.
					forcedVanishingStartTime = Time.time;
					updateShaderParameters();
				}
				break;
			case States.DEFAULT:
				if (isGhostVisible(false))
				{
					setState(States.APPEARED);
				}
				break;
			case States.VANISHING:
				if (!isEffectPlaying(VanishingEffect))
				{
					setState(States.GONE);
				}
				break;
		}
	}
	
	void OnDestroy()
	{
		ghostsSet.Remove(this);
	}
	#endregion

	#region STATES

	private void setState(States state)
	{
		switch (state)
		{
			case States.APPEARED:
				if (LookAt)
				{
					Vector3 pPos = playerTransform.position;
					pPos.y = CachedTransform.position.y;
					CachedTransform.LookAt(pPos);
				}
				playEffect(AppearanceEffect);
				playSound(AppearanceSound);
				Ghost.SetActive(true);
				if (ghostAnimator != null)
				{
					ghostAnimator.Play(AppearanceStateName);
				}
				updateShaderParameters();
				break;
			case States.GONE:
				disableEffect(VanishingEffect);
				break;
			case States.VANISHING:
				disableEffect(AppearanceEffect);
				playEffect(VanishingEffect);
				playSound(VanishingSound);
				Ghost.SetActive(false);
				break;
		}
		
		State = state;
	}
	
	#endregion

	#region SHADER_PROPERTIES

	/// <summary>
	/// Picks one fade value per frame and writes it to both shader properties of every skinned
	/// renderer. A running forced fade comes first, then the tail of the current animator clip,
	/// then its head. If none applies, the renderers keep their last value.
	/// </summary>
	private void updateShaderParameters()
	{
		if (ghostAnimator == null) return;
		
		UIAnimationCurves curves = UIAnimationCurves.Instance;
		AnimationCurve appearanceCurve = curves.GhostManifestationCurve;
		AnimationCurve vanishingCurve = curves.GhostVanishingCurve;

		// A curve's length is its last key time minus its first, so each curve needs at least one
		// key.
		float appearanceClipLength = appearanceCurve[appearanceCurve.length - 1].time - appearanceCurve[0].time; 
		float vanishingClipLength = vanishingCurve[vanishingCurve.length - 1].time - vanishingCurve[0].time;

		AnimatorStateInfo asi = ghostAnimator.GetCurrentAnimatorStateInfo(0);
		float clipLength = asi.length;
		float normalizedTime = asi.normalizedTime % 1.0f;
		float pct = clipLength * normalizedTime;
		
		float valueToSet = float.MinValue;

		// A forced fade plays the vanishing curve forward from its start time; past the curve's
		// length it clears the timestamp and enters VANISHING.
		if (forcedVanishingStartTime != -1.0f)
		{
			pct = Time.time - forcedVanishingStartTime;
			if (pct <= vanishingClipLength)
			{
				valueToSet = vanishingCurve.Evaluate(pct);
			}
			else
			{
				forcedVanishingStartTime = -1.0f;
				setState(States.VANISHING);
			}
		}
		else if (clipLength - pct <= vanishingClipLength)
		{
			// With a 3 s clip at normalizedTime 1.9, pct is 2.7; under a 0.5 s vanishing curve
			// this samples it at 0.3, reaching 0 at the clip's end.
			valueToSet = vanishingCurve.Evaluate(clipLength - pct);
		}
		else if (pct <= appearanceClipLength)
		{
			valueToSet = appearanceCurve.Evaluate(pct);
		}

		if (valueToSet != float.MinValue)
		{
			propertyBlock.Clear();
			propertyBlock.SetFloat(shaderCapMultiplierPropertyID, valueToSet);
			propertyBlock.SetFloat(shaderCapAdditionPropertyID, valueToSet);

			for (int i = 0; i < meshRenderers.Length; ++i)
			{
				meshRenderers[i].SetPropertyBlock(propertyBlock);
			}	
		}
	}

	#endregion

	private bool isGhostVisible(bool bMinDistanceOnly)
	{
		Vector3 ghostPos = ghostTransform.position;
		ghostPos.y = playerTransform.position.y;
		float distance = (ghostPos - playerTransform.position).sqrMagnitude;
		if (bMinDistanceOnly)
			return distance >= sqrMinDistance;
		else
			return distance >= sqrMinDistance && distance <= sqrMaxDistance && IsVisibleByPlayer();
	}
	
	/// <summary>
	/// True when the ghost is in front of the camera and inside the horizontal viewport span;
	/// screen height is not checked.
	/// </summary>
	public bool IsVisibleByPlayer()
	{
		if (mainCamera == null) return false;
		
		Vector3 viewportPos = mainCamera.WorldToViewportPoint(ghostTransform.position);
		return viewportPos.z > 0 && viewportPos.x > 0 && viewportPos.x < 1;
	}
	
	private bool isGhostAnimationBeingPlayed()
	{
		return ghostAnimator != null && ghostAnimator.GetCurrentAnimatorStateInfo(0).IsName(AppearanceStateName);
	}
	
	private bool isEffectPlaying(ParticleSystem particleSystem)
	{
		return particleSystem != null && particleSystem.isPlaying;
	}
	
	private void playEffect(ParticleSystem particleSystem)
	{
		if (particleSystem != null)
		{
			particleSystem.Play(true);
		}
	}
	
	private void disableEffect(ParticleSystem particleSystem)
	{
		if (particleSystem != null)
		{
			particleSystem.gameObject.SetActive(false);
		}
	}
	
	private void playSound(AudioClip clip)
	{
		if (Source != null && clip != null)
		{
			Source.clip = clip;
			Source.Play();
		}
	}

	private enum States
	{
		DEFAULT, APPEARED, VANISHING, GONE
	}
}
