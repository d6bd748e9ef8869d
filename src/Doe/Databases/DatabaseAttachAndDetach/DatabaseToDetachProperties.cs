/*
 * Holds one database's detach settings and state for a detach dialog, and turns a list of them
 * into a T-SQL detach script. CreateDatabaseToDetachProperties fills an instance from a
 * DatabaseTrl and the detach properties fetched for it. It derives Status and Message from the
 * active connection count and starts with full-text catalogs kept, connections not dropped and
 * statistics not updated. The properties are plain get/set wrappers over private fields, so a
 * dialog can change any of them before GetScript reads the list. GetScript needs at least one item
 * and emits, per database, an optional block that kills its sessions, a switch to single-user mode
 * and a call to sp_detach_db.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Databases.DatabaseAttachAndDetach
{
    public sealed class DatabaseToDetachProperties
    {
        #region Class Constructors

        public static DatabaseToDetachProperties CreateDatabaseToDetachProperties(DatabaseTrl dbTrl)
        {
            // The fetched values are copied into the new instance here, so it reflects the
            // database state at creation time.
            Quest.Toad.SqlServer.Trl.Databases.DatabaseDetachPropertiesTrl databaseDetachProperties =
                 Quest.Toad.SqlServer.Trl.Databases.DatabaseDetachPropertiesTrl.GetDatabaseDetachPropertiesTrl(dbTrl);

            DatabaseToDetachProperties databaseDetachProp = new DatabaseToDetachProperties();
            databaseDetachProp.Trl = dbTrl;
            // The database name is taken from the parser's Schema value of the database object.
            databaseDetachProp.NameDataBase = dbTrl.Parser.Schema;
            databaseDetachProp.ReplicationOption = databaseDetachProperties.ReplicationOptions;
            databaseDetachProp.IsUpdatable = databaseDetachProperties.IsUpdatable;
            databaseDetachProp.ActiveConnectionCount = databaseDetachProperties.ActiveConnectionsQuantity;
            databaseDetachProp.UpdateStatistics = false;

            // With 0 active connections Status reads "Ready", otherwise "Not ready"; both strings
            // are looked up through Global.GetString.
            if (databaseDetachProp.ActiveConnectionCount == 0)
            {
                databaseDetachProp.Status = Global.GetString(typeof(DatabaseToDetachProperties), "Ready");
            }
            else
            {
                databaseDetachProp.Status = Global.GetString(typeof(DatabaseToDetachProperties), "Not ready");
            }
            // Message is set only when connections exist; for example, 3 connections gives "3"
            // followed by the localized "Active connection(s)" text, and with 0 it stays null.
            if (databaseDetachProperties.ActiveConnectionsQuantity > 0)
            {
                databaseDetachProp.Message = string.Format("{0} {1}", databaseDetachProp.ActiveConnectionCount, Global.GetString(typeof(DatabaseToDetachProperties), "Active connection(s)"));
            }

            databaseDetachProp.KeepFullTextCatalogs = true;
            databaseDetachProp.DropConnections = false;

            return databaseDetachProp;
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Option used during replication
        /// </summary>
        public bool ReplicationOption
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._replicationOption;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._replicationOption = value;
            }
        }

        /// <summary>
        /// This is not used during the database attach or detach process
        /// </summary>
        public bool IsUpdatable
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._isUpdatable;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._isUpdatable = value;
            }
        }
        /// <summary>
        /// Active connection count
        /// </summary>
        public int ActiveConnectionCount
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._activeConnectionsCount;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._activeConnectionsCount = value;
            }
        }
        /// <summary>
        /// Drop connections before detaching
        /// </summary>
        public bool DropConnections
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._dropConnections;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._dropConnections = value;
            }
        }

        /// <summary>
        /// Action on Full Text Catalogs during detach
        /// </summary>
        public bool KeepFullTextCatalogs
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._keepFullTextCatalogs;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._keepFullTextCatalogs = value;
            }
        }

        /// <summary>
        /// Message column data
        /// </summary>
        public string Message
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._message;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._message = value;
            }
        }

        /// <summary>
        /// Database Name
        /// </summary>
        public string NameDataBase
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._name;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._name = value;
            }
        }

        /// <summary>
        /// Update Statistics
        /// </summary>
        public bool UpdateStatistics
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._updatestatistics;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._updatestatistics = value;
            }
        }

        /// <summary>
        /// Database Owner or Schema
        /// </summary>
        public string OwnerOrSchema
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._ownerOrSchema;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._ownerOrSchema = value;
            }
        }

        /// <summary>
        /// Database Status
        /// </summary>
        public string Status
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._status;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._status = value;
            }
        }

        /// <summary>
        /// Property Trl
        /// </summary>
        public DatabaseTrl Trl
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._databaseTrl;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this._databaseTrl = value;
            }
        }

        #endregion

        #region Class Methods
        public static string GetScript(List<DatabaseToDetachProperties> databasesList)
        {
            // The list must hold at least one item, because the first item's connection version
            // decides whether the full-text option is written for every database in the script.
            Quest.Toad.Db.IConnection conn = databasesList[0].Trl.Connection;
            StringBuilder script = new StringBuilder();

            foreach (DatabaseToDetachProperties item in databasesList)
            {
                // The builder is empty only before the first item, so USE [master] and the batch
                // separator are written once at the top, keeping the session outside the databases
                // being detached.
                if (script.Length == 0)
                {
                    script.AppendLine("USE [master];");
                    script.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                }

                // The session-killing block is emitted only when DropConnections is set and that
                // item's server major version is above 8; it walks sys.sysprocesses for every
                // session whose dbid matches the database and runs kill on each.
                if(item.DropConnections && item.Trl.Connection.Version.Major > 8)
                {
                    script.AppendLine("DECLARE @sess_id nvarchar(10);");
                    script.AppendFormat("DECLARE records CURSOR LOCAL FOR SELECT spid FROM sys.sysprocesses WHERE dbid = db_id({0}); ", DoeUtils.EncloseInScriptString(item.NameDataBase)).AppendLine();
                    script.AppendLine("OPEN records; ");
                    script.AppendLine("FETCH NEXT FROM records into @sess_id;");
                    script.AppendLine("WHILE @@FETCH_STATUS = 0");
                    script.AppendLine("BEGIN");
                    script.AppendLine("  PRINT @sess_id;");
                    // @sess_id holds the session id as a string, so it can be concatenated into the
                    // kill command.
                    script.AppendLine("  EXEC (N'kill ' + @sess_id);");
                    script.AppendLine("  FETCH NEXT FROM records INTO @sess_id;");
                    script.AppendLine("END;");
                    script.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                }

                // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back open transactions and disconnects
                // other users so the detach can proceed. The name goes in brackets with ] doubled,
                // so a]b becomes [a]]b], and a null name becomes [].
                script.AppendFormat("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;", (item.NameDataBase ?? string.Empty).Replace("]", "]]"));
                script.AppendLine(" ");
                script.AppendLine("GO");
                script.AppendFormat("EXEC sp_detach_db @dbname = {0}", DoeUtils.EncloseInScriptString(item.NameDataBase));
                // @skipchecks is the inverse of UpdateStatistics: true writes 'false', so
                // sp_detach_db runs UPDATE STATISTICS before detaching, while the default false
                // writes 'true'.
                script.AppendFormat(", @skipchecks = '{0}'", item.UpdateStatistics ? "false" : "true");
                // @keepfulltextindexfile is written only when the first item's server major
                // version is 9 or later, with KeepFullTextCatalogs true writing 'true'.
                if (conn.Version.Major >= 9)
                {
                    script.AppendFormat(", @keepfulltextindexfile='{0}'", item.KeepFullTextCatalogs ? "true" : "false");
                }

                script.AppendLine();
                script.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            }

            return script.ToString();
        }
        #endregion

        #region Fields
        private DatabaseTrl _databaseTrl;
        private bool _replicationOption;
        private bool _isUpdatable;

        private bool _updatestatistics;
        private int _activeConnectionsCount;
        private bool _dropConnections;
        private bool _keepFullTextCatalogs;
        private string _ownerOrSchema;
        private string _name;
        private string _status;
        private string _message;
        #endregion

    }
}
