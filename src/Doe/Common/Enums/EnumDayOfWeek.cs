/*
 * Days of the week as single-bit flags, from Sunday at 1 to Saturday at 64, with Never at 0 for no
 * day.
 */
using Quest.Toad.GlobalizedProperties;
using System;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    [Flags]
    public enum EnumDayOfWeek
    {
        [GlobalizedName("Never")]
        Never = 0,
        [GlobalizedName("Sunday")]
        Sunday = 1,
        [GlobalizedName("Monday")]
        Monday = 2,
        [GlobalizedName("Tuesday")]
        Tuesday = 4,
        [GlobalizedName("WednesDay")]
        WednesDay = 8,
        [GlobalizedName("Thursday")]
        Thursday = 16,
        [GlobalizedName("Friday")]
        Friday = 32,
        [GlobalizedName("Saturday")]
        Saturday = 64,
        /// <summary>
        /// WeekDays is 2+4+8+16+32 = 62 (Monday to Friday), WeekEnds is 1+64 = 65, and EveryDay
        /// sets all seven bits, 127.
        /// </summary>
        [GlobalizedName("Weekday")]
        WeekDays = 62,
        [GlobalizedName("Weekend Day")]
        WeekEnds = 65,
        [GlobalizedName("Every Day")]
        EveryDay = 127,
    }
}
