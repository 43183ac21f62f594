using System;
using Quartz;

namespace Torritix.Services.PHome.Console.Common
{
    public enum ScheduleCategory
    {
        Weekly,
        Monthly
    }

    public enum WeekPeriod
    {
        Weekly
    }

    public enum MonthPeriod
    {
        Month
    }

    public enum Meridiem
    {
        AM,
        PM
    }

    public enum MonthlyDayPosition
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    }

    /// <summary>
    /// Builds the Quartz cron expressions (seconds minutes hours day-of-month month day-of-week year)
    /// of the log collection schedules, and reads such an expression back into its parts.
    /// </summary>
    public class CronExpresssionHelper
    {
        public ScheduleCategory Category { get; private set; }
        public WeekPeriod ScheduleWeekPeriod { get; private set; }
        public MonthPeriod ScheduleMonthPeriod { get; private set; }
        public MonthlyDayPosition DayPosition { get; private set; }
        public DayOfWeek Day { get; private set; }
        /// <summary>The hour on a 12-hour clock, 0 to 11; AMPM tells which half of the day.</summary>
        public int Time { get; private set; }
        public Meridiem AMPM { get; private set; }

        public CronExpresssionHelper()
        {
        }

        /// <summary>
        /// Reads an expression that GetCronExpression built.
        /// </summary>
        public CronExpresssionHelper(string cronExpression)
        {
            string[] fields = cronExpression.Split(' ');
            int hour = Convert.ToInt32(fields[2]);
            Time = hour % 12;
            AMPM = hour < 12 ? Meridiem.AM : Meridiem.PM;

            string dayOfWeek = fields[5];
            if (dayOfWeek.Contains("#") || dayOfWeek.EndsWith("L"))
            {
                Category = ScheduleCategory.Monthly;
                ScheduleMonthPeriod = MonthPeriod.Month;
                DayPosition = dayOfWeek.EndsWith("L") ? MonthlyDayPosition.Last : (MonthlyDayPosition)Convert.ToInt32(dayOfWeek.Substring(4));
            }
            else
            {
                Category = ScheduleCategory.Weekly;
                ScheduleWeekPeriod = WeekPeriod.Weekly;
            }
            Day = (DayOfWeek)Array.FindIndex(Enum.GetNames(typeof(DayOfWeek)), d => d.Substring(0, 3).ToUpperInvariant() == dayOfWeek.Substring(0, 3));
        }

        /// <summary>
        /// The hour of time is taken on a 12-hour clock with meridiem; weekly schedules run on day
        /// every week, monthly ones on the day at position in the month.
        /// </summary>
        public string GetCronExpression(ScheduleCategory category, DateTime time, Meridiem meridiem, DayOfWeek day,
            MonthlyDayPosition position, MonthPeriod monthPeriod, WeekPeriod weekPeriod)
        {
            int hour = time.Hour % 12 + (meridiem == Meridiem.PM ? 12 : 0);
            string dayName = day.ToString().Substring(0, 3).ToUpperInvariant();
            if (category == ScheduleCategory.Monthly)
            {
                dayName += position == MonthlyDayPosition.Last ? "L" : "#" + (int)position;
            }
            return string.Format("0 0 {0} ? * {1} *", hour, dayName);
        }

        /// <summary>
        /// The next time after now that the expression fires, in local time.
        /// </summary>
        public static string GetNextTriggerTime(string cronExpression)
        {
            DateTimeOffset? next = new CronExpression(cronExpression).GetNextValidTimeAfter(DateTimeOffset.Now);
            return next.HasValue ? next.Value.LocalDateTime.ToString("yyyy-MM-dd HH:mm") : string.Empty;
        }
    }
}
