/*
 * Callback type that takes no arguments and returns nothing.
 */
namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
    public delegate void ExecuteSearchDelegate();
}
