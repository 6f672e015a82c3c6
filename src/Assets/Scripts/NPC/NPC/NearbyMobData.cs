using UnityEngine;

// A mob near the player, as the HUD's mob indicators show it
public class NearbyMobData
{
	public Transform Trans;
	public MobState State;
	public float SquareDistance;
	public float EyeHeight;

	public NearbyMobData(Transform trans, MobState state, float squareDistance, float eyeHeight)
	{
		Trans = trans;
		State = state;
		SquareDistance = squareDistance;
		EyeHeight = eyeHeight;
	}
}
