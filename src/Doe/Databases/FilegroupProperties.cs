/*
 * Holds the editable state of one database filegroup for a property grid: its name, the default
 * and read-only flags, extended properties, and a file list used to count its files.
 * SetInitialState stores the current name and flags in InitProp, and the IsXxxChanged properties
 * compare against that stored copy, so SetInitialState must run before any of them is read.
 * GenerateAddScript emits the ADD FILEGROUP clause. CalculateVisible reads the connection to
 * decide whether extended properties appear; the connection comes from the two wider constructors
 * or from InitializeExtendedProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    /// <summary>
    /// Represents filegroups of databases.
    /// </summary>
    public sealed class FilegroupProperties : BaseGlobalizedObject, ICloneable, IComparable
    {
        #region Members

        #region 

        /// <summary>
        /// Null when only the name constructor was used and InitializeExtendedProperties has not
        /// yet run; CalculateVisible then leaves ExtendedProperties visibility as it was.
        /// </summary>
        IConnection _connection;
        bool filestream;
        /// <summary>
        /// Static and filled on first read of PrimaryFGName, so all instances share it.
        /// </summary>
        private static string primaryFGName;
        /// <summary>
        /// May be null, in which case FilesCount reports zero. The list is held by reference and
        /// may also contain files of other filegroups.
        /// </summary>
        List<FileProperties> files;
        private bool def;
        private bool readOnly;
        private int id;
        /// <summary>
        /// Set by SetInitialState and null until then; the IsXxxChanged properties dereference it.
        /// </summary>
        private FilegroupProperties initProp;

        #endregion

        [Browsable(false)]
        public bool Filestream
        {
            get
            {
                return filestream;
            }
            set
            {
                filestream = value;
            }
        }
        [Browsable(false)]
        public EnumObjectState ObjectState
        {
            get
            {
                return objectState;
            }
            set
            {
                objectState = value;
            }
        }
        /// <summary>
        /// Starts as Added until a caller assigns ObjectState.
        /// </summary>
        private EnumObjectState objectState = EnumObjectState.Added;

        private string name = String.Empty;
        private ExtendedPropertiesPL lstExtendedPropertiesPL = new ExtendedPropertiesPL();

        #endregion

        #region Constructors
        /// <summary>
        /// Public constructor with general characteristics
        /// </summary>
        /// <param name="name"></param>
        public FilegroupProperties(string name)
        {
            this.name = name;
        }

        public FilegroupProperties(IConnection connection, string name, List<FileProperties> files)
        {
            _connection = connection;
            this.name = name;
            this.files = files;
        }

        public FilegroupProperties(IConnection connection, string name, List<FileProperties> files, bool filestream)
        {
            _connection = connection;
            this.name = name;
            this.files = files;
            this.filestream = filestream;
        }
        public static string PrimaryFGName
        {
            get
            {
                // Fills the cache on first use, so callers always get PRIMARY rather than an empty
                // value.
                if (string.IsNullOrEmpty(primaryFGName))
                {
                    primaryFGName = "PRIMARY";
                }
                return primaryFGName;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the list reference that FilesCount scans.
        /// </summary>
        public void SetFiles(List<FileProperties> fls)
        {
            files = fls;
        }
        #region FilegroupProperties Properties

        /// <summary>
        /// Filegroup name
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Filegroup name")]
        [Browsable(true)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }



        [TypeConverter(typeof(BoolConverter))]
        [Browsable(true)]
        [PropertyOrder(20)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Default")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool Default
        {
            get { return def; }
            set { def = value; }
        }
        
        [Browsable(true)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(30)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Read-only")]
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        [PropertyOrder(40)]
        [GlobalizedName("Extended properties")]
        [GlobalizedCategory("General")]
        [TypeConverter(typeof(ExtendedPropertiesTypeConverter))]
        [Editor(typeof(ExtendedPropertiesEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ExtendedPropertiesPL ExtendedProperties
        {
            get
            {
                return lstExtendedPropertiesPL;
            }
            set
            {
                lstExtendedPropertiesPL = value;
            }
        }

        [Browsable(false)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        #endregion

        #region Public part
        [Browsable(false)]
        public bool IsNameChanged
        {
            // Both sides are trimmed, so a change only in leading or trailing spaces does not
            // count as a rename. Throws NullReferenceException if SetInitialState has not run.
            get { return Name.Trim() != InitProp.Name.Trim(); }
        }

        [Browsable(false)]
        public bool IsReadOnlyChanged
        {
            get { return ReadOnly != InitProp.ReadOnly; }
        }

        [Browsable(false)]
        public bool IsDefaultChanged
        {
            get { return Default != InitProp.Default; }
        }

        /// <summary>
        /// Retrive amount of files in filegroup
        /// </summary>
        [Browsable(false)]
        public int FilesCount
        {
            get
            {
                int count = 0;

                if (files != null)
                {
                    foreach (FileProperties dataFilePropertiesContainer in files)
                    {
                        // Matches by reference: a file whose Filegroup is a clone, or another
                        // object with the same name, is not counted. For example, three files in
                        // the list with two pointing at this instance gives 2.
                        if (ReferenceEquals(dataFilePropertiesContainer.Filegroup, this))
                        {
                            count = count + 1;
                        }
                    }
                }

                return count;
            }
        }
        #endregion

        #region Overriden members


        /// <summary>
        /// Convert object and it's members to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return name;
        }

        #endregion

        #region  Methods

        /// <summary>
        /// Script generation
        /// </summary>
        /// <returns></returns>
        public string GenerateAddScript()
        {
            // With Name MyFG and Filestream true, the result is ADD FILEGROUP, then the bracketed
            // name, then CONTAINS FILESTREAM. With Filestream false the suffix is empty. The
            // result has no ALTER DATABASE prefix.
            const string script = "ADD FILEGROUP {0}{1}";
            string fgName = DoeUtils.EncloseInSquareBrackets(Name);
            return string.Format(script, fgName, this.Filestream ? " CONTAINS FILESTREAM" : string.Empty);
        }

        public void InitializeExtendedProperties(ITrl itrl, EnumActionType actionType)
        {
            // Stores the connection first so that CalculateVisible can later read its server
            // version.
            _connection = itrl.Connection;
            ExtendedProperties.Initialize(
                    actionType,
                    ExtendedPropsObjectInfo.GetFilegroupInfo(itrl.Parser.Schema, Name),
                    itrl.Connection, false);
        }

        public void SetInitialState()
        {
            // Clone copies only the name, ReadOnly and Default, which are exactly the values that
            // IsNameChanged, IsReadOnlyChanged and IsDefaultChanged compare.
            initProp = (FilegroupProperties)Clone();
        }

        [Browsable(false)]
        public FilegroupProperties InitProp
        {
            get
            {
                return this.initProp;
            }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The copy gets no connection, files, id, filestream flag or extended properties; it
            // keeps only the values needed for change detection.
            return new FilegroupProperties(name) { ReadOnly = ReadOnly, Default = Default };
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // For null or an object of another type, this instance reports itself as less (-1).
            if (obj == null)
                return -1;
            if (!(obj is FilegroupProperties))
                return -1;
            FilegroupProperties fgpl = obj as FilegroupProperties;
            // Uses string.CompareTo, which is culture-sensitive, on the two names.
            return Name.CompareTo(fgpl.Name);
        }

        #endregion

        #region Base implementation


        protected override void CalculateEditable()
        {
            SetEditable("ExtendedProperties", true);
            SetEditable("Name", true);
            SetEditable("Default", true);
            SetEditable("ReadOnly", true);
            SetEditable("Default", true);
        }

        protected override void CalculateVisible()
        {
            if (_connection != null)
            {
                // Extended properties show only when the server major version is 9 or higher and
                // the filegroup is not FILESTREAM. For example, version 8 hides them, and version
                // 10 with filestream true also hides them.
                SetVisible("ExtendedProperties", _connection.Version.Major >= 9 ? !filestream : false);
            }
            SetVisible("Name", true);
            SetVisible("Default", true);
            SetVisible("ReadOnly", true);
            SetVisible("Default", true);
        }
        #endregion
    }

}
