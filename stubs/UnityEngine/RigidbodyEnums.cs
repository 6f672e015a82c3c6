// Stands in for the Unity engine: the Rigidbody settings (constraints, force modes, collision detection, interpolation).
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	public enum CollisionDetectionMode
	{
		ContinuousDynamic = 2
	}

	public enum RigidbodyInterpolation
	{
		Extrapolate = 2
	}
}
