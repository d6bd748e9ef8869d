/*
 * Edits the general page of a login. It has a name field with a lookup button, an
 * authentication-type combo, a property grid bound to the login properties and a
 * mapped-credentials list. ActivateControl must be called once the properties exist, because it
 * stores the Trl and action type that FillComboBoxAuthTypes, the combo handler and the lookup
 * button read later. Name text edits are forwarded to NameChanged subscribers. A chosen
 * authentication type is written back to the properties, and then the grid is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    public class LoginGeneralControl : BaseControl
    {
        /// <summary>
        /// Handlers live in the component's Events list under nameChangeEvent. That key is created
        /// by a field initializer, which runs before the constructor body, so it exists before any
        /// subscription.
        /// </summary>
        public event EventHandler NameChanged
        {
            add { Events.AddHandler(nameChangeEvent, value); }
            remove { Events.RemoveHandler(nameChangeEvent, value); }
        }

        private readonly object nameChangeEvent = new object();

        private LoginPropertiesBase _loginProperties;
        /// <summary>
        /// Receives the control returned through the out parameter of DOEHeaderControl.Add in
        /// MyInit, and is exposed through MissingNameExceptionPlace.
        /// </summary>
        private Control _MissingNameExceptionPlace;
        public Control MissingNameExceptionPlace
        {
            get { return _MissingNameExceptionPlace; }
        }

        private ITrl _trl;

        private EnumActionType _actionType = EnumActionType.Create;
        private IContainer components;
        private DevExpress.XtraEditors.SimpleButton lookupLoginButton;
        private BasePropertyGrid lpg;
        private DevExpress.XtraEditors.PanelControl pnlGeneralControl;
        private MappedCredentialsControl mappedCredentials;
        private HeaderControl DOEHeaderControl;
        private TextBoxAndButtonControl textBoxAndButtonControl1;
        private Toad.Doe.Components.TrlComboBoxEditWithImages cmbAuthType;
        private NJFLib.Controls.CollapsibleSplitter collapsibleSplitterLoginMappedCred;

        public LoginGeneralControl()
        {
            InitializeComponent();

            MyInit();
        }

        /// <summary>
        /// Must run after InitializeComponent, because it wires and adds textBoxAndButtonControl1,
        /// which exists only once the designer code has created it. The inner button press opens
        /// the same lookup as lookupLoginButton.
        /// </summary>
        private void MyInit()
        {
            textBoxAndButtonControl1.ButtonPressedEvent += lookupLoginButton_Click;
            textBoxAndButtonControl1.TextChanged += textBoxAndButtonControl1_TextChanged;
            DOEHeaderControl.Add(Global.GetString(typeof(LoginGeneralControl), "&Name:"), textBoxAndButtonControl1, out _MissingNameExceptionPlace);
        }

        private void textBoxAndButtonControl1_TextChanged(object sender, EventArgs e)
        {
            // Re-raises the text box event with its original sender. The delegate is read at raise
            // time, so a null result means there are no subscribers and nothing is called.
            var eventHandler = (EventHandler) Events[nameChangeEvent];
            if (eventHandler != null)
                eventHandler(sender, e);
        }

        /// <summary>
        /// For non-Azure logins the argument must be a LoginProperties, since it is cast for
        /// credentials and the authentication type; any other subtype makes the cast throw.
        /// </summary>
        public void ActivateControl(LoginPropertiesBase loginProperties)
        {
            _loginProperties = loginProperties;
            _trl = loginProperties.Trl;
            _actionType = loginProperties.ActionType;

            LoginName = loginProperties.LoginName;
            lpg.SelectedObject = loginProperties;

            // Azure logins stop here, with no lookup button, auth-type combo or mapped
            // credentials, so the combo is never added to the header.
            if (loginProperties.IsAzure)
            {
                textBoxAndButtonControl1.HideButton();
                cmbAuthType.Visible = false;
                lookupLoginButton.Visible = false;
                mappedCredentials.Hide();
                collapsibleSplitterLoginMappedCred.Visible = false;
                return;
            }
            
            DOEHeaderControl.Add(Global.GetString(typeof(LoginGeneralControl), "&Auth Type:"), cmbAuthType);

            if (_trl.Connection.Version.Major < 10) // mapped credentials need server version 10 or later
            {
                mappedCredentials.Hide();
                collapsibleSplitterLoginMappedCred.Visible = false;
            }
            else
            {
                mappedCredentials.Initialization(((LoginProperties)loginProperties).ListCredentials); // initialize the checklist for the mapped credentials
            }

            if (_actionType == EnumActionType.View)
            {
                textBoxAndButtonControl1.HideButton();
                textBoxAndButtonControl1.IsTextReadOnly = true;
                cmbAuthType.Properties.ReadOnly = true;
            }
            else if (_actionType == EnumActionType.Create)
            {
                // In Create mode the combo first selects the advanced type found while filling,
                // but the assignment at the end of this method then replaces that selection with
                // the properties' AuthenticationType.
                cmbAuthType.SelectedTrl = FillComboBoxAuthTypes();
            }
            else if (_actionType == EnumActionType.CreateLike)
            {
                // CreateLike only fills the list and takes its selection from the copied
                // properties below. View mode never fills the list, so the combo holds only the
                // single selected value.
                FillComboBoxAuthTypes();
            }

            var authenticationType = ((LoginProperties)loginProperties).AuthenticationType;
            // A new VirtualChildTrl is built for the stored type, and its Tag carries the enum
            // value that cmbAuthType_TextChanged reads back.
            cmbAuthType.SelectedTrl = new VirtualChildTrl(_trl.Connection, authenticationType.GlobalizedName(), authenticationType.IconIndex(), authenticationType);
        }

        /// <summary>
        /// Lists each EnumAuthenticationType value whose version attribute has a major number no
        /// higher than the server's; for example, a type requiring 11 is left out on a version 10
        /// server. Returns the last advanced-marked value, or null when none is marked or _trl is
        /// unset. The advanced check ignores the version filter, so the returned item may be absent
        /// from the list.
        /// </summary>
        private VirtualChildTrl FillComboBoxAuthTypes()
        {
            VirtualChildTrl selectEl = null;

            if (_trl == null) return selectEl;
            var trlCollection = new TrlCollection();

            foreach (EnumAuthenticationType type in Enum.GetValues(typeof(EnumAuthenticationType)))
            {
                if (AttributesUtils.IsAdvancedElement(type))
                    selectEl = new VirtualChildTrl(_trl.Connection, type.GlobalizedName(), type.IconIndex(), type);

                if (_trl.Connection.Version.Major >= DoeUtils.GetMajorVersion(AttributesUtils.GetDbVersionAttr(type)))
                    trlCollection.Add(new VirtualChildTrl(_trl.Connection, type.GlobalizedName(), type.IconIndex(), type));
            }

            var authTypeList = new VirtualListTrl(_trl.Connection) { Trls = trlCollection };

            if (_actionType != EnumActionType.View)
                cmbAuthType.Trl = authTypeList;

            return selectEl;
        }


        private void cmbAuthType_TextChanged(object sender, EventArgs e)
        {
            var cmb = (Toad.Doe.Components.TrlComboBoxEditWithImages)sender;
            // The selected item must be a TrlComboBoxRepositoryItem holding a VirtualChildTrl
            // whose Tag is an EnumAuthenticationType; otherwise a cast throws.
            var vchTrl = (VirtualChildTrl)((Toad.Doe.Components.TrlComboBoxRepositoryItem)cmb.SelectedItem).Trl;
            EnumAuthenticationType enumAuthenticationType = (EnumAuthenticationType)vchTrl.Tag;
            ((LoginProperties)_loginProperties).AuthenticationType = enumAuthenticationType;
            // Redraws the grid so it shows the properties after the new authentication type is
            // written.
            lpg.Refresh();
        }

        public void SetFocus()
        {
            textBoxAndButtonControl1.Focus();
        }

        #region Properties

        public string LoginName
        {
            get { return textBoxAndButtonControl1.TextValue; }
            set { textBoxAndButtonControl1.TextValue = value; }
        }

        #endregion

        public BasePropertyGrid Lpg
        {
            get { return lpg; }
        }

        private void lookupLoginButton_Click(object sender, EventArgs e)
        {
            string login = string.Empty;
            // RunDialog gets the connection, this control's window handle and the current name. A
            // null or empty result leaves LoginName unchanged.
            login = Utils.ADPicker.ADPicker.RunDialog(_loginProperties.Trl.Connection, Handle, LoginName);
            if (!string.IsNullOrEmpty(login))
                LoginName = login;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);

        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginGeneralControl));
            this.lookupLoginButton = new DevExpress.XtraEditors.SimpleButton();
            this.lpg = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.pnlGeneralControl = new DevExpress.XtraEditors.PanelControl();
            this.collapsibleSplitterLoginMappedCred = new NJFLib.Controls.CollapsibleSplitter();
            this.mappedCredentials = new Quest.Toad.SqlServer.Doe.Logins.MappedCredentialsControl();
            this.DOEHeaderControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.textBoxAndButtonControl1 = new Quest.Toad.SqlServer.Doe.Common.Controls.TextBoxAndButtonControl();
            this.cmbAuthType = new Quest.Toad.Doe.Components.TrlComboBoxEditWithImages();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneralControl)).BeginInit();
            this.pnlGeneralControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbAuthType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lookupLoginButton
            // 
            resources.ApplyResources(this.lookupLoginButton, "lookupLoginButton");
            this.helpTopicProvider.SetHelpFile(this.lookupLoginButton, "");
            this.helpTopicProvider.SetHelpTopic(this.lookupLoginButton, "");
            this.lookupLoginButton.Name = "lookupLoginButton";
            this.lookupLoginButton.Click += new System.EventHandler(this.lookupLoginButton_Click);
            // 
            // lpg
            // 
            this.lpg.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lpg, "lpg");
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.MinimumSize = new System.Drawing.Size(200, 150);
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            this.lpg.ToolbarVisibleWithoutFail = false;
            // 
            // pnlGeneralControl
            // 
            this.pnlGeneralControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlGeneralControl.Controls.Add(this.lpg);
            this.pnlGeneralControl.Controls.Add(this.collapsibleSplitterLoginMappedCred);
            this.pnlGeneralControl.Controls.Add(this.mappedCredentials);
            resources.ApplyResources(this.pnlGeneralControl, "pnlGeneralControl");
            this.helpTopicProvider.SetHelpFile(this.pnlGeneralControl, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlGeneralControl, "");
            this.pnlGeneralControl.Name = "pnlGeneralControl";
            // 
            // collapsibleSplitterLoginMappedCred
            // 
            this.collapsibleSplitterLoginMappedCred.AnimationDelay = 20;
            this.collapsibleSplitterLoginMappedCred.AnimationStep = 20;
            this.collapsibleSplitterLoginMappedCred.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitterLoginMappedCred.ControlToHide = null;
            resources.ApplyResources(this.collapsibleSplitterLoginMappedCred, "collapsibleSplitterLoginMappedCred");
            this.collapsibleSplitterLoginMappedCred.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitterLoginMappedCred, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitterLoginMappedCred, "");
            this.collapsibleSplitterLoginMappedCred.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitterLoginMappedCred.Name = "collapsibleSplitterLoginMappedCred";
            this.collapsibleSplitterLoginMappedCred.TabStop = false;
            this.collapsibleSplitterLoginMappedCred.UseAnimations = false;
            this.collapsibleSplitterLoginMappedCred.VisualStyle = NJFLib.Controls.VisualStyles.Default;
            // 
            // mappedCredentials
            // 
            this.mappedCredentials.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("mappedCredentials.Appearance.BackColor")));
            this.mappedCredentials.Appearance.Options.UseBackColor = true;
            this.mappedCredentials.Credentials = null;
            resources.ApplyResources(this.mappedCredentials, "mappedCredentials");
            this.helpTopicProvider.SetHelpFile(this.mappedCredentials, "");
            this.helpTopicProvider.SetHelpTopic(this.mappedCredentials, "");
            this.mappedCredentials.MinimumSize = new System.Drawing.Size(200, 150);
            this.mappedCredentials.Name = "mappedCredentials";
            // 
            // DOEHeaderControl
            // 
            resources.ApplyResources(this.DOEHeaderControl, "DOEHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.DOEHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.DOEHeaderControl, "");
            this.DOEHeaderControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.DOEHeaderControl.Name = "DOEHeaderControl";
            // 
            // textBoxAndButtonControl1
            // 
            this.textBoxAndButtonControl1.CanGiveFocus = false;
            this.textBoxAndButtonControl1.ControlToFocus = null;
            this.helpTopicProvider.SetHelpFile(this.textBoxAndButtonControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.textBoxAndButtonControl1, "");
            this.textBoxAndButtonControl1.IsTextReadOnly = false;
            resources.ApplyResources(this.textBoxAndButtonControl1, "textBoxAndButtonControl1");
            this.textBoxAndButtonControl1.Name = "textBoxAndButtonControl1";
            this.textBoxAndButtonControl1.TextValue = "";
            // 
            // cmbAuthType
            // 
            this.cmbAuthType.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Localized;
            this.helpTopicProvider.SetHelpFile(this.cmbAuthType, "");
            this.helpTopicProvider.SetHelpTopic(this.cmbAuthType, "");
            this.cmbAuthType.IsPreExistedSelect = true;
            this.cmbAuthType.LocalFilterinfo = null;
            resources.ApplyResources(this.cmbAuthType, "cmbAuthType");
            this.cmbAuthType.Name = "cmbAuthType";
            this.cmbAuthType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cmbAuthType.Properties.Buttons"))))});
            this.cmbAuthType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbAuthType.ShowRestrict = true;
            this.cmbAuthType.TextChanged += new System.EventHandler(this.cmbAuthType_TextChanged);
            // 
            // LoginGeneralControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("LoginGeneralControl.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbAuthType);
            this.Controls.Add(this.pnlGeneralControl);
            this.Controls.Add(this.textBoxAndButtonControl1);
            this.Controls.Add(this.DOEHeaderControl);
            this.Controls.Add(this.lookupLoginButton);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "LoginGeneralControl";
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneralControl)).EndInit();
            this.pnlGeneralControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cmbAuthType.Properties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
