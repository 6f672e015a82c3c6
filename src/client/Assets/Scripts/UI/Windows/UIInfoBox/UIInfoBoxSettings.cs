/*
 * Holds the options read by UIInfoBox.Show. The constructor sets the icon type, message, button
 * text and auto-close period. Every other field keeps its default: OK mode, empty texts, the
 * DEFAULT background, and both buttons closing the box.
 */
using System;

public class UIInfoBoxSettings
{
  public UIInfoBox.BackgroundTypes BackgroundType;
  public UIMessageBox.Modes Mode = UIMessageBox.Modes.OK;
  public Helper.MessageTypes MessageType;
  public string Message = String.Empty;
  public string ButtonText = String.Empty;
  public string RightButtonText = String.Empty;
  public string CustomIconPostfix = String.Empty;
  /// <summary>
  /// Any negative value, such as the default -1, means the box never closes by itself.
  /// </summary>
  public float AutoClosurePeriod = -1; //in seconds
  public Action OnButtonClick;
  public Action OnRightButtonClick;
  public Boolean CloseWindowOnActionButtonClick = true;
  public Boolean CloseWindowOnRightActionButtonClick = true;

  public UIInfoBoxSettings() {}

  public UIInfoBoxSettings(Helper.MessageTypes messageType, string message, string buttonText, float autoClosurePeriod)
  {
    MessageType = messageType;
    Message = message;
    ButtonText = buttonText;
    AutoClosurePeriod = autoClosurePeriod;
  }
}
