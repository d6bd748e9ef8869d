using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Traces
{
    /// <summary>
    /// TRL to hold a list of existing traces
    /// </summary>
    public sealed class TraceListTrl : SSFilteredSqlTrl, ITrlExtraColumnsAvailable, ITrlImages, ITrlType, ITrlHelpTopic
    {
        /// <summary>
        /// Shared by every instance and only assigned in Init, so Init must run before any
        /// TraceListTrl is constructed or Sql will be null.
        /// </summary>
        private static Sql traceListSql;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        public TraceListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Sql = traceListSql;
        }

        /// <summary>
        /// Retrieve the localized name for "Traces"
        /// </summary>
        public override string Name { get { return Strings.GetLocalizedName("Traces"); } }

        /// <summary>
        /// Build a cache from this object if necessary
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        /// <summary>
        /// Create a <see cref="TraceTrl"/> from a row in this TRL's internal list
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected override ITrl CreateTrl(FastRow row)
        {
            // The trace id goes into the Schema slot of the locator; a missing or null TraceID
            // field becomes "-1".
            var p = new TrlParser(this){Schema=DoeUtils.ReadIntField(row, "TraceID", -1).ToString()};
            // These casts throw if the query returns null for any of the four flags or the file,
            // so the query must always supply them.
            var trl = new TraceTrl(p.Trl, Connection, (bool)row["IsRunning"], (string)(row["TraceFile"]), (bool)(row["IsShutdown"]), (bool)(row["IsDefault"]));
            return trl;
        }

        /// <summary>
        /// Filter string to use
        /// </summary>
        protected override string FilterString{get{return "WHERE";}}

        /// <summary>
        /// Get a list of possible extra columns to add to the trace list.  Since these columns only apply to certain server versions,
        /// we have to make this list dependent upon the server.
        /// </summary>
        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                var extras = new List<TrlExtraColumn>();
                // The start and last-event columns are offered only from major version 9 on,
                // matching the 9.0 query registered in Init.
                if(Connection.Version.Major >= 9)
                {
                    extras.Add(new SimpleExtraColumn(Global.GetString(typeof(TraceListTrl), "Trace Started"), "start_time"));
                    extras.Add(new SimpleExtraColumn(Global.GetString(typeof(TraceListTrl), "Last Event Fired"), "last_event_time"));
                }

                return extras;
            }
        }

        #region implementation of ITrlImages
        /// <summary>
        /// The index of the image in the list of Form.ImageList to display when this TRL is any state other than 'selected'
        /// </summary>
        public int ImageIndex{ get { return 653;}}

        /// <summary>
        /// The index of the image to display when this TRL is 'selected'
        /// </summary>
        public int SelectedImageIndex{get{return ImageIndex;}}

        /// <summary>
        /// The index of the overlay image to display in the top left corner
        /// </summary>
        public int StateImageIndex{get{return -1;}}

        #endregion

        #region implementation of ITrlType
        /// <summary>
        /// Indicates whether this TRL is included in the database TRL.  See <see cref="ITrlType"/> for details.
        /// </summary>
        public bool InSchema{ get { return false;}}

        /// <summary>
        /// Retrieve the localized description of the parent folder in which this TRL type appears
        /// </summary>
        public string ParentDescription{ get { return Strings.GetLocalizedName("Management");}}

        /// <summary>
        /// Indicates the name of the subfolder in which this TRL should appear.  Null indicates it should be a direct descendant of the parent folder
        /// </summary>
        public string SubFolder{ get { return null;}}
        #endregion

        public string HelpTopic { get { return @"Database_Browser\Object_Explorer.htm"; } }
        public string HelpFile { get { return "Toad.chm"; } }

        /// <summary>
        /// Initialize the <see cref="Sql"/> queries
        /// </summary>
        public static void Init()
        {
            // The 8.0 query is the base; Add registers the 9.0 variant, so servers at version 9
            // and later use TraceList2005.
            traceListSql = new Sql(typeof (TraceListTrl), "ListTraces", "List SQL Server Traces", Query.Traces.TraceList2K, "SqlServer", "8.0");
            traceListSql.Add(Query.Traces.TraceList2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// Get the locator for a trace list TRL
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string GetTrlLocation(IConnection connection)
        {
            // Only the Type is changed on the connection's type locator, so every trace list for
            // one connection resolves to the same locator.
            var parser = new TrlParser(connection.TypeTrl) { Type = "TRACE" };
            return parser.Trl;
        }

        /// <summary>
        /// Create a trace list TRL
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static TraceListTrl GetTrl(IConnection connection)
        {
            return new TraceListTrl(GetTrlLocation(connection), connection);
        }
    }
}
