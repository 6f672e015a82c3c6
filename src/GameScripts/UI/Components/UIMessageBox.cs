/*
 * A modal message box whose setup comes from one static settings object. Show stores the settings
 * and asks the window manager to open the window, and Awake and Start then read that static to
 * pick the plain or texture variant of each button, wire click handlers and hide unused parts; on
 * phone resolutions they also double sizes and shift positions. Update fires the left-button
 * handler when the optional auto-close deadline passes or, in OK mode, when the confirm hot key is
 * held. Every button handler copies the checkbox state into a static flag. When a handler closes
 * the box, it defers the caller's callback to the window manager's end-of-animation hook. Because
 * settings is static, it must be set before the window is created, and a later Show replaces it
 * for any box still open.
 */
using UnityEngine;

public class UIMessageBox : UIWindow
{
    #region Constants
    /// <summary>
    /// Cast to int and used as the Background sprite phase in Awake, so the member order fixes the
    /// phase index chosen.
    /// </summary>
    public enum BackgroundTypes
    {
        DEFAULT,
        SUICIDE,
    }
    
    /// <summary>
    /// Cast to int and used as the Hilight sprite phase in Awake, so the member order fixes the
    /// phase index chosen.
    /// </summary>
    public enum ShadowTypes
    {
        DEFAULT,
        SUICIDE,
    }
    
    /// <summary>
    /// YES_NO shows both buttons. OK hides the right button, centres the left one at x 0, and lets
    /// the confirm hot key and the Android back button act as a left-button click.
    /// </summary>
    public enum Modes
    {
        YES_NO,
        OK,
    }
    #endregion
    
    #region Controls
	public UISprite Header;
	public UISprite Background;
    public UISprite Hilight;
    public UILabel HeaderLabel;
    public UILabel MessageLabel;
    public UICustomButton CloseButton;
    public UICustomButton LeftButton;
    public UICustomButton RightButton;
    public UICustomButton LeftTextureButton;
    public UICustomButton RightTextureButton;
    public UICheckButton CheckBox;
    public UICollisionControl CollisionControl;
    #endregion
    
    #region Callbacks
    /// <summary>
    /// Read by Awake, Start, Update and every handler of the open instance, so it must be non-null
    /// before the window's Awake runs.
    /// </summary>
    public static UIMessageBoxSettings settings = null;
    #endregion
	
	#region Variables
    /// <summary>
    /// The window's own collider, kept the same size as the full-screen Hilight shade here and
    /// again on every screen resize.
    /// </summary>
    private BoxCollider2D BoxCollision = null;
    #endregion
    
	#region Static methods
    /// <summary>
    /// Reset to false in each Awake and set from the checkbox only when a handler runs with
    /// ShowCheckBox on, so callers should read it inside their callback or after the box closes.
    /// </summary>
    public static bool WasCheckBoxChecked = false;
    public static void Show(UIMessageBoxSettings settings)
    {
        UIMessageBox.settings = settings;
        // The settings are stored first because the window's setup reads them from the static
        // field, not from an argument.
        UIWindowsManager.OpenWindow<UIMessageBox>(AnimationTypes.FADE_AND_SCALE);
    }
    #endregion
    
    #region Methods MonoBehaviour
    /// <summary>
    /// Absolute realtimeSinceStartup deadline for auto-close, where 0 means no deadline. Handlers
    /// zero it so Update cannot fire a second close.
    /// </summary>
    private float   closureTime = 0.0f;
    
