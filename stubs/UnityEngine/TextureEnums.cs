// Stands in for the Unity engine: the texture enums TextureFormat, TextureWrapMode and FilterMode.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}
}
