/*
 * Holds the editable properties of a SQL Server symmetric key and turns them into T-SQL script
 * text. The constructor either loads an existing key through two Trl readers (the PROPERTIES and
 * ENCRYPTIONS nodes under the object's location) or sets blank defaults for a new key. Loading
 * ends by cloning the object into _origSymmetricKeyProperties as a baseline. GetScript then writes
 * a full CREATE SYMMETRIC KEY for creation, or for Modify compares the current encryption list
 * with that baseline by EncryptingMechanismID. For each mechanism that differs it emits OPEN,
 * ALTER ADD or DROP, and CLOSE batches, plus ALTER AUTHORIZATION when the owner changed.
 */
using System;
using System.ComponentModel;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Collections;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Doe.SymmetricKeys
{
    /// <summary>
    /// Property-grid object for one symmetric key: the Globalized and PropertyOrder attributes
    /// label and order the visible options, and Browsable(false) hides the plumbing properties.
    /// ICloneable supplies the snapshot that Modify scripting diffs against.
    /// </summary>
    public sealed class SymmetricKeyProperties : BaseGlobalizedObject, ICloneable
    {
        private EnumActionType _actionType;
        private IConnection _connection;
        private ITrl _trl;
        private string _dataBase;
        private string _schema;
        private string _nameSymmetricKey;
        private string _keySource;
        private string _identityValue;
        /// <summary>
        /// Keyed by EncryptingMechanismID; filled only by Clone, with copies of the mechanisms as
        /// they were at clone time, and used in GetScript to spot mechanisms that were added since.
        /// </summary>
        private Hashtable _hashTableListOrigEncrMech;
        /// <summary>
        /// Rebuilt from _listSourcesEncription at the start of every Modify GetScript call, keyed
        /// by EncryptingMechanismID, to spot baseline mechanisms that are gone.
        /// </summary>
        private Hashtable _hashTableListEncrMech;
        /// <summary>
        /// Filled from outside through HashTableListDelEncrMech; GetScript looks up removed
        /// baseline mechanisms here by ID, so the entry it scripts is the one stored in this table,
        /// not the baseline copy.
        /// </summary>
        private Hashtable _hashTableListDelEncrMech;
        private EnumAlgEncryptionSymmetricKey _algorithmEncryption;
        private List<SymmetricKeyEncryptingMechanismStruct> _listSourcesEncription;
        private DateTime _createDate;
        private DateTime _modifDate;
        /// <summary>
        /// Snapshot taken at load time; only the non-Create constructor path sets it, so Modify
        /// scripting depends on the object having been loaded that way.
        /// </summary>
        private SymmetricKeyProperties _origSymmetricKeyProperties;

        public SymmetricKeyProperties(ITrl trl, EnumActionType actionType)
        {
            // The connection and database come from the Trl node; the database name is taken from
            // the parser's Schema value.
            Connection = trl.Connection;
            _trl = trl;
            _dataBase = trl.Parser.Schema;
            _actionType = actionType;
            _listSourcesEncription = new List<SymmetricKeyEncryptingMechanismStruct>();
            _hashTableListOrigEncrMech = new Hashtable();
            _hashTableListEncrMech = new Hashtable();
            _hashTableListDelEncrMech = new Hashtable();
                // Modify and CreateLike both read the existing key from the server; only Create
                // starts from blank defaults.
                if (_actionType != EnumActionType.Create)
                {
                    this.AlterOrCreateLikeSymmetricKey();                   
                }
                else
                {
                    this.CreateSymmetricKey();
                }
            }

        /// <summary>
        /// Used by Clone; leaves every field at its default, including the three hashtables, so the
        /// copy gets only what Clone assigns.
        /// </summary>
        public SymmetricKeyProperties()
        {
        }

        /// <summary>
        /// Reads the key's metadata and its encrypting mechanisms from the Trl readers, then
        /// snapshots the result as the baseline for later Modify diffs.
        /// </summary>
        private void AlterOrCreateLikeSymmetricKey()
        {            
            SymmetricKeyPropsTrl props = new SymmetricKeyPropsTrl(_trl.Location + "/PROPERTIES", _trl.Connection);
            this._createDate = props.DateCreated;
            this._modifDate = props.DateModified;
            this._schema = props.Owner;
            this._nameSymmetricKey = props.KeyName;
            this._algorithmEncryption = props.AlgorithmDescrEx;
            SymmetricKeyEncryptTrl SymEncyptTrl = new SymmetricKeyEncryptTrl(_trl.Location + "/ENCRYPTIONS", _trl.Connection);            
            // One row per mechanism that currently encrypts the key; each becomes a struct marked
            // as already existing.
            foreach (FastRow item in SymEncyptTrl.FastTable.Rows)
            {
                SymmetricKeyEncryptingMechanismStruct mech = new SymmetricKeyEncryptingMechanismStruct();
                mech.ExistInEncryptingMechanism = true;
                string enc = DoeUtils.ReadSqlStringField(item, "EncryptionType");
                // A missing "Encrypted By" value becomes an empty string, so later bracket-quoting
                // never receives null.
                mech.NameSecurityObject = DoeUtils.ReadSqlStringField(item, "Encrypted By") ?? string.Empty;
                // Maps the row's encryption code to both enums; a code not listed leaves both at
                // their default values. Two different codes map to the Password mechanism type.
                switch (enc)
                {
                    case "EPUA":
                        mech.TypeMechEncryption = EnumSymKeyTypeEncryption.EPUA;
                        mech.EncrMechanismType = EnumSymKeyEncrMechanismType.AsymmetricKey;
                        break;
                    case "EPUC":
                        mech.TypeMechEncryption = EnumSymKeyTypeEncryption.EPUC;
                        mech.EncrMechanismType = EnumSymKeyEncrMechanismType.Certificate;
                        break;
                    case "ESKM":
                        mech.TypeMechEncryption = EnumSymKeyTypeEncryption.ESKM;
                        mech.EncrMechanismType = EnumSymKeyEncrMechanismType.Password;
                        break;
                    case "ESKP":
                        mech.TypeMechEncryption = EnumSymKeyTypeEncryption.ESKP;
                        mech.EncrMechanismType = EnumSymKeyEncrMechanismType.Password;
                        break;
                    case "ESKS":
                        mech.TypeMechEncryption = EnumSymKeyTypeEncryption.ESKS;
                        mech.EncrMechanismType = EnumSymKeyEncrMechanismType.SymmetricKey;
                        break;                  
                }
                this._listSourcesEncription.Add(mech);
            }
            // Clone also fills this object's _hashTableListOrigEncrMech as a side effect, which is
            // what makes the ID comparison in GetScript work. Hashtable.Add throws on a repeated
            // key, so mechanism IDs must be distinct.
            this._origSymmetricKeyProperties = this.Clone() as SymmetricKeyProperties;
        }

        /// <summary>
        /// New key defaults: empty strings for all text fields, DES as the algorithm, and
        /// DateTime.MinValue for both dates, which are hidden in Create mode anyway.
        /// </summary>
        private void CreateSymmetricKey()
        {
            this._schema = string.Empty;
            this._nameSymmetricKey = string.Empty;
            this._keySource = string.Empty;
            this._identityValue = string.Empty;
            this._algorithmEncryption = EnumAlgEncryptionSymmetricKey.DES;            
            this._createDate = DateTime.MinValue;
            this._modifDate = DateTime.MinValue;
        }

        /// <summary>
        /// Returns the real quoted password when the script will be executed, or when it is empty;
        /// otherwise it returns the fixed placeholder from ConstStrings so a displayed script does
        /// not reveal it. Example: "abc" with execute=false gives PWD_FOR_SCRIPT, and "abc" with
        /// execute=true gives "abc" enclosed by EncloseInScriptString.
        /// </summary>
        private static string GetScriptPassword(string EncryptionPassword, bool execute)
        {
            string password = string.Empty;
            if (execute || EncryptionPassword.Length == 0)
            {
                password = DoeUtils.EncloseInScriptString(EncryptionPassword);
            }
            else
            {
                password = ConstStrings.PWD_FOR_SCRIPT;
            }
            return password;
        }

        #region .Properties.

        /// <summary>
        /// Editable only in Create mode; see CalculateEditable.
        /// </summary>
        [GlobalizedName("Symmetric key")]
        [PropertyOrder(0)]
        [GlobalizedCategory("Options")]
        public EnumAlgEncryptionSymmetricKey AlgorithmEncryption
        {
            get { return _algorithmEncryption; }
            set { _algorithmEncryption = value; }
        }

        /// <summary>
        /// Written to the CREATE script as KEY_SOURCE only when non-empty, and shown only in Create
        /// mode.
        /// </summary>
        [GlobalizedCategory("Options")]
        [GlobalizedName("Pass phrase")]
        [PropertyOrder(10)]
        public string KeySource
        {
            get { return _keySource; }
            set { _keySource = value; }
        }

        /// <summary>
        /// Written as IDENTITY_VALUE only when non-empty, and shown only in Create mode.
        /// </summary>
        [GlobalizedName("Identity phrase")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(20)]
        public string IdentityValue
        {
            get { return _identityValue; }
            set { _identityValue = value; }
        }

        [GlobalizedName("Creation date")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(30)]
        public DateTime CreateDateTime
        {
            get { return _createDate; }
            set { _createDate = value; }
        }


        [GlobalizedName("Modification date")]
        [GlobalizedCategory("Options")]
        [PropertyOrder(40)]
        public DateTime ModifDateTime
        {
            get { return _modifDate; }
            set { _modifDate = value; }
        }

        [Browsable(false)]
        public string DataBaseName
        {
            get { return _dataBase; }
            set { _dataBase = value; }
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
            get { return _schema; }
            set { _schema = value; }
        }

        [Browsable(false)]
        public string NameSymmetricKey
        {
            get { return _nameSymmetricKey; }
            set { _nameSymmetricKey = value; }
        }

        /// <summary>
        /// Callers put removed mechanisms here, keyed by EncryptingMechanismID, so Modify scripting
        /// can find them.
        /// </summary>
        [Browsable(false)]
        public Hashtable HashTableListDelEncrMech
        {
            get { return _hashTableListDelEncrMech; }
            set { _hashTableListDelEncrMech = value; }
        }

        /// <summary>
        /// The working list edited by the UI; Modify scripting compares it by ID with the
        /// baseline's list.
        /// </summary>
        [Browsable(false)]
        public List<SymmetricKeyEncryptingMechanismStruct> ListSourcesEncription
        {
            get { return _listSourcesEncription; }
            set { _listSourcesEncription = value; }
        }
        
        #endregion

        #region .Methods.
        // Method GetScript generate a creation script for a symmetric key.
        // Input parameters:
        //      - execute whether a script is executed or showed on a sql editor screen
        public string GetScript(bool execute)
        {
            // Returns the whole script text; it executes nothing itself.
            StringBuilder sb = new StringBuilder();
            // Create and CreateLike produce a complete CREATE statement; Modify produces only the
            // ALTER statements for what differs from the baseline, possibly an empty string.
            if (_actionType != EnumActionType.Modify)
            {
                if (ScriptOptions.UseStatementEnabled)
                {
                    sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(_dataBase));
                    sb.AppendLine();
                    Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                }
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    // With existence checking enabled, the CREATE is wrapped in IF NOT EXISTS ...
                    // BEGIN ... END using the clause built for this Trl node.
                    sb.AppendLine("IF NOT EXISTS " + Quest.Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(_trl));
                    sb.AppendLine("BEGIN");
                }
                sb.AppendFormat("CREATE SYMMETRIC KEY {0} ", DoeUtils.EncloseInSquareBrackets(_nameSymmetricKey));
                // AUTHORIZATION is added only when an owner is set and the schema-qualify option
                // is on.
                if (!string.IsNullOrEmpty(_schema) && ScriptOptions.SchemaQualifyEnabled)
                {
                    sb.AppendFormat("AUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(_schema));
                }
                sb.AppendLine();
                sb.Append("WITH ");
                // The enum member's name is written as the algorithm keyword, so member names must
                // match the T-SQL algorithm names.
                sb.AppendFormat("ALGORITHM = {0}", _algorithmEncryption.ToString());
                if (!string.IsNullOrEmpty(_keySource))
                {
                    sb.AppendFormat(",\nKEY_SOURCE = {0}", DoeUtils.EncloseInScriptString(_keySource));
                }
                if (!string.IsNullOrEmpty(_identityValue))
                {
                    sb.AppendFormat(",\nIDENTITY_VALUE = {0}", DoeUtils.EncloseInScriptString(_identityValue));
                }
                // Builds the ENCRYPTION BY list: every entry after the first that produced text is
                // prefixed with ",\n". Example: certificate C1 then a password gives "CERTIFICATE
                // [C1],\nPASSWORD = ...". Mechanism types without a case add no clause.
                string enc = string.Empty;
                foreach (SymmetricKeyEncryptingMechanismStruct encr in _listSourcesEncription)
                {
                    if (!string.IsNullOrEmpty(enc))
                    {
                        enc += ",\n";
                    }
                    switch (encr.TypeMechEncryption)
                    {
                        case EnumSymKeyTypeEncryption.EPUC:
                            // For CreateLike the source key's protector names are replaced by a
                            // localized "< Encrypted >" marker instead of the real object name.
                            enc += string.Format("CERTIFICATE {0}", ActionType == EnumActionType.CreateLike ? string.Format("< {0} >", Global.GetString(typeof(SymmetricKeyProperties), "Encrypted")) : DoeUtils.EncloseInSquareBrackets(encr.NameSecurityObject));
                            break;
                        case EnumSymKeyTypeEncryption.EPUA:
                            enc += string.Format("ASYMMETRIC KEY {0}", ActionType == EnumActionType.CreateLike ? string.Format("< {0} >", Global.GetString(typeof(SymmetricKeyProperties), "Encrypted")) : DoeUtils.EncloseInSquareBrackets(encr.NameSecurityObject));
                            break;
                        case EnumSymKeyTypeEncryption.ESKS:
                            enc += string.Format("SYMMETRIC KEY {0}", ActionType == EnumActionType.CreateLike ? string.Format("< {0} >", Global.GetString(typeof(SymmetricKeyProperties), "Encrypted")) : DoeUtils.EncloseInSquareBrackets(encr.NameSecurityObject));
                            break;
                        case EnumSymKeyTypeEncryption.ESKP:
                            // For CreateLike the literal "***" stands in for the password; it is
                            // still passed through GetScriptPassword, so it is hidden unless
                            // execute is true.
                            enc += string.Format("PASSWORD = {0}", GetScriptPassword(ActionType == EnumActionType.CreateLike ? "***" : encr.Password,execute));
                            break;
                    }
                }
                sb.AppendFormat("\nENCRYPTION BY {0}",enc);
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    sb.AppendLine();
                    sb.AppendLine("END;");
                }
                // A GO-style separator follows the statement when ScriptOptions calls for it.
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, ScriptOptions);
            }
            else
            {
                // Cleared first so a repeated GetScript call does not add the same IDs twice,
                // which Hashtable.Add would reject.
                this._hashTableListEncrMech.Clear();
                foreach (SymmetricKeyEncryptingMechanismStruct encryptDe in this._listSourcesEncription)
                {
                    _hashTableListEncrMech.Add(encryptDe.EncryptingMechanismID, encryptDe);  
                }

                // listInsert collects baseline mechanisms whose ID is missing from the current
                // list; listDelete collects current mechanisms whose ID is absent from the
                // baseline table.
                List<SymmetricKeyEncryptingMechanismStruct> listDelete = new List<SymmetricKeyEncryptingMechanismStruct>();
                List<SymmetricKeyEncryptingMechanismStruct> listInsert = new List<SymmetricKeyEncryptingMechanismStruct>();
                foreach (SymmetricKeyEncryptingMechanismStruct encryptDe in _origSymmetricKeyProperties.ListSourcesEncription)
                {
                    if (!_hashTableListEncrMech.Contains(encryptDe.EncryptingMechanismID))
                    {
                        
                        // The struct scripted here comes from the deleted-mechanisms table, so it
                        // carries whatever opening credentials the caller stored there.
                        SymmetricKeyEncryptingMechanismStruct tmp = (SymmetricKeyEncryptingMechanismStruct)_hashTableListDelEncrMech[encryptDe.EncryptingMechanismID];
                        listInsert.Add(tmp);
                    }
                }
                // Current mechanisms with an ID unknown at clone time are new ones.
                foreach (SymmetricKeyEncryptingMechanismStruct encryptDe in _listSourcesEncription)
                {
                    if (!_hashTableListOrigEncrMech.Contains(encryptDe.EncryptingMechanismID))
                    {
                        listDelete.Add(encryptDe);
                    }
                }
                // if something has changed then will create the script for ALTERate the symmetric key,
                // else will ignore creating the script :
                if ((listInsert.Count != 0) || (listDelete.Count != 0) || (this._schema != this._origSymmetricKeyProperties.Schema))
                {                    
                    // create the script for ALTER the symmetric key :
                    // use ...
                    sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(_dataBase));
                    sb.AppendLine();
                    // Unlike the CREATE path, the ALTER script always starts with USE and the
                    // batch separator from SqlServerSettings, whatever ScriptOptions say.
                    sb.Append(SqlServerSettings.Instance.BatchSeparator);
                    sb.AppendLine();
                    // if have data for the removals then (in code) for all the removals :
                    if (listInsert.Count != 0)
                    {
                        // Each of these mechanisms is scripted with addition=false, so each
                        // produces ALTER ... DROP ENCRYPTION BY.
                        foreach (SymmetricKeyEncryptingMechanismStruct tmp in listInsert)
                        {
                            sb.Append(this.GenerateScriptForAddDropEncryptingMechanism(tmp,false, execute));
                        }
                    }
                    // if have data for additions then (in code) for all the additions :
                    if (listDelete.Count != 0)
                    {
                        // Each of these is scripted with addition=true, giving ALTER ... ADD
                        // ENCRYPTION BY. Drops are written before adds.
                        foreach (SymmetricKeyEncryptingMechanismStruct encryptDe in listDelete)
                        {
                            sb.Append(this.GenerateScriptForAddDropEncryptingMechanism(encryptDe, true, execute));
                        }
                    }
                    // if the name of the authorization has changed then : 
                    if (_schema != _origSymmetricKeyProperties.Schema) 
                    {
                        // Owner change is scripted last, after every encryption change.
                        sb.AppendFormat("ALTER AUTHORIZATION ON SYMMETRIC KEY::{0} TO {1}", DoeUtils.EncloseInSquareBrackets(_nameSymmetricKey), DoeUtils.EncloseInSquareBrackets(_schema));
                        sb.AppendLine();
                        sb.Append(SqlServerSettings.Instance.BatchSeparator);
                        sb.AppendLine();
                    }
                }
            }
            return sb.ToString();
        }

        #endregion .Methods.
        #region ICloneable Members

        /// <summary>
        /// Copies the key's fields and makes a new struct for every mechanism, copying each member.
        /// Connection, Trl and action type are not copied. Each copy is also registered in this
        /// object's _hashTableListOrigEncrMech, so calling Clone twice on the same object would
        /// repeat those Add calls.
        /// </summary>
        public object Clone()
        {
            SymmetricKeyProperties tmp = new SymmetricKeyProperties();
            tmp.NameSymmetricKey = this._nameSymmetricKey;
            tmp.Schema = this._schema;
            tmp.AlgorithmEncryption = this._algorithmEncryption;
            tmp.DataBaseName = this._dataBase;
            tmp.CreateDateTime = this._createDate;
            tmp.ModifDateTime = this._modifDate;
            tmp.IdentityValue = this._identityValue;
            tmp.KeySource = this._keySource;
            List<SymmetricKeyEncryptingMechanismStruct> _listCloneSourcesEncription = new List<SymmetricKeyEncryptingMechanismStruct>();
            foreach (SymmetricKeyEncryptingMechanismStruct enc in this._listSourcesEncription)
            {
                SymmetricKeyEncryptingMechanismStruct encr = new SymmetricKeyEncryptingMechanismStruct();
                encr.ExistInEncryptingMechanism = enc.ExistInEncryptingMechanism;
                encr.ConfirmPassword = enc.ConfirmPassword;
                encr.EncrMechanismType = enc.EncrMechanismType; 
                encr.NameSecurityObject = enc.NameSecurityObject;
                encr.Password = enc.Password;                
                encr.ConfirmPassword = enc.ConfirmPassword;
                encr.TypeMechEncryption = enc.TypeMechEncryption;                
                encr.EncryptingMechanismID = enc.EncryptingMechanismID;
                // Keying by EncryptingMechanismID means two mechanisms with the same ID make Add
                // throw.
                this._hashTableListOrigEncrMech.Add(encr.EncryptingMechanismID, encr);
                _listCloneSourcesEncription.Add(encr);
            }
            tmp.ListSourcesEncription = _listCloneSourcesEncription;
            return tmp;
        }
        #endregion

        #region .Overrides.
        /// <summary>
        /// Property names are passed as strings and must match the property names above.
        /// </summary>
        protected override void CalculateEditable()
        {
            //parameters
            SetEditable("IdentityValue", true);
            SetEditable("KeySource", true);
            // The algorithm can be changed only when creating; an existing key's algorithm is
            // display-only.
            SetEditable("AlgorithmEncryption", ActionType == EnumActionType.Create);
            SetEditable("CreateDateTime", false);
            SetEditable("ModifDateTime", false);
        }

        protected override void CalculateVisible()
        {
            // Pass phrase and identity phrase only feed the CREATE statement, so they are shown
            // only in Create mode; the dates have meaning only for an existing key.
            SetVisible("IdentityValue", (ActionType == EnumActionType.Create));
            SetVisible("KeySource", (ActionType == EnumActionType.Create));            
            SetVisible("AlgorithmEncryption", true);
            SetVisible("CreateDateTime", !(ActionType == EnumActionType.Create));
            SetVisible("ModifDateTime", !(ActionType == EnumActionType.Create));
        }

        #endregion
        /// <summary>
        /// Writes three batches for one mechanism change: OPEN the key using the stored opening
        /// credentials, ALTER it to ADD or DROP the mechanism, then CLOSE it. The opening method
        /// comes from TypeMechanismDecryption and the changed protector from EncrMechanismType, so
        /// the two can differ.
        /// </summary>
        private string GenerateScriptForAddDropEncryptingMechanism(SymmetricKeyEncryptingMechanismStruct encryptingMechanism,bool addition, bool execute)
        {
            StringBuilder sb = new StringBuilder();
            // create the script for ALTER the symmetric key :
            // open symmetric key ....
            sb.AppendFormat("OPEN SYMMETRIC KEY {0} DECRYPTION BY ", DoeUtils.EncloseInSquareBrackets(_nameSymmetricKey));
            
                // for asymmetric key:            
                switch (encryptingMechanism.TypeMechanismDecryption)
                {
                    case EnumSymKeyEncrMechanismType.AsymmetricKey:
                // For asymmetric keys and certificates, WITH PASSWORD is appended only when an
                // opening password is present, masked through GetScriptPassword unless executing.
                sb.AppendFormat("ASYMMETRIC KEY {0} {1}",
                                        DoeUtils.EncloseInSquareBrackets(encryptingMechanism.ObjectForOpeningSymmetricKey),
                                        !string.IsNullOrEmpty(encryptingMechanism.PasswordForOpeningSymmetricKey) ? string.Format("WITH PASSWORD = {0}", GetScriptPassword(encryptingMechanism.PasswordForOpeningSymmetricKey,execute)) : string.Empty);
                        break;
                    case EnumSymKeyEncrMechanismType.Certificate:
                        // for certificat :
                        sb.AppendFormat("CERTIFICATE  {0} {1}",
                                        DoeUtils.EncloseInSquareBrackets(encryptingMechanism.ObjectForOpeningSymmetricKey),
                                        !string.IsNullOrEmpty(encryptingMechanism.PasswordForOpeningSymmetricKey) ? string.Format("WITH PASSWORD = {0}", GetScriptPassword(encryptingMechanism.PasswordForOpeningSymmetricKey,execute)) : string.Empty);
                        break;
                    case EnumSymKeyEncrMechanismType.SymmetricKey:
                        // for symmetric key :
                        sb.AppendFormat("SYMMETRIC KEY  {0}",DoeUtils.EncloseInSquareBrackets(encryptingMechanism.ObjectForOpeningSymmetricKey));
                        break;
                    case EnumSymKeyEncrMechanismType.Password:
                        // for password :
                        sb.AppendFormat("PASSWORD = {0}", GetScriptPassword(encryptingMechanism.PasswordForOpeningSymmetricKey, execute));
                        break;
                }
                sb.AppendLine();
                sb.Append(SqlServerSettings.Instance.BatchSeparator);
                sb.AppendLine();
            // ... ALTER SYMMETRIC KEY
            sb.AppendFormat("ALTER SYMMETRIC KEY {0} {1} ENCRYPTION BY ", DoeUtils.EncloseInSquareBrackets(_nameSymmetricKey),addition ? "ADD" : "DROP");
            switch (encryptingMechanism.EncrMechanismType)
            {
                case EnumSymKeyEncrMechanismType.AsymmetricKey:
                    sb.AppendFormat("ASYMMETRIC KEY {0}", DoeUtils.EncloseInSquareBrackets(encryptingMechanism.NameSecurityObject));
                    break;
                case EnumSymKeyEncrMechanismType.SymmetricKey:
                    sb.AppendFormat("SYMMETRIC KEY {0}", DoeUtils.EncloseInSquareBrackets(encryptingMechanism.NameSecurityObject));
                    break;
                case EnumSymKeyEncrMechanismType.Certificate:
                    sb.AppendFormat("CERTIFICATE  {0}", DoeUtils.EncloseInSquareBrackets(encryptingMechanism.NameSecurityObject));
                    break;
                case EnumSymKeyEncrMechanismType.Password:
                    // The protector's own Password is used here, not the opening password used
                    // above.
                    sb.AppendFormat("PASSWORD = {0}", GetScriptPassword(encryptingMechanism.Password, execute));
                    break;
            }
            sb.AppendLine();
                sb.Append(SqlServerSettings.Instance.BatchSeparator);
                sb.AppendLine();
            // close symmetric key ...
            sb.AppendFormat("CLOSE SYMMETRIC KEY {0}", DoeUtils.EncloseInSquareBrackets(_nameSymmetricKey));
            sb.AppendLine();
                sb.Append(SqlServerSettings.Instance.BatchSeparator);
                sb.AppendLine();
            return sb.ToString();
        }
    }
}
