/*
 * Tests how SQCSchedulerEvaluator picks the next run time and decides whether a run is due, for
 * time, day, week, month and year schedules. Each test builds a setting with a
 * ChartConfigScheduleSetting factory and applies start, end, occurrence, user offset and stored
 * next run through At. It then asks CalculateNextSchedule for the next run, or CanProcessSchedule
 * for a due decision. Many expectations are computed from DateTime.UtcNow, so they move with the
 * moment the test runs; fixed dates far ahead keep the calendar cases stable. Invalid settings are
 * expected to return null and leave a specific message in ErrMsg.
 */
using System;
using BraveNor.Utilities.SQC;
using Xunit;

namespace DralaNo.Tests
{
    public class SQCSchedulerTests
    {
        // The evaluator keeps whole seconds of StartOnTime, so expected times drop the fraction.
        private static DateTime Sec(DateTime d) =>
            new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, DateTimeKind.Utc);

        /// <summary>
        /// Maps named test arguments onto UpdateSetting's positional order: end option, start date
        /// (the date part of start), start time (the full value), end-after count, end date,
        /// occurrence count, offset and stored next run. The tests pair endOption 1 with endAfter
        /// and occurrence, and endOption 2 with endDate; 0 is used when no end applies.
        /// </summary>
        private static ChartConfigScheduleSetting At(ChartConfigScheduleSetting s, DateTime start, double offset = 0,
            DateTime? next = null, int endOption = 0, int? endAfter = null, DateTime? endDate = null, int? occurrence = null) =>
            s.UpdateSetting(endOption, start.Date, start, endAfter, endDate, occurrence, offset, next);

        /// <summary>
        /// Turns a day list into the seven Sunday-to-Saturday flags that GetWeekSchedule takes,
        /// plus the frequency and the first day of the week. An empty list sets every flag false,
        /// which the evaluator rejects with "Not select any day(s)".
        /// </summary>
        private static ChartConfigScheduleSetting Week(int freq, DayOfWeek weekStart, params DayOfWeek[] days)
        {
            // Only membership counts, so listing a day twice changes nothing.
            bool On(DayOfWeek d) => Array.IndexOf(days, d) >= 0;
            return ChartConfigScheduleSetting.GetWeekSchedule(freq, On(DayOfWeek.Sunday), On(DayOfWeek.Monday), On(DayOfWeek.Tuesday),
                On(DayOfWeek.Wednesday), On(DayOfWeek.Thursday), On(DayOfWeek.Friday), On(DayOfWeek.Saturday), weekStart);
        }

        /// <summary>
        /// Returns from unchanged when it already falls on day; otherwise it returns the first
        /// later date on that weekday, after at most six steps. The time of day is kept.
        /// </summary>
        private static DateTime NextDay(DateTime from, DayOfWeek day)
        {
            while (from.DayOfWeek != day) from = from.AddDays(1);
            return from;
        }

