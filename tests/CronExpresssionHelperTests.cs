/*
 * Checks CronExpresssionHelper both ways: GetCronExpression turns a schedule into a seven-field
 * cron text (seconds, minutes, hours, day of month, month, day of week, year), and the constructor
 * taking that text reads the schedule back. GetNextTriggerTime is then checked against the clock.
 */
using System;
using Torritix.Services.PHome.Console.Common;
using Xunit;

namespace Torritix.Services.PHome.Web.Tests
{
    public class CronExpresssionHelperTests
    {
        [Fact]
        public void WeeklyScheduleRoundTrips()
        {
            string cron = new CronExpresssionHelper().GetCronExpression(ScheduleCategory.Weekly, new DateTime(2026, 1, 1, 3, 0, 0),
                Meridiem.PM, DayOfWeek.Wednesday, MonthlyDayPosition.First, MonthPeriod.Month, WeekPeriod.Weekly);

            // 3 with PM gives the hour field 15; the day of week is named and the day of month is
            // left as ?.
            Assert.Equal("0 0 15 ? * WED *", cron);
            var read = new CronExpresssionHelper(cron);
            Assert.Equal(ScheduleCategory.Weekly, read.Category);
            Assert.Equal(DayOfWeek.Wednesday, read.Day);
            // Time reads back in twelve-hour form, 3 rather than 15, with the meridiem apart.
            Assert.Equal(3, read.Time);
            Assert.Equal(Meridiem.PM, read.AMPM);
        }

        [Fact]
        public void MonthlyScheduleRoundTrips()
        {
            string cron = new CronExpresssionHelper().GetCronExpression(ScheduleCategory.Monthly, new DateTime(2026, 1, 1, 11, 0, 0),
                Meridiem.AM, DayOfWeek.Friday, MonthlyDayPosition.Third, MonthPeriod.Month, default(WeekPeriod));

            // FRI#3 is the third Friday of the month; 11 AM stays 11.
            Assert.Equal("0 0 11 ? * FRI#3 *", cron);
            var read = new CronExpresssionHelper(cron);
            Assert.Equal(ScheduleCategory.Monthly, read.Category);
            Assert.Equal(MonthlyDayPosition.Third, read.DayPosition);
            Assert.Equal(DayOfWeek.Friday, read.Day);
            Assert.Equal(11, read.Time);
            Assert.Equal(Meridiem.AM, read.AMPM);
            // An L after the day name reads back as the last such day of the month.
            Assert.Equal(MonthlyDayPosition.Last, new CronExpresssionHelper("0 0 0 ? * MONL *").DayPosition);
        }

        [Fact]
        public void NextTriggerTimeFallsOnTheScheduledDayAndHour()
        {
            DateTime next = DateTime.Parse(CronExpresssionHelper.GetNextTriggerTime("0 0 15 ? * WED *"));

            Assert.Equal(DayOfWeek.Wednesday, next.DayOfWeek);
            Assert.Equal(15, next.Hour);
            // The next run lies within a week from now, on a Wednesday at 15:00.
            Assert.InRange(next - DateTime.Now, TimeSpan.Zero, TimeSpan.FromDays(7));
        }
    }
}
