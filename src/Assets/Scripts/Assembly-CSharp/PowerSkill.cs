/*
 * A skill that raises one of four player boost factors (max health, morale decrease speed,
 * vitality, virus resist), picked by Type. Skill.ApplySkill turns BoostPercent into a factor and
 * passes it to learnSkill. Save and Load append the Type byte after the base skill fields.
 */
using UnityEngine;
using System.IO;

public class PowerSkill : Skill
{
	public enum Types
	{
		MAX_HEALTH,
		MORALE_DECREASE_SPEED,
		VITALITY,
		VIRUS_RESIST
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
			case Types.MAX_HEALTH: name = "UI/Skills/Characteristics/Health"; break;
			case Types.MORALE_DECREASE_SPEED: name = "UI/Skills/Characteristics/MoraleDecreaseSpeed"; break;
			case Types.VITALITY: name = "UI/Skills/Characteristics/Vitality"; break;
			case Types.VIRUS_RESIST: name = "UI/Skills/Characteristics/VirusResist"; break;
		}

		// name stays empty for a Type value outside the four cases, and then nothing is added to
		// either list.
		if (name.Length > 0)
		{
			names.Add(Locale.Instance.Get(name));
			// BoostPercent is shown raw, so 25 gives "25%".
			values.Add(BoostPercent + "%");
		}
	}

	protected override void learnSkill (float factor, Player player)
	{
		switch (Type) 
		{
			case Types.MAX_HEALTH:
				float curMul = player.PlayerData.Boosts.MaxHealthFactor;
				// A weaker rank never lowers an existing factor; an equal factor still runs the
				// rescale below.
				if (curMul > factor)
					return;
				// Current HP is first divided by the old multiplier and then multiplied by the new
				// one, keeping the HP ratio; e.g. old 1.1, new 1.25: HP / 1.1 * 1.25.
				if (FPSPlayer.Instance != null)
					FPSPlayer.Instance.MulCurHP(1 / curMul);
				curMul = factor;
				player.PlayerData.Boosts.MaxHealthFactor = curMul;
				if (FPSPlayer.Instance != null)
					FPSPlayer.Instance.MulCurHP(curMul);
				else
					player.PlayerData.ChangeMaxHP(0, DeathReason.SUICIDE);
				// Saved hit points are reset to the new maximum after every successful max-health
				// upgrade.
				player.PlayerData.SavedHitPoints = player.PlayerData.MaxHP;
				break;
			case Types.MORALE_DECREASE_SPEED:
				// The other boosts only ever rise: a factor at or below the current one is
				// ignored.
				if (factor > player.PlayerData.Boosts.MoraleDecreaseSpeedFactor)
					player.PlayerData.Boosts.MoraleDecreaseSpeedFactor = factor;
				break;
			case Types.VITALITY:
				if (factor > player.PlayerData.Boosts.VitalityFactor)
					player.PlayerData.Boosts.VitalityFactor = factor;
				break;
			case Types.VIRUS_RESIST:
				if (factor > player.PlayerData.Boosts.VirusResistFactor)
					player.PlayerData.Boosts.VirusResistFactor = factor;
				break;
		}
	}

	public override void Save (BinaryWriter writer)
	{
		base.Save (writer);

		// Written as a byte after the base fields; Load must read it in the same position.
		writer.Write ((byte)Type);
	}
	
	public override void Load (BinaryReader reader)
	{
		base.Load (reader);

		Type = (Types)reader.ReadByte ();
	}
}
