using UnityEngine;

/// <summary>
/// On the main camera: keeps the camera at the player's eyes, following the player's moves smoothly, and knows the
/// player (playerObj) and the weapons holder (weaponObj, the camera's child with PlayerWeapons), which it hands to FPSPlayer.
/// </summary>
public class CameraKick : CachedMonoBehaviour
{
	public float FollowSpeed = 20.0f;

	[HideInInspector] public GameObject playerObj;
	[HideInInspector] public GameObject weaponObj;

	private FPSRigidBodyWalker walker;

	/// <summary>
	/// Runs in Awake so player.weaponObj is filled before FPSPlayer.Start reads it. Needs an
	/// FPSPlayer in the scene and a PlayerWeapons child under this camera.
	/// </summary>
	private void Awake()
	{
		FPSPlayer player = FindObjectOfType<FPSPlayer>();
		playerObj = player.gameObject;
		weaponObj = GetComponentInChildren<PlayerWeapons>().gameObject;
		player.weaponObj = weaponObj;
		walker = playerObj.GetComponent<FPSRigidBodyWalker>();
	}

	private void LateUpdate()
	{
		Vector3 eyes = walker.CachedTransform.position + walker.EyeOffset;
		// Closes a fraction of the gap each frame: 20 × 0.016 s = 0.32 at 60 fps. The clamp turns
		// a long frame into a full snap instead of an overshoot.
		CachedTransform.position = Vector3.Lerp(CachedTransform.position, eyes, Mathf.Clamp01(FollowSpeed * Time.deltaTime));
	}

	public void TeleportToPosition(Vector3 position)
	{
		// Snaps with no lerp, so a teleport shows no camera glide.
		CachedTransform.position = position + walker.EyeOffset;
	}
}
