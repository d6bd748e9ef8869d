/*
 * Builds the T-SQL text for a database backup from two linked property sets: the general settings
 * and the options built on them. GetScript chooses one of two dialects, either a call to the
 * LiteSpeed extended procedures or a native BACKUP statement. It assembles the text from private
 * helpers that render the destination devices, the selected files and filegroups, the verify step
 * and the encryption password. A tail-of-log backup with single-user mode on is wrapped in
 * statements that switch the database to single-user before the backup and back to multi-user
 * after it. The execute flag only decides whether the real encryption password appears in the
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
    public sealed class BackupDatabaseProperties : BaseGlobalizedObject
    {
        public BackupDatabaseProperties(ITrl trl)
        {
            _trl = trl;
            GeneralProperties = new BackupDatabaseGeneralProperties(trl);
            // The options object is created after the general properties and receives the same
            // instance held here, so both objects work on one shared set of general settings.
            OptionsProperties = new BackupDatabaseOptionsProperties(GeneralProperties);
        }

        /// <summary>
        /// Supplies the connection whose server major version decides whether NORECOVERY is written
        /// in either dialect.
        /// </summary>
        private ITrl _trl;
        // General Properties
        private BackupDatabaseGeneralProperties _generalProperties;
        public BackupDatabaseGeneralProperties GeneralProperties
        {
            get { return _generalProperties; }
            set { _generalProperties = value; }
        }
        // Options Properties
        private BackupDatabaseOptionsProperties _optionsProperties;
        public BackupDatabaseOptionsProperties OptionsProperties
        {
            get { return _optionsProperties; }
            set { _optionsProperties = value; }
        }
        /// <summary>
        /// Delegates to the general properties; this class keeps no refresh state of its own.
        /// </summary>
        public void RefreshButtonExecute()
        {
            _generalProperties.RefreshButtonExecute();
        }

        /// <summary>
        /// returns an SQL script that backs up a database
        /// </summary>
        /// <param name="execute">whether the script will be executed or will be shown</param>
        /// <returns>the text of the script</returns>
        public string GetScript(bool execute)
        {
            // One builder collects, in this order, the optional single-user prefix, the backup
            // batch, the optional verify batch and the optional multi-user suffix.
            StringBuilder script = new StringBuilder();

            // Single-user mode is set only for a tail-of-log transaction log backup with
            // SetSingleUserMode on; the same three-part test at the end restores multi-user mode,
            // so the two statements always come as a pair.
            if (((_generalProperties.BackupType == EnumBackupType.TransactionLog) && _optionsProperties.BackupTailOfLog) && (_optionsProperties.SetSingleUserMode))
            {
                script.Append(ScriptUtils.GenerateSetSingleUserDatabaseAndGo(_generalProperties.DatabasesBrowsable.Name, ScriptOptions, false));
            }

            if (_generalProperties.UseLiteSpeed)
            {
                // In LiteSpeed syntax a log backup calls xp_backup_log and every other backup type
                // calls xp_backup_database; each setting then follows as a named parameter,
                // separated by a comma and a line break.
                script.AppendFormat("EXEC {0} ", (_generalProperties.BackupType == EnumBackupType.TransactionLog) ?  "master.dbo.xp_backup_log"  : "master.dbo.xp_backup_database" );
                script.AppendLine();
                script.AppendFormat("@database = {0}, ", DoeUtils.EncloseInScriptString(_generalProperties.DatabasesBrowsable.Name));
                script.AppendLine();
                // The destination is written as one @filename parameter per device in the chosen
                // disk or tape list.
                script.Append(GenerationScriptForDestination());
                script.AppendLine(", ");
                script.AppendFormat("@desc = {0}", DoeUtils.EncloseInScriptString(_generalProperties.DescriptionBackup));
                script.AppendLine(", ");
                script.AppendFormat("@backupname = {0}", DoeUtils.EncloseInScriptString(_generalProperties.NameBackup));
                if (_generalProperties.BackupComponentType == EnumBackupComponentType.FilesAndFileGroups)
                {
                    // In LiteSpeed mode the helper emits only @fileGroup and @file parameters,
                    // with no TO clause. When nothing is selected it returns empty text, and the
                    // separator is skipped so the parameter list gets no stray comma.
                    string filegroups = GenerationScriptForFileGroups(_generalProperties.ListFileGroups);

                    if (!string.IsNullOrEmpty(filegroups.Trim()))
                    {
                        script.AppendLine(", ");
                        script.Append(filegroups);
                    }
                }
                script.AppendLine(", ");
                // Unload and rewind are 1 only when backing up to tape with the matching option
                // on; for disk they are always 0.
                script.AppendFormat("@unload = {0}", (_generalProperties.BackupTo == EnumBackupDeviceType.Tape && _optionsProperties.UnloadTapeAfterBackup) ? "1" : "0");
                script.AppendLine(", ");
                script.AppendFormat("@rewind = {0}", (_generalProperties.BackupTo == EnumBackupDeviceType.Tape && _optionsProperties.RewindTapeBeforeUnloadin) ? "1" : "0");
                script.AppendLine(", ");
                // @init is 0 only when appending to existing media. Existing media with append
                // gives 0, existing media without append gives 1, and new media gives 1.
                script.AppendFormat("@init = {0}", _optionsProperties.BackupToExistingMedia ? (_optionsProperties.AppendToExistingBackup ? "0" : "1") : "1");
                // OLRMAP is sent for full and differential backups and left out for log backups.
                if (_generalProperties.BackupType != EnumBackupType.TransactionLog)
                {
                    script.AppendLine(", ");
                    script.AppendFormat("@OLRMAP = {0}", _generalProperties.LiteSpeedAdvancedOptions.UseOlarMap ? "1" : "0");
                }
                script.AppendLine(", ");
                script.AppendFormat("@threads = {0}", _generalProperties.LiteSpeedAdvancedOptions.BackupThreads);
                if (_generalProperties.LiteSpeedEncryptionOptions.BackupDeviceWithEncryption)
                {
                    script.AppendLine(", ");
                    // When execute is false and the password is non-empty, the script carries the
                    // ConstStrings.PWD_FOR_SCRIPT text instead of the real key, so a script that
                    // is only shown does not reveal it.
                    script.AppendFormat("@encryptionkey = {0}", GetScriptPassword(_generalProperties.LiteSpeedEncryptionOptions.Password,execute));
                    script.AppendLine(", ");
                    // Enum settings such as encryption level, priority and logging level are sent
                    // as their integer values.
                    script.AppendFormat("@cryptlevel = {0}", (int)_generalProperties.LiteSpeedEncryptionOptions.EncryptionLevel);
                }
                script.AppendLine(", ");
                script.AppendFormat("@priority = {0}", (int)_generalProperties.LiteSpeedAdvancedOptions.Priority);
                script.AppendLine(", ");
                script.AppendFormat("@logging = {0}", (int)_generalProperties.LiteSpeedAdvancedOptions.LoggingLevel);
                script.AppendLine(", ");
                script.AppendFormat("@affinity = {0}", _generalProperties.LiteSpeedAdvancedOptions.CPUAffinity);
                script.AppendLine(", ");
                script.AppendFormat("@throttle = {0}", _generalProperties.LiteSpeedAdvancedOptions.ThrottleData);
                script.AppendLine(", ");
                script.AppendFormat("@buffercount = {0}", _generalProperties.LiteSpeedAdvancedOptions.BufferCount);
                script.AppendLine(", ");
                script.AppendFormat("@maxtransfersize = {0}", _generalProperties.LiteSpeedAdvancedOptions.MaxTransferSize);
                script.AppendLine(", ");
                script.AppendFormat("@compressionlevel = {0}", _generalProperties.CompressionLevel);
                // COPY_ONLY needs both AllowCopyOnly and CopyOnly to be set; each further option
                // is sent as its own @with parameter.
                if (_generalProperties.AllowCopyOnly && _generalProperties.CopyOnly)
                {
                    script.AppendLine(", ");
                    script.Append("@with = 'COPY_ONLY'");
                }
                if (_generalProperties.BackupType == EnumBackupType.Differential)
                {
                    script.AppendLine(", ");
                    script.Append("@with = 'DIFFERENTIAL'");
                }
                script.AppendLine(", ");
                // NOSKIP is sent when the media set name must be checked and SKIP otherwise, the
                // same rule the native branch uses.
                script.AppendFormat("@with = {0}", _optionsProperties.ChekMediaSetName ? "'NOSKIP'" : "'SKIP'");
                if ((_generalProperties.BackupType == EnumBackupType.TransactionLog) & _optionsProperties.BackupTailOfLog)
                {
                    script.AppendLine(", ");
                    script.Append("@with = 'NO_TRUNCATE'"); 
                }
                script.AppendLine(", ");
                // The placeholder sits inside the quotes, so NOFORMAT or FORMAT arrives as a
                // quoted string like the other @with values.
                script.AppendFormat("@with = '{0}'", _optionsProperties.BackupToExistingMedia ? "NOFORMAT" : "FORMAT");
                switch (_generalProperties.BackupSetExpire)
                {
                    case EnumBackupExpireType.After:
                        // With the After setting, a day count of zero sends no retention parameter
                        // at all.
                        if (_generalProperties.BackupSetExpireDays != 0)
                        {
                            script.AppendLine(", ");
                            script.AppendFormat("@RETAINDAYS = {0}", _generalProperties.BackupSetExpireDays);
                        }
                        break;
                    case EnumBackupExpireType.On:
                        script.AppendLine(", ");
                        // The expiry date is written as digits without separators: a four-digit
                        // year, then a two-digit month and day, so month 3 and day 7 end the value
                        // in 0307.
                        script.AppendFormat("@EXPIRATION = {0}", DoeUtils.EncloseInScriptString(
                            string.Format("{0:D4}{1:D2}{2:D2}", _generalProperties.BackupSetExpireDate.Year, 
                                                       _generalProperties.BackupSetExpireDate.Month, 
                                                       _generalProperties.BackupSetExpireDate.Day)));
                        break;
                }

                // NORECOVERY is added to a tail-of-log backup only when the connected server's
                // major version is 9 or higher; on older servers the backup is written without it.
                if ((_generalProperties.BackupType == EnumBackupType.TransactionLog) && _optionsProperties.BackupTailOfLog && _trl.Connection.Version.Major >= 9)
                {
                    script.AppendLine(", ");
                    script.Append("@with = 'NORECOVERY'");
                }

                script.AppendLine(", ");
                // STATS=10 is sent with every LiteSpeed backup.
                script.Append("@with = 'STATS=10'");
                // Attached files come after STATS, each preceded by its own comma separator.
                processAttachedFiles(script, _generalProperties.ListAttachedFiles);
                // The terminator is added as ScriptOptions dictate before the verify step, so when
                // a terminator is written, verification follows as a separate batch.
                ScriptUtils.AppendGoCommand(script,ScriptOptions);

                if (_optionsProperties.VerifyBackupFinished)
                {
                    script.Append(GenerationScriptForVerifyBackup(execute));
                }                
            }
            else 
            {
                // A log backup always targets the whole database, even when Files and Filegroups
                // is selected; only a database backup with that component type takes the file and
                // filegroup path.
                if ((_generalProperties.BackupComponentType == EnumBackupComponentType.Database) || (_generalProperties.BackupType == EnumBackupType.TransactionLog))
                {
                    script.AppendFormat("BACKUP {0} {1} TO ",
                                          (_generalProperties.BackupType == EnumBackupType.TransactionLog) ? "LOG" : "DATABASE",
                                          DoeUtils.EncloseInSquareBrackets(_generalProperties.DatabasesBrowsable.Name));
                    script.AppendLine();
                    script.Append(GenerationScriptForDestination());
                }
                else
                {
                    // Here the native file-group helper appends its own TO clause with the
                    // destinations, so no separate destination call is needed. Its text is never
                    // empty, because the TO clause is always written.
                    script.AppendFormat("BACKUP DATABASE {0} "
                                          , DoeUtils.EncloseInSquareBrackets(_generalProperties.DatabasesBrowsable.Name));
                    string filegroups = GenerationScriptForFileGroups(_generalProperties.ListFileGroups);

                    if (!string.IsNullOrEmpty(filegroups.Trim()))
                    {
                        script.AppendLine();
                        script.Append(filegroups);
                    }
                }

                // Each option below starts on a new line and ends with a comma. STATS = 10 is the
                // first item with no trailing comma, and the options after it put their comma in
                // front instead, so no trailing comma is left in any combination.
                script.Append(" WITH ");

                if (_generalProperties.BackupType == EnumBackupType.Differential)
                {
                    script.AppendLine();
                    script.Append("DIFFERENTIAL, ");
                }
                switch (_generalProperties.BackupSetExpire)
                {
                    case EnumBackupExpireType.After:
                        if (_generalProperties.BackupSetExpireDays != 0)
                        {
                            script.AppendLine();
                            script.AppendFormat("RETAINDAYS = {0}, ", _generalProperties.BackupSetExpireDays);
                        }
                        break;
                    case EnumBackupExpireType.On:
                        script.AppendLine();
                        // The native expiry date uses month/day/year in the invariant culture, so
                        // the text does not depend on the machine's regional settings; LiteSpeed
                        // uses the digits-only form instead.
                        script.AppendFormat("EXPIREDATE = {0}, ", DoeUtils.EncloseInScriptString(_generalProperties.BackupSetExpireDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
                        break;
                }
                if ((_generalProperties.BackupType == EnumBackupType.TransactionLog) && _optionsProperties.BackupTailOfLog)
                {
                    script.AppendLine();
                    script.AppendLine("NO_TRUNCATE, ");    
                }

                script.AppendLine();
                script.AppendFormat("{0},", _optionsProperties.BackupToExistingMedia ? "NOFORMAT" : "FORMAT");
                script.AppendLine();
                // INIT overwrites and NOINIT appends; NOINIT is chosen only when backing up to
                // existing media with append on.
                script.AppendFormat("{0},", _optionsProperties.BackupToExistingMedia ? (_optionsProperties.AppendToExistingBackup ? "NOINIT" : "INIT") : "INIT");
                if (_optionsProperties.BackupToNewMedia)
                {
                    // The media description and name are written only for new media, and each one
                    // only when it is non-empty.
                    if (!string.IsNullOrEmpty(_optionsProperties.NewMediaDescription))
                    {
                        script.AppendLine();
                        script.AppendFormat("MEDIADESCRIPTION = {0},", DoeUtils.EncloseInScriptString(_optionsProperties.NewMediaDescription));
                    }
                    if (!string.IsNullOrEmpty(_optionsProperties.NewMediaName))
                    {
                        script.AppendLine();
                        script.AppendFormat("MEDIANAME = {0},", DoeUtils.EncloseInScriptString(_optionsProperties.NewMediaName));
                    }
                }

                // For existing media, the media name is written for checking only when
                // ChekMediaSetName is set and a name is given.
                if (_optionsProperties.BackupToExistingMedia && _optionsProperties.ChekMediaSetName && !string.IsNullOrEmpty(_optionsProperties.MediaName))
                {
                    script.AppendLine();
                    script.AppendFormat("MEDIANAME = {0}, ", DoeUtils.EncloseInScriptString(_optionsProperties.MediaName));
                }

                // The backup name and description are optional here, whereas the LiteSpeed branch
                // always sends @backupname and @desc.
                if (!string.IsNullOrEmpty(_generalProperties.NameBackup))
                {
                    script.AppendLine();
                    script.AppendFormat("NAME = {0}, ", DoeUtils.EncloseInScriptString(_generalProperties.NameBackup));
                }

                if (!string.IsNullOrEmpty(_generalProperties.DescriptionBackup))
                {
                    script.AppendLine();
                    script.AppendFormat("DESCRIPTION = {0}, ", DoeUtils.EncloseInScriptString(_generalProperties.DescriptionBackup));
                }

                script.AppendLine();
                script.AppendFormat("{0}, ", _optionsProperties.ChekMediaSetName ? "NOSKIP" : "SKIP");
                script.AppendLine();
                script.AppendFormat("{0}, ", _generalProperties.BackupTo == EnumBackupDeviceType.Tape && _optionsProperties.RewindTapeBeforeUnloadin ? "REWIND" : "NOREWIND");
                script.AppendLine();
                script.AppendFormat("{0}, ", _generalProperties.BackupTo == EnumBackupDeviceType.Tape && _optionsProperties.UnloadTapeAfterBackup ? "UNLOAD" : "NOUNLOAD");

                // Compression is written only when the server allows it and a non-default option
                // is chosen; the keyword text comes from the ScriptString attribute on the enum
                // value.
                if (_generalProperties.CompressAllow && (_generalProperties.Compression != EnumCompressOption.Default))
                {
                    // Parse the Compression property and use the ScriptString attribute
                    string _compressionScriptValue = AttributeUtils.GetScriptString(_generalProperties.Compression);

                    script.AppendLine();
                    script.AppendFormat("{0}, ", _compressionScriptValue);
                }
                
                // This uses the same version gate as the LiteSpeed branch: NORECOVERY is written
                // only for a tail-of-log backup on major version 9 or higher.
                if ((_generalProperties.BackupType == EnumBackupType.TransactionLog) && _optionsProperties.BackupTailOfLog && _trl.Connection.Version.Major >= 9)
                {
                    script.AppendLine();
                    script.Append("NORECOVERY, ");    
                }

                script.AppendLine();
                script.Append("STATS = 10");
                                
                // CHECKSUM is optional; CONTINUE_AFTER_ERROR below is written only together with
                // it.
                if (_optionsProperties.PerfomChecksumWritingMedia)
                {
                    script.AppendLine(", ");
                    script.Append("CHECKSUM");
                }
                
                // COPY_ONLY is not used with LiteSpeed backups
                if (_generalProperties.CopyOnly && !_generalProperties.UseLiteSpeed)
                {
                    script.AppendLine(", ");
                    script.Append("COPY_ONLY");
                }
                if (_optionsProperties.PerfomChecksumWritingMedia & _optionsProperties.ContinueOnError)
                {
                    script.AppendLine(", ");
                    script.Append("CONTINUE_AFTER_ERROR");
                }

                ScriptUtils.AppendGoCommand(script, ScriptOptions);
                // The verify batch starts on a new line after the backup's terminator.
                if (_optionsProperties.VerifyBackupFinished)
                {
                    script.AppendLine();
                    script.Append(GenerationScriptForVerifyBackup(execute));
                }                

            }

            // This suffix matches the single-user prefix at the top. It is appended after any
            // verify batch, so verification also runs while the database is still single-user.
            if (((_generalProperties.BackupType == EnumBackupType.TransactionLog) &&
                 _optionsProperties.BackupTailOfLog) && (_optionsProperties.SetSingleUserMode))
            {
                script.Append(ScriptUtils.GenerateSetMultiUserDatabaseAndGo(_generalProperties.DatabasesBrowsable.Name, ScriptOptions));
            }
            
            return script.ToString();
        }
        /// <summary>
        /// Returns true when LiteSpeed is installed and selected, encryption is on, and the
        /// password differs from its confirmation; in every other case it returns false.
        /// string.Compare is case-sensitive here and treats two nulls as equal.
        /// </summary>
        public bool CheckPasswordForLS()
        {
            if (_generalProperties.IsLiteSpeedInstall & _generalProperties.UseLiteSpeed &
                GeneralProperties.LiteSpeedEncryptionOptions.BackupDeviceWithEncryption)
            {
                if (string.Compare(_generalProperties.LiteSpeedEncryptionOptions.Password,
                                   _generalProperties.LiteSpeedEncryptionOptions.ConfirmPassword) != 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Picks the disk or tape device list according to BackupTo; any other device type leaves
        /// the destination empty.
        /// </summary>
        private string GenerationScriptForDestination()
        {
            StringBuilder destination = new StringBuilder();
            switch (_generalProperties.BackupTo)
            {
                case EnumBackupDeviceType.Disk:
                    destination.Append(GenerationScriptForDestinationMedias(_generalProperties.ListDestinationDisk));
                    break;
                case EnumBackupDeviceType.Tape:
                    destination.Append(GenerationScriptForDestinationMedias(_generalProperties.ListDestinationTape));
                    break;
            }
            return destination.ToString();
        }
        /// <summary>
        /// Builds a verify batch for the most recent backup set that msdb records for this database
        /// and passes its position as the file number. The set verified is therefore the one just
        /// written, provided no other backup of the database finished in between.
        /// </summary>
        private string GenerationScriptForVerifyBackup(bool execute)
        {
            StringBuilder verify = new StringBuilder();
            if (_generalProperties.UseLiteSpeed)
            {
                // The newest LiteSpeed backup set is chosen whatever its type.
                verify.Append("DECLARE @i int\nSELECT @i = position FROM msdb.dbo.backupset");
                verify.AppendLine();
                verify.AppendFormat("WHERE database_name ={0} AND backup_set_id = ( SELECT MAX(backup_set_id) FROM msdb.dbo.backupset "
                    , DoeUtils.EncloseInScriptString(_generalProperties.DatabasesBrowsable.Name));
                verify.AppendLine();
                verify.AppendFormat("WHERE database_name = {0})", DoeUtils.EncloseInScriptString(_generalProperties.DatabasesBrowsable.Name));
                verify.AppendLine();
                verify.Append("exec master.dbo.xp_restore_verifyonly ");
                verify.Append(GenerationScriptForDestination());
                verify.AppendFormat(", @logging = {0}", (int)_generalProperties.LiteSpeedAdvancedOptions.LoggingLevel);
                verify.Append(", @filenumber = @i");
                // The encryption key goes through the same masking rule as in the backup call, so
                // a script that is only shown does not expose it.
                if (_generalProperties.LiteSpeedEncryptionOptions.BackupDeviceWithEncryption)
                {
                    verify.AppendFormat(", @encryptionkey = {0}", GetScriptPassword(_generalProperties.LiteSpeedEncryptionOptions.Password,execute));
                }
            }
            else
            {
                verify.Append("declare @backupSetId as int");
                verify.AppendLine();
                // The native variant looks up the newest backup set position the same way and
                // raises a severity 16 error when none is found, before RESTORE VERIFYONLY reads
                // that file position from the destination devices.
                verify.AppendFormat("select @backupSetId = position from msdb..backupset where database_name={0}"
                                    , DoeUtils.EncloseInScriptString(_generalProperties.DatabasesBrowsable.Name));
                verify.AppendFormat("and backup_set_id=(select max(backup_set_id) from msdb..backupset where database_name={0})"
                                    , DoeUtils.EncloseInScriptString(_generalProperties.DatabasesBrowsable.Name));

                string message = string.Empty;
                // The error message is localized in two parts around the quoted database name, and
                // the whole message is then quoted again for raiserror.
                message = Global.GetString(typeof(BackupDatabaseProperties), "Verify failed. Backup information for database ");
                message += DoeUtils.EncloseInScriptString(_generalProperties.DatabasesBrowsable.Name);
                message += Global.GetString(typeof(BackupDatabaseProperties), " not found.");
                
                verify.AppendLine();
                verify.AppendFormat("if @backupSetId is null begin raiserror({0}, 16, 1) end", DoeUtils.EncloseInScriptString(message));

                verify.AppendLine();
                // NOUNLOAD and NOREWIND are fixed here, whatever tape options were used for the
                // backup.
                verify.AppendFormat("RESTORE VERIFYONLY FROM {0} WITH  FILE = @backupSetId,  NOUNLOAD,  NOREWIND"
                    , GenerationScriptForDestination());
            }
            // The verify batch ends with its own terminator, as ScriptOptions dictate.
            ScriptUtils.AppendGoCommand(verify, ScriptOptions);
            return verify.ToString();
        }
        /// <summary>
        /// Joins one entry per device with a comma and a line break. LiteSpeed entries use the
        /// device's PathFile. Native File and Tape media use DISK or TAPE, chosen by BackupTo
        /// rather than by the media type, with the device Name. Any other media type is written as
        /// a bracketed device name.
        /// </summary>
        private string GenerationScriptForDestinationMedias(List<RestoreDatabaseBackupMediaDeviceProperties> listDestination)
        {
            StringBuilder destination = new StringBuilder();
            foreach (RestoreDatabaseBackupMediaDeviceProperties backupMedia in listDestination)
            {
                // A separator goes before every entry except the first, which is recognized by the
                // builder still being empty.
                if (!string.IsNullOrEmpty(destination.ToString()))
                {
                    destination.Append(", ");
                    destination.AppendLine();
                }

                if (_generalProperties.UseLiteSpeed)
                {
                    destination.AppendFormat("@filename={0}", DoeUtils.EncloseInScriptString(backupMedia.PathFile));
                }
                else if ((backupMedia.TypeMedia == EnumBackupMedia.File) || (backupMedia.TypeMedia == EnumBackupMedia.Tape))
                {
                    destination.AppendFormat("{0} = {1}", (_generalProperties.BackupTo == EnumBackupDeviceType.Disk) ? "DISK" : "TAPE"
                                                        , DoeUtils.EncloseInScriptString(backupMedia.Name));
                }
                else
                {
                    destination.AppendFormat("{0} ", DoeUtils.EncloseInSquareBrackets(backupMedia.Name));
                }
            }
            return destination.ToString();
        }
        private string GenerationScriptForFileGroups(List<FileGroupProperties> listFileGroups)
        {
            StringBuilder fileGroups = new StringBuilder();
            foreach (FileGroupProperties fileGroup in listFileGroups)
            {
                if (_generalProperties.UseLiteSpeed)
                {
                    // Any value other than Checked falls back to selecting files one by one.
                    if (fileGroup.Use == EnumCheckEditValue.Checked)
                    {
                        if (!string.IsNullOrEmpty(fileGroups.ToString()))
                        {
                            fileGroups.AppendLine(",");
                        }
                        fileGroups.AppendFormat("@fileGroup = {0}", DoeUtils.EncloseInScriptString(fileGroup.FileGroupName));

                    }
                    else
                    {
                        foreach (FileStruct file in fileGroup.ListFiles)
                        {
                            if (file.Use)
                            {
                                if (!string.IsNullOrEmpty(fileGroups.ToString()))
                                {
                                    fileGroups.AppendLine(", ");
                                }
                                fileGroups.AppendFormat("@file = {0} ", DoeUtils.EncloseInScriptString(file.LogicalName));
                            }
                        }
                    }
                }
                else
                {
                    if (fileGroup.Use == EnumCheckEditValue.Checked)
                    {
                        if (!string.IsNullOrEmpty(fileGroups.ToString()))
                        {
                            fileGroups.AppendLine(", ");
                        }
                        fileGroups.AppendFormat("FILEGROUP = {0}", DoeUtils.EncloseInScriptString(fileGroup.FileGroupName));
                    }
                    else
                    {
                        foreach (FileStruct file in fileGroup.ListFiles)
                        {
                            if (file.Use)
                            {
                                if (!string.IsNullOrEmpty(fileGroups.ToString()))
                                {
                                    fileGroups.AppendLine(", ");
                                }
                                fileGroups.AppendFormat("FILE = {0} ", DoeUtils.EncloseInScriptString(file.LogicalName));
                            }
                        }
                    }
                }
            }
            // Only native syntax gets the TO clause here. When nothing was selected, the clause is
            // written without a leading line break, so the result is just TO and the destinations.
            if (!_generalProperties.UseLiteSpeed)
            {
                if (!string.IsNullOrEmpty(fileGroups.ToString().Trim()))
                {
                    fileGroups.AppendLine();
                }
                fileGroups.AppendFormat("TO {0}", GenerationScriptForDestination());
            }
            return fileGroups.ToString();
        }
        /// <summary>
        /// The real password is quoted and returned when the script will run or when the password
        /// is empty. Otherwise the ConstStrings.PWD_FOR_SCRIPT text is returned as it is; for
        /// example, execute false with an empty password still yields the quoted empty password.
        /// </summary>
        private static string GetScriptPassword(string EncryptionPassword,bool execute)
        {
            string tmpString = string.Empty;
            if (execute || EncryptionPassword.Length == 0)
            {
                tmpString = DoeUtils.EncloseInScriptString(EncryptionPassword);
            }
            else
            {
                tmpString = ConstStrings.PWD_FOR_SCRIPT;
            }
            return tmpString;
        }

        private void processAttachedFiles(StringBuilder script, List<string> filesAndFoldersList)
        {
            foreach (string filePath in filesAndFoldersList)
            {
                script.AppendLine(", ");
                script.AppendFormat("@attachedfile = N'{0}'", (filePath ?? string.Empty).Replace("'", "''"));
            }
        }
    }
}