    protected override void Awake()
    {
        base.Awake();

        WasCheckBoxChecked = false;
        // The shade sprite covers the whole active UI area, and the window's collider is sized to
        // the same rectangle.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
        
        // HeaderText must not be null. An empty string hides the header, its label and the close
        // button, so a headerless box has no close button.
        bool    hasHeader = settings.HeaderText.Length > 0;
        if(hasHeader)
        {
            HeaderLabel.text = settings.HeaderText;
            CloseButton.onClickAction = onCloseButtonClick;
        }
        
        Header.Visible = hasHeader;
        HeaderLabel.Visible = hasHeader;
        CloseButton.Visible = hasHeader;
        
        Background.Phase = (int)settings.BackgroundType;
        Hilight.Phase = (int)settings.ShadowType;
        
        // Each side uses either its plain or its texture button and hides the other one; Start
        // derives leftButton and rightButton again in the same way.
        UICustomButton leftButton = settings.UseLeftTextureButton ? LeftTextureButton : LeftButton;
        UICustomButton rightButton = settings.UseRightTextureButton ? RightTextureButton : RightButton;
        (settings.UseLeftTextureButton ? LeftButton : LeftTextureButton).Visible = false;
        (settings.UseRightTextureButton ? RightButton : RightTextureButton).Visible = false;
        
        leftButton.onClickAction = onLeftButtonClick;
        // In OK mode the right button gets no click handler and is hidden, and the left one is
        // moved to x 0.
        if(settings.Mode == Modes.YES_NO)
        {
            rightButton.onClickAction = onRightButtonClick;
        }
        else
        {
            UI.RepositionX(leftButton, 0.0f);
            rightButton.Visible = false;
        }
        
        // A centred icon is placed at x 0 inside its texture button; an uncentred icon keeps its
        // place and may be shifted in Start on phones.
        if(settings.UseLeftTextureButton && settings.CenterLeftTexture)
        {
            UI.RepositionX(LeftTextureButton.GetTexture(0), 0.0f);
        }
        
        if(settings.UseRightTextureButton && settings.CenterRightTexture)
        {
            UI.RepositionX(RightTextureButton.GetTexture(0), 0.0f);
        }
        
        // Only a button whose caller callback is null is marked not clickable; its handler stays
        // attached.
        if(settings.MakeButtonWithNoCallbackUnclickable)
        {
            if(settings.OnLeftButtonClick == null)
            {
                leftButton.IsClickable = false;
            }
            
            if(settings.OnRightButtonClick == null)
            {
                rightButton.IsClickable = false;
            }
        }
        
        if(settings.AllowClosureViaScreenTap)
        {
            // A tap on the collision control behaves like the left button, passing a null button.
            CollisionControl.onClickAction = delegate() {
                                                    onLeftButtonClick(null);
                                                };
        }
    }
    
