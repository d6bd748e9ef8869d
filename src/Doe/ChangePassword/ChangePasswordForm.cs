/*
 * Lets the user change the password of a SQL Server login or application role. Initialize works
 * out which of the two the Trl is, sets a caption, and puts the same placeholder into both
 * password boxes and _originalPwd; change handlers are attached only after that. GetScript checks
 * the two boxes and builds an alter script through LoginProperties or RoleProperties, but only
 * when there are no errors and the password differs from _originalPwd. Execute sets
 * _showPasswordOpenly just for the duration of base.Execute, so any script made during that call
 * carries the password openly. The static idle handlers enable or hide the menu items that open
 * this form.
 */
namespace Quest.Toad.SqlServer.Doe.ChangePassword
{
    using System;
    using System.Windows.Forms;

    using DevExpress.XtraBars;
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Gui.Confirmations;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Controls;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Roles;
    using Quest.Toad.SqlServer.Doe.Logins;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using Quest.Toad.SqlServer.Trl.Logins;
    using Quest.Toad.SqlServer.Trl.Roles;

    /// <summary>
    /// ChangePasswordForm
    /// </summary>
    public class ChangePasswordForm : SqlServerDoeForm
    {
        private System.ComponentModel.IContainer components;
        private DoePageControl doePagePassword;
        private Panel panel0;
        private ObjectNameControl loginNameControl;
        private DevExpress.XtraEditors.TextEdit textEditPassword;
        private DevExpress.XtraEditors.TextEdit textEditConfirmPassword;
        private ErrorProvider errorProvider;
        private Control _errProvider1;
        private Control _errProvider2;

        /// <summary>
        /// Caption built in Initialize; ChangePasswordForLogin_TextChanged puts it back whenever
        /// Text is changed.
        /// </summary>
        private string _text = string.Empty;

        /// <summary>
        /// Set on the first user edit of either password box; after that, edits no longer clear the
        /// other box.
        /// </summary>
        private bool _passwordTouched = false;

        /// <summary>
        /// Stays true until the end of Initialize, so the text-changed handlers ignore any change
        /// made while the form is being set up.
        /// </summary>
        private bool _loadingIndicator = true;

        /// <summary>      
        /// The initial pwd, which tells the server what to expect.
        /// </summary>
        private readonly string _initialPwd = "**********";

        /// <summary>      
        /// The original pwd, which the controller doesn't track for us.
        /// </summary>
        private string _originalPwd = string.Empty;

        /// <summary>      
        /// we normally just display the get script, however, for the execute code path, we will show the actual password
        /// </summary>
        private bool _showPasswordOpenly = false;

