using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Incarnation window
/// </summary>
public class ResurrectionWindow : UIWindow
{
    #region Inspector variables

    #region Buttons

    /// <summary>
    /// Close button
    /// </summary>
    public UICustomButton CloseButton;

    /// <summary>
    /// Left option button
    /// </summary>
    public UICustomButton LeftButton;

    /// <summary>
    /// Right option button
    /// </summary>
    public UICustomButton RightButton;

    /// <summary>
    /// Left texture button
    /// </summary>
    public UICustomButton LeftTextureButton;

    /// <summary>
    /// Right texture button
    /// </summary>
    public UICustomButton RightTextureButton;

    #endregion

    /// <summary>
    /// Window header
    /// </summary>
    public UISprite Header;

    /// <summary>
    /// Background sprite
    /// </summary>
    public UISprite Background;

    /// <summary>
    /// Highlight
    /// </summary>
    public UISprite Hilight;

    /// <summary>
    /// Overlay sprite
    /// </summary>
    public UISprite Overlay;

    /// <summary>
    /// Dynamic token texture
    /// </summary>
    public UITexture DynamicIcon;

    /// <summary>
    /// Header label
    /// </summary>
    public UILabel HeaderLabel;

    /// <summary>
    /// Message label
    /// </summary>
    public UILabel MessageLabel;

    /// <summary>
    /// Status label
    /// </summary>
    public UILabel StatusLabel;

    /// <summary>
    /// Amount label
    /// </summary>
    public UILabel AmountLabel;

    #endregion

    #region Variables

    /// <summary>
    /// Window settings
    /// </summary>
    static ResurrectionWindowSettings settings = null;

    /// <summary>
    /// Hilight collision area
    /// </summary>
    private BoxCollider2D BoxCollision;

    /// <summary>
    /// Left button
    /// </summary>
    private UICustomButton leftButton;

    /// <summary>
    /// Right button
    /// </summary>
    private UICustomButton rightButton;

    #endregion

    /// <summary>
    /// Show window
    /// </summary>
    public static void Show(ResurrectionWindowSettings settings)
    {
        // The static settings must be set before opening, because Awake reads them immediately.
        // Opening the window any other way leaves settings null, and Awake throws on
        // settings.Message.
        ResurrectionWindow.settings = settings;

        UIWindowsManager.OpenWindow<ResurrectionWindow>();
    }

    #region UI callbacks

