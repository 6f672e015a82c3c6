/*
 * A skill that raises one of five player boost factors (running speed, movement noise, stamina,
 * strength, bow damage), picked by Type. Every case only raises the factor; strength also
 * refreshes dependent state. Save and Load append the Type byte after the base skill fields.
 */
using UnityEngine;
using System.IO;

public class SurvivalSkill : Skill
{
	public enum Types
	{
		RUNNING_SPEED,
		MOVEMENT_NOISE,
		STAMINA,
		STRENGTH,
		BOW_DAMAGE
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
			case Types.BOW_DAMAGE: name = "UI/Skills/Characteristics/BowDamage"; break;
			case Types.MOVEMENT_NOISE: name = "UI/Skills/Characteristics/MovementNoise"; break;
			case Types.RUNNING_SPEED: name = "UI/Skills/Characteristics/RunningSpeed"; break;
			case Types.STAMINA: name = "UI/Skills/Characteristics/Stamina"; break;
			case Types.STRENGTH: name = "UI/Skills/Characteristics/Strength"; break;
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
			case Types.BOW_DAMAGE:
				// A factor at or below the current value is ignored, so a weaker rank never lowers
				// a boost.
				if (factor > player.PlayerData.Boosts.BowDamageFactor)
					player.PlayerData.Boosts.BowDamageFactor = factor;
				break;
			case Types.RUNNING_SPEED:
				if (factor > player.PlayerData.Boosts.RunningSpedFactor)
					player.PlayerData.Boosts.RunningSpedFactor = factor;
				break;
			case Types.MOVEMENT_NOISE:
				if (factor > player.PlayerData.Boosts.MovementNoiseFactor)
					player.PlayerData.Boosts.MovementNoiseFactor = factor;
				break;
			case Types.STAMINA:
				if (factor > player.PlayerData.Boosts.StaminaFactor)
					player.PlayerData.Boosts.StaminaFactor = factor;
				break;
			case Types.STRENGTH:
				// Only when strength actually rises, the overweight debuff is re-evaluated and
				// OnStrChange listeners are notified.
				if (factor > player.PlayerData.Boosts.StrengthFactor)
				{
					player.PlayerData.Boosts.StrengthFactor = factor;
					if (FPSPlayer.Instance != null)
						FPSPlayer.Instance.ProcessOverweightDebuff();
					if (player.PlayerData.OnStrChange != null)
						player.PlayerData.OnStrChange();
				}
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
