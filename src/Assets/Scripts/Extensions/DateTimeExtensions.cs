using System;

public static class DateTimeExtensions
{
    // Returns the first day of the week that the specified
    // date is in, for the given first day of the week.
    public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
    {
        // Example with a Monday start: Wednesday gives 3 - 1 = 2 days back, and Sunday gives 0 - 1
        // = -1, which becomes 6 and goes back to the previous Monday.
        int diff = dt.DayOfWeek - startOfWeek;
        if (diff < 0)
        {
            diff += 7;
        }

        return dt.AddDays(-1 * diff).Date;
    }

    public static DateTime Round(this DateTime date, TimeSpan span)
    {
        var ticks = (date.Ticks + (span.Ticks / 2) + 1) / span.Ticks;
        return new DateTime(ticks * span.Ticks);
    }

    public static DateTime Floor(this DateTime date, TimeSpan span)
    {
        var ticks = date.Ticks / span.Ticks;
        return new DateTime(ticks * span.Ticks);
    }

    /// <summary>
    /// Example with a span of 10 ticks: 11 becomes 20 and 20 stays 20. In Round, Floor and Ceil a
    /// zero span divides by zero.
    /// </summary>
    public static DateTime Ceil(this DateTime date, TimeSpan span)
    {
        var ticks = (date.Ticks + span.Ticks - 1) / span.Ticks;
        return new DateTime(ticks * span.Ticks);
    }
}
