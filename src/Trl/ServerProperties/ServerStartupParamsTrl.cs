/*
 * Reads the startup parameters of a server. Init builds the shared statement with one query for
 * version 8.0 and another for 9.0. The constructor is private, so callers go through GetTrl, which
 * resolves an independent object path from a base trl and receives CreateTrl as the way to build
 * an instance.
 */
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.Norlera;

namespace Quest.Toad.SqlServer.Trl.ServerProperties {
  public sealed class ServerStartupParamsTrl: SqlTrl, IBaseTrlCreator<ServerStartupParamsTrl> {

    /// <summary>
    /// Null until Init runs; the constructor copies its current value.
    /// </summary>
    private static Sql _serverStartupParamsPropsSql;

    protected override object EncapsulateData(object data) {
      return new DBObjectLiveCache(this, data);
    }

    public static ServerStartupParamsTrl GetTrl(ITrl baseTrl) {
      // Returns the result of the helper given the base trl, this object type and CreateTrl.
      ServerStartupParamsTrl serverStartupParamsTrl = TrlHelperWTrlType<ServerStartupParamsTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.ServerStartupParams, CreateTrl);
      return serverStartupParamsTrl;
    }

    private static ServerStartupParamsTrl CreateTrl(string sURI, IConnection iconnection) {
      ServerStartupParamsTrl serverStartupParamsTrl = new ServerStartupParamsTrl(sURI, iconnection);
      return serverStartupParamsTrl;
    }

    private ServerStartupParamsTrl(string trl, IConnection conn) : base(trl, conn) {
      // No parameters are bound, so the query takes none.
      Sql = _serverStartupParamsPropsSql;
    }

    public static void Init() {
      _serverStartupParamsPropsSql = new Sql(typeof(ServerStartupParamsTrl), "ServerStartupParams", "Server Startup Parameters", Query.ServerProperties.ServerStartupParams2K, "SqlServer", "8.0");
      _serverStartupParamsPropsSql.Add(Query.ServerProperties.ServerStartupParams2005, "SqlServer", "9.0");
    }
  }
}
