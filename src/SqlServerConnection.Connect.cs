/*
 * Adds connect-time setup and per-connection bookkeeping to a SQL Server connection. Opening a
 * connection can go through an interactive password change and retry. After it opens, the server
 * session id is recorded and the auto-commit mode is applied. The post-connect checks may close
 * the connection and throw; otherwise the current database becomes the default schema. Server
 * version and engine edition are queried lazily and cached, and server info messages are either
 * collected as errors or formatted as output notifications. Dictionaries keyed by connection
 * (session ids, implicit-transaction state, collected errors) are guarded by locks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Quest.QP5;
using Quest.Toad.Db;
using Quest.Toad.Editor;
using Quest.Toad.Exceptions;
using Quest.Toad.Gui.Dialogs;
using Quest.Toad.Map;
using Quest.Toad.Notification;
using Quest.Toad.Parser;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
	public sealed partial class SqlServerConnection : Connection
	{
		/// <summary>
		/// Returns true only when ChangeSchema succeeded, and false when the connection is already
		/// on that database or a failed switch was absorbed. Only an IgnoredException wrapping a
		/// SqlException with error 4060 is examined. It rethrows that inner SqlException unless the
		/// target is "master" and differs from the current database. In that case HasMasterAccess
		/// is cleared. Example: on "sales", asking for "master" and getting 4060 returns false with
		/// HasMasterAccess false. Other ignored exceptions are swallowed; any other exception is
		/// rethrown.
		/// </summary>
		public bool TryChangeConnectionSchema(IDbConnection idbConnection, string designatedSchema)
		{
			bool requestedSchemaChange = false;
			if (!idbConnection.Database.Equals(designatedSchema))
			{
				try
				{
					ChangeSchema(idbConnection, designatedSchema);
					requestedSchemaChange = true;
				}
				catch (Exception ex)
				{
					if (ex is IgnoredException)
					{
						SqlException sqlex = ex.InnerException as SqlException;
						if (sqlex != null && sqlex.Errors.Count > 0)
						{
							foreach (SqlError error in sqlex.Errors)
							{
								if (error.Number == 4060)
								{
									// Cannot open database "%.*ls" requested by the login. The login failed.
									if (idbConnection.State == ConnectionState.Closed)
									{
										// Reopens a closed connection before its Database is read
										// for the comparison below.
										idbConnection.Open();
									}
									if (designatedSchema != "master" || designatedSchema == idbConnection.Database)
									{
										throw sqlex;
									}
									else
									{
										HasMasterAccess = false;
										// Falls back to the connection's current database; the
										// method still returns false.
										designatedSchema = idbConnection.Database;
									}
								}
							}
						}
					}
					else
					{
						throw;
					}
				}
			}

			return requestedSchemaChange;
		}

		protected override void EnsureOpenConnection(IDbConnection connection, bool transaction)
		{
			base.EnsureOpenConnection(connection, transaction);
			// Runs on every ensure-open, but SetupImplicitTransaction only sends a command when
			// the recorded mode for this connection differs.
			SetupImplicitTransaction(connection);
		}

        /// <summary>
        /// Sends a SET only when this connection's auto-commit value differs from the one recorded
        /// in implicitTransactions, or none is recorded yet. The dictionary is updated under its
        /// own lock. The command runs under the connection's sync object, so it doesn't overlap
        /// other locked work on that connection.
        /// </summary>
        private void SetupImplicitTransaction(IDbConnection connection)
        {
            var autoCommit = AutoCommitEnabled(connection);
            bool refreshSetting = false;
            lock (implicitTransactions)
            {
                if (!implicitTransactions.ContainsKey(connection) || implicitTransactions[connection] != autoCommit)
                {
                    implicitTransactions[connection] = autoCommit;
                    refreshSetting = true;
                }
            }
            if (refreshSetting)
            {
                lock (SyncObject(connection))
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        if (autoCommit)
                        {
                            // Turning auto-commit on also commits every open transaction. The
                            // WHILE loop repeats COMMIT until @@TRANCOUNT is 0, so two nested open
                            // transactions take two COMMITs.
                            command.CommandText = "SET IMPLICIT_TRANSACTIONS OFF WHILE @@TRANCOUNT > 0 COMMIT";
                        }
                        else
                        {
                            // With this on, the server opens a transaction on the next qualifying
                            // statement, and it stays open until committed or rolled back.
                            command.CommandText = "SET IMPLICIT_TRANSACTIONS ON";
                        }
                        command.CommandTimeout = Global.Settings.CommandTimeout;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

		public override string DefaultSchema
		{
			get
			{
				return defaultSchema;
			}
		}

		public override bool SpecifiedDefault
		{
			get
			{
				return !String.IsNullOrEmpty(ConnectOptions.Database);
			}
		}

		public override Quest.Toad.Trl.ITrl TypeTrl
		{
			get
			{
				return new TypeListTrl(TypeTrlPathParser, this);
			}
		}

		public override Quest.Toad.Trl.ITrl SchemaTrl
		{
			get
			{
				return new DatabaseListTrl(TypeTrlPath + "DATABASE", this);
			}
		}

		/// <summary>
		/// Maps each database's numeric id, read with DB_ID on the server, to its entry from
		/// SchemaTrl, running one query per database. A failure for one database is passed to
		/// NotificationManager and the loop moves on. The result can therefore hold fewer entries
		/// than the list.
		/// </summary>
		public Dictionary<int, ITrl> GetDatabaseIDs()
		{
			Dictionary<int, ITrl> databaseIds = new Dictionary<int, ITrl>();

			ITrlList list = SchemaTrl as ITrlList;

			TrlCollection collection = list.GetTrls();
			foreach (DatabaseTrl database in collection)
			{
				try
				{
					// Doubling single quotes keeps the name inside the N'...' literal, e.g. a'b
					// becomes a''b. A null name formats as an empty literal.
					string databaseName = database.Name == null ? null : database.Name.Replace("'", "''");
					using (IDataReader reader = Query(ConnectionType.Default, String.Format("select DB_ID(N'{0}')", databaseName)))
					{
						// No row, or a row without exactly one column, leaves this database out of
						// the map.
						if (reader.Read() && reader.FieldCount == 1)
						{
							// DB_ID is a smallint before SQL Server 2005 and an int later, so it is
							// widened from either; a duplicate id throws inside the try and is routed to
							// the notification handler.
							databaseIds.Add(Convert.ToInt32(reader.GetValue(0)), database);
						}
					}
				}
				catch (Exception ex)
				{
					NotificationManager.PreProcessException(ex);
				}
			}

			return databaseIds;
		}

		#region Overridden methods
		public override ConnectionCapabilities Capabilities
		{
			get
			{
				// Built once on first read and reused. The flags are fixed except the last, which
				// is taken from DefaultReadOnly at that moment.
				if (capabilities == null)
				{
					capabilities = new ConnectionCapabilities(
						true, false, false, true, false, false, true, false, true, true, false, true, 
						DefaultReadOnly());
				}
				return capabilities;
			}
		}

		public override IParser Parser
		{
			get
			{
				// Each read initializes the parser library and builds a new shell from the current
				// settings. Changes to the batch separator or to the parameter prefix, suffix and
				// escape therefore apply to the next parser returned.
				Quest.QP5.Shell.Init(0);
				ParserShell.SetQp5SystemMessage();

                Shell shell = new Shell(Language.SqlServer);
				shell.SetParseInfoVersion(ParseInfoVersion.PV_TREE);// Toad for SQL Server uses the attached/root tokens info information
				shell.ChunkTerminator = SqlServerSettings.Instance.BatchSeparator;
				shell.ParameterPrefix = EditorSettings.Instance.ParameterPrefix;
				shell.ParameterSuffix = EditorSettings.Instance.ParameterSuffix;
				shell.ParameterEscape = EditorSettings.Instance.ParameterEscape;
				// Treats as user batch lines those whose first non-blank character is a colon,
				// optionally preceded by one fixed word in any letter case. For example, ":connect
				// x" matches.
				shell.UserBatchRegexp = "^([ \t]*[tT][oO][aA][dD])?[ \t]*:.*$";
				shell.SetLanguageExtensions(LanguageExtensions.GO | LanguageExtensions.COMPUTE | LanguageExtensions.OPENQUERY);
				return new ParserShell(shell);

			}
		}

		#region DbAdapter Overrides
		protected override IDbDataAdapter Adapter()
		{
			SqlDataAdapter adapter = new SqlDataAdapter();
			// Fills columns with SqlTypes values such as SqlDecimal and SqlString instead of CLR
			// types.
			adapter.ReturnProviderSpecificTypes = true; 
			return adapter;
		}

		/// <summary>
		/// Returns a builder bound to the caller's adapter, with bracket quoting. Separately, it
		/// copies the select text, the configured timeout and cloned parameters onto a second
		/// adapter from Adapter(String.Empty). It then moves that adapter's connection to the
		/// source connection's database and asks a throwaway builder for the update command there.
		/// The work on the second connection happens while holding that connection's sync object.
		/// </summary>
		protected override object CommandBuilder(IDbDataAdapter adapter)
		{
			SqlConnection sourceConnection = (SqlConnection)adapter.SelectCommand.Connection;

			SqlCommandBuilder builder = new SqlCommandBuilder(adapter as SqlDataAdapter);
			builder.QuotePrefix = "[";
			builder.QuoteSuffix = "]";

			using (ToadDataAdapter tada = Adapter(String.Empty))
			{
				SqlConnection connection = (SqlConnection)tada.DbDataAdapter.SelectCommand.Connection;
				tada.DbDataAdapter.SelectCommand = new SqlCommand(adapter.SelectCommand.CommandText, connection);
				tada.DbDataAdapter.SelectCommand.CommandTimeout = Global.Settings.CommandTimeout; //for BC14458
				// Copies of the parameter objects go to the new command, since a parameter can
				// belong to one command only.
				foreach (IDataParameter par in adapter.SelectCommand.Parameters)
					tada.DbDataAdapter.SelectCommand.Parameters.Add(((ICloneable)par).Clone());

				object syncObj = SyncObject(connection);
				Quest.Toad.Processing.Lock.Acquire(syncObj);
				try
				{
					// Skipped when the source connection reports no database, which leaves the
					// second connection on its current one.
					if (!String.IsNullOrEmpty(sourceConnection.Database))
						ChangeSchema(connection, sourceConnection.Database);

					SqlCommandBuilder cb = new SqlCommandBuilder(tada.DbDataAdapter as SqlDataAdapter);
					cb.GetUpdateCommand();
					cb.Dispose();
				}
				finally
				{
					Quest.Toad.Processing.Lock.Release(syncObj);
				}
			}
			return builder;
		}
		#endregion

		#region DbParameter Overrides
		/// <summary>
		/// Builds a parameter from a row holding Name, DataTypeString and Other. The Udt enum name
		/// and the geometry, geography and table-type names take the first branch, and their
		/// parameter is passed to SetObjectTypeParameters when trl is not null. Every other type
		/// goes through CreateParameter, which parses Other as "size,precision,scale".
		/// </summary>
		public override IDataParameter CreateParameterEx(ITrl trl, DataRow row)
		{
			string name = row["Name"].ToString();
			string type = row["DataTypeString"].ToString();
			string other = row["Other"].ToString();
			SqlParameter parameter;
			if (type == SqlDbType.Udt.ToString() 
				|| type == SqlUdttTypeName
				|| type == SqlGeometryTypeName 
				|| type == SqlGeographyTypeName)
			{
				if (type == SqlUdttTypeName)
				{
					// A user-defined table type is sent as Structured, a table-valued parameter,
					// not as Udt.
					parameter = new SqlParameter(name, SqlDbType.Structured);
				}
				else
				{
					parameter = new SqlParameter(name, SqlDbType.Udt);
					parameter.SqlDbType = SqlDbType.Udt;
				}
				
				// retrieve the udt type
				if (trl != null)
					SetObjectTypeParameters(trl, new[] { parameter });
			}
			else
			{
				parameter = (SqlParameter)CreateParameter(type, other);
			}
			
			return parameter;
		}

		/// <summary>
		/// Starts the parameter as DbType.String, then overrides it with datatype parsed
		/// case-insensitively as a SqlDbType name; an unknown name is ignored and String stays.
		/// other is split on the invariant list separator "," into size, precision and scale, each
		/// applied only when it parses. "50,10,2" gives Size 50, Precision 10, Scale 2, and ",,4"
		/// sets only Scale 4. Precision must fit a byte, so "10,300" leaves Precision unchanged.
		/// </summary>
		public override void AssignParameterType(IDataParameter par, string datatype, string other)
		{
			SqlParameter parameter = (SqlParameter)par;

			// default sending to string allows for implicit conversions in browsers.
			parameter.DbType = DbType.String;

			if (datatype != null)
			{
				try
				{
					parameter.SqlDbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), datatype, true);
				}
				catch (ArgumentException)
				{ }
			}
			if (other != null)
			{
				string[] parts = other.Split(CultureInfo.InvariantCulture.TextInfo.ListSeparator.ToCharArray());
				if (parts.Length > 0 && parts[0].Length > 0)
				{
					int size = 0;
					if (Int32.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture , out size))
						parameter.Size = size;
				}
				if (parts.Length > 1 && parts[1].Length > 0)
				{
					byte precision = 0;
					if (Byte.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out precision))
						parameter.Precision = precision;
				}
				if (parts.Length > 2 && parts[2].Length > 0)
				{
					byte scale = 0;
					if (Byte.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out scale))
						parameter.Scale = scale;
				}
			}
		}

		public override IDataParameter CreateParameter(string datatype, string other)
		{
			SqlParameter parameter = new SqlParameter();
			parameter.IsNullable = true;
			this.AssignParameterType(parameter, datatype, other);
			return parameter;
		}

		/// <summary>
		/// Lists the 25 base SqlDbType names, seven more for server major version 10 or higher, and
		/// the table-type name last, for 26 or 33 entries.
		/// </summary>
		public override string[] GetDataTypeNames()
		{
			List<string> retval = new List<string>();
            retval.Add(SqlDbType.BigInt.ToString());
            retval.Add(SqlDbType.Binary.ToString());
            retval.Add(SqlDbType.Bit.ToString());
            retval.Add(SqlDbType.Char.ToString());
            retval.Add(SqlDbType.DateTime.ToString());
            retval.Add(SqlDbType.Decimal.ToString());
            retval.Add(SqlDbType.Float.ToString());
            retval.Add(SqlDbType.Image.ToString());
            retval.Add(SqlDbType.Int.ToString());
            retval.Add(SqlDbType.Money.ToString());
            retval.Add(SqlDbType.NChar.ToString());
            retval.Add(SqlDbType.NText.ToString());
            retval.Add(SqlDbType.NVarChar.ToString());
            retval.Add(SqlDbType.Real.ToString());
            retval.Add(SqlDbType.SmallDateTime.ToString());
            retval.Add(SqlDbType.SmallInt.ToString());
            retval.Add(SqlDbType.SmallMoney.ToString());
            retval.Add(SqlDbType.Text.ToString());
            retval.Add(SqlDbType.Timestamp.ToString());
            retval.Add(SqlDbType.TinyInt.ToString());
            retval.Add(SqlDbType.UniqueIdentifier.ToString());
            retval.Add(SqlDbType.VarBinary.ToString());
            retval.Add(SqlDbType.VarChar.ToString());
            retval.Add(SqlDbType.Variant.ToString());
            retval.Add(SqlDbType.Xml.ToString());
			if (Version.Major >= 10) // 2008+
			{
				retval.Add(SqlDbType.Date.ToString());
				retval.Add(SqlDbType.DateTime2.ToString());
				retval.Add(SqlDbType.DateTimeOffset.ToString());
				retval.Add(SqlDbType.Time.ToString());
				retval.Add(SqlGeometryTypeName);
				retval.Add(SqlGeographyTypeName);
				retval.Add(SqlHierarchyIdTypeName);
			}
			retval.Add(SqlUdttTypeName);
			return retval.ToArray();
		}

		/// <summary>
		/// Returns UdtTypeName only for Udt or Structured parameters whose UdtTypeName is one of
		/// the four special names, matching what GetDataTypeNames offers. Any other parameter,
		/// including a Udt with a different type name, yields its SqlDbType name such as "Udt".
		/// </summary>
		public override string GetDataTypeName(IDataParameter parameter)
		{
			SqlParameter p = (SqlParameter)parameter;
			return (p.SqlDbType == SqlDbType.Udt || p.SqlDbType == SqlDbType.Structured) && !String.IsNullOrEmpty(p.UdtTypeName)
				&& (p.UdtTypeName == SqlGeographyTypeName || p.UdtTypeName == SqlGeometryTypeName || p.UdtTypeName == SqlHierarchyIdTypeName || p.UdtTypeName == SqlUdttTypeName) ? p.UdtTypeName
				: p.SqlDbType.ToString();
		}

		public override string GetOtherInformation(IDataParameter parameter)
		{
			SqlParameter p = (SqlParameter)parameter;
			StringBuilder sb = new StringBuilder();
			// Produces the string AssignParameterType parses back; Size 50, Precision 10, Scale 2
			// gives "50,10,2".
			sb.AppendFormat(CultureInfo.InvariantCulture, "{1}{0}{2}{0}{3}", CultureInfo.InvariantCulture.TextInfo.ListSeparator, p.Size, p.Precision, p.Scale);
			return sb.ToString();
		}

		#endregion

		#region IConnection overrides
		public override string Description
		{
			get
			{
				// Until DoAfterConnect has read the database, the part after the comma is empty.
				return this.ConnectOptions.DescriptionShort + ", " + this.defaultSchema;
			}
		}

		/// <summary>name of the parameter marker</summary>
		public override string ParameterMarker
		{
			get { return "@"; }
		}

		public override string Type
		{
			get
			{
				// DoAfterConnect compares against this same "SqlAzure" string.
				if (this.EngineEdition == EnumEngineEdition.SQLAzure)
				{
					return "SqlAzure";
				}

				return base.Type;
			}
		}

		public EnumEngineEdition EngineEdition
		{
			get
			{
				// There's a catch 22 in this property because FillConnectionDetails
				// makes use of property EngineEdition.
				// FillConnectionDetails has been made re-entrancy aware.
				// This introduces potential risk of "false negative" for a small window of time when
				// the re-entrancy happens, of which, database version and engine edition are unfilled.
                FillConnectionDetails();
				return this.engineEdition;
			}
		}
		#endregion

		protected override DatabaseVersion DatabaseVersion()
		{
			FillConnectionDetails();
			// Null until a fill has read a row, e.g. while disconnected or during a nested call
			// made from inside FillConnectionDetails.
			return this.databaseVersion;
		}

		/// <summary>
		/// Queries version and edition only while databaseVersion is null, the base reports a
		/// connection, and no fill is already running. It returns whether it queried. The counter
		/// makes a nested call, such as one reaching EngineEdition during the query, return false
		/// instead of recursing. Once a row has been read, later calls return false and use the
		/// cached fields.
		/// </summary>
		private bool FillConnectionDetails()
		{
            bool fillDetails = this.databaseVersion == null && base.Connected && nReenterabilityCount_FillConnectionDetails <= 0;
			
			if (fillDetails)
			{
				Interlocked.Increment(ref nReenterabilityCount_FillConnectionDetails);
				
				try
				{
					string sql = "SELECT SERVERPROPERTY('ProductVersion'), SERVERPROPERTY('EngineEdition')";
					using (IDataReader reader = base.Query(sql))
					{
						if (reader.Read())
						{
							this.databaseVersion = new DatabaseVersion((string)reader[0]);
							this.engineEdition = ConvertToEngineEdition((int)reader[1]);
						}
					}

					// Reset first, so an unknown or cloud edition, or an empty result, leaves msdb
					// access false.
					this.hasMsdbAccess = false;

					if (this.engineEdition != EnumEngineEdition.Unknown 
						&& this.engineEdition != EnumEngineEdition.SQLAzure)
					{
						// has_dbaccess returns 1 when the login can use the named database.
						using (IDataReader reader = base.Query(@"select has_dbaccess('msdb')"))
						{
							if (reader.Read())
							{
								this.hasMsdbAccess = (int)reader[0] == 1;
							}
						}
					}	
				}
				finally
				{
					Interlocked.Decrement(ref nReenterabilityCount_FillConnectionDetails);
				}
			}

			return fillDetails;
		}

        protected override IDbConnection CreateConnection()
		{
			SqlConnection conn = new SqlConnection(ConnectString);
			// Every connection created here reports server messages, including PRINT output, to
			// conn_InfoMessage.
			conn.InfoMessage += new SqlInfoMessageEventHandler(this.conn_InfoMessage);
			return conn;
		}

        /// <summary>
        /// Lets cloud-edition connections through. Any other edition needs the
        /// "Feature:FullSqlServer" entry; without it, the connection is closed before the
        /// exception.
        /// </summary>
        private void CheckIfSQLServerConnectionAllowed()
        {
            if (EngineEdition != EnumEngineEdition.SQLAzure
                && !MapResolver.CheckEntry("Feature:FullSqlServer"))
            {
                Close();
                var message = Quest.Toad.Util.Global.GetString(typeof(SqlServerConnection), "Connecting to SQL Server is not supported in this edition of the product.");
                throw new InformationException(message);
            }
        }
		/// <summary>
		/// Runs its checks in order before any query: edition permission, the freeware cloud
		/// restriction, then minimum major version 8. Each failure closes the connection and throws
		/// InformationException. Only then is the current database read into defaultSchema, which
		/// DefaultSchema and Description return.
		/// </summary>
		protected override void DoAfterConnect()
		{
            CheckIfSQLServerConnectionAllowed();                    //TFS #89931
            
            if (MapValidation.IsAppFreeware() && Type == "SqlAzure")
			{
				this.Close();
                throw new InformationException(MessageBoxIcon.Exclamation, 
                    Global.GetString(typeof(SqlServerConnection), "You cannot connect to SQL Azure in the Toad for SQL Server Freeware"));
            }

			if (Version.Major < 8)
			{
				Close();
                throw new InformationException(MessageBoxIcon.Exclamation, 
                    Global.GetString(typeof(SqlServerConnection), "Currently, Toad for SQL Server does not support SQL Server 7.0 databases"));
            }

            string sql = "SELECT DB_NAME()";
			IDataReader defaultdb = Query(sql, null);
			defaultdb.Read();
			this.defaultSchema = defaultdb.GetString(0);
			defaultdb.Close();

			// Temporary code till user requirements are captured
			// as to whether logging in without default db should
			// default to Master or retain current impl Db
			string specifiedDb = this.ConnectOptions.Database;
			// When a database was requested, the options are overwritten with the one the server
			// reports. An empty request stays empty, so SpecifiedDefault remains false.
			if (!string.IsNullOrEmpty(specifiedDb))
			{
				this.ConnectOptions.Database = this.defaultSchema;
			}

			// Backing up structure analysis study of connection 
			// Connection.AfterConnect()
			// SqlServerConnection.AfterConnect()
			if (this.ConnectOptions.ExtraParameters.ContainsKey(Connection.IsCMSConnectionsInitialized))
			{
                // If AfterConnect is called by a particular Connection instance once more, we want
                // the checks to proceed as though there's never been a check done previously
				this.ConnectOptions.ExtraParameters.Remove(Connection.IsCMSConnectionsInitialized);
			}
		}

		/// <summary>
		/// Splits server messages in two. If the sending connection has a list in advancedErrors,
		/// each message with Class and Number both above 0 becomes a DatabaseException in that
		/// list, with LineNumber shifted down by 1. Only the other messages go on to output, and
		/// all messages from connections without a list go on. Output is sent only when connection
		/// output is enabled, the class reaches OutputMinClass and the number isn't 5701.
		/// </summary>
		private void conn_InfoMessage(object sender, SqlInfoMessageEventArgs e)
		{
			List<SqlError> remainingErrors = new List<SqlError>();

			lock (advancedErrors)
			{
				List<Exception> errors;
				IDbConnection connection = (IDbConnection)sender;

				if (advancedErrors.TryGetValue(connection, out errors))
				{
					foreach (SqlError error in e.Errors)
					{
						if (error.Class > 0 && error.Number > 0)
						{
							errors.Add(new DatabaseException(Global.GetString(typeof(SqlServerConnection), "SQL Server Database Error"), error.Number, error.LineNumber - 1, 0, this, new Exception(error.Message), false, error.Procedure));
						}
						else
						{
							remainingErrors.Add(error);
						}
					}
				}
				else
				{
					foreach (SqlError error in e.Errors)
						remainingErrors.Add(error);
				}
			}

			if (!Global.Settings.OutputShowConnection)
				return;

			foreach (SqlError error in remainingErrors)
			{
				if (error.Class >= SqlServerSettings.Instance.OutputMinClass && error.Number != 5701)
				{
					int type;
					// Class below 10 gets one output type, 10 through 16 another, and 17 and above
					// a third; e.g. class 16 gets 199.
					if (error.Class < 10)
					{
						type = 331;
					}
					else if (error.Class < 17)
					{
						type = 199;
					}
					else
					{
						type = 330;
					}


					OutputEventArgs.OutputCategory category = new OutputEventArgs.OutputCategory(Global.GetString(typeof(SqlServerConnection), "Connection"), this, (IDbConnection)sender);
					StringBuilder sb = new StringBuilder();
					bool format = false;
					string lastAppended = null;
					// Expands the OutputFormat template, copying ordinary characters. "%" plus a
					// letter inserts a field: m message, l line (only inside a procedure), c
					// class, n number (if nonzero), p procedure, s state (if nonzero). %a inserts
					// a colon only if the previous field produced text. For number 208 and message
					// "Invalid object", "%n%a%m" gives "208:Invalid object"; with number 0 it
					// gives "Invalid object". An unknown letter is copied, so "%%" gives "%".
					foreach (char c in SqlServerSettings.Instance.OutputFormat)
					{
						if (format)
						{
							string toAppend = null;
							switch (c)
							{
								case 'm': toAppend = error.Message; break;
								case 'l': if (!String.IsNullOrEmpty(error.Procedure)) toAppend = error.LineNumber.ToString(); break;
								case 'c': toAppend = error.Class.ToString(); break;
								case 'n': if (error.Number != 0) toAppend = error.Number.ToString(); break;
								case 'a': if (!String.IsNullOrEmpty(lastAppended)) sb.Append(":"); break;
								case 'p': if (!String.IsNullOrEmpty(error.Procedure)) toAppend = error.Procedure; break;
								case 's': if (error.State != 0) toAppend = error.State.ToString(); break;
								default: sb.Append(c); break;
							}
							if (!String.IsNullOrEmpty(toAppend))
								sb.Append(toAppend);
							// Only fields update lastAppended, so %a checks the most recent field
							// even when literal text follows it; "%n %a" still adds the colon
							// after "208 ".
							lastAppended = toAppend;
							format = false;
						}
						else if (c == '%')
						{
							format = true;
						}
						else
						{
							sb.Append(c);
						}
					}
					// The line number goes to the output only for messages outside a procedure.
					// Inside one it is 0, and the line can only appear through %l.
					NotificationManager.SendOutput(this, type, category, sb.ToString(), String.IsNullOrEmpty(error.Procedure) ? error.LineNumber : 0, 0);
				}
			}
		}

		public override string StatementTerminator
		{
			get { return ";"; }
			// Assignments are ignored; the terminator is always ";".
			set { }
		}

		public override bool BatchSupported
		{
			get { return true; }
		}

		public override bool BatchDebugSupported
		{
			get { return Version.Major >= 9; }
		}

		protected override void OpenConnection(IDbConnection connection)
		{
			bool repeat;
			String newPassword;
			String message = MessageStrings.SQLYourPasswordHasExpired;

            do
            {
                repeat = false;

                try
                {
                    base.OpenConnection(connection);
                }
                catch (SqlException ex)
                {
                    if (ex.Number == 18487 || ex.Number == 18488)
                    {
                        bool notAcceptedNewPassword;
                        do
                        {
                            notAcceptedNewPassword = false;
                            newPassword = PasswordInputForm.ShowPassword("Change Password", message, ConnectOptions.UserName, null, false);
                            if (newPassword == null)
                            {
                                throw;
                            }

                            try
                            {
                                SqlConnection.ChangePassword(ConnectString, newPassword);
                            }
                            catch (SqlException e)
                            {
                                if (e.Number == 18464 || e.Number == 18465 || e.Number == 18466 || e.Number == 18467)
                                {
                                    message = MessageStrings.SQLPasswordPolicyRequirements;
                                    notAcceptedNewPassword = true;
                                }
                                else if (e.Number == 18468)
                                {
                                    message = MessageStrings.SQLPasswordValidationError;
                                    notAcceptedNewPassword = true;
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            catch (ArgumentNullException)
                            {
                                message = MessageStrings.SQLPasswordPolicyRequirements;
                                notAcceptedNewPassword = true;
                            }
                        }
                        while (notAcceptedNewPassword);

                        ConnectOptions.Password = newPassword;
                        // The rebuilt connect string goes to both this object and the physical
                        // connection, so the retried open uses the new password.
                        connection.ConnectionString = ConnectString = this.Provider.ConnectString(ConnectOptions);
                        repeat = true;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            while (repeat);

			// here we get the SPID
			SqlConnection conn = (SqlConnection)connection;
			using (SqlCommand com = new SqlCommand("select @@spid", conn))
			{
				using (SqlDataReader reader = com.ExecuteReader())
				{
					reader.Read();
					// identifiers is shared by all of this object's connections, so it is locked
					// here and in every reader. CloseConnection removes the entry.
					lock (identifiers)
						identifiers[connection] = reader.GetValue(0).ToString();
				}
			}

			SetupImplicitTransaction(connection);
		}

		/// <summary>
		/// Foreground connections wait at most 1000 ms for a lock before the statement fails, and
		/// NOCOUNT ON suppresses row-count messages. Both run under the connection's sync object.
		/// </summary>
		protected override void SetupForegroundConnection(IDbConnection connection)
		{
                object obj = SyncObject(connection);
                Quest.Toad.Processing.Lock.Acquire(obj);

                try
                {
                    SqlConnection conn = (SqlConnection)connection;

                    using (SqlCommand command = new SqlCommand("set lock_timeout 1000", conn))
                    {
                        command.ExecuteNonQuery();
                    }
					using (SqlCommand command = new SqlCommand("SET NOCOUNT ON;", conn))
					{
						command.ExecuteNonQuery();
					}
                }
                finally
                {
                    Quest.Toad.Processing.Lock.Release(obj);
                }
		}

		public override int GetRowCount(IDbCommand command, int rowscount)
		{
			// Counts of 0 and 1 are returned as given. Any other count, e.g. 5, is replaced by
			// @@rowcount from a separate command on the same connection, or kept if that returns
			// no row.
			if (rowscount != 0 && rowscount != 1)
			{
				SqlConnection conn = (SqlConnection)command.Connection;
				using (SqlCommand com = new SqlCommand("select @@rowcount", conn))
				{
					using (SqlDataReader reader = com.ExecuteReader())
					{
						if (reader.Read())
						{
							return reader.GetInt32(0);
						}
					}
				}
			}
			return rowscount;
		}

		public override void ForceClose()
		{
			// Clears the flag before the base force-close, as CloseConnection does before a normal
			// close.
			OnClosing();
			base.ForceClose();
		}

		protected override void CloseConnection(IDbConnection connection, EnumDbConnectionCloseBehaviour enumDbConnectionCloseBehaviour = EnumDbConnectionCloseBehaviour.None)
		{
			OnClosing();

			base.CloseConnection(connection, enumDbConnectionCloseBehaviour);

			// After the base close, the session id is dropped, so ConnectionIdentifier returns
			// null for this connection.
			lock (identifiers)
				identifiers.Remove(connection);
		}

		/// <summary>
		/// Removes the IsCMSConnectionsInitialized entry so it doesn't carry over to the next
		/// connect. An exception here goes to NotificationManager instead of propagating, so the
		/// close still proceeds.
		/// </summary>
		void OnClosing()
		{
			// Backing up structure analysis study of connection 
			// Connection.AfterConnect()
			// SqlServerConnection.AfterConnect()
			try
			{
				Toad.ConnectionManager.ConnectMediator options = this.ConnectOptions;
				if (options != null)
				{
					Dictionary<string, string> dict = options.ExtraParameters;
					if (dict != null)
					{
						dict.Remove(Connection.IsCMSConnectionsInitialized);
					}
				}
			}
			catch (Exception ex)
			{
				NotificationManager.Exception(this, ex);
			}

		}

		public override string BatchTerminator
		{
			get { return SqlServerSettings.Instance.BatchSeparator; }
			// The value lives in shared settings, so setting it changes the separator for every
			// connection and for the next parser built.
			set { SqlServerSettings.Instance.BatchSeparator = value; }
		}

		/// <summary>
		/// Returns the session id stored by OpenConnection, or null for a connection not opened
		/// through this object or already closed.
		/// </summary>
		public override string ConnectionIdentifier(IDbConnection dbConnection)
		{
			lock (identifiers)
			{
				return identifiers.ContainsKey(dbConnection) ? identifiers[dbConnection] : null;
			}
		}
		#endregion
	}
}
