using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Logins;
using Quest.Toad.SqlServer.Trl.Logins;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    /// <summary>
    /// Control that holds <seealso cref="ChooseServerRolesControl"/>.
    /// </summary>
    public class ServerRolesControl : BaseControl
    {

        #region Fields (4)

        private System.ComponentModel.IContainer components;

        private ChooseServerRolesControl _chooseServerRolesControl;
        private ServerRoleListShowTrl _serverRoleListShowTrl;
        private LoginPropertiesBase _loginPropertiesBase;

        #endregion Fields

        #region Methods (5)

        // Protected Methods (1) 

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_serverRoleListShowTrl != null)
                {
                    ServerRoleListShowTrl serverRoleListShowTrl = _serverRoleListShowTrl;
                    _serverRoleListShowTrl = null;

                    if (!serverRoleListShowTrl.Disposed)
                    {
                        serverRoleListShowTrl.Dispose();
                    }
                    Quest.Toad.Cache.LiveCache.InvalidateCache(serverRoleListShowTrl.Location, false);
                } // if
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerRolesControl));
            this.SuspendLayout();
            // 
            // ServerRolesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.helpTopicProvider.SetHelpFile(this, resources.GetString("this.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this, resources.GetString("this.HelpTopic"));
            this.Name = "ServerRolesControl";
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code

        // Public Methods (1) 

        /// <summary>
        /// Creates constructor of ServerRolesControl.
        /// </summary>
        /// <remarks>Use of the only one constructor allows to use
        /// control as part of visual container what is controlled
        /// by Tabs.</remarks> 
        public ServerRolesControl()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
        }

        // Private Methods (3) 

        public void Activate(LoginPropertiesBase loginPropertiesBase, bool bForceReloadData)
        {
            bool boolFirstEntry = (_serverRoleListShowTrl == null);
            if (boolFirstEntry)
            {
                _loginPropertiesBase = loginPropertiesBase;
                _serverRoleListShowTrl = ServerRoleListShowTrl.GetTrl(_loginPropertiesBase.Trl.Connection);
            }

            if (bForceReloadData)
            {
                _serverRoleListShowTrl.InvalidateCache();
            }

            _chooseServerRolesControl = (ChooseServerRolesControl)Display(this, _serverRoleListShowTrl, _chooseServerRolesControl);
            _chooseServerRolesControl.ChooseRoles(loginPropertiesBase);

            if (boolFirstEntry)
            {
                _chooseServerRolesControl.RolesChanged += OnChoosenRolesChanged;
            }
        }

        private System.Windows.Forms.Control Display(System.Windows.Forms.Control parent, Quest.Toad.Trl.ITrlShow trlShow, System.Windows.Forms.Control oldControl)
        {
            System.Windows.Forms.Control ctrShow = null;

            if (trlShow != null)
            {
                if (ctrShow == null)
                {
                    Quest.Toad.Trl.ITrlShowExtended oTrlShowExt = trlShow as Quest.Toad.Trl.ITrlShowExtended;

                    if (oldControl != null && oldControl.IsDisposed)
                    {
                        oldControl = null;
                    }

                    if (oTrlShowExt != null && oldControl != null)
                    {
                        ctrShow = oTrlShowExt.Show(oldControl);
                    }
                    else if (trlShow != null)
                    {
                        ctrShow = trlShow.Show();
                    }
                }
            }

            if (ctrShow != null)
            {
                ctrShow.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            if (parent != null && ctrShow != null)
            {
                ctrShow.Parent = parent;
            }

            return ctrShow;
        } // Display

        private void OnChoosenRolesChanged(object sender, System.EventArgs e)
        {
            _loginPropertiesBase.ServerRoles = ((ChooseServerRolesControl)sender).ChoosenRoles;
        }

        #endregion Methods
    } // class ServerRolesControl
} // namespace Quest.Toad.SqlServer.Doe.Logins
