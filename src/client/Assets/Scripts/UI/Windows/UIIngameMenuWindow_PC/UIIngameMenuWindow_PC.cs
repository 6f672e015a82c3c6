/*
 * Builds the PC pause menu. Awake adds one text check button per window type, loads a full-screen
 * background that matches the aspect ratio, and sizes the highlight and collider. Checking a
 * button unchecks it at once and then opens the matching HUD window or confirmation, or closes
 * this menu, so the buttons behave like push buttons. Closing also unchecks the HUD pause button,
 * and the background texture is released in OnDestroy.
 */
using System;
using UnityEngine;

public class UIIngameMenuWindow_PC : UIWindow
{
  public UIControlsGroup MenuButtonsGroup;
  public UITexture BackgroundTexture;
  public UISprite Hilight;

  public UILabel HeaderLabel;
  public GameObject MenuButtonPrefab;

  private BetterList<UICheckButton> menuButtonsList = new BetterList<UICheckButton>();
  private BoxCollider2D BoxCollision;

  protected override void Awake() {
    base.Awake();
    HeaderLabel.text = Locale.Instance.Get("UI/Global/Pause");

    // Runs from 0 to 7, so the buttons follow enum order: RETURN first and MENU last.
    for (Int32 i = 0; i < (Int32)WindowTypes.WINDOW_TYPES_COUNT; ++i) {
      addMenuItem((WindowTypes)i);
    }

    UI.AspectRatios aspectRatio = UI.GetAspectRatio();
    UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);

    // 4:3 is used for any aspect ratio other than 16:10 and 16:9.
    String textureName = "Background_4_3";
    switch (aspectRatio) {
      case UI.AspectRatios.ASPECT_RATIO_16_10: {
          textureName = "Background_16_10";
          break;
        }
      case UI.AspectRatios.ASPECT_RATIO_16_9: {
          textureName = "Background_16_9";
          break;
        }
    }

    // The path gets a "/PC/" prefix, for example "/PC/Background_16_9" on a 16:9 screen.
    UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + textureName);

    Hilight.width = UIRoot.Root.activeWidth;
    Hilight.height = UIRoot.Root.activeHeight;

    BoxCollision = GetComponent<BoxCollider2D>();
    UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
  }

  protected override void OnDestroy() {
    base.OnDestroy();
    UITexturesManager.Unload(BackgroundTexture);
  }

  private void addMenuItem(WindowTypes windowType) {
    UICheckButton button = UI.AddUIObject<UICheckButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);
    // A type without a case here keeps an empty locale key.
    String suffix = String.Empty;

    switch (windowType) {
      case WindowTypes.INVENTORY_WINDOW: {
          suffix = "UI/IngameMenu/InventoryWindow";
          break;
        }

      case WindowTypes.MAP_WINDOW: {
          suffix = "UI/IngameMenu/MapWindow";
          break;
        }

      case WindowTypes.MENU: {
          suffix = "UI/Settings/ReturnToMenu";
          break;
        }

      case WindowTypes.RETURN: {
          suffix = "UI/GameMenu/Back";
          break;
        }

      case WindowTypes.SETTINGS_WINDOW: {
          suffix = "UI/IngameMenu/SettingsWindow";
          break;
        }

      case WindowTypes.SHOP_WINDOW: {
          suffix = "UI/IngameMenu/ShopWindow";
          break;
        }

      case WindowTypes.SKILLS_WINDOW: {
          suffix = "UI/IngameMenu/SkillsWindow";
          break;
        }

      case WindowTypes.TASKS_WINDOW: {
          suffix = "UI/IngameMenu/TasksWindow";
          break;
        }
    }

    button.Text = Locale.Instance.Get(suffix);
    button.UserData = windowType;
    button.onCheckAction = onMenuButtonCheck;

    menuButtonsList.Add(button);
  }

  void Start() {
    MenuButtonsGroup.Reposition();
  }

  protected override void onScreenResize() {
    UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
    base.onScreenResize();
  }

  private void onMenuButtonCheck(UICheckButton button) {
    // Unchecked at once so the button can be pressed again. If clearing it calls this handler
    // again, the IsChecked test makes that call do nothing.
    if (button.IsChecked) {
      button.IsChecked = false;
      WindowTypes type = (WindowTypes)button.UserData;
      openWindow(type);
    }
  }

  private void openWindow(WindowTypes windowType) {
    switch (windowType) {
      case WindowTypes.INVENTORY_WINDOW: {
          // Inventory and shop are opened by checking the HUD's own toggle buttons, not by opening
          // a window directly.
          HUD.Instance.InventoryButton.IsChecked = true;
          break;
        }

      case WindowTypes.MAP_WINDOW: {
          HUD.Instance.OpenMiniMapWindow();
          break;
        }

      // RETURN only closes this pause menu.
      case WindowTypes.RETURN: {
          Close();
          break;
        }

      case WindowTypes.SHOP_WINDOW: {
          HUD.Instance.StoreButton.IsChecked = true;
          break;
        }

      case WindowTypes.MENU: {
          UI.ShowReturnToMenuConfirmation();
          break;
        }

      case WindowTypes.SETTINGS_WINDOW: {
          UIWindowsManager.OpenWindow<SettingsWindow>();
          break;
        }

      case WindowTypes.SKILLS_WINDOW: {
          UIWindowsManager.OpenWindow<StoryModeSkillsWindow>();
          break;
        }

      case WindowTypes.TASKS_WINDOW: {
          HUD.Instance.OpenTasksWindow();
          break;
        }
    }
  }

  public override void Close(UIWindow.AnimationTypes animationType) {
    // Checks for a missing HUD before unchecking its pause button on close.
    if (HUD.Instance != null) {
      HUD.Instance.PauseButton.IsChecked = false;
    }

    base.Close(animationType);
  }

  private enum WindowTypes
  {
    RETURN = 0,
    TASKS_WINDOW = 1,
    INVENTORY_WINDOW = 2,
    SHOP_WINDOW = 3,
    MAP_WINDOW = 4,
    SKILLS_WINDOW = 5,
    SETTINGS_WINDOW = 6,
    MENU = 7,
    /// <summary>
    /// Used only as the loop bound; no button is created for it.
    /// </summary>
    WINDOW_TYPES_COUNT = 8 //Last item pointer
  }
}
