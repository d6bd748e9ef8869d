/*
 * Reads common server facts from the first row of a single query result: edition, engine edition,
 * instance name, collation, comparison style and product version. Init registers query variants by
 * product and version. Instances come from the GetTrl overloads, which pass CreateTrl to
 * TrlHelperWTrlType for the Server object type. GetServerPropertiesCommonTrl instead constructs
 * one directly from a locator built from the connection's full instance name. Every accessor reads
 * FastTable.Rows[0], so the query must have run and returned a row before any of them is used.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
    public sealed class ServerPropertiesCommonTrl : SSSqlTrl, IBaseTrlCreator<ServerPropertiesCommonTrl>
    {
        // properties are held in fastTable but the way we read the data out doesn't need to touch the DB

        static Sql _serverPropertiesCommonPropsSql;


        public static ServerPropertiesCommonTrl GetTrl(ObjectTrlParser objectTrlParser, IConnection iconnection)
        {
            // CreateTrl is handed over as the factory, with ToadObjectType.Server as the object
            // type.
            return TrlHelperWTrlType<ServerPropertiesCommonTrl>.GetIndependentObjectTrl(objectTrlParser, iconnection, ToadObjectType.Server, CreateTrl);
        }

        public static ServerPropertiesCommonTrl GetTrl(ITrl baseTrl)
        {
            return TrlHelperWTrlType<ServerPropertiesCommonTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.Server, CreateTrl);
        }

        public static ServerPropertiesCommonTrl CreateTrl(string sURI, IConnection iconnection)
        {
            return new ServerPropertiesCommonTrl(sURI, iconnection);
        }

        private ServerPropertiesCommonTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = _serverPropertiesCommonPropsSql;
        }

        public static void Init()
        {
            // Three variants are registered: SqlServer 8.0, SqlServer 9.0 and SqlAzure 10.25.
            _serverPropertiesCommonPropsSql = new Sql(typeof(ServerPropertiesCommonTrl), "ServerPropertiesCommon",
                                      "Server Common Properties", Query.ServerProperties.ServerPropertiesCommon2K, "SqlServer",
                                      "8.0");
            _serverPropertiesCommonPropsSql.Add(Query.ServerProperties.ServerPropertiesCommon2005, "SqlServer", "9.0");

            _serverPropertiesCommonPropsSql.Add(Query.ServerProperties.AzureServerPropertiesCommon1_0, "SqlAzure", "10.25");
        }

        public static ServerPropertiesCommonTrl GetServerPropertiesCommonTrl(IConnection iconnection)
        {
            // Builds the instance directly, without the TrlHelperWTrlType path that GetTrl uses.
            string trlLocator = GetServerPropertiesCommonTrlLocator(iconnection);
            return new ServerPropertiesCommonTrl(trlLocator, iconnection);
        }

        public static string GetServerPropertiesCommonTrlLocator(IConnection iconnection)
        {
            TrlParser trlParser = TrlHelper.GetParser(iconnection);
            trlParser.Type = "SERVER";
            // The cast requires the connection options to be a SqlServerConnectMediator. Any other
            // type throws InvalidCastException.
            SqlServerConnectMediator connectOptions = ((SqlServerConnectMediator)iconnection.ConnectOptions);
            trlParser.Schema = connectOptions.FullInstanceName;

            // intentionally created with the same naming convention as queries
            return trlParser.Trl + @"//" + "ServerPropertiesCommonTrl";
        }

        public string Edition
        {
            get
            {
                return FastTable.Rows[0]["Edition"].ToString();

            }
        }



        public EnumEngineEdition EngineEdition
        {
            get
            {
                FastRow row = FastTable.Rows[0];
                // A missing or unreadable "Engine Edition" value is passed to
                // ConvertToEngineEdition as -1.
                return SqlServerConnection.ConvertToEngineEdition(DoeUtils.ReadIntField(row, "Engine Edition", -1));
            }

        }


        public string InstanceName
        {
            get
            {
                return FastTable.Rows[0]["InstanceName"].ToString();
            }
        }

        public string Collation
        {
            get
            {
                return FastTable.Rows[0]["Collation"].ToString();
            }
        }


        public EnumCollationComparisonStyle? ComparisonStyle
        {
            get
            {
                // -1 marks a missing value and gives null. Any other number is cast to the enum as
                // it is, without a range check.
                int cs = DoeUtils.ReadIntField(FastTable.Rows[0], "ComparisonStyle", -1);
                if (cs == -1) return null;

                return (EnumCollationComparisonStyle)cs;
            }
        }

        public string ProductVersion
        {
            get
            {
                return FastTable.Rows[0]["ProductVersion"].ToString();
            }
        }



    }
}
