/*
 * Shows what the player gets on reaching a new level: shop items and skills whose required level
 * equals the current level, plus that level's experience, currency and skill-point rewards and any
 * extra items in the static ItemRewards. Awake builds the three lists and sets the localized
 * labels, Start fills the lists, and each empty list shows its "no new" label instead. Clicks on
 * any list icon go to OnItemClick, which opens an item or skill info window. Closing by either
 * button hands ItemRewards to the player and passes the static OnClosed callback to
 * UIWindowsManager, and OnDestroy clears ItemRewards.
 */
using System;
using UnityEngine;

public class LevelUpWindow : UIWindow
{
	public UIListView AvailableGoodsListView;
	public UIListView AvailableSkillsListView;
	public UIListView RewardsListView;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UICheckButton FaceBookButton;
	public UICheckButton TwitterButton;
	public UILabel HeaderLabel;
	public UILabel NewLevelLabel;
	public UILabel LevelLabel;
	public UILabel AvailableGoodsLabel;
	public UILabel AvailableSkillsLabel;
	public UILabel RewardsLabel;
	public UILabel NoGoodsLabel;
	public UILabel NoRewardsLabel;
	public UILabel NoSkillsLabel;
	public Color LevelColor = Color.yellow;
	
	private UIList<UICustomButton, LevelUpWindowListConfigurator> availableGoodsList;
	private UIList<UICustomButton, LevelUpWindowListConfigurator> availableSkillsList;
	private UIList<UICustomButton, RewardsListConfigurator> rewardsList;
	private BoxCollider2D BoxCollision;
	
	/// <summary>
	/// Extra items set from outside before the window opens; they are listed after the table
	/// rewards, given to the player in Close and reset to null in OnDestroy.
	/// </summary>
	public static ItemsStorage ItemRewards;
	
	/// <summary>
	/// One-shot callback: Close moves it to UIWindowsManager.OnAnimationsEnd and clears it, so it
	/// does not carry over to the next level-up window.
	/// </summary>
	public static Action OnClosed = null;

	protected override void Awake()
	{
		base.Awake();

		// The collider covers the whole active UI area and is resized again in onScreenResize on
		// every screen change.
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		
		availableGoodsList = new UIList<UICustomButton, LevelUpWindowListConfigurator>(AvailableGoodsListView);
		availableSkillsList = new UIList<UICustomButton, LevelUpWindowListConfigurator>(AvailableSkillsListView);
		rewardsList = new UIList<UICustomButton, RewardsListConfigurator>(RewardsListView);
		
		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		
		HeaderLabel.text = Locale.Instance.Get("UI/LevelUp/Header");
		NewLevelLabel.text = Locale.Instance.Get("UI/LevelUp/Disclaimer");
		// NGUI color markup wraps only the level number, so it alone is drawn in LevelColor and
		// [-] restores the previous color for anything after it.
		LevelLabel.text = Locale.Instance.Get("UI/LevelUp/Level") + " " + "[" + NGUIText.EncodeColor(LevelColor) + "]"
			+ GameClient.player.PlayerData.Level + "[-]";
		
		AvailableGoodsLabel.text = Locale.Instance.Get("UI/LevelUp/AvailableGoods");
		AvailableSkillsLabel.text = Locale.Instance.Get("UI/LevelUp/AvailableSkills");
		RewardsLabel.text = Locale.Instance.Get("UI/TaskCompletion/Rewards");
		
		NoGoodsLabel.text = Locale.Instance.Get("UI/LevelUp/NoNewGoods");
		NoRewardsLabel.text = Locale.Instance.Get("UI/LevelUp/NoRewards");
		NoSkillsLabel.text = Locale.Instance.Get("UI/LevelUp/NoNewSkills");
	}
	
	private void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
		
