/*
 * Lists the objects defined by the system for a FileTable and answers whether a given name is one
 * of them. Init creates the shared Sql object with a SQL Server 11.0 text. Instances bind
 * database, table and owner from their location. Each result row becomes a plain BaseTrl at a
 * "CONSTRAINT" location built from the row's owner, name and type. IsSystemDefinedObject runs a
 * fresh list node per call and compares child names.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Quest.FastData;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public class FileTableSystemDefinedObjectsTrl : SqlTrl
    {
        /// <summary>
        /// Null until Init runs; instances copy the reference when constructed.
        /// </summary>
        static Sql sqlQuery;

        public FileTableSystemDefinedObjectsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = sqlQuery;
            // In this location Schema is the database, DatabaseObject the FileTable and Extra[1]
            // its schema.
            Parameters = new object[] {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Name", Parser.DatabaseObject),
                new SqlParameter("@Owner", Parser.Extra[1]) 
            };
        }

        public static void Init() {
            sqlQuery = new Sql(typeof(FileTableSystemDefinedObjectsTrl), "FileTableSystemDefinedObjectsTrl", "List of system defined objects for FILETABLE", Query.Tables.FileTableSystemDefinedObjects2012, "SqlServer", "11.0");
        }

        protected override Quest.Toad.Trl.ITrl CreateTrl(FastRow row)
        {
            // The row must hold string "Owner", "Name" and "Type" columns; the casts throw on
            // DBNull.
            string location = GetConstraintTrlLocation(Connection, Parser.Schema, (string)row["Owner"], (string)row["Name"], (string)row["Type"]);
            return new BaseTrl(location, Connection);
        }

        public static string GetTrlLocation(IConnection connection, string databaseName, string schemaName, string tableName)
        {
            string tableTrlLocation = TableTrl.GetTableTrlLocation(connection, databaseName, schemaName, tableName);
            // The list lives one level below the table's location.
            return tableTrlLocation + "/SYSTEM_DEFINED_OBJECTS_FOR_FILETABLE";
        }

        public static FileTableSystemDefinedObjectsTrl GetTrl(IConnection connection, string databaseName, string schemaName, string tableName)
        {
            string location = GetTrlLocation(connection, databaseName, schemaName, tableName);
            FileTableSystemDefinedObjectsTrl trl = new FileTableSystemDefinedObjectsTrl(location, connection);
            return trl;
        }

        static string GetConstraintTrlLocation(IConnection connection, string databaseName, string schemaName, string constraintName, string constrainType) {
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "CONSTRAINT";
            parser.Schema = databaseName;
            parser.DatabaseObject = constraintName;
            // The constraint location keeps the schema in Extra[1] and the constraint type in
            // Extra[2].
            parser.Extra = new string[] { string.Empty, schemaName, constrainType };
            return parser.Trl;
        }

        public static bool IsSystemDefinedObject(IConnection connection, string databaseName, string schemaName, string fileTableName, string constrainName) {
            // Servers below major version 11 answer false without running the query.
            if (connection.Version.Major < 11)
                return false;
            FileTableSystemDefinedObjectsTrl fileTableSystemDefinedObjectsTrl = GetTrl(connection, databaseName, schemaName, fileTableName);
            foreach (ITrl trl in fileTableSystemDefinedObjectsTrl.GetTrls()) {
                // String.Compare with two arguments is culture-sensitive and case-sensitive, so
                // names differing only in case do not match.
                if (String.Compare(trl.Parser.DatabaseObject, constrainName) == 0)
                    return true;
            }
            return false;
        }
    }
}