    /// <summary>
    /// Called when object is initialised
    /// </summary>
    protected override void Awake()
    {
        // Call base
        base.Awake();

        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        // Get collision area
        BoxCollision = GetComponent<BoxCollider2D>();

        // Resize collision area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Update header
        HeaderLabel.text = Locale.Instance.Get("UI/Resurrection/Header");

        // Update message
        MessageLabel.text = settings.Message;

        int standardItemsCount = 0;
        int specialItemsCount = 0;
        Item specialItem = null;

        // A null result is treated the same as no items.
        List<Item> items = GameClient.player.Inventory.GetItemsByType(Item.Types.RESURRECTION);
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                // Items that still require activation are never counted.
                if (item.RequiresActivation)
                    continue;

                // An item with activations counts as special. specialItem ends up as the last such
                // item found, and its icon is shown.
                if (item.ActivationsCount > 0)
                {
                    specialItemsCount += item.Amount;
                    specialItem = item;
                }
                else
                {
                    standardItemsCount += item.Amount;
                }
            }
        }

        // Special items take priority. For example, 2 special and 5 standard shows 2; 0 special
        // and 5 standard shows 5.
        int count = specialItemsCount > 0 ? specialItemsCount : standardItemsCount;
        // A zero count shows an empty label. The status strings below format AmountLabel.text, not
        // count.
        AmountLabel.text = count > 0 ? count.ToString() : string.Empty;

        if (specialItemsCount > 0)
        {
            StatusLabel.text = string.Format(Locale.Instance.Get("UI/Resurrection/SpecialRevivalItems"), AmountLabel.text);
        }
        else if (count > 0)
        {
            StatusLabel.text = string.Format(Locale.Instance.Get("UI/Resurrection/RevivalItems"), AmountLabel.text);
        }
        else
        {
            // Primary maps use the STORY1 variant of the no-items message.
            StatusLabel.text = Locale.Instance.Get((int)Useful.GetCurrentMapType() == (int)MapTypes.PRIMARY ? "UI/Resurrection/NoRevivalItems_STORY1" : "UI/Resurrection/NoRevivalItems");
        }

        string dynamicIcon = string.Empty;

        if (specialItem != null)
        {
            dynamicIcon = specialItem.IconName;
        }
        else
        {
            // Without a special item the golden_token icon is shown, even when only standard items
            // exist.
            dynamicIcon = "golden_token";
        }

        UI.LoadDynamicTexture(DynamicIcon, "/Items/" + dynamicIcon);

        // Assign close button callback
        CloseButton.onClickAction = onCloseButtonClick;

        // Set window background
        Background.Phase = (count > 0) ? (int)BackgroundTypes.HAS_SPECIAL_ITEM : (int)BackgroundTypes.NO_SPECIAL_ITEM;

        // Only the chosen variant of each side gets a callback. The other variant is hidden.
        leftButton = settings.UseLeftTextureButton ? LeftTextureButton : LeftButton;
        rightButton = settings.UseRightTextureButton ? RightTextureButton : RightButton;

        (settings.UseLeftTextureButton ? LeftButton : LeftTextureButton).Visible = false;
        (settings.UseRightTextureButton ? RightButton : RightTextureButton).Visible = false;

        // Assign left button callback
        leftButton.onClickAction = onLeftButtonClick;

        // Assign right button callback
        rightButton.onClickAction = onRightButtonClick;

        // if settings is telling us to center left side texture
        if (settings.UseLeftTextureButton && settings.CenterLeftTexture)
            UI.RepositionX(LeftTextureButton.GetTexture(0), 0, true);

        // if settings is telling us to center right side texture
        if (settings.UseRightTextureButton && settings.CenterRightTexture)
            UI.RepositionX(RightTextureButton.GetTexture(0), 0, true);

        // Disable clickable state if there is no action assigned
        if (settings.OnLeftButtonClick == null)
            leftButton.IsClickable = false;
        // A missing action makes the button unclickable. This guards the direct invoke in the
        // click handlers when the window does not close.
        if (settings.OnRightButtonClick == null)
            rightButton.IsClickable = false;
    }

    /// <summary>
    /// Called on the frame when a script is enabled just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        // If left button should be textured
        if (settings.UseLeftTextureButton)
        {
            // Assign button paths
            leftButton.DynamicIconSubFolder = settings.LeftTextureButtonIconPath;
            // Icon subfolders default to "Items" in the settings.
            leftButton.DynamicIcon = settings.LeftTextureButtonIconName;
        }

        // If right button should be textured
        if (settings.UseRightTextureButton)
        {
            // Assign button paths
            rightButton.DynamicIconSubFolder = settings.RightTextureButtonIconPath;
            rightButton.DynamicIcon = settings.RightTextureButtonIconName;
        }

        bool bIsPhoneResolution = false;

        // Phone resolutions get a layout doubled in size, adjusted by hand below.
        if (Useful.IsPhoneResolution(out bIsPhoneResolution))
        {
            float scaleX = 2.0f;
            float scaleY = 2.0f;

            // Backup heights for future
            float overlayOldHeight = Overlay.height;
            float dynamicIconOldHeight = DynamicIcon.height;
            float amountLabelOldHeight = AmountLabel.height;
            float statusLabelOldHeight = StatusLabel.height;
            float messageLabelOldHeight = MessageLabel.height;
            float header = Header.height * 0.5f;

            // Backup margins for future
            float widthMargin = Mathf.Round(Background.width / scaleX);
            // Margins are measured before scaling. A centred widget 600 wide grows to 1200, so
            // each edge moves out by 300, which is Background.width / scaleX.
            float messageMarginX = Mathf.Round(MessageLabel.width / scaleX);
            float statusMarginX = Mathf.Round(StatusLabel.width / scaleX);
            float heightMargin = Mathf.Round(Background.height / scaleY);
            float leftMargin = Mathf.Round(leftButton.GetSprite(0).width / scaleX);
            float rightMargin = Mathf.Round(rightButton.GetSprite(0).width / scaleX);
            // The amount label's offset from the overlay is captured before scaling, so it can be
            // restored relative to the scaled overlay.
            float amountAdjustment = AmountLabel.cachedTransform.localPosition.y - Overlay.cachedTransform.localPosition.y;

            // Scaling happens only after every pre-scale size above has been recorded.
            UI.ScaleWidget(Background, scaleX, scaleY);
            UI.ScaleWidget(Header, scaleX, scaleY);
            UI.ScaleWidget(Overlay, scaleX, scaleY);
            UI.ScaleWidget(DynamicIcon, scaleX, scaleY);
            CloseButton.CachedTransform.localScale = new Vector3(scaleX, scaleY, scaleY);

            HeaderLabel.Alias = null;
            HeaderLabel.fontSize = Mathf.RoundToInt(HeaderLabel.fontSize * scaleX);
            // Moves the header up by heightMargin, relative to the background, to follow the
            // background's grown top edge.
            UI.RepositionY(Header, Header.cachedTransform.localPosition.y + heightMargin - Background.cachedTransform.localPosition.y, true);
            UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + heightMargin - Background.cachedTransform.localPosition.y, true);
            // The close button follows the top-right corner: right by widthMargin and up by
            // heightMargin.
            UI.RepositionXY(CloseButton, CloseButton.CachedTransform.localPosition.x + widthMargin, CloseButton.CachedTransform.localPosition.y + heightMargin - Background.cachedTransform.localPosition.y, true);

            AmountLabel.fontSize = Mathf.RoundToInt(AmountLabel.fontSize * scaleX);
            StatusLabel.fontSize = Mathf.RoundToInt(StatusLabel.fontSize * scaleX);
            StatusLabel.width = Mathf.RoundToInt(StatusLabel.width * scaleX);
            // The x shift is twice the font size growth. For example, a font of 20 becomes 40,
            // giving (40 - 20) * 2 = 40.
            UI.RepositionXY(AmountLabel, AmountLabel.cachedTransform.localPosition.x + (AmountLabel.fontSize - AmountLabel.fontSize / scaleX) * 2,
                            Overlay.cachedTransform.localPosition.y + amountAdjustment -
                            (AmountLabel.height - amountLabelOldHeight), true);
            // Moves the status label left by half its old width and up by heightMargin, minus the
            // label's height growth.
            UI.RepositionXY(StatusLabel, StatusLabel.cachedTransform.localPosition.x - statusMarginX, StatusLabel.cachedTransform.localPosition.y + heightMargin - (StatusLabel.height - statusLabelOldHeight), true);

            MessageLabel.fontSize = Mathf.RoundToInt(MessageLabel.fontSize * scaleX);
            MessageLabel.width = Mathf.RoundToInt(MessageLabel.width * scaleX);
            UI.RepositionXY(MessageLabel, MessageLabel.cachedTransform.localPosition.x - messageMarginX,
                            MessageLabel.cachedTransform.localPosition.y - (MessageLabel.height - messageLabelOldHeight), true);

            UILabel leftLabel = leftButton.GetLabel(0);
            UILabel rightLabel = rightButton.GetLabel(0);
            leftLabel.fontSize = Mathf.RoundToInt(leftLabel.fontSize * scaleX);
            leftLabel.width = Mathf.RoundToInt(leftLabel.width * scaleX);
            // Label heights are scaled by scaleX too; with both scales at 2 this gives the same
            // result.
            leftLabel.height = Mathf.RoundToInt(leftLabel.height * scaleX);
            rightLabel.fontSize = Mathf.RoundToInt(rightLabel.fontSize * scaleX);
            rightLabel.width = Mathf.RoundToInt(rightLabel.width * scaleX);
            rightLabel.height = Mathf.RoundToInt(rightLabel.height * scaleX);

            // Centred textures were already placed at x = 0 in Awake, so only non-centred ones are
            // shifted here.
            if (settings.UseLeftTextureButton && !settings.CenterLeftTexture)
            {
                UITexture leftTex = leftButton.GetTexture(0);
                UILabel leftLab = leftButton.GetLabel(0);
                // Half the width growth. A 100-wide texture becomes 200 wide, so it shifts left by
                // (200 - 100) / 2 = 50.
                int marginX = Mathf.RoundToInt((leftTex.width * scaleX - leftTex.width) / 2);
                int labelMarginX = Mathf.RoundToInt((leftLab.fontSize * scaleX - leftLab.fontSize) / 2);

                UI.RepositionX(leftTex, leftTex.cachedTransform.localPosition.x - marginX, true);
                UI.RepositionX(leftLab, leftLab.cachedTransform.localPosition.x + labelMarginX, true);
            }

            if (settings.UseRightTextureButton && !settings.CenterRightTexture)
            {
                UITexture rightTex = rightButton.GetTexture(0);
                UILabel rightLab = rightButton.GetLabel(0);
                int marginX = Mathf.RoundToInt((rightTex.width * scaleX - rightTex.width) / 2);
                int labelMarginX = Mathf.RoundToInt((rightLab.fontSize * scaleX - rightLab.fontSize) / 2);

                UI.RepositionX(rightTex, rightTex.cachedTransform.localPosition.x - marginX, true);
                UI.RepositionX(rightLab, rightLab.cachedTransform.localPosition.x + labelMarginX, true);
            }

            // Button contents are scaled after the texture and label shifts. Placement then uses
            // pre-scale sprite widths.
            leftButton.ScaleContents(scaleX, scaleY);
            rightButton.ScaleContents(scaleX, scaleY);
            // Each button moves outward by widthMargin less half its own pre-scale sprite width,
            // and down by heightMargin.
            UI.RepositionXY(leftButton, leftButton.CachedTransform.localPosition.x - widthMargin + leftMargin, leftButton.CachedTransform.localPosition.y - heightMargin, true);
            UI.RepositionXY(rightButton, rightButton.CachedTransform.localPosition.x + widthMargin - rightMargin, rightButton.CachedTransform.localPosition.y - heightMargin, true);
        }

        // Update texts
        leftButton.Text = settings.LeftButtonText;
        // Texts are assigned for both the phone and the normal layout.
        rightButton.Text = settings.RightButtonText;
    }

    /// <summary>
    /// Called when object is being destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        // Call base
        base.OnDestroy();

        // Unload dynamic textures
        UITexturesManager.Unload(DynamicIcon);

        // Remove referece
        settings = null;
    }

    /// <summary>
    /// Called when screen resolution is changed
    /// </summary>
    protected override void onScreenResize()
    {
        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        // Resize collison area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Call base 
        base.onScreenResize();
    }

    /// <summary>
    /// Close button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onCloseButtonClick(UICustomButton button)
    {
        // Check if there is an action on close button click
        if (settings.OnCloseButtonClick != null)
        {
            // The lambda reads the static settings when it runs, not when it is assigned.
            UIWindowsManager.OnAnimationsEnd = () => settings.OnCloseButtonClick();
        }

        // Close window
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Left button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onLeftButtonClick(UICustomButton button)
    {
        // When the window is not closed, the action runs immediately. A null action is excluded by
        // the unclickable state set in Awake.
        if (settings.CloseWindowOnLeftButtonClick)
        {
            // Check if there is an action on left button click
            if (settings.OnLeftButtonClick != null)
            {
                UIWindowsManager.OnAnimationsEnd = () => settings.OnLeftButtonClick();
            }

            // Close window
            Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
        }
        else
        {
            settings.OnLeftButtonClick();
        }
    }

    /// <summary>
    /// Right button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onRightButtonClick(UICustomButton button)
    {
        if (settings.CloseWindowOnRightButtonClick)
        {
            // Check if there is an action on right button click
            if (settings.OnRightButtonClick != null)
            {
                UIWindowsManager.OnAnimationsEnd = () => settings.OnRightButtonClick();
            }

            // Close window
            Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
        }
        else
        {
            settings.OnRightButtonClick();
        }
    }

    #endregion

    #region Data types

    /// <summary>
    /// Types for background sprite
    /// </summary>
    public enum BackgroundTypes
    {
        /// <summary>
        /// Values are used as Background.Phase indices, so reordering them swaps the backgrounds.
        /// The phase is chosen by any item count, not only special items.
        /// </summary>
        HAS_SPECIAL_ITEM,
        NO_SPECIAL_ITEM
    }

    #endregion
}

