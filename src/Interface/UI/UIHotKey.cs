using UnityEngine;

/// <summary>
/// Container for simple key:value controls to be linked via the inspector.
/// </summary>
public class UIHotKey : UIControl
{
	private enum TitlePhases
	{
		MENU,
		WRAPPER
	}

	public UILabel TitleLabel;
	public UILabel HotKeyLabel;
	public UISprite Separator;

	private HotKeyData data;

	/// <summary>
	/// Sets the visibility.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible == value)
			{
				return;
			}
			bVisible = value;

			TitleLabel.Visible = bVisible;
			HotKeyLabel.Visible = bVisible;
			Separator.Visible = bVisible;

			BoxCollider2D bc = BoxCollision;
			bc.enabled = bVisible;

			onVisibilityChange();
		}
	}

	/// <summary>
	/// The current hot key.
	/// </summary>
	public HotKeyData Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;

			// The title phase depends on whether the game menu exists: MENU when
			// UIGameMenu.Instance is present, WRAPPER otherwise. Data must be non-null, since Key
			// and Code are read.
			TitleLabel.Phase = UIGameMenu.Instance != null ? (int)TitlePhases.MENU : (int)TitlePhases.WRAPPER;
			TitleLabel.text = Locale.Instance.Get("HotKeys/" + data.Key);
			HotKeyLabel.text = UI.LocalizeHotKey(data.Code);
		}
	}

	public override void onClick()
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}
		// Only a left click starts reconfiguration. The placeholder text stays shown while the
		// window waits for a new key.
		HotKeyLabel.text = Locale.Instance.Get("UI/HotKeys/NoHotKey");
		HotKeysWindow.Instance.OnStartReconfiguration(data);
	}
}
