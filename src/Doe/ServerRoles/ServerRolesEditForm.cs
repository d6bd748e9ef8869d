/*
 * Edits or creates a server role in a tabbed form. Initialize builds one ServerRoleProperties
 * object and hands it to both member controls, and it keeps DatabaseObject in step with the role
 * name through an event. GetScript checks the name and, only if no check fails, gathers the
 * notification entries that carry the generated script. The static idle handlers set toolbar item
 * visibility and enablement from the server major version and the selected object. Initialize must
 * run before GetScript, because GetScript reads the properties object that Initialize creates.
 */
namespace Quest.Toad.SqlServer.Doe.ServerRoles
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    using DevExpress.XtraBars;

    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.Roles;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    public sealed class ServerRolesEditForm : SqlServerDoeForm
    {
        #region Fields

        /// <summary>
        /// Shared state for the whole form, and null until Initialize runs. The General and
        /// Memberships controls are both activated against this one instance, and GetScript reads
        /// its RoleName, RoleNameOriginal and script text.
        /// </summary>
        private ServerRoleProperties _serverRoleProperties;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        // ----------------------------------------------------------
        #pragma warning disable 169
        #pragma warning disable 649
        private Quest.Toad.Doe.Base.DoePageControl GeneralPage;
        private Quest.Toad.SqlServer.Doe.ServerRoles.ServerRoleMembersControl roleMembersControl;
        private Quest.Toad.Doe.Base.DoePageControl doePageMemberships;
        private Quest.Toad.SqlServer.Doe.ServerRoles.ServerRoleMembersControl serverRoleMembershipsControl;
        private System.Windows.Forms.ErrorProvider errorProvider;
        #pragma warning restore 169
        #pragma warning restore 649
        #endregion

        public ServerRolesEditForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // SqlPageControl is not declared in this class, so its help file and topic are set
            // here after InitializeComponent rather than in the designer code.
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        #region Instance Methods
        /// <summary>
        /// The method to perform the additional initialization after object creation.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // This is only the starting value: RoleNameChanged overwrites DatabaseObject whenever
            // the role name is edited.
            DatabaseObject = Trl.Parser.Schema;
            DatabaseType = Global.GetString(typeof(ServerRolesEditForm), "Server Role");

            // Built from the form's Trl and ActionType. Passing the same instance to both controls
            // means edits on either page feed a single script.
            _serverRoleProperties = new ServerRoleProperties(Trl, this.ActionType);
            roleMembersControl.ActivateControl(_serverRoleProperties, true); // control, isCreate

            if (Connection.Version.Major >= 11)
            {
                // Creating a role while the current object is a fixed role hides the Memberships
                // page; every other case (a custom role, or the roles list) activates the memberships
                // control with isCreate false.
                if (ActionType == EnumActionType.Create && Trl is ServerRoleTrl && ((ServerRoleTrl)Trl).IsFixedRole) doePageMemberships.ShowPage = false;
                else serverRoleMembershipsControl.ActivateControl(_serverRoleProperties, false);
            }
            else doePageMemberships.ShowPage = false;

            // Subscribed after both controls are activated, so only later name edits update
            // DatabaseObject.
            _serverRoleProperties.RoleNameChanged += new EventHandler(_serverRoleProperties_RoleNameChanged);
        }

        private void _serverRoleProperties_RoleNameChanged(object sender, EventArgs e)
        {
            DatabaseObject = _serverRoleProperties.RoleName;
        }

        /// <summary>
        /// The form takes a Trl only when its connection equals this form's connection.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection;
        }

        protected override void RefreshButtonExecute() // from toolbar
        {
            base.RefreshButtonExecute();
            // Only the General page control is reloaded after the base refresh; the memberships
            // control is not refreshed here.
            roleMembersControl.RefreshData();
        }

        public override ScriptInfo GetScript()
        {
            ScriptInfo infoScript = new ScriptInfo();

            // A null name and an empty name are both rejected, and the error points at the control
            // named by ErrorControlName on the General page.
            if (String.IsNullOrEmpty(_serverRoleProperties.RoleName))
            {
                string title = Global.GetString(typeof(ServerRolesEditForm), "Missing Name");
                string description = Global.GetString(typeof(ServerRolesEditForm), "You must specify a server role name");
                ScriptError scriptError = new ScriptError(title, description, GeneralPage, roleMembersControl.ErrorControlName);
                // Both checks mark the same control. If both fail, the second SetError replaces
                // the shown text, while both errors stay in the list.
                errorProvider.SetError(roleMembersControl.ErrorControlName, scriptError.Description);
                infoScript.Errors.Add(scriptError);
            }

            // Uses string equality, which is ordinal and case-sensitive. For example, copying
            // "Admin" and leaving it as "Admin" fails this check, but renaming it to "admin"
            // passes.
            if (this.ActionType == EnumActionType.CreateLike && _serverRoleProperties.RoleName == _serverRoleProperties.RoleNameOriginal)
            {
                string title = Global.GetString(typeof(ServerRolesEditForm), "Invalid Name");
                string description = Global.GetString(typeof(ServerRolesEditForm), "This role already exists. Please specify a different role name.");
                ScriptError scriptError = new ScriptError(title, description, GeneralPage, roleMembersControl.ErrorControlName);
                errorProvider.SetError(roleMembersControl.ErrorControlName, scriptError.Description);
                infoScript.Errors.Add(scriptError);
            }



            // Notifications are built only when validation produced no errors; otherwise the
            // caller gets just the error list.
            if (infoScript.Errors.Count == 0)
            {
                // The members Trl is looked up by DatabaseObject. After a rename, the event
                // handler has already set DatabaseObject to the edited name.
                ServerRoleMembersTrl trlMembersOld = ServerRoleMembersTrl.GetTrl(Trl.Connection, DatabaseObject);
                var infoNotification = new NotificationInfo(ObjectActivity.Altered, trlMembersOld);
                // The properties script text travels inside this notification entry.
                infoNotification.Append(_serverRoleProperties.GetScript().ToString());
                infoScript.NotificationInfo.Add(infoNotification);


                // The current Trl is also notified, so three entries are added in total.
                infoScript.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Altered, this.Trl));
      
                // refresh new role
                ServerRoleTrl trl = Quest.Toad.SqlServer.Trl.Roles.ServerRoleTrl.GetTrl(Trl.Connection, _serverRoleProperties.RoleName);
                infoScript.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Altered, trl)); 
            }

            return infoScript;
        }

        #endregion

        #region Availability Methods

        /// <summary>
        /// The empty catch leaves the item's Enabled and Visibility unchanged if the connection or
        /// version lookup throws.
        /// </summary>
        public static void CreateAvailabilityIdle(BarItem item)
        {
            try
            {
                IConnection cn = item.GetConnection();
                // Visibility and Enabled follow the same flag. A major version of 10 hides and
                // disables the item, while 11 or above shows and enables it.
                bool isAvailable = cn.Version.Major >= 11;
                item.Enabled = isAvailable; // enabled for SQL Server 2012 and above
                if (isAvailable) item.Visibility = BarItemVisibility.Always;
                else item.Visibility = BarItemVisibility.Never;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The item is always visible. It is disabled when there is no data Trl or when the schema
        /// name equals "public" ignoring case, so "PUBLIC" also disables it.
        /// </summary>
        public static void AlterAvailabilityIdle(BarItem item)
        {
            try
            {
                item.Visibility = BarItemVisibility.Always;

                ITrl trl = item.GetDataTrl();
                if (trl == null) item.Enabled = false;
                else item.Enabled = !(String.Compare(trl.Parser.Schema, "public", true) == 0); // public role can't be changed
            }
            catch
            {
            }
        }

        public static void DropAvailabilityIdle(BarItem item)
        {
            try
            {
                IConnection cn = item.GetConnection();
                // Visibility depends only on the version. Enablement is decided separately on the
                // next lines.
                item.Visibility = cn.Version.Major >= 11 ? BarItemVisibility.Always : BarItemVisibility.Never; // visible for SQL Server 2012 and above

                ServerRoleTrl trl = item.GetDataTrl() as ServerRoleTrl;
                // The as-cast yields null for any Trl that is not a ServerRoleTrl, so the item is
                // enabled only when a ServerRoleTrl is selected.
                item.Enabled = !(trl == null);
            }
            catch
            {
            }
        }

        #endregion

        #region Dispose Section

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container, which owns the error provider, is disposed only on an
            // explicit Dispose. Finalizer calls skip it and go straight to the base class.
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerRolesEditForm));
            this.GeneralPage = new Quest.Toad.Doe.Base.DoePageControl();
            this.roleMembersControl = new Quest.Toad.SqlServer.Doe.ServerRoles.ServerRoleMembersControl();
            this.doePageMemberships = new Quest.Toad.Doe.Base.DoePageControl();
            this.serverRoleMembershipsControl = new Quest.Toad.SqlServer.Doe.ServerRoles.ServerRoleMembersControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.GeneralPage.SuspendLayout();
            this.doePageMemberships.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // GeneralPage
            // 
            this.GeneralPage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.GeneralPage.Controls.Add(this.roleMembersControl);
            this.GeneralPage.Description = null;
            this.helpTopicProvider.SetHelpFile(this.GeneralPage, "ts20.chm");
            this.helpTopicProvider.SetHelpTopic(this.GeneralPage, "2051");
            this.GeneralPage.ImageIndex = 44;
            resources.ApplyResources(this.GeneralPage, "GeneralPage");
            this.GeneralPage.Name = "GeneralPage";
            this.GeneralPage.ShowLabel = false;
            this.GeneralPage.ShowPage = true;
            // 
            // roleMembersControl
            // 
            this.roleMembersControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("roleMembersControl.Appearance.BackColor")));
            this.roleMembersControl.Appearance.Options.UseBackColor = true;
            this.roleMembersControl.CanGiveFocus = false;
            this.roleMembersControl.ControlToFocus = null;
            resources.ApplyResources(this.roleMembersControl, "roleMembersControl");
            this.helpTopicProvider.SetHelpFile(this.roleMembersControl, "");
            this.helpTopicProvider.SetHelpTopic(this.roleMembersControl, "");
            this.roleMembersControl.Name = "roleMembersControl";
            // 
            // doePageMemberships
            // 
            this.doePageMemberships.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageMemberships.Controls.Add(this.serverRoleMembershipsControl);
            this.doePageMemberships.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageMemberships, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageMemberships, "");
            this.doePageMemberships.ImageIndex = 44;
            resources.ApplyResources(this.doePageMemberships, "doePageMemberships");
            this.doePageMemberships.Name = "doePageMemberships";
            this.doePageMemberships.ShowLabel = false;
            this.doePageMemberships.ShowPage = true;
            // 
            // serverRoleMembershipsControl
            // 
            this.serverRoleMembershipsControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("serverRoleMembershipsControl.Appearance.BackColor")));
            this.serverRoleMembershipsControl.Appearance.Options.UseBackColor = true;
            this.serverRoleMembershipsControl.CanGiveFocus = false;
            this.serverRoleMembershipsControl.ControlToFocus = null;
            resources.ApplyResources(this.serverRoleMembershipsControl, "serverRoleMembershipsControl");
            this.helpTopicProvider.SetHelpFile(this.serverRoleMembershipsControl, "");
            this.helpTopicProvider.SetHelpTopic(this.serverRoleMembershipsControl, "");
            this.serverRoleMembershipsControl.Name = "serverRoleMembershipsControl";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageMemberships);
            this.Controls.Add(this.GeneralPage);
            this.helpTopicProvider.SetHelpFile(this, "ts20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "2051");
            this.Name = "ServerRolesEditForm";
            this.Opacity = 1D;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.GeneralPage,
            this.doePageMemberships});
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.GeneralPage, 0);
            this.Controls.SetChildIndex(this.doePageMemberships, 0);
            this.GeneralPage.ResumeLayout(false);
            this.doePageMemberships.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
