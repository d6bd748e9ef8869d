/*
 * Modal dialog that collects a login and password for the service startup account. Setting Login
 * or Password prefills the matching text box. The properties take the typed values only when the
 * user confirms with OK or with Enter in the password box, which also sets DialogResult to OK.
 * Cancelling or closing leaves DialogResult at Cancel and the properties at their earlier values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class ServiceStartupAccountAuthorizationForm : BaseFormModal
    {
        private System.ComponentModel.IContainer components = null;
        private LabelControl label;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private TextEdit textEditLogin;
        private TextEdit textEditPwd;
        private SimpleButton buttonOK;
        private SimpleButton buttonCancel;

        private string _login = string.Empty;
        private string _pwd = string.Empty;

        public ServiceStartupAccountAuthorizationForm()
        {
            InitializeComponent();
            this.CancelButton = buttonCancel;
            // Cancel is the default result, so any way of closing other than OkClose reports
            // Cancel.
            this.DialogResult = DialogResult.Cancel;
            textEditPwd.KeyDown += new KeyEventHandler(textEditPwd_KeyDown);
        }

        void textEditPwd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                OkClose();
            }
        }

        public string Login
        {
            set
            {
                _login = value;
                textEditLogin.Text = value;
            }
            get
            {
                return _login;
            }
        }

        public string Password
        {
            set
            {
                _pwd = value;
                textEditPwd.Text = value;
            }
            get
            {
                return _pwd;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            OkClose();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void OkClose()
        {
            _login = textEditLogin.Text;
            // Copies the typed values before closing so the caller can read them after the form
            // closes.
            _pwd = textEditPwd.Text;
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and texts come from the form's resource file, and the password box masks input
        /// with an asterisk.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceStartupAccountAuthorizationForm));
            this.label = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.textEditLogin = new DevExpress.XtraEditors.TextEdit();
            this.textEditPwd = new DevExpress.XtraEditors.TextEdit();
            this.buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.textEditLogin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditPwd.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Appearance.Options.UseTextOptions = true;
            this.label.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.label.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.label, "label");
            this.helpTopicProvider.SetHelpFile(this.label, resources.GetString("label.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.label, resources.GetString("label.HelpTopic"));
            this.label.Name = "label";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControl1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.helpTopicProvider.SetHelpFile(this.labelControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl1, "");
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Options.UseTextOptions = true;
            this.labelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControl2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.helpTopicProvider.SetHelpFile(this.labelControl2, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl2, "");
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            // 
            // textEditLogin
            // 
            resources.ApplyResources(this.textEditLogin, "textEditLogin");
            this.helpTopicProvider.SetHelpFile(this.textEditLogin, "");
            this.helpTopicProvider.SetHelpTopic(this.textEditLogin, "");
            this.textEditLogin.Name = "textEditLogin";
            // 
            // textEditPwd
            // 
            resources.ApplyResources(this.textEditPwd, "textEditPwd");
            this.helpTopicProvider.SetHelpFile(this.textEditPwd, "");
            this.helpTopicProvider.SetHelpTopic(this.textEditPwd, "");
            this.textEditPwd.Name = "textEditPwd";
            this.textEditPwd.Properties.PasswordChar = '*';
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.helpTopicProvider.SetHelpFile(this.buttonOK, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonOK, "");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.helpTopicProvider.SetHelpFile(this.buttonCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonCancel, "");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ServiceStartupAccountAuthorizationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textEditPwd);
            this.Controls.Add(this.textEditLogin);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.label);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ServiceStartupAccountAuthorizationForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.textEditLogin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditPwd.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
