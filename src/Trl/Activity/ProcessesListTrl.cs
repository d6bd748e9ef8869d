/*
 * Lists the sessions on a SQL Server connection and shapes the result for display. Init registers
 * the query text per server version, and the base list class runs it. When the query finishes,
 * OnQueryDone relabels columns and adds derived enum columns for trace, status, blocking and
 * blocked-by, filling them row by row from the raw values. CreateControl builds or reuses the grid
 * control and shares one worksheet database connection between it and this object. CreateChildTrl
 * and GetRow map between a row and its per-process child object by process ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Quest.Toad.Norlera;
using Quest.Toad.SqlServer;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Shedule;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Activity
{
    public sealed class ProcessesListTrl : SSShowListTrl, ITrlImages, ICloneable
    {
        /// <summary>
        /// Parameters carry the object and schema names parsed from the location string. Sql points
        /// at the shared, version-keyed session query that Init fills.
        /// </summary>
        public ProcessesListTrl(string trl, IConnection connection)
			: base(trl, connection, CreateControl, CreateChildTrl)
		{
            HelpFile = "Toad.chm";
            HelpTopic = "1102";
			Name = Strings.GetLocalizedName("Processes");
			Sql = CommonSql.ListSessions;
        	Parameters = new object[] { Parser.DatabaseObject, Parser.Schema };
			ConnectionType = ConnectionType.Worksheet;
        }

        /// <summary>
        /// All column reshaping happens between BeginLoadData and EndLoadData and under the table's
        /// sync lock. The finally block ends the load even if a rename or insert throws.
        /// </summary>
        protected override void OnQueryDone(object sender, FastTable table)
		{
			table.BeginLoadData();
			try
			{
				base.OnQueryDone(sender, FastTable);

				SSSqlPlatforms platform = new SSSqlPlatforms(Connection);

				lock (((ICollection)table).SyncRoot)
				{
					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_ApplicationName, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Application"));
					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Host, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Host"));
					FastUtil.RenameCaption(table, "Database", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Database"));
					FastUtil.RenameCaption(table, "Login", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Login"));
					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_ProcessID, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Process ID"));

					// The three new columns go right after ProcessID in order, and the
					// pre-increment advances the insert point each time. With ProcessID at 0,
					// HasTrace lands at 1, TraceId at 2 and Active at 3.
					int index = table.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ProcessID);
					table.Columns.Insert(++index, new FastColumn(ConstStrings.SqlTrlColumnName_HasTrace, typeof(EnumSessionHasTrace)) { Caption = Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Trace") });
					table.Columns.Insert(++index, new FastColumn(ConstStrings.SqlTrlColumnName_TraceId, typeof(ProcessTraces)));
					FastUtil.HideColumn(table, ConstStrings.SqlTrlColumnName_TraceId);
					table.Columns.Insert(++index, new FastColumn(ConstStrings.SqlTrlColumnName_ActiveStatus, typeof(bool)) { Caption = Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Active") });

					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_SystemProcess, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "System"));

					// The raw Status text stays in the table but is hidden. The enum column is
					// inserted at its old position, which pushes the raw column one place right;
					// rows still read it by name below.
					FastUtil.HideColumn(table, ConstStrings.SqlTrlColumnName_Status);
					index = table.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Status);
					table.Columns.Insert(
						index,
						new FastColumn(ConstStrings.SqlTrlColumnName_StatusEnum, typeof(EnumSessionStatus)) { Caption = Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Status") });

					// Servers up to 2000 report blocking in the Blocking column, later ones in
					// HeadBlocker. The enum column is inserted just after whichever one is used,
					// so raw at 10 puts the enum at 11. The raw column is then hidden.
					int colIndexBlockingRaw = platform.Is2000OrEarlier ? table.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Blocking) : table.Columns.IndexOf(ConstStrings.SqlTrlColumnName_HeadBlocker);
					int colIndexBlocking = colIndexBlockingRaw + 1;
					table.Columns.Insert(
						colIndexBlocking,
						new FastColumn(ConstStrings.SqlTrlColumnName_BlockingStatusEnum, typeof(EnumSessionLockingStatus)) { Caption = platform.Is2000OrEarlier ? Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Blocking") : Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Head Blocker") });

					FastUtil.HideColumn(table, platform.Is2000OrEarlier ? ConstStrings.SqlTrlColumnName_Blocking : ConstStrings.SqlTrlColumnName_HeadBlocker);
					// hide 2005 blockedbyprocessid column if in 2000 server because the column stays in the view
					if (platform.Is2000OrEarlier)
					{
						FastUtil.HideColumn(table, "BlockedByProcessID");
					}

					// Inserting the Blocked enum at the string column's index shifts the string
					// column one place right, so colIndexBlockedByRaw is its new position. Both
					// indices are used by position in the row loop.
					int colIndexBlockedBy = table.Columns.IndexOf(ConstStrings.SqlTrlColumnName_BlockedByProcessIDString);
					table.Columns.Insert(
						colIndexBlockedBy,
						new FastColumn(ConstStrings.SqlTrlColumnName_BlockedByEnum, typeof(EnumSessionLockedByStatus)) { Caption = Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Blocked") });
					int colIndexBlockedByRaw = colIndexBlockedBy + 1;

					// Rename to Blocked By
					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_BlockedByProcessIDString, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Blocked By"));

					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_OpenTransactions, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Open Transactions"));
					FastUtil.RenameCaption(table, "Command", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Command"));

					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_WaitTime, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Wait Time"));
					FastUtil.RenameCaption(table, "WaitType", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Wait Type"));
					FastUtil.RenameCaption(table, "WaitResource", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Wait Resource"));

					FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_CPU, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "CPU"));
					// Pre-2005 and later query versions return differently named IO and memory
					// columns, so each caption is applied to the name that version uses.
					FastUtil.RenameCaption(table, platform.Is2000OrEarlier ? ConstStrings.SqlTrlColumnName_PhysicalIO : ConstStrings.SqlTrlColumnName_PhysicalIOMb, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Physical IO"));
					FastUtil.RenameCaption(table, platform.Is2000OrEarlier ? ConstStrings.SqlTrlColumnName_MemoryUsage : ConstStrings.SqlTrlColumnName_MemoryUsageKb, Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Memory Usage"));
					FastUtil.RenameCaption(table, "LoginTime", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Login Time"));

					if (platform.Is2000OrEarlier)
						FastUtil.RenameCaption(table, "LastBatch", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Last Batch"));
					else
					{
						FastUtil.RenameCaption(table, "LastRequestStartTime", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Last Request Start Time"));
						FastUtil.RenameCaption(table, "LastRequestEndTime", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Last Request End Time"));
					}

					FastUtil.RenameCaption(table, "NetLibrary", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Net Library"));
					FastUtil.RenameCaption(table, "NetAddress", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Net Address"));

					FastUtil.RenameCaption(table, "ExecutionContextID", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Execution Context ID"));
					FastUtil.RenameCaption(table, "RequestID", Quest.Toad.Util.Global.GetString(typeof(ProcessesListTrl), "Request ID"));

					// Chosen once, so every blocking row gets the value that matches the server
					// version.
					EnumSessionLockingStatus lockingEnumValue = platform.Is2000OrEarlier ? EnumSessionLockingStatus.BlockingLessThan2005 : EnumSessionLockingStatus.Blocking;

					foreach (FastRow fr in table.Rows)
					{
						// Every row starts with no trace; the trace columns only receive defaults
						// here.
						fr[ConstStrings.SqlTrlColumnName_HasTrace] = EnumSessionHasTrace.NoTrace;
						fr[ConstStrings.SqlTrlColumnName_TraceId] = null;
						// The status enum is derived from the raw status text, and the active flag
						// is derived from that enum.
						EnumSessionStatus sessionStatus = Utils.ConvertToSessionStatus(((string)fr[ConstStrings.SqlTrlColumnName_Status]));
						fr[ConstStrings.SqlTrlColumnName_StatusEnum] = sessionStatus;
						fr[ConstStrings.SqlTrlColumnName_ActiveStatus] = Utils.IsActiveSession(sessionStatus);

						// The blocking enum is written only when the raw flag reads true; other
						// rows are left as they are.
						if (DoeUtils.ReadSqlBooleanField(fr, colIndexBlockingRaw))
						{
							fr[colIndexBlocking] = lockingEnumValue;
						}

						// Any non-empty blocked-by text marks the row as locked by another
						// session.
						if (!string.IsNullOrEmpty((string)fr[colIndexBlockedByRaw]))
						{
							fr[colIndexBlockedBy] = EnumSessionLockedByStatus.LockedBy;
						}
					}
				}
			}
			finally
			{
				table.EndLoadData();
			}
        }

        /// <summary>
        /// Invalidates the cache first, then reuses a ProcessesViewControl already hosted in
        /// oldControl if there is one. Only a newly created control gets a fresh worksheet
        /// connection, which is assigned to both the control and this trl so they share it. Trl and
        /// a refresh monitor driven by this trl are set on every call.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            trl.InvalidateCache();

			NorleraCollectionControl hostControl = NorleraCollectionControl.CheckControl(oldControl);

			ProcessesViewControl c = hostControl.FindControl(typeof(ProcessesViewControl)) as ProcessesViewControl;
            ProcessesViewControl retval = ProcessesViewControl.CheckControl(trl, c, CreateChildTrl);

            if (c == null)
            {
                // Busy is held only while the database connection is obtained, and it is disposed
                // at the end of the using block.
                using(Busy busy = new Busy())
                {
                    IDbConnection idbConn = trl.Connection.Db(ConnectionType.Worksheet);

                    ((ProcessesListTrl)trl).DbConnection = retval.DbConnection = idbConn;
                }
            }

            retval.Trl = trl;
		    retval.Monitor = new IntervalTrlRefreshMonitor((ProcessesListTrl) trl) { };
            
            hostControl.ReplaceControl(retval, trl.Connection);

            return hostControl;
        }

		/// <summary>
		/// Registers the 2000-era query for version 8.0 and the 2005 query for 9.0 on the shared
		/// ListSessions object that the constructor assigns to Sql.
		/// </summary>
		public static void Init()
		{
			CommonSql.ListSessions.Add(Query.Activity.ProcessesList2K, "SqlServer", "8.0");
			CommonSql.ListSessions.Add(Query.Activity.ProcessesList2005, "SqlServer", "9.0" /* Minimum version is 2005 */);
		}

    	/// <summary>
    	/// Builds the child location from the row's process ID: parent location L and ID 53 give L,
    	/// a slash, then 53. A missing or unreadable ID reads as -1 and yields L and a slash with
    	/// nothing after it.
    	/// </summary>
    	private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            int processId = DoeUtils.ReadIntField(row, ConstStrings.SqlTrlColumnName_ProcessID, -1);
			string slocation = parent.Location + ConstStrings.SqlDelimiter_Slash + ((processId == -1) ? string.Empty : processId.ToString(CultureInfo.InvariantCulture));
            return new ProcessTrl(slocation, parent.Connection);
        }

        /// <summary>
        /// The normal and selected images both use the session icon, and the state image index is
        /// -1.
        /// </summary>
        int ITrlImages.ImageIndex { get { return (int)AdminIconEnum.kiSession; } }

        int ITrlImages.SelectedImageIndex { get { return (int)AdminIconEnum.kiSession; } }

        int ITrlImages.StateImageIndex { get { return -1; } }

        /// <summary>
        /// Creates a new instance from the same location and connection through TrlScheme. Only
        /// BackgroundProcessing is copied explicitly.
        /// </summary>
        public object Clone()
        {
            ProcessesListTrl trl = (ProcessesListTrl)TrlScheme.CreateTrl(Location, Connection);
            trl.BackgroundProcessing = BackgroundProcessing;
            return trl;
        }

        /// <summary>
        /// Finds a child process's row by parsing the child's object name as the session ID, so
        /// "53" finds the first row whose ProcessID is 53. A non-numeric name returns null without
        /// touching the table.
        /// </summary>
        public static Quest.FastData.IFastRow GetRow(ProcessesListTrl processesListTrl, ProcessTrl processTrlChild)
        {
            IFastRow retVal = null;

            int spid = Int32.MinValue;

            if (Int32.TryParse(processTrlChild.Parser.DatabaseObject, out spid))
            {
                FastTable ft = processesListTrl.FastTable;

                retVal = ft.FindFirstRow(ConstStrings.SqlTrlColumnName_ProcessID, spid);
            }

            return retVal;
        }

        /// <summary>
        /// Derives the location from the connection's type path with the type set to SESSION and
        /// the schema set to PROCESSES. Both GetTrl overloads therefore place instances for one
        /// connection at the same location.
        /// </summary>
        public static string GetTrlLocation(IConnection connection)
        {
            string connLoc = new TrlParser(connection.TypeTrl) { Type = "SESSION", Schema = "PROCESSES" }.Trl;
            return connLoc; 
        }

        public static ProcessesListTrl GetTrl(IConnection conn)
        {
            string loc = GetTrlLocation(conn);
            ProcessesListTrl trl = new ProcessesListTrl(loc, conn);
            return trl;
        }

        /// <summary>
        /// Same as the single-argument overload, then attaches the given database connection.
        /// </summary>
        public static ProcessesListTrl GetTrl(IConnection conn, IDbConnection idbConnection)
        {
            string loc = GetTrlLocation(conn);
            ProcessesListTrl trl = new ProcessesListTrl(loc, conn);
            trl.DbConnection = idbConnection;
            return trl;
        }

    }
}
