/*
 * Shows the rewards of a task the player just completed. The caller sets either CompletedTask or
 * CompletedQuestTask before opening. Awake chooses the header and configures the task button,
 * preferring the quest task. Start builds the reward list: experience scaled by the player's
 * multiplier, then money, then each chest item. OnDestroy clears both statics, and clicking a
 * reward opens an information window for most items.
 */
using System;
using UnityEngine;

public class TaskCompletionWindow : UIWindow
{
    /// <summary>
    /// Inputs set before the window opens and cleared in OnDestroy.
    /// </summary>
    public static TaskData CompletedTask;
    public static QuestTaskData CompletedQuestTask;
    public UIListView RewardsListView;

    public UICustomButton CloseButton;
    public UICustomButton ActionButton;

    public UISprite Hilight;

    public UICustomButton TaskButton;
    public UICheckButton FaceBookButton;
    public UICheckButton TwitterButton;

    public UILabel HeaderLabel;
    public UILabel RewardsLabel;

    public static Action OnClosed = null;

    private UIList<UICustomButton, RewardsListConfigurator> rewardsList;
    private BoxCollider2D BoxCollision;

    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        rewardsList = new UIList<UICustomButton, RewardsListConfigurator>(RewardsListView);

        ActionButton.onClickAction = onActionButtonClick;
        CloseButton.onClickAction = onCloseButtonClick;

        RewardsLabel.text = Locale.Instance.Get("UI/TaskCompletion/Rewards");

        // The quest task is checked first here, while fillRewardsList checks CompletedTask first.
        if (CompletedQuestTask != null)
        {
            HeaderLabel.text = Locale.Instance.Get(
                CompletedQuestTask.HasPlayerDiedAfterCompletion ? "UI/QuestTaskCompletionWhenPlayerDied/Header" : "UI/QuestTaskCompletion/Header"
                );

            UI.ConfigureTaskButton(TaskButton, CompletedQuestTask, false);
        }
        else
        {
            HeaderLabel.text = Locale.Instance.Get(
                CompletedTask.HasPlayerDiedAfterCompletion ? "UI/TaskCompletionWhenPlayerDied/Header" : "UI/TaskCompletion/Header"
                );

            UI.ConfigureTaskButton(TaskButton, CompletedTask, false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CompletedTask = null;
        CompletedQuestTask = null;
    }

    void Start()
    {
        ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");

        fillRewardsList();
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    private void fillRewardsList()
    {
        // The list is held locked while it is cleared and refilled, and unlocked at the end.
        rewardsList.IsLocked = true;

        rewardsList.Clear();

        int xp = 0;
        int monetary = 0;
        ItemsStorage itemsStorage = null;
        if (CompletedTask != null)
        {
            // The multiplier is applied as a percentage; for example, 200 XP with a multiplier of
            // 150 gives 300.
            xp = (int)(CompletedTask.RewardsData.Experience * GameClient.player.PlayerData.ExperienceMultiplier / 100);
            monetary = (int)CompletedTask.RewardsData.Money;
            itemsStorage = CompletedTask.RewardsData.Chest;
        }
        else if (CompletedQuestTask != null)
        {
            xp = (int)(CompletedQuestTask.ExperienceReward * GameClient.player.PlayerData.ExperienceMultiplier / 100);
            monetary = (int)CompletedQuestTask.MonetaryReward;
            itemsStorage = CompletedQuestTask.RewardsChest;
        }

        // Zero amounts are left out. Rewards are listed in the order experience, money, chest
        // items.
        if (xp > 0)
        {
            SpecialItem experience = UI.CreateSpecialItem(SpecialItem.Types.EXPERIENCE, xp);
            addListItem(experience);
        }
        
        if (monetary > 0)
        {
            SpecialItem money = UI.CreateSpecialItem(SpecialItem.Types.SOFT_CURRENCY, monetary);
            addListItem(money);
        }

        if (itemsStorage != null)
        {
            for (int i = 0; i < itemsStorage.ItemsCount; i++)
            {
                Item item = itemsStorage[i];
                addListItem(item);
            }
        }

        rewardsList.IsLocked = false;
    }

    /// <summary>
    /// Each reward item is its own UniqueID in the list. The method always returns true.
    /// </summary>
    private bool addListItem(Item item)
    {
        RewardsListConfigurator configurator = new RewardsListConfigurator();
        configurator.UniqueID = item;
        configurator.CurrentItem = item;
        configurator.ButtonClickCallback = OnItemClick;
        
        rewardsList.Add(configurator);

        return true;
    }

    /// <summary>
    /// Casts the button's UserData to Item. Special items open the information window only for the
    /// anomaly detector and plasma collector extensions; all other item types always do.
    /// </summary>
    void OnItemClick(UICustomButton button)
    {
        Item item = (Item)button.UserData;
        bool show = true;
        if (item.Type == Item.Types.SPECIAL)
        {
            SpecialItem specialItem = (SpecialItem)item;
            show = specialItem.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION || specialItem.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION;
        }

        if (show == true)
        {
            UI.ShowItemInformationWindow(item);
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
    /// Hands OnClosed to the window manager once before closing.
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
