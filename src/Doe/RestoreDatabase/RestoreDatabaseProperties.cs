using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// Holds the settings and options property sets of one restore and turns them into a restore
    /// script: native RESTORE DATABASE / RESTORE LOG statements, or the LiteSpeed extended
    /// procedures when every chosen backup was made with LiteSpeed.
    /// </summary>
    public sealed class RestoreDatabaseProperties : BaseGlobalizedObject
    {
        private readonly ITrl _trl;
        private RestoreDatabaseOptionsProperties _optionsProperties;
        private RestoreDatabaseSettingsProperties _settingsProperties;

        public RestoreDatabaseProperties(ITrl trl)
        {
            _trl = trl;
            // The settings read the LiteSpeed state from the options while they are built, so the
            // options must exist first.
            OptionsProperties = new RestoreDatabaseOptionsProperties(trl);
            SettingsProperties = new RestoreDatabaseSettingsProperties(trl, OptionsProperties);
        }

        public ITrl Trl
        {
            get { return _trl; }
        }

        public RestoreDatabaseOptionsProperties OptionsProperties
        {
            get { return _optionsProperties; }
            set { _optionsProperties = value; }
        }

        public RestoreDatabaseSettingsProperties SettingsProperties
        {
            get { return _settingsProperties; }
            set { _settingsProperties = value; }
        }

        /// <summary>
        /// The backup sets chosen for the restore, in the order they must be restored.
        /// </summary>
        public List<RestoreDatabaseSourceProperties> SelectedSources
        {
            get
            {
                var list = new List<RestoreDatabaseSourceProperties>();
                if (_settingsProperties == null || _settingsProperties.SoursesProperties == null)
                    return list;
                foreach (RestoreDatabaseSourceProperties source in _settingsProperties.SoursesProperties)
                {
                    if (source.Restore)
                        list.Add(source);
                }
                return list;
            }
        }

        /// <summary>
        /// Brings the options up to date with the chosen backups: LiteSpeed is used only when every
        /// chosen backup is a LiteSpeed backup; the first chosen backup becomes the source whose
        /// files the Destination page lists.
        /// </summary>
        public void LoadOptionsProperties()
        {
            _optionsProperties.UpdateBySources(SelectedSources);
            RestoreDatabaseSettingsProperties.GetFilesFromSource(_settingsProperties, _optionsProperties);
        }

        /// <summary>
        /// RESTORE is not allowed inside a user transaction, so the script always runs with
        /// auto-commit.
        /// </summary>
        public bool IsMustRunWithoutTransaction()
        {
            return true;
        }

        /// <summary>
        /// Returns the script restoring the chosen backup sets, one statement per set, each in its
        /// own batch. Every set but the last is restored WITH NORECOVERY; the last one takes the
        /// recovery state chosen by the user. The transaction log options (point in time, marked
        /// transaction) apply to the last log set.
        /// </summary>
        public string GetScript()
        {
            ScriptOptions scriptOptions = _optionsProperties.ScriptOptions ?? ScriptOptions;
            RestoreDatabaseSettingsProperties settings = _settingsProperties;
            string database = settings.RestoreToDatabase;
            List<RestoreDatabaseSourceProperties> sources = SelectedSources;

            var script = new StringBuilder();
            if (sources.Count == 0 || string.IsNullOrEmpty(database))
                return script.ToString();

            // A session can't restore the database it is in, so the script runs in master.
            ScriptUtils.GetScriptChangeDB("master", script, scriptOptions);

            // Single-user mode only makes sense for a database that already exists.
            bool singleUser = settings.SetSingleUserMode && !settings.RestoreToNewDatabase;
            if (singleUser)
            {
                script.Append(ScriptUtils.GenerateSetSingleUserDatabaseAndGo(database, scriptOptions, true));
            }

            bool liteSpeed = _optionsProperties.LSInstall && _optionsProperties.UseLiteSpeed;
            List<RestoreDatabaseFileProperties> files = GetFilesToMove(settings, sources);
            int lastLog = sources.FindLastIndex(s => s.MediaSourceType == EnumBackupMediaSourceType.L);

            for (int i = 0; i < sources.Count; i++)
            {
                bool last = i == sources.Count - 1;
                List<string> options = GetRestoreOptions(settings, sources[i], last, i == lastLog, files, i == 0);
                if (liteSpeed)
                    AppendLiteSpeedRestore(script, database, sources[i], options);
                else
                    AppendNativeRestore(script, database, sources[i], options);
                ScriptUtils.AppendGoCommand(script, scriptOptions);
            }

            if (singleUser)
            {
                script.Append(ScriptUtils.GenerateSetMultiUserDatabaseAndGo(database, scriptOptions));
            }
            return script.ToString();
        }

        /// <summary>
        /// Appends RESTORE DATABASE [db] FROM DATABASE_SNAPSHOT = N'snapshot', which reverts the
        /// database to the snapshot.
        /// </summary>
        public static void GetScript_FromSnapshot(string databaseName, StringBuilder sb, ScriptOptions scriptOptions, string snapshotName)
        {
            sb.AppendFormat("RESTORE DATABASE {0} FROM DATABASE_SNAPSHOT = {1}",
                            DoeUtils.EncloseInSquareBrackets(databaseName),
                            DoeUtils.EncloseInScriptString(snapshotName));
            if (scriptOptions != null)
                ScriptUtils.AppendSemicolumnAndGo(sb, scriptOptions);
        }

        #region script parts

        private static bool IsLogSet(RestoreDatabaseSourceProperties source)
        {
            return source.MediaSourceType == EnumBackupMediaSourceType.L;
        }

        /// <summary>
        /// The database files to relocate: those of the backup set the data comes from (the first
        /// chosen set when none is marked), where Restore As names a file other than the original.
        /// </summary>
        private static List<RestoreDatabaseFileProperties> GetFilesToMove(RestoreDatabaseSettingsProperties settings, List<RestoreDatabaseSourceProperties> sources)
        {
            RestoreDatabaseSourceProperties dataSource = settings.SourceData;
            if (dataSource == null || dataSource.RestoreFilesProperties == null || dataSource.RestoreFilesProperties.Count == 0)
                dataSource = sources.FirstOrDefault(s => !IsLogSet(s) && s.RestoreFilesProperties != null && s.RestoreFilesProperties.Count > 0);

            var files = new List<RestoreDatabaseFileProperties>();
            if (dataSource == null)
                return files;
            foreach (RestoreDatabaseFileProperties file in dataSource.RestoreFilesProperties)
            {
                if (string.IsNullOrEmpty(file.LogicalFileName) || string.IsNullOrEmpty(file.RestoreAs))
                    continue;
                if (string.Equals(file.RestoreAs, file.OriginalFileName, StringComparison.OrdinalIgnoreCase))
                    continue;
                files.Add(file);
            }
            return files;
        }

        /// <summary>
        /// The WITH options of one restore statement, without the backup set position (which the
        /// native and LiteSpeed forms write differently).
        /// </summary>
        private static List<string> GetRestoreOptions(RestoreDatabaseSettingsProperties settings, RestoreDatabaseSourceProperties source,
                                                      bool last, bool lastLog, List<RestoreDatabaseFileProperties> files, bool first)
        {
            var options = new List<string>();

            if (!IsLogSet(source))
            {
                foreach (RestoreDatabaseFileProperties file in files)
                {
                    options.Add(string.Format("MOVE {0} TO {1}",
                                              DoeUtils.EncloseInScriptString(file.LogicalFileName),
                                              DoeUtils.EncloseInScriptString(file.RestoreAs)));
                }
                // REPLACE is needed once, on the statement that creates the database again.
                if (first && settings.OverwriteExistingDatabase)
                    options.Add("REPLACE");
            }

            if (lastLog && settings.RestoreTransactionsTo)
            {
                if (settings.RestoreTransactionsToPointInTime)
                {
                    options.Add(string.Format("STOPAT = {0}", DoeUtils.EncloseInScriptString(FormatDate(settings.RestoreTransactionsPointDate))));
                }
                else if (settings.LastMarkTransaction != null && !string.IsNullOrEmpty(settings.LastMarkTransaction.MarkName))
                {
                    // Include: stop just after the marked transaction; otherwise just before it.
                    options.Add(string.Format("{0} = {1} AFTER {2}",
                                              settings.Include ? "STOPATMARK" : "STOPBEFOREMARK",
                                              DoeUtils.EncloseInScriptString(settings.LastMarkTransaction.MarkName),
                                              DoeUtils.EncloseInScriptString(FormatDate(settings.LastMarkTransaction.Date))));
                }
            }

            if (last)
            {
                if (settings.RestrictAccessRestoredDataBase)
                    options.Add("RESTRICTED_USER");
                if (settings.GenerateNewBroker)
                    options.Add("NEW_BROKER");

                switch (settings.RecoveryState)
                {
                    case EnumRecoveryState.RESTORE_WITH_NORECOVERY:
                        options.Add("NORECOVERY");
                        break;
                    case EnumRecoveryState.RESTORE_WITH_STANDBY:
                        options.Add(string.Format("STANDBY = {0}", DoeUtils.EncloseInScriptString(settings.RestoreSource != null ? settings.RestoreSource.UndoFile ?? string.Empty : string.Empty)));
                        break;
                    default:
                        // Replication settings can only be kept by a restore WITH RECOVERY.
                        if (settings.PreserverRepticationSettings)
                            options.Add("KEEP_REPLICATION");
                        options.Add("RECOVERY");
                        break;
                }
            }
            else
            {
                // Further backup sets follow, so the database must stay restoring.
                options.Add("NORECOVERY");
            }

            options.Add("STATS = 10");
            return options;
        }

        private static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The media a backup set is read from: a backup device by its name, a tape or a file by
        /// its path.
        /// </summary>
        private static string GetMediaClause(RestoreDatabaseBackupMediaSourceProperties media)
        {
            if (media.DeviceType == EnumDeviceType.BackupDevice && !string.IsNullOrEmpty(media.Name) &&
                media.MediaType == EnumBackupMedia.BackupDevice)
                return DoeUtils.EncloseInSquareBrackets(media.Name);
            if (media.DeviceType == EnumDeviceType.Tape || media.MediaType == EnumBackupMedia.Tape)
                return "TAPE = " + DoeUtils.EncloseInScriptString(media.Path);
            return "DISK = " + DoeUtils.EncloseInScriptString(media.Path);
        }

        private static void AppendNativeRestore(StringBuilder script, string database, RestoreDatabaseSourceProperties source, List<string> options)
        {
            script.AppendFormat("RESTORE {0} {1}", IsLogSet(source) ? "LOG" : "DATABASE", DoeUtils.EncloseInSquareBrackets(database));
            script.AppendLine();
            script.Append("FROM ");
            bool firstMedia = true;
            foreach (RestoreDatabaseBackupMediaSourceProperties media in source.MediaSourceProperties)
            {
                if (!firstMedia)
                    script.Append(", ");
                script.Append(GetMediaClause(media));
                firstMedia = false;
            }
            script.AppendLine();
            script.Append("WITH ");
            if (source.Position > 0)
            {
                script.AppendFormat("FILE = {0}", source.Position);
                if (options.Count > 0)
                    script.Append(", ");
            }
            for (int i = 0; i < options.Count; i++)
            {
                if (i > 0)
                    script.Append(", ");
                script.AppendLine();
                script.Append(options[i]);
            }
            script.AppendLine();
        }

        /// <summary>
        /// The LiteSpeed form: EXEC master.dbo.xp_restore_database (or xp_restore_log) with one
        /// @filename per media, @filenumber for the backup set position and one @with per option.
        /// </summary>
        private void AppendLiteSpeedRestore(StringBuilder script, string database, RestoreDatabaseSourceProperties source, List<string> options)
        {
            script.AppendFormat("EXEC {0} ", IsLogSet(source) ? "master.dbo.xp_restore_log" : "master.dbo.xp_restore_database");
            script.AppendLine();
            script.AppendFormat("@database = {0}", DoeUtils.EncloseInScriptString(database));
            foreach (RestoreDatabaseBackupMediaSourceProperties media in source.MediaSourceProperties)
            {
                script.AppendLine(", ");
                script.AppendFormat("@filename = {0}", DoeUtils.EncloseInScriptString(media.Path));
            }
            if (source.Position > 0)
            {
                script.AppendLine(", ");
                script.AppendFormat("@filenumber = {0}", source.Position);
            }
            foreach (string option in options)
            {
                // STATS is a native option only.
                if (option.StartsWith("STATS", StringComparison.Ordinal))
                    continue;
                script.AppendLine(", ");
                script.AppendFormat("@with = {0}", DoeUtils.EncloseInScriptString(option));
            }
            script.AppendLine(", ");
            script.AppendFormat("@logging = {0}", (int)_optionsProperties.LoggingLevel);
            if (!_optionsProperties.AllProcessors && _optionsProperties.CPUAffinity != 0)
            {
                script.AppendLine(", ");
                script.AppendFormat("@affinity = {0}", _optionsProperties.CPUAffinity);
            }
            script.AppendLine();
        }

        #endregion
    }
}
