using System;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Query.SqlServerLogs;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Databases;

namespace Quest.Toad.SqlServer.Trl.SqlServerLogs {
    /// <summary>
    /// Represents single SqlServer error log
    /// </summary>
    public sealed class SqlServerLogTrl : LhsObjectTrl, ICloneable {
        #region private member fields
        private int _logNo = -1;

        private DateTime logCreate;
        private int logSizeInBytes;
        private String name = null;
        #endregion private member fields
        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trl">TRL</param>
        /// <param name="conn">connection</param>
        public SqlServerLogTrl( string trl, IConnection conn ) : base( trl, conn ) {
            // The log number is carried in the Schema part of the location. If it cannot be parsed
            // it becomes -1, and 0 means the current log.
            _logNo = DoeUtils.ConvertToInt( this.Parser.Schema, -1 );
        }
        #endregion constructors
        #region public member properties
        /// <summary>
        /// Log number
        /// </summary>
        public int LogNo {
            get {
                return _logNo;
            }
        }

        /// <summary>
        /// Log creation date/time
        /// </summary>
        public DateTime LogCreate {
            get {
                return logCreate;
            }
            set {
                logCreate = value;
            }
        }

        /// <summary>
        /// Size of the log in bytes
        /// </summary>
        public int LogSizeInBytes {
            get {
                return logSizeInBytes;
            }
            set {
                logSizeInBytes = value;
            }
        }

        /// <summary>
        /// Name of the log.
        /// </summary>
        public override string Name {
            get {
                // An explicitly set name wins. Otherwise the name is built each time from the log
                // number and creation date, for example "Archive #3 - 5/1/2010 10:00:00 AM".
                return name ?? prepareLocalName();
            }
            set {
                name = value;
            }
        }

        public override bool InSchema {
            get {
                return false;
            }
        }
        #endregion public member properties

        private string prepareLocalName() {
            string name = "";
            if ( LogNo == 0 ) {
                name = Global.GetString( typeof( SqlServerLogTrl ), "Current - {0}", LogCreate.ToString( "G" ) );
            } else {
                name = Global.GetString( typeof( SqlServerLogTrl ), "Archive #{0} - {1}", LogNo.ToString(), LogCreate.ToString( "G" ) );
            }
            return name;
        }

        /// <summary>
        /// The only child is the data node for this same location.
        /// </summary>
        protected override TrlCollection GetListOfTrls() {
            TrlCollection trls = new TrlCollection();
            trls.Add( SqlServerLogDataTrl.CreateTrl( this.Location, this.Connection ) );
            return trls;
        }

        /// <summary>
        /// Creates a new instance of SqlServerLogDataTrl for this SqlServerLogTrl
        /// </summary>
        /// <returns>created SqlServerLogDataTrl</returns>
        public SqlServerLogDataTrl CreateSqlServerLogDataTrl() {
            return SqlServerLogDataTrl.GetSqlServerLogDataTrl( this.Connection, LogNo );
        }

        public override TrlCollection GetTrls() {
            return this.GetListOfTrls();
        }

        protected override int GetImageIndex() {
            return 128;
        }

        /// <summary>
        /// Wraps the data from trl to cache.
        /// </summary>
        /// <param name="data">the data to be wrapped -- typically a FastTable</param>
        /// <returns>wrapped data</returns>
        protected override object EncapsulateData( object data ) {
            return new SqlServerLogCache( this, data );
        }

        public override string Description {
            get {
                return Strings.GetLocalizedName( "{0} {1}", Strings.GetLocalizedName( "SQL Server Log" ), Name );
            }
            // The setter is empty on purpose, because the description is always derived from Name.
            set {
            }
        }

        #region -   Cloneable    -
        object ICloneable.Clone() {
            // The log number is not copied here. It is parsed again from Location, and an
            // explicitly set Name is not carried over.
            return new SqlServerLogTrl( Location, Connection ) { LogCreate = this.LogCreate, LogSizeInBytes = this.LogSizeInBytes };
        }
        #endregion -   Cloneable    -

        #region public static methods
        /// <summary>
        /// Creates location string for SqlServerLogTrlObj with given parameters
        /// </summary>
        /// <param name="connection">connection</param>
        /// <param name="logNo">ordinal number of log</param>
        /// <returns>created location string for SqlServerLogTrlObj</returns>
        public static string GetSqlServerLogTrlLocation( IConnection connection, int logNo ) {
            // A null connection gives an empty location and the factory below returns null instead
            // of throwing.
            if ( connection == null ) {
                return string.Empty;
            } else {
                return new TrlParser( connection.TypeTrl ) {
                    Type = "SQLSERVERERRORLOG",
                    Schema = logNo.ToString()
                }.Trl;
            }
        }

        /// <summary>
        /// Creates SqlServerLogTrlObj with given parameters
        /// </summary>
        /// <param name="connection">connection</param>
        /// <param name="logNo">ordinal number of log</param>
        /// <returns>created SqlServerLogTrlObj</returns>
        public static SqlServerLogTrl GetSqlServerLogTrl( IConnection connection, int logNo ) {
            if ( connection != null ) {
                return new SqlServerLogTrl( GetSqlServerLogTrlLocation( connection, logNo ), connection );
            }
            return null;
        }
        #endregion public static methods
    }

