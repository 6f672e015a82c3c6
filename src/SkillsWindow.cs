/*
 * Lists the player's skills filtered by the selected group and lets one skill be checked. For that
 * skill it shows the title, cost, icon, status, up to seven characteristics and a learn button.
 * Mode buttons change CurrentGroup and rebuild the list through fillSkillsList. Slot buttons
 * report checks to onSlotButtonCheck, which keeps CheckedButton and CheckedButtonData and calls
 * updateCharacteristics. Because list controls are pooled and rebound, the selection is held as
 * the Skill object in CheckedButtonData, which SkillsListConfigurator compares against to decide
 * each button's checked state. Learning a skill rebuilds the list and refreshes both the points
 * label and the details.
 */
using UnityEngine;

public class SkillsWindow : UIWindow
{
	/// <summary>
	/// Number of characteristic rows created in Start; characteristics beyond this count are not
	/// displayed.
	/// </summary>
	private const int CharacteristicsLimit = 7;

	public UIListView SkillsListView;
	public UIControlsGroup CharacteristicsGroup;
	public UIControlsGroup ModeButtonsGroup;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UISprite SelectedSkillBackground;
	public UITexture SelectedSkillIcon;
	public UILabel HeaderLabel;
	public UILabel SelectedSkillTitleLabel;
	public UILabel SelectedSkillCostLabel;
	public UILabel StatusLabel;
	public UILabel PlayerSkillPointsLabel;
	public GameObject CharacteristicPrefab;
	public GameObject ModeButtonPrefab;

	public Color SkillPointsColor = Color.white;
	public Color NeutralStatusColor = Color.white;
	public Color WarningStatusColor = Color.red;

	private UIList<UISkillButton, SkillsListConfigurator> skillsList = null;
    private Skill.Groups CurrentGroup = Skill.Groups.WEAPON;
    /// <summary>
    /// The button currently checked; it is null, along with CheckedButtonData, when nothing is
    /// selected.
    /// </summary>
    private UICheckButton CheckedButton { get; set; }
    /// <summary>
    /// The Skill bound to the checked button, read by SkillsListConfigurator when it rebinds
    /// controls.
    /// </summary>
    public object CheckedButtonData { get; private set; }

	private BetterList<string> characteristicsNames = new BetterList<string>();
	private BetterList<string> characteristicsValues = new BetterList<string>();
	private BetterList<UICharacteristic> characteristicList = new BetterList<UICharacteristic>();
	/// <summary>
	/// NGUI color markup built from SkillPointsColor in Awake; every use closes it with "[-]".
	/// </summary>
	private string skillPointsColorString = string.Empty;

	public static System.Action OnClosed = null;

	protected override void Awake()
	{
		base.Awake();
		skillsList = new UIList<UISkillButton, SkillsListConfigurator>(SkillsListView);
		skillPointsColorString = "[" + NGUIText.EncodeColor(SkillPointsColor) + "]";

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;

		updateSkillPoints();
	}

	private void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/Skills/Learn");
		HeaderLabel.text = Locale.Instance.Get("UI/Skills/Header");

		SelectedSkillTitleLabel.Visible = false;
		SelectedSkillCostLabel.Visible = false;
		SelectedSkillBackground.Visible = false;
		SelectedSkillIcon.Visible = false;
		StatusLabel.Visible = false;

