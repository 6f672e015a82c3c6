using System;
using UnityEngine;

// A construction near the player, as the HUD's construction indicators show it
public class ConstructionData
{
	// The indicator sprite's phase
	public enum ConstructionTypes
	{
		ANVIL = 0,
		CAMPFIRE,
		FIREPLACE,
		FUMATORY,
		POT_STILL,
		SANCTUARY,
		SPAWNER_CONSTRUCT,
		STOVE,
		TRAP,
		TURRET,
		WAREHOUSE,
		WORKBENCH,
		METAL_WORKBENCH,
		LAB_BENCH
	}

	public Transform Trans;
	public float SquareDistanceToPlayer;
	public ConstructionTypes Type;
	public bool IsActive;

	public ConstructionData(Transform trans, float squareDistanceToPlayer, ConstructionTypes type, bool isActive)
	{
		Trans = trans;
		SquareDistanceToPlayer = squareDistanceToPlayer;
		Type = type;
		IsActive = isActive;
	}

	// The colour of the recipe type that the construction crafts
	public Color GetArrowColor()
	{
		RecipeData.Types recipeType;
		return Enum.TryParse(Type.ToString(), out recipeType) ? RecipeData.GetColor(recipeType) : Color.white;
	}
}