        /// <summary>
        /// Cleared in Initialize for logins on an Azure connection; GetScript then treats an empty
        /// password as an error.
        /// </summary>
        private bool _allowBalnkPassword = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordForm"/> class.
        /// </summary>
        public ChangePasswordForm()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and owns the ErrorProvider, so
            // disposing it also frees that provider.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangePasswordForm));
            this.doePagePassword = new DoePageControl();
            this.panel0 = new Panel();
            this.textEditPassword = new DevExpress.XtraEditors.TextEdit();
            this.textEditConfirmPassword = new DevExpress.XtraEditors.TextEdit();
            this.loginNameControl = new ObjectNameControl();
            this.errorProvider = new ErrorProvider(this.components);
            this.doePagePassword.SuspendLayout();
            this.panel0.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditConfirmPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePagePassword
            // 
            this.doePagePassword.BackColor = System.Drawing.Color.FromArgb(247, 245, 241);
            this.doePagePassword.Controls.Add(this.panel0);
            this.doePagePassword.Controls.Add(this.loginNameControl);
            this.doePagePassword.Description = null;
            resources.ApplyResources(this.doePagePassword, "doePageChangePassword");
            this.helpTopicProvider.SetHelpFile(this.doePagePassword, "");
            this.helpTopicProvider.SetHelpTopic(this.doePagePassword, "");
            this.doePagePassword.ImageIndex = 44;
            this.doePagePassword.Name = "doePageChangePassword";
            this.doePagePassword.ShowLabel = false;
            this.doePagePassword.ShowPage = true;
            // 
            // panel0
            // 
            this.panel0.Controls.Add(this.textEditPassword);
            this.panel0.Controls.Add(this.textEditConfirmPassword);
            resources.ApplyResources(this.panel0, "panel0");
            this.helpTopicProvider.SetHelpFile(this.panel0, "");
            this.helpTopicProvider.SetHelpTopic(this.panel0, "");
            this.panel0.Name = "panel0";
            // 
            // textEditPassword
            // 
            resources.ApplyResources(this.textEditPassword, "textEditPassword");
            this.helpTopicProvider.SetHelpFile(this.textEditPassword, "");
            this.helpTopicProvider.SetHelpTopic(this.textEditPassword, "");
            this.textEditPassword.Name = "textEditPassword";
            this.textEditPassword.Properties.PasswordChar = '●';
            // 
            // textEditConfirmPassword
            // 
            resources.ApplyResources(this.textEditConfirmPassword, "textEditConfirmPassword");
            this.helpTopicProvider.SetHelpFile(this.textEditConfirmPassword, "");
            this.helpTopicProvider.SetHelpTopic(this.textEditConfirmPassword, "");
            this.textEditConfirmPassword.Name = "textEditConfirmPassword";
            this.textEditConfirmPassword.Properties.PasswordChar = '●';
            // 
            // loginNameControl
            // 
            this.loginNameControl.Appearance.Options.UseFont = true;
            this.loginNameControl.CanGiveFocus = false;
            this.loginNameControl.DatabaseName = "";
            resources.ApplyResources(this.loginNameControl, "loginNameControl");
            this.helpTopicProvider.SetHelpFile(this.loginNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.loginNameControl, "");
            this.loginNameControl.Name = "loginNameControl";
            this.loginNameControl.ObjectName = "";
            this.loginNameControl.SchemaName = "";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ChangePasswordForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.doePagePassword);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "ChangePasswordForm";
            this.Pages.AddRange(new DoePageControl[] { this.doePagePassword });
            this.ShowJobPage = false;
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePagePassword, 0);
            this.doePagePassword.ResumeLayout(false);
            this.panel0.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditConfirmPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // A login's name is read from Parser.Schema and its commands run in master; an
            // application role's name is read from Parser.DatabaseObject, and the database named
            // by Parser.Schema becomes the context.
            if (Trl is LoginTrl)
            {
                ContextDatabaseForAzure = "master";
                loginNameControl.ActivateControl(Trl.Parser.Schema, Trl, EnumActionType.Alter);
                _text = Global.GetString(typeof(ChangePasswordForm), "Change Password for Login '{0}'", Trl.Parser.Schema);
                // On Azure a blank login password is rejected in GetScript rather than confirmed
                // in Execute.
                if (SqlServer.Common.Utils.IsAzure(Trl.Connection))
                {
                    _allowBalnkPassword = false;
                }
            }
            else if (Trl is RoleTrl)
            {
                ContextDatabaseForAzure = Trl.Parser.Schema;
                loginNameControl.ActivateControl(Trl.Parser.DatabaseObject, Trl, EnumActionType.Alter);
                _text = Global.GetString(typeof(ChangePasswordForm), "Change Password for Application Role '{0}'", Trl.Parser.DatabaseObject);
            }
            else
            {
                // Any other kind of object closes the form.
                Close();
            }

            ScriptCashing = false;

            //Sets to pages to these
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");

            // Places both password boxes in the name control's header; the controls returned
            // through out are where GetScript shows the error icons.
            this.loginNameControl.AddControlToHeader(
                "New &Password:",
                textEditPassword,
                out this._errProvider1);
            this.loginNameControl.AddControlToHeader(
                "&Confirm:",
                textEditConfirmPassword,
                out this._errProvider2);
            
            Visible = true;
            Refresh();
            Opacity = 100;
            // Subscribed before Text is set, so from here on any attempt to change the caption is
            // reverted to _text.
            this.TextChanged += new System.EventHandler(ChangePasswordForLogin_TextChanged);

            Text = _text;

            // Both boxes and _originalPwd start out equal, so an untouched form fails neither
            // check and produces an empty script. For example, "**********" in all three gives no
            // error and no alter statement.
            this.textEditPassword.Text = this._initialPwd;
            this.textEditConfirmPassword.Text = this._initialPwd;
            this._originalPwd = this._initialPwd;

            // AFTER we've initialized so we know it is a new object
            this.textEditPassword.TextChanged += new EventHandler(this.textEditPassword_TextChanged);
            this.textEditConfirmPassword.TextChanged += new EventHandler(this.textEditConfirmPassword_TextChanged);

            // From this point on, text changes count as user edits.
            _loadingIndicator = false;
        }

        protected override bool LoadOrNotGroupExecutionPage()
        {
            return true;
        }

        private void textEditPassword_TextChanged(object sender, System.EventArgs e)
        {
            // The first user edit empties the confirm box, so the placeholder left there can't
            // match the new password. For example, typing "x" over the selected placeholder leaves
            // the confirm box empty, and GetScript reports a mismatch until it also holds "x". The
            // flag is set before the other box is cleared, so that clearing doesn't trigger the
            // opposite handler.
            if (!this._passwordTouched && !_loadingIndicator)
            {
                this._passwordTouched = true;
                this.textEditConfirmPassword.Text = string.Empty;
            }
        }

        private void textEditConfirmPassword_TextChanged(object sender, System.EventArgs e)
        {
            // Mirror of textEditPassword_TextChanged: the first user edit here empties the
            // password box instead.
            if (!this._passwordTouched && !_loadingIndicator)
            {
                this._passwordTouched = true;
                this.textEditPassword.Text = string.Empty;
            }
        }

        /// <summary>
        /// Prevents the form's Text property from having anything appended to it.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ChangePasswordForLogin_TextChanged(object sender, EventArgs e)
        {
            // Unhooking before assigning Text keeps this handler from being called again by its
            // own assignment.
            this.TextChanged -= new EventHandler(ChangePasswordForLogin_TextChanged);
            Text = _text;
            this.TextChanged += new EventHandler(ChangePasswordForLogin_TextChanged);
        }

        /// <summary>
        /// Raises the Shown event.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // We need to wait for the form to be shown before we can really try to force focus to our control.
            // Trying in the load event seems to always put the focus back on itself after we set the focus to the grid control.
            SetFocus();
        }

        /// <summary>
        /// Sets the focus.
        /// </summary>
        protected override void SetFocus()
        {
            // Selecting all the text means the first keystroke replaces the placeholder instead of
            // appending to it.
            textEditPassword.SelectionStart = 0;
            textEditPassword.SelectionLength = textEditPassword.Text.Length;
            textEditPassword.Focus();
        }

        /// <summary>
        /// Handles the Type.
        /// </summary>
        /// <param name="trl">The trl.</param>
        protected override bool HandleType(ITrl trl)
        {
            // The form handles only logins and roles on its own connection.
            return trl.Connection == Connection && (trl is LoginTrl || trl is RoleTrl);
        }

        /// <summary>
        /// Gets the script.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();

            // Error icons from the previous run are removed, so only the current problems are
            // shown.
            errorProvider.Clear();
            string message;
            string advice;
            ScriptError error;

            // The empty check runs only when blank passwords are disallowed. Because the match
            // check is an else-if, at most one error is reported per call.
            if (!_allowBalnkPassword && string.IsNullOrEmpty(textEditPassword.Text))
            {
                message = Global.GetString(typeof(ChangePasswordForm), "Missing Password");
                advice = Global.GetString(typeof(ChangePasswordForm), "You must specify non-blank password");
                error = new ScriptError(message, advice, doePagePassword, textEditPassword, "Password");
                this.errorProvider.SetError(this._errProvider1, advice);
                scriptInfo.Errors.Add(error);
            }
            else if (textEditPassword.Text != textEditConfirmPassword.Text)
            {
                message = Global.GetString(typeof(ChangePasswordForm), "Incorrect Password");
                advice = Global.GetString(typeof(ChangePasswordForm), "The password and confirm password fields do not match");
                // The mismatch error is tied to the confirm box and its icon.
                error = new ScriptError(message, advice, doePagePassword, textEditConfirmPassword, "Password");
                this.errorProvider.SetError(this._errProvider2, advice);
                scriptInfo.Errors.Add(error);
            }

            //apply the generated script
            NotificationInfo notificationInfo = new NotificationInfo(ObjectActivity.Alter, Trl);
            string changePasswordScript = string.Empty;

            // No script is made if there are errors, or if the password still equals _originalPwd;
            // typing the placeholder text itself therefore also changes nothing.
            if (scriptInfo.Errors.Count == 0 && this._originalPwd != textEditPassword.Text)
            {
                if (Trl is LoginTrl)
                {
                    // The login script always uses SQL Server authentication, and
                    // UseStatementEnabled is turned off on Azure connections.
                    changePasswordScript = new LoginProperties(Trl, EnumActionType.Alter, textEditPassword.Text)
                    {
                        ScriptOptions =
                        {
                            ShowPasswordOpenly = this._showPasswordOpenly,
                            UseStatementEnabled = !SqlServer.Common.Utils.IsAzure(Trl.Connection)
                        },
                        AuthenticationType = EnumAuthenticationType.SqlServerAuthType
                    }.GetScript();
                }

                else if (Trl is RoleTrl)
                {
                    // Unlike the login branch, the role's GetScript is also given the show-openly
                    // flag directly.
                    changePasswordScript = new RoleProperties(Trl, EnumActionType.Alter, textEditPassword.Text)
                    {
                        ScriptOptions =
                        {
                            ShowPasswordOpenly = this._showPasswordOpenly,
                            UseStatementEnabled = !SqlServer.Common.Utils.IsAzure(Trl.Connection)
                        }
                    }.GetScript(this._showPasswordOpenly);
                }
            }

            // The notification is added even when the script is empty.
            notificationInfo.Append(changePasswordScript);
            scriptInfo.NotificationInfo.Add(notificationInfo);

            return scriptInfo;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override bool Execute()
        {
            // The flag is true only while this method runs; the finally block resets it even if
            // base.Execute throws.
            _showPasswordOpenly = true;
            bool executed = false;
            try
            {
                DialogResult result = DialogResult.OK;

                // The confirmation prompt appears only for an empty password on a non-Azure
                // connection. Otherwise result stays OK and execution goes ahead.
                if (string.IsNullOrEmpty(textEditPassword.Text) && !SqlServer.Common.Utils.IsAzure(Trl.Connection))
                {
                    result = ConfirmationForm.Show(
                        ConfirmationButtons.YesNo,
                        Global.GetString(typeof(ChangePasswordForm), "Warning"),
                        Global.GetString(typeof(ChangePasswordForm), "The blank password is a security risk. Are you sure you want to continue?"));

                    if (result != DialogResult.Yes && result != DialogResult.OK)
                    {
                        // If the user declines, the password page is brought to the front so the
                        // user can enter a password.
                        base.ActivePage = this.doePagePassword;
                    }
                }

                // OK means no prompt was needed; Yes means the user accepted the blank password.
                if (result == DialogResult.OK || result == DialogResult.Yes)
                {
                    executed = base.Execute();
                }
                else
                {
                    executed = false;
                }
            }
            finally
            {
                _showPasswordOpenly = false;
            }

            return executed;
        }       

        /// <summary>
        /// Notifies if success.
        /// </summary>
        protected override void NotifySuccess()
        {
            NotifySuccess(Global.GetString(typeof(ChangePasswordForm), "Password was changed successfully"));
        }

        /// <summary>
        /// Gets the data TRL.
        /// </summary>
        /// <param name="item">The item.</param>
        private static ITrl GetDataTrl(BarItem item)
        {
            // Takes the first data Trl of the invocation point. If there is none, it falls back to
            // the entry's context Trl.
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);
            ITrl[] dataTrls = uiActionEntry.UIInvocationPoint.GetDataTrls();
            if (dataTrls == null || dataTrls.Length < 1)
            {
                return UIActionEntry.GetContextTrl(uiActionEntry);
            }

            return dataTrls[0];
        }

        /// <summary>
        /// Changes the password for login idle.
        /// </summary>
        /// <param name="item">The item.</param>
        public static void ChangePasswordForLoginIdle(BarItem item)
        {
            ITrl dataTrl = GetDataTrl(item);
            LoginTrl loginTrl = dataTrl as LoginTrl;
            // Enabled only for a login whose LoginType is "S"; other objects and other login types
            // leave the item disabled.
            item.Enabled = loginTrl != null && loginTrl.LoginType == "S";
        }

        /// <summary>
        /// Changes the password for a role idle.
        /// </summary>
        /// <param name="item">The item.</param>
        public static void ChangePasswordForRoleIdle(BarItem item)
        {
            ITrl dataTrl = GetDataTrl(item);
            RoleTrl roleTrl = dataTrl as RoleTrl;
            // On Azure, or for anything that isn't a role, the item is hidden as well as disabled.
            // Otherwise it is shown, but enabled only when AppRole is true.
            if (roleTrl == null || SqlServer.Common.Utils.IsAzure(roleTrl.Connection))
            {
                item.Enabled = false;
                item.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
            else
            {
                item.Enabled = roleTrl.AppRole;
                item.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            }
        }
    }
}
