/*
 * Adds SQL Server specific handling to exceptions reported through the notification system. Each
 * instance subscribes itself when constructed and unsubscribes when disposed or finalized; Init
 * only creates one. HandleException first unwraps reflection invocation wrappers. It then either
 * answers two specific SQL error numbers with a confirmation dialog and marks the event handled,
 * or replaces args.Exception with a DatabaseException for other SqlExceptions, SQL type exceptions
 * and one COM error code. Exceptions that match none of these cases pass through untouched.
 */
namespace Quest.Toad.SqlServer
{
    using Quest.Toad.Notification;
    using Quest.Toad.Gui.Confirmations;
    using System;
    using System.Windows.Forms;
    using Quest.Toad.Exceptions;
    using Quest.Toad.Db;
    using Quest.Toad.Util;
    using System.Data.SqlClient;
    using System.Reflection;
    using System.Data.SqlTypes;
    using System.Runtime.InteropServices;

    public class SqlServerExceptionWrapper : IExceptionEventSink, IDisposable 
    {

        public SqlServerExceptionWrapper()
        {
            NotificationManager.AddSubscriber(this);
        }

        #region Dispose related members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SqlServerExceptionWrapper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Unsubscribes whether called from Dispose or from the finalizer. SuppressFinalize in
        /// Dispose keeps the finalizer from running the removal a second time.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            NotificationManager.RemoveSubscriber(this);
        }
        #endregion


        /// <summary>
        /// No reference is kept here, so the constructor's subscription is the only link to the new
        /// instance.
        /// </summary>
        public static void Init()
        {
            new SqlServerExceptionWrapper();
        }

        #region IExceptionEventSink Members

