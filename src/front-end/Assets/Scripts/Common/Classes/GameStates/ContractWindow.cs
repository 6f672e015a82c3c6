/*
 * Shows a quest contract either for acceptance or for reward collection, as chosen by the static
 * Mode. The static Contract supplies the description, the task button and the rewards. Awake reads
 * both statics to set the header, the sprite phases and up to five reward buttons. Clicking a
 * reward opens its item information with the best recipe preselected. The action button registers
 * the contract as a task in confirmation mode and completes it in completion mode; in completion
 * mode the close button completes it too. OnDestroy clears Contract but leaves Mode unchanged.
 */
using System.Collections.Generic;

using UnityEngine;

public class ContractWindow : UIWindow
{
    /// <summary>
    /// Cast to int to pick the Phase of Background and HeaderLabel: CONFIRMATION is 0 and
    /// COMPLETION is 1.
    /// </summary>
    public enum Modes
    {
        CONFIRMATION,
        COMPLETION
    }

    /// <summary>
    /// Cap on reward buttons, counting chest items and the skill point reward together.
    /// </summary>
    private const int RewardsLimit = 5;

    public UICustomButton CloseButton;
    public UICustomButton ActionButton;
    public UICustomButton TaskButton;

    public UIControlsGroup RewardsGroup;

    public UITexture RustTexture;

    public UISprite Hilight;
    public UISprite Background;
    public UISprite TableHeader;
    public UISprite TableBackground;

    public UILabel HeaderLabel;
    public UILabel DescriptionLabel;
    public UILabel RewardsLabel;

    public GameObject RewardButtonPrefab;

    private BoxCollider2D BoxCollision;

    private BetterList<UICustomButton> rewardsList = new BetterList<UICustomButton>();
    private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

    /// <summary>
    /// Must be set before the window opens, because Awake reads it immediately.
    /// </summary>
    public static QuestTaskData Contract;

    public static Modes Mode = Modes.CONFIRMATION;

    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        Background.Phase = (int)Mode;
        HeaderLabel.Phase = (int)Mode;

        HeaderLabel.text = Locale.Instance.Get(Mode == Modes.COMPLETION ? "UI/CompletedContract" : "UI/Contract");
        RewardsLabel.text = Locale.Instance.Get(Mode == Modes.COMPLETION ? "UI/ReceivedRewards" : "UI/GlobalTasks/Reward");

        DescriptionLabel.text = Contract.Description;

        CloseButton.onClickAction = onCloseButtonClick;
        ActionButton.onClickAction = onActionButtonClick;

        fillRewards();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UITexturesManager.Unload(RustTexture);