		// Rows are created once and only relabelled afterwards, and they hold empty text until a
		// skill is checked.
		for (int i = 0; i < CharacteristicsLimit; ++i)
		{
			UICharacteristic tmpControl = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);
			tmpControl.NameLabel.text = string.Empty;
			tmpControl.ValueLabel.text = string.Empty;
			characteristicList.Add(tmpControl);
		}

		addModeButton(Skill.Groups.WEAPON);
		addModeButton(Skill.Groups.POWER);
		addModeButton(Skill.Groups.SURVIVAL);

		CharacteristicsGroup.Reposition(true);
		ModeButtonsGroup.Reposition(true);

		fillSkillsList();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(SelectedSkillIcon);
	}

	private void addModeButton(Skill.Groups group)
	{
		UICheckButton tmpButton = UI.AddUIObject<UICheckButton>(ModeButtonsGroup.CachedGameObject, ModeButtonPrefab);
		tmpButton.UserData = group;
		// At first only the button for CurrentGroup, WEAPON by default, is checked.
		tmpButton.IsChecked = CurrentGroup == group;
		switch (group)
		{
			case Skill.Groups.POWER: tmpButton.Text = Locale.Instance.Get("UI/Skills/Groups/Power"); break;
			case Skill.Groups.SURVIVAL: tmpButton.Text = Locale.Instance.Get("UI/Skills/Groups/Survival"); break;
			case Skill.Groups.WEAPON: tmpButton.Text = Locale.Instance.Get("UI/Skills/Groups/Weapon"); break;
		}
		tmpButton.onCheckAction = onModeButtonCheck;
	}

	private void LateUpdate()
	{
	}

	public void Refresh()
	{
		fillSkillsList();
		updateSkillPoints();
	}

	private void fillSkillsList()
	{
		// The scroll position is saved and the list locked while it is cleared and refilled, then
		// the position is restored, so a refresh keeps the user's place.
		skillsList.SaveScrollingPosition();
		skillsList.IsLocked = true;
		skillsList.Clear();
		// Every pooled control is rewired to the selection handler, because the configurator only
		// sets data.
		for (int i = 0; i < skillsList.ControlsList.size; ++i)
		{
			UISkillButton tmpItem = skillsList.ControlsList.buffer[i];
			tmpItem.onCheckAction = onSlotButtonCheck;
		}

		// True when there is no selection to reconcile; otherwise it becomes true only if the
		// selected skill is among the skills added for this group.
		bool isChecked = CheckedButton == null;
		for (int i = 0; i < PlayerSkills.S.SkillsList.Count; ++i)
		{
			Skill tmpSkill = PlayerSkills.S.SkillsList[i];
            if (tmpSkill.Group != CurrentGroup) continue;

            SkillsListConfigurator tmpConfigurator = new SkillsListConfigurator();
            tmpConfigurator.CurrentSkill = tmpSkill;
			tmpConfigurator.UniqueID = tmpSkill;
			tmpConfigurator.Owner = this;
			skillsList.Add(tmpConfigurator);

			if (!isChecked && tmpSkill == CheckedButtonData)
			{
				isChecked = true;
			}
		}
		skillsList.RestoreScrollingPosition();
		skillsList.IsLocked = false;

        // The selected skill is not in the rebuilt list. Unchecking the button clears the
        // selection through onSlotButtonCheck; if the button was already unchecked, the data is
        // cleared here and the details are refreshed.
        if (!isChecked)
        {
            if (CheckedButton.IsChecked)
            {
                CheckedButton.IsChecked = false;
            }
            else if (CheckedButtonData != null)
            {
                CheckedButtonData = null; 
                updateCharacteristics();
            }
        }
	}

	private void updateSkillPoints()
	{
		PlayerSkillPointsLabel.text = Locale.Instance.Get("UI/SkillPoints") + " " + skillPointsColorString + GlobalPlayerData.S.SkillPoints + "[-]";
	}

	private void onSlotButtonCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			// Only one slot stays checked. Unchecking the previous button can re-enter this
			// handler for that button and clear the selection before the new button is stored.
			if (CheckedButton != null && CheckedButton != button)
			{
				CheckedButton.IsChecked = false;
			}

			CheckedButton = button;
		    CheckedButtonData = button.UserData;
		}
        else if (!button.IsChecked && CheckedButton == button)
        {
            CheckedButton = null;
            CheckedButtonData = null;
        }

		updateCharacteristics();
	}

	private void onModeButtonCheck(UICheckButton button)
	{
		// Only the button that becomes checked acts; buttons being unchecked are ignored.
		if (button.IsChecked)
		{
			CurrentGroup = (Skill.Groups)button.UserData;

			// Clears the current selection before the list switches to another group.
			if (CheckedButton != null)
			{
				CheckedButton.IsChecked = false;
			}

			skillsList.Clear();
			// Scrolling is reset before fillSkillsList saves and restores the position, so the new
			// group uses the reset position.
			skillsList.ResetScrolling();
			fillSkillsList();

			SelectedSkillTitleLabel.Visible = false;
			SelectedSkillCostLabel.Visible = false;
			SelectedSkillBackground.Visible = false;
			SelectedSkillIcon.Visible = false;
			ActionButton.Visible = false;
			StatusLabel.Visible = false;
		}
	}

	private void updateCharacteristics()
	{
		characteristicsNames.Clear();
		characteristicsValues.Clear();

        // The details panel is shown only when a button is checked and it carries a Skill.
        Skill tmpSkill = (CheckedButton != null) ? (Skill)CheckedButtonData : null;
		if (CheckedButton == null || tmpSkill == null)
		{
			SelectedSkillTitleLabel.Visible = false;
			SelectedSkillCostLabel.Visible = false;
			SelectedSkillBackground.Visible = false;
			SelectedSkillIcon.Visible = false;
			ActionButton.Visible = false;
			StatusLabel.Visible = false;
		}
		else
		{
			bool bLearned = GlobalPlayerData.S.IsSkillLearned(tmpSkill.ID);
			ActionButton.Visible = true;
            // Learning is disabled for skills that are learned or locked, but the button stays
            // visible.
            ActionButton.IsDisabled = bLearned || tmpSkill.IsLocked(GameClient.player);
			// Status messages are checked in this order: learned, not enough points, level too
			// low, missing prerequisite. The first match is shown, and if none match the label is
			// hidden.
			if (bLearned)
			{
				StatusLabel.text = Locale.Instance.Get("UI/Skills/SkillIsLearned");
				StatusLabel.color = NeutralStatusColor;
				StatusLabel.Visible = true;
			}
			else if (tmpSkill.IsNotEnoughPoints(GameClient.player))
			{
				StatusLabel.text = Locale.Instance.Get("UI/Skills/NotEnoughSkillPoints");
				StatusLabel.color = WarningStatusColor;
				StatusLabel.Visible = true;
			}
			else if (tmpSkill.IsLockedByPlayerLevel(GameClient.player))
			{
				StatusLabel.text = Locale.Instance.Get("UI/Skills/LockedBecauseLevelIsTooLow") + " " + tmpSkill.RequiredLevel;
				StatusLabel.color = WarningStatusColor;
				StatusLabel.Visible = true;
			}
			else if (tmpSkill.IsLockedByPrerequisiteSkill(GameClient.player))
			{
				Skill tmpPrerequisiteSkill = PlayerSkills.S.GetSkill(tmpSkill.RequiredSkillID);
				// If the prerequisite skill cannot be found, its title is shown as "???".
				string tmpPrerequisiteSkillTitle = tmpPrerequisiteSkill != null ?
					string.Format(Locale.Instance.Get(tmpPrerequisiteSkill.LocalizationKey), UI.ConvertToRoman(tmpPrerequisiteSkill.Rank)) : "???";
				StatusLabel.text = Locale.Instance.Get("UI/Skills/LockedBecausePrerequisiteSkillNotLearned") + " " + tmpPrerequisiteSkillTitle;
				StatusLabel.color = WarningStatusColor;
				StatusLabel.Visible = true;
			}
			else
			{
				StatusLabel.Visible = false;
			}

			tmpSkill.GetCharacteristics(ref characteristicsNames, ref characteristicsValues);
			SelectedSkillCostLabel.text = Locale.Instance.Get("UI/Skills/Cost") + " " + skillPointsColorString + tmpSkill.SkillPointsCost + "[-]";
			SelectedSkillCostLabel.Visible = true;
			SelectedSkillTitleLabel.text = string.Format(Locale.Instance.Get(tmpSkill.LocalizationKey), UI.ConvertToRoman(tmpSkill.Rank));
			SelectedSkillTitleLabel.Visible = true;
			UI.LoadDynamicTexture(SelectedSkillIcon, "/Skills/" + tmpSkill.IconName);
			SelectedSkillIcon.Visible = true;
			SelectedSkillBackground.Visible = true;
		}

		// Each fixed row takes the characteristic at its index or is blanked; with three
		// characteristics, rows 3 to 6 are emptied.
		for (int i = 0; i < characteristicList.size; i += 1)
		{
			UICharacteristic characteristic = characteristicList.buffer[i];
			characteristic.NameLabel.text = i < characteristicsNames.size ? characteristicsNames.buffer[i] : string.Empty;
			characteristic.ValueLabel.text = i < characteristicsValues.size ? characteristicsValues.buffer[i] : string.Empty;
		}
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Skill tmpSkill = CheckedButtonData as Skill;
		if (tmpSkill != null)
		{
			// After learning, Refresh rebuilds the list and the points label, and
			// updateCharacteristics re-evaluates the status of the still-selected skill.
			GameClient.player.LearnSkill(tmpSkill);
			Refresh();
			updateCharacteristics();
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		// The static callback goes to UIWindowsManager.OnAnimationsEnd once and is then cleared.
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
