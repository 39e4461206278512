using System;

/// <summary>
/// Timestamps in milliseconds since 1970 (UTC).
/// </summary>
public static class TimeUtility
{
    public static long GetCurrentTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// The coming midnight (UTC), when daily tasks and energy refresh.
    /// </summary>
    public static long StartOfNextDateTimestamp()
    {
        return new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1), TimeSpan.Zero).ToUnixTimeMilliseconds();
    }
}