        [Fact]
        public void TimeSchedule_NextBoundaryAfterNow()
        {
            // With a 3-hour interval, the boundaries fall at start+3, +6 and +9; start+6 is 1.5
            // hours ago, so the first boundary after now is start+9.
            var start = Sec(DateTime.UtcNow.AddHours(-7.5));
            Assert.Equal(start.AddHours(9), SQCSchedulerEvaluator.CalculateNextSchedule(At(ChartConfigScheduleSetting.GetTimeSchedule(3m), start)));

            // A start that is still ahead is itself the next run.
            var future = Sec(DateTime.UtcNow.AddHours(5));
            Assert.Equal(future, SQCSchedulerEvaluator.CalculateNextSchedule(At(ChartConfigScheduleSetting.GetTimeSchedule(3m), future)));

            // A stored next run that is still ahead is returned as is, even though start+9 lies
            // later than it.
            var stored = Sec(DateTime.UtcNow.AddMinutes(30));
            Assert.Equal(stored, SQCSchedulerEvaluator.CalculateNextSchedule(At(ChartConfigScheduleSetting.GetTimeSchedule(3m), start, next: stored)));

            // A zero-hour interval counts as invalid, just as a negative one would.
            var zero = At(ChartConfigScheduleSetting.GetTimeSchedule(0m), start);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(zero));
            Assert.Equal("Hours is null or less than 0", zero.ErrMsg);
        }

        [Fact]
        public void DaySchedule_EveryNDaysAndWeekdays()
        {
            // Every 3 days from 10 days and 1 hour ago: start+9 days is 1 day and 1 hour in the
            // past, so start+12 is the first candidate after now.
            var start = Sec(DateTime.UtcNow.AddDays(-10).AddHours(-1));
            Assert.Equal(start.AddDays(12), SQCSchedulerEvaluator.CalculateNextSchedule(At(ChartConfigScheduleSetting.GetDaySchedule(1, 3), start)));

            // A first run that falls on a weekend moves to Monday; the weekday is the user's.
            var saturday = NextDay(DateTime.UtcNow.Date.AddDays(8), DayOfWeek.Saturday);
            // Mode 0 (weekdays) from Saturday 08:00 UTC is expected on Monday 08:00.
            Assert.Equal(saturday.AddDays(2).AddHours(8),
                SQCSchedulerEvaluator.CalculateNextSchedule(At(ChartConfigScheduleSetting.GetDaySchedule(0, null), saturday.AddHours(8))));
            // With offset 2, Saturday 23:00 UTC is Sunday 01:00 for the user. The expected Sunday
            // 23:00 UTC is Monday 01:00 for the user, so the result is converted back to UTC.
            Assert.Equal(saturday.AddDays(1).AddHours(23),
                SQCSchedulerEvaluator.CalculateNextSchedule(At(ChartConfigScheduleSetting.GetDaySchedule(0, null), saturday.AddHours(23), offset: 2)));

            // Mode 1 means every N days and needs a frequency; null is rejected.
            var bad = At(ChartConfigScheduleSetting.GetDaySchedule(1, null), start);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(bad));
            Assert.Equal("DayFrequency is null or less than 1", bad.ErrMsg);
        }

        [Fact]
        public void DaySchedule_WeekdaysFromSaturdayMoveOnToMonday()
        {
            // Start on Saturday 7 April 2040; the stored time has passed, so the next is Monday.
            var saturday = new DateTime(2040, 4, 7, 8, 0, 0, DateTimeKind.Utc);
            // The result keeps the start's 08:00, so moving past the weekend carries the start
            // time of day forward.
            Assert.Equal(saturday.AddDays(2), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetDaySchedule(0, null), saturday, next: new DateTime(2020, 1, 1))));
        }

        [Fact]
        public void WeekSchedule_SelectedDayInUserZoneAndFrequency()
        {
            // Start on a future Monday 09:00 UTC, 11:00 for the user; Wednesday is the first selected day.
            var monday = NextDay(DateTime.UtcNow.Date.AddDays(9), DayOfWeek.Monday).AddHours(9);
            // The expected time stays at 09:00 UTC, so the offset decides which day it is for the
            // user but does not shift the returned time.
            Assert.Equal(monday.AddDays(2),
                SQCSchedulerEvaluator.CalculateNextSchedule(At(Week(1, DayOfWeek.Sunday, DayOfWeek.Wednesday), monday, offset: 2)));

            // Three weeks after the start week: active every 3 weeks, skipped to week 4 every 2 weeks.
            var today = DateTime.UtcNow.Date;
            // The start is exactly 21 days before today at 23:59, and the week begins on today's
            // weekday. The start therefore lies in week 0 and today opens week 3.
            var past = today.AddDays(-21).AddHours(23).AddMinutes(59);
            // Week 3 is active when the frequency is 3, so the run lands today at the start's time
            // of day.
            Assert.Equal(today.Add(past.TimeOfDay),
                SQCSchedulerEvaluator.CalculateNextSchedule(At(Week(3, today.DayOfWeek, today.DayOfWeek), past)));
            // With frequency 2, week 3 is inactive and the next active week is 4, which gives
            // today plus 7 days.
            Assert.Equal(today.AddDays(7).Add(past.TimeOfDay),
                SQCSchedulerEvaluator.CalculateNextSchedule(At(Week(2, today.DayOfWeek, today.DayOfWeek), past)));

            var none = At(Week(1, DayOfWeek.Sunday), monday);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(none));
            Assert.Equal("Not select any day(s)", none.ErrMsg);
            // A selected day does not save a zero frequency; the frequency check fails on its own.
            var noFreq = At(Week(0, DayOfWeek.Sunday, DayOfWeek.Monday), monday);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(noFreq));
            Assert.Equal("WeekFrequency is null or less than 1", noFreq.ErrMsg);
        }

        [Fact]
        public void MonthSchedule_DayOfMonthAndNthWeekday()
        {
            // Day 31 is clamped to 30 April; 08:00 UTC is 10:00 for the user and comes back as 08:00 UTC.
            var byDay = At(ChartConfigScheduleSetting.GetMonthSchedule(0, 31, null, null, null), new DateTime(2099, 4, 1, 8, 0, 0, DateTimeKind.Utc), offset: 2);
            // The expected value has no UTC kind; DateTime equality compares only ticks, so it
            // still matches a UTC result.
            Assert.Equal(new DateTime(2099, 4, 30, 8, 0, 0), SQCSchedulerEvaluator.CalculateNextSchedule(byDay));
            // The calculation also writes its result into NextScheduleOn.
            Assert.Equal(new DateTime(2099, 4, 30, 8, 0, 0), byDay.NextScheduleOn);

            // Second Monday of March 2099 (1 March is a Sunday).
            Assert.Equal(new DateTime(2099, 3, 9, 8, 0, 0), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetMonthSchedule(1, null, "2", "1", 1), new DateTime(2099, 3, 1, 8, 0, 0, DateTimeKind.Utc))));

            // Started last month, every 2 months: the first Wednesday of next month.
            var now = DateTime.UtcNow;
            // The start is the 1st of last month at 08:00 UTC. Every 2 months, the active months
            // are last month and the month after this one.
            var start = new DateTime(now.Year, now.Month, 1, 8, 0, 0, DateTimeKind.Utc).AddMonths(-1);
            // Occurrence "1" and day "3" follow DayOfWeek numbering (Wednesday is 3). NextDay from
            // the 1st of that month gives its first Wednesday at 08:00.
            Assert.Equal(NextDay(start.AddMonths(2), DayOfWeek.Wednesday), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetMonthSchedule(1, null, "1", "3", 2), start)));

            // Day-of-month mode without a day is rejected with its own message.
            var noDay = At(ChartConfigScheduleSetting.GetMonthSchedule(0, null, null, null, null), start);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(noDay));
            Assert.Equal("DayOfMonth is null", noDay.ErrMsg);
            // "x" cannot be read as an occurrence, so the combined validation message is expected.
            var badItem = At(ChartConfigScheduleSetting.GetMonthSchedule(1, null, "x", "3", 1), start);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(badItem));
            Assert.Equal("OccuranceItem is null or DayOfWeek is invalid or MonthFrequency is NULL or less than 1", badItem.ErrMsg);
        }

        [Fact]
        public void YearSchedule_DayOfYearAndNthWeekdayOfMonth()
        {
            // Mode 0 with a day number, searched from 1 January at 08:00 UTC of the given year.
            DateTime? DayOfYear(int day, int year) => SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetYearSchedule(0, day, null, null, null), new DateTime(year, 1, 1, 8, 0, 0, DateTimeKind.Utc)));
            // In a leap year, day 60 is 29 February.
            Assert.Equal(new DateTime(2096, 2, 29, 8, 0, 0), DayOfYear(60, 2096));
            // In a common year, the same day 60 is 1 March.
            Assert.Equal(new DateTime(2097, 3, 1, 8, 0, 0), DayOfYear(60, 2097));
            // A day number past the end of the year falls back to the year's last day.
            Assert.Equal(new DateTime(2097, 12, 31, 8, 0, 0), DayOfYear(400, 2097));

            // First Friday of November 2099 (1 November is a Sunday).
            Assert.Equal(new DateTime(2099, 11, 6, 8, 0, 0), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetYearSchedule(1, null, "1", "5", "11"), new DateTime(2099, 1, 1, 8, 0, 0, DateTimeKind.Utc))));

            // A month field "x" fails the combined check for occurrence, weekday and month.
            var bad = At(ChartConfigScheduleSetting.GetYearSchedule(1, null, "1", "5", "x"), new DateTime(2099, 1, 1, 8, 0, 0, DateTimeKind.Utc));
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(bad));
            Assert.Equal("Occurence is invalid or DayOfWeek is invalid or MonthOfYear is invalid", bad.ErrMsg);
        }

        [Fact]
        public void MonthAndYearSchedule_FutureStartIsSearchedFrom()
        {
            // Day 5 of every month and the 1st Monday every 2 months, from Tuesday 10 April 2040.
            var start = new DateTime(2040, 4, 10, 8, 0, 0, DateTimeKind.Utc);
            // Day 5 has already passed on the 10th, so the following month's day 5 is expected.
            Assert.Equal(new DateTime(2040, 5, 5, 8, 0, 0), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetMonthSchedule(0, 5, null, null, null), start)));
            // April's first Monday is before the 10th, and frequency 2 skips May, so the first
            // Monday in June is expected.
            Assert.Equal(new DateTime(2040, 6, 4, 8, 0, 0), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetMonthSchedule(1, null, "1", "1", 2), start)));

            // Day 45 of the year from 1 March 2041 falls in 2042.
            Assert.Equal(new DateTime(2042, 2, 14, 8, 0, 0), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetYearSchedule(0, 45, null, null, null), new DateTime(2041, 3, 1, 8, 0, 0, DateTimeKind.Utc))));
        }

        [Fact]
        public void CalculateNextSchedule_EndAfterEndByDateAndMissingStart()
        {
            // Hourly boundaries of 3 hours from one hour ago: start+3 is the next one.
            var start = Sec(DateTime.UtcNow.AddHours(-1));
            // An occurrence count equal to endAfter already ends the schedule.
            var ended = At(ChartConfigScheduleSetting.GetTimeSchedule(3m), start, endOption: 1, endAfter: 5, occurrence: 5);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(ended));
            Assert.Equal("Occurrence exceeded the EndAfter", ended.ErrMsg);
            // One occurrence short of the limit, the next boundary is still computed.
            Assert.Equal(start.AddHours(3), SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetTimeSchedule(3m), start, endOption: 1, endAfter: 5, occurrence: 4)));

            var next = start.AddHours(3);
            // A stored next run equal to the end date counts as past it, so there is no result.
            var byDate = At(ChartConfigScheduleSetting.GetTimeSchedule(3m), start, next: next, endOption: 2, endDate: next);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(byDate));
            Assert.Equal("NextScheduleOn passed EndDate", byDate.ErrMsg);
            // With the end date one day later, the same stored next run is returned.
            Assert.Equal(next, SQCSchedulerEvaluator.CalculateNextSchedule(
                At(ChartConfigScheduleSetting.GetTimeSchedule(3m), start, next: next, endOption: 2, endDate: next.AddDays(1))));

            // UpdateSetting is called directly with no start date but with a start time, which
            // shows the start date is checked on its own.
            var noStart = ChartConfigScheduleSetting.GetTimeSchedule(3m).UpdateSetting(0, null, start, null, null, null, 0, null);
            Assert.Null(SQCSchedulerEvaluator.CalculateNextSchedule(noStart));
            Assert.Equal("Start Date is null", noStart.ErrMsg);
        }

        [Fact]
        public void CanProcessSchedule_DueNotYetDueAndLate()
        {
            // An hourly schedule from three days ago with endAfter 5 and the given stored next
            // run; the out flag is named recalc in the calls below.
            bool Can(DateTime? next, out bool flag, int? occurrence = null) => SQCSchedulerEvaluator.CanProcessSchedule(
                At(ChartConfigScheduleSetting.GetTimeSchedule(1m), DateTime.UtcNow.AddDays(-3), next: next, endOption: 1, endAfter: 5, occurrence: occurrence), out flag);

            // Due an hour ago: the run may go ahead and recalc is set.
            Assert.True(Can(DateTime.UtcNow.AddHours(-1), out var recalc));
            Assert.True(recalc);
            // Not due yet: no run and no recalc.
            Assert.False(Can(DateTime.UtcNow.AddHours(1), out recalc));
            Assert.False(recalc);
            // Missed by 25 hours: too late to run now, but recalc is set so a new time can be
            // found.
            Assert.False(Can(DateTime.UtcNow.AddHours(-25), out recalc));
            Assert.True(recalc);
            // With no stored next run, recalc is asked for instead of a run.
            Assert.False(Can(null, out recalc));
            Assert.True(recalc);
            // With occurrence at endAfter, the schedule is over: neither a run nor a recalc.
            Assert.False(Can(DateTime.UtcNow.AddHours(-1), out recalc, occurrence: 5));
            Assert.False(recalc);
        }
        [Fact]
        public void CanProcessSchedule_WeeklyRunsWhenDueAndMovesOn()
        {
            var today = DateTime.UtcNow.Date;
            var tomorrow = today.AddDays(1);
            // Selects today's and tomorrow's weekdays; the start is midnight three days ago, so
            // the next run is tomorrow at 00:00.
            ChartConfigScheduleSetting Daily(DateTime next) => At(Week(1, DayOfWeek.Sunday,
                today.DayOfWeek, tomorrow.DayOfWeek), today.AddDays(-3), next: next);

            // A due run is allowed and moves NextScheduleOn on to the next selected day.
            var due = Daily(DateTime.UtcNow.AddHours(-1));
            Assert.True(SQCSchedulerEvaluator.CanProcessSchedule(due));
            Assert.Equal(tomorrow, due.NextScheduleOn);
            var ahead = DateTime.UtcNow.AddHours(1);
            // A run that is not yet due leaves the stored next run untouched.
            var early = Daily(ahead);
            Assert.False(SQCSchedulerEvaluator.CanProcessSchedule(early));
            Assert.Equal(ahead, early.NextScheduleOn);
            // A run that is too late is refused, yet NextScheduleOn still moves on to tomorrow.
            var late = Daily(DateTime.UtcNow.AddHours(-25));
            Assert.False(SQCSchedulerEvaluator.CanProcessSchedule(late));
            Assert.Equal(tomorrow, late.NextScheduleOn);

            // Every 2 weeks, weeks starting the day after tomorrow: tomorrow follows today in the same
            // week, so no week is skipped.
            var fortnight = At(Week(2, (DayOfWeek)(((int)today.DayOfWeek + 2) % 7), today.DayOfWeek, tomorrow.DayOfWeek),
                today.AddDays(-3), next: DateTime.UtcNow.AddHours(-1));
            // The due run is allowed and the next run is tomorrow, not a day two weeks on.
            Assert.True(SQCSchedulerEvaluator.CanProcessSchedule(fortnight));
            Assert.Equal(tomorrow, fortnight.NextScheduleOn);
        }

        [Fact]
        public void CanProcessSchedule_WeeklyFirstCheckKeepsTodayWithFrequency()
        {
            // Every 2 weeks on today's weekday: the first check sets today at the start time, not a
            // later week. The weekly check reads the clock, so the dates follow today.
            var today = DateTime.UtcNow.Date;
            // There is no stored next run; the start is 08:00 three days ago.
            var first = At(Week(2, DayOfWeek.Sunday, today.DayOfWeek), today.AddDays(-3).AddHours(8));
            // The first check does not run the schedule but fills in NextScheduleOn.
            Assert.False(SQCSchedulerEvaluator.CanProcessSchedule(first));
            Assert.Equal(today.AddHours(8), first.NextScheduleOn);
        }
    }
}
