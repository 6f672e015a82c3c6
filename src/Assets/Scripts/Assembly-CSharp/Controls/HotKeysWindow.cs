/*
 * Lists every configurable hot key from the global settings and lets the player rebind one of
 * them. OnStartReconfiguration stores the entry to rebind, blocks other UI input and shows the
 * prompt. Update then polls the keyboard until a key goes down, assigns that key, swaps any
 * clashing entry onto the previous key, and finishReconfiguration restores the UI and redraws the
 * rows. Escape cancels without changing the binding. Reset replaces the whole settings object and
 * rebuilds the list.
 */
using UnityEngine;

public class HotKeysWindow : UIWindow
{
	public UISprite TableHeader;

	public UISprite TableBackground;

	public UILabel ReconfigurationModeLabel;

	public UILabel ActionsHeaderLabel;

	public UILabel HotKeysHeaderLabel;

	public UICustomButton ResetHotKeysButton;

	public UIListView HotKeysListView;

	private BoxCollider2D BoxCollision;

	private UIList<UIHotKey, HotKeysListConfigurator> hotKeysList;

	private HotKeyData hotKeyListeningData;

	public static HotKeysWindow Instance { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		ReconfigurationModeLabel.text = Locale.Instance.Get("UI/HotKeys/HotKeyRequest");
		// Phase is 0 when a game menu exists and 1 otherwise, matching the MENU and WRAPPER values
		// of HeaderLabelPhases.
		ActionsHeaderLabel.Phase = ((!(UIGameMenu.Instance != null)) ? 1 : 0);
		HotKeysHeaderLabel.Phase = ((!(UIGameMenu.Instance != null)) ? 1 : 0);
		ActionsHeaderLabel.text = Locale.Instance.Get("UI/HotKeys/ActionsHeader");
		HotKeysHeaderLabel.text = Locale.Instance.Get("UI/HotKeys/HotKeysHeader");
		ReconfigurationModeLabel.Visible = false;
		Instance = this;
	}

	protected virtual void Start()
	{
		if (UIGameMenu.Instance != null)
		{
			TableHeader.Visible = false;
			TableBackground.Visible = false;
		}
		if (GlobalPlayerData.S.GameLanguage == Locale.Languages.FRENCH)
		{
			float num = 50f;
			// The collider and the sprite grow by the same 50 units so the clickable area stays
			// the size of what is drawn.
			ResetHotKeysButton.ChangeCollisionWidth(ResetHotKeysButton.BoxCollision.size.x + num);
			UISprite sprite = ResetHotKeysButton.GetSprite();
			sprite.width += (int)num;
		}
		ResetHotKeysButton.Text = Locale.Instance.Get("UI/HotKeys/ResetHotKeys");
		ResetHotKeysButton.onClickAction = onResetHotKeysButtonClick;
		hotKeysList = new UIList<UIHotKey, HotKeysListConfigurator>(HotKeysListView);
		fillHotKeysList();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	// While a row listens (OnStartReconfiguration), the next key pressed becomes its hot key; Escape cancels.
	protected override void Update()
	{
		base.Update();
		if (hotKeyListeningData == null)
		{
			return;
		}
		// Escape is checked before the key scan and returns early, so the Escape code is never
		// assigned as a binding here.
		if (Input.GetKeyDown(GlobalPlayerData.S.HotKeySettings.Escape.Code))
		{
			finishReconfiguration(true);
			return;
		}
		// Every KeyCode is tested each frame; if several go down in one frame, the first in enum
		// order wins.
		foreach (KeyCode code in System.Enum.GetValues(typeof(KeyCode)))
		{
			if (Input.GetKeyDown(code))
			{
				KeyCode oldCode = hotKeyListeningData.Code;
				hotKeyListeningData.Code = code;
				// Example: Jump is on Space and Crouch is on C; rebinding Crouch to Space moves
				// Jump to C, so no two entries end up sharing a key.
				solveHotKeyConflicts(hotKeyListeningData, oldCode);
				finishReconfiguration(false);
				return;
			}
		}
	}

	private void fillHotKeysList()
	{
		hotKeysList.ResetScrolling();
		// The list stays locked while it is cleared and refilled, and unlocks after the last row
		// is added.
		hotKeysList.IsLocked = true;
		hotKeysList.Clear();
		HotKeySettingsData hotKeySettings = GlobalPlayerData.S.HotKeySettings;
		for (int i = 0; i < hotKeySettings.ConfigurableKeysList.Count; i++)
		{
			addHotKeyInfo(hotKeySettings.ConfigurableKeysList[i]);
		}
		hotKeysList.IsLocked = false;
	}

	private void addHotKeyInfo(HotKeyData data)
	{
		HotKeysListConfigurator hotKeysListConfigurator = new HotKeysListConfigurator();
		// The HotKeyData reference itself is the row's identity.
		hotKeysListConfigurator.UniqueID = data;
		hotKeysListConfigurator.Data = data;
		hotKeysList.Add(hotKeysListConfigurator);
	}

	public void OnStartReconfiguration(HotKeyData data)
	{
		UI.IsInputBlocked = true;
		ReconfigurationModeLabel.Visible = true;
		ResetHotKeysButton.Visible = false;
		hotKeyListeningData = data;
	}

	private void solveHotKeyConflicts(HotKeyData modifiedData, KeyCode oldCode)
	{
		HotKeySettingsData hotKeySettings = GlobalPlayerData.S.HotKeySettings;
		for (int i = 0; i < hotKeySettings.ConfigurableKeysList.Count; i++)
		{
			HotKeyData hotKeyData = hotKeySettings.ConfigurableKeysList[i];
			// The reference test skips the entry being edited, so only other entries on the new
			// key are moved.
			if (hotKeyData != modifiedData && hotKeyData.Code == modifiedData.Code)
			{
				hotKeyData.Code = oldCode;
			}
		}
	}

	private void finishReconfiguration(bool bCancelled)
	{
		UI.IsInputBlocked = false;
		ReconfigurationModeLabel.Visible = false;
		ResetHotKeysButton.Visible = true;
		if (bCancelled)
		{
			// Only a cancel reports the Escape press to the game menu and FPSPlayer, when they
			// exist.
			if (UIGameMenu.Instance != null)
			{
				UIGameMenu.Instance.OnSplashScreenClosedViaHotKey();
			}
			if (FPSPlayer.Instance != null)
			{
				FPSPlayer.Instance.IncreaseEscapeHotKeyEnableTime();
			}
		}
		hotKeyListeningData = null;
		// Rows are redrawn so that both the edited entry and any swapped entry show their new
		// keys.
		hotKeysList.UpdateItems();
	}

	private void onResetHotKeysButtonClick(UICustomButton button)
	{
		// fillHotKeysList reads the settings again, so the rows are rebuilt from the new object.
		GlobalPlayerData.S.HotKeySettings = new HotKeySettingsData();
		fillHotKeysList();
	}

	private enum HeaderLabelPhases
	{
		MENU = 0,
		WRAPPER = 1
	}
}
