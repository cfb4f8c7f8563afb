using System;

/// <summary>
/// Unix timestamps (seconds) and the time left until a moment, all in UTC.
/// </summary>
public static class DateTimeTools
{
    /// <summary>
    /// The unit of the value GetTimeLeft gives. None: no end time (a timestamp of 0 or less);
    /// Error: the end time has passed.
    /// </summary>
    public enum TimeLeftValueType
    {
        None,
        Day,
        Hour,
        Minute,
        Error
    }

    private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static double GetCurrentTimestamp()
    {
        return Math.Floor((DateTime.UtcNow - _epoch).TotalSeconds);
    }

    /// <summary>
    /// The current time in UTC+8 as a timestamp, so GetDateTimeByTimestamp of it gives the UTC+8
    /// calendar date and clock.
    /// </summary>
    public static double GetUtc8CurrentTimestamp()
    {
        return GetCurrentTimestamp() + 8 * 3600;
    }

    public static DateTime GetDateTimeByTimestamp(double timestamp)
    {
        return _epoch.AddSeconds(timestamp);
    }

    /// <summary>
    /// Whole days when a day or more is left, else whole hours when an hour or more is left, else
    /// minutes rounded up (at least 1).
    /// </summary>
    public static void GetTimeLeft(DateTime end, out int value, out TimeLeftValueType type)
    {
        value = 0;
        if (end <= _epoch)
        {
            type = TimeLeftValueType.None;
            return;
        }
        TimeSpan left = end - DateTime.UtcNow;
        if (left.TotalSeconds <= 0)
        {
            type = TimeLeftValueType.Error;
        }
        else if (left.TotalDays >= 1)
        {
            value = (int)Math.Min(left.TotalDays, int.MaxValue);
            type = TimeLeftValueType.Day;
        }
        else if (left.TotalHours >= 1)
        {
            value = (int)left.TotalHours;
            type = TimeLeftValueType.Hour;
        }
        else
        {
            value = Math.Max(1, (int)Math.Ceiling(left.TotalMinutes));
            type = TimeLeftValueType.Minute;
        }
    }
}
