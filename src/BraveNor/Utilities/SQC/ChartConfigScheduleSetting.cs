using System;

namespace BraveNor.Utilities.SQC
{
    /// <summary>
    /// This Class is used to hold the Setting and Pattern for Scheduling.
    /// Eg Schedule Every Daily or after every 10 Days etc
    /// </summary>
    public class ChartConfigScheduleSetting
    {
        /// <summary>
        /// The constructor is private, so instances come only from the Get*Schedule factories, each
        /// of which sets ChartScheduleOption.
        /// </summary>
        private ChartConfigScheduleSetting()
        {
        }

        /// <summary>
        /// The factories set 1 for time, 2 for day, 3 for week, 4 for month and 5 for year.
        /// </summary>
        public int ChartScheduleOption { get; set; }        // The Frequency of Scheduling Eg Time,Daily,Weekly,Monthly,Yearly
        public int ScheduleEndDateOption { get; set; }      //The End Range of Scheduling No of Occurences,Specific Date
        public DateTime? StartOnDate { get; set; }      //Date of the Start of the Finding Schedule
        public DateTime? StartOnTime { get; set; }      //The Start time of the Finding Schedule
        public int? EndAfter { get; set; }              //The End (When ScheduleEndDateOption is Occurences) Value in Int (Eg Occurences 10 Times)
        public DateTime? EndDate { get; set; }          // The End (When ScheduleEndDateOption is Specific) Value in Date
        public int? Occurrence { get; set; }
        public double? UTCOffset { get; set; }          //The Offset from UTC, to aid the conversion of UserTime to UTC
        public DateTime? NextScheduleOn { get; set; }   // The Next Schedule Date in (UserTime)
        public bool? IsValid { get; set; }              //Indicates if the Setting Provided is Valid to be Stored
        public string ErrMsg { get; set; }              //Error Message

        public DateTime? StartDateTimeInUTC
        {
            get
            {
                // Takes the date part of StartOnDate and the hour, minute and second of
                // StartOnTime, marked Utc. If StartOnTime is null, StartOnDate is returned
                // unchanged, keeping its own time and Kind.
                return StartOnDate?.GetDateTime(StartOnTime, DateTimeKind.Utc);
            }
        }

        public DateTime? StartDateTimeInUserTime
        {
            get
            {
                // Adds the offset in hours to the UTC start. For example, 08:00 with UTCOffset 5.5
                // gives 13:30. A null offset counts as 0.
                return StartOnDate?.GetDateTime(StartOnTime, DateTimeKind.Utc).AddHours(GetUtcOffset());
            }
        }

        //Time Schedule
        public decimal? Hours { get; private set; }

        //Day Schedule
        public int DayOption { get; private set; }
        public int? DayFrequency { get; private set; }

        //Week Schedule
        public int? WeekFrequency { get; private set; }
        public bool IsSunday { get; private set; }
        public bool IsMonday { get; private set; }
        public bool IsTuesday { get; private set; }
        public bool IsWednesday { get; private set; }
        public bool IsThursday { get; private set; }
        public bool IsFriday { get; private set; }
        public bool IsSaturday { get; private set; }
        public DayOfWeek WeekStartDay { get; private set; }

        //Month Schedule
        public int MonthOption { get; private set; }
        /// <summary>
        /// DayOfMonth, OccuranceItem and DayOfWeek are shared by the month and year factories.
        /// </summary>
        public int? DayOfMonth { get; private set; }
        public string OccuranceItem { get; private set; }
        /// <summary>
        /// Inside this class, DayOfWeek in a type position still names System.DayOfWeek, while in
        /// an expression it names this string property.
        /// </summary>
        public string DayOfWeek { get; private set; }
        public int? MonthFrequency { get; private set; }

        //Year Schedule
        public int YearOption { get; set; }
        public string MonthOfYear { get; set; }


        /// <summary>
        /// Constructor used for Time Schedule
        /// </summary>
        public static ChartConfigScheduleSetting GetTimeSchedule(decimal? hours)
        {
            // Each factory fills only its own group, so the other groups keep their defaults of 0,
            // null or false, and WeekStartDay keeps Sunday.
            return new ChartConfigScheduleSetting()
            {                
                ChartScheduleOption = 1,
                Hours = hours
            };
        }

        /// <summary>
        /// Constructor used for Day Schedule
        /// </summary>
        public static ChartConfigScheduleSetting GetDaySchedule(int dayOption, int? dayFrequency)
        {
            return new ChartConfigScheduleSetting()
            {
                ChartScheduleOption = 2,
                DayOption = dayOption,
                DayFrequency = dayFrequency
            };
        }

        /// <summary>
        /// Constructor used for Week Schedule
        /// </summary>
        /// <param name="weekStartDay">Start day of a Week</param>
        public static ChartConfigScheduleSetting GetWeekSchedule(int? weekFrequency, bool isSun, bool isMon, bool isTue, bool isWed, bool isThu, bool isFri, bool isSat, DayOfWeek weekStartDay)
        {
            return new ChartConfigScheduleSetting()
            {
                ChartScheduleOption = 3,
                WeekFrequency = weekFrequency,
                IsSunday = isSun,
                IsMonday = isMon,
                IsTuesday = isTue,
                IsWednesday = isWed,
                IsThursday = isThu,
                IsFriday = isFri,
                IsSaturday = isSat,
                WeekStartDay = weekStartDay
            };
        }

        /// <summary>
        /// Constructor used For Month Schedule
        /// </summary>
        public static ChartConfigScheduleSetting GetMonthSchedule(int monthOption, int? dayOfMonth, string occuranceItem, string dayOfWeek, int? monthFrequency)
        {
            return new ChartConfigScheduleSetting()
            {
                ChartScheduleOption = 4,
                MonthOption = monthOption,
                DayOfMonth = dayOfMonth,
                OccuranceItem = occuranceItem,
                DayOfWeek = dayOfWeek,
                MonthFrequency = monthFrequency
            };
        }

        /// <summary>
        /// Constructor used for Year Schedule
        /// </summary>
        public static ChartConfigScheduleSetting GetYearSchedule(int yearOption, int? dayOfMonth, string occuranceItem, string dayOfWeek, string monthOfYear)
        {
            return new ChartConfigScheduleSetting()
            {
                ChartScheduleOption = 5,
                YearOption = yearOption,
                DayOfMonth = dayOfMonth,
                OccuranceItem = occuranceItem,
                DayOfWeek = dayOfWeek,
                MonthOfYear = monthOfYear
            };
        }

        /// <summary>
        /// Update the GUI Dependent Value
        /// </summary>
        public ChartConfigScheduleSetting UpdateSetting(int scheduleEndDateOption, DateTime? startDate, DateTime? startTime, int? endAfter, DateTime? endDate, int? occurence, double? utcOffset, DateTime? nextScheduleOn)
        {
            // Every field is overwritten, nulls included. It returns this so the call can be
            // chained onto a factory.
            ScheduleEndDateOption = scheduleEndDateOption;
            StartOnDate = startDate;
            StartOnTime = startTime;
            EndAfter = endAfter;
            EndDate = endDate;
            Occurrence = occurence;
            UTCOffset = utcOffset;
            NextScheduleOn = nextScheduleOn;
            return this;
        }

        public double GetUtcOffset()
        {
            // A missing offset is treated as UTC.
            return UTCOffset ?? 0;
        }
        
    }
}
