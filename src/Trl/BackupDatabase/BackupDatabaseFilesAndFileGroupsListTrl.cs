/*
 * Loads the files and filegroups of one database for a backup dialog and groups the rows by
 * filegroup. Init registers one query text for SQL Server 8.0 and another for 9.0 under a single
 * Sql entry. The constructor binds the database name to @DatabaseName. The static factory builds
 * the TRL location from the connection's parser and invalidates the cache, so the next read gets
 * fresh rows. FileGroups turns the row table into one FileGroupProperties per distinct filegroup
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.BackupDatabase;

namespace Quest.Toad.SqlServer.Trl.BackupDatabase
{
    public sealed class BackupDatabaseFilesAndFileGroupsListTrl : SqlTrl
    {
        #region fields 

        /// <summary>
        /// Shared by all instances. The version-specific query texts are added later by Init.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof (BackupDatabaseFilesAndFileGroupsListTrl), "DatabaseFilesAndFileGroupsList", "Load files and filegroups for database");

        #endregion

	    public BackupDatabaseFilesAndFileGroupsListTrl(string databaseName, string uri, IConnection conn) : base(uri, conn)
        {
            SqlParameter parDatabase = new SqlParameter("@DatabaseName", databaseName);
            Sql = sqlStatement;
            Parameters = new object[] {parDatabase};
        }

        public static void Init()
	    {
            sqlStatement.Add(Query.BackupDatabase.BackupDatabaseFilesAndFileGroupsList2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.BackupDatabase.BackupDatabaseFilesAndFileGroupsList2005, "SqlServer", "9.0");
	    }

	    /// <summary>
	    /// Results are wrapped in a DBObjectLiveCache tied to this TRL.
	    /// </summary>
	    protected override object EncapsulateData(object data)
	    {
	        return new DBObjectLiveCache(this, data);
	    }

        /// <summary>
        /// Builds a new list on each read, with groups in the order their names first appear. Rows
        /// with an empty FileGroupName are skipped. A file is recorded only when both Name and
        /// FileName are non-empty, but its group is still listed. For example, rows
        /// (PRIMARY,a,a.mdf), (FG1,"",""), (PRIMARY,b,b.ndf) give PRIMARY with files a and b, then
        /// FG1 with no files.
        /// </summary>
        public  List<FileGroupProperties> FileGroups
        {
            get
            {
                // Maps each filegroup name to its index in fileGroups. Names are compared
                // case-sensitively.
                Hashtable hash = new Hashtable();
                List<FileGroupProperties> fileGroups = new List<FileGroupProperties>();
                int index = 0;
                foreach (Quest.FastData.FastRow r in FastTable.Rows)
                {
                    string fileGroupName = DoeUtils.ReadSqlStringField(r, "FileGroupName");
                    string name = DoeUtils.ReadSqlStringField(r, "Name");
                    string fileName = DoeUtils.ReadSqlStringField(r, "FileName");

                    if (!String.IsNullOrEmpty(fileGroupName))
                    {
                        if (hash.Contains(fileGroupName))
                        {
                            if (!string.IsNullOrEmpty(name) & !string.IsNullOrEmpty(fileName))
                            {
                                fileGroups[(int)hash[fileGroupName]].ListFiles.Add(new FileStruct(name, fileName));
                            }
                        }
                        else
                        {
                            FileGroupProperties fileGroup = new FileGroupProperties();
                            fileGroup.FileGroupName = fileGroupName;
                            if (!string.IsNullOrEmpty(name) & !string.IsNullOrEmpty(fileName))
                            {
                                fileGroup.ListFiles.Add(new FileStruct(name, fileName));
                            }
                            hash.Add(fileGroupName, index);
                            fileGroups.Add(fileGroup);
                            index++;
                        }
                    }
                }
                return fileGroups;
            }
        }

        public static BackupDatabaseFilesAndFileGroupsListTrl GetBackupDatabaseFilesAndFileGroupsListTrl(string databaseName, IConnection conn)
        {
            BackupDatabaseFilesAndFileGroupsListTrl res =
            new BackupDatabaseFilesAndFileGroupsListTrl(databaseName, GetBackupDatabaseFilesAndFileGroupsListTrlLocation(conn), conn);
            // Invalidated right away so the returned object does not serve earlier cached rows.
            res.InvalidateCache();

            return res;
        }

        /// <summary>
        /// Get TRL location for Database Files and FileGroups List
        /// </summary>
        /// <returns>TRL location</returns>
        public static string GetBackupDatabaseFilesAndFileGroupsListTrlLocation(IConnection conn)
        {
            TrlParser p = conn.GetParser();
            p.Type = "DATABASE";
            // The location is the connection's TRL with Type set to DATABASE, plus a fixed suffix.
            string uri = p.Trl + "/BACKUPDATABASEFILESANDFILEGROUPSLIST";
            return uri;
        }

    } // BackupDatabaseFilesAndFileGroupsListTrl
}
