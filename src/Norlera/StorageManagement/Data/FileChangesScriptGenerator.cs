/*
 * Builds a T-SQL script that relocates the database files described by a FileChangesCollection.
 * GetScript joins three sections in order: take each affected database offline, describe the file
 * moves and update the file metadata, then bring the databases back online. Each section reads the
 * same collection and returns an empty string when it is empty, so GetScript then returns an empty
 * string as well. Statement endings are added by Common.ScriptUtils using script options fetched
 * for the connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    public class FileChangesScriptGenerator
    {
        readonly FileChangesCollection _fileChangesCollection;
        readonly IConnection _connection;

        public FileChangesScriptGenerator(FileChangesCollection fileChanges, IConnection connection)
        {
            _fileChangesCollection = fileChanges;
            _connection = connection;
        }

        public string GetScript()
        {
            var builder = new StringBuilder();

            builder.Append(GenerateDatabasesOfflineScript());
            builder.Append(GenerateModifyFilesScript());
            builder.Append(GenerateDatabasesOnlineScript());

            return builder.ToString();
        }

        public string GenerateModifyFilesScript()
        {
            if (_fileChangesCollection.Count == 0)
            {
                return string.Empty;
            }

            var scriptOptions = ScriptOptions.GetScriptOptionsForDOE(_connection);

            var builder = new StringBuilder();
            var descriptionShell = new StringBuilder();

            descriptionShell.AppendLine(Util.Global.GetString(GetType(), "-- 2. Move the file or files to the new location. "));
            descriptionShell.Append("/*");
            descriptionShell.Append(
@"
     You can either use xp_cmdshell or native file management tool like Windows Explorer 
     to move database files physically to the new location. 
");
            descriptionShell.Append(Environment.NewLine);

            builder.AppendLine(Util.Global.GetString(GetType(), "-- 3. Update database metadata."));

            foreach (var record in _fileChangesCollection)
            {
                // Each path goes through EscapeQuotes because it sits inside the single-quoted
                // xp_cmdshell literal. The old path comes from OriginalRecord and the new path
                // from ChangedRecord.
                descriptionShell.AppendFormat(@"     EXEC xp_cmdshell 'MOVE ""{0}"" ""{1}""'", EscapeQuotes(record.OriginalRecord.FilePath), EscapeQuotes(record.ChangedRecord.FilePath));
                descriptionShell.AppendLine();
                descriptionShell.Append("     GO");
                descriptionShell.Append(Environment.NewLine);

                // The database name and logical file name come from the original record and are
                // bracketed by EncloseInSquareBrackets; only the physical path takes the new
                // value.
                builder.AppendFormat(
                    @"ALTER DATABASE {0} MODIFY FILE ( NAME = {1}, FILENAME = '{2}')",
                    Common.ScriptUtils.EncloseInSquareBrackets(record.OriginalRecord.DatabaseName),
                    Common.ScriptUtils.EncloseInSquareBrackets(record.OriginalRecord.LogicalFileName),
                    EscapeQuotes(record.ChangedRecord.FilePath));
                Common.ScriptUtils.AppendSemicolumnAndGo(builder, scriptOptions);
                builder.Append(Environment.NewLine);
            }
            descriptionShell.AppendLine("*/");
            descriptionShell.Append(Environment.NewLine);

            return descriptionShell.Append(builder.ToString()).ToString();
        }

        public string GenerateDatabasesOfflineScript()
        {
            if (_fileChangesCollection.Count == 0)
            {
                return string.Empty;
            }
            var scriptOptions = ScriptOptions.GetScriptOptionsForDOE(_connection);

            var databases = new List<string>();

            var builder = new StringBuilder();
            builder.AppendLine(Util.Global.GetString(GetType(), "-- 1. Take databases offline"));
            // Collects distinct database names in the order first seen. For example, files in DbA,
            // DbB, DbA give DbA, DbB, so each database is taken offline once. Contains compares
            // case-sensitively, so names that differ only in case count as separate databases.
            foreach (var fileChange in _fileChangesCollection)
            {
                if (!databases.Contains(fileChange.OriginalRecord.DatabaseName))
                {
                    databases.Add(fileChange.OriginalRecord.DatabaseName);
                }
            }

            foreach (var database in databases)
            {
                // Each database is switched to single-user before SET OFFLINE.
                builder.Append(Common.ScriptUtils.GenerateSetSingleUserDatabaseAndGo(database, scriptOptions, false));
                builder.AppendFormat("ALTER DATABASE {0} SET OFFLINE", Common.ScriptUtils.EncloseInSquareBrackets(database));
                Common.ScriptUtils.AppendSemicolumnAndGo(builder, scriptOptions);
                builder.Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        public string GenerateDatabasesOnlineScript()
        {
            if (_fileChangesCollection.Count == 0)
            {
                return string.Empty;
            }

            var scriptOptions = ScriptOptions.GetScriptOptionsForDOE(_connection);

            var databases = new List<string>();

            var builder = new StringBuilder();
            builder.AppendLine(Util.Global.GetString(GetType(), "-- 4. Bring databases online"));
            foreach (var fileChange in _fileChangesCollection)
            {
                if (!databases.Contains(fileChange.OriginalRecord.DatabaseName))
                {
                    databases.Add(fileChange.OriginalRecord.DatabaseName);
                }
            }

            // Reverses the order used by the offline step: SET ONLINE comes first, then the switch
            // back to multi-user.
            foreach (var database in databases)
            {
                builder.AppendFormat("ALTER DATABASE {0} SET ONLINE", Common.ScriptUtils.EncloseInSquareBrackets(database));
                Common.ScriptUtils.AppendSemicolumnAndGo(builder, scriptOptions);

                builder.AppendLine();

                builder.Append(Common.ScriptUtils.GenerateSetMultiUserDatabaseAndGo(database, scriptOptions));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Doubles each single quote for a T-SQL string literal, so a'b becomes a''b; null stays
        /// null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
