using UnityEngine;

/// <summary>
/// On the main camera: turns the view by the mouse (at the player's MouseSensitivity) within the pitch limits. It stays
/// still while blocked (the view held on something; it then takes over the camera's rotation), while a window is open
/// or the player is paralyzed; while the player is knocked down the view bends to the ground and turns slower.
/// rotationX is the yaw, rotationY the pitch (up is positive).
/// </summary>
public class SmoothMouseLook : CachedMonoBehaviour
{
	public float sensitivity = 1.0f;
	public float minimumY = -80.0f;
	public float maximumY = 80.0f;
	// Degrees per second the view turns to or from the ground in a knock-down.
	public float knockDownRotationSpeed = 90.0f;

	[HideInInspector] public float rotationX;
	[HideInInspector] public float rotationY;
	[HideInInspector] public bool IsBlocked;
	[HideInInspector] public bool IsKnockDownInProgress;
	[HideInInspector] public bool IsPlayerKnockedDown;

	public void SetRotation(Vector3 euler)
	{
		rotationX = euler.y;
		// DeltaAngle maps 0 to 360 onto -180 to 180. An euler.x of 350, which is 10° up, gives
		// rotationY 10.
		rotationY = -Mathf.DeltaAngle(0.0f, euler.x);
		CachedTransform.rotation = Quaternion.Euler(-rotationY, rotationX, 0.0f);
	}

	private void Update()
	{
		if (IsBlocked)
		{
			// Follows the camera while blocked, so the view does not jump once it is freed.
			Vector3 euler = CachedTransform.eulerAngles;
			rotationX = euler.y;
			rotationY = -Mathf.DeltaAngle(0.0f, euler.x);
			return;
		}

		// Pitch limits as the camera's angle below the horizon.
		GameSettings settings = GameSettings.S;
		// Pitch is -rotationY, so the limits swap sign. A minimumY of -80 becomes a maxPitch of
		// 80.
		float minPitch = -maximumY;
		float maxPitch = -minimumY;
		float speed = sensitivity * GlobalPlayerData.S.Settings.MouseSensitivity;
		if (IsPlayerKnockedDown)
		{
			// These settings are already below-horizon angles and are used as they are.
			minPitch = settings.KnockedDownPlayerMinCameraPitchAngle;
			maxPitch = settings.KnockedDownPlayerMaxCameraPitchAngle;
			speed *= settings.KnockedDownPlayerCameraRotationSpeedFactor;
		}
		else if (IsKnockDownInProgress)
		{
			minPitch = settings.KnockDownRecoveryMinCameraPitchAngle;
			maxPitch = settings.KnockDownRecoveryMaxCameraPitchAngle;
		}

		float pitch = -rotationY;
		if (IsKnockDownInProgress)
		{
			// Moves toward the nearest allowed pitch by at most step a frame. At 90°/s and 60 fps
			// that is 1.5° a frame.
			float target = Mathf.Clamp(pitch, minPitch, maxPitch);
			float step = knockDownRotationSpeed * Time.deltaTime;
			pitch += Mathf.Clamp(target - pitch, -step, step);
			if (pitch == target)
			{
				IsKnockDownInProgress = false;
				if (!IsPlayerKnockedDown)
				{
					// Gestures stay blocked while the player is still down.
					FPSGestures.AreGesturesBlocked = false;
				}
			}
		}
		else if (!UI.IsInputBlocked && UIWindowsManager.IsStackEmpty && !GameClient.player.PlayerData.IsParalyzed)
		{
			// Mouse input is ignored for as long as the knock-down turn lasts.
			rotationX += Input.GetAxis("Mouse X") * speed;
			pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * speed, minPitch, maxPitch);
		}

		rotationY = -pitch;
		CachedTransform.rotation = Quaternion.Euler(-rotationY, rotationX, 0.0f);
	}
}
