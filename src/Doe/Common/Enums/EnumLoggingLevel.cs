using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Logging Level for for job and schedule
    /// </summary>
    public enum EnumLoggingLevel
    {
        /// <summary>
        /// Implicit values follow declaration order: CrashDump is 0 and VerboseOnlyOnFailure is 3.
        /// </summary>
        [GlobalizedName("Crash Dump")]
        CrashDump,
        [GlobalizedName("No Logging")]
        NoLogging,
        [GlobalizedName("Verbose")]
        Verbose,
        [GlobalizedName("Verbose Only On Failure")]
        VerboseOnlyOnFailure
    }

}