    /// <summary>
    /// Represents list of SqlServer error logs.
    /// </summary>
    public sealed class SqlServerLogListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType {
        #region private static Sql object
        //object that holds query for getting information
        private static readonly Sql sqlServerLogListSql = new Sql( typeof(SqlServerLogListTrl), "SqlServerErrorLogList", "SQL Server error log list" );
        #endregion private static Sql object

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trl">TRL</param>
        /// <param name="conn">connection</param>
        public SqlServerLogListTrl( string trl, IConnection conn ) : base( trl, conn ) {
            // The list query takes no parameters and range fetching is turned off.
            Sql = sqlServerLogListSql;
            Parameters = null;
            SupportRangeAvailable = false;
        }
        #endregion constructors
        #region TRl properties
        public override string Description {
            get {
                if ( Parser == null || Parser.Schema == null ) {
                    return base.Description;
                }

                return Global.GetString( typeof( SqlServerLogListTrl ), "{0} {1}", Name, Parser.Schema );
            }
            set {
                base.Description = value;
            }
        }

        /// <summary>
        /// Wraps the data from trl to cache.
        /// </summary>
        /// <param name="data">the data to be wrapped -- typically a FastTable</param>
        /// <returns>wrapped data</returns>
        protected override object EncapsulateData( object data ) {
            return new SqlServerListCache( this, data );
        }

        /// <summary>
        /// Creates a List Item Object from current record in FastTable.
        /// </summary>
        /// <param name="row">FastRow.</param>
        /// <returns>an instance of SqlServerLogTrl for the current record in FastTable.</returns>
        protected override ITrl CreateTrl( FastRow row ) {
            // A missing ArchiveNo gives log number -1 and a missing LogSize gives 0. CreateDate is
            // cast directly, so a null there throws.
            SqlServerLogTrl retVal = SqlServerLogTrl.GetSqlServerLogTrl( this.Connection, DoeUtils.ReadIntField( row, "ArchiveNo", -1 ) );
            if ( retVal != null ) {
                retVal.LogCreate = (DateTime)row["CreateDate"];
                retVal.LogSizeInBytes = DoeUtils.ReadIntField( row, "LogSize", 0 );
            }
            return retVal;
        }
        #endregion TRL properties

        #region ITrlImages

        public int ImageIndex {
            get {
                return 128;
            }
        }

        public int SelectedImageIndex {
            get {
                return this.ImageIndex;
            }
        }

        public int StateImageIndex {
            get {
                return -1;
            }
        }
        #endregion ITrlImages

        #region ITrl

        public bool InSchema {
            get {
                return false;
            }
        }

        public string ParentDescription {
            get {
                return Strings.GetLocalizedName( "Management" );
            }
        }

        public string SubFolder {
            get {
                return null;
            }
        }

        #endregion ITrl

        #region ITrlHelpTopic

        public string HelpTopic {
            get {
                return @"Database_Browser\Object_Explorer.htm";
            }
        }

        public string HelpFile {
            get {
                return @"Toad.chm";
            }
        }
        #endregion ITrlHelpTopic
        
        #region ITrlType

        public override string Name {
            get {
                return Strings.GetLocalizedName("SQL Server Logs");
            }
        }
        #endregion ITrlType

        // initialize Trl
        public static void Init() {
            // Nothing is registered for Azure, so this list applies only to SQL Server 2000 and
            // later.
            sqlServerLogListSql.Add( Query.SqlServerLogs.SqlServerLogs.SqlServerLogList2K, SupportedDatabaseTypes.SqlServer, "8.0" );
            sqlServerLogListSql.Add( Query.SqlServerLogs.SqlServerLogs.SqlServerLogList2005, SupportedDatabaseTypes.SqlServer, "9.0" );
        }

        #region ITrlFiltered
        /// <summary>
        /// Gets the filtered object information type used by the data node.
        /// </summary>
        public override Type FilterInfoType {
            get {
                return typeof( SimpleFilterInfo );
            }
        }
        #endregion ITrlFiltered

        #region public static methods
        /// <summary>
        /// Returns location string for SqlServerLogListTrlObj with given parameters
        /// </summary>
        /// <param name="connection">connection</param>
        /// <returns>created location string for SqlServerLogListTrlObj</returns>
        public static string GetSqlServerLogListTrlLocation( IConnection connection ) {
            if ( connection == null ) {
                return string.Empty;
            } else {
                return new TrlParser( connection.TypeTrl ) {
                    Type = "SQLSERVERERRORLOG"
                }.Trl;
            }
        }

        /// <summary>
        /// Creates SqlServerLogListTrlObj with given parameters
        /// </summary>
        /// <param name="connection">connection</param>
        /// <returns>created SqlServerLogListTrlObj</returns>
        public static SqlServerLogListTrl GetSqlServerLogListTrl( IConnection connection ) {
            if ( connection != null ) {
                return new SqlServerLogListTrl( GetSqlServerLogListTrlLocation( connection ), connection );
            }
            return null;
        }
        #endregion public static methods

    }
}
