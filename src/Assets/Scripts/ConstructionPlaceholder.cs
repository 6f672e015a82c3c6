/*
 * Tracks a timed construction craft that can be paused and resumed, on top of the item storage it
 * inherits. Progress is kept as a start time measured against Time.time. Pausing freezes the
 * elapsed time and resuming shifts the start time forward so the remaining time is preserved.
 * Saves record the start time as an offset from the current time, so the timer survives a restart
 * of the game clock.
 */
using UnityEngine;
using System.IO;

public class ConstructionPlaceholder : ItemsStorage
{
	RecipeData recipe;
	public int RecipeID = -1;
	public int ItemID = -1;
    public float CraftStartTime = 0.0f;
    public float CraftTimeBeforePause = 0.0f;
	byte innerVersion = 0;

	bool bCraftPaused = false;

	public ConstructionPlaceholder()
	{

	}

	public RecipeData Recipe
	{
		get
		{
			if (recipe == null)
			{
				// The recipe is looked up once and cached, so changing RecipeID after the first
				// read does not change the cached recipe.
				recipe = RecipesManager.S[RecipeID];
			}

			return recipe;
		}
	}
    
	public float TTL
	{
		get
		{
			
			// Example with a craft time of 10 started at time 100: at 104 it gives 6; pausing at
			// 104 stores 4 elapsed, so it still gives 6; resuming at 120 moves the start to 116,
			// so it gives 116+10-120 = 6.
			float ttl = (bCraftPaused ? Recipe.GetActualCraftTime(1.0f) - CraftTimeBeforePause : (CraftStartTime + Recipe.GetActualCraftTime(1.0f) - Time.time));

			return Mathf.Max(ttl, 0.0f);
		}
	}

	public bool IsCraftPaused
	{
		get { return bCraftPaused; }
		set {
			// Only a real change of state takes effect, which keeps the player's
			// MovementBlocksCount from being shifted twice by repeated sets.
			if (bCraftPaused != value)
			{
				bCraftPaused = value;
				if (bCraftPaused)
				{
                    CraftTimeBeforePause = Time.time - CraftStartTime;
                    CraftStartTime = Time.time;
					GameClient.player.PlayerData.MovementBlocksCount--;
				}
				else
				{
					CraftStartTime = Time.time - CraftTimeBeforePause;
					CraftTimeBeforePause = 0.0f;
					GameClient.player.PlayerData.MovementBlocksCount++;
				}
			}
		}
	}

	public bool IsConstructionInProgress()
	{
        // The craft counts as running only while a start time has been set and a valid item id is
        // assigned.
        return CraftStartTime != 0.0f && ItemID >= 0;
	}

	public override void Save(System.IO.BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(RecipeID);
		writer.Write(ItemID);
        // Written as an offset from the current time; for example, a start of 100 saved at 104 is
        // stored as -4.
        writer.Write(CraftStartTime - Time.time);
		writer.Write(bCraftPaused);
		if (bCraftPaused)
			writer.Write(CraftTimeBeforePause);
	}

	public override void Load(System.IO.BinaryReader reader)
	{
		base.Load(reader);
		// The version byte is read only to keep the stream aligned with Save; its value is not
		// used.
		byte version = reader.ReadByte();
		RecipeID = reader.ReadInt32();
        ItemID = reader.ReadInt32();
        // The stored offset is added to the current clock, so a save taken 4 seconds into the
        // craft resumes 4 seconds in.
        CraftStartTime = Time.time + reader.ReadSingle();
		bCraftPaused = reader.ReadBoolean();
		if (bCraftPaused)
			CraftTimeBeforePause = reader.ReadSingle();
	}
}