        /// <summary>
        /// Handles SqlExceptions coming from SQL Server.
        /// Any SQL Server specific code decorating the exception with additional information should be here.
        /// </summary>
        public void HandleException(object sender, ExceptionEventArgs args)
        {
            IConnection connection = null;
            Exception ex = args.Exception;

            // The connection is known only when the incoming exception is already a
            // DatabaseException. Otherwise it stays null, and the log-full branch opens its script
            // with a null connection.
            if (args.Exception is DatabaseException)
                connection = ((DatabaseException)args.Exception).Connection;

            // Peels off every TargetInvocationException layer that has an inner exception, so an
            // error raised through reflection is classified by its real cause. args.Exception
            // itself still holds the outer wrapper.
            while (ex is TargetInvocationException && null != ex.InnerException)
                ex = ex.InnerException;

            // decorating SQL Azure exceptions
            SqlException sqlEx = ex as SqlException;
            if (null != sqlEx)
            {
                // This error is written to the output pane and shown in a dialog. The event is
                // then marked handled and args.Exception is left unchanged.
                if (sqlEx.Number == 40615 && sqlEx.ErrorCode == -2146232060)
                {
                    Global.EventLog.WriteEntry(this, EventlogEntryType.Output, "SQL Azure", ex.Message, (int)OutputPane.Messages);
                    const string SqlAzurePortal = "Go to SQL Azure Portal";
                    const string cancelButton = "Cancel";
                    DialogResult dlgResult = ConfirmationForm.Show("SQL Azure Database Error",
                        new ConfButtons((int)DialogResult.OK, SqlAzurePortal, cancelButton),
                        new ConfExtra(ex.Message),
                        new ConfCaption("Database Error"),
                        new ConfIcon(MessageBoxIcon.Error)
                    );
                     
                    if (dlgResult == DialogResult.OK)
                    {
                        // close the connection form on firewall error
                        foreach (Form item in Application.OpenForms)
                        {
                            if (item is Quest.Toad.ConnectionManager.ConnectionForm)
                            {
                                item.Close();
                                break;
                            }
                        }

                        // force open Output pane (maybe logon in azure will fail as well
                        Global.MainForm.GetToolWin(typeof(Quest.Toad.ScriptResults.OutputControl), true);

                        // open SQL Azure Portal
                        Quest.Toad.SqlServer.Azure.SqlAzurePortal.LaunchWebSite();
                    }

                    args.Handled = true;
                    return;
                }

                if (sqlEx.Number == 9002) // the transaction log is full
                {
                    Global.EventLog.WriteEntry(this, EventlogEntryType.Output, "Database Log is FULL", ex.Message, (int)OutputPane.Messages);

                    // The three buttons map to Yes, OK and Cancel. Yes opens a help page in the
                    // built-in browser, OK opens a log-size and shrink script in the editor, and
                    // Cancel does nothing beyond the event being marked handled.
                    DialogResult dlgResult = ConfirmationForm.Show("SQL Server Database Error",
                            new ConfButtons(
                                new string[] {
                                    "Go to MSDN",
                                    "Open Command in Editor",
                                    "Cancel"
                                },
                                new bool[] { false, true, false },
                                 new DialogResult[] { DialogResult.Yes, DialogResult.OK, DialogResult.Cancel }
                            ),
                            new ConfExtra(
                               "You may want to execute this command in order to find out the size of each database log: DBCC SQLPERF(LOGSPACE);" +
                               Environment.NewLine + "Original error:" + Environment.NewLine + ex.Message
                            ),
                            new ConfCaption("Database Log File is FULL"),
                            new ConfIcon(MessageBoxIcon.Error)
                    );
                    if (dlgResult == DialogResult.Yes)
                    {
                        Quest.Toad.WebBrowser.BrowserForm.OpenNewBrowser("http://msdn.microsoft.com/en-us/library/ms175495.aspx");
                    }

                    if (dlgResult == DialogResult.OK)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.AppendLine("-- find out database log size");
                        sb.AppendLine("DBCC SQLPERF(LOGSPACE);");
                        sb.AppendLine("-- if you have one to shrink, identify it and adjust following script");
                        sb.AppendLine("DBCC SHRINKFILE(<log_file_logical_name>, <ID_of_the_file>); ");

                        Quest.Toad.Plugin.Plugin.OpenScriptInEditor(sb.ToString(), connection);
                    }

                    args.Handled = true;
                    return;
                }

                bool RollbackRequired = sqlEx.Number == 1222; // SQL Locking exception
                if (RollbackRequired && sender != null)
                {
                    NotificationManager.ConnectionLocked(this, new ConnectionLockedEventArgs(sender, true));
                }


                // reformat final DatabaseException
                args.Exception = new DatabaseException(
                    Global.GetString(typeof(SqlServerExceptionWrapper), "SQL Server Database Error"),
                    sqlEx.Number,
                    string.IsNullOrEmpty(sqlEx.Procedure) ? 0 : sqlEx.LineNumber,
                    0,
                    null,
					args.Exception,
                    RollbackRequired
                );
                return;
            }

            // These type errors get the same generic message and wrap the original args.Exception,
            // with no number or line information.
            if (ex is SqlTypeException || ex is SqlNullValueException || ex is SqlTruncateException)
            {
                // reformat final DatabaseException
                args.Exception = new DatabaseException(
                    Global.GetString(typeof (SqlServerExceptionWrapper), "SQL Server Database Error"),
                    null,
					args.Exception
                );
                return;
            }

            if (ex is COMException)
            {
                COMException comEx = (COMException)ex;
                // Unlike the branches above, this wraps the unwrapped ex rather than
                // args.Exception. Any other COM error code leaves the event unchanged.
                if (comEx.ErrorCode == -2147221504)
                {
                    // this is only related to SMO and B-tree OLE DB Provider 
                    DatabaseException dbEx = new DatabaseException(
                        Global.GetString(typeof(SqlServerExceptionWrapper), "SQL Server Database Error"),
                        null,
                        ex
                    );
                    args.Exception = dbEx;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns null on every call.
        /// </summary>
        public Type HandledType
        {
            get { return null; }
        }
        #endregion
    }
}
