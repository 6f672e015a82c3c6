// Stands in for the Unity engine: WaitForSeconds, a coroutine pause in scaled game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
}
