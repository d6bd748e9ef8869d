/*
 * Whether a schedule occurs once (0) or many times (1) a day, each with a display name.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumDailyFrequencyType : int
    {
        [GlobalizedNameAttribute("Occurs once")]
        Once = 0,
        [GlobalizedNameAttribute("Occurs many times")]
        ManyTimes = 1
    }
}
