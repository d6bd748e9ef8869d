/*
 * Property-grid model of a SQL Server CLR assembly that also builds its CREATE or ALTER ASSEMBLY
 * script. One constructor sets defaults for a new assembly from a connection. The other loads an
 * existing assembly from an AssemblyTrl and its PROPERTIES node, then stores a Clone as the
 * baseline. ChangedVisibillity, ChangedPermission, ChangedOwner and IsAssemblyChanged compare
 * current fields with that baseline, and GetScript uses them to decide which statements an alter
 * needs. The server-side bytes loaded by the second constructor feed both the hex literal of a
 * CreateLike script and SaveLocally. Those comparisons read the baseline, which only the second
 * constructor sets.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Assemblies
{
    internal sealed class AssembliesProperties : BaseGlobalizedObject, ICloneable
    {
        private AssemblyPropertiesTrl _assemblyPropertiesTrl;
        private IConnection _connection;
        /// <summary>
        /// Set only by the AssemblyTrl constructor; GetScript writes an existence check only when
        /// it is present, so a new assembly never gets one.
        /// </summary>
        private ITrl _itrl;
        private string _databasename;
        private string _nameassembly;
        private string _nameownerassembly;
        /// <summary>
        /// File path chosen in the editor; empty means no new file, and on an alter any non-empty
        /// value counts as a change and adds a FROM clause.
        /// </summary>
        private string _pathassembly;
        private EnumPermissionSet _permission;
        private EnumActionType _actionType;
        private DateTime _timecreate;
        private bool _strongname;
        private string _version;
        private bool _visibility;
        private string _content;
        /// <summary>
        /// Raw assembly bytes read from the server; only the AssemblyTrl constructor fills them.
        /// </summary>
        private byte[] _bytecontent;
        /// <summary>
        /// Baseline copy taken when an existing assembly is loaded; see Clone for which fields it
        /// carries.
        /// </summary>
        private AssembliesProperties _originalassembliesproperties;

        /// <summary>
        /// Defaults for a new assembly: Create action, Safe permission, visible, version "0.0" and
        /// the current time. The database name is first emptied and then taken from
        /// connection.DefaultSchema, so the later assignment wins.
        /// </summary>
        public AssembliesProperties(IConnection connection)
        {
            _version = "0.0";
            _timecreate = DateTime.Now;
            _connection = connection;
            _databasename = string.Empty;
            _nameassembly = string.Empty;
            _nameownerassembly = string.Empty;
            _pathassembly = string.Empty;
            _permission = EnumPermissionSet.Safe;
            _actionType = EnumActionType.Create;
            _databasename = connection.DefaultSchema;
            _visibility = true;
        }

        public AssembliesProperties(AssemblyTrl assemblyTrl, EnumActionType actionType)
        {
            _itrl = assemblyTrl;
            _connection = assemblyTrl.Connection;
            // Owner, date, strong name, security level, version, content and visibility all come
            // from the child node at Location + "/PROPERTIES"; the schema and name come from the
            // TRL parser.
            _assemblyPropertiesTrl = new AssemblyPropertiesTrl(assemblyTrl.Location + "/PROPERTIES", _connection);
            _databasename = assemblyTrl.Parser.Schema;
            _actionType = actionType;
            _nameassembly = assemblyTrl.Parser.DatabaseObject;
            _nameownerassembly = _assemblyPropertiesTrl.Owner;
            _timecreate = _assemblyPropertiesTrl.DateCreated;
            _strongname = _assemblyPropertiesTrl.StrongName;
            _permission = (EnumPermissionSet)_assemblyPropertiesTrl.SecurityLevel;
            _version = _assemblyPropertiesTrl.Version;
            // Left empty so an alter adds no FROM clause until a new file is picked.
            _pathassembly = string.Empty;
            _bytecontent = _assemblyPropertiesTrl.Content;
            _visibility = _assemblyPropertiesTrl.Visible;
            // Taken last so the baseline holds the loaded values rather than defaults.
            _originalassembliesproperties = Clone() as AssembliesProperties;
        }

        [Browsable(false)]
        public string PathAssembly {
            get { return _pathassembly; }
            set {
                if (_pathassembly != value) {
                    _pathassembly = value;
                }
            }
        }

        [Browsable(false)]
        public IConnection CurrentConnection
        {
            get { return _connection; }
        }

        public string DataBaseName {
            get { return _databasename; }
            set {
                if (value != _databasename) {
                    _databasename = value;
                }
            }
        }

        [Browsable(false)]
        public string NameAssembly {
            get { return _nameassembly; }
            set {
                if (value != _nameassembly) {
                    _nameassembly = value;
                }
            }
        }

        [Browsable(false)]
        public string NameOwnerassembly
        {
            get { return _nameownerassembly; }
            set
            {
                if (value != _nameownerassembly)
                {
                    _nameownerassembly = value;
                }
            }
        }

        [Browsable(false)]
        public string Content {
            get { return _content; }
            set {
                if (value != _content) {
                    _content = value;
                }
            }
        }

        [Browsable(false)]
        public EnumActionType ActionType {
            get { return _actionType; }
            set {
                if (value != _actionType) {
                    _actionType = value;
                }
            }
        }

        [GlobalizedCategory("Options"),
         GlobalizedName("Path to assembly"),
         Editor(typeof(FileSystemBrowseEditor), typeof(UITypeEditor)),
         FileSystemBrowseEditor(EnumBrowseType.AssemblyFile),
         PropertyOrder(0)]
        public EditorData PathAssemblyEditor {
            // Wraps the path for FileSystemBrowseEditor each time it is read; the setter takes
            // ObjectValue back as a string and stores it through PathAssembly.
            get {
                return new EditorData(_pathassembly)
                           {
                               Connection = _connection,
                               ObjectValue = _pathassembly,
                               ToStringValue = _pathassembly
                           };
            }
            set { PathAssembly = (string) value.ObjectValue; }
        }

        [GlobalizedName("Permission set"),
         PropertyOrder(5),
         GlobalizedCategory("Options")]
        public EnumPermissionSet Permission {
            get { return _permission; }
            set {
                if (value != _permission) {
                    _permission = value;
                }
            }
        }

        [GlobalizedName("Creation date"), PropertyOrder(10), GlobalizedCategory("Main")]
        public DateTime TimeCreate {
            get { return _timecreate; }
            set {
                if (value != _timecreate) {
                    _timecreate = value;
                }
            }
        }

        [GlobalizedCategory("Main"),
         TypeConverter(typeof(Common.Converters.BoolConverter)),
         Editor(typeof(BoolEditor), typeof(UITypeEditor)),
         PropertyOrder(20),
         GlobalizedName("Strong name")]
        public bool StrongName {
            get { return _strongname; }
            set {
                if (value != _strongname) {
                    _strongname = value;
                }
            }
        }

        [PropertyOrder(25), GlobalizedName("Version"), GlobalizedCategory("Main")]
        public string Versionassembly {
            get { return _version; }
            set {
                if (value != _version) {
                    _version = value;
                }
            }
        }

        [PropertyOrder(30), GlobalizedCategory("Main"), GlobalizedName("Visibility")]
        public bool Visibility {
            get { return _visibility; }
            set {
                if (value != _visibility) {
                    _visibility = value;
                }
            }
        }

        protected override void CalculateEditable()
        {
            // Path, visibility and permission stay editable; creation date, strong name and
            // version are shown read-only.
            SetEditable("PathAssemblystring", true);
            SetEditable("Visibility", true);
            SetEditable("PathAssemblyEditor", true);
            SetEditable("Permission", true);
            SetEditable("TimeCreate", false);
            SetEditable("StrongName", false);
            SetEditable("Versionassembly", false);
        }

        protected override void CalculateVisible()
        {
            SetVisible("Visibility", true);
            SetVisible("Permission", true);
            SetVisible("PathAssemblyEditor", true);
            SetVisible("TimeCreate", true);
            SetVisible("StrongName", true);
            SetVisible("Versionassembly", true);
        }

        #region Methods
        /// <summary>
        /// Builds the copy through the connection constructor, so only database, name, owner,
        /// permission, path and visibility are carried over. The copy has action type Create,
        /// version "0.0", the current time and no baseline of its own. Its database name is read
        /// from DefaultSchema first and then overwritten by the initializer.
        /// </summary>
        public object Clone()
        {
            AssembliesProperties ap = new AssembliesProperties(_connection)
                                          {
                                              DataBaseName = _databasename,
                                              NameAssembly = _nameassembly,
                                              NameOwnerassembly = _nameownerassembly,
                                              Permission = _permission,
                                              PathAssembly = _pathassembly,
                                              Visibility = _visibility,
                                          };
            return ap;
        }

        /// <summary>
        /// Generates a hex string of the assembly bits and returns a stringbuilder
        /// </summary>
        private StringBuilder GenerateAssemblyBits(string path)
        {
            // Reads the whole file and writes each byte as two lowercase hex digits after the "0x"
            // prefix, e.g. bytes 0x0A, 0xFF give "0x0aff"; an empty file gives just "0x".
            StringBuilder sb = new StringBuilder();
            sb.Append("0x");
            FileStream fs = File.OpenRead(path);
            byte[] raw = new byte[fs.Length];
            fs.Read(raw, 0, raw.Length);
            fs.Close();
            foreach (byte b in raw)
            {
                sb.Append(String.Format("{0:x2}", b));
            }
            return sb;
        }

        /// <summary>
        /// Same hex encoding for bytes already in memory; GetScript uses it to embed the server
        /// copy in a CreateLike script.
        /// </summary>
        private StringBuilder GenerateAssemblyBits(byte[] raw)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("0x");
            foreach (byte b in raw)
            {
                sb.Append(String.Format("{0:x2}", b));
            }
            return sb;
        }

        /// <summary>
        /// Create and CreateLike always produce a script; Alter produces one only when the baseline
        /// comparisons find a change, and otherwise the result is an empty string. Each later block
        /// adds its statement only when its own condition holds. Example: an alter that only turns
        /// Visibility from true to false, with the USE option off, skips the header, FROM and
        /// permission clauses and the owner statement. That leaves whatever AppendGoCommand adds,
        /// followed by ALTER ASSEMBLY ... WITH VISIBILITY = OFF.
        /// </summary>
        public string GetScript()
        {
            if (_actionType == EnumActionType.Create || _actionType == EnumActionType.CreateLike ||
                (_actionType == EnumActionType.Alter && (IsAssemblyChanged || ChangedVisibillity())))
            {
                string tmp = string.Empty;
                StringBuilder resultsb = new StringBuilder();
                if (ScriptOptions.UseStatementEnabled)
                {
                    resultsb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(DataBaseName));
                    resultsb.AppendLine();
                    ScriptUtils.AppendGoCommand(resultsb, ScriptOptions);
                }
                // The CREATE or ALTER ASSEMBLY header is written only when the statement has a
                // body (a new file or permission set); a visibility-only or owner-only alter skips it
                // and just emits the final ALTER ... WITH VISIBILITY or ALTER AUTHORIZATION.
                if ((_actionType == EnumActionType.Alter && (PathAssembly.Length > 0 || ChangedPermission())) || _actionType != EnumActionType.Alter)
                {
                    // Alter is guarded with IF EXISTS and creation with IF NOT EXISTS, both only
                    // when the option is on and a TRL object is available.
                    if (ScriptOptions.CheckForExistenceEnabled && _itrl != null)
                    {
                        resultsb.AppendLine((_actionType == EnumActionType.Alter ? @"IF EXISTS " : @"IF NOT EXISTS ") + ScriptUtils.GetIfExistsClause(_itrl));
                    }
                    resultsb.AppendFormat("{0} ASSEMBLY {1}\n", (_actionType != EnumActionType.Alter) ? "CREATE" : "ALTER", DoeUtils.EncloseInSquareBrackets(NameAssembly));
                }
                // On creation, the AUTHORIZATION line depends on SchemaQualifyEnabled. Create
                // loads the assembly from the file path as a script string, while CreateLike
                // embeds the bytes read from the server as a hex literal, so it needs the
                // AssemblyTrl constructor.
                if (_actionType != EnumActionType.Alter)
                {
                    if (ScriptOptions.SchemaQualifyEnabled)
                    {
                        resultsb.AppendFormat("AUTHORIZATION {0}\n", DoeUtils.EncloseInSquareBrackets(NameOwnerassembly));
                    }
                    if (ActionType == EnumActionType.Create)
                    {
                        resultsb.AppendFormat("FROM {0}\n", DoeUtils.EncloseInScriptString(PathAssembly));
                    }
                    else
                    {
                        resultsb.AppendFormat("FROM {0}\n", GenerateAssemblyBits(_bytecontent));
                    }
                }
                else if (PathAssembly.Length > 0)
                {
                    // On an alter this clause appears only when a new file path was picked.
                    resultsb.AppendFormat("FROM {0}\n", DoeUtils.EncloseInScriptString(PathAssembly));
                }
                // Written on every creation, but on an alter only when the permission differs from
                // the baseline; Unrestricted maps to UNSAFE, and a value outside the three cases
                // leaves the keyword empty.
                if ((_actionType == EnumActionType.Alter && ChangedPermission()) || _actionType != EnumActionType.Alter)
                {
                    switch (Permission)
                    {
                        case EnumPermissionSet.Safe:
                            tmp = "SAFE";
                            break;
                        case EnumPermissionSet.ExternalAccess:
                            tmp = "EXTERNAL_ACCESS";
                            break;
                        case EnumPermissionSet.Unrestricted:
                            tmp = "UNSAFE";
                            break;
                    }
                    resultsb.AppendFormat("WITH PERMISSION_SET = {0}", tmp);
                }
                ScriptUtils.AppendGoCommand(resultsb, ScriptOptions);
                // An owner change on an alter is scripted as its own ALTER AUTHORIZATION statement
                // after the main one.
                if (_actionType == EnumActionType.Alter && ChangedOwner())
                {
                    resultsb.AppendFormat("ALTER AUTHORIZATION ON ASSEMBLY:: {0} TO {1}", DoeUtils.EncloseInSquareBrackets(NameAssembly), DoeUtils.EncloseInSquareBrackets(NameOwnerassembly));
                    ScriptUtils.AppendGoCommand(resultsb, ScriptOptions);
                }
                // A new assembly gets this statement only when Visibility is false; an alter gets
                // it only when visibility differs from the baseline.
                if ((_actionType != EnumActionType.Alter && !Visibility) || (_actionType == EnumActionType.Alter && ChangedVisibillity()))
                {
                    resultsb.AppendFormat("ALTER ASSEMBLY {0} WITH VISIBILITY = {1}", DoeUtils.EncloseInSquareBrackets(NameAssembly), Visibility ? "ON" : "OFF");
                    ScriptUtils.AppendGoCommand(resultsb, ScriptOptions);
                }
                return resultsb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the bytes loaded from the server to the trimmed path, with the content length as
        /// buffer size; File.Create replaces any file already there.
        /// </summary>
        public void SaveLocally(string direcotory)
        {
            FileStream fs = File.Create(direcotory.Trim(), _bytecontent.Length);
            foreach (byte b in _bytecontent)
            {
                fs.WriteByte(b);
            }
            fs.Close();
        }

        /// <summary>
        /// Name, owner and permission are compared with the baseline, and any non-empty path counts
        /// as a change even if it names the same file; visibility is checked separately by
        /// ChangedVisibillity.
        /// </summary>
        private bool CheckIfPropertiesChanged()
        {
            if (_originalassembliesproperties.NameAssembly != _nameassembly)
                return true;
            if (_originalassembliesproperties.NameOwnerassembly != _nameownerassembly)
                return true;
            if (_originalassembliesproperties.Permission != _permission)
                return true;
            if (_pathassembly.Length > 0)
                return true;
            return false;
        }

        [Browsable(false)]
        public bool IsAssemblyChanged
        {
            // Always false for action types other than Alter, before the baseline is touched.
            get { return _actionType == EnumActionType.Alter && CheckIfPropertiesChanged(); }
        }

        /// <summary>
        /// Only an Alter compares visibility; every other action type returns false.
        /// </summary>
        public bool ChangedVisibillity()
        {
            if (_actionType == EnumActionType.Alter)
            {
                if (_originalassembliesproperties.Visibility != _visibility)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Compared for every action type except Create, so a CreateLike also reads the baseline.
        /// </summary>
        public bool ChangedPermission()
        {
            if (_actionType != EnumActionType.Create)
            {
                if (_originalassembliesproperties.Permission != _permission)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same rule as ChangedPermission, applied to the owner name.
        /// </summary>
        public bool ChangedOwner()
        {
            if (_actionType != EnumActionType.Create)
            {
                if (_originalassembliesproperties.NameOwnerassembly != _nameownerassembly)
                    return true;
                return false;
            }
            return false;

        }
        #endregion
    }
}
