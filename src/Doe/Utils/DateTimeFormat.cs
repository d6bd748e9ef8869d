/*
 * Converts between DateTime or TimeSpan values and compact integers: yyyyMMdd dates, HHmmss times
 * and seconds since midnight. It also formats a duration as a wait string built from localized
 * unit names, and maps a date format enum to a standard .NET format specifier. The integer-to-date
 * methods zero-pad the number to a fixed width and slice it into fields. When parsing or
 * construction fails, they fall back to DateTime.MinValue or a zero TimeSpan. All members are
 * static and keep no state.
 */
using System;
using System.Globalization;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    public sealed class DateTimeFormat
    {
        /// <summary>
        /// Each enum value maps to one standard specifier: d is short date, G is date with time, D
        /// is long date, F is long date with time, T is long time. Any other value yields an empty
        /// string.
        /// </summary>
        private static string convertToString(DateTime dt, EnumDateFormat Format, CultureInfo Culture)
        {
            if (Format == EnumDateFormat.DateShort)
                return dt.ToString("d", Culture);
            if (Format == EnumDateFormat.DateAndTime)
                return dt.ToString("G", Culture);

            if (Format == EnumDateFormat.DateLong)
                return dt.ToString("D", Culture);

            if (Format == EnumDateFormat.DateLongAndTime)
                return dt.ToString("F", Culture);

            if (Format == EnumDateFormat.Time)
                return dt.ToString("T", Culture);

            return string.Empty;
        }

        public static readonly DateTime TimeZero = DateTime.MinValue;
        /// <summary>
        /// This is 23:59:59, one second short of a full day.
        /// </summary>
        public static readonly TimeSpan Time24Hours = new TimeSpan(23, 59, 59);

        /// <summary>
        /// Преобразует TimeSpan в строку вида: hours мinutes seconds
        /// </summary>
        public static string DateTimeToWaitString(TimeSpan dt)
        {
            string result = string.Empty;
            // Whole days are folded into hours, so a span of 1 day and 2 hours is shown as 26
            // hours.
            int hours = dt.Days * 24 + dt.Hours;
            if (hours > 0)
            {
                result += hours.ToString() + " ";
                if (hours == 1)
                    result += Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "hour");
                else
                    result += Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "hours");
                result += " ";
            }
            // Once a larger unit has been written, smaller units are written even when zero. For
            // example, 1 hour and 5 seconds reads as 1 hour, 0 minutes, 5 seconds, with a trailing
            // space.
            if (dt.Minutes > 0 || result.Length > 0)
            {
                result += dt.Minutes.ToString() + " ";
                if (dt.Minutes == 1)
                    result += Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "minute");
                else
                    result += Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "minutes");
                result += " ";
            }
            if (dt.Seconds > 0 || result.Length > 0)
            {
                result += dt.Seconds.ToString() + " ";
                if (dt.Seconds == 1)
                    result += Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "second");
                else
                    result += Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "seconds");
                result += " ";
            }
            // A positive span under one second is replaced by "<1" and the singular second word. A
            // zero span returns an empty string, and so does a negative one, because all its
            // components are negative.
            if (dt.Seconds == 0 && dt.Minutes == 0 && hours == 0 && dt.Milliseconds > 0)
                result = "<" + 1.ToString() + " " + Quest.Toad.Util.Global.GetString(typeof(DateTimeFormat), "second");

            return result;
        }

        /// <summary>
        /// Преобразует часы,минуты,секунды DateTime в int
        /// </summary>
        public static int DateTimeToIntTime(DateTime datetime)
        {
            // Hour, minute and second become the digits HHmmss, so 14:05:09 gives 140509.
            int result = datetime.Hour * 10000;
            result += datetime.Minute * 100;
            result += datetime.Second;
            return result;
        }


        /// <summary>
        /// Преобразует день,месяц,год DateTime в int
        /// </summary>
        public static int DateTimeToIntDate(DateTime datetime)
        {
            // Year, month and day become the digits yyyyMMdd. The time of day is dropped.
            int result = datetime.Year * 10000;
            result += datetime.Month * 100;
            result += datetime.Day;
            return result;
        }
        public static int DateTimeToIntSecondsCountTime(DateTime datetime)
        {
            // This gives seconds since midnight, so 01:02:03 gives 3600 + 120 + 3 = 3723.
            int result = datetime.Hour * 60 * 60;
            result += datetime.Minute * 60;
            result += datetime.Second;
            return result;
        }
        /// <summary>
        /// Преобразует int в DateTime
        /// </summary>
        public static DateTime IntDateTimeToDateTime(int Date, int Time)
        {
            // Zero padding makes the fixed-position substrings work, so Time 93000 becomes
            // "093000", which reads as 09:30:00.
            string date = string.Format("{0:d8}", Date);
            string time = string.Format("{0:d6}", Time);
            DateTime result = DateTime.MinValue;
            // A zero date returns MinValue without parsing, and Time is then ignored.
            if (Date == 0)
                return result;
            // Out-of-range fields, such as month 13 or hour 25, make the constructor throw. The
            // exception is swallowed and MinValue is returned.
            try
            {
                result = new DateTime(int.Parse(date.Substring(0, 4)),
                                      int.Parse(date.Substring(4, 2)),
                                      int.Parse(date.Substring(6, 2)),
                                      int.Parse(time.Substring(0, 2)),
                                      int.Parse(time.Substring(2, 2)),
                                      int.Parse(time.Substring(4, 2)));
            }
            catch (Exception)
            {
            }
            return result;
        }
        public static DateTime IntDateToDateTime(int Date)
        {
            // This uses the same yyyyMMdd slicing as IntDateTimeToDateTime, with no time part.
            string date = string.Format("{0:d8}", Date);
            DateTime result = DateTime.MinValue;
            if (Date == 0)
                return result;
            try
            {
                result = new DateTime(int.Parse(date.Substring(0, 4)),
                                      int.Parse(date.Substring(4, 2)),
                                      int.Parse(date.Substring(6, 2)));
            }
            catch
            {
            }
            return result;
        }
        public static DateTime IntTimeToDateTime(int Time)
        {
            string time = string.Format("{0:d6}", Time);
            DateTime result = DateTime.MinValue;
            try
            {
                // The time is placed on the first day of year 1. Time 0 therefore gives midnight,
                // which equals MinValue.
                result = new DateTime(1, 1, 1,
                                      int.Parse(time.Substring(0, 2)),
                                      int.Parse(time.Substring(2, 2)),
                                      int.Parse(time.Substring(4, 2)));
            }
            catch (Exception)
            {
            }
            return result;
        }
        public static TimeSpan IntTimeToTimeSpan(int Time)
        {
            string time = string.Format("{0:d6}", Time);
            try
            {
                // Unlike the DateTime versions, this constructor folds minute and second values
                // above 59 into larger units. For example, 9999 becomes "009999", which is 99
                // minutes and 99 seconds, or 1:40:39.
                return new TimeSpan(int.Parse(time.Substring(0, 2)),
                                      int.Parse(time.Substring(2, 2)),
                                      int.Parse(time.Substring(4, 2)));
            }
            catch (Exception)
            {
                return new TimeSpan();
            }
        }

        public static DateTime IntSecondsTimeToDateTime(int Time)
        {
            DateTime result = DateTime.MinValue;
            try
            {
                // This reverses DateTimeToIntSecondsCountTime. 3723 gives hh 1 with 123 seconds
                // left, then mm 2 and ss 3. Values of 86400 or more give hh of 24 or more, so the
                // constructor throws and MinValue is returned.
                int hh = Time / 3600;
                int mm = (Time = Time - hh * 3600) / 60;
                int ss = Time = Time - mm * 60;
                result = new DateTime(1, 1, 1, hh, mm, ss);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
