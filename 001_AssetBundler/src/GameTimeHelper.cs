/*
 * Turns second counts into localized duration text at several levels of detail and adds small
 * GameTime helpers: a check on a time's gap from current UTC, the start of a day, and whole-second
 * differences. Durations are split by integer division by 86400, 3600 and 60, and the GameTime
 * unit strings are joined with no separator.
 */
using UnityEngine;
using System;

public static class GameTimeHelper
{
	public const int SECONDS_MINUTE = 60;

    public static bool CheckCheat(DateTimeOffset time, int permittedSecounds = 15)
	{
		// span is how far the given time lies ahead of now, and the result is true when span
		// differs from GameTime.BaseTimeGap by more than permittedSecounds; a gap of zero with a
		// time 20 s ahead gives 20 > 15, so true.
		var span = time.ToUniversalTime() - DateTimeOffset.UtcNow;
		return Math.Abs((GameTime.BaseTimeGap - span).TotalSeconds) > permittedSecounds;
	}

	public static GameTime BeginningOfDay(int sinceDay = 0)
	{
		// Keeps only the date of GameTime.Now with BaseTime's offset, which gives that day's
		// midnight, then moves sinceDay whole days.
		var b = new GameTime(new DateTimeOffset(GameTime.Now.Date, GameTime.BaseTime.Offset));
		return b + TimeSpan.FromDays(sinceDay);
	}

	public static string GetTimeText(int seconds, bool isOver = false, bool isShowZero = false)
	{
		// Above one day, the OverOneDay text replaces the count unless isOver is set; zero or less
		// shows 0 seconds with isShowZero and 1 second otherwise.
		if (seconds > 86400 && !isOver) return Localization.Get("GameTime.OverOneDay");
		if (seconds <= 0 && isShowZero) return Localization.Format("GameTime.Sec", 0);
		if (seconds <= 0) return Localization.Format ("GameTime.Sec", 1);
		
		System.Text.StringBuilder source = new System.Text.StringBuilder();
		
		int hour = seconds / 3600;
		seconds %= 3600;
		int min = seconds / 60;
		seconds %= 60;
		
		if (hour > 0) source.Append(Localization.Format("GameTime.Hour", hour));
		if (min > 0) source.Append(Localization.Format("GameTime.Min", min));
		// Seconds appear only under an hour: 3725 gives 1 hour 2 minutes, and 125 gives 2 minutes
		// 5 seconds.
		if (hour == 0) source.Append(Localization.Format("GameTime.Sec", seconds));
		
		return source.ToString();
	}
	
	public static string GetDateText(int seconds)
	{
		System.Text.StringBuilder source = new System.Text.StringBuilder();
		
		// Shows the two largest units: 90061 gives 1 day 1 hour, 3725 gives 1 hour 2 minutes, and
		// 75 gives 1 minute 15 seconds.
		if (seconds >= 86400) {
			int days = seconds / 86400;
			seconds %= 86400;
			int hour = seconds / 3600;
			
			if (days > 0) {
				source.Append(Localization.Format("GameTime.Day", days));
			}
			if (hour > 0) {
				source.Append(Localization.Format("GameTime.Hour", hour));
			}
			
		} else if (seconds >= 3600) {
			int hour = seconds / 3600;
			seconds %= 3600;
			int min = seconds / 60;
			if (hour > 0) {
				source.Append(Localization.Format("GameTime.Hour", hour));
			}
			if (min > 0) {
				source.Append(Localization.Format("GameTime.Min", min));
			} 
			
		} else if (seconds <= 0){
			return Localization.Format("GameTime.Sec", 1);
		} else {
			int min = seconds / 60;
			seconds %= 60;
			if (min > 0) {
				source.Append(Localization.Format("GameTime.Min", min));
			}
			source.Append(Localization.Format("GameTime.Sec", seconds));
		}
		
		return source.ToString();
	}
	
	public static string GetHourMiniteText(int seconds, bool isShowZero = false)
	{
		if (seconds <= 0 && isShowZero) return Localization.Format("GameTime.Min", 0);
		// Under a minute reads as within 1 minute; otherwise seconds are dropped, so 3630 shows
		// only 1 hour.
		if (seconds < 60) return Localization.Format ("GameTime.WithinMin", 1);
		
		int hour = seconds / 3600;
		seconds %= 3600;
		int min = seconds / 60;
		
		System.Text.StringBuilder source = new System.Text.StringBuilder();
		if(hour > 0) source.Append(Localization.Format("GameTime.Hour", hour));
		if(min > 0) source.Append(Localization.Format("GameTime.Min", min));
		
		return source.ToString();
	}
	
	
	public static string GetAboutTimeText(int seconds)
	{
		//1日(全体)以上
		if (seconds > 86400)
		{
			return Localization.Get("GameTime.OverOneDay");
		}
		//30分以上
		else if (seconds > 1800)
		{
			int hour = seconds / 3600;
			int hourValue;
			
			// Rounds up to a bucket: 7200 is hour 2 and reads within 3 hours, 1801 to 3599 read
			// within 1 hour, and exactly 86400 reads within 24 hours.
			if (hour < 1)
			{
				hourValue = 1;
			}
			else if (hour < 3)
			{
				hourValue = 3;
			}
			else if (hour < 6)
			{
				hourValue = 6;
			}
			else if (hour < 12)
			{
				hourValue = 12;
			}
			else
			{
				hourValue = 24;
			}
			
			return Localization.Format("GameTime.WithinHour", hourValue);
		}
		
		int min = seconds / 60;
		int minValue;
		
		// Zero or negative input also lands here and reads within 5 minutes.
		if (min < 5)
		{
			minValue = 5;
		}
		else if (min < 10)
		{
			minValue = 10;
		}
		else
		{
			minValue = 30;
		}
		
		return Localization.Format("GameTime.WithinMin", minValue);
	}
	
	public static string GetHHMMSSTimeText(this int seconds, bool isOver = false)
	{
		System.Text.StringBuilder source = new System.Text.StringBuilder();
		
		int hour = seconds / 3600;
		seconds %= 3600;
		int min = seconds / 60;
		seconds %= 60;
		
		// Hours are unpadded and shown only when nonzero, while minutes and seconds use two
		// digits: 3725 gives 1:02:05, and 65 gives 01:05.
		if (hour > 0)			source.Append(string.Format("{0}{1}", hour, ":"));
		source.Append(string.Format("{0:00}{1}", min, ":"));
		source.Append(string.Format("{0:00}", seconds));
		
		return source.ToString();
	}


	/// <summary>
	/// lhs - rhsの秒を返す
	/// </summary>
	public static int SubtractSeconds(this GameTime lhs, GameTime rhs)
	{
		// Each Unix second count is cast to int before subtracting.
		return (int)lhs.ToUnixTimeSeconds() - (int)rhs.ToUnixTimeSeconds();
	}
}
