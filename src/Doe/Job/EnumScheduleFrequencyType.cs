/*
 * Schedule frequencies whose int values differ from their script strings. For example, Weekly is 1
 * but scripts "8", so take the scripted number from the attribute, not from a cast.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumScheduleFrequencyType:int
    {
        [GlobalizedNameAttribute("Daily")][ScriptString("4")]
        Daily= 0,
        [GlobalizedNameAttribute("Weekly")][ScriptString("8")]
        Weekly =1,
        [GlobalizedNameAttribute("Monthly")][ScriptString("16")]
        Monthly=2,
        Monthly_when = 16,
        Monthly_the = 32
    }
}
