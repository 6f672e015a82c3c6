using UnityEngine;

/// <summary>
/// An object the player can interact with through the interaction button.
/// </summary>
public interface IInteractiveEntity
{
	Vector3 GetPosition();

	float GetInteractionButtonHeightOffset();
}
