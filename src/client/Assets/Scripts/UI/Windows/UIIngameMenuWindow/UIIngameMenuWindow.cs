/*
 * Builds the mobile in-game pause menu. Awake creates one icon button per window type and stores
 * that type in the button's UserData; a click reads it back to open the matching window or
 * confirmation. The full-screen highlight and its collider are sized to the screen, and every
 * close also unchecks the HUD pause button.
 */
using System;
using UnityEngine;

public class UIIngameMenuWindow : UIWindow
{
  public UIControlsGroup MenuButtonsGroup;
  public UICustomButton CloseButton;

  public UISprite Header;
  public UISprite Background;
  public UISprite Focus;
  public UISprite Hilight;

  public UILabel HeaderLabel;
  public GameObject MenuButtonPrefab;

  public Int32 ShrinkedModeHeightDelta;

  private BetterList<UICustomButton> menuButtonsList = new BetterList<UICustomButton>();
  private BoxCollider2D BoxCollision;

  /// <summary>
  /// minIndex is the first value of a block of window types, and maxOffset is the offset of the
  /// last value inside that block.
  /// </summary>
  private const Int32 minIndex = 100;
  private const Int32 maxOffset = 3;

  protected override void Awake()
  {
    base.Awake();
    HeaderLabel.text = String.Empty;

    // Traced with the current enum: 100 to 102 are added normally. At 103, groupIndex is 1 and 103
    // % (100 + 3) is 0, so the index jumps to 199 and the loop increments it to 200. That is not
    // below 104, so the loop ends. The buttons are TASKS, SKILLS, SETTINGS and MENU, in that
    // order.
    for (Int32 currentIndex = minIndex; currentIndex < (Int32)WindowTypes.WINDOW_TYPES_COUNT; currentIndex++)
    {
      addMenuItem((WindowTypes)currentIndex);
      Int32 groupIndex = currentIndex / minIndex;

      if (currentIndex % (minIndex * groupIndex + maxOffset) == 0)
      {
        currentIndex = minIndex * (groupIndex + 1) - 1;
      }
    }

    Focus.Visible = false;

    CloseButton.onClickAction = onCloseButtonClick;

    Hilight.width = UIRoot.Root.activeWidth;
    Hilight.height = UIRoot.Root.activeHeight;

    BoxCollision = GetComponent<BoxCollider2D>();
    UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
  }

  private void addMenuItem(WindowTypes windowType)
  {
    // Each button becomes a new child of the group and is laid out by Reposition in Start.
    UICustomButton button = UI.AddUIObject<UICustomButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);
    String folder = String.Empty;
    String iconName = String.Empty;
    String suffix = String.Empty;

    // A type without a case here keeps an empty folder, icon name and locale key.
    switch (windowType)
    {
      case WindowTypes.MENU:
        {
          folder = "HUD";
          iconName = "white_skull";
          suffix = "UI/Settings/ReturnToMenu";
          break;
        }

      case WindowTypes.SETTINGS_WINDOW:
        {
          folder = "HUD";
          iconName = "menu_settings";
          suffix = "UI/IngameMenu/SettingsWindow";
          break;
        }

      case WindowTypes.SKILLS_WINDOW:
        {
          folder = "Items";
          iconName = "skill_points";
          suffix = "UI/IngameMenu/SkillsWindow";
          break;
        }

      case WindowTypes.TASKS_WINDOW:
        {
          folder = "HUD";
          iconName = "tasksIcon";
          suffix = "UI/IngameMenu/TasksWindow";
          break;
        }
    }

    button.Text = Locale.Instance.Get(suffix);
    button.DynamicIconSubFolder = folder;
    button.DynamicIcon = iconName;
    // Carries the type to onMenuButtonClick, which casts it back.
    button.UserData = windowType;
    button.onClickAction = onMenuButtonClick;

    menuButtonsList.Add(button);
  }

  void Start() {
    MenuButtonsGroup.Reposition();
  }

  protected override void onScreenResize()
  {
    UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
    base.onScreenResize();
  }

  private void onMenuButtonClick(UICustomButton button)
  {
    WindowTypes type = (WindowTypes)button.UserData;
    openWindow(type);
  }

  private void openWindow(WindowTypes windowType)
  {
    switch (windowType)
    {
      case WindowTypes.MENU:
        {
          UI.ShowReturnToMenuConfirmation();
          break;
        }

      case WindowTypes.SETTINGS_WINDOW:
        {
          UIWindowsManager.OpenWindow<SettingsWindow>();
          break;
        }

      case WindowTypes.SKILLS_WINDOW:
        {
          UIWindowsManager.OpenWindow<StoryModeSkillsWindow>();
          break;
        }

      case WindowTypes.TASKS_WINDOW:
        {
          HUD.Instance.OpenTasksWindow();
          break;
        }
    }
  }

  private void onCloseButtonClick(UICustomButton button)
  {
    Close();
  }

  public override void Close(UIWindow.AnimationTypes animationType)
  {
    // Checks for a missing HUD before unchecking its pause button on close.
    if (HUD.Instance != null)
    {
      HUD.Instance.PauseButton.IsChecked = false;
    }

    base.Close(animationType);
  }

  private enum WindowTypes
  {
    TASKS_WINDOW = 100,
    SKILLS_WINDOW = 101,
    SETTINGS_WINDOW = 102,
    MENU = 103,
    /// <summary>
    /// Used only as the loop bound; no button is created for it.
    /// </summary>
    WINDOW_TYPES_COUNT = 104, //Last item pointer
  }
}
