// Stands in for NGUI: UISprite, a widget that keeps its sprite settings and draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced }

	public enum Flip { Nothing, Horizontally }

	public string spriteName;
	public Type type;
	public float fillAmount = 1f;

	// The game's additions: the sprite's flipping, and the angle an indicator was placed at.
	public Flip FlippingType;
	public float OriginalAngle;

	// No atlas art here, so no sprite borders to keep a sliced sprite from shrinking.
	public int minWidth => 0;

	public bool IsLeftMostPivot => pivot == Pivot.Left;

	public bool IsRightMostPivot => pivot == Pivot.Right;

	public bool IsCenteredPivot => pivot == Pivot.Center;

	// Puts the sprite on whole pixels.
	public void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
}
