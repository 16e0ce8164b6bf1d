using System;

/// <summary>
/// Unix-time helpers. Unix times are seconds since 1970-01-01 UTC; the day helpers work in local
/// time, as the game's day changes at local midnight.
/// </summary>
public static class TimeUtil
{
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double UnixTimeNow()
	{
		return UnixTimeNow(DateTime.UtcNow);
	}

	/// <summary>
	/// A DateTime whose Kind is not Utc is taken as local time.
	/// </summary>
	public static double UnixTimeNow(DateTime dateTime)
	{
		return (dateTime.ToUniversalTime() - epoch).TotalSeconds;
	}

	/// <summary>
	/// The time from now until the local date and time given in ticks: positive while it is still
	/// ahead, negative once it has passed.
	/// </summary>
	public static TimeSpan TimeNowByDate(long ticks)
	{
		return new DateTime(ticks) - DateTime.Now;
	}

	/// <summary>
	/// Local midnight of the day that holds the given Unix time (in seconds).
	/// </summary>
	public static DateTime GetZeroTime(long unixTime)
	{
		DateTime local = epoch.AddSeconds(unixTime).ToLocalTime();
		return new DateTime(local.Year, local.Month, local.Day);
	}
}
