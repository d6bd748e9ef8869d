/*
 * Backs the property grid of the certificate dialog for one SQL Server certificate and turns its
 * values into T-SQL. The constructor takes a TRL node and an action type: Create starts from empty
 * defaults, while any other action loads the existing certificate from the server and keeps
 * snapshots of its owner and BEGIN_DIALOG flag. Grid setters store values, and those that change
 * which rows apply raise OnPropertiesUpdated. CalculateVisible and CalculateEditable decide row
 * visibility and editability from the same fields. GetScript then emits either a full CREATE
 * CERTIFICATE statement or, for Alter, only the ALTER statements for what differs from the loaded
 * snapshots.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using System.ComponentModel;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Certificates
{
    /// <summary>
    /// Governs the operation of the Certificate dialog surrounding <see cref="CertificateProperties"/> class
    /// </summary>
    /// <seealso cref="BaseGlobalizedObject"/>
    internal sealed class CertificateProperties : BaseGlobalizedObject
    {
        #region Fields

        //general
        private EnumActionType _actionType;
        /// <summary>
        /// Set from the TRL in the constructor before any loading, because
        /// AlterOrCreateLikeCertificate, the file browse editors and ListAssemblies all pass it on.
        /// </summary>
        private IConnection _connection;
        private ITrl _trl;
        /// <summary>
        /// Database name taken from the TRL parser's Schema. GetScript uses it in every USE
        /// statement, and ListAssemblies queries assemblies in it.
        /// </summary>
        private string _dataBase;
        /// <summary>
        /// Certificate owner, exposed to callers as Schema. An empty value leaves AUTHORIZATION out
        /// of CREATE, and in Alter any difference from _origOwner produces ALTER AUTHORIZATION.
        /// </summary>
        private string _owner;
        private string _nameCertificate;

        //options
        private string _certificateSource;
        /// <summary>
        /// When true, CREATE scripts a FROM clause built from _typeSource and _certificateSource.
        /// When false, the certificate is scripted with subject, dates and an optional encryption
        /// password instead.
        /// </summary>
        private bool _createSource;
        /// <summary>
        /// Chooses the FROM form: FILE, EXECUTABLE FILE or ASSEMBLY. Assembly sources never get a
        /// private key clause.
        /// </summary>
        private EnumSecuritySource _typeSource;
        private bool _withPrivateKey;
        private bool _activeForBeginDialog;
        private string _subjectCertificate;
        /// <summary>
        /// In Alter it wins over a password change: GetScript writes REMOVE PRIVATE KEY and skips
        /// the WITH PRIVATE KEY clause.
        /// </summary>
        private bool _removePrivateKey;
        /// <summary>
        /// Read from the server when loading an existing certificate. ENCRYPTED_BY_PASSWORD forces
        /// a DECRYPTION BY PASSWORD clause, and NO_PRIVATE_KEY hides every key-related row in
        /// CalculateVisible.
        /// </summary>
        private EnumPvtKeyEncryptionType _pvtKeyEncryptionType;
        private string _pathToPrivateKey;
        private string _decryptionPassword;
        private string _confirmEncryptionPassword;
        private string _encryptionPassword;
        /// <summary>
        /// Set by the first edit of EncryptionPassword outside Create, or by choosing a source file
        /// in Create. In Alter it is one of the triggers that makes GetScript write ALTER
        /// CERTIFICATE ... WITH PRIVATE KEY.
        /// </summary>
        private bool _changedPassword;
        //date options
        private bool _setStartDateCertificate;
        /// <summary>
        /// Null means no START_DATE clause; the same holds for _expiryDateCertificate and
        /// EXPIRY_DATE.
        /// </summary>
        private DateTime? _startDateCertificate;
        private bool _setExpiryDateCertificate;
        private DateTime? _expiryDateCertificate;

        private string _expiryString;
        private string _becomesValid;

        /// <summary>
        /// Snapshots taken at load time; GetScript compares the current values against them to
        /// decide which ALTER statements to write.
        /// </summary>
        private string _origOwner;
        private bool _origActiveForBeginDialog;

        /// <summary>
        /// Assembly node picked in the grid; picking one also copies its Name into
        /// _certificateSource.
        /// </summary>
        private ITrl _listAssemblies;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates the grid object for one certificate node. Any action other than Create reads the
        /// current definition from the server immediately, so construction needs a live connection
        /// in that case.
        /// </summary>
        public CertificateProperties(ITrl trl, EnumActionType actionType)
        {
            Connection = trl.Connection;
            _trl = trl;
            _dataBase = trl.Parser.Schema;
            _changedPassword = false;
            _actionType = actionType;
            // Starts as empty rather than null, so the IsNullOrEmpty checks in
            // GetScriptForPrivateKey treat it as not supplied.
            _decryptionPassword = string.Empty;
            _createSource = false;
            _listAssemblies = null;
            if (_actionType != EnumActionType.Create)
                AlterOrCreateLikeCertificate();
            else
                CreateCertificate();
        }

        /// <summary>
        /// Reads the existing certificate through a CertificatePropsTrl at the node's location plus
        /// "/PROPERTIES", filling name, owner, validity text, dialog flag, key protection and
        /// subject, and recording the originals for later comparison.
        /// </summary>
        private void AlterOrCreateLikeCertificate()
        {
            CertificatePropsTrl ts = new CertificatePropsTrl(_trl.Location + "/PROPERTIES", _connection);
            _nameCertificate = ts.CertName;
            _origOwner = _owner = ts.Owner;
            _becomesValid = ts.BecomesValid.ToString();
            _expiryString = ts.Expires.ToString();
            _activeForBeginDialog = _origActiveForBeginDialog = ts.InitiatesDialogs;
            _pvtKeyEncryptionType = ts.EncryptionTypeEx;

            // Replaces the name read just above with the object name from the TRL parser, so the
            // scripted name is the one the node was opened with.
            _nameCertificate = _trl.Parser.DatabaseObject;
            _subjectCertificate = ts.Subject;
            // The real password cannot be read back, so both fields show a mask. The first edit of
            // EncryptionPassword clears the confirmation field, which forces the user to retype
            // it.
            _confirmEncryptionPassword = _encryptionPassword = "********";      
        }

        /// <summary>
        /// Defaults for a new certificate: no owner, no source, empty passwords, BEGIN_DIALOG on,
        /// and Assembly preselected as the source type.
        /// </summary>
        private void CreateCertificate()
        {
            _owner = string.Empty;
            _certificateSource = string.Empty;
            _encryptionPassword = string.Empty;
            _confirmEncryptionPassword = string.Empty;
            _nameCertificate = string.Empty;
            _activeForBeginDialog = true;
            _typeSource = EnumSecuritySource.Assembly;
        }

        #endregion

        #region Methods
        #region Script To Server
       
        /// <summary>
        /// Returns the password as a quoted script string when the script will be executed or the
        /// password is empty; otherwise the constant PWD_FOR_SCRIPT goes into the text. For
        /// example, ("abc", false) gives the constant, and ("", false) gives an empty quoted
        /// string.
        /// </summary>
        private static string EncryptPassword(string password, bool execute)
        {
            string retVal = string.Empty;
            if (execute || password.Length == 0) retVal = DoeUtils.EncloseInScriptString(password);
            else retVal = ConstStrings.PWD_FOR_SCRIPT;
            return retVal;
        }

        /// <summary>
        /// Builds the WITH PRIVATE KEY (...) clause, or an empty string when withKey is false.
        /// Inside the clause, each part appears only if it applies: FILE when a key path is set,
        /// DECRYPTION BY PASSWORD when decrypt holds, and ENCRYPTION BY PASSWORD when an encryption
        /// password is set.
        /// </summary>
        private string GetScriptForPrivateKey(bool execute, bool withKey)
        {
            string retVal = string.Empty;
            if (withKey)
            {
                // && binds before ||, so this is true for a key protected by a password in any
                // action, or for Create with a decryption password entered.
                bool decrypt = (_pvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD || _actionType == EnumActionType.Create && !string.IsNullOrEmpty(_decryptionPassword));
                // Separators come from the neighbouring parts. For Create with a path, decryption
                // "d" and encryption "e", the text reads FILE = path, then a comma and newline,
                // DECRYPTION BY PASSWORD = 'd', then a comma, ENCRYPTION BY PASSWORD = 'e'.
                retVal += string.Format("\nWITH PRIVATE KEY ({0}{1}{2})",
                                            string.IsNullOrEmpty(_pathToPrivateKey) ? string.Empty : string.Format("FILE ={0}{1}", DoeUtils.EncloseInScriptString(_pathToPrivateKey), (!string.IsNullOrEmpty(_decryptionPassword) || !string.IsNullOrEmpty(_encryptionPassword)) ? ",\n" : string.Empty),
                                            decrypt ? string.Format("DECRYPTION BY PASSWORD ={0}", EncryptPassword(_decryptionPassword, execute)) : string.Empty,
                                            string.Format("{0}{1}", decrypt && !string.IsNullOrEmpty(_encryptionPassword) ? "," : string.Empty, (!string.IsNullOrEmpty(_encryptionPassword) ? string.Format("ENCRYPTION BY PASSWORD ={0}", EncryptPassword(_encryptionPassword, execute)) : string.Empty)));

            }
            return retVal;
        }

        #endregion Script To Server

        #endregion Methods

       
        #region Properties

        /// <summary>
        /// In Alter, a value different from _origActiveForBeginDialog produces its own ALTER
        /// CERTIFICATE ... WITH ACTIVE FOR BEGIN_DIALOG statement.
        /// </summary>
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(0)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Available to the initiator")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool ActiveForBeginDialog
        {
            get { return _activeForBeginDialog; }
            set
            {
                _activeForBeginDialog = value;
            }
        }

        /// <summary>
        /// Raises OnPropertiesUpdated because CalculateVisible hides the password and key-path rows
        /// while this is set.
        /// </summary>
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(5)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Remove private key")]
        public bool RemovePrivateKey
        {
            get { return _removePrivateKey; }
            set
            {
                _removePrivateKey = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [Editor(typeof(DateAndTimeEditorEx), typeof(UITypeEditor))]
        [TypeConverter(typeof(DoeDateTimeNullableConverter))]
        [GlobalizedName("Becomes valid on")]
        [PropertyOrder(10)]
        [GlobalizedCategory("Options")]
        public DateTime? StartDateCertificate
        {
            get { return _startDateCertificate; }
            set
            {
                // Marks that the date was touched. GetScript itself only checks whether the value
                // is non-null, so assigning null removes START_DATE from the script.
                if (!_setStartDateCertificate) _setStartDateCertificate = true;
                _startDateCertificate = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [Editor(typeof(DateAndTimeEditorEx), typeof(UITypeEditor))]
        [GlobalizedName("Expires on")]
        [PropertyOrder(20)]
        [GlobalizedCategory("Options")]
        public DateTime? ExpiryDateCertificate
        {
            get { return _expiryDateCertificate; }
            set
            {
                // Same pattern as StartDateCertificate: flag the edit, store the value, and raise
                // the update.
                if (!_setExpiryDateCertificate) _setExpiryDateCertificate = true;
                _expiryDateCertificate = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        #region Source

        /// <summary>
        /// Property of certificate type encryptions
        /// </summary>
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Encryption type")]
        [PropertyOrder(0)]
        public EnumPvtKeyEncryptionType PvtKeyEncryptionType
        {
            get { return _pvtKeyEncryptionType; }
            set { _pvtKeyEncryptionType = value; }
        }

        /// <summary>
        /// Property for defining of from a source(file name) or not
        /// </summary>
        [Browsable(false)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]

        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Create from source")]
        [PropertyOrder(10)]
        public bool CreateSource
        {
            get { return _createSource; }
            set
            {
                // Raises the update only on a real change, since the choice switches between the
                // source rows and the subject rows.
                if (_createSource != value)
                {
                    _createSource = value;
                    OnPropertiesUpdated(this, new EventArgs());
                }
            }
        }      

        /// <summary>
        /// Property of loading the private key in server or not
        /// </summary>
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [Browsable(true)]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Load in server")]
        [PropertyOrder(20)]
        public bool WithPrivateKey
        {
            // Only matters when creating from a non-assembly source: GetScript and
            // CalculateVisible both combine it with that source-type check.
            get { return _withPrivateKey; }
            set { _withPrivateKey = value; }
        }

        /// <summary>
        /// Property defining the way of string file
        /// </summary>
        [Browsable(true)]
        [GlobalizedCategory("Options Private Key")]
        [PropertyOrder(22)]
        [GlobalizedName("Path to private key")]
        [FileSystemBrowseEditor(EnumBrowseType.PrivateKeyFile)]
        [Editor(typeof(FileSystemBrowseEditor), typeof(UITypeEditor))]
        public EditorData PathToPrivateKeyFileEditor
        {
            // Builds a new EditorData from the stored path and connection on every read; the
            // setter keeps only ObjectValue, cast to a string.
            get { return new EditorData(_pathToPrivateKey) { Connection = _connection, ObjectValue = _pathToPrivateKey, ToStringValue = _pathToPrivateKey }; }
            set { PathToPrivateKey = (string)value.ObjectValue; }
        }

        /// <summary>
        /// Property of certifucate's subject
        /// </summary>
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Subject")]
        [PropertyOrder(30)]
        public string SubjectCertificate
        {
            get { return _subjectCertificate; }
            set { _subjectCertificate = value; }
        }

        /// <summary>
        /// Property defining the password for decription
        /// </summary>
        [PasswordPropertyText(true)]
        [PropertyOrder(40)]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Decryption password")]
        public string DecryptionPassword
        {
            get { return _decryptionPassword; }
            set { _decryptionPassword = value; }
        }

        /// <summary>
        /// Property defining the password for encryption
        /// </summary>
        [PasswordPropertyText(true)]
        [PropertyOrder(50)]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Encryption password")]
        public string EncryptionPassword
        {
            get { return _encryptionPassword; }
            set
            {
                // Only the first edit outside Create does extra work: it marks the password as
                // changed, clears the masked confirmation and raises the update. Later edits, and
                // every edit in Create, only store the value.
                if (!_changedPassword)
                    if (_actionType != EnumActionType.Create)
                    {
                        _changedPassword = true;
                        _confirmEncryptionPassword = string.Empty;
                        OnPropertiesUpdated(this, new EventArgs());
                    }
                _encryptionPassword = value;
            }
        }

        /// <summary>
        /// Property for confirmation for encryptions password
        /// </summary>
        [PasswordPropertyText(true)]
        [PropertyOrder(51)]
        [GlobalizedCategory("Options Private Key")]
        [GlobalizedName("Confirm encryption password")]
        public string ConfirmEncryptionPassword
        {
            get { return _confirmEncryptionPassword; }
            set { _confirmEncryptionPassword = value; }
        }

        /// <summary>
        /// Property defining the source of certificate
        /// </summary>
        [PropertyOrder(0)]
        [GlobalizedCategory("Source")]
        [GlobalizedName("Type source")]
        public EnumSecuritySource SourceForCertificate
        {
            get { return _typeSource; }
            set
            {
                if (_typeSource != value)
                {
                    _typeSource = value;
                    OnPropertiesUpdated(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Property defining the path to source file
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("Source")]
        [GlobalizedName("Path to file")]
        [FileSystemBrowseEditor(EnumBrowseType.CertificateFile)]
        [Editor(typeof(FileSystemBrowseEditor), typeof(UITypeEditor))]
        public EditorData CertSourceFileEditor
        {
            get { return new EditorData(_certificateSource) { Connection = _connection, ObjectValue = _certificateSource, ToStringValue = _certificateSource }; }
            set
            {
                // In Create, choosing a file clears all three passwords and marks them changed, so
                // passwords typed for an earlier source are not reused.
                CertificateSource = (string)value.ObjectValue;
                if (_actionType == EnumActionType.Create)
                {
                    _encryptionPassword = _decryptionPassword = _confirmEncryptionPassword = string.Empty;
                    _changedPassword = true;
                    OnPropertiesUpdated(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Property defining the Assembly of certificate
        /// </summary>
        [TrlEditor("ListAssemblies")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [PropertyOrder(15)]
        [GlobalizedCategory("Source")]
        [GlobalizedName("Assembly")]        
        public ITrl AssembliesBrowsable
        {
            get { return _listAssemblies; }
            set
            {
                _listAssemblies = value;
                // A null selection clears the source name, which leaves an empty name in the
                // ASSEMBLY clause if the script is built without a new choice.
                if (_listAssemblies != null)
                    _certificateSource = _listAssemblies.Name;
                else
                    _certificateSource = string.Empty;
            }
        }
        #endregion //Source

        /// <summary>
        /// Property defining the Name of currently select database
        /// </summary>
        [Browsable(false)]
        public string DataBase
        {
            get { return _dataBase; }
            set { _dataBase = value; }
        }

        /// <summary>
        /// Property defining the Name of certificate
        /// </summary>
        [Browsable(false)]
        public string NameCertificate
        {
            get { return _nameCertificate; }
            set { _nameCertificate = value; }
        }                

        /// <summary>
        /// Property defining the Path od file source
        /// </summary>
        [Browsable(false)]
        public string CertificateSource
        {
            get { return _certificateSource; }
            set { _certificateSource = value; }
        }
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }

        [Browsable(false)]
        public IConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }
        [Browsable(false)]
        public string Schema
        {
            // Exposes the owner under the name Schema; this is the value compared with _origOwner
            // in Alter.
            get { return _owner; }
            set { _owner = value; }
        }

        [Browsable(false)]
        public string PathToPrivateKey
        {
            get { return _pathToPrivateKey; }
            set { _pathToPrivateKey = value; }
        }

        /// <summary>
        /// Retrieving the list of assemblies
        /// </summary>
        [Browsable(false)]
        public ITrl ListAssemblies
        {
            // Queried anew on every read for the current database; the TrlEditor attribute on
            // AssembliesBrowsable refers to this property by name.
            get
            {
                return AssemblyListTrl.GetTrl(_connection, _dataBase);
            }
        }
        #endregion

        #region IScriptableModifyCreate Members

        /// <summary>
        /// With execute false, passwords are replaced by a constant in the text, so the result can
        /// be shown without revealing them. Every action except Alter, including the one that
        /// builds a new certificate from an existing one, takes the full CREATE path.
        /// </summary>
        public string GetScript(bool execute)
        {
            StringBuilder sb = new StringBuilder();
            if (_actionType != EnumActionType.Alter)
            {
                // The USE header and the existence wrapper are both controlled by ScriptOptions;
                // the Alter path always writes USE.
                if (ScriptOptions.UseStatementEnabled)
                {
                    sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_dataBase));
                    sb.AppendLine(";");
                    sb.AppendLine();
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                }

                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    // The check is built from the TRL node, and the BEGIN opened here is closed by
                    // the END after the statement.
                    sb.Append("IF NOT EXISTS ");
                    sb.AppendLine(ScriptUtils.GetIfExistsClause(_trl));
                    sb.AppendLine("BEGIN");
                }

                sb.AppendFormat("CREATE CERTIFICATE {0} ", DoeUtils.EncloseInSquareBrackets(_nameCertificate));
                // With no owner, AUTHORIZATION is left out.
                if (!string.IsNullOrEmpty(_owner)) sb.AppendFormat("AUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(_owner));

                if (_createSource)
                {
                    sb.Append("\nFROM ");
                    switch (_typeSource)
                    {
                        case EnumSecuritySource.StrongNameFile:
                            sb.AppendFormat("FILE = {0}", DoeUtils.EncloseInScriptString(_certificateSource));
                            break;
                        case EnumSecuritySource.ExecutableFile:
                            sb.AppendFormat("EXECUTABLE FILE = {0}", DoeUtils.EncloseInScriptString(_certificateSource));
                            break;
                        case EnumSecuritySource.Assembly:
                            sb.AppendFormat("ASSEMBLY {0}", DoeUtils.EncloseInSquareBrackets(_certificateSource));
                            break;
                    }
                    // The private key clause is requested only for file and executable sources
                    // with WithPrivateKey set; & on two bools gives the same result as &&.
                    sb.Append(GetScriptForPrivateKey(execute, _typeSource != EnumSecuritySource.Assembly & _withPrivateKey));
                }
                else
                {
                    // A certificate scripted from the server keeps the protection it has: a password only when its private key is encrypted by one.
                    if (!string.IsNullOrEmpty(_encryptionPassword) && (_actionType == EnumActionType.Create || _pvtKeyEncryptionType == EnumPvtKeyEncryptionType.ENCRYPTED_BY_PASSWORD)) sb.AppendFormat("\nENCRYPTION BY PASSWORD = {0}", EncryptPassword(_encryptionPassword, execute && (_actionType == EnumActionType.Create || _changedPassword)));
                    // Written whenever the certificate is not created from a source, even when the
                    // subject is null or empty.
                    sb.AppendFormat("\nWITH SUBJECT = {0}", DoeUtils.EncloseInScriptString(_subjectCertificate));

                    // A comma after SUBJECT joins the date options. With only an expiry date the
                    // text is the comma, then a newline and EXPIRY_DATE; with both dates,
                    // START_DATE comes first, followed by a comma.
                    if (_startDateCertificate.HasValue || _expiryDateCertificate.HasValue)
                    {
                        sb.Append(",");
                        string strWithClause = string.Empty;
                        // Dates are written with SqlServerConnection.SqlDataTimeUniversalFormat,
                        // in single quotes.
                        if (_startDateCertificate.HasValue) strWithClause = string.Format("\nSTART_DATE ='{0}'", _startDateCertificate.Value.ToString(SqlServerConnection.SqlDataTimeUniversalFormat));
                        if (_expiryDateCertificate.HasValue)
                        {
                            if (!string.IsNullOrEmpty(strWithClause)) strWithClause += ",";
                            strWithClause += string.Format("\nEXPIRY_DATE ='{0}' ", _expiryDateCertificate.Value.ToString(SqlServerConnection.SqlDataTimeUniversalFormat));
                        }
                        sb.Append(strWithClause);
                    }
                }
                // Added after both the source and the subject forms, and ended with a semicolon
                // before any closing END.
                sb.AppendFormat("\nACTIVE FOR BEGIN_DIALOG = {0}", _activeForBeginDialog ? "ON" : "OFF");
                sb.AppendLine(";");

                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    sb.AppendLine("END");
                    sb.AppendLine(";");
                }
                ScriptUtils.AppendGoCommand(sb, ScriptOptions);
            }
            else
            {
                // Alter writes nothing, not even USE, unless at least one of the four tracked
                // changes is present.
                if (_origActiveForBeginDialog != _activeForBeginDialog || _removePrivateKey || _origOwner != _owner || _changedPassword)
                {
                    sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_dataBase));
                    sb.AppendLine(";");
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);                    

                    // Remove and password change share one statement, and removal takes priority.
                    if (_removePrivateKey || _changedPassword)
                    {
                        sb.AppendFormat("ALTER CERTIFICATE {0} ", DoeUtils.EncloseInSquareBrackets(_nameCertificate));
                        if (_removePrivateKey)
                        {
                            sb.Append("REMOVE PRIVATE KEY");
                            sb.AppendLine(";");
                        }
                        else
                        {
                            // Passes withKey true, so the clause is always written; in Alter a
                            // decryption password is included only when the key is protected by a
                            // password.
                            sb.Append(GetScriptForPrivateKey(execute, true));
                        }
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    }

                    // Each remaining change gets its own statement followed by the GO separator
                    // from ScriptOptions, so the order here is the order they run.
                    if (_origActiveForBeginDialog != _activeForBeginDialog)
                    {
                        sb.AppendFormat("ALTER CERTIFICATE {0} ", DoeUtils.EncloseInSquareBrackets(_nameCertificate));
                        sb.AppendFormat("WITH ACTIVE FOR BEGIN_DIALOG = {0}", _activeForBeginDialog ? "ON" : "OFF");
                        sb.AppendLine(";");
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    }

                    if (_origOwner != _owner)
                    {
                        sb.AppendFormat("ALTER AUTHORIZATION ON CERTIFICATE::{0} TO {1}",
                            DoeUtils.EncloseInSquareBrackets(_nameCertificate),
                            DoeUtils.EncloseInSquareBrackets(_owner)
                        );
                        sb.AppendLine(";");
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    }
                }
            }
            return sb.ToString();
        }

        public object Clone()
        {
            return null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes every grid row editable except PvtKeyEncryptionType, which only shows how the
        /// server-side key is protected.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("CreateSource", true);
            SetEditable("RemovePrivateKey", true);
            SetEditable("ActiveForBeginDialog", true);
            SetEditable("StartDateCertificate", true);
            SetEditable("ExpiryDateCertificate", true);

            SetEditable("WithPrivateKey", true);
            SetEditable("SubjectCertificate", true);

            SetEditable("SourceForCertificate", true);
            SetEditable("AssembliesBrowsable", true);
            SetEditable("CertSourceFileEditor", true);
            SetEditable("EncryptionPassword", true);
            SetEditable("DecryptionPassword", true);
            SetEditable("ConfirmEncryptionPassword", true);

            SetEditable("PvtKeyEncryptionType", false);
            SetEditable("PathToPrivateKeyFileEditor", true);
        }

        protected override void CalculateVisible()
        {
            // is_create is true for every action except Create; the rows below are read with that
            // meaning.
            bool is_create = _actionType != EnumActionType.Create;
            // can_execute is false only when the certificate has no private key.
            bool can_execute = _pvtKeyEncryptionType != EnumPvtKeyEncryptionType.NO_PRIVATE_KEY;
            // be_execute decides whether password rows make sense. It is false for an assembly
            // source, or for a file source without a private key, and true when no source is used.
            // For example, Create with an assembly source hides both encryption password rows.
            bool be_execute = (_createSource ? (_typeSource != EnumSecuritySource.Assembly ? _withPrivateKey : false) : true);

            SetVisible("CreateSource", !is_create);            
            SetVisible("ActiveForBeginDialog", true);

            // Outside Create the remove option appears only for a certificate that has a private
            // key; in Create it never appears.
            SetVisible("RemovePrivateKey", is_create ? can_execute : false);
            SetVisible("StartDateCertificate", true);
            SetVisible("ExpiryDateCertificate", true);
            SetVisible("EnumWithPrivateKey", !is_create && (_createSource ? _typeSource != EnumSecuritySource.Assembly : false));
            SetVisible("SubjectCertificate", !is_create && !_createSource);

            SetVisible("SourceForCertificate", !is_create && _createSource);
            SetVisible("AssembliesBrowsable", !is_create && (_createSource ? _typeSource == EnumSecuritySource.Assembly : false));
            SetVisible("CertSourceFileEditor", !is_create && (_createSource ? _typeSource != EnumSecuritySource.Assembly : false));
            // Outside Create the decryption password shows only after the encryption password was
            // changed, the key exists and removal is off. In Create it shows only for a
            // non-assembly source with WithPrivateKey set.
            SetVisible("DecryptionPassword", is_create ? _changedPassword & can_execute & !_removePrivateKey : _createSource ? _withPrivateKey & (_typeSource != EnumSecuritySource.Assembly) : false);
            SetVisible("EncryptionPassword", is_create ? be_execute & can_execute & !_removePrivateKey : be_execute);
            SetVisible("ConfirmEncryptionPassword", is_create ? be_execute & can_execute & !_removePrivateKey : be_execute);
            SetVisible("PvtKeyEncryptionType", is_create);
            // Outside Create the key path needs an existing key that is not being removed. In
            // Create it needs a source and WithPrivateKey.
            SetVisible("PathToPrivateKeyFileEditor", is_create ? can_execute & !_removePrivateKey : _createSource & _withPrivateKey);
        }
        #endregion
    }
}
