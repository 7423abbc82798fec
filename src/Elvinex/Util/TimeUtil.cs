/*
 * Date and timestamp helpers built around the Unix epoch. Current-time stamps are milliseconds
 * since the epoch in UTC. The day-start helpers take a local date, cut it to local midnight,
 * convert that to UTC and return milliseconds since the epoch. ConvertTimeStampToDateTime goes the
 * other way and adds the stamp as seconds to the epoch expressed in local time.
 */
using System;
using System.Globalization;

namespace Elvinex.Util
{
    public static class TimeUtil
    {
        /// <summary>
        /// Its DateTimeKind is unspecified, and the code subtracts it from UTC values as the UTC
        /// epoch.
        /// </summary>
        private static readonly DateTime minUtcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        /// <summary>
        /// 24 h × 60 min × 60 s × 1000 ms = 86,400,000.
        /// </summary>
        public static readonly int millisecondsPerDay = 24 * 60 * 60 * 1000;

        public static string GetDateNow()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 获取以minUtcDateTime为起始的时间戳毫秒数
        /// </summary>
        /// <returns></returns>
        public static long GetTimeStampNow()
        {
            var ts = DateTime.UtcNow - minUtcDateTime;
            // The cast drops fractional milliseconds.
            return (long) ts.TotalMilliseconds;
        }

        /// <summary>
        /// 获取本天内0点0分0秒的时间戳（毫秒数单位）
        /// </summary>
        /// <returns></returns>
        public static long GetTodayMinTimestamp()
        {
            return GetDayMinTimestampFromDateTime(DateTime.Now);
        }

        /// <summary>
        /// 根据偏移（几天后和几天前），获取指定天内0点0分0秒的时间戳（毫秒数单位）
        /// </summary>
        /// <param name="offsetDay">负数表示需要获取前offsetDay天的</param>
        /// <returns></returns>
        public static long GetDayMinTimestampByOffsetDay(int offsetDay)
        {
            var dateTime = DateTime.Now.AddDays(offsetDay);
            return GetDayMinTimestampFromDateTime(dateTime);
        }

        /// <summary>
        /// 根据星期几，获取该周当天0点0分0后的时间戳（毫秒数单位）
        /// </summary>
        /// <param name="dayOfWeek"></param>
        /// <returns></returns>
        public static long GetDayMinTimestampByDayOfWeek(DayOfWeek dayOfWeek)
        {
            // Moves Sunday from 0 to 7 so the week runs from Monday (1) to Sunday (7). Example: if
            // today is Wednesday (3), asking for Monday moves -2 days and asking for Sunday moves
            // +4. Sunday therefore counts as the end of the current week.
            var dayOfWeekValue = dayOfWeek == DayOfWeek.Sunday ? 7 : (int) dayOfWeek;
            var todayValue = DateTime.Now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int) DateTime.Now.DayOfWeek;
            var requestDateTime = DateTime.Now.AddDays(dayOfWeekValue - todayValue);
            return GetDayMinTimestampFromDateTime(requestDateTime);
        }

        private static long GetDayMinTimestampFromDateTime(DateTime dateTime)
        {
            var dateMin = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, 0);
            // Converts local midnight to UTC before subtracting; in a UTC+8 zone, local midnight
            // becomes 16:00 UTC of the previous day.
            return (long) (TimeZone.CurrentTimeZone.ToUniversalTime(dateMin) - minUtcDateTime).TotalMilliseconds;
        }

        /// <summary>
        /// 获取当前月份简称（或特定时间月份简称
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static string GetTimeMMM(float timeStamp = 0)
        {
            // 0 means the current month. Any other value goes through ConvertTimeStampToDateTime,
            // which reads it as seconds, and the month is formatted as an en-GB short name such as
            // "Jan".
            if (timeStamp != 0)
            {
                return ConvertTimeStampToDateTime((long) timeStamp).ToString("MMM", CultureInfo.CreateSpecificCulture("en-GB"));
            }
            else
            {
                return DateTime.Now.ToString("MMM", CultureInfo.CreateSpecificCulture("en-GB"));
            }
        }

        /// <summary>
        /// 时间戳转时间
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime ConvertTimeStampToDateTime(long timeStamp)
        {
            //时间戳为毫秒级要Block(1000)
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

            // Adds the stamp as seconds; for example, 86,400 gives one day after the local epoch.
            DateTime targetDateTime = dateTimeStart.AddSeconds(timeStamp);

            return targetDateTime;
        }

        /// <summary>
        /// 通过两天时间戳获取相差天数(精确的时间差)
        /// </summary>
        /// <param name="startTimeStamp"></param>
        /// <param name="endTimeStamp"></param>
        /// <returns></returns>
        public static int ComputeDayByTwoTimeStamp(long startTimeStamp, long endTimeStamp)
        {
            var abs = endTimeStamp - startTimeStamp;

            // Divides the difference by 86,400, the seconds in a day, and truncates toward zero: a
            // difference of 90,000 gives 1.
            return (int) abs / (24 * 60 * 60);
        }
    }
}
