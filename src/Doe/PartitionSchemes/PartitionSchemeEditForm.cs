/*
 * Drives an editor that creates, clones or alters a partition scheme and turns its settings into a
 * script. Initialize picks the action, builds one PartitionSchemeProperties object from the
 * current Trl and hands it to both child controls. It then wires events that keep the database and
 * scheme names in step between the name control and that object. A PartSchemeDoeAdditionalOptions
 * tag, when supplied, presets the partition function and filestream choice. GetScript checks the
 * name and filegroups, returns only the errors if any were found, and otherwise wraps the
 * generated script in a notification.
 */
namespace Quest.Toad.SqlServer.Doe.PartitionSchemes
{
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Controls;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Trl.PartitionFunctions;
    using Quest.Toad.SqlServer.Trl.PartitionSchemes;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using DevExpress.XtraEditors;

    public class PartitionSchemeEditForm : SqlServerDoeForm
    {
        private IContainer components;
        private DoePageControl doePageControlGeneral;
        private ObjectNameControl objectNameControl;
        private PartitionSchemeControl generalPartSchemeControl;

        /// <summary>
        /// Null until Initialize runs; the handlers and GetScript dereference it, so Initialize
        /// must have been called first.
        /// </summary>
        private PartitionSchemeProperties _partitionSchemeProperties;
        private ErrorProvider errorProvider;

