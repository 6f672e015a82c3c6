// The touch gestures that move and turn the player; blocked while a window, a death or a flashback holds the screen.
public static class FPSGestures
{
	/// <summary>
	/// Static, so it outlives scenes. Knock-down, QTE and death code set it, in both directions.
	/// </summary>
	public static bool AreGesturesBlocked;
}