        Contract = null;
    }

    void Start()
    {
        UI.LoadDynamicTexture(RustTexture, "/HUD/rust");

        UI.ConfigureTaskButton(TaskButton, Contract, false);
        TaskButton.IsClickable = false;

        ActionButton.Text = Locale.Instance.Get(Mode == Modes.COMPLETION ? "UI/TakeRewards" : "UI/TakeContract");
        ActionButton.GetLabel().color = Mode == Modes.COMPLETION ? Color.green : Color.white;
    }

    /// <summary>
    /// Chest items come first and can take all five slots, in which case the skill point reward is
    /// left out. The group is then shifted by minus half of rewardWidth times (count - 1). With a
    /// collider width of 100, 3 rewards shift it by -100, and no rewards shift it by +50.
    /// </summary>
    private void fillRewards()
    {
        var itemsCount = 0;

        for(var i = 0; i < Contract.RewardsChest.ItemsCount; i++)
        {
            var item = Contract.RewardsChest[i];

            addReward(item);

            itemsCount++;

            if (itemsCount >= RewardsLimit)
            {
                break;
            }
        }

        if (Contract.SkillPointsReward > 0 && itemsCount < RewardsLimit)
        {
            // Skill points are shown as a clone of the configured skill points item, with Amount
            // set to the reward.
            var skillPointsItem = (SpecialItem)ShopsManager.S.GetAnyShopItem(GameSettings.S.SkillPointsItemID).Clone();
            skillPointsItem.Amount = Contract.SkillPointsReward;

            addReward(skillPointsItem);

            itemsCount++;
        }

        RewardsGroup.Reposition(true);

        var rewardWidth = RewardButtonPrefab.GetComponent<BoxCollider2D>().size.x;

        Useful.RepositionX(RewardsGroup.CachedTransform, -(rewardWidth * (itemsCount - 1)) * 0.5f, true);
    }

    private void addReward(Item item)
    {
        var rewardButton = UI.AddUIObject<UICustomButton>(RewardsGroup.CachedGameObject, RewardButtonPrefab);

        var bgTexture = rewardButton.GetTexture();
        var itemTexture = rewardButton.GetTexture(1);

        UI.LoadDynamicTexture(bgTexture, "/Tasks/item_find_task_bg");
        UI.LoadDynamicTexture(itemTexture, "/Items/" + item.IconName);

        rewardButton.Text = "x" + item.Amount;

        var amountLabel = rewardButton.GetLabel();

        // Premium items get the premium color on their amount label; all others use white.
        amountLabel.color = item.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;

        // The item is stored in UserData so onRewardButtonClick can read it back.
        rewardButton.UserData = item;
        rewardButton.onClickAction = onRewardButtonClick;
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    private void onRewardButtonClick(UICustomButton button)
    {
        var rewardItem = (Item)button.UserData;

        recipesList.Clear();
        // The reused list is cleared and refilled for the reward's ID. SelectOptimalRecipe's pick
        // is stored on ItemInfoWindow before the information window is shown.
        RecipesManager.S.FindRecipes(rewardItem.ID, null, ref recipesList);

        ItemInfoWindow.CurrentItemRecipe = RecipesManager.S.SelectOptimalRecipe(ref recipesList);

        UI.ShowItemInformationWindow(rewardItem);
    }

    private void onActionButtonClick(UICustomButton button)
    {
        switch(Mode)
        {
            case Modes.COMPLETION:
                {
                    GameClient.player.tasksManager.CompleteQuestTask(Contract);
                }
                break;

            case Modes.CONFIRMATION:
                {
                    var taskDescriptor = QuestTasksSettings.S.GetQuestDescriptor(Contract.ID);

                    var task = GameClient.player.tasksManager.RegisterQuestTask(taskDescriptor, Contract);

                    // For a contract with a quest giver, that giver's generated offer is removed
                    // from STORY2AvailableNPCQuestsMaps and from the tasks manager.
                    if (taskDescriptor.QuestGiverID >= 0)
                    {
                        var containsGeneratedNPCQuest = GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.ContainsKey(taskDescriptor.QuestGiverID);

                        if (containsGeneratedNPCQuest)
                        {
                            GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.Remove(taskDescriptor.QuestGiverID);
                        }

                        GameClient.player.tasksManager.RemoveGeneratedQuestData(taskDescriptor.QuestGiverID);
                    }

                    // Timed tasks get an absolute deadline in Time.time seconds; a task taken at
                    // 100 with Duration 60 ends at 160.
                    if (task.Duration > 0f)
                    {
                        task.CompletionTime = Time.time + task.Duration;
                    }

                    GameClient.player.tasksManager.ProcessCustomQuestTaking(taskDescriptor);

                    HUD.Instance.OnTakeContract(task);
                }
                break;
        }

        Close();
    }

    /// <summary>
    /// In completion mode, closing still completes the task, so the rewards are granted on either
    /// button.
    /// </summary>
    private void onCloseButtonClick(UICustomButton button)
    {
        if (ContractWindow.Mode == ContractWindow.Modes.COMPLETION)
        {
            GameClient.player.tasksManager.CompleteQuestTask(ContractWindow.Contract);
        }

        Close();
    }
}
