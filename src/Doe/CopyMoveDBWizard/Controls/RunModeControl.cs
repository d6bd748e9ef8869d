/*
 * Holds the run settings of the transfer job as properties over its check boxes, text boxes and
 * date picker, which the wizard sets and reads back. The schedule name box and the start time
 * picker are enabled only while the schedule box is checked. UpdateScheduleState keeps that rule
 * and runs from the constructor, from the ExecuteSchedule setter and from the box's CheckedChanged
 * event. StartTime clamps any value into the picker's range before storing it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    /// <summary>
    /// Page of how the transfer job runs: at once, on a schedule, or both, under which job and
    /// schedule names, and whether the job is deleted after it has run.
    /// </summary>
    internal sealed class RunModeControl : BaseControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl m_lblJobName;
        private DevExpress.XtraEditors.TextEdit m_txtJobName;
        private DevExpress.XtraEditors.CheckEdit m_chkExecuteImmediate;
        private DevExpress.XtraEditors.CheckEdit m_chkExecuteSchedule;
        private DevExpress.XtraEditors.LabelControl m_lblScheduleName;
        private DevExpress.XtraEditors.TextEdit m_txtScheduleName;
        private DevExpress.XtraEditors.LabelControl m_lblStartTime;
        private DateTimePicker m_dtpStartTime;
        private DevExpress.XtraEditors.CheckEdit m_chkAutoDeleteJob;

        public RunModeControl()
        {
            InitializeComponent();

            m_lblJobName.Text = Global.GetString(typeof(RunModeControl), "Job name:");
            m_chkExecuteImmediate.Text = Global.GetString(typeof(RunModeControl), "Run immediately");
            m_chkExecuteSchedule.Text = Global.GetString(typeof(RunModeControl), "Schedule");
            m_lblScheduleName.Text = Global.GetString(typeof(RunModeControl), "Schedule name:");
            m_lblStartTime.Text = Global.GetString(typeof(RunModeControl), "Start at:");
            m_chkAutoDeleteJob.Text = Global.GetString(typeof(RunModeControl), "Delete the job when it has run");
            // Sets the enabled state up front, before any CheckedChanged event, so the schedule
            // fields start disabled while the box is unchecked.
            UpdateScheduleState();
        }

        /// <summary>
        /// With DefaultValue false, the designer stores this property only when it is true.
        /// </summary>
        [DefaultValue(false)]
        public bool ExecuteImmediate
        {
            get { return m_chkExecuteImmediate.Checked; }
            set { m_chkExecuteImmediate.Checked = value; }
        }

        [DefaultValue(false)]
        public bool ExecuteSchedule
        {
            get { return m_chkExecuteSchedule.Checked; }
            set
            {
                m_chkExecuteSchedule.Checked = value;
                // Called here as well as from CheckedChanged, so the fields follow the new value
                // even if setting it raises no event.
                UpdateScheduleState();
            }
        }

        public string JobName
        {
            // Getters trim and setters store the text as given, so a value read back can lose the
            // surrounding spaces it was set with.
            get { return m_txtJobName.Text.Trim(); }
            set { m_txtJobName.Text = value; }
        }

        public string ScheduleName
        {
            get { return m_txtScheduleName.Text.Trim(); }
            set { m_txtScheduleName.Text = value; }
        }

        /// <summary>
        /// Browsable(false) keeps this property out of the designer's property window.
        /// </summary>
        [Browsable(false)]
        public bool AutoDeleteJob
        {
            get { return m_chkAutoDeleteJob.Checked; }
            set { m_chkAutoDeleteJob.Checked = value; }
        }

        /// <summary>
        /// Date and time of the scheduled run, to the second.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_dtpStartTime.Value; }
            set
            {
                // The picker refuses values outside its range.
                if (value < m_dtpStartTime.MinDate)
                    value = m_dtpStartTime.MinDate;
                // Out-of-range values are stored at the nearest bound. A time below MinDate is
                // read back as MinDate, not as the time that was set.
                if (value > m_dtpStartTime.MaxDate)
                    value = m_dtpStartTime.MaxDate;
                m_dtpStartTime.Value = value;
            }
        }

        /// <summary>
        /// Puts the focus on the start time, for example when it lies in the past.
        /// </summary>
        public void FocusDate()
        {
            m_dtpStartTime.Focus();
        }

        private void UpdateScheduleState()
        {
            // Only the schedule name box and the picker follow the check; their labels stay
            // enabled.
            bool schedule = m_chkExecuteSchedule.Checked;
            m_txtScheduleName.Enabled = schedule;
            m_dtpStartTime.Enabled = schedule;
        }

        private void m_chkExecuteSchedule_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the schedule fields in step when the user toggles the box.
            UpdateScheduleState();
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
            this.m_lblJobName = new DevExpress.XtraEditors.LabelControl();
            this.m_txtJobName = new DevExpress.XtraEditors.TextEdit();
            this.m_chkExecuteImmediate = new DevExpress.XtraEditors.CheckEdit();
            this.m_chkExecuteSchedule = new DevExpress.XtraEditors.CheckEdit();
            this.m_lblScheduleName = new DevExpress.XtraEditors.LabelControl();
            this.m_txtScheduleName = new DevExpress.XtraEditors.TextEdit();
            this.m_lblStartTime = new DevExpress.XtraEditors.LabelControl();
            this.m_dtpStartTime = new System.Windows.Forms.DateTimePicker();
            this.m_chkAutoDeleteJob = new DevExpress.XtraEditors.CheckEdit();
            this.SuspendLayout();
            // 
            // m_lblJobName
            // 
            this.m_lblJobName.Location = new System.Drawing.Point(8, 11);
            this.m_lblJobName.Name = "m_lblJobName";
            this.m_lblJobName.Size = new System.Drawing.Size(120, 13);
            // 
            // m_txtJobName
            // 
            this.m_txtJobName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtJobName.Location = new System.Drawing.Point(136, 8);
            this.m_txtJobName.Name = "m_txtJobName";
            this.m_txtJobName.Size = new System.Drawing.Size(256, 20);
            this.m_txtJobName.TabIndex = 0;
            // 
            // m_chkExecuteImmediate
            // 
            this.m_chkExecuteImmediate.Location = new System.Drawing.Point(8, 40);
            this.m_chkExecuteImmediate.Name = "m_chkExecuteImmediate";
            this.m_chkExecuteImmediate.Size = new System.Drawing.Size(384, 19);
            this.m_chkExecuteImmediate.TabIndex = 1;
            // 
            // m_chkExecuteSchedule
            // 
            this.m_chkExecuteSchedule.Location = new System.Drawing.Point(8, 66);
            this.m_chkExecuteSchedule.Name = "m_chkExecuteSchedule";
            this.m_chkExecuteSchedule.Size = new System.Drawing.Size(384, 19);
            this.m_chkExecuteSchedule.TabIndex = 2;
            this.m_chkExecuteSchedule.CheckedChanged += new System.EventHandler(this.m_chkExecuteSchedule_CheckedChanged);
            // 
            // m_lblScheduleName
            // 
            this.m_lblScheduleName.Location = new System.Drawing.Point(26, 95);
            this.m_lblScheduleName.Name = "m_lblScheduleName";
            this.m_lblScheduleName.Size = new System.Drawing.Size(100, 13);
            // 
            // m_txtScheduleName
            // 
            this.m_txtScheduleName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtScheduleName.Location = new System.Drawing.Point(136, 92);
            this.m_txtScheduleName.Name = "m_txtScheduleName";
            this.m_txtScheduleName.Size = new System.Drawing.Size(256, 20);
            this.m_txtScheduleName.TabIndex = 3;
            // 
            // m_lblStartTime
            // 
            this.m_lblStartTime.Location = new System.Drawing.Point(26, 123);
            this.m_lblStartTime.Name = "m_lblStartTime";
            this.m_lblStartTime.Size = new System.Drawing.Size(100, 13);
            // 
            // m_dtpStartTime
            // 
            this.m_dtpStartTime.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.m_dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dtpStartTime.Location = new System.Drawing.Point(136, 120);
            this.m_dtpStartTime.Name = "m_dtpStartTime";
            this.m_dtpStartTime.Size = new System.Drawing.Size(180, 20);
            this.m_dtpStartTime.TabIndex = 4;
            // 
            // m_chkAutoDeleteJob
            // 
            this.m_chkAutoDeleteJob.Location = new System.Drawing.Point(8, 154);
            this.m_chkAutoDeleteJob.Name = "m_chkAutoDeleteJob";
            this.m_chkAutoDeleteJob.Size = new System.Drawing.Size(384, 19);
            this.m_chkAutoDeleteJob.TabIndex = 5;
            // 
            // RunModeControl
            // 
            this.Controls.Add(this.m_chkAutoDeleteJob);
            this.Controls.Add(this.m_dtpStartTime);
            this.Controls.Add(this.m_lblStartTime);
            this.Controls.Add(this.m_txtScheduleName);
            this.Controls.Add(this.m_lblScheduleName);
            this.Controls.Add(this.m_chkExecuteSchedule);
            this.Controls.Add(this.m_chkExecuteImmediate);
            this.Controls.Add(this.m_txtJobName);
            this.Controls.Add(this.m_lblJobName);
            this.Name = "RunModeControl";
            this.Size = new System.Drawing.Size(400, 184);
            this.ResumeLayout(false);
        }
    }
}
