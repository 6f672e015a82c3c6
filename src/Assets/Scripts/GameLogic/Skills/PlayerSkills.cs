/*
 * Lazily creates one shared skill collection that fills itself from the "Skills" data through
 * Useful.LoadUpdatableData. Each skill is kept both in a list, whose order Save writes, and in a
 * map keyed by skill ID for GetSkill. The binary format is a version byte, a count, then for each
 * skill a group byte followed by that skill's own data. Load uses the group byte to have
 * SkillsFactory create the concrete skill before it reads itself.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class PlayerSkills : ISerializable
{
    private static PlayerSkills instance = null;
    public static PlayerSkills S
    {
        get
        {
            if(instance == null)
            {
                createInstance();
            }

            return instance;
        }
    }

    public static bool IsInitialized
    {
        get
        {
            return instance != null;
        }
    }

    public static void Reload()
    {
        // Load appends rather than replaces, so an existing instance is cleared first. With no
        // instance yet, creating one loads the data.
        if(IsInitialized)
        {
            instance.Clear();
            instance.LoadData();
        }
        else
        {
            createInstance();
        }
    }

    private static void createInstance()
    {
        instance = new PlayerSkills();
        instance.LoadData();
    }

    public List<Skill> SkillsList = new List<Skill>(50);
    private Dictionary<int, Skill> skillsMap = new Dictionary<int, Skill>();

    public PlayerSkills()
    {
    }

    public void Clear()
    {
        SkillsList.Clear();
        skillsMap.Clear();
    }

    public Skill GetSkill(int id)
    {
        Skill s = null;
        // Returns null for an ID that was never loaded.
        return skillsMap.TryGetValue(id, out s) ? s : null;
    }

    private bool LoadData()
    {
        return Useful.LoadUpdatableData<PlayerSkills>("Skills", "Data", this, 0d);
    }

    private byte version = 0;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(SkillsList.Count);
        for(int i = 0; i < SkillsList.Count; ++i)
        {
            Skill skill = SkillsList[i];
            writer.Write((byte)skill.Group);
            skill.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        
        int count = reader.ReadInt32();
        for(int i = 0; i < count; ++i)
        {
            Skill.Groups group = (Skill.Groups)reader.ReadByte();
            Skill skill = SkillsFactory.CreateSkill(group);
            skill.Load(reader);

            SkillsList.Add(skill);
            // Dictionary.Add throws on a duplicate key, so every skill ID in the data must be
            // unique.
            skillsMap.Add(skill.ID, skill);
        }
    }
}
