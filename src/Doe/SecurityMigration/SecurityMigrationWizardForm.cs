using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Quest.FastData;
using Quest.Toad.Controls.Wizard;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Databases;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Doe.SecurityMigration.Sheets;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurityMigration
{
    /// <summary>
    /// The security migration wizard: the security objects checked on the Security Objects page
    /// (the logins of the wizard's server, and the users and roles of its databases) are migrated
    /// to the servers and databases checked on the Target Databases page. The targets are the
    /// servers open in the host; the databases of a server are read when its branch is first
    /// expanded. Finish opens, for each checked server, an editor on it with the script.
    /// </summary>
    public sealed class SecurityMigrationWizardForm : BaseDoeWizardForm
    {
        #region Fields

        private Quest.Toad.Controls.Wizard.WizardPage pageObjects;
        private Quest.Toad.Controls.Wizard.WizardPage pageTargets;
        private Quest.Toad.Controls.Wizard.WizardPage pageOptions;
        private SecurityObjectsTree objectsTree;
        private TargetDBsSheet targetDBsSheet;
        private OptionsSheet optionsSheet;

        private ServerOrDBProperties _servers;

        #endregion

        #region Constructors

        public SecurityMigrationWizardForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Designer generated code

        private void InitializeComponent()
        {
            this.pageObjects = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageTargets = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageOptions = new Quest.Toad.Controls.Wizard.WizardPage();
            this.objectsTree = new SecurityObjectsTree();
            this.targetDBsSheet = new TargetDBsSheet();
            this.optionsSheet = new OptionsSheet();
            this.wizard1.SuspendLayout();
            this.pageObjects.SuspendLayout();
            this.pageTargets.SuspendLayout();
            this.pageOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // wizard1
            //
            this.wizard1.Controls.Add(this.pageObjects);
            this.wizard1.Controls.Add(this.pageTargets);
            this.wizard1.Controls.Add(this.pageOptions);
            this.wizard1.Pages.AddRange(new Quest.Toad.Controls.Wizard.WizardPage[] {
                this.pageObjects,
                this.pageTargets,
                this.pageOptions});
            //
            // pageObjects
            //
            this.pageObjects.Controls.Add(this.objectsTree);
            this.helpTopicProvider.SetHelpFile(this.pageObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.pageObjects, "");
            this.pageObjects.Name = "pageObjects";
            this.pageObjects.PageTitle = Global.GetString(typeof(SecurityMigrationWizardForm), "Security Objects");
            this.pageObjects.Description = Global.GetString(typeof(SecurityMigrationWizardForm), "Check the logins, users and roles to migrate.");
            //
            // objectsTree
            //
            this.objectsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectsTree.Name = "objectsTree";
            this.objectsTree.TabIndex = 0;
            //
            // pageTargets
            //
            this.pageTargets.Controls.Add(this.targetDBsSheet);
            this.helpTopicProvider.SetHelpFile(this.pageTargets, "");
            this.helpTopicProvider.SetHelpTopic(this.pageTargets, "");
            this.pageTargets.Name = "pageTargets";
            this.pageTargets.PageTitle = Global.GetString(typeof(SecurityMigrationWizardForm), "Target Databases");
            this.pageTargets.Description = Global.GetString(typeof(SecurityMigrationWizardForm), "Check the servers and databases the security objects are migrated to.");
            //
            // targetDBsSheet
            //
            this.targetDBsSheet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.targetDBsSheet, "");
            this.helpTopicProvider.SetHelpTopic(this.targetDBsSheet, "");
            this.targetDBsSheet.Name = "targetDBsSheet";
            this.targetDBsSheet.TabIndex = 0;
            //
            // pageOptions
            //
            this.pageOptions.Controls.Add(this.optionsSheet);
            this.helpTopicProvider.SetHelpFile(this.pageOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.pageOptions, "");
            this.pageOptions.Name = "pageOptions";
            this.pageOptions.PageTitle = Global.GetString(typeof(SecurityMigrationWizardForm), "Options");
            this.pageOptions.Description = Global.GetString(typeof(SecurityMigrationWizardForm), "Set the migration options.");
            //
            // optionsSheet
            //
            this.optionsSheet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.optionsSheet, "");
            this.helpTopicProvider.SetHelpTopic(this.optionsSheet, "");
            this.optionsSheet.Name = "optionsSheet";
            this.optionsSheet.TabIndex = 0;
            this.pageOptions.CloseFromNext += new PageEventHandler(this.pageOptions_CloseFromNext);
            //
            // SecurityMigrationWizardForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 420);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SecurityMigrationWizardForm";
            this.Text = Global.GetString(typeof(SecurityMigrationWizardForm), "Security Migration Wizard");
            this.wizard1.ResumeLayout(false);
            this.pageObjects.ResumeLayout(false);
            this.pageTargets.ResumeLayout(false);
            this.pageOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The wizard starts on the selected security objects (logins, users, roles) of a
        /// connection.
        /// </summary>
        protected override Type TrlType
        {
            get { return typeof(ITrl); }
        }

        protected override bool HandleMultipleTrls
        {
            get { return true; }
        }

        /// <summary>
        /// Runs once the wizard's connection is set, before the form is shown: the objects tree is
        /// filled with the security objects of the wizard's server, the target tree with the open
        /// servers.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            objectsTree.ActivateControl(LoadObjects().DefaultView, "ID", "ParentID", null);
            // The objects show their names and types; their check states show as the rows' state images.
            foreach (DevExpress.XtraTreeList.Columns.TreeListColumn column in objectsTree.Columns)
                column.Visible = column.FieldName == "Name" || column.FieldName == "ObjectType";

            _servers = DatabaseObjectsLoader.LoadServers(Connection != null ? Connection.ConnectOptions : null);
            targetDBsSheet.NeedLoadBranch += targetDBsSheet_NeedLoadBranch;
            targetDBsSheet.ActivateControl(Connection, _servers);
            optionsSheet.ActivateControl();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// A server branch is filled with the server's databases when first expanded.
        /// </summary>
        private void targetDBsSheet_NeedLoadBranch(object sender, BeforeExpandEventArgs e)
        {
            if (e.Node != null)
                SecurityMigrator.LoadDatabases(e.Node);
        }

        /// <summary>
        /// Finish: for each checked target server, the checked objects' server script, then their
        /// script for each checked database of that server, open in an editor on the server.
        /// </summary>
        private void pageOptions_CloseFromNext(object sender, PageEventArgs e)
        {
            ServerOrDBProperties targets = SecurityMigrator.ExtractTreeObjectsChecked(_servers);
            foreach (ServerOrDBProperties server in targets.ChildrenItems)
            {
                bool bIsNewConnection;
                IConnection target = DatabaseObjectsLoader.FindAndOpenConnection(server, false, false, out bIsNewConnection);
                if (target == null)
                    continue;

                // The script machine stores what it reads from the server in the items it
                // scripts, so each script is made from a tree of its own.
                StringBuilder sb = new StringBuilder(SecurityMigrator.DefaultMigrationScriptLength);
                sb.Append(ScriptMachine.GetExecutionScriptServer(GetCheckedObjects(), Connection, target));
                List<string> databaseNames = new List<string>();
                SecurityMigrator.ExtractDBNames(server, databaseNames);
                foreach (string databaseName in databaseNames)
                {
                    sb.Append(ScriptMachine.GetExecutionScriptDB(GetCheckedObjects(), Connection, target, databaseName));
                }
                ScriptUtils.OpenScriptInEditor(sb.ToString(), target, null);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The rows of the objects tree, in the columns SecurityMigrator.ConvertToObjectTree reads
        /// (DBObjectItemFieldsIndex): the logins, then each database with its users (a user's
        /// login under it, the login it is created for) and roles.
        /// </summary>
        private DataTable LoadObjects()
        {
            DataTable table = new DataTable("SecurityObjects");
            table.Columns.Add("CheckState", typeof(CheckState));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("ParentID", typeof(int));
            table.Columns.Add("ObjectType", typeof(ToadObjectType));
            table.Columns.Add("ParentName", typeof(string));

            foreach (DBObjectIDStruct login in DatabaseObjectsLoader.GetDatabaseObjects(Connection, null, ToadObjectType.Login))
                AddObject(table, login.ObjectName, null, ToadObjectType.Login, null);

            foreach (DBObjectIDStruct database in DatabaseObjectsLoader.GetDatabaseObjects(Connection, null, ToadObjectType.Database))
            {
                string databaseName = database.ObjectName;
                DataRow rowDatabase = AddObject(table, databaseName, null, ToadObjectType.Database, null);
                foreach (FastRow user in Quest.Toad.SqlServer.Trl.Users.UserListTrl.GetUserListTrl(Connection, databaseName).FastTable)
                {
                    DataRow rowUser = AddObject(table, user.ReadSqlStringField("Name"), rowDatabase, ToadObjectType.User, databaseName);
                    string loginName = user.ReadSqlStringField("Login");
                    if (!string.IsNullOrEmpty(loginName))
                        AddObject(table, loginName, rowUser, ToadObjectType.Login, null);
                }
                foreach (DBObjectIDStruct role in DatabaseObjectsLoader.GetDatabaseObjects(Connection, databaseName, ToadObjectType.Role))
                    AddObject(table, role.ObjectName, rowDatabase, ToadObjectType.Role, databaseName);
            }
            return table;
        }

        /// <summary>
        /// IDs count from 1; a top-level row has parent 0.
        /// </summary>
        private static DataRow AddObject(DataTable table, string name, DataRow parent, ToadObjectType objectType, string databaseName)
        {
            return table.Rows.Add(CheckState.Unchecked, name, table.Rows.Count + 1, parent == null ? 0 : parent["ID"],
                objectType, (object)databaseName ?? DBNull.Value);
        }

        /// <summary>
        /// The objects tree as the script machine reads it, the unchecked objects left out.
        /// </summary>
        private SecurityObjectProperties GetCheckedObjects()
        {
            SecurityObjectProperties root = SecurityMigrator.ConvertToObjectTree(objectsTree);
            RemoveUnchecked(root);
            return root;
        }

        private static void RemoveUnchecked(DBObjectItem item)
        {
            for (int i = item.ChildrenItems.Count - 1; i >= 0; i--)
            {
                DBObjectItem child = (DBObjectItem)item.ChildrenItems[i];
                if ((CheckState)child.ItemProperties[(int)SecurityObjectProperties.PropertyID.CheckState] == CheckState.Unchecked)
                    item.ChildrenItems.RemoveAt(i);
                else
                    RemoveUnchecked(child);
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The objects tree: its rows are checked in their CheckState column.
        /// </summary>
        private sealed class SecurityObjectsTree : ObjectSelectionControl
        {
            public SecurityObjectsTree()
            {
                _sCheckStateFieldID = "CheckState";
            }
        }

        #endregion
    }
}
