/*
 * Shows a full-screen loading overlay with a spinning indicator, a tip of the day and a map
 * picture. Static fields carry the chosen tip, the map picture and the indicator angle from one
 * instance to the next. OnDestroy stores the angle and the next Awake restores it, unless
 * ResetSavedIndicatorDegrees is set, in which case a new tip, map picture and starting angle are
 * used. Tips and pictures are hidden during a story intro or when there is no player, and Update
 * clears a shown tip once a story intro state appears.
 */
using UnityEngine;


public class LoadingScreenController : CachedMonoBehaviour
{
    /// <summary>
    /// Static, so the map picture survives destruction of the screen; -1 means none chosen yet.
    /// </summary>
    private static int savedMapIndex = -1;
    /// <summary>
    /// Index of the tip last shown, kept across instances; -1 makes Awake pick a random tip. A
    /// hidden tip leaves it unchanged, since the call that sets it is skipped.
    /// </summary>
    private static int savedTipIndex = -1;

    public UISprite Shadow;
    public UITexture LogoTexture;
    public UITexture MapTexture;
    public UITexture StatusIndicator;
    public UITexture StatusOverlay;
    public UILabel TipHeaderLabel;
    public UILabel TipLabel;
    public Vector2 PhonesResolutionTipHeaderLabelPos;
    public Vector2 PhonesResolutionTipLabelPos;

    private BoxCollider2D BoxCollision;

    private int percent;

    private float indicatorDegrees;
    /// <summary>
    /// Angle the indicator had when the last screen was destroyed, so the next screen continues the
    /// spin without a jump.
    /// </summary>
    private static float savedIndicatorDegrees;

    private static MapTypes savedTipMapType;

    /// <summary>
    /// When set, Awake starts the spin from zero and also picks a new tip and map picture instead
    /// of reusing the saved ones.
    /// </summary>
    public static bool ResetSavedIndicatorDegrees;

    public static LoadingScreenController Instance
    {
        get;
        private set;
    }


    public static void AddToScene()
    {
        Instance = UI.AddUIObject<LoadingScreenController>(UICamera.list[0].CachedGameObject, "UI/Global/LoadingScreen");
    }


    public int Percent
    {
        get { return percent; }

        set
        {
            // Clamped to 0..100, so 150 stores 100 and -5 stores 0.
            value = Mathf.Clamp(value, 0, 100);

            if (percent != value)
            {
                percent = value;
            }
        }
    }

    public int PanelDepth
    {
        get
        {
            UIPanel panel = GetComponent<UIPanel>();

            // Without a UIPanel the depth reads as 0, and the setter below ignores writes.
            return (panel != null) ? panel.depth : 0;
        }
        set
        {
            UIPanel panel = GetComponent<UIPanel>();

            if (panel != null)
            {
                panel.depth = value;
            }
        }
    }



    private void Awake()
    {
        Shadow.width = UIRoot.Root.activeWidth + 4;
        Shadow.height = UIRoot.Root.activeHeight + 4;
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        UI.LoadDynamicTexture(StatusIndicator, "/HUD/loading_circle_small");
        StatusIndicator.width = 64;
        StatusIndicator.height = 64;

        bool isAlreadyAdjusted = false;

        if (Useful.IsPhoneResolution(out isAlreadyAdjusted))
        {
            TipHeaderLabel.fontSize = TipLabel.fontSize = 34;
            TipLabel.width = 946;

            UI.RepositionXY(TipHeaderLabel, PhonesResolutionTipHeaderLabelPos.x, PhonesResolutionTipHeaderLabelPos.y, true);
            UI.RepositionXY(TipLabel, PhonesResolutionTipLabelPos.x, PhonesResolutionTipLabelPos.y, true);
        }

        bool isTipHidden = shouldTipBeHidden();

        TipHeaderLabel.text = string.Empty;

        // A new tip is chosen on reset or the first time; otherwise the saved index is passed by
        // ref, so GetTipOfTheDay can change it for the next screen.
        if (ResetSavedIndicatorDegrees || savedTipIndex == -1)
        {
            savedTipMapType = Useful.GetCurrentMapType();

            TipLabel.text = isTipHidden ? string.Empty : UI.GetRandomTipOfTheDay(savedTipMapType, out savedTipIndex);
        }
        else
            TipLabel.text = isTipHidden ? string.Empty : UI.GetTipOfTheDay(savedTipMapType, ref savedTipIndex);

        if (!isTipHidden)
        {
            if (LogoTexture != null)
                UI.LoadDynamicTexture(LogoTexture, "/Menu/logo");

            // Random.Range with ints excludes the upper bound, so the picture name is 1 to 5.
            if (ResetSavedIndicatorDegrees || savedMapIndex == -1)
                savedMapIndex = Random.Range(1, 6);
            
            UI.LoadDynamicTexture(MapTexture, "/Menu/" + savedMapIndex);
        }
        else
        {
            if (LogoTexture != null)
                LogoTexture.Visible = false;

            MapTexture.Visible = false;
        }

        UICamera.onScreenResize += onScreenResize;

        // On reset only the saved angle is zeroed; indicatorDegrees already starts at 0 on a new
        // instance.
        if (ResetSavedIndicatorDegrees)
            savedIndicatorDegrees = 0;
        else
        {
            indicatorDegrees = savedIndicatorDegrees;
            Useful.SetRotationZ(StatusIndicator.cachedTransform, indicatorDegrees);
        }
    }

    private void Update()
    {
        // Capping the step at 0.5 s limits a long frame hitch to a 50 degree jump, and unscaled
        // time keeps the spin going when the time scale is 0.
        float deltaTime = Mathf.Min(Time.unscaledDeltaTime, 0.5f);

        indicatorDegrees -= deltaTime * 100.0f;
        Useful.SetRotationZ(StatusIndicator.cachedTransform, indicatorDegrees);

        // A tip shown at Awake is cleared if a story intro window opens, or if a story mode player
        // who has not seen the intro is present.
        if (TipLabel.text.Length > 0)
        {
            if (StoryIntroWindow.Instance != null || (GameClient.HasPlayer && (GlobalPlayerData.S.CurrentGameMode == GameModes.STORY || GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2) && !GameClient.player.PlayerData.HasPlayerSeenIntro))
            {
                TipHeaderLabel.text = string.Empty;
                TipLabel.text = string.Empty;
            }
        }
    }

    private void OnDestroy()
    {
        UICamera.onScreenResize -= onScreenResize;

        if (LogoTexture != null)
            UITexturesManager.Unload(LogoTexture);
        
        UITexturesManager.Unload(MapTexture);

        UITexturesManager.Unload(StatusIndicator);
        UITexturesManager.Unload(StatusOverlay);

        // Saved here so the next loading screen's Awake can resume from this angle.
        savedIndicatorDegrees = indicatorDegrees;

        Instance = null;
    }

    private bool shouldTipBeHidden()
    {
        return StoryIntroWindow.Instance != null || !GameClient.HasPlayer || ((GlobalPlayerData.S.CurrentGameMode == GameModes.STORY || GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2) && !GameClient.player.PlayerData.HasPlayerSeenIntro);
    }

    private void onScreenResize()
    {
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
        UI.ForceUpdateBoxColliders(CachedGameObject);
    }
}
