/*
 * Holds one database to be attached from its primary file and builds the attach script for a list
 * of them. The constructor sets a default browse folder from the server's SQL path and starts with
 * an empty file list. After FileLocation is set, LoadDataAttathProperties reads the database name
 * and its child files from the server. The static GetScript then turns each entry's selected files
 * into CREATE DATABASE … FOR ATTACH and, on version 9 or later, an owner change. UsersList
 * supplies the login names offered as owners.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Databases.DatabaseAttachAndDetach
{
    public sealed class DatabaseToAttachProperties
    {
        #region Private fields
        private string _name;
        private ITrl _databaseTrl = null;
        private String _ownerOrSchema;
        private String _fileLocation;
        private String _selectPath;
        private String _attachName;
        private String _attachAs;
        private bool _hasLogs;

        private List<DatabaseChildFilesProperties> _childFiles = null;        
        #endregion Private fields

        public DatabaseToAttachProperties(ITrl dbTrl)
        {
            _databaseTrl = dbTrl;

            ReadSqlPathTrl readSqlPath = ReadSqlPathTrl.GetReadSqlPathTrl(dbTrl);
            
            // Appends "\Data" to the Patch value, so "C:\SQL" becomes "C:\SQL\Data".
            _selectPath = readSqlPath.Patch + "\\Data";
            _fileLocation = String.Empty;
            _name = String.Empty;
            _ownerOrSchema = String.Empty;
            _attachName = String.Empty;
            // An empty list keeps MissedFilesCount and GetScript working before any file has been
            // loaded.
            this.ChildFiles = new List<DatabaseChildFilesProperties>();
        }

        /// <summary>
        /// Counts child files whose FileExists is false; it is 0 for an empty list.
        /// </summary>
        public int MissedFilesCount
        {
            get
            {
                int missedFilesCount = 0;

                foreach (DatabaseChildFilesProperties childFile in _childFiles)
                {
                    if (!childFile.FileExists)
                    {
                        missedFilesCount++;
                    }
                }

                return missedFilesCount;
            }
        }

        #region Properties
        [Browsable(false)]
        public string NameDataBase
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public bool HasLogs
        {
            get { return _hasLogs; }
        }

        public String OwnerOrSchema
        {
            get { return _ownerOrSchema; }
            set { _ownerOrSchema = value; }
        }

        public String FileLocation
        {
            get { return _fileLocation; }
            set { _fileLocation = value; }
        }

        public String AttachName
        {
            get { return _attachName; }
            set { _attachName = value; }
        }

        public String AttachAs
        {
            get { return _attachAs; }
            set { _attachAs = value; }
        }

        [Browsable(false)]
        public List<DatabaseChildFilesProperties> ChildFiles 
        {
            get { return _childFiles; }
            set { _childFiles = value; }
        }

        [Browsable(false)]
        public String SelectPath
        {
            get { return _selectPath; }
            set { _selectPath = value; }
        }

        [Browsable(false)]
        public string PrimaryDatabaseFilePath
        {
            get
            {
                if (_fileLocation.Length == 0)
                    return string.Empty;

                // Keeps everything up to and including the last backslash, so "D:\db\a.mdf" gives
                // "D:\db\"; with no backslash LastIndexOf is -1 and the result is empty.
                return _fileLocation.Substring(0, _fileLocation.LastIndexOf("\\") + 1);
            }
        }

        [Browsable(false)]
        public string PrimaryDatabaseFileName
        {
            get
            {
                if (_fileLocation.Length == 0)
                    return string.Empty;

                // Takes the text after the last backslash, so "D:\db\a.mdf" gives "a.mdf"; with no
                // backslash the whole string is returned.
                return _fileLocation.Substring(_fileLocation.LastIndexOf("\\") + 1);                
            }
        }
        #endregion Properties

        public static string GetScript(List<DatabaseToAttachProperties> databasesList)
        {
            StringBuilder sb = new StringBuilder();

            // The first entry's connection decides the server version for every database, so the
            // list must not be empty.
            IConnection conn = databasesList[0]._databaseTrl.Connection;

            foreach (DatabaseToAttachProperties dbAttach in databasesList)
            {
                // The buffer is empty only before the first database, so the USE [master] header
                // is written once per script.
                if (sb.Length == 0)
                {
                    sb.AppendLine("USE [master];");
                    sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                }
                
                sb.AppendFormat("CREATE DATABASE {0} ON\n", DoeUtils.EncloseInSquareBrackets(dbAttach.AttachAs));

                bool blnFirstEncountered = true;
                bool blnLogFileAdded = false;
                bool skippedLogs = false;

                for (int iFileCounter = 0; iFileCounter < dbAttach.ChildFiles.Count; iFileCounter++)
                {
                    // Selected non-log files are joined with ",\n" after the ON clause; unselected
                    // data files are left out.
                    if (dbAttach.ChildFiles[iFileCounter].FileType != EnumDatabaseFileType.Log
                        && dbAttach.ChildFiles[iFileCounter].Selected)
                    {
                        if (!blnFirstEncountered)
                        {
                            sb.Append(",\n");
                        }
                        sb.AppendFormat("( FILENAME = {0} )", DoeUtils.EncloseInScriptString(dbAttach.ChildFiles[iFileCounter].FilePath));
                        blnFirstEncountered = false;
                    }
                }
                sb.Append("\n");

                blnFirstEncountered = true;

                for (int iLogCounter = 0; iLogCounter < dbAttach.ChildFiles.Count; iLogCounter++)
                {
                    if (dbAttach.ChildFiles[iLogCounter].FileType == EnumDatabaseFileType.Log)
                    {
                        if (dbAttach.ChildFiles[iLogCounter].Selected)
                        {
                            if (!blnFirstEncountered)
                            {
                                sb.Append(",\n");
                            }
                            else
                            {
                                // Only the first selected log file writes the LOG ON clause; later
                                // ones are only comma-separated.
                                sb.Append("LOG ON\n");
                            }

                            sb.AppendFormat("( FILENAME = {0} )", DoeUtils.EncloseInScriptString(dbAttach.ChildFiles[iLogCounter].FilePath));
                            blnFirstEncountered = false;
                            blnLogFileAdded = true;
                        }
                        else
                        {
                            // Any unselected log file switches the statement to FOR
                            // ATTACH_REBUILD_LOG. Example: with two log files and one selected,
                            // the script gets LOG ON with one file and ends in FOR
                            // ATTACH_REBUILD_LOG.
                            skippedLogs = true;
                        }
                    }
                }
                // Adds a newline only after a written log list, so the FOR clause starts on its
                // own line either way.
                if (blnLogFileAdded)
                {
                    sb.Append("\n");
                }
                if (skippedLogs)
                {
                    sb.Append("FOR ATTACH_REBUILD_LOG");
                }
                else
                {
                    sb.Append("FOR ATTACH");
                }
                    
                sb.AppendLine();
                
                sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);

                // changing the owner after attach to the owner for the database before the detach
                if (conn.Version.Major >= 9)
                {
                    // Ownership is changed only when the attached database is currently owned by
                    // the executing login; sp_changedbowner then sets OwnerOrSchema as the owner.
                    sb.AppendFormat("if exists (select name from master.sys.databases sd where name = {0} and SUSER_SNAME(sd.owner_sid) = SUSER_SNAME() ) ",
                                     DoeUtils.EncloseInScriptString(dbAttach._attachAs));
                    sb.AppendFormat("EXEC {0}.dbo.sp_changedbowner @loginame={1}, @map=false",
                                    DoeUtils.EncloseInSquareBrackets(dbAttach.AttachAs),
                                    DoeUtils.EncloseInScriptString(dbAttach._ownerOrSchema));
                    sb.AppendLine();
                    sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                }
            }
            return sb.ToString();
        }

        #region Public Methods
        /// <summary>
        /// Needs FileLocation set first; the path has its quotes doubled before the server queries.
        /// </summary>
        public void LoadDataAttathProperties()
        {
            DatabaseFileInfoTrl databaseFileInfoTrl = DatabaseFileInfoTrl.GetDatabaseFileInfoTrl(
                _databaseTrl,
                DoeUtils.DuplicateQuotas(_fileLocation)
            );

            // The attach name starts as the database name reported for the primary file.
            _name = _attachAs = databaseFileInfoTrl.NameDatabase;
            // The default owner is the connection's TrueUserName.
            _ownerOrSchema = _databaseTrl.Connection.ConnectOptions.TrueUserName;
            _childFiles = new List<DatabaseChildFilesProperties>();

            DatabaseChildFilesTrl databaseChildFilesTrl = DatabaseChildFilesTrl.GetDatabaseChildFilesTrl(
                _databaseTrl,
                DoeUtils.DuplicateQuotas(_fileLocation)
            );
            _childFiles = databaseChildFilesTrl.ChildFiles;
            _hasLogs = false;
            
            foreach (DatabaseChildFilesProperties childFile in _childFiles)
            {
                // Primary files take their path from FileLocation; while scanning, HasLogs is set
                // if any child file is a log.
                if (childFile.IsPrimaryFile) childFile.SetPath(FileLocation);
                if (childFile.FileType == EnumDatabaseFileType.Log) _hasLogs = true;
            }            
        }
        #endregion Public Methods

        /// <summary>
        /// Loads valid user list for the current server
        /// </summary>
        public static List<string> UsersList(ITrl dbAttachTrl)
        {
            List<string> userList = new List<string>();    

            LoginListTrl lgListTrl = LoginListTrl.GetLoginListTrl(dbAttachTrl.Connection);

            // Returns an empty list when the login list or its table is null.
            if ((lgListTrl != null) && (lgListTrl.FastTable != null))
            {
                foreach (FastData.FastRow row in lgListTrl.FastTable.Rows)
                {
                    userList.Add(
                        Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadField(row, "Name").ToString()
                    );
                }
            };

            return userList;
        }

    }
}
