// Stands in for the Unity engine: TextAsset, a text or .bytes file from the Resources folder.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public byte[] bytes => m_Bytes;
	}
}
