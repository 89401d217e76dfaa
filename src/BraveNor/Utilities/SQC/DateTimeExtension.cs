/*
 * Date helpers: combining a date with an optional time of day, and counting calendar-month
 * differences.
 */
using System;

namespace BraveNor.Utilities.SQC
{
    internal static class DateTimeExtension
    {
        public static DateTime GetDateTime(this DateTime date, DateTime? time, DateTimeKind dateTimeKind = DateTimeKind.Utc)
        {
            // With no time, date comes back unchanged, keeping its own Kind, so dateTimeKind is
            // ignored.
            if (time == null)
            {
                return date;
            }
            else
            {
                return new DateTime(date.Year, date.Month, date.Day,
                    time.Value.Hour, time.Value.Minute, time.Value.Second, dateTimeKind);
            }            
        }

        public static int GetMonthsBetween(this DateTime from, DateTime to)
        {
            // Computes from minus to, e.g. March 2024 to January 2023 gives 12 + 3 - 1 = 14, and
            // ignores days.
            return (from.Year - to.Year) * 12 + from.Month - to.Month;
        }
    }
}
