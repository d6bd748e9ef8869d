using System;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
  public sealed class AgentServicePropertyTrl : SqlTrl
  {
    static private Sql sqlStatement = new Sql(typeof(AgentServicePropertyTrl),
      "AgentServiceProperties",												// The unique Sql object name
      "List AgentService Properties");										// A description with max 256 characters

    /// <summary>
    /// Reads the three server names in a single row.
    /// </summary>
    static private string queryText =
      "SELECT\r\n" +
        "SERVERPROPERTY ('MachineName') as MachineName,\r\n" +
        "SERVERPROPERTY ('InstanceName') as InstanceName,\r\n" +
        "SERVERPROPERTY ('ServerName') as SqlServerName";

    public static void Init()
    {
      // Registered only for "8.0".
      sqlStatement.Add(queryText, "SqlServer", "8.0");
    }

    public AgentServicePropertyTrl(string uri, IConnection conn)
      : base(uri, conn)
    {
      Sql = sqlStatement;
      // The query takes no parameters.
      Parameters = new object[0];
    }

    protected override object EncapsulateData(object data)
    {
      return new DBObjectLiveCache(this, data);
    }

    private string readStringField(string fieldName)
    {
      string result = string.Empty;
      // Returns empty when there is no table or no row.
      if (FastTable != null && FastTable.Rows.Count > 0)
      {
        result = DoeUtils.ReadField(FastTable.Rows[0], fieldName, string.Empty).ToString();
      }
      return result;
    }

    /// <summary>
    /// Factory Method - Provides the possibility to get the trl
    /// for the SQLServerAgent service properties
    /// </summary>
    /// <param name="connection">The actual connection</param>
    /// <returns>The trl, or null if it could not be created</returns>
    public static AgentServicePropertyTrl GetAgentServicePropertyTrl(IConnection connection)
    {
      // get location
      string location = GetAgentServicePropertyTrlLocation(connection);

      AgentServicePropertyTrl agentServicePropertyTrl = null;

      if (!string.IsNullOrEmpty(location) && connection != null)
      {
        agentServicePropertyTrl = new AgentServicePropertyTrl(location, connection);
      }

      return agentServicePropertyTrl;
    }

    /// <summary>
    /// Factory Method - Provides the possibility to get the location of the SQLServerAgent
    /// service properties trl
    /// </summary>
    /// <param name="connection">The actual connection</param>
    /// <returns>An empty string if there is no connection, otherwise the trl path</returns>
    public static string GetAgentServicePropertyTrlLocation(IConnection connection)
    {
      if (connection == null)
        return string.Empty;

      TrlParser trlParser = TrlHelper.GetParser(connection);

      trlParser.Type = "AGENTSERVICEPROPERTY";

      return trlParser.Trl;
    }

    public string MachineName
    {
      get
      {
        string machineName = readStringField("MachineName");
        if (string.IsNullOrEmpty(machineName))
        {
          // An empty name invalidates the cache so that a later read queries again; an empty
          // string is still returned.
          InvalidateCache();

          return string.Empty;
        }

        return machineName;
      }
    }

    public string InstanceName
    {
      get
      {
        string instanceName = readStringField("InstanceName");
        if (string.IsNullOrEmpty(instanceName))
        {
          // As for MachineName, an empty value forces a re-query on a later read.
          InvalidateCache();

          return string.Empty;
        }

        return instanceName;
      }
    }

    public string SqlServerName
    {
      get
      {
        string sqlServerName = readStringField("SqlServerName");
        if (string.IsNullOrEmpty(sqlServerName))
        {
          // As for MachineName, an empty value forces a re-query on a later read.
          InvalidateCache();

          return string.Empty;
        }

        return sqlServerName;
      }
    }
  }
}
