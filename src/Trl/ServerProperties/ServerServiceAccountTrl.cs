/*
 * Loads the service account properties of a server through one query with variants for versions
 * 8.0 and 9.0, wrapping the result in a live cache. Instances are created only through GetTrl,
 * which resolves the location from a base trl using the typed helper and reaches the private
 * constructor through CreateTrl. Init must run first, because the constructor copies the static
 * Sql.
 */
namespace Quest.Toad.SqlServer.Trl.ServerProperties {
    using Quest.Toad.Cache;
    using Quest.Toad.Db;
    using Quest.Toad.Trl;

    /// <summary>
    /// This class provides read and write functionality specific to the Server's Service Account page.
    /// </summary>
    public sealed class ServerServiceAccountTrl : SqlTrl, IBaseTrlCreator<ServerServiceAccountTrl> {
        private static Sql _serverServiceAccountPropsSql;

        #region Overrides of Base members

        protected override object EncapsulateData(object data) { return new DBObjectLiveCache(this, data); }

        /// <summary>
        /// Returns a specific server's service account.
        /// </summary>
        /// <param name="baseTrl"></param>
        /// <returns></returns>
        public static ServerServiceAccountTrl GetTrl(ITrl baseTrl) {
            // The helper works out the location for the ServerServiceAccount object type from the
            // base trl and passes it to CreateTrl to build the instance.
            return TrlHelperWTrlType<ServerServiceAccountTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.ServerServiceAccount,
                new TrlHelperWTrlType<ServerServiceAccountTrl>.BaseTrlCreateDelegate(CreateTrl));
        }

        private static ServerServiceAccountTrl CreateTrl(string sURI, IConnection iconnection) {
            var trl = new ServerServiceAccountTrl(sURI, iconnection);
            return trl;
        }

        #region Constructors
        /// <summary>
        /// The constructor is private, so construction goes through GetTrl. No Parameters are
        /// assigned, unlike the list trls that pass a database or login name.
        /// </summary>
        private ServerServiceAccountTrl(string trl, IConnection conn) : base(trl, conn) {
            Sql = _serverServiceAccountPropsSql;
        }

        #endregion

        public static void Init() {
            _serverServiceAccountPropsSql = new Sql(typeof(ServerServiceAccountTrl), "ServerServiceAccount", "Server Service Account Properties",
                Query.ServerProperties.ServerServiceAccount2K, "SqlServer", "8.0");
            _serverServiceAccountPropsSql.Add(Query.ServerProperties.ServerServiceAccount2005, "SqlServer", "9.0");
        }
        #endregion
    }
}
