// Stands in for NGUI: Localization, of which the game uses only the index of a button's label by text style.
public static class Localization
{
	public enum TextStyles { REGULAR }
}
