/*
 * Displays one purchasable skill with its icon, boost percentage, Roman-numeral rank, skill-point
 * cost and a buy button. Assigning CurrentSkill fills these in and dims the entry when the skill
 * costs more than the player's skill points. Clicking opens the skill info window.
 */
using UnityEngine;

public class UIPurgatorySkillItem : UIControl
{
	private enum PurchaseStates
	{
		DEFAULT,
		NOT_ENOUGH_SKILL_POINTS,
	}

	public UISprite							Background;
	public UITexture						DynamicTexture;
	public UILabel							BoostLabel;
	public UILabel							CostLabel;
	public UILabel							RankLabel;
	public Transform						AnimationStartPoint;
	public UICustomButton					PurchaseButton;

	private Skill							skill;

	public override bool Visible
	{
		get { return bVisible; }
		set
		{
			if (bVisible != value)
			{
				bVisible = value;

				Background.Visible		= bVisible;
				DynamicTexture.Visible	= bVisible;
				BoostLabel.Visible		= bVisible;
				CostLabel.Visible		= bVisible;
				RankLabel.Visible		= bVisible;
				PurchaseButton.Visible	= bVisible;
				BoxCollider2D bc		= BoxCollision;
				bc.enabled				= bVisible;

				onVisibilityChange();
			}
		}
	}

	public Skill CurrentSkill
	{
		get { return skill; }
		set
		{
			// Refreshes on every assignment; the skill must not be null.
			skill = value;

			if (skill.IconName.Length > 0)
			{
				UI.LoadDynamicTexture(DynamicTexture, "/Skills/" + skill.IconName);
			}
			else
			{
				UITexturesManager.Unload(DynamicTexture);
			}

			// A boost of 15 shows as "+15%".
			BoostLabel.text						= "+" + skill.BoostPercent + "%";
			CostLabel.text						= skill.SkillPointsCost.ToString();
			RankLabel.text						= UI.ConvertToRoman(skill.Rank);
			// Same affordability rule as the shop item: an unaffordable skill gets phase 1, a
			// disabled button, a grey icon, and half alpha on the labels and on the boost label's
			// effect colour.
			bool purchasable					= (skill.SkillPointsCost <= GlobalPlayerData.S.SkillPoints);

			int phase							= (int)(purchasable ? PurchaseStates.DEFAULT : PurchaseStates.NOT_ENOUGH_SKILL_POINTS);
			Background.Phase					= phase;
			PurchaseButton.Phase				= phase;

			PurchaseButton.IsDisabled			= !purchasable;

			DynamicTexture.color				= purchasable ? Color.white : Color.grey;
			Color color							= CostLabel.color;
			color.a								= purchasable ? 1.0f : 0.5f;
			CostLabel.color						= color;
			color								= BoostLabel.color;
			color.a								= purchasable ? 1.0f : 0.5f;
			BoostLabel.color					= color;
			color								= RankLabel.color;
			color.a								= purchasable ? 1.0f : 0.5f;
			RankLabel.color						= color;
			Color colorEffect					= BoostLabel.effectColor;
			colorEffect.a						= purchasable ? 1.0f : 0.5f;
			BoostLabel.effectColor				= colorEffect;
		}
	}

	public override void onClick()
	{
		// Ignores clicks other than the left mouse button.
		if (UICamera.currentKey != KeyCode.Mouse0) return;
		
		// The skill is passed through this static property, which is set before the window opens.
		SkillInfoWindow.CurrentSkill			= skill;
		UIWindowsManager.OpenWindow<SkillInfoWindow>();
	}

	protected override void Awake()
	{
		base.Awake();

		PurchaseButton.Text					= Locale.Instance.Get("UI/PurchaseSkill");
		PurchaseButton.onClickAction		= delegate (UICustomButton button)
		{
			// Purchases go to the purgatory screen when it exists, otherwise to an open story-mode
			// skills window; with neither, the click does nothing.
			if (UIPurgatory.Instance != null)
			{
				UIPurgatory.Instance.PurchaseSkill(this, skill);
			}
			else
			{
				StoryModeSkillsWindow	storyModeSkillsWindow	= UIWindowsManager.GetOpenedWindow<StoryModeSkillsWindow>();
				if (storyModeSkillsWindow != null)
				{
					storyModeSkillsWindow.PurchaseSkill(this, skill);
				}
			}
		};
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}
