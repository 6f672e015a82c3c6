/*
 * Writes the FloatValue field into the animated shader property.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderFloatAnimator : ShaderAnimator
{
	public float FloatValue;
	
	protected override void fillPropertyBlock (MaterialPropertyBlock propertyBlock)
	{
		propertyBlock.AddFloat (shaderPropertyID, FloatValue);
	}
}
