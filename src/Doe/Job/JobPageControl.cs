using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Doe.Base;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base.ScriptExecutionMethodControl;

namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// The editor page that chooses how the editor's script is run: directly, by an agent job run
    /// at once, or by an agent job run on a schedule. For the job ways it holds the job name and
    /// whether the job is deleted once it succeeds; for the scheduled way, the schedule's
    /// description and the button that opens the schedule editor (SpecifyScheduleEvent).
    /// The job ways are offered only when the agent allows them (PossibleExecJobImmediately,
    /// PossibleExecJobSheduled); a message line tells the user why when it does not.
    /// </summary>
    public class JobPageControl : DoePageControl
    {
        #region Fields

        private readonly RadioButton _radioScript;
        private readonly RadioButton _radioJob;
        private readonly RadioButton _radioJobWithSchedule;
        private readonly Label _labelJobName;
        private readonly TextBox _textJobName;
        private readonly CheckBox _checkDeleteJob;
        private readonly Label _labelSchedule;
        private readonly Button _buttonSchedule;
        private readonly Label _labelInfo;

        private bool _possibleExecJobImmediately = true;
        private bool _possibleExecJobSheduled = true;

        #endregion

        /// <summary>
        /// Raised when the user asks to specify the schedule of the job.
        /// </summary>
        public event EventHandler SpecifyScheduleEvent;

        public JobPageControl()
        {
            Description = Global.GetString(typeof(JobPageControl), "Execution method");

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 2;
            layout.Padding = new Padding(8);
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            _radioScript = CreateRadio(Global.GetString(typeof(JobPageControl), "Execute the script now"));
            _radioJob = CreateRadio(Global.GetString(typeof(JobPageControl), "Create a SQL Server Agent job and run it now"));
            _radioJobWithSchedule = CreateRadio(Global.GetString(typeof(JobPageControl), "Create a SQL Server Agent job and run it on a schedule"));
            _labelJobName = new Label();
            _labelJobName.AutoSize = true;
            _labelJobName.Text = Global.GetString(typeof(JobPageControl), "Job name:");
            _labelJobName.Anchor = AnchorStyles.Left;
            _textJobName = new TextBox();
            _textJobName.Dock = DockStyle.Fill;

            _checkDeleteJob = new CheckBox();
            _checkDeleteJob.AutoSize = true;
            _checkDeleteJob.Text = Global.GetString(typeof(JobPageControl), "Delete the job when it succeeds");

            _labelSchedule = new Label();
            _labelSchedule.AutoSize = true;
            _labelSchedule.Anchor = AnchorStyles.Left;
            _buttonSchedule = new Button();
            _buttonSchedule.AutoSize = true;
            _buttonSchedule.Text = Global.GetString(typeof(JobPageControl), "Schedule...");
            _buttonSchedule.Click += delegate(object sender, EventArgs e)
            {
                EventHandler handler = SpecifyScheduleEvent;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            };

            _labelInfo = new Label();
            _labelInfo.AutoSize = true;
            _labelInfo.ForeColor = SystemColors.HotTrack;
            _labelInfo.Visible = false;

            _radioScript.Checked = true;

            layout.Controls.Add(_radioScript, 0, 0);
            layout.SetColumnSpan(_radioScript, 2);
            layout.Controls.Add(_radioJob, 0, 1);
            layout.SetColumnSpan(_radioJob, 2);
            layout.Controls.Add(_radioJobWithSchedule, 0, 2);
            layout.SetColumnSpan(_radioJobWithSchedule, 2);
            layout.Controls.Add(_labelJobName, 0, 3);
            layout.Controls.Add(_textJobName, 1, 3);
            layout.Controls.Add(_checkDeleteJob, 1, 4);
            layout.Controls.Add(_buttonSchedule, 0, 5);
            layout.Controls.Add(_labelSchedule, 1, 5);
            layout.Controls.Add(_labelInfo, 0, 6);
            layout.SetColumnSpan(_labelInfo, 2);

            Controls.Add(layout);
            layout.BringToFront();

            UpdateControls();
        }

        private RadioButton CreateRadio(string text)
        {
            RadioButton radio = new RadioButton();
            radio.AutoSize = true;
            radio.Text = text;
            radio.CheckedChanged += delegate(object sender, EventArgs e) { UpdateControls(); };
            return radio;
        }

        #region Properties

        /// <summary>
        /// The way the script is run, as chosen on the page.
        /// </summary>
        public ScriptExecutionTypes ScriptExecutionMode
        {
            get
            {
                if (_radioJob.Checked)
                {
                    return ScriptExecutionTypes.Job;
                }
                if (_radioJobWithSchedule.Checked)
                {
                    return ScriptExecutionTypes.JobWithSchedule;
                }
                return ScriptExecutionTypes.Script;
            }
        }

        /// <summary>
        /// Whether a job can be run at once (the agent is running).
        /// </summary>
        public bool PossibleExecJobImmediately
        {
            get { return _possibleExecJobImmediately; }
            set
            {
                _possibleExecJobImmediately = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Whether a job can be created to run on a schedule.
        /// </summary>
        public bool PossibleExecJobSheduled
        {
            get { return _possibleExecJobSheduled; }
            set
            {
                _possibleExecJobSheduled = value;
                UpdateControls();
            }
        }

        public string JobName
        {
            get { return _textJobName.Text; }
            set { _textJobName.Text = value; }
        }

        /// <summary>
        /// Whether the job is deleted once it has succeeded.
        /// </summary>
        public bool DeleteJobOnSuccees
        {
            get { return _checkDeleteJob.Checked; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the schedule the job will run on.
        /// </summary>
        internal void SetSchedule(ScheduleProperties schedule)
        {
            if (schedule != null)
            {
                schedule.UpdateDescription();
                SetScheduleDescription(schedule.Description);
            }
        }

        public void SetScheduleDescription(string description)
        {
            _labelSchedule.Text = description;
        }

        public void ShowInfoMessaage(string message)
        {
            _labelInfo.Text = message;
            _labelInfo.Visible = !string.IsNullOrEmpty(message);
        }

        public void HideInfoMessage()
        {
            _labelInfo.Visible = false;
        }

        /// <summary>
        /// Enables the ways the agent allows, falling back to running the script when the chosen
        /// way is no longer allowed, and the job fields only for the job ways.
        /// </summary>
        private void UpdateControls()
        {
            if (_radioScript == null || _radioJob == null || _radioJobWithSchedule == null)
            {
                return;
            }
            _radioJob.Enabled = _possibleExecJobImmediately;
            _radioJobWithSchedule.Enabled = _possibleExecJobSheduled;
            if ((_radioJob.Checked && !_possibleExecJobImmediately) || (_radioJobWithSchedule.Checked && !_possibleExecJobSheduled))
            {
                _radioScript.Checked = true;
            }

            bool job = _radioJob.Checked || _radioJobWithSchedule.Checked;
            _textJobName.Enabled = job;
            _labelJobName.Enabled = job;
            _checkDeleteJob.Enabled = job;
            _buttonSchedule.Enabled = _radioJobWithSchedule.Checked;
            _labelSchedule.Enabled = _radioJobWithSchedule.Checked;
        }

        #endregion
    }
}
