/*
 * Builds an edit panel with a name text box and an identity field with a browse button, laid out
 * under a header control. The host reads and writes the two values through NameCredential and
 * Identity. It listens to NameChange for edits of the name text and to Browseidentity for presses
 * of the browse button. The MissingNameExceptionPlace and MissingIdentityExceptionPlace properties
 * give the control to focus when a value is missing. ActivateControl loads existing values and
 * disables the name box. The constructor must run InitializeComponent before MyInit, because
 * MyInit wires and registers controls that InitializeComponent creates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using DevExpress.XtraEditors;



namespace Quest.Toad.SqlServer.Doe.Credentials
{
    /// <summary>
    /// Control shows BrowserEdit
    /// </summary>
    public sealed class CredentialsEditControl : BaseControl
    {
        #region Events

        /// <summary>
        /// Browse identity.
        /// </summary>
        public event EventHandler Browseidentity
        {
            [System.Diagnostics.DebuggerStepThrough]
            add { base.Events.AddHandler(browseidentityEvent, value); }
            [System.Diagnostics.DebuggerStepThrough]
            remove { base.Events.RemoveHandler(browseidentityEvent, value); }
        }
        /// <summary>
        /// Key under which Browseidentity handlers are stored in the base Events list; Browse_Click
        /// looks the handlers up with the same object.
        /// </summary>
        private static readonly object browseidentityEvent = new object();

        /// <summary>
        /// Name Changed.
        /// </summary>
        public event EventHandler NameChange
        {
            [System.Diagnostics.DebuggerStepThrough]
            add { base.Events.AddHandler(nameChangeEvent, value); }
            [System.Diagnostics.DebuggerStepThrough]
            remove { base.Events.RemoveHandler(nameChangeEvent, value); }
        }
        /// <summary>
        /// Key for NameChange handlers in the base Events list, read by
        /// CredentialTextEdit_TextChanged.
        /// </summary>
        private static readonly object nameChangeEvent = new object();
        #endregion

        #region Properties

        /// <summary>
        /// Indicates object which can be focused when exception is thrown based on the MissingException (read-only)
        /// </summary>
        public Control MissingNameExceptionPlace
        {
            get
            {
                return _MissingNameExceptionPlace;
            }
        }

        /// <summary>
        /// Indicates object which can be focused when exception is thrown based on the MissingException (read-only)
        /// </summary>
        public Control MissingIdentityExceptionPlace
        {
            get
            {
                return _MissingIdentityExceptionPlace;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CredentialsEditControl()
        {
            InitializeComponent();
            MyInit();
        }

        /// <summary>
        /// General initialization
        /// constructor
        /// </summary>
        private void MyInit()
        {
            // Keeps this control's minimum size in step with the header's, so the header's minimal
            // size is never cut by a smaller host layout.
            DOEHeaderControl.MinimalSizeChanged += new System.EventHandler(this.DOEHeaderControl_MinimalSizeChanged);
            this.textBoxAndButtonControl1.ButtonPressedEvent += new System.EventHandler(this.Browse_Click);

            // Each Add pairs a localized label text with its editor and returns, through the out
            // parameter, the control exposed by the matching MissingExceptionPlace property.
            DOEHeaderControl.Add(Global.GetString(typeof(CredentialsEditControl), "&Name:"),
                                this.CredentialTextEdit, out this._MissingNameExceptionPlace);

            DOEHeaderControl.Add(Global.GetString(typeof(CredentialsEditControl), "&Identity:"),
                                this.textBoxAndButtonControl1, out this._MissingIdentityExceptionPlace);
        }

        private void DOEHeaderControl_MinimalSizeChanged(object sender, System.EventArgs e)
        {
            this.MinimumSize = ((Control)sender).MinimumSize;
        }

        /// <summary>
        /// Forwards the browse button press to Browseidentity subscribers with the button's sender
        /// and arguments; nothing happens when none are attached.
        /// </summary>
        private void Browse_Click(object sender, EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[browseidentityEvent];
            if (eh != null) eh(sender, e);
        }
        #endregion

         #region Public services

        public string NameCredential
        {

            get
            {
                return CredentialTextEdit.Text;
            }
            set
            {
                // The editor is written only when the text differs, since a write of new text
                // raises TextChanged and with it NameChange.
                if (this.CredentialTextEdit.Text != value)
                    this.CredentialTextEdit.Text = value;
            }
        }

        public string Identity
        {

            get
            {
                return this.textBoxAndButtonControl1.TextValue;
            }
            set
            {
               if (this.textBoxAndButtonControl1.TextValue != value) this.textBoxAndButtonControl1.TextValue = value;
            }
        }

        /// <summary>
        /// Focuses the name box and selects all of its text, so typing replaces the whole name.
        /// </summary>
        public void SetFocus()
        {
            CredentialTextEdit.Focus();
            CredentialTextEdit.SelectionStart = 0;
            CredentialTextEdit.SelectionLength = CredentialTextEdit.Text.Length;
        }

         #endregion

        #region Private services

        /// <summary>
        /// Hooked to the name editor's TextChanged in InitializeComponent; it relays every text
        /// change, including ones made through NameCredential, to NameChange subscribers.
        /// </summary>
        private void CredentialTextEdit_TextChanged(object sender, EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[nameChangeEvent];
            if (eh != null) eh(sender, e);
        }

        #endregion

        /// <summary>
        /// Object name handler (read-only)
        /// </summary>
        public DevExpress.XtraEditors.TextEdit ObjectNameTextEdit
        {
            get
            {
                return this.CredentialTextEdit;
            }
        }

        /// <summary>
        /// Loads existing values and then disables the name box, so after this call the user can
        /// change only the identity.
        /// </summary>
        public void ActivateControl(string namecredential, string identity)
        {
            this.NameCredential = namecredential;
            this.Identity = identity;

            this.ObjectNameEnable(false);
        }


        private void ObjectNameEnable(bool include)
        {
            this.CredentialTextEdit.Enabled = include;
 
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls and applies their layout and text from the resource file; the
        /// TextChanged hookup made here is what feeds NameChange.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsEditControl));
            this.labelCredentialName = new DevExpress.XtraEditors.LabelControl();
            this.CredentialTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.labelCredentialIdentity = new DevExpress.XtraEditors.LabelControl();
            this.DOEHeaderControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxAndButtonControl1 = new Quest.Toad.SqlServer.Doe.Common.Controls.TextBoxAndButtonControl();
            ((System.ComponentModel.ISupportInitialize)(this.CredentialTextEdit.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelCredentialName
            // 
            this.helpTopicProvider.SetHelpFile(this.labelCredentialName, "");
            this.helpTopicProvider.SetHelpTopic(this.labelCredentialName, "");
            resources.ApplyResources(this.labelCredentialName, "labelCredentialName");
            this.labelCredentialName.Name = "labelCredentialName";
            // 
            // CredentialTextEdit
            // 
            resources.ApplyResources(this.CredentialTextEdit, "CredentialTextEdit");
            this.helpTopicProvider.SetHelpFile(this.CredentialTextEdit, "");
            this.helpTopicProvider.SetHelpTopic(this.CredentialTextEdit, "");
            this.CredentialTextEdit.Name = "CredentialTextEdit";
            this.CredentialTextEdit.Properties.AutoHeight = ((bool)(resources.GetObject("CredentialTextEdit.Properties.AutoHeight")));
            this.CredentialTextEdit.TextChanged += new System.EventHandler(this.CredentialTextEdit_TextChanged);
            // 
            // labelCredentialIdentity
            // 
            this.helpTopicProvider.SetHelpFile(this.labelCredentialIdentity, "");
            this.helpTopicProvider.SetHelpTopic(this.labelCredentialIdentity, "");
            resources.ApplyResources(this.labelCredentialIdentity, "labelCredentialIdentity");
            this.labelCredentialIdentity.Name = "labelCredentialIdentity";
            // 
            // DOEHeaderControl
            // 
            resources.ApplyResources(this.DOEHeaderControl, "DOEHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.DOEHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.DOEHeaderControl, "");
            this.DOEHeaderControl.MinimumSize = new System.Drawing.Size(200, 26);
            this.DOEHeaderControl.Name = "DOEHeaderControl";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.textBoxAndButtonControl1);
            this.panel1.Controls.Add(this.CredentialTextEdit);
            this.panel1.Controls.Add(this.labelCredentialName);
            this.panel1.Controls.Add(this.labelCredentialIdentity);
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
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
            // CredentialsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.DOEHeaderControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "CredentialsEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.CredentialTextEdit.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Set by DOEHeaderControl.Add in MyInit and null before it runs.
        /// </summary>
        private Control _MissingNameExceptionPlace;
        private Control _MissingIdentityExceptionPlace;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl labelCredentialName;
        private DevExpress.XtraEditors.TextEdit CredentialTextEdit;
        private DevExpress.XtraEditors.LabelControl labelCredentialIdentity;
        private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl DOEHeaderControl;
        private System.Windows.Forms.Panel panel1;
        private Quest.Toad.SqlServer.Doe.Common.Controls.TextBoxAndButtonControl textBoxAndButtonControl1;

        #endregion

    }
}
