/*
 * Shows a modal message box with one or two buttons, driven by a static UIInfoBoxSettings that
 * Show stores before it opens the window, because Awake and Start both read it. Awake sizes the
 * full-screen highlight and its collider, saves the button positions and picks the one- or
 * two-button layout. Start fills in the text and icon, applies a 2x scale on phone resolutions and
 * arms auto-closure. Update runs the auto-close timer and the confirm hotkey. A click either
 * closes the box and runs its callback after the close animations end, or runs the callback and
 * leaves the box open.
 */
using System;
using UnityEngine;

public class UIInfoBox : UIWindow
{
  /// <summary>
  /// Set in Awake, and cleared in OnDestroy only by the instance it points to.
  /// </summary>
  public static UIInfoBox Instance = null;

  /// <summary>
  /// Shared by all instances, and each Show call overwrites it.
  /// </summary>
  private static UIInfoBoxSettings settings;

  public UISprite Background;
  public UISprite Hilight;

  public UILabel MessageLabel;
  public UITexture DynamicTexture;

  public UICustomButton ActionButton;
  public UICustomButton RightActionButton;

  public UICollisionControl CollisionControl;

  private const float iPhoneResolutionScaleFactor = 2f;
  /// <summary>
  /// 0 means no auto-closure is pending; any other value is the realtimeSinceStartup time at which
  /// the box closes.
  /// </summary>
  private float closureTime = 0f;
  /// <summary>
  /// Half the unscaled background width. It is set only on phone resolutions and reused by
  /// scaleRightActionButton to shift the buttons.
  /// </summary>
  private float widthOffset;
  private float buttonsWidthOffset;

  private BoxCollider2D BoxCollision;

  private float xDefaultActionButtonPos;
  private float xDefaultRightActionButtonPos;

  /// <summary>
  /// Stays at -1 until the first frame without animation; after that it holds the earliest time the
  /// confirm hotkey may fire.
  /// </summary>
  private float nextHotKeyTime = -1f;

  public static void Show(UIInfoBoxSettings settings, AudioClip customOpeningSound = null)
  {
    // Has to be stored before OpenWindow, because the new window's Awake reads it.
    UIInfoBox.settings = settings;
    UIWindowsManager.OpenWindow<UIInfoBox>(UIWindow.AnimationTypes.FADE_AND_SCALE, customOpeningSound);
  }

  protected override void Awake()
  {
      base.Awake();
    Hilight.width = UIRoot.Root.activeWidth;
    Hilight.height  = UIRoot.Root.activeHeight;

    BoxCollision = GetComponent<BoxCollider2D>();
    UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

    Background.Phase = (Int32) settings.BackgroundType;

    // Saved before any repositioning, so that ChangeMode can restore the two-button layout later.
    xDefaultActionButtonPos = ActionButton.CachedTransform.localPosition.x;
    xDefaultRightActionButtonPos = RightActionButton.CachedTransform.localPosition.x;

    ActionButton.onClickAction = onActionButtonClick;
    RightActionButton.onClickAction = onRightActionButtonClick;

    // The initial call only sets button visibility and centering; phone scaling is left to Start.
    ChangeMode (settings.Mode, true);

    Instance = this;
  }

