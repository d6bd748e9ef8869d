/*
 * Defines two trls for the server node. ServerVersionsTrl is a SQL trl for server and operating
 * system version information. Init must run before any instance is created, because the
 * constructor copies the static Sql object; that object holds one query paired with SqlServer
 * "8.0" and another with "9.0". Instances come from the GetTrl overloads, which go through
 * TrlHelperWTrlType with the ServerVersion object type and the private CreateTrl factory.
 * ServerTrl represents the server itself: its trl has type SERVER and keeps the full instance name
 * in the schema slot, which also serves as its name, and it reports no child trls and no schema.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.ConnectionManager;
using System;

using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
    /// <summary>
    /// Sql Server version objects
    /// </summary>
    public sealed class ServerVersionsTrl : SqlTrl, IBaseTrlCreator<ServerVersionsTrl>
    {
        /// <summary>
        /// Shared by every instance; null until Init runs.
        /// </summary>
        private static Sql _serverVersionsPropsSql;
        
        /// <summary>
        /// Both overloads pass CreateTrl so the helper can construct this type through its private
        /// constructor.
        /// </summary>
        public static ServerVersionsTrl GetTrl(ObjectTrlParser objectTrlParser, Quest.Toad.Db.IConnection iconnection)
        {
            ServerVersionsTrl independentTrl = TrlHelperWTrlType<ServerVersionsTrl>.
                GetIndependentObjectTrl(objectTrlParser, iconnection, ToadObjectType.ServerVersion, CreateTrl);

            return independentTrl;
        }

        public static ServerVersionsTrl GetTrl(Quest.Toad.Trl.ITrl baseTrl)
        {
            ServerVersionsTrl independentTrl =
                TrlHelperWTrlType<ServerVersionsTrl>.GetIndependentObjectTrl(
                    baseTrl, ToadObjectType.ServerVersion, CreateTrl);

            return independentTrl;
        }

        /// <summary>
        /// Only builds a new instance from a trl location and connection.
        /// </summary>
        private static ServerVersionsTrl CreateTrl(string sURI, Quest.Toad.Db.IConnection iconnection)
        {
            ServerVersionsTrl objectStatsTrl = new ServerVersionsTrl(sURI, iconnection);
            return objectStatsTrl;
        }

        private ServerVersionsTrl(string trl, Quest.Toad.Db.IConnection conn) 
            : base(trl, conn)
        {
            // Copies the shared Sql, which is null if Init has not run yet.
            Sql = _serverVersionsPropsSql;
        }

        public static void Init()
        {
            // The version strings "8.0" and "9.0" pair each query with a SqlServer version.
            _serverVersionsPropsSql = new Sql(typeof(ServerVersionsTrl), "ServerVersions", "Server and Operating System Version Information",
                Quest.Toad.SqlServer.Query.ServerProperties.ServerVersions2K, "SqlServer",
                "8.0");
            _serverVersionsPropsSql.Add(Quest.Toad.SqlServer.Query.ServerProperties.ServerVersions2005, "SqlServer",
                "9.0");
        }
    }

    /// <summary>
    /// SqlServer server (technically not a SqlServer object)
    /// </summary>
    public sealed class ServerTrl : ObjectTrl
    {
        #region Constructors

        /// <summary>
        /// Name is taken from Parser.Schema because GetTrlLocation stores the instance name there.
        /// </summary>
        public ServerTrl(string trl, Quest.Toad.Db.IConnection conn)
            : base(trl, conn)
        {
            //Here name == schema !!!
            Name = Parser.Schema;
        }
        #endregion Constructors

        #region ObjectTrl Implementation

        /// <summary>
        /// We need to return an empty collection to avoid automatic grouping system to
        /// setup the it automatically
        /// </summary>
        /// <returns></returns>
        public override Quest.Toad.Trl.TrlCollection GetTrls()
        {
            // A new empty collection is returned on every call, so the server node lists no child
            // trls of its own.
            return new Quest.Toad.Trl.TrlCollection();
        }

        public override bool InSchema
        {
            get
            {
                // The server itself belongs to no schema.
                return false;
            }
        }


        protected override object EncapsulateData(object data)
        {
            // Loaded data is wrapped in a ServerCache tied to this trl.
            return new ServerCache(this, data);
        }

        public override string Description
        {
            get
            {
                // Built as the localized word "Server" followed by the instance name, e.g. "Server
                // MYHOST\INST".
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Server"), Parser.Schema);
            }
            set
            {
                // The setter ignores the value, since the description is always computed from the
                // parser.
                return;
            }
        }
        #endregion ObjectTrl Implementation

        #region Static Helpers

        public static string GetTrlLocation(Quest.Toad.Db.IConnection iconnection)
        {
            // Starts from the connection's TypeTrl, then sets type and schema; the ConnectOptions
            // cast throws if they are not a SqlServerConnectMediator.
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "SERVER";
            parser.Schema = ((SqlServerConnectMediator)iconnection.ConnectOptions).FullInstanceName;

            return parser.Trl;
        }

        public static Quest.Toad.Trl.ITrl GetTrl(Quest.Toad.Db.IConnection iconnection)
        {
            // A new ServerTrl is built on every call.
            return new ServerTrl(ServerTrl.GetTrlLocation(iconnection), iconnection);
        }

        #endregion Static Helpers
    }
} // namespace Quest.Toad.SqlServer.Trl
