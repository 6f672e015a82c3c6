/*
 * Describes one message box: it is passed to UIMessageBox.Show and read from that class's static
 * field while the box is open. The defaults give a YES_NO box with no header, no auto-close,
 * buttons that close the box on click, and icons looked up in the Items subfolder.
 */
using System;

public class UIMessageBoxSettings
{
    public string HeaderText = string.Empty;
    public string Message = string.Empty;
    public string LeftButtonText = string.Empty;
    public string RightButtonText = string.Empty;
    public string CheckBoxText = string.Empty;
    public string LeftTextureButtonIconName = string.Empty;
    public string LeftTextureButtonIconPath = "Items";
    public string RightTextureButtonIconName = string.Empty;
    public string RightTextureButtonIconPath = "Items";
	/// <summary>
	/// Seconds before the left action fires on its own; any negative value disables it.
	/// </summary>
	public float AutoClosurePeriod = -1.0f;
    
    public UIMessageBox.Modes Mode = UIMessageBox.Modes.YES_NO;
    public UIMessageBox.BackgroundTypes BackgroundType = UIMessageBox.BackgroundTypes.DEFAULT;
    public UIMessageBox.ShadowTypes ShadowType = UIMessageBox.ShadowTypes.DEFAULT;
    
    public bool AllowClosureViaScreenTap = false;
    public bool MakeButtonWithNoCallbackUnclickable = false;
    public bool UseLeftTextureButton = false;
    public bool UseRightTextureButton = false;
    public bool CenterLeftTexture = false;
    public bool CenterRightTexture = false;
    
    public bool ShowCheckBox = false;
    /// <summary>
    /// When false, the matching click leaves the box open and calls the callback at once, instead
    /// of after the close animation.
    /// </summary>
    public bool CloseWindowOnLeftButtonClick = true;
    public bool CloseWindowOnRightButtonClick = true;
    
    public Action OnCloseButtonClick = null;
    public Action OnLeftButtonClick = null;
    public Action OnRightButtonClick = null;
    
    public UIMessageBoxSettings()
    {
    }
    
    /// <summary>
    /// An empty rightButtonText does not switch to OK mode; Mode stays YES_NO unless it is set.
    /// </summary>
    public UIMessageBoxSettings(string message, string leftButtonText, string rightButtonText = "")
    {
        Message = message;
        LeftButtonText = leftButtonText;
        RightButtonText = rightButtonText;
    }
}
