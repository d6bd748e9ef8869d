/*
 * Wraps a database's filegroups as a node that runs a server-version-specific query and turns the
 * result rows into FilegroupProperties. The constructor binds the database name, read from the
 * parsed location, to @DatabaseName and attaches the shared query set that Init fills with scripts
 * for versions 8.0, 9.0 and 10.0. Static helpers build the location string and an instance from a
 * connection and database name. Filegroups then reads FastTable and skips it on Azure.
 */
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    public sealed class DatabaseFilegroupsTrl : SqlTrl
    {
        /// <summary>
        /// Shared by every instance and holds no scripts until Init adds them.
        /// </summary>
        private static Sql info = new Sql(
            typeof(DatabaseFilegroupsTrl),
            "DatabaseFilegroupsInfo",
            "Get information for database filegroups");
        
        public DatabaseFilegroupsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The database name comes from the Schema part of the location, the same part the ITrl
            // overload reads from another node.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
            Sql = info;
            Description =
                DoeUtils.GetGlobalizedName(Common.Utils.TrlTypeNameToToadObjectType(this));
        }


        /// <summary>
        /// Initializes the SQL scripts for each server version
        /// </summary>
        new public static void Init()
        {
            // MSSQL 2000
            info.Add(Query.Databases.DatabaseFilegroups2K, "SqlServer", "8.0");

            // MSSQL 2005
            info.Add(Query.Databases.DatabaseFilegroups2005, "SqlServer", "9.0");

            // MSSQL 2008+
            info.Add(Query.Databases.DatabaseFilegroups2008, "SqlServer", "10.0");
        }

        /// <summary>
        /// Gets the filegroups as a list of filegroup properties
        /// </summary>
        public List<FilegroupProperties> Filegroups
        {
            get
            {
                // On Azure the list stays empty and FastTable is not read, so callers get an empty
                // list, not null.
                List<FilegroupProperties> reply = new List<FilegroupProperties>();

                // Not supported on Azure
                if (!Common.Utils.IsAzure(Connection))
                {
                    // Each get walks FastTable again and builds new FilegroupProperties, so
                    // changes to a returned list are not kept.
                    foreach (FastRow row in FastTable)
                    {
                        FilegroupProperties x = new FilegroupProperties(DoeUtils.ReadSqlStringField(row, "Name"));
                        x.Id = DoeUtils.ReadSqlInt32Field(row, "ID");
                        x.Default = DoeUtils.ReadSqlBooleanField(row, "IsDefault");
                        x.ReadOnly = DoeUtils.ReadSqlBooleanField(row, "IsReadOnly");
                        x.ObjectState = EnumObjectState.Unchanged;
                        x.Filestream = DoeUtils.ReadSqlBooleanField(row, "IsFileStream");
                        reply.Add(x);
                    }
                }

                return reply;
            }
        }



        /// <summary>
        /// Reuses the given node's connection and takes its Schema part as the database name.
        /// </summary>
        internal static DatabaseFilegroupsTrl GetDatabaseFilegroupsTrl(ITrl itrl)
        {
            return GetDatabaseFilegroupsTrl(itrl.Connection, itrl.Parser.Schema);
        }

        /// <summary>
        /// Static method to get a DatabaseFilegroupsTrl
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public static DatabaseFilegroupsTrl GetDatabaseFilegroupsTrl(IConnection connection, string databaseName)
        {
            string trl = GetDatabaseFilegroupsTrlLocation(connection, databaseName);
            DatabaseFilegroupsTrl reply = new DatabaseFilegroupsTrl(trl, connection);
            return reply;
        }

        public static string GetDatabaseFilegroupsTrlLocation(IConnection connection, string database)
        {
            TrlParser parser = TrlHelper.GetParser(connection, database);
            // The type tag is set on a parser already seeded with the connection and database
            // before Trl rebuilds the location.
            parser.Type = "DATABASEFILEGROUPS";
            return parser.Trl;
        }


    }
}
