/*
 * Shows a small modal dialog while a Windows service is started, stopped or restarted through WMI
 * on a worker thread, and reports the outcome as a DialogResult. ExecuteStartStopRestart builds
 * the form and blocks in ShowDialog. The Shown handler then starts a 500 ms UI timer and a thread
 * running ServiceRestarter.Execute. Each tick polls the restarter's flags, advances a time-based
 * progress bar and closes the form once processing ends. OnClosing turns the restarter's state
 * into OK, No or Cancel, and stops the worker first if the form closes early.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;

using System.Management;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.AgentProperties;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class StartStopIndicatorForm : BaseFormModal
    {
        #region Private fields       
        
        private ManagementScope _oMs = null;
        private ManagementObject _manObject = null;
        private string _serviceName = String.Empty;
        
        /// <summary>
        /// Shared by two threads: the UI thread polls its flags, and the worker thread started in
        /// the Shown handler runs its Execute method.
        /// </summary>
        private ServiceRestarter _serviceRestarterClass = null;

        /// <summary>
        /// Reference point for the elapsed-time progress; set when the form is shown and reset to
        /// MinValue when the timer closes the form.
        /// </summary>
        private DateTime _progressStartDate = DateTime.MinValue;

        private System.Windows.Forms.Timer _formTimer;

        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private DevExpress.XtraEditors.ProgressBarControl progressBar;
        private DevExpress.XtraEditors.LabelControl labelTitle;

        ///<summary> 
        ///Required designer variable.
        ///</summary>
        private System.ComponentModel.IContainer components = null;
        #endregion Private fields

        public StartStopIndicatorForm(ManagementScope oMs, ManagementObject manObject, string serviceName, EnumStartStopRestart startStopRestart)
        {
		    // None marks the form as having no outcome yet; OnClosing replaces it with OK, No or
		    // Cancel.
		    this.DialogResult = DialogResult.None;
            _oMs = oMs;
            _manObject = manObject;
            _serviceName = serviceName;

            InitializeComponent();

            string actionString = String.Empty;
            if (startStopRestart == EnumStartStopRestart.Start)
            {
                actionString = Global.GetString(typeof(StartStopIndicatorForm), "start");
            }
            else if (startStopRestart == EnumStartStopRestart.Stop)
            {
                actionString = Global.GetString(typeof(StartStopIndicatorForm), "stop");
            }
            else if (startStopRestart == EnumStartStopRestart.Restart)
            {
                actionString = Global.GetString(typeof(StartStopIndicatorForm), "restart");
            }

            // The label's resource text is used as a format pattern and receives the localized
            // verb as its first argument; an action outside the three cases leaves the verb empty.
            labelTitle.Text = string.Format(labelTitle.Text, actionString);
            this.CancelButton = buttonCancel;

            _serviceRestarterClass = new ServiceRestarter(_oMs, _serviceName, startStopRestart);
            // Work is deferred to Shown so the timer and worker thread start only once the dialog
            // is on screen.
            Shown += new EventHandler(StartStopIndicatorForm_Shown);
        }	
               
        private void formTimer_Tick(object sender, EventArgs e)
        {
            // Closing here routes through OnClosing, which then reads ResultRestart to pick OK or
            // No.
            if (!_serviceRestarterClass.ProcessingIndicator)
            {
                _formTimer.Stop();
                _formTimer.Enabled = false;
                _progressStartDate = DateTime.MinValue;
                this.Close();
            }
            else
            {
                if (_serviceRestarterClass.SoftStopIndicator)
                {
                    // While this flag is set the dialog stays open but fully transparent, so it is
                    // hidden while the worker continues.
                    this.Opacity = 0.0;
                }
                else
                {
                    progressBar.Properties.Minimum = 0;
                    progressBar.Properties.Maximum = 100;

                    TimeSpan _total = DateTime.Now - _progressStartDate;
                    int _hours = _total.Hours;
                    int _minutes = _total.Minutes;
                    int _seconds = _total.Seconds;
                    int _timeTotal = (_hours * 3600 + _minutes * 60 + _seconds); //in sec

                    // The bar moves fast at first, then slower, and never reaches 100: 10 s gives
                    // 40, 30 s gives 60, 120 s gives 60 + 90 / 3 = 90, 299 s gives 90 + 179 ×
                    // 0.0444444 = 97, and from 300 s on it stays at 98.
                    if (_timeTotal <= 10)
                    {
                        progressBar.Position = _timeTotal * 4;
                    }
                    else if (_timeTotal <= 30)
                    {
                        progressBar.Position = 30 + _timeTotal;
                    }
                    else if (_timeTotal <= 120)
                    {
                        progressBar.Position = 60 + (_timeTotal - 30) / 3;
                    }
                    else if (_timeTotal < 300)
                    {
                        progressBar.Position = (int)(90 + ((_timeTotal - 120) * 0.0444444));
                    }
                    else //total >= 5 min
                    {
                        progressBar.Position = 98;
                    }
                }
            }
        }

        private void StartStopIndicatorForm_Shown(object sender, EventArgs e)
        {
            _formTimer = new System.Windows.Forms.Timer();
            _formTimer.Interval = 500;
            _formTimer.Start();
            // Ticks are raised through the UI message loop, so subscribing right after Start still
            // catches the first one.
            _formTimer.Tick += new EventHandler(formTimer_Tick);

            progressBar.Properties.Minimum = 0;
            progressBar.Properties.Maximum = 100;
            _progressStartDate = DateTime.Now;

            // Execute runs off the UI thread so the dialog keeps painting and the timer keeps
            // firing while the service call blocks.
            Thread oThread = new Thread(_serviceRestarterClass.Execute);
            oThread.Start();
        }

        #region Overridden

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Still processing means the form is closing before the worker finished, for example
            // through the Cancel button or Esc, so the worker is asked to stop and the outcome is
            // Cancel.
            if (_serviceRestarterClass.ProcessingIndicator)
            {
                _serviceRestarterClass.StopProcessing();
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {                
                // Finished work maps to OK when the restarter reports success and to No otherwise.
                if (_serviceRestarterClass.ResultRestart)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    this.DialogResult = DialogResult.No;
                }
            }

            base.OnClosing(e);
        }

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
        #endregion Overridden

        #region Event handling

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion Event handling

        /// <summary>
        /// Blocking entry point that returns the result set in OnClosing and disposes the form in a
        /// finally block whenever it was created.
        /// </summary>
        public static DialogResult ExecuteStartStopRestart(ManagementScope oMs, ManagementObject manObject, string serviceName, EnumStartStopRestart startStopRestart)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            StartStopIndicatorForm StartStopRestartIndicatorForm = null;
            try
            {
                StartStopRestartIndicatorForm = new StartStopIndicatorForm(oMs, manObject, serviceName, startStopRestart);
                StartStopRestartIndicatorForm.ShowDialog();
                // Waits in 300 ms steps while the form still reports None after ShowDialog
                // returns.
                while (StartStopRestartIndicatorForm.DialogResult == DialogResult.None)
                {
                    System.Threading.Thread.Sleep(300);
                }
                dialogResult = StartStopRestartIndicatorForm.DialogResult;
            }
            finally
            {
                if (StartStopRestartIndicatorForm!=null)
                {
                    StartStopRestartIndicatorForm.Dispose();
                }
            }
            return dialogResult;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartStopIndicatorForm));
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.progressBar = new DevExpress.XtraEditors.ProgressBarControl();
            this.labelTitle = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.helpTopicProvider.SetHelpFile(this.buttonCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonCancel, "");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.helpTopicProvider.SetHelpFile(this.progressBar, "");
            this.helpTopicProvider.SetHelpTopic(this.progressBar, "");
            this.progressBar.Name = "progressBar";
            // 
            // labelTitle
            // 
            this.labelTitle.Appearance.Options.UseTextOptions = true;
            this.labelTitle.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.helpTopicProvider.SetHelpFile(this.labelTitle, "");
            this.helpTopicProvider.SetHelpTopic(this.labelTitle, "");
            this.labelTitle.Name = "labelTitle";
            // 
            // StartStopIndicatorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "StartStopIndicatorForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code
    }
}
