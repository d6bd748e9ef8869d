/*
 * Fills the server combo box with the SQL Server connections found in the global connection
 * hierarchy. Picking one of them copies its saved user name, decrypted password and authentication
 * mode into the editors. The login and password editors are enabled only while SQL Server
 * authentication is chosen.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    sealed internal partial class SQLServerCredentialsControl : Base.BaseControl
    {





        public SQLServerCredentialsControl()
            : base()
        {
            InitializeComponent();

            // The designer does not wire this event, so it is subscribed here, after
            // InitializeComponent has created the combo box.
            comboServerName.SelectedIndexChanged += comboServerName_SelectedIndexChanged;

            // Runs last so the list is filled into the created combo box; the designer sets
            // Sorted, so items appear in sorted order.
            fillSqlServersList();
        }

        private void comboServerName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected, the login, password and authentication editors are left
            // unchanged.
            if (comboServerName.SelectedItem == null)
            {
                return;
            }

            if (comboServerName.SelectedItem is UISqlServerObject)
            {
                var node = (comboServerName.SelectedItem as UISqlServerObject).Node;

                textLogin.Text = node.ConnectOptions.UserName;
                // The node keeps its password encrypted, so it is decrypted before it is placed in
                // the masked password editor.
                textPassword.Text = Quest.Toad.Util.Encryption.Decrypt(node.ConnectOptions.Password);
                // Setting the two radio buttons fires CheckedChanged, which enables or disables
                // the login editors. The text assignments above also fire the EditValueChanged
                // handlers, which clear the cached SelectedServer.
                checkWindows.Checked = node.ConnectOptions.WindowsAuthentication;
                checkSQLServer.Checked = !node.ConnectOptions.WindowsAuthentication;
            }
        }

        private void checkWindows_CheckedChanged(object sender, EventArgs e)
        {
            // The designer routes both radio buttons here, so the sender is ignored and only
            // checkSQLServer's state decides whether the login and password editors are enabled.
            this.lblPassword.Enabled = checkSQLServer.Checked;
            this.lblLogin.Enabled = checkSQLServer.Checked;
            this.textPassword.Enabled = checkSQLServer.Checked;
            this.textLogin.Enabled = checkSQLServer.Checked;
        }

        private void fillSqlServersList()
        {
            // Each node the hierarchy returns for the SqlServerConnectMediator type is wrapped in
            // a UISqlServerObject so it can be shown as a combo item.
            var connNodes = Quest.Toad.Util.Global.ConnHierarchy.FindAll(typeof(Quest.Toad.ConnectionManager.SqlServerConnectMediator));

            foreach (var node in connNodes)
            {
                comboServerName.Properties.Items.Add(new UISqlServerObject(node));
            }
        }
    }
}
