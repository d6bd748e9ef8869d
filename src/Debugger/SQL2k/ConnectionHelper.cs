/*
 * Keeps one process-wide pair of SQL Server connections in static fields. The primary connection
 * is opened from a connection string, and a second one is opened lazily with the same string for
 * metadata reads. OpenConnection has to run before GetSecondConnection, because the second
 * connection uses the string it stores. Reopening drops the second connection, so the next request
 * builds one from the new string. GetDebuggingObjectInfo and GetObjectType read syscomments and
 * sysobjects through the second connection and map the xtype code to an ObjectType.
 */
using System;
namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
  internal sealed class ConnectionHelper
  {
    public ConnectionHelper()
    {
    }

    static public System.Data.IDbConnection GetNewConnection()
    {
      // Overwrites the shared primary field with a fresh connection that is not open, so later
      // GetConnection calls return this one.
      m_con = new System.Data.SqlClient.SqlConnection();
      return m_con;
    }

    static public System.Data.IDbConnection GetConnection()
    {
      if (m_con == null)
        m_con = GetNewConnection();
      return m_con;
    }

    static public void OpenConnection(string ConnectionString)
    {
      // The same SqlConnection object is reused: it is closed if open, then given the new string
      // and opened.
      if (GetConnection().State == System.Data.ConnectionState.Open)
        m_con.Close();

      if (m_second_con != null)
        if (m_second_con.State == System.Data.ConnectionState.Open)
        {
          m_second_con.Close();
          m_second_con = null;
        }

      // A second connection that exists but is closed is also dropped, so the next
      // GetSecondConnection opens one with the new string.
      m_second_con = null;
      m_ConnectionString = ConnectionString;
      m_con.ConnectionString = ConnectionString;
      m_con.Open();
    }

    static public void OpenConnection(string Server, bool Trusted, string Login, string Password)
    {
      OpenConnection(GetConnectionString(Server, Trusted, Login, Password));
    }

    static public System.Data.IDbConnection GetSecondConnection()
    {
      // Opened once with the string saved by the latest OpenConnection, then reused until
      // OpenConnection or CloseConnection discards it.
      if (m_second_con == null)
      {
        m_second_con = new System.Data.SqlClient.SqlConnection(m_ConnectionString);
        m_second_con.Open();
      }
      return m_second_con;
    }

    static public void CloseConnection()
    {
      if (m_con != null)
      {
        try
        {
          if (m_con.State == System.Data.ConnectionState.Open)
            m_con.Close();
        }
        catch
        {
        }
        // Both fields end null even if Close throws, so the next GetConnection builds a new
        // connection that is not open.
        m_con = null;
      }

      if (m_second_con != null)
      {
        try
        {
          if (m_second_con.State == System.Data.ConnectionState.Open)
            m_second_con.Close();
        }
        catch
        {
        }
        m_second_con = null;
      }
    }

    /// <summary>
    /// Saved by OpenConnection so that GetSecondConnection can open a matching connection.
    /// </summary>
    static string m_ConnectionString = String.Empty;
    static System.Data.IDbConnection m_con = null;
    static System.Data.IDbConnection m_second_con = null;

    static private string GetConnectionString(string Server, bool Trusted, string Login, string Password)
    {
      string connstr = "server=" + Server + ";";
      if (Trusted)
        connstr += "integrated security=SSPI;";
      else
      {
        connstr += "user id=" + Login + ";";
        // The password is wrapped in single quotes with embedded quotes doubled, e.g. ab'c becomes
        // password='ab''c'. Pooling is turned off in every string built here.
        connstr += "password='" + Password.Replace("'", "''") + "';";
      }
      connstr += "pooling=false;";
      return connstr;
    }

    static public Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.DebuggingObject GetDebuggingObjectInfo(string DatabaseName, int ID)
    {
      bool Encrypted = false;
      System.Data.IDbConnection conn = GetSecondConnection();
      conn.ChangeDatabase(DatabaseName);
      System.Data.IDbCommand cmd = conn.CreateCommand();
      cmd.CommandText = String.Format("select text, encrypted from syscomments where id = {0}", ID);
      string ObjectSource = String.Empty;
      System.Data.IDataReader reader = cmd.ExecuteReader();
      // Source text can span several syscomments rows, which are joined in the order the reader
      // returns them; Encrypted keeps the flag of the last row.
      while (reader.Read())
      {
        ObjectSource += reader.GetString(0);
        Encrypted = reader.GetBoolean(1);
      }
      reader.Close();

      cmd.CommandText = String.Format("select s.name, s.xtype, u.name from sysobjects as s LEFT OUTER JOIN sysusers as u on s.uid = u.uid where s.id = {0}", ID);
      Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.Function;
      string ObjectName = String.Empty;
      string OwnerName = String.Empty;

      reader = cmd.ExecuteReader();
      if (reader.Read())
      {
        ObjectName = reader.GetString(0);
        // Trim strips padding from the code, e.g. "P " becomes "P". X is treated like P, and with
        // no row the names stay empty and the type stays Function.
        string Type = reader.GetString(1).Trim();
        switch (Type)
        {
          case "P":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.StoredProcedure;
            break;
          case "X":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.StoredProcedure;
            break;
          case "TR":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.Trigger;
            break;
          default:
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.Function;
            break;
        }
        OwnerName = reader.GetString(2);
      }
      reader.Close();

      return new Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.DebuggingObject(ID, ObjectName, ObjectSource, oType, OwnerName, Encrypted);
    }

    static internal Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType GetObjectType(string DatabaseName, int ID)
    {
      System.Data.IDbConnection conn = GetSecondConnection();
      conn.ChangeDatabase(DatabaseName);
      System.Data.IDbCommand cmd = conn.CreateCommand();
      cmd.CommandText = String.Format("select xtype from sysobjects where id = {0}", ID);
      Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.Function;
      System.Data.IDataReader reader = cmd.ExecuteReader();
      if (reader.Read())
      {
        string Type = reader.GetString(0).Trim();
        switch (Type)
        {
          case "P":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.StoredProcedure;
            break;
          case "X":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.StoredProcedure;
            break;
          case "TR":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.Trigger;
            break;
          // Unlike GetDebuggingObjectInfo, this maps TF to MultiStatementFunction; other codes or
          // a missing row give Function.
          case "TF":
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.MultiStatementFunction;
            break;
          default:
            oType = Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.ObjectType.Function;
            break;
        }
      }
      reader.Close();
      return oType;

    }
  }
}
