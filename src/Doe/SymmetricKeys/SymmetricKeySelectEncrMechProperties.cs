/*
 * Property-grid model for choosing how a symmetric key is encrypted, by symmetric key, asymmetric
 * key, certificate or password, and which mechanism opens the key first. Selecting a mechanism
 * type sets a field that CalculateVisible reads, so only the input matching that type is shown.
 * The setters for the two type properties, and for the asymmetric key and certificate chosen for
 * opening, raise OnPropertiesUpdated. The TrlEditor attributes name the hidden List* properties,
 * which build their lists from the connection of the ITrl given to the constructor. The second
 * constructor presets the mechanism and turns on UseModeDelete. That mode locks the encryption
 * type and hides ConfirmPassword.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.Toad.SqlServer.Trl.Certificates;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.SymmetricKeys
{
    public class SymmetricKeySelectEncrMechProperties : BaseGlobalizedObject
    {
        private EnumSymKeyEncrMechanismType _typeEncrMechanism;
        private EnumActionType _actionType;
        private Boolean _useModeDelete;
        private ITrl _trl;
        private String _databaseName;
        private ITrl _listSymmetricKeys;
        private ITrl _listCertificates;
        private ITrl _listAsymmetricKeys;
        private ITrl _listSymmetricKeysDec;
        private ITrl _listCertificatesDec;
        private ITrl _listAsymmetricKeysDec;
        /// <summary>
        /// Starts as an empty list and is replaced only through listSourceForEncrypting.
        /// </summary>
        private List<SymmetricKeyEncryptingMechanismStruct> _listSourceForEncrypting;
        private EnumSymKeyEncrMechanismType _typeForDecryptionEncrMechanism;
        private String _passwordForDecryptionEncrMechanism;
        private String _password;
        private String _confirmPassword;

        /// <summary>
        /// Leaves _typeEncrMechanism at the enum's default value. UseModeDelete is false, so the
        /// encryption type stays editable.
        /// </summary>
        public SymmetricKeySelectEncrMechProperties(ITrl trl,
            String databaseName, EnumActionType actionType)
        {
            _actionType = actionType;
            _useModeDelete = false;
            _trl = trl;
            _databaseName = databaseName;
            _password = String.Empty;
            _confirmPassword = String.Empty;
            _listSourceForEncrypting = new List<SymmetricKeyEncryptingMechanismStruct>();
            _passwordForDecryptionEncrMechanism = String.Empty;
        }

        /// <summary>
        /// Presets the encryption mechanism and turns on UseModeDelete. CalculateEditable then
        /// locks TypeEncrMechanism and CalculateVisible hides ConfirmPassword.
        /// </summary>
        public SymmetricKeySelectEncrMechProperties(ITrl trl,
            String databaseName, EnumSymKeyEncrMechanismType encrMechanism, EnumActionType actionType)
        {
            _actionType = actionType;
            _useModeDelete = true;
            _typeEncrMechanism = encrMechanism;
            _trl = trl;
            _databaseName = databaseName;
            _password = String.Empty;
            _confirmPassword = String.Empty;
            _listSourceForEncrypting = new List<SymmetricKeyEncryptingMechanismStruct>();
            _passwordForDecryptionEncrMechanism = String.Empty;
        }

        #region used in ALTER method open symkey for decryption
        
        /// <summary>
        /// The setter raises OnPropertiesUpdated. This value decides which of the decryption
        /// selectors CalculateVisible shows and whether CalculateEditable lets the decryption
        /// password be edited.
        /// </summary>
        [GlobalizedName("Source for opening")]
        [PropertyOrder(0)]
        [GlobalizedCategory("Open Symmetric Key")]
        public EnumSymKeyEncrMechanismType TypeForDecryptionEncrMechanism
        {
            get 
            {
                return _typeForDecryptionEncrMechanism;   
            }
            set 
            {
                _typeForDecryptionEncrMechanism = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// The setter raises no update, since neither CalculateVisible nor CalculateEditable reads
        /// this value.
        /// </summary>
        [GlobalizedName("Password")]
        [PropertyOrder(200)]
        [GlobalizedCategory("Open Symmetric Key")]
        [PasswordPropertyText(true)]
        public String PasswordForDecryptionEncrMechanism
        {
            get 
            {
                return _passwordForDecryptionEncrMechanism;
            } 
            set 
            {
                _passwordForDecryptionEncrMechanism = value;
            }
        }

        /// <summary>
        /// Unlike the asymmetric key and certificate selectors below, this setter raises no update,
        /// and CalculateEditable never checks this value.
        /// </summary>
        [PropertyOrder(30)]
        [TrlEditor("ListSymmetricKeys")]
        [GlobalizedCategory("Open Symmetric Key")]
        [GlobalizedName("Symmetric key")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl SymmetricKeysBrowsableDec
        {
            get
            {
                return _listSymmetricKeysDec;
            }
            set
            {
                _listSymmetricKeysDec = value;
            }
        }

        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [PropertyOrder(40)]
        [TrlEditor("ListAsymmetricKeys")]
        [GlobalizedCategory("Open Symmetric Key")]
        [GlobalizedName("Asymmetric key")]
        public ITrl AsymmetricKeysBrowsableDec
        {
            get
            {
                return _listAsymmetricKeysDec;
            }
            // Raises an update because CalculateEditable checks this for null when the decryption
            // type is AsymmetricKey.
            set
            {
                _listAsymmetricKeysDec = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [PropertyOrder(50)]
        [GlobalizedCategory("Open Symmetric Key")]
        [GlobalizedName("Certificates")]
        [TrlEditor("ListCertificates")]
        public ITrl CertificatesBrowsableDec
        {
            get
            {
                return _listCertificatesDec;
            }
            // Raises an update because CalculateEditable checks this for null when the decryption
            // type is Certificate.
            set
            {
                _listCertificatesDec = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }
        #endregion

        [PropertyOrder(55)]
        [GlobalizedName("Source for encryption")]
        [GlobalizedCategory("Options")]
        public EnumSymKeyEncrMechanismType TypeEncrMechanism
        {
            get { return _typeEncrMechanism; }
            // Changing this switches which of the four encryption inputs CalculateVisible shows.
            set
            {
                _typeEncrMechanism = value;
                OnPropertiesUpdated(this, new EventArgs());
            }
        }

        [TrlEditor("ListSymmetricKeys")]
        [PropertyOrder(60)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Symmetric key")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl SymmetricKeysBrowsable
        {
            // None of the encryption-side selectors or passwords raise an update;
            // CalculateEditable and CalculateVisible do not depend on their values.
            get { return _listSymmetricKeys; }
            set
            { _listSymmetricKeys = value; }
        }

        [PropertyOrder(70)]
        [TrlEditor("ListAsymmetricKeys")]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Asymmetric key")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl AsymmetricKeysBrowsable
        {
            get { return _listAsymmetricKeys; }
            set
            { _listAsymmetricKeys = value; }
        }

        [TrlEditor("ListCertificates")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [PropertyOrder(80)]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Certificates")]
        public ITrl CertificatesBrowsable
        {
            get { return _listCertificates; }
            set
            { _listCertificates = value; }
        }

        [GlobalizedCategory("Options")]
        [PasswordPropertyText(true)]
        [PropertyOrder(90)]
        [GlobalizedName("Password")]
        public String Password
        {
            get { return _password; }
            set
            { _password = value; }
        }

        [PropertyOrder(100)]
        [GlobalizedName("Confirm password")]
        [GlobalizedCategory("Options")]
        [PasswordPropertyText(true)]
        public String ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            { _confirmPassword = value; }
        }

        /// <summary>
        /// Hidden from the grid; TrlEditor("ListSymmetricKeys") uses it as the source list. Each
        /// read calls GetSymmetricKeyListTrl with the constructor's trl connection and database
        /// name, so trl must not be null.
        /// </summary>
        [Browsable(false)]
        public ITrl ListSymmetricKeys
        {
            get
            {
                return SymmetricKeyListTrl.GetSymmetricKeyListTrl(_trl.Connection, _databaseName);
            }
        }

        [Browsable(false)]
        public ITrl ListAsymmetricKeys
        {
            get
            {
                // Like ListSymmetricKeys, each read calls the list factory again with the same
                // connection and database name.
                return AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(_trl.Connection, _databaseName);
            }
        }

        [Browsable(false)]
        public ITrl ListCertificates
        {
            get
            {
                return CertificateListTrl.GetCertificateListTrl(_trl.Connection, _databaseName);
            }
        }

        [Browsable(false)]
        public List<Quest.Toad.SqlServer.Doe.SymmetricKeys.SymmetricKeyEncryptingMechanismStruct> listSourceForEncrypting
        {
            set { _listSourceForEncrypting = value; }
            get { return _listSourceForEncrypting; }
        }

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
        public bool UseModeDelete
        {
            get
            {
                return _useModeDelete;
            }
            set
            {
                _useModeDelete = value;
            }
        }

        #region BaseGlobalizedObject Members

        /// <summary>
        /// The decryption password is read-only only when the decryption type is Certificate with
        /// no certificate chosen, or AsymmetricKey with no key chosen. Example: Certificate with
        /// CertificatesBrowsableDec null makes it read-only, and choosing a certificate makes it
        /// editable again. TypeEncrMechanism is locked in delete mode, and every other property is
        /// always editable.
        /// </summary>
        protected override void CalculateEditable()
        {
            bool IsEncryptButtonEditable = true;
            switch (_typeForDecryptionEncrMechanism)
            {
                case EnumSymKeyEncrMechanismType.Certificate:
                    if (CertificatesBrowsableDec == null)
                    {
                        IsEncryptButtonEditable = false;
                    }
                    break;
                case EnumSymKeyEncrMechanismType.AsymmetricKey:
                    if (AsymmetricKeysBrowsableDec == null)
                    {
                        IsEncryptButtonEditable = false;
                    }
                    break;
                default:
                    break;
            }

            SetEditable("TypeEncrMechanism", !_useModeDelete);
            SetEditable("SymmetricKeysBrowsable", true);
            SetEditable("AsymmetricKeysBrowsable", true);
            SetEditable("CertificatesBrowsable", true);
            SetEditable("Password", true);
            SetEditable("ConfirmPassword", true);
            SetEditable("TypeForDecryptionEncrMechanism", true);
            SetEditable("PasswordForDecryptionEncrMechanism", IsEncryptButtonEditable);
            SetEditable("SymmetricKeysBrowsableDec", true);
            SetEditable("AsymmetricKeysBrowsableDec", true);
            SetEditable("CertificatesBrowsableDec", true);
        }

        /// <summary>
        /// At most one of the four encryption inputs is visible, the one matching
        /// _typeEncrMechanism. The decryption-side fields appear only when _actionType has the
        /// value 0, which is a separate check from the Alter test that shows
        /// TypeForDecryptionEncrMechanism.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("TypeEncrMechanism",true);
            SetVisible("SymmetricKeysBrowsable", _typeEncrMechanism == EnumSymKeyEncrMechanismType.SymmetricKey);
            SetVisible("AsymmetricKeysBrowsable", _typeEncrMechanism == EnumSymKeyEncrMechanismType.AsymmetricKey);
            SetVisible("CertificatesBrowsable", _typeEncrMechanism == EnumSymKeyEncrMechanismType.Certificate);
            SetVisible("Password", _typeEncrMechanism == EnumSymKeyEncrMechanismType.Password);
            // In delete mode ConfirmPassword stays hidden even when the type is Password.
            SetVisible("ConfirmPassword", !_useModeDelete ? _typeEncrMechanism == EnumSymKeyEncrMechanismType.Password : false);
            SetVisible("TypeForDecryptionEncrMechanism", _actionType == EnumActionType.Alter);
            // With _actionType 0, the decryption password shows for every decryption type except
            // SymmetricKey. Example: Certificate shows both the password and
            // CertificatesBrowsableDec, while SymmetricKey shows only SymmetricKeysBrowsableDec.
            SetVisible("PasswordForDecryptionEncrMechanism", _actionType == 0 ? _typeForDecryptionEncrMechanism != EnumSymKeyEncrMechanismType.SymmetricKey : false);
            SetVisible("SymmetricKeysBrowsableDec", _actionType == 0 ?
                            _typeForDecryptionEncrMechanism == EnumSymKeyEncrMechanismType.SymmetricKey : false);
            SetVisible("AsymmetricKeysBrowsableDec", _actionType == 0 ?
                            _typeForDecryptionEncrMechanism == EnumSymKeyEncrMechanismType.AsymmetricKey : false);
            SetVisible("CertificatesBrowsableDec", _actionType == 0 ?
                            _typeForDecryptionEncrMechanism == EnumSymKeyEncrMechanismType.Certificate : false);
        }

        #endregion
    }
}