  void Start() {

    bool isPhone;
    if (Useful.IsPhoneResolution (out isPhone)) {

      float scaleFactor = iPhoneResolutionScaleFactor;

      // Each offset is the unscaled size divided by the factor, so it is half the original size.
      // For example, a 400-wide background gives widthOffset 200 before the widget is doubled to
      // 800.
      widthOffset = Mathf.Round (Background.width / scaleFactor);
      float texturOffset = Mathf.Round (DynamicTexture.width / scaleFactor);
      float labelOffset = Mathf.Round (MessageLabel.width / scaleFactor);
      float buttonOffset = Mathf.Round (Background.height / scaleFactor);
      // Half the sprite width times two, so it equals the unscaled button sprite width.
      buttonsWidthOffset = Mathf.Round (ActionButton.GetSprite (0).width / scaleFactor * 2f);

      UI.ScaleWidget (Background, scaleFactor, scaleFactor);
      UI.ScaleWidget (DynamicTexture, scaleFactor, scaleFactor);
      MessageLabel.fontSize = Mathf.RoundToInt (MessageLabel.fontSize * scaleFactor);
      MessageLabel.width = Mathf.RoundToInt (MessageLabel.width * scaleFactor);

      // Moves each element left by half the background width and right by half the texture width,
      // to follow the doubled widgets.
      UI.RepositionX (DynamicTexture, DynamicTexture.cachedTransform.localPosition.x - widthOffset + texturOffset);
      UI.RepositionX (MessageLabel, MessageLabel.cachedTransform.localPosition.x - labelOffset + texturOffset);

      UILabel buttonLabel = ActionButton.GetLabel ((Int32)UIButton.LabelsTypes.COMMON);
      buttonLabel.fontSize = Mathf.RoundToInt (buttonLabel.fontSize * scaleFactor);
      buttonLabel.width = Mathf.RoundToInt (buttonLabel.width * scaleFactor);
      buttonLabel.height = Mathf.RoundToInt (buttonLabel.height * scaleFactor);

      ActionButton.ScaleContents (scaleFactor, scaleFactor);
      UI.RepositionY (ActionButton, ActionButton.CachedTransform.localPosition.y - buttonOffset);
      scaleRightActionButton ();
    }

    MessageLabel.text = settings.Message;
    ActionButton.Text = settings.ButtonText;
    // The right button's label is filled in only when that button is visible, which is YES_NO
    // mode.
    if (RightActionButton.Visible) {
      RightActionButton.Text = settings.RightButtonText;
    }

    // A non-empty CustomIconPostfix takes priority over the icon chosen by MessageType.
    if (settings.CustomIconPostfix.Length > 0) {
      UI.LoadDynamicTexture (DynamicTexture, settings.CustomIconPostfix);
    } else {
      UI.LoadInfoTexture(DynamicTexture, settings.MessageType);
    }

    // A negative period, including the default -1, turns auto-closure off. A period of 0 closes
    // the box on the first frame without animation.
    if (settings.AutoClosurePeriod >= 0) {
      closureTime = Time.realtimeSinceStartup + settings.AutoClosurePeriod;
    }
  }

  protected override void Update() {
    base.Update();

    // Waits for the opening animation to finish, and fires only once because closureTime is set
    // back to 0.
    if (!IsAnimating &&
      closureTime != 0 &&
      Time.realtimeSinceStartup >= closureTime) {
      closureTime = 0;
      //if the OnButtonClick is already attached to a close action, we don't need to close window when animations end,
      //because it would break the chain. Otherwise, for example, settings window auto-closure functionality will not work
      if (settings.OnButtonClick != null) {
        UIWindowsManager.OnAnimationsEnd = () => {
          settings.OnButtonClick();
        };
      }
      Close();
    }

    // The first frame without animation arms the hotkey 0.2 s later, so a key already held when
    // the box opens is not accepted at once.
    if (nextHotKeyTime == -1f && !IsAnimating) {
      nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
    }

    // The confirm key works only in OK mode. Holding it down repeats the action every 0.2 s for as
    // long as the box stays active.
    if (nextHotKeyTime != -1f && 
      Time.realtimeSinceStartup >= nextHotKeyTime &&
        IsActive() && 
        Input.GetKey(GlobalPlayerData.S.HotKeySettings.Confirm.Code) && 
        settings.Mode == UIMessageBox.Modes.OK)
    {
      onActionButtonClick(null);
      nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
    }
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    UITexturesManager.Unload(DynamicTexture);

    // Clears the static reference only if it still points here, so a newer box's reference is
    // kept.
    if (UIInfoBox.Instance == this) {
      UIInfoBox.Instance = null;
    }
  }

  /// <summary>
  /// On Android, the back button acts like the action button in OK mode and does nothing in any
  /// other mode.
  /// </summary>
  public override void OnAndroidBackButtonClick () {
    if (settings.Mode == UIMessageBox.Modes.OK) {
      onActionButtonClick (null);
    }
  }

