/*
 * Hosts a dialog with a General page for picking database objects and an Options page whose
 * property grid edits the script options, and turns the picked objects into a DDL script.
 * Initialize builds DDLScriptProperties from the current Trl, saves a snapshot of the options and
 * wires the events. Execute validates through CheckForErrors, runs GenerateScript, then opens the
 * script in an editor or confirms the file it wrote. While scripting runs, the UI is disabled and
 * a two-row progress panel is updated from ProgressTask events; closing the form cancels the task.
 * Cancelling the dialog restores the saved options.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;

using Quest.Toad.Controls;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Base.XtraEditors.Controls;
using Quest.Toad.SqlServer.Common.Progress;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Util;

using ScriptError = Quest.Toad.Doe.ScriptError;
using ScriptInfo = Quest.Toad.Doe.ScriptInfo;
#endregion

namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
	/// <summary>
	/// Provides  generating DDL script of selected database objects 
	/// </summary>
	public sealed class GenerateDDLScriptForm : SqlServerDoeForm
	{
		#region Class constants

		#region Class enums
		/// <summary>
		/// The ordinal values of these members are the indexes of the two rows in
		/// _aimageListBoxItems, and the member count sets that array's length in SetProgress.
		/// </summary>
		private enum ProgressListItems
		{
			Description,
			Detailes
		}
		#endregion
		#endregion

		#region Instance fields
		/// <summary>
		/// Created in Initialize from the form's Trl; it holds the object list and the script
		/// options and produces the script text. It stays null until Initialize runs, which
		/// OnClosed checks.
		/// </summary>
		DDLScriptProperties _ddlScriptProperties;
	    /// <summary>
	    /// The title the form keeps. The TextChanged handler writes it back whenever Text is
	    /// changed elsewhere, and Initialize replaces it with a version that includes the
	    /// connection name.
	    /// </summary>
	    String _formText;

	    /// <summary>
	    /// Snapshot of the script options taken in Initialize. OnClosed writes it back when the
	    /// dialog is cancelled, so edits made to the options are discarded.
	    /// </summary>
	    Hashtable _optionsRepository;

		#endregion Instance fields

		#region Designer fields
		private IContainer components;
		private DoePageControl _doePageControlGeneral;
		private DoePageControl _doePageControlOptions;
		private ErrorProvider errorProvider;
		private GeneralControl generalControl;
		private BasePropertyGrid lpg;
		private Panel _panelProgress;
		#endregion Designer fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public GenerateDDLScriptForm()
		{
			// init all control
			InitializeComponent();
            _formText = Global.GetString(typeof(GenerateDDLScriptForm), "Generate DDL Script");

			// handle form events
            TextChanged += GenerateDDLScriptForm_TextChanged;
            Text = _formText;

			// don't show toad script page
            ShowSqlPage = false;
		}

        void GenerateDDLScriptForm_TextChanged(object sender, EventArgs e)
        {
            // Unsubscribing around the assignment stops this handler from running again when its
            // own write to Text raises TextChanged. Any other change to Text is overwritten with
            // _formText.
            TextChanged -= GenerateDDLScriptForm_TextChanged;
            Text = _formText;
            TextChanged += GenerateDDLScriptForm_TextChanged;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GenerateDDLScriptForm));
			this._doePageControlGeneral = new DoePageControl();
			this.generalControl = new GeneralControl();
			this._doePageControlOptions = new DoePageControl();
			this.lpg = new BasePropertyGrid();
			this.errorProvider = new ErrorProvider(this.components);
			this._doePageControlGeneral.SuspendLayout();
			this._doePageControlOptions.SuspendLayout();
			((ISupportInitialize)(this.errorProvider)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// _doePageControlGeneral
			// 
			this._doePageControlGeneral.BackColor = Color.FromArgb(247, 245, 241);
			this._doePageControlGeneral.Controls.Add(this.generalControl);
			this._doePageControlGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "Databases\\Generate_DDL_Scripts.htm");
			this._doePageControlGeneral.ImageIndex = 44;
			resources.ApplyResources(this._doePageControlGeneral, "_doePageControlGeneral");
			this._doePageControlGeneral.Name = "_doePageControlGeneral";
			this._doePageControlGeneral.ShowLabel = false;
			this._doePageControlGeneral.ShowPage = true;
			// 
			// generalControl
			// 
			resources.ApplyResources(this.generalControl, "generalControl");
			this.helpTopicProvider.SetHelpFile(this.generalControl, "");
			this.helpTopicProvider.SetHelpTopic(this.generalControl, "");
			this.generalControl.Name = "generalControl";
			// 
			// _doePageControlOptions
			// 
			this._doePageControlOptions.BackColor = Color.FromArgb(247, 245, 241);
			this._doePageControlOptions.Controls.Add(this.lpg);
			this._doePageControlOptions.Description = null;
			this.helpTopicProvider.SetHelpFile(this._doePageControlOptions, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlOptions, "Databases\\Set_Script_Options.htm");
			this._doePageControlOptions.ImageIndex = 44;
			resources.ApplyResources(this._doePageControlOptions, "_doePageControlOptions");
			this._doePageControlOptions.Name = "_doePageControlOptions";
			this._doePageControlOptions.ShowLabel = false;
			this._doePageControlOptions.ShowPage = true;
			// 
			// lpg
			// 
			this.lpg.BackColor = Color.Transparent;
			resources.ApplyResources(this.lpg, "lpg");
			this.helpTopicProvider.SetHelpFile(this.lpg, "");
			this.helpTopicProvider.SetHelpTopic(this.lpg, "");
			this.lpg.Name = "lpg";
			this.lpg.PropertySort = PropertySort.Categorized;
			this.lpg.ToolbarVisible = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// GenerateDDLScriptForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this._doePageControlOptions);
			this.Controls.Add(this._doePageControlGeneral);
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Operators\\Define_Operator_Properties.htm");
			this.Name = "GenerateDDLScriptForm";
			this.Pages.AddRange(new DoePageControl[] { this._doePageControlGeneral, this._doePageControlOptions });
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
			this.Controls.SetChildIndex(this._doePageControlOptions, 0);
			this._doePageControlGeneral.ResumeLayout(false);
			this._doePageControlOptions.ResumeLayout(false);
			((ISupportInitialize)(this.errorProvider)).EndInit();
			((ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion Constructors

		#region Overrides
		/// <summary>
		/// Accepts only database-level Trl objects on this form's connection; a DatabaseTrl from
		/// another connection, for example, is rejected.
		/// </summary>
		protected override bool HandleType(Quest.Toad.Trl.ITrl trl)
		{
			return trl.Connection == Connection && trl is DatabaseTrl;
		}

        protected override void Initialize()
		{
			base.Initialize();

			// don't show job page
            ShowJobPage = false;

			// set title caption
            _formText = Global.GetString(typeof (GenerateDDLScriptForm), "Generate DDL Script - [{0}]", Connection.Name);
            // This overwrites the constructor's title, and the TextChanged handler now enforces
            // the new value.
            Text = _formText;

			// create _ddlScriptProperties object
            _ddlScriptProperties = new DDLScriptProperties(Trl);
			// Building the object list raises UILock and UIUnlock, which start and stop the form's
			// progress bar.
			_ddlScriptProperties.UILock += _ddlScriptProperties_UILock;
			_ddlScriptProperties.UIUnlock += _ddlScriptProperties_UIUnlock;

			// The General page receives the same properties object whose ObjectsList
			// CheckForErrors later scans.
			this.generalControl.ActivateControl(_ddlScriptProperties);

            // set options to form tab
            this.lpg.SelectedObject = _ddlScriptProperties.DDLScriptOptions;
            this.lpg.HelpVisible = true;

			// save options for cancel
			_optionsRepository = DoeUtils.SaveOptions(_ddlScriptProperties.DDLScriptOptions);

			// set build script button text
			OKButtonText = Global.GetString(typeof (GenerateDDLScriptForm), "Build Script");

			// when active page is changed
			ActivePageChanged += GenerateDDLScriptForm_ActivePageChanged;
		}

		private void _ddlScriptProperties_UILock(object sender, System.EventArgs e)
		{
			StartProgressBar("Building Object List");
		}

		private void _ddlScriptProperties_UIUnlock(object sender, System.EventArgs e)
		{
			StopProgressBar();
		}
		#endregion Overrides

		#region Class properties

		/// <summary>
		/// Is close form or is closed
		/// </summary>
		public bool IsClosed
		{
			// Set in OnClosed. The progress handler in GenerateScript polls it to cancel scripting
			// once the form is closed.
			get { return _bIsClosed; }
            private set { _bIsClosed = value; }
		}
		#endregion Class properties


		#region Instance Methods
		/// <summary>
		/// Check errors for all pages and show form errors if exists
		/// </summary>
		/// <returns>True if not errors</returns>
		private bool CheckForErrors(ScriptInfo script)
		{
		    // Clears error marks left by a previous attempt before new errors are collected into
		    // script.Errors.
		    errorProvider.Clear();
            ScriptError error;
            
			// if no one object selected
            bool oneObjectSelected = false;
            // Stops at the first checked record. An empty list counts as no selection and adds the
            // "No objects selected" error, which points at the General page.
            foreach (ObjectRecord objectRecord in _ddlScriptProperties.ObjectsList)
		    {
		        if(objectRecord.Checked)
		        {
                    oneObjectSelected = true;
		            break;
		        }
		    }
			if (!oneObjectSelected)
			{
                error = new ScriptError(
							Global.GetString(typeof(GenerateDDLScriptForm), "No objects selected"),
							Global.GetString(typeof(GenerateDDLScriptForm), "You must select objects for scripting"),
							_doePageControlGeneral,
							null,
							null);
				script.Errors.Add(error);
			}

			// if ScriptAction is output to file then try check file has any errors
			if (_ddlScriptProperties.DDLScriptOptions.ScriptAction == EnumScriptAction.WriteToFile)
			{
				// Captured before the write test, so the finally block can tell a file this check
				// created apart from one that was already there.
				bool fileExisted = File.Exists(_ddlScriptProperties.DDLScriptOptions.FileName);
				try
				{
					// test the file can be opened for writing, or created if it does not exist
					try
					{
						// Checks the target file can be written. An existing file is opened for
						// writing without changing its content; otherwise a test line is written.
						if (fileExisted)
						{
							using (File.Open(_ddlScriptProperties.DDLScriptOptions.FileName, FileMode.Open, FileAccess.Write))
							{
							}
						}
						else
						{
							File.WriteAllText(_ddlScriptProperties.DDLScriptOptions.FileName, "Test record");
						}
					}
					catch (Exception ioexcep)
					{
						// The error names the Options page, the grid and its FileName property, so
						// the message can be tied to that field.
						error = new ScriptError(
							Global.GetString(typeof (GenerateDDLScriptForm), "File IO error"),
							ioexcep.Message,
							_doePageControlOptions,
							lpg,
							"FileName");
						script.Errors.Add(error);
					}
				}
				finally
				{
					// Runs even after a failed write, so no test file is left behind. An existing
					// file is removed only when validation passes.
					if (!fileExisted || script.Errors.Count <= 0)
					{
						DeleteFile(_ddlScriptProperties.DDLScriptOptions.FileName);
					}
				}
			}

			// True only when neither check added an error. Execute ignores this value and decides
			// through CheckErrors on the same script.
			return script.Errors.Count <= 0;
		}

		/// <summary>
		/// Any failure to delete is swallowed, so cleanup never turns validation into an exception.
		/// </summary>
		private void DeleteFile(string fileName)
		{
			try
			{
				if (File.Exists(fileName))
				{
					File.Delete(fileName);
				}
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Generate script
		/// </summary>
		/// <returns>True if sucess</returns>
		public override bool Execute()
		{
            // Collects the errors from CheckForErrors; the base form's CheckErrors then decides
            // from this object whether scripting goes ahead.
            ScriptInfo script = new ScriptInfo();

            CheckForErrors(script);

            if (CheckErrors(script))
			{
				GenerateScript();

				// if ActionScript = OpenInEditor 
                if (_ddlScriptProperties.DDLScriptOptions.ScriptAction == EnumScriptAction.OpenInEditor)
				{
					ScriptUtils.OpenScriptInEditor(_script, Trl);
				}
				else
				{
					ConfirmationForm.Show(
						Quest.Toad.Gui.Confirmations.ConfirmationButtons.OK,
						Global.GetString(typeof(GenerateDDLScriptForm), "Generate DDL Script"),
					Global.GetString(typeof(GenerateDDLScriptForm), "The script has been successfully written to the file {0}", _ddlScriptProperties.DDLScriptOptions.FileName));
				}

				return true;
			}

			return false;
		}

		protected override void OnClosed(EventArgs e)
		{
			// Set before base.OnClosed, so a scripting run that is still pumping messages through
			// DoEvents sees it and cancels its task.
			IsClosed = true;
            // If Cancel pressed then we are restore options
			if (DialogResult == DialogResult.Cancel && _ddlScriptProperties != null && _ddlScriptProperties.DDLScriptOptions != null && _optionsRepository != null)
			{
				// Runs only on Cancel, and only when Initialize got far enough to create the
				// properties object and the snapshot.
				DoeUtils.RestoreOptions(_ddlScriptProperties.DDLScriptOptions, _optionsRepository);
			}

			base.OnClosed(e);
		}
		#endregion Instance Methods

        #region Class private methods
        #region Handle events

        /// <summary>
        /// If active page is general then refresh objects list
        /// </summary>
        private void GenerateDDLScriptForm_ActivePageChanged(object sender, EventArgs e)
        {
            // Reloads the object list each time the General page becomes the active page.
            if (ActivePage == _doePageControlGeneral)
            {
               generalControl.SimpleRefreshDataSource();
            }
        }
        #endregion Handle events

		/// <summary>
		/// Runs _ddlScriptProperties.GetScript with a ProgressTask and stores the text in _script,
		/// disabling the rest of the form meanwhile. The finally block clears the progress rows and
		/// re-enables the UI even if GetScript throws.
		/// </summary>
		private void GenerateScript()
		{
			EventHandler progressChangedHandler = delegate(object oSender, EventArgs e)
			                                      	{
			                                      		ProgressTask progressTask = (ProgressTask) oSender;
			                                      		UpdateProgress(progressTask.FinishedSteps, progressTask.TotalSteps, progressTask.Description);
			                                      		// DoEvents repaints the progress rows and lets the
			                                      		// still-enabled Cancel button run. If that closes or
			                                      		// disposes the form, the task is cancelled.
			                                      		System.Windows.Forms.Application.DoEvents();

			                                      		if (IsClosed || IsDisposed)
			                                      		{
			                                      			progressTask.Cancel();
			                                      		}
			                                      	};

			using (ProgressTask progressTask = new ProgressTask(Global.GetString(typeof (GenerateDDLScriptForm), "Scripting...")))
			{
				// A total of 100 makes SetProgress build both progress rows; with FinishedSteps at
				// 5, for example, the first row reads "Objects 5 of 100".
				progressTask.TotalSteps = 100;
				SetProgress(progressTask.FinishedSteps, progressTask.TotalSteps, progressTask.Description);

				LocalDisableUI();
				try
				{
                    _panelProgress.Refresh();
					progressTask.ProgressChanged += progressChangedHandler;
					_script = _ddlScriptProperties.GetScript(progressTask);
					// Forces the final count and calls the handler once by hand, so the last state
					// shown is the completed total, such as 100 of 100.
					progressTask.FinishedSteps = progressTask.TotalSteps;
					progressChangedHandler(progressTask, null);
				}
				finally
				{
					// A zero total makes GenerateProgressDescription return null and the detail
					// null, so SetProgress builds an empty row array and clears the progress
					// panel.
					progressTask.TotalSteps = 0;
					SetProgress(progressTask.FinishedSteps, progressTask.TotalSteps, progressTask.Description);
					LocalEnableUI();
				}
			}
		}

		#region UI Progress

		/// <summary>
		/// Script text from the last GenerateScript run, which Execute hands to the editor.
		/// </summary>
		string _script = String.Empty;

		/// <summary>
		/// The two progress rows that SetProgress builds and UpdateProgress changes in place.
		/// </summary>
		DevExpress.XtraEditors.Controls.ImageListBoxItem[] _aimageListBoxItems;

		private void SetProgress(int nCompleted, int nTotal, string sObjectName)
		{
			// Detail text is passed only while nTotal is positive, so a zero total yields two
			// nulls.
			SetProgress(GenerateProgressDescription(nCompleted, nTotal), nTotal > 0 ? sObjectName : null);
		}

		private void SetProgress(String sDescription, String sDetailes)
		{
			int to = Enum.GetValues(typeof(ProgressListItems)).Length;
			// The array gets two slots when either text is present and none when both are null.
			_aimageListBoxItems = new ImageListBoxItem[sDescription == null && sDetailes == null ? 0 : to];

			// True only for the two-slot array: to - 1 is 1, so the test passes only when Length
			// is 2.
			if (_aimageListBoxItems.Length > to - 1)
			{
				_aimageListBoxItems[(int)ProgressListItems.Description] =
					new BaseImageListBoxItem(sDescription, Icons.GetNextProgressStep(-1));

				_aimageListBoxItems[(int)ProgressListItems.Detailes] =
					new BaseImageListBoxItem(sDetailes);
			}

			DevExpress.XtraEditors.ImageListBoxControl dummy = null;
			// Hands the rows to the base form together with _panelProgress by reference; the list
			// box value that comes back is discarded.
			SetSelectPagePanelItem(ref _panelProgress, ref dummy, _aimageListBoxItems,
									Global.GetString(typeof (GenerateDDLScriptForm), "Scripting..."));
		}

		/// <summary>
		/// Edits the existing rows instead of rebuilding them, so SetProgress must already have
		/// created the two-row array. The description icon advances one step per call.
		/// </summary>
		private void UpdateProgress(int nCompleted, int nTotal, string sObjectName)
		{
			var tempItem = _aimageListBoxItems[(int) ProgressListItems.Description];
			tempItem.Value = GenerateProgressDescription(nCompleted, nTotal);
			tempItem.ImageIndex = Icons.GetNextProgressStep(tempItem.ImageIndex);

			tempItem = _aimageListBoxItems[(int) ProgressListItems.Detailes];
			tempItem.Value = sObjectName;
		}

		/// <summary>
		/// Returns null for a total of zero or less. Otherwise, for 3 and 10 it gives "Objects 3 of
		/// 10", with the words localized.
		/// </summary>
		private string GenerateProgressDescription(int nCompleted, int nTotal)
		{
			string sDescription = null;
			if (nTotal > 0)
			{
				sDescription = Global.GetString(typeof(GenerateDDLScriptForm), "Objects") + " " + nCompleted;
				sDescription += " " + Global.GetString(typeof(GenerateDDLScriptForm), "of") + " " + nTotal;
			}

			return sDescription;
		}

		private void LocalDisableUI()
		{
			SuspendRedraw();
			try
			{
				// The list is created once and reused; LocalEnableUI clears it after each run.
				if (_lstControlsDisabled == null)
				{
					_lstControlsDisabled = new List<Control>(Controls.Count);
				}

				EventHandler doDisable = delegate(object oControl, EventArgs eventArgsUnused)
				                         	{
				                         		Control control = (Control) oControl;
				                         		// Only the controls this call actually turns off are
				                         		// recorded, so controls that were already disabled
				                         		// stay disabled afterwards.
				                         		if (control.IsHandleCreated && !control.IsDisposed && control.Visible &&
				                         		    control.Enabled)
				                         		{
				                         			control.Enabled = false;
				                         			_lstControlsDisabled.Add(control);
				                         		}
				                         	};
				
				foreach (Control thisControl in Controls)
				{
                    // In the container of the progress panel, the sibling controls are disabled
                    // but the progress panel itself stays live.
                    if (_panelProgress != null && thisControl == _panelProgress.Parent)
                    {
                        foreach (Control _panelProgressChildren in thisControl.Controls)
                        {
                            if (_panelProgressChildren != _panelProgress)
                            {
                                doDisable(_panelProgressChildren, null);
                            }
                        }
                    }
                    else if (thisControl.GetType().IsAssignableFrom(typeof (ButtonPanelControl)))
					{
						ButtonPanelControl buttonPanel = (ButtonPanelControl) thisControl;
						foreach (DevExpress.XtraEditors.SimpleButton simpleButton in buttonPanel.Buttons)
						{
							// The button tagged CANCEL stays enabled, so the user can still press
							// it while scripting runs.
							if (!"CANCEL".Equals(simpleButton.Tag))
							{
								doDisable(simpleButton, null);
							}
						}
					}
					else
					{
						doDisable(thisControl, null);
					}
				}
			}
			finally
			{
				ResumeRedraw();
			}
		}

		private void LocalEnableUI()
		{
			SuspendRedraw();
			try
			{
				if (_lstControlsDisabled != null)
				{
					foreach (Control control in _lstControlsDisabled)
					{
						// Skips controls that were disposed, detached or hidden in the meantime,
						// and controls that are already enabled again.
						if (control.IsHandleCreated && !control.IsDisposed
						    && control.Parent != null && control.Visible && !control.Enabled)
						{
							control.Enabled = true;
						}
					}
					_lstControlsDisabled.Clear();
				}
			}
			finally
			{
				ResumeRedraw();
			}
		}

		#endregion UI Progress
		#endregion Class private methods

        #region Instance fields declaration
        /// <summary>
        /// Controls disabled by LocalDisableUI, which LocalEnableUI re-enables and then empties
        /// from the list.
        /// </summary>
        private List<Control> _lstControlsDisabled;
        private bool _bIsClosed;
        #endregion Instance fields declaration
	}

}
