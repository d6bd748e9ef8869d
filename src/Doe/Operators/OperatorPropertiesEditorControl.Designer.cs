using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    partial class OperatorPropertiesEditorControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(OperatorPropertiesEditorControl));
            this._panelProperties = new System.Windows.Forms.Panel();
            this._objectNameEditControlName = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this._basePropertyGridMails = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._sheduleDaysTimeControlScheduler = new ScheduleDaysTimeControl();
#pragma warning disable 612,618
            this._radioGroupPagerActivation = new DevExpress.XtraEditors.RadioGroup();
            this._groupControlSchedule = new DevExpress.XtraEditors.GroupControl();
            this._groupControlPagerSchedule = new DevExpress.XtraEditors.GroupControl();
#pragma warning restore 612,618
            this.panel1 = new System.Windows.Forms.Panel();
            this._panelProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._radioGroupPagerActivation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._groupControlSchedule)).BeginInit();
            this._groupControlSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._groupControlPagerSchedule)).BeginInit();
            this._groupControlPagerSchedule.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelProperties
            // 
            this._panelProperties.BackColor = System.Drawing.Color.Transparent;
            this._panelProperties.Controls.Add(this._basePropertyGridMails);
            this._panelProperties.Controls.Add(this._objectNameEditControlName);
            componentResourceManager.ApplyResources(this._panelProperties, "_panelProperties");
            helpTopicProvider.SetHelpFile(this._panelProperties, "");
            helpTopicProvider.SetHelpTopic(this._panelProperties, "");
            this._panelProperties.Name = "_panelProperties";
            // 
            // _objectNameEditControlName
            // 
            this._objectNameEditControlName.Appearance.Options.UseFont = true;
            this._objectNameEditControlName.CanGiveFocus = false;
            this._objectNameEditControlName.DatabaseName = "";
            componentResourceManager.ApplyResources(this._objectNameEditControlName, "_objectNameEditControlName");
            helpTopicProvider.SetHelpFile(this._objectNameEditControlName, "");
            helpTopicProvider.SetHelpTopic(this._objectNameEditControlName, "");
            this._objectNameEditControlName.Name = "_objectNameEditControlName";
            this._objectNameEditControlName.ObjectName = "";
            this._objectNameEditControlName.SchemaName = "";
            // 
            // _basePropertyGridMails
            // 
            this._basePropertyGridMails.BackColor = System.Drawing.Color.Transparent;
            componentResourceManager.ApplyResources(this._basePropertyGridMails, "_basePropertyGridMails");
            helpTopicProvider.SetHelpFile(this._basePropertyGridMails, "");
            helpTopicProvider.SetHelpTopic(this._basePropertyGridMails, "");
            this._basePropertyGridMails.Name = "_basePropertyGridMails";
            this._basePropertyGridMails.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._basePropertyGridMails.ToolbarVisible = false;
            // 
            // _sheduleDaysTimeControlScheduler
            // 
            this._sheduleDaysTimeControlScheduler.Appearance.BackColor = System.Drawing.Color.Transparent;
            this._sheduleDaysTimeControlScheduler.Appearance.Options.UseBackColor = true;
            this._sheduleDaysTimeControlScheduler.DayFriday = false;
            this._sheduleDaysTimeControlScheduler.DayMonday = false;
            this._sheduleDaysTimeControlScheduler.DaySaturday = false;
            this._sheduleDaysTimeControlScheduler.DaySunday = false;
            this._sheduleDaysTimeControlScheduler.DayThursday = false;
            this._sheduleDaysTimeControlScheduler.DayTuesday = false;
            this._sheduleDaysTimeControlScheduler.DayWednesday = false;
            helpTopicProvider.SetHelpFile(this._sheduleDaysTimeControlScheduler, "");
            helpTopicProvider.SetHelpTopic(this._sheduleDaysTimeControlScheduler, "");
            componentResourceManager.ApplyResources(this._sheduleDaysTimeControlScheduler, "_sheduleDaysTimeControlScheduler");
            this._sheduleDaysTimeControlScheduler.MinimumSize = new System.Drawing.Size(325, 187);
            this._sheduleDaysTimeControlScheduler.Name = "_sheduleDaysTimeControlScheduler";
            this._sheduleDaysTimeControlScheduler.SaturdayEndTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._sheduleDaysTimeControlScheduler.SaturdayStartTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._sheduleDaysTimeControlScheduler.SundayEndTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._sheduleDaysTimeControlScheduler.SundayStartTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._sheduleDaysTimeControlScheduler.WeekdayEndTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            this._sheduleDaysTimeControlScheduler.WeekdayStartTime = new System.DateTime(2006, 12, 19, 0, 0, 0, 0);
            // 
            // _radioGroupPagerActivation
            // 
            componentResourceManager.ApplyResources(this._radioGroupPagerActivation, "_radioGroupPagerActivation");
            helpTopicProvider.SetHelpFile(this._radioGroupPagerActivation, "");
            helpTopicProvider.SetHelpTopic(this._radioGroupPagerActivation, "");
            this._radioGroupPagerActivation.Name = "_radioGroupPagerActivation";
            this._radioGroupPagerActivation.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this._radioGroupPagerActivation.Properties.Appearance.Options.UseBackColor = true;
            this._radioGroupPagerActivation.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._radioGroupPagerActivation.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(componentResourceManager.GetObject("_radioGroupPagerActivation.Properties.Items"), componentResourceManager.GetString("_radioGroupPagerActivation.Properties.Items1")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(componentResourceManager.GetObject("_radioGroupPagerActivation.Properties.Items2"), componentResourceManager.GetString("_radioGroupPagerActivation.Properties.Items3"))});
            // 
            // _groupControlSchedule
            // 
            this._groupControlSchedule.Controls.Add(this._groupControlPagerSchedule);
            this._groupControlSchedule.Controls.Add(this._radioGroupPagerActivation);
            componentResourceManager.ApplyResources(this._groupControlSchedule, "_groupControlSchedule");
            helpTopicProvider.SetHelpFile(this._groupControlSchedule, "");
            helpTopicProvider.SetHelpTopic(this._groupControlSchedule, "");
            this._groupControlSchedule.Name = "_groupControlSchedule";
            // 
            // _groupControlPagerSchedule
            // 
            componentResourceManager.ApplyResources(this._groupControlPagerSchedule, "_groupControlPagerSchedule");
            this._groupControlPagerSchedule.Controls.Add(this._sheduleDaysTimeControlScheduler);
            helpTopicProvider.SetHelpFile(this._groupControlPagerSchedule, "");
            helpTopicProvider.SetHelpTopic(this._groupControlPagerSchedule, "");
            this._groupControlPagerSchedule.Name = "_groupControlPagerSchedule";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this._groupControlSchedule);
            componentResourceManager.ApplyResources(this.panel1, "panel1");
            helpTopicProvider.SetHelpFile(this.panel1, "");
            helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            // 
            // OperatorPropertiesEditorControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this._panelProperties);
            this.Controls.Add(this.panel1);
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "OperatorPropertiesEditorControl";
            componentResourceManager.ApplyResources(this, "$this");
            this._panelProperties.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._radioGroupPagerActivation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._groupControlSchedule)).EndInit();
            this._groupControlSchedule.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._groupControlPagerSchedule)).EndInit();
            this._groupControlPagerSchedule.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ObjectNameControl _objectNameEditControlName;
        private System.Windows.Forms.Panel _panelProperties;
        private BasePropertyGrid _basePropertyGridMails;
        private ScheduleDaysTimeControl _sheduleDaysTimeControlScheduler;
        private DevExpress.XtraEditors.RadioGroup _radioGroupPagerActivation;
        private DevExpress.XtraEditors.GroupControl _groupControlSchedule;
        private DevExpress.XtraEditors.GroupControl _groupControlPagerSchedule;
        private System.Windows.Forms.Panel panel1;
    }
}
