/*
 * Edits a SQL Server Resource Governor resource pool in a one-page object editor. Initialize
 * builds a PoolProperties from the form's Trl and action type, seeds the name control from it and
 * binds the property grid. After that, each name edit is copied into both the form's
 * DatabaseObject and the PoolProperties. GetScript validates the name first and, only when no
 * errors are found, wraps the PoolProperties script in one Modify notification.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    public class PoolEditForm : SqlServerDoeForm
    {
        private PoolProperties _poolProperties;

        public PoolEditForm()
        {
            InitializeComponent();
            // The handler writes into _poolProperties, which is created only in Initialize, so it
            // relies on name changes arriving after Initialize has run.
            _poolNameEditControl.TextAnyDataChanged += new EventHandler(_poolNameEditControl_TextAnyDataChanged);
            this.ShowSqlPage = true;
            this.AutoCommit = true;

            // InitializeComponent has already set a different help file and topic on the form, so
            // these two calls replace them.
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Resource_Governor/Define_General_Resource_Pool_Prop.htm");
        }

        protected override bool HandleType(ITrl trl)
        {
            return trl.Connection == base.Connection;
        }

        protected override void Initialize()
        {
            this.DatabaseType = DoeUtils.GetGlobalizedName(Quest.Toad.Db.ToadObjectType.ResourcePool);
            _poolProperties = new PoolProperties(this.Trl, this.ActionType);
            /*
             * Initialize _poolproperties
             * Once that has taken place
             * Initialize the control with resource pool name
             */
            _poolNameEditControl.ActivateControl(_poolProperties.PoolName, this.Trl, this.ActionType);
            // The grid edits the same PoolProperties object that GetScript scripts later, so grid
            // changes go straight into the generated script.
            _poolPropertyGrid.SelectedObject = _poolProperties;
            base.Initialize();
        }

        void _poolNameEditControl_TextAnyDataChanged(object sender, System.EventArgs e)
        {
            // On every text change, both the form's object name and the pool's name are taken from
            // the control.
            this.DatabaseObject = _poolNameEditControl.ObjectName;
            _poolProperties.PoolName = _poolNameEditControl.ObjectName;
        }

        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();

            // On failure, the returned ScriptInfo holds only the errors and no notification.
            bool valid = this.CheckForErrors(scriptInfo);

            if (valid == false)
            {
                return scriptInfo;
            }

            // For a valid name the result carries exactly one notification, and its text is the
            // pool script.
            NotificationInfo notificationInfo = new NotificationInfo(Notification.ObjectActivity.Modify, this.Trl);

            string preScript = _poolProperties.GetScript();
            notificationInfo.Append(preScript);

            scriptInfo.NotificationInfo.Add(notificationInfo);

            return scriptInfo;
        }

        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            ScriptError error = null;

            // Clears the marks left by the previous validation, so fields that have since been
            // fixed lose their error icons.
            errorProvider.Clear();

            // The two checks exclude each other: an empty name can never equal "internal" or
            // "default". So at most one error is added per call.
            if (String.IsNullOrEmpty(_poolNameEditControl.ObjectName))
            {
                error = new ScriptError(Global.GetString(typeof(PoolEditForm), "Missing Name"),
                                        Global.GetString(typeof(PoolEditForm), "You must specify a pool name"),
                                        this._doePageGeneral,
                                        _poolNameEditControl.MissingNameExceptionPlace,
                                        null);
                this.errorProvider.SetError(_poolNameEditControl.MissingNameExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }

            // Reserved names are rejected only when the pool is not flagged SystemObject. The
            // comparison is case-sensitive, so "Internal" passes it.
            if (!_poolProperties.SystemObject)
            {
                if (_poolNameEditControl.ObjectName == "internal" 
                            || _poolNameEditControl.ObjectName == "default")
                {
                    error = new ScriptError(Global.GetString(typeof(PoolEditForm), "Invalid Name"),
                                            Global.GetString(typeof(PoolEditForm), "You cannot use '{0}'", _poolNameEditControl.ObjectName),
                                            this._doePageGeneral,
                                            _poolNameEditControl.MissingNameExceptionPlace,
                                            null);
                    this.errorProvider.SetError(_poolNameEditControl.MissingNameExceptionPlace, error.Description);
                    scriptInfo.Errors.Add(error);
                }
            }
            // The count covers every error in the passed ScriptInfo, so errors added before this
            // call would also fail validation. GetScript always passes a fresh one.
            return (scriptInfo.Errors.Count <= 0);
        }

        #region Windows Forms Designer generated code

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PoolEditForm));
            this._doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this._poolPropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._poolNameEditControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._doePageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // _doePageGeneral
            // 
            this._doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this._doePageGeneral.Controls.Add(this._poolPropertyGrid);
            this._doePageGeneral.Controls.Add(this._poolNameEditControl);
            this._doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(_doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic((System.Windows.Forms.Control)_doePageGeneral, "");
            this._doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this._doePageGeneral, "_doePageGeneral");
            this._doePageGeneral.Name = "_doePageGeneral";
            this._doePageGeneral.ShowLabel = false;
            this._doePageGeneral.ShowPage = true;
            // 
            // _poolPropertyGrid
            // 
            resources.ApplyResources(this._poolPropertyGrid, "_poolPropertyGrid");
            this.helpTopicProvider.SetHelpFile(_poolPropertyGrid, "");
            this.helpTopicProvider.SetHelpTopic((System.Windows.Forms.Control)_poolPropertyGrid, "");
            this._poolPropertyGrid.Name = "_poolPropertyGrid";
            this._poolPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._poolPropertyGrid.ToolbarVisible = false;
            this._poolPropertyGrid.ToolbarVisibleWithoutFail = false;
            // 
            // _poolNameEditControl
            // 
            this._poolNameEditControl.Appearance.Options.UseFont = true;
            this._poolNameEditControl.CanGiveFocus = false;
            this._poolNameEditControl.DatabaseName = "";
            resources.ApplyResources(this._poolNameEditControl, "_poolNameEditControl");
            this.helpTopicProvider.SetHelpFile(_poolNameEditControl, "");
            this.helpTopicProvider.SetHelpTopic((System.Windows.Forms.Control)_poolNameEditControl, "");
            this._poolNameEditControl.Name = "_poolNameEditControl";
            this._poolNameEditControl.ObjectName = "";
            this._poolNameEditControl.SchemaName = "";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // PoolEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic((System.Windows.Forms.Control)this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "PoolEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this._doePageGeneral});
            this.ShowRefresh = true;
            this.Controls.SetChildIndex(this._doePageGeneral, 0);
            this._doePageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private DoePageControl _doePageGeneral;
        private BasePropertyGrid _poolPropertyGrid;
        private ObjectNameControl _poolNameEditControl;
        private System.Windows.Forms.ErrorProvider errorProvider;
    }
}
