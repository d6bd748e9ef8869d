/*
 * Holds the editable properties of an asymmetric key for a property grid and turns them into
 * T-SQL. The constructor fills the fields in one of two ways. For Alter and Create Like it reads
 * them from the existing key's properties query; for Create it sets blank defaults. Setters that
 * change which options apply raise OnPropertiesUpdated, and CalculateVisible and CalculateEditable
 * use the action type, the source and the private key encryption type to decide what the grid
 * shows and allows. GetScript builds a CREATE, a Create Like or an ALTER script from the same
 * fields, and writes real passwords only when the script is to be executed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using System.IO;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.AsymmetricKeys
{
    public sealed class AsymmetricKeyProperties : BaseGlobalizedObject
    {
        #region Fields
        /// <summary>
        /// Chosen at construction; GetScript, CalculateVisible and CalculateEditable all branch on
        /// it.
        /// </summary>
        EnumActionType _actionType;
        IConnection _connection;
        /// <summary>
        /// Assembly TRL picked in the grid; only its Name is copied into _asymKeySource.
        /// </summary>
        ITrl _listAssemblies;
        ITrl _trl;
        string _dataBase;
        string _schema;
        string _nameAsymmetricKey;
        /// <summary>
        /// Holds a file path for a strong name or executable source, or an assembly name for an
        /// Assembly source; it is emptied whenever the source type changes.
        /// </summary>
        string _asymKeySource;
        string _confirmEncryptionPassword;
        string _encryptionPassword;
        string decryptionPassword;
        bool _createSource;
        bool _removePrivateKey;
        /// <summary>
        /// Owner as loaded from the server; an Alter script emits ALTER AUTHORIZATION only when
        /// _schema no longer matches it.
        /// </summary>
        string _origSchema;
        EnumSecuritySource _typeSource;
        EnumPvtKeyEncryptionType _pvtKeyEncryptionType;
        EnumLengthRSA _algorithmEncryption;

        /// <summary>
        /// Set by the first edit of EncryptionPassword on an existing key; it gates the ALTER
        /// password clauses and whether the Create Like script carries the real password.
        /// </summary>
        bool _changedPassword;
        #endregion
        #region Class Constructors and Destructor
        /// <summary>
        /// Constructor that creates properties based on a TRL and an action type:
        /// Alter, Create or Create Like
        /// </summary>
        /// <param name="trl">Trl for the properties</param>
        /// <param name="actionType">Action type executed</param>
        public AsymmetricKeyProperties(ITrl trl, EnumActionType actionType)
        {
            _connection = trl.Connection;
            _trl = trl;
            // The database name comes from the parser's Schema part of the TRL and feeds the USE
            // statements and the assembly list.
            _dataBase = trl.Parser.Schema;
            _changedPassword = false;
            _actionType = actionType;
            _removePrivateKey = false;
            decryptionPassword = string.Empty;
            _createSource = false;

            // Alter and Create Like both load the existing key, so _trl and _connection must
            // already be assigned above this call.
            if (_actionType != EnumActionType.Create)
            {
                AlterOrCreateLikeAsymmetricKey();
            }
            else
            {
                CreateAsymmetricKey();
            }
        }
        #endregion

        #region Class Methods

        /// <summary>
        /// Get the information for Alter and createLike action types
        /// </summary>
        void AlterOrCreateLikeAsymmetricKey()
        {
            // Reads the key's attributes through the PROPERTIES sub-location of the key's own TRL.
            AsymmetricKeyPropsTrl asymTrl = new AsymmetricKeyPropsTrl(_trl.Location + "/PROPERTIES", _connection);
            PvtKeyEncryptionType = asymTrl.EncryptionTypeEx;
            _algorithmEncryption = asymTrl.AlgorithmDescrEx;
            _nameAsymmetricKey = _trl.Parser.DatabaseObject;
            // The owner is stored twice so that an Alter can later tell whether the user changed
            // it.
            _schema = _origSchema = asymTrl.Owner;
            // Both password fields start with the same fixed mask, so the grid shows a password
            // without one being loaded; the EncryptionPassword setter clears the confirmation on
            // the first real edit.
            _confirmEncryptionPassword = _encryptionPassword = "********";
        }/* AlterOrCreateLikeAsymmetricKey */

        /// <summary>
        /// Create the information for when we want to create a new asymmetric key
        /// </summary>
        void CreateAsymmetricKey()
        {
            // A new key starts with no owner, source or passwords; an empty owner makes GetScript
            // leave out AUTHORIZATION.
            _schema = string.Empty;
            _asymKeySource = string.Empty;
            _encryptionPassword = string.Empty;
            _confirmEncryptionPassword = string.Empty;
            _nameAsymmetricKey = string.Empty;
            _typeSource = EnumSecuritySource.StrongNameFile;
            _algorithmEncryption = EnumLengthRSA.RSA_512;
        }/* CreateAsymmetricKey */
        #endregion

        #region Properties

        /// <summary>
        /// Returns the password as a quoted script string when the script will run or the password
        /// is empty, and the PWD_FOR_SCRIPT placeholder otherwise. For example, password abc with
        /// execute false gives the placeholder, while execute true gives quoted abc.
        /// </summary>
        static string GetScriptPassword(string EncryptionPassword, bool execute)
        {
            string Password = string.Empty;
            if (execute || EncryptionPassword.Length == 0)
            {
                Password = DoeUtils.EncloseInScriptString(EncryptionPassword);
            }
            else
            {
                Password = ConstStrings.PWD_FOR_SCRIPT;
            }

            return Password;
        }


        /// <summary>
        /// Indicates whether source should be included in the create script.
        /// </summary>
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(0)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Create from source")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool CreateSource
        {
            get
            {
                return _createSource;
            }
            set
            {
                // The update fires only on a real change, because it makes the grid recalculate
                // which source and algorithm properties appear.
                if (_createSource != value)
                {
                    _createSource = value;
                    OnPropertiesUpdated(this, new EventArgs()); 
                }
            }
        }

        /// <summary>
        /// Toggles remove the private key
        /// </summary>
        [PropertyOrder(10)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Asymmetric Key")]
        [GlobalizedName("Remove private key")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool RemovePrivateKey
        {
            get
            {
                return _removePrivateKey;
            }
            set
            {
                // Raises the update on every set, since the visibility of the private key and
                // password fields depends on this flag.
                _removePrivateKey = value;
                OnPropertiesUpdated(this, new EventArgs()); 
            }
        }

        /// <summary>
        /// Indicates which Algorithm Encryption will be specified in the script
        /// </summary>
        [PropertyOrder(0)]
        [GlobalizedName("Algorithm encryption")]
        [GlobalizedCategory("Options Private Key")]
        public EnumLengthRSA AlgorithmEncryption
        {
            get
            {
                return _algorithmEncryption;
            }
            set
            {
                _algorithmEncryption = value;
            }
        }
        /// <summary>
        /// Indicates how the private key is encrypted
        /// </summary>
        [PropertyOrder(5)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Encryption type")]
        public EnumPvtKeyEncryptionType PvtKeyEncryptionType
        {
            // Filled from the loaded key and read-only in the grid; it decides which password
            // clauses GetScript writes.
            get
            {
                return _pvtKeyEncryptionType;
            }
            set
            {
                _pvtKeyEncryptionType = value;
            }
        }

        /// <summary>
        /// Contains the old password used to decrypt the private key
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Old password")]
        [PasswordPropertyText(true)]
        public string DecryptionPassword
        {
            get
            {
                return decryptionPassword;
            }
            set
            {
                decryptionPassword = value;
            }
        }
        /// <summary>
        /// Indicates which encryption password will be specified in the script.
        /// </summary>

        [PropertyOrder(20)]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Encryption password")]
        [PasswordPropertyText(true)]
        public string EncryptionPassword
        {
            get
            {
                return _encryptionPassword;
            }
            set
            {
                // On an existing key, only the first edit marks the password as changed and
                // empties the confirmation, which still holds the mask; later edits just store the
                // value. For Create the flag is never set here.
                if (!_changedPassword && !(_actionType == EnumActionType.Create))
                {
                    _changedPassword = true;
                    _confirmEncryptionPassword = string.Empty;
                    OnPropertiesUpdated(this, new EventArgs());
                }
                _encryptionPassword = value;
            }
        }

        /// <summary>
        /// GetScript does not read this value; it is only stored for the grid.
        /// </summary>
        [GlobalizedCategory("Options Private Key")]
        [PropertyOrder(30)]
        [GlobalizedName("Confirm encryption password")]
        [PasswordPropertyText(true)]
        public string ConfirmEncryptionPassword
        {
            get
            {
                return _confirmEncryptionPassword;
            }
            set
            {
                _confirmEncryptionPassword = value;
            }
        }

        /// <summary>
        /// Indicates which type of file will be the security source in the create script
        /// </summary>
        [GlobalizedCategory("Source")]
        [PropertyOrder(0)]
        [GlobalizedName("Type source")]
        public EnumSecuritySource SourceForAsymKey
        {
            get
            {
                return _typeSource;
            }
            set
            {
                // Switching between file, executable and assembly sources empties the stored
                // source, because a file path and an assembly name cannot stand in for each other.
                if (_typeSource != value)
                {
                    _typeSource = value;
                    _asymKeySource = string.Empty;
                    OnPropertiesUpdated(this, new EventArgs());
                }

            }
        }

        /// <summary>
        /// The Path to the source
        /// </summary>
        [GlobalizedName("Path to file")]
        [GlobalizedCategory("Source")]
        [PropertyOrder(10)]
        [Editor(typeof(FileSystemBrowseEditor), typeof(UITypeEditor))]
        [FileSystemBrowseEditor(EnumBrowseType.AsymmetricKeyFile)]
        public EditorData AsymKeySourceFileEditor
        {
            get
            {
                // Wraps the current source string together with the connection for the file browse
                // editor; the setter takes the chosen value back out of ObjectValue.
                return new EditorData(_asymKeySource) { Connection = _connection, ObjectValue = _asymKeySource, ToStringValue = _asymKeySource }; ;
            }
            set
            {
                AsymKeySource = (string)value.ObjectValue;
            }
        }
        /// <summary>
        /// Browse to the assemblies 
        /// </summary>
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [GlobalizedName("Assembly")]
        [PropertyOrder(20)]
        [GlobalizedCategory("Source")]
        [TrlEditor("ListAssemblies", TrlDisplayType.Full)]
        public ITrl AssembliesBrowsable
        {
            get
            {
                return _listAssemblies;
            }
            set
            {
                // Selecting an assembly stores its Name as the source; clearing the selection
                // empties the source.
                _listAssemblies = value;
                if (_listAssemblies != null)
                {
                    AsymKeySource = _listAssemblies.Name;
                }
                else
                {
                    AsymKeySource = string.Empty;
                }
            }
        }

        /// <summary>
        /// Hidden from the grid; GetScript and ListAssemblies read this value.
        /// </summary>
        [Browsable(false)]
        public string DataBase
        {
            get
            {
                return _dataBase;
            }
            set
            {
                _dataBase = value;
            }
        }
        [Browsable(false)]
        public string NameAsymmetricKey
        {
            get
            {
                return _nameAsymmetricKey;
            }
            set
            {
                _nameAsymmetricKey = value;
            }
        }
        [Browsable(false)]
        public string AsymKeySource
        {
            get
            {
                return _asymKeySource;
            }
            set
            {
                _asymKeySource = value;
            }
        }
        /// <summary>
        /// Changing this after construction does not reload any fields; only the branches in
        /// GetScript and the Calculate methods follow the new value.
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get
            {
                return _actionType;
            }
            set
            {
                _actionType = value;
            }
        }
        [Browsable(false)]
        public IConnection Connection
        {
            get
            {
                return _connection;
            }
            set
            {
                _connection = value;
            }
        }
        [Browsable(false)]
        public string Schema
        {
            get
            {
                return _schema;
            }
            set
            {
                _schema = value;
            }
        }
        /// <summary>
        /// Indicates the list of assemblies 
        /// </summary>
        [Browsable(false)]
        public ITrl ListAssemblies
        {
            // Builds a fresh assembly list TRL for the current connection and database on every
            // read.
            get { return AssemblyListTrl.GetTrl(_connection, _dataBase); }
        }
        /// <summary>
        /// The public setter lets callers reset or force the changed-password state that both the
        /// ALTER script and DecryptionPassword editability depend on.
        /// </summary>
        public bool ChangedPassword
        {
            get { return _changedPassword; }
            set { _changedPassword = value; }
        }
        #endregion

        /// <summary>
        /// Builds T-SQL for the current action type. Create Like gets its own block unless the key
        /// is encrypted by the service master key. Create, and Create Like keys under the service
        /// master key, get the CREATE branch. Alter gets ALTER statements. With execute false,
        /// every non-empty password becomes the GetScript placeholder.
        /// </summary>
        public string GetScript(bool execute)
        {
            StringBuilder result = new StringBuilder();
            // Create Like re-creates the key with its algorithm and owner but no source.
            if (_actionType == EnumActionType.CreateLike && PvtKeyEncryptionType != EnumPvtKeyEncryptionType.ENCRYPTED_BY_SERVICE_MASTER_KEY)
            {
                if (PvtKeyEncryptionType == EnumPvtKeyEncryptionType.NO_PRIVATE_KEY)
                {
                    // Without a private key there is nothing to re-create, so a localized SQL
                    // comment is returned instead of a script.
                    return Strings.GetLocalizedName("-- It is impossible create a script because there is no private key.");
                }

                // In this block both USE and the existence check depend on ScriptOptions.
                if (ScriptOptions.UseStatementEnabled)
                {
                    result.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(_dataBase));
                    result.AppendLine();
                    result.AppendGoCommand(ScriptOptions);
                }

                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    result.Append("IF NOT EXISTS ");
                    // Wraps the CREATE in IF NOT EXISTS with BEGIN, closed by END at the end of
                    // this block.
                    result.AppendLine(ScriptUtils.GetIfExistsClause(_trl));
                    result.AppendLine("BEGIN");
                }

                result.AppendFormat("CREATE ASYMMETRIC KEY {0} ", DoeUtils.EncloseInSquareBrackets(_nameAsymmetricKey));

                if (!string.IsNullOrEmpty(_schema))
                {
                    result.AppendFormat("AUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(_schema));
                }
                result.AppendLine();
                // The enum value is written by its name, for example RSA_512.
                result.AppendFormat("WITH ALGORITHM ={0}", _algorithmEncryption);
                if (EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD == PvtKeyEncryptionType)
                {
                    result.AppendLine();
                    // Until a password is typed, the field holds the mask: the statement keeps the
                    // placeholder, as a shown script does, so the mask never becomes the new key's password.
                    result.AppendFormat("ENCRYPTION BY PASSWORD = {0}", GetScriptPassword(_encryptionPassword, execute && _changedPassword));
                }
                result.AppendLine(";");

                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    result.AppendLine("END;");
                }
                result.AppendGoCommand(ScriptOptions);

                return result.ToString();
            }
            // Reached by Create, and by Create Like when the key is encrypted by the service
            // master key.
            if (_actionType != EnumActionType.Alter)
            {
                    // Unlike the Create Like block, USE is written here whatever ScriptOptions
                    // says.
                    result.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_dataBase));
                    result.AppendLine(";");
                    result.AppendGoCommand(ScriptOptions);

                    result.AppendFormat("CREATE ASYMMETRIC KEY {0} ", DoeUtils.EncloseInSquareBrackets(_nameAsymmetricKey));
                    if (!string.IsNullOrEmpty(_schema))
                    {
                        result.AppendFormat("AUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(_schema));
                    }
                    // With a source, the key comes from a strong name file, an executable or an
                    // assembly, and no algorithm or password is written; without a source the
                    // algorithm is written instead.
                    if (_createSource)
                    {
                        result.AppendLine();
                        result.AppendFormat("FROM ");
                        switch (_typeSource)
                        {
                            case EnumSecuritySource.StrongNameFile:
                                result.AppendFormat("FILE = {0}", DoeUtils.EncloseInScriptString(_asymKeySource));
                                break;
                            case EnumSecuritySource.ExecutableFile:
                                result.AppendFormat("EXECUTABLE FILE = {0}", DoeUtils.EncloseInScriptString(_asymKeySource));
                                break;
                            case EnumSecuritySource.Assembly:
                                // An assembly is named as a bracketed identifier, while file paths
                                // are written as quoted strings.
                                result.AppendFormat("ASSEMBLY {0}", DoeUtils.EncloseInSquareBrackets(_asymKeySource));
                                break;
                        }
                    }
                    else
                    {
                        result.AppendLine();
                        result.AppendFormat("WITH ALGORITHM = {0}", _algorithmEncryption);
                    }
                    // A password is added only for a key generated without a source, and only if
                    // one was typed.
                    if (!string.IsNullOrEmpty(_encryptionPassword) && !_createSource)
                    {
                        result.AppendLine();
                        result.AppendFormat("ENCRYPTION BY PASSWORD = {0}", GetScriptPassword(_encryptionPassword, execute));
                    }
                    result.AppendGoCommand(ScriptOptions);
            }
            else
            {
                    // Alter writes nothing unless the private key is removed, the password changed
                    // or the owner changed. For example, changing only the owner yields USE
                    // followed by a single ALTER AUTHORIZATION statement.
                    if (_removePrivateKey || ChangedPassword || (string.Compare(_origSchema, _schema) != 0))
                    {
                        result.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_dataBase));
                        result.AppendLine(";");
                        result.AppendGoCommand(ScriptOptions);

                        if (_removePrivateKey || ChangedPassword)
                        {
                            result.AppendFormat("ALTER ASYMMETRIC KEY {0} ", DoeUtils.EncloseInSquareBrackets(_nameAsymmetricKey));
                            // Removing the private key takes precedence over a password change, so
                            // no password clause is written when both apply. For a key not
                            // encrypted by password, only the ENCRYPTION BY PASSWORD clause goes
                            // inside the parentheses.
                            if (_removePrivateKey)
                            {
                                result.Append("REMOVE PRIVATE KEY");
                            }
                            else
                            {
                                // The DECRYPTION clause is written only for password-protected
                                // keys, and the comma only when a new password follows it.
                                result.AppendFormat("WITH PRIVATE KEY ({0}{1})", 
                                    _pvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD ? String.Format("DECRYPTION BY PASSWORD ={0}", GetScriptPassword(decryptionPassword, execute)) : string.Empty,
                                    string.Format("{0}{1}", _pvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD && !string.IsNullOrEmpty(_encryptionPassword) ? "," : string.Empty,
                                    !string.IsNullOrEmpty(_encryptionPassword) ? String.Format("ENCRYPTION BY PASSWORD ={0}", GetScriptPassword(_encryptionPassword, execute)) : string.Empty)
                                    );
                            }
                            result.AppendLine(";");
                        }

                        // An owner change becomes a separate ALTER AUTHORIZATION statement in the
                        // same batch.
                        if (string.Compare(_origSchema, _schema) != 0)
                        {
                            result.AppendFormat("ALTER AUTHORIZATION ON ASYMMETRIC KEY::{0} TO {1}", DoeUtils.EncloseInSquareBrackets(_nameAsymmetricKey), DoeUtils.EncloseInSquareBrackets(_schema));
                            result.AppendLine(";");
                        }
                        result.AppendGoCommand(ScriptOptions);
                    }
            }

            return result.ToString();
        }

        public object Clone()
        {
            return null;
        }

        protected override void CalculateEditable()
        {
            // DecryptionPassword becomes editable only on an existing password-protected key whose
            // password was changed and whose private key is kept; the encryption type is never
            // editable.
            bool create = _actionType == EnumActionType.Create;
            bool private_key_exists = _pvtKeyEncryptionType != EnumPvtKeyEncryptionType.NO_PRIVATE_KEY;
            SetEditable("AlgorithmEncryption", true);
            SetEditable("CreateSource", true);
            SetEditable("AsymKeySourceFileEditor", true);
            SetEditable("SourceForAsymKey", true);
            SetEditable("AssembliesBrowsable", true);
            SetEditable("RemovePrivateKey", true);
            SetEditable("DecryptionPassword", !create ? ChangedPassword && _pvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD && private_key_exists && !_removePrivateKey : false);
            SetEditable("EncryptionPassword", true);
            SetEditable("ConfirmEncryptionPassword", true);
            SetEditable("PvtKeyEncryptionType",false);
        }

        /// <summary>
        /// Example: Create with CreateSource on and an Assembly source shows CreateSource,
        /// SourceForAsymKey and AssembliesBrowsable, and hides the algorithm, the file path and
        /// both password fields. An Alter of a key without a private key hides RemovePrivateKey and
        /// all three password fields.
        /// </summary>
        protected override void CalculateVisible()
        {
            bool create = _actionType == EnumActionType.Create;
            bool private_key_exists = _pvtKeyEncryptionType != EnumPvtKeyEncryptionType.NO_PRIVATE_KEY;
            SetVisible("AlgorithmEncryption", create ? (_createSource ? false : true) : false);
            SetVisible("CreateSource", create ? true : false);
            SetVisible("SourceForAsymKey", create ? (_createSource ? true : false) : false);
            SetVisible("AsymKeySourceFileEditor", _createSource ? (_typeSource != EnumSecuritySource.Assembly) : false);
            SetVisible("AssembliesBrowsable", _createSource ? (_typeSource == EnumSecuritySource.Assembly) : false);
            SetVisible("RemovePrivateKey", !create ? (private_key_exists ) : false);
            SetVisible("DecryptionPassword", !create ? _pvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD && private_key_exists && !_removePrivateKey : false);
            // For existing keys, the password pair appears only while a private key exists and is
            // not being removed; for Create, only when the key is generated rather than loaded
            // from a source.
            SetVisible("EncryptionPassword", !create ? (private_key_exists ? (!_removePrivateKey) : false) : !_createSource);
            SetVisible("ConfirmEncryptionPassword", !create ? (private_key_exists ? (!_removePrivateKey) : false) : !_createSource);
            SetVisible("PvtKeyEncryptionType",!create);
        }

    }
}
