/*
 * Schedule types whose script strings repeat their values (0, 1, 64 and 128), each with a display
 * name.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumScheduleType :int
    {
        [GlobalizedNameAttribute("Recurring")] [ScriptString("0")]
        Recurring = 0,
        [ScriptString("1")][GlobalizedNameAttribute("One time")]
        OneTime =1,
        /// <summary>
        /// WithAgent and WhenCPUIdle are 64 and 128, not 2 and 3, so these values are fixed codes
        /// rather than positions.
        /// </summary>
        [ScriptString("64")][GlobalizedNameAttribute("Automatically when SQL Server Agent starts")]
        WithAgent = 64,
        [ScriptString("128")][GlobalizedNameAttribute("Automatically when CPUs become idle")]
        WhenCPUIdle = 128
    }
}
