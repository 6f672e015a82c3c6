// Stands in for the Unity engine: Texture, an image's sampling settings (nothing is drawn).
namespace UnityEngine
{
	public class Texture : Object
	{
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}
}
