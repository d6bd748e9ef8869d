/*
 * Week-of-month choices valued as powers of two from 1 to 16, but without [Flags]. A combined
 * value prints as a number; for example, First | Third gives "5".
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumWeekNumber :int
    {
        [GlobalizedNameAttribute("First")]
        First = 1,
        [GlobalizedNameAttribute("Second")]
        Second =2,
        [GlobalizedNameAttribute("Third")]
        Third = 4,
        [GlobalizedNameAttribute("Fourth")]
        Fourth = 8,
        [GlobalizedNameAttribute("Last")]
        Last = 16
    }
}
