/*
 * Binds one Skill to a pooled skill button in the skills list. It sets the button's checked state,
 * learned phase, icon, lock overlay and cost text from the skill, the player's learned skills and
 * the owning window's selection.
 */
using UnityEngine;

public class SkillsListConfigurator : UIListItemConfigurator<UISkillButton> 
{
    public Skill CurrentSkill = null;
    public SkillsWindow Owner = null;

	private enum SkillButtonPhases
	{
		DEFAULT = 0,
		LEARNED = 1
	}

	public override void UpdateData(UISkillButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

        // The checked state mirrors the owner's selected skill data.
        bool bCheck = (CurrentSkill == Owner.CheckedButtonData);
        if (control.IsChecked != bCheck)
        {
            // onCheckAction is detached while IsChecked is set, so rebinding a control does not
            // run the owner's selection handler.
            System.Action<UICheckButton> tmpAction = control.onCheckAction;
            control.onCheckAction = null;
            control.IsChecked = bCheck;
            control.onCheckAction = tmpAction;
        }
        
        bool bIsLearned = GlobalPlayerData.S.IsSkillLearned(CurrentSkill.ID);
        control.Phase = bIsLearned ? (int)SkillButtonPhases.LEARNED : (int)SkillButtonPhases.DEFAULT;

        control.DynamicIconSubFolder = "Skills";
        control.DynamicIcon = CurrentSkill.IconName;
        control.CurrentSkill = CurrentSkill;
        control.UserData = CurrentSkill;
        // The overlay is shown only for skills that are not learned and are locked for the player.
        control.InactiveStateOverlay.Visible = !bIsLearned && CurrentSkill.IsLocked(GameClient.player);
        control.Text = CurrentSkill.SkillPointsCost.ToString();
    }
}
