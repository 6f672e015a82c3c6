/*
 * A keypad for a digit code. Each button enters its 1-based digit, and the label shows the entered
 * digits followed by underscores up to the code length. A complete entry is checked against the
 * static Code: a wrong entry turns the label red and resets it after one second. A right entry
 * plays a sound, hands OnEnteredCorrectCode to the end of the close animation and closes the
 * window. Code, DoesPlayerKnowCode and DigitsWithScuffMark are read from static fields set before
 * opening.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CodeLockWindow : UIWindow
{
	public UISprite Background;
	public UISprite Hilight;
	public UILabel HeaderLabel;
	public UILabel CodeLabel;
	public UICustomButton[] Buttons;
	public UICustomButton CloseButton;

	public static string Code = string.Empty;
	public static bool DoesPlayerKnowCode;
	public static List<int> DigitsWithScuffMark;
	public static Action OnEnteredCorrectCode;

	private BoxCollider2D BoxCollision;
	private BetterList<int> enteredDigits = new BetterList<int>();
	/// <summary>
	/// 0 means no reset is pending; otherwise it is the real time at which the red wrong entry is
	/// cleared.
	/// </summary>
	private float codeResetTime;

	private enum DigitButtonPhases
	{
		DEFAULT,
		WITH_SCUFF_MARK,
	};


	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		HeaderLabel.text = Locale.Instance.Get("UI/CodeLockWindow/Header");

		CloseButton.onClickAction = onCloseButtonClick;
	}

	private void Start()
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			UICustomButton button = Buttons[i];
			// Button i carries digit i + 1, so the first button enters 1. Scuff marks are matched
			// by digit value, not by button index.
			bool bWithScuffMark = (DigitsWithScuffMark != null) && DigitsWithScuffMark.Contains(i + 1);
			button.Phase = bWithScuffMark ? (int)DigitButtonPhases.WITH_SCUFF_MARK : (int)DigitButtonPhases.DEFAULT;
			button.UserData = i + 1;
			button.Text = (i + 1).ToString();
			button.onClickAction = onCodeButtonClick;
		}

		resetCodeLabel();
	}


	protected override void Update()
	{
		base.Update();

		if ((codeResetTime != 0.0f) && (Time.realtimeSinceStartup >= codeResetTime))
		{
			resetCodeLabel();
			codeResetTime = 0.0f;
		}
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}


	private void resetCodeLabel()
	{
		string text = string.Empty;

		for (int i = 0; i < Code.Length; i++)
		{
			if (i > 0)
				text += " ";

			// A player who knows the code sees it as a dimmed hint, such as "4 2 7"; otherwise the
			// label shows "_ _ _".
			text += DoesPlayerKnowCode ? Code[i].ToString() : "_";
		}
		CodeLabel.text = text;
		CodeLabel.color = DoesPlayerKnowCode ? new Color(1.0f, 1.0f, 1.0f, 0.5f) : Color.white;
		enteredDigits.Clear();
	}

	private void onCodeButtonClick(UICustomButton button)
	{
		// A press during the one-second red display clears it at once, so the new digit starts a
		// fresh entry.
		if (codeResetTime != 0.0f)
		{
			codeResetTime = 0.0f;
			resetCodeLabel();
		}

		int digit = (int)button.UserData;
		enteredDigits.Add(digit);

		string text = string.Empty;

		for (int i = 0; i < Code.Length; i++)
		{
			if (i > 0)
				text += " ";

			text += (i < enteredDigits.size) ? enteredDigits[i].ToString() : "_";
		}
		CodeLabel.text = text;

		// Digits are compared only once the entry is as long as the code. For code "427", the
		// entry 4, 2, 8 fails at the third digit.
		if (enteredDigits.size >= Code.Length)
		{
			for (int i = 0; i < enteredDigits.size; i++)
			{
				int digitToCheck = enteredDigits[i];
				int digitOfCode = Int32.Parse(Code[i].ToString());

				if (digitToCheck != digitOfCode)
				{
					CodeLabel.color = Color.red;
					codeResetTime = Time.realtimeSinceStartup + 1.0f;
					NGUITools.PlaySound(UISounds.Instance.EnteredIncorrectCode);

					return;
				}
			}
			NGUITools.PlaySound(UISounds.Instance.EnteredCorrectCode);

			// Plain assignment replaces any pending end-of-animation handler with the success
			// callback.
			UIWindowsManager.OnAnimationsEnd = OnEnteredCorrectCode;
			Close(AnimationTypes.FADE_AND_SCALE);
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
