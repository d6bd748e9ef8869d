using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Cache;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.DoePages;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    public sealed class PermissionsEditForm : SqlServerDoeForm
    {
        //-----------------------------------------------------------------------
        private IContainer components;
        private PermissionsPageControl _permissionsPageControl;
        private SecurablesPropertiesPage.SecurablesPropertiesPage pageSecurables;

        private GridView _origViewPermissionsGrid;
        private GridView _origViewUsersGrid;
        //-----------------------------------------------------------------------

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_origViewPermissionsGrid != null)
                    _origViewPermissionsGrid.Dispose();
                if (_origViewUsersGrid != null)
                    _origViewUsersGrid.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PermissionsEditForm));
            ((ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // toolTip
            // 
            globalImageListManager.SetGlobalImages(toolTip, null);
            // 
            // Appearance.BackColor
            // 
            Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("PermissionsEditForm.Appearance.BackColor")));
            Appearance.Options.UseBackColor = true;
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            helpTopicProvider.SetHelpFile(this, "TS20.chm");
            helpTopicProvider.SetHelpTopic(this, "Edit_Permissions_on_Objects.htm");
            Name = "PermissionsEditForm";
            ShowRefresh = true;
            ((ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
        }
        #endregion

        private bool ShowPermissionPage
        {
            get
            {
                var serverRoleTrl = Trl as ServerRoleTrl;
                if (serverRoleTrl != null)
                    return String.Compare(serverRoleTrl.Name, "public", true) != 0;

                return (Trl.Parser.Type != "USER" && Trl.Parser.Type != "ROLE") || Connection.Version.Major >= 9;
            }
        }

        #region Constructors & Init/Handle methods
        public PermissionsEditForm()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            AllowEditSystemObject = true;
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection;
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (ShowPermissionPage)
            {
                _permissionsPageControl = new PermissionsPageControl();
                Controls.Add(_permissionsPageControl);
                Pages.Add(_permissionsPageControl);
                _permissionsPageControl.Initialize(Trl, ActionType);
            }

            if (string.IsNullOrEmpty(Trl.Parser.DatabaseObject))
            {
                DatabaseObject = Trl.Parser.Schema;
            }
            else
            {
                DatabaseObject = Trl.Parser.DatabaseObject;
            }

            DatabaseType = Global.GetString(typeof(PermissionsEditForm), "Permissions");
            Operation = Global.GetString(typeof(PermissionsEditForm), "Edit Permissions of");

            if (Trl.Parser.Type == "ROLE")
            {
                DatabaseType = Global.GetString(typeof(PermissionsEditForm), "Role");
            }
            else
            {
                DatabaseType = Toad.SqlServer.Common.Utils.ToadObjectTypeToDisplayName(Trl.Parser.Type);
            } //if

            if (Trl.Parser.Type == "USER" || Trl.Parser.Type == "ROLE" || Trl.Parser.Type == "LOGIN" || Trl.Parser.Type == "SERVERROLE")
            {
                bool bShowSecPage = true;
                if (Trl.Parser.Type == "LOGIN")
                {
                    string sLoginName = Trl.Parser.Schema;
                    var li = LoginListTrl.GetLoginListTrl(Trl.Connection);
                    foreach (LoginListTrl.LoginRecord loginRecord in li.LoginsList)
                    {
                        if (String.Equals(loginRecord.LoginName, sLoginName) && loginRecord.IsSA)
                        {
                            bShowSecPage = false;
                            break;
                        }
                    }
                }
                else
                {
                    if (Trl.Parser.DatabaseObject == Common.ConstStrings.SqlPrincipal_INFORMATION_SCHEMA ||
                        Trl.Parser.DatabaseObject == Common.ConstStrings.SqlPrincipal_dbo ||
                        Trl.Parser.DatabaseObject == Common.ConstStrings.SqlPrincipal_sys)
                    {
                        bShowSecPage = false;
                    }
                } //if

                if (bShowSecPage)
                {
                    pageSecurables = new SecurablesPropertiesPage.SecurablesPropertiesPage();
                    Controls.Add(pageSecurables);
                    Pages.Add(pageSecurables);
                    pageSecurables.Initialize(Trl, ActionType);
                }
            } //if
            ShowSqlPage = true;
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        #endregion

        //-----------------------------------------------------------------------
        protected override bool LoadOrNotGroupExecutionPage()
        {
            return true;
        }
        //-----------------------------------------------------------------------

        private string GetFormTextTitle()
        {
            string sDefault = Global.GetString(typeof(PermissionsEditForm), "<Untitled>");

            if (Operation != null && Trl != null && DatabaseType != null && Connection != null)
            {
                string permissionText;
                if (Trl.Parser.Type == "ROLE")
                {
                    permissionText = Global.GetString(typeof(PermissionsEditForm), "Role");
                }
                else
                {
                    permissionText = Toad.SqlServer.Common.Utils.ToadObjectTypeToDisplayName(Trl.Parser.Type);
                }

                string sObject = String.IsNullOrEmpty(DatabaseObject) ? sDefault : DatabaseObject;

                return Global.GetString(typeof(PermissionsEditForm), "{0} {1} {2} - {3} - [{4}]",
                                                                            Operation, permissionText, DatabaseType, sObject, Connection.Name);
            }
            else
            {
                return sDefault;
            }
        }
        //-----------------------------------------------------------------------

        public static void PermissionsIdleDelegate(BarItem item)
        {
            var parOrContTrl = item.GetDataOrContextTrl();
            if (parOrContTrl == null)
            {
                item.Enabled = false;
                item.Visibility = BarItemVisibility.Never;
            }
            else
            {
                if (Toad.SqlServer.Common.Utils.IsAzure(parOrContTrl.Connection) && BultinPermissions.IsServerPermissions(parOrContTrl))
                {
                    item.Enabled = false;
                    item.Visibility = BarItemVisibility.Never;
                }
                else
                {
                    if (parOrContTrl.Connection.Version.Major >= 9)
                    {
                        ServerRoleTrl servRoleTrl = parOrContTrl as ServerRoleTrl;

                        if ((servRoleTrl != null) && servRoleTrl.IsFixedRole
                            && (String.Compare(servRoleTrl.Name, "public", true) != 0))
                        {
                            item.Enabled = false;
                            item.Visibility = BarItemVisibility.Always;
                        }
                        else
                        {
                            item.Enabled = true;
                            item.Visibility = BarItemVisibility.Always;
                        }
                    }
                    else
                    {
                        item.Enabled = false;
                        item.Visibility = BarItemVisibility.Never;
                    }
                }
            }
        }

        public static void IdleDelegate_Database(BarItem item)
        {
            bool enabled = false;
            ITrl[] itrls = null;

            if (DoeUtils.IsValidTrlType(item, "DATABASE", out itrls))
            {
                bool bSnapshotNotFound;
                {
                    bool bSnapshotFound = itrls.Select(itrl => (DatabaseTrl)itrl)
                        .Any(databaseTrlPar => databaseTrlPar.IsSnapshot);
                    bSnapshotNotFound = itrls.Select(itrl => (DatabaseTrl)itrl)
                        .Any(databaseTrlPar => !databaseTrlPar.IsSnapshot);

                    if (bSnapshotFound ^ bSnapshotNotFound)
                    {
                        var selTrlStatusCond = new Func<DatabaseTrl, bool>(databaseTrlPar =>
                            {
                                var canExecCond = true;
                                if (bSnapshotFound)
                                {   // Snapshots are always read-only. Always disable for snapshots.
                                    canExecCond = false;
                                }
                                else
                                {
                                    canExecCond = ActionHandler.Databases.DatabaseActionHandler.IsDatabaseDataAccessableOnStatus(databaseTrlPar);
                                    if (canExecCond)
                                    {
                                        if (databaseTrlPar.ReadOnly)
                                        {
                                            canExecCond = false;
                                        }
                                        if (databaseTrlPar.IsFederated)
                                        {
                                            canExecCond = false;
                                        }
                                    }
                                } //if
                                return !canExecCond;
                            });

                        if (!itrls.Select(itrl => (DatabaseTrl)itrl).Any(selTrlStatusCond))
                        {
                            enabled = true;
                        } //if
                    } //if
                } //if
            } //if

            item.Enabled = enabled;
        }

        public override ScriptInfo GetScript()
        {
            var scriptInfo = new ScriptInfo();
            var notificationInfo = new NotificationInfo(Notification.ObjectActivity.Change, Trl);

            string headerScript = null;
            if (ShowPermissionPage)
            {
                var sb = new System.Text.StringBuilder(Toad.SqlServer.Common.ScriptUtils.DefaultObjectScriptLength);
                headerScript = _permissionsPageControl.GetScript(sb, ScriptOptions.GetScriptOptionsForDOE(Connection)).ToString();
            }

            string sUseScript = String.Empty;
            string sPageSecurablesScript = String.Empty;
            if (pageSecurables != null)
            {
                if ((Trl.Parser.Type == "USER") || (Trl.Parser.Type == "ROLE")
                    || BultinPermissions.IsServerPermissions(Trl))
                {
                    sPageSecurablesScript = pageSecurables.GenerateScript();
                    sUseScript = pageSecurables.GetUseScript();
                }
            }

            // USE script line should terminate ALL GRANTs.
            if (String.IsNullOrEmpty(headerScript) || headerScript.Trim().Length < 1)
            {
                if (!String.IsNullOrEmpty(sPageSecurablesScript) && !sPageSecurablesScript.StartsWith("USE "))
                {
                    sPageSecurablesScript = sUseScript + sPageSecurablesScript;
                }
            }

            _lastScript = headerScript + sPageSecurablesScript;
            notificationInfo.Append(_lastScript);

            scriptInfo.NotificationInfo.Add(notificationInfo);
            return scriptInfo;
        }
        string _lastScript = String.Empty;

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            Cache.LiveCache.InvalidateCache(Trl.Location, true);
        }
    }
}
