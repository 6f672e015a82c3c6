// Stands in for the Unity engine: SystemInfo, the machine's description (a PC with a common graphics card).
namespace UnityEngine
{
	public static class SystemInfo
	{
		// The PCI device id of an NVIDIA GeForce GTX 1060 6GB.
		public static int graphicsDeviceID => 0x1C03;
	}
}
