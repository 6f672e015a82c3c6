/*
 * Writes the Color field into the animated shader property.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderColorAnimator : ShaderAnimator
{
	public Color Color;
	
	protected override void fillPropertyBlock (MaterialPropertyBlock propertyBlock)
	{
		propertyBlock.AddColor (shaderPropertyID, Color);
	}
}
