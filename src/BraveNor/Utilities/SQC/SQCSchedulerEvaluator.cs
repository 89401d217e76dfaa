/*
 * Decides when a chart configuration's scheduled run is due and works out when the next run falls,
 * reading and writing fields of the ChartConfigScheduleSetting it is given. CalculateNextSchedule
 * and the parameterless CanProcessSchedule first apply the end rule chosen by
 * ScheduleEndDateOption, then dispatch on ChartScheduleOption (1 hours, 2 days, 3 weeks, 4 months,
 * 5 years) to private helpers. The CalculateNextScheduleBy... helpers compute a next UTC time, and
 * the month and year ones also store it in NextScheduleOn. The CanCreateQCRunBy... helpers decide
 * whether a run is due now and advance NextScheduleOn in the same call, while the overload with an
 * out flag only compares the current UTC time with NextScheduleOn. Validation failures write a
 * message to ErrMsg and yield null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraveNor.Utilities.SQC
{
    /// <summary>
    /// Has no fields; every value that lasts between calls lives on the setting object passed in,
    /// chiefly NextScheduleOn and ErrMsg.
    /// </summary>
    public static class SQCSchedulerEvaluator
    {
        /// <summary>
        /// Reports whether the stored NextScheduleOn is due, and through
        /// needToCalculateNextSchedule whether the caller should compute a new one; the setting is
        /// not modified here. An ended setting gives false/false, a missing NextScheduleOn
        /// false/true, a future one false/false, and a passed one sets the flag and returns true
        /// only if it is at most one day late. Example: NextScheduleOn 30 hours ago gives TotalDays
        /// 1.25, so false with the flag true: the missed run is dropped and a recalculation is
        /// requested.
        /// </summary>
        public static bool CanProcessSchedule(ChartConfigScheduleSetting scheduleSetting, out bool needToCalculateNextSchedule)
        {
            // Assigned first so that the end-rule returns, which do not touch it, leave it false.
            needToCalculateNextSchedule = false;
            switch (scheduleSetting.ScheduleEndDateOption)
            {
                // The occurrence limit applies only when both Occurrence and EndAfter hold values;
                // if either is null the setting never ends this way.
                case 1:
                    // End after occurrence
                    if (scheduleSetting.Occurrence.HasValue && scheduleSetting.EndAfter.HasValue &&
                        scheduleSetting.Occurrence >= scheduleSetting.EndAfter)
                    {
                        // chart config schedule setting is ended
                        return false;
                    }
                    // C# forbids falling through case labels, so goto default carries on to the
                    // shared due-time check.
                    goto default;
                // Ends once the next run would land on or after EndDate; a null NextScheduleOn or
                // EndDate skips the test.
                case 2:
                    // End by date
                    if (scheduleSetting.NextScheduleOn.HasValue && scheduleSetting.EndDate.HasValue &&
                        scheduleSetting.NextScheduleOn >= scheduleSetting.EndDate)
                    {
                        // chart config schedule setting is ended
                        return false;
                    }
                    goto default;
                // Also reached directly for any ScheduleEndDateOption other than 1 or 2, which has
                // no end rule.
                default:
                    if (scheduleSetting.NextScheduleOn == null)
                    {
                        needToCalculateNextSchedule = true;
                        return false;
                    }

                    // Positive when NextScheduleOn lies in the past, that is, when the run is
                    // overdue.
                    var tick = DateTime.UtcNow - scheduleSetting.NextScheduleOn.Value;
                    if (tick.TotalSeconds < 0)
                    {
                        needToCalculateNextSchedule = false;
                        return false;
                    }

                    needToCalculateNextSchedule = true;
                    // The one-day window drops runs missed for longer while still asking for a
                    // recalculation.
                    return tick.TotalDays <= 1;
            }
        }

        /// <summary>
        /// Works out the next UTC run time without deciding whether a run is due now. Returns null
        /// when an end rule has been met, when a required field is missing (ErrMsg then says
        /// which), or when ChartScheduleOption matches none of 1 to 5, which leaves ErrMsg
        /// untouched. The hour, day and week helpers only return their result; the month and year
        /// helpers also write it into NextScheduleOn.
        /// </summary>
        public static DateTime? CalculateNextSchedule(ChartConfigScheduleSetting scheduleSetting)
        {
            switch (scheduleSetting.ScheduleEndDateOption)
            {
                case 1:
                    // End after occurrence
                    if (scheduleSetting.Occurrence.HasValue && scheduleSetting.EndAfter.HasValue &&
                        scheduleSetting.Occurrence >= scheduleSetting.EndAfter)
                    {
                        // chart config schedule setting is ended
                        scheduleSetting.ErrMsg = "Occurrence exceeded the EndAfter";
                        return null;
                    }
                    goto default;
                case 2:
                    // End by date
                    if (scheduleSetting.NextScheduleOn.HasValue && scheduleSetting.EndDate.HasValue &&
                        scheduleSetting.NextScheduleOn >= scheduleSetting.EndDate)
                    {
                        // chart config schedule setting is ended
                        scheduleSetting.ErrMsg = "NextScheduleOn passed EndDate";
                        return null;
                    }
                    goto default;
                default:
                    // The month and year helpers read StartOnDate.Value directly, so this check
                    // must come before the dispatch.
                    if (scheduleSetting.StartOnDate == null)
                    {
                        scheduleSetting.ErrMsg = "Start Date is null";
                        return null;
                    }

                    switch (scheduleSetting.ChartScheduleOption)
                    {
                        case 1:
                            return CalculateNextScheduleByTimeOption(scheduleSetting);
                        case 2:
                            return CalculateNextScheduleByDayOption(scheduleSetting);
                        case 3:
                            return CalculateNextScheduleByWeekOption(scheduleSetting);
                        case 4:
                            return CalculateNextScheduleByMonthOption(scheduleSetting);
                        case 5:
                            return CalculateNextScheduleByYearOption(scheduleSetting);
                    }

                    // An unmatched ChartScheduleOption breaks out here and ends with null.
                    break;
            }

            return null;
        }

        /// <summary>
        /// Runs every Hours hours counted from StartDateTimeInUTC. Before the start the start
        /// itself is the next run; while a stored NextScheduleOn is still ahead it is kept;
        /// otherwise the first boundary strictly after now is computed. Example: start 00:00, Hours
        /// 6, now 13:30 gives 13.5 / 6 = 2.25, truncated to 2, plus one is 3, times 6 is 18, so
        /// 18:00. At exactly 12:00 the quotient is 2 and the result is again 18:00, not 12:00.
        /// </summary>
        private static DateTime? CalculateNextScheduleByTimeOption(ChartConfigScheduleSetting scheduleSetting)
        {
            // Zero would divide by zero in the step calculation below and a negative step would
            // move backwards, so both are rejected with ErrMsg.
            if (!scheduleSetting.Hours.HasValue || scheduleSetting.Hours.Value <= 0)
            {
                scheduleSetting.ErrMsg = "Hours is null or less than 0";
                return null;
            }

            var startDateTime = scheduleSetting.StartDateTimeInUTC.Value;

            // Start not reached yet: the first run is the start itself, whatever NextScheduleOn
            // holds.
            if (DateTime.UtcNow <= startDateTime)
            {
                return startDateTime;
            }

            if (scheduleSetting.NextScheduleOn == null || DateTime.UtcNow >= scheduleSetting.NextScheduleOn)
            {
                var differentInHours = (DateTime.UtcNow - startDateTime).TotalHours / (double)scheduleSetting.Hours.Value;
                // Now is after the start here, so the quotient is positive and the int cast acts
                // as a floor; adding one moves to the following boundary.
                var nextScheduleTime = ((int)differentInHours + 1) * (double)scheduleSetting.Hours.Value;
                var nextScheduleOn = startDateTime.AddHours(nextScheduleTime);

                return nextScheduleOn;
            }

            // The stored run is still ahead, so it is returned unchanged.
            return scheduleSetting.NextScheduleOn;
        }

        /// <summary>
        /// Handles DayOption 0 (every weekday) and 1 (every DayFrequency days); any other value
        /// returns NextScheduleOn as it stands. Once the start has passed, startDateTime is the
        /// current UTC time passed through GetDateTime together with the start; before the start it
        /// is the start itself.
        /// </summary>
        private static DateTime? CalculateNextScheduleByDayOption(ChartConfigScheduleSetting scheduleSetting)
        {
            var startDateTimeInUTC = scheduleSetting.StartDateTimeInUTC.Value;
            var startDateTime = DateTime.UtcNow > startDateTimeInUTC ? DateTime.UtcNow.GetDateTime(startDateTimeInUTC, DateTimeKind.Utc) : startDateTimeInUTC;

            // Only the weekday test uses this shifted copy, so Saturday and Sunday are judged on
            // the user's calendar rather than UTC. Example: Friday 23:00 UTC with an offset of 7
            // hours is Saturday 06:00 for the user.
            var startDateTimeInUserTimeZone = startDateTime.AddHours(scheduleSetting.GetUtcOffset());


            switch (scheduleSetting.DayOption)
            {
                case 0:
                    // Day Every Weekday
                    var currentDay = startDateTimeInUserTimeZone.DayOfWeek;
                    // A first calculation that falls on a weekend moves the run to Monday: two
                    // days from Saturday, one from Sunday.
                    if (currentDay == DayOfWeek.Saturday || currentDay == DayOfWeek.Sunday)
                    {
                        if (scheduleSetting.NextScheduleOn == null)
                        {
                            return currentDay == DayOfWeek.Saturday ? startDateTime.AddDays(2) : startDateTime.AddDays(1);
                        }
                    }

                    // First calculation on a weekday: the run is today's startDateTime.
                    if (scheduleSetting.NextScheduleOn == null)
                    {
                        return startDateTime;
                    }

                    // Current time is passed the NextScheduleOn time, next day is weekday. So will generate with weekday which is + 3 or + 1
                    if ((DateTime.UtcNow - scheduleSetting.NextScheduleOn.Value).TotalSeconds >= 0)
                    {
                        // The step is one day from Monday through Thursday and from Sunday, three
                        // from Friday and two from Saturday, so adding whole days always lands on
                        // a user-calendar weekday.
                        var nextScheduleDays = 1;
                        if (currentDay == DayOfWeek.Friday)
                        {
                            nextScheduleDays = 3;
                        }
                        else if (currentDay == DayOfWeek.Saturday)
                        {
                            nextScheduleDays = 2;
                        }

                        return startDateTime.AddDays(nextScheduleDays);
                    }

                    // Stored run not yet reached: keep it.
                    return scheduleSetting.NextScheduleOn;
                case 1:
                    // Every N Day(s)
                    if (!scheduleSetting.DayFrequency.HasValue || scheduleSetting.DayFrequency.Value < 1)
                    {
                        scheduleSetting.ErrMsg = "DayFrequency is null or less than 1";
                        return null;
                    }

                    // Measured from the original start rather than from startDateTime, so every
                    // boundary keeps the start's time of day and whole-day spacing.
                    var timespan = DateTime.UtcNow - startDateTimeInUTC;
                    if (timespan.TotalSeconds <= 0)
                    {
                        // not started yet
                        return startDateTimeInUTC;
                    }

                    if (scheduleSetting.NextScheduleOn == null || DateTime.UtcNow >= scheduleSetting.NextScheduleOn)
                    {
                        // Example: DayFrequency 3 and now 7.5 days after the start: the int cast
                        // gives 7, 7 / 3 is 2, (2 + 1) * 3 is 9, so nextScheduleDate is start + 9
                        // days and currentScheduleDate start + 6 days.
                        var multiplier = ((int)timespan.TotalDays / scheduleSetting.DayFrequency.Value + 1) * scheduleSetting.DayFrequency.Value;
                        var nextScheduleDate = startDateTimeInUTC.AddDays(multiplier);
                        var currentScheduleDate = nextScheduleDate.AddDays(-scheduleSetting.DayFrequency.Value);

                        // Both roundings go down, so the earlier boundary is never after now; it
                        // is chosen only when now is exactly on it.
                        if (DateTime.UtcNow <= currentScheduleDate)
                        {
                            return currentScheduleDate;
                        }

                        return nextScheduleDate;
                    }

                    return scheduleSetting.NextScheduleOn;
            }

            // Any DayOption other than 0 or 1 leaves the stored value as the answer.
            return scheduleSetting.NextScheduleOn;
        }

        /// <summary>
        /// Runs on the selected weekdays once every WeekFrequency weeks, counting weeks from the
        /// one that holds the start in the user's time zone. It builds the user's week order, finds
        /// that start week (minDate to maxDate), then searches day by day from the current
        /// position, jumping by whole multiples of WeekFrequency weeks when the current week is
        /// inactive or has no selected day left. Candidates are user-time dates, turned back to UTC
        /// by subtracting the offset.
        /// </summary>
        private static DateTime? CalculateNextScheduleByWeekOption(ChartConfigScheduleSetting scheduleSetting)
        {
            if (!scheduleSetting.WeekFrequency.HasValue || scheduleSetting.WeekFrequency.Value < 1)
            {
                scheduleSetting.ErrMsg = "WeekFrequency is null or less than 1";
                return null;
            }

            // The order begins at WeekStartDay, runs to Saturday and then wraps to the earlier
            // days in calendar order; for WeekStartDay Wednesday it is Wed, Thu, Fri, Sat, Sun,
            // Mon, Tue.
            var weekdayOrder = new List<DayOfWeek>();
            var dayWeights = new Dictionary<DayOfWeek, int>(); // Map với trong số thứ tự ngày

            // Tạo thứ tự tuần từ WeekStartDay
            for (var d = scheduleSetting.WeekStartDay; d <= DayOfWeek.Saturday; d++)
            {
                weekdayOrder.Add(d);
            }
            var endWeekOrder = new List<DayOfWeek>();
            // Collects the wrapped days in descending order; when WeekStartDay is Sunday the loop
            // starts below Sunday and adds nothing.
            for (var d = scheduleSetting.WeekStartDay - 1; d >= DayOfWeek.Sunday; d--)
            {
                endWeekOrder.Add(d);
            }
            // Reversing restores calendar order for the wrapped days before they are appended.
            endWeekOrder.Reverse();
            weekdayOrder.AddRange(endWeekOrder);

            // Map DayOfWeek -> Weight (ngày đầu tiên = ngày đầu tuần là 2)
            var hasSelect = false;
            // Weights rise by one along the week order from 2, and unselected days get -1; in this
            // method only the -1 marker is consulted, to skip unselected days.
            var weight = 2;

            foreach (var day in weekdayOrder)
            {
                var isDaySelected = false;
                switch (day)
                {
                    case DayOfWeek.Sunday:
                        isDaySelected = scheduleSetting.IsSunday;
                        break;
                    case DayOfWeek.Monday:
                        isDaySelected = scheduleSetting.IsMonday;
                        break;
                    case DayOfWeek.Tuesday:
                        isDaySelected = scheduleSetting.IsTuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        isDaySelected = scheduleSetting.IsWednesday;
                        break;
                    case DayOfWeek.Thursday:
                        isDaySelected = scheduleSetting.IsThursday;
                        break;
                    case DayOfWeek.Friday:
                        isDaySelected = scheduleSetting.IsFriday;
                        break;
                    case DayOfWeek.Saturday:
                        isDaySelected = scheduleSetting.IsSaturday;
                        break;
                }

                dayWeights[day] = isDaySelected ? weight : -1;
                if (isDaySelected) hasSelect = true;
                weight++;
            }

            // With no day selected the message is recorded but the method goes on; every search
            // loop below then finds no match and the method returns NextScheduleOn unchanged.
            if (!hasSelect)
            {
                scheduleSetting.ErrMsg = "Not select any day(s)";
            }

            // userNow holds StartDateTimeInUserTime, the start rather than the current time.
            // minDate and maxDate are the first and last days of the week containing it, keeping
            // its time of day. Example: WeekStartDay Monday and a Thursday start give index 3, so
            // minDate is the Monday before and maxDate the Sunday after.
            var userNow = scheduleSetting.StartDateTimeInUserTime.Value;
            var indexSchedule = weekdayOrder.IndexOf(userNow.DayOfWeek);
            var minDate = userNow.AddDays(-indexSchedule);
            var maxDate = userNow.AddDays((weekdayOrder.Count - 1) - indexSchedule);

            // Current time in user time, handed to GetDateTime with the start value; the searches
            // begin from this point.
            var nowInClientLocation = DateTime.UtcNow.AddHours(scheduleSetting.GetUtcOffset());
            var now = DateTimeExtension.GetDateTime(nowInClientLocation, scheduleSetting.StartDateTimeInUserTime, DateTimeKind.Utc);
            // Once the stored run has passed, the search starts a day later so the run just
            // reached is not returned again.
            if (scheduleSetting.NextScheduleOn != null && DateTime.UtcNow >= scheduleSetting.NextScheduleOn)
            {
                var dateTemp = DateTime.UtcNow;
                dateTemp = dateTemp.AddDays(1);
                now = DateTimeExtension.GetDateTime(dateTemp.AddHours(scheduleSetting.GetUtcOffset()), scheduleSetting.StartDateTimeInUserTime, DateTimeKind.Utc);

            }

            // Three cases follow: now beyond the start's week, now inside it, and now before it
            // while the start is still ahead.
            if (now > maxDate)
            {
                // apply weekFrequency
                var nowIndexSchedule = weekdayOrder.IndexOf(now.DayOfWeek);
                var nowMinDate = now.AddDays(-nowIndexSchedule);
                var nowMaxDate = now.AddDays((weekdayOrder.Count - 1) - nowIndexSchedule);

                // Whole weeks between the start week and the current week; when that count is a
                // multiple of WeekFrequency the current week is active and the rest of it is
                // searched from now.
                var timespan = nowMinDate - minDate;
                var elapsedWeeks = timespan.Days / 7;
                if (elapsedWeeks % scheduleSetting.WeekFrequency.Value == 0)
                {
                    for (var date = now; date <= nowMaxDate; date = date.AddDays(1))
                    {
                        if (dayWeights.TryGetValue(date.DayOfWeek, out var w) && w != -1)
                        {
                            return date.AddHours(-scheduleSetting.GetUtcOffset());
                        }
                    }
                }

                // Otherwise jump to the first active week after the current one. Example:
                // WeekFrequency 2 and 3 elapsed weeks give 3 / 2 + 1 = 2, so minDate + 28 days;
                // with 4 elapsed weeks and no selected day left it gives 3, so minDate + 42 days.
                // The loop then scans that whole seven-day week.
                var multiplier = elapsedWeeks / scheduleSetting.WeekFrequency.Value + 1;
                var nextScheduleDate = minDate.AddDays(multiplier * scheduleSetting.WeekFrequency.Value * 7);
                var nextMaxDate = nextScheduleDate.AddDays(6);
                for (var date = nextScheduleDate; date <= nextMaxDate; date = date.AddDays(1))
                {
                    if (dayWeights.TryGetValue(date.DayOfWeek, out var w) && w != -1)
                    {
                        return date.AddHours(-scheduleSetting.GetUtcOffset());
                    }
                }
            }
            else if (now >= minDate)
            {
                var nowIndexSchedule = weekdayOrder.IndexOf(now.DayOfWeek);
                var nowMinDate = now.AddDays(-nowIndexSchedule);
                var nowMaxDate = now.AddDays((weekdayOrder.Count - 1) - nowIndexSchedule);

                // Inside the start's week the search begins at the later of now and the start, so
                // no day before the start is chosen.
                var schedule = now > userNow ? now : userNow;
                for (var date = schedule; date <= nowMaxDate; date = date.AddDays(1))
                {
                    if (dayWeights.TryGetValue(date.DayOfWeek, out var w) && w != -1)
                    {
                        return date.AddHours(-scheduleSetting.GetUtcOffset());
                    }
                }
                // Nothing left this week: the next active week begins WeekFrequency weeks after
                // the current week's first day.
                var nextScheduleDate = nowMinDate.AddDays(scheduleSetting.WeekFrequency.Value * 7);
                var nextMaxDate = nextScheduleDate.AddDays(6);
                for (var date = nextScheduleDate; date <= nextMaxDate; date = date.AddDays(1))
                {
                    if (dayWeights.TryGetValue(date.DayOfWeek, out var w) && w != -1)
                    {
                        return date.AddHours(-scheduleSetting.GetUtcOffset());
                    }
                }
            }
            else
            {
                // Start still ahead: search the start's own week from the start, then the week
                // WeekFrequency weeks later.
                var schedule = now > userNow ? now : userNow;
                for (var date = schedule; date <= maxDate; date = date.AddDays(1))
                {
                    if (dayWeights.TryGetValue(date.DayOfWeek, out var w) && w != -1)
                    {
                        return date.AddHours(-scheduleSetting.GetUtcOffset());
                    }
                }

                var nextScheduleDate = minDate.AddDays(scheduleSetting.WeekFrequency.Value * 7);
                var nextMaxDate = nextScheduleDate.AddDays(6);
                for (var date = nextScheduleDate; date <= nextMaxDate; date = date.AddDays(1))
                {
                    if (dayWeights.TryGetValue(date.DayOfWeek, out var w) && w != -1)
                    {
                        return date.AddHours(-scheduleSetting.GetUtcOffset());
                    }
                }
            }

            // Reached only when no selected day was found in any searched range.
            return scheduleSetting.NextScheduleOn;
        }

        /// <summary>
        /// Builds the run for DayOfMonth in the month of the given date, clamped into 1 to that
        /// month's length: DayOfMonth 31 gives the 30th in a 30-day month and the 29th in a
        /// leap-year February. The time of day comes from the start in user time, and subtracting
        /// the offset turns the result to UTC. Callers must confirm DayOfMonth has a value first.
        /// </summary>
        private static DateTime GetNextScheduleDateForSelectedDateInMonth(DateTime month, ChartConfigScheduleSetting scheduleSetting, DateTime startDateTimeInUserTimeZone)
        {
            var daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);
            var monthDay = scheduleSetting.DayOfMonth.Value;

            if (monthDay > daysInMonth)
            {
                monthDay = daysInMonth;
            }
            else if (monthDay < 1)
            {
                monthDay = 1;
            }

            var nextDateTime = new DateTime(month.Year, month.Month, monthDay, startDateTimeInUserTimeZone.Hour, startDateTimeInUserTimeZone.Minute, startDateTimeInUserTimeZone.Second);
            return nextDateTime.AddHours(-scheduleSetting.GetUtcOffset());
        }

        /// <summary>
        /// Finds the occurence-th given weekday of the month of currentDateTime at the start's
        /// user-time clock, then converts to UTC. Days 1 to 7 hold each weekday once, so the first
        /// match is the first such weekday, and (occurence - 1) weeks are added. Example: a month
        /// whose first Tuesday is the 3rd gives the 10th for occurence 2. Null only when dayOfWeek
        /// is outside the seven named values.
        /// </summary>
        private static DateTime? GetNextScheduleDateForSpecificDayInMonth(DateTime currentDateTime, DayOfWeek dayOfWeek, ChartConfigScheduleSetting scheduleSetting, DateTime startDateTimeInUserTimeZone, int occurence)
        {
            for (var d = 1; d <= 7; d++)
            {
                var currentMonth = new DateTime(currentDateTime.Year, currentDateTime.Month, d, startDateTimeInUserTimeZone.Hour, startDateTimeInUserTimeZone.Minute, startDateTimeInUserTimeZone.Second);
                if (dayOfWeek == currentMonth.DayOfWeek)
                {
                    return currentMonth.AddDays(7 * (occurence - 1)).AddHours(-scheduleSetting.GetUtcOffset());
                }
            }

            return null;
        }

        /// <summary>
        /// Runs monthly, on a fixed day (MonthOption 0) or on the occurence-th weekday every
        /// MonthFrequency months (MonthOption 1). The result is written into NextScheduleOn as well
        /// as returned, and is recomputed only when NextScheduleOn is null or already passed, so a
        /// failed calculation stores null.
        /// </summary>
        private static DateTime? CalculateNextScheduleByMonthOption(ChartConfigScheduleSetting scheduleSetting)
        {
            var startDateTime = scheduleSetting.StartOnDate.Value.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc); // UTC Time
            // The later of now and the start, so before the start the search begins at the start.
            var currentDateTime = DateTime.UtcNow > startDateTime ? DateTime.UtcNow : startDateTime;
            var startDateTimeInUserTimezone = startDateTime.AddHours(scheduleSetting.GetUtcOffset());

            // A local function, so it shares startDateTime, currentDateTime and the user-time
            // start with the code below it.
            DateTime? CalculateNextScheduleDate()
            {
                switch (scheduleSetting.MonthOption)
                {
                    case 0: // Day occurence
                        if (!scheduleSetting.DayOfMonth.HasValue)
                        {
                            scheduleSetting.ErrMsg = "DayOfMonth is null";
                            return null;
                        }

                        // Example: DayOfMonth 15 with currentDateTime on the 20th gives the 15th
                        // of this month, already passed, so the else branch moves to the 15th of
                        // the following month.
                        var currentNextScheduleDate = GetNextScheduleDateForSelectedDateInMonth(currentDateTime, scheduleSetting, startDateTimeInUserTimezone);
                        if (currentDateTime <= currentNextScheduleDate)
                        {
                            return currentNextScheduleDate;
                        }
                        else
                        {
                            // Steps from currentDateTime, so MonthOption 0 always repeats
                            // every month whatever MonthFrequency holds.
                            var nextNextScheduleDate = currentDateTime.AddMonths(1);
                            return GetNextScheduleDateForSelectedDateInMonth(nextNextScheduleDate, scheduleSetting, startDateTimeInUserTimezone);
                        }
                    // OccuranceItem and DayOfWeek are strings parsed as integers; a parse failure
                    // or a MonthFrequency below 1 stops with ErrMsg and null.
                    case 1: // The occurence item of selected day every N month(s)
                        if (!int.TryParse(scheduleSetting.OccuranceItem, out int occurence) ||
                            !int.TryParse(scheduleSetting.DayOfWeek, out int dayOfWeekValue) ||
                            !scheduleSetting.MonthFrequency.HasValue || scheduleSetting.MonthFrequency.Value < 1)
                        {
                            scheduleSetting.ErrMsg = "OccuranceItem is null or DayOfWeek is invalid or MonthFrequency is NULL or less than 1";
                            return null;
                        }

                        // The parsed number is cast straight to System.DayOfWeek, 0 for Sunday
                        // through 6 for Saturday.
                        var processingDayOfWeek = (DayOfWeek)dayOfWeekValue;
                        int monthsBetween = currentDateTime.GetMonthsBetween(startDateTime);
                        // Computed the same way as startDateTimeInUserTimezone above.
                        var startDateTimeInMemberSiteTimeZone = startDateTime.AddHours(scheduleSetting.GetUtcOffset());
                        // The current month is active when its distance from the start month, as
                        // GetMonthsBetween reports it, is a multiple of MonthFrequency; this
                        // month's occurrence is then used if not yet past.
                        if (monthsBetween % scheduleSetting.MonthFrequency.Value == 0)
                        {
                            var specificDayScheduleDate = GetNextScheduleDateForSpecificDayInMonth(currentDateTime, processingDayOfWeek, scheduleSetting, startDateTimeInMemberSiteTimeZone, occurence);
                            if (specificDayScheduleDate != null && currentDateTime <= specificDayScheduleDate.Value)
                            {
                                return specificDayScheduleDate;
                            }
                        }

                        // Next active month after the current one. Example: MonthFrequency 3 and 4
                        // months elapsed give (4 / 3 + 1) * 3 = 6, so start + 6 months; with 3
                        // elapsed and this month's date already passed the result is also 6.
                        var addMonths = ((monthsBetween / scheduleSetting.MonthFrequency.Value) + 1) * scheduleSetting.MonthFrequency.Value;                        
                        var nextCurrentDateTime = startDateTime.AddMonths(addMonths);
                        return GetNextScheduleDateForSpecificDayInMonth(nextCurrentDateTime, processingDayOfWeek, scheduleSetting, startDateTimeInMemberSiteTimeZone, occurence);
                }
                return null;
            }

            // A stored run that has not passed (tick zero or negative) is kept as it is.
            if (scheduleSetting.NextScheduleOn.HasValue)
            {
                var tick = currentDateTime - scheduleSetting.NextScheduleOn.Value;
                if (tick.TotalSeconds > 0)
                {
                    scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
                }
            }
            else
            {
                scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
            }

            return scheduleSetting.NextScheduleOn;
        }

        /// <summary>
        /// Runs yearly, on a day of the year held in DayOfMonth (YearOption 0) or on the
        /// occurence-th weekday of MonthOfYear (YearOption 1), trying the current year first and
        /// then the next. Like the month helper it writes the result into NextScheduleOn and
        /// recomputes only when that is null or passed.
        /// </summary>
        private static DateTime? CalculateNextScheduleByYearOption(ChartConfigScheduleSetting scheduleSetting)
        {
            var startDateTime = scheduleSetting.StartOnDate.Value.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
            var currentDateTime = DateTime.UtcNow > startDateTime ? DateTime.UtcNow : startDateTime;
            var startDateTimeInUserTimezone = startDateTime.AddHours(scheduleSetting.GetUtcOffset());
            // Month lengths for a common year; GetDateForDayOption resets February for each year
            // it handles, so that entry matches the year being converted.
            var monthDays = new List<int> { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

            DateTime? CalculateNextScheduleDate()
            {
                switch (scheduleSetting.YearOption)
                {
                    // DayOfMonth is read here as a day of the year, 1 to 366.
                    case 0: // day of year
                        if (!scheduleSetting.DayOfMonth.HasValue)
                        {
                            scheduleSetting.ErrMsg = "DayOfYear is null";
                            return null;
                        }

                        // Tries this year's date and falls back to next year's once it has passed.
                        var nextScheduleDate = GetDateForDayOption(scheduleSetting.DayOfMonth.Value, currentDateTime.Year);
                        if (currentDateTime <= nextScheduleDate)
                        {
                            return nextScheduleDate;
                        }
                        else
                        {
                            return GetDateForDayOption(scheduleSetting.DayOfMonth.Value, currentDateTime.Year + 1);
                        }
                    // Unlike case 0, a date equal to currentDateTime counts as passed, because the
                    // test below is strictly less-than.
                    case 1: // The dayOfWeekValue occurrence of dayOfWeek of monthOfYear
                        if (!int.TryParse(scheduleSetting.OccuranceItem, out int occurence) ||
                            !int.TryParse(scheduleSetting.DayOfWeek, out int dayOfWeekValue) ||
                            !int.TryParse(scheduleSetting.MonthOfYear, out int monthOfYear))
                        {
                            scheduleSetting.ErrMsg = "Occurence is invalid or DayOfWeek is invalid or MonthOfYear is invalid";
                            return null;
                        }

                        var processingDayOfWeek = (DayOfWeek)dayOfWeekValue;
                        var nextScheduleDateValue = GetDateForTheOption(currentDateTime.Year, monthOfYear, processingDayOfWeek, occurence);
                        if (currentDateTime < nextScheduleDateValue)
                        {
                            return nextScheduleDateValue;
                        }
                        return GetDateForTheOption(currentDateTime.Year + 1, monthOfYear, processingDayOfWeek, occurence);
                }

                return null;
            }

            // Turns a day of the year into a calendar date by clamping it to 1 through 365 or 366
            // and subtracting month lengths in turn. Example: day 60 in a common year leaves 29
            // after January, more than February's 28, so 1 remains and the date is March 1; in a
            // leap year 29 fits February, giving February 29. Clamping keeps the day inside the
            // year, so a month is always found. The date goes through GetDateTime with the
            // user-time start and is shifted back to UTC.
            DateTime? GetDateForDayOption(int dayOfYear, int year)
            {
                var currentDayOfMonth = dayOfYear;
                if (DateTime.IsLeapYear(year))
                {
                    monthDays[1] = 29;
                    if (currentDayOfMonth > 366)
                    {
                        currentDayOfMonth = 366;
                    }
                }
                else
                {
                    monthDays[1] = 28;
                    if (currentDayOfMonth > 365)
                    {
                        currentDayOfMonth = 365;
                    }
                }

                if (currentDayOfMonth < 1)
                {
                    currentDayOfMonth = 1;
                }

                for (int i = 0; i < monthDays.Count; i++)
                {
                    var days = monthDays[i];
                    if (days >= currentDayOfMonth)
                    {
                        return new DateTime(year, i + 1, currentDayOfMonth).GetDateTime(startDateTimeInUserTimezone, DateTimeKind.Utc).AddHours(-scheduleSetting.GetUtcOffset());
                    }
                    else
                    {
                        currentDayOfMonth -= days;
                    }
                }

                return null;
            }

            // Same first-weekday search as GetNextScheduleDateForSpecificDayInMonth but for an
            // explicit year and month; a month outside 1 to 12 makes the DateTime constructor
            // throw ArgumentOutOfRangeException.
            DateTime? GetDateForTheOption(int year, int month, DayOfWeek dayOfWeek, int occurenceItem)
            {
                for (int i = 1; i <= 7; i++)
                {
                    var currentDate = new DateTime(year, month, i, startDateTimeInUserTimezone.Hour, startDateTimeInUserTimezone.Minute, startDateTimeInUserTimezone.Second);
                    if (dayOfWeek == currentDate.DayOfWeek)
                    {
                        return currentDate.AddDays(7 * (occurenceItem - 1)).AddHours(-scheduleSetting.GetUtcOffset());
                    }
                }

                return null;
            }

            // Same update rule as the month helper: only a null or passed NextScheduleOn is
            // replaced.
            if (scheduleSetting.NextScheduleOn.HasValue)
            {
                var tick = currentDateTime - scheduleSetting.NextScheduleOn.Value;
                if (tick.TotalSeconds > 0)
                {
                    scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
                }
            }
            else
            {
                scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
            }

            return scheduleSetting.NextScheduleOn;
        }
        
        /// <summary>
        /// Decides whether a run should be created now and, as a side effect, keeps NextScheduleOn
        /// moving forward. After the end rules it requires a start date that has been reached, then
        /// hands over to the matching CanCreateQCRunBy... helper; an unmatched ChartScheduleOption
        /// returns false.
        /// </summary>
        public static bool CanProcessSchedule(ChartConfigScheduleSetting scheduleSetting)
        {
            switch (scheduleSetting.ScheduleEndDateOption)
            {
                case 1:
                    // End after occurrence
                    if (scheduleSetting.Occurrence.HasValue && scheduleSetting.EndAfter.HasValue &&
                        scheduleSetting.Occurrence >= scheduleSetting.EndAfter)
                    {
                        // chart config schedule setting is ended
                        return false;
                    }
                    goto default;
                case 2:
                    // End by date
                    if (scheduleSetting.NextScheduleOn.HasValue && scheduleSetting.EndDate.HasValue &&
                        scheduleSetting.NextScheduleOn >= scheduleSetting.EndDate)
                    {
                        // chart config schedule setting is ended
                        return false;
                    }
                    goto default;
                default:
                    if (scheduleSetting.StartOnDate == null)
                    {
                        scheduleSetting.ErrMsg = "Start Date is null";
                        return false;
                    }
                
                    if (scheduleSetting.StartOnDate.HasValue)
                    {
                        // Before the combined start date and time nothing is due, and ErrMsg
                        // records why.
                        var startDateTime =
                            scheduleSetting.StartOnDate.Value.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        if (DateTime.UtcNow < startDateTime)
                        {
                            scheduleSetting.ErrMsg = "Start DateTime is not reach yet";
                            return false;
                        }
                    }

                    switch (scheduleSetting.ChartScheduleOption)
                    {
                        case 1:
                            return CanCreateQCRunByTimeSchedule(scheduleSetting);
                        case 2:
                            return CanCreateQCRunByDaySchedule(scheduleSetting);
                        case 3:
                            // One captured instant is passed in so the week helper uses the same
                            // time throughout.
                            var utcTime = DateTime.UtcNow;
                            return CanCreateQCRunByWeekSchedule(scheduleSetting, utcTime);
                        case 4:
                            return CanCreateQCRunByMonthSchedule(scheduleSetting);
                        case 5:
                            return CanCreateQCRunByYearSchedule(scheduleSetting);
                    }

                    break;
            }

            return false;
        }
        
         /// <summary>
         /// The first call only seeds NextScheduleOn with the next hour boundary after now and
         /// returns false. Later calls return true once now reaches the stored run, replacing it
         /// with the first boundary strictly after now, so several missed boundaries produce a
         /// single run. Example: start 08:00, Hours 4, stored 16:00, now 17:10: 9.17 / 4 = 2.29,
         /// floor 2, plus one is 3, times 4 is 12 hours, giving 20:00.
         /// </summary>
         private static bool CanCreateQCRunByTimeSchedule(ChartConfigScheduleSetting scheduleSetting)
        {
            if (!scheduleSetting.Hours.HasValue || scheduleSetting.Hours.Value <= 0)
            {
                scheduleSetting.ErrMsg = "Hours is null or less than 0";
                return false;
            }

            var startDateTime = scheduleSetting.StartOnDate.Value.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
            if (scheduleSetting.NextScheduleOn == null)
            {
                var differentInHours = (DateTime.UtcNow - startDateTime).TotalHours / (double)scheduleSetting.Hours.Value;
                var nextScheduleTime = ((int)differentInHours + 1) * (double)scheduleSetting.Hours.Value;
                var nextScheduleOn = startDateTime.AddHours(nextScheduleTime);
                scheduleSetting.NextScheduleOn = nextScheduleOn;

                return false;
            }
            else
            {
                if (DateTime.UtcNow >= scheduleSetting.NextScheduleOn.Value)
                {
                    var differentInHours = (DateTime.UtcNow - startDateTime).TotalHours / (double)scheduleSetting.Hours.Value;
                    var nextScheduleTime = ((int)differentInHours + 1) * (double)scheduleSetting.Hours.Value;
                    var nextScheduleOn = startDateTime.AddHours(nextScheduleTime);
                    scheduleSetting.NextScheduleOn = nextScheduleOn;

                    return true;
                }

                return false;
            }
        }
         
        /// <summary>
        /// DayOption 0 runs each weekday and 1 every DayFrequency days, at StartOnTime; other
        /// values return false. Unlike CalculateNextScheduleByDayOption, the weekday here is read
        /// from the UTC date, not the user's.
        /// </summary>
        private static bool CanCreateQCRunByDaySchedule(ChartConfigScheduleSetting scheduleSetting)
        {
            DateTime startDate;
            switch (scheduleSetting.DayOption)
            {
                case 0:
                    // Day Every Weekday
                    var currentDay = DateTime.UtcNow.DayOfWeek;
                    // On a weekend no run is due; if nothing is stored yet, the next run is seeded
                    // for Monday.
                    if (currentDay == DayOfWeek.Saturday || currentDay == DayOfWeek.Sunday)
                    {
                        if (scheduleSetting.NextScheduleOn == null)
                        {
                            startDate = currentDay == DayOfWeek.Saturday ? DateTime.UtcNow.Date.AddDays(2) : DateTime.UtcNow.Date.AddDays(1);
                            scheduleSetting.NextScheduleOn = startDate.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        }
                        return false;
                    }
                    else if (scheduleSetting.NextScheduleOn == null)
                    {
                        // The first weekday call seeds today at StartOnTime and returns false, so
                        // the first run happens on a later call.
                        scheduleSetting.NextScheduleOn = DateTime.UtcNow.Date.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        return false;
                    }
                    
                    // Current time is passed the NextScheduleOn time, next day is weekday. So will generate with weekday which is + 3 or + 1
                    if ((DateTime.UtcNow - scheduleSetting.NextScheduleOn.Value).TotalDays >= 0)
                    {
                        // Due: a Friday run moves the next one to Monday, any other weekday's to
                        // the following day.
                        if (currentDay == DayOfWeek.Friday)
                        {
                            startDate = DateTime.UtcNow.Date.AddDays(3);
                            scheduleSetting.NextScheduleOn = startDate.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        }
                        else
                        {
                            startDate = DateTime.UtcNow.Date.AddDays(1);
                            scheduleSetting.NextScheduleOn = startDate.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        }

                        return true;
                    }

                    return false;
                case 1:
                    // Every N Day(s)
                    if (!scheduleSetting.DayFrequency.HasValue || scheduleSetting.DayFrequency.Value < 1)
                    {
                        scheduleSetting.ErrMsg = "DayFrequency is null or less than 1";
                        return false;
                    }
                    var startDateTime = scheduleSetting.StartOnDate.Value.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                    var timespan = DateTime.UtcNow - startDateTime;
                    if (scheduleSetting.NextScheduleOn == null)
                    {
                        // First call: the first whole-day boundary past the elapsed days. Example:
                        // DayFrequency 2 and now 5.2 days after the start give (5 / 2 + 1) * 2 =
                        // 6, so start + 6 days; the earlier boundary, start + 4 days, has already
                        // passed, so 6 stands.
                        var multiplier = ((int)timespan.TotalDays / scheduleSetting.DayFrequency.Value + 1) * scheduleSetting.DayFrequency.Value;
                        scheduleSetting.NextScheduleOn = startDateTime.AddDays(multiplier);

                        var currentDayInPreScheduleDay = multiplier - scheduleSetting.DayFrequency.Value;
                        // The earlier boundary replaces it only when it is after the start day and
                        // not yet reached.
                        if (currentDayInPreScheduleDay > 0)
                        {
                            var currentScheduleDate = startDateTime.AddDays(currentDayInPreScheduleDay);
                            if (DateTime.UtcNow <= currentScheduleDate)
                            {
                                scheduleSetting.NextScheduleOn = currentScheduleDate;
                            }
                        }

                        return false;
                    }
                    else
                    {
                        if (scheduleSetting.NextScheduleOn != null && DateTime.UtcNow >= scheduleSetting.NextScheduleOn)
                        {
                            // Advances from the stored value rather than from now, so after a gap
                            // of several periods each call moves it by one period and keeps
                            // returning true until it passes now.
                            scheduleSetting.NextScheduleOn = scheduleSetting.NextScheduleOn.Value.AddDays(scheduleSetting.DayFrequency.Value);
                            return true;
                        }
                    }

                    return false;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Decides runs on selected weekdays every WeekFrequency weeks, using utcTime as its only
        /// clock; NextScheduleOn is seeded on the first call and advanced each time it is reached.
        /// </summary>
        private static bool CanCreateQCRunByWeekSchedule(ChartConfigScheduleSetting scheduleSetting, DateTime utcTime)
        {
            if (scheduleSetting.WeekFrequency == null || scheduleSetting.WeekFrequency < 1)
            {
                scheduleSetting.ErrMsg = "WeekFrequency is null or less than 1";
                return false;
            }

            var weekOrder = new List<DayOfWeek>();
            // Tạo thứ tự tuần từ WeekStartDay
            for (var d = scheduleSetting.WeekStartDay; d <= DayOfWeek.Saturday; d++)
            {
                weekOrder.Add(d);
            }
            // The wrap-around days follow in calendar order, as in CalculateNextScheduleByWeekOption.
            // For Wednesday the order ends Sun, Mon, Tue.
            for (var d = DayOfWeek.Sunday; d < scheduleSetting.WeekStartDay; d++)
            {
                weekOrder.Add(d);
            }

            var hasSelect = false;
            var dayWeights = new Dictionary<DayOfWeek, int>();
            // Weights rank each day's place in the user's week from 2 upward, with -1 for
            // unselected days; CalculateNextSchedule compares them to tell a later day of this
            // week from one in a following week.
            var weight = 2;
            
            foreach (var day in weekOrder)
            {
                var isDaySelected = false;
                switch (day)
                {
                    case DayOfWeek.Sunday:
                        isDaySelected = scheduleSetting.IsSunday;
                        break;
                    case DayOfWeek.Monday:
                        isDaySelected = scheduleSetting.IsMonday;
                        break;
                    case DayOfWeek.Tuesday:
                        isDaySelected = scheduleSetting.IsTuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        isDaySelected = scheduleSetting.IsWednesday;
                        break;
                    case DayOfWeek.Thursday:
                        isDaySelected = scheduleSetting.IsThursday;
                        break;
                    case DayOfWeek.Friday:
                        isDaySelected = scheduleSetting.IsFriday;
                        break;
                    case DayOfWeek.Saturday:
                        isDaySelected = scheduleSetting.IsSaturday;
                        break;
                }

                dayWeights[day] = isDaySelected ? weight : -1;
                if (isDaySelected)
                    hasSelect = true;
                weight++;
            }

            // A missing selection records ErrMsg only; CalculateNextSchedule then finds no day and
            // returns null.
            if (!hasSelect)
            {
                scheduleSetting.ErrMsg = "Not select any day(s)";
            }

            // Looks ahead startFrom to 7 days in user-local time for the next selected day. A day
            // after today whose weight is at or below today's lies in a later week, so
            // WeekFrequency − 1 extra weeks are added for it; today itself gets none. The time of
            // day is then set back to StartOnTime in UTC.
            DateTime? CalculateNextSchedule(int startFrom)
            {
                var nowInUserTime = utcTime.AddHours(scheduleSetting.GetUtcOffset());
                // i runs up to 7, so today's weekday one week later is included.
                for (var i = startFrom; i < 8; i++)
                {
                    var dateInUTC = utcTime.AddDays(i);
                    var dateInUser = nowInUserTime.AddDays(i);
                    if (dayWeights.TryGetValue(dateInUser.DayOfWeek, out var w) && w != -1)
                    {
                        double subPreScheduleDay = 0;
                        // Every weekday is a key in dayWeights, so indexing with today's weekday
                        // cannot miss. Example: WeekStartDay Monday (weights Mon 2 to Sun 8),
                        // today Wednesday, Monday selected, WeekFrequency 2: Monday is found at i
                        // = 5, and its weight 2 minus today's 4 is negative, so 7 more days are
                        // added.
                        if (i > 0 && (w - dayWeights[nowInUserTime.DayOfWeek]) <= 0)
                        {
                            subPreScheduleDay = (double)(scheduleSetting.WeekFrequency.Value - 1) * 7;
                        }

                        return dateInUTC.AddDays(subPreScheduleDay).GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                    }
                }

                return null;
            }

            // A future stored run is not due. More than a day late: the run is skipped and the
            // next one stored. Within a day: the next one is stored and true returned. With
            // nothing stored, the search includes today (startFrom 0) and the call returns false.
            if (scheduleSetting.NextScheduleOn != null)
            {
                var tick = utcTime - scheduleSetting.NextScheduleOn.Value;
                if (tick.TotalSeconds < 0)
                {
                    return false;
                }

                if (tick.TotalDays > 1)
                {
                    scheduleSetting.NextScheduleOn = CalculateNextSchedule(1);
                    return false;
                }

                scheduleSetting.NextScheduleOn = CalculateNextSchedule(1);
                return true;
            }
            else
            {
                scheduleSetting.NextScheduleOn = CalculateNextSchedule(0);
                return false;
            }
        }
        
        /// <summary>
        /// Month version of the due check. MonthOption 0 seeds this UTC month's DayOfMonth at
        /// StartOnTime and afterwards always moves to next month's; MonthOption 1 takes the
        /// occurence-th weekday in the current month if active and not passed, else in the next
        /// active month. A passed run returns true only when less than a day late, NextScheduleOn
        /// being recomputed either way; a future run returns false.
        /// </summary>
        private static bool CanCreateQCRunByMonthSchedule(ChartConfigScheduleSetting scheduleSetting)
        {
            DateTime? CalculateNextScheduleDate()
            {
                switch (scheduleSetting.MonthOption)
                {
                    case 0: // Day occurence
                        if (!scheduleSetting.DayOfMonth.HasValue)
                        {
                            scheduleSetting.ErrMsg = "DayOfMonth is null";
                            return null;
                        }

                        if (!scheduleSetting.NextScheduleOn.HasValue)
                        {
                            // Clamped as in GetNextScheduleDateForSelectedDateInMonth, but in the
                            // UTC calendar month with StartOnTime.
                            var daysInMonth = DateTime.DaysInMonth(DateTime.UtcNow.Year, DateTime.UtcNow.Month);
                            var dayOfMonth = scheduleSetting.DayOfMonth.Value;
                            if (dayOfMonth > daysInMonth)
                            {
                                dayOfMonth = daysInMonth;
                            }
                            else if (dayOfMonth < 1)
                            {
                                dayOfMonth = 1;
                            }

                            return new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, dayOfMonth)
                                .GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        }
                        else
                        {
                            // Once a run has been stored, the next one always comes from the month
                            // after the current UTC month.
                            var nextMonth = DateTime.UtcNow.AddMonths(1);
                            var daysInMonth = DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month);
                            var dayOfMonth = scheduleSetting.DayOfMonth.Value;
                            if (dayOfMonth > daysInMonth)
                            {
                                dayOfMonth = daysInMonth;
                            }
                            else if (dayOfMonth < 1)
                            {
                                dayOfMonth = 1;
                            }

                            return new DateTime(nextMonth.Year, nextMonth.Month, dayOfMonth)
                                .GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        }
                        case 1: // The occurence item of selected day every N month(s)
                        if (!int.TryParse(scheduleSetting.OccuranceItem, out int occurence) ||
                            !int.TryParse(scheduleSetting.DayOfWeek, out int dayOfWeekValue) ||
                            (!scheduleSetting.MonthFrequency.HasValue || scheduleSetting.MonthFrequency.Value < 1))
                        {
                            scheduleSetting.ErrMsg = "OccuranceItem is null or DayOfWeek is invalid or MonthFrequency is NULL or less than 1";
                            return null;
                        }

                        var processingDayOfWeek = (DayOfWeek)dayOfWeekValue;
                        var startDateTime = scheduleSetting.StartOnDate.Value.GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                        int monthsBetween = DateTime.UtcNow.GetMonthsBetween(startDateTime);
                        
                        if (monthsBetween % scheduleSetting.MonthFrequency.Value == 0)
                        {
                            for (var d = 1; d <= 7; d++)
                            {
                                var currentMonth = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, d);
                                // The weekday is tested on midnight of day d shifted by the
                                // offset, so with a negative offset the previous day's weekday is
                                // compared; the returned date is still built from day d.
                                var dateTemp = currentMonth.AddHours(scheduleSetting.GetUtcOffset());
                                if (processingDayOfWeek == dateTemp.DayOfWeek)
                                {
                                    var nextOccurrence = currentMonth.AddDays(7 * (occurence - 1)).GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                                    if (DateTime.UtcNow <= nextOccurrence)
                                    {
                                        return nextOccurrence;
                                    }

                                    // Only the first matching day is considered; if its occurrence
                                    // has passed, control drops to the next active month.
                                    break;
                                }
                            }
                        }

                        // Same month arithmetic as in CalculateNextScheduleByMonthOption: the
                        // first multiple of MonthFrequency past monthsBetween.
                        var addMonths = ((monthsBetween / scheduleSetting.MonthFrequency.Value) + 1) * scheduleSetting.MonthFrequency.Value;
                        var nextDay = startDateTime.AddMonths(addMonths);
                        for (var d = 1; d <= 7; d++)
                        {
                            var newDate = new DateTime(nextDay.Year, nextDay.Month, d);
                            var dateTemp = newDate.AddHours(scheduleSetting.GetUtcOffset());
                            if (processingDayOfWeek == dateTemp.DayOfWeek)
                            {
                                return newDate.AddDays(7 * (occurence - 1)).GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                            }
                        }
                        
                        break;
                }

                return null;
            }

            // Overdue: recompute, and run now only if less than a day late; a longer delay skips
            // the run.
            if (scheduleSetting.NextScheduleOn.HasValue)
            {
                var tick = DateTime.UtcNow - scheduleSetting.NextScheduleOn.Value;
                if (tick.TotalSeconds > 0)
                {
                    scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
                    return (tick.TotalDays < 1);
                }
            }
            else
            {
                scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
            }

            return false;
        }
        
         /// <summary>
         /// Year version of the due check. YearOption 0 seeds this year's day of the year and
         /// afterwards moves to next year's; YearOption 1 does the same with the occurence-th
         /// weekday of MonthOfYear. Dates pass through GetDateTime with StartOnTime, without the
         /// user-time shift CalculateNextScheduleByYearOption applies.
         /// </summary>
         private static bool CanCreateQCRunByYearSchedule(ChartConfigScheduleSetting scheduleSetting)
        {
            var monthDays = new List<int>{ 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            
            DateTime? CalculateNextScheduleDate()
            {
                switch (scheduleSetting.YearOption)
                {
                    case 0: // day of year
                        if (!scheduleSetting.DayOfMonth.HasValue)
                        {
                            scheduleSetting.ErrMsg = "DayOfYear is null";
                            return null;
                        }

                        if (!scheduleSetting.NextScheduleOn.HasValue)
                        {
                            return GetDateForDayOption(scheduleSetting.DayOfMonth.Value, DateTime.UtcNow.Year);
                        }
                        else
                        {
                            return GetDateForDayOption(scheduleSetting.DayOfMonth.Value, DateTime.UtcNow.Year + 1);
                        }
                    case 1: // The dayOfWeekValue occurrence of dayOfWeek of monthOfYear
                        if (!int.TryParse(scheduleSetting.OccuranceItem, out int occurence) ||
                            !int.TryParse(scheduleSetting.DayOfWeek, out int dayOfWeekValue) ||
                            !int.TryParse(scheduleSetting.MonthOfYear, out int monthOfYear))
                        {
                            scheduleSetting.ErrMsg = "Occurence is invalid or DayOfWeek is invalid or MonthOfYear is invalid";
                            return null;
                        }

                        var processingDayOfWeek = (DayOfWeek)dayOfWeekValue;
                        if (!scheduleSetting.NextScheduleOn.HasValue)
                        {
                            for (int i = 1; i <= 7; i++)
                            {
                                var currentDate = new DateTime(DateTime.UtcNow.Year, monthOfYear, i);
                                var dateTemp = currentDate.AddHours(scheduleSetting.GetUtcOffset());
                                if (processingDayOfWeek == dateTemp.DayOfWeek)
                                {
                                    return currentDate.AddDays(7 * (occurence - 1)).GetDateTime(scheduleSetting.StartOnTime,
                                        DateTimeKind.Utc);
                                }
                            }
                        }
                        else
                        {
                            int nextYear = DateTime.UtcNow.Year + 1;
                            for (int i = 1; i <= 7; i++)
                            {
                                var currentDate = new DateTime(nextYear, monthOfYear, i);
                                var dateTemp = currentDate.AddHours(scheduleSetting.GetUtcOffset());
                                if (processingDayOfWeek == dateTemp.DayOfWeek)
                                {
                                    return currentDate.AddDays(7 * (occurence - 1)).GetDateTime(scheduleSetting.StartOnTime,
                                        DateTimeKind.Utc);
                                }
                            }
                        }
                        // Reached only when none of days 1 to 7 matches, that is, when the parsed
                        // weekday is outside the seven named values.
                        break;
                }

                return null;
            }
            
            // Same day-of-year walk as in CalculateNextScheduleByYearOption, ending in GetDateTime
            // with StartOnTime instead of the user-time start.
            DateTime? GetDateForDayOption(int dayOfYear, int year)
            {
                var currentDayOfMonth = dayOfYear;
                if (DateTime.IsLeapYear(year))
                {
                    monthDays[1] = 29;
                    if (currentDayOfMonth > 366)
                    {
                        currentDayOfMonth = 366;
                    }
                }
                else
                {
                    monthDays[1] = 28;
                    if (currentDayOfMonth > 365)
                    {
                        currentDayOfMonth = 365;
                    }
                }

                if (currentDayOfMonth < 1)
                {
                    currentDayOfMonth = 1;
                }

                for (int i = 0; i < monthDays.Count; i++)
                {
                    var days = monthDays[i];
                    if (days >= currentDayOfMonth)
                    {
                        return new DateTime(year, i + 1, currentDayOfMonth).GetDateTime(scheduleSetting.StartOnTime, DateTimeKind.Utc);
                    }
                    else
                    {
                        currentDayOfMonth -= days;
                    }
                }

                return null;
            }

            // Same decision as the month check: overdue runs recompute NextScheduleOn and count
            // only if less than a day late, and a missing one is seeded without running.
            if (scheduleSetting.NextScheduleOn.HasValue)
            {
                var tick = DateTime.UtcNow - scheduleSetting.NextScheduleOn.Value;

                if (tick.TotalSeconds > 0)
                {
                    scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
                    return (tick.TotalDays < 1);
                }
            }
            else
            {
                scheduleSetting.NextScheduleOn = CalculateNextScheduleDate();
            }

            return false;
        }
    }
}
