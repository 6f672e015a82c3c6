/*
 * Lays out the UIControl children of its transform in a grid, in the editor as well as at runtime.
 * Reposition can rebuild the control list from the direct children in sibling order. It counts the
 * visible controls and takes the cell size from the box collider of the last visible one. It then
 * places each visible control with UI.RepositionXY, stepping along x and wrapping to a new row by
 * the collider height plus padding.
 */
using UnityEngine;

/// <summary>
/// This class is used to reposition the child controls
/// </summary>
[AddComponentMenu("NGUI/Custom/ControlsGroup")]
[ExecuteInEditMode]
public class UIControlsGroup : UIWidgetContainer
{
	/// <summary>
	/// Alignment type.
	/// </summary>
	public enum Alignment
	{
		CENTER,
        LEFT,
        RIGHT
	}
	
    public enum VerticalAlignment
    {
        TOP,
        BOTTOM
    }

	public Alignment alignment = Alignment.CENTER;
	public VerticalAlignment verticalAlignment = VerticalAlignment.TOP;
	public bool IsHorizontal = true;
	
	public int Rows = 1;
	public int Columns = -1;
	
	public Vector2 Padding = Vector2.zero;

	protected float xStart;
	protected float dx;
	
	private BetterList<UIControl> controlsList = new BetterList<UIControl>();
	private GameObject cachedGameObject;
	private Transform cachedTransform;

	public GameObject CachedGameObject { get { if (cachedGameObject == null) cachedGameObject = gameObject; return cachedGameObject; } }

	public Transform CachedTransform { get { if (cachedTransform == null) cachedTransform = transform; return cachedTransform; } }

	public void Reposition(bool bUpdateControlsList = true)
	{
		if (bUpdateControlsList)
		{
			controlsList.Clear();
			
			// Update controls in group without sorting them.
			for (int i = 0; i < CachedTransform.childCount; i++)
			{
				UIControl control = CachedTransform.GetChild(i).GetComponent<UIControl>();
				if (control != null)
				{
					controlsList.Add(control);
				}
			}
		}

		// Calculate the number of visible controls.
		int lastVisibleControlIndex = 0;
		int visibleControlsCount = 0;
		for (int i = 0; i < controlsList.size; i++)
		{
			if (controlsList[i].Visible)
			{
				visibleControlsCount++;
				lastVisibleControlIndex = i;
			}
		}
		
		// Holds the index of the last cell in a row, one less than the row length: with Rows 3 and
		// 7 visible controls, ceil(7/3)-1 = 2, giving three per row; with Rows 1 all visible
		// controls share one row.
		int nbRows = Rows > 1 ? Mathf.CeilToInt((float)visibleControlsCount / (float)Rows) - 1 : visibleControlsCount - 1;
		// Every cell is given this size; with nothing visible index 0 is used, and a missing
		// collider gives zero size, so all controls land on the start point.
		Vector2 controlSize = (controlsList.size > 0) && (controlsList[lastVisibleControlIndex].BoxCollision != null) ? controlsList[lastVisibleControlIndex].BoxCollision.size : Vector2.zero;
		dx = controlSize.x;

		switch (alignment)
		{
			case Alignment.CENTER :
				// Centres the row: with dx 100, Padding.x 10 and nbRows 2, the width is 3*100 +
				// 2*10 = 320, so xStart is -160. Vertical layouts keep x at 0.
				xStart = IsHorizontal ? -Mathf.Round(0.5f * ((nbRows + 1) * dx + nbRows * Padding.x)) : 0.0f ;
				break;
				
			case Alignment.LEFT :
				xStart = IsHorizontal ? 0.0f : Mathf.Round(dx * 0.5f);
				break;
				
			case Alignment.RIGHT :
				xStart = IsHorizontal ? Mathf.Round((nbRows + 1) * dx + nbRows * Padding.x) : -Mathf.Round(dx * 0.5f);
				break;
		}

		float curX = xStart;
		float y = 0;
		
		int curColumn = 0;
		int maxColumns = nbRows;
		// For horizontal layouts Columns overrides the wrap point derived from Rows; -1 keeps the
		// derived one.
		if (IsHorizontal && Columns != -1)
		{
			maxColumns = Columns - 1;
		}

		for (int i = 0; i < controlsList.size; i++)
		{
			UIControl control = controlsList[i];

            if (!control.Visible)
			{
				continue;
			}

			UI.RepositionXY(control, curX, y, false);

			// Vertical layouts start a new line after every control; TOP grows downwards in
			// negative y, BOTTOM upwards.
			if (curColumn >= maxColumns || !IsHorizontal)
			{
				curColumn = 0;
				if (verticalAlignment == VerticalAlignment.TOP)
				{
					y -= controlSize.y + Padding.y;
				}
				else
				{
					y += controlSize.y + Padding.y;
				}

				curX = xStart;
			}
			else
			{
				if (alignment == Alignment.RIGHT)
				{
					curX -= controlSize.x + Padding.x;
				}
				else
				{
					curX += controlSize.x + Padding.x;
				}

				curColumn++;
			}
		}
	}
}
