// Stands in for NGUI: UIProgressBar, a bar that keeps its value and draws nothing.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	// The game's addition: the phases of a bar's sprite.
	public static class Bar
	{
		public enum BarPhases { Level1, Level2 }
	}

	[SerializeField] float mValue;

	public float value
	{
		get => mValue;
		set => mValue = Mathf.Clamp01(value);
	}
}
