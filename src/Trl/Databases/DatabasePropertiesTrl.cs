/*
 * Loads the properties of one database with a version-specific query and reshapes the single
 * result row for a property grid. Init must run first, because it registers the query variants in
 * a static field that the constructor copies. When the query completes, QueryDone_EventHandler
 * renames captions and hides raw value columns. It also inserts string companion columns and fills
 * them from row 0, with separate branches for Azure and on-premises servers and extra columns for
 * 2012 and later. CreateControl lays out grid categories by those same column names. The public
 * properties load the row on first use and read its values, so their boolean results depend on the
 * localized text the handler writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.TrlControllers;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	/// <summary>
	/// TRL class describing database-level properties.
	/// </summary> 
	public sealed class DatabasePropertiesTrl : BaseObjPropertiesTrl , ITrlPropertyChart
	{
        #region Private variables

		/// <summary>
		/// Shared by every instance and assigned only by Init; the constructor copies this
		/// reference, so an instance created before Init runs gets a null query.
		/// </summary>
		private static Sql databasePropertiesSql;

        #endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="trl">Trl string.</param>
		/// <param name="conn">Connection.</param>
		public DatabasePropertiesTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
		{
			HelpFile  = "TS20.chm";
			HelpTopic = @"Databases\Databases.htm";
			Name      = Strings.GetLocalizedName("Properties");

			// The query object carries every registered variant for all supported server types and
			// versions.
			Sql = databasePropertiesSql;
			// The only parameter is the database name, read from the schema part of the parsed TRL
			// that GetTrlLocation fills in.
			Parameters = new object[]
				{
					new SqlParameter("@DatabaseName", Parser.Schema)
				};
		}

		/// <summary>
		/// Change Sql Query Done Event Handler.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="e">The event arguments.</param>
		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			// Nothing happens unless the query returned at least one column and one row; in that
			// case the base handler and EndLoadData are not reached either.
			FastTable fastTable = this.FastTable;
			if (fastTable != null && fastTable.Columns.Count > 0 && fastTable.Rows.Count > 0)
			{
			    // The platform flags read here pick the Azure or on-premises layout below, and the
			    // extra 2012-and-later columns.
			    var sqlPlatform = new SSSqlPlatforms(this.Connection);
                // Pairs with EndLoadData at the end of this block, which runs only after every
                // step in between has completed.
                fastTable.BeginLoadData();
				FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(DatabasePropertiesTrl), "Name"));
				FastUtil.RenameCaption(fastTable, "FullTextEnabled", Global.GetString(typeof(DatabasePropertiesTrl), "Full-text enabled"));
				FastUtil.RenameCaption(fastTable, "CompatibilityLevel", Global.GetString(typeof(DatabasePropertiesTrl), "Compatibility"));
				FastUtil.RenameCaption(fastTable, "RecoveryModelDescription", Global.GetString(typeof(DatabasePropertiesTrl), "Recovery model"));
				// The pattern used throughout: hide the raw column, then insert a string column
				// right after it, because ++N turns the raw column's index into the next slot. For
				// example, raw at index 3 puts the new column at index 4 and shifts later columns
				// right.
				FastUtil.HideColumn(fastTable, "CompatibilityLevel");
				int N = fastTable.Columns.IndexOf("CompatibilityLevel");
				fastTable.Columns.Insert(++N, new FastColumn("CompatibilityLevelStr", typeof(string)));
				FastUtil.RenameCaption(fastTable, "CompatibilityLevelStr", Global.GetString(typeof(DatabasePropertiesTrl), "Compatibility"));
				FastUtil.RenameCaption(fastTable, "SystemObject", Global.GetString(typeof(DatabasePropertiesTrl), "System database"));
				FastUtil.RenameCaption(fastTable, "DateCreated", Global.GetString(typeof(DatabasePropertiesTrl), "Creation date"));
                FastUtil.RenameCaption(fastTable, "NumberOfUsers", Global.GetString(typeof(DatabasePropertiesTrl), "Number of users"));
			    
                // TotalSize stays in the row as the raw value that the size text and the Azure
                // capacity calculation are built from.
                FastUtil.HideColumn(fastTable, "TotalSize");
				N = fastTable.Columns.IndexOf("TotalSize");
				fastTable.Columns.Insert(++N, new FastColumn("TotalSizeStr", typeof(string)));
				FastUtil.RenameCaption(fastTable, "TotalSizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Size"));
				FastUtil.RenameCaption(fastTable, "Collation", Global.GetString(typeof(DatabasePropertiesTrl), "Collation"));
			    // The on-premises layout: owner, connections, size breakdown, file locations and
			    // backup dates.
			    if(!sqlPlatform.IsAzure)
			    {
			        FastUtil.RenameCaption(fastTable, "Owner", Global.GetString(typeof(DatabasePropertiesTrl), "Owner"));
			        FastUtil.RenameCaption(fastTable, "ActiveConnections", Global.GetString(typeof(DatabasePropertiesTrl), "Active connections"));

			        FastUtil.HideColumn(fastTable, "LogSize");
			        FastUtil.HideColumn(fastTable, "DataSize");
			        FastUtil.HideColumn(fastTable, "IndexSize");
			        FastUtil.HideColumn(fastTable, "UnusedSize");
			        FastUtil.HideColumn(fastTable, "UnallocatedSpace");
			        // The five size text columns are inserted one after another right behind
			        // LogSize, because each ++N moves past the column just inserted. They are not
			        // placed beside their own raw columns.
			        N = fastTable.Columns.IndexOf("LogSize");
			        fastTable.Columns.Insert(++N, new FastColumn("LogSizeStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "LogSizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Log space"));
			        fastTable.Columns.Insert(++N, new FastColumn("DataSizeStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "DataSizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Data space"));
			        fastTable.Columns.Insert(++N, new FastColumn("IndexSizeStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "IndexSizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Index space"));
			        fastTable.Columns.Insert(++N, new FastColumn("UnusedSizeStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "UnusedSizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Unused space"));
			        fastTable.Columns.Insert(++N, new FastColumn("UnallocatedSpaceStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "UnallocatedSpaceStr", Global.GetString(typeof(DatabasePropertiesTrl), "Unallocated space"));

			        FastUtil.RenameCaption(fastTable, "DefaultFilegroup", Global.GetString(typeof(DatabasePropertiesTrl), "Default filegroup"));
			        FastUtil.RenameCaption(fastTable, "PrimaryFilePath", Global.GetString(typeof(DatabasePropertiesTrl), "Primary file"));

			        FastUtil.HideColumn(fastTable, "LastFullBackupDate");
			        FastUtil.HideColumn(fastTable, "LastDiffBackupDate");
			        FastUtil.HideColumn(fastTable, "LastLogBackupDate");
			        // The three backup text columns go in order after LastLogBackupDate.
			        N = fastTable.Columns.IndexOf("LastLogBackupDate");
			        fastTable.Columns.Insert(++N, new FastColumn("LastFullBackupDateStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "LastFullBackupDateStr", Global.GetString(typeof(DatabasePropertiesTrl), "Last full backup"));
			        fastTable.Columns.Insert(++N, new FastColumn("LastDiffBackupDateStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "LastDiffBackupDateStr", Global.GetString(typeof(DatabasePropertiesTrl), "Last differential backup"));
			        fastTable.Columns.Insert(++N, new FastColumn("LastLogBackupDateStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "LastLogBackupDateStr", Global.GetString(typeof(DatabasePropertiesTrl), "Last log backup"));
			        FastUtil.RenameCaption(fastTable, "OriginalDbName", Global.GetString(typeof(DatabasePropertiesTrl), "Original database name"));
			    }
			    else
			    {
			        // The Azure layout hides the raw edition, size limit, owner SID and federation
			        // flag, plus the compatibility text column inserted above.
			        FastUtil.HideColumn(fastTable, "Edition");
			        FastUtil.HideColumn(fastTable, "MaxSize");
			        FastUtil.HideColumn(fastTable, "LoginSID");
			        FastUtil.HideColumn(fastTable, "FederationMember");
			        FastUtil.HideColumn(fastTable, "CompatibilityLevelStr");
			        N = fastTable.Columns.IndexOf("Name");
			        // FederationRootStr is placed right after Name, and FederatedStr right after
			        // it; N is looked up again because each insert shifts indexes.
			        fastTable.Columns.Insert(++N, new FastColumn("FederationRootStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "FederationRootStr", Global.GetString(typeof(DatabasePropertiesTrl), "Federated"));
			        N = fastTable.Columns.IndexOf("FederationRootStr");
			        fastTable.Columns.Insert(++N, new FastColumn("FederatedStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "FederatedStr", Global.GetString(typeof(DatabasePropertiesTrl), "Federation root"));
			        // EditionStr and MaxSizeStr follow the hidden Edition column in that order.
			        N = fastTable.Columns.IndexOf("Edition");
			        fastTable.Columns.Insert(++N, new FastColumn("EditionStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "EditionStr", Global.GetString(typeof(DatabasePropertiesTrl), "Edition"));
			        fastTable.Columns.Insert(++N, new FastColumn("MaxSizeStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "MaxSizeStr", Global.GetString(typeof(DatabasePropertiesTrl), "Size limit"));
			        N = fastTable.Columns.IndexOf("TotalSizeStr");
			        // Capacity is a hidden double that holds the percentage used, with -1 for
			        // unknown; CapacityStr, inserted after it, shows the text.
			        fastTable.Columns.Insert(++N, new FastColumn("Capacity", typeof(double)));
			        FastUtil.HideColumn(fastTable, "Capacity");
			        N = fastTable.Columns.IndexOf("Capacity");
			        fastTable.Columns.Insert(++N, new FastColumn("CapacityStr", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "CapacityStr", Global.GetString(typeof(DatabasePropertiesTrl), "Capacity"));
			        // In this branch Owner is a newly inserted column filled below from the login
			        // list; the on-premises branch only renames an existing one.
			        fastTable.Columns.Insert(++N, new FastColumn("Owner", typeof(string)));
			        FastUtil.RenameCaption(fastTable, "Owner", Global.GetString(typeof(DatabasePropertiesTrl), "Owner"));
			    }

                // These columns appear only in some query variants, so each rename is guarded by a
                // column check rather than a version check.
                if (fastTable.Columns.Contains("IsDbChainingOn"))
                {
                    FastUtil.RenameCaption(fastTable, "IsDbChainingOn", Global.GetString(typeof(DatabasePropertiesTrl), "Cross-database ownership chaining enabled"));
                }

                if (fastTable.Columns.Contains("IsTrustworthyOn"))
                {
                    FastUtil.RenameCaption(fastTable, "IsTrustworthyOn", Global.GetString(typeof(DatabasePropertiesTrl), "Trustworthy"));
                }
                
                // On 2012 and later, the columns are renamed and hidden without Contains checks,
                // so the 2012 query result is expected to include all of them.
                if (sqlPlatform.Is2012OrLater)
                {
                    FastUtil.RenameCaption(fastTable, "ContainmentStr", Global.GetString(typeof(DatabasePropertiesTrl), "Containment"));
                    FastUtil.HideColumn(fastTable, "DefaultLanguageId");
                    FastUtil.RenameCaption(fastTable, "DefaultLanguageName", Global.GetString(typeof(DatabasePropertiesTrl), "Default language"));
                    FastUtil.HideColumn(fastTable, "DefaultFulltextLanguageId");
                    FastUtil.RenameCaption(fastTable, "DefaultFulltextLanguageName", Global.GetString(typeof(DatabasePropertiesTrl), "Default fulltext language"));
                    FastUtil.RenameCaption(fastTable, "IsNestedTriggersOn", Global.GetString(typeof(DatabasePropertiesTrl), "Nested triggers enabled"));
                    FastUtil.RenameCaption(fastTable, "IsTransformNoiseWordsOn", Global.GetString(typeof(DatabasePropertiesTrl), "Transform noise words"));
                    FastUtil.HideColumn(fastTable, "TwoDigitYearCutoff");
                    N = fastTable.Columns.IndexOf("TwoDigitYearCutoff");
                    fastTable.Columns.Insert(++N, new FastColumn("TwoDigitYearCutoffStr", typeof(string)));
                    FastUtil.RenameCaption(fastTable, "TwoDigitYearCutoffStr", Global.GetString(typeof(DatabasePropertiesTrl), "Two digit year cutoff"));
                    FastUtil.HideColumn(fastTable, "NonTransactedAccess");
                    FastUtil.RenameCaption(fastTable, "NonTransactedAccessStr", Global.GetString(typeof(DatabasePropertiesTrl), "Non-transacted access"));
                    FastUtil.RenameCaption(fastTable, "NonTransactedDirectoryName", Global.GetString(typeof(DatabasePropertiesTrl), "Directory name"));
                    // The recovery time text is placed after the recovery model rather than after
                    // its raw seconds column, which is hidden below.
                    N = fastTable.Columns.IndexOf("RecoveryModelDescription");
                    fastTable.Columns.Insert(++N, new FastColumn("RecoveryTimeInSecondsStr", typeof(string)));
                    FastUtil.RenameCaption(fastTable, "RecoveryTimeInSecondsStr", Global.GetString(typeof(DatabasePropertiesTrl), "Recovery time"));
                    FastUtil.HideColumn(fastTable, "RecoveryTimeInSeconds");
                }
                
                if (fastTable.Columns.Contains("IsBrokerEnabled"))
                {
                    FastUtil.RenameCaption(fastTable, "IsBrokerEnabled", Global.GetString(typeof(DatabasePropertiesTrl), "Service Broker enabled"));
                }
                
                if (fastTable.Columns.Contains("ServiceBrokerGuid"))
                {
                    FastUtil.RenameCaption(fastTable, "ServiceBrokerGuid", Global.GetString(typeof(DatabasePropertiesTrl), "Service Broker identifier"));
                }

				// Only the first row is formatted.
				FastRow fastRow = fastTable.Rows[0];
				// Flag columns arrive as strings and are overwritten in place with localizedTrue
				// or localizedFalse when the value is "1". Getters such as FullTextEnabled and
				// SystemObject later compare against localizedTrue, so they rely on this
				// conversion having run.
				fastRow["FullTextEnabled"] = ((string)fastRow["FullTextEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
				fastRow["SystemObject"] = ((string)fastRow["SystemObject"]).Equals("1") ? localizedTrue : localizedFalse;
				if (fastTable.Columns.Contains("IsDbChainingOn"))
                { 
                    fastRow["IsDbChainingOn"] = ((string)fastRow["IsDbChainingOn"]).Equals("1") ? localizedTrue : localizedFalse;
				}
                if (fastTable.Columns.Contains("IsTrustworthyOn"))
                { 
                    fastRow["IsTrustworthyOn"] = ((string)fastRow["IsTrustworthyOn"]).Equals("1") ? localizedTrue : localizedFalse;
                }
                if (fastTable.Columns.Contains("IsBrokerEnabled"))
                {
 				    fastRow["IsBrokerEnabled"] = ((string)fastRow["IsBrokerEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
				}
			
                // The hidden raw level is cast to the enum and shown through its globalized name.
                EnumDatabaseCompatibilityLevel enumDatabaseCompatibilityLevel = (EnumDatabaseCompatibilityLevel)fastRow["CompatibilityLevel"];
				fastRow["CompatibilityLevelStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "{0}", enumDatabaseCompatibilityLevel.GlobalizedName());

                if (sqlPlatform.Is2012OrLater)
                {
                    fastRow["IsNestedTriggersOn"] = ((string)fastRow["IsNestedTriggersOn"]).Equals("1") ? localizedTrue : localizedFalse;
                    fastRow["IsTransformNoiseWordsOn"] = ((string)fastRow["IsTransformNoiseWordsOn"]).Equals("1") ? localizedTrue : localizedFalse;
                    // -1 is passed as the default and treated as no value, giving an empty string;
                    // otherwise the number is shown as is.
                    fastRow["TwoDigitYearCutoffStr"] = DoeUtils.ReadIntField(fastRow, "TwoDigitYearCutoff", -1) != -1 ? DoeUtils.ReadIntField(fastRow, "TwoDigitYearCutoff", -1).ToString() : string.Empty;

                    string recoveryTime = String.Empty;
                    // A value of 0 (also the default passed) gets the dedicated "0 second" text,
                    // because the breakdown below would produce an empty string.
                    int? nullableRecoveryTimeInSeconds = DoeUtils.ReadIntField(fastRow, "RecoveryTimeInSeconds", 0);
                    if (nullableRecoveryTimeInSeconds == 0)
                    {
                        recoveryTime = Global.GetString(typeof(DatabasePropertiesTrl), "0 second");
                    }
                    else
                    {
                        // Worked example: 3725 seconds gives seconds 3725 % 60 = 5, minutes (3725
                        // / 60) % 60 = 62 % 60 = 2, hours 3725 / 3600 = 1, so "1 hour(s), 2
                        // minute(s), 5 second(s)". Zero parts are skipped.
                        int RecoveryTimeInSeconds = (int)nullableRecoveryTimeInSeconds;
                        int seconds = RecoveryTimeInSeconds % 60;
                        int minutes = (RecoveryTimeInSeconds / 60) % 60;
                        int hours = RecoveryTimeInSeconds / 3600;

                        if (hours > 0)
                            recoveryTime += hours + Global.GetString(typeof(DatabasePropertiesTrl), " hour(s), ");
                        if (minutes > 0)
                            recoveryTime += minutes + Global.GetString(typeof(DatabasePropertiesTrl), " minute(s), ");
                        if (seconds > 0)
                            recoveryTime += seconds + Global.GetString(typeof(DatabasePropertiesTrl), " second(s)");
                    }

                    // TrimEnd strips the trailing ", " left when the last nonzero part is hours or
                    // minutes. For example, 3600 gives "1 hour(s), " and becomes "1 hour(s)".
                    fastRow["RecoveryTimeInSecondsStr"] = recoveryTime.TrimEnd(' ', ',');
                }

				// sizeValue stays 0 for master, so on Azure the capacity of master falls to the
				// Unknown case below.
				double sizeValue = 0;
				// The master database gets a fixed explanation instead of a size, and its
				// TotalSize is never read.
				if (!((string)fastRow["Name"]).Equals("master"))
				{
					// The raw value is a SqlDouble; reading Value on a SQL null throws
					// SqlNullValueException.
					SqlDouble size = (SqlDouble)fastRow["TotalSize"];
					sizeValue = size.Value;
					//If wasn't error (anyway external references will be set to -1), and have some valid size
					if (sizeValue > 0)
					{
						// The value is scaled by 1024 * 1024 before formatting, for example 5
						// becomes 5,242,880. The capacity formula below also treats TotalSize as
						// megabytes, comparing it with MaxSize gigabytes times 1024.
						fastRow["TotalSizeStr"] = DoeUtils.IntToStringWithKB_MB_GB(sizeValue * 1024 * 1024);
					}
					else
					{
						// Zero or negative sizes, including -1, are reported as lack of
						// permission.
						fastRow["TotalSizeStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Do not have permission to view the size");
					}
				}
				else
				{
					fastRow["TotalSizeStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Value is not available for 'master' database");
				}
                
                if (!sqlPlatform.IsAzure)
                {
                    // Each size component is scaled like TotalSize, but without the positive-value
                    // check, so whatever the query returned is formatted.
                    fastRow["LogSizeStr"] = DoeUtils.IntToStringWithKB_MB_GB(((SqlDouble)fastRow["LogSize"]).Value * 1024 * 1024);
                    fastRow["DataSizeStr"] = DoeUtils.IntToStringWithKB_MB_GB(((SqlDouble)fastRow["DataSize"]).Value * 1024 * 1024);
                    fastRow["IndexSizeStr"] = DoeUtils.IntToStringWithKB_MB_GB(((SqlDouble)fastRow["IndexSize"]).Value * 1024 * 1024);
                    fastRow["UnusedSizeStr"] = DoeUtils.IntToStringWithKB_MB_GB(((SqlDouble)fastRow["UnusedSize"]).Value * 1024 * 1024);
                    fastRow["UnallocatedSpaceStr"] = DoeUtils.IntToStringWithKB_MB_GB(((SqlDouble)fastRow["UnallocatedSpace"]).Value * 1024 * 1024);

					//Set the backup datetime to "N/A" if it is the boundary value returned from procedure
					fastRow["LastFullBackupDateStr"] = (fastRow["LastFullBackupDate"] is DateTime ? fastRow["LastFullBackupDate"].ToString() : localizedNA);
					fastRow["LastDiffBackupDateStr"] = (fastRow["LastDiffBackupDate"] is DateTime ? fastRow["LastDiffBackupDate"].ToString() : localizedNA);
					fastRow["LastLogBackupDateStr"] = (fastRow["LastLogBackupDate"] is DateTime ? fastRow["LastLogBackupDate"].ToString() : localizedNA);
                }
                else
                {
                    // MaxSize is an int shown with a GB suffix, and it is reused as the divisor
                    // for capacity.
                    int size = (int)fastRow["MaxSize"];
                    fastRow["MaxSizeStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "{0} GB", size);

                    // Capacity is computed only when a positive total size was read, which
                    // excludes master and the no-permission case.
                    if (sizeValue > 0)
                    {
                        try
                        {
                            // Percentage used, rounded to two places. For example, sizeValue 512
                            // with a 1 GB limit gives 512 * 100 / 1024 = 50, shown as "50%".
                            fastRow["Capacity"] = Math.Round(sizeValue * 100 / (size * 1024), 2);
                            fastRow["CapacityStr"] = string.Format("{0}%", fastRow["Capacity"]);
                        }
                        catch
                        {
                            // Any failure in the calculation or assignment falls back to -1 and
                            // "Unknown", the same markers as the branch for no size.
                            fastRow["Capacity"] = -1;
                            fastRow["CapacityStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Unknown");
                        }
                    }
                    else
                    {
                        fastRow["Capacity"] = -1;
                        fastRow["CapacityStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Unknown");
                    }

                    // Federation members have their root database looked up on the server; other
                    // databases skip the extra round trip.
                    bool fed = DoeUtils.ReadSqlBooleanField(fastRow, "FederationMember");
                    if (fed)
                    {
                        // The root lookup borrows a raw connection, switches it to this database,
                        // moves it to the federation root, and asks for the current database name.
                        // The lock on the connection's sync object keeps other code that takes the
                        // same lock from issuing commands on that connection in between.
                        FastUtil.HideColumn(fastTable, "FederatedStr");
                        IDbConnection dbConnection = this.Connection.Db();
                        try
                        {
                            lock (((Quest.Toad.Db.Connection)this.Connection).SyncObject(dbConnection))
                            {
                                // The schema must be switched first so that USE FEDERATION ROOT
                                // resolves relative to this database.
                                Connection.ChangeSchema(dbConnection, Parser.Schema);
                                using (IDbCommand dbCommand = Connection.CreateCommand(dbConnection, "USE FEDERATION ROOT WITH RESET;"))
                                {
                                    dbCommand.ExecuteNonQuery();
                                    // The same command object is reused for the second statement;
                                    // SET NOCOUNT ON leaves the name query as its only result set.
                                    dbCommand.CommandText = "SET NOCOUNT ON; SELECT DB_NAME();";
                                    using (IDataReader reader = dbCommand.ExecuteReader())
                                    {
                                        if (reader.Read())
                                        {
                                            // The root name is shown only when it differs from
                                            // this database's name; when the database is its own
                                            // root, FederationRootStr stays empty.
                                            var fedRootName = (string)reader[0];
                                            if(!((string)fastRow["Name"]).Equals(fedRootName))
                                            { 
                                                fastRow["FederationRootStr"] =fedRootName;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception inner)
                        {
                            // Any failure is rethrown as an IgnoredException carrying only the
                            // message, so the edition, owner, base handler and EndLoadData steps
                            // below do not run.
                            throw new Quest.Toad.Exceptions.IgnoredException(inner.Message);
                        }
                        finally
                        {
                            // The borrowed connection is released whether the lookup succeeded or
                            // threw.
                            Connection.Release(dbConnection);
                        }
                    }
                    else
                    {
                        // For a non-member, the FederatedStr column is set to true and the
                        // federation root column is hidden.
                        fastRow["FederatedStr"] = true;
                        FastUtil.HideColumn(fastTable, "FederationRootStr");
                    }
                    // Edition 0 is shown as Web and every other value as Business.
                    int ed = (int)fastRow["Edition"];
                    switch (ed)
                    {
                        case 0:
                            fastRow["EditionStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Web");
                            break;
                        default:
                            fastRow["EditionStr"] = Global.GetString(typeof(DatabasePropertiesTrl), "Business");
                            break;
                    }

                    // Owner starts as N/A and keeps that text when no login SID matches.
                    fastRow["Owner"] = localizedNA;
                    if (((SqlServerConnection)this.Connection).HasMasterAccess)
                    {
                        // The owner is found by scanning the server login list, which needs master
                        // access. Without master access, the cell gets a dedicated message
                        // instead.
                        foreach (LoginListTrl.LoginRecord record in LoginListTrl.GetLoginListTrl(this.Connection).LoginsList)
                        {
                            // Both SIDs are turned into hyphenated hex strings, so the comparison
                            // is by byte content rather than array reference; the first match
                            // wins.
                            if (BitConverter.ToString(record.LoginSID).Equals(BitConverter.ToString(((SqlBinary)fastRow["LoginSID"]).Value)))
                            {
                                fastRow["Owner"] = record.LoginName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        fastRow["Owner"] = localizedMasterNoAccess;
                    }   
                }                         

				// The base handler runs only after row 0 holds all its display values, and loading
				// ends after it.
				base.QueryDone_EventHandler(sender, e);
				fastTable.EndLoadData();
			}
		}

        #region Properties

        /// <summary>
        /// Returns database name.
        /// </summary>
        public string DatabaseName
		{
			get
			{
				// Each getter loads the properties on first use through getProperties and then
				// reads the cached row, so only the first access triggers a load.
				if (properties == null) getProperties();
				return (string)properties["Name"];
			}
		}

	    /// <summary>
	    /// Returns <b>true</b> if database is federation member, otherwise <b>false</b>
	    /// </summary>
	    public bool IsFederationMember
	    {
	        get
	        {
	            // Only the Azure query has a FederationMember column, so other servers report false
	            // without reading the row.
	            if (!Utils.IsAzure(this.Connection))
	            {
	                return false;
	            }
	            if (properties == null) getProperties();
	            // Reached only on Azure, where the query supplies this column.
	            return (bool)properties["FederationMember"];
	        }
	    }

	    /// <summary>
		/// Returns database owner.
		/// </summary>
		public string Owner
		{
			get
			{
				if (properties == null) getProperties();
				// On Azure this returns what the handler wrote: a login name, N/A, or the
				// no-master-access message.
				return (string)properties["Owner"];
			}
		}

		/// <summary>
		/// Returns <b>true</b> if database is trustworthy, otherwise <b>false</b>.
		/// </summary>
		public bool Trustworthy
		{
			get
			{
				if (properties == null) getProperties();
				// True only when the handler has replaced the raw flag with localizedTrue; the raw
				// "1" text would compare false.
				return ((string)properties["IsTrustworthyOn"]).Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Returns <b>true</b> if full-text is enabled, otherwise <b>false</b>.
		/// </summary>
		public bool FullTextEnabled
		{
			get
			{
				if (properties == null) getProperties();
				return ((string)properties["FullTextEnabled"]).Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Returns database compatibility level.
		/// </summary>
		public EnumDatabaseCompatibilityLevel CompatibilityLevel
		{
			get
			{
				if (properties == null) getProperties();
				// This returns the raw hidden value cast to the enum, not the globalized text
				// shown in the grid.
				return (EnumDatabaseCompatibilityLevel)properties["CompatibilityLevel"];
			}
		}

		/// <summary>
		/// Returns <b>true</b> if database is the system database, otherwise <b>false</b>.
		/// </summary>
		public bool SystemObject
		{
			get
			{
				if (properties == null) getProperties();
				return ((string)properties["SystemObject"]).Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Returns database creation date.
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				if (properties == null) getProperties();
				// The value is unboxed directly, so it must be a DateTime.
				return (DateTime)properties["DateCreated"];
			}
		}

		/// <summary>
		/// Returns default file group.
		/// </summary>
		public string DefaultFileGroup
		{
			get
			{
				// Only the "SqlServer" connection type reads this column; every other type gets an
				// empty string without loading anything.
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return (string)properties["DefaultFileGroup"];
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the path of primary file.
		/// </summary>
		public string PrimaryFilePath
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return (string)properties["PrimaryFilePath"];
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the last full backup date. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public DateTime LastFullBackupDate
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					// On other connection types DateTime.MinValue is returned instead, without
					// loading.
					return (DateTime)properties["LastFullBackupDate"];
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Returns the last diff backup date. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public DateTime LastDiffBackupDate
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return (DateTime)properties["LastDiffBackupDate"];
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Returns the last log backup date. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public DateTime LastLogBackupDate
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return (DateTime)properties["LastLogBackupDate"];
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Returns database collation.
		/// </summary>
		public string Collation
		{
			get
			{
				if (properties == null) getProperties();
				return (string)properties["Collation"];
			}
		}

		/// <summary>
		/// Returns unallocated space. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public double UnallocatedSpace
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					// Other connection types get -1, as do the other on-premises-only space
					// getters below.
					return ((SqlDouble)properties["UnallocatedSpace"]).Value;
				}
				return -1;
			}
		}

        /// <summary>
        /// Returns database edition.
        /// </summary>
        public EnumAzureDBEdition EditionAzure
        {
            get
            {
                // Only "SqlAzure" connections read the edition; others get Web without loading.
                if (Connection.Type == "SqlAzure")
                {
                    if (properties == null) getProperties();
                    return (EnumAzureDBEdition)properties["Edition"];
                }
                return EnumAzureDBEdition.Web;
            }
        }

        /// <summary>
        /// Returns max database size.
        /// </summary>
        public int DBSizeAzure
        {
            get
            {
                if (Connection.Type == "SqlAzure")
                {
                    if (properties == null) getProperties();
                    // The size limit in gigabytes, as the handler's "{0} GB" text shows; -1 on
                    // other connection types.
                    return (int)properties["MaxSize"];
                }
                return -1;
            }
        }

		/// <summary>
		/// Returns total size.
		/// </summary>
		public double TotalSize
		{
			get
			{
				if (properties == null) getProperties();
				// This reads the raw value on every connection type, so for master and on no
				// permission it returns whatever the query supplied.
				return ((SqlDouble)properties["TotalSize"]).Value;
			}
		}

        /// <summary>
        /// Returns database capacity. Only for azure.
        /// </summary>
        public double Capacity
        {
            get
            {
                if (properties == null) getProperties();
                // The Capacity column is created and filled only by the handler's Azure branch; -1
                // means the percentage could not be worked out.
                return (double)properties["Capacity"];
            }
        }

		/// <summary>
		/// Returns original database name for snapshot.
		/// </summary>
		public string SnapshotOriginalDatabaseName
		{
			get
			{
				if (properties == null) getProperties();
				// The raw original database name from the query, with no version or platform gate.
				return (string)properties["OriginalDbName"];
			}
		}

		/// <summary>
		/// Returns space used by the transaction log. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public double LogSpace
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return ((SqlDouble)properties["LogSize"]).Value;
				}
				return -1;
			}
		}

		/// <summary>
		/// Returns space used by indexes in the views. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public double IndexesSpace
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return ((SqlDouble)properties["IndexSize"]).Value;
				}
				return -1;
			}
		}

		/// <summary>
		/// Returns space used by the data (table) storage. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public double DataSpace
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return ((SqlDouble)properties["DataSize"]).Value;
				}
				return -1;
			}
		}

		/// <summary>
		/// Returns reserved space not used for storing data in the views. <i> Supported MSSQL2000 and up. </i>
		/// </summary>
		public double UnusageSpace
		{
			get
			{
				if (Connection.Type == "SqlServer")
				{
					if (properties == null) getProperties();
					return ((SqlDouble)properties["UnusedSize"]).Value;
				}
				return -1;
			}
		}
        
		/// <summary>
		/// The id and the other getters below return null, false, Off or an empty default before
		/// 2012 and skip loading.
		/// </summary>
		public int? DefaultLanguageId
		{
            get
			{
				int? value = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
				{
					if (properties == null) getProperties();

                    // The as-cast yields null for anything that is not a boxed Int16, such as
                    // DBNull.
                    var temp = properties["DefaultLanguageId"] as Int16?;

					if (temp != null)
					{
						value = temp;
					}
				}

			    return value;
			}
		}

		public string DefaultLanguage
		{
            get
            {
                string outputResult = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    // The language name is read as stored, without conversion.
                    outputResult = (string)properties["DefaultLanguageName"];
                }

                return outputResult;
            }
		}

		public int? DefaultFulltextLanguageId
		{
            get
            {
                int? outputResult = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    // Both null and DBNull are treated as missing before unboxing to int.
                    if (properties["DefaultFulltextLanguageId"] != null && properties["DefaultFulltextLanguageId"] != DBNull.Value)
                    {
                        outputResult = (int)properties["DefaultFulltextLanguageId"];
                    }
                }

                return outputResult;
            }
		}

		public string DefaultLanguageFulltext
		{
            get
            {
                string outputResult = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    outputResult = (string)properties["DefaultFulltextLanguageName"];
                }

                return outputResult;
            }
		}

		public bool NestedTriggersEnabled
		{
            get
            {
                bool outputResult = false;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    // Like the other flags, this is true only after the handler has rewritten the
                    // value to localizedTrue.
                    outputResult = ((string)properties["IsNestedTriggersOn"]).Equals(localizedTrue);
                }

                return outputResult;
            }
		}

		public bool TransformNoiseWordsEnabled
		{
            get
            {
                bool outputResult = false;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    outputResult = ((string)properties["IsTransformNoiseWordsOn"]).Equals(localizedTrue);
                }

                return outputResult;
            }
		}

		public int? TwoDigitalYearCutoff
		{
            get
            {
                int? outputResult = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }

                    // Any non-null value is converted with Convert.ToInt32 and returned at once,
                    // so the stored numeric type may differ from int.
                    if (properties["TwoDigitYearCutoff"] != null)
                    {
                        return Convert.ToInt32(properties["TwoDigitYearCutoff"]);
                    }
                }

                return outputResult;
            }
		}

		public EnumNonTransactedAccess NonTransactedAccess
		{
            get
            {
                var outputResult = EnumNonTransactedAccess.Off;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    // Blank values keep Off; otherwise the stored byte is cast to the enum.
                    if (!DoeUtils.IsBlankValue(properties["NonTransactedAccess"]))
                        outputResult = (EnumNonTransactedAccess)((byte)properties["NonTransactedAccess"]);
                }

                return outputResult;
            }
		}

		public String NonTransactedDirectoryName
		{
            get
            {
                String outputResult = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    outputResult = (String)properties["NonTransactedDirectoryName"];
                }

                return outputResult;
            }
		}

		public int? RecoveryTime
		{
            get
            {
                int? outputResult = null;

                if (new SSSqlPlatforms(this.Connection).Is2012OrLater)
                {
                    if (properties == null) getProperties();

                    // Returns the raw seconds, or null when the value is not a boxed int; the
                    // formatted text lives only in RecoveryTimeInSecondsStr.
                    outputResult = properties["RecoveryTimeInSeconds"] as int?;
                }

                return outputResult;
            }
		}

        #endregion

		/// <summary>
		/// Create control factory.
		/// </summary>
		/// <param name="trl">Trl.</param>
		/// <param name="oldControl">Old control.</param>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The grid is reused or created by CheckControl and then cleared, so each call
            // rebuilds the layout from scratch for the current platform.
            var sqlPlatform = new SSSqlPlatforms(trl.Connection);
            var voidVerticalGridControl = Quest.Toad.Norlera.ExtendedPropertyViewControl.CheckControl(trl, oldControl);
            voidVerticalGridControl.Categories.Clear();
            voidVerticalGridControl.Fields.Clear();
            var category = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "General"));
            // General becomes the default category; every field added below names its own category
            // explicitly.
            voidVerticalGridControl.DefaultCategory = category;

            if (sqlPlatform.Is2012OrLater)
            {
                var category2 = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "Containment"));
                // Field names must match the column names the handler renames or inserts, or the
                // grid has nothing to bind them to.
                voidVerticalGridControl.Fields.Add("ContainmentStr", category2);
                voidVerticalGridControl.Fields.Add("DefaultLanguageName", category2);
                voidVerticalGridControl.Fields.Add("DefaultFulltextLanguageName", category2);
                voidVerticalGridControl.Fields.Add("IsNestedTriggersOn", category2);
                voidVerticalGridControl.Fields.Add("IsTransformNoiseWordsOn", category2);
                voidVerticalGridControl.Fields.Add("TwoDigitYearCutoffStr", category2);

                var category3 = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "Filestream"));
                voidVerticalGridControl.Fields.Add("NonTransactedAccessStr", category3);
                voidVerticalGridControl.Fields.Add("NonTransactedDirectoryName", category3);
            }

            var category4 = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "Space Usage"));
            voidVerticalGridControl.Fields.Add("TotalSizeStr", category4);
            // Added on every platform, but CapacityStr is filled only by the handler's Azure
            // branch.
            voidVerticalGridControl.Fields.Add("CapacityStr", category4);
            //In portal version removed
            if (!sqlPlatform.IsAzure)
            {
                // These space, file and backup fields correspond to columns built only in the
                // handler's on-premises branch.
                voidVerticalGridControl.Fields.Add("LogSizeStr", category4);
                voidVerticalGridControl.Fields.Add("DataSizeStr", category4);
                voidVerticalGridControl.Fields.Add("IndexSizeStr", category4);
                voidVerticalGridControl.Fields.Add("UnusedSizeStr", category4);
                voidVerticalGridControl.Fields.Add("UnallocatedSpaceStr", category4);

                var category5 = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "Files"));
                voidVerticalGridControl.Fields.Add("DefaultFileGroup", category5);
                voidVerticalGridControl.Fields.Add("PrimaryFilePath", category5);

                var category6 = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "Backup"));
                voidVerticalGridControl.Fields.Add("LastFullBackupDateStr", category6);
                voidVerticalGridControl.Fields.Add("LastDiffBackupDateStr", category6);
                voidVerticalGridControl.Fields.Add("LastLogBackupDateStr", category6);
            }

            // Service Broker fields appear for 2005 and later outside Azure, matching the
            // handler's guarded renames of those columns.
            if (sqlPlatform.Is2005OrLater && !sqlPlatform.IsAzure)
            {
                var category7 = voidVerticalGridControl.Categories.Add(Global.GetString(typeof(DatabasePropertiesTrl), "Service Broker"));
                voidVerticalGridControl.Fields.Add("IsBrokerEnabled", category7);
                voidVerticalGridControl.Fields.Add("ServiceBrokerGuid", category7);
            }

            // The TRL is attached after the layout is complete.
            voidVerticalGridControl.Trl = trl;
            return voidVerticalGridControl;
        }

		/// <summary>
		/// Init SQL.
		/// </summary>
		public static void Init()
		{
			// Registers the 2012 query as the base variant for "SqlServer" 11.0, then adds
			// variants for 9.0, 8.0 and "SqlAzure" 10.25. Each variant is keyed by connection type
			// and version string.
			databasePropertiesSql = new Sql(typeof(DatabasePropertiesTrl), "ListDatabaseProperties", "List Database Properties", Quest.Toad.SqlServer.Query.Databases.DatabaseProperties2012, "SqlServer", "11.0");
			databasePropertiesSql.Add(Quest.Toad.SqlServer.Query.Databases.DatabaseProperties2005, "SqlServer", "9.0");
			databasePropertiesSql.Add(Quest.Toad.SqlServer.Query.Databases.DatabaseProperties2K, "SqlServer", "8.0");
			databasePropertiesSql.Add(Quest.Toad.SqlServer.Query.Databases.AzureDatabaseProperties1_0, "SqlAzure", "10.25");
		}

		public TrlChartController GetController()
		{
			// Each call returns a new chart controller wrapping this instance.
			return new DatabasePropertyTrlChartController(this);
		}

        /// <summary>
		/// Create TRL string description
		/// </summary>
		public static string GetTrlLocation(IConnection connection, string databaseName)
		{
			// Builds the TRL from the connection's TRL type with object type DATABASE, schema set
			// to the database name, and object PROPERTIES. The constructor later reads that schema
			// back as @DatabaseName.
			TrlParser parser = new TrlParser(connection.TypeTrl);
			parser.Type = "DATABASE";
			parser.Schema = databaseName;
			parser.DatabaseObject = "PROPERTIES";
			return parser.Trl;
		}

        /// <summary>
		/// Create TRL for database properties
		/// </summary>
		public static DatabasePropertiesTrl GetTrl(IConnection connection, string databaseName)
		{
			// Creates an instance from the TRL built above; Init must already have run so the
			// query is set.
			return new DatabasePropertiesTrl(GetTrlLocation(connection, databaseName), connection);
		} 
	}
}
