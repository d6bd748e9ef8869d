/*
 * Models one database file (data, log or filestream) and turns its settings into the file clause
 * of a CREATE DATABASE script, or the ADD FILE / MODIFY FILE clause of an ALTER script. Setting
 * LogicalName, Type or the filegroup hooks recomputes the physical file name from the logical name
 * and file type, unless the user has typed a file name or path, in which case manual-change flags
 * keep that value. Callers take a baseline with SetInitialState, which stores a clone in
 * InitProps. GenerateScript then compares the current values against that clone to decide what
 * MODIFY FILE should include. Autogrowth settings live in a separate
 * DatabaseFileAutogrowthProperties object that produces its own script fragment.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Compare.General.Sys;

using System.IO;
using System.Data.Common;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    public sealed class FileProperties : BaseGlobalizedObject, ICloneable
    {
        /// <summary>
        /// These three presentations are static and shared by every instance, so TypeProperty hands
        /// out the same object for each file type.
        /// </summary>
        public static GlobalizedEnumPresentation FileTypeLog = new GlobalizedEnumPresentation(EnumDatabaseFileType.Log);
        public static GlobalizedEnumPresentation FileTypeData = new GlobalizedEnumPresentation(EnumDatabaseFileType.Data);
        public static GlobalizedEnumPresentation FileStreamData = new GlobalizedEnumPresentation(EnumDatabaseFileType.Filestream);
        /// <summary>
        /// Bit values for the ExternalState vector; Clone copies that vector, so any bits set here
        /// carry over to the copy.
        /// </summary>
        [Flags]
        public enum EnumExternalStates
        {
            None = 0,
            PathEditedByUser = 0x1
        }


        #region Constants

        /// <summary>
        /// Initial size is in megabytes, as GetFileScript emits it with an MB suffix; the
        /// initialSize field also starts at 1 and init resets it to 1.
        /// </summary>
        public const int DatabaseFileInitialSizeMinimal = 1;
        #endregion
        #region Local Variables
        /// <summary>
        /// Set by the PathBrowsable setter. For a filestream file it makes Path return the stored
        /// folder as is, instead of appending the logical name.
        /// </summary>
        bool _fileStreamPathManuallyEntered = false;
        bool bIsSnapshot;
        string logicalName = string.Empty;
        bool logicalNameWasManuallyChanged = false;
        /// <summary>
        /// When true, SetFilename leaves filename alone. It is set by the Filename setter and by
        /// PathBrowsable.
        /// </summary>
        bool filenameManuallyChanged = false;
        string filename = "";
        int initialSize = 1;
        EnumDatabaseFileType tp;
        /// <summary>
        /// Backing delegate for TypeChanged, invoked by the Type setter.
        /// </summary>
        EventHandler md;
        /// <summary>
        /// Starts at -1 and changes only through FilegroupID.
        /// </summary>
        int filegroupID = -1;
        FilegroupProperties filgroup = null;
        string path;
        bool defaultName;
        bool defaultDataFile;
        bool defaultLogFile;
        DatabaseFileAutogrowthProperties autogrow;

        FilegroupProperties primaryFilegroupForFileStream = null;
        /// <summary>
        /// Static, so every file without a filegroup shares one placeholder object.
        /// </summary>
        private static FilegroupProperties notApplicableFG = null;
        private EnumObjectState objectState;
        /// <summary>
        /// Baseline clone taken by SetInitialState; GenerateScript reads it to tell what changed on
        /// an existing file.
        /// </summary>
        private FileProperties initProps;
        private IConnection _connection;
        private BitVector32 bv32ExternalState = new BitVector32();
        /// <summary>
        /// Stays true until the last line of each constructor, so the Type assignments made during
        /// construction skip the server lookup in resetAutogrowthProperties.
        /// </summary>
        private bool _constructorProcess = true;
        FilegroupProperties primaryFilegroup;

        #endregion


        #region Properties
        [System.ComponentModel.Browsable(false)]
        public bool IsSnapshot
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return bIsSnapshot; }
            [System.Diagnostics.DebuggerStepThrough]
            set { bIsSnapshot = value; }
        }

        public string LogicalName
        {
            get { return logicalName; }
            set
            {
                // The manual-change flag is set only on a real change. init assigns an empty
                // string to a field that already starts empty, so construction does not mark the
                // name as user-edited.
                if (logicalName != value)
                {
                    logicalName = value;
                    LogicalNameWasManuallyChanged = true;
                    SetFilename();
                }
            }
        }

        public bool LogicalNameWasManuallyChanged
        {
            get { return logicalNameWasManuallyChanged; }
            set { logicalNameWasManuallyChanged = value; }
        }

        /// <summary>
        /// Unlike the LogicalName setter, this does not flag a manual change. It keeps a snapshot's
        /// logical name unchanged but still recomputes the file name.
        /// </summary>
        public void SetLogicalName(string name)
        {
            if (!IsSnapshot)
            {
                logicalName = name;
            }
            SetFilename();
        }

        public bool FilenameManuallyChanged
        {
            get { return filenameManuallyChanged; }
            set { filenameManuallyChanged = value; }
        }

        /// <summary>
        /// Replaces the last segment of the current Path with the given folder name. It does
        /// nothing once the file name or path has been edited by hand.
        /// </summary>
        public void SetPathForFileStreamFolderName(string name)
        {
            if (filenameManuallyChanged)
                return;

            if (name.Length > 0)
            {
                // Path is read through its getter, so for a filestream file the parent taken here
                // is the folder above the derived logical-name folder.
                Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), name);
                return;
            }

            // An empty name leaves just the parent directory with a trailing separator.
            Path = System.IO.Path.GetDirectoryName(Path) + System.IO.Path.DirectorySeparatorChar;
        }

        public void SetFilename()
        {

            // A hand-typed file name is never overwritten here.
            if (!filenameManuallyChanged)
            {
                string ext;
                switch (Type)
                {
                    case EnumDatabaseFileType.Data:
                        if (IsSnapshot)
                            ext = ".ss";
                        else if (!DefaultDataFile)
                            ext = ".ndf";
                        else
                            ext = ".mdf";
                        // For example, logical name " Sales " gives "Sales.mdf" for the default
                        // data file, "Sales.ndf" for other data files and "Sales.ss" for a
                        // snapshot.
                        filename = logicalName.Trim() + ext;
                        break;

                    case EnumDatabaseFileType.Log:
                        ext = ".ldf";
                        filename = logicalName.Trim() + ext;
                        break;

                    case EnumDatabaseFileType.Filestream:
                        // Filestream files have only a folder; GetFileScript combines Path with
                        // this empty name, which yields the folder itself.
                        filename = string.Empty;
                        break;
                }
            }
        }

        private void resetAutogrowthProperties()
        {
            // Copies autogrowth settings and initial size from an existing file of the same type,
            // so a file whose type is changed after construction takes on that type's current
            // server settings.
            if (!_constructorProcess)
            {
                // Reloads the database's properties through the stored connection on every call.
                DatabaseProperties pr = new DatabaseProperties(_connection, false);
                foreach (FileProperties pr1 in pr.Files)
                {
                    // Only the first file with a matching type is used; if none matches, nothing
                    // changes.
                    if (pr1.Type == this.Type)
                    {
                        this.AutogrowProperties.GrowType = pr1.AutogrowProperties.GrowType;
                        this.AutogrowProperties.AutoGrowInMegabytes = pr1.AutogrowProperties.AutoGrowInMegabytes;
                        this.AutogrowProperties.AutoGrowInPercents = pr1.AutogrowProperties.AutoGrowInPercents;
                        this.AutogrowProperties.AutomaticallyGrow = pr1.AutogrowProperties.AutomaticallyGrow;
                        this.AutogrowProperties.MaxFileGrow = pr1.AutogrowProperties.MaxFileGrow;
                        this.AutogrowProperties.UnrestrictedFileGrow = pr1.AutogrowProperties.UnrestrictedFileGrow;
                        this.initialSize = pr1.initialSize;
                        break;
                    }
                }
            }
        }

        public string Filename
        {
            get { return filename; }
            set
            {
                // Assigning the same value does not mark the name as hand-edited, so later
                // logical-name changes still drive it.
                if (filename != value)
                {
                    filename = value;
                    filenameManuallyChanged = true;
                }
            }
        }

        /// <summary>
        /// Returns FileTypeXXX field for the File TypeX property
        /// To be used in PropertyGrids and datagrids
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public GlobalizedEnumPresentation TypeProperty
        {
            get
            {
                switch (Type)
                {
                    case EnumDatabaseFileType.Data:
                        return FileTypeData;
                    case EnumDatabaseFileType.Log:
                        return FileTypeLog;
                    case EnumDatabaseFileType.Filestream:
                        return FileStreamData;
                    // Any type outside the three known cases is shown as Log.
                    default:
                        return FileTypeLog;
                }
            }
            // Casts the presentation's underlying value back to the enum and goes through the Type
            // setter, so all its side effects apply.
            set { Type = (EnumDatabaseFileType)(value.Value); }
        }

        /// <summary>
        /// Gets the type of database file (Data/Log/Filestream)
        /// </summary>
        public EnumDatabaseFileType Type
        {
            get { return tp; }
            set
            {
                // Side effects run only on a real change. Filestream files skip the autogrowth
                // reset and just move to the filestream placeholder or filegroup.
                if (tp != value)
                {
                    tp = value;
                    switch (value)
                    {
                        case EnumDatabaseFileType.Data:
                            // Uses primaryFilegroup as it stands when Type is set, which is why
                            // the constructors store it before assigning Type.
                            Filegroup = primaryFilegroup;
                            resetAutogrowthProperties();
                            break;
                        case EnumDatabaseFileType.Log:
                            Filegroup = NotApplicableFG;
                            resetAutogrowthProperties();
                            break;
                        case EnumDatabaseFileType.Filestream:
                            Filegroup = PrimaryFilegroupForFileStream;
                            break;
                    }

                    // Runs after the filegroup switch, so the extension follows the new type, for
                    // example ".mdf" becoming ".ldf".
                    SetFilename();

                    // Listeners are notified only after the filegroup and file name already
                    // reflect the new type.
                    if (md != null)
                        md(this, EventArgs.Empty);
                }
            }
        }

        public event System.EventHandler TypeChanged
        {
            add
            {
                System.EventHandler handler;
                System.EventHandler handler2 = this.md;
                // Lock-free subscribe: it retries the combine whenever another thread swapped md
                // between the read and the CompareExchange.
                do
                {
                    handler = handler2;
                    System.EventHandler value2 = (System.EventHandler)Delegate.Combine(handler, value);
                    handler2 = Interlocked.CompareExchange<System.EventHandler>(ref this.md, value2, handler);
                }
                while (handler2 != handler);
            }
            remove
            {
                System.EventHandler handler;
                System.EventHandler handler2 = this.md;
                do
                {
                    handler = handler2;
                    System.EventHandler value2 = (System.EventHandler)Delegate.Remove(handler, value);
                    handler2 = Interlocked.CompareExchange<System.EventHandler>(ref this.md, value2, handler);
                }
                while (handler2 != handler);
            }
        }


        /// <summary>
        /// Returns true if Type==EnumDatabaseFileType.Data, false otherwise
        /// </summary>
        public bool DataFile
        {
            // Filestream and Log both return false.
            get { return tp == EnumDatabaseFileType.Data; }
        }

        /// <summary>
        /// Gets the filegroup the file belongs to
        /// </summary>
        public FilegroupProperties Filegroup
        {
            get { return filgroup; }
            set { filgroup = value; }
        }

        /// <summary>
        /// Gets/sets the initial size of the datafile in Megabytes
        /// </summary>
        public int InitialSize
        {
            get { return initialSize; }
            set
            {
                initialSize = value;
            }
        }
        /// <summary>
        /// Gets the autogrowth property of the files - as a string
        /// </summary>
        public string Autogrowth
        {
            // Every constructor calls init, which creates autogrow, so this is not null after
            // construction.
            get { return autogrow.ToString(); }
        }

        /// <summary>
        /// Gets folder of the file located
        /// </summary>
        public string Path
        {
            get
            {
                // For example, stored path "D:\FS" and logical name "Docs" give "D:\FS\Docs", with
                // invalid file-name characters in the name replaced first.
                if (Type == EnumDatabaseFileType.Filestream)
                {
                    if (_fileStreamPathManuallyEntered)
                        return path;

                    return PathHelper.Combine(path, TextUtils.ReplaceInvalidFileNameChars(LogicalName));
                }
                else
                {
                    return path;
                }
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { path = value; }
        }

        public string PathBrowsable
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return Path; }
            set
            {
                // Compares against the derived Path. On a change it stores the raw value and sets
                // both manual flags, so later logical-name edits no longer alter the folder or the
                // file name.
                if (value != Path)
                {
                    _fileStreamPathManuallyEntered = true;
                    filenameManuallyChanged = true;
                    path = value;
                }
            }
        }

        public bool FileStreamPathManuallyEntered
        {
            get { return _fileStreamPathManuallyEntered; }
            set { _fileStreamPathManuallyEntered = value; }
        }

        public bool DefaultName
        {
            get { return defaultName; }
            set { defaultName = value; }
        }

        public bool DefaultDataFile
        {
            get { return defaultDataFile; }
            set { defaultDataFile = value; }
        }
        public bool DefaultLogFile
        {
            get { return defaultLogFile; }
            set { defaultLogFile = value; }
        }

        public int FilegroupID
        {
            get { return filegroupID; }
            set { filegroupID = value; }
        }

        internal DatabaseFileAutogrowthProperties AutogrowProperties
        {
            get { return autogrow; }
        }
        public static FilegroupProperties NotApplicableFG
        {
            get
            {
                // Created lazily with a localized name and then shared by all instances.
                if (notApplicableFG == null)
                {
                    notApplicableFG = new FilegroupProperties(Global.GetString(typeof(FileProperties), "Not applicable"));
                }

                return notApplicableFG;
            }
        }

        public FilegroupProperties PrimaryFilegroupForFileStream
        {
            get
            {
                // Per-instance placeholder named with a localized text. It is used only until
                // SetPrimaryFilegroupForFileStream supplies a real filegroup.
                if (primaryFilegroupForFileStream == null)
                {
                    primaryFilegroupForFileStream = new FilegroupProperties(Global.GetString(typeof(FileProperties), "No Filestream Filegroup"));
                }

                return primaryFilegroupForFileStream;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public EnumObjectState ObjectState
        {
            get { return objectState; }
            set { objectState = value; }
        }
        public BitVector32 ExternalState
        {
            get { return bv32ExternalState; }
            set { bv32ExternalState = value; }
        }

        /// <summary>
        /// Autogrowth takes its own baseline first, so the cloned snapshot and the live object
        /// start from the same autogrowth state. For existing files, this must run before ALTER
        /// scripting, which reads InitProps.
        /// </summary>
        public void SetInitialState()
        {
            AutogrowProperties.SetInitialState();
            initProps = this.Clone() as FileProperties;
        }
        [System.ComponentModel.Browsable(false)]

        public FileProperties InitProps
        {
            get
            {
                return initProps;
            }
            set
            {
                initProps = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        private int ServerMajorVersion
        {
            get
            {
                // Returns -1 when there is no connection.
                int iVersion = -1;
                if (_connection != null)
                {
                    iVersion = _connection.Version.Major;
                }

                return iVersion;
            }
        }


        #endregion


        #region Constructors
        /// <summary>
        /// Creates a new data file in the given filegroup, marked Added. primaryFilegroup is set
        /// before Type because the Data case of the Type setter reads it.
        /// </summary>
        public FileProperties(IConnection connection, FilegroupProperties fg, FilegroupProperties primaryFG, ScriptOptions scriptOptions)
        {
            this.ScriptOptions = scriptOptions;

            _connection = connection;
            primaryFilegroup = primaryFG;
            objectState = EnumObjectState.Added;
            init(fg);
            this.Type = EnumDatabaseFileType.Data;
            _constructorProcess = false;
        }

        public FileProperties(IConnection connection, FilegroupProperties primaryFG, ScriptOptions scriptOptions)
        {
            this.ScriptOptions = scriptOptions;

            _connection = connection;
            primaryFilegroup = primaryFG;
            // Creates a new log file marked Added, placed under the shared not-applicable
            // filegroup.
            Filegroup = NotApplicableFG;
            objectState = EnumObjectState.Added;
            init(FileProperties.NotApplicableFG);
            this.Type = EnumDatabaseFileType.Log;
            _constructorProcess = false;
        }

        public FileProperties(IConnection connection, EnumDatabaseFileType type, ScriptOptions scriptOptions)
        {
            this.ScriptOptions = scriptOptions;

            _connection = connection;
            // Creates a file of the given type marked Unchanged. It is scripted as MODIFY FILE
            // rather than ADD FILE.
            objectState = EnumObjectState.Unchanged;
            Type = type;
            init(null);
            _constructorProcess = false;
        }

        /// <summary>
        /// Resets name, filegroup, size and path, and creates a fresh autogrowth object from the
        /// current ScriptOptions.
        /// </summary>
        private void init(FilegroupProperties fg)
        {
            LogicalName = string.Empty;
            Filegroup = fg;
            initialSize = 1;
            path = string.Empty;

            autogrow = new DatabaseFileAutogrowthProperties(this.ScriptOptions);
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Makes a copy of current FileProperties object
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            FileProperties fp;
            // Picks the constructor by type and builds new filegroup objects by name instead of
            // sharing them. The copy's primary filegroup is always named PrimaryFGName, and its
            // object state is whatever that constructor sets.
            if (Type == EnumDatabaseFileType.Data)
            {
                fp = new FileProperties(_connection, new FilegroupProperties(Filegroup == null ? String.Empty : Filegroup.Name),
                    new FilegroupProperties(FilegroupProperties.PrimaryFGName), this.ScriptOptions);
            }
            else if(Type == EnumDatabaseFileType.Log)
            {
                fp = new FileProperties(_connection, new FilegroupProperties(FilegroupProperties.PrimaryFGName), this.ScriptOptions);
            }
            else
            {
                fp = new FileProperties(_connection, EnumDatabaseFileType.Filestream, this.ScriptOptions);
            }
            fp.IsSnapshot = IsSnapshot;
            fp.AutogrowProperties.SerProperties(AutogrowProperties);
            // Filename is copied before LogicalName. When it differs from the copy's computed
            // value, it becomes flagged as manual, so the following LogicalName assignment does
            // not recompute it.
            fp.Filename = Filename;
            fp.InitialSize = InitialSize;
            fp.LogicalName = LogicalName;
            // Copies the stored path and its manual-entry flag, so a filestream copy derives the
            // same folder.
            fp.Path = path;
            fp._fileStreamPathManuallyEntered = _fileStreamPathManuallyEntered;
            fp.bv32ExternalState = this.bv32ExternalState;
            return fp;
        }

        #endregion

        #region Scripts Generation

        private string GetFileScript(EnumActionType action)
        {
            StringBuilder sb = new StringBuilder();

            // Builds "( NAME = N'...', FILENAME = N'...' ... )". Both values go through
            // DuplicateQuotas before being placed inside the N'' literals.
            sb.Append("( ");
            sb.Append(string.Format("NAME = N'{0}'", DoeUtils.DuplicateQuotas(logicalName)));
            // For example, Path "D:\Data" and Filename "Sales.mdf" give FILENAME =
            // N'D:\Data\Sales.mdf'.
            sb.Append(string.Format(", FILENAME = N'{0}'", DoeUtils.DuplicateQuotas(System.IO.Path.Combine(this.Path, this.Filename))));


            // Snapshots and files in filestream filegroups get no SIZE or autogrowth. This reads
            // Filegroup.Filestream, so Filegroup must not be null here.
            if (IsSnapshot == false && Filegroup.Filestream == false)
            {
                sb.Append(string.Format(", SIZE = {0}MB", InitialSize));

                string autoStr;
                // Newly added files always take the Create form of the autogrowth fragment, even
                // inside an ALTER.
                if (objectState == EnumObjectState.Added)
                {
                    autoStr = this.autogrow.GenerateScript(EnumActionType.Create);
                }
                else
                {
                    autoStr = this.autogrow.GenerateScript(action);
                }
                if (autoStr != string.Empty)
                {
                    sb.Append(", " + autoStr);
                }
            }


            sb.Append(" )");

            return sb.ToString();
        }

        /// <summary>
        /// Generates the file part of a CREATE script
        /// or the ADD FILE / MODIFY FILE part of an ALTER script
        /// </summary>
        /// <returns></returns>
        public string GenerateScript(EnumActionType action)
        {
            // CREATE scripts get the bare file specification. ALTER scripts get ADD for Added
            // files and MODIFY for the rest, or an empty string when nothing changed.
            if (action == EnumActionType.Create || action == EnumActionType.CreateLike)
            {
                return GetFileScript(action);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                if (ObjectState == EnumObjectState.Added)
                {
                    if (Type == EnumDatabaseFileType.Data || Type == EnumDatabaseFileType.Filestream)
                    {
                        sb.Append("ADD FILE ");
                    }
                    else
                    {
                        sb.Append("ADD LOG FILE ");
                    }

                    sb.Append(GetFileScript(action));

                    if (Type == EnumDatabaseFileType.Data || Type == EnumDatabaseFileType.Filestream)
                    {
                        // Log files take no filegroup clause; data and filestream files name
                        // theirs in square brackets.
                        sb.Append(string.Format(" TO FILEGROUP {0}", DoeUtils.EncloseInSquareBrackets(this.Filegroup.Name)));
                    }
                }
                else
                {
                    // An empty fragment means autogrowth is unchanged since the baseline.
                    string tmpStr = AutogrowProperties.GenerateScript(action);

                    // MODIFY FILE is emitted only if the name, the size or the autogrowth changed.
                    if (InitProps.LogicalName != LogicalName ||
                        InitProps.InitialSize != InitialSize ||
                        string.IsNullOrEmpty(tmpStr) == false)
                    {
                        // Addresses the file by its baseline name, so a rename appears as NEWNAME.
                        // For example, renaming "Sales" to "Sales2" and growing from 1 to 5 gives
                        // "MODIFY FILE ( NAME = N'Sales', NEWNAME = N'Sales2', SIZE = 5MB )".
                        sb.Append(string.Format("MODIFY FILE ( NAME = N'{0}'", DoeUtils.DuplicateQuotas(this.InitProps.LogicalName)));
                        if (InitProps.LogicalName != LogicalName)
                        {
                            sb.Append(string.Format(", NEWNAME = N'{0}'", DoeUtils.DuplicateQuotas(LogicalName)));
                        }
                        if (InitProps.InitialSize != InitialSize)
                        {
                            sb.Append(string.Format(", SIZE = {0}MB", InitialSize));
                        }
                        if (string.IsNullOrEmpty(tmpStr) == false)
                        {
                            sb.Append(", " + tmpStr);
                        }

                        sb.Append(" )");
                    }
                }
                return sb.ToString();
            }
        }
        #endregion

        #region Setting Primary Filegroup

        /// <summary>
        /// Only stores the reference. It takes effect the next time Type changes to Data.
        /// </summary>
        public void SetPrimaryFilegroup(FilegroupProperties primary)
        {
            primaryFilegroup = primary;
        }

        public void SetPrimaryFilegroupForFileStream(FilegroupProperties primary)
        {
            primaryFilegroupForFileStream = primary;
        }
        #endregion
    }
}
