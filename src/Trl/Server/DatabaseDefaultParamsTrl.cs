/*
 * Reads a SQL Server instance's default data and log paths from the first row of one query result.
 * The shared Sql object exists from type load, but Init adds the query, tagged SqlServer 8.0, and
 * the two getters each read one column of that row and fall back to an empty string.
 */
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Server {
    internal sealed class DatabaseDefaultParamsTrl : SqlTrl {
        public DatabaseDefaultParamsTrl( string trl, IConnection conn ) : base( trl, conn ) {
            Sql = info;
        }

        #region -   Payload   -

        // initialize Trl
        public static void Init() {
            info.Add( Query.Server.DatabaseDefaultParameters, SupportedDatabaseTypes.SqlServer, "8.0" );
        }

        private static Sql info = new Sql( typeof( DatabaseDefaultParamsTrl ), "DatabaseDefaultParameters", "Get server default data & log path" );

        protected override object EncapsulateData( object data ) {
            return base.EncapsulateData( data );
        }

        /// <summary>
        /// Column 0 of row 0 holds the data path; with no rows or a null cell the result is an
        /// empty string.
        /// </summary>
        public string DefaultDataPath {
            get {
                string defDataPath = string.Empty;
                if ( FastTable.Rows.Count > 0 ) {
                    object tmp = FastTable.Rows[0][0];
                    if ( tmp != null ) {
                        defDataPath = (string)tmp;
                    }
                }
                return defDataPath;
            }
        }

        public string DefaultLogPath {
            get {
                string defLogPath = string.Empty;
                if ( FastTable.Rows.Count > 0 ) {
                    object tmp = FastTable.Rows[0][1];
                    if ( tmp != null ) {
                        defLogPath = (string)tmp;
                    }
                }
                return defLogPath;
            }
        }

        #endregion -   Payload   -
    }
}
