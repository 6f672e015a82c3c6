/*
 * Holds the runtime state of one challenge task built from a descriptor. It extends BaseTaskData
 * with an ID, a skill-point modifier, an optional absolute deadline on Unity's Time.time clock and
 * a premature-completion flag. Reading State can complete the task and notify the owning player's
 * tasks manager. Description is built once from localized strings and then cached. Save and Load
 * append these fields after the base data and store the deadline as time remaining, so it survives
 * a restart of the clock.
 */
using UnityEngine;
using System;
using System.IO;
using Shared;

public class ChallengeTaskData : BaseTaskData
{
    public Player player;
    public int ID = -1;
    private string description = string.Empty;
    public float TargetSkillPointsModifier = 1.0f;
    public float CompletionTime;
    public bool CanBeCompletedPrematurely = false;

    public override States State
    {
        get
        {
            // Completion happens on read: once the target count is reached, an ACTIVE task flips
            // to COMPLETED and the manager is notified. The state change stops later reads from
            // notifying again.
            if (state == States.ACTIVE && TargetObjectsCount > 0 && CurrentAmount >= TargetObjectsCount && CanBeCompletedPrematurely)
            {
                state = States.COMPLETED;
                player.tasksManager.OnChallengeTaskCompleted(this);
            }
            return state;
        }

        set
        {
            // Assigning State never notifies the tasks manager; only the getter's automatic
            // completion does.
            if (state != value)
            {
                state = value;
            }
        }
    }

    public override bool IsExpired
    {
        get
        {
            // A value of 0 means no time limit. Otherwise the task expires once Time.time passes
            // the stored absolute time.
            return (CompletionTime != 0.0f && Time.time > CompletionTime);
        }
    }

	public override string Description
	{
		get
		{
			// An empty cache triggers the build. The text is not rebuilt afterwards, even if the
			// fields change.
			if (description.Length == 0)
			{
				string locKey = "Challenges/"+ChallengeTaskIdentifiers.S.GetValue(ID);
				string timeLimitStr = string.Empty;
				string targetIDStr = string.Empty;

				TimeSpan timeSpan = TimeSpan.FromMinutes(TimeLimit);
				// Example: a TimeLimit of 90 gives "1:30", and 65 gives "1:5" because minutes are
				// not padded. A negative limit leaves the placeholder empty.
				timeLimitStr = (TimeLimit >= 0 ? timeSpan.Hours + ":" + timeSpan.Minutes : string.Empty);

				switch (Type)
				{
					case TaskTypes.FIND_ITEM:
					case TaskTypes.USE_ITEM:
					case TaskTypes.BLOW_ITEM:
                        targetIDStr = Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(TargetID));
						break;

					case TaskTypes.KILL_MOB:
                        targetIDStr = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(TargetID));
						break;

					case TaskTypes.KILL_MOB_FAMILY:
						if (TargetID >= 0)
						{
							MobFamilyTypes type = (MobFamilyTypes)TargetID;
                            targetIDStr = Locale.Instance.Get("MobFamilies/"+type.ToString());
						}
						break;

					case TaskTypes.KILL_OBJECT:
						if (TargetID >= 0)
						{
						EntityController.EntityTypes type = (EntityController.EntityTypes)TargetID;
                            targetIDStr = Locale.Instance.Get("InteractiveObjects/"+type.ToString());
						}
						break;
				}

                description = Locale.Instance.Get(locKey)
					.Replace("{TargetID}", targetIDStr)
					.Replace("{TargetCount}", TargetObjectsCount.ToString())
					.Replace("{TimeLimit}", timeLimitStr)
					.Replace("\\n", "\n");
			}
			return description;
		}
	}

    public ChallengeTaskData(Player player)
    {
        this.player = player;
    }

    public override int GetDifficultyPhase()
    {
        return 1;
    }

    private byte innerVersion = 0;
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);
        writer.Write(ID);
        writer.Write(CanBeCompletedPrematurely);
        writer.Write(TargetSkillPointsModifier);

        // Example: a deadline of 500 at Time.time 200 is written as 300, and if loaded at
        // Time.time 10 it becomes 310. A passed deadline is written as a negative number, Load
        // leaves it unshifted, and IsExpired stays true.
        bool hasCompletionTime = CompletionTime > 0.0f;
        writer.Write(hasCompletionTime);
        if (hasCompletionTime)
            writer.Write(CompletionTime - Time.time);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();
        ID = reader.ReadInt32();
        CanBeCompletedPrematurely = reader.ReadBoolean();
        TargetSkillPointsModifier = reader.ReadSingle();
        bool hasCompletionTime = reader.ReadBoolean();
        CompletionTime = hasCompletionTime ? reader.ReadSingle() : 0.0f;
        if (CompletionTime > 0.0f)
            CompletionTime += Time.time;
    }
}
