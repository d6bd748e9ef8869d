/*
 * Reads a server's default data directory and backup directory from the first row of a query
 * result and exposes them as two strings. Init must run first, because the constructor copies the
 * static Sql that Init builds. That Sql holds one query text for SQL Server 8.0 and one for 9.0.
 * GetTrl goes through TrlHelperWTrlType and passes CreateTrl as the factory. Loaded data is
 * wrapped in a DBObjectLiveCache.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Norlera;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
  public sealed class ServerPathesTrl : SqlTrl, IBaseTrlCreator<ServerPathesTrl>
  {
    private static Sql _serverRootPathPropsSql;

    /// <summary>
    /// Both path properties read row 0, so the result must hold at least one row before they are
    /// used.
    /// </summary>
    public String DefaultDataDir { get { return this.FastTable.Rows[0]["DefaultDataDir"].ToString(); } }
    public String BackupDir { get { return this.FastTable.Rows[0]["BackupDir"].ToString(); } }

    protected override Object EncapsulateData(Object data)
    {
      return new DBObjectLiveCache(this, data);
    }

    public static ServerPathesTrl GetTrl(ITrl baseTrl)
    {
      ServerPathesTrl trl = TrlHelperWTrlType<ServerPathesTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.Advanced, ServerPathesTrl.CreateTrl);
      return trl;
    }

    private static ServerPathesTrl CreateTrl(String sURI, IConnection iconnection)
    {
      ServerPathesTrl trl = new ServerPathesTrl(sURI, iconnection);
      return trl;
    }

    private ServerPathesTrl(String trl, IConnection conn)
      : base(trl, conn)
    {
      // Copies the static Sql; if Init has not run yet, this is still null.
      this.Sql = ServerPathesTrl._serverRootPathPropsSql;
    }

    public static void Init()
    {
      // The same Sql holds one query text per version: the 2K text is registered at "8.0" and the
      // 2005 text at "9.0".
      ServerPathesTrl._serverRootPathPropsSql = new Sql(typeof(ServerPathesTrl), "ServerRootPath", "Server Directories", Query.ServerProperties.ServerPathes2K, SQLServerConstants.STR_SqlServer, "8.0");
      ServerPathesTrl._serverRootPathPropsSql.Add(Query.ServerProperties.ServerPathes2005, SQLServerConstants.STR_SqlServer, "9.0");
    }

    public override void InvalidateCache()
    {
      base.InvalidateCache();
    }
  }
}
