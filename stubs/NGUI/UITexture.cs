// Stands in for NGUI: UITexture, a widget that keeps its texture, material and shader and draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	// The game's addition: the index of a button's texture for each of its states.
	public static class States
	{
		public const int NORMAL = 0;
	}

	public Texture mainTexture;
	public Material material;
	public Shader shader;
}
