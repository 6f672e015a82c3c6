/*
 * Builds and runs the PC pause menu. AddToScene creates the prefab and stores it in Instance.
 * Awake hides HUD panels and the global hilight texture, then adds one check button per menu entry
 * with its enabled flag and indicator count, and Start lays the buttons out. Pressing a button
 * unchecks it at once and opens the matching window, or destroys the menu for RETURN; OnDestroy
 * then restores what Awake hid. RefreshHotKeys and RefreshIndicators revisit the stored buttons by
 * the WindowTypes kept in each button's UserData.
 */
using System;
using UnityEngine;

/// <summary>
/// Controls game action panel appears on Escape key.
/// </summary>
public class IngameMenuController : CachedMonoBehaviour
{
	/// <summary>
	/// Represents all available pause menu window types.
	/// </summary>
	enum WindowTypes
	{
		/// <summary>
		/// Declaration order is the button order, since Awake walks the values by integer from
		/// zero.
		/// </summary>
		RETURN,
		TASKS_WINDOW,
		INVENTORY_WINDOW,
		SHOP_WINDOW,
		MAP_WINDOW,
		SKILLS_WINDOW,
		SETTINGS_WINDOW,
		CONTROLS_WINDOW,
		MENU,
		/// <summary>
		/// Count sentinel: the Awake loop stops before it, so it never gets a button.
		/// </summary>
		WINDOW_TYPES_COUNT
	}

	/// <summary>
	/// Global instance.
	/// </summary>
	public static IngameMenuController Instance { get; private set; }

	public UIControlsGroup MenuButtonsGroup;
	public UITexture BackgroundTexture;
	public UISprite Hilight;
	public UILabel HeaderLabel;

	public GameObject MenuButtonPrefab;

	BoxCollider2D BoxCollision;
	
	/// <summary>
	/// Every created button, kept so the Refresh methods can rewrite text and indicators later.
	/// </summary>
	BetterList<UICheckButton> menuButtonsList = new BetterList<UICheckButton>();

	/// <summary>
	/// Adds instance of pause menu, locates to the scene.
	/// </summary>
	public static void AddToScene()
	{
		// Parented under the first UI camera's object; OnDestroy sets Instance back to null.
		Instance = UI.AddUIObject<IngameMenuController>(UICamera.list[0].CachedGameObject, "UI/Global/IngameMenuController_PC");
	}

	void Awake()
	{
		// Hides the HUD buttons and both 3D label panels while the menu is open; OnDestroy passes
		// true to show them again.
		setHUDPanelsState(false);
		
		HeaderLabel.text = Locale.Instance.Get("UI/Global/Pause");

		if (UIHilight.Instance != null)
		{
			// Hilight will be hidden externally
			UIHilight.Instance.DynamicTexture.Visible = false;
		}
		
		// Each entry starts enabled with no indicator; only the inventory, shop and skills cases
		// change that.
		for (int i = 0; i < (int)WindowTypes.WINDOW_TYPES_COUNT; i++)
		{
			WindowTypes windowType = (WindowTypes)i;
			bool bAllow = true;
			int indicatorCount = 0;
			
			switch (windowType)
			{
				case WindowTypes.INVENTORY_WINDOW:
				{
					// Inventory is offered only when the HUD exists and its inventory button is
					// both visible and clickable.
					bAllow = HUD.Instance != null && HUD.Instance.InventoryButton.Visible && HUD.Instance.InventoryButton.IsClickable;
				}
				break;

				case WindowTypes.SHOP_WINDOW:
				{
					// Shop is enabled outside tutorial story mode, or once the tutorial is over,
					// or once the configured quest task is completed.
					bAllow = !GlobalPlayerData.S.IsTutorialStoryMode() || GameClient.player.PlayerData.IsTutorialOver || GameClient.player.PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockCraft);

					if (bAllow)
					{
						// Counted only when enabled, because configureMenuButton ignores the count
						// for a disabled entry.
						indicatorCount = RecipesManager.S.GetNewRecipesCount();
					}
				}
				break;

				case WindowTypes.SKILLS_WINDOW:
				{
					bAllow = !GlobalPlayerData.S.IsTutorialStoryMode() || GameClient.player.PlayerData.IsTutorialOver || GameClient.player.PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockSkills);

					if (bAllow)
					{
						indicatorCount = Useful.GetAvailableSkillsCount();
					}
				}
				break;
			}

