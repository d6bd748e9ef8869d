/*
 * Offers three ExecuteScript overloads that fill in defaults and pass a script, connection and
 * success message to DoeFormExecuteScript.ExecuteScript, returning its bool unchanged.
 */
using System.Windows.Forms;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using IConnection = Quest.Toad.Db.IConnection;

namespace Quest.Toad.SqlServer.Common.ExecuteEngine
{
  public static class ExecuteEngineHelper
  {
    public static bool ExecuteScript(ScriptInfo script, IConnection connection, string successMessage)
    {
      // A null auto-commit leaves that choice unset, and the call goes on through the
      // four-argument overload.
      return ExecuteScript(script, connection, successMessage, null);
    }

    public static bool ExecuteScript(ScriptInfo script, IConnection connection, string successMessage, bool? bnAutoCommit)
    {
      // bStartInBackgroundNoResult defaults to false here.
      return ExecuteScript(script, connection, successMessage, bnAutoCommit, false);
    }

    /// <summary>
    /// bnAutoCommit is accepted here and passed on to DoeFormExecuteScript.
    /// </summary>
    public static bool ExecuteScript(ScriptInfo script, IConnection connection, string successMessage, bool? bnAutoCommit, bool bStartInBackgroundNoResult)
    {
      return DoeFormExecuteScript.ExecuteScript(script, connection, successMessage, bnAutoCommit, bStartInBackgroundNoResult);
    }
  }
}
