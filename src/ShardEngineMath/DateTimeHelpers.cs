/*
 * Converts between DateTime and Unix seconds counted from a UTC 1970 epoch, and moves dates
 * forward to the next hour, day or weekday, each exposed to Lua by name.
 */
using System;
using CoreUtil.LuaCustomAttributes;

namespace CoreUtil.ShardEngineMath
{
    public static class DateTimeHelpers
    {
        [LuaBuiltin(Name = "FromUnixTime")]
        public static System.DateTime FromUnixTime(this long unixTime)
        {
            System.DateTime epoch = new(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        [LuaBuiltin(Name = "ToUnixTime")]
        public static long ToUnixTime(this System.DateTime date)
        {
            System.DateTime epoch = new(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            // A value whose Kind is Unspecified is treated as local time by ToUniversalTime, and
            // Convert.ToInt64 rounds fractional seconds to the nearest integer, so 1.5 s becomes
            // 2.
            return System.Convert.ToInt64((date.ToUniversalTime() - epoch).TotalSeconds);
        }

        [LuaBuiltin(Name = "NextHour")]
        public static System.DateTime NextHour(this System.DateTime date)
        {
            // Minutes and seconds are dropped and Kind is kept, so 10:45 gives 11:00, and exactly
            // 10:00 also gives 11:00.
            System.DateTime hour = new(date.Year, date.Month, date.Day, date.Hour, 0, 0, date.Kind);
            return hour.AddHours(1);
        }

        [LuaBuiltin(Name = "NextDay")]
        public static System.DateTime NextDay(this System.DateTime date)
        {
            System.DateTime day = new(date.Year, date.Month, date.Day, 0, 0, 0, date.Kind);
            return day.AddDays(1);
        }

        [LuaBuiltin(Name = "NextDayOfWeek")]
        private static System.DateTime NextDayOfWeek(DayOfWeek day)
        {
            System.DateTime dateTime = System.DateTime.Today;
            // If today already matches, today is returned; otherwise at most six days are added.
            while (dateTime.DayOfWeek != day)
            {
                dateTime = dateTime.AddDays(1);
            }
            return dateTime;
        }
    }
}
