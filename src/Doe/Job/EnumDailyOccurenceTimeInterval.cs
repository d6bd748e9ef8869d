/*
 * Intra-day interval units whose values 2, 4 and 8 match their script strings, so casting to int
 * and scripting give the same number.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumDailyOccurenceTimeInterval : int
    {
        [GlobalizedNameAttribute("second(s)")][ScriptString("2")]
        Second = 2,
        [GlobalizedNameAttribute("minute(s)")][ScriptString("4")]
        Minute = 4,
        [GlobalizedNameAttribute("hour(s)")][ScriptString("8")]
        Hour = 8
    }
}
