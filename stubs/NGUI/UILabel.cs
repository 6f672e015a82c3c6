// Stands in for NGUI: UILabel, a widget that keeps its text and font settings and draws nothing.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	// NGUI's colour markup ("[ff0000]", "[-]"), which takes no room when printed.
	static readonly Regex Markup = new Regex(@"\[([0-9a-fA-F]{6}|-)\]");

	[SerializeField] string mText = "";

	public int fontSize = 16;
	public Color effectColor = Color.black;

	// The game's additions: the font alias (a UIFontAlias) that styles the label, cleared when the code
	// styles it itself, and a callback for each change of the text.
	public UnityEngine.Object Alias { get; set; }
	public Action OnTextChanged;

	public string text
	{
		get => mText;
		set
		{
			if (value == null) value = ""; // as NGUI's: a null text clears the label
			if (mText == value) return;
			mText = value;
			if (OnTextChanged != null) OnTextChanged();
		}
	}

	// The size of the printed text, measured with glyphs half as wide as the font is high.
	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(mText)) return Vector2.zero;
			string[] lines = Markup.Replace(mText, "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
		}
	}
}