        public PartitionSchemeEditForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(isDisposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartitionSchemeEditForm));
            this.doePageControlGeneral = new DoePageControl();
            this.generalPartSchemeControl = new PartitionSchemeControl();
            this.objectNameControl = new ObjectNameControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageControlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            //
            //globalImageListManager
            //
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            //
            //doePageControlGeneral
            //
            this.doePageControlGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.doePageControlGeneral.Controls.Add(this.generalPartSchemeControl);
            this.doePageControlGeneral.Controls.Add(this.objectNameControl);
            this.doePageControlGeneral.Description = null;
            resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
            this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "");
            this.doePageControlGeneral.ImageIndex = 44;
            this.doePageControlGeneral.Name = "doePageControlGeneral";
            this.doePageControlGeneral.ShowLabel = false;
            this.doePageControlGeneral.ShowPage = true;
            //
            //generalPartSchemeControl
            //
            this.generalPartSchemeControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.generalPartSchemeControl, "generalPartSchemeControl");
            this.helpTopicProvider.SetHelpFile(this.generalPartSchemeControl, "");
            this.helpTopicProvider.SetHelpTopic(this.generalPartSchemeControl, "");
            this.generalPartSchemeControl.Name = "generalPartSchemeControl";
            //
            //objectNameControl
            //
            this.objectNameControl.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.objectNameControl.Appearance.Options.UseBackColor = true;
            this.objectNameControl.Appearance.Options.UseFont = true;
            this.objectNameControl.CanGiveFocus = false;
            this.objectNameControl.DatabaseName = "";
            resources.ApplyResources(this.objectNameControl, "objectNameControl");
            this.helpTopicProvider.SetHelpFile(this.objectNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameControl, "");
            this.objectNameControl.Name = "objectNameControl";
            this.objectNameControl.ObjectName = "";
            this.objectNameControl.SchemaName = "";
            //
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            //
            //PartitionSchemeEditForm
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageControlGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "PartitionSchemeEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePageControlGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
            this.doePageControlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #region Handlers

        /// <summary>
        /// Defaults to Create. Initialize may replace it before the properties object is built, and
        /// that object is constructed with this value.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Create;

        protected override void Initialize()
        {
            base.Initialize();

            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.PartitionScheme);
            if (this.IsAlter)
            {
                this._actionType = EnumActionType.Alter;
            }

            // Checked after IsAlter, so when both flags are set the action ends as CreateLike.
            if (this.IsCreateLike)
            {
                this._actionType = EnumActionType.CreateLike;
            }

            // The properties object must exist before either control is activated, since one
            // control gets its names and the other gets the object itself.
            this._partitionSchemeProperties = new PartitionSchemeProperties(Trl, this._actionType);

            this.objectNameControl.ActivateControl(this._partitionSchemeProperties.DatabaseName, this._partitionSchemeProperties.PartSchemeName, Trl, this._actionType);
            this.generalPartSchemeControl.ActivateControl(this._partitionSchemeProperties);

            // Handlers are attached after activation, so change events raised during
            // ActivateControl reach no handler of this form.
            this.objectNameControl.ObjectNameChanged += new EventHandler(this.objectNameControl_ObjectNameChanged);
            this.objectNameControl.DataBaseNameChanged += new EventHandler(this.objectNameControl_DataBaseNameChanged);
            // Reverse direction: when the properties object changes its database, the new name is
            // pushed back into the name control.
            this._partitionSchemeProperties.DatabaseChanged += new EventHandler(this.dataBaseNameChanged);

            // Optional preset from the caller. The function name is resolved to a
            // PartitionFunctionTrl on the current connection and schema. OnPropertiesUpdated is
            // called once, after all three values are set. The filestream box is enabled unless
            // the options mark it read-only.
            if (this.CustomModeTag != null && this.CustomModeTag is PartSchemeDoeAdditionalOptions)
            {
                PartSchemeDoeAdditionalOptions options = (PartSchemeDoeAdditionalOptions)this.CustomModeTag;
                this._partitionSchemeProperties.PartitionFunctionTrl = PartitionFunctionTrl.GetTrl(this.Connection, Trl.Parser.Schema, options.PartitionFunction);
                this._partitionSchemeProperties.IsFilestream = options.IsFilestream;
                this._partitionSchemeProperties.PartFunctionReadonly = options.PartFunctionReadonly;
                this._partitionSchemeProperties.OnPropertiesUpdated();
                this.generalPartSchemeControl.IsFilestreamCheckEdit.Enabled = !options.IsFilestreamReadonly;
                this.generalPartSchemeControl.IsFilestreamCheckEdit.Checked = options.IsFilestream;
            }
        }

        private void dataBaseNameChanged(object sender, System.EventArgs e)
        {
            // The handler is detached while the name is copied, so a DataBaseNameChanged raised by
            // the assignment does not write the same value back into the properties object.
            this.objectNameControl.DataBaseNameChanged -= new System.EventHandler(this.objectNameControl_DataBaseNameChanged);
            this.objectNameControl.DatabaseName = this._partitionSchemeProperties.DatabaseName;
            this.objectNameControl.DataBaseNameChanged += new System.EventHandler(this.objectNameControl_DataBaseNameChanged);
        }

        private void objectNameControl_DataBaseNameChanged(object sender, EventArgs e)
        {
            this._partitionSchemeProperties.DatabaseName = this.objectNameControl.DatabaseName;
        }

        /// <summary>
        /// Keeps both the properties object and the form's DatabaseObject in step with the typed
        /// scheme name.
        /// </summary>
        private void objectNameControl_ObjectNameChanged(object sender, EventArgs e)
        {
            this._partitionSchemeProperties.PartSchemeName = this.objectNameControl.ObjectName;
            this.DatabaseObject = this.objectNameControl.ObjectName;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Claims only partition scheme Trls whose connection matches this form's own connection.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == Connection && trl is PartitionSchemeTrl;
        }

        /// <summary>
        /// Supplies the properties reader used to test whether an object already exists at the
        /// given location on the given connection.
        /// </summary>
        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new PartitionSchemePropsTrl(propertiesTrlLocation, connection);
        }

        #endregion

        #region IDoeForm

        /// <summary>
        /// Checks run before any scripting: a missing name, a create-like copy that keeps its
        /// source's scheme and database names, and an empty filegroup. Every error found is
        /// returned together, with no script.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            errorProvider.Clear();
            ScriptInfo result = new ScriptInfo();

            if (String.IsNullOrEmpty(this._partitionSchemeProperties.PartSchemeName))
            {
                string errorTitle = Global.GetString(typeof(PartitionSchemeEditForm), "Missing Name");
                string errorDescription = Global.GetString(typeof(PartitionSchemeEditForm), "You must specify a partition scheme name");
                ScriptError error = new ScriptError(errorTitle, errorDescription, this.doePageControlGeneral, this.objectNameControl.MissingNameExceptionPlace, null);
                this.errorProvider.SetError(this.objectNameControl.MissingNameExceptionPlace, error.Description);
                result.Errors.Add(error);
            }

            // A create-like copy that keeps both the original scheme name and the original
            // database would collide with its source. For example, cloning S1 in DB1 and leaving
            // the name S1 in DB1 fails here. Both tests are plain string equality.
            if (this.ActionType == EnumActionType.CreateLike && this._partitionSchemeProperties.PartSchemeName == this._partitionSchemeProperties.OriginalProperties.PartSchemeName && this._partitionSchemeProperties.DatabaseName == this._partitionSchemeProperties.OriginalProperties.DatabaseName)
            {
                string errorTitle = Global.GetString(typeof(PartitionSchemeEditForm), "Invalid Name");
                string errorDescription = Global.GetString(typeof(PartitionSchemeEditForm), "This partition scheme already exists. Please specify a different partition scheme name.");
                ScriptError error = new ScriptError(errorTitle, errorDescription, this.doePageControlGeneral, this.objectNameControl.MissingNameExceptionPlace, null);
                this.errorProvider.SetError(this.objectNameControl.MissingNameExceptionPlace, error.Description);
                result.Errors.Add(error);
            }

            // Only the first offending filegroup is reported, because the loop breaks after
            // scrolling the control to that row. A blank entry is allowed on a row marked next
            // used. For rows [FG1, blank, blank next-used], one error is raised at the second row.
            List<FilegroupRecord> filegroupList = this._partitionSchemeProperties.FilegroupsList;
            for (int i = 0; i < filegroupList.Count; i++)
            {
                if (string.IsNullOrEmpty(filegroupList[i].Filegroup) && !filegroupList[i].IsNextUsed)
                {
                    string errorTitle = Global.GetString(typeof(PartitionSchemeEditForm), "Empty filegroup");
                    string errorDescription = Global.GetString(typeof(PartitionSchemeEditForm), "You must specify a filegroup");
                    ScriptError error = new ScriptError(errorTitle, errorDescription, this.doePageControlGeneral, this.generalPartSchemeControl, this.generalPartSchemeControl.LabelControl);
                    this.generalPartSchemeControl.ScrollTo(filegroupList[i].Id);
                    this.errorProvider.SetError(this.generalPartSchemeControl.LabelControl, error.Description);
                    result.Errors.Add(error);
                    break;
                }
            }

            // Any error stops here, so no script or notification is produced.
            if (result.Errors.Count > 0)
            {
                return result;
            }

            // Creation and create-like are reported as a created object; alter sends activity
            // None.
            ObjectActivity activity = ObjectActivity.None;
            if (this._actionType == EnumActionType.Create || this._actionType == EnumActionType.CreateLike)
            {
                activity = ObjectActivity.Created;
            }

            // The script text comes from the properties object and is appended to a single
            // notification tied to the current Trl.
            string script = this._partitionSchemeProperties.GetScript();
            NotificationInfo notificationInfo = new NotificationInfo(activity, Trl);
            notificationInfo.Append(script);
            result.NotificationInfo.Add(notificationInfo);

            return result;
        }

        #endregion            
    }
}
