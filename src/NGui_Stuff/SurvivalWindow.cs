/*
 * End-of-day summary window. It shows the day number, a random tip with a next-tip button, eight
 * per-day statistics and the day's rewards in gold tokens, skill points and crystals. Awake wires
 * the buttons, sets texts, plays a sound and publishes the window in the static Instance;
 * OnDestroy clears Instance and unloads the reward textures. In story mode a button opens
 * StoryModeSkillsWindow, whose Close calls RefreshSkillsIndicator through Instance when no
 * IngameMenuController exists. Closing passes the static OnClosed callback to the window manager
 * once.
 */
using UnityEngine;
using System;

public class SurvivalWindow : UIWindow
{
    public UICustomButton CloseButton;
    public UICustomButton ActionButton;
    public UICustomButton SpendSkillPointsButton;
    public UICustomButton NextTipButton;

    public UISprite Hilight;

    public UILabel HeaderLabel;
    public UILabel FirstHeaderLabel;
    public UILabel SecondHeaderLabel;
    public UILabel StatisticsHeaderLabel;
    public UILabel SkillsIndicatorLabel;
    public UILabel TipHeaderLabel;
    public UILabel TipLabel;

    public UITexture GoldTokensRewardDynamicTexture;
    public UITexture SkillPointsRewardDynamicTexture;
    public UITexture CrystalsRewardDynamicTexture;
    
    public UILabel GoldTokensRewardLabel;
    public UILabel SkillPointsRewardLabel;
    public UILabel CrystalsRewardLabel;
    
    public UISprite SkillsIndicatorIcon;

    public UIControlsGroup StatisticsGroup;

    public GameObject StatisticPrefab;
    
    /// <summary>
    /// Consumed once by Close, which moves it to UIWindowsManager.OnAnimationsEnd and clears it.
    /// </summary>
    public static System.Action OnClosed = null;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no such window is alive;
    /// StoryModeSkillsWindow.Close checks it.
    /// </summary>
    public static SurvivalWindow Instance
    {
        get;
        private set;
    }

    BoxCollider2D BoxCollision;
    /// <summary>
    /// -1 until Awake receives the random tip's index through out. The next-tip button increments
    /// it and passes it by ref, so GetTipOfTheDay can write back an adjusted index.
    /// </summary>
    int tipIndex = -1;

    protected override void Awake()
    {
        base.Awake();

        // Stretch the highlight and collider to the full UI root size.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        ActionButton.onClickAction = onActionButtonClick;
        CloseButton.onClickAction = onCloseButtonClick;
        SpendSkillPointsButton.onClickAction = onSpendSkillPointsButtonClick;
        NextTipButton.onClickAction = onNextTipButtonClick;

        // "{x}" in the localized header becomes the current day number; on day 7 it reads with 7.
        HeaderLabel.text = Locale.Instance.Get("UI/HUD/TheDay").Replace("{x}", GameClient.player.PlayerData.Day.ToString());
        FirstHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader");
        SecondHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/SecondHeader");
        StatisticsHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/StatisticsHeader");
        TipHeaderLabel.text = Locale.Instance.Get("UI/TipOfTheDay");
        TipLabel.text = UI.GetRandomTipOfTheDay(Useful.GetCurrentMapType(), out tipIndex);

        // Hidden until RefreshSkillsIndicator finds skills available; they stay hidden outside
        // story mode.
        SkillsIndicatorIcon.Visible = false;
        SkillsIndicatorLabel.Visible = false;

        // The sound plays only if a clip is assigned.
        if (UISounds.Instance.DaySurvivedSound != null)
            NGUITools.PlaySound(UISounds.Instance.DaySurvivedSound);

        Instance = this;
    }

