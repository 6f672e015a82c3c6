/*
 * Describes a time-limited offer for an IAP container that runs from StartDay to FinalDay in
 * certain game modes. getTTL turns the player's current in-game day and clock into the time
 * remaining, and the string overload localizes it.
 */
using System;
using System.IO;
using System.Collections.Generic;


public class SpecialOfferData : ISerializable
{
	public int ID = -1;
	public int IAPContainerID = default(int);
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();
	public int StartDay = default(int);
	public int FinalDay = default(int);
	
	public string getTTL()
	{
		int daysLeft = 0;
		int hoursLeft = 0;
		
		getTTL(out daysLeft, out hoursLeft);
		
		if (daysLeft > 0)
		{
			// Uses the days-and-hours format when at least one full day remains, and the
			// hours-only format otherwise.
			return string.Format(Locale.Instance.Get("UI/SpecialOffer/TTL"), daysLeft, hoursLeft);
		}
		else
		{
			return string.Format(Locale.Instance.Get("UI/SpecialOffer/TTLHours"), hoursLeft);
		}
	}
	
	public void getTTL(out int days, out int hours)
	{
		// Days are counted from StartDay; when ReportDaySurvival is set, one more day is counted.
		int currentDay = GameClient.player.PlayerData.Day - StartDay;
		if (GameClient.player.PlayerData.ReportDaySurvival)
		{
			currentDay++;
		}
		
		DayController dayController = DayController.S;
		
		// The clock hour is StartTime plus the elapsed fraction of the day scaled to HoursInDay,
		// wrapping into the next day past the end of the day.
		float currentTime = dayController.StartTime + (1f - dayController.timeLeft / dayController.DayLength) * DateTimeUtils.HoursInDay;
		if (currentTime >= DateTimeUtils.HoursInDay)
		{
			currentTime -= DateTimeUtils.HoursInDay;
			currentDay++;
		}
		
		float currentTotalTime = currentTime + currentDay * DateTimeUtils.HoursInDay;
		// The offer ends 6 hours into the day after FinalDay. With 24-hour days, StartDay 10,
		// FinalDay 12, player day 11 and clock 20: the current total is 20 + 24 = 44, the end is 3
		// * 24 + 6 = 78, leaving 34 hours, which gives 1 day and 10 hours.
		float lastIntervalTime = ((FinalDay - StartDay + 1) * DateTimeUtils.HoursInDay) + 6f;
		float timeLeft = lastIntervalTime - currentTotalTime;
		// Rounded up so a partial hour counts as a whole one.
		timeLeft = (float) Math.Ceiling(timeLeft);
		days = (int) Math.Floor(timeLeft / (float) DateTimeUtils.HoursInDay);
		hours = (int) (timeLeft - days * DateTimeUtils.HoursInDay);
	}
	
	#region ISerializable implementation
	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(ID);
		writer.Write(IAPContainerID);
		
		writer.Write(StartDay);
		writer.Write(FinalDay);
		
		writer.Write(SupportedGameModes.Count);
		foreach(GameModes mode in SupportedGameModes)
		{
			writer.Write((byte)mode);
		}
	}
	
	public void Load(BinaryReader reader)
	{
		ID = reader.ReadInt32();
		IAPContainerID = reader.ReadInt32();

		StartDay = reader.ReadInt32();
		FinalDay = reader.ReadInt32();

		SupportedGameModes.Clear();
		int supportedGameModesCount = reader.ReadInt32();
		for (int i = 0; i < supportedGameModesCount; i++)
		{
			GameModes mode = (GameModes)reader.ReadByte();
			SupportedGameModes.Add(mode);
		}
	}
	#endregion	
}