		fillAvailableGoodsList();
		fillAvailableSkillsList();
		fillRewardsList();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		ItemRewards = null;
	}
	
	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		
		base.onScreenResize();
	}
	
	private void fillAvailableGoodsList()
	{
		// Each fill method locks the list for the whole clear-and-refill and unlocks it before
		// ItemsCount decides the visibility of the empty label.
		availableGoodsList.IsLocked = true;
		availableGoodsList.Clear();
		
		// Shop indices 0 through 4 inclusive, five shops in all.
		for (int i = 0; i <= 4; i++)
		{
			ShopData shop = ShopsManager.S.GetShopData(i);
			
			for (int j = 0; j < shop.ItemsList.size; j++)
			{
				Item item = shop.ItemsList.buffer[j];
				
				// Only items unlocked exactly at the current level are listed; items from lower
				// levels are skipped, so a level with no new goods shows NoGoodsLabel.
				if (item.ShopInfo.RequiredLevel != GameClient.player.PlayerData.Level)
				{
					continue;
				}
				
				LevelUpWindowListConfigurator config = new LevelUpWindowListConfigurator();
				
				config.Owner = this;
				// The item object itself serves as the list entry's identity.
				config.UniqueID = item;
				config.CurrentItem = item;
				
				availableGoodsList.Add(config);
			}
		}
		
		availableGoodsList.IsLocked = false;
		
		NoGoodsLabel.Visible = availableGoodsList.ItemsCount == 0;
	}
	
	private void fillAvailableSkillsList()
	{
		availableSkillsList.IsLocked = true;
		availableSkillsList.Clear();
	 	
		for (int i = 0; i < PlayerSkills.S.SkillsList.Count; i++)
		{
			Skill skill = PlayerSkills.S.SkillsList[i];
			
			// Same exact-level match as for goods: skills from earlier levels are left out.
			if (skill.RequiredLevel != GameClient.player.PlayerData.Level)
			{
				continue;
			}
			
			LevelUpWindowListConfigurator config = new LevelUpWindowListConfigurator();
			
			config.Owner = this;
			config.UniqueID = skill;
			config.CurrentSkill = skill;
			
			availableSkillsList.Add(config);
		}
		
		availableSkillsList.IsLocked = false;
		
		NoSkillsLabel.Visible = availableSkillsList.ItemsCount == 0;
	}
	
	private void fillRewardsList()
	{
		rewardsList.IsLocked = true;
		rewardsList.Clear();
		
		// Rewards come from the table row for the level just reached.
		LevelData levelData = LevelupData.S[GameClient.player.PlayerData.Level];
		
		// Each reward kind is added only when positive, so a zero reward produces no icon.
		if (levelData.ExperienceReward > 0)
		{
			// Experience is scaled by the player's multiplier as a percentage, e.g. a reward of
			// 200 with a multiplier of 150 gives 300.
			Int32 correctValue = (Int32) (levelData.ExperienceReward * GameClient.player.PlayerData.ExperienceMultiplier / 100);
			
			SpecialItem experience = UI.CreateSpecialItem(SpecialItem.Types.EXPERIENCE, correctValue);
			
			addRewardsListItem(experience);
		}
		if (levelData.SoftCurrencyReward > 0)
		{
			SpecialItem softCurrency = UI.CreateSpecialItem(SpecialItem.Types.SOFT_CURRENCY, (Int32) levelData.SoftCurrencyReward);
			
			addRewardsListItem(softCurrency);
		}
		if (levelData.HardCurrencyReward > 0)
		{
			SpecialItem hardCurrency = UI.CreateSpecialItem(SpecialItem.Types.HARD_CURRENCY, (Int32) levelData.HardCurrencyReward);
			
			addRewardsListItem(hardCurrency);
		}
		if (levelData.SkillPoints > 0)
		{
			SpecialItem skillPoints = UI.CreateSpecialItem(SpecialItem.Types.SKILL_POINTS, levelData.SkillPoints);
			
			addRewardsListItem(skillPoints);
		}
		
		// ItemRewards may be null when no extra items were passed in; its items follow the table
		// rewards in the list.
		if (ItemRewards != null)
		{
			for (int i = 0; i < ItemRewards.ItemsCount; i++)
			{
				addRewardsListItem(ItemRewards[i]);
			}
		}
		
		rewardsList.IsLocked = false;
		
		NoRewardsLabel.Visible = rewardsList.ItemsCount == 0;
	}
	
	private Boolean addRewardsListItem(Item item)
	{
		RewardsListConfigurator config = new RewardsListConfigurator();
		
		config.UniqueID = item;
		config.CurrentItem = item;
		// Reward icons reach OnItemClick through this callback, while goods and skills reach it
		// through their configurator's Owner.
		config.ButtonClickCallback = OnItemClick;
		
		rewardsList.Add(config);
		
		return true;
	}
	
	/// <summary>
	/// Shared click handler for all three lists: an Item in UserData opens the item information
	/// window, and anything else is treated as a Skill and opens SkillInfoWindow.
	/// </summary>
	public void OnItemClick(UICustomButton button)
	{
		if (button.UserData is Item)
		{
			Item item = (Item) button.UserData;
			bool bShowInfo = true;
			
			if (item.Type == Item.Types.SPECIAL)
			{
				// Rare case when item icon must be clickable.
				SpecialItem specialItem = (SpecialItem) item;
				
				// Among special items only the two extension types open an info window; other
				// special kinds do nothing on click.
				bShowInfo = (specialItem.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION
					|| specialItem.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION);
			}
			
			if (bShowInfo)
			{
				UI.ShowItemInformationWindow((Item) button.UserData);
			}
		}
		else
		{
			// SkillInfoWindow reads its skill from this static field, so it is set before the
			// window is opened.
			SkillInfoWindow.CurrentSkill = (Skill) button.UserData;
			
			UIWindowsManager.OpenWindow<SkillInfoWindow>();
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
	
	public override void Close(AnimationTypes animationType)
	{
		// Rewards are granted on close whichever button is pressed, since both buttons end up
		// here.
		GameClient.player.ProcessGivingItems(ItemRewards);
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		
		base.Close(animationType);
	}
}
