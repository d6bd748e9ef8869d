/*
 * Exposes the server, authentication, login and password editors as properties. It builds an
 * Objects.Server from them lazily and caches it in selectedServer. Every edit handler clears that
 * cache, so the next read of SelectedServer rebuilds it from the current values. TestConnection
 * uses that object to try the server, reject old versions or a wrong login with an error dialog,
 * and return whether all checks passed. A change to the server combo's value raises NameChecked
 * for anyone listening.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.Util;



namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    sealed internal partial class SQLServerCredentialsControl : Base.BaseControl
    {

        #region Declaations

        /// <summary>
        /// When true, TestConnection also rejects servers that report Version 8.
        /// </summary>
        private bool checkWhetherServerIs2005 = false;
        private bool checkWhetherServerIs2008 = false;

        /// <summary>
        /// Cached result of SelectedServer. Null means it must be rebuilt from the editors.
        /// </summary>
        private Objects.Server selectedServer;
        #endregion

        #region Two way events
        /// <summary>
        /// The handlers live in the base control's Events list under nameChangedEvent, so no
        /// delegate field is needed. The event is raised from textServerName_EditValueChanged.
        /// </summary>
        public event CheckServerText NameChecked
        {
            add {base.Events.AddHandler(nameChangedEvent, value);}
            remove {base.Events.RemoveHandler(nameChangedEvent, value);}
        }
        /// <summary>
        /// Static identity key. All instances share it, but each instance keeps its own handler
        /// list.
        /// </summary>
        private static readonly object nameChangedEvent  = new object();
        public delegate void CheckServerText (object sender, EventArgs e);     
        #endregion

        #region Properties

        /// <summary>
        /// Define type of connection to SQL-server.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool WindowsAuthentication
        {
            get
            {
                return this.checkWindows.Checked;
            }

            set
            {
                // Only one radio button is checked here. Both share RadioGroupIndex 1 in the
                // designer, so checking one clears the other.
                if (value)
                {
                    this.checkWindows.Checked = true;
                    return;
                }
                else
                {
                    this.checkSQLServer.Checked = true;
                    return;
                }
                
            }
        }

        /// <summary>
        /// User name.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Login
        {
            get
            {
                return textLogin.Text;
            }

            set
            {
                textLogin.Text = value;
            }
        }

        /// <summary>
        /// Password.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Password
        {
            get
            {
                return this.textPassword.Text;
            }

            set
            {
                textPassword.Text = value;
            }
        }

        /// <summary>
        /// Server name.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string ServerName
        {
            get
            {
                // With no selected item, the typed text is used as the server name.
                if (comboServerName.SelectedItem == null)
                {
                    return this.comboServerName.Text;
                }

                if (comboServerName.SelectedItem is UISqlServerObject)
                {
                    var node = (comboServerName.SelectedItem as UISqlServerObject).Node;

                    // For a stored connection, the node's HostName is returned rather than the
                    // combo's display text.
                    return node.ConnectOptions.HostName;
                }

                return this.comboServerName.Text;

            }

            set
            {
                this.comboServerName.Text = value;
            }
        }

        /// <summary>
        /// CheckWhetherServerIs2005 property.
        /// </summary>
        [System.ComponentModel.Browsable(true),
         System.ComponentModel.Category("Options"),
         System.ComponentModel.DisplayName("Check whether server is SQL2005")]
        public bool CheckWhetherServerIs2005
        {
            get
            {
                return checkWhetherServerIs2005;
            }
            set
            {
                checkWhetherServerIs2005 = value;
            }
        }

        public bool CheckWhetherServerIs2008
        {
            get
            {
                return checkWhetherServerIs2008;
            }
            set
            {
                checkWhetherServerIs2008 = value;
            }
        }

        public Objects.Server SelectedServer
        {
            get 
            {
                // Login and Password are copied only for SQL Server authentication. The object is
                // reused until an edit handler clears selectedServer.
                if (selectedServer == null)
                {
                    selectedServer = new Objects.Server(ServerName);
                    selectedServer.NTAuth = WindowsAuthentication;
                    if (!WindowsAuthentication)
                    {
                        selectedServer.User = Login;
                        selectedServer.Password = Password;
                    }
                }
                return selectedServer; 
            }
        }

        #endregion
        private void btnServerSelect_Click(object sender, EventArgs e)
        {
            // The search timeout is taken from the global settings before the dialog is created.
            Quest.Toad.SqlServer.NetworkUtils.ServersEnumDialog.SearchInterval = Global.Settings.SearchInstancesTimeout.CurrentValue;
            using (Quest.Toad.SqlServer.NetworkUtils.ServersEnumDialog dialog = new Quest.Toad.SqlServer.NetworkUtils.ServersEnumDialog())
            {

                try
                {
                    // The server name is replaced only when the dialog returns OK. The caret is
                    // then moved to the end of the new text.
                    if (DialogResult.OK == dialog.ShowDialog(this))
                    {
                        this.comboServerName.Text = dialog.SelectedServer;
                        this.comboServerName.SelectionStart = this.comboServerName.Text.Length;
                    }
                }
                catch (Exception exc)
                {
                    // Any exception thrown while the dialog is shown is reported through
                    // NotificationManager and does not escape the click handler.
                    Quest.Toad.Notification.NotificationManager.Exception(this, exc);
                }
            }
        }

        /// <summary>
        /// Fills the controls with the connection data of the given server.
        /// </summary>
        public void SetConnectionData(Objects.Server server)
        {
            // Each setter changes an editor, which fires its change handler and clears the cached
            // SelectedServer, so the next read reflects the new data.
            ServerName = server.ServerName;
            Login = server.User;
            Password = server.Password;
            WindowsAuthentication = server.NTAuth;

        }

        /// <summary>
        /// The text is shown in the same label that TestConnection uses for its progress message.
        /// </summary>
        public void SetInfoText(string text)
        {
            lblInfo.Text = text;
        }

        #region *** Methods ***
        private void btntestConnection_Click(object sender, EventArgs e)
        {
            TestConnection();
        }

        /// <summary>
        /// Returns true only when the connection test passes and none of the version or login
        /// checks show an error dialog. Exceptions from the test are not caught, but the finally
        /// block still hides the label and restores the cursor.
        /// </summary>
        public bool TestConnection()
        {
            bool success = false;
            Cursor.Current = Cursors.WaitCursor;
            lblInfo.Visible = true;
            lblInfo.Text = Global.GetString(typeof(SQLServerCredentialsControl), "Testing connection...");
            // The test runs synchronously on the UI thread, so the label is repainted now;
            // otherwise the message could stay unseen until the test ends.
            lblInfo.Refresh();
            try
            {
                // The checks run in order and the first match wins. For example, a Version 8
                // server with checkWhetherServerIs2005 set shows the SQL Server 2000 target
                // message and returns false. With the flag cleared, the same server goes on to the
                // login check.
                if (SelectedServer.IsTestOK())
                {
                    if (SelectedServer.Version <= 7)
                    {
                        Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
                            Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK, System.Drawing.SystemIcons.Error, FindForm().Text,
                            Global.GetString(typeof (SQLServerCredentialsControl), "Toad for SQL Server does not support SQL Server 7.0 databases."));
                    
                    }
                    else if (checkWhetherServerIs2005 && SelectedServer.Version == 8)
                    {
                        Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
                            Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK, System.Drawing.SystemIcons.Error, FindForm().Text,
                            Global.GetString(typeof(SQLServerCredentialsControl), "Toad for SQL Server does not support SQL Server 2000 as Target SQL Server."));
                    }
                    else if (!SelectedServer.UsedCorrectLogin)
                    {
                        Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
                            Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK, System.Drawing.SystemIcons.Error, FindForm().Text,
                            Global.GetString(typeof(SQLServerCredentialsControl), "You are not have 'sysadmin' role on the server."));
                    }
                    else
                    {
                        success = true;
                    }
                }
                else
                {
                    Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
                        Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK, System.Drawing.SystemIcons.Error, FindForm().Text,
                        Global.GetString(typeof(SQLServerCredentialsControl), "The server does not exist or access was denied."));
                }
            }
            finally
            {
                lblInfo.Visible = false;
                Cursor.Current = Cursors.Default;
            }

            return success;
        }

        private void textServerName_TextChanged(object sender, EventArgs e)
        {
            // The server text, Windows radio button, login and password handlers all drop the
            // cached server, so SelectedServer never returns values older than the editors.
            this.selectedServer = null;
        }

        private void checkWindows_EditValueChanged(object sender, EventArgs e)
        {
            this.selectedServer = null;
        }

        private void textLogin_EditValueChanged(object sender, EventArgs e)
        {
            this.selectedServer = null;
        }

        private void textPassword_EditValueChanged(object sender, EventArgs e)
        {
            this.selectedServer = null;
        }

        private void textServerName_EditValueChanged(object sender, EventArgs e)
        {
            // The handler list returns null when nobody has subscribed to NameChecked, so the
            // raise is skipped.
            CheckServerText ctrlTmp = (CheckServerText)base.Events[nameChangedEvent];
            if (ctrlTmp != null)
            {
                ctrlTmp(this, new EventArgs());
            }
        }

        public Boolean ServerNameCheck()
        {
            // Any non-empty text counts, including whitespace only. Stored connections are not
            // consulted.
            if (this.comboServerName.Text != String.Empty)
                return true;
            return false;
        }

        #endregion

    }
}
