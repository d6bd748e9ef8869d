/*
 * Dialog for creating, creating-like or altering a database role. It has a general page and, on
 * SQL Server 2005 or later outside Azure, an extended properties page. Initialize picks the action
 * type, builds the RoleProperties model and binds it to the edit control, and the name text box
 * keeps the model and the form's object name in step. GetScript validates the model, joins the
 * role script with the extended-property script, adds a USE prefix when required, and wraps the
 * result in a notification. Execute asks for confirmation on blank application-role passwords and
 * flags the call as a real run while the base executes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Notification;
using System.Text;
using System.Data;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Roles
{
    /// <summary>
    /// Represents dialog form with user role properties and actions which could be applied to it.
    /// </summary>
    public sealed class RoleEditForm : SqlServerDoeForm
    {
        #region Members

        /// <summary>
        /// Created in the constructor rather than by the designer. It is shown only on
        /// 2005-or-later platforms that are not Azure.
        /// </summary>
        private ExtendedPropertiesPage pageExtended;
        private RoleProperties _roleProperties;
        /// <summary>
        /// True only while Execute runs. GetScript passes it to RoleProperties.GetScript so that a
        /// real run can be told apart from a script preview.
        /// </summary>
        private bool _realExecuteIndicator;

        #endregion

        #region Constructors

        public RoleEditForm()
        {
            this.InitializeComponent();
            pageExtended = new ExtendedPropertiesPage();
            this.Controls.Add(pageExtended);
            this.Pages.Add(pageExtended);

            this.helpTopicProvider.SetHelpFile(this.pageExtended, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageExtended, "Define_Extended_Properties.htm");
            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
        }
        #endregion

        #region Initialization and Termination

        /// <summary>
        /// All needed initializations.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.ScriptCashing = false;

            EnumActionType actionType = EnumActionType.Create;

            if (IsAlter)
            {
                actionType = EnumActionType.Alter;
            }
            // The checks run in sequence and later ones win, so CreateLike overrides Create and
            // Create overrides Alter. With no flag set, the type stays Create.
            if (IsCreate)
            {
                actionType = EnumActionType.Create;
            }
            if (IsCreateLike)
            {
                actionType = EnumActionType.CreateLike;
            }

            _roleProperties = new RoleProperties(Trl, actionType);
            DatabaseObject = _roleProperties.RoleName;
            DatabaseType = Global.GetString(typeof(RoleEditForm), "Role");
            this.roleEditControl.ActivateControl(_roleProperties);
            SSSqlPlatforms SSPlatforms2005 = this.SSPlatforms;
            if (SSPlatforms2005.Is2005OrLater)
            {
                if (!SSPlatforms.IsAzure)
                {
                    pageExtended.ShowPage = true;
                    // The page is loaded with existing values only for Alter and CreateLike, where
                    // a source role exists. Its closing handler is attached only in that case.
                    if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
                    {
                        pageExtended.ComparisonStyle = _enumCollationComparisonStyle;
                        pageExtended.Initialize(ActionType, ExtendedPropsObjectInfo.GetRoleInfo(this.Connection, _roleProperties.Database, _roleProperties.RoleName), new RoleExtendedPropertiesTrl(this.Trl.Location + "/EXTENDEDPROPERTIES", Connection));
                        this.FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
                    }
                }
                else
                {
                    this.pageExtended.ShowPage = false;
                }
            }
            else
            {
                this.pageExtended.ShowPage = false;
            }
            // Subscribed after _roleProperties is created, because the handler writes into it.
            this.roleEditControl.RoleNameControl.TextChanged +=
                new EventHandler(RoleNameControl_TextChanged);
        }

        protected override bool LoadOrNotGroupExecutionPage()
        {
            return true;
        }

        private void RoleNameControl_TextChanged(object sender, EventArgs e)
        {
            DatabaseObject = this.roleEditControl.RoleNameControl.Text;
            _roleProperties.RoleName = this.roleEditControl.RoleNameControl.Text;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            roleEditControl.SetEqualPanelsHeight();
        }

        /// <summary>
        /// Used to dermine how current SqlForm handles given ITrl object.
        /// </summary>
        /// <param name="trl"></param>
        /// <returns></returns>
        protected override bool HandleType(ITrl trl)
        {
            // Handles only role TRLs that use this form's own connection.
            return Connection == trl.Connection && trl is RoleTrl;
        }

        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new RolePropertiesTrl(propertiesTrlLocation, connection);
        }

        public override bool Execute()
        {
            _realExecuteIndicator = true;
            bool executed = false;
            try
            {
                DialogResult dialogResult = DialogResult.OK;
                // An application role with an empty password triggers a confirmation. Any answer
                // other than OK or Yes returns the user to the general page and skips execution.
                if (
                    String.IsNullOrEmpty(_roleProperties.Password) &&
                    (_roleProperties.RoleType == EnumRoleType.ApplicationRole)
                )
                {
                    dialogResult = ConfirmationForm.Show(ConfirmationButtons.YesNoCancel,
                                                          Global.GetString(typeof(RoleEditForm), "Warning"),
                                                          Global.GetString(typeof(RoleEditForm),
                                                                            "The blank password is a security risk. Are you sure you want to continue?"));

                    switch (dialogResult)
                    {
                        case DialogResult.OK:
                            break;
                        case DialogResult.Yes:
                            break;
                        default:
                            ActivePage = this.dpGeneral;
                            break;
                    }
                }

                if (dialogResult == DialogResult.OK || dialogResult == DialogResult.Yes)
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
                // Reset in finally so that an exception from the base Execute does not leave later
                // previews flagged as real runs.
                _realExecuteIndicator = false;
            }

            return executed;

        }

        public override ScriptInfo GetScript()
        {
            errorProvider.Clear();
            ScriptInfo scriptInfo = new ScriptInfo();

            // Refreshes the extended-properties target on every call, because the role name or
            // database may have changed since Initialize.
            pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetRoleInfo(this.Connection, _roleProperties.Database, _roleProperties.RoleName));
            string script = _roleProperties.GetScript(this._realExecuteIndicator);
            // The extended-property script is appended only for server major version 9 or higher.
            if (Connection.Version.Major >= 9)
            {
                script += this.pageExtended.GenerateScript(false);
            }
            script = ScriptUtils.SqueezeScript(script);

            // Adds a USE for the role's database when the platform is not Azure, the option is on,
            // the script has more than two characters and it does not already start with USE [.
            // For example, a role script in database Sales becomes USE with the bracketed name
            // Sales, then the go command, then the role script.
            if (!SSPlatforms.IsAzure && _roleProperties.ScriptOptions.UseStatementEnabled && script.Length > 2 && !script.StartsWith("USE ["))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(_roleProperties.Database));
                sb.AppendLine();
                ScriptUtils.AppendGoCommand(sb, _roleProperties.ScriptOptions);
                sb.AppendLine(script);
                script = ScriptUtils.SqueezeScript(sb.ToString());
            }

            ObjectActivity objectActivity = ObjectActivity.None;
            if (ActionType == EnumActionType.Alter)
            {
                objectActivity = ObjectActivity.Alter;
            }

            // Validation runs after the script is built. Any error collected here blocks the
            // notification further down.
            if (String.IsNullOrEmpty(_roleProperties.RoleName))
            {
                string title = Global.GetString(typeof(RoleEditForm), "Missing Name");
                string description = Global.GetString(typeof(RoleEditForm), "You must specify a role name.");
                ScriptError se = new ScriptError(title, description, this.dpGeneral, this.roleEditControl.RoleNameControl);
                this.errorProvider.SetError(this.roleEditControl.MissingNameExceptionPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            // A create-like is rejected while both the name and the database still equal those of
            // the source role.
            if ((_roleProperties.ActionType == EnumActionType.CreateLike) &&
                _roleProperties.RoleName == _roleProperties.RoleNameOriginal &&
                _roleProperties.Database == _roleProperties.RoleDatabaseOriginal)
            { 
                string title = Global.GetString(typeof(RoleEditForm), "Invalid Name");
                string description = Global.GetString(typeof(RoleEditForm), "This role already exists. Please specify a different role name.");
                ScriptError se = new ScriptError(title, description, this.dpGeneral, this.roleEditControl.MissingNameExceptionPlace);
                this.errorProvider.SetError(this.roleEditControl.RoleNameControl, se.Description);
                scriptInfo.Errors.Add(se);
            }

            // Only application roles check that the two password fields match; other role types
            // ignore them.
            if (
                _roleProperties.RoleType == EnumRoleType.ApplicationRole &&
                _roleProperties.Password != _roleProperties.Password2
            )
            {
                string title = Global.GetString(typeof(RoleEditForm), "Incorrect Password");
                string description = Global.GetString(typeof(RoleEditForm), "The password and confirm password fields do not match.");
                ScriptError se = new ScriptError(title, description, this.dpGeneral, this.roleEditControl.Lpg, "Password");
                scriptInfo.Errors.Add(se);
            }

            // A notification is added only when there are no errors and the script has more than
            // two characters. Otherwise the result carries just the errors, or nothing.
            if
                (
                    scriptInfo.Errors.Count == 0 &&
                    !String.IsNullOrEmpty(script) &&
                    script.Length > 2
                )
            {
                this.ContextDatabaseForAzure = _roleProperties.Database;
                // The TRL is built from the current model values, so a new or renamed role is
                // addressed by its new name.
                RoleTrl roleTrl = RoleTrl.GetRoleTrl(_roleProperties.Connection, _roleProperties.Database, _roleProperties.RoleName);
                NotificationInfo ni = new NotificationInfo(objectActivity, roleTrl);
                ni.Append(script);
                scriptInfo.NotificationInfo.Add(ni);
            }

            return scriptInfo;
        }

        #endregion

        #region Event Handling

        private void RoleEditForm_Load(object sender, EventArgs e)
        {
            // Focus moves to the edit control only for new roles; Alter leaves focus where it is.
            if (ActionType == EnumActionType.CreateLike || IsCreateLike || ActionType == EnumActionType.Create)
            {
                roleEditControl.SelectAndFocus();
            }
        }

        #endregion

        #region Handling error providers

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // The model cache is invalidated after the base refresh and before the control
            // reloads, so the control reads fresh data.
            _roleProperties.InvalidateCache();
            roleEditControl.RefreshData();
        }
        #endregion

        #region Windows.Forms

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleEditForm));
            this.dpGeneral = new DoePageControl();
            this.roleEditControl = new Quest.Toad.SqlServer.Doe.Roles.RoleEditControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.dpGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.globalImageListManager.SuspendLayout();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // dpGeneral
            // 
            this.dpGeneral.BackColor = System.Drawing.SystemColors.Control;
            this.dpGeneral.Controls.Add(this.roleEditControl);
            this.dpGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.dpGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpGeneral, "Roles\\Define_Role_Properties.htm");
            this.dpGeneral.ImageIndex = 44;
            resources.ApplyResources(this.dpGeneral, "dpGeneral");
            this.dpGeneral.Name = "dpGeneral";
            this.dpGeneral.ShowLabel = false;
            this.dpGeneral.ShowPage = true;
            // 
            // roleEditControl
            // 
            this.roleEditControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.roleEditControl.Appearance.Options.UseBackColor = true;
            this.roleEditControl.CanGiveFocus = true;
            resources.ApplyResources(this.roleEditControl, "roleEditControl");
            this.helpTopicProvider.SetHelpFile(this.roleEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.roleEditControl, "");
            this.roleEditControl.Name = "roleEditControl";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // RoleEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.dpGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Roles\\Define_Role_Properties.htm");
            this.Name = "RoleEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.dpGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Load += new System.EventHandler(this.RoleEditForm_Load);
            this.Controls.SetChildIndex(this.dpGeneral, 0);
            this.dpGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.globalImageListManager.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        private IContainer components;
        private DoePageControl dpGeneral;
        private RoleEditControl roleEditControl;
        private ErrorProvider errorProvider;

        /// <summary>
        /// Never changed in the code shown; Initialize passes it to the extended properties page as
        /// the comparison style.
        /// </summary>
        EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
    }
}
