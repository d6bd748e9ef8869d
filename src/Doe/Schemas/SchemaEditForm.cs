/*
 * Dialog for creating, copying or altering a database schema. The constructor builds the controls
 * and help topics. Initialize, an override of the base form's hook, adds an extended properties
 * page unless the platform is Azure, loads the collation comparison style and sets up the name
 * control for the current action type. GetScript validates the entered name and fills a
 * SchemaProperties object, reusing the one loaded in Initialize when altering. It returns a
 * ScriptInfo holding either errors or one notification with the schema script and any extended
 * properties script.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Schemas;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Schemas
{
    /// <summary>
    /// Schema editor form; its single designer page is GeneralPage, and an extended properties page
    /// is added at run time on non-Azure platforms.
    /// </summary>
    public sealed class SchemaEditForm : SqlServerDoeForm
    {
        #region Members

        /// <summary>
        /// Stays null on Azure, so every later use is guarded by a null check or a non-Azure test.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPage pageExtended = null;
        /// <summary>
        /// None means the value has not been looked up yet; Initialize fetches it from the database
        /// at most once.
        /// </summary>
        private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;

        /// <summary>
        /// Loaded from the Trl in Initialize when altering, and replaced by a fresh instance in
        /// GetScript when creating.
        /// </summary>
        private SchemaProperties properties;

        #endregion

        #region Constructor

        public SchemaEditForm()
        {
            // Must run before MyInit, which overwrites help settings that InitializeComponent
            // leaves empty.
            InitializeComponent();
            this.MyInit();
        }

        #endregion Constructor

        #region Methods

        #region Protected

        /// <summary>
        /// Sets up the form for the current action type and wires the name-change and form-closing
        /// handlers.
        /// </summary>
        protected override void Initialize()
        {
            // The page and its help topic are created and added to both Controls and Pages only
            // when the platform is not Azure.
            if (!SSPlatforms.IsAzure)
            {
                // Create the extended properties page
                this.pageExtended = new ExtendedPropertiesPage();
                this.Controls.Add(pageExtended);

                this.Pages.Add(pageExtended);

                helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
                helpTopicProvider.SetHelpTopic(pageExtended, @"Define_Extended_Properties.htm");
            }

            base.Initialize();

            if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                // Comparison style comes from the database at the Trl's location; it is handed to
                // the extended properties page so it can compare property names the same way.
                _enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this.Trl.Location, this.Connection);
            }

            if (this.pageExtended != null)
            {
                this.pageExtended.ComparisonStyle = _enumCollationComparisonStyle;
            }

            // Alter loads the existing schema's properties so the name control can show the
            // current owner and name.
            if (IsAlter)
            {
                properties = new SchemaProperties(this.Trl);
                // Alter passes the schema's current owner and name plus the Alter action type to
                // the name control.
                NameControl.ActivateControl(this.Trl.Parser.Schema, properties.SchemaOwner, properties.SchemaName, this.Trl, EnumActionType.Alter, true);

                if (this.pageExtended != null)
                {
                    this.pageExtended.Initialize(ActionType,
                                               ExtendedPropsObjectInfo.GetSchemaObjectInfo(this.Trl.Parser.Schema, this.Trl.Name),
                                               new Quest.Toad.SqlServer.Trl.Schemas.SchemaExtendedPropertiesTrl(this.Trl.Location + "/EXTENDEDPROPERTIES", this.Connection));
                }
            }
            else if (IsCreate || IsCreateLike)
            {
                // Create and create-like only need the Trl and the schema part of its parser; no
                // properties object exists yet.
                NameControl.ActivateControl(this.Trl, this.Trl.Parser.Schema);
            }

            // Keeps ContextDatabaseForAzure and DatabaseObject in step with whatever the user
            // types.
            NameControl.TextAnyDataChanged += new System.EventHandler(objectNameControl_TextAnyDataChanged);

            if (this.pageExtended != null)
            {
                // Lets the extended properties page run its closing logic before the form closes.
                this.FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
            }
        }

        protected override bool LoadOrNotGroupExecutionPage()
        {
            // Returns true unconditionally, so this decision is the same for every schema action.
            return true;
        }

        #endregion Protected

        #region Private

        /// <summary>
        /// Sets the object type name and help topics; the help values replace the empty ones
        /// InitializeComponent assigned.
        /// </summary>
        private void MyInit()
        {
            DatabaseType = Quest.Toad.Db.ToadObjectType.Schema.ToString();
            helpTopicProvider.SetHelpFile(GeneralPage, "TS20.chm");
            helpTopicProvider.SetHelpTopic(GeneralPage, @"Schemas\Define_Schema_Properties.htm");

            //sql page
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        private void objectNameControl_TextAnyDataChanged(object sender, System.EventArgs e)
        {
            // Copies the name control's database and object name into the form each time its text
            // changes.
            this.ContextDatabaseForAzure = NameControl.DatabaseName;
            this.DatabaseObject = NameControl.ObjectName;
        }

        protected override bool HandleType(Quest.Toad.Trl.ITrl trl)
        {
            // Accepts a Trl only if it uses this very connection object and is a schema Trl.
            return trl.Connection == this.Connection && trl is Quest.Toad.SqlServer.Trl.Schemas.SchemaTrl;
        }

        protected override Quest.Toad.SqlServer.Trl.BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, Quest.Toad.Db.IConnection connection)
        {
            // Existence checks for schemas go through a SchemaPropertiesTrl built on the given
            // location and connection.
            return new Quest.Toad.SqlServer.Trl.Schemas.SchemaPropertiesTrl(propertiesTrlLocation, connection);
        }

        #endregion Private

        #endregion Methods

        #region Overrides

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // The name control is reloaded after the base refresh so it shows the refreshed data.
            NameControl.RefreshData();
        }

        public override ScriptInfo GetScript()
        {
            // Clears the error icons left by an earlier call before running the checks again.
            errorProvider.Clear();

            ScriptInfo errors = new ScriptInfo();

            // Both name checks run independently, so one call can report both an empty name and a
            // duplicate name.
            if (String.IsNullOrEmpty(NameControl.ObjectName))
            {
                string description = Global.GetString(typeof(SchemaEditForm), "Missing Name");
                string message = Global.GetString(typeof(SchemaEditForm), "You must specify a schema name");
                ScriptError scriptError = new ScriptError(description, message, GeneralPage, NameControl.MissingNameExceptionPlace);
                errorProvider.SetError(NameControl.MissingNameExceptionPlace, scriptError.Description);
                errors.Errors.Add(scriptError);
            }

            // A copy must not take the name of the schema it copies (the form's Trl).
            if (IsCreateLike && NameControl.ObjectName == this.Trl.Name)
            {
                string description = Global.GetString(typeof(SchemaEditForm), "Invalid Name");
                string message = Global.GetString(typeof(SchemaEditForm), "This schema already exists. Please specify a different schema name.");
                ScriptError scriptError = new ScriptError(description, message, GeneralPage, NameControl.MissingNameExceptionPlace);
                errorProvider.SetError(NameControl.MissingNameExceptionPlace, scriptError.Description);
                errors.Errors.Add(scriptError);
            }

            // No script is built while any error exists; the caller then gets back only the error
            // list.
            if (errors.Errors.Count == 0)
            {
                // All the properties are okay
                ScriptOptions options = ScriptOptions.GetScriptOptionsForDOE(Connection);

                NotificationInfo notificationInfo = null;
                String script;

                // Alter reuses the properties loaded in Initialize, so Initialize must have run
                // with IsAlter set; only the owner is taken from the name control.
                if (ActionType == EnumActionType.Alter)
                {
                    properties.ScriptOptions = options;

                    properties.SchemaOwner = NameControl.SchemaName;

                    notificationInfo = new NotificationInfo(Notification.ObjectActivity.Edit, this.Trl);
                    script = properties.GetAlterScript();
                }
                else
                {
                    // Create and create-like start from empty properties filled from the name
                    // control.
                    properties = new SchemaProperties();

                    properties.ScriptOptions = options;
                    properties.SSPlatforms = new SSSqlPlatforms(Connection);
                    properties.SchemaDatabase = NameControl.DatabaseName;
                    properties.SchemaOwner = NameControl.SchemaName;
                    properties.SchemaName = NameControl.ObjectName;

                    // Builds the new schema's Trl from the form's Trl; the Schema slot gets the
                    // database name. For database "Sales" and name "audit", Schema is "Sales" and
                    // DatabaseObject is "audit".
                    Quest.Toad.Trl.TrlParser parser = new Quest.Toad.Trl.TrlParser(this.Trl);
                    parser.Type = "SCHEMA";
                    parser.Schema = NameControl.DatabaseName;
                    parser.DatabaseObject = NameControl.ObjectName;

                    SSSqlPlatforms platforms = options.SSPlatforms;
                    // Azure is read here from the script options; the page must exist whenever
                    // this is false.
                    if (!platforms.IsAzure)
                    {
                        // Points the extended properties page at the new schema so its script
                        // names the right object.
                        this.pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetSchemaObjectInfo(NameControl.DatabaseName, NameControl.ObjectName));
                    }

                    // Create notifications use the Trl of the new schema, unlike alter, which uses
                    // the form's Trl.
                    notificationInfo = new NotificationInfo(Notification.ObjectActivity.Create, new Quest.Toad.SqlServer.Trl.Schemas.SchemaTrl(parser.ToString(), this.Connection));
                    script = properties.GetCreateScript();
                }

                notificationInfo.Append(script);

                // The extended properties script follows the schema script in the same
                // notification.
                if (!options.SSPlatforms.IsAzure)
                {
                    notificationInfo.Append(this.pageExtended.GenerateScript(false));
                }

                // Exactly one notification is added on success.
                errors.NotificationInfo.Add(notificationInfo);
            }

            return errors;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the error provider, so disposing it releases that provider.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Overrides

        #region MicroController variables and code (Don't modify this code.)

        /// <summary>
        /// Designer fields; GeneralPage hosts NameControl, and errorProvider is owned by
        /// components.
        /// </summary>
        private Quest.Toad.Doe.Base.DoePageControl GeneralPage;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private ObjectNameControl NameControl;
        private IContainer components;

        /// <summary>
        /// Designer layout code; it sets empty help values that MyInit later replaces.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchemaEditForm));
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.GeneralPage = new Quest.Toad.Doe.Base.DoePageControl();
            this.NameControl = new ObjectNameControl();
            this.GeneralPage.SuspendLayout();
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
            this.GeneralPage.Controls.Add(this.NameControl);
            this.GeneralPage.Description = null;
            this.helpTopicProvider.SetHelpFile(this.GeneralPage, "");
            this.helpTopicProvider.SetHelpTopic(this.GeneralPage, "");
            this.GeneralPage.ImageIndex = 44;
            resources.ApplyResources(this.GeneralPage, "GeneralPage");
            this.GeneralPage.Name = "GeneralPage";
            this.GeneralPage.ShowLabel = false;
            this.GeneralPage.ShowPage = true;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // NameControl
            // 
            this.NameControl.Appearance.Options.UseFont = true;
            this.NameControl.CanGiveFocus = false;
            this.NameControl.DatabaseName = "";
            resources.ApplyResources(this.NameControl, "NameControl");
            this.helpTopicProvider.SetHelpFile(this.NameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.NameControl, "");
            this.NameControl.Name = "NameControl";
            this.NameControl.ObjectName = "";
            this.NameControl.SchemaName = "";
            // 
            // SchemaEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GeneralPage);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Schemas\\Define_Schema_Properties.htm");
            this.Name = "SchemaEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.GeneralPage});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.GeneralPage, 0);
            this.GeneralPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
