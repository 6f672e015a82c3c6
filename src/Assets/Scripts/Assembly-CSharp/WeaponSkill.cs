/*
 * A skill that raises one of four weapon-related boost factors (unarmed, weapon and ranged weapon
 * damage, and craft mastery), picked by Type. Save and Load append the Type byte after the base
 * skill fields.
 */
using UnityEngine;
using System.IO;

public class WeaponSkill : Skill
{
	public enum Types
	{
		UNARMED_DAMAGE,
		WEAPON_DAMAGE,
		CRAFT_MASTERY,
		RANGED_WEAPON_DAMAGE
	}

	public Types Type;

	public override string GetShortName()
	{
		// Combines the enum name with the rank converted by UI.ConvertToRoman.
		return Type.ToString() + " " + UI.ConvertToRoman(Rank);
	}

	public override void GetCharacteristics(ref BetterList<string> names, ref BetterList<string> values)
	{
		string name = string.Empty;
		switch (Type) 
		{
			case Types.CRAFT_MASTERY: name = "UI/Skills/Characteristics/CraftMastery"; break;
			case Types.RANGED_WEAPON_DAMAGE: name = "UI/Skills/Characteristics/RandedWeaponDamage"; break;
			case Types.UNARMED_DAMAGE: name = "UI/Skills/Characteristics/UnarmedDamage"; break;
			case Types.WEAPON_DAMAGE: name = "UI/Skills/Characteristics/WeaponDamage"; break;
		}
		
		// An empty key, from a Type outside the listed cases, adds nothing to either list.
		if (name.Length > 0)
		{
			names.Add(Locale.Instance.Get(name));
			values.Add(BoostPercent + "%");
		}
	}

	protected override void learnSkill (float factor, Player player)
	{
		switch (Type) 
		{
			case Types.CRAFT_MASTERY:
				// Each boost only rises: a factor at or below the current value leaves it
				// unchanged.
				if (factor > player.PlayerData.Boosts.CraftMasteryFactor)
					player.PlayerData.Boosts.CraftMasteryFactor = factor;
				break;
			case Types.RANGED_WEAPON_DAMAGE:
				if (factor > player.PlayerData.Boosts.RangedWeaponDamageFactor)
					player.PlayerData.Boosts.RangedWeaponDamageFactor = factor;
				break;
			case Types.UNARMED_DAMAGE:
				if (factor > player.PlayerData.Boosts.UnarmedDamageFactor)
					player.PlayerData.Boosts.UnarmedDamageFactor = factor;
				break;
			case Types.WEAPON_DAMAGE:
				if (factor > player.PlayerData.Boosts.WeaponDamageFactor)
					player.PlayerData.Boosts.WeaponDamageFactor = factor;
				break;
		}
	}

	public override void Save (BinaryWriter writer)
	{
		base.Save (writer);
		
		// Written after the base fields; Load reads it back in the same position.
		writer.Write ((byte)Type);
	}
	
	public override void Load (BinaryReader reader)
	{
		base.Load (reader);
		
		Type = (Types)reader.ReadByte ();
	}
}
