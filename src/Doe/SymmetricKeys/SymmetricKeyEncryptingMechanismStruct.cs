/*
 * Holds the settings for one encrypting mechanism of a symmetric key as a mutable property bag:
 * the kind of mechanism, the name of the securing object, a password with its confirmation, and
 * what is used to open the key. The constructor gives each new instance its own Guid, a default
 * mechanism of ESKS and SymmetricKey, and empty strings for the name and both passwords. Two
 * read-only properties build display values from the stored state: a localized name for the
 * mechanism kind, and the object value with secrets masked.
 */
using System;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.SymmetricKeys
{
    public class SymmetricKeyEncryptingMechanismStruct
    {

        #region Data Members

        /// <summary>
        /// Starts as a fresh Guid per instance; the setter lets callers replace it with a stored
        /// identity.
        /// </summary>
        private Guid _EncryptingMechanismID;
        private Boolean _existInEncryptingMechanism;
        private EnumSymKeyTypeEncryption _typeMechEncryption;
        private EnumSymKeyEncrMechanismType _encrMechanismType;
        private String _nameSecurityObject;
        private String _password;
        private String _confirmPassword;
        private String _objectForOpeningSymmetricKey;
        private EnumSymKeyEncrMechanismType _typeMechanismDecryption;
        private String _passwordForOpeningSymmetricKey;

        #endregion
        
        #region Constructor

        /// <summary>
        /// Only the first seven fields are set here, so ObjectForOpeningSymmetricKey and
        /// PasswordForOpeningSymmetricKey start as null, not empty, and TypeMechanismDecryption
        /// starts at the enum's zero value.
        /// </summary>
        public SymmetricKeyEncryptingMechanismStruct()
        {
            this._EncryptingMechanismID = Guid.NewGuid();
            this._existInEncryptingMechanism = false;
            this._typeMechEncryption = EnumSymKeyTypeEncryption.ESKS;
            this._encrMechanismType = EnumSymKeyEncrMechanismType.SymmetricKey;
            this._nameSecurityObject = String.Empty;
            this._password = String.Empty;
            this._confirmPassword = String.Empty;
        }

        #endregion

        #region Properties

        public EnumSymKeyTypeEncryption TypeMechEncryption
        {
            set { this._typeMechEncryption = value; }
            get { return this._typeMechEncryption; }
        }

        public String NameSecurityObject
        {
            set { this._nameSecurityObject = value; }
            get { return this._nameSecurityObject; }
        }

        public String Password
        {
            set { this._password = value; }
            get { return this._password; }
        }

        public String ConfirmPassword
        {
            set { this._confirmPassword = value; }
            get { return this._confirmPassword; }
        }

        /// <summary>
        /// Display text only, recomputed on each read from the current TypeMechEncryption through
        /// DoeUtils.
        /// </summary>
        public String TypeMechEncryptionString
        {
            get
            {
                return DoeUtils.GetGlobalizedName(this._typeMechEncryption);
            }
        }

        /// <summary>
        /// Display value for the mechanism's object: for ESKP or ESKM the fixed mask "********" is
        /// returned instead of NameSecurityObject, so the stored text is never shown for those
        /// kinds; other kinds return the name as is.
        /// </summary>
        public String ValueObjectMechEncryption
        {
            get
            {
                if (this._typeMechEncryption == EnumSymKeyTypeEncryption.ESKP
                    || this._typeMechEncryption == EnumSymKeyTypeEncryption.ESKM)
                {
                    return "********";
                }
                return this.NameSecurityObject;
                
            }
        }

        public EnumSymKeyEncrMechanismType EncrMechanismType
        {
            set { this._encrMechanismType = value; }

            get { return this._encrMechanismType; }
        }

        public Boolean ExistInEncryptingMechanism
        {
            set { this._existInEncryptingMechanism = value; }

            get { return this._existInEncryptingMechanism; }
        }

        /// <summary>
        /// Unlike the fields set in the constructor, this and PasswordForOpeningSymmetricKey read
        /// as null until assigned.
        /// </summary>
        public String ObjectForOpeningSymmetricKey
        {
            set { this._objectForOpeningSymmetricKey = value; }
            get { return this._objectForOpeningSymmetricKey; }
        }

        public EnumSymKeyEncrMechanismType TypeMechanismDecryption
        {
            set { this._typeMechanismDecryption = value; }
            get { return this._typeMechanismDecryption; }
        }

        public String PasswordForOpeningSymmetricKey
        {
            set { this._passwordForOpeningSymmetricKey = value; }
            get { return this._passwordForOpeningSymmetricKey; }
        }

        public Guid EncryptingMechanismID
        {
            set { this._EncryptingMechanismID = value; }
            get { return this._EncryptingMechanismID; }
        }

        #endregion
    }
}
