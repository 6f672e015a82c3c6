// Stands in for NGUI: UIPanel, a group of widgets that keeps its depth, alpha and clipping and draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
	public bool widgetsAreStatic;

	// The clipping rectangle: centre x, y and size z, w.
	public Vector4 baseClipRegion;
	public Vector2 clipSoftness;

	[SerializeField] float mAlpha = 1f;

	public override float alpha
	{
		get => mAlpha;
		set => mAlpha = Mathf.Clamp01(value);
	}

	// Nothing scrolls the clipping here, so the final region is the base one.
	public Vector4 finalClipRegion => baseClipRegion;
}
