/*
 * Drives the main game menu as a state machine over States. Setting CurrentState rebuilds the
 * states list, clears labels and buttons, and opens or closes the settings, hot-key and help
 * windows. Clicking a state button (onStateButtonCheck) stores its LinkedID in currentStateID and
 * switches CurrentState. For map, continue or persona items it then loads the matching descriptor
 * and fills the task panel with the current quest, completed tasks or unlock requirements. The
 * left and right buttons start a new game or continue the saved one by loading a scene
 * asynchronously, and the unlock button spends skill points. The class also lists real-money
 * in-app containers as a shop and reconciles store balances into in-game currency, while
 * IsStandalone switches between a hot-key-driven PC layout and a layout with a task list, currency
 * labels and icons.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Soomla.Store;

/// <summary>
/// Manages game menu.
/// </summary>
public partial class UIGameMenu : CachedMonoBehaviour, ISupportGamePad, IShopOwner
{
  #region Constants
  /// <summary>
  /// Sub-pages of the SETTINGS state; the numeric values are stored as a state item's LinkedID and
  /// cast back from currentStateID, so they must stay in step with the items that fillStatesList
  /// adds.
  /// </summary>
  private enum SettingsModes
  {
    /// <summary>
    /// -1 matches the default linkedID of addStateListItem, so a settings item added without an ID,
    /// or currentStateID before any item was clicked, resolves to this value.
    /// </summary>
    DEFAULT = -1,

    GENERAL,
    HOT_KEYS
  }

  /// <summary>
  /// The game menu states.
  /// </summary>
  public enum States
  {
    /// <summary>
    /// The none.
    /// </summary>
    NONE,

    /// <summary>
    /// The default state list.
    /// </summary>
    DEFAULT,

    /// <summary>
    /// The back.
    /// </summary>
    BACK,

    /// <summary>
    /// The continue.
    /// </summary>
    CONTINUE,

    /// <summary>
    /// The story.
    /// </summary>
    STORY,

    /// <summary>
    /// The survival.
    /// </summary>
    SURVIVAL,

    /// <summary>
    /// The adventure.
    /// </summary>
    ADVENTURE,

    /// <summary>
    /// The persona.
    /// </summary>
    PERSONA,

    /// <summary>
    /// The store.
    /// </summary>
    STORE,

    /// <summary>
    /// The settings.
    /// </summary>
    SETTINGS,

    /// <summary>
    /// The help.
    /// </summary>
    HELP,

    /// <summary>
    /// The return to the main menu state.
    /// </summary>
    EXIT
  }

  /// <summary>
  /// Cast to int and written to UnlockButton.Phase by configureUnlockedButton, so the order of
  /// values matters to the button's phase visuals.
  /// </summary>
  private enum UnlockButtonPhases
  {
    DEFAULT,
    NOT_ENOUGH_SKILL_POINTS
  }
  #endregion

  #region Static members
  /// <summary>
  /// Instance of the UI.
  /// </summary>
  public static UIGameMenu Instance { get; private set; }

  /// <summary>
  /// Adds UI to the global scene.
  /// </summary>
  public static void AddToScene()
  {
    // Creates the menu under the first registered UI camera's game object from the named prefab;
    // Instance is assigned here and again in Awake, and cleared in OnDestroy.
    Instance = UI.AddUIObject<UIGameMenu>(UICamera.list[0].CachedGameObject, "UI/Global/UIGameMenu_PC");
  }
  #endregion

  #region Public members
  /// <summary>
  /// Selects between two layouts. When true, tasksList and shopItemsList are never created, hot
  /// keys are polled in Update, and logo, background and map textures are used. When false, the
  /// currency labels, tasks list, unlock button and HUD/header icon textures are used instead, and
  /// many members touched only in that branch are expected to be assigned.
  /// </summary>
  public bool IsStandalone;

  /// <summary>
  /// UI control for working with states list.
  /// </summary>
  public UIListView StatesListView;

  /// <summary>
  /// UI control for working with tasks list.
  /// </summary>
  public UIListView TasksListView;

  /// <summary>
  /// UI control for parenting items in shop target.
  /// </summary>
  public UIListView ShopItemsListView;

  /// <summary>
  /// UI control for displaying additional phone background.
  /// </summary>
  public UISprite AdditionalBackground;

  /// <summary>
  /// UI control for displaying description of a selected mode.
  /// </summary>
  public UILabel ModeDescriptionLabel;

  /// <summary>
  /// UI control for displaying selected mode.
  /// </summary>
  public UILabel ModeLabel;

  /// <summary>
  /// UI control for displaying current state/mode.
  /// </summary>
  public UILabel CurrentModeLabel;

  /// <summary>
  /// UI control for displaying crystals count.
  /// </summary>
  public UILabel CrystalsLabel;

  /// <summary>
  /// UI control for displaying gold tokens count.
  /// </summary>
  public UILabel TokensLabel;

  /// <summary>
  /// UI control for displaying skill points count.
  /// </summary>
  public UILabel SkillPointsLabel;

  /// <summary>
  /// UI control for displaying adventure points in this window.
  /// </summary>
  public UILabel AdventurePointsLabel;

  /// <summary>
  /// UI control for displaying header of a current entities list.
  /// </summary>
  public UILabel EntitiesHeaderLabel;

  /// <summary>
  /// UI control for displaying additional current entities list header.
  /// </summary>
  public UILabel AdditionalEntitiesHeaderLabel;

  /// <summary>
  /// UI control for displaying 'no tasks' text.
  /// </summary>
  public UILabel NoTasksLabel;

  /// <summary>
  /// UI control for displaying copyright text.
  /// </summary>
  public UILabel CopyrightLabel;

  /// <summary>
  /// UI control for displaying forum link text.
  /// </summary>
  public UILabel ForumLinkLabel;

  /// <summary>
  /// UI control for displaying game's logo.
  /// </summary>
  public UITexture LogoTexture;

  /// <summary>
  /// UI control for displaying map image.
  /// </summary>
  public UITexture MapTexture;

  /// <summary>
  /// UI control for displaying background texture.
  /// </summary>
  public UITexture BackgroundTexture;

  /// <summary>
  /// UI control for displaying a dynamic background texture.
  /// </summary>
  public UITexture DynamicTexture;

  /// <summary>
  /// UI control for displaying an icon that belongs to current mode/state.
  /// </summary>
  public UITexture HeaderTexture;

  /// <summary>
  /// UI control for displaying rust with its animation.
  /// </summary>
  public UITexture[] RustTextures;

  /// <summary>
  /// UI control for displaying left button.
  /// </summary>
  public UICustomButton LeftButton;

  /// <summary>
  /// UI control for displaying right button.
  /// </summary>
  public UICustomButton RightButton;

  /// <summary>
  /// UI control for displaying additional button for working with skill points.
  /// </summary>
  public UICustomButton UnlockButton;

  /// <summary>
  /// Prefab that is used for static instantiating 'current quest' item.
  /// </summary>
  public GameObject CustomCurrentTaskPrefab;

  /// <summary>
  /// Prefab that is used for a 'state' item in phones resolution.
  /// </summary>
  public GameObject PhonesResolutionMenuStateButtonPrefab;

  /// <summary>
  /// Y window coordinates of a 'current quest' item.
  /// </summary>
  public Vector2 CurrentQuestTaskItemPosition = Vector2.zero;

  /// <summary>
  /// How much we should move down task items list view if we want to show 'current quest' item.
  /// </summary>
  public float VisbileCurrentQuestTaskHeightDelta;

  /// <summary>
  /// Y window coordinates of a 'no tasks' label if we want to display it during continue state.
  /// </summary>
  public float ContinueStateNoTasksLabelYPosition;

  /// <summary>
  /// Get or set current game menu state.
  /// </summary>
  public States CurrentState
  {
    get
    {
      return currentState;
    }

    set
    {
      // The whole body runs only on a real change, so re-assigning the same state does nothing;
      // onStateButtonCheck forces currentState to NONE first when it needs SETTINGS to re-run for
      // a different sub-page.
      if (currentState != value)
      {
        States prevState = currentState;
        currentState = value;

        // Only states that own a list of their own rebuild the states list; BACK, CONTINUE, HELP,
        // EXIT and NONE keep the current list, which is why picking CONTINUE leaves the default
        // menu items on screen.
        bool bFillStatesList = false;
        switch (currentState)
        {
          case States.ADVENTURE:
          case States.DEFAULT:
          case States.PERSONA:
          case States.STORE:
          case States.SETTINGS:
          case States.STORY:
          case States.SURVIVAL:
            bFillStatesList = true;
            break;
        }

        if (bFillStatesList)
          fillStatesList();

        // Clear description labels.
        ModeDescriptionLabel.text = string.Empty;
        EntitiesHeaderLabel.text = string.Empty;
        AdventurePointsLabel.text = string.Empty;

        // Hide 'current quest' item.
        CurrentQuestTaskItem.Visible = false;

        // The standalone layout has no tasks list object, so only the non-standalone branch
        // touches tasksList; shopItemsList is null-checked here because Start creates it only for
        // the non-standalone layout.
        if (IsStandalone)
        {
          ModeLabel.text = string.Empty;
          CurrentModeLabel.text = string.Empty;

          // Update logo label visibility.
          CopyrightLabel.Visible = (currentState == States.DEFAULT || currentState == States.CONTINUE);
          ForumLinkLabel.Visible = (currentState == States.DEFAULT || currentState == States.CONTINUE);

          // Update shop items.
          if (shopItemsList != null)
          {
            shopItemsList.Visible = (currentState == States.STORE);
            if (shopItemsList.Visible)
              fillShopItemsList();
          }
        }
        else
        {
          // Everything shown by a previous task panel (extra header, empty label, list, icons,
          // unlock button) is hidden here so each fill method starts from a blank panel and turns
          // on only what it needs.
          AdditionalEntitiesHeaderLabel.text = string.Empty;
          NoTasksLabel.Visible = false;
          tasksList.Visible = false;

          // Update shop items.
          shopItemsList.Visible = (currentState == States.STORE);
          if (shopItemsList.Visible)
            fillShopItemsList();

          // Clear dynamic texture.
          DynamicTexture.Visible = false;

          // Hide header texture.
          HeaderTexture.Visible = false;

          // Hide unlock button.
          UnlockButton.Visible = false;
        }

        // By default hide left button and show right one only if in continue state.
        LeftButton.Visible = false;
        // The continue button is re-shown later by the fill methods for map states; here it is
        // visible only for the CONTINUE state, where it launches the saved game.
        RightButton.Visible = (currentState == States.CONTINUE);

        // Turn off all button states.
        LeftButton.IsDisabled = false;
        // RightButton.IsDisabled is reset only for CONTINUE; other states keep the previous value
        // until a fill method recomputes it from Useful.CanGameBeContinued.
        if (currentState == States.CONTINUE)
          RightButton.IsDisabled = false;

        // Search for some certain state.
        bool bNeedSearchState = bFillStatesList;
        // searchStateID is the index in the freshly filled states list to check automatically: 0
        // for the first item, -1 to check nothing. It is non-negative only when the list was just
        // rebuilt.
        int searchStateID = bNeedSearchState ? 0 : -1; // by default check account default state
        // In the standalone settings page, once a sub-page ID is known, no item is auto-checked so
        // the clicked GENERAL or HOT_KEYS item is not overridden by the first one.
        if (IsStandalone && currentState == States.SETTINGS && currentStateID != -1)
          searchStateID = -1;
        // fillStatesList adds story items in the order TUTORIAL, STORY2, STORY, so index 1 selects
        // the STORY2 map once the tutorial was finished or skipped; while the saved mode is
        // TUTORIAL index 0 stays selected.
        if (searchStateID == 0 && currentState == States.STORY && GlobalPlayerData.S.CurrentGameMode != GameModes.TUTORIAL)
        {
          if (GlobalPlayerData.S.WasTutorialModeCompleted || GlobalPlayerData.S.PlayerSkippedTutorial)
            searchStateID = 1; // story2
        }

        if (searchStateID != -1)
        {
          // Guards against an index past the end, for example index 1 when the list has fewer than
          // two items, which leaves the configurator null and skips the check.
          UIGameMenuStatesListConfigurator configurator = searchStateID < statesList.ItemsCount ? statesList[searchStateID] : null;

          // Found.
          if (configurator != null && configurator.CachedControl != null)
          {
            // In the DEFAULT state item 0 is CONTINUE only when Useful.CanGameBeContinued was true
            // during the fill; otherwise it is STORY, which must not be opened automatically, so
            // nothing is checked.
            if (currentState != States.DEFAULT || configurator.State == States.CONTINUE)
              configurator.CachedControl.IsChecked = true;
          }
        }

        // Display current state description.
        if (currentState == States.DEFAULT)
          showStateDescription();

        // Handle settings state.
        bool bShowRestartMessage = false;
        // The sub-page comes from currentStateID, which onStateButtonCheck sets from the clicked
        // item's LinkedID before assigning CurrentState, so that order must be kept.
        if (currentState == States.SETTINGS)
        {
          // Example: the HOT_KEYS item carries LinkedID 1, giving SettingsModes.HOT_KEYS; a plain
          // SETTINGS item from the default menu carries -1, giving DEFAULT, which opens the
          // general settings window.
          SettingsModes mode = (SettingsModes)currentStateID;
          switch (mode)
          {
            case SettingsModes.DEFAULT:
            case SettingsModes.GENERAL:
              if (menuHotKeysWindowInstance != null)
              {
                UIWindowsManager.CloseWindow(menuHotKeysWindowInstance, UIWindow.AnimationTypes.NONE, false);
                menuHotKeysWindowInstance = null;
              }

              if (menuSettingsWindowInstance == null)
                menuSettingsWindowInstance = UIWindowsManager.OpenWindow<MenuSettingsWindow_PC>(UIWindow.AnimationTypes.NONE);
              break;

            // Before the settings window is closed, IsRestartNeeded is read from it so a pending
            // change is still reported after switching to the hot-key page.
            case SettingsModes.HOT_KEYS:
              if (menuSettingsWindowInstance != null)
              {
                bShowRestartMessage = menuSettingsWindowInstance.IsRestartNeeded();
                UIWindowsManager.CloseWindow(menuSettingsWindowInstance, UIWindow.AnimationTypes.NONE, false);
                menuSettingsWindowInstance = null;
              }

              menuHotKeysWindowInstance = UIWindowsManager.OpenWindow<MenuHotKeysWindow>(UIWindow.AnimationTypes.NONE);
              break;
          }
        }
        else
        {
          // Leaving SETTINGS for any other state closes whichever settings windows are open
          // without animation and reads the restart flag first.
          if (menuSettingsWindowInstance != null)
          {
            bShowRestartMessage = menuSettingsWindowInstance.IsRestartNeeded();
            UIWindowsManager.CloseWindow(menuSettingsWindowInstance, UIWindow.AnimationTypes.NONE, false);
            menuSettingsWindowInstance = null;
          }

          if (menuHotKeysWindowInstance != null)
          {
            UIWindowsManager.CloseWindow(menuHotKeysWindowInstance, UIWindow.AnimationTypes.NONE, false);
            menuHotKeysWindowInstance = null;
          }
        }

        // Handle 'help' state.
        if (currentState == States.HELP)
        {
          // With a pending restart the help window opens only from the message box callback, so
          // the two windows are not opened at once.
          if (bShowRestartMessage)
          {
            UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT, () =>
            {
              UIWindowsManager.OpenWindow<HelpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
            });
          }
          else
            UIWindowsManager.OpenWindow<HelpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);

          // The help window's close callback returns the menu to DEFAULT, because HELP does not
          // rebuild the states list and has no BACK item of its own.
          HelpWindow.OnClosed = () => 
          {
            returnToPreviousState();
          };
        }
        else
        {
          // For every state other than HELP, the restart notice is shown with no follow-up action.
          if (bShowRestartMessage)
            UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT, null);
        }
      }
    }
  }

  /// <summary>
  /// Returns current in-menu state ID.
  /// </summary>
  public int CurrentStateID { get { return currentStateID; } }
  #endregion

  #region Public methods
  /// <summary>
  /// Returns 'true' if menu is active (i.e no windows are opened and no animation is running).
  /// </summary>
  public bool IsActive()
  {
    // Only the window stack is checked; the UIWindowsManager.IsAnimating flag that Update consults
    // is not.
    return (UIWindowsManager.TopWindow == null);
  }
  #endregion

  #region Unity methods
  /// <summary>
  /// Runs before Start, so the phone-resolution prefab swap below takes effect before Start builds
  /// statesList from StatesListView.
  /// </summary>
  void Awake()
  {
    // apply audio settings
    AudioListener.volume = GlobalPlayerData.S.Settings.MuteSound ? 0 : GlobalPlayerData.S.Settings.MusicVolumePercent / 100.0f;

    // display additional background if in phone resolution
    if (AdditionalBackground != null)
    {
      // Filled by IsPhoneResolution but not read here.
      bool bHasExtendedResolution;
      bool bIsPhoneRes = Useful.IsPhoneResolution(out bHasExtendedResolution);
      AdditionalBackground.Visible = bIsPhoneRes;

      if (bIsPhoneRes)
      {
        // Stretches the extra background to the root's active size so it covers the whole screen
        // in phone resolution.
        AdditionalBackground.width = UIRoot.Root.activeWidth;
        AdditionalBackground.height = UIRoot.Root.activeHeight;

        // change state buttons prefabs
        StatesListView.ItemPrefab = PhonesResolutionMenuStateButtonPrefab;
      }
    }


    // store baked settings
    extractDefaultSettings(StatesListView, out yDefaultStatesListViewPosition, out yDefaultStatesScrollBarPosition,
      out defaultStatesScrollBarBackgroundHeight, out defaultStatesScrollBarThumbHeight,
      out defaultStatesListViewClippingRegionHeight);
    // The baked positions, scroll-bar heights and clip height recorded here are the base values
    // repositionTasksList shifts from, so they must be read before any repositioning happens.
    if (TasksListView != null)
    {
      extractDefaultSettings(TasksListView, out yDefaultTasksListViewPosition, out yDefaultTasksScrollBarPosition,
        out defaultTasksScrollBarBackgroundHeight, out defaultTasksScrollBarThumbHeight,
        out defaultTasksListViewClippingRegionHeight);
    }
    if (NoTasksLabel != null)
      yDefaultNoTasksLabelPosition = NoTasksLabel.cachedTransform.localPosition.y;


    // Standalone only: the logo and a background matched to the aspect ratio are loaded here, and
    // OnDestroy unloads the same textures in its standalone branch.
    if (IsStandalone)
    {
      // Init logo label.
      ForumLinkLabel.text = "early access beta v. " + NativePlugin.GetBundleBuildVersion();

      UI.LoadDynamicTexture(LogoTexture, "/PC/menu_logo");

      // Background texture.
      UI.AspectRatios aspectRatio = UI.GetAspectRatio();
      UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);

      // Any aspect ratio other than 16:10 or 16:9 falls back to the 4:3 background.
      string sBackgroundSuffix = "Background_4_3";
      switch (aspectRatio)
      {
        case UI.AspectRatios.ASPECT_RATIO_16_10: sBackgroundSuffix = "Background_16_10"; break;
        case UI.AspectRatios.ASPECT_RATIO_16_9: sBackgroundSuffix = "Background_16_9"; break;
      }

      UI.LoadDynamicTexture(BackgroundTexture, string.Format("/PC/{0}", sBackgroundSuffix));
    }

    // Instance is set even when the menu was placed in a scene without AddToScene.
    Instance = this;

    // Removed again in OnDestroy so a destroyed menu receives no resize callbacks.
    UICamera.onScreenResize += onScreenResize;
  }

  void Start()
  {
    // The current-quest item sits beside the states list, under its parent, not inside any list;
    // non-standalone reuses the tasks list's item prefab so it matches the task rows.
    CurrentQuestTaskItem = UI.AddUIObject<UIMenuTaskItem>(StatesListView.CachedTransform.parent.gameObject,
                                                          IsStandalone ? CustomCurrentTaskPrefab : TasksListView.ItemPrefab);
    CurrentQuestTaskItem.Visible = false;
    UI.RepositionXY(CurrentQuestTaskItem, CurrentQuestTaskItemPosition.x, CurrentQuestTaskItemPosition.y);

    // Both buttons keep these handlers for the menu's lifetime; fill methods only change their
    // visibility, disabled state and text.
    LeftButton.onClickAction = onLeftButtonClick;
    RightButton.onClickAction = onRightButtonClick;
    LeftButton.Text = Locale.Instance.Get("UI/GameMenu/NewGame");
    RightButton.Text = Locale.Instance.Get("UI/GameMenu/Continue");

    if (!IsStandalone)
    {
      UnlockButton.onClickAction = onUnlockButtonClick;
      UnlockButton.Text = Locale.Instance.Get("UI/GameMenu/Unlock");
    }


    // The clip softness and clipping offset set here are part of the tasks list layout that
    // repositionTasksList later rewrites with baseClipRegion.
    if (!IsStandalone)
    {
      // Slightly crop task items list view from top.
      Vector2 clipSoftness = TasksListView.Panel.clipSoftness;
      clipSoftness.y = 10.0f;
      TasksListView.Panel.clipSoftness = clipSoftness;
      UI.ModifyClippingRegionYOffset(TasksListView, 10.0f);

      // Created only for the non-standalone layout; in standalone both stay null and every code
      // path that uses tasksList is guarded by IsStandalone.
      tasksList = new UIList<UIMenuTaskItem, UIGameMenuTaskItemsListConfigurator>(TasksListView);
      shopItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>(ShopItemsListView);
    }
    else
    {
      // Turn of shop items list scroll bar.
      ShopItemsListView.ScrollBar.alpha = 0.0f;
    }

    statesList = new UIList<UIMenuStateButton, UIGameMenuStatesListConfigurator>(StatesListView);
    // Each pooled button control of the states list gets the check handler once here;
    // fillStatesList relies on this handler being attached when it restores it.
    for (int i = 0; i < statesList.ControlsList.size; ++i)
    {
      UICheckButton button = statesList.ControlsList.buffer[i];
      button.onCheckAction = onStateButtonCheck;
    }

    // Load textures.
    for (int i = 0; i < RustTextures.Length; ++i)
      UI.LoadDynamicTexture(RustTextures[i], "/HUD/rust");

    // Falls back to STORY and map 0 when the saved mode is no longer available, so the default
    // menu's CONTINUE item is evaluated against a mode the player can reach.
    defaultGameMode = GlobalPlayerData.S.AvailableGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.STORY;
    defaultMapID = GlobalPlayerData.S.AvailableGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentMapID : 0;
    // A finished tutorial is converted to STORY map 0, saved, and the menu opens in the STORY
    // state instead of DEFAULT.
    if (defaultGameMode == GameModes.TUTORIAL && GlobalPlayerData.S.IsCurrentTutorialModeCompleted)
    {
      // force marker about tutorial mode completion
      GlobalPlayerData.S.CurrentGameMode = GameModes.STORY;
      GlobalPlayerData.S.CurrentMapID = 0;
      GlobalPlayerData.S.SaveData();

      CurrentState = States.STORY;
    }
    else
    {
      // set initial state
      CurrentState = States.DEFAULT;
    }
  }

  /// <summary>
  /// Gives a 0.3 second pause before Update reacts to hot keys, so the key that closed the splash
  /// screen is not read again by the menu.
  /// </summary>
  public void OnSplashScreenClosedViaHotKey()
  {
    // nextHotKeyTime is compared against Time.realtimeSinceStartup, so the pause is unaffected by
    // time scale.
    nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
  }

  /// <summary>
  /// Called every frame. Standalone does nothing while the splash screen is up, then save-problem
  /// messages are shown, then hot keys are handled.
  /// </summary>
  void Update()
  {
    // splash screen is open?
    if (IsStandalone && UISplashScreen.Instance != null)
      return;

    // unlock cursor
    if (IsStandalone)
      Screen.lockCursor = false;


    // get global player data
    GlobalPlayerData data = GlobalPlayerData.S;

    // The currency labels are refreshed every frame so purchases and unlocks show without explicit
    // refresh calls.
    if (!IsStandalone)
    {
      // update crystals label text
      CrystalsLabel.text = data.Crystals.ToString();

      // update gold tokens label text
      TokensLabel.text = data.GoldTokens.ToString();

      // update skill points label text
      SkillPointsLabel.text = data.SkillPoints.ToString();
    }

    // At most one save-problem message is shown per frame, in this priority order; each flag is
    // cleared once shown, and the open box keeps TopWindow non-null so the next one waits until it
    // closes.
    if (!UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null)
    {
      // try to show message that our save version is obsolete?
      if (FPSPlayer.ReportSaveVersionsMismatch)
      {
        UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/SaveVersionsMismatchMessage").Replace(@"\n", "\n"), (UIMessageBox.BackgroundTypes.SUICIDE));
        FPSPlayer.ReportSaveVersionsMismatch = false;
      }
      else if (FPSPlayer.ReportCorruptedGlobalSave)
      {
        UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/CorruptedGlobalSaveMessage").Replace(@"\n", "\n"), (UIMessageBox.BackgroundTypes.SUICIDE));
        FPSPlayer.ReportCorruptedGlobalSave = false;
      }
      else if (FPSPlayer.ReportCorruptedSave)
      {
        UI.ShowSimpleMessageBox(Locale.Instance.Get(FPSPlayer.ReportCorruptedSaveCheckpointRecovery ? "UI/CorruptedSaveRecoveredFromCheckpointMessage"
                                                                                                    : "UI/CorruptedSaveMessage").Replace(@"\n", "\n"), (UIMessageBox.BackgroundTypes.SUICIDE));
        FPSPlayer.ReportCorruptedSave = false;
        FPSPlayer.ReportCorruptedSaveCheckpointRecovery = false;
      }
    }

    // Input.GetKey is true for every frame a key is held, so each handled key press pushes
    // nextHotKeyTime 0.3 seconds ahead to avoid repeats.
    if (IsStandalone)
    {
      // Hot keys are ignored during the cool-down, during window animations and while UI input is
      // blocked.
      if (Time.realtimeSinceStartup < nextHotKeyTime || UIWindowsManager.IsAnimating || UI.IsInputBlocked)
        return;

      HotKeySettingsData hotKeyData = GlobalPlayerData.S.HotKeySettings;

      // Confirm acts as the continue button when it is visible and enabled on the bare menu;
      // otherwise it closes an OK-mode message box.
      if (Input.GetKey(hotKeyData.Confirm.Code))
      {
        if (UIWindowsManager.TopWindow == null || UIWindowsManager.TopWindow.IsEmbedded()) // embedded windows are forced to be closed (ex. Settings window)
        {
          if (RightButton.Visible && !RightButton.IsDisabled)
          {
            onRightButtonClick(RightButton);

            nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
            return;
          }
        }

        // Only OK-mode boxes close here; a YES_NO box is left open so confirm never picks an
        // answer for the player.
        if (UIWindowsManager.TopWindow != null &&
          UIWindowsManager.TopWindow.GetWindowType() == typeof(UIMessageBox))
        {
          if (UIMessageBox.settings.Mode == UIMessageBox.Modes.OK)
          {
            UIWindowsManager.CloseWindow(UIWindowsManager.TopWindow, UIWindow.AnimationTypes.FADE_AND_SCALE, false);

            nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
          }
        }
      }
      else if (Input.GetKey(hotKeyData.Escape.Code))
      {
        if (UIWindowsManager.TopWindow == null || UIWindowsManager.TopWindow.IsEmbedded()) // embedded windows are forced to be closed (ex. Settings window)
        {
          // The states list contains a BACK item in every sub-page built by fillStatesList but not
          // in DEFAULT, so Escape steps back from a sub-page and offers to quit from the top
          // level.
          bool bNeedShowQuitProposal = true;
          for (int i = 0; i < statesList.ItemsCount; ++i)
          {
            UIGameMenuStatesListConfigurator configurator = statesList[i];
            if (configurator.State == States.BACK)
            {
              if (currentState == States.SETTINGS)
              {
                // save settings
                GlobalPlayerData.S.SaveData();
              }

              returnToPreviousState();
              bNeedShowQuitProposal = false;
            }
          }

          // Choosing Yes quits the application; choosing No simply closes the box.
          if (bNeedShowQuitProposal)
          {
            UIMessageBoxSettings settings = new UIMessageBoxSettings();

            // set message box settings
            settings.Mode = UIMessageBox.Modes.YES_NO;
            settings.Message = Locale.Instance.Get("UI/BackButtonQuitProposal");
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
            settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
            settings.OnRightButtonClick = () => { Application.Quit(); };

            // show message box
            UIMessageBox.Show(settings);
          }

          // The cool-down is applied whether the key stepped back or opened the quit box, so one
          // press cannot do both.
          nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
        }
        else if (UIWindowsManager.TopWindow != null && UIWindowsManager.TopWindow.GetWindowType() == typeof(UIMessageBox))
        {
          UIWindowsManager.CloseWindow(UIWindowsManager.TopWindow, UIWindow.AnimationTypes.FADE_AND_SCALE, false);

          nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
        }
      }
    }
  }

  void LateUpdate()
  {
  }

  /// <summary>
  /// Undoes Awake: unsubscribes from resizes, unloads the textures each layout loaded and clears
  /// the static Instance.
  /// </summary>
  void OnDestroy()
  {
    UICamera.onScreenResize -= onScreenResize;

    if (IsStandalone)
    {
      UITexturesManager.Unload(LogoTexture);
      UITexturesManager.Unload(MapTexture);
      UITexturesManager.Unload(BackgroundTexture);
    }
    else
    {
      UITexturesManager.Unload(DynamicTexture);
      UITexturesManager.Unload(HeaderTexture);
    }

    for (int i = 0; i < RustTextures.Length; ++i)
      UITexturesManager.Unload(RustTextures[i]);

    Instance = null;
  }
  #endregion

  #region IShopOwner interface members
  /// <summary>
  /// Purchases specified item.
  /// </summary>
  public bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, Soomla.Store.VirtualGood IAPProductData = null)
  {
    // in-app container?
    if (container != null && container.CurrencyType == IAPContainer.CurrencyTypes.REAL_MONEY)
    {
      // Runs either immediately or after the confirmation tip; it starts the store purchase with
      // an empty payload, then syncs currency for special item containers.
      Action buyAction = () =>
      {
        IAPProductData.Buy(string.Empty); // localPayload (parameter of 'Buy' method) is always empty for simplicity

        // Only ITEM containers whose item is SPECIAL reconcile the store balance into in-game
        // currency; other containers just start the purchase.
        if (container.Type == IAPContainer.EntityTypes.ITEM) // for now we should process only item container
        {
          Item realItem = ShopsManager.S.GetAnyShopItem(container.EntityID);
          if (realItem.Type == Item.Types.SPECIAL)
          {
            // special processing - synchronize purchased in-game currency
            synchronizePurchasedVirtualCurrency(container, realItem);
          }
        }

      };

      // The tip is passed the price and currency text and the buy action, so the purchase starts
      // from the tip when it is shown.
      bool bShowTip = GlobalPlayerData.S.ShouldTipBeShown(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION);
      if (bShowTip)
        UI.ShowTip(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency(container, IAPProductData), buyAction);
      else
        buyAction();

      // true means the purchase flow was started, not that it was completed.
      return true;
    }

    // Every container that is null or not REAL_MONEY ends here with false.
    Debug.LogError("ERROR - unsupported operation!");
    return false;
  }

  public void RefreshItem(RecipeData recipe)
  {
    ShopItemsListConfigurator listItem = shopItemsList.GetItemByID(recipe);
    if (listItem != null)
      shopItemsList.UpdateItem(listItem, true);
  }

  public void RefreshList()
  {
    fillShopItemsList();
  }

  // the menu shop lists in-app containers only: it has no filters to switch
  public void SwitchToMode(ShopWindow.Filters newMode)
  {
  }
  #endregion

  #region Private methods
  /// <summary>
  /// Brings in-game currency in line with the store balance of the good linked to container. The
  /// difference from the last synced balance is applied once per unit, and the new balance is then
  /// saved through RegisterGlobalIAPContainerPurchase.
  /// </summary>
  private void synchronizePurchasedVirtualCurrency(IAPContainer container, Item item)
  {
    VirtualGood[] virtualGoodsList = GameLauncher.SoomlaStoreAssets.GetGoods();

    string virtualGoodID = IAPIdentifiers.S.GetValue(container.ID);

    // Goods with a balance of zero or less, or with a different ID, are skipped, so only the
    // matching good with a positive balance is synced.
    for (int iter_good = 0; iter_good < virtualGoodsList.Length; iter_good++)
    {
      VirtualGood good = virtualGoodsList[iter_good];
      int curBalance = good.GetBalance();
      if (curBalance <= 0 || good.ItemId != virtualGoodID)
        continue;

      // A container never synced before counts as balance 0, so its whole current balance is
      // credited.
      int savedBalanceForContainer;
      if (!GlobalPlayerData.S.SynchedIAPContainersMap.TryGetValue(container.ID, out savedBalanceForContainer))
        savedBalanceForContainer = 0;
      // Example: saved balance 1, store balance 3, Amount 100, CRYSTALS: the loop runs for 1 and
      // 2, adding 200 crystals.
      if (savedBalanceForContainer < curBalance)
      {
        // we should add in-game currency!
        for (int iter_additional_purchases = savedBalanceForContainer; iter_additional_purchases < curBalance; iter_additional_purchases++)
        {
            // amount is written in the 'Amount' property
            switch (container.CurrencyType)
            {
              case IAPContainer.CurrencyTypes.CRYSTALS:
                GlobalPlayerData.S.Crystals += container.Amount;
                break;

              case IAPContainer.CurrencyTypes.GOLD_TOKENS:
                GlobalPlayerData.S.GoldTokens += container.Amount;
                break;

              case IAPContainer.CurrencyTypes.SKILL_POINTS:
                GlobalPlayerData.S.SkillPoints += container.Amount;
                break;
            }
        }
      }
      else if (savedBalanceForContainer > curBalance)
      {
        // we should remove in-game currency!
        for (int iter_removed_purchases = curBalance; iter_removed_purchases < savedBalanceForContainer; iter_removed_purchases++)
        {
            switch (container.CurrencyType)
            {
              case IAPContainer.CurrencyTypes.CRYSTALS:
                // Each removal is capped at what the player has. Example: 50 crystals and Amount
                // 100 gives a removal of 50, so the count never drops below zero.
                int curCrystalsCount = Mathf.Min(GlobalPlayerData.S.Crystals, container.Amount);
                GlobalPlayerData.S.Crystals -= curCrystalsCount;
                break;

              case IAPContainer.CurrencyTypes.GOLD_TOKENS:
                int goldTokensCount = Mathf.Min(GlobalPlayerData.S.GoldTokens, container.Amount);
                GlobalPlayerData.S.GoldTokens -= goldTokensCount;
                break;

              case IAPContainer.CurrencyTypes.SKILL_POINTS:
                int skillPointsCount = Mathf.Min(GlobalPlayerData.S.SkillPoints, container.Amount);
                GlobalPlayerData.S.SkillPoints -= skillPointsCount;
                break;
            }
        }
      }

      // The balance is recorded and saved only when it changed.
      if (savedBalanceForContainer != curBalance)
      {
        GlobalPlayerData.S.RegisterGlobalIAPContainerPurchase(container.ID, curBalance);
        GlobalPlayerData.S.SaveData();
      }
    }
  }

  /// <summary>
  /// Snapshots a list view's baked layout: its y position, the scroll bar's y, background and thumb
  /// heights, and the clip region height (the w component of baseClipRegion).
  /// </summary>
  private void extractDefaultSettings(UIListView listView, out float yPos, out float sbYPos,
    out int sbBackgroundHeight, out int sbForegroundHeight, out float clippingHeight)
  {
    yPos = listView.CachedTransform.localPosition.y;
    sbYPos = listView.ScrollBar.cachedTransform.localPosition.y;
    sbBackgroundHeight = listView.ScrollBar.Background.height;
    sbForegroundHeight = listView.ScrollBar.Foreground.height;
    clippingHeight = listView.Panel.baseClipRegion.w;
  }

  /// <summary>
  /// Rebuilds the states list for currentState. The list is locked while items are added and
  /// unlocked at the end; the CurrentState setter decides afterwards which item to check.
  /// </summary>
  private void fillStatesList()
  {
    // Check if there is some button that is checked. In this case we should release it.
    if (CheckedStateButton != null && CheckedStateButton.IsChecked)
    {
      // The handler is detached while the old button is unchecked so that onStateButtonCheck's
      // unchecked branch, which calls returnToPreviousState, cannot run from this reset.
      CheckedStateButton.onCheckAction = null;
      CheckedStateButton.IsChecked = false;
      CheckedStateButton.onCheckAction = onStateButtonCheck;
    }

    CheckedStateButton = null;
    statesList.ResetScrolling();
    statesList.IsLocked = true;
    statesList.Clear();

    // Every sub-page gets a BACK item, which Update's Escape handling and onStateButtonCheck rely
    // on; DEFAULT has none.
    switch (currentState)
    {
      case States.ADVENTURE:
        foreach (KeyValuePair<int, MapDescription> adv in MapsDescriptions.S.Descriptions)
        {
          if (adv.Value.Mode == GameModes.ADVENTURE)
            addStateListItem(States.ADVENTURE, !adv.Value.IsLocked(), adv.Key);
        }
        addStateListItem(States.BACK);
        break;

      // CONTINUE is added first, only when the default mode and map have a save, so index 0 is
      // CONTINUE or STORY, as the CurrentState setter expects.
      case States.DEFAULT:
        bool bDefaultStateContinue = Useful.CanGameBeContinued(defaultGameMode, defaultMapID);
        if (bDefaultStateContinue)
          addStateListItem(States.CONTINUE, true, defaultMapID);

        // add other menu items
        addStateListItem(States.STORY);
        addStateListItem(States.SURVIVAL, GlobalPlayerData.S.AvailableGameModes.Contains(GameModes.SURVIVAL));
        addStateListItem(States.ADVENTURE, GlobalPlayerData.S.AvailableGameModes.Contains(GameModes.ADVENTURE));
        addStateListItem(States.SETTINGS);
        if (IsStandalone)
          addStateListItem(States.EXIT);
        break;

      case States.PERSONA:
        foreach (KeyValuePair<int, CharacterDescription> persona in CharactersDescriptions.S.Descriptions)
        {
          PersonasListConfigurator personasConfigurator = new PersonasListConfigurator();
          personasConfigurator.UniqueID = persona;
          personasConfigurator.Persona = persona.Value;

          bool bNeedUnlock = (persona.Value.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsCharacterPurchased(persona.Key));

          addStateListItem(States.PERSONA, !bNeedUnlock, persona.Key);
        }

        addStateListItem(States.BACK);
        break;

      // Standalone splits settings into GENERAL (0) and HOT_KEYS (1) items whose LinkedIDs become
      // currentStateID; the other layout uses one item with LinkedID -1.
      case States.SETTINGS:
        if (IsStandalone)
        {
          addStateListItem(States.SETTINGS, true, (int)SettingsModes.GENERAL);
          addStateListItem(States.SETTINGS, true, (int)SettingsModes.HOT_KEYS);
        }
        else
          addStateListItem(States.SETTINGS);

        addStateListItem(States.BACK);
        break;

      case States.STORE:
        addStateListItem(States.STORE);
        addStateListItem(States.BACK);
        break;

      // Order matters: the CurrentState setter auto-checks index 1 (the STORY2 map) once the
      // tutorial was completed or skipped.
      case States.STORY:
        addStateListItem(States.STORY, GameModes.TUTORIAL);
        addStateListItem(States.STORY, GameModes.STORY2);
        addStateListItem(States.STORY, GameModes.STORY);
        addStateListItem(States.BACK);
        break;

      case States.SURVIVAL:
        addStateListItem(States.SURVIVAL, GameModes.SURVIVAL);
        addStateListItem(States.BACK);
        break;
    }

    statesList.IsLocked = false;
  }

  /// <summary>
  /// Rebuilds the shop list in two passes. It first maps each store good to its in-app container in
  /// goodsMap, dropping any entry with missing purchase data or an unknown product. It then adds
  /// every real-money container that is not a special offer and has a mapped good.
  /// </summary>
  private void fillShopItemsList()
  {
    shopItemsList.ResetScrolling();
    shopItemsList.IsLocked = true;
    shopItemsList.Clear();

    // search IAP containers
    VirtualGood[] virtualGoods = GameLauncher.SoomlaStoreAssets.GetGoods();
    bool bErrorFound = false;
    goodsMap.Clear();
    // goodsMap is cleared above and refilled on every call, so it always reflects the latest store
    // assets; Dictionary.Add throws if two goods resolve to the same container.
    for (int i = 0; i < virtualGoods.Length; i++) {
      VirtualGood virtualGood = virtualGoods[i];

      int containerID = IAPIdentifiers.S.FindIDByValue(virtualGood.ItemId);
      IAPContainer container = IAPData.S[containerID];
      if (container != null)
      {
        // The good's purchase type is cast directly to a market purchase; goods with no market
        // item are logged and left out of the shop.
        PurchaseWithMarket purchaseData = (PurchaseWithMarket) virtualGood.PurchaseType;
        if (purchaseData == null || purchaseData.MarketItem == null)
        {
          Debug.LogError("Can't add IAP container " + container.Title + " - invalid SOOMLA data!!!");
          bErrorFound = true;
          continue;
        }

        // hack - first check if product with such ID really exists in the store (it can be missing or not approved yet)
        {
          try
          {
            StoreInfo.GetPurchasableItemWithProductId(purchaseData.MarketItem.ProductId);
          }
          catch (System.Exception ex)
          {
            Debug.LogError("SOOMLA logic failure!");
            Debug.LogException(ex);
            bErrorFound = true;
            continue;
          }
        }


        // Only goods that passed both checks reach the map, and the second pass looks containers
        // up here.
        goodsMap.Add(container, virtualGood);
      }
      else
      {
        Debug.LogError("Can't show IAP container " + virtualGood.ItemId + " - container identifier is invalid!");
        bErrorFound = true;
      }
    }

    // first add in-game currency
    foreach (KeyValuePair<int, IAPContainer> kvp in IAPData.S.ContainersMap)
    {
      // In-game currency containers and special offers are not listed in this menu shop.
      if (kvp.Value.CurrencyType != IAPContainer.CurrencyTypes.REAL_MONEY || kvp.Value.IsSpecialOffer)
        continue;

      VirtualGood virtualGood = null;
      if (!goodsMap.TryGetValue(kvp.Value, out virtualGood)) {
        Debug.LogError("Can't show IAP container " + IAPIdentifiers.S.GetValue(kvp.Key) + " - virtual good is not registered!");
        bErrorFound = true;
        continue;
      }

      addIAPContainer(kvp.Value, virtualGood);
    }

    // last - show error window
    if (bFirstIAPItemsEnumeration && bErrorFound)
      UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/IAP/FailureMessage"), UIMessageBox.BackgroundTypes.SUICIDE);

    // The failure box appears only while bFirstIAPItemsEnumeration is true, and it is cleared
    // after every fill.
    bFirstIAPItemsEnumeration = false;
    shopItemsList.IsLocked = false;
  }

  /// <summary>
  /// The container itself is the list item's unique ID, and the owner is set so the item can call
  /// back into PurchaseItem.
  /// </summary>
  private void addIAPContainer(IAPContainer container, VirtualGood productData)
  {
    ShopItemsListConfigurator configurator = new ShopItemsListConfigurator();
    configurator.Owner = this;
    configurator.UniqueID = container;
    configurator.CurrentIAPContainer = container;
    configurator.IAPProductData = productData;

    shopItemsList.Add(configurator);
  }

  /// <summary>
  /// Fills the task panel for currentState, dispatching to the per-state fill method.
  /// Non-standalone shows, resets, locks and clears the list first, then decides whether to add the
  /// empty placeholder and label.
  /// </summary>
  private void fillTasksList()
  {
    if (!IsStandalone)
    {
      // Show list.
      tasksList.Visible = true;
      tasksList.ResetScrolling();
      tasksList.IsLocked = true;
      tasksList.Clear();

      // Pooled controls are reset as well as the list cleared, so no leftover quest or requirement
      // data stays on a reused row.
      for (int i = 0; i < tasksList.ControlsList.size; ++i)
        tasksList.ControlsList.buffer[i].Reset();
    }

    // States without a case here, such as DEFAULT or STORE, leave the list empty.
    switch (currentState)
    {
      case States.ADVENTURE:
        fillAdventureTasksList();
        break;

      case States.PERSONA:
        fillPersonaTasksList();
        break;

      case States.STORY:
        fillStoryTasksList();
        break;

      case States.SURVIVAL:
        fillSurvivalTasksList();
        break;
    }

    // Show or hide list due to it's emptiness.
    bool bShouldShowEmptyListMessage = IsStandalone ? !IsStandalone : (tasksList.ItemsCount == 0 && currentState != States.PERSONA);
    if (bShouldShowEmptyListMessage)
      addEmptyTaskItem();

    if (!IsStandalone)
    {
      NoTasksLabel.Visible = bShouldShowEmptyListMessage;
      if (NoTasksLabel.Visible)
      {
        // The empty-list text key comes from the saved mode, with ADVENTURE mapped to STORY.
        // Example: SURVIVAL gives "UI/GameMenu/NoEntities/SURVIVAL".
        NoTasksLabel.text = Locale.Instance.Get("UI/GameMenu/NoEntities/" + (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? GameModes.STORY : GlobalPlayerData.S.CurrentGameMode));
        UI.RepositionY(NoTasksLabel, yDefaultNoTasksLabelPosition);
      }

      // Unlock list.
      tasksList.IsLocked = false;
    }
  }

  /// <summary>
  /// Called for the CONTINUE item once the saved game is loaded. It shows the current quest (if
  /// any), the mode and map title and the current day. Without a quest, non-standalone shows a
  /// placeholder and a no-task or map-title message at the continue-specific label position.
  /// </summary>
  private void showContinueItem()
  {
    // Show current quest as task item.
    repositionTasksList(false);


    // Get current quest.
    QuestTaskData currentQuest = getCurrentQuest();

    // Set header depending on whether quest is present.
    if (IsStandalone)
    {
      EntitiesHeaderLabel.text = currentQuest != null ? Locale.Instance.Get("UI/Menu/CurrentQuest") : string.Empty;
    }
    else
    {
      string sMapTitle = Locale.Instance.Get(GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? "Adventures/" + MapIdentifiers.S.GetValue(defaultMapID) + "/Title"
                                                                                                       : "Maps/" + MapIdentifiers.S.GetValue(defaultMapID));
      EntitiesHeaderLabel.text = Locale.Instance.Get("UI/Menu/GameMode/" + GlobalPlayerData.S.CurrentGameMode) + ": [" + NGUIText.EncodeColor(Color.green) + "]" + sMapTitle + "[-]";
    }

    // Set current day count.
    AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());

    // Configure item.
    CurrentQuestTaskItem.Visible = currentQuest != null;
    // Non-standalone shows the quest row itself, so the tasks list keeps its default position
    // (false above).
    if (currentQuest != null)
    {
      CurrentQuestTaskItem.CurrentQuestTask = currentQuest;
    }
    else
    {
      if (!IsStandalone)
      {
        CurrentQuestTaskItem.ShowFakeEmptyElement();

        // show empty quests message
        if (GlobalPlayerData.S.IsSurvivalMode())
          NoTasksLabel.text = Locale.Instance.Get("UI/Map/Header") + " " + Locale.Instance.Get("Maps/" + MapIdentifiers.S.GetValue(currentMapDescriptor.ID));
        else
          NoTasksLabel.text = Locale.Instance.Get("UI/GameMenu/NoCurrentTask");

        UI.RepositionY(NoTasksLabel, ContinueStateNoTasksLabelYPosition);

        NoTasksLabel.Visible = true;
      }
    }
  }

  /// <summary>
  /// Fills the panel for a selected story map. A locked map lists its unlock requirements. An
  /// unlocked map shows the current quest above completed primary quests. It then sets the
  /// new-game, continue and unlock buttons.
  /// </summary>
  private void fillStoryTasksList()
  {
    bool isMapLocked = currentMapDescriptor.IsLocked();

    tempQuestTasksList.Clear();
    // Get current quest.
    QuestTaskData currentQuest = isMapLocked ? null : getCurrentQuest();

    if (isMapLocked)
    {
      if (IsStandalone)
      {
        // Set requirements list header.
        EntitiesHeaderLabel.text = Locale.Instance.Get(currentMapDescriptor.Mode == GameModes.STORY || currentMapDescriptor.Mode == GameModes.STORY2 ?
                                                        "UI/GameMenu/Story2UnlockRequirements" : "UI/GameMenu/AdventureUnlockRequirements");
      }
      else
      {
        // Set requirements list header.
        EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
        AdditionalEntitiesHeaderLabel.text = string.Empty;
      }

      // Clear adventure points label.
      AdventurePointsLabel.text = string.Empty;
    }
    else
    {
      if (IsStandalone)
      {
        // Set quests header.
        EntitiesHeaderLabel.text = currentQuest != null ? Locale.Instance.Get("UI/Menu/CurrentQuest") : string.Empty;
      }
      else
      {
        // Set quests header.
        EntitiesHeaderLabel.text = Locale.Instance.Get(currentQuest != null ? "UI/Menu/CurrentQuest" : "UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
        AdditionalEntitiesHeaderLabel.text = (currentQuest != null) ? Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GameModes.STORY) : string.Empty;
      }

      // Set current day count.
      AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
    }

    repositionTasksList(currentQuest != null);
    CurrentQuestTaskItem.Visible = currentQuest != null;
    if (currentQuest != null)
      CurrentQuestTaskItem.CurrentQuestTask = currentQuest;

    if (isMapLocked)
    {
      // Fill adventure requirements list.
      fillMapRequirementsList();
    }
    else
    {
      // Fill completed adventure quests.
      // first - save all completed quest descriptors to the temp list
      GameModes previousGameMode = GlobalPlayerData.S.CurrentGameMode;

      if (!IsStandalone)
      {
        foreach (int completedTaskId in GameClient.player.PlayerData.CompletedQuestTaskIDs)
        {
          QuestTaskDescriptor questDescriptor = QuestTasksSettings.S.GetQuestDescriptor(completedTaskId);
          // Secondary quests are left out; skipped quests are left out too, unless the saved mode
          // is TUTORIAL, where they are listed.
          if (!questDescriptor.IsPrimaryQuest || (questDescriptor.IsSkipped && previousGameMode != GameModes.TUTORIAL))
            continue;

          QuestTaskData questData = questDescriptor.GenerateTask(GameClient.player, true);
          questData.State = BaseTaskData.States.COMPLETED;
          // Zone and recipe tasks keep their own progress; for every other type the progress is
          // set to the target count so completed rows read as full.
          if (questData.Type != TaskTypes.REACH_ZONE && questData.Type != TaskTypes.LEARN_RECIPE)
            questData.CurrentAmount = questData.TargetObjectsCount;
          
          tempQuestTasksList.Add(questData);
        }

        // second - add completed tasks in reverted order
        for (int i = tempQuestTasksList.size - 1; i >= 0; i--)
          addTaskItem(tempQuestTasksList.buffer[i]);
      }
    }

    // Both buttons stay visible for story maps; a locked map disables only the new-game button.
    LeftButton.Visible = true;
    RightButton.Visible = true;
    LeftButton.IsDisabled = isMapLocked;
    if (UnlockButton != null)
      UnlockButton.Visible = (isMapLocked && currentMapDescriptor.CostInSkillPoints > 0);

    if (RightButton.Visible)
    {
      // Disable if it's not possible to continue current game.
      bool bCanBeContinued = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
      // A finished tutorial cannot be continued even when a save exists.
      if (GlobalPlayerData.S.CurrentGameMode == GameModes.TUTORIAL && GameClient.player.PlayerData.IsTutorialOver)
        bCanBeContinued = false;

      RightButton.IsDisabled = !bCanBeContinued;
    }

    // When continuing is not possible the left button reads as a new challenge instead of a new
    // game.
    LeftButton.Text = Locale.Instance.Get(RightButton.IsDisabled ? "UI/GameMenu/NewChallenge" : "UI/GameMenu/NewGame");

    configureUnlockedButton(currentMapDescriptor.CostInSkillPoints);
  }

  /// <summary>
  /// Same flow as fillStoryTasksList for adventure maps, except the buttons are hidden while the
  /// map is locked. The unlock button shows only for a paid map not yet bought, and the label shows
  /// adventure points instead of the day.
  /// </summary>
  private void fillAdventureTasksList()
  {
    bool isMapLocked = currentMapDescriptor.IsLocked();
    bool isMapUnlocked = !isMapLocked;

    tempQuestTasksList.Clear();
    // Get current quest.
    QuestTaskData currentQuest = isMapUnlocked ? getCurrentQuest() : null;

    // If current map is locked - show requirements list. Otherwise show current quest and list of completed map quests.

    if (isMapLocked)
    {
      // Set requirements list header.
      EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
    }
    else
    {
      if (IsStandalone)
        EntitiesHeaderLabel.text = currentQuest != null ? Locale.Instance.Get("UI/Menu/CurrentQuest") : string.Empty;
      else
        EntitiesHeaderLabel.text = Locale.Instance.Get(currentQuest != null ? "UI/Menu/CurrentQuest" : "UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
    }

    // additional header
    if (!IsStandalone)
      AdditionalEntitiesHeaderLabel.text = (currentQuest != null) ? Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GameModes.STORY) : string.Empty;

    repositionTasksList(currentQuest != null);
    CurrentQuestTaskItem.Visible = currentQuest != null;
    if (currentQuest != null)
      CurrentQuestTaskItem.CurrentQuestTask = currentQuest;

    // Completed quests are listed only for an unlocked map in the non-standalone layout; the
    // skipped-quest rule of the story list does not apply here.
    if (isMapUnlocked && !IsStandalone)
    {
      // Fill completed adventure quests.
      // first - save all completed quest descriptors to the temp list
      foreach (int completedTaskId in GameClient.player.PlayerData.CompletedQuestTaskIDs)
      {
        QuestTaskDescriptor questDescriptor = QuestTasksSettings.S.GetQuestDescriptor(completedTaskId);
        if (!questDescriptor.IsPrimaryQuest)
          continue;

        QuestTaskData questData = questDescriptor.GenerateTask(GameClient.player, true);
        questData.State = BaseTaskData.States.COMPLETED;
        if (questData.Type != TaskTypes.REACH_ZONE && questData.Type != TaskTypes.LEARN_RECIPE)
          questData.CurrentAmount = questData.TargetObjectsCount;
        
        tempQuestTasksList.Add(questData);
      }

      // second - add completed tasks in reverted order
      for (int i = tempQuestTasksList.size - 1; i >= 0; i--)
        addTaskItem(tempQuestTasksList.buffer[i]);
    }
    else if (isMapLocked)
    {
      // Fill adventure requirements list.
      fillMapRequirementsList();
    }

    // Hidden buttons keep whatever IsDisabled value they had, which the text choice below still
    // reads.
    LeftButton.Visible = isMapUnlocked;
    RightButton.Visible = isMapUnlocked;
    if (UnlockButton != null)
      UnlockButton.Visible = (isMapLocked && currentMapDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID));

    // Adventure points are always shown, whether or not the map is locked.
    AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/AdventurePoints"), GlobalPlayerData.S.AdventurePoints.ToString());

    // Show/hide continue current game button.
    if (RightButton.Visible)
    {
      bool bCanBeContinued = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
      RightButton.IsDisabled = !bCanBeContinued;
    }

    LeftButton.Text = Locale.Instance.Get(RightButton.IsDisabled ? "UI/GameMenu/NewChallenge" : "UI/GameMenu/NewGame");

    configureUnlockedButton(currentMapDescriptor.CostInSkillPoints);
  }

  /// <summary>
  /// Adds one row per unlock condition of currentMapDescriptor, each marked met or not. Conditions
  /// with a zero threshold produce no row. Standalone adds nothing.
  /// </summary>
  private void fillMapRequirementsList()
  {
    if (IsStandalone)
      return;

    // Days (only for adventures).
    if (currentMapDescriptor.Mode == GameModes.ADVENTURE || GlobalPlayerData.S.IsSurvivalMode(currentMapDescriptor.Mode))
    {
      // Adventure and survival maps first need their mode unlocked by days survived; the row is
      // met once that mode is in AvailableGameModes.
      AdventureRequirement daysRequirement = new AdventureRequirement();
      // Example: a survival map shows GameSettings.S.SurvivalModeUnlockDay in its title and is met
      // once SURVIVAL is available.
      int includeDaysCount = currentMapDescriptor.Mode == GameModes.ADVENTURE ? GameSettings.S.AdventureModeUnlockDay : GameSettings.S.SurvivalModeUnlockDay;
      daysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), includeDaysCount.ToString());
      daysRequirement.IsMet = GlobalPlayerData.S.AvailableGameModes.Contains(currentMapDescriptor.Mode == GameModes.ADVENTURE ? currentMapDescriptor.Mode : GameModes.SURVIVAL);
      addTaskItem(daysRequirement);
    }

    // Skill points.
    if (currentMapDescriptor.CostInSkillPoints > 0)
    {
      // Met once the map was bought with skill points, not when the player merely holds enough
      // points.
      AdventureRequirement skillPointsRequirement = new AdventureRequirement();
      skillPointsRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SkillPointsUnlockRequirement"), currentMapDescriptor.CostInSkillPoints.ToString());
      skillPointsRequirement.IsMet = GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID);
      addTaskItem(skillPointsRequirement);
    }

    // Only for adventures:
    if (currentMapDescriptor.Mode == GameModes.ADVENTURE)
    {
      // Days in Story1 mode.
      if (currentMapDescriptor.MinStory1ModeSurvivedDays > 0)
      {
        // Example: MinStory1ModeSurvivedDays 5 with a best of 7 days gives a met row; a best of 4
        // gives an unmet one.
        AdventureRequirement story1DaysRequirement = new AdventureRequirement();
        story1DaysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), currentMapDescriptor.MinStory1ModeSurvivedDays.ToString());
        story1DaysRequirement.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode >= currentMapDescriptor.MinStory1ModeSurvivedDays;
        addTaskItem(story1DaysRequirement);
      }

      // Days in Survival1 mode.
      if (currentMapDescriptor.MinSurvival1ModeSurvivedDays > 0)
      {
        AdventureRequirement survival1DaysRequirement = new AdventureRequirement();
        survival1DaysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SurvivalModeDaysRequirement"), currentMapDescriptor.MinSurvival1ModeSurvivedDays.ToString());
        survival1DaysRequirement.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode >= currentMapDescriptor.MinSurvival1ModeSurvivedDays;
        addTaskItem(survival1DaysRequirement);
      }

      // Days in Story2 mode.
      if (currentMapDescriptor.MinStory2ModeSurvivedDays > 0)
      {
        AdventureRequirement story2DaysRequirement = new AdventureRequirement();
        story2DaysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), currentMapDescriptor.MinStory2ModeSurvivedDays.ToString());
        story2DaysRequirement.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode >= currentMapDescriptor.MinStory2ModeSurvivedDays;
        addTaskItem(story2DaysRequirement);
      }

      // Days in Survival2 mode.
      if (currentMapDescriptor.MinSurvival2ModeSurvivedDays > 0)
      {
        AdventureRequirement survival2DaysRequirement = new AdventureRequirement();
        survival2DaysRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SurvivalModeDaysRequirement"), currentMapDescriptor.MinSurvival2ModeSurvivedDays.ToString());
        survival2DaysRequirement.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode >= currentMapDescriptor.MinSurvival2ModeSurvivedDays;
        addTaskItem(survival2DaysRequirement);
      }

      // Adventure points.
      if (currentMapDescriptor.RequiredAdventurePoints > 0)
      {
        AdventureRequirement adventurePointsRequirement = new AdventureRequirement();
        adventurePointsRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/AdventurePointsRequirement"), currentMapDescriptor.RequiredAdventurePoints.ToString());
        adventurePointsRequirement.IsMet = GlobalPlayerData.S.AdventurePoints >= currentMapDescriptor.RequiredAdventurePoints;
        addTaskItem(adventurePointsRequirement);
      }

      // Completed adventures.
      for (int i = 0; i < currentMapDescriptor.RequiredAdventuresList.Count; ++i)
      {
        int mapID = currentMapDescriptor.RequiredAdventuresList[i];
        string mapName = Locale.Instance.Get("Adventures/" + MapIdentifiers.S.GetValue(mapID) + "/Title");

        AdventureRequirement adventureCompletedRequirement = new AdventureRequirement();
        adventureCompletedRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/CompleteAdventureRequirement"), mapName);
        adventureCompletedRequirement.IsMet = GlobalPlayerData.S.CompletedAdventureIDs.Contains(mapID);
        addTaskItem(adventureCompletedRequirement);
      }

      // Completed story quests.
      for (int i = 0; i < currentMapDescriptor.RequiredStoryModeQuestsList.Count; ++i)
      {
        // Each required story quest becomes a row whose title is cut from the quest text.
        int missionID = currentMapDescriptor.RequiredStoryModeQuestsList[i];

        // Get quest title.
        string sTitle = UI.GetQuestTaskText(missionID);
        string sQuestTitle = "?";
        // The quest title is the text before the "{TitleEnd}" marker; without the marker the title
        // shows as "?".
        int titleEndIndex = sTitle.IndexOf("{TitleEnd}");
        if (titleEndIndex != -1)
          sQuestTitle = sTitle.Substring(0, titleEndIndex);

        AdventureRequirement missionCompletedRequirement = new AdventureRequirement();
        missionCompletedRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/CompleteStoryQuestRequirement"), sQuestTitle);
        missionCompletedRequirement.IsMet = GlobalPlayerData.S.WasStoryQuestEverCompleted(missionID);
        addTaskItem(missionCompletedRequirement);
      }
    }
  }

  /// <summary>
  /// A persona has a single unlock condition, its skill point cost, listed only when the cost is
  /// positive and outside standalone.
  /// </summary>
  private void fillPersonaRequirementsList()
  {
    if (currentCharacterDescriptor.CostInSkillPoints > 0 && !IsStandalone)
    {
      AdventureRequirement skillPointsRequirement = new AdventureRequirement();
      skillPointsRequirement.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SkillPointsUnlockRequirement"), currentCharacterDescriptor.CostInSkillPoints.ToString());
      skillPointsRequirement.IsMet = GlobalPlayerData.S.IsCharacterPurchased(currentCharacterDescriptor.ID);
      addTaskItem(skillPointsRequirement);
    }
  }

  /// <summary>
  /// Fills the panel for a survival map. A locked map lists requirements. An unlocked one lists
  /// completed global tasks supporting the saved mode, sorted with GlobalTasksWindow's comparator.
  /// Buttons are then shown and set as for adventures.
  /// </summary>
  private void fillSurvivalTasksList()
  {
    bool isMapLocked = currentMapDescriptor.IsLocked();

    repositionTasksList(false);

    tempTasksList.Clear();

    // Set header depending on whether map is locked.
    if (isMapLocked)
    {
      EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
    }
    else
    {
      EntitiesHeaderLabel.text = IsStandalone ? string.Empty : Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);

      // Set current day count.
      AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
    }
    
    if (isMapLocked)
    {
      // Fill adventure requirements list.
      fillMapRequirementsList();
    }
    else if (!IsStandalone)
    {
      // Fill completed global tasks.
      // first - save all completed task descriptors to the temp list
      foreach (int completedTaskId in GlobalPlayerData.S.CompletedGlobalTaskIDs)
      {
        GlobalTaskDescriptor globalDescriptor = GlobalTasksSettings.S.GetDescriptor(completedTaskId);
        // Unknown task IDs and tasks tied to other modes are skipped.
        if (globalDescriptor == null || !globalDescriptor.SupportedGameModesList.Contains(GlobalPlayerData.S.CurrentGameMode))
          continue;

        GlobalTaskData globalData = globalDescriptor.GenerateTask(GameClient.player, false);
        globalData.State = BaseTaskData.States.COMPLETED;
        
        tempTasksList.Add(globalData);
      }

      // second - sort and add completed tasks
      tempTasksList.Sort(GlobalTasksWindow.GlobalTasksComparator);
      // Sorting happens after filtering, so the comparator sees only tasks for this mode.
      for (int i = 0; i < tempTasksList.size; i++)
        addTaskItem(tempTasksList.buffer[i]);
    }

    LeftButton.Visible = !isMapLocked;
    RightButton.Visible = !isMapLocked;
    if (UnlockButton != null)
      UnlockButton.Visible = (isMapLocked && currentMapDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID));

    if (RightButton.Visible)
    {
      bool bCanBeContinued = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
      RightButton.IsDisabled = !bCanBeContinued;
    }

    LeftButton.Text = Locale.Instance.Get(RightButton.IsDisabled ? "UI/GameMenu/NewChallenge" : "UI/GameMenu/NewGame");

    configureUnlockedButton(currentMapDescriptor.CostInSkillPoints);
  }

  /// <summary>
  /// Only a persona still to be bought fills the panel; an owned or free persona adds nothing, and
  /// fillTasksList shows no empty message for PERSONA.
  /// </summary>
  private void fillPersonaTasksList()
  {
    bool bNeedUnlock = (currentCharacterDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsCharacterPurchased(currentCharacterDescriptor.ID));
    if (bNeedUnlock)
    {
      // Show requirements list.
      repositionTasksList(false);

      // Set requirements list header.
      EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");

      fillPersonaRequirementsList();
    }

    if (UnlockButton != null)
      UnlockButton.Visible = bNeedUnlock;

    configureUnlockedButton(currentCharacterDescriptor.CostInSkillPoints);
  }

  /// <summary>
  /// Returns the first primary quest in the task manager's order that is active, or completed with
  /// a completion zone (CompletionZoneID of 0 or more) and not delivered yet; null when there is
  /// none.
  /// </summary>
  private QuestTaskData getCurrentQuest()
  {
    QuestTaskData currentQuest = null;

    foreach (QuestTaskData questTaskData in GameClient.player.tasksManager.QuestTasks)
    {
      if (!questTaskData.IsPrimaryQuest)
        continue; // skip secondary quests!

      // A completed quest with no zone (a negative CompletionZoneID) or already delivered is not
      // current, so the search moves on.
      if (questTaskData.State == BaseTaskData.States.ACTIVE ||
        (questTaskData.State == BaseTaskData.States.COMPLETED && questTaskData.CompletionZoneID >= 0 && !questTaskData.IsDelivered))
      {
        currentQuest = questTaskData;
        break;
      }
    }

    return currentQuest;
  }

  /// <summary>
  /// Moves and resizes the tasks list relative to the baked values from Awake, shrinking it when
  /// the current-quest row is shown above it. It does nothing in standalone.
  /// </summary>
  private void repositionTasksList(bool bAllowHeader)
  {
    if (IsStandalone)
      return;

    // Example: baked y -100 and delta 80 give y -180 with the header, and -100 without it, so
    // calls never accumulate offsets.
    float yTaskСontainerPos = bAllowHeader ? yDefaultTasksListViewPosition - VisbileCurrentQuestTaskHeightDelta : yDefaultTasksListViewPosition;
    float ySbContainerPos = bAllowHeader ? yDefaultTasksScrollBarPosition - VisbileCurrentQuestTaskHeightDelta : yDefaultTasksScrollBarPosition;
    int scrollBarHeightOffset = bAllowHeader ? Mathf.RoundToInt(VisbileCurrentQuestTaskHeightDelta) : 0;

    // Update scroll bar.
    TasksListView.ScrollBar.Background.height = defaultTasksScrollBarBackgroundHeight - scrollBarHeightOffset;
    TasksListView.ScrollBar.Foreground.height = defaultTasksScrollBarThumbHeight - scrollBarHeightOffset;

    // Update task items part.
    Vector4 region = TasksListView.Panel.baseClipRegion;
    // Example: baked clip height 400 and delta 80 give 320 with the header.
    region.w = bAllowHeader ? defaultTasksListViewClippingRegionHeight - VisbileCurrentQuestTaskHeightDelta : defaultTasksListViewClippingRegionHeight;
    // The region is centred half its height below the top plus 10, so with height 320 its centre y
    // is -150; the 10 matches the offset applied in Start.
    region.y = -region.w * 0.5f + 10;
    TasksListView.Panel.baseClipRegion = region;
    // The list is reinitialised after the clip region changes so its items are laid out for the
    // new size.
    tasksList.Reinitialize(false);

    Useful.RepositionY(TasksListView.CachedTransform, yTaskСontainerPos);
    Useful.RepositionY(TasksListView.ScrollBar.cachedTransform, ySbContainerPos);
  }

  /// <summary>
  /// Only a visible unlock button is touched, so callers set Visible first. Example: cost 10 with 7
  /// skill points gives NOT_ENOUGH_SKILL_POINTS.
  /// </summary>
  private void configureUnlockedButton(int costInSkillPoints)
  {
    if (UnlockButton != null && UnlockButton.Visible)
    {
      UnlockButton.Phase = (costInSkillPoints <= GlobalPlayerData.S.SkillPoints) ? ((int)UnlockButtonPhases.DEFAULT) : ((int)UnlockButtonPhases.NOT_ENOUGH_SKILL_POINTS);
      UnlockButton.OverlayText = costInSkillPoints.ToString();
    }
  }

  /// <summary>
  /// Adds an item for the first map of gameMode, allowed when that map is unlocked, linked by map
  /// ID.
  /// </summary>
  private void addStateListItem(States state, GameModes gameMode)
  {
    MapDescription mapDescriptor = MapsDescriptions.S.GetFirstMapByMode(gameMode);
    bool isMapUnlocked = !mapDescriptor.IsLocked();

    addStateListItem(state, isMapUnlocked, mapDescriptor.ID);
  }

  /// <summary>
  /// linkedID -1 yields a generic title for the state; any other value names a map, adventure,
  /// character or settings page, and is stored as LinkedID for onStateButtonCheck.
  /// </summary>
  private void addStateListItem(States state, bool bAllowed = true, int linkedID = -1)
  {
    // Fill states list.
    UIGameMenuStatesListConfigurator configurator = new UIGameMenuStatesListConfigurator();

    switch (state)
    {
      case States.ADVENTURE:
        configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Adventure" : "Adventures/" + MapIdentifiers.S.GetValue(linkedID) + "/Title");
        break;

      case States.BACK:
        configurator.Title = Locale.Instance.Get("UI/GameMenu/Back");
        break;

      case States.CONTINUE:
        configurator.Title = Locale.Instance.Get("UI/MenuStates/Continue");
        break;

      case States.EXIT:
        configurator.Title = Locale.Instance.Get("UI/IngameMenu/Exit");
        break;

      case States.HELP:
        configurator.Title = Locale.Instance.Get("UI/MenuStates/Help");
        break;

      case States.PERSONA:
        configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Persona" : "Characters/" + CharactersIdentifiers.S.GetValue(linkedID));
        break;

      case States.SETTINGS:
        // The ID is read as a settings sub-page: -1 gives the plain settings title, 0 and 1 the
        // two standalone pages.
        SettingsModes mode = (SettingsModes)linkedID;
        switch (mode)
        {
          case SettingsModes.DEFAULT:
            configurator.Title = Locale.Instance.Get("UI/MenuStates/Settings");
            break;

          case SettingsModes.GENERAL:
            configurator.Title = Locale.Instance.Get("UI/MenuStates/GeneralSettings");
            break;

          case SettingsModes.HOT_KEYS:
            configurator.Title = Locale.Instance.Get("UI/Controls");
            break;
        }
        break;

      case States.STORE:
        configurator.Title = Locale.Instance.Get("UI/MenuStates/Store");
        break;

      case States.STORY:
        configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Story" : "Maps/" + MapIdentifiers.S.GetValue(linkedID));
        break;

      case States.SURVIVAL:
        configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Survival" : "Maps/" + MapIdentifiers.S.GetValue(linkedID));
        break;
    }

    configurator.IsAllowed = bAllowed;
    configurator.State = state;
    configurator.LinkedID = linkedID;
    // The localized title doubles as the item's unique ID.
    configurator.UniqueID = configurator.Title;

    statesList.Add(configurator);
  }

  /// <summary>
  /// The configurator is its own unique ID, so each placeholder is distinct from any task row.
  /// </summary>
  private void addEmptyTaskItem()
  {
    UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
    configurator.UniqueID = configurator; // pass reference to itself
    tasksList.Add(configurator);
  }

  /// <summary>
  /// Each task object is its own unique ID in the list.
  /// </summary>
  private void addTaskItem(QuestTaskData questTask)
  {
    UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
    configurator.UniqueID = questTask;
    configurator.CurrentQuestTask = questTask;
    tasksList.Add(configurator);
  }

  private void addTaskItem(GlobalTaskData globalTask)
  {
    UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
    configurator.UniqueID = globalTask;
    configurator.CurrentGlobalTask = globalTask;
    tasksList.Add(configurator);
  }

  private void addTaskItem(MapDescription adventure)
  {
    UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
    configurator.UniqueID = adventure;
    configurator.CurrentAdventure = adventure;
    tasksList.Add(configurator);
  }

  private void addTaskItem(AdventureRequirement adventureRequirement)
  {
    UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
    configurator.UniqueID = adventureRequirement;
    configurator.CurrentAdventureRequirement = adventureRequirement;
    tasksList.Add(configurator);
  }

  /// <summary>
  /// Handles both checking and unchecking of state buttons. Checking always unchecks the previous
  /// button silently, then quits, steps back, or switches state and loads the selected map, save or
  /// persona. Unchecking the active button returns to DEFAULT.
  /// </summary>
  private void onStateButtonCheck(UICheckButton button)
  {
    if (button.IsChecked)
    {
      // The previous button is unchecked with its handler detached, so this method does not
      // re-enter through the unchecked branch.
      if (CheckedStateButton != null && CheckedStateButton != button)
      {
        CheckedStateButton.onCheckAction = null;
        CheckedStateButton.IsChecked = false;
        CheckedStateButton.onCheckAction = onStateButtonCheck;
      }

      CheckedStateButton = (UIMenuStateButton)button;
      // Input is blocked before quitting so nothing else reacts while the application shuts down.
      if (CheckedStateButton.State == States.EXIT)
      {
        UI.IsInputBlocked = true;
        Application.Quit();
        return;
      }

      // Handle exit from some state.
      if (CheckedStateButton.State == States.BACK)
      {
        if (currentState == States.SETTINGS)
        {
          // save settings
          GlobalPlayerData.S.SaveData();
        }

        returnToPreviousState();
      }
      else
      {
        // Save current state configurator.
        currentStateID = CheckedStateButton.LinkedID;

        // Fix strange case when user quit the 'Settings' window and clicks on the same button.
        if (currentState == States.SETTINGS)
          currentState = States.NONE;

        // Update state.
        CurrentState = CheckedStateButton.State;
        // For these states the description and icon are refreshed after the state change; the map
        // states get theirs from showModeDescription below.
        switch (currentState)
        {
          case States.DEFAULT:
          case States.PERSONA:
          case States.STORE:
          case States.SETTINGS:
          case States.HELP:
            showStateDescription();
            break;
        }

        // Only items linked to a map or persona (ID 0 or more) load data; generic items with -1
        // just switch the page.
        if (currentStateID >= 0)
        {
          switch (currentState)
          {
            case States.STORY:
            case States.SURVIVAL:
            case States.ADVENTURE:
              // Map item clicked - save current game mode and current level and fill states list again.
              currentMapDescriptor = MapsDescriptions.S.GetMapByID(currentStateID);
              // The chosen map becomes the saved mode and map before the reset, so CompleteReset
              // loads that game before fillTasksList runs as its callback.
              GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
              GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
              GlobalPlayerData.S.SaveData();

              // The task list is filled from the callback, after the reset finishes, because it
              // reads GameClient.player data.
              GameClient.S.CompleteReset(fillTasksList);
              showModeDescription();
              break;

            case States.CONTINUE:
              // Save current mode and level.
              currentMapDescriptor = MapsDescriptions.S.GetMapByID(currentStateID);

              // A reset is needed only when the saved mode differs; otherwise the loaded game
              // already matches and the continue item is shown at once.
              if (GlobalPlayerData.S.CurrentGameMode != currentMapDescriptor.Mode)
              {
                GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
                GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
                GlobalPlayerData.S.SaveData();
                GameClient.S.CompleteReset(showContinueItem);
              }
              else
                showContinueItem();

              showModeDescription();
              break;

            case States.PERSONA:
              currentCharacterDescriptor = CharactersDescriptions.S.GetCharByID(currentStateID);
              fillTasksList();
              break;
          }
        }
      }
    }
    else if (!button.IsChecked && CheckedStateButton == button)
      returnToPreviousState();
  }

  /// <summary>
  /// Always goes to DEFAULT, whatever the previous state was, which rebuilds the top-level list.
  /// </summary>
  private void returnToPreviousState()
  {
    CheckedStateButton = null;
    CurrentState = States.DEFAULT;
  }

  /// <summary>
  /// Shows the saved game mode: its description text and, in standalone, mode and map labels plus a
  /// map texture, or otherwise the mode's HUD and header icons.
  /// </summary>
  private void showModeDescription()
  {
    // display current state description if we are in default state (for PC)
    if (!IsStandalone || (currentState != States.DEFAULT && currentState != States.CONTINUE))
      ModeDescriptionLabel.text = Locale.Instance.Get("UI/GameModes/Descriptions/" + GlobalPlayerData.S.CurrentGameMode).Replace(@"\n", "\n");

    // Computed for every layout but used only by the non-standalone branch.
    string sTextureSuffix = string.Empty;

    switch (GlobalPlayerData.S.CurrentGameMode)
    {
      case GameModes.ADVENTURE: sTextureSuffix = "golden_skull"; break;
      case GameModes.STORY: sTextureSuffix = "white_skull"; break;
      case GameModes.STORY2: sTextureSuffix = "white_skull"; break;
      case GameModes.SURVIVAL: sTextureSuffix = "red_skull"; break;
      case GameModes.SURVIVAL2: sTextureSuffix = "red_skull"; break;
      case GameModes.TUTORIAL: sTextureSuffix = "white_skull"; break;
    }

    // The map title labels read currentMapDescriptor, so it must be set before this call, as
    // onStateButtonCheck does.
    if (IsStandalone)
    {
      switch (GlobalPlayerData.S.CurrentGameMode)
      {
        case GameModes.ADVENTURE:
          CurrentModeLabel.text = Locale.Instance.Get("Adventures/" + MapIdentifiers.S.GetValue(currentMapDescriptor.ID) + "/Title");
          ModeLabel.text = Locale.Instance.Get("UI/MenuStates/Adventure");
          break;

        case GameModes.STORY:
        case GameModes.STORY2:
        case GameModes.TUTORIAL:
          CurrentModeLabel.text = Locale.Instance.Get("Maps/" + MapIdentifiers.S.GetValue(currentMapDescriptor.ID));
          ModeLabel.text = Locale.Instance.Get("UI/MenuStates/Story");
          break;

        case GameModes.SURVIVAL:
        case GameModes.SURVIVAL2:
          CurrentModeLabel.text = Locale.Instance.Get("Maps/" + MapIdentifiers.S.GetValue(currentMapDescriptor.ID));
          ModeLabel.text = Locale.Instance.Get("UI/MenuStates/Survival");
          break;
      }

      // Map texture.
      UI.LoadDynamicTexture(MapTexture, "/PC/" + GlobalPlayerData.S.CurrentGameMode);
      MapTexture.Visible = true;
    }
    else
    {
      // Show state icon (can't occur during Loading phase) - for HUD.
      UI.LoadDynamicTexture(DynamicTexture, "/HUD/" + sTextureSuffix);
      DynamicTexture.Visible = true;

      // Show state icon (can't occur during Loading phase) - for compact mode.
      UI.LoadDynamicTexture(HeaderTexture, "/Menu/" + GlobalPlayerData.S.CurrentGameMode.ToString());
      HeaderTexture.Visible = true;
    }
  }

  /// <summary>
  /// Shows the description for currentState, the settings title in standalone, or a HUD icon chosen
  /// by state otherwise.
  /// </summary>
  private void showStateDescription()
  {
    // display current state description if we are in default state (for PC)
    if (!IsStandalone || (currentState != States.DEFAULT && currentState != States.CONTINUE))
      ModeDescriptionLabel.text = Locale.Instance.Get("UI/GameMenu/StatesDescriptions/" + currentState).Replace(@"\n", "\n");

    if (IsStandalone)
    {
      if (currentState == States.SETTINGS)
        ModeLabel.text = Locale.Instance.Get("UI/MenuStates/Settings");

      MapTexture.Visible = false;
    }
    else
    {
      // Show state icon (can't occur during Loading phase) - for HUD.
      string sTextureSuffix = string.Empty;
      // States without a case leave the suffix empty, and the icon is then hidden below.
      switch (currentState)
      {
        case States.DEFAULT:
          sTextureSuffix = "menu_default";
          break;

        case States.HELP:
          sTextureSuffix = "menu_help";
          break;

        case States.SETTINGS:
          sTextureSuffix = "menu_settings";
          break;

        case States.STORE:
          sTextureSuffix = "menu_shop";
          break;
      }
      UI.LoadDynamicTexture(DynamicTexture, "/HUD/" + sTextureSuffix);
      DynamicTexture.Visible = (sTextureSuffix.Length > 0);
    }
  }

  /// <summary>
  /// Starts a new game on currentMapDescriptor. Until the tutorial is completed or skipped it first
  /// proposes the tutorial; when a save exists it asks for confirmation.
  /// </summary>
  private void onLeftButtonClick(UICustomButton button)
  {
    // first tutorial message if we haven't tried 'tutorial' game mode
    if (currentMapDescriptor.Mode != GameModes.TUTORIAL && !GlobalPlayerData.S.WasTutorialModeCompleted && !GlobalPlayerData.S.PlayerSkippedTutorial)
    {
      UIMessageBoxSettings settings = new UIMessageBoxSettings();

      // set message box settings
      settings.Mode = UIMessageBox.Modes.YES_NO;
      settings.Message = Locale.Instance.Get("UI/TutorialSkippingProposal");
      settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
      settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
      // "No" starts the first tutorial map instead of the selected one, and still marks the
      // tutorial as skipped so the proposal is not repeated.
      settings.OnLeftButtonClick = () =>
      {
        currentMapDescriptor = MapsDescriptions.S.GetFirstMapByMode(GameModes.TUTORIAL);
        GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
        GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
        GlobalPlayerData.S.PlayerSkippedTutorial = true;
        GlobalPlayerData.S.SaveData();
        selectPersona();
      };
      // "Yes" marks the tutorial as skipped and calls this method again; the proposal check now
      // fails, so the normal start flow runs.
      settings.OnRightButtonClick = () =>
      {
        GlobalPlayerData.S.PlayerSkippedTutorial = true;
        GlobalPlayerData.S.SaveData();
        onLeftButtonClick(button);
      };

      // show message box
      UIMessageBox.Show(settings);
      return;
    }

    // standard game start
    string confirmationMessage = string.Empty;
    // A confirmation is needed only when a save exists that the new game would overwrite.
    if (Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID))
      confirmationMessage = Locale.Instance.Get("UI/Messages/NewGameStartConfirmation");

    if (confirmationMessage.Length == 0)
      selectPersona();
    else
    {
      UIMessageBoxSettings settings = new UIMessageBoxSettings();

      // set message box settings
      settings.Mode = UIMessageBox.Modes.YES_NO;
      settings.Message = confirmationMessage;
      settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
      settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
      settings.OnRightButtonClick = () => { selectPersona(); };

      // show message box
      UIMessageBox.Show(settings);
    }
  }

  /// <summary>
  /// The character is always 0.
  /// </summary>
  private void selectPersona()
  {
    processNewGameStart(0);
  }

  /// <summary>
  /// Begins a fresh game on currentMapDescriptor with the given character. It reports an analytics
  /// event, shows the fade and loading screen, deletes the old save, and resets per-mode checkpoint
  /// and death data. It then saves and loads the scene asynchronously.
  /// </summary>
  private void processNewGameStart(int characterID)
  {
    // Adventures report the map identifier; other modes report the mode name.
    string eventName = currentMapDescriptor.Mode == GameModes.ADVENTURE ? "Adventure start" : "New game start";
    string paramValue = currentMapDescriptor.Mode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(currentMapDescriptor.ID) : currentMapDescriptor.Mode.ToString();
    UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "ID", paramValue);


    // The loading screen is raised to panel depth 205 so it is drawn above the menu while the
    // scene loads.
    UIFade.AddToScene();
    LoadingScreenController.ResetSavedIndicatorDegrees = true;
    LoadingScreenController.AddToScene();
    LoadingScreenController.Instance.PanelDepth = 205;
    // The old save is deleted before the new game begins, which is what the confirmation in
    // onLeftButtonClick warns about.
    Useful.RemoveGameSave(currentMapDescriptor.Mode, currentMapDescriptor.ID);
    GlobalPlayerData.S.GetModeData(currentMapDescriptor.Mode).CurrentCharacterID = characterID;
    GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
    // The branch reads the saved mode, not the map's own mode, so callers keep the two in step.
    if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
      loadedSceneName = currentMapDescriptor.SceneName;
    else
    {
      loadedSceneName = Useful.GetSceneNameToLoad();

      // Story and tutorial runs restart with no checkpoint (task ID -1) and zero deaths; the
      // tutorial also loses its completed flag.
      switch (GlobalPlayerData.S.CurrentGameMode)
      {
        case GameModes.STORY:
          GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = -1;
          GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 0;
          break;

        case GameModes.STORY2:
          GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = -1;
          GlobalPlayerData.S.Story2ModeCurrentDeathsCount = 0;
          break;

        case GameModes.TUTORIAL:
          GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID = -1;
          GlobalPlayerData.S.TutorialModeCurrentDeathsCount = 0;
          GlobalPlayerData.S.IsCurrentTutorialModeCompleted = false;
          break;
      }
    }
    // Saved before the scene load begins, so the new game's settings are on disk.
    GlobalPlayerData.S.SaveData();
    // Static caches from a previous session are cleared so the next scene starts with fresh
    // fog-of-war, pickup aggregation and placeholder state.
    MiniMapWindow.ResetFOWTextures();
    PickupObject.ResetAggregationData();
    ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;
    GlobalPlayerData.S.ResetPurchasedForVirtualCurrencyIAPContainers(GlobalPlayerData.S.CurrentGameMode);
    // Loads the scene asynchronously, with the fade and loading screen covering the transition.
    Application.LoadLevelAsync(loadedSceneName);
  }

  /// <summary>
  /// Continues the saved game: same loading steps as a new game but without deleting the save or
  /// resetting checkpoints, deaths or purchases.
  /// </summary>
  private void onRightButtonClick(UICustomButton button)
  {
    UIFade.AddToScene();
    LoadingScreenController.ResetSavedIndicatorDegrees = true;
    LoadingScreenController.AddToScene();
    LoadingScreenController.Instance.PanelDepth = 205;
    GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
    loadedSceneName = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? currentMapDescriptor.SceneName : Useful.GetSceneNameToLoad();
    MiniMapWindow.ResetFOWTextures();
    PickupObject.ResetAggregationData();
    ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;
    Application.LoadLevelAsync(loadedSceneName);
  }

  /// <summary>
  /// Spends skill points to unlock the selected map, or the persona in the PERSONA state, then
  /// enables the matching states list item and refreshes the task panel.
  /// </summary>
  private void onUnlockButtonClick(UICustomButton button)
  {
    // check if we have enough skill points
    if (GlobalPlayerData.S.SkillPoints < currentMapDescriptor.CostInSkillPoints)
    {
      UIMessageBox.Show(new UIMessageBoxSettings() { Mode = UIMessageBox.Modes.OK, Message = Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"), LeftButtonText = Locale.Instance.Get("UI/Global/Ok") });
      return;
    }

    // buy this map/character
    GlobalPlayerData.S.SkillPoints -= currentMapDescriptor.CostInSkillPoints;
    // The running total of spent points grows by the same amount deducted above.
    GlobalPlayerData.S.TotalSkillPointsSpent += currentMapDescriptor.CostInSkillPoints;

    // Stays true unless the map is still locked after purchase, in which case the states list item
    // is left disabled.
    bool bUnlockNeeded = true;
    // Persona purchases register the character; every other state registers the map.
    if (currentState == States.PERSONA)
      GlobalPlayerData.S.RegisterPurchasedCharacter(currentCharacterDescriptor.ID);
    else
    {
      // Buying a non-adventure map also makes its game mode available, without duplicating an
      // existing entry.
      GlobalPlayerData.S.RegisterPurchasedMap(currentMapDescriptor.ID);

      // update available game modes for adventures
      if (currentMapDescriptor.Mode != GameModes.ADVENTURE && !GlobalPlayerData.S.AvailableGameModes.Contains(currentMapDescriptor.Mode))
        GlobalPlayerData.S.AvailableGameModes.Add(currentMapDescriptor.Mode);

      // some adventures may be not available for unlock (for example StoryMode2)
      if (currentMapDescriptor.IsLocked())
        bUnlockNeeded = false;
    }
    GlobalPlayerData.S.SaveData();

    // refresh states list item if we unlock something
    if (bUnlockNeeded)
    {
      // try to find config that triggered unlock logic - change its 'IsAllowed' flag and refresh it
      int searchedConfigID = currentState == States.PERSONA ? currentCharacterDescriptor.ID : currentMapDescriptor.ID;
      // Only the first item with the current state and the bought ID is enabled and redrawn.
      for (int i = 0; i < statesList.ItemsCount; ++i)
      {
        UIGameMenuStatesListConfigurator configurator = statesList[i];
        if (configurator.State == currentState && configurator.LinkedID == searchedConfigID)
        {
          configurator.IsAllowed = true;
          statesList.UpdateItem(configurator, false);
          break;
        }
      }
    }

    fillTasksList();
  }

  /// <summary>
  /// Box colliders are rebuilt after a resize so click areas match the new layout.
  /// </summary>
  private void onScreenResize()
  {
    UI.ForceUpdateBoxColliders(CachedGameObject);
  }
  #endregion

  #region Global fields
  /// <summary>
  /// Stored list of states configurators.
  /// </summary>
  private UIList<UIMenuStateButton, UIGameMenuStatesListConfigurator> statesList;

  /// <summary>
  /// Stored list of task configurators.
  /// </summary>
  private UIList<UIMenuTaskItem, UIGameMenuTaskItemsListConfigurator> tasksList;

  /// <summary>
  /// Stored list of shop item configurators.
  /// </summary>
  private UIList<UIShopItem, ShopItemsListConfigurator> shopItemsList;

  /// <summary>
  /// Current quest task item.
  /// </summary>
  private UIMenuTaskItem CurrentQuestTaskItem;

  /// <summary>
  /// Current in-menu state.
  /// </summary>
  private States currentState = States.NONE;

  /// <summary>
  /// Get current in-menu state ID (for links).
  /// </summary>
  private int currentStateID = -1;

  /// <summary>
  /// Checked state button.
  /// </summary>
  [NonSerialized, HideInInspector]
  public UIMenuStateButton CheckedStateButton;
  #endregion

  #region Local fields
  /// <summary>
  /// Selected map, set when a map or continue item is chosen or when the tutorial is started from
  /// the proposal; read by the fill methods and the start and continue buttons.
  /// </summary>
  private MapDescription currentMapDescriptor;
  /// <summary>
  /// Selected persona, set when a persona item is chosen; read by the persona fill methods and the
  /// unlock purchase.
  /// </summary>
  private CharacterDescription currentCharacterDescriptor;
  /// <summary>
  /// Map used for the default menu's CONTINUE item, chosen in Start; 0 when the saved mode is
  /// unavailable.
  /// </summary>
  private int defaultMapID = -1;
  private string loadedSceneName = string.Empty;
  /// <summary>
  /// At most one of this and menuHotKeysWindowInstance is open at a time; the CurrentState setter
  /// opens and closes them and nulls each reference on close.
  /// </summary>
  private MenuSettingsWindow menuSettingsWindowInstance;
  private MenuHotKeysWindow menuHotKeysWindowInstance;
  private GameModes defaultGameMode;

  private float yDefaultStatesListViewPosition;
  private float yDefaultStatesScrollBarPosition;
  private int defaultStatesScrollBarBackgroundHeight;
  private int defaultStatesScrollBarThumbHeight;
  private float defaultStatesListViewClippingRegionHeight;
  private float yDefaultTasksListViewPosition;
  private float yDefaultTasksScrollBarPosition;
  private float yDefaultNoTasksLabelPosition;
  private int defaultTasksScrollBarBackgroundHeight;
  private int defaultTasksScrollBarThumbHeight;
  private float defaultTasksListViewClippingRegionHeight;
  /// <summary>
  /// Reused across fills and cleared at the start of each, so completed tasks can be filtered and
  /// reordered before being added to the list.
  /// </summary>
  private BetterList<GlobalTaskData> tempTasksList = new BetterList<GlobalTaskData>();
  private BetterList<QuestTaskData> tempQuestTasksList = new BetterList<QuestTaskData>();

  /// <summary>
  /// Real time before which standalone hot keys are ignored; each handled key press or a
  /// splash-screen close pushes it 0.3 seconds ahead.
  /// </summary>
  private float nextHotKeyTime;

  /// <summary>
  /// Gates the one-time IAP failure box in fillShopItemsList and is cleared at the end of every
  /// fill.
  /// </summary>
  private bool bFirstIAPItemsEnumeration;

  // Map from IAP container to virtual good.
  private Dictionary<IAPContainer, VirtualGood> goodsMap = new Dictionary<IAPContainer, VirtualGood>();
  #endregion
}
