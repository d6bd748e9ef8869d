/*
 * Weekday choices numbered Sunday 1 through Saturday 7, followed by the group choices Day 8,
 * Weekdays 9 and WeekEnds 10, each with a display name.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumScheduleDayOfWeek:int
    {
        [GlobalizedNameAttribute("Sunday")]
        Sunday = 1,
        [GlobalizedNameAttribute("Monday")]
        Monday = 2,
        [GlobalizedNameAttribute("Tuesday")]
        Tuesday = 3,
        [GlobalizedNameAttribute("Wednesday")]
        WednesDay = 4,
        [GlobalizedNameAttribute("Thursday")]
        Thursday = 5,
        [GlobalizedNameAttribute("Friday")]
        Friday = 6,
        [GlobalizedNameAttribute("Saturday")]
        Saturday = 7,
        /// <summary>
        /// Values above 7 name groups of days, not single days, so code that treats the value as a
        /// day index must stop at 7.
        /// </summary>
        [GlobalizedNameAttribute("Day ")]
        Day = 8,
        [GlobalizedNameAttribute("Weekday")]
        Weekdays =9,
        [GlobalizedNameAttribute("Weekend Day" )]
        WeekEnds = 10
    }
}
