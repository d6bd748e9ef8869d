/*
 * Shows the properties of one SQL Server trace in a property grid and also exposes them as typed
 * values. Init must run first, because it builds the shared query that each constructor assigns;
 * the trace id comes from the parsed location. When the query completes, QueryDone_EventHandler
 * relabels the columns and hides several raw columns behind added string twins. It then rewrites
 * the first row into localized display text. The typed getters load the property row lazily
 * through getProperties and decode several of those display strings, so they depend on that
 * rewrite. Servers with a major version of 9 or above get extra columns, getter values and a
 * Rowset Traces category.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using static Quest.Toad.SqlServer.Query.Traces;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Traces
{
    /// <summary>
    /// The trace properties list.
    /// </summary>
    internal sealed class TracePropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Shared by every instance and null until Init runs; each constructor copies whatever
        /// value it holds at that moment.
        /// </summary>
        private static Sql tracePropertiesSql = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TracePropertiesTrl"/> class.
        /// </summary>
        /// <param name="conn">The connection object.</param>
        public TracePropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "Toad.chm";
            HelpTopic = @"Database_Browser\Object_Explorer.htm";
            this.Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");

            // Assigns the static query, so Init has to have run before any instance is created.
            Sql = tracePropertiesSql;
            // The single @TraceID parameter takes its value from the Schema part of the parsed trl
            // string, so the location must carry the trace id there.
            Parameters = new object[] 
			{
				new SqlParameter("@TraceID", Parser.Schema)
			};
        }

        /// <summary>
        /// Runs when the property query completes. It does nothing unless the table has columns and
        /// at least one row, and only the first row is rewritten, so one trace per result is
        /// expected.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0 && table.Rows.Count > 0)
            {
                // Load mode wraps the whole relabel-and-rewrite pass and ends only after the base
                // handler has run at the end.
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "TraceID", Global.GetString(typeof(TracePropertiesTrl), "ID"));
                FastUtil.RenameCaption(table, "IsDefault", Global.GetString(typeof(TracePropertiesTrl), "Default trace"));
                FastUtil.RenameCaption(table, "IsRunning", Global.GetString(typeof(TracePropertiesTrl), "Trace status"));
                // Hide-then-insert pattern: the raw StopTime column stays hidden for the StopTime
                // getter, while a new string column holds the display text. Incrementing index
                // puts the twin right after the raw column; if StopTime is at index 4, StopTimeStr
                // goes in at 5.
                FastUtil.HideColumn(table, "StopTime");
                int index = table.Columns.IndexOf("StopTime");
                table.Columns.Insert(++index, new Quest.FastData.FastColumn("StopTimeStr", typeof(string)));
                FastUtil.RenameCaption(table, "StopTimeStr", Global.GetString(typeof(TracePropertiesTrl), "Time to stop the running trace"));
                FastUtil.RenameCaption(table, "IsRowset", Global.GetString(typeof(TracePropertiesTrl), "Rowset trace"));
                FastUtil.RenameCaption(table, "IsRollover", Global.GetString(typeof(TracePropertiesTrl), "Rollover option is enabled"));
                FastUtil.RenameCaption(table, "IsShutdownEnabled", Global.GetString(typeof(TracePropertiesTrl), "Shutdown option is enabled"));
                FastUtil.RenameCaption(table, "ProducesBlackbox", Global.GetString(typeof(TracePropertiesTrl), "Trace produces blackbox"));
                FastUtil.RenameCaption(table, "TraceFile", Global.GetString(typeof(TracePropertiesTrl), "Path of the trace file"));
                FastUtil.HideColumn(table, "TraceFileLimit");
                index = table.Columns.IndexOf("TraceFileLimit");
                table.Columns.Insert(++index, new Quest.FastData.FastColumn("TraceFileLimitStr", typeof(string)));
                FastUtil.RenameCaption(table, "TraceFileLimitStr", Global.GetString(typeof(TracePropertiesTrl), "Maximum trace file size limit"));
                // These raw columns are only handled for major version 9 and above, so their twins
                // are added only here; the row rewrite further down checks the same version.
                if (Connection.Version.Major >= 9)
                {
                    // SQL Server 2005 specific    
                    FastUtil.HideColumn(table, "MaxFiles");
                    index = table.Columns.IndexOf("MaxFiles");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("MaxFilesStr", typeof(string)));
                    FastUtil.RenameCaption(table, "MaxFilesStr", Global.GetString(typeof(TracePropertiesTrl), "Maximum number of rollover files"));
                    FastUtil.HideColumn(table, "BufferCount");
                    index = table.Columns.IndexOf("BufferCount");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("BufferCountStr", typeof(string)));
                    FastUtil.RenameCaption(table, "BufferCountStr", Global.GetString(typeof(TracePropertiesTrl), "Number of in-memory buffers used by the trace"));
                    FastUtil.HideColumn(table, "BufferSize");
                    index = table.Columns.IndexOf("BufferSize");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("BufferSizeStr", typeof(string)));
                    FastUtil.RenameCaption(table, "BufferSizeStr", Global.GetString(typeof(TracePropertiesTrl), "Size of each buffer"));
                    FastUtil.HideColumn(table, "StartTime");
                    index = table.Columns.IndexOf("StartTime");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("StartTimeStr", typeof(string)));
                    FastUtil.RenameCaption(table, "StartTimeStr", Global.GetString(typeof(TracePropertiesTrl), "Trace start time"));
                    FastUtil.HideColumn(table, "LastEventTime");
                    index = table.Columns.IndexOf("LastEventTime");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("LastEventTimeStr", typeof(string)));
                    FastUtil.RenameCaption(table, "LastEventTimeStr", Global.GetString(typeof(TracePropertiesTrl), "Time the last event fired"));
                    FastUtil.RenameCaption(table, "TotalEventCount", Global.GetString(typeof(TracePropertiesTrl), "Total number of events that occurred"));
                    FastUtil.RenameCaption(table, "DroppedEventCount", Global.GetString(typeof(TracePropertiesTrl), "Total number of events dropped"));
                    FastUtil.HideColumn(table, "LastTraceFilePosition");
                    index = table.Columns.IndexOf("LastTraceFilePosition");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("LastTraceFilePositionStr", typeof(string)));
                    FastUtil.RenameCaption(table, "LastTraceFilePositionStr", Global.GetString(typeof(TracePropertiesTrl), "Last trace file position"));
                    FastUtil.HideColumn(table, "TraceReaderSessionID");
                    index = table.Columns.IndexOf("TraceReaderSessionID");
                    table.Columns.Insert(++index, new Quest.FastData.FastColumn("TraceReaderSessionIDStr", typeof(string)));
                    FastUtil.RenameCaption(table, "TraceReaderSessionIDStr", Global.GetString(typeof(TracePropertiesTrl), "Rowset trace reader session ID"));
                }

                // Only row 0 is read; every value below is either converted in place or copied
                // into its twin column.
                FastRow row = table.Rows[0];

                // Flag columns arrive as strings. "1" becomes localizedTrue and anything else
                // becomes localizedFalse. The getters later compare against localizedTrue, so they
                // read these rewritten values.
                row["IsRowset"] = ((string)row["IsRowset"]).Equals("1") ? localizedTrue : localizedFalse;
                row["IsRollover"] = ((string)row["IsRollover"]).Equals("1") ? localizedTrue : localizedFalse;
                row["IsShutdownEnabled"] = ((string)row["IsShutdownEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["ProducesBlackbox"] = ((string)row["ProducesBlackbox"]).Equals("1") ? localizedTrue : localizedFalse;

                // IsRunning uses its own Running/Stopped text, and the IsRunning getter compares
                // against the same localized Running string.
                row["IsRunning"] = ((string)row["IsRunning"]).Equals("1") ? Global.GetString(typeof(TracePropertiesTrl), "Running") : Global.GetString(typeof(TracePropertiesTrl), "Stopped");

                // The cast requires StopTime to hold a DateTime. The value 1899-12-31 is shown as
                // Not set; any other date is formatted through DateTime.ToString with the current
                // culture.
                DateTime stopTime = (DateTime)row["StopTime"];
                row["StopTimeStr"] = stopTime.Equals(new DateTime(1899, 12, 31)) ? Global.GetString(typeof(TracePropertiesTrl), "Not set") : stopTime.ToString();

                // An empty trace file path is replaced by localizedNA, which the TraceFile getter
                // turns back into an empty string.
                row["TraceFile"] = ((string)row["TraceFile"]).Equals(string.Empty) ? localizedNA : (string)row["TraceFile"];

                // ReadLongIntField falls back to -1, which is shown as N/A. Any other limit goes
                // through the "{0} MB" resource, so 50 becomes "50 MB".
                long limit = DoeUtils.ReadLongIntField(row["TraceFileLimit"], -1);
                row["TraceFileLimitStr"] = limit.Equals(-1) ? localizedNA : Global.GetString(typeof(TracePropertiesTrl), "{0} MB", limit);

                if (Connection.Version.Major >= 9)
                {
                    // SQL Server 2005
                    row["IsDefault"] = ((string)row["IsDefault"]).Equals("1") ? localizedTrue : localizedFalse;

                    // ReadIntField falls back to -1, which is shown as Not set; the MaxFiles
                    // getter also reports -1 for a value that is not an int.
                    int maxFiles = row.ReadIntField("MaxFiles", -1);
                    row["MaxFilesStr"] = maxFiles.Equals(-1) ? Global.GetString(typeof(TracePropertiesTrl), "Not set") : maxFiles.ToString();

                    int bufferCount = row.ReadIntField("BufferCount", -1);
                    // A -1 buffer count is shown as N/A rather than as a number.
                    row["BufferCountStr"] = bufferCount.Equals(-1) ? localizedNA : bufferCount.ToString();

                    // BufferSize is formatted through the "{0} KB" resource, so a value of 1024
                    // reads "1024 KB".
                    row["BufferSizeStr"] = Global.GetString(typeof(TracePropertiesTrl), "{0} KB", row.ReadIntField("BufferSize", -1));

                    // For the start and last-event times, 1899-12-31 becomes an empty string
                    // rather than the Not set text used for StopTime.
                    DateTime startTime = (DateTime)row["StartTime"];
                    row["StartTimeStr"] = startTime.Equals(new DateTime(1899, 12, 31)) ? string.Empty : startTime.ToString();

                    DateTime lastEventTime = (DateTime)row["LastEventTime"];
                    row["LastEventTimeStr"] = lastEventTime.Equals(new DateTime(1899, 12, 31)) ? string.Empty : lastEventTime.ToString();

                    long lastTraceFilePosition = DoeUtils.ReadLongIntField(row["LastTraceFilePosition"], -1);
                    // The -1 fallback shows as N/A here and for the reader session id below.
                    row["LastTraceFilePositionStr"] = lastTraceFilePosition.Equals(-1) ? localizedNA : lastTraceFilePosition.ToString();

                    int traceReaderSessionId = row.ReadIntField("TraceReaderSessionID", -1);
                    row["TraceReaderSessionIDStr"] = traceReaderSessionId.Equals(-1) ? localizedNA : traceReaderSessionId.ToString();
                }

                // The base handler runs after all twin columns are filled and before load mode
                // ends.
                base.QueryDone_EventHandler(sender, e);
                table.EndLoadData();
            }
        }

        /// <summary>
        /// Each getter fills properties on first use through getProperties and then reads the named
        /// column; this cast expects TraceID to hold an int.
        /// </summary>
        public int ID
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (int)properties["TraceID"];
            }
        }

        /// <summary>
        /// Returns false without querying when the major version is below 9; otherwise true only
        /// when the stored text equals localizedTrue.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return ((string)properties["IsDefault"]).Equals(localizedTrue);
                }

                return false;
            }
        }

        /// <summary>
        /// True only when the stored text matches the localized Running string that
        /// QueryDone_EventHandler writes for "1".
        /// </summary>
        public bool IsRunning
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["IsRunning"]).Equals(Global.GetString(typeof(TracePropertiesTrl), "Running"));
            }
        }

        /// <summary>
        /// Returns the raw DateTime, including 1899-12-31 when the display shows Not set.
        /// </summary>
        public DateTime StopTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (DateTime)properties["StopTime"];
            }
        }

        /// <summary>
        /// Decodes the display text back to a bool: only localizedTrue gives true.
        /// </summary>
        public bool IsRowset
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["IsRowset"]).Equals(localizedTrue);
            }
        }

        public bool IsRollover
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["IsRollover"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Below major version 9, -1 is returned without reading properties.
        /// </summary>
        public int MaxFiles
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    // A NULL in MaxFiles gives -1, matching the "Not set" shown by the display path.
                    object maxFiles = properties["MaxFiles"];
                    return maxFiles is int ? (int)maxFiles : -1;
                }

                return -1;
            }
        }

        public bool IsShutdownEnabled
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["IsShutdownEnabled"]).Equals(localizedTrue);
            }
        }

        public bool ProducesBlackbox
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["ProducesBlackbox"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Like the other version-gated getters, this returns -1 below major version 9 and
        /// otherwise casts the raw column directly, so the column must hold an int.
        /// </summary>
        public int BufferCount
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (int)properties["BufferCount"];
                }

                return -1;
            }
        }

        public int BufferSize
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (int)properties["BufferSize"];
                }

                return -1;
            }
        }

        /// <summary>
        /// Below major version 9, the 1899-12-31 date is returned, the same value the display
        /// treats as unset.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (DateTime)properties["StartTime"];
                }

                return new DateTime(1899, 12, 31);
            }
        }

        public DateTime LastEventTime
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (DateTime)properties["LastEventTime"];
                }

                return new DateTime(1899, 12, 31);
            }
        }

        /// <summary>
        /// TotalEventCount is read as a long, while DroppedEventCount below is read as an int.
        /// </summary>
        public long TotalEventCount
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (long)properties["TotalEventCount"];
                }

                return -1;
            }
        }

        public int DroppedEventCount
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (int)properties["DroppedEventCount"];
                }

                return -1;
            }
        }

        /// <summary>
        /// Maps the localizedNA placeholder back to an empty string and returns any real path
        /// unchanged.
        /// </summary>
        public string TraceFile
        {
            get
            {
                if (properties == null)
                    getProperties();

                if (!((string)properties["TraceFile"]).Equals(localizedNA))
                    return (string)properties["TraceFile"];

                return string.Empty;
            }
        }

        /// <summary>
        /// The display reads TraceFileLimit on every version, but this getter returns -1 below
        /// major version 9 and otherwise expects a long.
        /// </summary>
        public long TraceFileLimit
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (long)properties["TraceFileLimit"];
                }

                return -1;
            }
        }

        public long LastTraceFilePosition
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (long)properties["LastTraceFilePosition"];
                }

                return -1;
            }
        }

        public int TraceReaderSessionID
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();

                    return (int)properties["TraceReaderSessionID"];
                }

                return -1;
            }
        }

        /// <summary>
        /// Creates the control.
        /// </summary>
        /// <param name="trl">The Trl.</param>
        /// <param name="oldControl">The old control.</param>
        /// <returns>The control.</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Reuses oldControl when CheckControl accepts it. Categories and fields are cleared
            // and rebuilt on each call, so nothing carries over from a previous layout.
            BasePropertyViewControl view = BasePropertyViewControl.CheckControl(trl, oldControl);

            view.Categories.Clear();
            view.Fields.Clear();

            // Categories appear in the order added: General, File Traces, then Rowset Traces on
            // major version 9 and above.
            VerticalGridCategory generalCategory = view.Categories.Add(Global.GetString(typeof(TracePropertiesTrl), "General"));
            VerticalGridCategory fileCategory = view.Categories.Add(Global.GetString(typeof(TracePropertiesTrl), "File Traces"));
            VerticalGridCategory rowsetCategory = null;
            if (trl.Connection.Version.Major >= 9)
            {
                // SQL Server 2005
                rowsetCategory = view.Categories.Add(Global.GetString(typeof(TracePropertiesTrl), "Rowset Traces"));
            }

            // Only the fields listed below are given an explicit category; General is set as the
            // default.
            view.DefaultCategory = generalCategory;

            // Field names match the columns the QueryDone handler produces, including the string
            // twins rather than the hidden raw columns.
            view.Fields.Add("TraceFile", fileCategory);
            view.Fields.Add("TraceFileLimitStr", fileCategory);
            view.Fields.Add("LastTraceFilePositionStr", fileCategory);

            if (trl.Connection.Version.Major >= 9)
            {
                // SQL Server 2005
                view.Fields.Add("TraceReaderSessionIDStr", rowsetCategory);
            }

            // The trl is attached only after the layout has been built.
            view.Trl = trl;
            return view;
        }

        /// <summary>
        /// The init.
        /// </summary>
        public static void Init()
        {
            // Builds the shared query with TraceProperties2005 registered for SqlServer "9.0",
            // then adds TraceProperties2K for "8.0". This has to run before any instance is
            // constructed.
            tracePropertiesSql = new Sql(typeof(TracePropertiesTrl), "ListTraceProperties", "List Trace Properties", TraceProperties2005, "SqlServer", "9.0");
            tracePropertiesSql.Add(TraceProperties2K, "SqlServer", "8.0");
        }
    }
}
