using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Databases {
    /// <summary>
    /// The files of one database read for the editors: each row of the files query (the one the
    /// Files tab shows) becomes a FileProperties object. The database name comes from the Schema
    /// part of the locator. It also remembers, per server, the folder last picked when browsing for
    /// database files.
    /// </summary>
    public sealed class DatabaseFilesTrl : SqlTrl {
        static Sql databaseFilesSql;

        /// <summary>
        /// The folder last chosen when browsing for database files, per server.
        /// </summary>
        static readonly Dictionary<string, string> lastPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private ScriptOptions scriptOptions = new ScriptOptions();

        public DatabaseFilesTrl(string trl, IConnection conn) :
                base(trl, conn) {
            this.Name = Strings.GetLocalizedName("Files");

            this.Sql = databaseFilesSql;
            this.Parameters = new object[]{
                new SqlParameter("@DatabaseName", this.Parser.Schema)
            };
        }

        protected override object EncapsulateData(object data) {
            return new SqlServerListCache(this, data);
        }

        /// <summary>
        /// The script options handed to every FileProperties built by Files.
        /// </summary>
        public ScriptOptions ScriptOptions {
            get { return scriptOptions; }
            set { scriptOptions = value; }
        }

        /// <summary>
        /// A new list of the database's files on every read, each in the Unchanged state with its
        /// initial state taken. Sizes come back from the server in KB and are given in MB.
        /// </summary>
        public List<FileProperties> Files {
            get {
                List<FileProperties> files = new List<FileProperties>();
                FastTable fastTable = FastTable;
                if (fastTable == null || fastTable.Columns.Count <= 0)
                    return files;

                bool logFound = false;
                foreach (FastRow row in fastTable) {
                    int fileType = DoeUtils.ReadIntField(row, "FileType", 0);
                    EnumDatabaseFileType type;
                    switch (fileType) {
                        case 1:
                            type = EnumDatabaseFileType.Log;
                            break;
                        case 2:
                            type = EnumDatabaseFileType.Filestream;
                            break;
                        case 0:
                            type = EnumDatabaseFileType.Data;
                            break;
                        default:
                            type = EnumDatabaseFileType.File;
                            break;
                    }

                    FileProperties file = new FileProperties(Connection, type, scriptOptions);
                    file.SetLogicalName((string)row["Name"]);
                    file.LogicalNameWasManuallyChanged = false;

                    string physicalName = (string)row["FileName"];
                    file.Path = Path.GetDirectoryName(physicalName);
                    file.Filename = Path.GetFileName(physicalName);

                    if (type == EnumDatabaseFileType.Log) {
                        file.Filegroup = FileProperties.NotApplicableFG;
                        // The first log file is the one new log files are placed beside.
                        file.DefaultLogFile = !logFound;
                        logFound = true;
                    }
                    else {
                        // The editor links the file to its filegroup through FilegroupID; the name
                        // stands in until then.
                        file.FilegroupID = DoeUtils.ReadIntField(row, "FilegroupID", 0);
                        string filegroup = row["Filegroup"] as string;
                        file.Filegroup = new FilegroupProperties(filegroup ?? String.Empty);
                        file.DefaultDataFile = DoeUtils.ReadSqlBooleanField(row, "IsPrimaryFile");
                    }

                    file.InitialSize = (int)Math.Round(ReadDouble(row, "Size") / 1024.0);

                    // Growth is in KB unless it is a percentage; MaxSize 0 means the file does not
                    // grow and a negative MaxSize means unlimited growth.
                    double growth = ReadDouble(row, "Growth");
                    double maxSize = ReadDouble(row, "MaxSize");
                    bool isPercentGrowth = DoeUtils.ReadSqlBooleanField(row, "IsPercentGrowth");
                    file.AutogrowProperties.AutomaticallyGrow = growth > 0 && maxSize != 0;
                    file.AutogrowProperties.GrowType = isPercentGrowth ? EnumDatabaseFileGrowType.ByPercent : EnumDatabaseFileGrowType.InMegabytes;
                    if (isPercentGrowth) {
                        file.AutogrowProperties.AutoGrowInPercents = (int)growth;
                    }
                    else {
                        file.AutogrowProperties.AutoGrowInMegabytes = (int)Math.Round(growth / 1024.0);
                    }
                    file.AutogrowProperties.UnrestrictedFileGrow = maxSize < 0;
                    if (maxSize > 0) {
                        file.AutogrowProperties.MaxFileGrow = (int)Math.Round(maxSize / 1024.0);
                    }

                    file.ObjectState = EnumObjectState.Unchanged;
                    file.SetInitialState();
                    files.Add(file);
                }
                return files;
            }
        }

        private static double ReadDouble(FastRow row, string column) {
            object value = row[column];
            if (value is SqlDouble) {
                SqlDouble sqlDouble = (SqlDouble)value;
                return sqlDouble.IsNull ? 0 : sqlDouble.Value;
            }
            if (value == null || value is DBNull) {
                return 0;
            }
            return Convert.ToDouble(value);
        }

        public static void Init() {
            // Text is chosen by server version: 10.0 and up, 9.0, or 8.0; the same texts as the
            // Files tab.
            databaseFilesSql = new Sql(typeof(DatabaseFilesTrl), "DatabaseFilesInfo", "Read Database Files",
                    Query.Databases.DatabaseFiles2008, "SqlServer", "10.0");
            databaseFilesSql.Add(Query.Databases.DatabaseFiles2005, "SqlServer", "9.0");
            databaseFilesSql.Add(Query.Databases.DatabaseFiles2K, "SqlServer", "8.0");
        }

        /// <summary>
        /// The files of the database a database trl points at.
        /// </summary>
        public static DatabaseFilesTrl GetDatabaseFilesTrl(ITrl databaseTrl) {
            return GetDatabaseFilesTrl(databaseTrl.Connection, databaseTrl.Location);
        }

        /// <summary>
        /// The files of the database at the given database location.
        /// </summary>
        public static DatabaseFilesTrl GetDatabaseFilesTrl(IConnection connection, string databaseLocation) {
            TrlParser parser = new TrlParser(databaseLocation);
            string location = DatabaseTrl.GetDatabaseTrlLocation(connection, parser.Schema) + "/DATABASEFILES";
            return new DatabaseFilesTrl(location, connection);
        }

        /// <summary>
        /// The folder last saved for the trl's server, or an empty string.
        /// </summary>
        public static string GetPath(ITrl trl) {
            string path;
            lock (lastPaths) {
                if (lastPaths.TryGetValue(GetServerKey(trl), out path))
                    return path;
            }
            return string.Empty;
        }

        public static void SavePath(ITrl trl, string path) {
            lock (lastPaths) {
                lastPaths[GetServerKey(trl)] = path;
            }
        }

        private static string GetServerKey(ITrl trl) {
            return trl.Connection.TypeTrlPath;
        }
    }
}
