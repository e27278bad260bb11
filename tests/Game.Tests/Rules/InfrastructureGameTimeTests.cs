/*
 * Each test runs against a base time the constructor sets to the current instant at offset +9,
 * with short game-time texts written into Localization.dictionary. Dispose puts both back, because
 * GameTime.BaseTime and the dictionary are static and outlive the test. The tests then read
 * GameTime values, JSON round trips and GameTimeHelper texts against that clock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// Rules of the game clock (GameTime, GameTimeHelper) that every timer, daily reset and resume check rests on:
/// times held in the server's offset, Now on the server's clock, midnight in the server's day, the texts shown.
/// </summary>
public class InfrastructureGameTimeTests : IDisposable
{
	/// <summary>
	/// Expected values are built in this offset: 03:00 at +00:00 is 12:00 at +09:00.
	/// </summary>
	static readonly TimeSpan Server = TimeSpan.FromHours(9);
	// The clock as it was (an unset base time has offset 0 and no gap), put back afterwards.
	readonly TimeSpan gap = GameTime.BaseTimeGap, offset = GameTime.BaseTime.Offset;
	/// <summary>
	/// Holds the entries that the keys below replaced, so that Dispose can restore them; keys that
	/// were absent stay absent.
	/// </summary>
	readonly Dictionary<string, string[]> shownBefore = new Dictionary<string, string[]>();
	/// <summary>
	/// Short formats keep expected texts readable: "{0}h" with 25 gives "25h".
	/// </summary>
	readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]> {
		{ "GameTime.Day", new[] { "{0}d" } },
		{ "GameTime.Hour", new[] { "{0}h" } },
		{ "GameTime.Min", new[] { "{0}m" } },
		{ "GameTime.Sec", new[] { "{0}s" } },
		{ "GameTime.OverOneDay", new[] { "over a day" } },
		{ "GameTime.WithinMin", new[] { "within {0}m" } },
		{ "GameTime.WithinHour", new[] { "within {0}h" } },
	};

	public InfrastructureGameTimeTests()
	{
		// The current instant at the server offset, so Now starts with no gap from real time.
		GameTime.BaseTime = DateTimeOffset.UtcNow.ToOffset(Server);
		foreach (var text in texts) {
			string[] before;
			// Saved before the overwrite on the next line; after it the old entry would be lost.
			if (Localization.dictionary.TryGetValue(text.Key, out before)) shownBefore[text.Key] = before;
			Localization.dictionary[text.Key] = text.Value;
		}
	}

	public void Dispose()
	{
		// Now after this keeps the earlier gap and offset: the real UTC instant plus the gap,
		// shown in the earlier offset.
		GameTime.BaseTime = DateTimeOffset.UtcNow.Add(gap).ToOffset(offset);
		// Every key is removed first and saved ones written back after; in the other order the
		// restored entries would be deleted.
		foreach (var text in texts) Localization.dictionary.Remove(text.Key);
		foreach (var text in shownBefore) Localization.dictionary[text.Key] = text.Value;
	}

	[Fact]
	public void AServerTimeIsHeldAndComputedInTheServersOffsetAtTheSameInstant()
	{
		// 03:00 UTC is 12:00 at +9; adding 13 h gives 01:00 on day 2 at +9, which is 16:00 UTC.
		// Day and Hour are read in the server offset.
		var start = GameTime.Parse("2020-01-01 03:00:00 +00:00");
		var end = start.AddHours(13);

		Assert.Equal(new DateTimeOffset(2020, 1, 1, 12, 0, 0, Server), start.DateTimeOffset);
		Assert.Equal(Server, start.Offset);
		Assert.Equal(new DateTimeOffset(2020, 1, 1, 16, 0, 0, TimeSpan.Zero), end.DateTimeOffset);
		Assert.Equal(2, end.Day);
		Assert.Equal(1, end.Hour);
		// The difference is the whole span in seconds: 13 × 3600 = 46800.
		Assert.Equal(13 * 3600, end.SubtractSeconds(start));
	}

	[Fact]
	public void NowRunsOnTheServersClockFromWhenItWasSet()
	{
		// A base time one hour ahead makes Now run about 3600 s ahead of real UTC. The 3595–3605
		// range allows for the time the test itself takes.
		GameTime.BaseTime = DateTimeOffset.UtcNow.AddHours(1).ToOffset(Server);

		var ahead = GameTime.Now.DateTimeOffset - DateTimeOffset.UtcNow;

		Assert.InRange(ahead.TotalSeconds, 3595, 3605);
		Assert.Equal(Server, GameTime.Now.Offset);
	}

	[Fact]
	public void TheResumeCheckFlagsOnlyAClockThatMovedMoreThanTheAllowedSecondsEitherWay()
	{
		// The base time here is in UTC, not the server offset. A drift of 10 s is within the 15
		// allowed; 60 s either way is not.
		GameTime.BaseTime = DateTimeOffset.UtcNow.AddHours(1);
		var server = DateTimeOffset.UtcNow.AddHours(1);

		Assert.False(GameTimeHelper.CheckCheat(server.AddSeconds(10), 15));
		Assert.True(GameTimeHelper.CheckCheat(server.AddSeconds(60), 15));
		Assert.True(GameTimeHelper.CheckCheat(server.AddSeconds(-60), 15));
	}

	[Fact]
	public void ALoginBonusIsDueAgainFromMidnightInTheServersDay()
	{
		var serverNow = DateTimeOffset.UtcNow.ToOffset(Server);
		// Midnight at the start of today's server date. A bonus received one minute before it is
		// due again, and BeginningOfDay(1) is the next midnight.
		var midnight = new DateTimeOffset(serverNow.Date, Server);

		Assert.True(new LoginBonusModel { receivedAt = midnight.AddMinutes(-1) }.IsUnreceivedToday);
		Assert.False(new LoginBonusModel { receivedAt = midnight.AddMinutes(1) }.IsUnreceivedToday);
		Assert.Equal(midnight.AddDays(1), GameTimeHelper.BeginningOfDay(1).DateTimeOffset);
	}

	class Stored
	{
		public GameTime at;
		public GameTime? until;
		public GameTime? since;
	}

	[Fact]
	public void AJsonTimeReadsIntoGameTime_NullOrEmptyIntoNoTime_AndWhatIsWrittenReadsBack()
	{
		// Both a null "until" and an empty "since" read as null. "at" keeps its instant, 03:00
		// UTC.
		var read = JsonConvert.DeserializeObject<Stored>("{\"at\":\"2020-01-01 03:00:00 +00:00\",\"until\":null,\"since\":\"\"}");
		var again = JsonConvert.DeserializeObject<Stored>(JsonConvert.SerializeObject(read));

		Assert.Equal(new DateTimeOffset(2020, 1, 1, 3, 0, 0, TimeSpan.Zero), read.at.DateTimeOffset);
		Assert.Null(read.until);
		Assert.Null(read.since);
		Assert.Equal(read.at, again.at);
	}

	[Fact]
	public void AServersJsonTimeReadsTheSameUnderAnotherCalendar_AndWhatIsWrittenThereReadsBack()
	{
		var culture = CultureInfo.CurrentCulture;
		// The Thai culture's default calendar counts years differently, so this shows that reading
		// and writing do not follow the current culture's calendar.
		CultureInfo.CurrentCulture = new CultureInfo("th-TH");
		try {
			var read = JsonConvert.DeserializeObject<Stored>("{\"at\":\"2020-01-01 03:00:00 +00:00\"}");
			var again = JsonConvert.DeserializeObject<Stored>(JsonConvert.SerializeObject(read));

			Assert.Equal(new DateTimeOffset(2020, 1, 1, 3, 0, 0, TimeSpan.Zero), read.at.DateTimeOffset);
			Assert.Equal(read.at, again.at);
		} finally {
			// Restored in finally, so that a failed assert does not leave the culture for later
			// tests.
			CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// 90000 s is 25 h: without isOver it shows as "over a day", with it as "25h". 3725 s drops its
	/// seconds and shows "1h2m". 0 shows "1s" unless isShowZero is set.
	/// </summary>
	[Theory]
	[InlineData(90000, false, false, "over a day")]
	[InlineData(90000, true, false, "25h")]
	[InlineData(3725, false, false, "1h2m")]
	[InlineData(125, false, false, "2m5s")]
	[InlineData(0, false, false, "1s")]
	[InlineData(0, false, true, "0s")]
	public void TheTimeLeftShowsHoursAndMinutes_OrMinutesAndSecondsUnderAnHour(int seconds, bool isOver, bool isShowZero, string shown)
	{
		Assert.Equal(shown, GameTimeHelper.GetTimeText(seconds, isOver, isShowZero));
	}

	/// <summary>
	/// A value at a bucket's edge goes to the next bucket up: 3600 gives "within 3h" and 300 gives
	/// "within 10m", while 1801 and 299 stay in the smaller ones.
	/// </summary>
	[Theory]
	[InlineData(86401, "over a day")]
	[InlineData(1801, "within 1h")]
	[InlineData(3600, "within 3h")]
	[InlineData(3 * 3600, "within 6h")]
	[InlineData(6 * 3600, "within 12h")]
	[InlineData(12 * 3600, "within 24h")]
	[InlineData(299, "within 5m")]
	[InlineData(300, "within 10m")]
	[InlineData(600, "within 30m")]
	public void TheRoughTimeLeftRoundsUpToItsBucket(int seconds, string shown)
	{
		Assert.Equal(shown, GameTimeHelper.GetAboutTimeText(seconds));
	}

	[Fact]
	public void TheCountdownClockShowsHoursOnlyWhenThereAreAny()
	{
		// Hours are not zero-padded and are left out when zero. 26 h stays 26 and does not wrap
		// into days.
		Assert.Equal("1:02:05", 3725.GetHHMMSSTimeText());
		Assert.Equal("01:05", 65.GetHHMMSSTimeText());
		Assert.Equal("26:00:00", (26 * 3600).GetHHMMSSTimeText());
	}
}