    /// <summary>
    /// Runs after Awake, so it sees the visibility chosen there. It sets icons, checkbox text and
    /// layout, and fills the message and button texts only after the layout is done.
    /// </summary>
    private void Start()
    {
        UICustomButton leftButton = settings.UseLeftTextureButton ? LeftTextureButton : LeftButton;
        UICustomButton rightButton = settings.UseRightTextureButton ? RightTextureButton : RightButton;
        if(settings.UseLeftTextureButton)
        {
            leftButton.DynamicIconSubFolder = settings.LeftTextureButtonIconPath;
            leftButton.DynamicIcon = settings.LeftTextureButtonIconName;
        }
        if(settings.UseRightTextureButton)
        {
            rightButton.DynamicIconSubFolder = settings.RightTextureButtonIconPath;
            rightButton.DynamicIcon = settings.RightTextureButtonIconName;
        }
        
        CheckBox.Visible = settings.ShowCheckBox;
        if(CheckBox.Visible)
        {
            CheckBox.Text = settings.CheckBoxText;
        }
        
        // Half the header height before any scaling. The final block uses it to move the header up
        // and the body down.
        float   headerOffest = Header.height * 0.5f;
        bool    useMultSprites = false;
        // Every size below is doubled. The half values are taken before scaling because the old
        // size divided by 2 equals the growth on each side of a centred widget. For example, a
        // 400-wide background grows to 800, which is 200 further each way, and halfBgWidth is 200.
        if(Useful.IsPhoneResolution(out useMultSprites))
        {
            float   scale = 2.0f;
            float   halfBgWidth = Mathf.Round(Background.width / scale);
            float   halfMsgLabelWidth = Mathf.Round(MessageLabel.width / scale);
            float   halfBgHeight = Mathf.Round(Background.height / scale);
            float   halfLeftButtonWidth = Mathf.Round(leftButton.GetSprite(0).width / scale);
            float   halfRightButtonWidth = Mathf.Round(rightButton.GetSprite(0).width / scale);
            
            UI.ScaleWidget(Background, scale, scale);
            
            if(Header.Visible)
            {
                UI.ScaleWidget(Header, scale, scale);
                // Becomes the new half height minus the old half height halved. For example, a
                // 40-high header gives an old offset of 20, and after doubling the offset is
                // 80*0.5 - 20/2 = 30.
                headerOffest = Header.height * 0.5f - headerOffest / scale;
                CloseButton.CachedTransform.localScale = new Vector3(scale, scale, scale);
                HeaderLabel.Alias = null;
                HeaderLabel.fontSize = Mathf.RoundToInt(HeaderLabel.fontSize * scale);
                // The header parts move up by half the original background height, less the
                // background's own y, to follow the top edge of the enlarged background.
                UI.RepositionY(Header, Header.cachedTransform.localPosition.y + halfBgHeight - Background.cachedTransform.localPosition.y);
                UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + halfBgHeight - Background.cachedTransform.localPosition.y);
                UI.RepositionXY(CloseButton, CloseButton.CachedTransform.localPosition.x + halfBgWidth, CloseButton.CachedTransform.localPosition.y + halfBgHeight - Background.cachedTransform.localPosition.y);
            }
            
            MessageLabel.fontSize = Mathf.RoundToInt(MessageLabel.fontSize * scale);
            MessageLabel.width = Mathf.RoundToInt(MessageLabel.width * scale);
            // Doubling the width adds the old width, and the label then moves left by half of that
            // added width.
            UI.RepositionX(MessageLabel, MessageLabel.cachedTransform.localPosition.x - halfMsgLabelWidth);
            
            if(CheckBox.Visible)
            {
                UILabel checkBoxLabel = CheckBox.GetLabel(0);
                UISprite checkBoxSprite = CheckBox.GetSprite(0);
                checkBoxLabel.fontSize = Mathf.RoundToInt(checkBoxLabel.fontSize * scale);
                checkBoxLabel.width = Mathf.RoundToInt(checkBoxLabel.width * scale);
                checkBoxLabel.height = Mathf.RoundToInt(checkBoxLabel.height * scale);
                
                float halfCheckBoxWidth = Mathf.Round(checkBoxSprite.width / scale);
                float halfCheckBoxHeight = Mathf.Round(checkBoxSprite.height / scale);
                float halfCheckBoxColliderWidth = Mathf.Round(CheckBox.BoxCollision.size.x / scale);
                CheckBox.ScaleContents(scale, scale);
                // The collider half width is read before ScaleContents, but this half height is
                // read after it, so it comes from the scaled collider.
                float halfCheckBoxColliderHeight = Mathf.Round(CheckBox.BoxCollision.size.y / scale);
                
                UI.RepositionXY(checkBoxLabel, checkBoxLabel.cachedTransform.localPosition.x + halfCheckBoxWidth, checkBoxLabel.cachedTransform.localPosition.y + halfCheckBoxHeight * 0.5f);
                // The checkbox moves left by its sprite half width plus half the collider half
                // width, and down toward the bottom of the enlarged background.
                UI.RepositionXY(CheckBox, CheckBox.CachedTransform.localPosition.x - halfCheckBoxWidth - halfCheckBoxColliderWidth * 0.5f, CheckBox.CachedTransform.localPosition.y - halfBgHeight + halfCheckBoxColliderHeight);
            }
            
            UILabel leftButtonLabel = leftButton.GetLabel(0);
            UILabel rightButtonLabel = rightButton.GetLabel(0);

            leftButtonLabel.fontSize = Mathf.RoundToInt(leftButtonLabel.fontSize * scale);
            leftButtonLabel.width = Mathf.RoundToInt(leftButtonLabel.width * scale);
            leftButtonLabel.height = Mathf.RoundToInt(leftButtonLabel.height * scale);
            
            rightButtonLabel.fontSize = Mathf.RoundToInt(rightButtonLabel.fontSize * scale);
            rightButtonLabel.width = Mathf.RoundToInt(rightButtonLabel.width * scale);
            rightButtonLabel.height = Mathf.RoundToInt(rightButtonLabel.height * scale);
            
            // For an uncentred icon, the icon moves left by half its growth and the label moves
            // right by half of what doubling its current font size would add. For example, a
            // 64-wide icon moves 32 left and a font size of 40 moves the label 20 right.
            if(settings.UseLeftTextureButton && !settings.CenterLeftTexture)
            {
                UITexture leftTexture = leftButton.GetTexture(0);
                UILabel leftLabel = leftButton.GetLabel(0);
                float halfTextureWidth = Mathf.Round((leftTexture.width * scale  - leftTexture.width) * 0.5f);
                float halfLabelWidth = Mathf.Round((leftLabel.fontSize * scale - leftLabel.fontSize) / 2.0f);
                UI.RepositionX(leftTexture, leftTexture.cachedTransform.localPosition.x - halfTextureWidth);
                UI.RepositionX(leftLabel, leftLabel.cachedTransform.localPosition.x + halfLabelWidth);
            }
            
            if(settings.UseRightTextureButton && !settings.CenterRightTexture)
            {
                UITexture rightTexture = rightButton.GetTexture(0);
                UILabel rightLabel = rightButton.GetLabel(0);
                float halfTextureWidth = Mathf.Round((rightTexture.width * scale  - rightTexture.width) * 0.5f);
                float halfLabelWidth = Mathf.Round((rightLabel.fontSize * scale - rightLabel.fontSize) / 2.0f);
                UI.RepositionX(rightTexture, rightTexture.cachedTransform.localPosition.x - halfTextureWidth);
                UI.RepositionX(rightLabel, rightLabel.cachedTransform.localPosition.x + halfLabelWidth);
            }
            
            leftButton.ScaleContents(scale, scale);
            rightButton.ScaleContents(scale, scale);
            // In YES_NO mode the buttons are pushed outward to the enlarged background's sides by
            // half its width minus half their own, and down by half its height. In OK mode the
            // left button only moves down and stays centred.
            if(settings.Mode == Modes.YES_NO)
            {
                UI.RepositionXY(leftButton, leftButton.CachedTransform.localPosition.x - halfBgWidth + halfLeftButtonWidth, leftButton.CachedTransform.localPosition.y - halfBgHeight);
                UI.RepositionXY(rightButton, rightButton.CachedTransform.localPosition.x + halfBgWidth - halfRightButtonWidth, rightButton.CachedTransform.localPosition.y - halfBgHeight);
            }
            else
            {
                UI.RepositionY(leftButton, leftButton.CachedTransform.localPosition.y - halfBgHeight);
            }
        }
        
