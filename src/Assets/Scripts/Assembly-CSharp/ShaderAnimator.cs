/*
 * Each frame while the linked Animation is playing, one shader property on a MeshRenderer is
 * written through a MaterialPropertyBlock. Subclasses fill the block with the value to write. The
 * renderer and Animation are found at Awake if not assigned, and the property name is resolved to
 * an ID once.
 */
using UnityEngine;

public abstract class ShaderAnimator : MonoBehaviour
{
	public Animation Anima;
	public MeshRenderer Owner;
	public string ShaderPropertyName;
	private MaterialPropertyBlock propertyBlock;
	protected int shaderPropertyID;
	
	protected abstract void fillPropertyBlock (MaterialPropertyBlock propertyBlock);
	
	private void Awake ()
	{
		initialize ();
	}
	
	private void initialize ()
	{
		if (Owner == null)
			Owner = GetComponent<MeshRenderer> ();
		// The Animation is looked up on the renderer's object first, then on this object.
		if (Anima == null) {
			if (Owner != null)
				Anima = Owner.GetComponent<Animation> ();
			if (Anima == null)
				Anima = GetComponent<Animation> ();
		}
		shaderPropertyID = Shader.PropertyToID (ShaderPropertyName);
		propertyBlock = new MaterialPropertyBlock ();
	}
	
	private void Update ()
	{
		if (isAnimationBeingPlayed ()) {
			// The block is cleared and refilled each frame so only the subclass's current value is
			// applied.
			propertyBlock.Clear ();
			fillPropertyBlock (propertyBlock);
			Owner.SetPropertyBlock (propertyBlock);
		}
	}
	
	private bool isAnimationBeingPlayed ()
	{
		// Nothing is written while the animation is stopped or no property name is set.
		if (Anima == null || !Anima.isPlaying || ShaderPropertyName.Length == 0)
			return false;
		return true;
	}
}
