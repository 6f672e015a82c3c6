using UnityEngine;

/// <summary>
/// A world object that the HUD activates when it is clicked within reach.
/// </summary>
public interface IInteractiveObject
{
	/// <summary>
	/// The object's place in the world, used by the HUD.
	/// </summary>
	Transform GetTransform();

	void Activate();
}