        // Runs at every resolution. The header group moves up and the body moves down by
        // headerOffest + 1, so an unscaled 40-high header moves everything by 21.
        if(Header.Visible)
        {
            float   offset = headerOffest + 1;
            UI.RepositionY(Header, Header.cachedTransform.localPosition.y + offset);
            UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + offset);
            UI.RepositionY(CloseButton, CloseButton.CachedTransform.localPosition.y + offset);
            UI.RepositionY(Background, Background.cachedTransform.localPosition.y - offset);
            UI.RepositionY(MessageLabel, MessageLabel.cachedTransform.localPosition.y - offset);
            if(CheckBox.Visible)
            {
                UI.RepositionY(CheckBox, CheckBox.CachedTransform.localPosition.y - offset);
            }
            UI.RepositionY(leftButton, leftButton.CachedTransform.localPosition.y - offset);
            // The right button is visible only in YES_NO mode, so only then does it move.
            if(rightButton.Visible)
            {
                UI.RepositionY(rightButton, rightButton.CachedTransform.localPosition.y - offset);
            }
        }
        
        MessageLabel.text = settings.Message;

        leftButton.Text = settings.LeftButtonText;
        if(settings.Mode == Modes.YES_NO)
        {
            rightButton.Text = settings.RightButtonText;
        }
        
        // A negative period, the default -1, disables auto-close. Zero or more sets a deadline in
        // unscaled real time, which keeps counting while Time.timeScale is 0.
        if(settings.AutoClosurePeriod >= 0.0f)
        {
            closureTime = Time.realtimeSinceStartup + settings.AutoClosurePeriod;
        }
    }
    
    private float nextHotKeyTime = -1.0f;
    
    protected override void Update()
    {
        base.Update();
        
        // The deadline only fires once the open animation has finished, and zeroing it first stops
        // another call on the next frame.
        if(!IsAnimating && (closureTime != 0.0f) && (Time.realtimeSinceStartup >= closureTime))
        {
            closureTime = 0.0f;
            onLeftButtonClick(null);
        }
        
        // The first frame after the animation ends arms a 0.2 s hot-key delay, so a confirm key
        // held while the box opens does not close it at once.
        if(nextHotKeyTime == -1.0f && !IsAnimating)
        {
            nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
        }
        
        // Input.GetKey is true for as long as the key is held, so the 0.2 s gap restarted after
        // each press limits repeats; only OK mode responds to the key.
        if (nextHotKeyTime != -1.0f && Time.realtimeSinceStartup >= nextHotKeyTime && IsActive() &&
            Input.GetKey (GlobalPlayerData.S.HotKeySettings.Confirm.Code) && settings.Mode == Modes.OK)
        {
            onLeftButtonClick(null);
            nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;
        }
    }
    
    protected override void onScreenResize()
    {
        // The shade and the collider are resized to the new active area before the base resize
        // handling runs.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
        
        base.onScreenResize();
    }
    
    /// <summary>
    /// Back acts as the close button when a header is shown, otherwise as the left button in OK
    /// mode. A headerless YES_NO box ignores it.
    /// </summary>
    public override void OnAndroidBackButtonClick()
    {
        if(CloseButton.Visible)
        {
            onCloseButtonClick(CloseButton);
        }
        else if(settings.Mode ==  Modes.OK)
        {
            onLeftButtonClick(null);
        }
    }
    #endregion
    
    #region Callbacks methods
    /// <summary>
    /// Assigning OnAnimationsEnd replaces any hook already set, and the caller's callback runs
    /// after the close animation instead of during the click.
    /// </summary>
    private void onCloseButtonClick(UICustomButton button)
    {
        if(settings.ShowCheckBox)
        {
            WasCheckBoxChecked = CheckBox.IsChecked;
        }
        closureTime = 0.0f;
        if(settings.OnCloseButtonClick != null)
        {
            UIWindowsManager.OnAnimationsEnd = delegate() {
                settings.OnCloseButtonClick();
            };
        }
        Close(AnimationTypes.FADE_AND_SCALE);
    }
    
    /// <summary>
    /// Also reached from screen taps, auto-close, the hot key and the back button, each with a null
    /// button. When CloseWindowOnLeftButtonClick is false the box stays open and the callback is
    /// invoked directly, so it must be set in that case.
    /// </summary>
    private void onLeftButtonClick(UICustomButton button)
    {
        if(settings.ShowCheckBox)
        {
            WasCheckBoxChecked = CheckBox.IsChecked;
        }
        if(settings.CloseWindowOnLeftButtonClick)
        {
            closureTime = 0.0f;
            if(settings.OnLeftButtonClick != null)
            {
                UIWindowsManager.OnAnimationsEnd = delegate() {
                    settings.OnLeftButtonClick();
                };
            }
            Close(AnimationTypes.FADE_AND_SCALE);
        }
        else
        {
            settings.OnLeftButtonClick();
        }
    }
    
    /// <summary>
    /// Wired only in YES_NO mode. When CloseWindowOnRightButtonClick is false the box stays open
    /// and the callback is invoked directly, so it must be set in that case.
    /// </summary>
    private void onRightButtonClick(UICustomButton button)
    {
        if(settings.ShowCheckBox)
        {
            WasCheckBoxChecked = CheckBox.IsChecked;
        }
        if(settings.CloseWindowOnRightButtonClick)
        {
            closureTime = 0.0f;
            if(settings.OnRightButtonClick != null)
            {
                UIWindowsManager.OnAnimationsEnd = delegate() {
                    settings.OnRightButtonClick();
                };
            }
            Close(AnimationTypes.FADE_AND_SCALE);
        }
        else
        {
            settings.OnRightButtonClick();
        }
    }
    #endregion
}
