using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	// Summary:
	//     Intention of this class: Manage list of federations, which is child element of
	//     federation root node, and list of members per federation.
	//     
	//
	// Remarks:
	//     Database federations require Microsoft SQL Azure because local instances of
	//     SQL Server do not support database federations.
internal sealed class DatabaseFederationsTrl : SSSqlTrl
{
	/// <summary>
	/// Shared by every instance; it stays null until Init has run, so Init must come before any
	/// constructor.
	/// </summary>
	private static Sql databaseFederationsSql;

		//     Summary:
		//         Public constructor of the class
		//
		// Parameters:
		//   trl:
		//     The TRL identifying the source of this class
		//
		//   conn:
		//     The connection to use
	public DatabaseFederationsTrl(string trl, IConnection conn) : base(trl, conn)
	{
		// Extra[1] is both the display name and the @FederationName value, so the parser must
		// carry at least two extra segments.
		Name = base.Parser.Extra[1];
		base.Sql = databaseFederationsSql;
		Parameters = new object[2]
		{
			new SqlParameter("@DatabaseName", base.Parser.Schema),
			new SqlParameter("@FederationName", base.Parser.Extra[1])
		};
		// Post-processing runs only after the query completes, because it reshapes the columns of
		// the result table.
		base.QueryDone += QueryDone_EventHandler;
	}

		// Summary:
		//     Executed the query and perrform post-process data
	private void QueryDone_EventHandler(object sender, EventArgs e){
		FastTable fastTable = base.FastTable;
		if (fastTable != null && fastTable.Columns.Count > 0)
		{
			// Column inserts and per-row writes happen between BeginLoadData and EndLoadData, and
			// EndLoadData is reached even when the detail loop fails.
			fastTable.BeginLoadData();

			//rename columns captions
			FastUtil.RenameCaption(fastTable, "fed_member_number", Global.GetString(typeof(DatabaseFederationsTrl), "#"));
			FastUtil.RenameCaption(fastTable, "member_id", Global.GetString(typeof(DatabaseFederationsTrl), "Member ID"));
			FastUtil.RenameCaption(fastTable, "federation_range_low", Global.GetString(typeof(DatabaseFederationsTrl), "Low Range"));
			FastUtil.RenameCaption(fastTable, "federation_range_high", Global.GetString(typeof(DatabaseFederationsTrl), "High Range"));
			FastUtil.RenameCaption(fastTable, "federation_member_create_date", Global.GetString(typeof(DatabaseFederationsTrl), "Creation Date"));

			//hide columns
			FastUtil.HideColumn(fastTable, "federation_id");
			FastUtil.HideColumn(fastTable, "federation_name");
			FastUtil.HideColumn(fastTable, "distribution_name");
			FastUtil.HideColumn(fastTable, "type_name");
			FastUtil.HideColumn(fastTable, "type_length");
			FastUtil.HideColumn(fastTable, "type_precision");
			FastUtil.HideColumn(fastTable, "type_scale");
			FastUtil.HideColumn(fastTable, "distribution_type");

			//add another columns
			int num = fastTable.Columns.IndexOf("type_name");
			// The new columns are chained after the hidden type_name column, each index taken from
			// the column inserted just before, so the visible order is member, size, size limit,
			// capacity.
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_name", typeof(string)));
			FastUtil.RenameCaption(fastTable, "federation_db_name", Global.GetString(typeof(DatabasePropertiesTrl), "Federation Member"));
			num = fastTable.Columns.IndexOf("federation_db_name");
			// Each figure has a hidden numeric column next to its visible string column, so the
			// value and its display text stay side by side.
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_size", typeof(decimal)));
			FastUtil.HideColumn(fastTable, "federation_db_size");
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_sizeStr", typeof(string)));
			FastUtil.RenameCaption(fastTable, "federation_db_sizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Size"));
			num = fastTable.Columns.IndexOf("federation_db_sizeStr");
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_max_size", typeof(long)));
			FastUtil.HideColumn(fastTable, "federation_db_max_size");
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_max_sizeStr", typeof(string)));
			FastUtil.RenameCaption(fastTable, "federation_db_max_sizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Size Limit"));
			num = fastTable.Columns.IndexOf("federation_db_max_sizeStr");
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_capacity", typeof(decimal)));
			FastUtil.HideColumn(fastTable, "federation_db_capacity");
			fastTable.Columns.Insert(++num, new FastColumn("federation_db_capacityStr", typeof(string)));
			FastUtil.RenameCaption(fastTable, "federation_db_capacityStr", Global.GetString(typeof(DatabasePropertiesTrl), "Capacity"));

