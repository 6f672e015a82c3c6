// Stands in for NGUI: NGUIText, the text helpers.
using UnityEngine;

public static class NGUIText
{
	// A colour as the "rrggbb" of NGUI's colour markup.
	public static string EncodeColor(Color c) =>
		Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f).ToString("X2") +
		Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f).ToString("X2") +
		Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f).ToString("X2");
}
