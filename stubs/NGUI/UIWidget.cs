// Stands in for NGUI: UIWidget, a rectangle of the interface that keeps its values and draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { Left, Center, Right }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;

	// The game's additions: a widget shows one of its phases, and is drawn only when visible.
	public int Phase;

	public bool Visible
	{
		get => enabled;
		set => enabled = value;
	}

	public override float alpha
	{
		get => color.a;
		set => color.a = value;
	}

	// The nearest panel holding this widget.
	public UIPanel panel
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null) return p;
			}
			return null;
		}
	}

	public void SetColor(float r, float g, float b, float a) => color = new Color(r, g, b, a);
}
