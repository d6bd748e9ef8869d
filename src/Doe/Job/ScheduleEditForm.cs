/*
 * Edits a job schedule's settings, held in a ScheduleProperties object, through a name box, a
 * schedule-type radio group and a property grid that all write into that one object. The public
 * constructors take a connection, and optionally existing properties to alter. The parameterless
 * path sets lhsMode and leaves the properties to Initialize, which creates or loads them. In
 * lhsMode, GetScript turns the properties into a create or alter script wrapped in a notification
 * and Execute defers to the base form. Otherwise Execute only checks the name, closes with
 * DialogResult.OK and leaves the caller to read Properties. OnClosing blocks an OK close that has
 * not passed that check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Trl.Jobs;

namespace Quest.Toad.SqlServer.Doe.Job
{

    /// <summary>
    /// Represents a form for schedule editing.
    /// </summary>
    public sealed class ScheduleEditForm : SqlServerDoeForm
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleEditForm"/> class.
        /// </summary>
        /// <param name="con">The connection.</param>
        internal ScheduleEditForm(Toad.Db.IConnection con)
        {
            InitializeComponent();
            Connection = con;
            // New schedules start from empty properties bound to the same connection.
            pl = new ScheduleProperties(con);

            SetIcon(Common.Enums.EnumActionType.Create, 460);
            ActionType = Common.Enums.EnumActionType.Create;
            init();
        }

        internal void UpdateTitle()
        {
            // Re-running the name handler copies the current text into pl.Name and DatabaseObject.
            textName_EditValueChanged(this, new EventArgs());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleEditForm"/> class.
        /// </summary>
        /// <param name="con">The connection.</param>
        /// <param name="properties">The properties.</param>
        internal ScheduleEditForm(Toad.Db.IConnection con, ScheduleProperties properties)
        {
            InitializeComponent();
            Connection = con;
            // pl is assigned before textName.Text is set, so the null-guarded name handler can
            // write the name back if it fires.
            pl = properties;
            textName.Text = pl.Name;
            SetIcon(460);
            Operation = Toad.Util.Global.GetString(typeof(ScheduleEditForm), "Alter");
            DatabaseType = Toad.Util.Global.GetString(typeof(ScheduleEditForm), "Schedule");
            init();
        }

        private ScheduleEditForm()
        {
            InitializeComponent();
            lhsMode = true;
            if (pl != null)
                init();
        }

        #endregion


        #region Methods
        private void init()
        {
            // The out parameter receives the control that GetScript uses to anchor the
            // duplicate-name error.
            doeHeaderControl.Add("&Name:", textName, out _MissingNameExceptionPlace);

            DatabaseType = Toad.Util.Global.GetString(typeof(ScheduleEditForm), "Schedule");

            // Indexes 0 to 3 here must match the reverse mapping in
            // radioGroupScheduleType_SelectedIndexChanged and the item order in
            // InitializeComponent. Any other type leaves the selection unchanged.
            switch (pl.Type)
            {
                case EnumScheduleType.OneTime:
                    radioGroupScheduleType.SelectedIndex = 0;
                    break;
                case EnumScheduleType.Recurring:
                    radioGroupScheduleType.SelectedIndex = 1;
                    break;
                case EnumScheduleType.WithAgent:
                    radioGroupScheduleType.SelectedIndex = 2;
                    break;
                case EnumScheduleType.WhenCPUIdle:
                    radioGroupScheduleType.SelectedIndex = 3;
                    break;
            }

            // The grid edits pl directly, so no copy-back step is needed.
            propertyGrid.SelectedObject = pl;
        }

        /// <returns>A collection of scripts to execute</returns>
        public override Toad.Doe.ScriptInfo GetScript()
        {
            Toad.Doe.ScriptInfo execInfo = new Toad.Doe.ScriptInfo();
            errorProvider.Clear();

            // A create-like copy whose name was never changed would clash with the source
            // schedule. The error is attached to both the error provider and the script's error
            // list.
            if (ActionType == Common.Enums.EnumActionType.CreateLike && !pl.IsNameChanged())
            {
                Toad.Doe.ScriptError ex =
                    new Toad.Doe.ScriptError(
                        Toad.Util.Global.GetString(
                            typeof(ScheduleEditForm), "Invalid Name",
                            new object[] { }),
                        Toad.Util.Global.GetString(
                            typeof(ScheduleEditForm), "This schedule already exists. Please specify a different schedule name.",
                            new object[] { }), pageGeneral,
                        _MissingNameExceptionPlace, null);


                errorProvider.SetError(_MissingNameExceptionPlace, ex.Description);
                execInfo.Errors.Add(ex);
            }

            // A script is built only when validation found no errors and the form is in lhsMode.
            // Outside lhsMode the result carries errors only.
            if ((execInfo.Errors.Count == 0) && lhsMode)
            {
                Toad.Notification.ObjectActivity nType;
                Trl.Jobs.ScheduleTrl trl;

                // Create paths look up a ScheduleTrl by the new name and ID, while alter reuses
                // the form's existing Trl.
                if (IsCreate || IsCreateLike)
                {
                    trl = ScheduleTrl.GetScheduleTrl(Connection, pl.Name, pl.ID.ToString());
                    nType = Toad.Notification.ObjectActivity.Create;

                }
                else
                {
                    nType = Toad.Notification.ObjectActivity.Alter;
                    trl = this.Trl as ScheduleTrl;
                }

                Toad.Doe.NotificationInfo ni = new Toad.Doe.NotificationInfo(nType, trl);
                System.Text.StringBuilder sb = new System.Text.StringBuilder(SqlServer.Common.ScriptUtils.DefaultObjectScriptLength);
                pl.GenerateScript(false, sb); //Create Script and insert it
                ni.Append(sb.ToString());
                execInfo.NotificationInfo.Add(ni);
            }
            return execInfo;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns>
        /// true/false
        /// </returns>
        public override bool Execute()
        {
            if (lhsMode)
            {
                return base.Execute();
            }

            // checkedSuccess keeps the validation outcome so that OnClosing can tell a checked OK
            // close from an unchecked one.
            checkedSuccess = CheckErrors(GetScript());

            if (checkedSuccess)
            {
                this.DialogResult = DialogResult.OK;
                Close();
                // Success is signalled through DialogResult.OK and Close, so this path returns
                // false either way.
                return false;
            }
            return false;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Closing"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // An OK close that has not passed CheckErrors is cancelled, which applies only outside
            // lhsMode.
            if (!checkedSuccess && DialogResult == DialogResult.OK && !lhsMode)
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Handles the type.
        /// </summary>
        /// <param name="trl">The ITrl.</param>
        protected override bool HandleType(Toad.Trl.ITrl trl)
        {
            // Only schedule objects on this form's own connection are handled.
            return trl.Connection == Connection && trl is ScheduleTrl;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The description is refreshed on every read so callers see it match the current settings.
        /// The result is null while pl is unset.
        /// </summary>
        internal ScheduleProperties Properties
        {
            get
            {
                if (pl != null)
                    pl.UpdateDescription();

                return pl;
            }
        }

  #endregion
        #region Fields

        private Control _MissingNameExceptionPlace;

        private ScheduleProperties pl;

        private bool checkedSuccess;
        /// <summary>
        /// Set only by the parameterless constructor, and it selects script generation through the
        /// base Execute instead of validate-and-close.
        /// </summary>
        private bool lhsMode;

        private IContainer components;
        private DoePageControl pageGeneral;
        private DevExpress.XtraEditors.TextEdit textName;
        private BasePropertyGrid propertyGrid;
        private HeaderControl doeHeaderControl;
        private ErrorProvider errorProvider;
        private DevExpress.XtraEditors.RadioGroup radioGroupScheduleType;

#endregion

        /// <summary>
        /// While pl is null the edit is ignored, so text typed before the properties exist is not
        /// stored.
        /// </summary>
        private void textName_EditValueChanged(object sender, EventArgs e)
        {
            if (pl != null)
            {
                pl.Name = textName.Text;
                DatabaseObject = textName.Text;
            }
        }

        private void ScheduleEditForm_Shown(object sender, EventArgs e)
        {
            // In create modes the whole name is selected so typing replaces the suggested text.
            if (ActionType == Common.Enums.EnumActionType.CreateLike || ActionType == Common.Enums.EnumActionType.Create)
            {
                this.textName.Focus();
                this.textName.SelectionStart = 0;
                this.textName.SelectionLength = this.textName.Text.Length;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // pl is still null only on the parameterless path, so the properties are built here
            // instead of in a constructor.
            if (pl == null)
            {
                if (ActionType == Common.Enums.EnumActionType.Create)
                {
                    pl = new ScheduleProperties(Connection);
                }
                else
                {
                    // Trl.Parser.Schema is parsed as the integer schedule ID, and Int32.Parse
                    // throws if it is not numeric.
                    pl = ScheduleListTrl.GetScheduleListTrl(Connection).GetSchedule(Int32.Parse(Trl.Parser.Schema));
                    pl.ActionType = ActionType;
                    textName.Text = pl.Name;
                }

                this.ShowSqlPage = true;

                // init runs after pl exists, because it reads pl.Type and binds pl to the grid.
                init();
            }
            if (SqlPageControl != null)
            {
                helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
                helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
            }
        }

        private void radioGroupScheduleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Defaults to OneTime if the index is outside 0 to 3.
            EnumScheduleType et = EnumScheduleType.OneTime;

            switch (radioGroupScheduleType.SelectedIndex)
            {
                case 0:
                    et = EnumScheduleType.OneTime;
                    break;
                case 1:
                    et = EnumScheduleType.Recurring;
                    break;
                case 2:
                    et = EnumScheduleType.WithAgent;
                    break;
                case 3:
                    et = EnumScheduleType.WhenCPUIdle;
                    break;
            }

            // Only a real change updates pl and raises OnPropertiesUpdated, so setting the index
            // from init with the same type causes no extra refresh.
            if (pl.Type != et)
            {
                pl.Type = et;

                pl.OnPropertiesUpdated(null, EventArgs.Empty);
            }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires both event handlers, and the four radio items added here fix the index order that
        /// init and radioGroupScheduleType_SelectedIndexChanged depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ScheduleEditForm));
            this.pageGeneral = new DoePageControl();
            this.propertyGrid = new BasePropertyGrid();
            this.textName = new DevExpress.XtraEditors.TextEdit();
            this.doeHeaderControl = new HeaderControl();
            this.errorProvider = new ErrorProvider(this.components);
            this.radioGroupScheduleType = new DevExpress.XtraEditors.RadioGroup();
            this.pageGeneral.SuspendLayout();
            ((ISupportInitialize)(this.textName.Properties)).BeginInit();
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            ((ISupportInitialize)(this.radioGroupScheduleType.Properties)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // pageGeneral
            // 
            this.pageGeneral.BackColor = Color.FromArgb(235, 236, 239);
            this.pageGeneral.Controls.Add(this.propertyGrid);
            this.pageGeneral.Controls.Add(this.radioGroupScheduleType);
            this.pageGeneral.Controls.Add(this.textName);
            this.pageGeneral.Controls.Add(this.doeHeaderControl);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "14");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = Color.Transparent;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.helpTopicProvider.SetHelpFile(this.propertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.propertyGrid, "");
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = PropertySort.Categorized;
            this.propertyGrid.ToolbarVisible = false;
            this.propertyGrid.ToolbarVisibleWithoutFail = false;
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.helpTopicProvider.SetHelpFile(this.textName, "");
            this.helpTopicProvider.SetHelpTopic(this.textName, "");
            this.textName.Name = "textName";
            this.textName.EditValueChanged += new EventHandler(this.textName_EditValueChanged);
            // 
            // doeHeaderControl
            // 
            resources.ApplyResources(this.doeHeaderControl, "doeHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.doeHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.doeHeaderControl, "");
            this.doeHeaderControl.MinimumSize = new Size(200, 26);
            this.doeHeaderControl.Name = "doeHeaderControl";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // radioGroupScheduleType
            // 
            resources.ApplyResources(this.radioGroupScheduleType, "radioGroupScheduleType");
            this.helpTopicProvider.SetHelpFile(this.radioGroupScheduleType, "");
            this.helpTopicProvider.SetHelpTopic(this.radioGroupScheduleType, "");
            this.radioGroupScheduleType.Name = "radioGroupScheduleType";
            this.radioGroupScheduleType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
                new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetString("radioGroup1.Properties.Items"), resources.GetString("radioGroup1.Properties.Items1")),
                new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetString("radioGroup1.Properties.Items2"), resources.GetString("radioGroup1.Properties.Items3")),
                new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetString("radioGroup1.Properties.Items4"), resources.GetString("radioGroup1.Properties.Items5")),
                new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetString("radioGroup1.Properties.Items6"), resources.GetString("radioGroup1.Properties.Items7"))});
            this.radioGroupScheduleType.ToolTipController = this.toolTip;
            this.radioGroupScheduleType.SelectedIndexChanged += new EventHandler(this.radioGroupScheduleType_SelectedIndexChanged);
            // 
            // ScheduleEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "JobScheduler.chm");
            this.helpTopicProvider.SetHelpTopic(this, "14");
            this.Name = "ScheduleEditForm";
            this.Pages.AddRange(new DoePageControl[] {
                this.pageGeneral});
            this.ShowRefresh = true;
            this.Shown += new EventHandler(this.ScheduleEditForm_Shown);
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            ((ISupportInitialize)(this.textName.Properties)).EndInit();
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            ((ISupportInitialize)(this.radioGroupScheduleType.Properties)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
