/*
 * Runs SQL scripts through a ScriptEngine bound to a given connection. ExecuteWNotification runs a
 * multi-command script under manual commit and holds a Busy scope for the whole run. If any
 * command fails, it rolls back, releases the engine's connection and rethrows. If the script
 * succeeds, it commits, releases the connection, then raises a DBObjectAlert for each entry in the
 * supplied collection. ExecuteStatement runs one statement with auto-commit and always returns a
 * CommandResult.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.Processing;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    public sealed class ScriptEngineHelper
    {
        public static bool ExecuteWNotification(ref string sScript, IConnection connection, object sender, NotificationInfoCollection notificationInfoCollection)
        {
            using (var busy = new Busy())
            {
                bool executed = false;
                if (!string.IsNullOrEmpty(sScript))
                {
                    var engine = new ScriptEngine((Connection)connection, connection.Db());
                    engine.AutoCommit = AutoCommitEnum.Never;
                    try
                    {
                        // Commits anything already pending on the engine's connection, so the
                        // later commit or rollback covers only this script's work.
                        if (engine.DbConnection != null)
                            engine.Connection.CommitConnection(engine.DbConnection);

                        foreach (CommandResult res in engine.ExecuteScript(sScript))
                        {
                            // The first failing command ends the loop and goes to the catch block,
                            // which rolls back everything the script ran.
                            if (res.Exception != null) throw res.Exception;
                            executed = true;
                        }
                        // A script that yields no command results commits nothing, releases
                        // nothing and raises no alerts.
                        if (executed)
                        {
                            try
                            {
                                connection.CommitConnection(engine.DbConnection);
                            }
                            finally
                            {
                                connection.Release(engine.DbConnection);
                            }

                            foreach (NotificationInfo info in notificationInfoCollection)
                            {
                                string recreateScript = info.CreateStatement;
                                // For objects that still exist, the Trl's RecreateSource replaces
                                // the recorded create statement when the Trl provides one.
                                if (info.Activity != ObjectActivity.DROPPED && recreateScript != null)
                                {
                                    var sqlTrl = info.Trl as ITrlSource;
                                    if (sqlTrl != null) recreateScript = sqlTrl.RecreateSource;
                                }
                                NotificationManager.DBObjectAlert(sender, info.Trl, info.Activity, recreateScript, info.AlterStatement, info.Data);
                            }
                        }
                    }
                    catch
                    {
                        try
                        {
                            connection.RollbackConnection(engine.DbConnection);
                        }
                        finally
                        {
                            connection.Release(engine.DbConnection);
                        }

                        // A bare throw keeps the original exception and its stack trace for the
                        // caller.
                        throw;
                    }
                }
                // Returns true whenever it returns normally, even for an empty script.
                return true;
            }
        }

        public static CommandResult ExecuteStatement(ref string sScript, Connection connection, params object[] param)
        {
            var ret = new CommandResult(connection);
            if (!string.IsNullOrEmpty(sScript))
            {
                var engine = new ScriptEngine(connection, connection.Db()) { AutoCommit = AutoCommitEnum.Always };
                CommandResult cr = engine.ExecuteStatement(sScript, param);
                // An empty script or a null engine result leaves the fresh CommandResult as the
                // value returned.
                if (cr != null) ret = cr;
            }
            return ret;
        }
    }
}
