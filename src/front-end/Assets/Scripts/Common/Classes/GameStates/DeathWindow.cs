/*
 * Shows the death screen: headers with the survived day count, eight statistics rows for the
 * current playthrough, and one button that closes the window. In story mode the day header is
 * hidden, and accepting also sets FPSPlayer.ObserverModeRequested. The close button and the
 * Android back button both go through the same handler. Close passes any pending static OnClosed
 * callback to the window manager before closing.
 */
using System;
using UnityEngine;

public class DeathWindow : UIWindow 
{
    public UICustomButton CloseButton;
    public UICustomButton ActionButton;

    public UISprite Hilight;

    public UILabel FirstHeaderLabel;
    public UILabel SecondHeaderLabel;
    public UILabel StatisticsHeaderLabel;

    public UIControlsGroup StatisticsGroup;

    public GameObject StatisticPrefab;

    private BoxCollider2D BoxCollision;

	public static System.Action OnClosed = null;
    
    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        ActionButton.onClickAction = onActionButtonClick;
        CloseButton.onClickAction = onCloseButtonClick;

        FirstHeaderLabel.text = Locale.Instance.Get("UI/DeathWindow/FirstHeader");
        // The day shown is the player's Day minus one, e.g. 4 when Day is 5.
        SecondHeaderLabel.text = String.Format(Locale.Instance.Get("UI/DeathWindow/SecondHeader"), (GameClient.player.PlayerData.Day - 1).ToString());
        StatisticsHeaderLabel.text = Locale.Instance.Get("UI/DeathWindow/StatisticsHeader");

        if (GlobalPlayerData.S.IsStoryMode())
        {
            SecondHeaderLabel.Visible = false;
        }
    }
	
    // Use this for initialization
    void Start () 
    {
        ActionButton.Text = Locale.Instance.Get("UI/DeathWindow/AcceptFate");

        // Eight rows, one per case below. Each case sets the localization key segment and the
        // formatted value.
        for(var i = 0; i < 8; i++)
        {
            var statisticControl = UI.AddUIObject<UICharacteristic>(StatisticsGroup.CachedGameObject, StatisticPrefab);

            var prefix = String.Empty;
            var value = String.Empty;

            switch(i)
            {
                case 0:
                {
                    prefix = "CraftedItems";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughCraftedItems.ToString();
                }
                    break;

                case 1:
                {
                    prefix = "KilledMobs";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughKilledMobs.ToString();
                }
                    break;

                case 2:
                {
                    prefix = "BuiltConstructions";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughConstructionsBuilt.ToString();
                }
                    break;

                case 3:
                {
                    prefix = "ChoppedTrees";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveTrees.ToString();
                }
                    break;

                case 4:
                {
                    prefix = "CollectedSkillPoints";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughSkillsPoints.ToString();
                }
                    break;

                case 5:
                {
                    prefix = "CrushedStones";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveStones.ToString();
                }
                    break;

                case 6:
                {
                    prefix = "TravelledDistance";

                    // The distance is divided by 1000 and shown with one decimal, so 12345 gives
                    // 12.3.
                    var rawMeters = GameClient.player.PlayerStatistics.CurrentPlaythroughTravelledDistance / 1000f;
                    value = rawMeters.ToString("0.0");
                }
                    break;

                case 7:
                {
                    prefix = "DestroyedBushes";
                    value = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveBushes.ToString();
                }
                    break;
            }

            // Keys follow UI/SurvivalWindow/Statistics/<prefix>/Prefix and /Postfix; the postfix
            // text goes into OldValueLabel.
            statisticControl.NameLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + prefix + "/Prefix");
            statisticControl.ValueLabel.text = value;
            statisticControl.OldValueLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + prefix + "/Postfix");
        }

        StatisticsGroup.Reposition(true);
    }

    protected override void Update()
    {
        base.Update();

        // While the time scale is zero, the cursor lock is released every frame.
        if (Time.timeScale == 0f)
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
        if (GlobalPlayerData.S.IsStoryMode())
        {
            FPSPlayer.ObserverModeRequested = true;
            Close();
        }
        else
        {
            Close();
        }
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        // Routes to the action handler, so closing behaves exactly like accepting, including the
        // story-mode observer request.
        onActionButtonClick(ActionButton);
    }

	public override void OnAndroidBackButtonClick()
	{
        onActionButtonClick(ActionButton);
	}

	/// <summary>
	/// OnClosed moves to UIWindowsManager.OnAnimationsEnd and is cleared, so it runs once after the
	/// close animations.
	/// </summary>
	public override void Close(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.FADE_AND_SCALE)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
