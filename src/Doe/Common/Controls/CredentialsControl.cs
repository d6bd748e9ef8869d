/*
 * Shows two radio-style choices in one group, Windows or SQL Server authentication, with a login
 * box and a password box. Every change of either choice, and every set of WindowsAuthentication,
 * goes through UpdateEnabled. It enables the login and password fields only while the SQL Server
 * choice is checked; the typed values stay in the boxes either way.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    /// <summary>
    /// Asks for the credentials to connect to a SQL Server: Windows authentication, or a SQL
    /// Server login with its password. The login and password boxes are editable only under SQL
    /// Server authentication.
    /// </summary>
    public class CredentialsControl : Base.BaseControl
    {
        private Label lblConnectUsing;
        private DevExpress.XtraEditors.CheckEdit checkWindows;
        private DevExpress.XtraEditors.CheckEdit checkSQLServer;
        private Label lblLogin;
        private DevExpress.XtraEditors.TextEdit textLogin;
        private Label lblPassword;
        private DevExpress.XtraEditors.TextEdit textPassword;

        public CredentialsControl()
        {
            InitializeComponent();
            // Windows authentication starts checked, so this first call leaves the login and
            // password disabled.
            UpdateEnabled();
        }

        /// <summary>
        /// True to connect with Windows authentication, false to use the login and password.
        /// </summary>
        [DefaultValue(true)]
        public bool WindowsAuthentication
        {
            get { return checkWindows.Checked; }
            set
            {
                // Both choices are set, so they never disagree even before the radio group reacts.
                // UpdateEnabled also runs here directly, not only through CheckedChanged.
                checkWindows.Checked = value;
                checkSQLServer.Checked = !value;
                UpdateEnabled();
            }
        }

        /// <summary>
        /// The SQL Server login.
        /// </summary>
        public string Login
        {
            get { return textLogin.Text; }
            set { textLogin.Text = value; }
        }

        /// <summary>
        /// The password of the SQL Server login.
        /// </summary>
        [Browsable(false)]
        public string Password
        {
            get { return textPassword.Text; }
            set { textPassword.Text = value; }
        }

        /// <summary>
        /// Wired to both choices, so checking either one refreshes the fields.
        /// </summary>
        private void check_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        private void UpdateEnabled()
        {
            // Only the SQL Server choice counts: if neither choice is checked, the fields stay
            // disabled.
            bool sqlAuthentication = checkSQLServer.Checked;
            lblLogin.Enabled = sqlAuthentication;
            textLogin.Enabled = sqlAuthentication;
            lblPassword.Enabled = sqlAuthentication;
            textPassword.Enabled = sqlAuthentication;
        }

        private void InitializeComponent()
        {
            this.lblConnectUsing = new Label();
            this.checkWindows = new DevExpress.XtraEditors.CheckEdit();
            this.checkSQLServer = new DevExpress.XtraEditors.CheckEdit();
            this.lblLogin = new Label();
            this.textLogin = new DevExpress.XtraEditors.TextEdit();
            this.lblPassword = new Label();
            this.textPassword = new DevExpress.XtraEditors.TextEdit();
            this.SuspendLayout();

            this.lblConnectUsing.AutoSize = true;
            this.lblConnectUsing.Location = new System.Drawing.Point(8, 8);
            this.lblConnectUsing.Name = "lblConnectUsing";
            this.lblConnectUsing.Text = Global.GetString(typeof(CredentialsControl), "Connect using:");

            this.checkWindows.Location = new System.Drawing.Point(24, 28);
            this.checkWindows.Name = "checkWindows";
            this.checkWindows.Size = new System.Drawing.Size(300, 19);
            this.checkWindows.Properties.Caption = Global.GetString(typeof(CredentialsControl), "Windows authentication");
            this.checkWindows.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.checkWindows.Properties.RadioGroupIndex = 1;
            this.checkWindows.Checked = true;
            this.checkWindows.CheckedChanged += new EventHandler(this.check_CheckedChanged);

            this.checkSQLServer.Location = new System.Drawing.Point(24, 52);
            this.checkSQLServer.Name = "checkSQLServer";
            this.checkSQLServer.Size = new System.Drawing.Size(300, 19);
            this.checkSQLServer.Properties.Caption = Global.GetString(typeof(CredentialsControl), "SQL Server authentication");
            this.checkSQLServer.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.checkSQLServer.Properties.RadioGroupIndex = 1;
            this.checkSQLServer.CheckedChanged += new EventHandler(this.check_CheckedChanged);

            this.lblLogin.AutoSize = true;
            this.lblLogin.Location = new System.Drawing.Point(40, 82);
            this.lblLogin.Name = "lblLogin";
            this.lblLogin.Text = Global.GetString(typeof(CredentialsControl), "Login:");

            this.textLogin.Location = new System.Drawing.Point(120, 79);
            this.textLogin.Name = "textLogin";
            this.textLogin.Size = new System.Drawing.Size(200, 20);

            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(40, 108);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = Global.GetString(typeof(CredentialsControl), "Password:");

            this.textPassword.Location = new System.Drawing.Point(120, 105);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new System.Drawing.Size(200, 20);
            this.textPassword.Properties.PasswordChar = '*';

            this.Controls.Add(this.lblConnectUsing);
            this.Controls.Add(this.checkWindows);
            this.Controls.Add(this.checkSQLServer);
            this.Controls.Add(this.lblLogin);
            this.Controls.Add(this.textLogin);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.textPassword);
            this.Name = "CredentialsControl";
            this.Size = new System.Drawing.Size(340, 140);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
