using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    /// <summary>
    /// Start - stop - restart server types
    /// </summary>
    public enum EnumStartStopRestart
    {
        /// <summary>
        /// Start sql server
        /// </summary>
        [GlobalizedName("Start")]
        Start,
        /// <summary>
        /// Stop sql server
        /// </summary>
        [GlobalizedName("Stop")]
        Stop,
        /// <summary>
        /// Restart sql server
        /// </summary>
        [GlobalizedName("Restart")]
        Restart

    }
}
