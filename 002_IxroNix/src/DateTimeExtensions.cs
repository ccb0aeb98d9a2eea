/*
 * Extension methods that rewind a DateTime to its week's Sunday and step whole weeks from there.
 */
using System;

internal static class DateTimeExtensions
{
    public static DateTime StartOfWeek(this DateTime dateTime)
    {
        // DayOfWeek counts Sunday as 0, so Wednesday (3) goes back three days; time of day is
        // kept.
        return dateTime.AddDays(-(int)dateTime.DayOfWeek);
    }

    public static DateTime AddWeek(this DateTime dateTime, int count)
    {
        return dateTime.StartOfWeek().AddDays(7 * count);
    }
}
