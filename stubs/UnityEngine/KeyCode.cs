// Stands in for the Unity engine: KeyCode (with Unity's numbers, which saves hold) and TouchPhase.
namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Quote = 39,
		Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, Question = 63, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		PageUp = 280, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11,
		CapsLock = 301, ScrollLock,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
		LeftWindows = 311, RightWindows,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase
	{
		/// <summary>
		/// Unity's TouchPhase also has Stationary = 2 and Canceled = 4, which this stub lacks.
		/// </summary>
		Began = 0, Moved = 1, Ended = 3
	}
}
