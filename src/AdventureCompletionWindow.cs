/*
 * Shows the end-of-adventure summary over the whole screen, with localized headers and one row for
 * each statistic of the current playthrough. A highlight sprite and its 2D collider are stretched
 * over the active UI root, in Awake and again on each screen resize. Start adds the rows from the
 * player's playthrough counters. Both buttons close the window with the same animation. Closing
 * hands the static OnClosed callback to UIWindowsManager, so it runs once the window animations
 * end.
 */
using UnityEngine;

public class AdventureCompletionWindow : UIWindow
{
    public UICustomButton       CloseButton;
    public UICustomButton       ActionButton;

    public UISprite             Hilight;
    public UILabel              FirstHeaderLabel;
    public UILabel              SecondHeaderLabel;

    public UILabel              StatisticsHeaderLabel;
    public UIControlsGroup      StatisticsGroup;
    public GameObject           StatisticPrefab;

    private BoxCollider2D       BoxCollision;

    public static System.Action OnClosed = null;

    /// <summary>
    /// Sizes the highlight to the active UI root and fits the collider to that same size, so the
    /// window's hit area matches the screen-filling sprite; onScreenResize repeats these steps when
    /// the screen changes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        ActionButton.onClickAction = onActionButtonClick;
        CloseButton.onClickAction = onCloseButtonClick;

        FirstHeaderLabel.text           = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader");
        SecondHeaderLabel.text          = Locale.Instance.Get("UI/Messages/AdventureCompleted");
        StatisticsHeaderLabel.text      = Locale.Instance.Get("UI/SurvivalWindow/StatisticsHeader");
    }

    void Start()
    {
        ActionButton.Text   = Locale.Instance.Get("UI/Global/Ok");

        // Adds one row for every StatisticsType value below Count. A value that no case matches
        // keeps an empty suffix and value, which gives keys such as
        // UI/SurvivalWindow/Statistics//Prefix.
        for (int i = 0; i < (int)(StatisticsType.Count); ++i)
        {
            var statistic = UI.AddUIObject<UICharacteristic>(StatisticsGroup.CachedGameObject, StatisticPrefab);

            string suffix = string.Empty;
            string value = string.Empty;

            switch (i)
            {
                case (int)(StatisticsType.CraftedItems) :
                    suffix = "CraftedItems";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughCraftedItems.ToString();
                    break;

                case (int)(StatisticsType.KilledMobs):
                    suffix = "KilledMobs";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughKilledMobs.ToString();
                    break;

                case (int)(StatisticsType.BuiltConstructions):
                    suffix = "BuiltConstructions";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughConstructionsBuilt.ToString();
                    break;

                case (int)(StatisticsType.ChoppedTrees):
                    suffix = "ChoppedTrees";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveTrees.ToString();
                    break;

                case (int)(StatisticsType.CollectedSkillPoints):
                    suffix = "CollectedSkillPoints";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughSkillsPoints.ToString();
                break;

                case (int)(StatisticsType.CrushedStones):
                    suffix = "CrushedStones";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveStones.ToString();
                    break;

                case (int)(StatisticsType.TravelledDistance):
                    suffix = "TravelledDistance";
                    // Distance is divided by 1000 and shown with one decimal, so 12500 becomes
                    // 12.5.
                    value = (GameClient.player.PlayerStatistics.CurrentPlaythroughTravelledDistance / 1000.0f).ToString("0.0");
                    break;

                case (int)(StatisticsType.BushesDestroyed):
                    // The localization suffix here differs from the enum name, so the keys use
                    // DestroyedBushes.
                    suffix = "DestroyedBushes";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveBushes.ToString();
                    break;
            }

            statistic.NameLabel.text        = Locale.Instance.Get(string.Concat("UI/SurvivalWindow/Statistics/", suffix, "/Prefix"));
            statistic.ValueLabel.text       = value;
            // The row's third label carries the Postfix text that follows the value.
            statistic.OldValueLabel.text    = Locale.Instance.Get(string.Concat("UI/SurvivalWindow/Statistics/", suffix, "/Postfix"));
        }

        // Repositions the group once, after all rows exist, so they are laid out together.
        StatisticsGroup.Reposition(true);
    }

    protected override void Update()
    {
        base.Update();

        // Checked every frame: whenever time is stopped, the cursor lock is released so the
        // pointer can reach the window.
        if (Time.timeScale == 0.0f)
        {
            Screen.lockCursor = false;
        }
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    private void onActionButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Moves OnClosed into UIWindowsManager.OnAnimationsEnd, which processTasks invokes and clears
    /// once no window is animating and no task is queued. Clearing the static here means one
    /// assignment triggers at most one call.
    /// </summary>
    public override void Close(AnimationTypes animationType)
    {
        if (OnClosed != null)
        {
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        base.Close(animationType);
    }
}
