/*
 * Check button carrying a skill and an inactive-state overlay sprite.
 */
using UnityEngine;

public class UISkillButton : UICheckButton 
{
	public UISprite InactiveStateOverlay;
    public Skill CurrentSkill;
}