			//get additional details
			IDbConnection dbConnection = Connection.Db();
			try
			{
				// The lock covers the schema change and every USE FEDERATION switch, so no other
				// user of this connection sees it while it is switched to a member.
				lock (((Connection)Connection).SyncObject(dbConnection))
				{
					Connection.ChangeSchema(dbConnection, base.Parser.Schema);
					// Members are queried only when the schema change left the connection outside
					// master.
					if (!dbConnection.Database.ToLower().Equals("master"))
					{
						// The flag limits the missing Creation Date notice to one message per
						// load, however many rows lack the date.
						bool flag = false;
						foreach (FastRow item in fastTable.Rows)
						{
							if (!flag && item["federation_member_create_date"] == DBNull.Value)
							{
								flag = true;
								NotificationManager.SendOutput(this, 199, new OutputEventArgs.OutputCategory("Federations Tab"), Global.GetString(typeof(DatabasePropertiesTrl), "In order to get 'Creation Date' it's required to have VIEW DATABASE STATE permission"));
							}
							try
							{
								long num2 = DoeUtils.ReadLongIntField(item["federation_range_low"], 0L);
								// A missing low range is read as 0 before it goes into the
								// statement. The federation and distribution names are
								// quoted because they are placed directly in the SQL text.
								var num3 = Connection.CreateCommand(dbConnection, String.Format("USE FEDERATION {0}({1}={2}) WITH RESET, FILTERING=OFF;", QuoteIdentifier(item["federation_name"]), QuoteIdentifier(item["distribution_name"]), num2));
								try
								{
									num3.ExecuteNonQuery();
									// Size is reserved pages times 8 KB in bytes, so 1280 pages
									// give 1280*8*1024 = 10485760. If the statistics view fails,
									// -1.0 is returned in its place to mean no permission, while
									// the size limit is still read.
									num3.CommandText = "BEGIN TRY\r\nSELECT \r\n      DB_NAME(), ISNULL(SUM(RESERVED_PAGE_COUNT) * 8.0 * 1024, 0.0), ISNULL(CAST(DATABASEPROPERTYEX(DB_NAME(), 'MaxSizeInBytes') AS bigint), 0) \r\nFROM \r\n      SYS.DM_DB_PARTITION_STATS \r\nEND TRY\r\nBEGIN CATCH\r\nSELECT \r\n      DB_NAME(), -1.0, ISNULL(CAST(DATABASEPROPERTYEX(DB_NAME(), 'MaxSizeInBytes') AS bigint), 0)\r\nEND CATCH";
									var dataReader = num3.ExecuteReader();
									try
									{
										if (dataReader.Read())
										{
											var num4 = DoeUtils.ReadDecimalField(dataReader[1], 0m);
											var num5 = DoeUtils.ReadLongIntField(dataReader[2], 0L);
											item["federation_db_name"] = (string)dataReader[0];
											item["federation_db_max_size"] = num5;
											item["federation_db_max_sizeStr"] = DoeUtils.IntToStringWithKB_MB_GB(num5);
											// Capacity starts as 0 and "Unknown" and is replaced
											// only when a usable size was read.
											item["federation_db_capacity"] = 0;
											item["federation_db_capacityStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Unknown");
											if (num4 < 0m)
											{
												item["federation_db_size"] = 0;
												item["federation_db_sizeStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Do not have permission");
											}
											else
											{
												item["federation_db_size"] = num4;
												item["federation_db_sizeStr"] = DoeUtils.IntToStringWithKB_MB_GB((double)num4);
												// Capacity is a percentage of the size limit rounded
												// to 2 places, so 10485760 of 1073741824 bytes gives
												// 0.98. A size limit of 0 makes this division throw;
												// the exception is caught per row and the row keeps
												// "Unknown".
												item["federation_db_capacity"] = Math.Round(num4 / (decimal)num5 * 100m, 2);
												item["federation_db_capacityStr"] = $"{item["federation_db_capacity"]}%";
											}
										}
									}
									finally
									{
										if (dataReader != null)
										{
											((IDisposable)dataReader).Dispose();
										}
									}
								}
								finally
								{
									if (num3 != null)
									{
										((IDisposable)num3).Dispose();
									}
								}
							}
							catch (Exception ex)
							{
								NotificationManager.PreProcessException(ex);
								var val = ex as SqlException;
								if (val != null)
								{
									// These two error numbers stop the whole member loop instead
									// of skipping just the current row. Any other error moves on
									// to the next row.
									if (val.Number == 45014)
									{
										break;
									}
									if (val.Number == 4060)
									{
										// This error is reported once with the server message
										// attached, then the loop stops.
										NotificationManager.SendOutput(this, 199, new OutputEventArgs.OutputCategory("Federations Tab"), Global.GetString(typeof(DatabasePropertiesTrl), "It's required to have VIEW DATABASE STATE permission on each federation member to get more details. Original message: ") + ex.Message);
										break;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				// The connection is released even when an exception is swallowed above.
				Connection.Release(dbConnection);
			}
			fastTable.EndLoadData();
		}
	}

		// Summary:
		//     Quotes a name so it can be used as an identifier in a statement
	private static string QuoteIdentifier(object name){ return "[" + Convert.ToString(name).Replace("]", "]]") + "]"; }

		// Summary:
		//     Encapsulate data within an object of type DBObjectLiveCache
		//
		// Parameters:
		//   data:
		//     The data to encapsulate
		//
		// Returns:
		//     A new instance of object of type DBObjectLiveCache
	protected override object EncapsulateData(object data){ return new Quest.Toad.Cache.DBObjectLiveCache(this, data); }

		// Summary:
		//     Initializes this instance. This method is called when toad explorer extension is loaded.
	public static void Init(){ databaseFederationsSql = new Sql(typeof(DatabaseFederationsTrl), "DatabaseFederationProperties", "Federation Properties", Query.Databases.AzureDatabaseFederations, "SqlAzure", "10.25"); }
}
}
