/*
 * Displays one buff or debuff: its icon, description, buff and debuff percentages with their
 * durations, and a cumulative value. All of these are read in Awake from static fields the caller
 * sets before opening. Sentinel values mark missing entries, and rows with a missing value are
 * moved onto the icon's height.
 */
using System;

using UnityEngine;

public class DebuffDescriptionWindow : UIWindow
{
    /// <summary>
    /// Sentinels meaning not set: -1 for values, -1f for durations, and int.MinValue for
    /// CumulativeValue. None of these fields are reset when the window is destroyed.
    /// </summary>
    public static string DebuffTextureName = string.Empty;
    public static string DebuffDescription = String.Empty;
    public static float BuffDuration = -1f;
    public static float DebuffDuration = -1f;
    public static int BuffValue = -1;
    public static int DebuffValue = -1;
    public static int CumulativeValue = int.MinValue;

    public UISprite Background;
    public UISprite Hilight;
    public UISprite Separator;

    public UILabel BuffLabel;
    public UILabel BuffTTLLabel;
    public UILabel DebuffLabel;
    public UILabel DebuffTTLLabel;
    public UILabel DescriptionLabel;
    public UILabel ValueLabel;
    public UILabel CumulativeValueLabel;

    public UITexture DynamicTexture;

    public UICustomButton ActionButton;

    private BoxCollider2D BoxCollision;

    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        UI.LoadDynamicTexture(DynamicTexture, "/Debuffs/" + DebuffTextureName);

        DescriptionLabel.text = Locale.Instance.Get("UI/DebuffsDescription");
        ValueLabel.text = DebuffDescription;

        CumulativeValueLabel.text = CumulativeValue != int.MinValue ? CumulativeValue.ToString() : "-";
        // The label is red only when a cumulative value is set and negative. An unset value shows
        // "-" in green.
        CumulativeValueLabel.color = CumulativeValue != int.MinValue && CumulativeValue < 0 ? Color.red : Color.green;

        BuffLabel.text = BuffValue != -1 ? convertPercentValue(BuffValue) : string.Empty;
        DebuffLabel.text = DebuffValue != -1 ? convertPercentValue(DebuffValue) : string.Empty;

        BuffTTLLabel.text = BuffDuration != -1f ? DayController.RSecondsToString(BuffDuration) : string.Empty;
        DebuffTTLLabel.text = DebuffDuration != -1f ? DayController.RSecondsToString(DebuffDuration) : string.Empty;

        var initialY = DynamicTexture.cachedTransform.localPosition.y;

        // When both percentages are empty, both duration labels move to the icon's Y. When only
        // one is empty, the other row's value and duration labels move there instead.
        if (BuffLabel.text.Length == 0 && DebuffLabel.text.Length == 0)
        {
            UI.RepositionY(DebuffTTLLabel, initialY);
            UI.RepositionY(BuffTTLLabel, initialY);
        }
        else if (BuffLabel.text.Length == 0)
        {
            UI.RepositionY(DebuffLabel, initialY);
            UI.RepositionY(DebuffTTLLabel, initialY);
        }
        else if(DebuffLabel.text.Length == 0)
        {
            UI.RepositionY(BuffLabel, initialY);
            UI.RepositionY(BuffTTLLabel, initialY);
        }
    }

    void Start()
    {
        ActionButton.onClickAction = onActionButtonClick;

        ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UITexturesManager.Unload(DynamicTexture);
    }


    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    /// <summary>
    /// Prefixes positive values with a plus sign and appends a percent sign and the NGUI color end
    /// tag: 15 gives "+15%[-]", -10 gives "-10%[-]" and 0 gives "0%[-]".
    /// </summary>
    private string convertPercentValue(int percent)
    {
        return (percent > 0 ? "+" + percent : percent.ToString()) + "%[-]";
    }

    private void onActionButtonClick(UICustomButton button)
    {
        Close();
    }
}
