/*
 * Represents one SQL Server trace as a browser node. The location's schema part carries the trace
 * id, and that id becomes the node name. The running, file, shutdown and default values either
 * come from a constructor or are read by GenerateData through the static query that Init
 * registers. The icon, comment, data child node and column list are derived from those four
 * values. Init must run before data is generated, because traceSql stays null until then.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data;
using System.Text;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Activity;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Trl.Traces
{
    public sealed class TraceTrl :
        LhsObjectTrl, ITrlDrop, ITrlComment, ITrlColumnList, ITrlActionOption
    {
        /// <summary>
        /// Shared by all instances and assigned only in Init. It holds query variants registered
        /// for versions 9.0 and 8.0.
        /// </summary>
        static Sql traceSql;
        /// <summary>
        /// One options object per node, returned for every action name by ActionOptions.
        /// </summary>
        TraceStartOptions startOptions = new TraceStartOptions();

        public TraceTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Parser.Schema carries the trace id (see GetTrlLocation), so the node is named by
            // that id.
            this.Name = Parser.Schema;
        }
        public TraceTrl(string trl, IConnection conn, bool isRunning, string traceFile,
            bool isShutdown, bool isDefault)
            : this(trl, conn)
        {
            // Hands the four values the caller already has to CacheData. GenerateData is the path
            // that queries them from the server instead.
            CacheData(new TraceTrlData
                                {
                                    IsRunning = isRunning,
                                    TraceFile = traceFile,
                                    IsShutdown = isShutdown,
                                    IsDefault = isDefault
                                });
        }
        protected override object GenerateData
        {
            get
            {
                using (new Busy())
                {
                    TraceTrlData ret = new TraceTrlData();

                    // The trace id is passed as the single query argument, and traceSql must
                    // already have been set by Init.
                    using (IDataReader reader = Connection.Query(traceSql.String(Connection),
                            Name))
                    {
                        // Only the first row is read. If no row comes back, both flags stay false
                        // and TraceFile stays null, so TraceFileFull is null and no data child or
                        // columns appear.
                        if (reader.Read())
                        {
                            // Columns are read by position and cast directly. The query must
                            // therefore return the running, file, shutdown and default values in
                            // exactly this order, with non-null values in the bool columns.
                            ret.IsRunning = (bool)reader[0];
                            ret.TraceFile = (string)reader[1];
                            ret.IsShutdown = (bool)reader[2];
                            ret.IsDefault = (bool)reader[3];
                        }
                    }

                    return ret;
                }
            }
        }
        public override bool InSchema
        {
            get
            {
                return false;
            }
        }
        [Serializable]
        internal sealed class TraceTrlData
        {
            public bool IsRunning;
            public string TraceFile;
            public bool IsShutdown;
            public bool IsDefault;
        }
        internal TraceTrlData InternalData
        {
            get
            {
                return (TraceTrlData)Data;
            }
        }
        protected override int GetImageIndex()
        {
            TraceTrlData data = InternalData;
            // The default flag picks the overlay and the running flag picks the base image, and
            // both are combined into one composite index.
            int secondImage = data.IsDefault ? 654 : 653;
            int image = CompositeImageManager.CompositeImageIndex(
                data.IsRunning ? 493 : 356, secondImage);
            return image;
        }
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trls = new TrlCollection();

            trls.Add(new TracePropertiesTrl(Location + "/PROPERTIES", Connection));
            trls.Add(new TraceEventsTrl(Location + "/TRACEVENTS", Connection));
            // The data child is added only when there is a trace file to read.
            string traceFileFull = TraceFileFull;
            if (!string.IsNullOrEmpty(traceFileFull))
            {
                trls.Add(TraceDataTrl.GetTrl(Connection, Parser.Schema, traceFileFull));
            }

            return trls;
        }
        public override string Description
        {
            get
            {
                // Produces the localized word for Trace followed by the trace id. The setter below
                // discards assignments, since the text is always derived.
                return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Trace"), Name);
            }
            set
            {
                // ignore
            }
        }
        public bool PossiblyAudit
        {
            get
            {
                bool isAudit = false;
                if (InternalData.TraceFile != null)
                {
                    // Only the part after the last backslash is tested. For example,
                    // "D:\Logs\audittrace_01" gives true when IsShutdown is true and false when it
                    // is false.
                    string[] parts = InternalData.TraceFile.Split('\\');
                    string lastpart = parts[parts.Length - 1];
                    isAudit = InternalData.IsShutdown & lastpart.StartsWith("audittrace");
                }
                return isAudit;
            }
        }
        public string TraceFileFull
        {
            get
            {
                // On major version 8 or lower ".trc" is appended, so version 8 with "C:\T\mytrace"
                // gives "C:\T\mytrace.trc". A null or empty value is returned unchanged.
                string traceFile = (Connection.Version.Major > 8 || string.IsNullOrEmpty(InternalData.TraceFile)) ?
                    InternalData.TraceFile : InternalData.TraceFile + ".trc";
                return traceFile;
            }
        }
        #region ITrlDrop Members
        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder sb = new StringBuilder();
            // Version 9 and later use the sys schema of master, while older servers use dbo. The
            // options argument is not used.
            string sp = Connection.Version.Major >= 9 ?
                    "EXEC master.sys.sp_trace_setstatus " + Parser.Schema :
                    "EXEC master.dbo.sp_trace_setstatus " + Parser.Schema;
            // Status 0 stops the trace and status 2 then closes it and deletes its definition. A
            // running trace must be stopped before it can be closed, so the order matters.
            sb.AppendLine(sp + ", 0;");
            sb.AppendLine(sp + ", 2;");
            sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);

            return sb.ToString();
        }

        /// <summary>
        /// Returns null because dropping a trace involves no further objects.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            // No extra trl, such as table.
            return null;
        }
        #endregion
        public string Comment
        {
            get
            {
                // The text is built once and then served from the base cache.
                if (!HasCachedComment)
                {
                    TraceTrlData data = InternalData;
                    string comment = data.TraceFile;
                    // A default trace is labelled only as default, even if it would also match
                    // PossiblyAudit.
                    if (data.IsDefault)
                    {
                        comment += Global.GetString(typeof(TraceTrl), ", default");
                    }
                    else if (PossiblyAudit)
                    {
                        comment += Global.GetString(typeof(TraceTrl), ", C2 audit");
                    }
                    CachedComment = comment;
                }
                return CachedComment;
            }
        }

        public TrlCollection GetColumnTrls()
        {
            TrlCollection coll = null;

            string traceFileFull = TraceFileFull;
            // With no trace file, an empty collection is returned rather than null.
            if (string.IsNullOrEmpty(traceFileFull))
            {
                coll = new TrlCollection();
            }
            else
            {
                FastTable ft = TraceDataTrl.GetTrl(Connection, Parser.Schema, traceFileFull).FastTable;
                var ft_columns = ft.Columns;
                // Each column of the trace data table becomes a column node. Its location is this
                // trace's location with the column name as the database object.
                var columns = ft_columns.Select(
                    fastColumn => new TraceDataColumnTrl(new TrlParser(Location) {DatabaseObject = fastColumn.ColumnName}.ToString(), Connection, fastColumn));
                coll = new TrlCollection(columns.ToArray()); 
            }
            return coll;
        }

        public static void Init()
        {
            // Registers the 9.0 query first and then adds the 8.0 variant.
            // traceSql.String(Connection) in GenerateData picks the text for the connection.
            traceSql = new Sql(typeof(TraceTrl), 
                "TraceData", "Get additional trace data",
                Quest.Toad.SqlServer.Query.Traces.TraceData2005, "SqlServer", "9.0");
            traceSql.Add(Quest.Toad.SqlServer.Query.Traces.TraceData2K, "SqlServer", "8.0");
        }

        public static string GetTrlLocation(IConnection conn, string sTraceId)
        {
            // Builds a TRACE location under the connection's type trl, with the trace id in the
            // schema slot. The constructor later reads that slot back as the name.
            return new TrlParser(conn.TypeTrl)
            {
                Type = "TRACE",
                Schema = sTraceId,
            }.Trl;
        }

        public static TraceTrl GetTrl(IConnection conn, string sTraceId)
        {
            return new TraceTrl(GetTrlLocation(conn, sTraceId), conn);
        }

        #region ITrlActionOption Members

        /// <summary>
        /// actionName is ignored. Every action gets the same startOptions object, so changes made
        /// for one action carry over to the next.
        /// </summary>
        public object ActionOptions(string actionName)
        {
            return startOptions;
        }

        #endregion
    }
}
