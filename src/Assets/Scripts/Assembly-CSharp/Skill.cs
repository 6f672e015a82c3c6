/*
 * Base for learnable skills: shared requirements, cost, boost percent and supported map types,
 * with binary Save and Load. ApplySkill converts BoostPercent into a multiplier and hands it to
 * the subclass's learnSkill. Subclasses append their own Type byte after these fields.
 */
using System.IO;
using System.Collections.Generic;

public abstract class Skill : ISerializable
{
	public enum Groups
	{
		WEAPON,
		POWER,
		SURVIVAL
	}

	public int ID;
	public Groups Group;
	public int Rank;
	public string IconName = string.Empty;
	public string LocalizationKey = string.Empty;
	public int SkillPointsCost;
	public int BoostPercent;
	public int RequiredSkillID;
	public int RequiredLevel;
	public HashSet<MapTypes> SupportedMapTypes = new HashSet<MapTypes>();

	public bool IsLocked(Player player)
	{
		// Locked if any one check fails: skill points, player level, or prerequisite skill.
		return IsNotEnoughPoints(player) || IsLockedByPlayerLevel(player) || IsLockedByPrerequisiteSkill(player);
	}

	public bool IsNotEnoughPoints(Player player)
	{
		// Compares against the global skill point pool; the player argument is not consulted.
		return GlobalPlayerData.S.SkillPoints < SkillPointsCost;
	}

	public bool IsLockedByPlayerLevel(Player player)
	{
		return player.PlayerData.Level < RequiredLevel;
	}

	public bool IsLockedByPrerequisiteSkill(Player player)
	{
		// A RequiredSkillID of zero or less means there is no prerequisite.
		return RequiredSkillID > 0 && !GlobalPlayerData.S.IsSkillLearned (RequiredSkillID);
	}

	public void ApplySkill(Player player)
	{
		// Float division turns the percent into a multiplier: BoostPercent 25 gives 1.25, 0 gives
		// 1.
		float factor = 1 + BoostPercent/100.0f;
		learnSkill (factor, player);
	}

	public abstract string GetShortName();

	public abstract void GetCharacteristics(ref BetterList<string> names, ref BetterList<string> values);
	
	protected Skill()
	{
	}
	
	protected abstract void learnSkill (float factor, Player player);

	/// <summary>
	/// Field order here must match Load. Group and each map type are written as single bytes.
	/// </summary>
	public virtual void Save (BinaryWriter writer)
	{
		writer.Write (ID);
		writer.Write ((byte)Group);
		writer.Write (Rank);
		writer.Write (IconName);
		writer.Write (LocalizationKey);
		writer.Write (SkillPointsCost);
		writer.Write (BoostPercent);
		writer.Write (RequiredSkillID);
		writer.Write (RequiredLevel);

		writer.Write(SupportedMapTypes.Count);
		foreach(var mapType in SupportedMapTypes)
			writer.Write((byte)mapType);
	}
	
	public virtual void Load (BinaryReader reader)
	{
		ID = reader.ReadInt32 ();
		Group = (Groups)reader.ReadByte ();
		Rank = reader.ReadInt32 ();
		IconName = reader.ReadString ();
		LocalizationKey = reader.ReadString ();
		SkillPointsCost = reader.ReadInt32();
		BoostPercent = reader.ReadInt32();
		RequiredSkillID = reader.ReadInt32();
		RequiredLevel = reader.ReadInt32();

		// The set is cleared so loading into an existing skill does not keep old map types.
		SupportedMapTypes.Clear();
		var supportedMapTypesCount = reader.ReadInt32();
		for (int i = 0; i < supportedMapTypesCount; ++i) 
		{
			var mapType = (MapTypes)reader.ReadByte();
			SupportedMapTypes.Add(mapType);
		}
	}
}
