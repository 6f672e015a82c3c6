using UnityEngine;

/// <summary>
/// Class representing exchange window
/// </summary>
public class PlazmaExchangeWindow : UIWindow
{
    #region Inspector variables

    /// <summary>
    /// Background sprite
    /// </summary>
    public UISprite Background;

    /// <summary>
    /// Hilight sprite
    /// </summary>
    public UISprite Hilight;

    /// <summary>
    /// Proposal message label
    /// </summary>
    public UILabel MessageLabel;

    /// <summary>
    /// Plasma to currency exchange button
    /// </summary>
    public UICustomButton CurrencyExchangeButton;

    /// <summary>
    /// Plasma to experience exchange button
    /// </summary>
    public UICustomButton ExperienceExchangeButton;

    #endregion

    #region Variables

    /// <summary>
    /// Hilight collision area
    /// </summary>
    private BoxCollider2D BoxCollision;
    
    #endregion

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
        // The collider below is sized from these values, so the hilight must be resized first.
        Hilight.height = UIRoot.Root.activeHeight;

        // Get collision area
        BoxCollision = GetComponent<BoxCollider2D>();

        // Resize collision area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Set buttons callbacks
        CurrencyExchangeButton.onClickAction = onCurrencyExchangeButtonClick;
        // Both buttons close the window after performing their exchange.
        ExperienceExchangeButton.onClickAction = onExperienceExchangeButtonClick;
    }

    /// <summary>
    /// Called on the frame when a script is enabled just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        // Update message
        MessageLabel.text = Locale.Instance.Get("UI/Base/PlazmaExchangeProposal").Replace("{x}",
                                                                                          GameClient.player.PlayerData.PlasmaPoints.ToString());

        // Update currency exchange button
        CurrencyExchangeButton.Text = Locale.Instance.Get("UI/Base/Exchange");
        // The overlay shows the exchange value as read when the window starts. It is not refreshed
        // while the window stays open.
        CurrencyExchangeButton.OverlayText = GameClient.player.PlayerData.PlasmaToSoftCurrencyExchangeValue.ToString();

        // Update experience exchange button
        ExperienceExchangeButton.Text = Locale.Instance.Get("UI/Base/Exchange");
        ExperienceExchangeButton.OverlayText = GameClient.player.PlayerData.PlasmaToExperienceExchangeValue.ToString();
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
    /// Plazma to currency exchange button callback
    /// </summary>
    /// <param name="button">Button</param>
    private void onCurrencyExchangeButtonClick(UICustomButton button)
    {
        // The exchange is requested before closing, and the window closes regardless of its
        // result.
        GameClient.player.ExchangePlasm(Player.PlasmExchangeTypes.SOFT_CURRENCY);

        // Close window
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Plazma to experience exchange button callback
    /// </summary>
    /// <param name="button">Button</param>
    private void onExperienceExchangeButtonClick(UICustomButton button)
    {
        GameClient.player.ExchangePlasm(Player.PlasmExchangeTypes.EXPERIENCE);

        // Close window
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    #endregion
}