    void Start()
    {
        ActionButton.Text = Locale.Instance.Get("UI/SurvivalWindow/Rest");
        // The skills button exists only in story mode. Without it, ActionButton is moved to x 0.
        SpendSkillPointsButton.Visible = GlobalPlayerData.S.IsStoryMode();
        if (SpendSkillPointsButton.Visible == true)
        {
            SpendSkillPointsButton.Text = Locale.Instance.Get("UI/SurvivalWindow/SpendSkillsPoints");
            RefreshSkillsIndicator();
        }
        else
            UI.RepositionX(ActionButton, 0, true);

        // One statistic row per case; the case order is the order in which rows are added to the
        // group.
        for (int i = 0; i < 8; i++)
        {
            UICharacteristic statistic = UI.AddUIObject<UICharacteristic>(StatisticsGroup.CachedGameObject, StatisticPrefab);
            string statisticName = string.Empty;
            string statisticValue = string.Empty;
            switch (i)
            {
                case 0:
                    statisticName = "CraftedItems";
                    statisticValue = GameClient.player.PlayerStatistics.CraftedItemsPerDay.ToString();
                    break;
                case 1:
                    statisticName = "KilledMobs";
                    statisticValue = GameClient.player.PlayerStatistics.KilledMobsPerDay.ToString();
                    break;
                case 2:
                    statisticName = "BuiltConstructions";
                    statisticValue = GameClient.player.PlayerStatistics.ConstructionsBuiltPerDay.ToString();
                    break;
                case 3:
                    statisticName = "ChoppedTrees";
                    statisticValue = GameClient.player.PlayerStatistics.DestroyedInteractiveTreesPerDay.ToString();
                    break;
                case 4:
                    statisticName = "CollectedSkillPoints";
                    statisticValue = GameClient.player.PlayerStatistics.CollectedSkillPointsPerDay.ToString();
                    break;
                case 5:
                    statisticName = "CrushedStones";
                    statisticValue = GameClient.player.PlayerStatistics.DestroyedInteractiveStonesPerDay.ToString();
                    break;
                case 6:
                    statisticName = "TravelledDistance";
                    // The distance is divided by 1000 and shown with one decimal; for example,
                    // 2500 becomes "2.5".
                    statisticValue = (GameClient.player.PlayerStatistics.TravelledDistancePerDay / 1000f).ToString("0.0");
                    break;
                case 7:
                    statisticName = "DestroyedBushes";
                    statisticValue = GameClient.player.PlayerStatistics.DestroyedInteractiveBushesPerDay.ToString();
                    break;
            }

            // Each statistic uses two localized keys built from its name: Prefix goes into
            // NameLabel and Postfix into OldValueLabel.
            statistic.NameLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + statisticName + "/Prefix");
            statistic.ValueLabel.text = statisticValue;
            statistic.OldValueLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + statisticName + "/Postfix");
        }

        // Bonuses are looked up by the current day. showReward treats a null entry as zero for
        // every reward.
        DayData bonuses = DayBonusesData.S[GameClient.player.PlayerData.Day];
        showReward(SpecialItem.Types.GOLD_TOKENS, bonuses);
        showReward(SpecialItem.Types.SKILL_POINTS, bonuses);
        showReward(SpecialItem.Types.CRYSTALS, bonuses);

        StatisticsGroup.Reposition();
    }

    /// <summary>
    /// Maps the reward type to its label, texture and icon name. A positive amount loads the icon
    /// from /Items/ and shows the number; zero or less hides both widgets.
    /// </summary>
    void showReward(SpecialItem.Types rewardType, DayData bonuses)
    {
        UILabel label = null;
        UITexture texture = null;
        string textureName = string.Empty;
        int value = 0;
        switch (rewardType)
        {
            case SpecialItem.Types.CRYSTALS:
                {
                    label = CrystalsRewardLabel;
                    texture = CrystalsRewardDynamicTexture;
                    textureName = "crystal";
                    value = bonuses != null ? bonuses.GetCrystals() : 0;

                    break;
                }
            case SpecialItem.Types.GOLD_TOKENS:
                {
                    label = GoldTokensRewardLabel;
                    texture = GoldTokensRewardDynamicTexture;
                    textureName = "golden_token";
                    value = bonuses != null ? bonuses.GetGoldTokens() : 0;

                    break;
                }
            case SpecialItem.Types.SKILL_POINTS:
                {
                    label = SkillPointsRewardLabel;
                    texture = SkillPointsRewardDynamicTexture;
                    textureName = "skill_points";
                    value = bonuses != null ? bonuses.GetSkillPoints() : 0;

                    break;
                }
        }

        if (value > 0)
        {
            UI.LoadDynamicTexture(texture, "/Items/" + textureName);

            label.text = value.ToString();
        }
        else
        {
            texture.Visible = false;
            label.Visible = false;
        }
    }

    /// <summary>
    /// Release the three dynamically loaded reward textures and clear Instance so the skills window
    /// cannot call back into a destroyed window.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        UITexturesManager.Unload(GoldTokensRewardDynamicTexture);
        UITexturesManager.Unload(SkillPointsRewardDynamicTexture);
        UITexturesManager.Unload(CrystalsRewardDynamicTexture);

        Instance = null;
    }

    protected override void onScreenResize()
    {
        // Keep the highlight and collider matched to the new root size.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    /// <summary>
    /// Does nothing while the skills button is hidden. With 0 available skills the button is
    /// disabled and the badge hidden; with 2, the badge shows "2".
    /// </summary>
    public void RefreshSkillsIndicator()
    {
        if (SpendSkillPointsButton.Visible == true)
        {
            int skillsIndicatorValue = Useful.GetAvailableSkillsCount();
            SpendSkillPointsButton.IsDisabled = skillsIndicatorValue == 0;
            // At 0 the label keeps its old text, but it is hidden on the next lines.
            if (skillsIndicatorValue > 0)
                SkillsIndicatorLabel.text = skillsIndicatorValue.ToString();
            SkillsIndicatorIcon.Visible = skillsIndicatorValue > 0;
            SkillsIndicatorLabel.Visible = skillsIndicatorValue > 0;
        }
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
    /// Opens the skills window on top; this window stays open and is refreshed when that one
    /// closes.
    /// </summary>
    private void onSpendSkillPointsButtonClick(UICustomButton button)
    {
        UIWindowsManager.OpenWindow<StoryModeSkillsWindow>();
    }

    private void onNextTipButtonClick(UICustomButton button)
    {
        // Advance from the current tip; GetTipOfTheDay may adjust the index through ref.
        tipIndex++;
        TipLabel.text = UI.GetTipOfTheDay(Useful.GetCurrentMapType(), ref tipIndex);
    }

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
