/*
 * Opens one SQL Server connection to master and reads catalog lists from it: database names, an
 * object id by name, and procedures, scalar functions or triggers with their owners. The
 * constructor opens the connection, and every query shares it. The per-database methods move it
 * with ChangeDatabase, which is why GetDatabasesList switches back to master before reading
 * sysdatabases.
 */
using System;
using System.Collections;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	internal sealed class SQLServerHelper
	{

		private System.Data.SqlClient.SqlConnection m_con;

		public SQLServerHelper(string Server, bool Trusted, string Login, string Password)
		{
			OpenConnection(Server, Trusted, Login, Password);
		}

		public void OpenConnection(string Server, bool Trusted, string Login, string Password)
		{
			// The string is built before the old connection is closed; if Open then throws, m_con
			// holds a new connection that is not open.
			string connstr = GetConnectionString(Server, Trusted, Login, Password);
			CloseConnection();
			m_con = new System.Data.SqlClient.SqlConnection();
			m_con.ConnectionString = connstr;
			m_con.Open();
		}

		public void CloseConnection()
		{
			// Errors from Close are swallowed; with no connection this does nothing.
			try
			{
				if(m_con != null)
          if(m_con.State == System.Data.ConnectionState.Open)
					  m_con.Close();
				m_con = null;
			}
			catch
			{
			}
		}

		private string GetConnectionString(string Server, bool Trusted, string Login, string Password)
		{
			// Trusted mode uses Windows authentication; otherwise the login and password are
			// inserted as given.
			string connstr = "Server=" + Server + "; Database=master;";
			if(Trusted)
				connstr += "Trusted_Connection=yes;";
			else
				connstr += string.Format("Uid={0}; ;Pwd={1};", Login, Password);
			return connstr;
		}

		public System.Collections.ArrayList GetDatabasesList()
		{
      if(m_con.Database.ToLower() != "master")
        m_con.ChangeDatabase("master");
			System.Data.IDbCommand cmd = m_con.CreateCommand();
			cmd.CommandText = "select name from sysdatabases order by name";
			System.Data.IDataReader reader = cmd.ExecuteReader();
			System.Collections.ArrayList DatabaseList = new System.Collections.ArrayList();
			while(reader.Read())
			{
				string DBName = reader.GetString(0);
				DatabaseList.Add(DBName);
			}
			reader.Close();
			return DatabaseList;
		}

		public int GetStoredProcedureID(string DatabaseName, string ProcedureName)
		{
			m_con.ChangeDatabase(DatabaseName);
			System.Data.IDbCommand cmd = m_con.CreateCommand();

			cmd.CommandText = "select id from sysobjects where name = @name";
			System.Data.IDbDataParameter NameParameter = cmd.CreateParameter();
			NameParameter.ParameterName = "@name";
			NameParameter.Value = ProcedureName ?? string.Empty;
			cmd.Parameters.Add(NameParameter);
			// Stays -1 when no sysobjects row has that name; with several matches only the first
			// row read is used.
			int ProcedureID = -1;
			System.Data.IDataReader reader = cmd.ExecuteReader();
			if(reader.Read())
				ProcedureID = (int)reader.GetValue(0);
			reader.Close();

			return ProcedureID;
		}

		public System.Collections.ArrayList GetStoredProceduresList(string DatabaseName)
		{
			return GetObjectsList(DatabaseName, "'P'", false);
		}


		public System.Collections.ArrayList GetFunctionsList(string DatabaseName)
		{
			return GetObjectsList(DatabaseName, "'FN'", true);
		}

		public System.Collections.ArrayList GetTriggersList(string DatabaseName)
		{
			return GetObjectsList(DatabaseName, "'TR'", false);
		}

		private System.Collections.ArrayList GetObjectsList(string DatabaseName, string DatabaseObjectType, bool IsFunction)
		{
			System.Collections.ArrayList ProceduresList = new System.Collections.ArrayList();

			// Any failure, such as an unknown database name, is swallowed, and the rows read so
			// far, possibly none, are returned.
			try
			{
				m_con.ChangeDatabase(DatabaseName);
				System.Data.IDbCommand cmd = m_con.CreateCommand();

				// DatabaseObjectType is pasted into the IN list, so callers pass quoted codes such
				// as "'P'", giving xtype IN ('P').
				cmd.CommandText = string.Format("select so.name, su.name as owner, so.id from sysobjects as so,  sysusers as su where xtype IN ({0}) AND so.uid = su.uid order by so.name", DatabaseObjectType);
				System.Data.IDataReader reader = cmd.ExecuteReader();
				ProceduresList.Clear();
				while(reader.Read())
					ProceduresList.Add(new DatabaseObject(reader.GetString(0), reader.GetInt32(2), reader.GetString(1), IsFunction));
				reader.Close();
			}
			catch
			{
			}

			return ProceduresList;
		}
	}
}
