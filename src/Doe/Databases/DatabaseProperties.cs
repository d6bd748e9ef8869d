/*
 * Holds the settings of one SQL Server database for a property grid: option values, owner,
 * collation, and the lists of files and filegroups. A constructor fills the object in one of two
 * ways. For Alter and CreateLike it reads an existing database through trl objects. For a new
 * database it builds defaults from the model database. It then stores a Clone of itself in
 * InitialProperties, which IsNameChanged and IsMustRunWithoutTransaction compare against. AddFile,
 * RemoveFile, AddFilegroup, RemoveFilegroup and UpdateFG all work on the shared files and
 * filegroups lists and keep the default data filegroup and the default filestream filegroup
 * consistent. For system databases, per-platform tables decide which properties stay editable, and
 * server-version checks decide which are visible.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using System.Collections;
using Quest.Toad.Db;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	/// <summary>
	/// Database properties class.
	/// </summary>

	// Attribute pairs shows relation between dependent properties which can use the same editor.
	[RelatedPropertiesPair("ServiceBrokerState", "ServiceBrokerStateItems")]
	[RelatedPropertiesPair("PageVerifyType", "PageVerifyTypeItems")]
	[RelatedPropertiesPair("CompatibilityLevel", "CompatibilityLevelItems")]
	[RelatedPropertiesPair("SnapshotIsolation", "SnapshotIsolationItems")]
	internal sealed class DatabaseProperties : BaseSqlObjectProperties, System.ICloneable
	{
        #region Class fields

        /// <summary>
        /// Per-instance cache for CompareIgnorePropertiesNames; it is filled on first read with the
        /// shared static list, so every instance ends up pointing at the same list object.
        /// </summary>
        private System.Collections.Generic.IList<string> _ilstCompareIgnorePropertiesNames;

        #region Class fields

        /// <summary>
        /// Name of the default filestream filegroup as it stood when the constructor finished; it
        /// stays empty when no default filestream filegroup existed at that point.
        /// </summary>
        private string _originalDefaultFileStreamFG = string.Empty;

        /// <summary>
        /// Live list of file settings shared with every filegroup through SetFiles, so adding or
        /// removing entries here is visible to those filegroups as well.
        /// </summary>
        private System.Collections.Generic.List<FileProperties> files = new System.Collections.Generic.List<FileProperties>();

        /// <summary>
        /// Connection given to the constructor; the Connection property prefers the trl's
        /// connection over this one when a trl is set.
        /// </summary>
        private Quest.Toad.Db.IConnection con;
        /// <summary>
        /// Snapshot produced by Clone in SetInitialState; it stays null on objects made by the
        /// private constructor, including clones themselves.
        /// </summary>
        private DatabaseProperties initial;

        #region Common
        /// <summary>
        /// Set only in OnInit_Load, from the server's filestream effective level; objects built for
        /// a new database keep it false.
        /// </summary>
        private bool _fileStreamEnabled;

        #region Files
        /// <summary>
        /// Filegroup that data files fall back to; OnInit_Load replaces it with the loaded
        /// filegroup named PrimaryFGName when one exists.
        /// </summary>
        private FilegroupProperties primaryFG;

		/// <summary>
		/// The default Filestream filegroup.
		/// </summary>
		private FilegroupProperties primaryFilegroupForFileStream;

		/// <summary>
		/// Collection of filegroups including Filestream.
		/// </summary>
		private System.Collections.Generic.List<FilegroupProperties> fileGroups = new System.Collections.Generic.List<FilegroupProperties>();

        /// <summary>
        /// Initial size given to files created by AddFile; it keeps the value 1 until
        /// GetModelDatabaseFiles reads a data file of the model database.
        /// </summary>
        private int defaultFileSize = 1;

        /// <summary>
        /// Autogrowth settings copied from the model database's data file; while null, AddFile
        /// neither re-reads the model database nor copies autogrowth into the new file.
        /// </summary>
        private DatabaseFileAutogrowthProperties defaultAutoGrow;

		/// <summary>
		/// Snapshot database flag.
		/// </summary>
		private bool _bIsSnapshot;

        /// <summary>
        /// Database owner.
        /// </summary>
        private string owner = string.Empty;

		#endregion

        #region Comparable properties

        #region Collation

        /// <summary>
        /// Starts as the shared Default marker string and is overwritten with the server collation
        /// when an existing database is loaded.
        /// </summary>
        private string _collation = Quest.Toad.SqlServer.Doe.Common.ConstStrings.Default;

        #endregion Collation

        #region Containment

        #endregion Containment

        #region CompatibilityLevel

        /// <summary>
        /// Starting compatibility level for a new database; OnInit_Load replaces it with the value
        /// read from the server.
        /// </summary>
        private EnumDatabaseCompatibilityLevel compatibilityLevel = EnumDatabaseCompatibilityLevel.Version90;

        /// <summary>
        /// Cache for CompatibilityLevelItems, built once from the platform of the connection at the
        /// time of first read.
        /// </summary>
        private System.Collections.Generic.IList<EnumDatabaseCompatibilityLevel> _ilstCompatibilityLevelItems;

        #endregion

        #region DateCorrelationOptimization

        #endregion

        #region General

        #region UseFullTextIndexing

        private EnumBoolTriplicate useFullTextIndexes = EnumBoolTriplicate.True;

        #endregion

        #region PageVerifyType

        /// <summary>
        /// No initializer, so a new database starts with the enum's default value, which is also
        /// the first entry offered by PageVerifyTypeItems.
        /// </summary>
        private EnumDatabasePageVerifyType pageVerifyType;

        private System.Collections.Generic.IList<EnumDatabasePageVerifyType> _ilstPageVerifyTypeItems;

        #endregion

        #region RecoveryModel

        private EnumDatabaseRecoveryType recoveryType = EnumDatabaseRecoveryType.Simple;
        #endregion

        #region RestrictAccess

        #endregion

        #endregion

        #region NonTransactedAccess

        #endregion

        #region SnapshotIsolation

        /// <summary>
        /// Loaded from the server only when the major version is 9 or later; otherwise it keeps
        /// Disallowed.
        /// </summary>
        private EnumShapshotIsolation _enumSnapshotIsolation = EnumShapshotIsolation.Disallowed;

        /// <summary>
        /// Cache for SnapshotIsolationItems; it is built once and never rebuilt.
        /// </summary>
        private System.Collections.Generic.IList<EnumShapshotIsolation> _ilstSnapshotIsolationItems;

        private bool _snapshotReadCommitted;

        #endregion SnapshotIsolation

        #region Automatic

        private EnumBoolTriplicate autoClose = EnumBoolTriplicate.False;

        private EnumBoolTriplicate autoShrink = EnumBoolTriplicate.False;

        private EnumBoolTriplicate autoCreateStatistics = EnumBoolTriplicate.False;

        private EnumBoolTriplicate autoUpdateStatistics = EnumBoolTriplicate.False;

        private EnumBoolTriplicate autoUpdateStatisticsAsync = EnumBoolTriplicate.False;

        #endregion Automatic

        #region Cursor

        private EnumBoolTriplicate closeCursorOnCommit = EnumBoolTriplicate.True;

        private EnumDatabaseCursorDefault defaultCursor = EnumDatabaseCursorDefault.Global;

        #endregion Cursor

        #region Miscellaneous

        private EnumBoolTriplicate ansiNullsDefault = EnumBoolTriplicate.True;

        private EnumBoolTriplicate ansiNullsEnabled = EnumBoolTriplicate.True;

        private EnumBoolTriplicate ansiPadding = EnumBoolTriplicate.False;

        private EnumBoolTriplicate ansiWarning = EnumBoolTriplicate.True;

        private EnumBoolTriplicate arithAbort = EnumBoolTriplicate.False;

        private EnumBoolTriplicate concatNullYields = EnumBoolTriplicate.True;

        private EnumBoolTriplicate dbOwnershipChaining = EnumBoolTriplicate.False;

        private EnumBoolTriplicate dateCorrelationOptimization = EnumBoolTriplicate.False;

        private EnumBoolTriplicate numericRoundAbort = EnumBoolTriplicate.False;

        /// <summary>
        /// No initializer, so it holds the enum's default value until OnInit_Load maps the server's
        /// flag: true becomes Simple and false becomes Forced.
        /// </summary>
        private EnumDatabaseParameterization parameterization;

        /// <summary>
        /// Trustworthy database flag.
        /// </summary>
        private EnumBoolTriplicate trustworthy = EnumBoolTriplicate.False;

        private EnumBoolTriplicate useRecursiveTriggers = EnumBoolTriplicate.True;

        private EnumBoolTriplicate useQuotedIdentifiers = EnumBoolTriplicate.True;

        #endregion Miscellaneous

        #region State


        private EnumBoolTriplicate readOnly = EnumBoolTriplicate.False;

        /// <summary>
        /// Holds the enum's default value for new databases and the UserAccess value read from the
        /// server on load.
        /// </summary>
        private EnumDatabaseAccessType restrictAccess;

        /// <summary>
        /// Lazily filled by the Logins getter; OnInit_Load may append the current owner to it, so
        /// the list can hold a name the server query did not return.
        /// </summary>
        private System.Collections.Generic.List<string> loginsList;

        /// <summary>
        /// Lazily created by SnapshotDatabases on first read and then reused.
        /// </summary>
        private Quest.Toad.Trl.ITrl _itrlSnapshotDatabases;

        /// <summary>
        /// Default log and data folders are read in Init; new files and files whose type changes
        /// take their path from these.
        /// </summary>
        private string defaultLogPath;
        private string defaultDataPath;

        /// <summary>
        /// Chooses the construction path (Create, Alter, CreateLike) and later changes
        /// RemoveFilegroup, UpdateFG and ServiceBrokerStateItems.
        /// </summary>
        private EnumActionType actionType;

        /// <summary>
        /// Database status.
        /// </summary>
        private string databaseStatus = Quest.Toad.SqlServer.Common.Utils.StatusToString(Quest.Toad.SqlServer.Common.DatabaseStatus.Normal);

        #endregion State

        #region SnapshotIsolation

        #endregion SnapshotIsolation

        #region Service Broker

        /// <summary>
        /// The Service Broker state, loaded from the server only when the major version is 9 or
        /// later.
        /// </summary>
        private EnumServiceBroker _serviceBrokerState;

        /// <summary>
        /// Cache for ServiceBrokerStateItems; it holds whatever option set matched ActionType on
        /// first read.
        /// </summary>
        private System.Collections.Generic.IList<EnumServiceBroker> _ilstServiceBrokerStateItems;

        #endregion Service Broker

        #endregion Comparable properties
        #endregion
        #endregion
        #endregion

        #region System.ICloneable

        #endregion

        #region Global class properties

        ///<summary>
        /// Trl property.
        /// </summary>
        [Browsable(false)]
        [CompareIgnore]
        public override Quest.Toad.Trl.ITrl Trl
        {
            // Passes straight through to the base class; the override exists so the Browsable and
            // CompareIgnore attributes can be put on it here.
            get
            {
                return base.Trl;
            }
            protected set
            {
                base.Trl = value;
            }
        }
        /// <summary>
        /// Connection property.
        /// </summary>
        [Browsable(false)]
        [CompareIgnore]
        public Quest.Toad.Db.IConnection Connection
        {
            // Returns the trl's connection once a trl is set and falls back to the constructor's
            // connection otherwise, so objects built from a bare connection still answer.
            get
            {
                if (Trl != null)
                    return Trl.Connection;
                return this.con;
            }
        }

        #region DatabaseProperties

        /// <summary>
        /// Flags that shows filestream support in server.
        /// </summary>
        [Browsable(false)]
        public bool FileStreamEnabled
        {
            // True only on servers with major version 10 or later and only when OnInit_Load saw a
            // filestream effective level above zero.
            get { return (con.Version.Major >= 10) && _fileStreamEnabled; }
        }
        #endregion

        #region Files
        /// <summary>
        /// Files propperties collection.
        /// </summary>
        [Browsable(false)]
        public System.Collections.Generic.List<FileProperties> Files
        {
            // The setter swaps the whole list; OnFileTypeChanged stays subscribed only to files
            // that were subscribed through AddFile or OnInit_New.
            get { return files; }
            set { files = value; }
        }

        /// <summary>
        /// Gets file name for optional file.
        /// </summary>
        private string GetFileName()
        {
            // Builds the first unused logical name for AddFile by counting upward from 1.
            string lName;
            bool bReplease;
            int newId = 0;
            // Each pass formats a candidate from the trimmed database name and the counter, then
            // scans all files. The comparison trims each existing name and ignores case. If the
            // candidates for counters 1 and 2 are already taken, the loop stops at 3.
            do
            {
                newId++;
                bReplease = false;
                // The format pattern is looked up through Global.GetString keyed on this type, so
                // the final text depends on that lookup.
                lName = String.Format(Global.GetString(typeof(DatabaseProperties), "{0}_{1}"), DatabaseName.Trim(), newId.ToString());
                foreach (FileProperties file in Files)
                {
                    // Case-insensitive compare against the trimmed existing name, so a file named
                    // " sales_1 " blocks the candidate "Sales_1".
                    if (String.Compare(file.LogicalName.Trim(), lName, true) == 0)
                    {
                        bReplease = true;
                        break;
                    }
                }
            }
            while (bReplease);
            return lName;
        }

        /// <summary>
        /// Helper method. Sets file name of default files.
        /// </summary>
        public void SetFileNames()
        {
            // Three separate counters: logs start at 0 so the first log gets the unnumbered
            // pattern, while data files and filestream folders both start numbering at 1.
            int nLog = 0;
            int nData = 1;
            int nFsDataDir = 1;
            foreach (FileProperties file in Files)
            {
                // Files the user renamed by hand keep their names and do not advance any counter.
                if (!file.LogicalNameWasManuallyChanged)
                {
                    // The default data file takes the bare database name; other files are renamed
                    // only when DefaultName is set.
                    if (file.DefaultDataFile)
                        file.SetLogicalName(DatabaseName);
                    else if (file.DefaultName)
                    {
                        switch (file.Type)
                        {
                            // Filestream entries get a folder name rather than a logical name. For
                            // database "Sales", the first gets Sales_1 and the second Sales_2,
                            // counted apart from data files.
                            case EnumDatabaseFileType.Filestream:
                                file.SetPathForFileStreamFolderName(string.Format("{0}_{1}", DatabaseName.Trim(), nFsDataDir++.ToString()));
                                break;
                            // Data files are numbered from 1. For database "Sales", the default
                            // data file is "Sales", and the next two default-named data files
                            // become "Sales_1" and "Sales_2".
                            case EnumDatabaseFileType.Data:
                                file.SetLogicalName(string.Format("{0}_{1}", DatabaseName.Trim(), nData.ToString()));
                                nData++;
                                break;
                            case EnumDatabaseFileType.Log:
                                // The first log file uses the "{0}_log" pattern; later logs use
                                // "{0}_log_{1}" with the counter at 1, then 2, and so on. Both
                                // patterns go through Global.GetString.
                                if (nLog == 0)
                                    file.SetLogicalName(string.Format(Global.GetString(typeof(DatabaseProperties), "{0}_log"), DatabaseName.Trim()));
                                else
                                    file.SetLogicalName(string.Format(Global.GetString(typeof(DatabaseProperties), "{0}_log_{1}"), DatabaseName.Trim(), nLog.ToString()));
                                nLog++;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds file.
        /// </summary>
        public FileProperties AddFile()
        {
            // Starts from primaryFG, then takes the first data filegroup marked Default if there
            // is one; filestream filegroups are not searched here.
            FilegroupProperties filegroup = primaryFG;

            // Finds the default filegroup.
            foreach (FilegroupProperties fg in FileGroups)
            {
                if (fg.Default)
                {
                    filegroup = fg;
                    break;
                }
            }
            // The new file is tied to both the chosen filegroup and primaryFG and shares this
            // object's ScriptOptions.
            FileProperties fileProperties = new FileProperties(con, filegroup, primaryFG, ScriptOptions);
            // Unique name from GetFileName; DefaultName true and LogicalNameWasManuallyChanged
            // false let a later SetFileNames renumber it.
            fileProperties.LogicalName = GetFileName();
            fileProperties.Path = defaultDataPath;
            // Subscribes the file so a later type change resets its path and re-raises
            // FileTypeChanged; RemoveFile and Dispose undo this.
            fileProperties.TypeChanged += new EventHandler(OnFileTypeChanged);
            fileProperties.DefaultName = true;
            fileProperties.LogicalNameWasManuallyChanged = false;

            // Only on filestream-capable servers; GetDefaultFileGroupForFileStream may mark the
            // first filestream filegroup as Default as a side effect.
            if (FileStreamEnabled)
            {
                fileProperties.SetPrimaryFilegroupForFileStream(GetDefaultFileGroupForFileStream());
            }
            // The size is copied before the model database is re-read below, so a size changed by
            // that re-read takes effect only for the next added file.
            fileProperties.InitialSize = defaultFileSize;
            // defaultAutoGrow is non-null only if the model database was readable before. The
            // re-read refreshes both defaults, and the refreshed autogrowth is then copied into
            // the file.
            if (defaultAutoGrow != null)
            {
                // Re-reads the model database files.
                GetModelDatabaseFiles(Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl.GetModelDBTrl(con));
                fileProperties.AutogrowProperties.SerProperties(defaultAutoGrow);
            }
            // The file's initial state is recorded before it joins Files, so its starting values
            // count as unchanged for that file.
            fileProperties.SetInitialState();
            Files.Add(fileProperties);
            return fileProperties;
        }
        /// <summary>
        /// Removes file.
        /// </summary>
        public void RemoveFile(FileProperties prop)
        {
            // Unsubscribing with a new delegate works because delegates to the same method on the
            // same target compare equal. The file is marked Deleted before it leaves the list.
            prop.TypeChanged -= new EventHandler(OnFileTypeChanged);
            prop.ObjectState = EnumObjectState.Deleted;
            Files.Remove(prop);
        }
        /// <summary>
        /// Removes file group.
        /// </summary>
        /// <param name="fg">Filegroup properties object.</param>
		public void RemoveFilegroup(FilegroupProperties fg)
		{
			// The filegroup leaves the list first, so the default filestream filegroup chosen next
			// can only be one that remains; if none remain, it becomes null.
			FileGroupsAll.Remove(fg);
            primaryFilegroupForFileStream = GetDefaultFileGroupForFileStream();

			// Files to delete are collected first because RemoveFile removes from Files, which
			// cannot change while the foreach below walks it.
			System.Collections.Generic.List<FileProperties> lstToDel = new System.Collections.Generic.List<FileProperties>();
			foreach (FileProperties file in Files)
			{
				if (file.Filegroup == fg)
				{
					// When altering, files of the removed filegroup are deleted outright. For a
					// new database they are moved instead: filestream files go to the current
					// default filestream filegroup (possibly null), and all others go to the
					// primary filegroup.
					if (ActionType == EnumActionType.Alter)
						lstToDel.Add(file);
					else
					{
						if (file.Type == EnumDatabaseFileType.Filestream)
						{
                            file.SetPrimaryFilegroupForFileStream(primaryFilegroupForFileStream);
                            file.Filegroup = file.PrimaryFilegroupForFileStream;
						}
						else
							file.Filegroup = PrimaryFilegroup;
					}
				}
			}
			// If the removed filegroup was the default data filegroup, the primary takes over as
			// default; losing a filestream default was handled above.
			if (fg.Default && !fg.Filestream)
				PrimaryFilegroup.Default = true;
			// The filegroup is marked Deleted even though it is already out of the list, so
			// holders of the object can still see its state.
			fg.ObjectState = EnumObjectState.Deleted;
			// The deletion runs only after the scan above has finished.
			foreach (FileProperties file in lstToDel)
				RemoveFile(file);
		}
        /// <summary>
        /// Adds file group.
        /// </summary>
        /// <param name="fg">FilegroupProperties object.</param>
		public void AddFilegroup(FilegroupProperties fg)
		{
			// The first filestream filegroup added when none is default becomes the default
			// automatically, and every existing filestream file is moved into it.
			if(fg.Filestream && primaryFilegroupForFileStream == null)
			{
				// Setting Default here makes the block below clear the flag on the other
				// filestream filegroups.
				fg.Default = true;
				Files.ForEach(
					delegate(FileProperties file)
					{
						if (file.Type == EnumDatabaseFileType.Filestream)
						{
							file.Filegroup = fg;
						}
					}
				);
			}
			// Clears Default on every filegroup of the same kind that is already listed. The new
			// filegroup is added only afterwards, so it keeps its own flag and ends as the single
			// default of its kind.
			if (fg.Default)
			{
				//Removes default from all filegroups.
				foreach (FilegroupProperties fgLoc in GetFileGroups(fg.Filestream ? EnumDatabaseFileType.Filestream : EnumDatabaseFileType.Data))
					fgLoc.Default = false;

				//Filestream
				if (fg.Filestream)
					primaryFilegroupForFileStream = fg;
			}
			// Appended last, after the default flags of the others are settled.
			FileGroupsAll.Add(fg);
		}
		/// <summary>
		/// All filegrpups list.
		/// </summary>
		[Browsable(false)]
		public System.Collections.Generic.List<FilegroupProperties> FileGroupsAll
		{
			get { return fileGroups; }
			set { fileGroups = value;}
		}

		/// <summary>
		/// Maps a file type to its filegroups: Data gives non-filestream groups and Filestream
		/// gives filestream groups. Any other type, such as Log, gets a fresh empty list.
		/// </summary>
		public System.Collections.Generic.List<FilegroupProperties> GetFileGroups(EnumDatabaseFileType databaseFileType)
		{
			switch (databaseFileType)
			{
				case EnumDatabaseFileType.Data:
					return FileGroups;
				case EnumDatabaseFileType.Filestream:
					return FileGroupsFileStream;
				default:
                    // A new list each time, so callers can change it without touching fileGroups.
                    return new System.Collections.Generic.List<FilegroupProperties>();
			}
		}

		/// <summary>
		/// Filegroups list.
		/// </summary>
		[Browsable(false)]
		public System.Collections.Generic.List<FilegroupProperties> FileGroups
		{
			get
			{
                // Builds a new filtered list on every read. Adding to or removing from the result
                // does not change fileGroups, though the filegroup objects in it are shared.
                System.Collections.Generic.List<FilegroupProperties> filegroupList = new System.Collections.Generic.List<FilegroupProperties>();
				foreach (FilegroupProperties fg in fileGroups)
				{
					if(!fg.Filestream)
						filegroupList.Add (fg);
				}
				return filegroupList;
			}
		}
		/// <summary>
		/// Filestream filegroups list.
		/// </summary>
		[Browsable(false)]
        public System.Collections.Generic.List<FilegroupProperties> FileGroupsFileStream
		{
			get
			{
                // Same filtering as FileGroups but keeps only filestream filegroups; every read
                // builds a fresh list.
                System.Collections.Generic.List<FilegroupProperties> filegroupList = new System.Collections.Generic.List<FilegroupProperties>();
				foreach (FilegroupProperties fg in fileGroups)
				{
					if(fg.Filestream)
						filegroupList.Add (fg);
				}
				return filegroupList;
			}
		}

		/// <summary>
        /// Determines whether the database is a snapshot.
        /// </summary>
        [Browsable(false)]
        public bool IsSnapshot
        {
            get { return _bIsSnapshot; }
            private set { _bIsSnapshot = value; }
        }

        #endregion

        /// <summary>
        /// Database name.
        /// </summary>
        [Browsable(false)]
        public string DatabaseName
        {
            get
            {
                // The name lives in the base ObjectId; setting it replaces ObjectId with a new
                // database-typed identifier.
                return ObjectId.ObjectName;
            }
            set
            {
                ObjectId = new DBObjectIDStruct(value, ToadObjectType.Database);
            }
        }

        /// <summary>
        /// Database owner
        /// </summary>
        [Browsable(false)]
        public string Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        #region Automatic

        /// <summary>
        /// Each browsable option below appears in the grid under its GlobalizedCategory, sorted by
        /// PropertyOrder, and most use SmartEnumEditor over the True/False EnumBoolTriplicate
        /// values.
        /// </summary>
        [GlobalizedCategory("Automatic")]
        [Browsable(true)]
        [GlobalizedName("Auto close")]
        [GlobalizedDescription("Automatically closes databases not accessed by a user.")]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(10)]
        public EnumBoolTriplicate AutoClose
        {
            get { return autoClose; }
            set { autoClose = value; }
        }

        [GlobalizedCategory("Automatic")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDescription("Automatically shrinks operating system files maintaining table and index data.")]
        [PropertyOrder(20)]
        [GlobalizedName("Auto shrink")]
        public EnumBoolTriplicate AutoShrink
        {
            get { return autoShrink; }
            set { autoShrink = value; }
        }

        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(30)]
        [Browsable(true)]
        [GlobalizedCategory("Automatic")]
        [GlobalizedName("Auto create statistics")]
        [GlobalizedDescription("Automatically creates data distribution statistics.")]
        public EnumBoolTriplicate AutoCreateStatistics
        {
            get { return autoCreateStatistics; }
            set { autoCreateStatistics = value; }
        }

        [GlobalizedName("Auto update statistics")]
        [Browsable(true)]
        [PropertyOrder(40)]
        [GlobalizedCategory("Automatic")]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDescription("Automatically updates data distribution statistics.")]
        public EnumBoolTriplicate AutoUpdateStatistics
        {
            get { return autoUpdateStatistics; }
            set { autoUpdateStatistics = value; }
        }

        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedName("Auto update statistics asynchronously")]
        [GlobalizedDescription("Determines whether queries that initiate an automatic update of out-of-date statistics will not wait for the statistics to be updated before compiling. Subsequent queries will use the updated statistics when they are available.")]
        [PropertyOrder(50)]
        [GlobalizedCategory("Automatic")]
        public EnumBoolTriplicate AutoUpdateStatisticsAsync
        {
            get { return autoUpdateStatisticsAsync; }
            set { autoUpdateStatisticsAsync = value; }
        }

        #endregion Automatic

        #region Cursor

        [GlobalizedName("Close cursor on commit enabled")]
        [GlobalizedDescription("Automatically closes the cursor when committing transactions.")]
        [Browsable(true)]
        [GlobalizedCategory("Cursor")]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(10)]
        public EnumBoolTriplicate CloseCursorOnCommit
        {
            get { return closeCursorOnCommit; }
            set { closeCursorOnCommit = value; }
        }

        /// <summary>
        /// Unlike the neighbouring options, this one has no SmartEnumEditor; OnInit_Load maps the
        /// server flag true to Global and false to Local.
        /// </summary>
        [GlobalizedName("Default cursor")]
        [GlobalizedDescription("Determines whether the scope of the cursor is global to the connection or local to the batch, stored procedure, or trigger in which the cursor was created.")]
        [Browsable(true)]
        [GlobalizedCategory("Cursor")]
        [PropertyOrder(20)]
        public EnumDatabaseCursorDefault DefaultCursor
        {
            get { return defaultCursor; }
            set { defaultCursor = value; }
        }

        #endregion Cursor

        #region Miscellaneous

        [GlobalizedName("ANSI NULL default")]
        [GlobalizedDescription("Allows ANSI NULL values for the columns when the tables are created.")]
        [Browsable(true)]
        [GlobalizedCategory("Miscellaneous")]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(10)]
        public EnumBoolTriplicate AnsiNullsDefault
        {
            get { return ansiNullsDefault; }
            set { ansiNullsDefault = value; }
        }

        [GlobalizedName("ANSI NULLs enabled")]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedDescription("When set to true all comparisons to a null value evaluate to null (unknown). When set to false, comparisons of non-unicode values to a null value evaluate to true if both values are null.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(12)]
        public EnumBoolTriplicate AnsiNullsEnabled
        {
            get { return ansiNullsEnabled; }
            set { ansiNullsEnabled = value; }
        }

        [GlobalizedName("ANSI padding")]
        [GlobalizedDescription("Determines padding of the values inserted into VARCHAR columns and trailing zeros in the binary values inserted into VARBINARY columns.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(14)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate AnsiPadding
        {
            get { return ansiPadding; }
            set { ansiPadding = value; }
        }

        [GlobalizedName("ANSI warning")]
        [GlobalizedDescription("Determines whether errors or warnings are issued when the conditions such as \"divide by zero\" occur or null values appear in aggregate functions.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(16)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate AnsiWarning
        {
            get { return ansiWarning; }
            set { ansiWarning = value; }
        }

        [GlobalizedName("Arithmeric abort enabled")]
        [GlobalizedDescription("Determines whether an overflow or divide-by-zero error causes the query or batch to terminate.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(22)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate ArithAbort
        {
            get { return arithAbort; }
            set { arithAbort = value; }
        }

        [GlobalizedName("Concatenate null yields null")]
        [GlobalizedDescription("Specifies that if one of the operands in a concatenation operation is null, the result of the operation is null.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(24)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate ConcatNullYields
        {
            get { return concatNullYields; }
            set { concatNullYields = value; }
        }

        [GlobalizedName("Cross-database ownership chaining")]
        [GlobalizedDescription("Determines whether the database can be the source or target of a cross-database ownership chain.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(26)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate DbOwnershipChaining
        {
            get { return dbOwnershipChaining; }
            set { dbOwnershipChaining = value; }
        }

        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Date correlation optimization enabled")]
        [GlobalizedDescription("Determines whether SQL Server maintains correlation statistics between any two tables in the database that are linked by a foreign key constraint and have datetime columns. ")]
        [Browsable(true)]
        [PropertyOrder(28)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public EnumBoolTriplicate DateCorrelationOptimization
        {
            get { return dateCorrelationOptimization; }
            set { dateCorrelationOptimization = value; }
        }

        [GlobalizedName("Numeric round abort")]
        [GlobalizedDescription("Determines whether an error is generated when loss of precision occurs in an expression.")]
        [Browsable(true)]
        [PropertyOrder(29)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate NumericRoundAbort
        {
            get { return numericRoundAbort; }
            set { numericRoundAbort = value; }
        }

        [GlobalizedName("Parameterization")]
        [GlobalizedDescription("Determines whether queries are parameterized based on the default behavior of the database (Simple) or whether all queries in the database are parameterized (Forced).")]
        [Browsable(true)]
        [PropertyOrder(29)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumDatabaseParameterization Parameterization
        {
            get { return parameterization; }
            set { parameterization = value; }
        }

        [GlobalizedName("Trustworthy")]
        [GlobalizedDescription("Determines whether database modules (for example, views, user-defined functions, or stored procedures) that use an impersonation context can access resources outside the database.")]
        [Browsable(true)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(50)]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate Trustworthy
        {
            get { return trustworthy; }
            set { trustworthy = value; }
        }

        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDescription("Allows the use of nested call behavior for triggers.")]
        [Browsable(true)]
        [PropertyOrder(80)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Use recursive triggers")]
        public EnumBoolTriplicate UseRecursiveTriggers
        {
            get { return useRecursiveTriggers; }
            set { useRecursiveTriggers = value; }
        }

        [GlobalizedName("Use quoted identifiers")]
        [GlobalizedDescription("Allows quote identifiers in statements submitted for execution.")]
        [Browsable(true)]
        [PropertyOrder(90)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Miscellaneous")]
        public EnumBoolTriplicate UseQuotedIdentifiers
        {
            get { return useQuotedIdentifiers; }
            set { useQuotedIdentifiers = value; }
        }

        #endregion Miscellaneous

        #region State

        [GlobalizedName("Database read-only")]
        [GlobalizedDescription("Specifies whether the database is read-only.")]
        [Browsable(true)]
        [PropertyOrder(10)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("State")]
        public EnumBoolTriplicate ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// Read-only in code: there is no setter, and the value changes only when OnInit_Load
        /// copies the state string from the options trl.
        /// </summary>
        [PropertyOrder(20)]
        [GlobalizedDescription("Determines database status.")]
        [Browsable(true)]
        [GlobalizedName("Database state")]
        [GlobalizedCategory("State")]
        public string DatabaseStatus
        {
            get { return databaseStatus; }
        }

        /// <summary>
        /// Uses the default enum editing because no Editor attribute is given; loaded from
        /// UserAccess in OnInit_Load.
        /// </summary>
        [GlobalizedDescription("Determines whether only one user can connect to database at a time (Single), only users with special rights (Restricted) or all users (Muliple) can connect to the database.")]
        [PropertyOrder(30)]
        [GlobalizedName("Restrict access")]
        [Browsable(true)]
        [GlobalizedCategory("State")]
        public EnumDatabaseAccessType RestrictAccess
        {
            get { return restrictAccess; }
            set { restrictAccess = value; }
        }

        [Browsable(false)]
        public System.Collections.Generic.List<string> Logins
        {
            get
            {
                // Fills the list from GetLoginList on first read and reuses it afterward;
                // OnInit_Load and OnInit_New both trigger this load.
                if (loginsList == null)
                {
                    loginsList = new System.Collections.Generic.List<string>();

                    // The login query runs on the constructor's connection, not the trl's.
                    var lloginRecord = Quest.Toad.SqlServer.Common.Utils.GetLoginList(con);
                    foreach (Quest.Toad.SqlServer.Trl.Logins.LoginListTrl.LoginRecord loginRecord in lloginRecord)
                    {
                        loginsList.Add(loginRecord.LoginName);
                    }
                }
                return loginsList;
            }
        }

        /// <summary>
        /// Created on first read from the constructor's connection and then reused.
        /// </summary>
        [Browsable(false)]

        public Quest.Toad.Trl.ITrl SnapshotDatabases
        {
            get
            {
                if (_itrlSnapshotDatabases == null)
                    _itrlSnapshotDatabases = Quest.Toad.SqlServer.Trl.Databases.DatabaseListTrl.GetDatabaseListTrl(con);
                return _itrlSnapshotDatabases;
            }
        }

        /// <summary>
        /// Set by the constructors before any loading, because OnInit_Load and the item lists
        /// branch on it.
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }

        #endregion State

        #region Collation
        /// <summary>
        /// Collation.
        /// </summary>
        [GlobalizedName("Collation")]
        [GlobalizedDescription("Database collation")]
        [ReadOnly(true)]
        [PropertyOrder(10)]
        [GlobalizedCategory("  General")]
        public string Collation
        {
            get { return _collation; }
            set { _collation = value; }
        }
        [PropertyOrder(10)]
        [GlobalizedCategory("  General")]
        [GlobalizedDescription("Database collation")]
        [GlobalizedName("Collation")]
        [Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Columns.CollationEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public EditorData CollationBrowsable
        {
            get
            {
                // Builds a new EditorData on every read, carrying the collation, the connection,
                // and the action type nested as ExtendedProperties, so the collation editor can
                // tell Alter from Create.
                EditorData editorDataCollation = new EditorData(_collation);
                EditorData editorDataEnumActionType = new EditorData(actionType.ToString());
                editorDataEnumActionType.ObjectValue = actionType;
                editorDataCollation.ObjectValue = _collation;
                editorDataCollation.Connection = this.con;
                editorDataCollation.ExtendedProperties = editorDataEnumActionType;
                return editorDataCollation;
            }
            set
            {
                // A null value leaves the collation unchanged; otherwise the value is turned into
                // a string and trimmed before it is stored.
                if (value != null)
                {
                    _collation = value.ObjectValue.ToString().Trim();
                }
            }
        }
        #endregion Collation


        #region Containment

        #endregion Containment

        #region CompatibilityLevel
        /// <summary>
        /// Database compatibility level
        /// </summary>
        [TypeConverter(typeof(EnumCustomConverter))]
        [GlobalizedDescription("Allows database compatibility to match either the current version or an earlier version.")]
        [Browsable(true)]
        [PropertyOrder(30)]
        [GlobalizedCategory("  General")]
        [GlobalizedName("Database compatibility level")]
        public EnumDatabaseCompatibilityLevel CompatibilityLevel
        {
            // Choices in the grid come from CompatibilityLevelItems through the
            // RelatedPropertiesPair attribute and EnumCustomConverter.
            get { return compatibilityLevel; }
            set { compatibilityLevel = value; }
        }

        /// <summary>
        /// Compatibility levels available for the current server: the server's own level and the two previous ones.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Collections.Generic.IList<EnumDatabaseCompatibilityLevel> CompatibilityLevelItems
        {
            get
            {
                if (_ilstCompatibilityLevelItems == null)
                {
                    // Filters every enum value once and caches the result, so a later change of
                    // connection does not rebuild the list.
                    _ilstCompatibilityLevelItems = EnumToList<EnumDatabaseCompatibilityLevel>().FindAll(
                        delegate(EnumDatabaseCompatibilityLevel level)
                        {
                            // The platform id is recomputed for each candidate level from the
                            // Connection property.
                            int nPlatformId = AttributesUtils.GetIdAttr((Enum)SSSqlPlatforms.ConvertToSSSqlPlatforms(Connection));
                            int nLevelId = AttributesUtils.GetIdAttr(level);
                            // Keeps levels whose id lies in (platform - 3, platform]. For a
                            // platform id of 12, the kept ids are 10, 11 and 12; 9 and 13 are
                            // dropped.
                            return nLevelId > nPlatformId - 3 && nLevelId <= nPlatformId;
                        });
                }
                return _ilstCompatibilityLevelItems;
            }
        }

        /// <summary>
        /// Gets all values of the enumeration as a list.
        /// </summary>
        [Browsable(false)]
        private System.Collections.Generic.List<T> EnumToList<T>()
        {
            // Returns the enum values in Enum.GetValues order, which sorts by numeric value.
            Type enumType = typeof(T);
            // Rejects any type argument whose direct base type is not System.Enum.
            if (enumType.BaseType != typeof(Enum))
                throw new ArgumentException("T must be of type System.Enum");
            Array values = Enum.GetValues(enumType);
            System.Collections.Generic.List<T> result = new System.Collections.Generic.List<T>(values.Length);
            // Each value is unboxed as int, so T must have an int underlying type.
            foreach (int value in values)
                result.Add((T)Enum.Parse(enumType, value.ToString()));
            return result;
        }
        #endregion

        #region DateCorrelationOptimization

        #endregion

        #region General
        #region UseFullTextIndexing

        /// <summary>
        /// Use full text indexing.
        /// </summary>
        [GlobalizedName("Use full text indexing")]
        [GlobalizedDescription("Enables full-text indexing on the database.")]
        [Browsable(true)]
        [PropertyOrder(50)]
        [Editor(typeof(SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("  General")]
        public EnumBoolTriplicate UseFullTextIndexes
        {
            get { return useFullTextIndexes; }
            set { useFullTextIndexes = value; }
        }
        
        #endregion

        #region PageVerifyType
        /// <summary>
        /// Page verify.
        /// </summary>
        [GlobalizedName("Page verify")]
        [GlobalizedDescription("Allows logic-enhancing data security in the event of certain types of system failure.")]
        [TypeConverter(typeof(EnumCustomConverter))]
        [Browsable(true)]
        [PropertyOrder(70)]
        [GlobalizedCategory("  General")]
        public EnumDatabasePageVerifyType PageVerifyType
        {
            get { return pageVerifyType; }
            set { pageVerifyType = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Collections.Generic.IList<EnumDatabasePageVerifyType> PageVerifyTypeItems
        {
            get
            {
                if (_ilstPageVerifyTypeItems == null)
                {
                    // Cached on first read. Servers newer than 2000 also get CHECKSUM, while 2000
                    // and earlier get only the default value and TORN_PAGE_DETECTION.
                    _ilstPageVerifyTypeItems = !SSPlatforms.Is2000OrEarlier
                        ? new EnumDatabasePageVerifyType[] { default(EnumDatabasePageVerifyType), EnumDatabasePageVerifyType.TORN_PAGE_DETECTION, EnumDatabasePageVerifyType.CHECKSUM }
                        : new EnumDatabasePageVerifyType[] { default(EnumDatabasePageVerifyType), EnumDatabasePageVerifyType.TORN_PAGE_DETECTION };
                }
                return _ilstPageVerifyTypeItems;
            }
        }
        #endregion

        #region RecoveryModel

        /// <summary>
        /// Recovery model.
        /// </summary>
        [GlobalizedName("Recovery model")]
        [GlobalizedDescription("Specifies the recovery model for a database.")]
        [Browsable(true)]
        [PropertyOrder(80)]
        [GlobalizedCategory("  General")]
        public EnumDatabaseRecoveryType RecoveryType
        {
            get { return recoveryType; }
            set { recoveryType = value; }
        }
        #endregion RecoveryModel

        #region RecoveryTime

        /// <summary>
        /// Recovery time.
        /// </summary>
        [GlobalizedCategory("  General")]
        [GlobalizedName("Recovery time (sec)")]
        [GlobalizedDescription("Specifies the upper bound of the recovery time for the case of database crash. Default value is 0.")]
        [PropertyOrder(81)]
        [Browsable(true)]
        public int RecoveryTime { get; set; }
        
        #endregion RecoveryTime
        #endregion General

        #region Service Broker
        /// <summary>
        /// Shown with EnumCustomConverter, which draws its choices from ServiceBrokerStateItems
        /// through the class-level pair attribute.
        /// </summary>
        [PropertyOrder(110)]
        [TypeConverter(typeof(EnumCustomConverter))]
        [GlobalizedName("Service broker state")]
        [GlobalizedDescription("Indicates whether Service Broker is enabled.")]
        [Browsable(true)]
        [GlobalizedCategory("Service Broker")]
        public EnumServiceBroker ServiceBrokerState
        {
            get { return _serviceBrokerState; }
            set { _serviceBrokerState = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Collections.Generic.IList<EnumServiceBroker> ServiceBrokerStateItems
        {
            get
            {
                if (_ilstServiceBrokerStateItems == null)
                {
                    // Decided once on first read. Under Alter there are four choices, including
                    // NewBroker and ErrorBrokerConversations; otherwise there are only the default
                    // value and Disabled.
                    _ilstServiceBrokerStateItems = (ActionType == EnumActionType.Alter) ? new EnumServiceBroker[] { default(EnumServiceBroker), EnumServiceBroker.Disabled, EnumServiceBroker.NewBroker, EnumServiceBroker.ErrorBrokerConversations } : new EnumServiceBroker[] { default(EnumServiceBroker), EnumServiceBroker.Disabled };
                }
                return _ilstServiceBrokerStateItems;
            }
        }
        #endregion

		#region NonTransactedAccess

		#endregion

        #region SnapshotIsolation
        [GlobalizedName("Snapshot isolation state")]
        [GlobalizedDescription("Determines transaction isolation level.")]
        [TypeConverter(typeof(EnumCustomConverter))]
        [Browsable(true)]
        [PropertyOrder(120)]
        [GlobalizedCategory("Snapshot Isolation")]
        public EnumShapshotIsolation SnapshotIsolation
        {
            get { return _enumSnapshotIsolation; }
            set{_enumSnapshotIsolation = value;}
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Collections.Generic.IList<EnumShapshotIsolation> SnapshotIsolationItems
        {
            get
            {
                // Built once with two entries, the enum's default value and Disallowed.
                return _ilstSnapshotIsolationItems ??
                    (_ilstSnapshotIsolationItems = new[] { default(EnumShapshotIsolation), EnumShapshotIsolation.Disallowed });
            }
        }

        /// <summary>
        /// A plain bool shown through BoolConverter, unlike the three-state options above.
        /// </summary>
        [PropertyOrder(130)]
        [Browsable(true)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Snapshot Isolation")]
        [GlobalizedName("Read committed")]
        [GlobalizedDescription("Determines whether row versioning (True) or locking (False) is used for transactions specifying READ COMMITTED isolation level.")]
        public bool SnapshotReadCommitted
        {
            get { return _snapshotReadCommitted; }
            set{_snapshotReadCommitted = value;}
        }

	#endregion SnapshotIsolation
	#endregion Comparable properties

	#region FileTypeChanged event

	/// <summary>
	/// Event invokes when the <see cref="FileProperties.Type"/> was changed.
	/// </summary>
	public event EventHandler FileTypeChanged
	{
		add
		{
			// Handlers are stored in the base Events list under a static key, so the field costs
			// nothing while no one subscribes.
			this.Events.AddHandler(fileTypeChangedEvent, value);
		}

		remove
		{
			this.Events.RemoveHandler(fileTypeChangedEvent, value);
		}
	}

	// Object-key for the event
	private static readonly object fileTypeChangedEvent = new object();

	/// <summary>
	/// Raises the FileTypeChanged event.
	/// </summary>
	/// <param name="e"></param>
	private void OnFileTypeChanged(object sender, EventArgs e)
	{
		// The sender is cast directly, so only FileProperties objects may raise TypeChanged to
		// this handler.
		FileProperties file = (FileProperties)sender;
		// Unless flag 1 of the file's ExternalState is set, the path is reset. Data files get the
		// default data path, while logs and filestream files get the default log path.
		if (!file.ExternalState[1])
			file.Path = (file.Type == EnumDatabaseFileType.Data) ? this.defaultDataPath : this.defaultLogPath;
		// A file that became filestream is tied to the default filestream filegroup, which may be
		// null when none exists.
		if (sender != null && sender is FileProperties && ((FileProperties)sender).Type == EnumDatabaseFileType.Filestream)
		{
			((FileProperties)sender).SetPrimaryFilegroupForFileStream(GetDefaultFileGroupForFileStream());
		}
		// Raises the FileTypeChanged event
        EventHandler handler = (EventHandler)(this.Events[fileTypeChangedEvent]);
		// The event is raised again with the original sender and args only when someone is
		// subscribed.
		if (handler != null)
			handler(sender, e);
	}

	/// <summary>
	/// Releases all resources used by this <see cref="DatabaseProperties"/>.
	/// </summary>
	/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
	protected override void Dispose(bool disposing)
	{
		// Detaches this object's handler from every file still in Files, so the files do not keep
		// calling into a disposed object.
		if (disposing)
		{
			// Only files present in the list at this point are detached.
			foreach (FileProperties file in Files)
			{
				// Deregisterres of the events the FileProperties.
				file.TypeChanged -= new EventHandler(this.OnFileTypeChanged);
			}
		}
		base.Dispose(disposing);
	}

	#endregion FileTypeChanged event

	#region Constructors

	/// <summary>
	/// Used only by Clone. It gives the copy its own fresh primary filegroup that is not in the
	/// copy's filegroup list, and no connection.
	/// </summary>
	private DatabaseProperties()
	{
		primaryFG = new FilegroupProperties(FilegroupProperties.PrimaryFGName);
        primaryFilegroupForFileStream = null;
	}

	/// <summary>
	/// Constructor interface database.
	/// </summary>
    public DatabaseProperties(Quest.Toad.Trl.ITrl itrl, EnumActionType actionType, ScriptOptions scriptOptions, bool bIsSnapshot)
	{
		// ScriptOptions and ActionType must be set before loading, since OnInit_Load passes
		// ScriptOptions to the file trl and branches on the action type.
		this.ScriptOptions = scriptOptions;
		this.ActionType = actionType;

		// con must be set before Init, which builds its defaults trl from con.
		con = itrl.Connection;
		this.Trl = itrl;
		this.IsSnapshot = bIsSnapshot;
		// The database name comes from the trl parser's Schema value.
		this.DatabaseName = itrl.Parser.Schema;

		// Init reads the default data and log paths that the file set-up below relies on.
		Init();

		// For CreateLike, the snapshot is taken before the source database is read.
		// InitialProperties then holds the pre-load defaults, so the loaded settings differ from
		// it.
		if (ActionType == EnumActionType.CreateLike)
			SetInitialState();

		// Loads properties of the existing database,
		if (this.actionType == EnumActionType.Alter || this.actionType == EnumActionType.CreateLike)
			OnInit_Load(itrl); 
		// otherwise use defaults.
		else
			OnInit_New();

		// For Create and Alter, the snapshot is taken after loading, so the loaded or default
		// values form the baseline.
		if (actionType != EnumActionType.CreateLike)
			SetInitialState();

		// Runs last so every filegroup, loaded or default, gets its extended properties from the
		// trl.
		OnInit_End(itrl);

		// Records the starting default filestream filegroup's name for later comparison; the
		// backing field keeps its empty default otherwise.
		if (primaryFilegroupForFileStream != null)
			OriginalDefaultFilestreamFg = primaryFilegroupForFileStream.Name;
	}

    /// <summary>
    /// Same as the main constructor but with a fresh ScriptOptions instance.
    /// </summary>
    public DatabaseProperties(Quest.Toad.Trl.ITrl itrl, EnumActionType actionType, bool bIsSnapshot) : this(itrl, actionType, new ScriptOptions(), bIsSnapshot){}

	/// <summary>
	/// Constructor interface database. Use this constructor only for new database.
	/// </summary>
	public DatabaseProperties(Quest.Toad.Db.IConnection Connection, bool bIsSnapshot)
	{
		// This path always builds a new database from defaults; there is no trl, so Connection
		// falls back to con.
		this.ActionType = EnumActionType.Create;

		// Assigned before Init, which needs the connection.
		con = Connection;

        this.IsSnapshot = bIsSnapshot;

		// Reads the default paths before OnInit_New assigns them to the model-based files.
		Init();

		OnInit_New();

		// The snapshot follows the defaults, so those defaults count as unchanged.
		SetInitialState();

        // Passing null makes OnInit_End skip the extended-property set-up.
        OnInit_End(null);
	}
	
	#endregion

	#region Init databse (from different constructors)

	/// <summary>
	/// Initializes object.
	/// </summary>
	private void Init()
	{
		// Marks every property visible and editable by default before the Calculate overrides
		// narrow them.
		DefaultEditable = true;
		DefaultVisible = true;
		// The defaults trl's location is the connection's trl type prefix plus a fixed suffix; it
		// supplies the default data and log folders.
		Quest.Toad.SqlServer.Trl.Server.DatabaseDefaultParamsTrl defaultTrl =
			new Quest.Toad.SqlServer.Trl.Server.DatabaseDefaultParamsTrl(con.TypeTrl + "DATABASEDEFAULTPARAMETERS", con);
		defaultDataPath = defaultTrl.DefaultDataPath;
		defaultLogPath = defaultTrl.DefaultLogPath;
	}

	/// <summary>
	/// Initializes database properties.
	/// </summary>
	private void OnInit_Load(Quest.Toad.Trl.ITrl itrl)
	{
		object val;
        // Filestream support is checked only on major version 10 or later; the server property
        // must parse as an integer above zero.
        if (this.Trl.Connection.Version.Major >= 10)
        {
            val = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.GetServerPropertyValue(con, EnumServerPropertySPParameters.FilestreamEffectiveLevel);
            _fileStreamEnabled = (val != null && int.Parse(val.ToString()) > 0);
        }

		// Only a DatabaseTrl carries HasAccess; other trl types skip the access check.
		Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl databaseTrl = itrl as Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl;

		//Does not have the right on this database.
		if (databaseTrl != null && !databaseTrl.HasAccess)
		{
			// Without access to the database, the object falls back to new-database defaults and
			// reads nothing else.
			this.OnInit_New();
			return;
		}

		// Filegroups come first because the file loop below matches each file to a filegroup by
		// id.
		Quest.Toad.SqlServer.Trl.Databases.DatabaseFilegroupsTrl filegroupsTrl =
			Quest.Toad.SqlServer.Trl.Databases.DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(itrl);

		// Every loaded filegroup shares the Files list. The non-filestream one named PrimaryFGName
		// becomes primaryFG, and a filestream one marked Default becomes the default filestream
		// filegroup.
		foreach (FilegroupProperties fg in filegroupsTrl.Filegroups)
		{
			this.fileGroups.Add (fg);
			fg.SetFiles(this.Files);
			if (!fg.Filestream)
			{
				if (fg.Name == FilegroupProperties.PrimaryFGName)
					primaryFG = fg;
			}
			else if (fg.Default)
				primaryFilegroupForFileStream = fg;
		}

		// Called for its side effect of setting defaultFileSize and defaultAutoGrow for later
		// AddFile calls; the returned list is not used.
		Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl modelTrl = Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl.GetModelDBTrl(itrl.Connection);
		GetModelDatabaseFiles(modelTrl);

		// The file trl receives this object's ScriptOptions before its Files are read.
		Quest.Toad.SqlServer.Trl.Databases.DatabaseFilesTrl filesTrl =
			Quest.Toad.SqlServer.Trl.Databases.DatabaseFilesTrl.GetDatabaseFilesTrl(itrl);

        filesTrl.ScriptOptions = ScriptOptions;
		foreach (FileProperties file in filesTrl.Files)
		{
            file.IsSnapshot = IsSnapshot;
            // Snapshot databases keep only data files; log and filestream files of a snapshot are
            // skipped.
            if (!file.IsSnapshot || file.IsSnapshot && file.Type == EnumDatabaseFileType.Data)
            {
                Files.Add(file);
                file.SetPrimaryFilegroup(primaryFG);
                // Data and filestream files get the filegroup whose Id equals their FilegroupID.
                // If nothing matches, the file keeps the filegroup it came with; log files get the
                // not-applicable marker.
                if ((file.Type == EnumDatabaseFileType.Data) || (file.Type == EnumDatabaseFileType.Filestream))
                {
					// Find up the filegroup (data/filestream) to which the file belongs
                    foreach (FilegroupProperties fgNext in FileGroupsAll)
                    {
                        // FilegroupID corresponds Filegroup.Id
                        if (file.FilegroupID == fgNext.Id)
                        {
                            file.Filegroup = fgNext;
                            break;
                        }
                    }
                }
                else
                    file.Filegroup = FileProperties.NotApplicableFG;
            }
		}
		
		// General properties come from the database's location plus "/PROPERTIES"; owner is
		// written to the field directly.
		Quest.Toad.SqlServer.Trl.Databases.DatabasePropertiesTrl dbPropTrl =
			new Quest.Toad.SqlServer.Trl.Databases.DatabasePropertiesTrl(itrl.Location + "/PROPERTIES", itrl.Connection);
		owner = dbPropTrl.Owner;
		Collation = dbPropTrl.Collation;
		CompatibilityLevel = dbPropTrl.CompatibilityLevel;

		// Server flags map to True or False only, never to any third EnumBoolTriplicate value.
		this.UseFullTextIndexes = (dbPropTrl.FullTextEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		// A missing recovery time becomes 0.
		this.RecoveryTime = dbPropTrl.RecoveryTime.HasValue ? dbPropTrl.RecoveryTime.Value : 0;

		Quest.Toad.SqlServer.Trl.Databases.DatabaseOptionsTrl dbOptTrl =
			new Quest.Toad.SqlServer.Trl.Databases.DatabaseOptionsTrl(itrl.Location + "/OPTIONS", itrl.Connection);
		// Options come from the database's location plus "/OPTIONS", each boolean mapped to True
		// or False.
		AnsiNullsDefault = (dbOptTrl.AnsiNullDefault) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AnsiNullsEnabled = (dbOptTrl.AnsiNullsEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AnsiPadding = (dbOptTrl.AnsiPaddingEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AnsiWarning = (dbOptTrl.AnsiWarningsEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		ArithAbort = (dbOptTrl.ArithAbortEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AutoClose = (dbOptTrl.AutoClose) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AutoCreateStatistics = (dbOptTrl.AutoCreateStats) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AutoShrink = (dbOptTrl.AutoShrink) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		AutoUpdateStatistics = (dbOptTrl.AutoUpdateStats) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		CloseCursorOnCommit = (dbOptTrl.CloseCursorOnCommitEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		// A true server flag means Global, false means Local.
		DefaultCursor = (dbOptTrl.DefaultCursor) ? EnumDatabaseCursorDefault.Global : EnumDatabaseCursorDefault.Local;
		ConcatNullYields = (dbOptTrl.ConcatNullYieldsNull) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		// The status string is stored straight into the field, since DatabaseStatus has no setter.
		databaseStatus = dbOptTrl.State;
		NumericRoundAbort = (dbOptTrl.NumericRoundAbort) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		PageVerifyType = dbOptTrl.PageVerify;
		ReadOnly = (dbOptTrl.ReadOnly) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		RecoveryType = dbOptTrl.RecoveryModel;
		RestrictAccess = dbOptTrl.UserAccess;
		UseRecursiveTriggers = (dbOptTrl.RecursiveTriggersEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		// Written to the field rather than the property, which has the same effect because the
		// setter only assigns.
		useQuotedIdentifiers = (dbOptTrl.QuotedIdentifiersEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
		// These options are read only from major version 9 on; older servers keep the field
		// initializers.
		if (con.Version.Major >= 9)
		{
			DateCorrelationOptimization = (dbOptTrl.DateCorrelationOptEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
			DbOwnershipChaining = (dbOptTrl.CrossDBOwnershipChainingEnabled) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
			Trustworthy = (dbOptTrl.Trustworthy) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
			AutoUpdateStatisticsAsync = (dbOptTrl.AutoUpdateStatsAsyn) ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
			// The flag maps true to Simple and false to Forced.
			Parameterization = (dbOptTrl.Parameterization) ? EnumDatabaseParameterization.Simple : EnumDatabaseParameterization.Forced;
			ServiceBrokerState = dbOptTrl.ServiceBrokerEnabled;
			SnapshotIsolation = dbOptTrl.SnapshotIsolationState;
            SnapshotReadCommitted = dbOptTrl.ReadCommittedSnapshot;
		}

		// When altering, the owner is added to Logins if missing. The comparison ignores case, so
		// an owner the login query did not return can still be shown and kept.
		if (this.ActionType == EnumActionType.Alter)
		{
			if (!string.IsNullOrEmpty(this.owner))
			{
				// Reading Logins here loads the login list from the server if it was not loaded
				// yet.
				if (!this.Logins.Contains(this.owner, StringComparer.InvariantCultureIgnoreCase))
					this.Logins.Add(this.owner);
			}
		}

		// For CreateLike, outside the script page, every copied file becomes a new Added file with
		// automatic naming, and SetFileNames renames them after this database.
		if (this.ActionType == EnumActionType.CreateLike && !ScriptOptions.ScriptForScriptPage)
		{
			foreach (FileProperties file in this.Files)
			{
				// The default data file keeps DefaultDataFile and so gets the bare database name;
				// the rest get numbered default names.
				if (!file.DefaultDataFile)
					file.DefaultName = true;
				file.ObjectState = EnumObjectState.Added;
                file.LogicalNameWasManuallyChanged = false;
				file.FilenameManuallyChanged = false;
			}
			// Runs after the flags are reset, so no file is skipped as manually renamed.
			this.SetFileNames();
		}
	}

	/// <summary>
	/// Initializes the new database properties.
	/// </summary>
	private void OnInit_New()
	{
		// Init primary filegroup.
		primaryFG = new FilegroupProperties(FilegroupProperties.PrimaryFGName);
		// Builds a new primary filegroup, adds it to fileGroups, shares Files with it, and makes
		// it the default. Every starting file is then placed and subscribed to OnFileTypeChanged.
		// At the end, the owner becomes the connecting user if that login exists, and otherwise
		// the server's default login.
		fileGroups.Add(primaryFG);
		primaryFG.SetFiles(Files);
		primaryFG.Default = true;

		//Default database additional parameters.
		Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl modelTrl = Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl.GetModelDBTrl(con);

		System.Collections.Generic.List<FileProperties> filesList = new System.Collections.Generic.List<FileProperties>(0);
		// Without access to the model database, there is one data file of initial size 3 and one
		// log file; otherwise the model database's files are copied.
		if (!Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl.HasAccessToModelDB(con))
		{
			filesList = new System.Collections.Generic.List<FileProperties>(2);

			filesList.Add(new FileProperties(this.con, EnumDatabaseFileType.Data, ScriptOptions) { InitialSize = 3});
			filesList.Add(new FileProperties(this.con, EnumDatabaseFileType.Log, ScriptOptions));
		}
		else
		{
			// Also sets defaultFileSize and defaultAutoGrow as a side effect.
			filesList = this.GetModelDatabaseFiles(modelTrl);
		}

		foreach (FileProperties newFileProperties in filesList)
		{
			// Names are cleared and marked automatic so SetFileNames can later name them after the
			// database.
			newFileProperties.LogicalName = string.Empty;
            newFileProperties.LogicalNameWasManuallyChanged = false;
			newFileProperties.FilenameManuallyChanged = false;
			newFileProperties.TypeChanged += new EventHandler(OnFileTypeChanged);
			newFileProperties.ObjectState = EnumObjectState.Added;
			newFileProperties.SetPrimaryFilegroup(primaryFG);

			// Only on filestream-capable servers, which for new databases requires OnInit_Load to
			// have set the flag first.
			if (FileStreamEnabled)
			{
				newFileProperties.SetPrimaryFilegroupForFileStream(GetDefaultFileGroupForFileStream());
			}

			// Placement by type: data files go to primaryFG as the default data file under the
			// data path; filestream files go to primaryFG under the data path; logs get a default
			// name, the log path and no filegroup.
			switch (newFileProperties.Type)
			{
				case EnumDatabaseFileType.Data:
					newFileProperties.Filegroup = primaryFG;
					newFileProperties.DefaultDataFile = true;
					newFileProperties.Path = defaultDataPath;
					break;
				case EnumDatabaseFileType.Filestream:
					newFileProperties.Filegroup = primaryFG;
					newFileProperties.Path = defaultDataPath;
					break;
				case EnumDatabaseFileType.Log:
					newFileProperties.DefaultName = true;
					newFileProperties.Path = defaultLogPath;
					newFileProperties.Filegroup = FileProperties.NotApplicableFG;
					break;
			}                                 
			// Adds files collection.
			this.Files.Add(newFileProperties);               
		}
		// Retrieves database owner login.
        if (Logins.Contains(con.ConnectOptions.TrueUserName, StringComparer.InvariantCultureIgnoreCase))
			this.owner = con.ConnectOptions.TrueUserName;
		else
			this.owner = Quest.Toad.SqlServer.Common.Utils.GetDefaultLogin(con);
	}

	/// <summary>
	/// Initialization after all entities are initialized.
	/// </summary>
	private void OnInit_End(Quest.Toad.Trl.ITrl itrl)
	{
		// Skipped when there is no trl, which is the connection-only constructor.
		if (itrl != null)
		{
			foreach (FilegroupProperties fg in FileGroupsAll)
			{
				fg.InitializeExtendedProperties(itrl, ActionType);
			}
		}
	}

	/// <summary>
	/// Gets model database files and stores their default size and autogrowth settings.
	/// </summary>
	private System.Collections.Generic.List<FileProperties> GetModelDatabaseFiles(Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl dbModelTrl)
	{
		// Returns the model database's files and remembers their data settings; without access it
		// returns an empty list and leaves both defaults untouched.
		System.Collections.Generic.List<FileProperties> filesList = new System.Collections.Generic.List<FileProperties>(0);
		// Access is checked on the model trl itself, separately from HasAccessToModelDB used in
		// OnInit_New.
		if (dbModelTrl.HasAccess)
		{
			Quest.Toad.SqlServer.Trl.Databases.DatabaseFilesTrl fileTrl =
				Quest.Toad.SqlServer.Trl.Databases.DatabaseFilesTrl.GetDatabaseFilesTrl(this.con, dbModelTrl.Parser.ToString());

			fileTrl.ScriptOptions = ScriptOptions;
			// These file objects come straight from the trl and are handed to callers as is.
			filesList = fileTrl.Files;

			// Gets model DB settings.
			foreach (FileProperties file in filesList)
			{
                file.IsSnapshot = IsSnapshot;
				// Each data file overwrites the defaults, so with several data files the last one
				// in the list wins.
				if (file.DataFile)
				{
					// Gets initial size from model database.
					defaultFileSize = file.InitialSize;
					// A clone of the autogrowth settings is kept, so later edits to the model file
					// object do not change these defaults.
					this.defaultAutoGrow = file.AutogrowProperties.Clone() as DatabaseFileAutogrowthProperties;
				}
			}
		}
		return filesList;
	}

	/// <summary>
	/// Stores the initial state of the object.
	/// </summary>
	private void SetInitialState()
	{
		// Sets explicit initial state of files
		foreach (FileProperties file in Files)
		{
			// Files and filegroups record their own starting values before this object's clone is
			// taken.
			file.SetInitialState();
		}
		// Sets explicit initial state of fileGroups
		foreach (FilegroupProperties fileGroup in fileGroups)
		{
			fileGroup.SetInitialState();
		}
		// The clone shares the file and filegroup objects, so InitialProperties keeps the option
		// values but not separate copies of files.
		this.InitialProperties = this.Clone() as DatabaseProperties;
	}

	#endregion

	/// <summary>
	/// Helper method. Updates filegroups (changes read only state, default).
	/// </summary>
	public void UpdateFG()
	{
        // Reset for each data filegroup inside the loop, so the filestream pass starts fresh every
        // time.
        bool bIsFilestreamFGDefaultFound;
		// Filegroups
		foreach (FilegroupProperties fgProperties in FileGroups)
		{
			// Filegroups without files aren't readonly.
			if (fgProperties.FilesCount == 0)
			{
				// An empty data filegroup is forced to not read-only. If it was the default, the
				// primary filegroup becomes the default in its place.
				fgProperties.ReadOnly = false;
				if (fgProperties.Default)
				{
					// Sets default to primary fg.
					this.PrimaryFilegroup.Default = true;
					fgProperties.Default = false;
				}
			}
            // Filestream filegroups
            bIsFilestreamFGDefaultFound = false;
            // This pass sits inside the data-filegroup loop and repeats once per data filegroup;
            // each pass reads only filestream filegroups and ActionType, so the outcome is the
            // same.
            foreach (FilegroupProperties fgFSProperties in FileGroupsFileStream)
            {
                // Empty filestream filegroups are made writable. Outside Alter, the first
                // filestream filegroup that has files becomes the default filestream filegroup.
                if (fgFSProperties.FilesCount == 0)
                {
                    fgFSProperties.ReadOnly = false;
                }
                else if (ActionType != EnumActionType.Alter && !bIsFilestreamFGDefaultFound)
                {
                    this.primaryFilegroupForFileStream = fgFSProperties;
                    bIsFilestreamFGDefaultFound = true;
                }
            }
		}
	}

	/// <summary>
	/// Tests if the database name was changed.
	/// </summary>
	public bool IsNameChanged()
	{
		// With no snapshot taken, the name counts as changed.
		if (InitialProperties == null)
			return true;
		return InitialProperties.DatabaseName != DatabaseName;
	}

	/// <summary>
	/// Gets default Filestream filegroup.
	/// </summary>
	private FilegroupProperties GetDefaultFileGroupForFileStream()
	{
		// Returns the first filestream filegroup marked Default. If none is marked, it marks the
		// first filestream filegroup and returns it, and with none at all it returns null.
		if (FileGroupsFileStream.Count > 0)
		{
			foreach (FilegroupProperties fgFileStream in FileGroupsFileStream)
			{
				if (fgFileStream.Default)
					return fgFileStream;
			}
			// Side effect: reading the default can set the Default flag on a filegroup.
			FileGroupsFileStream[0].Default = true;
			return FileGroupsFileStream[0];
		}
        return null;
	}

	/// <summary>
	/// Properties of ordinary databases are always editable; only system databases consult the
	/// per-platform table.
	/// </summary>
	private bool IsEditableProperty(string sPropertyName)
	{
		bool bResult = true;
		// For a system database, the object's name selects the table entry.
		if (this.SystemObject)
		{
			bResult = IsEditablePropertySystemDB(this.ObjectId.ObjectName, sPropertyName, SSPlatforms);
		}
		return bResult;

	}

	/// <summary>
	/// Looks up whether a named property may be edited on a given system database for a platform,
	/// building and caching that platform's table on first use.
	/// </summary>
	public static bool IsEditablePropertySystemDB(string sSystemDBName, string sPropertyName, SSSqlPlatforms ssSqlPlatforms)
	{
		bool bResult = false;
		// The cache is created on first call with room for one entry per platform enum value.
		if (s_dicHashSetDicEditableProperties == null)
			s_dicHashSetDicEditableProperties = new System.Collections.Generic.Dictionary<SSSqlPlatforms, System.Linq.ILookup<string, string>>(Enum.GetValues(typeof(SSSqlPlatforms.EnumSSSqlPlatforms)).Length);
		// Each platform's table is built only once and then reused for every later call.
		if (!s_dicHashSetDicEditableProperties.ContainsKey(ssSqlPlatforms))
		{
			System.Collections.Generic.KeyValuePair<string, string>[] kvpList = null;

			// On Azure or 2000-or-earlier platforms the table is empty, so no property of any
			// system database is editable.
			if (ssSqlPlatforms.IsAzure || ssSqlPlatforms.Is2000OrEarlier)
            {
                kvpList = new System.Collections.Generic.KeyValuePair<string, string>[]
                {
                };
            }
            else
            {
                // Pairs of system database name and editable property name; a property missing
                // from a database's group stays read-only there.
                kvpList = new System.Collections.Generic.KeyValuePair<string, string>[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("master", CompatibilityLevel_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AnsiNullsDefault_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AnsiNullsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AnsiPadding_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AnsiWarning_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", ArithAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AutoCreateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AutoUpdateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", AutoUpdateStatisticsAsync_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", ConcatNullYields_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", CloseCursorOnCommit_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", DefaultCursor_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", DateCorrelationOptimization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", NumericRoundAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", PageVerifyType_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", Parameterization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", UseQuotedIdentifiers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", RecoveryType_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", UseRecursiveTriggers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", Trustworthy_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", DefaultLanguage_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", DefaultLanguageFulltext_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", NestedTriggersEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", TransformNoiseWordsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", TwoDigitalYearCutoff_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", NonTransactedAccess_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("master", NonTransactedDirectoryName_PropertyName),

                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", CompatibilityLevel_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", UseFullTextIndexes_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AnsiNullsDefault_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AnsiNullsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AnsiPadding_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AnsiWarning_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", ArithAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AutoClose_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AutoCreateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AutoShrink_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AutoUpdateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", AutoUpdateStatisticsAsync_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", ConcatNullYields_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", CloseCursorOnCommit_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", DefaultCursor_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", RestrictAccess_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", ReadOnly_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", DateCorrelationOptimization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", DbOwnershipChaining_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", NumericRoundAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", PageVerifyType_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", Parameterization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", UseQuotedIdentifiers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", RecoveryType_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", UseRecursiveTriggers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", ServiceBrokerState_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", Trustworthy_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", DefaultLanguage_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", DefaultLanguageFulltext_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", NestedTriggersEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", TransformNoiseWordsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", TwoDigitalYearCutoff_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", NonTransactedAccess_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("msdb", NonTransactedDirectoryName_PropertyName),

                    new System.Collections.Generic.KeyValuePair<string, string>("model", CompatibilityLevel_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", SnapshotIsolation_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AnsiNullsDefault_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AnsiNullsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AnsiPadding_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AnsiWarning_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", ArithAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AutoClose_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AutoCreateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AutoShrink_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AutoUpdateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", AutoUpdateStatisticsAsync_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", ConcatNullYields_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", CloseCursorOnCommit_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", DefaultCursor_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", RestrictAccess_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", ReadOnly_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", DateCorrelationOptimization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", NumericRoundAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", PageVerifyType_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", Parameterization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", UseQuotedIdentifiers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", SnapshotReadCommitted_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", RecoveryType_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", UseRecursiveTriggers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", DefaultLanguage_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", DefaultLanguageFulltext_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", NestedTriggersEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", TransformNoiseWordsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", TwoDigitalYearCutoff_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", NonTransactedAccess_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("model", NonTransactedDirectoryName_PropertyName),

                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", CompatibilityLevel_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", SnapshotIsolation_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AnsiNullsDefault_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AnsiNullsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AnsiPadding_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AnsiWarning_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", ArithAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AutoCreateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AutoUpdateStatistics_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", AutoUpdateStatisticsAsync_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", ConcatNullYields_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", CloseCursorOnCommit_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", DefaultCursor_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", DateCorrelationOptimization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", NumericRoundAbort_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", Parameterization_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", UseQuotedIdentifiers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", UseRecursiveTriggers_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", ServiceBrokerState_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", DefaultLanguage_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", DefaultLanguageFulltext_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", NestedTriggersEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", TransformNoiseWordsEnabled_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", TwoDigitalYearCutoff_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", NonTransactedAccess_PropertyName),
                    new System.Collections.Generic.KeyValuePair<string, string>("tempdb", NonTransactedDirectoryName_PropertyName)
                };
            }
			// The pairs are grouped into a lookup from database name to property names, using the
			// default, case-sensitive string comparison.
			s_dicHashSetDicEditableProperties.Add(ssSqlPlatforms, kvpList.ToLookup<System.Collections.Generic.KeyValuePair<string, string>, string, string>((kvpPar) => kvpPar.Key, (kvpPar) => kvpPar.Value));
		}
		// A database name absent from the lookup yields an empty group, so it returns false rather
		// than throwing. Both name matches are case-sensitive.
		bResult = s_dicHashSetDicEditableProperties[ssSqlPlatforms][sSystemDBName].Contains(sPropertyName);
		return bResult;
	}

	/// <summary>
	/// Reads InitialProperties, so it must be called after a constructor has taken the snapshot.
	/// </summary>
	public bool IsMustRunWithoutTransaction()
	{
		// Servers below major version 9 always report true.
		if (con.Version.Major >= 9)
		{
			// Any change of compatibility level reports true.
			if (this.InitialProperties.CompatibilityLevel != CompatibilityLevel)
				return true;
			// Also true when the owner changed and ReadOnly changed to True in the same edit; all
			// three conditions must hold together.
			if(this.InitialProperties.Owner != this.owner 
				&& ReadOnly != this.InitialProperties.ReadOnly 
				&& ReadOnly == EnumBoolTriplicate.True)
				return true;
			
			return false;
		}
		// Reached only for major versions below 9.
		return true;
	}

	/// <summary>
	/// Primary filegroup.
	/// </summary>
	[Browsable(false)]
	public FilegroupProperties PrimaryFilegroup
	{
		get { return primaryFG; }
	}

	/// <summary>
	/// Default Filestream filegroup.
	/// </summary>
	[Browsable(false)]
	public FilegroupProperties PrimaryFilegroupForFileStream
	{
		get { return primaryFilegroupForFileStream; }
	}

    /// <summary>
    /// Original name of the default Filestream filegroup.
    /// Value of this property is assigned in constructor.
    /// </summary>
    [Browsable(false)]
    public string OriginalDefaultFilestreamFg
    {
        // Set only by the constructor, from the default filestream filegroup at the end of
        // construction.
        get { return _originalDefaultFileStreamFG; }
        private set { _originalDefaultFileStreamFG = value; }
    }
	
	#region Extended properties

	/// <summary>
	/// Holds initial values. These ones to test if object is changed.
	/// </summary>
	[Browsable(false)]
    [DoNotUse("Use initial properties state of DatabaseSqlObject instead (DatabaseSqlObject.PropertiesOriginal)")]
    internal DatabaseProperties InitialProperties
	{
		// Set only through SetInitialState.
		get { return this.initial; }
		private set { this.initial = value; }
	}

	/// <summary>
	/// Clears the live cache for the extended properties of every filegroup. It builds a fresh list
	/// trl from each filegroup's object info instead of reusing the parent trl.
	/// </summary>
	public void InvalidateOwnTrls(Quest.Toad.Trl.ITrl itrl)
	{
		//Is not possible to use the parent trl, because it calling Database Cached trl
		//(because of the path extended properties db/PROPERTIES).
		Quest.Toad.Trl.ITrl tlc = null;
		// Each filegroup's extended-properties location is invalidated one at a time, passing
		// true.
		foreach (FilegroupProperties fg in FileGroupsAll)
		{
			// If there is no Prefix/Type exists in the object path then 
			// taking into account on fact that object located
			// at database level and database Prefix/Type will be added.
			tlc = Quest.Toad.SqlServer.Trl.ExtendedProperties.ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(itrl.Connection, fg.ExtendedProperties.ObjInfo);
			// Only the cache entry at the trl's location is dropped; nothing is reloaded here.
			Quest.Toad.Cache.LiveCache.InvalidateCache(tlc.Location, true);
		}
	}
	#endregion

	/// <summary>
	/// Filegroup name check.
	/// </summary>
	/// <param name="ieDBObjectIDStructPartitionSchemes">Partition schemes.</param>
	/// <param name="sFilegrounName">Filegroup name.</param>
	/// <param name="cancelEventArgs">Cancel event args instanse.</param>
	/// <returns>Error messsage.</returns>
	public string ValidateFilegroupName(System.Collections.Generic.IEnumerable<DBObjectIDStruct> ieDBObjectIDStructPartitionSchemes, ref string sFilegrounName, System.ComponentModel.CancelEventArgs cancelEventArgs)
	{
		// Returns null when the name is accepted, and otherwise returns a message and sets Cancel.
		string sResult = null;

		// An empty or null name is rejected right away, and the duplicate check is skipped.
		if (string.IsNullOrEmpty(sFilegrounName))
		{
			cancelEventArgs.Cancel = true;
			sResult = Global.GetString(typeof(DatabaseProperties), "Empty filegroup name.");
		}

		// If Cancel was already set by the caller, the duplicate check is skipped and null is
		// returned for a non-empty name.
		if (!cancelEventArgs.Cancel)
		{
			// The candidate must differ from every existing filegroup name and from the SchemaName
			// of every given partition scheme.
			System.Collections.Generic.IEnumerable<string>[] arrNamesSequence = new[]
				{
					from filegroupProperties in FileGroupsAll
					select filegroupProperties.Name,
					from dbObjectIDStruct in ieDBObjectIDStructPartitionSchemes
					select dbObjectIDStruct.SchemaName
				};
			// Both sequences are flattened into one walk, filegroups first.
			foreach (string sNameNext in 
				from ieNamesSequence in arrNamesSequence
				from sName in ieNamesSequence
				select sName)
			{
				// DoeUtils.CompareDBObjectsNames decides equality, and the first match stops the
				// scan.
				if (Quest.Toad.SqlServer.Doe.Utils.DoeUtils.CompareDBObjectsNames(sNameNext, sFilegrounName) == 0)
				{
					cancelEventArgs.Cancel = true;
					sResult = Global.GetString(typeof(DatabaseProperties), "Duplicate filegroup name. There is other filegroup or partition scheme with the same name.");
					break;
				}
			}
        }
		// The ref name is only read here and comes back unchanged.
		return sResult;
	}

	#region BaseSqlObjectProperties overriden methods
	/// <summary>
	/// Calculates visibility of the object properties.
	/// </summary>
	protected override void CalculateVisible()
	{
		// Base visibility is computed first, then narrowed for this type.
		base.CalculateVisible();
        // Exactly one collation row shows: the editor-backed CollationBrowsable when collation is
        // editable, and the plain read-only Collation otherwise.
        bool bIsEditableProperty_Collation = IsEditableProperty(Collation_PropertyName);
        base.SetVisible(Collation_PropertyName, !bIsEditableProperty_Collation);
        base.SetVisible(CollationBrowsable_PropertyName, bIsEditableProperty_Collation);

        // Options that exist from SQL Server 2005 are hidden on older servers.
        base.SetVisible(Trustworthy_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(DbOwnershipChaining_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(Parameterization_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(DateCorrelationOptimization_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(AutoUpdateStatisticsAsync_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(ServiceBrokerState_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(SnapshotIsolation_PropertyName, SSPlatforms.Is2005OrLater);
        base.SetVisible(SnapshotReadCommitted_PropertyName, SSPlatforms.Is2005OrLater);
        // These names are shown only on 2012 or later servers; "RecoveryTime" is passed as a
        // literal because no name constant exists for it.
        base.SetVisible(DefaultLanguage_PropertyName, SSPlatforms.Is2012OrLater);
        base.SetVisible(DefaultLanguageFulltext_PropertyName, SSPlatforms.Is2012OrLater);
        base.SetVisible(NestedTriggersEnabled_PropertyName, SSPlatforms.Is2012OrLater);
        base.SetVisible(TransformNoiseWordsEnabled_PropertyName, SSPlatforms.Is2012OrLater);
        base.SetVisible(TwoDigitalYearCutoff_PropertyName, SSPlatforms.Is2012OrLater);
        base.SetVisible(NonTransactedAccess_PropertyName, SSPlatforms.Is2012OrLater);
        base.SetVisible(NonTransactedDirectoryName_PropertyName, SSPlatforms.Is2012OrLater);
	    base.SetVisible("RecoveryTime", SSPlatforms.Is2012OrLater);
	}

    /// <summary>
    /// Each listed option is editable only when IsEditableProperty allows it, which matters only
    /// for system databases.
    /// </summary>
    protected override void CalculateEditable()
    {
        base.CalculateEditable();
        // Every call goes through IsEditableProperty, so for system databases the per-platform
        // table is built on the first call.
        base.SetEditable(CompatibilityLevel_PropertyName, this.IsEditableProperty(CompatibilityLevel_PropertyName));
        base.SetEditable(UseFullTextIndexes_PropertyName, this.IsEditableProperty(UseFullTextIndexes_PropertyName));
        base.SetEditable(SnapshotIsolation_PropertyName, this.IsEditableProperty(SnapshotIsolation_PropertyName));
        base.SetEditable(AnsiNullsDefault_PropertyName, this.IsEditableProperty(AnsiNullsDefault_PropertyName));
        base.SetEditable(AnsiNullsEnabled_PropertyName, this.IsEditableProperty(AnsiNullsEnabled_PropertyName));
        base.SetEditable(AnsiPadding_PropertyName, this.IsEditableProperty(AnsiPadding_PropertyName));
        base.SetEditable(AnsiWarning_PropertyName, this.IsEditableProperty(AnsiWarning_PropertyName));
        base.SetEditable(ArithAbort_PropertyName, this.IsEditableProperty(ArithAbort_PropertyName));
        base.SetEditable(AutoClose_PropertyName, this.IsEditableProperty(AutoClose_PropertyName));
        base.SetEditable(AutoCreateStatistics_PropertyName, this.IsEditableProperty(AutoCreateStatistics_PropertyName));
        base.SetEditable(AutoShrink_PropertyName, this.IsEditableProperty(AutoShrink_PropertyName));
        base.SetEditable(AutoUpdateStatistics_PropertyName, this.IsEditableProperty(AutoUpdateStatistics_PropertyName));
        base.SetEditable(AutoUpdateStatisticsAsync_PropertyName, this.IsEditableProperty(AutoUpdateStatisticsAsync_PropertyName));
        base.SetEditable(ConcatNullYields_PropertyName, this.IsEditableProperty(ConcatNullYields_PropertyName));
        base.SetEditable(CloseCursorOnCommit_PropertyName, this.IsEditableProperty(CloseCursorOnCommit_PropertyName));
        base.SetEditable(DefaultCursor_PropertyName, this.IsEditableProperty(DefaultCursor_PropertyName));
        base.SetEditable(DatabaseStatus_PropertyName, this.IsEditableProperty(DatabaseStatus_PropertyName));
        base.SetEditable(RestrictAccess_PropertyName, this.IsEditableProperty(RestrictAccess_PropertyName));
        base.SetEditable(ReadOnly_PropertyName, this.IsEditableProperty(ReadOnly_PropertyName));
        base.SetEditable(DateCorrelationOptimization_PropertyName, this.IsEditableProperty(DateCorrelationOptimization_PropertyName));
        base.SetEditable(DbOwnershipChaining_PropertyName, this.IsEditableProperty(DbOwnershipChaining_PropertyName));
        base.SetEditable(NumericRoundAbort_PropertyName, this.IsEditableProperty(NumericRoundAbort_PropertyName));
        base.SetEditable(PageVerifyType_PropertyName, this.IsEditableProperty(PageVerifyType_PropertyName));
        base.SetEditable(Parameterization_PropertyName, this.IsEditableProperty(Parameterization_PropertyName));
        base.SetEditable(UseQuotedIdentifiers_PropertyName, this.IsEditableProperty(UseQuotedIdentifiers_PropertyName));
        base.SetEditable(SnapshotReadCommitted_PropertyName, this.IsEditableProperty(SnapshotReadCommitted_PropertyName));
        base.SetEditable(RecoveryType_PropertyName, this.IsEditableProperty(RecoveryType_PropertyName));
        base.SetEditable(UseRecursiveTriggers_PropertyName, this.IsEditableProperty(UseRecursiveTriggers_PropertyName));
        base.SetEditable(ServiceBrokerState_PropertyName, this.IsEditableProperty(ServiceBrokerState_PropertyName));
        base.SetEditable(Trustworthy_PropertyName, this.IsEditableProperty(Trustworthy_PropertyName));
    }
	#endregion //BaseSqlObjectProperties overriden methods

	#region ICloneable Members

	/// <summary>
	/// Copies the option values onto a fresh object from the private constructor. The connection,
	/// trl, default paths and item caches stay at their field defaults.
	/// </summary>
	public object Clone()
	{
		// The private constructor leaves the copy without a trl or connection.
		DatabaseProperties prop = new DatabaseProperties();
        prop.IsSnapshot = this.IsSnapshot;
		prop.ActionType = actionType;
		prop.Collation = _collation;
		prop.AnsiNullsDefault = ansiNullsDefault;
		prop.AnsiNullsEnabled = AnsiNullsEnabled;
		prop.AnsiPadding = AnsiPadding;
		prop.AnsiWarning = AnsiWarning;
		prop.ArithAbort = ArithAbort;
		prop.AutoClose = AutoClose; 
		prop.AutoCreateStatistics = AutoCreateStatistics;
		prop.AutoUpdateStatisticsAsync = AutoUpdateStatisticsAsync;
		prop.AutoShrink = AutoShrink;
		prop.AutoUpdateStatistics = AutoUpdateStatistics;
		prop.CloseCursorOnCommit = CloseCursorOnCommit;
		prop.CompatibilityLevel = compatibilityLevel;
		prop.ConcatNullYields = concatNullYields;
		prop.DefaultCursor = DefaultCursor;
		prop.DateCorrelationOptimization = dateCorrelationOptimization;
		// Only the list is new; the filegroup and file objects are the same instances as in this
		// object.
		prop.FileGroupsAll.AddRange(this.FileGroupsAll);
		prop.Files.AddRange(this.Files);
		// Sets the copy's ObjectId from this name.
		prop.DatabaseName = this.DatabaseName;
		prop.NumericRoundAbort = NumericRoundAbort;
		prop.Owner = owner;
		prop.Parameterization = Parameterization;
		prop.ReadOnly = ReadOnly;
		prop.RecoveryType = RecoveryType;
		prop.RecoveryTime = RecoveryTime;
		prop.RestrictAccess = RestrictAccess;
		prop.PageVerifyType = PageVerifyType;
		prop.UseQuotedIdentifiers = UseQuotedIdentifiers;
        prop.UseRecursiveTriggers = this.UseRecursiveTriggers;
        prop.DbOwnershipChaining = this.DbOwnershipChaining;
        prop.Trustworthy = this.Trustworthy;
        prop.SnapshotIsolation = this.SnapshotIsolation;
        prop.SnapshotReadCommitted = this.SnapshotReadCommitted;
        prop.ServiceBrokerState = this.ServiceBrokerState;
        prop.UseFullTextIndexes = this.UseFullTextIndexes;
		return prop;
	}

	#endregion

    #region ICompareObject Members


    /// <summary>
    /// Property names that should be ignored by comparison functions.
    /// </summary>
    [Browsable(false)]
    [CompareIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override System.Collections.Generic.IList<string> CompareIgnorePropertiesNames
    {
        get
        {
            // Takes the shared static list on first read, so all instances return the same list
            // object.
            if (_ilstCompareIgnorePropertiesNames == null)
            {
                _ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_DatabaseProperties;
            }
            return _ilstCompareIgnorePropertiesNames;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    static System.Collections.Generic.IList<string> CompareIgnorePropertiesNames_DatabaseProperties 
    {
        get 
        {
            // Built once per process from this type's attributes by
            // AttributesUtils.GetIgnoredPropertyNames.
            if (s_ilstCompareIgnorePropertiesNames_DatabaseProperties == null)
            {
                s_ilstCompareIgnorePropertiesNames_DatabaseProperties = Quest.Toad.SqlServer.Common.Attributes.AttributesUtils.GetIgnoredPropertyNames(typeof(DatabaseProperties));
            }
            return s_ilstCompareIgnorePropertiesNames_DatabaseProperties;
        }
    }
    /// <summary>
    /// Static cache behind CompareIgnorePropertiesNames_DatabaseProperties; stays null until first
    /// read.
    /// </summary>
    static System.Collections.Generic.IList<string> s_ilstCompareIgnorePropertiesNames_DatabaseProperties = null;
    #endregion
	#region Class constans

	/// <summary>
	/// Lower and upper bounds for the TwoDigitalYearCutoff value.
	/// </summary>
	public const int TwoDigitalYearCutoff_DownLimit = 1753;
	public const int TwoDigitalYearCutoff_UpLimit = 9999;
    /// <summary>
    /// Property name strings used with SetVisible, SetEditable and the system-database tables; each
    /// must match its property's name exactly.
    /// </summary>
    public const string Collation_PropertyName = "Collation";
    public const string CollationBrowsable_PropertyName = "CollationBrowsable";
    public const string CompatibilityLevel_PropertyName = "CompatibilityLevel";
    public const string CompatibilityLevelItems_PropertyName = "CompatibilityLevelItems";
    public const string UseFullTextIndexes_PropertyName = "UseFullTextIndexes";
    public const string SnapshotIsolation_PropertyName = "SnapshotIsolation";
    public const string SnapshotIsolationItems_PropertyName = "SnapshotIsolationItems";
    public const string AnsiNullsDefault_PropertyName = "AnsiNullsDefault";
    public const string AnsiNullsEnabled_PropertyName = "AnsiNullsEnabled";
    public const string AnsiPadding_PropertyName = "AnsiPadding";
    public const string AnsiWarning_PropertyName = "AnsiWarning";
    public const string ArithAbort_PropertyName = "ArithAbort";
    public const string AutoClose_PropertyName = "AutoClose";
    public const string AutoCreateStatistics_PropertyName = "AutoCreateStatistics";
    public const string AutoShrink_PropertyName = "AutoShrink";
    public const string AutoUpdateStatistics_PropertyName = "AutoUpdateStatistics";
    public const string AutoUpdateStatisticsAsync_PropertyName = "AutoUpdateStatisticsAsync";
    public const string ConcatNullYields_PropertyName = "ConcatNullYields";
    public const string CloseCursorOnCommit_PropertyName = "CloseCursorOnCommit";
    public const string DefaultCursor_PropertyName = "DefaultCursor";
    public const string DatabaseStatus_PropertyName = "DatabaseStatus";
    public const string RestrictAccess_PropertyName = "RestrictAccess";
    public const string ReadOnly_PropertyName = "ReadOnly";
    public const string DateCorrelationOptimization_PropertyName = "DateCorrelationOptimization";
    public const string DbOwnershipChaining_PropertyName = "DbOwnershipChaining";
    public const string NumericRoundAbort_PropertyName = "NumericRoundAbort";
    public const string PageVerifyType_PropertyName = "PageVerifyType";
    public const string PageVerifyTypeItems_PropertyName = "PageVerifyTypeItems";
    public const string Parameterization_PropertyName = "Parameterization";
    public const string UseQuotedIdentifiers_PropertyName = "UseQuotedIdentifiers";
    public const string SnapshotReadCommitted_PropertyName = "SnapshotReadCommitted";
    public const string RecoveryType_PropertyName = "RecoveryType";
    public const string UseRecursiveTriggers_PropertyName = "UseRecursiveTriggers";
    public const string ServiceBrokerState_PropertyName = "ServiceBrokerState";
    public const string ServiceBrokerStateItems_PropertyName = "ServiceBrokerStateItems";
    public const string Trustworthy_PropertyName = "Trustworthy";

    /// <summary>
    /// Names gated to 2012 or later servers in CalculateVisible and listed in the system-database
    /// tables.
    /// </summary>
    public const string DefaultLanguage_PropertyName = "DefaultLanguage";
    public const string DefaultLanguageFulltext_PropertyName = "DefaultLanguageFulltext";
    public const string NestedTriggersEnabled_PropertyName = "NestedTriggersEnabled";
    public const string TransformNoiseWordsEnabled_PropertyName = "TransformNoiseWordsEnabled";
    public const string TwoDigitalYearCutoff_PropertyName = "TwoDigitalYearCutoff";
    public const string NonTransactedAccess_PropertyName = "NonTransactedAccess";
    public const string NonTransactedDirectoryName_PropertyName = "NonTransactedDirectoryName";

    /// <summary>
    /// Category names must match the GlobalizedCategory strings character for character, including
    /// leading spaces: " Containment" has one space and "  General" has two.
    /// </summary>
    public const string Containment_CategoryName = " Containment";
    public const string General_CategoryName = "  General";
    public const string NonTransactedAccess_CategoryName = "Non-transacted access";
    public const string Automatic_CategoryName = "Automatic";
    public const string Cursor_CategoryName = "Cursor";
    public const string Miscellaneous_CategoryName = "Miscellaneous";
    public const string State_CategoryName = "State";
    public const string Service_Broker_CategoryName = "Service Broker";
    public const string Snapshot_Isolation_CategoryName = "Snapshot Isolation";
	#endregion

    #region Class fields for editable properties dynamically calculation
    /// <summary>
    /// Per-platform cache of system-database editability lookups, filled lazily by
    /// IsEditablePropertySystemDB and shared by all instances.
    /// </summary>
    static System.Collections.Generic.Dictionary<SSSqlPlatforms, System.Linq.ILookup<string, string>> s_dicHashSetDicEditableProperties = null;
    #endregion
}
}
