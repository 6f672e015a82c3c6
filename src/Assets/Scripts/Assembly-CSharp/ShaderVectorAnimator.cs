/*
 * Writes the Vector field into the animated shader property.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderVectorAnimator : ShaderAnimator
{
	public Vector4 Vector;

	protected override void fillPropertyBlock (MaterialPropertyBlock propertyBlock)
	{
		propertyBlock.AddVector (shaderPropertyID, Vector);
	}
}
