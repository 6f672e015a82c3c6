// Stands in for the Unity engine: WrapMode, what a curve or animation does past its end (saved as a byte).
namespace UnityEngine
{
	/// <summary>
	/// Unity also has Default, Clamp, PingPong and ClampForever.
	/// </summary>
	public enum WrapMode
	{
		Once = 1,
		Loop = 2
	}
}
