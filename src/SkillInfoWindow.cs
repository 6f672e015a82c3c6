/*
 * Shows details for a single skill held in the static CurrentSkill. The caller must set
 * CurrentSkill before the window is created, because Awake reads it immediately. Awake fills the
 * title, cost, icon and the missing-points notice. Start runs after that and puts the first
 * characteristic into the description label. OnDestroy unloads the icon and clears CurrentSkill,
 * and Close passes the static OnClosed callback to the window manager before clearing it.
 */
using UnityEngine;

public class SkillInfoWindow : UIWindow
{
	public UICustomButton CloseButton;
	public UITexture      SkillDynamicTexture;
	public UISprite       Hilight;
	public UILabel        HeaderLabel;
	public UILabel        SkillTitleLabel;
	public UILabel        SkillCostLabel;
	public UILabel        SkillDescriptionLabel;
	public UILabel        NotEnoughPointsLabel;

	/// <summary>
	/// Set by the caller before opening and reset to null in OnDestroy.
	/// </summary>
	public static Skill CurrentSkill = null;
	private BoxCollider2D BoxCollision = null;
	private BetterList<string> characteristicsNames = new BetterList<string>();
	private BetterList<string> characteristicsValues = new BetterList<string>();

	public static System.Action OnClosed = null;

	protected override void Awake()
	{
		base.Awake();
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		CloseButton.onClickAction = onCloseButtonClick;
		HeaderLabel.text = Locale.Instance.Get("UI/SkillInfo/Title");
		SkillCostLabel.text = CurrentSkill.SkillPointsCost.ToString();
		SkillTitleLabel.text = string.Format(Locale.Instance.Get(CurrentSkill.LocalizationKey), UI.ConvertToRoman(CurrentSkill.Rank));

		// The notice appears only when the cost exceeds the player's current points; for a cost of
		// 5 and 2 points it reports 3 missing.
		NotEnoughPointsLabel.Visible = CurrentSkill.SkillPointsCost > GlobalPlayerData.S.SkillPoints;
		if (NotEnoughPointsLabel.Visible)
		{
			NotEnoughPointsLabel.text = string.Format(Locale.Instance.Get("UI/SkillInfo/NotEnoughSkillPoints"),
				(CurrentSkill.SkillPointsCost - GlobalPlayerData.S.SkillPoints).ToString());
		}

		UI.LoadDynamicTexture(SkillDynamicTexture, "/Skills/" + CurrentSkill.IconName);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(SkillDynamicTexture);
		CurrentSkill = null;
	}

	private void Start()
	{
		// Height of the label's text before it is replaced; the line below compares against it to
		// choose the pivot.
		float tmpShift = SkillDescriptionLabel.printedSize.y;
		CurrentSkill.GetCharacteristics(ref characteristicsNames, ref characteristicsValues);
		// Assumes GetCharacteristics returned at least one entry.
		SkillDescriptionLabel.text = characteristicsNames[0] + " " + characteristicsValues[0];
		// If the new text is at least as tall as the old text it is left-aligned, otherwise it is
		// centered.
		SkillDescriptionLabel.pivot = SkillDescriptionLabel.printedSize.y >= tmpShift ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		// The callback is handed to UIWindowsManager.OnAnimationsEnd and then cleared, so it is
		// passed on only once.
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
