/*
 * Editor form for a Resource Governor workload group. Its single general page holds a name control
 * and a property grid, both bound to one WorkloadProperties object. Initialize builds that object
 * from the form's Trl and ActionType, and the name-change handler then copies each typed name into
 * both the form's DatabaseObject and the properties. GetScript first checks that a name is
 * present. If it is, GetScript wraps the properties' SQL in a Create notification inside a
 * ScriptInfo; if not, it returns the ScriptInfo carrying only the error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    public class WorkloadEditForm : SqlServerDoeForm
    {

        /// <summary>
        /// Created in Initialize, and the name-change handler dereferences it, so the handler
        /// relies on Initialize having run first.
        /// </summary>
        private WorkloadProperties _workloadProp;
        private IContainer components;
        private ErrorProvider errorProvider;
        private DoePageControl _doePageGeneral;
        private ObjectNameControl _workloadNameEditControl;
        private BasePropertyGrid _workloadPropertyGrid;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkloadEditForm"/> class.
        /// </summary>
        public WorkloadEditForm()
        {
            InitializeComponent();
            ShowSqlPage = true;
            AutoCommit = true;
            // Subscribed after InitializeComponent has created the control, so every name edit
            // reaches the properties object.
            _workloadNameEditControl.TextAnyDataChanged += NameEditControl_TextAnyDataChanged;
            helpTopicProvider.SetHelpFile(this, "TS20.chm");
            helpTopicProvider.SetHelpTopic(this, "Resource_Governor/Define_General_Workload_Prop.htm");
        }

        /// <summary>
        /// Handles the TextAnyDataChanged event of the NameEditControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void NameEditControl_TextAnyDataChanged(object sender, EventArgs e)
        {
            // Both the form's object name and the workload properties take the same text, so the
            // SQL page and the generated script agree on the name.
            DatabaseObject = _workloadNameEditControl.ObjectName;
            _workloadProp.WorkloadName = _workloadNameEditControl.ObjectName;
            
        }

        /// <summary>
        /// Handles the type.
        /// </summary>
        /// <param name="trl">The TRL.</param>
        protected override bool HandleType(ITrl trl)
        {
            // Any TRL on the same connection as this form is treated as one the form handles.
            return trl.Connection == Connection;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.WorkloadGroup);

            _workloadProp = new WorkloadProperties(Trl, ActionType);
            // The name control starts from the properties' name, so an edit shows the existing
            // workload name.
            _workloadNameEditControl.ActivateControl(_workloadProp.WorkloadName, Trl, ActionType);
            _workloadPropertyGrid.SelectedObject = _workloadProp;

            // The base initialization runs last, after the properties object and the grid binding
            // exist.
            base.Initialize();
        }

        /// <summary>
        /// Gets the script information.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();
            // On a validation failure the returned ScriptInfo carries the errors and no SQL.
            if (CheckForErrors(scriptInfo) == false)
            {
                return scriptInfo;
            }

            // The notification activity is Create whatever the ActionType is.
            NotificationInfo notificationInfo = new NotificationInfo(Quest.Toad.Notification.ObjectActivity.Create, Trl);
            string sql = _workloadProp.GetScript();
            notificationInfo.Append(sql);
            scriptInfo.NotificationInfo.Add(notificationInfo);

            return scriptInfo;
        }

        /// <summary>
        /// Checks for for errors.
        /// </summary>
        /// <param name="scriptInfo">The script info.</param>
        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            ScriptError scriptError = null;

            // Clearing first removes a marker left by an earlier check, so a name that has been
            // filled in no longer shows the error.
            errorProvider.Clear();

            if (string.IsNullOrEmpty(_workloadNameEditControl.ObjectName))
            {
                scriptError = new ScriptError(
                    Global.GetString(typeof(WorkloadEditForm), "Missing Name"),
                    Global.GetString(typeof(WorkloadEditForm), "You must specify a workload name"),
                    _doePageGeneral, _workloadNameEditControl.MissingNameExceptionPlace);

                // The error icon is attached to the name control's missing-name location, the same
                // place the ScriptError points to.
                errorProvider.SetError(_workloadNameEditControl.MissingNameExceptionPlace, scriptError.Description);
                scriptInfo.Errors.Add(scriptError);
            }
            // The result counts every error in scriptInfo, not only the one added here; true means
            // none.
            return scriptInfo.Errors.Count <= 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WorkloadEditForm));
            this.errorProvider = new ErrorProvider(this.components);
            this._doePageGeneral = new DoePageControl();
            this._workloadPropertyGrid = new BasePropertyGrid();
            this._workloadNameEditControl = new ObjectNameControl();
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            this._doePageGeneral.SuspendLayout();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, (string[])null);

            // errorProvider
            this.errorProvider.ContainerControl = this;

            // _doePageGeneral
            this._doePageGeneral.BackColor = Color.FromArgb(235, 236, 239);
            this._doePageGeneral.Controls.Add(this._workloadPropertyGrid);
            this._doePageGeneral.Controls.Add(this._workloadNameEditControl);
            this._doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this._doePageGeneral, "");
            this._doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this._doePageGeneral, "_doePageGeneral");
            this._doePageGeneral.Name = "_doePageGeneral";
            this._doePageGeneral.ShowLabel = false;
            this._doePageGeneral.ShowPage = true;

            // _workloadPropertyGrid
            resources.ApplyResources(this._workloadPropertyGrid, "_workloadPropertyGrid");
            this.helpTopicProvider.SetHelpFile(this._workloadPropertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this._workloadPropertyGrid, "");
            this._workloadPropertyGrid.Name = "_workloadPropertyGrid";
            this._workloadPropertyGrid.PropertySort = PropertySort.Categorized;
            this._workloadPropertyGrid.ToolbarVisible = false;
            this._workloadPropertyGrid.ToolbarVisibleWithoutFail = false;

            // _workloadNameEditControl
            this._workloadNameEditControl.Appearance.Options.UseFont = true;
            this._workloadNameEditControl.CanGiveFocus = false;
            this._workloadNameEditControl.DatabaseName = "";
            resources.ApplyResources(this._workloadNameEditControl, "_workloadNameEditControl");
            this.helpTopicProvider.SetHelpFile(this._workloadNameEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this._workloadNameEditControl, "");
            this._workloadNameEditControl.Name = "_workloadNameEditControl";
            this._workloadNameEditControl.ObjectName = "";
            this._workloadNameEditControl.SchemaName = "";

            // WorkloadEditForm
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "WorkloadEditForm";
            this.Pages.AddRange(new DoePageControl[] { this._doePageGeneral });
            this.ShowRefresh = true;
            this.Controls.SetChildIndex(this._doePageGeneral, 0);
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            this._doePageGeneral.ResumeLayout(false);
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }


    }
}
