/*
 * Holds the fixed msdb database, dbo owner and sp_help_targetserver procedure names that the
 * debugger checker uses.
 */
namespace Quest.Toad.SqlServer.Debugger.Checker
{
    sealed class DebuggerCheckerSettings
    {
        public static string DatabaseName
        {
            get { return "msdb"; }
        }

        public static string ProcedureName
        {
            get { return "sp_help_targetserver"; }
        }

        public static string ProcedureOwner
        {
            get { return "dbo"; }
        }
    }
}
