using UnityEngine;

/// <summary>
/// A label style that a button state names (LabelData.Aliases): the font size and colours it gives the label.
/// </summary>
public class UIFontAlias : MonoBehaviour
{
	public int FontSize = 16;
	public Color Color = Color.white;
	public Color EffectColor = Color.black;

	public void ApplyToLabel(UILabel label)
	{
		label.fontSize = FontSize;
		label.color = Color;
		label.effectColor = EffectColor;
		label.Alias = this;
	}
}
