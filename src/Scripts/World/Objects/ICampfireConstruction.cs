using UnityEngine;

/// <summary>
/// A construction burning fuel: campfire, fireplace or stove.
/// </summary>
public interface ICampfireConstruction
{
	Transform CachedTransform { get; }

	float TTL { get; }

	float Efficiency { get; }

	void Feed(float amount);

	void AddCraftData(CraftedItemData craftData);
}
