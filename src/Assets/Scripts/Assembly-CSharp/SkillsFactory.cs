/*
 * Builds the Skill subclass for a group and stamps the group on it; an unknown group logs an error
 * and returns null.
 */
using UnityEngine;

public static class SkillsFactory
{
	public static Skill CreateSkill(Skill.Groups group)
	{
		Skill skill = null;
		
		switch (group) 
		{
		case Skill.Groups.POWER:
			skill = new PowerSkill ();
			break;
		case Skill.Groups.SURVIVAL:
			skill = new SurvivalSkill ();
			break;
		case Skill.Groups.WEAPON:
			skill = new WeaponSkill ();
			break;
		default:
			Debug.LogError ("Failed to create skill of type " + group + " - type is unknown!");
			break;
		}
		
		// Group is set here because the subclass constructors leave it at its default.
		if (skill != null)
			skill.Group = group;
		
		return skill;		
	}
}
