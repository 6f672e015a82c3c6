using UnityEngine;

/// <summary>
/// An object that the HUD follows with a 3D label or progress bar.
/// </summary>
public interface IUITarget
{
	Vector3 GetPosition();

	/// <summary>
	/// Extra height above GetPosition where the label is drawn.
	/// </summary>
	float GetHeightOffset();

	bool IsRealTime();

	HUD.ProgressData ProgressDataCallback();
}
