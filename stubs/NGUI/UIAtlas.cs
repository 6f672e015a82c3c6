// Stands in for NGUI: UIAtlas, the material and texture that sprites are cut from.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;

	public Texture texture => spriteMaterial != null ? spriteMaterial.mainTexture : null;
}