  protected override void onScreenResize()
  {
    Hilight.width = UIRoot.Root.activeWidth;
    Hilight.height = UIRoot.Root.activeHeight;

    UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

    base.onScreenResize();
  }

  /// <summary>
  /// YES_NO shows both buttons; any other mode hides the right button and centers the action button
  /// at x 0. When switching to two buttons after startup, the saved default positions are restored
  /// and phone scaling is applied again.
  /// </summary>
  public void ChangeMode(UIMessageBox.Modes mode, bool bInitial = false) {
    RightActionButton.Visible = (mode == UIMessageBox.Modes.YES_NO);

    if (!RightActionButton.Visible) {
      UI.RepositionX(ActionButton, 0);
    } else if (!bInitial) {
      UI.RepositionX(ActionButton, xDefaultActionButtonPos);
      UI.RepositionX(RightActionButton, xDefaultRightActionButtonPos);

      bool isPhone;
      if (Useful.IsPhoneResolution (out isPhone)) {
        scaleRightActionButton ();
      }
    }
  }

  /// <summary>
  /// Doubles the right button and spreads the pair apart. With widthOffset 200 and
  /// buttonsWidthOffset 120, the action button moves 80 left and the right button moves 80 right,
  /// level with the action button. It relies on the offsets set in the phone branch of Start.
  /// </summary>
  void scaleRightActionButton () {
    if (RightActionButton.Visible) {

      const float scaleFactor = iPhoneResolutionScaleFactor;

      UI.RepositionX(ActionButton, ActionButton.CachedTransform.localPosition.x - widthOffset + buttonsWidthOffset);

      UILabel buttonLabel = RightActionButton.GetLabel ((Int32)UIButton.LabelsTypes.COMMON);
      buttonLabel.fontSize = Mathf.RoundToInt (buttonLabel.fontSize * scaleFactor);
      buttonLabel.width = Mathf.RoundToInt (buttonLabel.width * scaleFactor);
      buttonLabel.height = Mathf.RoundToInt (buttonLabel.height * scaleFactor);

      RightActionButton.ScaleContents (scaleFactor, scaleFactor);

      UI.RepositionXY(RightActionButton, RightActionButton.CachedTransform.localPosition.x + widthOffset - buttonsWidthOffset, ActionButton.CachedTransform.localPosition.y);
    }
  }

  /// <summary>
  /// The button argument is not read, so the hotkey and the Android back handler pass null. When
  /// the box closes, OnButtonClick runs after the window manager reports that animations have
  /// ended; otherwise it runs at once and the box stays open.
  /// </summary>
  private void onActionButtonClick(UICustomButton button) {
    if (settings.CloseWindowOnActionButtonClick) {
      //if the OnButtonClick is already attached to a close action, we don't need to close window when animations end,
      //because it would break the chain. Otherwise, for example, settings window auto-closure functionality will not work
      if (settings.OnButtonClick != null) {
        UIWindowsManager.OnAnimationsEnd = () => {
          settings.OnButtonClick();
        };
      }
      Close();
    } else if (settings.OnButtonClick != null) {
      settings.OnButtonClick();
    }
  }

  /// <summary>
  /// Works like onActionButtonClick, but uses the right button's close flag and callback.
  /// </summary>
  private void onRightActionButtonClick(UICustomButton button) {
    if (settings.CloseWindowOnRightActionButtonClick) {
      //if the OnButtonClick is already attached to a close action, we don't need to close window when animations end,
      //because it would break the chain. Otherwise, for example, settings window auto-closure functionality will not work
      if (settings.OnRightButtonClick != null) {
        UIWindowsManager.OnAnimationsEnd = () => {
          settings.OnRightButtonClick();
        };
      }
      Close();
    } else if (settings.OnRightButtonClick != null) {
      settings.OnRightButtonClick();
    }
  }

  /// <summary>
  /// Cast to int and applied as the Background sprite phase in Awake.
  /// </summary>
  public enum BackgroundTypes
  {
    DEFAULT = 0,
    RATING = 1,
    QUEST_COMPLETION = 2,
    BOOK = 3,
    WARNING = 4
  }
}
