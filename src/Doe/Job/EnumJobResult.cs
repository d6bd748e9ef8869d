/*
 * Job outcomes; value 2 is unused, so Cancelled is 3.
 */
namespace Quest.Toad.SqlServer.Doe.Job
{
    enum EnumJobResult : int
    {
        Failed = 0,
        Succeeded = 1,
        Cancelled = 3,
        InProgress = 4,
        Unknown = 5
    }
}