/// <summary>
/// Class representing resurrection window settings
/// </summary>
public class ResurrectionWindowSettings
{
    /// <summary>
    /// Should left use custion sprite
    /// </summary>
    public bool UseLeftTextureButton = false;

    /// <summary>
    /// Should right use custion sprite
    /// </summary>
    public bool UseRightTextureButton = false;

    /// <summary>
    /// Should we center left side texture
    /// </summary>
    public bool CenterLeftTexture = false;

    /// <summary>
    /// Should we center right side texture
    /// </summary>
    public bool CenterRightTexture = false;

    /// <summary>
    /// Window message
    /// </summary>
    public string Message = string.Empty;

    /// <summary>
    /// Left button text
    /// </summary>
    public string LeftButtonText = string.Empty;

    /// <summary>
    /// Right button text
    /// </summary>
    public string RightButtonText = string.Empty;

    /// <summary>
    /// Left button icon name
    /// </summary>
    public string LeftTextureButtonIconName = string.Empty;

    /// <summary>
    /// Left button icon path
    /// </summary>
    public string LeftTextureButtonIconPath = "Items";

    /// <summary>
    /// Right button icon name
    /// </summary>
    public string RightTextureButtonIconName = string.Empty;

    /// <summary>
    /// Right button icon path
    /// </summary>
    public string RightTextureButtonIconPath = "Items";

    /// <summary>
    /// Does left button close currenct window
    /// </summary>
    public bool CloseWindowOnLeftButtonClick = true;

    /// <summary>
    /// Does right button close currenct window
    /// </summary>
    public bool CloseWindowOnRightButtonClick = true;

    /// <summary>
    /// On close button click action
    /// </summary>
    public System.Action OnCloseButtonClick;

    /// <summary>
    /// Action to be performed when left button is clicked
    /// </summary>
    public System.Action OnLeftButtonClick;

    /// <summary>
    /// Action to be performed when right button is clicked
    /// </summary>
    public System.Action OnRightButtonClick;

    /// <summary>
    /// Default constructor
    /// </summary>
    public ResurrectionWindowSettings()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="message">Window message</param>
    /// <param name="leftButtonText">Left button text</param>
    /// <param name="rightButtonText">Right button text</param>
    public ResurrectionWindowSettings(string message, string leftButtonText, string rightButtonText = "")
    {
        // The right button text defaults to empty when omitted.
        Message = message;
        LeftButtonText = leftButtonText;
        RightButtonText = rightButtonText;
    }
}
