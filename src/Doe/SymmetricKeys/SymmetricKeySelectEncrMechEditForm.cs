/*
 * A modal dialog for choosing how a symmetric key is encrypted: by asymmetric key, certificate,
 * symmetric key or password. It works by editing a SymmetricKeySelectEncrMechProperties object in
 * a property grid. Each constructor stores the action type, builds the layout, sets localized
 * captions and binds a new properties object to the grid. The caller reads the choice through
 * EncrMechProperties. OK runs PressOk, which checks that the chosen mechanism has its data, and
 * for Alter also the mechanism that opens the key. If the checks pass, it closes with
 * DialogResult.OK; if not, it shows a message and keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;


namespace Quest.Toad.SqlServer.Doe.SymmetricKeys
{
    /// <summary>
    /// Selecting enciphering property dialog.
    /// </summary>
    public class SymmetricKeySelectEncrMechEditForm : BaseFormModal
    {
        #region Private members

        private IContainer components;

        private BasePropertyGrid propGridEncryptingMechanism;

        private DevExpress.XtraEditors.PanelControl pnlEncryptingMechanism;

        private DevExpress.XtraEditors.SimpleButton btnOk;

        private DevExpress.XtraEditors.SimpleButton btnCancel;

        /// <summary>
        /// Selects the validation rules in PressOk: Create needs a matching password confirmation,
        /// and Alter adds a check of the mechanism used to open the key.
        /// </summary>
        private EnumActionType _actionType;
    
        /// <summary>
        /// The object the grid edits; PressOk reads the user's choices from it, and
        /// EncrMechProperties returns this same instance.
        /// </summary>
        private SymmetricKeySelectEncrMechProperties _encrMechProperties;
        #endregion

        /// <summary>
        /// Release used resources.
        /// </summary>
        /// <param name="disposing">value is true if managed resoursec must be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not when the finalizer
            // runs.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymmetricKeySelectEncrMechEditForm));
            this.propGridEncryptingMechanism = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.pnlEncryptingMechanism = new DevExpress.XtraEditors.PanelControl();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlEncryptingMechanism)).BeginInit();
            this.pnlEncryptingMechanism.SuspendLayout();
            this.SuspendLayout();
            // 
            // propGridEncryptingMechanism
            // 
            resources.ApplyResources(this.propGridEncryptingMechanism, "propGridEncryptingMechanism");
            this.helpTopicProvider.SetHelpFile(this.propGridEncryptingMechanism, "");
            this.helpTopicProvider.SetHelpTopic(this.propGridEncryptingMechanism, "");
            this.propGridEncryptingMechanism.Name = "propGridEncryptingMechanism";
            this.propGridEncryptingMechanism.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.propGridEncryptingMechanism, null);
            // 
            // pnlEncryptingMechanism
            // 
            resources.ApplyResources(this.pnlEncryptingMechanism, "pnlEncryptingMechanism");
            this.pnlEncryptingMechanism.Controls.Add(this.propGridEncryptingMechanism);
            this.helpTopicProvider.SetHelpFile(this.pnlEncryptingMechanism, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlEncryptingMechanism, "");
            this.pnlEncryptingMechanism.Name = "pnlEncryptingMechanism";
            this.toolTip.SetSuperTip(this.pnlEncryptingMechanism, null);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.helpTopicProvider.SetHelpFile(this.btnOk, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOk, "");
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // SymmetricKeySelectEncrMechEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.pnlEncryptingMechanism);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SymmetricKeySelectEncrMechEditForm";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.pnlEncryptingMechanism)).EndInit();
            this.pnlEncryptingMechanism.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    
        #endregion /Windows Forms Designer generated code

        /// <summary>
        /// Creates an instance of SymmetricKeySelectEncrMechEditForm class.
        /// </summary>
        public SymmetricKeySelectEncrMechEditForm(Quest.Toad.Trl.ITrl trl, string databaseName, EnumActionType actionType)
        {
            _actionType = actionType;
            InitializeComponent();
            // These assignments run after InitializeComponent, so the localized captions replace
            // the texts applied from resources; the Cancel button is captioned "Close".
            Text = Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism");
            btnCancel.Text = Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Close");
            btnOk.Text = Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "&OK");
            // Created after InitializeComponent so that the grid exists when the object is bound
            // on the next line.
            _encrMechProperties = new SymmetricKeySelectEncrMechProperties(trl, databaseName, actionType);
            propGridEncryptingMechanism.SelectedObject = EncrMechProperties;
        }

        /// <summary>
        /// Same steps as the other constructor, except that the properties object starts with the
        /// given mechanism type.
        /// </summary>
        public SymmetricKeySelectEncrMechEditForm(Quest.Toad.Trl.ITrl trl, string databaseName, EnumSymKeyEncrMechanismType encrMechanism, EnumActionType actionType)
        {
            _actionType = actionType;
            InitializeComponent();
            Text = Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism");
            btnCancel.Text = Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Close");
            btnOk.Text = Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "&OK");
            _encrMechProperties = new SymmetricKeySelectEncrMechProperties(trl, databaseName, encrMechanism, actionType);
            propGridEncryptingMechanism.SelectedObject = EncrMechProperties;
        }
        #region Public members

        public SymmetricKeySelectEncrMechProperties EncrMechProperties
        {
            get
            {
                return _encrMechProperties;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            PressOk();
        }

        /// <summary>
        /// Validates the selection and closes only when it is complete; every failure path shows
        /// one message and returns with the dialog still open.
        /// </summary>
        private void PressOk()
        {
            // Starts true and is only ever cleared, so a mechanism type not matched by any case
            // passes this check.
            bool isFullMechData = true;
            switch (_encrMechProperties.TypeEncrMechanism)
            {
                case EnumSymKeyEncrMechanismType.AsymmetricKey:
                    // A null selection here means the user has not picked a key or certificate for
                    // the chosen type.
                    if (_encrMechProperties.AsymmetricKeysBrowsable == null)
                    {
                        isFullMechData = false;
                    }
                    break;
                case EnumSymKeyEncrMechanismType.Certificate:
                    if (_encrMechProperties.CertificatesBrowsable == null)
                    {
                        isFullMechData = false;
                    }
                    break;
                case EnumSymKeyEncrMechanismType.SymmetricKey:
                    if (_encrMechProperties.SymmetricKeysBrowsable == null)
                    {
                        isFullMechData = false;
                    }
                    break;
                case EnumSymKeyEncrMechanismType.Password:
                    // On Create both fields must be non-empty and compare equal with
                    // String.Compare, which is case-sensitive ("abc" against "ABC" fails); for
                    // other action types only Password must be non-empty and the confirmation is
                    // ignored.
                    if (_actionType == EnumActionType.Create)
                    {                       
                        if (!String.IsNullOrEmpty(_encrMechProperties.Password) &&
                            !String.IsNullOrEmpty(_encrMechProperties.ConfirmPassword))
                        {
                            if (String.Compare(_encrMechProperties.Password, _encrMechProperties.ConfirmPassword) != 0)
                            {
                                isFullMechData = false;
                            }
                        }
                        else
                        {
                            isFullMechData = false;
                        }
                    }
                    else if (String.IsNullOrEmpty(_encrMechProperties.Password))
                    {
                        isFullMechData = false;
                    }
                    break;
            }

            //Is it necessary to check types of mechanism for decription
            if (_actionType == EnumActionType.Alter)
            {
                bool isTypeForDecryptionOK = true;
                switch (_encrMechProperties.TypeForDecryptionEncrMechanism)
                {
                    case EnumSymKeyEncrMechanismType.AsymmetricKey:
                        if (_encrMechProperties.AsymmetricKeysBrowsableDec == null)
                        {
                            isTypeForDecryptionOK = false;
                        }
                        break;
                    case EnumSymKeyEncrMechanismType.Certificate:
                        if (_encrMechProperties.CertificatesBrowsableDec == null)
                        {
                            isTypeForDecryptionOK = false;
                        }
                        break;
                    case EnumSymKeyEncrMechanismType.SymmetricKey:
                        if (_encrMechProperties.SymmetricKeysBrowsableDec == null)
                        {
                            isTypeForDecryptionOK = false;
                        }
                        break;
                    case EnumSymKeyEncrMechanismType.Password:
                        if (String.IsNullOrEmpty(_encrMechProperties.PasswordForDecryptionEncrMechanism))
                        {
                            isTypeForDecryptionOK = false;
                        }
                        break;
                }

                // For the Password type, an empty password is the only way to fail, so the inner
                // test always holds and the empty-password message is shown; other types get the
                // generic "not full" message.
                if (!isTypeForDecryptionOK)
                {
                    if (_encrMechProperties.TypeForDecryptionEncrMechanism == EnumSymKeyEncrMechanismType.Password)
                    {
                        if (String.IsNullOrEmpty(_encrMechProperties.PasswordForDecryptionEncrMechanism))
                        {
                            ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism"),
                                Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Invalid Password. Password for opening symmetric key is empty."));
                            return;
                        }
                    }
                    else
                    {
                        ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism"),
                            Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Data for opening symmetric key not full."));
                    }
                    // Returns without closing, whichever message was shown.
                    return;
                }
            }
            
            // Reached only when the action is not Alter or the opening mechanism passed its check.
            if (isFullMechData)
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                // Failing data is reported by mechanism type: password problems get a specific
                // message, and every other type gets the generic one.
                if (_encrMechProperties.TypeEncrMechanism == EnumSymKeyEncrMechanismType.Password)
                {
                    // Works out the reason again from the fields. If either one is set but they
                    // differ (for example "a" against an empty confirmation), the mismatch message
                    // is shown; if both are empty, the empty-password message is shown.
                    if (!String.IsNullOrEmpty(_encrMechProperties.Password) ||
                        !String.IsNullOrEmpty(_encrMechProperties.ConfirmPassword))
                    {
                        if (String.Compare(_encrMechProperties.Password, _encrMechProperties.ConfirmPassword) != 0)
                        {
                            ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism"),
                                Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Password and confirm password do not match."));
                            return;
                        }                       
                    }
                    else
                    {
                        ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism"),
                            Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Invalid Password. Password is empty."));
                        return;
                    }
                }
                else
                {
                    ConfirmationForm.Show(ConfirmationButtons.OK, Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "Encrypting Mechanism"),
                        Global.GetString(typeof(SymmetricKeySelectEncrMechEditForm), "The mechanism of enciphering not full."));
                }
            }
        }

        #endregion /Public members
    }
}
