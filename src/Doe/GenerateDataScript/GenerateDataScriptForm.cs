/*
 * Collects options for scripting table data on one connection and then starts the scripting task.
 * Initialize builds a DataScriptProperties from the form's Trls, hands it to the general page,
 * binds its options to the property grid and snapshots them so that closing with Cancel can
 * restore them. Execute fills a ScriptInfo through CheckForErrors, lets the base CheckErrors
 * decide, and only then starts the task and closes. The static StartGenerateDataScript picks what
 * to open the form on: the active palette's database, a VirtualListTrl, or CreateLike on the
 * invocation's data Trls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.GenerateDataScript
{
	public class GenerateDataScriptForm : SqlServerDoeForm
	{
		private IContainer components;
	    private DoePageControl _doePageControlGeneral;
		private GeneralDataControl generalControl;
		private DoePageControl _doePageControlOptions;
		private BasePropertyGrid lpg;
		private ErrorProvider errorProvider;
		private DataScriptProperties _dataScriptProperties;
        /// <summary>
        /// Title that the TextChanged handler puts back whenever anything else changes Text.
        /// </summary>
        private string _formText;
        /// <summary>
        /// Option snapshot taken in Initialize and read back by OnClosed on Cancel.
        /// </summary>
        private Hashtable _optionsRepository;

		public GenerateDataScriptForm()
		{
            InitializeComponent();
            _formText = Global.GetString(typeof (GenerateDataScriptForm), "Generate Data Script");

            TextChanged += GenerateDataScriptForm_TextChanged;

            helpTopicProvider.SetHelpFile(this, "TS20.chm");
            helpTopicProvider.SetHelpTopic(this, "2026");

            Text = _formText;
		}

        /// <summary>
        /// Unsubscribes before writing Text so the assignment does not raise this handler again and
        /// recurse, then subscribes again, so any outside change to Text is reverted to _formText.
        /// </summary>
        void GenerateDataScriptForm_TextChanged(object sender, EventArgs e)
        {
            TextChanged -= GenerateDataScriptForm_TextChanged;
            this.Text = _formText;
            TextChanged += GenerateDataScriptForm_TextChanged;
        }

        /// <summary>
        /// Accepts a Trl only when it belongs to this form's connection and is a database, table or
        /// virtual list Trl.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            return
                trl.Connection == Connection &&
                (trl is DatabaseTrl || trl is Toad.SqlServer.Trl.Tables.TableTrl || trl is VirtualListTrl);
        }

        protected override bool HandleMultipleTrls
        {
            get
            {
                return true;
            }
        }

		protected override void Initialize()
		{
            base.Initialize();

			SetIcon(224);

			ShowJobPage = false;
            // Replaces the plain title from the constructor with one carrying the connection name;
            // the TextChanged handler keeps this value from here on.
            _formText = Global.GetString(typeof(GenerateDataScriptForm), "Generate Data Script - [{0}]", Connection.Name);
            this.Text = _formText;
			
			_dataScriptProperties = new DataScriptProperties(Trls);
            _dataScriptProperties.UILock += new EventHandler(_dataScriptProperties_UILock);
            _dataScriptProperties.UIUnlock += new EventHandler(_dataScriptProperties_UIUnlock);
			generalControl.ActivateControl(_dataScriptProperties);
			
			lpg.SelectedObject = _dataScriptProperties.DataScriptOptions;
			
			// Taken after the grid is bound but before the user edits anything, so a cancelled
			// close rolls back to these values.
			_optionsRepository = DoeUtils.SaveOptions(_dataScriptProperties.DataScriptOptions);
			
			OKButtonText = Global.GetString(typeof(GenerateDataScriptForm), "Build Script");
			
			lpg.HelpVisible = true;
		}

        void _dataScriptProperties_UILock(object sender, EventArgs e)
        {
            StartProgressBar("Quering");
        }

        void _dataScriptProperties_UIUnlock(object sender, EventArgs e)
        {
            StopProgressBar();
        }

		/// <summary>
		/// Adds ScriptErrors to script instead of throwing and returns true when none were added.
		/// The two flags are set independently, so the row check passes for any listed table with
		/// rows, checked or not; the loop stops once both flags are true.
		/// </summary>
		private bool CheckForErrors(ScriptInfo script)
		{
			errorProvider.Clear();
            
		    bool tablesSelected = false;
		    bool dataHasRow = false;
		    foreach (TableRecord record in _dataScriptProperties.TablesList)
		    {
		        if (record.Checked)
		            tablesSelected = true;

		        // A RowCount of -1 is treated the same as a positive count.
		        if (record.RowCount > 0 || record.RowCount == -1)
		            dataHasRow = true;

                if (tablesSelected)
		        {
                    //just check for one table that will be scripted
		            if (dataHasRow)
		                break;
		        }    
		    }

            if (!tablesSelected)
            {
                ScriptError error =
                    new ScriptError(Global.GetString(typeof(GenerateDataScriptForm), "No tables selected"),
                                    Strings.GetLocalizedName("You must select table to script their data"),
                                    _doePageControlGeneral, null, null);
                script.Errors.Add(error);
            }

            if (!dataHasRow)
            {
                ScriptError error =
                    new ScriptError(Global.GetString(typeof(GenerateDataScriptForm), "No data for scripting"),
                                    Strings.GetLocalizedName("You must select table with data"),
                                    _doePageControlGeneral, null, null);
                script.Errors.Add(error);
            }

		    // Tests that the target path is writable by deleting any existing file there, writing
		    // a test string and deleting it again in finally, so validation removes a file already
		    // at that path. A failure is reported against the FileName property on the options
		    // page.
		    if (_dataScriptProperties.DataScriptOptions.ScriptAction == EnumScriptAction.WriteToFile)
		    {
		        try
		        {
		            //Remove test file
		            DeleteFile(_dataScriptProperties.DataScriptOptions.FileName);
		            //Test writing to the specified file location
		            File.WriteAllText(_dataScriptProperties.DataScriptOptions.FileName, "Test record");
		        }
		        catch (Exception ex)
		        {
		            ScriptError error =
		                new ScriptError(Global.GetString(typeof (GenerateDataScriptForm), "File IO error"), ex.Message,
		                                _doePageControlOptions, lpg, "FileName");
		            script.Errors.Add(error);
		        }
		        finally
		        {
                    // Delete the test file.
		            DeleteFile(_dataScriptProperties.DataScriptOptions.FileName);
		        }
		    }

			return script.Errors.Count <= 0;
		}

        /// <summary>
        /// Swallows every exception so that cleanup cannot replace the error from the test write.
        /// </summary>
        void DeleteFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch
            {
            }
        }

		/// <summary>
		/// Always returns false; the form closes itself only after the script task has been
		/// started. The result of CheckForErrors is ignored and CheckErrors(script) decides.
		/// </summary>
		public override bool Execute()
		{
			ScriptInfo script = new ScriptInfo();

            CheckForErrors(script);

            if (CheckErrors(script))
            {
                _dataScriptProperties.StartScriptTask();

                Close();
            }

		    return false;
		}

		/// <summary>
		/// The null checks cover a close before Initialize has created the properties or the
		/// snapshot.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
		    if (DialogResult == DialogResult.Cancel)
		    {
		        if (_dataScriptProperties != null && _dataScriptProperties.DataScriptOptions != null && _optionsRepository != null)
		        {
		            DoeUtils.RestoreOptions(_dataScriptProperties.DataScriptOptions, _optionsRepository);
		        }
		    }
			
            base.OnClosed(e);
		}

		/// <summary>
		/// Enables the item when it has an action entry and never disables it.
		/// </summary>
		public static void IdleDelegate(BarItem item)
        {
            UIActionEntry uia = UIActionEntry.GetUIActionEntry(item);
            if (uia != null)
            {
                item.Enabled = true;
            }
        }

        public static void StartGenerateDataScript(object sender, ItemClickEventArgs e)
        {
            UIActionEntry uia = UIActionEntry.GetUIActionEntry(e.Item);
            if (uia != null)
            {
                ITrl[] trls;
                // A null result means the action came from the object palette rather than a list
                // of selected objects.
                trls = uia.UIInvocationPoint.GetDataTrls();
                //Current context is palette
                if (trls == null)
                {
                    //Object browser tree
                    ObjectPaletteControl palette = ObjectPaletteControl.ActivePalette;
                    if (palette != null && Global.CurrentConnection == palette.Connection)
                    {
                        // Falls back to the connection's LastSchema when the palette's current
                        // schema is null or empty.
                        string schema = string.IsNullOrEmpty(palette.CurrentSchema) ? palette.Connection.LastSchema : palette.CurrentSchema;
                        trls = new ITrl[] {DatabaseTrl.GetDatabaseTrl(Global.CurrentConnection, schema)};
                        BaseDoeForm.Alter(uia.InvocationPoint.Action, trls);
                        return;
                    }
                }

                // Reached when there is no palette, or when it belongs to a different connection
                // than the current one.
                if (trls == null)
                {
                    trls = new ITrl[] { new VirtualListTrl(Global.CurrentConnection) };
                    BaseDoeForm.Alter(uia.InvocationPoint.Action, trls);
                }
                else
                {
                    BaseDoeForm.CreateLike(sender, e);
                }
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds the general and options pages to Pages in that order and binds the error provider
		/// to this form.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenerateDataScriptForm));
            this._doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.generalControl = new GeneralDataControl();
            this._doePageControlOptions = new Quest.Toad.Doe.Base.DoePageControl();
            this.lpg = new BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._doePageControlGeneral.SuspendLayout();
            this._doePageControlOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // _doePageControlGeneral
            // 
            this._doePageControlGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this._doePageControlGeneral.Controls.Add(this.generalControl);
            this._doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "Databases\\Generate_Data_Scripts.htm");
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
            this._doePageControlOptions.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this._doePageControlOptions.Controls.Add(this.lpg);
            this._doePageControlOptions.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlOptions, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlOptions, "Databases\\Generate_Data_Scripts.htm");
            this._doePageControlOptions.ImageIndex = 44;
            resources.ApplyResources(this._doePageControlOptions, "_doePageControlOptions");
            this._doePageControlOptions.Name = "_doePageControlOptions";
            this._doePageControlOptions.ShowLabel = false;
            this._doePageControlOptions.ShowPage = true;
            // 
            // lpg
            // 
            this.lpg.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lpg, "lpg");
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // GenerateDataScriptForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._doePageControlOptions);
            this.Controls.Add(this._doePageControlGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Operators\\Define_Operator_Properties.htm");
            this.Name = "GenerateDataScriptForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this._doePageControlGeneral,
            this._doePageControlOptions});
            this.ShowRefresh = true;
            this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
            this.Controls.SetChildIndex(this._doePageControlOptions, 0);
            this._doePageControlGeneral.ResumeLayout(false);
            this._doePageControlOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

	}
}