			addMenuItem(windowType, bAllow, indicatorCount);
		}

		UI.AspectRatios currentRatio = UI.GetAspectRatio();
		UI.ConfigureBackgroundTexture(BackgroundTexture, currentRatio);

		// Any aspect ratio other than 16:10 or 16:9 keeps the 4:3 image.
		string imagePath = "Background_4_3";

		switch (currentRatio)
		{
			case UI.AspectRatios.ASPECT_RATIO_16_10:
			{
				imagePath = "Background_16_10";
			}
			break;
			
			case UI.AspectRatios.ASPECT_RATIO_16_9:
			{
				imagePath = "Background_16_9";
			}
			break;
		}

		UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + imagePath);

		// Inital hilight size
		Hilight.width = UIRoot.Root.activeWidth;
		// The hilight covers the whole active root area.
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		// The collider is resized to that same full-screen size.
		UI.ResizeBoxCollider(BoxCollision, this.Hilight.width, this.Hilight.height);
	}

	void OnDestroy()
	{
		setHUDPanelsState(true);

		UITexturesManager.Unload(BackgroundTexture);

		// Unchecks the HUD pause button so it no longer shows as pressed once the menu is gone.
		if (HUD.Instance != null)
		{
			HUD.Instance.PauseButton.IsChecked = false;
		}

		if (UIHilight.Instance != null)
		{
			// Hilight shown back
			UIHilight.Instance.DynamicTexture.Visible = true;
		}

		// Cleared so later callers see no menu and AddToScene can create a fresh one.
		Instance = null;
	}
	
	/// <summary>
	/// Adds simple menu item.
	/// </summary>
	/// <param name="windowType">Window type to open.</param>
	/// <param name="bAllow">Enabled or disabled?</param>
	/// <param name="indicatorCount">Action count that awaits player reaction.</param>
	void addMenuItem(WindowTypes windowType, bool bAllow, int indicatorCount)
	{
		// Item instantiation
		UICheckButton menuButton = UI.AddUIObject<UICheckButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);

		configureMenuButton(menuButton, windowType, bAllow, indicatorCount);

		// The entry type is stored here and cast back in onMenuButtonCheck and both Refresh
		// methods.
		menuButton.UserData = windowType;
		menuButton.onCheckAction = onMenuButtonCheck;
		menuButtonsList.Add(menuButton);
	}

	/// <summary>
	/// Configures common menu button.
	/// </summary>
	/// <param name="menuButton">Button to be adjusted.</param>
	/// <param name="windowType">Menu item type.</param>
	/// <param name="bAllow">Enabled or disabled?</param>
	/// <param name="indicatorCount">Action count that awaits player reaction.</param>
	void configureMenuButton(UICheckButton menuButton, WindowTypes windowType, bool bAllow, int indicatorCount)
	{
		// With or without indicator?
		if (bAllow && indicatorCount > 0)
		{
			// Phase 2 is the look with a count badge; sprite 2 and label 1 are the badge, label 0
			// the caption.
			menuButton.Phase = 2;
			UISprite indicator = menuButton.GetSprite(2);
			UILabel indicatorLabel = menuButton.GetLabel(1);
			UILabel captionLabel = menuButton.GetLabel(0);

			// Caption can be changed by window type, so some offset is necessary
			float offset = indicatorLabel.cachedTransform.localPosition.x - captionLabel.cachedTransform.localPosition.x - captionLabel.printedSize.x;

			// Should wait for any other changes
			menuButton.Text = getWindowTypeText(windowType);

			// The gap is measured with the old caption text, then kept with the new one. Example:
			// caption at x=10, 100 wide, badge at 130 gives an offset of 20; if the new caption is
			// 150 wide, the badge moves to 10+150+20=180.
			float newX = captionLabel.cachedTransform.localPosition.x + captionLabel.printedSize.x + offset;

			UI.RepositionX(indicator, newX);
			UI.RepositionX(indicatorLabel, newX);

			indicatorLabel.text = indicatorCount.ToString();
		}
		else
		{
			// Without a badge, phase 0 is used and any overlay text is cleared.
			menuButton.Phase = 0;
			menuButton.Text = getWindowTypeText(windowType);
			menuButton.OverlayText = string.Empty;
		}

		// Set last in both branches; RefreshIndicators reads it back as the enabled flag, so a
		// disabled entry stays disabled.
		menuButton.IsDisabled = !bAllow;
	}
	
	/// <summary>
	/// Gets text displayed on menu entry button.
	/// </summary>
	string getWindowTypeText(WindowTypes windowType)
	{
		string resultString = string.Empty;
		HotKeySettingsData hotKeySettings = GlobalPlayerData.S.HotKeySettings;
		// Zero means no hotkey, so no suffix; only inventory, map, shop and tasks set one from the
		// player's hotkey settings.
		KeyCode hotKey = (KeyCode)0;

		switch (windowType)
		{
			case WindowTypes.CONTROLS_WINDOW:
			{
				resultString = "UI/Controls";
			}
			break;

			case WindowTypes.INVENTORY_WINDOW:
			{
				resultString = "UI/IngameMenu/InventoryWindow";
				hotKey = hotKeySettings.OpenInventoryWindow.Code;
			}
			break;

			case WindowTypes.MAP_WINDOW:
			{
				resultString = "UI/IngameMenu/MapWindow";
				hotKey = hotKeySettings.OpenMapWindow.Code;
			}
			break;
			
			case WindowTypes.MENU:
			{
				// Return to main menu
				resultString = "UI/Settings/ReturnToMenu";
			}
			break;
			
			case WindowTypes.RETURN:
			{
				resultString = "UI/GameMenu/Back";
			}
			break;

			case WindowTypes.SETTINGS_WINDOW:
			{
				resultString = "UI/IngameMenu/SettingsWindow";
			}
			break;

			case WindowTypes.SHOP_WINDOW:
			{
				resultString = "UI/Recipe";
				hotKey = hotKeySettings.OpenCraftWindow.Code;
			}
			break;

			case WindowTypes.SKILLS_WINDOW:
			{
				resultString = "UI/IngameMenu/SkillsWindow";
			}
			break;

			case WindowTypes.TASKS_WINDOW:
			{
				resultString = "UI/IngameMenu/TasksWindow";
				hotKey = hotKeySettings.OpenTasksWindow.Code;
			}
			break;
		}
		
		string buttonString = Locale.Instance.Get(resultString);

		if (hotKey != (KeyCode)0)
		{
			// Appends the localized key name in parentheses after the localized caption.
			buttonString += " (" + UI.LocalizeHotKey(hotKey) + ")";
		}

		return buttonString;
	}

	void Start()
	{
		// Run in Start so all buttons added in Awake exist before the group lays them out.
		MenuButtonsGroup.Reposition();
	}
	
	/// <summary>
	/// Called manually from outside to refresh hot keys.
	/// </summary>
	public void RefreshHotKeys()
	{
		for (int i = 0; i < menuButtonsList.size; i++)
		{
			UICheckButton menuButton = menuButtonsList[i];
			WindowTypes windowType = (WindowTypes)(int)menuButton.UserData;
			
			menuButton.Text = getWindowTypeText(windowType);
		}
	}

	/// <summary>
	/// Called manually from outside to refresh quests amount.
	/// </summary>
	public void RefreshIndicators()
	{
		for (int i = 0; i < menuButtonsList.size; i++)
		{
			UICheckButton menuButton = menuButtonsList[i];
			WindowTypes windowType = (WindowTypes)(int)menuButton.UserData;
			
			// Only shop and skills entries carry counts; their enabled state is kept as it is.
			if (windowType == WindowTypes.SHOP_WINDOW)
			{
				configureMenuButton(menuButton, windowType, !menuButton.IsDisabled, RecipesManager.S.GetNewRecipesCount());
			}
			else if (windowType == WindowTypes.SKILLS_WINDOW)
			{
				configureMenuButton(menuButton, windowType, !menuButton.IsDisabled, Useful.GetAvailableSkillsCount());
			}
		}
	}

	void setHUDPanelsState(bool bAllow)
	{
		HUD hud = HUD.Instance;
		
		if (hud != null)
		{
			if (hud.ButtonsPanel != null)
			{
				hud.ButtonsPanel.cachedGameObject.SetActive(bAllow);
			}

			if (hud.ThreeDimensionalLabelsPanel != null)
			{
				hud.ThreeDimensionalLabelsPanel.cachedGameObject.SetActive(bAllow);
			}
			
			if (hud.TopMostThreeDimensionalLabelsPanel != null)
			{
				hud.TopMostThreeDimensionalLabelsPanel.cachedGameObject.SetActive(bAllow);
			}
		}
	}

	/// <summary>
	/// Updates button action.
	/// </summary>
	void onMenuButtonCheck(UICheckButton button)
	{
		// Unchecking first makes the entry behave as a push button, so the same entry can be
		// chosen again.
		if (button.IsChecked)
		{
			button.IsChecked = false;
			WindowTypes windowType = (WindowTypes)(int)button.UserData;

			openWindow(windowType);
		}
	}

	void openWindow(WindowTypes windowType)
	{
		switch (windowType)
		{
			case WindowTypes.CONTROLS_WINDOW:
			{
				UIWindowsManager.OpenWindow<HotKeysWindowWrapper_PC>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			}
			break;

			case WindowTypes.INVENTORY_WINDOW:
			{
				// Inventory and shop open by checking the matching HUD toggle buttons rather than
				// opening a window here.
				HUD.Instance.InventoryButton.IsChecked = true;
			}
			break;

			case WindowTypes.MAP_WINDOW:
			{
				HUD.Instance.OpenMiniMapWindow();
			}
			break;
			
			case WindowTypes.RETURN:
			{
				// Destroying the menu runs OnDestroy, which restores the HUD panels and the
				// hilight.
				Destroy(CachedGameObject);
			}
			break;

			case WindowTypes.SHOP_WINDOW:
			{
				HUD.Instance.StoreButton.IsChecked = true;
			}
			break;
			
			case WindowTypes.MENU:
			{
				UI.ShowReturnToMenuConfirmation();
			}
			break;
			
			case WindowTypes.SETTINGS_WINDOW:
			{
				UIWindowsManager.OpenWindow<MenuSettingsWindowWrapper_PC>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			}
			break;

			case WindowTypes.SKILLS_WINDOW:
			{
				UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			}
			break;

			case WindowTypes.TASKS_WINDOW:
			{
				HUD.Instance.OpenTasksWindow();
			}
			break;
		}
	}
}
